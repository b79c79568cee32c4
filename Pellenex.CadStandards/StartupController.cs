/*
 * Reference-counts a shared Cyredor startup controller. The first instance starts it and records
 * the assembly's module handle and folder, and SupportFolder exposes that folder as the standard
 * support folder. Later instances only raise the count. Each instance gives up its count once
 * through Unload, and the last release disposes the shared controller and clears the static state.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CSMNative;
using ModuleShutdown;
using System.Reflection;
using System.Security;
using System.Security.Permissions;


namespace Pellenex.CadStandards
{
    public sealed partial class StartupController : IDisposable
    {
        private static global::Cyredor.StartupController m_CyredorStartupController;

        /// <summary>
        /// Counts live instances; the static controller, module handle and support folder are set
        /// only while this is above zero.
        /// </summary>
        private static int m_References;
        private unsafe static HINSTANCE__* m_assemblyModule;

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public StartupController(string application, Assembly assembly)
        {
            this.Initialise(application, assembly);
        }

        /// <summary>
        /// The standard support folder: the folder of the started application's assembly.
        /// </summary>
        internal static string SupportFolder
        {
            get { return m_supportFolder; }
        }

        private unsafe void Initialise(string application, Assembly assembly)
        {
            if (m_References == 0)
            {
                m_CyredorStartupController = new global::Cyredor.StartupController(application, assembly);
                m_assemblyModule = (HINSTANCE__*)Marshal.GetHINSTANCE(assembly.ManifestModule).ToPointer();
                m_supportFolder = Path.GetDirectoryName(assembly.Location);
                // The handler captures this first instance, so at domain unload or process exit
                // only its count is released.
                ModuleUninitializer._ModuleUninitializer.AddHandler(delegate { this.Release(); });
            }
            ++m_References;
        }

        private unsafe void Unload()
        {
            // The m_released flag makes each instance drop its count at most once, so Dispose
            // after the unload handler, or a second Dispose, does not decrement again.
            if (m_released)
            {
                return;
            }
            m_released = true;
            // For example, two instances give a count of 2. Releasing one gives 1, and releasing
            // the other gives 0, which disposes the shared controller.
            if (--m_References == 0)
            {
                m_CyredorStartupController.Dispose();
                m_CyredorStartupController = null;
                m_assemblyModule = null;
                m_supportFolder = null;
            }
        }

        private static string m_supportFolder;
        private bool m_released;

        private void Release()
        {
            this.Unload();
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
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
