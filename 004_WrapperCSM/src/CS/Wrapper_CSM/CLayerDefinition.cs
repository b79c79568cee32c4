using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CSMNative;

namespace Pellenex.CadStandards
{
    public partial class LayerDefinition : IDisposable
    {
        unsafe private CSM.CLayerDefinition* m_pWrap;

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
