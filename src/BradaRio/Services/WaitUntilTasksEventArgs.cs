/*
 * Lets event handlers register asynchronous work that the raiser awaits afterwards. WaitUntil
 * starts the work at once and records its task, and RunAsync moves any failure into ExceptionsBag.
 * InvokeUntilExceptionAsync calls each subscriber synchronously and drains the recorded tasks
 * after each one. The caller awaits the returned tasks and then checks ExceptionsBag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BradaRio.Services
{
    public class WaitUntilTasksEventArgs : EventArgs
    {
        /// <summary>
        /// One shared instance, so exceptions added through it build up across every raise that
        /// uses it.
        /// </summary>
        public static new readonly WaitUntilTasksEventArgs Empty = new WaitUntilTasksEventArgs();

        private readonly List<Task> _tasks = new List<Task>();

        public ConcurrentBag<Exception> ExceptionsBag { get; private set; } = new ConcurrentBag<Exception>();

        /// <summary>
        /// Swaps in a new bag instead of emptying the old one, so a reference taken earlier still
        /// holds the old exceptions.
        /// </summary>
        public void ClearExceptions() => ExceptionsBag = new ConcurrentBag<Exception>();

        public void WaitUntil(Func<Task> action)
        {
            // The lock keeps registrations made from several threads consistent with TakeTasks
            // draining the list.
            lock (_tasks) _tasks.Add(RunAsync(action));
        }

        private async Task RunAsync(Func<Task> action)
        {
            try
            {
                // A synchronous throw from action is caught here as well, and the returned task
                // then completes without a fault.
                await action().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ExceptionsBag.Add(ex);
            }
        }

        internal List<Task> TakeTasks()
        {
            lock (_tasks)
            {
                var tasks = _tasks.ToList();
                _tasks.Clear();
                return tasks;
            }
        }
    }

    public static class WaitUntilTasksEventHandlerExtensions
    {
        // Calls each handler in turn until one throws; returns the tasks the handlers asked to wait for.
        public static IEnumerable<Task> InvokeUntilExceptionAsync(this EventHandler<WaitUntilTasksEventArgs> handler, object sender, WaitUntilTasksEventArgs args)
        {
            var tasks = new List<Task>();
            // A null handler makes this call throw, so the caller must first check that there are
            // subscribers.
            foreach (EventHandler<WaitUntilTasksEventArgs> h in handler.GetInvocationList())
            {
                try
                {
                    h(sender, args);
                }
                catch (Exception ex)
                {
                    args.ExceptionsBag.Add(ex);
                    break;
                }
                finally
                {
                    // Runs on the throw path too, so tasks that the failing handler registered
                    // before it threw are still returned.
                    tasks.AddRange(args.TakeTasks());
                }
            }
            return tasks;
        }
    }
}
