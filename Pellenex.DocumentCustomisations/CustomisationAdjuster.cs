/*
 * Brings the customisations loaded in AutoCAD into line with those available for a project file.
 * The constructor snapshots the loaded set, reloading the workspace at once if stale entries were
 * detached, and then prepares the available set. Adjust saves the workspace, unloads outdated or
 * withdrawn groups, loads new or newer files, and reloads the workspace if either step acted. The
 * class also reports the commands of the dockable windows shown in the current workspace.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Pellenex.AutoCAD;

namespace Pellenex.DocumentCustomisations
{
    public class CustomisationAdjuster
    {
        CurrentlyLoadedCustomisations currentlyLoaded;
        AvailableCustomisations availableFiles;
        List<string> activeDockableWindowCommands;

        public CustomisationAdjuster(string projectFile)
        {
            currentlyLoaded = new CurrentlyLoadedCustomisations();
            if (currentlyLoaded.ReloadRequired)
            {
                ReloadWorkspace();
            }
            availableFiles = new AvailableCustomisations(projectFile);
        }

        public IEnumerable<string> ActiveDockableWindowCommands
        {
            get
            {
                if (activeDockableWindowCommands == null)
                {
                    BuildActiveDockableWindowCommands();
                }
                return activeDockableWindowCommands;
            }
        }

        public static void SaveWorkspace()
        {
            // The empty string accepts the default workspace name at the prompt, and "_YES"
            // answers the overwrite confirmation.
            string command = "(command \"_WSSAVE\" \"\" \"_YES\")";
            object app = Application.AcadApplication;
            ActiveDocument acad = new ActiveDocument(app);
            acad.SendCommand(command + "\n");
        }

        public static void ReloadWorkspace()
        {
            // Re-applies the current workspace by answering the name prompt with the default.
            string command = "(command \"_WSCURRENT\" \"\")";
            object app = Application.AcadApplication;
            ActiveDocument acad = new ActiveDocument(app);
            acad.SendCommand(command + "\n");
        }

        public void Adjust()
        {
            SaveWorkspace();
            // Unload runs before Load, so a file with a newer version is first unloaded by group
            // and then loaded again; both steps work from the same loaded and available snapshots.
            bool unloaded = Unload();
            bool loaded = Load();
            if (unloaded || loaded)
            {
                ReloadWorkspace();
            }
        }

        void BuildActiveDockableWindowCommands()
        {
            activeDockableWindowCommands = new List<string>();
            string menuGroupName = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("MENUNAME");
            string cuiName = menuGroupName + ".cuix";
            var cuiSection = new Autodesk.AutoCAD.Customization.CustomizationSection(cuiName);
            var wsCurrent = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT");
            var workspaces = cuiSection.Workspaces;
            var current = workspaces[workspaces.IndexOfWorkspaceName(wsCurrent)];
            var dockableWindows = current.DockableWindows;
            foreach (Autodesk.AutoCAD.Customization.WorkspaceDockableWindow window in dockableWindows)
            {
                // Only windows set to display (yes) are collected; windows set to no or ignore are
                // skipped.
                if (window.Display == Autodesk.AutoCAD.Customization.YesNoIgnoreToggle.yes)
                {
                    var windowType = window.GetType();
                    // CommandName is read through reflection as a non-public instance property, so
                    // this relies on that property existing on the window's runtime type.
                    var commandProperty = windowType.GetProperty("CommandName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    var command = (string)commandProperty.GetValue(window, null);
                    activeDockableWindowCommands.Add(command);
                }
            }
        }

        bool Unload()
        {
            CustomisationUnloader unloader = new CustomisationUnloader(currentlyLoaded, availableFiles);
            unloader.Unload();
            return unloader.ReloadRequired;
        }

        bool Load()
        {
            CustomisationLoader loader = new CustomisationLoader(currentlyLoaded, availableFiles);
            loader.Load();
            return loader.ReloadRequired;
        }
    }
}
