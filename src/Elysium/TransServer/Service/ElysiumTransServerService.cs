/*
 * Runs as a Windows service that starts a ruby start script and then, once a second, refreshes a
 * process monitor until it reports all processes running. Start gives up after 60 tries, or sooner
 * once the start script's ruby process can no longer be found. Stop kills the script's processes
 * and every process the monitor finds, then polls up to 60 times until none is left. Each phase
 * reports its state and a 60-second wait hint to the service control manager through
 * SetServiceStatus.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

namespace Elysium.TransServer.Service
{
    /// <summary>
    /// Starts the ruby server with its start script and waits, once a second, until all its processes
    /// run; on stop kills them and waits until none is left.
    /// </summary>
    class ElysiumTransServerService : ServiceBase
    {
        /// <summary>
        /// Bounds both polling loops, which sleep one second per try, so 60 gives about a minute,
        /// and the wait hints reuse it as 60 * 1000 ms.
        /// </summary>
        const int maxTries = 60;

        /// <summary>
        /// The initializer runs at construction, so a missing or non-numeric setting makes
        /// int.Parse throw before the service can start.
        /// </summary>
        private EnvironmentVariableProcessMonitor monitor = new EnvironmentVariableProcessMonitor(
            int.Parse(ConfigurationManager.AppSettings["balancerMemberStartPort"]),
            int.Parse(ConfigurationManager.AppSettings["balancerMemberNum"]));

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetServiceStatus(IntPtr handle, ref ServiceStatus serviceStatus);

        public ElysiumTransServerService()
        {
            ServiceName = Version.serviceName;
        }

        protected override void OnStart(string[] args)
        {
            SetState(ServiceState.SERVICE_START_PENDING, maxTries * 1000);
            Process process = new Process();
            process.StartInfo.FileName = "ruby";
            process.StartInfo.Arguments = "ElysiumTransServerService.rb start";
            process.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            process.StartInfo.UseShellExecute = false;
            process.Start();
            // Counting starts at 1 and runs after each sleep, so the 60th check, about 60 seconds
            // in, is the last; throwing reports the start as failed.
            for (int tries = 1; ; tries++)
            {
                Thread.Sleep(1000);
                monitor.Refresh();
                if (monitor.IsAllProcessesRunning())
                    break;
                if (!ElysiumTransServerServiceRb.Exists() || tries >= maxTries)
                {
                    TransServerEventLogger.Write("failed to start the trans server", EventLogEntryType.Error);
                    throw new InvalidOperationException("failed to start the trans server");
                }
            }
            TransServerEventLogger.Write("started the trans server", EventLogEntryType.Information);
            SetState(ServiceState.SERVICE_RUNNING, 0);
        }

        protected override void OnStop()
        {
            SetState(ServiceState.SERVICE_STOP_PENDING, maxTries * 1000);
            ElysiumTransServerServiceRb.KillAll();
            monitor.Refresh();
            monitor.KillAllProcesses();
            // Exits as soon as no process is found or after maxTries sleeps; the stopped state is
            // reported in either case.
            for (int tries = 0; tries < maxTries && !monitor.IsNoProcessesRunning(); tries++)
            {
                Thread.Sleep(1000);
                monitor.Refresh();
            }
            TransServerEventLogger.Write("stopped the trans server", EventLogEntryType.Information);
            SetState(ServiceState.SERVICE_STOPPED, 0);
        }

        /// <summary>
        /// Builds a fresh status with only the current state and the wait hint set.
        /// </summary>
        private void SetState(ServiceState state, int waitHint)
        {
            ServiceStatus status = new ServiceStatus();
            status.dwCurrentState = state;
            status.dwWaitHint = waitHint;
            SetServiceStatus(ServiceHandle, ref status);
        }
    }
}
