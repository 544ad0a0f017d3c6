using System.Collections.Concurrent;
using BraroTor.Threading;
using UnityEngine;

namespace BraroTor.Networking
{
    /// <summary>
    /// Runs tasks queued from any thread on the main thread, in order, once a frame.
    /// </summary>
    public class UnitySyncObject : MonoBehaviour
    {
        public static UnitySyncObject Singleton;

        private ConcurrentQueue<SyncObjectTask> m_tasks = new ConcurrentQueue<SyncObjectTask>();

        void Awake()
        {
            Singleton = this;
        }

        public void Enqueue(SyncObjectTask task)
        {
            m_tasks.Enqueue(task);
        }

        void Update()
        {
            SyncObjectTask task;
            while (m_tasks.TryDequeue(out task))
                task.Run();
        }

        public static void DebugLog(string message)
        {
            Debug.Log(message);
        }
    }
}
