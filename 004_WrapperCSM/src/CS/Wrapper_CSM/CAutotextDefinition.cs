using System;
using CSMNative;

namespace Pellenex.CadStandards
{
    public partial class AutotextDefinition : IDisposable
    {
        unsafe private CSM.CAutotextDefinition* m_pWrap;

        public static unsafe AutotextDefinition Create(CSM.CAutotextDefinition* autotext)
        {
            unsafe
            {
                return new AutotextDefinition(
                            new string((char*)CAutotextDefinition.GetName(autotext)),
                            new string((char*)CAutotextDefinition.GetFile(autotext)),
                            new string((char*)CAutotextDefinition.GetPreset(autotext)),
                            new string((char*)CAutotextDefinition.GetSpace(autotext)),
                            new string((char*)CAutotextDefinition.GetUse(autotext)),
                            new string((char*)CAutotextDefinition.GetWhen(autotext)));
            }
        }

        #region IDisposable interface members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
