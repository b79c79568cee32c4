/*
 * Parses a definition file once, at construction, and keeps its Sections. Derived classes query
 * those sections through the protected Sections property, and callers get the names through
 * SectionNames. Subclasses cast the native wrapper pointer to their own native type, and disposing
 * only clears it.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CSMNative;
using Cyredor.SettingsFile;

namespace Pellenex.CadStandards
{
    public partial class DefinitionFile : IDisposable
    {
        private unsafe CSM.CIniFile* m_pWrap;
        protected unsafe CSM.CIniFile* Wrapper
        {
            get { return this.m_pWrap; }
            set { this.m_pWrap = value; }
        }

        /// <summary>
        /// Reads an INI definition file: [section] headers and key=value lines.
        /// </summary>
        /// <param name="path">the definition file</param>
        public DefinitionFile(string path)
        {
            // The reader is disposed as soon as the sections are taken, so the parsed data has to
            // stay usable after it closes. Any error opening or parsing the path propagates out of
            // the constructor.
            using (Reader reader = new Reader(path))
            {
                m_Sections = reader.Sections;
            }
        }

        /// <summary>
        /// The section names of the definition file, sorted.
        /// </summary>
        public ReadOnlyCollection<string> SectionNames
        {
            get { return m_Sections.SectionNames; }
        }

        /// <summary>
        /// The sections of the definition file.
        /// </summary>
        protected Sections Sections
        {
            get { return m_Sections; }
        }

        private unsafe void DeleteWrapper()
        {
            m_pWrap = null;
        }

        private Sections m_Sections;

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // Both branches only clear the pointer, so the outcome is the same whether disposal is
            // explicit or not.
            if (disposing)
            {
                DeleteWrapper();
            }
            else
            {
                DeleteWrapper();
            }
        }

        #region IDisposable interface members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
