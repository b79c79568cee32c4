/*
 * Holds the document object read from a late-bound application and forwards command strings to its
 * SendCommand method through reflection.
 */
using System.Reflection;
using System.Globalization;

namespace Pellenex.AutoCAD
{
    public class ActiveDocument
    {
        object activeDocument;

        public ActiveDocument(object application)
        {
            // Read once here, so later SendCommand calls go to this captured document even if the
            // application's active document changes.
            activeDocument = application.GetType().InvokeMember("ActiveDocument",
                    BindingFlags.GetProperty, null, application, null, CultureInfo.InvariantCulture);
        }

        public void SendCommand(string command)
        {
            activeDocument.GetType().InvokeMember("SendCommand",
                    BindingFlags.InvokeMethod, null, activeDocument, new object[] { command }, CultureInfo.InvariantCulture);
        }
    }
}
