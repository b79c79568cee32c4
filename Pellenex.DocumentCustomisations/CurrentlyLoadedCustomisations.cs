/*
 * Lists the partial customisation files attached to the main customisation file named by MENUNAME,
 * with metadata read from each. A listed file whose metadata throws FileNotFoundException is left
 * out. If that file is also in the controlled set, it is detached from the main file, the main
 * file is saved, and ReloadRequired becomes true.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Customization;

namespace Pellenex.DocumentCustomisations
{
    public class CurrentlyLoadedCustomisations : CustomisationItemSet
    {
        bool reloadRequired;

        public bool ReloadRequired
        {
            get
            {
                // Rebuilds the set on every read, so each access re-reads the main file and may
                // detach more entries.
                Construct();
                return reloadRequired;
            }
        }

        protected override void Build()
        {
            ControlledCustomisations controlledFiles = new ControlledCustomisations();
            string menuGroupName = (string)Application.GetSystemVariable("MENUNAME");
            // Example: a MENUNAME of "acad" opens "acad.cuix".
            string cuiName = menuGroupName + ".cuix";
            CustomizationSection cuiSection = new CustomizationSection(cuiName);
            List<string> addinsToRemove = new List<string>();
            foreach (string item in cuiSection.PartialCuiFiles)
            {
                try
                {
                    CustomisationMetadata metadata = new CustomisationMetadata(item);
                    Value.Add(item, metadata);
                }
                catch (FileNotFoundException)
                {
                    if (controlledFiles.Value.ContainsKey(item))
                    {
                        addinsToRemove.Add(item);
                    }
                }
            }
            if (addinsToRemove.Count > 0)
            {
                foreach (var addin in addinsToRemove)
                {
                    cuiSection.PartialCuiFiles.Remove(addin);
                }
                cuiSection.Save(true);
                reloadRequired = true;
            }
        }
    }
}
