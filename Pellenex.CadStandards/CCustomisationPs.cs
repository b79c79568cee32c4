using System;
using CSMNative;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pellenex.CadStandards
{
    public sealed partial class Customisation : IDisposable
    {
        unsafe private CSM.CCustomisationPS* m_pWrap;

        /// <summary>
        /// Creates the customisation look-ups for documents.
        /// </summary>
        public Customisation()
        {
        }

        /// <summary>
        /// Every existing support file in the document's folder and then, if asked, in the standard support folder.
        /// </summary>
        public ReadOnlyCollection<string> GetSupportFileLocations(string document, string supportFile, bool standard)
        {
            // Results from the document's folder come first. GetSupportFileLocation takes the
            // first entry, so the document's folder wins over the standard folder.
            List<string> locations = new List<string>(m_Locator.Locations(ProjectFiles(document), supportFile));
            if (standard)
            {
                locations.AddRange(m_Locator.Locations(supportFile));
            }
            return locations.AsReadOnly();
        }

        /// <summary>
        /// The first existing support file in the document's folder and then, if asked, in the standard support
        /// folder; empty when there is none.
        /// </summary>
        public string GetSupportFileLocation(string document, string supportFile, bool standard)
        {
            ReadOnlyCollection<string> locations = this.GetSupportFileLocations(document, supportFile, standard);
            // Returns an empty string, never null, when nothing is found.
            return locations.Count > 0 ? locations[0] : string.Empty;
        }

        /// <summary>
        /// Every file matching a wildcard pattern in the document's folder and then, if asked, in the standard
        /// support folder.
        /// </summary>
        public ReadOnlyCollection<string> GetSupportFileMatches(string document, string supportFile, bool standard)
        {
            // Keeps the same order as GetSupportFileLocations: the document's folder first, then
            // the standard folder.
            List<string> matches = new List<string>(m_Locator.Matches(ProjectFiles(document), supportFile));
            if (standard)
            {
                matches.AddRange(m_Locator.Matches(supportFile));
            }
            return matches.AsReadOnly();
        }

        /// <summary>
        /// Wraps the single document in a one-item list, the form the locator's project overloads
        /// take.
        /// </summary>
        private static ReadOnlyCollection<string> ProjectFiles(string document)
        {
            return new List<string> { document }.AsReadOnly();
        }

        /// <summary>
        /// The locator is disposed whatever the flag says.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            m_Locator.Dispose();
            m_pWrap = null;
        }

        /// <summary>
        /// Created with each Customisation and disposed along with it.
        /// </summary>
        private readonly SupportFileLocator m_Locator = new SupportFileLocator();

        /// <summary>
        /// Searches the standard support folder as well.
        /// </summary>
        public ReadOnlyCollection<string> GetSupportFileLocations(string document, string supportFile)
        {
            return this.GetSupportFileLocations(document,supportFile,true);
        }

        /// <summary>
        /// Searches the standard support folder as well.
        /// </summary>
        public string GetSupportFileLocation(string document, string supportFile)
        {
            return this.GetSupportFileLocation(document, supportFile,true);
        }

        /// <summary>
        /// Searches the standard support folder as well.
        /// </summary>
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
