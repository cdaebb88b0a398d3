// Stand-in for the Silverlight runtime: System.Windows.Threading.Dispatcher (the UI thread's queue), one background thread.
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>
    /// Runs posted actions one after another, in order, on one dedicated background thread
    /// (started on first use). An exception thrown by a posted action is written to standard
    /// error and the thread goes on with the next action.
    /// </summary>
    public sealed class Dispatcher
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly object startLock = new object();
        private volatile Thread thread;

        internal Dispatcher()
        {
        }

        /// <summary>True when called on the dispatcher thread.</summary>
        public bool CheckAccess()
        {
            return thread != null && Thread.CurrentThread == thread;
        }

        public void BeginInvoke(Action a)
        {
            if (a == null)
                throw new ArgumentNullException("a");
            Post(a);
        }

        /// <summary>
        /// Runs the action on the dispatcher thread (directly when already on it) and returns when it
        /// is done; everything posted before it has run by then. An exception it throws is rethrown here.
        /// </summary>
        public void Invoke(Action a)
        {
            if (a == null)
                throw new ArgumentNullException("a");
            if (CheckAccess())
            {
                a();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim(false))
            {
                Post(() =>
                {
                    try
                    {
                        a();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
                error.Throw();
        }

        private void Post(Action a)
        {
            EnsureStarted();
            queue.Add(a);
        }

        private void EnsureStarted()
        {
            if (thread != null)
                return;
            lock (startLock)
            {
                if (thread != null)
                    return;
                Thread t = new Thread(Run);
                t.IsBackground = true;
                t.Name = "Silverlight dispatcher";
                t.Start();
                thread = t;
            }
        }

        private void Run()
        {
            foreach (Action a in queue.GetConsumingEnumerable())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Dispatcher: a posted action failed: " + e);
                }
            }
        }
    }
}
