using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace Cyredor
{
    // Summary:
    //     Represents the CyredorDLL CVersionBlock.h header
    //     This class allows the user to obtain the version number and build string from the VersionResource
    [SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode = true), DefaultMember("Item")]
    public sealed class VersionBlock
    {
        /// <summary>
        /// Default constructor only supplied here to show up in documentation
        /// </summary>
        private VersionBlock()
        {   
        }

        /// <summary>
        /// The company of the started application's assembly.
        /// </summary>
        public static string CompanyName
        {
            // Needs a live StartupController. With none, Assembly is null. An assembly without
            // this attribute also gives null. Either case throws here instead of returning a name.
            get { return StartupController.Assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company; }
        }

        /// <summary>
        /// The product of the started application's assembly.
        /// </summary>
        public static string ProductName
        {
            // Same preconditions as CompanyName.
            get { return StartupController.Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product; }
        }
    }
};
