using System;
using System.Threading;
using System.Windows;

namespace SyvoRio.Helpers
{
    /// <summary>
    /// Runs an action once Signal has been called count times; with the dispatcher flag the
    /// action is posted to the UI thread.
    /// </summary>
    public class WaitCountEvent
    {
        int fCount;
        readonly Action fDone;
        readonly bool fDispatch;

        public WaitCountEvent(int count, Action done, bool dispatch)
        {
            fCount = count;
            fDone = done;
            fDispatch = dispatch;
        }

        public WaitCountEvent(int count, Action done)
            : this(count, done, false)
        {
        }

        public void Signal()
        {
            if (Interlocked.Decrement(ref fCount) != 0 || fDone == null) return;
            if (fDispatch) Deployment.Current.Dispatcher.BeginInvoke(fDone);
            else fDone();
        }
    }
}
