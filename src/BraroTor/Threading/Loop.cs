using System;
using System.Threading;
using UnityEngine;

namespace BraroTor.Threading
{
    /// <summary>
    /// Runs an action on a background thread, sleeping IterationInterval milliseconds between
    /// runs, until Stop. An exception in one run is logged and the loop goes on.
    /// </summary>
    public class Loop
    {
        private Action m_iteration;
        private ManualResetEvent m_stop = new ManualResetEvent(false);
        private Thread m_thread;
        private long m_iterationInterval;

        public Loop(Action iteration)
        {
            m_iteration = iteration;
        }

        public long IterationInterval
        {
            get { return m_iterationInterval; }
            set { m_iterationInterval = value; }
        }

        public void Start()
        {
            m_stop.Reset();
            m_thread = new Thread(run) { IsBackground = true };
            m_thread.Start();
        }

        public void Stop()
        {
            m_stop.Set();
            if (m_thread != null && m_thread != Thread.CurrentThread)
                m_thread.Join();
        }

        private void run()
        {
            while (!m_stop.WaitOne(0))
            {
                try
                {
                    m_iteration();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
                m_stop.WaitOne(TimeSpan.FromMilliseconds(IterationInterval));
            }
        }
    }
}
