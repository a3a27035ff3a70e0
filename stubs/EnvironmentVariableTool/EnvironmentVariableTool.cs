// Stand-in for k2dashboard's EnvironmentVariableTool.exe: given "process_with_environment_variable KEY",
// prints the value of KEY, the pid and the image name of each process whose environment holds KEY.
using System;
using System.IO;

static class EnvironmentVariableTool
{
    static void Main(string[] args)
    {
        string prefix = args[1] + "=";
        foreach (string folder in Directory.GetDirectories("/proc"))
        {
            string pid = Path.GetFileName(folder);
            try
            {
                // A zombie has an empty command line; reading its environment fails with an error that Mono prints to stdout.
                string[] arguments = File.ReadAllText(folder + "/cmdline").Split('\0');
                if (arguments[0].Length == 0)
                    continue;
                foreach (string variable in File.ReadAllText(folder + "/environ").Split('\0'))
                {
                    if (variable.StartsWith(prefix))
                    {
                        Console.Write(variable.Substring(prefix.Length) + "\t" + pid + "\t" + Path.GetFileName(arguments[0]) + "\r\n");
                    }
                }
            }
            catch (SystemException)
            {
                // Not a process, one that is gone, or one whose environment can't be read.
            }
        }
    }
}
