namespace NinjaCrash.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Defines a single-producer, multiple-consumer task execution collection.
    /// </summary>
    public sealed class TaskManager
    {
        /// <summary>
        /// Hardware threads not running a task; a task runs only after taking one, so at most three
        /// run at once.
        /// </summary>
        private readonly Queue<int> _availableCpus;
        private readonly int _cpuCount;
        /// <summary>
        /// Threads started by AddTask that have not yet left BeginTask; guarded by locking the list
        /// itself.
        /// </summary>
        private readonly List<Thread> _activeThreads = new List<Thread>();

        /// <summary>
        /// Initializes an instance of the <see cref="TaskManager"/> class.
        /// </summary>
        public TaskManager()
        {
            // Must equal the number of hardware threads enqueued below.
            _cpuCount = 3;
            _availableCpus = new Queue<int>(_cpuCount);
            _availableCpus.Enqueue((int)X360HardwareThread.Core0Thread1);
            _availableCpus.Enqueue((int)X360HardwareThread.Core1Thread1);
            _availableCpus.Enqueue((int)X360HardwareThread.Core2Thread1);
        }

        private void ExecuteTask(Action task)
        {
            int hardwareThreadIndex;
            lock (_availableCpus)
            {
                // A loop rather than a single wait: a woken thread may find the freed slot already
                // taken by another.
                while (_availableCpus.Count == 0)
                {
                    // Prevent quadratic explosion - unbound threads leads to some nasty
                    // thread starvation problems. When at least one CPU is available,
                    // this thread is signaled.
                    Monitor.Wait(_availableCpus);
                }

                hardwareThreadIndex = _availableCpus.Dequeue();
            }

            // The finally returns the slot even when the task throws; otherwise waiting tasks
            // would block forever.
            try
            {
                // This call is conditional on XBOX360, so elsewhere it is dropped but the
                // three-slot limit still applies.
                ThreadUtils.SetCurrentHardwareThread((X360HardwareThread)hardwareThreadIndex);
                task();
            }
            finally
            {
                // Allow a new job to start up, grab this now-open CPU, wait and then signal.
                lock (_availableCpus)
                {
                    _availableCpus.Enqueue(hardwareThreadIndex);
                    Monitor.Pulse(_availableCpus);
                }
            }
        }

        private void BeginTask(object parameter)
        {
            try
            {
                var task = (Action)parameter;
                this.ExecuteTask(task);
            }
            finally
            {
                // Runs even when the task throws, so finished threads always leave the list.
                lock (_activeThreads)
                {
                    _activeThreads.Remove(Thread.CurrentThread);
                }
            }
        }

        /// <summary>
        /// Starts the specified <paramref name="task"/>.
        /// </summary>
        public Thread AddTask(Action task)
        {
            Thread result = AddTask(task, null);
            return result;
        }

        /// <summary>
        /// Starts the specified <paramref name="task"/>.
        /// </summary>
        public Thread AddTask(Action task, string threadName)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            var result = new Thread(BeginTask);
            result.Name = threadName;
            // Registered before Start, so JoinCurrent can see it and BeginTask's removal cannot
            // run before the add.
            lock (_activeThreads)
            {
                _activeThreads.Add(result);
            }

            result.Start(task);
            return result;
        }

        /// <summary>
        /// Waits for all tasks to complete execution.
        /// </summary>
        public void JoinCurrent()
        {
            Thread[] currentThreads;
            lock (_activeThreads)
            {
                // Snapshot under the lock; tasks added later are not waited for. Joining outside
                // the lock lets finishing threads remove themselves.
                currentThreads = _activeThreads.ToArray();
            }

            foreach (Thread thread in currentThreads)
            {
                thread.Join();
            }
        }
    }
}
