/*
 * Unpacks a PathingMapSerializable's flat node array, width entries per row, into the row lists
 * NodeMap uses. H is copied as height and S as slope, and a cell is walkable only where its Nt
 * equals 2.
 */
using BELMEVAN.Pathfinding;
using FenreTo;
using System.Collections.Generic;
using UnityEngine;


namespace BELMEVAN.Pathfinding
{
    class NodeMapFactory
    {
        public static List<List<MapNode>> CreateNodes(PathingMapSerializable m)
        {
            List<List<MapNode>> map = new List<List<MapNode>>();
            for (int i = 0; i < m.width * m.height; i++)
            {
                if ((i % m.width ) == 0)
                {
                    map.Add(new List<MapNode>());
                }
                var np = m.nodes[i];

                // For width 4, i = 6 gives column 2 of row 1.
                int i2 = i % m.width;
                int j = i/ m.width;
                float H = (float)m.nodes[i].H;
                bool Nt = np.Nt == 2;

                map[map.Count - 1].Add(new MapNode(i2, j, H) { exists = true, walkable = Nt, water = false, slope = np.S }); 
            }
            return map;
        }
    }
}
