using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
            // The exact type must match, so null or another type compares unequal instead of
            // throwing.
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
            // Both branches end in DisposeUnmanaged, which only clears the native pointer; Lines
            // and Comments stay readable.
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

        /// <summary>
        /// Creates a section occurrence as read from a settings file.
        /// </summary>
        /// <param name="lines">its lines, in file order</param>
        /// <param name="comments">its comments, in file order</param>
        internal Section(List<string> lines, List<string> comments)
        {
            // AsReadOnly wraps the lists rather than copying them, so they must not change
            // afterwards. Sections creates new lists for every header for this reason.
            m_lines = lines.AsReadOnly();
            m_comments = comments.AsReadOnly();
        }

        /// <summary>
        /// The lines of this section occurrence, in file order.
        /// </summary>
        public ReadOnlyCollection<string> Lines
        {
            get { return m_lines; }
        }

        /// <summary>
        /// The comments of this section occurrence, in file order.
        /// </summary>
        public ReadOnlyCollection<string> Comments
        {
            get { return m_comments; }
        }

        /// <summary>
        /// Whether this section occurrence was changed since it was read; a section as read is not.
        /// </summary>
        public bool Dirty
        {
            // A section built from a file is never dirty, so read sections always agree on Dirty
            // when compared.
            get { return false; }
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Equality(Section section)
        {
            // Order matters: the same lines in a different order make sections unequal. Comments
            // count too, so occurrences that differ only in a comment are unequal.
            return this.Lines.SequenceEqual(section.Lines) &&
                   this.Comments.SequenceEqual(section.Comments) &&
                   this.Dirty == section.Dirty;
        }

        private unsafe void DisposeUnmanaged()
        {
            m_pWrap = null;
        }

        private ReadOnlyCollection<string> m_lines;
        private ReadOnlyCollection<string> m_comments;
        private unsafe CSection* m_pWrap;
    }
};
