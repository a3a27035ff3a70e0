/*
 * Writes event log entries using the service name as the source, with an event id chosen by the
 * entry level.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Elysium.TransServer.Service
{
    public static class TransServerEventLogger
    {
		public static void Write(string eventData, System.Diagnostics.EventLogEntryType eventLevel)
		{
			EventLog.WriteEntry(
				Version.serviceName,
				eventData,
				eventLevel,
				eventIdDictionary[eventLevel]
			);
		}

		/// <summary>
		/// Only these three levels have ids, so any other level fails at the lookup in Write.
		/// </summary>
		static Dictionary<EventLogEntryType, int> eventIdDictionary = new Dictionary<EventLogEntryType, int>{
			{ EventLogEntryType.Information, 810 },
			{ EventLogEntryType.Warning, 818 },
			{ EventLogEntryType.Error, 819 },
		};
    }
}
