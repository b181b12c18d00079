using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenreTo
{
    /// <summary>
    /// The linked graph that paths are searched on. Search keeps its state on the nodes, so one map
    /// serves one search at a time.
    /// </summary>
    public class LinkedPathingMap
    {
        const float SectionSize = 10f;

        List<LinkedNode> nodes;
        Dictionary<Vector2Int, List<LinkedNode>> sections = new Dictionary<Vector2Int, List<LinkedNode>>();

        public LinkedPathingMap(List<LinkedNode> nodes)
        {
            this.nodes = nodes;
            foreach (LinkedNode n in nodes)
            {
                Vector2Int key = new Vector2Int(Mathf.FloorToInt(n.x / SectionSize), Mathf.FloorToInt(n.z / SectionSize));
                if (!sections.TryGetValue(key, out var list))
                {
                    sections[key] = list = new List<LinkedNode>();
                }
                list.Add(n);
            }
        }

        /// <summary>
        /// Takes the new nodes of an old-to-new node table.
        /// </summary>
        public LinkedPathingMap(Dictionary<LinkedNode, LinkedNode> nodes) : this(nodes.Values.ToList())
        {
        }

        public List<LinkedNode> GetNodes()
        {
            return nodes;
        }

        static bool Passable(LinkedNode n, float tooSteep)
        {
            return n.type != LinkedNodeType.Blocked && n.type != LinkedNodeType.Void && !(n.slope > tooSteep);
        }

        LinkedNode Nearest(Vector3 pos, float radius, float tooSteep, int[] types)
        {
            LinkedNode best = null;
            float bestDist = radius;
            foreach (LinkedNode n in nodes)
            {
                if (!Passable(n, tooSteep) || (types != null && !types.Contains(n.type)))
                {
                    continue;
                }
                float d = Vector3.Distance(n.GetVector3(), pos);
                if (d <= bestDist)
                {
                    bestDist = d;
                    best = n;
                }
            }
            return best;
        }

        /// <summary>
        /// A* from the passable node nearest to from (within fromRadius) to the one nearest to to
        /// (within toRadius). Null when either end has no node or the goal cannot be reached. With
        /// includeTargetPoints the exact from and to points are added at the ends when they lie
        /// within a link's length of their end nodes.
        /// </summary>
        public PfPath Search(Vector3 from, float fromRadius, Vector3 to, float toRadius, float tooSteep, bool includeTargetPoints)
        {
            LinkedNode start = Nearest(from, fromRadius, tooSteep, null);
            LinkedNode goal = Nearest(to, toRadius, tooSteep, null);
            if (start == null || goal == null)
            {
                return null;
            }
            foreach (LinkedNode n in nodes)
            {
                n.Reset();
            }
            goal.goal = true;
            var open = new PriorityQueue<LinkedNode, float>();
            start.h = Vector3.Distance(start.GetVector3(), goal.GetVector3());
            start.f = start.h;
            start.opened = true;
            open.Enqueue(start, start.f);
            bool found = false;
            while (open.TryDequeue(out LinkedNode current, out float f))
            {
                if (current.closed || f > current.f)
                {
                    continue;
                }
                if (current.goal)
                {
                    found = true;
                    break;
                }
                current.closed = true;
                foreach (LinkedNode next in current.neighbours)
                {
                    if (next.closed || !Passable(next, tooSteep))
                    {
                        continue;
                    }
                    float g = current.g + Vector3.Distance(current.GetVector3(), next.GetVector3());
                    if (!next.opened || g < next.g)
                    {
                        next.g = g;
                        next.h = Vector3.Distance(next.GetVector3(), goal.GetVector3());
                        next.f = g + next.h;
                        next.parent = current;
                        next.opened = true;
                        open.Enqueue(next, next.f);
                    }
                }
            }
            if (!found)
            {
                return null;
            }

            PfPath path = new PfPath();
            for (LinkedNode n = goal; n != null; n = n.parent)
            {
                path.nodes.Add(Waypoint.Make(n));
            }
            path.nodes.Reverse();
            if (includeTargetPoints)
            {
                if (NearEnough(start, from))
                {
                    path.nodes.Insert(0, new Waypoint(from, start.slope, start.type));
                }
                if (NearEnough(goal, to))
                {
                    path.nodes.Add(new Waypoint(to, goal.slope, goal.type));
                }
            }
            return path;
        }

        // True when the point lies no farther from the node, on the ground plane, than its shortest link.
        static bool NearEnough(LinkedNode node, Vector3 point)
        {
            float reach = node.neighbours.Count == 0 ? 1f : node.neighbours.Min(n => Flat(node.GetVector3(), n.GetVector3()));
            float d = Flat(node.GetVector3(), point);
            return d > 0.001f && d <= reach;
        }

        static float Flat(Vector3 a, Vector3 b)
        {
            return new Vector2(a.x - b.x, a.z - b.z).magnitude;
        }

        /// <summary>
        /// A random walk from the allowed node nearest to from (within fromRadius): segments legs of
        /// segmentNodes steps each, preferring nodes it has not stepped on. Null when no node is
        /// near.
        /// </summary>
        public PfPath GetWanderPath(Vector3 from, float tooSteep, float fromRadius, int segments, int segmentNodes, int[] types)
        {
            LinkedNode current = Nearest(from, fromRadius, tooSteep, types);
            if (current == null)
            {
                return null;
            }
            foreach (LinkedNode n in nodes)
            {
                n.Reset();
            }
            PfPath path = new PfPath();
            path.nodes.Add(Waypoint.Make(current));
            current.visited = true;
            for (int s = 0; s < segments; s++)
            {
                for (int i = 0; i < segmentNodes; i++)
                {
                    var options = current.neighbours.Where(n => Passable(n, tooSteep) && types.Contains(n.type)).ToList();
                    var fresh = options.Where(n => !n.visited).ToList();
                    if (fresh.Count > 0)
                    {
                        options = fresh;
                    }
                    if (options.Count == 0)
                    {
                        return path;
                    }
                    current = options[UnityEngine.Random.Range(0, options.Count)];
                    current.visited = true;
                    path.nodes.Add(Waypoint.Make(current));
                }
            }
            return path;
        }

        /// <summary>
        /// The nodes inside the box, in groups by map section.
        /// </summary>
        public List<List<LinkedNode>> FindNodeGroupsFromRect(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
        {
            var groups = new List<List<LinkedNode>>();
            for (int sx = Mathf.FloorToInt(minX / SectionSize); sx <= Mathf.FloorToInt(maxX / SectionSize); sx++)
            {
                for (int sz = Mathf.FloorToInt(minZ / SectionSize); sz <= Mathf.FloorToInt(maxZ / SectionSize); sz++)
                {
                    if (sections.TryGetValue(new Vector2Int(sx, sz), out var list))
                    {
                        var inside = list.Where(n => n.x >= minX && n.x <= maxX && n.y >= minY && n.y <= maxY && n.z >= minZ && n.z <= maxZ).ToList();
                        if (inside.Count > 0)
                        {
                            groups.Add(inside);
                        }
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Casts the terrain again under every node between from and to (on x and z) and takes its
        /// new height, and its slope from the heights half a separation to each side.
        /// </summary>
        public void UpdateSectionHeightSlope(Vector3 from, Vector3 to, float separation, int minY, int maxY)
        {
            float x0 = Mathf.Min(from.x, to.x), x1 = Mathf.Max(from.x, to.x);
            float z0 = Mathf.Min(from.z, to.z), z1 = Mathf.Max(from.z, to.z);
            float d = separation * 0.5f;
            foreach (LinkedNode n in nodes)
            {
                if (n.x < x0 || n.x > x1 || n.z < z0 || n.z > z1)
                {
                    continue;
                }
                float? h = LinkedMapGenerator.FindLocationHeight(n.x, n.z, minY, maxY).height;
                if (!h.HasValue)
                {
                    continue;
                }
                n.y = h.Value;
                float dx = (HeightAt(n.x + d, n.z, minY, maxY, n.y) - HeightAt(n.x - d, n.z, minY, maxY, n.y)) / separation;
                float dz = (HeightAt(n.x, n.z + d, minY, maxY, n.y) - HeightAt(n.x, n.z - d, minY, maxY, n.y)) / separation;
                n.slope = Vector3.Angle(new Vector3(-dx, 1, -dz), Vector3.up);
            }
        }

        static float HeightAt(float x, float z, int minY, int maxY, float fallback)
        {
            return LinkedMapGenerator.FindLocationHeight(x, z, minY, maxY).height ?? fallback;
        }
    }
}
