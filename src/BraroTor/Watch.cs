using System.Diagnostics;

namespace BraroTor
{
    /// <summary>
    /// Elapsed time since Start or the last Reset, readable from any thread; a watch never
    /// started reads 0.
    /// </summary>
    public class Watch
    {
        private Stopwatch m_stopwatch = new Stopwatch();

        public void Start()
        {
            lock (m_stopwatch)
                m_stopwatch.Start();
        }

        public void Reset()
        {
            lock (m_stopwatch)
                m_stopwatch.Restart();
        }

        public double ElapsedSeconds
        {
            get
            {
                lock (m_stopwatch)
                    return m_stopwatch.Elapsed.TotalSeconds;
            }
        }
    }
}
