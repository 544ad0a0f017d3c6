namespace BraroTor.Threading
{
    /// <summary>
    /// An action with its parameters, run on the main thread by UnitySyncObject.
    /// </summary>
    public class SyncObjectTask
    {
        private SyncObjectTaskAction m_action;
        private object[] m_parameters;

        public SyncObjectTask(SyncObjectTaskAction action, params object[] parameters)
        {
            m_action = action;
            m_parameters = parameters;
        }

        public virtual object Run()
        {
            return m_action(m_parameters);
        }
    }
}
