using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;

namespace Cyredor.SettingsFile.Clr
{
    /// <summary>
    /// This class stores string constants used by the FileDetails, SectionDetails, and ValidationEventArgs.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode = true)]
    public sealed class Parser
    {
        /// <summary>
        /// This class stores string constants used by the FileDetails, SectionDetails, and ValidationEventArgs that 
        /// are encoded using CStringLib::Encode.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public sealed class Composition
        {    
            /// <summary>
            /// Private so no code outside Composition can create an instance; with sealed, nothing
            /// can derive from it either.
            /// </summary>
            private Composition()
            {
            }
        }

        /// <summary>
        /// This class stores string constants from an encoded string (CStringLib::Encode) into a readable format.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public sealed class Decomposition
        {
            /// <summary>
            /// Same rule as Composition: only Decomposition itself can construct one, and it cannot
            /// be subclassed.
            /// </summary>
            private Decomposition()
            {
            }
        }

        /// <summary>
        /// This class stores string constants that will be put into the ValidationEventArgs for ValidationApplication::kAll.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public sealed class Defaults
        {
            /// <summary>
            /// Defaults likewise cannot be instantiated or subclassed from outside its own body.
            /// </summary>
            private Defaults()
            {
            }
        }

        /// <summary>
        /// Default constructor only supplied here to show up in documentation.
        /// </summary>
        private Parser()
        {
        }
    }
};
