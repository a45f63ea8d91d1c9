/*
 * A TaskScheduler that keeps queued tasks in a locked linked list and drains them on thread-pool
 * work items, never more than the configured count at once. The list and the count of running work
 * items share one lock, which keeps a task from being left queued with no worker to run it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VinMobileA
{
    /// <summary>
    /// Runs queued tasks on the thread pool with at most maxDegreeOfParallelism at a time.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        /// <summary>
        /// True only on threads draining this scheduler's queue, so inlining happens only there and
        /// inlined work stays within the limit.
        /// </summary>
        [ThreadStatic]
        private static bool currentThreadIsProcessingItems;
        private readonly LinkedList<Task> tasks = new LinkedList<Task>();
        private readonly int maxDegreeOfParallelism;
        private int delegatesQueuedOrRunning;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        protected sealed override void QueueTask(Task task)
        {
            lock (tasks)
            {
                tasks.AddLast(task);
                // Example: with a limit of 2 and five tasks queued at once, two work items start
                // and each keeps taking tasks until the list is empty.
                if (delegatesQueuedOrRunning < maxDegreeOfParallelism)
                {
                    ++delegatesQueuedOrRunning;
                    NotifyThreadPoolOfPendingWork();
                }
            }
        }

        private void NotifyThreadPoolOfPendingWork()
        {
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                currentThreadIsProcessingItems = true;
                try
                {
                    while (true)
                    {
                        Task item;
                        lock (tasks)
                        {
                            if (tasks.Count == 0)
                            {
                                // Decrementing under the same lock as the empty check lets a task
                                // queued right after see a free slot and start a new worker.
                                --delegatesQueuedOrRunning;
                                break;
                            }
                            item = tasks.First.Value;
                            tasks.RemoveFirst();
                        }
                        base.TryExecuteTask(item);
                    }
                }
                finally
                {
                    currentThreadIsProcessingItems = false;
                }
            }, null);
        }

        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (!currentThreadIsProcessingItems) return false;
            // A task that was queued must be removed from the list first, or a worker could run it
            // a second time.
            if (taskWasPreviouslyQueued && !TryDequeue(task)) return false;
            return base.TryExecuteTask(task);
        }

        protected sealed override bool TryDequeue(Task task)
        {
            lock (tasks) return tasks.Remove(task);
        }

        public sealed override int MaximumConcurrencyLevel
        {
            get { return maxDegreeOfParallelism; }
        }

        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            lock (tasks) return tasks.ToArray();
        }
    }
}
