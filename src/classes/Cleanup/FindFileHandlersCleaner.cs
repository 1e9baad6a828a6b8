/*
 * Closes Win32 find handles on a background task. Callers enqueue a handle with AddHandlerToClean,
 * which sets an event that wakes the worker. The worker drains the queue with FindClose, resets
 * the event and waits again. The constructor starts the task. CancelTask or Dispose cancels the
 * token and sets the event so the worker wakes, drains the queue once more and exits. It then
 * waits for the task and disposes and nulls the shared state. After cancellation,
 * AddHandlerToClean returns false and leaves the handle with the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace DD.classes.Cleanup
{
    internal class FindFileHandlersCleaner: IDisposable
    {
        private ConcurrentQueue<IntPtr> findFileOpenedHandlers;
        private CancellationTokenSource ctsForCloseTask;
        private Task taskForCloseFindFileOpenedHandlers;
        private ManualResetEventSlim needToCloseNextHandlers = new ManualResetEventSlim(false);
        public FindFileHandlersCleaner()
        {
            StartTask();
        }

        ~FindFileHandlersCleaner()
        {
            Dispose();
        }

        private void StartTask()
        {
            if (taskForCloseFindFileOpenedHandlers == null)
            {
                ctsForCloseTask = new CancellationTokenSource();
                findFileOpenedHandlers = new ConcurrentQueue<IntPtr>();
                taskForCloseFindFileOpenedHandlers = Task.Run(() => { BackgroundWorker(ctsForCloseTask.Token); });
            }
        }

        public void CancelTask()
        {
            if (ctsForCloseTask == null)
            {
                return;
            }
            ctsForCloseTask.Cancel();
            if (!needToCloseNextHandlers.IsSet)
            {
                needToCloseNextHandlers.Set();
            }
            taskForCloseFindFileOpenedHandlers.Wait();

            taskForCloseFindFileOpenedHandlers.Dispose();
            ctsForCloseTask.Dispose();
            needToCloseNextHandlers.Dispose();

            taskForCloseFindFileOpenedHandlers = null;
            ctsForCloseTask = null;
            findFileOpenedHandlers = null;
            needToCloseNextHandlers = null;
        }

        public bool AddHandlerToClean(IntPtr openHandler)
        {
            if (taskForCloseFindFileOpenedHandlers != null && ctsForCloseTask != null && !ctsForCloseTask.IsCancellationRequested)
            {
                // Throttles producers: when more than 200 handles are queued, the caller sleeps
                // 500 ms once before enqueueing, which gives the worker time to drain. The queue
                // itself has no size cap.
                if (findFileOpenedHandlers.Count > 200)
                {
                    Thread.Sleep(500);
                }
                findFileOpenedHandlers.Enqueue(openHandler);
                needToCloseNextHandlers.Set();
                return true;
            }
            return false;
        }

        public void BackgroundWorker(CancellationToken token)
        {
            while (true)
            {
                needToCloseNextHandlers.Wait();
                while (!findFileOpenedHandlers.IsEmpty)
                {
                    findFileOpenedHandlers.TryDequeue(out var h);
                    Win32Interop.FindClose(h);
                }

                // Cancellation is checked only after draining, so handles queued before CancelTask
                // set the event are still closed before the loop ends.
                if (token.IsCancellationRequested)
                {
                    break;
                }

                needToCloseNextHandlers.Reset();
            }
        }

        public void Dispose()
        {
            if (ctsForCloseTask != null)
            {
                CancelTask();
            }
        }

    }
}
