/*
 * Finds a path between two cells of a NodeMap with A* over the four straight neighbours, using
 * Manhattan distance for both step cost and heuristic. The map is fixed at construction, and each
 * findPath call keeps its own open and closed lists, matched by coordinates. The result lists cell
 * coordinates from start to goal, or is null once the open list runs out. While verbose is on,
 * progress is written to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BELMEVAN.Pathfinding
{
    class ManhattanPathfinder
    {
        private NodeMap map;
        /// <summary>
        /// This defaults to true, so searches print to the console unless it is turned off.
        /// </summary>
        public bool verbose = true;

        public ManhattanPathfinder(NodeMap map)
        {
            this.map = map;
        }

        /// <summary>
        /// Manhattan distance plus fromNode's g; with only straight neighbours, each step adds
        /// exactly 1.
        /// </summary>
        public static float DistG(Node toNode, VirtualNode fromNode)
        {
            return Math.Abs(toNode.x - fromNode.x) + Math.Abs(toNode.y - fromNode.y) + fromNode.g;

        }

        /// <summary>
        /// Remaining Manhattan distance; from (1,1) to (4,3) it is 3 + 2 = 5.
        /// </summary>
        public static float DistH(VirtualNode fromNode, int xTarget, int yTarget)
        {
            return Math.Abs(xTarget - fromNode.x) + Math.Abs(yTarget - fromNode.y);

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
        /// Only right, left, up and down are considered, each kept only when map.HasNode accepts
        /// its coordinates; findPath checks walkability.
        /// </summary>
        private List<MapNode> Adjacents(int posx, int posy)
        {
            List<MapNode> l = new List<MapNode>();

            int x = 0;
            int y = 0;

            x = 1; y = 0;
            if (map.HasNode(posx + x, posy + y))
                l.Add(map.GetNode(posx + x, posy + y));

            x = -1; y = 0;
            if (map.HasNode(posx + x, posy + y))
                l.Add(map.GetNode(posx + x, posy + y));

            x = 0; y = 1;
            if (map.HasNode(posx + x, posy + y))
                l.Add(map.GetNode(posx + x, posy + y));

            x = 0; y = -1;
            if (map.HasNode(posx + x, posy + y))
                l.Add(map.GetNode(posx + x, posy + y));


            return l;
        }

        /// <summary>
        /// Because the test is &lt;=, ties on f go to the node later in the list.
        /// </summary>
        private VirtualNode getLowest(List<VirtualNode> list)
        {
            VirtualNode ret = null;
            float val = float.MaxValue;
            foreach (VirtualNode n in list)
            {
                if (n.f <= val)
                {
                    val = n.f;
                    ret = n;
                }
            }
            return ret;
        }

        private bool ListHasNode(List<VirtualNode> list, Node node)
        {
            foreach (VirtualNode n in list)
            {
                if (n.x == node.x && n.y == node.y)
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
        /// There is no cap on closed nodes and no early check of the target or start cell. An
        /// unreachable goal is only reported after every reachable cell has been closed.
        /// </summary>
        public List<UnityEngine.Vector2> findPath(int x1, int y1, int x2, int y2)
        {
            if (verbose)
            {
                Console.WriteLine("Finding path from (" + x1 + "," + y1 + ") to (" + x2 + "," + y2 + ")");
            }

            List<VirtualNode> opens = new List<VirtualNode>();
            List<VirtualNode> closeds = new List<VirtualNode>();
            List<UnityEngine.Vector2> path = new List<UnityEngine.Vector2>();
            VirtualNode origin = new VirtualNode(map.GetNode(x1, y1));

            opens.Add(origin);
            origin.g = 0;
            origin.h = DistH(origin, x2, y2);
            origin.f = origin.g + origin.h;

            while (opens.Count != 0)
            {
                VirtualNode lowest = getLowest(opens);
                opens.Remove(lowest);
                closeds.Add(lowest);
                if (lowest.x == x2 && lowest.y == y2)
                {
                    if (verbose)
                    {
                        Console.WriteLine("Reached end!");
                        Console.WriteLine("Path: ");

                    }
                    VirtualNode temp = lowest;
                    int k = 0;
                    while (temp != null)
                    {
                        // Points are grid coordinates, not world positions, and include the start
                        // cell; k ends equal to the number of points.
                        path.Add (new UnityEngine.Vector2(temp.x, temp.y));
                        k++;
                        if (verbose)
                        {
                            Console.WriteLine("[1. x: " + temp.x + ", y: " + temp.y + " ]");

                        }


                        temp = temp.parent;
                    }

                    if (verbose)
                    {

                        Console.WriteLine("STEPS: " + k + " CLOSEDS: " + closeds.Count);
                    }
                    path.Reverse();
                    return path;
                }
                foreach (MapNode n in Adjacents(lowest.x, lowest.y))
                {
                    // Walkability is the only filter here; this search has no slope limit.
                    if (!ListHasNode(closeds, n) && n.walkable)
                    {

                        if (ListHasNode(opens, n))
                        {
                            //Its in opens.
                            float newG = ManhattanPathfinder.DistG(n, lowest);
                            VirtualNode potentialChild = GetVirtualNode(opens, n.x, n.y);

                            // A route through lowest that costs the same or less reparents the
                            // open node, and its h stays the same.
                            if (newG <= potentialChild.g)
                            {
                                potentialChild.parent = lowest;

                                potentialChild.g = ManhattanPathfinder.DistG(potentialChild, lowest);
                                potentialChild.h = ManhattanPathfinder.DistH(potentialChild, x2, y2);
                                potentialChild.f = potentialChild.g + potentialChild.h;

                            }
                        }
                        else
                        {
                            //Not in opens.
                            VirtualNode newNode = new VirtualNode(n);
                            newNode.parent = lowest;
                            newNode.g = ManhattanPathfinder.DistG(newNode, lowest);
                            newNode.h = ManhattanPathfinder.DistH(newNode, x2, y2);
                            newNode.f = newNode.g + newNode.h;
                            opens.Add(newNode);
                        }
                    }
                }
            }
            if (verbose)
            {
                Console.WriteLine("End of loop! No path found. CLOSEDS: " + closeds.Count);

            }
            // This is reached only once the open list is empty, meaning the goal cannot be reached
            // from the start.
            return null;
        }
    }
}
