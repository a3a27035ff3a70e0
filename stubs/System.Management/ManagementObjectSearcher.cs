// Stand-in for WMI's System.Management, which Mono does not implement: answers
// "SELECT * FROM Win32_Process WHERE ProcessId = N" with that process's command line from /proc
// (null for a zombie, which has none).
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

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : ComponentModel.Component
    {
        public ObjectQuery Query { get; } = new ObjectQuery();

        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection result = new ManagementObjectCollection();
            string pid = Regex.Match(Query.QueryString, @"FROM Win32_Process WHERE ProcessId = (\d+)").Groups[1].Value;
            try
            {
                string commandLine = File.ReadAllText("/proc/" + pid + "/cmdline").TrimEnd('\0');
                result.Add(new ManagementObject(commandLine.Length == 0 ? null : commandLine.Replace('\0', ' ')));
            }
            catch (IOException)
            {
                // The process is gone.
            }
            return result;
        }
    }
}
