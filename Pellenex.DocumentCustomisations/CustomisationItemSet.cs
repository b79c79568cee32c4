/*
 * Base for lazily built maps from file path to metadata, with keys that ignore case. The first
 * read of Value calls Construct, which installs a fresh dictionary and has the subclass's Build
 * fill it; calling Construct again rebuilds the map.
 */
using System;
using System.Collections.Generic;

namespace Pellenex.DocumentCustomisations
{
    public abstract class CustomisationItemSet
    {
        Dictionary<string, CustomisationMetadata> itemSet;

        protected abstract void Build();

        public Dictionary<string, CustomisationMetadata> Value
        {
            get
            {
                if (itemSet == null)
                {
                    Construct();
                }
                return itemSet;
            }
        }

        protected void Construct()
        {
            itemSet = new Dictionary<string, CustomisationMetadata>(StringComparer.OrdinalIgnoreCase);
            Build();
        }
    }
}
