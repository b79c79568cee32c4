/*
 * Drives the plug-in end to end: one test calls Initialize and Terminate in process, and the
 * others run the example host as a child process through Host, feed it commands on standard input
 * and check the command lines it prints and the partials left in the main customisation file. Each
 * Host has its own temp folder, so runs share no project files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Customization;
using Cyredor;
using Cyredor.Registry;
using Pellenex.DocumentCustomisations;
using Xunit;

namespace Pellenex.Tests
{
    /// <summary>
    /// Runs the example host, which does AutoCAD's part on the stand-in, on the plug-in beside the tests: each
    /// run starts with a fresh AutoCAD, a main customisation file with a workspace, and two project folders.
    /// </summary>
    sealed class Host
    {
        public static readonly string PlugInFolder = Path.GetDirectoryName(typeof(Singleton).Assembly.Location);
        /// <summary>
        /// Written into the plug-in's Customisations folder, where the support file locator finds
        /// it as the standard partial.
        /// </summary>
        public static readonly string Standard = Partial(Path.Combine(PlugInFolder, "Customisations", "Standard.cuix"), "STANDARD");
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "Host" + Guid.NewGuid().ToString("N"));
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        /// <summary>
        /// The project partials are written first because creating their folders also creates
        /// Folder, which main.cuix then needs. The main file lists the given partials and one
        /// Drafting workspace with PROPERTIES displayed and TOOLPALETTES not.
        /// </summary>
        public Host(params string[] partials)
        {
            Partial(ProjectPartial("A"), "PROJECTA");
            Partial(ProjectPartial("B"), "PROJECTB");
            File.WriteAllText(Path.Combine(Folder, "main.cuix"), "<CustomizationSection MenuGroupName=\"ACAD\">" +
                string.Concat(partials.Select(partial => "<PartialCuiFile Path=\"" + partial + "\" />")) +
                "<Workspace Name=\"Drafting\"><DockableWindow Command=\"PROPERTIES\" Display=\"yes\" />" +
                "<DockableWindow Command=\"TOOLPALETTES\" Display=\"no\" /></Workspace></CustomizationSection>");
            // The host runs under mono with the plug-in assembly's path as its argument; Folder is
            // the working directory, so relative drawing paths such as ProjectA/a.dwg resolve to
            // the project folders.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(PlugInFolder, "Example.exe") + "\" \"" + typeof(Singleton).Assembly.Location + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = Folder;
            process = Process.Start(start);
            Send("set MENUNAME main", "set WSCURRENT Drafting");
        }

        public static string Partial(string path, string menuGroupName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "<CustomizationSection MenuGroupName=\"" + menuGroupName + "\" />");
            return path;
        }

        public static string CuiLoad(string path)
        {
            return "(command \"_CUILOAD\" \"" + path + "\")";
        }

        public const string WsCurrent = "(command \"_WSCURRENT\" \"\")";
        public const string WsSave = "(command \"_WSSAVE\" \"\" \"_YES\")";

        public string ProjectPartial(string project)
        {
            return Path.Combine(Folder, "Project" + project, "Customisations", "Project" + project + ".cuix");
        }

        public List<string> Partials
        {
            get { return new CustomizationSection(Path.Combine(Folder, "main.cuix")).PartialCuiFiles; }
        }

        public void Send(params string[] actions)
        {
            foreach (string action in actions)
            {
                process.StandardInput.WriteLine(action);
            }
            process.StandardInput.Flush();
        }

        /// <summary>
        /// Appends every line read, the matching one included, and stops at that line or at end of
        /// output; AppendLine never returns null, so that test only places the append inside the
        /// condition.
        /// </summary>
        public void ReadUntil(string line)
        {
            string read;
            while ((read = process.StandardOutput.ReadLine()) != null && output.AppendLine(read) != null && read != line)
            {
            }
        }

        /// <summary>
        /// Closing standard input ends the host's command loop; the rest of the output is read
        /// before waiting, and a nonzero exit code fails the test.
        /// </summary>
        public string[] Finish()
        {
            process.StandardInput.Close();
            output.Append(process.StandardOutput.ReadToEnd());
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public class DocumentCustomisationsTests
    {
        [Fact]
        public void InitializeStartsTheLibrariesAndTerminateStopsThem()
        {
            Singleton plugIn = new Singleton();
            plugIn.Initialize();
            Assert.Equal("Pellenex Document Customisations", UserVariables.DefaultApplicationName);
            Assert.Equal("Pellenex", VersionBlock.CompanyName);
            Assert.Equal(Host.Standard, new CadStandards.SupportFileLocator().Location("Standard.cuix", "Customisations"));

            plugIn.Terminate();
            Assert.Equal(string.Empty, UserVariables.DefaultApplicationName);
        }

        /// <summary>
        /// The standard partial must load once, A's on the open and again on the reactivation, B's
        /// once, and each project be unloaded once by its menu group name. Neither the backup file
        /// beside A's partial nor the other partial listed in the main file may appear in any
        /// command.
        /// </summary>
        [Fact]
        public void DrawingsLoadTheirProjectsPartialsAndUnloadOnlyOtherControlledOnes()
        {
            string other = Host.Partial(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Other.cuix"), "OTHER");
            Host host = new Host(other);
            File.WriteAllText(host.ProjectPartial("A").Replace(".cuix", ".bak.cuix"), "<CustomizationSection MenuGroupName=\"BACKUP\" />");

            host.Send("open ProjectA/a.dwg", "open ProjectB/b.dwg", "activate ProjectA/a.dwg");
            string[] output = host.Finish();

            Assert.Single(output, Host.CuiLoad(Host.Standard));
            Assert.Equal(2, output.Count(line => line == Host.CuiLoad(host.ProjectPartial("A"))));
            Assert.Single(output, Host.CuiLoad(host.ProjectPartial("B")));
            Assert.Single(output, "(command \"_CUIUNLOAD\" \"PROJECTA\")");
            Assert.Single(output, "(command \"_CUIUNLOAD\" \"PROJECTB\")");
            Assert.DoesNotContain(output, line => line.Contains(".bak.cuix") || line.Contains("OTHER"));
            Assert.Contains(Host.WsCurrent, output);
            Assert.Equal(new[] { other, Host.Standard, host.ProjectPartial("A") }, host.Partials);
        }

        [Fact]
        public void AControlledPartialWhoseFileIsGoneIsRemovedFromTheMainFile()
        {
            string uncontrolled = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Missing.cuix");
            Host host = new Host(uncontrolled);
            host.Send("open ProjectA/a.dwg");
            // Waits until the first drawing's reload ends with the workspace restore before
            // deleting A's file, so the deletion can't overlap that reload.
            host.ReadUntil(Host.WsCurrent);
            File.Delete(host.ProjectPartial("A"));

            host.Send("open ProjectB/b.dwg");
            string[] output = host.Finish();

            // The line right after the echoed command must be the workspace restore, and the main
            // file must keep the missing uncontrolled partial while losing A's.
            Assert.Equal(Host.WsCurrent, output[Array.IndexOf(output, "> open ProjectB/b.dwg") + 1]);
            Assert.Equal(new[] { uncontrolled, Host.Standard, host.ProjectPartial("B") }, host.Partials);
        }

        [Fact]
        public void TheReloadWaitsForTheBlockEditorToClose()
        {
            Host host = new Host();

            // The block editor is open when the drawing opens, so no command line may appear
            // before BCLOSE is echoed, and A's partial must be loaded after it.
            host.Send("set BLOCKEDITOR 1", "open ProjectA/a.dwg", "set BLOCKEDITOR 0", "command BCLOSE");
            string[] output = host.Finish();

            int close = Array.IndexOf(output, "> command BCLOSE");
            Assert.DoesNotContain(output.Take(close), line => line.StartsWith("(command"));
            Assert.Contains(Host.CuiLoad(host.ProjectPartial("A")), output.Skip(close));
        }

        [Fact]
        public void TheWorkspaceIsSavedOnceTheDisplayedPalettesHaveOpened()
        {
            Host host = new Host();

            host.Send("open ProjectA/a.dwg");
            string[] output = host.Finish();

            // The output must end with the workspace restore followed by the save, whose command
            // answers yes to its prompt.
            Assert.Equal(new[] { Host.WsCurrent, Host.WsSave }, output.Skip(output.Length - 2));
        }
    }
}
