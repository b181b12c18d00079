using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.GenCode;

namespace Start
{
    /// <summary>The editor's part for the id lists: the Loader* classes read the data XMLs and DataListGenerator writes the DataLists source.</summary>
    public static class Tools
    {
        public static string DataLists()
        {
            List<IIdentLoader> loaders = new List<IIdentLoader> { new LoaderItems(), new LoaderNpcs(), new LoaderQuests(), new LoaderShops(), new LoaderTraits(), new LoaderMaps(), new LoaderFastTravelLocs(), new LoaderHarvestables() };
            loaders.ForEach(l => l.LoadIdents());
            DataListGenerator generator = new DataListGenerator { Session = new Dictionary<string, object> { ["m_className"] = "DataLists", ["m_loaders"] = loaders } };
            generator.Initialize();
            return generator.TransformText();
        }
    }
}
