using System;
using CSMNative;
using System.Collections.ObjectModel;

namespace Pellenex.CadStandards
{
    public sealed partial class SupportFileLocator : IDisposable
    {
        unsafe private CSM.CSupportFileLocator* m_pWrap;

        public string Location(ReadOnlyCollection<string> projectFiles, string file)
        {
            return this.Location(projectFiles, file, string.Empty);
        }

        public string Location(string file)
        {
            return this.Location(file, string.Empty);
        }

        public ReadOnlyCollection<string> Locations(ReadOnlyCollection<string> projectFiles, string file)
        {
            return this.Locations(projectFiles, file, string.Empty);
        }

        public ReadOnlyCollection<string> Locations(string file)
        {
            return this.Locations(file, string.Empty);
        }

        public ReadOnlyCollection<string> Matches(string pattern)
        {
            return this.Matches(pattern, string.Empty);
        }

        public ReadOnlyCollection<string> Matches(ReadOnlyCollection<string> projectFiles, string pattern)
        {
            return this.Matches(projectFiles, pattern, string.Empty);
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
