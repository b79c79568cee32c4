/*
 * Holds one autotext definition as six strings (name, file, preset, space, use and when) that are
 * either passed to the constructor or copied out of a native definition by Create. The getters
 * only return the stored values, and disposing only clears the native pointer field.
 */
using System;
using CSMNative;

namespace Pellenex.CadStandards
{
    public partial class AutotextDefinition : IDisposable
    {
        unsafe private CSM.CAutotextDefinition* m_pWrap;

        /// <summary>
        /// Creates an autotext definition.
        /// </summary>
        public AutotextDefinition(string name, string file, string preset, string space, string use, string when)
        {
            // Stores the values as given, with no checks on null or empty strings. No field
            // changes after construction.
            m_Name = name;
            m_File = file;
            m_Preset = preset;
            m_Space = space;
            m_Use = use;
            m_When = when;
        }

        /// <summary>
        /// The name of the autotext.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// The file of the autotext.
        /// </summary>
        public string File
        {
            get { return m_File; }
        }

        /// <summary>
        /// The preset of the autotext.
        /// </summary>
        public string Preset
        {
            get { return m_Preset; }
        }

        /// <summary>
        /// The space of the autotext.
        /// </summary>
        public string Space
        {
            get { return m_Space; }
        }

        /// <summary>
        /// The use of the autotext.
        /// </summary>
        public string Use
        {
            get { return m_Use; }
        }

        /// <summary>
        /// When the autotext applies.
        /// </summary>
        public string When
        {
            get { return m_When; }
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            m_pWrap = null;
        }

        private string m_Name;
        private string m_File;
        private string m_Preset;
        private string m_Space;
        private string m_Use;
        private string m_When;

        /// <summary>
        /// Reads each of the six fields through the native getters and copies the returned text
        /// into new managed strings, so the result holds no reference into native memory. The
        /// pointer must stay valid for the whole call, and the arguments must follow the
        /// constructor's order: name, file, preset, space, use, when.
        /// </summary>
        public static unsafe AutotextDefinition Create(CSM.CAutotextDefinition* autotext)
        {
            unsafe
            {
                return new AutotextDefinition(
                            new string(CAutotextDefinition.GetName(autotext)),
                            new string(CAutotextDefinition.GetFile(autotext)),
                            new string(CAutotextDefinition.GetPreset(autotext)),
                            new string(CAutotextDefinition.GetSpace(autotext)),
                            new string(CAutotextDefinition.GetUse(autotext)),
                            new string(CAutotextDefinition.GetWhen(autotext)));
            }
        }

        #region IDisposable interface members

        /// <summary>
        /// Repeated calls are harmless because the cleanup only sets the pointer to null.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
