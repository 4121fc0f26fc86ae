using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Steps;
using Xunit;

namespace SetupWPF.Tests
{
    /// <summary>
    /// StepsQueue, the runner of every job's steps (install, silent install, update, uninstall).
    /// </summary>
    public class StepsQueueTests : IDisposable
    {
        private readonly string _folder = TestEnvironment.NewTempFolder("queue");
        private readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();

        public StepsQueueTests()
        {
            // Failing steps report their errors: to the stub
            _ = TestEnvironment.Stub;
        }

        public void Dispose()
        {
            TestEnvironment.ResetCancel();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// Returns from Execute at once and raises Finish later on another thread, as DownloadFilesStep and
        /// InstallNet6RuntimeStep do; finishTwice raises Finish once more.
        /// </summary>
        private class LateStep : IProcessStep
        {
            private readonly string _name;
            private readonly ConcurrentQueue<string> _log;
            private readonly int _delay;
            private readonly bool _finishTwice;
            public int Executed;

            public event EventHandler Start, Finish, OnError;
            public event Action<double> OnProgress;

            public LateStep(string name, ConcurrentQueue<string> log, int delay = 100, bool finishTwice = false)
            {
                _name = name;
                _log = log;
                _delay = delay;
                _finishTwice = finishTwice;
            }

            public void Execute()
            {
                Interlocked.Increment(ref Executed);
                _log.Enqueue(_name);
                Task.Run(async () =>
                {
                    await Task.Delay(_delay);
                    OnProgress?.Invoke(50);
                    _log.Enqueue(_name + " finish");
                    Finish?.Invoke(this, EventArgs.Empty);
                    if (_finishTwice)
                    {
                        await Task.Delay(100);
                        Finish?.Invoke(this, EventArgs.Empty);
                    }
                });
            }
        }

        private RemoveTempFilesStep RemoveTempStep(string name, bool folderExists = true)
        {
            var path = Path.Combine(_folder, name);
            if (folderExists)
            {
                Directory.CreateDirectory(path);
            }

            var step = new RemoveTempFilesStep(path);
            step.Start += (s, e) => _log.Enqueue(name);
            return step;
        }

        private static void WaitFor(Task task)
        {
            Assert.True(task.Wait(TimeSpan.FromSeconds(20)), "queue did not end");
        }

        [Fact]
        public async Task RunsStepsInOrder_MovingOnAtTheFirstFinishOfEach_ThenFinally()
        {
            var twice = new LateStep("a", _log, 50, finishTwice: true);
            var late = new LateStep("b", _log, 400);
            var progress = new List<int>();

            var task = new StepsQueue()
                .Then(twice)
                .Then(late)
                .Then(RemoveTempStep("c"))
                .OnProgress(progress.Add)
                .Finally(() => _log.Enqueue("finally"))
                .ExecuteAsync();
            await task;

            // "a" finishes a second time while "b" runs: "c" still waits for "b"
            Assert.Equal(new[] { "a", "a finish", "b", "b finish", "c", "finally" }, _log.ToArray());
            Assert.Equal(1, twice.Executed);
            Assert.Equal(1, late.Executed);
            Assert.False(Directory.Exists(Path.Combine(_folder, "c")));
            // a step's own 50% and each step's end, as one overall percentage
            Assert.Equal(new[] { 16, 33, 50, 66, 100 }, progress);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ThenIf_RunsOnlyTheStepsWhoseConditionHolds(bool upgrade)
        {
            // InprogressStepViewModel queues its clean and register steps twice, under exclusive conditions
            var twiceQueued = new LateStep("clean", _log);
            var skipped = new LateStep("skipped", _log);

            WaitFor(new StepsQueue()
                .ThenIf(twiceQueued, !upgrade)
                .ThenIf(skipped, false)
                .Then(RemoveTempStep("unzip"))
                .ThenIf(twiceQueued, upgrade)
                .Finally(() => _log.Enqueue("finally"))
                .ExecuteAsync());

            Assert.Equal(1, twiceQueued.Executed);
            Assert.Equal(0, skipped.Executed);
            var expected = upgrade
                ? new[] { "unzip", "clean", "clean finish", "finally" }
                : new[] { "clean", "clean finish", "unzip", "finally" };
            Assert.Equal(expected, _log.ToArray());
        }

        [Fact]
        public void StepError_GoesToOnErrorWithTheStep_AndTheQueueGoesOn()
        {
            var failing = RemoveTempStep("missing", folderExists: false);
            var next = new LateStep("next", _log);
            var errors = new List<Tuple<object, object>>();

            WaitFor(new StepsQueue()
                .Then(failing)
                .Then(next)
                .OnError((sender, args) => errors.Add(Tuple.Create(sender, args.ExceptionObject)))
                .Finally(() => _log.Enqueue("finally"))
                .ExecuteAsync());

            var error = Assert.Single(errors);
            Assert.Same(failing, error.Item1);
            Assert.IsAssignableFrom<Exception>(error.Item2);
            Assert.Equal(new[] { "missing", "next", "next finish", "finally" }, _log.ToArray());
        }

        [Fact]
        public void Cancel_AbandonsTheRunningStep_RunsNoFurtherStepNorFinally()
        {
            var running = new LateStep("running", _log, 1000);
            var next = new LateStep("next", _log);
            var errors = 0;

            var task = new StepsQueue()
                .Then(running)
                .Then(next)
                .OnError((s, e) => errors++)
                .Finally(() => _log.Enqueue("finally"))
                .ExecuteAsync();
            SpinWait.SpinUntil(() => running.Executed == 1, 5000);
            StepsQueue.Cancel();

            // The queue ends without waiting for the running step's Finish
            Assert.True(task.Wait(500), "queue still waits for the canceled step");
            Assert.True(StepsQueue.IsAbort);
            Thread.Sleep(800);
            Assert.Equal(0, next.Executed);
            Assert.Equal(0, errors);
            Assert.DoesNotContain("finally", _log);

            // Cancel holds for the whole process: a later queue runs nothing
            var later = new LateStep("later", _log);
            WaitFor(new StepsQueue().Then(later).ExecuteAsync());
            Assert.Equal(0, later.Executed);
        }
    }
}
