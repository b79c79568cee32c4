using System.Collections.ObjectModel;
using CSMNative;

namespace Pellenex.CadStandards
{
    public partial class LayerDefinitions : DefinitionFile
    {
        public LayerDefinition this[string alias]
        {
            get { return this.ViaAlias(alias); }
        }

        public ReadOnlyCollection<string> DisciplineNames
        {
            get { return this.SectionNames; }
        }

        unsafe private CSM.INI.CLayerDefinitions* getWrapper()
        {
            return (CSM.INI.CLayerDefinitions*)this.Wrapper;
        }
    }
}
