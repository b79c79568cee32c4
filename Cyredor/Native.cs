namespace Cyredor
{
    /// <summary>
    /// The native settings file (CSettingsFile.h): only the parts that the wrappers use.
    /// Strings are null-terminated UTF-16.
    /// </summary>
    public struct CSettingsFile
    {
        /// <summary>
        /// The native title block mapping of a settings file.
        /// </summary>
        public unsafe struct CTitleBlockMapping
        {
            /// <summary>
            /// Fields are read through pointers into native memory, so their order and types must
            /// stay as the native layout has them.
            /// </summary>
            public std.vector* blocks;
            public std.vector* attributes;
            public char* incomingaddress;
            public char* incomingnumber;
            public char* incomingcategory;
            public char* incominglayer;
            /// <summary>
            /// One byte each; TitleBlocks.Build treats any nonzero value as true.
            /// </summary>
            public byte copyall;
            public byte keeppen;

            /// <summary>
            /// The native title block of a title block mapping.
            /// </summary>
            public struct CBlocks
            {
                /// <summary>
                /// sizeof(CBlocks) is the stride BuildBlocks uses to walk the blocks vector, so
                /// adding a field here changes the element count.
                /// </summary>
                public char* blockname;
                public char* description;
                public char* papersize;
                public char* referenceframe;
                public char* mockborder;
                public char* revisionblock;
                public char* inputsource;
            }
        }
    }

    public struct CSection { }

    public struct CSections { }

    public struct CValidation { }

    public struct CParseValidation { }

    public struct CTimeBomb { }
}

namespace Cyredor.std
{
    /// <summary>
    /// A native vector, bounded by the bytes at its start and its end.
    /// The title block attributes are such a vector of name/value string pairs.
    /// </summary>
    public unsafe struct vector
    {
        /// <summary>
        /// end - start is a byte count; for example, 3 CBlocks of 7 pointers each span 168 bytes in
        /// a 64-bit process.
        /// </summary>
        public byte* start;
        public byte* end;
    }
}
