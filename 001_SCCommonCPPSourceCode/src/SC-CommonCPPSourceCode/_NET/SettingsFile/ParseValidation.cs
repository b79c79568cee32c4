using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace Cyredor.SettingsFile
{
    /// <summary>
    /// These types occur during running of a CParseValidation and relate directly to the CValidation.
    /// </summary>
    public enum ParseValidationType
    {
        /// <summary>
        /// Unknown error occurred while parsing
        /// </summary>
        kUnknownError = 0,
        /// <summary>
        /// The section header was parsed incorrectly
        /// </summary>
        kInvalidSectionHeader = 1,
        /// <summary>
        /// No data was found
        /// </summary>
        kEmptySection = 2
    }

    /// <summary>
    /// A parse validation contains the information that is used to create
    /// a CValidation. See the CValidation object for more information on
    /// those requirements.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
    public sealed partial class ParseValidation : IDisposable
    {
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.DisposeManaged();
            else
                this.DisposeUnmanaged();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void DisposeManaged()
        {
            this.DisposeUnmanaged();
        }

        private unsafe CParseValidation* m_pWrap;
    }
};
