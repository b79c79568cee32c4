/*
 * Reads an autotext definitions file through the DefinitionFile base, either from a path or from
 * the path held in a native definitions object.
 */
using CSMNative;

namespace Pellenex.CadStandards
{
    public partial class AutotextDefinitions : DefinitionFile
    {
        /// <summary>
        /// Reads an autotext definitions file.
        /// </summary>
        /// <param name="path">the autotext definitions file</param>
        public AutotextDefinitions(string path) : base(path)
        {
        }

        public static unsafe AutotextDefinitions Create(CSM.INI.CAutotextDefinitions* definitions)
        {
            unsafe
            {
                // Only the native path is copied; the file is then reread from disk by the base
                // constructor.
                return new AutotextDefinitions(new string(definitions->m_Path));
            }
        }

        unsafe private CSM.INI.CAutotextDefinitions* getWrapper()
        {
            return (CSM.INI.CAutotextDefinitions*)this.Wrapper;
        }
    }
}
