using System;
using System.Reflection;

namespace Cyredor
{
    /// <summary>
    /// Starts an application on the Cyredor library: records the application and its assembly for the
    /// user variables and the version block, then checks for a time bomb.  Several may be alive at once;
    /// the last one disposed forgets the application.
    /// </summary>
    public sealed class StartupController : IDisposable
    {
        /// <summary>
        /// Starts the application.
        /// </summary>
        /// <param name="application">The application name, the default for the user variables</param>
        /// <param name="assembly">The application's assembly</param>
        /// <exception cref="InvalidOperationException">a time bomb exists</exception>
        public StartupController(string application, Assembly assembly)
        {
            // These are static, so each new controller replaces the application and assembly
            // recorded by an earlier one.
            m_application = application;
            m_assembly = assembly;
            // The count is raised before the check so that the Dispose in the catch block balances
            // it.
            ++m_started;
            try
            {
                // Only the constructor's check is wanted, so the object is disposed straight away.
                new TimeBomb().Dispose();
            }
            catch
            {
                // Undoes the count before rethrowing. If no other controller is alive, the
                // application is forgotten too.
                this.Dispose();
                throw;
            }
        }

        internal static string Application
        {
            get { return m_application; }
        }

        internal static Assembly Assembly
        {
            get { return m_assembly; }
        }

        /// <summary>
        /// Stops the application; the last one stopped forgets it.
        /// </summary>
        public void Dispose()
        {
            // This guard stops a second Dispose from lowering the shared count twice.
            if (m_disposed)
                return;
            m_disposed = true;
            if (--m_started == 0)
            {
                // Reset to an empty string rather than null, matching the initial value.
                m_application = string.Empty;
                m_assembly = null;
            }
        }

        private static int m_started;
        private static string m_application = string.Empty;
        private static Assembly m_assembly;
        private bool m_disposed;
    }
};
