namespace CSMNative
{
    /// <summary>
    /// A native module handle.
    /// </summary>
    public struct HINSTANCE__ { }

    /// <summary>
    /// The native autotext definition functions (CAutotextDefinition.h).
    /// </summary>
    public static unsafe class CAutotextDefinition
    {
        /// <summary>
        /// Each getter returns the stored pointer itself, not a copy, and makes no null check. The
        /// text stays valid only while its allocation lives.
        /// </summary>
        public static char* GetName(CSM.CAutotextDefinition* autotext)
        {
            return autotext->m_Name;
        }

        public static char* GetFile(CSM.CAutotextDefinition* autotext)
        {
            return autotext->m_File;
        }

        public static char* GetPreset(CSM.CAutotextDefinition* autotext)
        {
            return autotext->m_Preset;
        }

        public static char* GetSpace(CSM.CAutotextDefinition* autotext)
        {
            return autotext->m_Space;
        }

        public static char* GetUse(CSM.CAutotextDefinition* autotext)
        {
            return autotext->m_Use;
        }

        public static char* GetWhen(CSM.CAutotextDefinition* autotext)
        {
            return autotext->m_When;
        }
    }

    /// <summary>
    /// The native CAD standards library: only the types that the wrappers use.
    /// </summary>
    public static class CSM
    {
        /// <summary>
        /// These empty structs only serve as pointer targets. The wrappers never read through them.
        /// </summary>
        public struct CIniFile { }

        public struct CLayerDefinition { }

        public struct CCustomisationPS { }

        public struct CSupportFileLocator { }

        /// <summary>
        /// A native autotext definition; strings are null-terminated UTF-16.
        /// </summary>
        public unsafe struct CAutotextDefinition
        {
            public char* m_Name;
            public char* m_File;
            public char* m_Preset;
            public char* m_Space;
            public char* m_Use;
            public char* m_When;
        }

        /// <summary>
        /// The native definition files.
        /// </summary>
        public static class INI
        {
            public struct CLayerDefinitions { }

            /// <summary>
            /// A native autotext definitions file; its path is a null-terminated UTF-16 string.
            /// </summary>
            public unsafe struct CAutotextDefinitions
            {
                public char* m_Path;
            }
        }
    }
}
