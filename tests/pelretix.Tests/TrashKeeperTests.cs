using System;
using System.Collections.Generic;
using System.Threading;
using pelretix.Utils.RecycleBin;
using Xunit;

namespace pelretix.Tests
{
    public class TrashKeeperTests
    {
        // The text that TrashKeeper's access-key constant holds.
        private const string AccessKey = "<ACCESS_KEY>";

        // The passes here are built without the admin-service client: on this machine a pass ends
        // before it would call the service.

        [Fact]
        public void TheTrayAppsKeyIsRefused()
        {
            Assert.Throws<ArgumentException>(() => new TrashKeeper(true, "50054740-A9DF-4544-BBC7-6DF37E358F3A"));
        }

        // This machine has no NTFS drive and no shell: the pass finds no bin and ends at the shell
        // step, which it logs.
        [Fact]
        public void StartRunsOnePass()
        {
            var events = new List<string>();
            var finished = new ManualResetEvent(false);
            TrashKeeperStartedEventArgs started = null;
            TrashKeeperValidateEventArgs validate = null;
            bool aborted = true;
            using (var keeper = new TrashKeeper(false, AccessKey))
            {
                keeper.StartedEvent += (s, e) => { events.Add("Started"); started = e; };
                keeper.ValidateEvent += (s, e) => { events.Add("Validate"); validate = e; };
                keeper.PreparedEvent += (s, e) => events.Add("Prepared");
                keeper.ErrorEvent += (s, e) => events.Add("Error");
                keeper.FinishedEvent += (s, e) => { events.Add("Finished"); aborted = e.Aborted; finished.Set(); };

                keeper.Start();

                Assert.True(finished.WaitOne(10000));
                Assert.True(SpinWait.SpinUntil(() => !keeper.Processing, 5000));
            }
            Assert.Equal(new[] { "Started", "Validate", "Finished" }, events);
            Assert.Empty(started.TargetDrives);
            Assert.Empty(validate.ValidRPaths);
            Assert.Equal(0, validate.ValidRPathFiles);
            Assert.False(aborted);
        }

        // Calls the action on another thread; the handle is set when it has returned.
        private static ManualResetEvent OnAnotherThread(Action action, ManualResetEvent calling)
        {
            var returned = new ManualResetEvent(false);
            ThreadPool.QueueUserWorkItem(_ => { calling.Set(); action(); returned.Set(); });
            return returned;
        }

        [Fact]
        public void AbortReturnsAtOnceWhenNoPassRuns()
        {
            using (var keeper = new TrashKeeper(false, AccessKey))
            {
                Assert.True(OnAnotherThread(keeper.Abort, new ManualResetEvent(false)).WaitOne(5000));
            }
        }

        [Fact]
        public void AbortWaitsForTheRunningPassAndItEndsAborted()
        {
            bool? aborted = null;
            bool returnedBeforeFinished = true;
            ManualResetEvent returned = null;
            var started = new ManualResetEvent(false);
            using (var keeper = new TrashKeeper(false, AccessKey))
            {
                keeper.StartedEvent += (s, e) =>
                {
                    var calling = new ManualResetEvent(false);
                    returned = OnAnotherThread(keeper.Abort, calling);
                    started.Set();
                    calling.WaitOne();
                    // Gives Abort the time to ask for the stop before the pass goes on.
                    Thread.Sleep(500);
                };
                keeper.FinishedEvent += (s, e) => { aborted = e.Aborted; returnedBeforeFinished = returned.WaitOne(0); };

                keeper.Start();

                Assert.True(started.WaitOne(5000));
                Assert.True(returned.WaitOne(10000));
            }
            Assert.True(aborted);
            Assert.False(returnedBeforeFinished);
        }

        [Fact]
        public void DisposeDuringAPassWaitsForItWithoutBlockingItsHandlers()
        {
            bool readInTime = false;
            ManualResetEvent disposed = null;
            var started = new ManualResetEvent(false);
            var keeper = new TrashKeeper(false, AccessKey);
            keeper.StartedEvent += (s, e) =>
            {
                var calling = new ManualResetEvent(false);
                disposed = OnAnotherThread(keeper.Dispose, calling);
                started.Set();
                calling.WaitOne();
                Thread.Sleep(500);
            };
            // Processing is read on another thread, so a deadlock fails the test instead of
            // hanging it.
            keeper.FinishedEvent += (s, e) => readInTime = OnAnotherThread(() => { bool processing = keeper.Processing; }, new ManualResetEvent(false)).WaitOne(5000);

            keeper.Start();

            Assert.True(started.WaitOne(5000));
            Assert.True(disposed.WaitOne(10000));
            Assert.True(readInTime);
        }
    }
}
