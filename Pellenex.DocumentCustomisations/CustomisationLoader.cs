/*
 * Loads into AutoCAD each available customisation file that is not loaded yet, or whose loaded
 * copy is older than the available one. Working out that list also records every available file in
 * the profile-backed controlled set, which CustomisationUnloader later uses to find files to
 * withdraw. Load sends one CUILOAD command per file and sets ReloadRequired when it sent any.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Pellenex.AutoCAD;

namespace Pellenex.DocumentCustomisations
{
    public class CustomisationLoader
    {
        CustomisationItemSet currentlyLoaded;
        CustomisationItemSet availableFiles;
        List<string> customisationFiles;
        bool reloadRequired;

        public CustomisationLoader(CustomisationItemSet currentlyLoaded, CustomisationItemSet availableFiles)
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

        public void Load()
        {
            // Reading CustomisationFiles builds the list on first use, and that also updates the
            // controlled set even when nothing needs loading.
            ReloadRequired = CustomisationFiles.Count > 0;
            if (ReloadRequired)
            {
                object app = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                ActiveDocument acad = new ActiveDocument(app);
                foreach (string customisationFile in CustomisationFiles)
                {
                    // Backslashes are escape characters inside a LISP string, so paths are sent
                    // with forward slashes; for example, C:\Std\a.cuix becomes C:/Std/a.cuix.
                    string name = customisationFile.Replace("\\", "/");
                    string command = string.Format(CultureInfo.InvariantCulture, "(command \"_CUILOAD\" \"{0}\")", name);
                    acad.SendCommand(command + "\n");
                }
            }
        }

        void BuildCustomisationFiles()
        {
            customisationFiles = new List<string>();
            ControlledCustomisations controlledFiles = new ControlledCustomisations();
            controlledFiles.Update(availableFiles.Value.Keys);
            foreach (var item in availableFiles.Value)
            {
                string name = item.Key;
                if (currentlyLoaded.Value.ContainsKey(name))
                {
                    DateTime availableDate = item.Value.LastModified;
                    DateTime loadedDate = currentlyLoaded.Value[name].LastModified;
                    // Example: if the loaded copy was written at 09:00 UTC and the available file
                    // at 10:00 UTC, the file is queued; equal times leave it alone.
                    if (loadedDate < availableDate)
                    {
                        customisationFiles.Add(name);
                    }
                }
                else
                {
                    customisationFiles.Add(name);
                }
            }
        }
    }
}
