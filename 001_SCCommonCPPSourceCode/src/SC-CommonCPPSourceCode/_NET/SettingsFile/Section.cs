using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;
using Cyredor;

namespace Cyredor.SettingsFile
{
    /// <summary>
    /// This object stores all the information about a given Section
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
    public sealed partial class Section : IDisposable
    {
        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Inequality(Section section)
        {
            return !this.op_Equality(section);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(Object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            else
                return op_Equality((Section)obj);
        }

        public override int GetHashCode()
        {
            return this.Lines.GetHashCode() ^ this.Comments.GetHashCode() ^ this.Dirty.GetHashCode();
        }

        /// <summary>
        /// Destroys any unmanaged resources held by this object
        /// </summary>
        /// <param name="disposing">true if unmanaged objects are to be cleaned up and shut down</param>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.DisposeManaged();
            else
                this.DisposeUnmanaged();
        }

        /// <summary>
        /// This function clears up all memory and unmanaged resources used by this class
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

        private unsafe CSection* m_pWrap;
    }
};
