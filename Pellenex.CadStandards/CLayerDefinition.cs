using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CSMNative;

namespace Pellenex.CadStandards
{
    public partial class LayerDefinition : IDisposable
    {
        unsafe private CSM.CLayerDefinition* m_pWrap;

        /// <summary>
        /// Creates the layer definition of an alias in a discipline.
        /// </summary>
        /// <param name="discipline">the discipline that defines the alias</param>
        /// <param name="alias">the layer alias</param>
        /// <param name="definition">the definition text</param>
        public LayerDefinition(string discipline, string alias, string definition)
        {
            // The values are stored as given, with no check. A LayerDefinitions lookup passes the
            // alias as the caller spelled it, because its match ignores case.
            m_Discipline = discipline;
            m_Alias = alias;
            m_Definition = definition;
        }

        /// <summary>
        /// The discipline that defines the alias.
        /// </summary>
        public string Discipline
        {
            get { return m_Discipline; }
        }

        /// <summary>
        /// The layer alias.
        /// </summary>
        public string Alias
        {
            get { return m_Alias; }
        }

        /// <summary>
        /// The definition text.
        /// </summary>
        public string Definition
        {
            get { return m_Definition; }
        }

        /// <summary>
        /// This only clears the pointer. Nothing native is released.
        /// </summary>
        private unsafe void DeleteWrapper()
        {
            m_pWrap = null;
        }

        private string m_Discipline;
        private string m_Alias;
        private string m_Definition;

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // Both branches clear the pointer, so disposing repeatedly has the same effect as
            // disposing once.
            if (disposing)
            {
                DeleteWrapper();
            }
            else
            {
                DeleteWrapper();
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
