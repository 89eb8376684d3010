/*
 * Limits concurrency by counting thread-pool work items rather than owning threads: QueueTask
 * appends to a linked list and starts a work item only while fewer than the maximum are queued or
 * running. Each work item runs ProcessItems, taking tasks from the list until it is empty. Every
 * access to the list is under a lock on the list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Runs its tasks on the thread pool, at most maxDegreeOfParallelism at a time, in the order
    /// they were queued.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        /// <summary>
        /// True only on a pool thread while it is inside ProcessItems, which lets
        /// TryExecuteTaskInline recognise this scheduler's own threads.
        /// </summary>
        [ThreadStatic]
        private static bool _currentThreadIsProcessingItems;

        private readonly LinkedList<Task> _tasks = new();
        private readonly int _maxDegreeOfParallelism;
        /// <summary>
        /// Work items started and not yet finished, changed only under the list's lock; with a
        /// maximum of 2 and 5 tasks queued, two work items start and share the five.
        /// </summary>
        private int _delegatesQueuedOrRunning;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1)
                throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));

            _maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public sealed override int MaximumConcurrencyLevel => _maxDegreeOfParallelism;

        protected sealed override void QueueTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);
                if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism)
                {
                    _delegatesQueuedOrRunning++;
                    // UnsafeQueueUserWorkItem does not carry the caller's execution context to the
                    // work item.
                    ThreadPool.UnsafeQueueUserWorkItem(_ => ProcessItems(), null);
                }
            }
        }

        /// <summary>
        /// One pool thread takes queued tasks until the queue is empty.
        /// </summary>
        private void ProcessItems()
        {
            _currentThreadIsProcessingItems = true;
            try
            {
                while (true)
                {
                    Task item;
                    lock (_tasks)
                    {
                        if (_tasks.Count == 0)
                        {
                            // Decrementing under the same lock as the empty check means a task
                            // queued right after sees the lower count and starts a new work item.
                            _delegatesQueuedOrRunning--;
                            break;
                        }

                        item = _tasks.First!.Value;
                        _tasks.RemoveFirst();
                    }

                    TryExecuteTask(item);
                }
            }
            finally
            {
                _currentThreadIsProcessingItems = false;
            }
        }

        /// <summary>
        /// Inlines only on a thread that is already running this scheduler's tasks.
        /// </summary>
        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (!_currentThreadIsProcessingItems)
                return false;

            // A task still in the list is removed first, so that a worker does not run it a second
            // time.
            if (taskWasPreviouslyQueued && !TryDequeue(task))
                return false;

            return TryExecuteTask(task);
        }

        protected sealed override bool TryDequeue(Task task)
        {
            lock (_tasks)
                return _tasks.Remove(task);
        }

        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            // A copy is returned so it can be enumerated outside the lock.
            lock (_tasks)
                return _tasks.ToArray();
        }
    }
}
