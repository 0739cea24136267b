/*
 * Checks Log.WriteEntry against Mono's file-based event log. Each test points MONO_EVENTLOG_TYPE
 * at a new folder, creates a source and log there, writes an entry and reads the messages back
 * through EventLog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using pelretix.Libs.Diagnostics;
using Xunit;

namespace pelretix.Tests
{
    // Mono writes event-log entries as files under the folder that MONO_EVENTLOG_TYPE names, and
    // reads the variable at every call: the tests that set it run one at a time.
    [CollectionDefinition("EventLog", DisableParallelization = true)]
    public class EventLogCollection
    {
    }

    [Collection("EventLog")]
    public class LogTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh folder, so no messages are left over from earlier tests.
        /// </summary>
        public LogTests()
        {
            EventLogFolder.UseNew();
            EventLog.CreateEventSource("LogTestSource", "LogTest");
        }

        public void Dispose()
        {
            EventLogFolder.Leave();
        }

        /// <summary>
        /// 30000 characters give pieces of 12288, 12288 and 5424 (30000 − 2 × 12288), while exactly
        /// 12288 stays a single entry.
        /// </summary>
        [Theory]
        [InlineData(30000, new[] { 12288, 12288, 5424 })]
        [InlineData(12288, new[] { 12288 })]
        public void WriteEntrySplitsALongMessageInto24576ByteChunks(int length, int[] entryLengths)
        {
            Log.WriteEntry("LogTestSource", new string('x', length), EventLogEntryType.Information, 0);

            Assert.Equal(entryLengths, EventLogFolder.Messages("LogTest").Select(m => m.Length));
        }

        [Fact]
        public void WriteEntryForASourceThatDoesNotExistWritesNothing()
        {
            // This source was never created, so nothing is written, and the call does not create
            // the source either.
            Log.WriteEntry("NoSuchSource", "message", EventLogEntryType.Information, 0);

            Assert.False(EventLog.SourceExists("NoSuchSource"));
            Assert.Empty(EventLogFolder.Messages("LogTest"));
        }
    }

    internal static class EventLogFolder
    {
        public static string UseNew()
        {
            string folder = Path.Combine(Path.GetTempPath(), "eventlog-" + Guid.NewGuid());
            // The "local:" prefix makes Mono keep the log as files under that folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
            return folder;
        }

        public static void Leave()
        {
            // Clearing the variable lets the next test set its own folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
        }

        /// <summary>
        /// Returns the message text of every entry in the named log, in the order the entries are
        /// stored.
        /// </summary>
        public static string[] Messages(string logName)
        {
            using (var log = new EventLog(logName))
            {
                return log.Entries.Cast<EventLogEntry>().Select(entry => entry.Message).ToArray();
            }
        }
    }
}
