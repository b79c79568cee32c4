/*
 * AutoCAD extension entry point that keeps the customisations of each open drawing in step with
 * its project. Initialize starts two startup controllers and hooks document events. Activating a
 * document queues the PellenexReloadDocumentCustomisations command, which runs a
 * CustomisationAdjuster keyed by the document's name. While the block editor is open the reload is
 * deferred until BCLOSE ends, and after an adjustment the workspace is saved again once every
 * stashed dockable window command has ended. The static maps are shared across documents and keyed
 * by document name without regard to case.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pellenex.DocumentCustomisations
{
    public sealed class Singleton : IExtensionApplication, IDisposable
    {
        Cyredor.StartupController cyredorStartupController;
        Pellenex.CadStandards.StartupController cadStandardsStartupController;
        /// <summary>
        /// Per document, the sorted commands of the dockable windows shown before adjustment; each
        /// list shrinks as those commands end.
        /// </summary>
        static Dictionary<string, List<string>> dockableWindowCommands = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Documents whose reload was requested while the block editor was open.
        /// </summary>
        static HashSet<string> reloadPending = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        static bool BlockEditorActive
        {
            get
            {
                short blockEditor = (short)Application.GetSystemVariable("BLOCKEDITOR");
                // BLOCKEDITOR is 1 while the block editor is open and 0 otherwise.
                return blockEditor == 1;
            }
        }

        /// <summary>
        /// Runs for the active document; this is the command that DocumentWasActivated sends.
        /// </summary>
        [CommandMethod("PellenexReloadDocumentCustomisations")]
        public static void ReloadDocumentCustomisations()
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            ReloadDocumentCustomisations(document);
        }

        /// <summary>
        /// AutoCAD calls this when the extension is loaded; the two controllers created here are
        /// disposed in Dispose.
        /// </summary>
        public void Initialize()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string applicationName = "Pellenex Document Customisations";
            cyredorStartupController = new Cyredor.StartupController(applicationName, assembly);
            cadStandardsStartupController = new Pellenex.CadStandards.StartupController(applicationName, assembly);
            Application.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentWasActivated);
            Application.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(DocumentCreated);
            Application.DocumentManager.DocumentToBeDestroyed += new DocumentCollectionEventHandler(DocumentToBeDestroyed);
        }

        public void Terminate()
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        static void ReloadDocumentCustomisations(Document document)
        {
            ReloadDocumentCustomisations(document.Name, document);
        }

        static void ReloadDocumentCustomisations(string fileName, Document document)
        {
            if (BlockEditorActive)
            {
                //cui file cannot be unloaded in the block editor so
                //mark file as pending reload after it has been closed
                reloadPending.Add(fileName);
                return;
            }
            // Clearing the pending mark first means a later BCLOSE does not run the reload a
            // second time.
            reloadPending.Remove(fileName);
            CustomisationAdjuster adjuster = new CustomisationAdjuster(fileName);
            // The commands are stashed and the handler is hooked before Adjust, so commands that
            // end after the adjustment are matched against this list.
            StashDockableWindowCommands(fileName, adjuster);
            document.CommandEnded += new CommandEventHandler(DocumentCommandEnded);
            adjuster.Adjust();
        }

        static void StashDockableWindowCommands(string fileName, CustomisationAdjuster adjuster)
        {
            List<string> commands = new List<string>(adjuster.ActiveDockableWindowCommands);
            // Sorting is required because DocumentCommandEnded finds commands with BinarySearch,
            // which uses the same default string comparer.
            commands.Sort();
            if (dockableWindowCommands.ContainsKey(fileName))
            {
                dockableWindowCommands[fileName] = commands;
            }
            else
            {
                dockableWindowCommands.Add(fileName, commands);
            }
        }

        static void DocumentCommandEnded(object sender, CommandEventArgs e)
        {
            //when the dockable window commands are cleared we can save the
            //workspace to prevent it from creating a new .bak file
            Document document = (Document)sender;
            string fileName = document.Name;
            List<string> commands;
            if (dockableWindowCommands.TryGetValue(fileName, out commands))
            {
                string commandName = e.GlobalCommandName;
                // BinarySearch returns a negative value for a command that is not in the list, and
                // such commands are ignored; each command end removes one matching entry.
                int index = commands.BinarySearch(commandName);
                if (index >= 0)
                {
                    commands.RemoveAt(index);
                    dockableWindowCommands[fileName] = commands;
                    if (commands.Count == 0)
                    {
                        // A new delegate over the same static method compares equal, so this
                        // removes the handler added in ReloadDocumentCustomisations.
                        document.CommandEnded -= new CommandEventHandler(DocumentCommandEnded);
                        CustomisationAdjuster.SaveWorkspace();
                    }
                }
            }
        }

        void DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            e.Document.CommandEnded += new CommandEventHandler(Document_CommandEnded);
        }

        void DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            e.Document.CommandEnded -= new CommandEventHandler(Document_CommandEnded);
        }

        void Document_CommandEnded(object sender, CommandEventArgs e)
        {
            // Only the end of BCLOSE can release a deferred reload, and the comparison is exact
            // and case-sensitive.
            if (e.GlobalCommandName == "BCLOSE")
            {
                Document document = (Document)sender;
                string fileName = document.Name;
                if (reloadPending.Contains(fileName))
                {
                    ReloadDocumentCustomisations(fileName, document);
                }
            }
        }

        void DocumentWasActivated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                // Queues the reload command in the activated document instead of running it inside
                // the event; an AutoCAD runtime exception here is swallowed, and that activation
                // then gets no reload.
                e.Document.SendStringToExecute("._PellenexReloadDocumentCustomisations\n", false, false, false);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                //nothing to do here
            }
        }

        void Dispose(bool disposing)
        {
            // Each controller is set to null after disposal, so a second Dispose does nothing.
            if (disposing)
            {
                if (cadStandardsStartupController != null)
                {
                    cadStandardsStartupController.Dispose();
                    cadStandardsStartupController = null;
                }
                if (cyredorStartupController != null)
                {
                    cyredorStartupController.Dispose();
                    cyredorStartupController = null;
                }
            }
        }
    }
}
