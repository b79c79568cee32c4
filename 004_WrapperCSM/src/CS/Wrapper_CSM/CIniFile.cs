using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CSMNative;

namespace Pellenex.CadStandards
{
    public partial class DefinitionFile : IDisposable
    {
        private unsafe CSM.CIniFile* m_pWrap;
        protected unsafe CSM.CIniFile* Wrapper
        {
            get { return this.m_pWrap; }
            set { this.m_pWrap = value; }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool p)
        {
            if (p)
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
