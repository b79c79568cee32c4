/*
 * Looks up layer aliases in a layer definitions file, where each section is a discipline and each
 * line is an alias=definition pair. The indexer walks every occurrence of every section and
 * returns the first matching line as a LayerDefinition.
 */
using System;
using System.Collections.ObjectModel;
using CSMNative;
using Cyredor.SettingsFile;

namespace Pellenex.CadStandards
{
    public partial class LayerDefinitions : DefinitionFile
    {
        /// <summary>
        /// Reads a layer definitions file, whose sections are disciplines of alias=definition lines.
        /// </summary>
        /// <param name="path">the layer definitions file</param>
        public LayerDefinitions(string path) : base(path)
        {
        }

        public LayerDefinition this[string alias]
        {
            get { return this.ViaAlias(alias); }
        }

        public ReadOnlyCollection<string> DisciplineNames
        {
            get { return this.SectionNames; }
        }

        private LayerDefinition ViaAlias(string alias)
        {
            // Disciplines are searched in SectionNames order and lines in file order, so when
            // several disciplines define an alias, the first one found wins.
            foreach (string discipline in this.DisciplineNames)
            {
                foreach (Section occurrence in this.Sections.get_SectionOccurrences(discipline).Values)
                {
                    foreach (string line in occurrence.Lines)
                    {
                        // Splitting into at most two parts keeps any further '=' in the
                        // definition. For example, "WALL = A=1" gives the key "WALL" and the
                        // definition "A=1" after trimming.
                        string[] keyValue = line.Split(new char[] { '=' }, 2);
                        // Lines without '=' are skipped, and keys are compared case-insensitively.
                        if (keyValue.Length == 2 && String.Equals(keyValue[0].Trim(), alias, StringComparison.OrdinalIgnoreCase))
                        {
                            // The returned alias is the caller's spelling, not the one in the
                            // file.
                            return new LayerDefinition(discipline, alias, keyValue[1].Trim());
                        }
                    }
                }
            }
            // Returns null rather than throwing when no discipline defines the alias.
            return null;
        }

        unsafe private CSM.INI.CLayerDefinitions* getWrapper()
        {
            return (CSM.INI.CLayerDefinitions*)this.Wrapper;
        }
    }
}
