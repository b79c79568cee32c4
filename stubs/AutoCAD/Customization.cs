// Stand-in for AutoCAD's Autodesk.AutoCAD.Customization: a customisation (.cuix) file here is a plain XML
// file of the stand-in's own form, not AutoCAD's:
//   <CustomizationSection MenuGroupName="NAME">
//     <PartialCuiFile Path="partial.cuix" />
//     <Workspace Name="WORKSPACE"><DockableWindow Command="PROPERTIES" Display="yes" /></Workspace>
//   </CustomizationSection>
// Only what the plug-in calls. Not AutoCAD.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// Reads the main file's partial-file paths and its workspaces, each with its dockable windows,
    /// once in the constructor; Save rewrites only the PartialCuiFile elements from the
    /// PartialCuiFiles list, putting them first under the root.
    /// </summary>
    public enum YesNoIgnoreToggle
    {
        yes,
        no,
        ignore,
    }

    public class CustomizationSection
    {
        readonly string fileName;
        readonly XElement root;

        public CustomizationSection(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Customisation file not found", fileName);
            }
            this.fileName = fileName;
            root = XElement.Load(fileName);
            PartialCuiFiles = root.Elements("PartialCuiFile").Select(partial => (string)partial.Attribute("Path")).ToList();
            Workspaces = new WorkspaceCollection();
            Workspaces.AddRange(root.Elements("Workspace").Select(workspace => new Workspace(workspace)));
        }

        public string MenuGroupName
        {
            get { return (string)root.Attribute("MenuGroupName"); }
        }

        public List<string> PartialCuiFiles { get; }

        public WorkspaceCollection Workspaces { get; }

        /// <summary>
        /// Writes the partial customisation files back to the file.
        /// </summary>
        public bool Save(bool saveAll)
        {
            root.Elements("PartialCuiFile").Remove();
            root.AddFirst(PartialCuiFiles.Select(partial => new XElement("PartialCuiFile", new XAttribute("Path", partial))));
            root.Save(fileName);
            return true;
        }
    }

    public class WorkspaceCollection : List<Workspace>
    {
        public int IndexOfWorkspaceName(string name)
        {
            return FindIndex(workspace => string.Equals(workspace.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class Workspace
    {
        internal Workspace(XElement workspace)
        {
            Name = (string)workspace.Attribute("Name");
            DockableWindows = workspace.Elements("DockableWindow").Select(window => new WorkspaceDockableWindow(window)).ToList();
        }

        public string Name { get; }

        public List<WorkspaceDockableWindow> DockableWindows { get; }
    }

    public class WorkspaceDockableWindow
    {
        internal WorkspaceDockableWindow(XElement window)
        {
            CommandName = (string)window.Attribute("Command");
            Display = (YesNoIgnoreToggle)Enum.Parse(typeof(YesNoIgnoreToggle), (string)window.Attribute("Display"), true);
        }

        public YesNoIgnoreToggle Display { get; }

        internal string CommandName { get; }
    }
}
