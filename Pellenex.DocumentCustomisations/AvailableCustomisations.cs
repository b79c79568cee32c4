/*
 * Collects the customisation files that can be loaded for one project file, keyed by path, each
 * paired with metadata read from the file. Paths come from the shared locator's general
 * "Customisations" matches, followed by the matches for the project. Backup files are skipped, and
 * the first occurrence of a path wins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pellenex.CadStandards;

namespace Pellenex.DocumentCustomisations
{
    public class AvailableCustomisations : CustomisationItemSet
    {
        /// <summary>
        /// Shared by every instance and created by the first constructor call; the static
        /// BuildCustomisationPaths depends on it already existing.
        /// </summary>
        static SupportFileLocator locator;
        string projectFile;

        public AvailableCustomisations(string projectFile)
        {
            this.projectFile = projectFile;
            if (locator == null)
            {
                locator = new SupportFileLocator();
            }
        }

        protected override void Build()
        {
            List<string> projectFiles = new List<string>(1);
            projectFiles.Add(projectFile);
            Build(projectFiles.AsReadOnly());
        }

        protected void Build(ReadOnlyCollection<string> projectFiles)
        {
            var customisations = BuildCustomisationPaths(projectFiles);
            foreach (string fileName in customisations)
            {
                // Example: "Std.bak.cuix" or "STD.BAK.CUIX" is skipped, while "Std.cuix" is kept.
                bool isBackupFile = fileName.EndsWith(".bak.cuix", StringComparison.OrdinalIgnoreCase);
                if ((!isBackupFile) && (!Value.ContainsKey(fileName)))
                {
                    CustomisationMetadata metadata = new CustomisationMetadata(fileName);
                    Value.Add(fileName, metadata);
                }
            }
        }

        static ReadOnlyCollection<string> BuildCustomisationPaths(ReadOnlyCollection<string> projectFiles)
        {
            var allCustomisationFiles = locator.Matches("*.cuix", "Customisations");
            var projectCustomisationFiles = locator.Matches(projectFiles, "*.cuix", "Customisations");
            List<string> paths = new List<string>(allCustomisationFiles);
            paths.AddRange(projectCustomisationFiles);
            return paths.AsReadOnly();
        }
    }
}
