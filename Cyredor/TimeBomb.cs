using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace Cyredor
{
    /// <summary>
    /// This object checks for the existance of a "time bomb" and if it exists, fails to allow a .NET object to be created.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
    public sealed partial class TimeBomb : IDisposable
    {
        /// <summary>
        /// Both branches end in DisposeUnmanaged, so the flag does not change the result.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.DisposeManaged();
            else
                this.DisposeUnmanaged();
        }
        
        /// <summary>
        /// This function clears up all memory and unmanaged resources used by this class.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void DisposeManaged()
        {
            this.DisposeUnmanaged();
        }

        /// <summary>
        /// Checks for a time bomb: the user variable TimeBomb of the default application.
        /// </summary>
        /// <exception cref="InvalidOperationException">a time bomb exists</exception>
        public TimeBomb()
        {
            // Any non-empty value counts as a time bomb. A null or empty value lets construction
            // go ahead.
            if (!string.IsNullOrEmpty(Registry.UserVariables.Read("TimeBomb")))
                throw new InvalidOperationException("A time bomb exists for " + Registry.UserVariables.DefaultApplicationName);
        }

        /// <summary>
        /// Only clears the pointer.
        /// </summary>
        private unsafe void DisposeUnmanaged()
        {
            m_pWrap = null;
        }

        private unsafe CTimeBomb* m_pWrap;
    }
};
