using System;
using CSMNative;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Pellenex.CadStandards
{
    public sealed partial class SupportFileLocator : IDisposable
    {
        unsafe private CSM.CSupportFileLocator* m_pWrap;

        /// <summary>
        /// Creates a locator over the standard support folder, the folder of the started application's
        /// assembly, and over the folder of each project file.
        /// </summary>
        public SupportFileLocator()
        {
        }

        /// <summary>
        /// The first existing file in a subfolder of the project folders, empty when there is none.
        /// </summary>
        public string Location(ReadOnlyCollection<string> projectFiles, string file, string folder)
        {
            // This takes the first of Locations, so a folder earlier in projectFiles wins over a
            // later one.
            return First(this.Locations(projectFiles, file, folder));
        }

        /// <summary>
        /// The file in a subfolder of the standard support folder, empty when there is none.
        /// </summary>
        public string Location(string file, string folder)
        {
            return First(this.Locations(file, folder));
        }

        /// <summary>
        /// Every existing file in a subfolder of the project folders.
        /// </summary>
        public ReadOnlyCollection<string> Locations(ReadOnlyCollection<string> projectFiles, string file, string folder)
        {
            // Each project file adds its own folder. Two project files in one folder make the same
            // file appear twice.
            return Find(projectFiles.Select(projectFile => Path.GetDirectoryName(projectFile)), folder, file, false);
        }

        /// <summary>
        /// Every existing file in a subfolder of the standard support folder.
        /// </summary>
        public ReadOnlyCollection<string> Locations(string file, string folder)
        {
            // SupportFolder is set only while a StartupController is alive. With none alive it is
            // null, and Path.Combine throws ArgumentNullException.
            return Find(new string[] { StartupController.SupportFolder }, folder, file, false);
        }

        /// <summary>
        /// Every file matching a wildcard pattern in a subfolder of the standard support folder.
        /// </summary>
        public ReadOnlyCollection<string> Matches(string pattern, string folder)
        {
            return Find(new string[] { StartupController.SupportFolder }, folder, pattern, true);
        }

        /// <summary>
        /// Every file matching a wildcard pattern in a subfolder of the project folders.
        /// </summary>
        public ReadOnlyCollection<string> Matches(ReadOnlyCollection<string> projectFiles, string pattern, string folder)
        {
            return Find(projectFiles.Select(projectFile => Path.GetDirectoryName(projectFile)), folder, pattern, true);
        }

        private static string First(ReadOnlyCollection<string> files)
        {
            return files.Count > 0 ? files[0] : string.Empty;
        }

        /// <summary>
        /// Folders are searched in the order given, and their results are appended in that order.
        /// An empty folder searches each base folder itself, since Path.Combine("C:\S", "") gives
        /// "C:\S". A base folder that does not exist adds nothing.
        /// </summary>
        private static ReadOnlyCollection<string> Find(IEnumerable<string> supportFolders, string folder, string file, bool match)
        {
            List<string> found = new List<string>();
            foreach (string supportFolder in supportFolders)
            {
                string directory = Path.Combine(supportFolder, folder);
                if (match && Directory.Exists(directory))
                {
                    string[] matches = Directory.GetFiles(directory, file);
                    // Directory.GetFiles gives no set order, so each folder's matches are sorted
                    // ignoring case: "shared.lin" comes before "standard.lin". Sorting is per
                    // folder; results from different folders are not merged.
                    Array.Sort(matches, StringComparer.OrdinalIgnoreCase);
                    found.AddRange(matches);
                }
                else if (!match && File.Exists(Path.Combine(directory, file)))
                {
                    found.Add(Path.Combine(directory, file));
                }
            }
            return found.AsReadOnly();
        }

        /// <summary>
        /// This only clears the pointer, so repeated calls are harmless.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            m_pWrap = null;
        }

        /// <summary>
        /// The overloads without a folder pass an empty one, which searches the base folders
        /// directly.
        /// </summary>
        public string Location(ReadOnlyCollection<string> projectFiles, string file)
        {
            return this.Location(projectFiles, file, string.Empty);
        }

        public string Location(string file)
        {
            return this.Location(file, string.Empty);
        }

        public ReadOnlyCollection<string> Locations(ReadOnlyCollection<string> projectFiles, string file)
        {
            return this.Locations(projectFiles, file, string.Empty);
        }

        public ReadOnlyCollection<string> Locations(string file)
        {
            return this.Locations(file, string.Empty);
        }

        public ReadOnlyCollection<string> Matches(string pattern)
        {
            return this.Matches(pattern, string.Empty);
        }

        public ReadOnlyCollection<string> Matches(ReadOnlyCollection<string> projectFiles, string pattern)
        {
            return this.Matches(projectFiles, pattern, string.Empty);
        }


        #region IDisposable interface members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
