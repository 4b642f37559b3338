/*
 * Uses a named mutex, created on construction and released on disposal, so that a process can tell
 * whether another process of the same application already holds it.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Core.Support {
    public class SingleInstance : IDisposable {
        private bool m_disposed;
        private readonly Mutex m_mutex;
        private readonly bool m_isFirstInstance;
        public bool IsFirstInstance => m_isFirstInstance;

        public SingleInstance() {
            // Backslashes are replaced because a backslash in a mutex name is read as a kernel
            // namespace separator.
            var mutexName = Application.CommonAppDataPath.Replace("\\", "_");
            m_mutex = new Mutex(true, mutexName, out var isFirstInstance);
            m_isFirstInstance = isFirstInstance;
        }

        public void Dispose() {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) {
            if (m_disposed) {
                return;
            }

            if (disposing) {
                // Only the instance that created the mutex owns it, and ReleaseMutex throws when
                // called by a non-owner.
                if (m_mutex != null && m_isFirstInstance) {
                    m_mutex.ReleaseMutex();
                    m_mutex.Close();
                }

                GC.SuppressFinalize(this);
            }

            m_disposed = true;
        }

        ~SingleInstance() {
            Dispose(false);
        }
    }
}
