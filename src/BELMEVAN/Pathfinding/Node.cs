/*
 * Grid model for a pathfinding map. Node carries integer cell coordinates and a height. MapNode
 * adds terrain flags, and VirtualNode adds search bookkeeping: scores, a parent link and a closed
 * flag. NodeMap keeps MapNodes as a list of rows read as [y][x]. Its dissect method copies a
 * square window around one cell into a fresh NodeMap, renumbering the copies from zero and leaving
 * the source grid untouched. walkable steps cell by cell along a line between two points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace BELMEVAN.Pathfinding
{
    public abstract class Node
    {
        public int x;
        public int y;
        public float coordHeight;

        public Node(int x, int y, float coordHeight)
        {
            this.x = x;
            this.y = y;
            this.coordHeight = coordHeight;
        }
    }


    public class MapNode : Node
    {
        public double slope;
        public bool water;

        public bool walkable = true;
        public bool exists = true;

        public MapNode(int x, int y, float coordHeight) : base(x, y, coordHeight)
        {
            this.coordHeight = coordHeight;
        }

        public MapNode (int x, int y, float coordHeight, bool walkable) : base (x, y, coordHeight)
        {
            this.walkable = walkable;
        }

        /// <summary>
        /// Copies position, height, slope and the walkable, exists and water flags, so dissect can
        /// renumber the copy without changing the source cell.
        /// </summary>
        public MapNode(MapNode n) : base(n.x, n.y, n.coordHeight)
        {
            slope = n.slope;
            walkable = n.walkable;
            exists = n.exists;
            water = n.water;
        }
    }


    public class VirtualNode : Node
    {
        /// <summary>
        /// Scratch values start at zero, with no parent and not closed. The Node-copy constructor
        /// takes only x, y and coordHeight, so a copy never inherits scores.
        /// </summary>
        public float f = 0;
        public float g = 0;
        public float h = 0;
        public VirtualNode parent = null;
        public bool closed = false;

        public VirtualNode(int x, int y, float coordHeight) : base(x, y, coordHeight)
        {
        }

        //Make a copy of node
        public VirtualNode(Node node) : base(node.x, node.y, node.coordHeight)
        {
        }
    }

    public class NodeMap
    {
        public List<List<MapNode>> map = new List<List<MapNode>>();

        public float initialPosX = 0;
        public float initialPosY = 0;
        public int width = 0;
        public int height = 0;
        public int sceneId = 0;

        public float nodeSeparation = 1;

        public NodeMap(List<List<MapNode>> map) 
        {
            this.map = map;
        }


        public NodeMap()
        {

        }


        /// <summary>
        /// Copies the cells within range of (x, y), clipped to the grid, into a new NodeMap.
        /// Returns null for negative input or for a cell past width or height. xs and ys receive
        /// the unclipped corner x - range, y - range, which can be negative, or 0 on rejection.
        /// </summary>
        public NodeMap dissect(int x, int y, int range, out int xs, out int ys)
        {
            // width and height default to 0 and neither constructor sets them, so they must be
            // filled in before dissect accepts any cell other than (0, 0).
            if (x < 0 || y < 0 || x > width || y > height || range < 0)
            {
                xs = 0;
                ys = 0;
                Debug.Log("BAD PATHING MAP DISSECTION REQUEST x: " + x + ", y:" + y + ", range: " + range);
                return null;
            }
            NodeMap subSelection = new NodeMap();
            int xSubMin = x - range;
            int ySubMin = y - range;
            xs = xSubMin;
            ys = ySubMin;

            if (xSubMin < 0)
                xSubMin = 0;
            if (ySubMin < 0)
                ySubMin = 0;


            // SubMax is the last window index counted from the clipped corner. x = 5, range = 3
            // gives xSubMin 2 and xSubMax 6, i.e. source columns 2 to 8. x = 1, range = 3 gives
            // xSubMin 0 and xSubMax 4.
            int xSubMax = x + range - xSubMin;
            int ySubMax = y + range - ySubMin;


            if (y > ySubMax + ys || x > xSubMax + xs)
            {
                Debug.Log("INVALID PATH DISSECT REQUEST");
                return null;
            }

            // The far edge is clamped to the last row and column of the map.
            xSubMax = Math.Min(xSubMax, map[0].Count - 1 - xSubMin);
            // With 150 columns, x = 148 and range = 3 give xSubMin 145 and xSubMax min(6, 4) = 4,
            // so the window stops at column 149.
            ySubMax = Math.Min(ySubMax, map.Count - 1 - ySubMin);

            List<List<MapNode>> map2 = new List<List<MapNode>>();
            // Loops to SubMax inclusive, so the result has (ySubMax + 1) by (xSubMax + 1) cells.
            for (int i = 0; i < ySubMax + 1; i++)
            {
                map2.Add(new List<MapNode>());
                for (int j = 0; j < xSubMax + 1; j++)
                {
                    // Each cell is copied rather than shared, so renumbering it to window
                    // coordinates leaves the source node's x and y as they were.
                    MapNode n =  new MapNode(map[i + ySubMin][j + xSubMin]);
                    n.x = j;
                    n.y = i;
                    map2[map2.Count - 1].Add(n);
                }
            }

            // width and height receive the highest window index, one less than the cell count; a
            // 7-column window gets width 6.
            subSelection.width = xSubMax;
            subSelection.height = ySubMax;
            subSelection.map = map2;

            return subSelection;
        }

        public void InitTest()
        {
            for (int i = 0; i < 150; i++)
            {
                map.Add(new List<MapNode>());
                for (int j = 0; j < 150; j++)
                {

                    

                    // Adds 150 rows of 150 open cells at height 0. Blocked cells are row 2 column
                    // 2, row 3 columns 2 to 4, and column 60 for rows 0 to 129, leaving rows 130
                    // to 149 as the only gap in that wall.
                    if (i == 2 && j == 2)
                        map[i].Add(new MapNode(i, j, 0,false));
                    else if (i == 3 && j == 2)
                        map[i].Add(new MapNode(i, j, 0, false));
                    else if (i == 3 && j == 3)
                        map[i].Add(new MapNode(i, j, 0, false));
                    else if (i == 3 && j == 4)
                        map[i].Add(new MapNode(i, j, 0, false));
                    else if (i < 130 && j == 60)
                        map[i].Add(new MapNode(i, j, 0, false));
                    else
                        map[i].Add(new MapNode(i, j, 0f));         


                    
                }
            }
        }

        public void InitScene1()
        {
        }

        public MapNode GetNode(int x, int y)
        {
            return map[y][x];
        }
        

        /// <summary>
        /// Indexed as row then column, [y][x], as GetNode.
        /// </summary>
        public bool HasNode(int x, int y)
        {
            // The && chain checks y before reading map[y] and x before reading map[y][x], so
            // out-of-range or null cells return false instead of throwing.
            if (map.Count > y && y >= 0 && map[y].Count > x && x >= 0 && map[y][x] != null) {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Steps through the unit cells crossed by the segment from (x1, y1) to (x2, y2), moving
        /// one cell in x or y per pass toward whichever grid line comes next, and logs each cell.
        /// </summary>
        public bool walkable(double x1, double y1, double x2, double y2)
        {

            int x = (int)x1;
            int y = (int)y1;

            int endX = (int)x2;
            int endy = (int)y2;

            double TileWidth = 1;
            double TileHeight = 1;

            // tDelta is the fraction of the segment spent crossing one cell. From x1 = 0.25 to x2
            // = 4.25 it is 0.25. tMaxX, the fraction at the first x boundary, is 0.25 × (1 − 0.25)
            // = 0.1875.
            double tDeltaX = TileWidth / Math.Abs(x2 - x1);
            int stepX = Math.Sign(x2 - x1);
            double tMaxX = (x1 / TileWidth);
            tMaxX = tDeltaX * (1 - (tMaxX - (int)tMaxX));

            double tDeltaY = TileHeight / Math.Abs(y2 - y1);
            int stepY = Math.Sign(y2 - y1);
            double tMaxY = (y1 / TileHeight);
            tMaxY = tDeltaY * (1 - (tMaxY - (int)tMaxY));

            bool finishedY = false;
            bool finishedX = false;

            Console.WriteLine("x: " + x + ", y: " + y);


            while (!(finishedX && finishedY))
            {
                if (tMaxX < tMaxY)
                {
                    tMaxX = tMaxX + tDeltaX;
                    x = x + stepX;
                }
                else
                {
                    tMaxY = tMaxY + tDeltaY;
                    y = y + stepY;
                }
                Console.WriteLine("x: " + x + ", y: " + y);
                // When x1 equals x2, tDeltaX is infinite and stepX is 0, so x never moves and the
                // test x <= endX sets finishedX on the first pass.
                if (stepX > 0)
                {
                    if (x >= endX)
                        finishedX = true;
                }
                else
                {
                    if (x <= endX)
                        finishedX = true;
                }


                if (stepY > 0)
                {
                    if (y >= endy)
                        finishedY = true;
                }
                else
                {
                    if (y <= endy)
                        finishedY = true;
                }

            }


            return true;
        }
    }
}
