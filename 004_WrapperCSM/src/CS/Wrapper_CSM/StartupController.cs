using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CSMNative;
using System.Reflection;
using System.Security;
using System.Security.Permissions;


namespace Pellenex.CadStandards
{
    public sealed partial class StartupController : IDisposable
    {
        private static global::Cyredor.StartupController m_CyredorStartupController;

        private static int m_References;
        private unsafe static HINSTANCE__* m_assemblyModule;

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public StartupController(string application, Assembly assembly)
        {
            this.Initialise(application, assembly);
        }

        private void Release()
        {
            this.Unload();
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)]bool p)
        {
            if (p)
            {
                this.Unload();
            }
            else
            {
                this.Unload();
            }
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
