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
            // Both branches end in DisposeUnmanaged, which only clears the native pointer, so the
            // line data stays readable.
            if (disposing)
                this.DisposeManaged();
            else
                this.DisposeUnmanaged();
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed only after cleanup has run.
            GC.SuppressFinalize(this);
        }

        private void DisposeManaged()
        {
            this.DisposeUnmanaged();
        }

        /// <summary>
        /// Creates a parse validation found at a line of a settings file.
        /// </summary>
        /// <param name="parseValidationType">what was found</param>
        /// <param name="lineNumber">the number of the line, from 1</param>
        /// <param name="line">the text of the line</param>
        internal ParseValidation(ParseValidationType parseValidationType, int lineNumber, string line)
        {
            // Sections passes the index of the raw file line plus 1, and the line as read, before
            // trimming.
            m_parseValidationType = parseValidationType;
            m_lineNumber = lineNumber;
            m_line = line;
        }

        /// <summary>
        /// What was found.
        /// </summary>
        public ParseValidationType ParseValidationType
        {
            get { return m_parseValidationType; }
        }

        /// <summary>
        /// The number of the line where it was found, from 1.
        /// </summary>
        public int LineNumber
        {
            // Counts from 1; subtract 1 to index the array returned by File.ReadAllLines.
            get { return m_lineNumber; }
        }

        /// <summary>
        /// The text of the line where it was found.
        /// </summary>
        public string Line
        {
            get { return m_line; }
        }

        private unsafe void DisposeUnmanaged()
        {
            m_pWrap = null;
        }

        /// <summary>
        /// Set once by the constructor and exposed read-only by the properties.
        /// </summary>
        private ParseValidationType m_parseValidationType;
        private int m_lineNumber;
        private string m_line;
        private unsafe CParseValidation* m_pWrap;
    }
};
