/*
 * Holds a customisation file's menu group name and UTC last-write time, read through two static
 * caches that all instances share and that are keyed by path without regard to case. A cached
 * entry is reused until the file's write time moves past it or the file disappears. Any failure
 * while reading marks the path invalid for the rest of the process, and after that every read
 * throws FileNotFoundException without touching the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Customization;

namespace Pellenex.DocumentCustomisations
{
    public class CustomisationMetadata
    {
        string menuGroupName;
        DateTime lastModified;

        static Dictionary<string, CustomisationMetadata> cache = new Dictionary<string, CustomisationMetadata>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, bool> invalidCache = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        public CustomisationMetadata(string fileName)
        {
            // Copies the values out of the cached instance, so each caller gets its own object and
            // changing it leaves the cache untouched.
            CustomisationMetadata metadata = CreateFromFile(fileName);
            LastModified = metadata.LastModified;
            MenuGroupName = metadata.MenuGroupName;
        }

        /// <summary>
        /// Leaves both values at their defaults (a null name and DateTime.MinValue); used when the
        /// values are filled in from stored settings.
        /// </summary>
        public CustomisationMetadata()
        {
            //nothing to do here
        }

        public string MenuGroupName
        {
            get
            {
                return menuGroupName;
            }
            set
            {
                menuGroupName = value;
            }
        }

        public DateTime LastModified
        {
            get
            {
                return lastModified;
            }
            set
            {
                lastModified = value;
            }
        }

        static CustomisationMetadata CreateFromFile(string fileName)
        {
            CheckInvalidCache(fileName);
            try
            {
                CheckMetadataCache(fileName);
            }
            catch
            {
                invalidCache.Add(fileName, true);
                throw;
            }
            return cache[fileName];
        }

        static void CheckMetadataCache(string fileName)
        {
            bool rebuildFromFile = true;
            if (cache.ContainsKey(fileName))
            {
                DateTime lastWriteTime = File.GetLastWriteTimeUtc(fileName);
                // For a missing file, GetLastWriteTimeUtc returns an early fixed time instead of
                // throwing, so the File.Exists test is what forces the rebuild.
                rebuildFromFile = lastWriteTime > cache[fileName].LastModified || !File.Exists(fileName);
                if (rebuildFromFile)
                {
                    cache.Remove(fileName);
                }
            }
            if (rebuildFromFile)
            {
                cache.Add(fileName, BuildFromFile(fileName));
            }
        }

        static void CheckInvalidCache(string fileName)
        {
            if (invalidCache.ContainsKey(fileName))
            {
                throw new FileNotFoundException();
            }
        }

        static CustomisationMetadata BuildFromFile(string fileName)
        {
            CustomisationMetadata metadata = new CustomisationMetadata();
            metadata.LastModified = File.GetLastWriteTimeUtc(fileName);
            CustomizationSection cuiSection = new CustomizationSection(fileName);
            metadata.MenuGroupName = cuiSection.MenuGroupName;
            return metadata;
        }
    }
}
