/*
 * Finds running ruby processes whose command line matches the service script's start command,
 * reading each command line through WMI's Win32_Process class. GetProcessIds does the search.
 * KillAll passes each matching id to PidProcessMonitor, which ends the process and logs any
 * failure. Exists reports whether any match was found.
 */
using System;
using System.Management;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Elysium.TransServer.Service
{
    static class ElysiumTransServerServiceRb
    {
        public static void KillAll()
        {
            foreach (int pid in GetProcessIds())
            {
                PidProcessMonitor.KillSafelyWithEventLogging(pid);
            }
        }

        public static int[] GetProcessIds()
        {
            // Starting empty means that with no match, Exists returns false and KillAll does
            // nothing.
            int[] pids = new int[0];
            ManagementObjectSearcher searcher = new ManagementObjectSearcher();
            ManagementObjectCollection moc;

            foreach (Process item in Process.GetProcessesByName("ruby"))
            {
                // The one searcher is reused, and its query is rebuilt for each ruby process id.
                searcher.Query.QueryString = "SELECT * FROM Win32_Process WHERE ProcessId = " + item.Id;
                moc = searcher.Get();
                foreach (ManagementObject mo in moc)
                {
                    // A process with no readable command line has a null property, read as empty.
                    if (Regex.IsMatch(Convert.ToString(mo["CommandLine"]), "ruby ElysiumTransServerService.rb start"))
                    {
                        // The array grows by one slot for each match, so two matching processes
                        // give a length of 2.
                        Array.Resize(ref pids, pids.Length + 1);
                        pids[pids.Length - 1] = item.Id;
                    }
                }
                moc.Dispose();
            }
            searcher.Dispose();
            return pids;
        }

        public static bool Exists()
        {
            return GetProcessIds().Length > 0;
        }
    }
}
