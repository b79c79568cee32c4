/*
 * Tests the settings reader with its section equality and validation events, title blocks built
 * from a hand-made native mapping, registry user variables, the version block, the time bomb check
 * and the counting in StartupController. Native data is laid out in unmanaged memory and on the
 * stack as the native structs describe it, and settings files are written to temp files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Cyredor;
using Cyredor.Registry;
using Cyredor.SettingsFile;
using Xunit;

// The libraries and the AutoCAD stand-in keep static state: run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pellenex.Tests
{
    public class CyredorTests
    {
        /// <summary>
        /// Writes the lines to a new temp file and returns its path; the file is left in place.
        /// </summary>
        static string SettingsFile(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// The line before the first header belongs to no section and is dropped; LAYERS occurs
        /// twice and keeps both occurrences in file order, while SectionNames lists each name once,
        /// sorted. In the first occurrence the comment goes to Comments, the blank line is dropped
        /// and the spaces around DOOR=A-DOOR are trimmed.
        /// </summary>
        [Fact]
        public void ReaderReadsRepeatedSectionsWithTheirLinesAndComments()
        {
            string path = SettingsFile("before any section", "[LAYERS]", "; walls", "WALL=A-WALL", "", "  DOOR=A-DOOR  ",
                                       "[BLOCKS]", "TITLE", "[LAYERS]", "GRID=S-GRID");
            Sections sections = new Reader(path).Sections;

            Assert.Equal(new[] { "BLOCKS", "LAYERS" }, sections.SectionNames);
            Assert.Equal(2, sections.get_SectionOccurrences("LAYERS").Count);
            Section first = sections.get_SectionOccurrence("LAYERS", 0);
            Assert.Equal(new[] { "WALL=A-WALL", "DOOR=A-DOOR" }, first.Lines);
            Assert.Equal(new[] { "; walls" }, first.Comments);
            Assert.False(first.Dirty);
            Assert.Equal(new[] { "GRID=S-GRID" }, sections.get_SectionOccurrence("LAYERS", 1).Lines);
            Assert.Equal(new[] { "TITLE" }, sections.get_SectionOccurrence("BLOCKS", 0).Lines);

            Assert.True(sections.Equals(new Reader(path).Sections));
            Assert.True(first.Equals(new Reader(path).Sections.get_SectionOccurrence("LAYERS", 0)));
            // This file lacks the leading line, the blank line and DOOR's spaces, yet its first
            // LAYERS occurrence must equal the original, so equality compares parsed lines and
            // comments; only GRID's value differs, in the second occurrence, and that alone makes
            // the two Sections unequal.
            Sections changed = new Reader(SettingsFile("[LAYERS]", "; walls", "WALL=A-WALL", "DOOR=A-DOOR", "[BLOCKS]", "TITLE",
                                                       "[LAYERS]", "GRID=S-GRIDS")).Sections;
            Assert.True(first.Equals(changed.get_SectionOccurrence("LAYERS", 0)));
            Assert.False(sections.Equals(changed));
            Assert.False(first.Equals(sections.get_SectionOccurrence("LAYERS", 1)));
        }

        /// <summary>
        /// "[BAD" has no closing bracket, so neither it nor SKIPPED becomes a section, and EMPTY
        /// holds only a comment. Validate reports the bad header by its raw text as an unknown
        /// error for all applications and the empty occurrence as a warning, both at occurrence 0
        /// with 1-based line numbers, the EMPTY event first.
        /// </summary>
        [Fact]
        public void ValidationReportsBadHeadersAndEmptySectionsByApplicationAndLevel()
        {
            Sections sections = new Reader(SettingsFile("[BAD", "SKIPPED", "[EMPTY]", "; only a comment", "[GOOD]", "LINE")).Sections;
            List<ValidationEventArgs> events = new List<ValidationEventArgs>();
            sections.OnValidationEvent += (sender, e) => events.Add(e);

            sections.Validate();

            Assert.Equal(new[] { "EMPTY", "GOOD" }, sections.SectionNames);
            Assert.Equal(new[] { "EMPTY", "[BAD" }, events.Select(e => e.SectionName));
            Assert.All(events, e => Assert.Equal(0, e.Occurrence));
            Validation bad = events[1].ValidationMessages[ValidationApplication.kAll][ValidationLevel.kError].Single();
            Assert.Equal(ValidationType.kUnknown, bad.ValidationType);
            Assert.Contains("line 1", bad.Message);
            Validation empty = events[0].ValidationMessages[ValidationApplication.kAll][ValidationLevel.kWarning].Single();
            Assert.Equal(ValidationType.kEmptySectionOccurrence, empty.ValidationType);
            Assert.Contains("line 3", empty.Message);
        }

        /// <summary>
        /// Copies the string into unmanaged memory as null-terminated UTF-16, the form the native
        /// char* fields point to.
        /// </summary>
        static unsafe char* Native(string value)
        {
            return (char*)Marshal.StringToHGlobalUni(value);
        }

        /// <summary>
        /// Every block gets the same fields except its numbered name. The block array, the
        /// attribute array and both vectors live on this method's stack, so Build has to read all
        /// it needs from them before this method returns.
        /// </summary>
        static unsafe TitleBlocks BuildTitleBlocks(int blockCount, string paperSize, byte keepPen)
        {
            CSettingsFile.CTitleBlockMapping.CBlocks* blocks = stackalloc CSettingsFile.CTitleBlockMapping.CBlocks[blockCount];
            for (int i = 0; i < blockCount; ++i)
            {
                blocks[i].blockname = Native("BORDER" + i);
                blocks[i].description = Native("Border");
                blocks[i].papersize = Native(paperSize);
                blocks[i].referenceframe = Native("FRAME");
                blocks[i].mockborder = Native("MOCK");
                blocks[i].revisionblock = Native("REVISION");
                blocks[i].inputsource = Native("INPUT");
            }
            // The attributes are read as name/value pairs, so these four pointers give two
            // entries: DRAWN to DRAWN_BY and CHECKED to CHECKED_BY.
            char** attributes = stackalloc char*[4];
            attributes[0] = Native("DRAWN");
            attributes[1] = Native("DRAWN_BY");
            attributes[2] = Native("CHECKED");
            attributes[3] = Native("CHECKED_BY");
            // A vector holds only the address of its first element and the one past its last; two
            // blocks span twice the size of CBlocks, seven pointers each, and zero blocks make
            // start equal end, which must give an empty block list.
            Cyredor.std.vector blockArray = new Cyredor.std.vector { start = (byte*)blocks, end = (byte*)(blocks + blockCount) };
            Cyredor.std.vector attributeArray = new Cyredor.std.vector { start = (byte*)attributes, end = (byte*)(attributes + 4) };
            CSettingsFile.CTitleBlockMapping mapping = new CSettingsFile.CTitleBlockMapping
            {
                blocks = &blockArray,
                attributes = &attributeArray,
                incomingaddress = Native("\\\\server\\incoming"),
                incomingnumber = Native("###"),
                incomingcategory = Native("DRAWINGS"),
                incominglayer = Native("TITLE"),
                copyall = 1,
                keeppen = keepPen,
            };
            return TitleBlocks.Build(&mapping);
        }

        /// <summary>
        /// incomingaddress maps to LocationPath, incomingnumber to IssueFormat, incomingcategory to
        /// Category and incominglayer to Layer; copyall 1 gives true and keeppen 0 gives false.
        /// </summary>
        [Fact]
        public void TitleBlocksAreBuiltFromANativeMapping()
        {
            TitleBlocks titleBlocks = BuildTitleBlocks(2, "A1", 0);

            Assert.Equal(new[] { "BORDER0", "BORDER1" }, titleBlocks.AvailableBlocks.Select(block => block.BlockName));
            Block block0 = titleBlocks.AvailableBlocks[0];
            Assert.Equal(new[] { "Border", "A1", "FRAME", "MOCK", "REVISION", "INPUT" },
                         new[] { block0.Description, block0.PaperSize, block0.ReferenceFrame, block0.MockBorder, block0.RevisionBlock, block0.InputSource });
            Assert.Equal("DRAWN_BY", titleBlocks.AvailableAttributes["DRAWN"]);
            Assert.Equal("CHECKED_BY", titleBlocks.AvailableAttributes["CHECKED"]);
            Assert.Equal(new[] { "\\\\server\\incoming", "###", "DRAWINGS", "TITLE" },
                         new[] { titleBlocks.LocationPath, titleBlocks.IssueFormat, titleBlocks.Category, titleBlocks.Layer });
            Assert.True(titleBlocks.CopyAll);
            Assert.False(titleBlocks.KeepPen);
            Assert.Empty(BuildTitleBlocks(0, "A1", 0).AvailableBlocks);
        }

        /// <summary>
        /// Each unequal mapping differs from the first in one thing only: the pen byte, the one
        /// block's paper size, or having no block.
        /// </summary>
        [Fact]
        public void TitleBlocksAndBlocksDifferInAnyOneField()
        {
            TitleBlocks titleBlocks = BuildTitleBlocks(1, "A1", 0);

            Assert.True(titleBlocks.Equals(BuildTitleBlocks(1, "A1", 0)));
            Assert.False(titleBlocks.Equals(BuildTitleBlocks(1, "A1", 1)));
            Assert.False(titleBlocks.Equals(BuildTitleBlocks(1, "A0", 0)));
            Assert.False(titleBlocks.AvailableBlocks[0].Equals(BuildTitleBlocks(1, "A0", 0).AvailableBlocks[0]));
            Assert.False(titleBlocks.Equals(BuildTitleBlocks(0, "A1", 0)));
        }

        /// <summary>
        /// The one-argument Read inside the using falls back to the started controller's name,
        /// which is this same application, so it finds the value written before the start.
        /// </summary>
        [Fact]
        public void UserVariablesAreWrittenAndReadUnderTheApplication()
        {
            string application = "UserVariables " + Guid.NewGuid();

            Assert.True(UserVariables.Write("Colour", "Red", application));
            Assert.Equal("Red", UserVariables.Read("Colour", application));
            Assert.Equal(string.Empty, UserVariables.Read("Missing", application));
            Assert.Equal(@"Software\Cyredor\Columbus\" + application, UserVariables.get_Subkey(application));
            using (new StartupController(application, typeof(CyredorTests).Assembly))
            {
                Assert.Equal(application, UserVariables.DefaultApplicationName);
                Assert.Equal("Red", UserVariables.Read("Colour"));
            }
            Assert.Equal(string.Empty, UserVariables.DefaultApplicationName);
        }

        /// <summary>
        /// The company and product names come from the assembly handed to the controller, here the
        /// plug-in's rather than the tests'.
        /// </summary>
        [Fact]
        public void VersionBlockNamesTheStartedAssemblysCompanyAndProduct()
        {
            using (new StartupController("VersionBlock " + Guid.NewGuid(), typeof(DocumentCustomisations.Singleton).Assembly))
            {
                Assert.Equal("Pellenex", VersionBlock.CompanyName);
                Assert.Equal("Document Customisations", VersionBlock.ProductName);
            }
        }

        /// <summary>
        /// After the TimeBomb user variable is set under the running application, a new TimeBomb
        /// throws. The constructor then fails too: it records the application before the check, so
        /// the check sees this application, and its catch disposes the half-made controller, taking
        /// the count from one back to zero and emptying the name. Writing an empty value lets the
        /// next start through.
        /// </summary>
        [Fact]
        public void ATimeBombStopsTheStart()
        {
            string application = "TimeBomb " + Guid.NewGuid();
            using (new StartupController(application, typeof(CyredorTests).Assembly))
            {
                new TimeBomb().Dispose();
                UserVariables.Write("TimeBomb", "planted", application);
                Assert.Throws<InvalidOperationException>(() => new TimeBomb());
            }

            Assert.Throws<InvalidOperationException>(() => new StartupController(application, typeof(CyredorTests).Assembly));
            Assert.Equal(string.Empty, UserVariables.DefaultApplicationName);
            UserVariables.Write("TimeBomb", string.Empty, application);
            new StartupController(application, typeof(CyredorTests).Assembly).Dispose();
        }

        /// <summary>
        /// Each constructor overwrites the recorded name, so it ends as the second one's. Count:
        /// two starts give 2, the first Dispose gives 1, its repeat returns at the disposed flag
        /// instead of reaching 0, and only the last Dispose reaches 0 and forgets the name.
        /// </summary>
        [Fact]
        public void TheLastStartupControllerDisposedForgetsTheApplication()
        {
            StartupController first = new StartupController("First " + Guid.NewGuid(), typeof(CyredorTests).Assembly);
            string second = "Second " + Guid.NewGuid();
            StartupController last = new StartupController(second, typeof(CyredorTests).Assembly);

            first.Dispose();
            first.Dispose();
            Assert.Equal(second, UserVariables.DefaultApplicationName);
            last.Dispose();
            Assert.Equal(string.Empty, UserVariables.DefaultApplicationName);
        }
    }
}
