using System.Threading;

namespace BootManagerGUI
{
    // Runs a long job, such as programming the flash, on a background thread
    internal class Task
    {
        // The work attached to a task; returns true when the job succeeded
        public delegate bool TaskEvent();

        // The work to do on the next StartTask
        public event TaskEvent OnStartWork;

        // The name of the task, shown when another request has to wait for it
        private string m_name;
        // The thread that does the work
        private Thread m_thread;
        // Set while the work runs
        private volatile bool m_running;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public bool IsRunning()
        {
            return m_running;
        }

        // Start the attached work on a new thread. The handlers are detached here, so each
        // run does only the work attached for it.
        public void StartTask()
        {
            TaskEvent work = OnStartWork;
            OnStartWork = null;
            if (work == null)
            {
                return;
            }

            m_running = true;
            m_thread = new Thread(delegate()
            {
                try
                {
                    work();
                }
                finally
                {
                    m_running = false;
                }
            });
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        // End the running work, e.g. when the application is closed
        public void StopTask()
        {
            if (m_thread != null && m_thread.IsAlive)
            {
                m_thread.Abort();
            }
            m_running = false;
        }
    }
}
