using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Cyredor;
using Microsoft.Win32;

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
            // An empty application selects StartupController.Application through GetSubkey.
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
            // This is the application root only, without the machine and user parts that Read and
            // Write add.
            return GetSubkey(application);
        }

        /// <summary>
        /// Method reads string data from the registry using the machine name and
        /// user name as part of the key.
        /// </summary>
        /// <param name="name">The key name that the value is stored under</param>
        /// <param name="application">The application, the default application when empty</param>
        /// <returns>The string value stored under the specified key name, empty when there is none</returns>
        static public string Read(string name, string application)
        {
            try
            {
                // OpenSubKey returns null rather than throwing when the key is absent. A missing
                // key or value reads as empty, so a stored empty string cannot be told apart from
                // no value.
                using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GetKeyName(application)))
                {
                    object value = key == null ? null : key.GetValue(name);
                    // Values that are not strings are returned through ToString.
                    return value == null ? string.Empty : value.ToString();
                }
            }
            catch (Exception e) when (e is SecurityException || e is IOException || e is UnauthorizedAccessException)
            {
                // Only access and I/O failures are wrapped; other exception types pass through
                // unchanged.
                throw new RegistryException("Cannot read the user variable " + name, e);
            }
        }

        /// <summary>
        /// Method writes string data into the registry using the machine name and
        /// user name as part of the key.
        /// </summary>
        /// <param name="name">The key name that the value is store under</param>
        /// <param name="data">The value to be written to the registry</param>
        /// <param name="application">The application, the default application when empty</param>
        /// <returns>True if successful, false otherwise</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool Write(string name, string data, string application)
        {
            try
            {
                // CreateSubKey creates the whole machine and user path when it is missing, so the
                // first write for a user needs no setup.
                using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(GetKeyName(application)))
                {
                    // SetValue throws ArgumentNullException for null data, and that exception is
                    // not caught here.
                    key.SetValue(name, data);
                }
                return true;
            }
            catch (Exception e) when (e is SecurityException || e is IOException || e is UnauthorizedAccessException)
            {
                // Access and I/O failures are reported as false instead of being thrown, unlike
                // Read.
                return false;
            }
        }

        static private string GetSubkey(string application)
        {
            // Null and empty both select the default application; for example, "Editor" gives
            // Software\Cyredor\Columbus\Editor.
            return @"Software\Cyredor\Columbus\" + (string.IsNullOrEmpty(application) ? GetDefaultApplicationName() : application);
        }

        static private string GetDefaultApplicationName()
        {
            return StartupController.Application;
        }

        static private string GetKeyName(string application)
        {
            // The value is kept per machine and per user under HKEY_CURRENT_USER, for example
            // Software\Cyredor\Columbus\Editor\MACHINE\USER.
            return GetSubkey(application) + @"\" + Environment.MachineName + @"\" + Environment.UserName;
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
