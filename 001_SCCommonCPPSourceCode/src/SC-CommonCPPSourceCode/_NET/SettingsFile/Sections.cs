using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace Cyredor.SettingsFile
{
    /// <summary>
    /// The event data used for all validation events.
    /// </summary>
    /// <param name="sectionName">The section that has a validation issue</param>
    /// <param name="occurrence">The specific occurrence of the section that has a validation issue</param>
    /// <param name="validationMessages">Validation error messages</param>
    public class ValidationEventArgs : EventArgs
    {
        public ValidationEventArgs(string sectionName, int occurrence, SortedDictionary<ValidationApplication, SortedDictionary<ValidationLevel, List<Validation>>> validationMessages)
        {
            m_sectionName = sectionName;
            m_occurrence = occurrence;
            m_validationMessages = validationMessages;
        }

        public string SectionName
        {
            get { return m_sectionName; }
        }

        public int Occurrence
        {
            get { return m_occurrence; }
        }

        public SortedDictionary<ValidationApplication, SortedDictionary<ValidationLevel, List<Validation>>> ValidationMessages
        {
            get { return m_validationMessages; }
        }

        private string m_sectionName;
        private int m_occurrence;
        private SortedDictionary<ValidationApplication, SortedDictionary<ValidationLevel, List<Validation>>> m_validationMessages;
    }

    /// <summary>
    /// This object stores Section objects in a sorted dictionary with the key being the section name 
    /// and the value being the Section object itself.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
    public sealed partial class Sections : IDisposable
    {
        public event System.EventHandler<ValidationEventArgs> OnValidationEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_validationEvent = (EventHandler<ValidationEventArgs>)Delegate.Combine(m_validationEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_validationEvent = (EventHandler<ValidationEventArgs>)Delegate.Remove(m_validationEvent, value);
            }
        }

        [SpecialName]
        protected void raise_OnValidationEvent(object value0, ValidationEventArgs value1)
        {
            System.EventHandler<ValidationEventArgs> handler = this.m_validationEvent;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Inequality(Sections sections)
        {
            return !this.op_Equality(sections);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(Object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            else
                return op_Equality((Sections)obj);
        }

        public override int GetHashCode()
        {
            int HashCode = 0;

            foreach (string name in this.SectionNames)
            { 
                HashCode ^= this.get_SectionOccurrences(name).GetHashCode();
            }
            return HashCode;
        }

        [SpecialName]
        public Section get_SectionOccurrence(string section, int index)
        {
            SortedDictionary<int, Section> occurrences = this.get_SectionOccurrences(section);
            return occurrences[index];
        }

        public unsafe CSections* GetUnderlyingObject()
        {
            return this.m_pWrap;
        }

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

        private EventHandler<ValidationEventArgs> m_validationEvent;
        private unsafe CSections* m_pWrap;
    }
};
