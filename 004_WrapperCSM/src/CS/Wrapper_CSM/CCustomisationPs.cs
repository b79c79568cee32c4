using System;
using CSMNative;
using System.Collections.ObjectModel;

namespace Pellenex.CadStandards
{
    public sealed partial class Customisation : IDisposable
    {
        unsafe private CSM.CCustomisationPS* m_pWrap;

        public ReadOnlyCollection<string> GetSupportFileLocations(string document, string supportFile)
        {
            return this.GetSupportFileLocations(document,supportFile,true);
        }

        public string GetSupportFileLocation(string document, string supportFile)
        {
            return this.GetSupportFileLocation(document, supportFile,true);
        }

        public ReadOnlyCollection<string> GetSupportFileMatches(string document, string supportFile)
        {
            return this.GetSupportFileMatches(document,supportFile,true);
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
