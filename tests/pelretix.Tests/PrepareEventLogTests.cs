/*
 * Runs the PrepareEventLog tool as a child mono process that shares this class's registry folder
 * and each test's event-log folder. It then checks the exit code, the values the tool writes under
 * the log's registry key, the source it registers and the messages it logs.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace pelretix.Tests
{
    // The tool runs as the README starts it: under mono, with its own event-log and registry
    // folders.
    [Collection("EventLog")]
    public class PrepareEventLogTests : IDisposable
    {
        // Mono reads MONO_REGISTRY_PATH once, when this process first uses the registry; the tool
        // is given the same folder, so its keys are read back here.
        private static readonly string RegistryFolder = NewRegistryFolder();

        /// <summary>
        /// Each test instance gets a new event-log folder, while the registry folder is shared by
        /// the whole class.
        /// </summary>
        private readonly string _eventLogFolder = EventLogFolder.UseNew();

        private static string NewRegistryFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
            // The key that Windows always has.
            Directory.CreateDirectory(Path.Combine(folder, "LocalMachine", "system", "currentcontrolset", "services", "eventlog"));
            return folder;
        }

        public void Dispose()
        {
            EventLogFolder.Leave();
        }

        private int RunTool(params string[] args)
        {
            // The tool's exe is expected in the same folder as the test assembly.
            string tool = Path.Combine(Path.GetDirectoryName(typeof(PrepareEventLogTests).Assembly.Location), "pelretix.Tools.Support.PrepareEventLog.exe");
            // UseShellExecute must be false for EnvironmentVariables to reach the child process.
            var info = new ProcessStartInfo("mono", "\"" + tool + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            // The child gets the same folders this process reads, so its registry keys and log
            // entries can be checked here.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = RegistryFolder;
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + _eventLogFolder;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void CreatesTheLogKeyAndTheSourceThenFindsThemCreated()
        {
            // The second run finds the source already there. It still exits with 0 and logs the
            // second message.
            Assert.Equal(0, RunTool("ToolTestLog", "ToolTestSource"));
            Assert.Equal(0, RunTool("ToolTestLog", "ToolTestSource"));

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\EventLog\ToolTestLog"))
            {
                Assert.Equal(0, key.GetValue("AutoBackupLogFiles"));
                // 10485760 is 10 × 1024 × 1024.
                Assert.Equal(10485760, key.GetValue("MaxSize"));
                Assert.Equal(0, key.GetValue("MaxSizeUpper"));
                Assert.Equal(0, key.GetValue("Retention"));
            }
            Assert.True(EventLog.SourceExists("ToolTestSource"));
            Assert.Equal(new[] { "Succeeded to create the event source.", "Already created the event source." }, EventLogFolder.Messages("ToolTestLog"));
        }

        [Fact]
        public void AnyOtherArgumentCountExitsWithMinusOne()
        {
            // Both sides are cut to a byte, so an exit code read either as 255 or as -1 passes.
            Assert.Equal(unchecked((byte)-1), (byte)RunTool("ToolTestLog"));
            // With the wrong number of arguments the tool logs nothing, so the event-log folder is
            // never made.
            Assert.False(Directory.Exists(_eventLogFolder));
        }
    }
}
