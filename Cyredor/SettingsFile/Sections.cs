/*
 * Parses the lines of a settings file into named sections, each holding occurrences numbered from
 * 0 in file order, and reports parse problems through an event. The constructor walks the lines
 * once, filing each finished occurrence under its name and recording parse validations for
 * malformed headers and for occurrences without lines. Validate later turns each occurrence's
 * recorded problems into Validation objects grouped by level under kAll and raises
 * OnValidationEvent once per occurrence, so handlers must be subscribed before Validate is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
        /// <summary>
        /// Stores the three arguments as given; the messages dictionary is shared with the caller,
        /// not copied.
        /// </summary>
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
        /// <summary>
        /// Custom accessors combine and remove delegates under MethodImplOptions.Synchronized,
        /// which locks on this instance, so concurrent subscribes cannot lose a handler.
        /// </summary>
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
            // Reading the field once into a local means a concurrent remove between the null test
            // and the call cannot cause a null invocation. Handlers run synchronously, and an
            // exception from one skips the rest and reaches the caller of Validate.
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
            // XORs the hash codes of every section's occurrence dictionary; with no sections the
            // result is 0.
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
            // Two lookups: an unknown section or an absent occurrence index throws
            // KeyNotFoundException. For a file with two [Paths] headers, index 1 is the second
            // one.
            SortedDictionary<int, Section> occurrences = this.get_SectionOccurrences(section);
            return occurrences[index];
        }

        public unsafe CSections* GetUnderlyingObject()
        {
            // Returns the native pointer field, which DisposeUnmanaged sets to null.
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

        /// <summary>
        /// Reads the sections from the lines of a settings file.  A [NAME] header starts the next occurrence
        /// of section NAME, a line starting with ; is a comment of the current occurrence and blank lines are
        /// skipped.  A malformed header and an occurrence with no lines are kept as parse validations.
        /// </summary>
        /// <param name="fileLines">the lines of the settings file</param>
        internal Sections(string[] fileLines)
        {
            // State of the occurrence being read; name is null before the first header and after a
            // malformed one, so lines in those stretches are dropped.
            string name = null;
            int headerNumber = 0;
            List<string> lines = null;
            List<string> comments = null;
            for (int index = 0; index < fileLines.Length; ++index)
            {
                // Trimming first means indented headers and comments are recognised, and every
                // stored line and comment is trimmed.
                string line = fileLines[index].Trim();
                if (line.Length == 0)
                    continue;
                if (line.StartsWith("[", StringComparison.Ordinal))
                {
                    // A new header completes the previous occurrence, so that occurrence is filed
                    // before the state is reset.
                    AddOccurrence(name, lines, comments, headerNumber, fileLines);
                    // Line numbers are 1-based, so fileLines[headerNumber - 1] is this header's
                    // raw text.
                    headerNumber = index + 1;
                    // Strips the first and last characters; Math.Max keeps the length non-negative
                    // for a lone "[", where Substring(1, 0) returns an empty name.
                    name = line.Substring(1, Math.Max(0, line.Length - 2)).Trim();
                    if (!line.EndsWith("]", StringComparison.Ordinal) || name.Length == 0 || name.IndexOfAny(new char[] { '[', ']' }) >= 0)
                    {
                        // A malformed header is filed under its trimmed text as the section key
                        // with occurrence 0, so repeats of the same bad header share one list.
                        AddParseValidation(line, 0, new ParseValidation(ParseValidationType.kInvalidSectionHeader, headerNumber, fileLines[index]));
                        name = null;
                    }
                    lines = new List<string>();
                    comments = new List<string>();
                }
                else if (name != null && line.StartsWith(";", StringComparison.Ordinal))
                    comments.Add(line);
                else if (name != null)
                    lines.Add(line);
            }
            // Files the last occurrence, which no following header closes.
            AddOccurrence(name, lines, comments, headerNumber, fileLines);
        }

        /// <summary>
        /// The names of the sections, sorted.
        /// </summary>
        public ReadOnlyCollection<string> SectionNames
        {
            // Builds a new list on each call, in ordinal key order, so "Zeta" sorts before
            // "alpha".
            get { return new List<string>(m_sections.Keys).AsReadOnly(); }
        }

        /// <summary>
        /// The occurrences of a section, numbered from 0 in file order.
        /// </summary>
        /// <param name="section">the section name</param>
        /// <returns>the occurrences of the section</returns>
        [SpecialName]
        public SortedDictionary<int, Section> get_SectionOccurrences(string section)
        {
            // Returns the live dictionary, not a copy; an unknown name throws
            // KeyNotFoundException.
            return m_sections[section];
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Equality(Sections sections)
        {
            // Names must match in the same ordinal order. Occurrence keys are always 0 to n-1, so
            // comparing the values in order compares occurrence by occurrence through
            // Section.Equals.
            if (!this.SectionNames.SequenceEqual(sections.SectionNames))
                return false;
            foreach (string name in this.SectionNames)
            {
                if (!this.get_SectionOccurrences(name).Values.SequenceEqual(sections.get_SectionOccurrences(name).Values))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Raises OnValidationEvent once for each section occurrence that has parse validations.
        /// </summary>
        public void Validate()
        {
            // Sections are visited in ordinal name order and occurrences in ascending index;
            // nothing is cleared, so a second call raises the same events again.
            foreach (KeyValuePair<string, SortedDictionary<int, List<ParseValidation>>> section in m_parseValidations)
            {
                foreach (KeyValuePair<int, List<ParseValidation>> occurrence in section.Value)
                {
                    SortedDictionary<ValidationLevel, List<Validation>> levels = new SortedDictionary<ValidationLevel, List<Validation>>();
                    foreach (ParseValidation parseValidation in occurrence.Value)
                    {
                        // An empty section becomes a kWarning and a malformed header a kError, so
                        // levels holds at most those two buckets.
                        Validation validation = new Validation(parseValidation);
                        if (!levels.ContainsKey(validation.ValidationLevel))
                            levels.Add(validation.ValidationLevel, new List<Validation>());
                        levels[validation.ValidationLevel].Add(validation);
                    }
                    SortedDictionary<ValidationApplication, SortedDictionary<ValidationLevel, List<Validation>>> messages =
                        new SortedDictionary<ValidationApplication, SortedDictionary<ValidationLevel, List<Validation>>>();
                    // Every event carries exactly one application key, kAll.
                    messages.Add(ValidationApplication.kAll, levels);
                    this.raise_OnValidationEvent(this, new ValidationEventArgs(section.Key, occurrence.Key, messages));
                }
            }
        }

        private void AddOccurrence(string name, List<string> lines, List<string> comments, int headerNumber, string[] fileLines)
        {
            // A null name means no valid header opened this stretch, so nothing is filed.
            if (name == null)
                return;
            if (!m_sections.ContainsKey(name))
                m_sections.Add(name, new SortedDictionary<int, Section>());
            // The next index is the current count, which numbers occurrences 0, 1, 2 in file
            // order.
            int occurrence = m_sections[name].Count;
            m_sections[name].Add(occurrence, new Section(lines, comments));
            // The occurrence is stored even when empty; one holding only comments also counts as
            // empty.
            if (lines.Count == 0)
                AddParseValidation(name, occurrence, new ParseValidation(ParseValidationType.kEmptySection, headerNumber, fileLines[headerNumber - 1]));
        }

        private void AddParseValidation(string section, int occurrence, ParseValidation parseValidation)
        {
            // Creates the section and occurrence entries on first use, then appends, so each list
            // keeps file order.
            if (!m_parseValidations.ContainsKey(section))
                m_parseValidations.Add(section, new SortedDictionary<int, List<ParseValidation>>());
            if (!m_parseValidations[section].ContainsKey(occurrence))
                m_parseValidations[section].Add(occurrence, new List<ParseValidation>());
            m_parseValidations[section][occurrence].Add(parseValidation);
        }

        private unsafe void DisposeUnmanaged()
        {
            m_pWrap = null;
        }

        /// <summary>
        /// The ordinal comparer makes both lookups and SectionNames order case-sensitive code-unit
        /// order.
        /// </summary>
        private SortedDictionary<string, SortedDictionary<int, Section>> m_sections =
            new SortedDictionary<string, SortedDictionary<int, Section>>(StringComparer.Ordinal);
        /// <summary>
        /// Keyed like m_sections, except that malformed headers use their header text as the key.
        /// </summary>
        private SortedDictionary<string, SortedDictionary<int, List<ParseValidation>>> m_parseValidations =
            new SortedDictionary<string, SortedDictionary<int, List<ParseValidation>>>(StringComparer.Ordinal);
        private EventHandler<ValidationEventArgs> m_validationEvent;
        /// <summary>
        /// Native pointer returned by GetUnderlyingObject and cleared by DisposeUnmanaged.
        /// </summary>
        private unsafe CSections* m_pWrap;
    }
};
