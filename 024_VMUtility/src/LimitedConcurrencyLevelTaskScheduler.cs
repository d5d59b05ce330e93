/*
 * Limits how many thread-pool work items drain one shared first-in, first-out list of tasks.
 * QueueTask appends a task and starts a new pool item only while fewer than the maximum are queued
 * or running. Each item runs ProcessItems, which takes tasks from the head until the list is empty
 * and then decrements the count. The list and the counter are only touched under the lock on
 * tasks. A thread-static flag lets a task be run inline only on a thread that is already draining
 * this list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VM.Utility
{
    /// <summary>
    /// Task scheduler that runs at most maxDegreeOfParallelism tasks at once on the thread pool,
    /// in queue order.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        /// <summary>
        /// True only while the current pool thread is inside ProcessItems; because it is per
        /// thread, inlining anywhere else is refused.
        /// </summary>
        [ThreadStatic]
        private static bool currentThreadIsProcessingItems;

        private readonly LinkedList<Task> tasks = new LinkedList<Task>();
        private readonly int maxDegreeOfParallelism;
        /// <summary>
        /// Counts pool items that have been started and not yet finished. For example, with a
        /// maximum of 2 and five tasks queued quickly, only the first two QueueTask calls start
        /// items, and those two items run all five tasks.
        /// </summary>
        private int delegatesQueuedOrRunning;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public sealed override int MaximumConcurrencyLevel => maxDegreeOfParallelism;

        protected sealed override void QueueTask(Task task)
        {
            lock (tasks)
            {
                tasks.AddLast(task);
                if (delegatesQueuedOrRunning < maxDegreeOfParallelism)
                {
                    ++delegatesQueuedOrRunning;
                    ThreadPool.UnsafeQueueUserWorkItem(_ => ProcessItems(), null);
                }
            }
        }

        private void ProcessItems()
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
                            // Decremented in the same lock as the empty check, so a QueueTask that
                            // races with this exit sees the lower count and starts a new item.
                            --delegatesQueuedOrRunning;
                            break;
                        }
                        item = tasks.First.Value;
                        tasks.RemoveFirst();
                    }
                    TryExecuteTask(item);
                }
            }
            finally
            {
                currentThreadIsProcessingItems = false;
            }
        }

        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (!currentThreadIsProcessingItems) return false;
            // A queued task runs here only if it can still be taken out of the list, so a pool
            // item cannot run it a second time.
            if (taskWasPreviouslyQueued && !TryDequeue(task)) return false;
            return TryExecuteTask(task);
        }

        protected sealed override bool TryDequeue(Task task)
        {
            lock (tasks) return tasks.Remove(task);
        }

        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            bool lockTaken = false;
            try
            {
                // Does not wait for the lock; when the lock is busy, it throws
                // NotSupportedException instead of returning a list.
                Monitor.TryEnter(tasks, ref lockTaken);
                if (lockTaken) return tasks.ToArray();
                throw new NotSupportedException();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(tasks);
            }
        }
    }
}
