// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime: only what the plug-in and the example call. Not AutoCAD.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// A plug-in that the host initializes when it loads it and terminates when it exits.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }

    /// <summary>
    /// Marks a static method as the command of the given global name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    /// <summary>
    /// An error raised by the host.
    /// </summary>
    [Serializable]
    public class Exception : System.Exception
    {
    }
}
