using System.Threading;
using log4net;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// A background thread whose OnDoWork loop polls HasTerminateRequest and SuspendIfNeeded:
    /// Suspend parks the loop at its next SuspendIfNeeded until Resume, Terminate ends it.
    /// </summary>
    public abstract class SuspendableThread
    {
        private readonly ManualResetEvent resumeEvent = new ManualResetEvent(true);
        private readonly ManualResetEvent terminateEvent = new ManualResetEvent(false);
        private readonly Thread thread;
        protected ILog log;

        protected SuspendableThread()
        {
            thread = new Thread(OnDoWork);
            thread.IsBackground = true;
        }

        public ThreadState ThreadState
        {
            get { return thread.ThreadState; }
        }

        public void Start()
        {
            thread.Start();
        }

        public void Suspend()
        {
            resumeEvent.Reset();
        }

        public void Resume()
        {
            resumeEvent.Set();
        }

        public void Terminate()
        {
            terminateEvent.Set();
            resumeEvent.Set();
        }

        public void TerminateAndWait()
        {
            Terminate();
            if (thread.ThreadState != ThreadState.Unstarted)
                thread.Join();
        }

        protected bool HasTerminateRequest()
        {
            return terminateEvent.WaitOne(0);
        }

        /// <summary>Waits while suspended; true when termination was asked for meanwhile.</summary>
        protected bool SuspendIfNeeded()
        {
            resumeEvent.WaitOne();
            return HasTerminateRequest();
        }

        protected abstract void OnDoWork();
    }
}
