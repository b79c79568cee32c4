/*
 * Unloads the menu groups of customisation files that must come out of AutoCAD. These are files in
 * the controlled set that are still loaded but no longer available, and available files whose
 * loaded copy is older. The file list is turned into distinct group names by reading each file's
 * metadata. Unload sends one CUIUNLOAD per group and sets ReloadRequired when it sent any, and in
 * Adjust the CustomisationLoader then loads the newer copies back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;
using Pellenex.AutoCAD;

namespace Pellenex.DocumentCustomisations
{
    public class CustomisationUnloader
    {
        CustomisationItemSet currentlyLoaded;
        CustomisationItemSet availableFiles;
        List<string> customisationFiles;
        List<string> groups;
        bool reloadRequired;

        public CustomisationUnloader(CustomisationItemSet currentlyLoaded, CustomisationItemSet availableFiles)
        {
            this.currentlyLoaded = currentlyLoaded;
            this.availableFiles = availableFiles;
        }

        public bool ReloadRequired
        {
            get
            {
                return reloadRequired;
            }
            set
            {
                reloadRequired = value;
            }
        }

        ReadOnlyCollection<string> CustomisationFiles
        {
            get
            {
                if (customisationFiles == null)
                {
                    BuildCustomisationFiles();
                }
                return customisationFiles.AsReadOnly();
            }
        }

        ReadOnlyCollection<string> Groups
        {
            get
            {
                if (groups == null)
                {
                    BuildGroups();
                }
                return groups.AsReadOnly();
            }
        }

        public void Unload()
        {
            // Reading Groups builds the file list and the group names on first use; an empty
            // result sends no commands and leaves ReloadRequired false.
            ReloadRequired = Groups.Count > 0;
            if (ReloadRequired)
            {
                object app = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                ActiveDocument acad = new ActiveDocument(app);
                foreach (string name in Groups)
                {
                    // CUIUNLOAD is given the menu group name, not the file path.
                    string command = string.Format(CultureInfo.InvariantCulture, "(command \"_CUIUNLOAD\" \"{0}\")", name);
                    acad.SendCommand(command + "\n");
                }
            }
        }

        void BuildCustomisationFiles()
        {
            // Keys ignore case, and the second pass checks this dictionary too, so a path is never
            // added twice across the two passes.
            Dictionary<string, bool> customisationFilesToReload = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            ControlledCustomisations controlledFiles = new ControlledCustomisations();
            // The controlled set is read from the profile, so it includes every file that Update
            // has ever recorded there.
            foreach (var item in controlledFiles.Value)
            {
                string name = item.Key;
                if ((!availableFiles.Value.ContainsKey(name)) && (currentlyLoaded.Value.ContainsKey(name)))
                {
                    //file is currently loaded but is no longer available
                    //so the file will have to be unloaded
                    customisationFilesToReload.Add(name, true);
                }
            }
            foreach (var item in availableFiles.Value)
            {
                string name = item.Key;
                if ((!customisationFilesToReload.ContainsKey(name)) && (currentlyLoaded.Value.ContainsKey(name)))
                {
                    //file is currently loaded and is also available
                    //so will need to be unloaded if the file is newer
                    DateTime availableDate = item.Value.LastModified;
                    DateTime loadedDate = currentlyLoaded.Value[name].LastModified;
                    // Example: a file loaded at its 09:00 UTC version and now written at 10:00 UTC
                    // is unloaded here and loaded again by CustomisationLoader.
                    if (loadedDate < availableDate)
                    {
                        customisationFilesToReload.Add(name, true);
                    }
                }
            }
            customisationFiles = new List<string>(customisationFilesToReload.Keys);
        }

        void BuildGroups()
        {
            // Several files can share a menu group, and the dictionary keeps each group name once,
            // without regard to case.
            Dictionary<string, bool> groupNames = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            foreach (string item in CustomisationFiles)
            {
                try
                {
                    // Group names come from the files themselves, not from the stored GroupNames;
                    // a file whose metadata throws FileNotFoundException, including one already
                    // marked invalid, adds no group.
                    CustomisationMetadata metadata = new CustomisationMetadata(item);
                    string name = metadata.MenuGroupName;
                    if (!groupNames.ContainsKey(name))
                    {
                        groupNames.Add(name, true);
                    }
                }
                catch (System.IO.FileNotFoundException)
                {
                    //nothing to do here
                }
            }
            var namesKeys = groupNames.Keys;
            groups = new List<string>(namesKeys.Count);
            groups.AddRange(namesKeys);
        }
    }
}
