// Stand-in for WMI's System.Management, which Mono does not implement: answers
// "SELECT * FROM Win32_Process WHERE ProcessId = N" with that process's command line from /proc.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ObjectQuery
    {
        public string QueryString { get; set; }
    }

    public class ManagementObject
    {
        private readonly string commandLine;

        public ManagementObject(string commandLine)
        {
            this.commandLine = commandLine;
        }

        public object this[string propertyName]
        {
            get { return propertyName == "CommandLine" ? commandLine : null; }
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObjectSearcher
    {
        public ObjectQuery Query { get; } = new ObjectQuery();

        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection result = new ManagementObjectCollection();
            string pid = Regex.Match(Query.QueryString, @"FROM Win32_Process WHERE ProcessId = (\d+)").Groups[1].Value;
            try
            {
                string[] arguments = File.ReadAllText("/proc/" + pid + "/cmdline").TrimEnd('\0').Split('\0');
                result.Add(new ManagementObject(string.Join(" ", arguments)));
            }
            catch (IOException)
            {
                // The process is gone.
            }
            return result;
        }
    }
}
