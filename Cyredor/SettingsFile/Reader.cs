using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace Cyredor.SettingsFile
{
    /// <summary>
    /// The settings file reader is used to read a settings file.  The entire settings file is stored 
    /// in a C# Object instance of class SettingsFile.Reader and the sections can be accessed through the
    /// SectionNames, SectionOccurrences and SectionOccurrence properties.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
    public sealed partial class Reader : IDisposable
    {
        private void DisposeManaged()
        {
            this.DisposeUnmanaged();
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Disposing only clears the native pointer, so Sections stays usable afterwards.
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

        /// <summary>
        /// Reads a settings file.
        /// </summary>
        /// <param name="fileName">the settings file</param>
        public Reader(string fileName)
        {
            // The whole file is read and parsed here. Exceptions from File.ReadAllLines, such as
            // FileNotFoundException, reach the caller unwrapped. An empty file gives no sections.
            m_sections = new Sections(File.ReadAllLines(fileName));
        }

        /// <summary>
        /// The sections of the settings file.
        /// </summary>
        public Sections Sections
        {
            get { return m_sections; }
        }

        private unsafe void DisposeUnmanaged()
        {
            m_pWrap = null;
        }

        private Sections m_sections;
        private unsafe CSettingsFile* m_pWrap;
    }
};
