// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices: the application, its documents and their
// commands, system variables and the user profile, kept in memory. Only what the plug-in and the example
// call, and the host's own actions (opening, activating and closing drawings, setting system variables).
// Not AutoCAD.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        /// <summary>
        /// The COM application: its ActiveDocument has SendCommand.
        /// </summary>
        public static object AcadApplication { get; } = new AcadApplication();
    }

    class AcadApplication
    {
        public Document ActiveDocument
        {
            get { return Core.Application.DocumentManager.MdiActiveDocument; }
        }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; }
    }

    public class DocumentCollection
    {
        Document active;

        public event DocumentCollectionEventHandler DocumentCreated;

        public event DocumentCollectionEventHandler DocumentActivated;

        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        readonly List<Document> documents = new List<Document>();

        /// <summary>
        /// The active drawing; setting it activates that drawing.
        /// </summary>
        public Document MdiActiveDocument
        {
            get { return active; }
            set
            {
                active = value;
                DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }

        /// <summary>
        /// Opens a drawing and activates it.
        /// </summary>
        public Document Open(string fileName)
        {
            Document document = new Document(fileName);
            documents.Add(document);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            MdiActiveDocument = document;
            return document;
        }

        /// <summary>
        /// Closes a drawing; when it was active, the last drawing opened is activated.
        /// </summary>
        public void Close(Document document)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(document));
            documents.Remove(document);
            if (active == document)
            {
                active = null;
                if (documents.Count > 0)
                {
                    MdiActiveDocument = documents[documents.Count - 1];
                }
            }
        }
    }

    public class Document
    {
        internal Document(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public event CommandEventHandler CommandEnded;

        /// <summary>
        /// Runs a command, such as a [CommandMethod] of a loaded plug-in.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // Runs the command at once on this drawing and ignores all three flags, unlike
            // AutoCAD, which queues the string to run when it is idle.
            Execute(command.Trim().TrimStart('.', '_'), new string[0]);
        }

        /// <summary>
        /// The COM document's command line: prints itself and runs (command "_NAME" "argument" ...).
        /// </summary>
        public void SendCommand(string command)
        {
            Console.WriteLine(command.TrimEnd());
            string[] words = Regex.Matches(command, "\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Execute(words[0].TrimStart('.', '_'), words.Skip(1).ToArray());
        }

        void Execute(string name, string[] arguments)
        {
            string globalName = name.ToUpperInvariant();
            string mainFile = (string)Core.Application.GetSystemVariable("MENUNAME") + ".cuix";
            // Here these only add or remove entries in the main file's partial list and save it,
            // unlike AutoCAD, which also loads or unloads the menus; CUIUNLOAD matches files by
            // menu group name.
            if (globalName == "CUILOAD" || globalName == "CUIUNLOAD")
            {
                CustomizationSection main = new CustomizationSection(mainFile);
                if (globalName == "CUILOAD")
                {
                    main.PartialCuiFiles.Add(arguments[0]);
                }
                else
                {
                    main.PartialCuiFiles.RemoveAll(file => System.IO.File.Exists(file) &&
                        string.Equals(new CustomizationSection(file).MenuGroupName, arguments[0], StringComparison.OrdinalIgnoreCase));
                }
                main.Save(true);
            }
            else if (globalName == "WSCURRENT")
            {
                // The argument is ignored: the workspace stays the one in WSCURRENT, and only the
                // commands of its dockable windows whose Display is yes run, unlike AutoCAD, which
                // switches to the named workspace.
                WorkspaceCollection workspaces = new CustomizationSection(mainFile).Workspaces;
                int index = workspaces.IndexOfWorkspaceName((string)Core.Application.GetSystemVariable("WSCURRENT"));
                foreach (WorkspaceDockableWindow window in index < 0 ? new List<WorkspaceDockableWindow>() : workspaces[index].DockableWindows)
                {
                    if (window.Display == YesNoIgnoreToggle.yes)
                    {
                        Execute(window.CommandName, new string[0]);
                    }
                }
            }
            else
            {
                MethodInfo method = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(assembly => assembly.GetReferencedAssemblies().Any(reference => reference.Name == typeof(Document).Assembly.GetName().Name))
                    .SelectMany(assembly => assembly.GetTypes()).SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    .FirstOrDefault(candidate => candidate.GetCustomAttributes<CommandMethodAttribute>()
                        .Any(attribute => string.Equals(attribute.GlobalName, name, StringComparison.OrdinalIgnoreCase)));
                // An unknown name runs nothing and still raises CommandEnded, where AutoCAD
                // reports an unknown command.
                method?.Invoke(null, null);
            }
            CommandEnded?.Invoke(this, new CommandEventArgs(globalName));
        }
    }

    /// <summary>
    /// A section of the user profile, with its properties and subsections.
    /// </summary>
    public interface IConfigurationSection : IDisposable
    {
        IConfigurationSection CreateSubsection(string name);

        object ReadProperty(string name, object defaultValue);

        void WriteProperty(string name, object value);

        void Delete(string name);
    }

    public class UserConfigurationManager
    {
        /// <summary>
        /// Kept in memory only and lost at exit, unlike AutoCAD, which keeps the profile between
        /// sessions.
        /// </summary>
        readonly ConfigurationSection profile = new ConfigurationSection();

        public IConfigurationSection OpenCurrentProfile()
        {
            return profile;
        }
    }

    class ConfigurationSection : IConfigurationSection
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, ConfigurationSection> subsections = new Dictionary<string, ConfigurationSection>(StringComparer.OrdinalIgnoreCase);

        public IConfigurationSection CreateSubsection(string name)
        {
            if (!subsections.ContainsKey(name))
            {
                subsections.Add(name, new ConfigurationSection());
            }
            return subsections[name];
        }

        public object ReadProperty(string name, object defaultValue)
        {
            object value;
            return properties.TryGetValue(name, out value) ? value : defaultValue;
        }

        public void WriteProperty(string name, object value)
        {
            properties[name] = value;
        }

        public void Delete(string name)
        {
            properties.Remove(name);
        }

        public void Dispose()
        {
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "MENUNAME", string.Empty },
            { "WSCURRENT", string.Empty },
            { "BLOCKEDITOR", (short)0 },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static UserConfigurationManager UserConfigurationManager { get; } = new UserConfigurationManager();

        public static object GetSystemVariable(string name)
        {
            // Only the three variables above exist, and any other name throws
            // KeyNotFoundException; AutoCAD has many more.
            return systemVariables[name];
        }

        /// <summary>
        /// Sets a system variable, converted to the type that it holds.
        /// </summary>
        public static void SetSystemVariable(string name, object value)
        {
            systemVariables[name] = Convert.ChangeType(value, systemVariables[name].GetType(), CultureInfo.InvariantCulture);
        }
    }
}
