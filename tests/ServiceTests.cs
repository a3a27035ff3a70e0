/*
 * Tests call the service's start and stop directly and check the process monitor against processes
 * they launch, each tagged with ELY_ATS_PROCESS_UNIQUE_KEY. Dispose runs after every test and
 * kills the start script and all labelled processes, so each test begins clean. Parallel runs are
 * disabled because all tests share the machine's processes and the event log.
 */
using System.Diagnostics;
using System.Threading;
using Elysium.TransServer.Service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ServiceTests : System.IDisposable
{
    /// <summary>
    /// OnStart and OnStop are protected, so this subclass exposes them to the tests.
    /// </summary>
    class ControlledService : ElysiumTransServerService
    {
        public void RunStart() { OnStart(null); }
        public void RunStop() { OnStop(); }
    }

    internal static Process Start(string fileName, string arguments, string label = null)
    {
        ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
        info.UseShellExecute = false;
        info.WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
        if (label != null)
            info.EnvironmentVariables["ELY_ATS_PROCESS_UNIQUE_KEY"] = label;
        return Process.Start(info);
    }

    /// <summary>
    /// Uses port 3000 and refreshes once, so its answers describe the processes at that moment
    /// only.
    /// </summary>
    static EnvironmentVariableProcessMonitor Monitor(int balancerNum = 2)
    {
        EnvironmentVariableProcessMonitor monitor = new EnvironmentVariableProcessMonitor(3000, balancerNum);
        monitor.Refresh();
        return monitor;
    }

    /// <summary>
    /// exec -a replaces bash with sleep under the given argv[0], so the process shows that image
    /// name while keeping the label in its environment.
    /// </summary>
    static void StartLabelled(string label, string image, int count)
    {
        for (int i = 0; i < count; i++)
            Start("bash", "-c \"exec -a " + image + " sleep 60\"", label);
    }

    public void Dispose()
    {
        ElysiumTransServerServiceRb.KillAll();
        Monitor().KillAllProcesses();
    }

    [Fact]
    public void StartsAndStopsTheServer()
    {
        ControlledService service = new ControlledService();
        service.RunStart();
        Assert.True(Monitor().IsAllProcessesRunning());
        Assert.True(ElysiumTransServerServiceRb.Exists());
        service.RunStop();
        Assert.True(Monitor().IsNoProcessesRunning());
        Assert.False(ElysiumTransServerServiceRb.Exists());
    }

    [Fact]
    public void CountsLinesThatHoldBothNamesAsWholeColumns()
    {
        // "Kloggr 2" contains "Kloggr", so the assertions below hold only if names are matched as
        // whole columns.
        StartLabelled("Kloggr", "ruby.exe", 2);
        StartLabelled("Kloggr 2", "ruby.exe", 1);
        StartLabelled("Rails 3000", "ruby.exe", 3);
        StartLabelled("Rails 3001", "ruby.exe", 2);
        // Gives the launched shells time to exec before the monitor looks.
        Thread.Sleep(1000);
        EnvironmentVariableProcessMonitor monitor = Monitor();
        Assert.True(monitor.IsProcessRunning("Kloggr", "ruby.exe"));
        // Only two processes carry exactly "Kloggr", so requiring three must fail.
        Assert.False(monitor.IsProcessRunning("Kloggr", "ruby.exe", 3));
        Assert.False(monitor.IsProcessRunning("Kloggr", "httpd.exe", 1));
        Assert.True(Monitor(1).IsRailsProcessRunning());
        Assert.False(monitor.IsRailsProcessRunning());
    }

    [Fact]
    public void KillsAllLabelledProcesses()
    {
        StartLabelled("Apache", "httpd.exe", 2);
        Thread.Sleep(1000);
        EnvironmentVariableProcessMonitor monitor = Monitor();
        Assert.False(monitor.IsNoProcessesRunning());
        monitor.KillAllProcesses();
        Thread.Sleep(1000);
        Assert.True(Monitor().IsNoProcessesRunning());
    }

    [Fact]
    public void FindsOnlyTheStartScriptsRubyProcess()
    {
        Process script = Start("ruby", "ElysiumTransServerService.rb start");
        // This ruby's child stays a zombie, a ruby process with no command line; the label lets Dispose kill the parent.
        Start("ruby", "-e \"spawn('ruby', '-e', '0'); sleep\"", "Zombie parent");
        Thread.Sleep(1000);
        // Neither the zombie parent's ruby nor its zombie child may be reported, only the start
        // script's pid.
        Assert.Equal(new[] { script.Id }, ElysiumTransServerServiceRb.GetProcessIds());
    }
}
