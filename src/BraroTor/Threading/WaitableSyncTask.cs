using System.Threading;

namespace BraroTor.Threading
{
    /// <summary>
    /// A task whose caller can block until the main thread has run it.
    /// </summary>
    public class WaitableSyncTask : SyncObjectTask
    {
        private ManualResetEventSlim m_done = new ManualResetEventSlim(false);

        public WaitableSyncTask(SyncObjectTaskAction action, params object[] parameters) :
            base(action, parameters)
        {
        }

        public override object Run()
        {
            try
            {
                return base.Run();
            }
            finally
            {
                m_done.Set();
            }
        }

        public void WaitDone()
        {
            m_done.Wait();
        }
    }
}
