/*
 * Exercises the CAD standards wrappers against real files: the support file locator and the
 * customisation search in project and standard folders, layer and autotext definitions read from
 * INI-style text, and the counting of StartupController instances, including one still alive when
 * the module shuts down. Files put under the standard folder get GUID-based subfolders or names,
 * so tests and runs don't collide there.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Cyredor.Registry;
using Pellenex.CadStandards;
using Xunit;

namespace Pellenex.Tests
{
    public class CadStandardsTests
    {
        // the standard support folder is the folder of the assembly handed to the StartupController: the tests' own
        static readonly string standardFolder = Path.GetDirectoryName(typeof(CadStandardsTests).Assembly.Location);

        /// <summary>
        /// Combines the parts into one path, creates any missing folders on it and writes an empty
        /// file there; only where the file is matters to the searches.
        /// </summary>
        static string CreateFile(params string[] parts)
        {
            string path = Path.Combine(parts);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, string.Empty);
            return path;
        }

        /// <summary>
        /// Each call puts a new GUID in the application name, so no expected name can be left over
        /// from an earlier test; each controller must be disposed, because live ones are counted.
        /// </summary>
        static StartupController Start()
        {
            return new StartupController("CadStandards " + Guid.NewGuid(), typeof(CadStandardsTests).Assembly);
        }

        /// <summary>
        /// The project files lie in two folders: the temp project folder and, through b.dwg, the
        /// standard folder itself. With project files, each of their folders joined with the
        /// subfolder is searched in list order, so shared.lin is found first in the project and
        /// then in the standard folder; without project files only the standard folder is searched.
        /// </summary>
        [Fact]
        public void SupportFileLocatorSearchesTheProjectFoldersOrTheStandardFolder()
        {
            string subfolder = "Locator" + Guid.NewGuid().ToString("N");
            string project = Path.Combine(Path.GetTempPath(), subfolder);
            string standardLinetypes = CreateFile(standardFolder, subfolder, "standard.lin");
            string standardShared = CreateFile(standardFolder, subfolder, "shared.lin");
            string projectShared = CreateFile(project, subfolder, "shared.lin");
            CreateFile(standardFolder, subfolder, "standard.pat");
            ReadOnlyCollection<string> projectFiles = Array.AsReadOnly(new[] { Path.Combine(project, "a.dwg"), Path.Combine(standardFolder, "b.dwg") });

            try
            {
                using (Start())
                using (SupportFileLocator locator = new SupportFileLocator())
                {
                    Assert.Equal(standardShared, locator.Location("shared.lin", subfolder));
                    Assert.Equal(projectShared, locator.Location(projectFiles, "shared.lin", subfolder));
                    Assert.Equal(new[] { projectShared, standardShared }, locator.Locations(projectFiles, "shared.lin", subfolder));
                    Assert.Equal(new[] { standardShared }, locator.Locations("shared.lin", subfolder));
                    Assert.Equal(string.Empty, locator.Location("missing.lin", subfolder));
                    // With only a.dwg given, the standard folder is not searched, so standard.lin,
                    // which exists only there, gives the empty string rather than null.
                    Assert.Equal(string.Empty, locator.Location(Array.AsReadOnly(new[] { Path.Combine(project, "a.dwg") }), "standard.lin", subfolder));
                    Assert.Equal(new[] { standardShared, standardLinetypes }, locator.Matches("*.lin", subfolder));
                    Assert.Equal(new[] { projectShared }, locator.Matches(Array.AsReadOnly(new[] { Path.Combine(project, "a.dwg") }), "*.lin", subfolder));
                }
            }
            finally
            {
                Directory.Delete(Path.Combine(standardFolder, subfolder), true);
            }
        }

        /// <summary>
        /// The customisation takes one drawing path: its folder is searched first, then the
        /// standard folder unless the last argument is false. name.pat is in both folders and
        /// name.shx only in the standard one, so with false the .pat list drops to the project
        /// copy, the .shx gives an empty string and the name.* matches shrink from three files to
        /// one.
        /// </summary>
        [Fact]
        public void CustomisationSearchesTheDocumentFolderThenTheStandardFolderWhenAsked()
        {
            string name = Guid.NewGuid().ToString("N");
            string project = Path.Combine(Path.GetTempPath(), name);
            string document = Path.Combine(project, "a.dwg");
            string projectFile = CreateFile(project, name + ".pat");
            string standardFile = CreateFile(standardFolder, name + ".pat");
            string standardOnly = CreateFile(standardFolder, name + ".shx");
            try
            {
                using (Start())
                using (Customisation customisation = new Customisation())
                {
                    Assert.Equal(new[] { projectFile, standardFile }, customisation.GetSupportFileLocations(document, name + ".pat"));
                    Assert.Equal(new[] { projectFile }, customisation.GetSupportFileLocations(document, name + ".pat", false));
                    Assert.Equal(standardOnly, customisation.GetSupportFileLocation(document, name + ".shx"));
                    Assert.Equal(string.Empty, customisation.GetSupportFileLocation(document, name + ".shx", false));
                    Assert.Equal(new[] { projectFile, standardFile, standardOnly }, customisation.GetSupportFileMatches(document, name + ".*"));
                    Assert.Equal(new[] { projectFile }, customisation.GetSupportFileMatches(document, name + ".*", false));
                }
            }
            finally
            {
                File.Delete(standardFile);
                File.Delete(standardOnly);
            }
        }

        /// <summary>
        /// The file lists STRUCTURAL first, but the discipline names are expected sorted; the
        /// comment line is skipped, the spaces around the equals sign of the WALL line are dropped,
        /// and an alias found in no discipline gives null.
        /// </summary>
        [Fact]
        public void LayerDefinitionsFindAnAliasInAnyDiscipline()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "[STRUCTURAL]", "GRID=S-GRID,1", "[ARCHITECTURAL]", "; walls", "WALL = A-WALL,7,CONTINUOUS" });

            using (LayerDefinitions definitions = new LayerDefinitions(path))
            {
                Assert.Equal(new[] { "ARCHITECTURAL", "STRUCTURAL" }, definitions.DisciplineNames);
                LayerDefinition wall = definitions["WALL"];
                Assert.Equal(new[] { "ARCHITECTURAL", "WALL", "A-WALL,7,CONTINUOUS" }, new[] { wall.Discipline, wall.Alias, wall.Definition });
                Assert.Equal("STRUCTURAL", definitions["GRID"].Discipline);
                Assert.Null(definitions["DOOR"]);
            }
        }

        /// <summary>
        /// The native structs hold pointers to unmanaged null-terminated UTF-16 copies of the
        /// strings; as stack locals their addresses can be taken without pinning. The section names
        /// come from reading the file at m_Path, and each autotext property from its matching
        /// field.
        /// </summary>
        [Fact]
        public unsafe void AutotextDefinitionsAreCreatedFromTheirNativeDefinitions()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "[TITLE]", "FILE=title.dwg" });
            CSMNative.CSM.INI.CAutotextDefinitions file = new CSMNative.CSM.INI.CAutotextDefinitions { m_Path = (char*)Marshal.StringToHGlobalUni(path) };
            CSMNative.CSM.CAutotextDefinition native = new CSMNative.CSM.CAutotextDefinition
            {
                m_Name = (char*)Marshal.StringToHGlobalUni("TITLE"),
                m_File = (char*)Marshal.StringToHGlobalUni("title.dwg"),
                m_Preset = (char*)Marshal.StringToHGlobalUni("A1"),
                m_Space = (char*)Marshal.StringToHGlobalUni("PAPER"),
                m_Use = (char*)Marshal.StringToHGlobalUni("BORDER"),
                m_When = (char*)Marshal.StringToHGlobalUni("NEW"),
            };

            using (AutotextDefinitions definitions = AutotextDefinitions.Create(&file))
            using (AutotextDefinition autotext = AutotextDefinition.Create(&native))
            {
                Assert.Equal(new[] { "TITLE" }, definitions.SectionNames);
                Assert.Equal(new[] { "TITLE", "title.dwg", "A1", "PAPER", "BORDER", "NEW" },
                             new[] { autotext.Name, autotext.File, autotext.Preset, autotext.Space, autotext.Use, autotext.When });
            }
        }

        /// <summary>
        /// The name read after the first start must survive the second start and a repeated Dispose
        /// of the first; only the second Dispose empties it. Then one controller is left alive
        /// while the module shuts down.
        /// </summary>
        [Fact]
        public void StartupControllersAreCountedAndOneAliveIsReleasedAtExit()
        {
            StartupController first = Start();
            string application = UserVariables.DefaultApplicationName;
            StartupController second = Start();

            Assert.Equal(application, UserVariables.DefaultApplicationName);
            first.Dispose();
            first.Dispose();
            Assert.Equal(application, UserVariables.DefaultApplicationName);
            second.Dispose();
            Assert.Equal(string.Empty, UserVariables.DefaultApplicationName);

            Start();
            // The uninitializer type, its private static instance and its private domain-unload
            // handler are reached by reflection, and the handler is called with a null sender; it
            // must release the live controller and empty the name.
            Type uninitializer = typeof(StartupController).Assembly.GetType("ModuleShutdown.ModuleUninitializer");
            object instance = uninitializer.GetField("_ModuleUninitializer", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            uninitializer.GetMethod("SingletonDomainUnload", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(instance, new object[] { null, EventArgs.Empty });
            Assert.Equal(string.Empty, UserVariables.DefaultApplicationName);
            // Had the unload left a count of one behind, this start would raise it to two and its
            // Dispose lower it only to one, leaving the new name set.
            Start().Dispose();
            Assert.Equal(string.Empty, UserVariables.DefaultApplicationName);
        }
    }
}
