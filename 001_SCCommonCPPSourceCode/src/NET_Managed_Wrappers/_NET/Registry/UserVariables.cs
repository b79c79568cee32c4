using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Cyredor;

namespace Cyredor.Registry
{
    /// <summary>
    /// Use this class to read data from the registry.  This class contains 
    /// 2 overrides of the static Read function and 2 overrides of the static
    /// Write function. 
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode = true)]
    public sealed partial class UserVariables
    {
        /// <summary>
        /// Default constructor only supplied here to show up in documentation
        /// </summary>
        private UserVariables()
        {
        }

        /// <summary>
        /// Method reads string data from the registry using the machine name and
        /// user name as part of the key.
        /// </summary>
        /// <param name="name">The key name that the value is stored under</param>
        /// <returns>The string value stored under the specified key name</returns>
        static public string Read(string name)
        {
            return Read(name, string.Empty);
        }

        /// <summary>
        /// Method writes string data into the registry using the machine name and
        /// user name as part of the key.
        /// </summary>
        /// <param name="name">The key name that the value is store under</param>
        /// <param name="data">The value to be written to the registry</param>
        /// <returns>True if successful, false otherwise</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool Write(string name, string data)
        {
            return Write(name, data, string.Empty);
        }

        /// <summary>
        /// This accessor allows the user to specify a key open to the root of the
        /// Columbus directory in the registry for an application.
        /// </summary>
        /// <param name="application">Application name</param>
        /// <returns>The subkey for the application</returns>
        [SpecialName]
        static public string get_Subkey(string application)
        {
            return GetSubkey(application);
        }

        static public string DefaultApplicationName
        {
            get
            {
                return GetDefaultApplicationName();
            }
        }

    }
};
