/*
 * Runs an external tool that lists the processes tagged with an environment variable key, then
 * parses its tab-separated output. Refresh must run first, because it stores both the raw output
 * and its lines, and every other method reads them. The checks count the lines that name both a
 * label and an executable. Kloggr and Apache each need two such lines, and each Rails balancer
 * member on consecutive ports needs three. KillAllProcesses takes the second column of each line
 * as a pid.
 */
using System;
using System.Diagnostics;

namespace Elysium.TransServer.Service
{
    class EnvironmentVariableProcessMonitor
    {
        const string environmentVariableToolMode = "process_with_environment_variable";
        const string environmentVariableKey = "ELY_ATS_PROCESS_UNIQUE_KEY";
        const bool processUseShellExecute = false;
        const bool processRedirectStandardOutput = true;
        const bool processRedirectStandardInput = true;

        private string _resultStdOut;
        private string[] _resultStdOutArray;
        /// <summary>
        /// The tool path is resolved against the application's base directory.
        /// </summary>
        private string environmentVariableTool = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\k2dashboard\lib\EnvironmentVariableTool.exe");
        private int balancerMemberStartPort;
        private int balancerMemberNum;

        public EnvironmentVariableProcessMonitor(int balancerPort, int balancerNum)
        {
            balancerMemberStartPort = balancerPort;
            balancerMemberNum = balancerNum;
        }

        public void Refresh()
        {
            Process process = new Process();
            process.StartInfo.FileName = environmentVariableTool;
            // The tool receives the mode first, then the key.
            process.StartInfo.Arguments = environmentVariableToolMode + " " + environmentVariableKey;
            process.StartInfo.UseShellExecute = processUseShellExecute;
            process.StartInfo.RedirectStandardOutput = processRedirectStandardOutput;
            process.StartInfo.RedirectStandardInput = processRedirectStandardInput;
            process.Start();
            // This waits until the tool closes its standard output, so the full listing is read
            // before the process object is disposed.
            _resultStdOut = process.StandardOutput.ReadToEnd();
            process.Dispose();
            string[] delimiter = { "\r\n" };
            // StringSplitOptions.None keeps empty entries, so output ending in CRLF leaves an
            // empty last element.
            _resultStdOutArray = _resultStdOut.Split(delimiter, StringSplitOptions.None);
        }

        public bool IsAllProcessesRunning()
        {
            return IsProcessRunning("Kloggr", "ruby.exe") && IsRailsProcessRunning() && IsProcessRunning("Apache", "httpd.exe");
        }

        public bool IsNoProcessesRunning()
        {
            // This reads the raw output, so any text the tool prints at all counts as a process
            // running.
            return string.IsNullOrEmpty(_resultStdOut);
        }

        public void KillAllProcesses()
        {
            foreach (string line in _resultStdOutArray)
            {
                // Skipping empty lines, such as the trailing one, avoids indexing into a row that
                // has no pid column.
                if (string.IsNullOrEmpty(line))
                    continue;

                string[] row = line.Split('\t');
                string pid = row[1];
                PidProcessMonitor.KillSafelyWithEventLogging(int.Parse(pid));
            }
        }

        public bool IsProcessRunning(string processName, string exeName, int count = 2)
        {
            int num = 0;
            foreach (string line in _resultStdOutArray)
            {
                string[] columns = line.Split('\t');

                // The label and the executable must each equal a whole column exactly, in any
                // position within the row.
                if (Array.IndexOf(columns, processName) >= 0 && Array.IndexOf(columns, exeName) >= 0)
                {
                    num += 1;
                }
            }

            // With the default count of 2, a single matching line still gives false.
            return num >= count;
        }

        public bool IsRailsProcessRunning()
        {
            bool running = true;
            for (var i = 0; i < balancerMemberNum; i++)
            {
                // With a start port of 3000 and two members, "Rails 3000" and "Rails 3001" each
                // need three lines. With zero members, the result is true.
                running &= IsProcessRunning("Rails " + (balancerMemberStartPort + i), "ruby.exe", 3);
            }
            return running;
        }
    }
}
