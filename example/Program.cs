// The host example: does AutoCAD's part for the plug-in, on the AutoCAD stand-in, and no more.
// Usage: mono Example.exe PLUGIN.dll < actions
// Actions, one a line: open DRAWING | activate DRAWING | close DRAWING | set VARIABLE VALUE | command NAME
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Pellenex.DocumentCustomisations.Example
{
    static class Program
    {
        /// <summary>
        /// Loads the plug-in named by the first argument, creates the first type in it that
        /// implements IExtensionApplication and initializes it, then plays each input line as an
        /// action until input ends, and then terminates it; a plug-in without such a type makes
        /// First throw.
        /// </summary>
        static void Main(string[] args)
        {
            Assembly plugIn = Assembly.LoadFrom(args[0]);
            Type type = plugIn.GetTypes().First(candidate => typeof(IExtensionApplication).IsAssignableFrom(candidate));
            IExtensionApplication application = (IExtensionApplication)Activator.CreateInstance(type);
            application.Initialize();
            // Keyed by full path without regard to case, so "a.dwg" and "./A.DWG" find the same
            // drawing.
            Dictionary<string, Document> drawings = new Dictionary<string, Document>(StringComparer.OrdinalIgnoreCase);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // The line splits into at most two parts: "set MENUNAME acad" gives "set" and
                // "MENUNAME acad", and the set case splits the second part again.
                string[] words = line.Trim().Split(new char[] { ' ' }, 2);
                string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
                if (words[0].Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                switch (words[0])
                {
                    case "open":
                        // Opening a path again replaces its entry, but the earlier drawing stays
                        // open in the document manager.
                        drawings[Path.GetFullPath(argument)] = Application.DocumentManager.Open(Path.GetFullPath(argument));
                        break;
                    case "activate":
                        // A drawing that was never opened here throws KeyNotFoundException, which
                        // ends the run.
                        Application.DocumentManager.MdiActiveDocument = drawings[Path.GetFullPath(argument)];
                        break;
                    case "close":
                        Application.DocumentManager.Close(drawings[Path.GetFullPath(argument)]);
                        drawings.Remove(Path.GetFullPath(argument));
                        break;
                    case "set":
                        string[] variable = argument.Split(new char[] { ' ' }, 2);
                        Application.SetSystemVariable(variable[0], variable.Length > 1 ? variable[1] : string.Empty);
                        break;
                    case "command":
                        // The newline ends the command as Enter would; with no active drawing this
                        // throws.
                        Application.DocumentManager.MdiActiveDocument.SendStringToExecute(argument + "\n", true, false, true);
                        break;
                    default:
                        Console.Error.WriteLine("unknown action: " + line);
                        break;
                }
            }
            // Reached only when input ends without an exception.
            application.Terminate();
        }
    }
}
