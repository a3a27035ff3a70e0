/*
 * Ends a process by id and writes any failure to the event log instead of throwing. Win32 and
 * invalid-operation errors are logged as warnings, and any other error as an error.
 */
using System;
using System.Diagnostics;
namespace Elysium.TransServer.Service
{
	static class PidProcessMonitor
	{
		public static void KillSafelyWithEventLogging(int pid)
		{
			try
			{
				// A pid that is no longer running makes this throw ArgumentException, which
				// reaches the general catch and is logged as an error.
				Process process = Process.GetProcessById(pid);
				process.Kill();
				process.Dispose();
			}
			catch (System.ComponentModel.Win32Exception error)
			{
				TransServerEventLogger.Write("failed to kill process: " + error.Message, System.Diagnostics.EventLogEntryType.Warning);
			}
			catch (InvalidOperationException error)
			{
				TransServerEventLogger.Write("failed to kill process: " + error.Message, System.Diagnostics.EventLogEntryType.Warning);
			}
			catch (Exception error)
			{
				TransServerEventLogger.Write("failed to kill process: " + error.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}
	}
}
