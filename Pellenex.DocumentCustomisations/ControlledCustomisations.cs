/*
 * Persists, in the current AutoCAD user profile, the set of customisation files this code has
 * taken control of, with each file's last-modified time and menu group name, and rebuilds that set
 * from the profile. Update merges new file names into a '|'-separated list stored under
 * "CustomisationFiles" in both the "LastModifiedDates" and "GroupNames" subsections. It then
 * writes one property per file in each subsection and rebuilds Value from what was written. Build
 * reads both lists back and prunes properties that are missing, zero or empty, so a file appears
 * in Value if it has a usable date or group name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Pellenex.DocumentCustomisations
{
    public class ControlledCustomisations : CustomisationItemSet
    {
        public void Update(IEnumerable<string> customisationFiles)
        {
            // The returned section belongs to this method and is disposed at the end of the using
            // block; the nested subsections hang off it and are disposed first.
            using (IConfigurationSection customisationSection = CreateSubsection())
            {
                using (IConfigurationSection lastModifiedDates = customisationSection.CreateSubsection("LastModifiedDates"))
                {
                    // Names are merged into the stored list before the per-file properties are
                    // written, so Build can reach every property through the list.
                    UpdateMultiValue(lastModifiedDates, "CustomisationFiles", customisationFiles);
                    using (IConfigurationSection groupNames = customisationSection.CreateSubsection("GroupNames"))
                    {
                        UpdateMultiValue(groupNames, "CustomisationFiles", customisationFiles);
                        foreach (string customisationFile in customisationFiles)
                        {
                            CustomisationMetadata metadata = new CustomisationMetadata(customisationFile);
                            // ToBinary keeps the DateTime's Kind, so DateTime.FromBinary in Build
                            // restores the same UTC value that was read from the file.
                            lastModifiedDates.WriteProperty(customisationFile, metadata.LastModified.ToBinary());
                            groupNames.WriteProperty(customisationFile, metadata.MenuGroupName);
                        }
                    }
                }
            }
            // Rebuilds Value from the profile so it reflects the merged lists and the properties
            // just written.
            Construct();
        }

        protected override void Build()
        {
            Value.Clear();
            using (IConfigurationSection customisationSection = CreateSubsection())
            {
                using (IConfigurationSection lastModifiedDates = customisationSection.CreateSubsection("LastModifiedDates"))
                {
                    var lastModifiedFiles = ReadMultiValue(lastModifiedDates, "CustomisationFiles");
                    foreach (string customisationFile in lastModifiedFiles)
                    {
                        // A missing or non-long value gives null, and a stored 0 is handled the
                        // same way; both are deleted from the profile and the file is skipped
                        // here, though the group-name pass may still add it.
                        long? binary = lastModifiedDates.ReadProperty(customisationFile, 0L) as long?;
                        if ((binary == null) || (binary == 0L))
                        {
                            lastModifiedDates.Delete(customisationFile);
                            continue;
                        }
                        DateTime date = DateTime.FromBinary(binary.Value);
                        if (!Value.ContainsKey(customisationFile))
                        {
                            Value.Add(customisationFile, new CustomisationMetadata());
                        }
                        Value[customisationFile].LastModified = date;
                    }
                }
                using (IConfigurationSection groupNames = customisationSection.CreateSubsection("GroupNames"))
                {
                    var groupNameFiles = ReadMultiValue(groupNames, "CustomisationFiles");
                    foreach (string customisationFile in groupNameFiles)
                    {
                        string name = groupNames.ReadProperty(customisationFile, string.Empty) as string;
                        if (string.IsNullOrEmpty(name))
                        {
                            groupNames.Delete(customisationFile);
                            continue;
                        }
                        if (!Value.ContainsKey(customisationFile))
                        {
                            Value.Add(customisationFile, new CustomisationMetadata());
                        }
                        Value[customisationFile].MenuGroupName = name;
                    }
                }
            }
        }

        static ReadOnlyCollection<string> ReadMultiValue(IConfigurationSection section, string key)
        {
            List<string> names;
            // Example: "a.cuix|b.cuix||" splits to ["a.cuix", "b.cuix"]; an empty or missing value
            // deletes the key and returns an empty list.
            string value = section.ReadProperty(key, string.Empty) as string;
            if (string.IsNullOrEmpty(value))
            {
                section.Delete(key);
                names = new List<string>(0);
            }
            else
            {
                names = new List<string>(value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return names.AsReadOnly();
        }

        static void WriteMultiValue(IConfigurationSection section, string key, ReadOnlyCollection<string> values)
        {
            List<string> contents = new List<string>(values);
            string value = string.Join("|", contents.ToArray());
            section.WriteProperty(key, value);
        }

        static void UpdateMultiValue(IConfigurationSection section, string key, IEnumerable<string> values)
        {
            ReadOnlyCollection<string> currentValues = ReadMultiValue(section, key);
            // Keys ignore case, so a stored "A.cuix" and a new "a.cuix" count once and the stored
            // spelling is kept; only the keys are used, and the bool values carry nothing.
            Dictionary<string, bool> allValues = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            foreach (string item in currentValues)
            {
                if (!allValues.ContainsKey(item))
                {
                    allValues.Add(item, true);
                }
            }
            foreach (string item in values)
            {
                if (!allValues.ContainsKey(item))
                {
                    allValues.Add(item, true);
                }
            }
            List<string> allValuesList = new List<string>(allValues.Keys);
            // Replaces the whole stored string with the union, so Update only ever adds names and
            // never removes them.
            WriteMultiValue(section, key, allValuesList.AsReadOnly());
        }

        /// <summary>
        /// Opens profile, then company section, then product section, then "Document
        /// Customisations" through CreateSubsection. The intermediate sections are disposed here,
        /// and the caller must dispose the returned one.
        /// </summary>
        static IConfigurationSection CreateSubsection()
        {
            IConfigurationSection subSection;
            UserConfigurationManager manager = Application.UserConfigurationManager;
            using (IConfigurationSection profile = manager.OpenCurrentProfile())
            {
                string companySection = Cyredor.VersionBlock.CompanyName;
                using (IConfigurationSection company = profile.CreateSubsection(companySection))
                {
                    string productSection = Cyredor.VersionBlock.ProductName;
                    using (IConfigurationSection product = company.CreateSubsection(productSection))
                    {
                        string customisationSection = "Document Customisations";
                        subSection = product.CreateSubsection(customisationSection);
                    }
                }
            }
            return subSection;
        }
    }
}
