using System.Reflection;
using System.Globalization;

namespace Pellenex.AutoCAD
{
    public class ActiveDocument
    {
        object activeDocument;

        public ActiveDocument(object application)
        {
            activeDocument = application.GetType().InvokeMember("ActiveDocument",
                    BindingFlags.GetProperty, null, application, null, CultureInfo.InvariantCulture);
        }

        public void SendCommand(string command)
        {
            object[] params_Renamed = new object[1];
            params_Renamed[0] = command;

            activeDocument.GetType().InvokeMember("SendCommand",
                    BindingFlags.InvokeMethod, null, activeDocument, params_Renamed, CultureInfo.InvariantCulture);
        }
    }
}
