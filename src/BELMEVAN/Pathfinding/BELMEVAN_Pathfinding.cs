/*
 * Finds grid paths between two world positions with A* on an eight-connected grid. PathFinder is
 * reached through one lazily created shared instance. On each request it builds a fresh NodeMap
 * from the serialized map, turns the world x and z of both ends into cell indices, and hands them
 * to EuclideanAstar. The search keeps open and closed nodes in plain lists matched by coordinates
 * and gives up after 600 closed nodes. It returns world-space cell centres from start to goal, or
 * null when no path is found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FenreTo;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BELMEVAN.Pathfinding
{ 

    public class PathFinder
    {
        private static PathFinder inst;
        private EuclideanAstar euclideanAstar;
        private Dictionary<int, NodeMap> maps = new Dictionary<int, NodeMap>();

        private PathFinder()
        {
            euclideanAstar = new EuclideanAstar();
        }

        /// <summary>
        /// The instance is created on the first call and reused after that, so the search object
        /// and its verbose setting are shared by all callers.
        /// </summary>
        public static PathFinder getInstance()
        {
            if (inst == null)
            {
                inst = new PathFinder();
            }
            return inst;
        }

       

        public List<Vector3> FindPath(Vector3 from, Vector3 to, PathingMapSerializable map)
        {

            // The node map is rebuilt from the serialized map on every call, with one world unit
            // between cells and its origin at genX, genY.
            NodeMap belmevanMap = new NodeMap(NodeMapFactory.CreateNodes(map));
            belmevanMap.initialPosX = (float)map.genX;
            belmevanMap.initialPosY = (float)map.genY;
            belmevanMap.nodeSeparation = 1f;
            belmevanMap.width = map.width;
            belmevanMap.height = map.height;



            // World x and z become column and row: the origin is truncated to an int, then the
            // cast truncates toward zero. Example: from.x 12.7 with genX 10.4 gives (12.7 - 10) /
            // 1 = 2.7, so column 2. A position up to one unit below the origin also lands in cell
            // 0.
            int fromx = (int)((from.x  - (int)belmevanMap.initialPosX) / belmevanMap.nodeSeparation );
            int fromy = (int)((from.z  - (int)belmevanMap.initialPosY) / belmevanMap.nodeSeparation );
            int tox   = (int)((to.x    - (int)belmevanMap.initialPosX) / belmevanMap.nodeSeparation );
            int toy   = (int)((to.z    - (int)belmevanMap.initialPosY) / belmevanMap.nodeSeparation) ;

            // When both ends fall in the same cell, the unchanged start position comes back as a
            // one-point path and no search runs.
            if (fromy == toy && fromx == tox)
            {
                List<Vector3> ret3 = new List<Vector3>();
                ret3.Add(from);
                return ret3;
            }

            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
           
            // 45 is the largest slope a cell may have and still be entered; a null result means no
            // path was found.
            List<Vector3> res = euclideanAstar.findPath(fromx, fromy, tox, toy, belmevanMap, 45);

           
           
            stopWatch.Stop();
            // Milliseconds are divided by 1000, so the logged figure is in seconds.
            UnityEngine.Debug.Log("PATH FINDING TIME :" + ((stopWatch.ElapsedMilliseconds / 1000f).ToString()));
                return res;
            

           
        }

        public void setVerbose(bool verbose)
        {
            euclideanAstar.verbose = verbose;
        }
    }

    class EuclideanAstar
    {
        public bool verbose = false;
        /// <summary>
        /// Cost of reaching toNode through fromNode: the straight-line step length plus fromNode's
        /// accumulated g. A straight step adds 1 and a diagonal step adds about 1.414.
        /// </summary>
        public static float DistG(Node toNode, VirtualNode fromNode)
        {
            return (float)Math.Sqrt(Math.Pow(toNode.x - fromNode.x, 2) + Math.Pow(toNode.y - fromNode.y, 2)) + fromNode.g;
        }

        /// <summary>
        /// Straight-line distance to the target cell; from (1,1) to (4,5) it is sqrt(9 + 16) = 5.
        /// </summary>
        public static float DistH(VirtualNode fromNode, int xTarget, int yTarget)
        {
            return (float)Math.Sqrt(Math.Pow(xTarget - fromNode.x, 2) + Math.Pow(yTarget - fromNode.y, 2));
        }

        private Node GetNode(List<Node> list, int x, int y)
        {
            foreach (Node node in list)
            {
                if (node.x == x && node.y == y)
                {
                    return node;
                }
            }
            return null;
        }

        private VirtualNode GetVirtualNode(List<VirtualNode> list, int x, int y)
        {
            foreach (VirtualNode node in list)
            {
                if (node.x == x && node.y == y)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Gathers the in-bounds neighbours, four straight then four diagonal, up to eight in all.
        /// map.map is read row first, as [y][x]. Only bounds are checked here; findPath filters
        /// walkability and slope.
        /// </summary>
        private List<MapNode> Adjacents(int posx, int posy, NodeMap map)
        {

            int width = map.width;
            int height = map.height;

            List<MapNode> l = new List<MapNode>();

            int x = 0;
            int y = 0;

            x = posx +  1; y = posy + 0;
            if (x >= 0 && y >= 0 && x < width && y < height) l.Add(map.map[y][x]);

            x = posx + -1; y = posy + 0;
            if (x >= 0 && y >= 0 && x < width && y < height) l.Add(map.map[y][x]);

            x = posx + 0; y = posy + 1;
            if (x >= 0 && y >= 0 && x < width && y < height) l.Add(map.map[y][x]);

            x = posx + 0; y = posy + -1;
            if (x >= 0 && y >= 0 && x < width && y < height) l.Add(map.map[y][x]);

            x = posx  -1; y = posy  +1;
            if (x >= 0 && y >= 0 && x < width && y < height) l.Add(map.map[y][x]);

            x = posx  -1; y = posy  -1;
            if (x >= 0 && y >= 0 && x < width && y < height) l.Add(map.map[y][x]);

            x = posx +1 ; y = posy  +1;
            if (x >= 0 && y >= 0 && x < width && y < height) l.Add(map.map[y][x]);

            x = posx +1 ; y = posy +(-1);
            if (x >= 0 && y >= 0 && x < width && y < height) l.Add(map.map[y][x]);


            return l;
        }

        /// <summary>
        /// Linear scan for the smallest f. Because the test is &lt;=, the node later in the list
        /// wins a tie. An empty list gives null.
        /// </summary>
        private VirtualNode getLowest(List<VirtualNode> list)
        {
            VirtualNode ret = null;
            float val = float.MaxValue;
            foreach(VirtualNode n in list)
            {
                if(n.f <= val)
                {
                    val = n.f;
                    ret = n;
                }
            }
            return ret;
        }

        /// <summary>
        /// Nodes are matched by grid coordinates rather than by object, because each search wraps
        /// map cells in new VirtualNode objects.
        /// </summary>
        private bool ListHasNode(List<VirtualNode> list, Node node)
        {
            foreach (VirtualNode n in list)
            {
                if(n.x == node.x && n.y == node.y)
                {
                    return true;
                }
            }
            return false;
        }

        private bool ListHasNode(List<Node> list, Node node)
        {
            foreach (Node n in list)
            {
                if (n.x == node.x && n.y == node.y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null at once if the target is inside the grid but unwalkable or steeper than
        /// maxSlope. A target outside the grid is not rejected here, so the search runs until it
        /// gives up.
        /// </summary>
        public List<Vector3> findPath(int x1, int y1, int x2, int y2, NodeMap resMap, float maxSlope)
        {
            if (x2 >= 0 && y2 >= 0 && x2 < resMap.width && y2 < resMap.height)
            {

                MapNode targetnode = resMap.map[y2][x2];
                if (!targetnode.walkable || targetnode.slope > maxSlope) // V too steep.
                {
                    return null;
                }
            }

            List<VirtualNode> opens = new List<VirtualNode>();
            List<VirtualNode> closeds = new List<VirtualNode>();
            List<Vector3> path = new List<Vector3>();
            VirtualNode origin = new VirtualNode(resMap.GetNode(x1, y1));
           
            opens.Add(origin);
            origin.g = 0;
            origin.h = DistH(origin, x2, y2);
            origin.f = origin.g + origin.h;
            int visitedNodes = 0;
            List<MapNode> Adjbuffer = new List<MapNode>(8);
            // The 600-closed-node ceiling bounds the work done, since every list lookup is a
            // linear scan. Reaching it fails the search even when a path exists further out.
            while (opens.Count != 0 && closeds.Count < 600)
            {
                VirtualNode lowest = getLowest(opens);
                opens.Remove(lowest);
                closeds.Add(lowest);
                // At the goal the parent chain is walked back to the start, and each cell becomes
                // its world centre. For example, column 2 with genX 10.4 gives 2 * 1 + 10 + 0.5 =
                // 12.5. Height comes from coordHeight, and reversing the list puts the start cell
                // first.
                if (lowest.x == x2 && lowest.y == y2)
                {
                    VirtualNode temp = lowest;

                    while (temp != null)
                    {
                        path.Add (new Vector3(temp.x * resMap.nodeSeparation + (int)resMap.initialPosX + 0.5f, temp.coordHeight, temp.y * resMap.nodeSeparation + (int)resMap.initialPosY+ 0.5f));

                        temp = temp.parent;
                    }

                    Debug.Log("Visited nodes: " +visitedNodes);
                    path.Reverse();
                    return path;
                }
                Adjbuffer.Clear();
                Adjbuffer = Adjacents(lowest.x, lowest.y, resMap);

                for (int i = 0; i < Adjbuffer.Count; i++)
                {
                    var n = Adjbuffer[i];
                    // This counts every neighbour examined, including closed, blocked and repeated
                    // ones, not distinct cells.
                    visitedNodes++;
                    // A slope equal to maxSlope is allowed; only a larger one blocks the cell.
                    if (!ListHasNode(closeds, n) && n.walkable && !(n.slope > maxSlope))
                    {

                        if (ListHasNode(opens, n))
                        {
                            //Its in opens.
                            float newG = EuclideanAstar.DistG(n, lowest);

                            VirtualNode potentialChild = GetVirtualNode(opens, n.x, n.y);
                            // A route through lowest that costs the same or less reparents the
                            // open node. The recomputed g equals newG, and h does not change
                            // because the cell and target are the same.
                            if (newG <= potentialChild.g)
                            {
                                potentialChild.parent = lowest;

                                potentialChild.g = EuclideanAstar.DistG(potentialChild, lowest);

                                potentialChild.h = EuclideanAstar.DistH(potentialChild, x2, y2);

                                potentialChild.f = potentialChild.g + potentialChild.h;

                            }
                        }
                        else
                        {
                            //Not in opens.
                            VirtualNode newNode = new VirtualNode(n);
                            newNode.parent = lowest;
                            newNode.g = EuclideanAstar.DistG(newNode, lowest);
                            newNode.h = EuclideanAstar.DistH(newNode, x2, y2);
                            newNode.f = newNode.g + newNode.h;
                            opens.Add(newNode);
                        }
                    }
                }

            }
            Debug.Log("Visited nodes: " + visitedNodes);
           
            // The loop also ends when the open list runs out; this warning marks a capped search
            // rather than an unreachable goal.
            if (closeds.Count >= 600)
            {
                Debug.LogWarning("Path find has hit 600 ceiling!");
            }

            return null;
        }
    }
}
