/*
 * Checks that the logger writes each level to the Application log under one source and with its
 * own instance id, that it rejects other entry types, and that the pid-based kill helper ends a
 * live process but logs an Error entry for a pid that has exited.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Elysium.TransServer.Service;
using Xunit;

public class EventLogTests
{
    /// <summary>
    /// Takes the last entry as the newest, which holds only while no other test writes to the log
    /// at the same time.
    /// </summary>
    static EventLogEntry LastEntry()
    {
        EventLogEntryCollection entries = new EventLog("Application").Entries;
        return entries[entries.Count - 1];
    }

    [Theory]
    [InlineData(EventLogEntryType.Information, 810)]
    [InlineData(EventLogEntryType.Warning, 818)]
    [InlineData(EventLogEntryType.Error, 819)]
    public void WritesEachLevelWithItsId(EventLogEntryType level, long id)
    {
        TransServerEventLogger.Write("entry at " + level, level);
        EventLogEntry entry = LastEntry();
        Assert.Equal("ElysiumTransServerService", entry.Source);
        Assert.Equal(level, entry.EntryType);
        Assert.Equal(id, entry.InstanceId);
    }

    [Fact]
    public void ThrowsForAnotherEntryType()
    {
        Assert.Throws<KeyNotFoundException>(() => TransServerEventLogger.Write("audit", EventLogEntryType.SuccessAudit));
    }

    [Fact]
    public void KillsALiveProcess()
    {
        Process child = ServiceTests.Start("sleep", "60");
        PidProcessMonitor.KillSafelyWithEventLogging(child.Id);
        Assert.True(child.WaitForExit(5000));
    }

    [Fact]
    public void LogsAnErrorInsteadOfThrowingForAGoneProcess()
    {
        // "true" exits at once, so after WaitForExit the pid names no live process and the helper
        // is expected to log instance id 819.
        Process child = ServiceTests.Start("true", "");
        child.WaitForExit();
        PidProcessMonitor.KillSafelyWithEventLogging(child.Id);
        Assert.Equal(819, LastEntry().InstanceId);
    }
}
