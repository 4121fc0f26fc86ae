using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SetupWPF.Base.Logging;

namespace SetupWPF.Model.Steps
{
    /// <summary>
    /// Runs steps one after another on its own thread. The next step starts when the running one
    /// raises Finish (not when its Execute returns). A step error goes to the OnError handler and the
    /// queue goes on; Finally runs after the last step. Cancel stops every queue of the process:
    /// no further step, no Finally, a step still waiting for its Finish is abandoned.
    /// </summary>
    public class StepsQueue
    {
        private static volatile bool _isAbort;

        private static event Action Canceled;

        private readonly List<IProcessStep> _steps = new List<IProcessStep>();

        private UnhandledExceptionEventHandler _onError;
        private Action _finally;
        private Action<int> _onProgress;
        private int _lastProgress = -1;

        public static bool IsAbort => _isAbort;

        public static void Cancel()
        {
            Logger.Log("StepsQueue canceled");
            _isAbort = true;
            Canceled?.Invoke();
        }

        public StepsQueue Then(IProcessStep step)
        {
            _steps.Add(step);
            return this;
        }

        public StepsQueue Then<T>() where T : IProcessStep, new()
        {
            return Then(new T());
        }

        public StepsQueue ThenIf(IProcessStep step, bool shouldExecute)
        {
            if (shouldExecute)
            {
                _steps.Add(step);
            }

            return this;
        }

        /// <summary>
        /// The handler gets the failed step as sender and the error wrapped in the args.
        /// </summary>
        public StepsQueue OnError(UnhandledExceptionEventHandler handler)
        {
            _onError = handler;
            return this;
        }

        public StepsQueue Finally(Action action)
        {
            _finally = action;
            return this;
        }

        /// <summary>
        /// Overall progress of the queue, 0-100.
        /// </summary>
        public StepsQueue OnProgress(Action<int> onProgress)
        {
            _onProgress = onProgress;
            return this;
        }

        public void Execute()
        {
            ExecuteAsync();
        }

        /// <summary>
        /// Starts the steps on a new thread; the task completes after Finally, or on Cancel.
        /// </summary>
        public Task ExecuteAsync()
        {
            return Task.Factory.StartNew(Run, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        private void Run()
        {
            try
            {
                for (var i = 0; i < _steps.Count; i++)
                {
                    if (IsAbort)
                    {
                        return;
                    }

                    RunStep(_steps[i], i);
                }

                if (IsAbort)
                {
                    return;
                }

                _finally?.Invoke();
            }
            catch (Exception e)
            {
                Logger.LogError($"[StepsQueue] {e}");
                throw;
            }
        }

        private void RunStep(IProcessStep step, int index)
        {
            // Not disposed: a step may still raise Finish on another thread after the queue moved on.
            var finished = new ManualResetEventSlim(false);
            EventHandler onFinish = (s, a) => finished.Set();
            EventHandler onError = (s, a) => RaiseError(step, s, a);
            Action<double> onProgress = p => ReportProgress(index, p);
            Action onCanceled = () => finished.Set();

            Canceled += onCanceled;
            step.Finish += onFinish;
            step.OnError += onError;
            step.OnProgress += onProgress;

            try
            {
                if (!IsAbort)
                {
                    Logger.Log($"StepsQueue: {step.GetType().Name}");
                    try
                    {
                        step.Execute();
                    }
                    catch (Exception e)
                    {
                        // A step that throws will not raise Finish: report it and go on.
                        Logger.LogError($"[StepsQueue] {step.GetType().Name}: {e}");
                        RaiseError(step, step, new UnhandledExceptionEventArgs(e, false));
                        finished.Set();
                    }

                    finished.Wait();
                }
            }
            finally
            {
                Canceled -= onCanceled;
                step.Finish -= onFinish;
                step.OnError -= onError;
                step.OnProgress -= onProgress;
            }

            if (!IsAbort)
            {
                ReportProgress(index, 100);
            }
        }

        private void RaiseError(IProcessStep step, object sender, EventArgs args)
        {
            if (IsAbort)
            {
                return;
            }

            var exceptionArgs = args as UnhandledExceptionEventArgs;
            if (exceptionArgs == null)
            {
                // Steps raise OnError with EventArgs.Empty; some pass the error text as sender.
                var message = sender as string ?? $"{step.GetType().Name} failed";
                exceptionArgs = new UnhandledExceptionEventArgs(new Exception(message), false);
            }

            Logger.LogError($"[StepsQueue] {step.GetType().Name} error: {(exceptionArgs.ExceptionObject as Exception)?.Message}");
            _onError?.Invoke(step, exceptionArgs);
        }

        private void ReportProgress(int index, double stepProgress)
        {
            if (_onProgress == null)
            {
                return;
            }

            var value = Math.Max(0, Math.Min(100, stepProgress));
            var progress = (int)((index * 100 + value) / _steps.Count);

            if (Interlocked.Exchange(ref _lastProgress, progress) == progress)
            {
                return;
            }

            _onProgress(progress);
        }
    }
}
