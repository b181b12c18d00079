/*
 * Plain data for a furniture type: its id, name, w and h footprint, house layer, and place and
 * remove sound id lists.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Construction
{
    public class ConstructableTemplate
    {
        public int id;
        public string name;
        public int w;
        public int h;
        public ConstructionTerrain.HouseLayer layer;

        public List<int> placeSfx = new List<int>();
        public List<int> removeSfx = new List<int>();
    }
}
