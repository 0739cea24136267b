/*
 * Registers a Windows event log and event source, then writes messages to that source, splitting
 * long ones across several entries. PrepareEventLog must run before WriteEntry, because WriteEntry
 * silently drops messages for a source that is not registered. Message length is measured in
 * UTF-16 bytes, and every piece of a split message keeps the same entry type and event id.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace pelretix.Libs.Diagnostics
{
    public class Log
    {
        /// <summary>
        /// Byte limit per entry, counted in UTF-16, so it equals 12288 characters of plain text.
        /// </summary>
        public const int MaxMessageSize = 24576;

        /// <summary>
        /// 【このメソッドは、管理者権限のプロセスで実行する必要があります。】
        /// イベントログの準備を行います。
        /// </summary>
        public static void PrepareEventLog(String logName, String source)
        {
            if(EventLog.Exists(logName) == false)
            {
                // Creating a subkey under this key registers the new log, and the key is opened
                // writable so that the subkey can be created.
                using(RegistryKey root = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\EventLog", true))
                {
                    using(RegistryKey log = root.CreateSubKey(logName))
                    {
                        log.SetValue("AutoBackupLogFiles", 0, RegistryValueKind.DWord);
                        // 10485760 bytes is 10 MiB.
                        log.SetValue("MaxSize", 10485760, RegistryValueKind.DWord);
                        log.SetValue("MaxSizeUpper", 0, RegistryValueKind.DWord);
                        log.SetValue("Retention", 0, RegistryValueKind.DWord);
                    }
                }
            }

            if(EventLog.SourceExists(source) == false)
            {
                EventLog.CreateEventSource(source, logName);
                WriteEntry(source, "Succeeded to create the event source.", EventLogEntryType.Information, 0);
            }
            else
            {
                WriteEntry(source, "Already created the event source.", EventLogEntryType.Information, 0);
            }
        }

        public static void WriteEntry(String source, String message, EventLogEntryType type, Int32 eventId)
        {
            if(EventLog.SourceExists(source) == false)
            {
                return;
            }

            Encoding ue = Encoding.GetEncoding("Unicode");

            // A message of exactly 24576 bytes still goes out as a single entry.
            if(MaxMessageSize >= ue.GetByteCount(message))
            {
                EventLog.WriteEntry(source, message, type, eventId);
                return;
            }

            StringBuilder builder = new StringBuilder();

            // Characters are added one at a time and the buffer is re-measured after each one.
            // When the buffer reaches the limit it is written and cleared, so every full chunk is
            // exactly 24576 bytes of plain text.
            for(Int32 count = 0 ; count < message.Length ; count++)
            {
                builder.Append(message[count]);
                String text = builder.ToString();
                if(MaxMessageSize <= ue.GetByteCount(text))
                {
                    EventLog.WriteEntry(source, text, type, eventId);
                    builder.Clear();
                }
            }

            // This writes the remainder. For example, 30000 characters give two entries of 12288
            // characters each, then this final entry of 5424.
            if(builder.Length > 0)
            {
                EventLog.WriteEntry(source, builder.ToString(), type, eventId);
            }
        }
    }
}
