/*
 * Builds a linked pathfinding graph from the physics scene over a regular grid of sample points,
 * in three stages. UpdatePoints casts a ray down at each grid point, picks a hit on a
 * PathFinderTerrain, and fills pointDefs and a HeightsDataMap. GenNodes turns each point into a
 * Node with a slope angle, a type and a subtype, keyed "x_z" in nodesDic. BuildLinkedMap converts
 * those into LinkedNodes and links each walkable one to neighbours allowed by the rules in
 * linkConditions. Each stage reads fields the previous one wrote, so they must run in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace FenreTo
{
    public class LinkedMapGenerator
    {
        /// <summary>
        /// Grid size, spacing, origin, ray height range, water levels and linking options; every
        /// stage reads it.
        /// </summary>
        PfMapGenerationSettings _settings;
        public bool generated = false;

        /// <summary>
        /// One chosen hit per grid point, row-major at width * z + x; written by UpdatePoints and
        /// read by GenNodes.
        /// </summary>
        private PointDef[] pointDefs;

        /// <summary>
        /// Heights of the chosen hits, used by GenNodes for slope estimates and node heights.
        /// </summary>
        private HeightsDataMap heightsData;

        public List<RaycastHit> hits = new List<RaycastHit>();

        public List<Node> nodes = new List<Node>();

        /// <summary>
        /// Keyed "x_z" by grid column and row, e.g. "3_7". BuildLinkedMap and IsNWalkable look
        /// cells up here.
        /// </summary>
        Dictionary<string,Node> nodesDic = new Dictionary<string, Node>();
        public Dictionary<string, LinkedNode> linkedNodesDic = new Dictionary<string, LinkedNode>();

        LinkedPathingMap pathingMap;

        /// <summary>
        /// Offset-to-rule table that AddN consults before linking a neighbour; rebuilt on each
        /// BuildLinkedMap.
        /// </summary>
        Dictionary<Vector2Int, Func<int,int,int,int, bool>> linkConditions;

        public LinkedMapGenerator(PfMapGenerationSettings settings)
        {
            _settings = settings;
        }

        public LinkedPathingMap GenerateMap()
        {
            UpdatePoints();
            GenNodes();
            LinkedPathingMap pathingMap = BuildLinkedMap();
            generated = true;
            return pathingMap;
        }

        /// <summary>
        /// Casts no new rays. It reuses pointDefs and heightsData from the last UpdatePoints, so
        /// UpdatePoints must already have run.
        /// </summary>
        public LinkedPathingMap GenerateMapAsync()
        {
            GenNodes();
            LinkedPathingMap pathingMap = BuildLinkedMap();
            generated = true;
            return pathingMap;
        }


        /// <summary>
        /// Casts a ray from maxY down to minY at (x, z) and works in two passes over the hit
        /// colliders' own GameObjects. The first finds the highest relevance among enabled
        /// PathFinderTerrain components; the second finds the highest hit at that relevance. So a
        /// road of relevance 2 over ground of relevance 1 wins even when lower. height and
        /// terrColliderRef stay null when no such hit lies above minY.
        /// </summary>
        public static LocHeightRes FindLocationHeight(float x, float z, float minY, float maxY)
        {


            RaycastHit hit = new RaycastHit();
            hit.point = new Vector3(x, minY, z);


            RaycastHit[] hits;
            hits = Physics.RaycastAll(new Vector3(x, maxY, z), Vector3.down, Math.Abs(maxY - minY));


            float maxRelevance = int.MinValue;
            foreach (RaycastHit tirhit in hits)
            {
                PathFinderTerrain terrain = tirhit.collider.gameObject.GetComponent<PathFinderTerrain>();
                if (terrain != null && terrain.enabled && terrain.relevance > maxRelevance)
                {
                    maxRelevance = terrain.relevance;
                }
            }


            LocHeightRes heightResult = new LocHeightRes();
            foreach (RaycastHit tirhit in hits)
            {
                PathFinderTerrain terrain = tirhit.collider.gameObject.GetComponent<PathFinderTerrain>();
                if (terrain != null && terrain.relevance == maxRelevance && terrain.enabled)
                {
                    if (tirhit.point.y > hit.point.y)
                    {
                        hit = tirhit;
                        heightResult.terrColliderRef = terrain;
                        heightResult.height = hit.point.y;
                    }
                }
            }

            return heightResult;
        }


        /// <summary>
        /// Fills pointDefs, hits and heightsData for a width × height grid, choosing each point
        /// from a downward RaycastAll; GenNodes depends on it.
        /// </summary>
        public void UpdatePoints()
        {
            //Hits points to check in the terrain and store the height in the grid
            int width = _settings.width;
            int height = _settings.height;


            hits.Clear();

            PointDef[] pointDefs = new PointDef[width * height];
            float[,] heights = new float[width,height];

            for (int z = 0; z < height; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    

                    // Sample positions start at startPos and step by separation. startPos (10, 0,
                    // 20), separation 2, x = 3, z = 1 gives a ray from (16, heightMaxY, 22).
                    Vector3 vector3 = new Vector3(_settings.startPos.x + x * _settings.separation, 
                                                                        _settings.heightMaxY, 
                                                                        _settings.startPos.z + z  * _settings.separation);
                    RaycastHit[] rayHits;
                    // The ray spans the whole height range; the defaults 10000 and −1000 give a
                    // length of 11000.
                    rayHits = Physics.RaycastAll(vector3, Vector3.down, Mathf.Abs(_settings.heightMaxY - _settings.heightMinY));


                    PathFinderTerrain bestTerrFinderRef = null; 

                    RaycastHit bestHit = new RaycastHit();
                    // A point keeps this fallback, height −10 with no terrain, when no hit
                    // replaces it; GenNodes then gives it type 1, subtype 3.
                    bestHit.point = new Vector3(vector3.x, -10, vector3.z);

                    LinkedMapGenerator.PointDef pointDef = new PointDef() { hit = bestHit, terrain = null };


                    float maxRelevance = int.MinValue;
                    foreach (RaycastHit hit in rayHits)
                    {
                        // A collider holding a Unity Terrain but no PathFinderTerrain on itself or
                        // a parent gets one added and marked walkable. The component stays on that
                        // GameObject for later passes and later calls.
                        PathFinderTerrain terrain = hit.collider.gameObject.GetComponentInParent<PathFinderTerrain>();

                        if (terrain == null)
                        {
                            if (hit.collider.gameObject.GetComponent<Terrain>() != null)
                            { 
                            terrain = hit.collider.gameObject.AddComponent<PathFinderTerrain>();
                            terrain.walkable = true;
                            }
                        }


                        if (terrain != null && terrain.enabled && terrain.relevance > maxRelevance && terrain.walkable)
                        {
                            maxRelevance = terrain.relevance;
                        }
                    }


                    // Keeps the highest hit on an enabled PathFinderTerrain, looking on the
                    // collider and then its direct parent.
                    foreach (RaycastHit hit in rayHits)
                    {
                        PathFinderTerrain terrain = hit.collider.gameObject.GetComponent<PathFinderTerrain>();



                        if (terrain == null)
                        {
                            if (hit.collider.transform.parent != null)
                            {
                                terrain = hit.collider.transform.parent.GetComponent<PathFinderTerrain>();
                            }
                        }

                        if (terrain != null && terrain.enabled)
                        {
                            if (hit.point.y > bestHit.point.y)
                            {
                                bestTerrFinderRef = terrain;
                                bestHit = hit;
                                pointDef.terrain = bestTerrFinderRef;
                                pointDef.hit = bestHit;
                            }

                            // A non-walkable terrain that is not water takes the point and stops
                            // the scan, even when it lies below the current best. A non-walkable
                            // water hit wins only by being higher, like any other hit.
                            if (!terrain.walkable)
                            {
                                if (!terrain.water || hit.point.y > bestHit.point.y)
                                {
                                    bestTerrFinderRef = terrain;
                                    bestHit = hit;
                                    pointDef.terrain = bestTerrFinderRef;
                                    pointDef.hit = bestHit;
                                    break;
                                }

                            }
                        }
                    }
                    // hits and pointDefs follow z-then-x order, while heights is indexed [x, z] to
                    // match HeightsDataMap.
                    hits.Add(bestHit);
                    pointDefs[width * z + x] = pointDef;
                    heights[x,z] = pointDef.hit.point.y;

                }
            }


            // The origin and spacing match the sample grid, so world lookups in heightsData land
            // on the sampled points.
            heightsData = new HeightsDataMap(heights, _settings.separation, _settings.startPos.x, _settings.startPos.z);

            this.pointDefs = pointDefs;
        }

        internal int Hehe()
        {
            Debug.Log("hgeheh");
            return 1;
        }

        /// <summary>
        /// Turns each grid point into a Node with a slope in degrees, a type and a subtype,
        /// replacing nodes and refilling nodesDic.
        /// </summary>
        void GenNodes()
        {
            linkedNodesDic.Clear();
            nodesDic.Clear();

            //Cache variables to work with
            int width = _settings.width;
            int height = _settings.height;

            List<Node> nodes = new List<Node>();

            for (int z = 0; z < height; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    PointDef pointHit = pointDefs[width * z + x];
                    Vector3 pos = pointHit.hit.point;
                    float slopeDiv = heightsData.GetInterpolatedSlopeAngle(pos.x, pos.z);

                    // Only estimates over 10 degrees are refined, so gentler ground skips the
                    // three extra sphere casts.
                    if (slopeDiv > 10f)
                    {
                        // The three probes sit at (0, +0.3), (+0.42, −0.42) and (−0.42, −0.42)
                        // times separation in x and z; separation 1 gives 0.42 and 0.42 / 1.4 =
                        // 0.3.
                        float offsetLen = _settings.separation * .42f;
                        Vector3 avgNormal = new Vector3();
                        float radVal = 0;
                        Vector3? hitData  = RaycastTerrainForNormal(pos + new Vector3(0, 0, offsetLen / 1.4f), _settings.heightMaxY, _settings.heightMinY);
                        Vector3? hitData2 = RaycastTerrainForNormal(pos + new Vector3(offsetLen, 0, -offsetLen), _settings.heightMaxY, _settings.heightMinY);
                        Vector3? hitData3 = RaycastTerrainForNormal(pos + new Vector3(-offsetLen, 0, -offsetLen), _settings.heightMaxY, _settings.heightMinY);
                        if (hitData.HasValue)
                        {
                            avgNormal += hitData.Value; 
                            radVal += 1;
                        }
                        if (hitData2.HasValue) 
                        {
                            avgNormal += hitData2.Value;
                            radVal += 1;
                        }
                        if (hitData3.HasValue) 
                        {
                            avgNormal += hitData3.Value;
                            radVal += 1;
                        }
                        // Divides by the number of casts that hit. Vector3.Angle ignores length,
                        // so the averaged normal need not be normalised.
                        avgNormal /= radVal;
                        slopeDiv = Vector3.Angle(avgNormal, Vector3.up);
                    }

                    // pos.y comes from heightsData, which holds the same y as the chosen hit.
                    Node newNode = new Node()
                    {
                        pos = new Vector3(pos.x, heightsData.heights[x,z], pos.z), 
                        slope = slopeDiv
                    };
                    // nodeType 2 marks walkable terrain and 1 anything else, and IsNWalkable
                    // treats only type 2 as walkable. The subtype follows height: with the
                    // defaults 3.15 and 1.8, y = 5 gives 1, y = 2.5 gives 2 and y = 1 gives 4.
                    // Points with no terrain get type 1, subtype 3.
                    if (pointHit.terrain != null)
                    {
                        if (pointHit.terrain.walkable)
                        {
                            newNode.nodeType = 2;
                        }
                        else
                        {
                            newNode.nodeType = 1;
                        }
                        if (_settings.shallowWaterHeight >= newNode.pos.y)
                        {
                            if (_settings.deepWaterHeight >= newNode.pos.y)
                            {
                                newNode.nodeSubtype = 4;
                            } else
                            {
                                newNode.nodeSubtype = 2;
                            }
                        }
                        else
                        {
                            newNode.nodeSubtype = 1;
                        }
                    }
                    else
                    {
                        newNode.nodeType = 1;
                        newNode.nodeSubtype = 3;
                    }


                    // Dictionary.Add throws on a repeated key, so nodesDic must be cleared first,
                    // as at the start of this method.
                    nodesDic.Add(x.ToString() + "_" + z.ToString(), newNode);
                    nodes.Add(newNode);
                }
            }
            this.nodes = nodes;
        }


        /// <summary>
        /// Creates a LinkedNode for every Node, then adds links. Links are one-way: a node gets
        /// outgoing links only when it is type 2 itself, and a neighbour links back only through
        /// its own pass of the loop.
        /// </summary>
        public LinkedPathingMap BuildLinkedMap()
        {
            linkedNodesDic.Clear();

            int width = _settings.width;
            int height = _settings.height;

            for (int z = 0; z < height; z++)
            {
                for (int x = 0; x < width; x++)
                {

                    Node node = nodesDic[x.ToString() + "_" + z.ToString()];
                    LinkedNode pathNode = new LinkedNode();
                    pathNode.x = node.pos.x;
                    pathNode.y = node.pos.y;
                    pathNode.z = node.pos.z;
                    // Node type and subtype are combined into one byte by
                    // LinkedNodeType.FromNodeTypes.
                    pathNode.type = (byte)LinkedNodeType.FromNodeTypes(node.nodeType, node.nodeSubtype);
                    pathNode.slope = node.slope;
                    linkedNodesDic.Add(x.ToString() + "_" + z.ToString(), pathNode);
                }
            }




            // Linking (5,5) to (6,6) needs (5,6), (6,5) and (6,6) all to be type 2, so no diagonal
            // link cuts past a blocked corner. Straight moves test only the target, and (0,0)
            // always passes.
            linkConditions = new Dictionary<Vector2Int, Func<int, int, int, int, bool>>()
            {
                { new Vector2Int(0,0), (int x, int y, int incX, int incY) => true },
                //diagonal 90 degree turning prevention
                {new Vector2Int(1,1), (int x,int y, int incX, int incY) => IsNWalkable(x,y,0,1) && IsNWalkable(x,y,1,0)&& IsNWalkable(x,y,incX,incY)},
                {new Vector2Int(-1,1), (int x,int y, int incX, int incY) => IsNWalkable(x,y,0,1) && IsNWalkable(x,y,-1,0) && IsNWalkable(x,y,incX, incY) },
                {new Vector2Int(-1,-1), (int x,int y, int incX, int incY) => IsNWalkable(x,y,0,-1) && IsNWalkable(x,y,-1, 0) && IsNWalkable(x,y, incX, incY) },
                {new Vector2Int(1, -1), (int x,int y, int incX, int incY) => IsNWalkable(x,y,0,-1) && IsNWalkable(x,y,1,0) && IsNWalkable(x,y,incX, incY)},

                {new Vector2Int(1, 0), (int x,int y, int incX, int incY) => IsNWalkable(x,y,incX, incY)},
                {new Vector2Int(-1, 0), (int x,int y, int incX, int incY) =>  IsNWalkable(x,y,incX, incY)},
                {new Vector2Int(0, -1), (int x,int y, int incX, int incY) => IsNWalkable(x,y,incX, incY)},
                {new Vector2Int(0, 1), (int x,int y, int incX, int incY) => IsNWalkable(x,y,incX, incY)},
            };

            for (int z = 0; z < height; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (linkedNodesDic.ContainsKey(c2s(x, z)) &&  IsNWalkable(x,z,0,0))
                    {
                        

                        // Border cells get only the offsets that stay inside the grid, so no rule
                        // looks up a cell outside nodesDic; the corner (0,0) tries only (1,0),
                        // (1,1) and (0,1).
                        if (x != 0 && z != 0 && x != width - 1 && z != height - 1)
                        {
                            AddN(x, z, 0, 1);
                            AddN(x, z, 0, -1);
                            AddN(x, z, 1, 0);
                            AddN(x, z, -1, 0);
                            AddN(x, z, 1, 1);
                            AddN(x, z, 1, -1);
                            AddN(x, z, -1, 1);
                            AddN(x, z, -1, -1);

                        }
                        else if ((x == 0 && z == 0))
                        {
                            AddN(x, z, 1, 0);
                            AddN(x, z, 1, 1);
                            AddN(x, z, 0, 1);
                        }
                        else if ((x == 0 && z == height - 1))
                        {
                            AddN(x, z, 1, 0);
                            AddN(x, z, 1, -1);
                            AddN(x, z, 0, -1);
                        }
                        else if ((x == width - 1 && z == 0))
                        {
                            AddN(x, z, 0, 1);
                            AddN(x, z, -1, 0);
                            AddN(x, z, -1, 1);
                        }
                        else if (x == width - 1 && z == height - 1)
                        {
                            AddN(x, z, 0, -1);
                            AddN(x, z, -1, 0);
                            AddN(x, z, -1, -1);

                        }
                        else if (x == 0)
                        {
                            AddN(x, z, 0, 1);
                            AddN(x, z, 0, -1);
                            AddN(x, z, 1, 1);
                            AddN(x, z, 1, 0);
                            AddN(x, z, 1, -1);
                        }
                        else if (x == width - 1)
                        {
                            AddN(x, z, 0, 1);
                            AddN(x, z, 0, -1);
                            AddN(x, z, -1, 1);
                            AddN(x, z, -1, 0);
                            AddN(x, z, -1, -1);
                        }
                        else if (z == 0)
                        {
                            AddN(x, z, -1, 0);
                            AddN(x, z, 1, 0);
                            AddN(x, z, -1, 1);
                            AddN(x, z, 0, 1);
                            AddN(x, z, 1, 1);
                        }
                        else if (z == height - 1)
                        {
                            AddN(x, z, -1, 0);
                            AddN(x, z, 1, 0);
                            AddN(x, z, -1, -1);
                            AddN(x, z, 0, -1);
                            AddN(x, z, 1, -1);
                        }
                    }
                }
            }
            // The finished map is also kept in pathingMap.
            this.pathingMap = new LinkedPathingMap(linkedNodesDic.Values.ToList<LinkedNode>());
            return this.pathingMap;
        }

     

        //Casts a ray to the terrain and gets the final heights
        float RaycastTerrainForHeight(Vector3 pos, float defaultHeight)
        {
            // Sphere casts of radius 0.05 down over the settings' height range. Uses the same
            // two-pass choice as FindLocationHeight but searches parents for PathFinderTerrain.
            // Returns the top hit's y, or defaultHeight if none qualifies.
            RaycastHit[] hits = Physics.SphereCastAll(pos, .05f, Vector3.down, Mathf.Abs(_settings.heightMaxY - _settings.heightMinY));
            float maxY = float.MinValue;
            float maxRelevance = float.MinValue;
            bool hitsFound = false;
            foreach (RaycastHit hit in hits)
            {
                PathFinderTerrain terrain = hit.collider.gameObject.GetComponentInParent<PathFinderTerrain>();
                if (terrain != null && terrain.enabled && terrain.relevance > maxRelevance)
                {
                    maxRelevance = terrain.relevance;
                }
            }
            foreach (RaycastHit hit in hits)
            {
                PathFinderTerrain terrain = hit.collider.gameObject.GetComponentInParent<PathFinderTerrain>();
                if (terrain != null && terrain.relevance == maxRelevance && terrain.enabled)
                {
                    if (hit.point.y > maxY)
                    {
                        maxY = hit.point.y;
                        hitsFound = true;
                    }
                }
            }
            if (hitsFound)
            {
                return maxY;
            }
            return defaultHeight;
        }


        /// <summary>
        /// Like RaycastTerrainForHeight, but returns the surface normal of the highest hit at the
        /// top relevance, or null when no enabled PathFinderTerrain is hit. It is static, so the
        /// height range is passed in.
        /// </summary>
        public static Vector3? RaycastTerrainForNormal(Vector3 pos, float settingsHeightMax, float settingsHeightMin)
        {
            RaycastHit[] hits = Physics.SphereCastAll(pos, .05f, Vector3.down, Mathf.Abs(settingsHeightMax - settingsHeightMin));
            float maxY = float.MinValue;
            float maxRelevance = float.MinValue;
            Vector3? result = null;
            foreach (RaycastHit hit in hits)
            {
                PathFinderTerrain terrain = hit.collider.gameObject.GetComponentInParent<PathFinderTerrain>();
                if (terrain != null && terrain.enabled && terrain.relevance > maxRelevance)
                {
                    maxRelevance = terrain.relevance;
                }
            }
            foreach (RaycastHit hit in hits)
            {
                PathFinderTerrain terrain = hit.collider.gameObject.GetComponentInParent<PathFinderTerrain>();
                if (terrain != null && terrain.relevance == maxRelevance && terrain.enabled)
                {
                    if (hit.point.y > maxY)
                    {
                        maxY = hit.point.y;
                        result = hit.normal;
                    }
                }
            }

            return result;
        }



        /// <summary>
        /// Appends the node at (x + incrementX, y + incrementY) to this node's neighbours when
        /// diagonals are allowed, the offset's linkConditions rule passes and the target exists.
        /// Any exception, such as a lookup of a key not in a dictionary, is logged and that link is
        /// skipped.
        /// </summary>
        void AddN(int x, int y, int incrementX, int incrementY)
        {
            try
            {
                // A diagonal offset has |incrementX| + |incrementY| = 2.
                if (Math.Abs(incrementX) + Math.Abs(incrementY) > 1 && !_settings.includeDiagonals) return; 

                if (linkConditions[new Vector2Int(incrementX, incrementY)](x,y, incrementX, incrementY)){

                int nextX = x + incrementX;
                int nextY = y + incrementY;
                float thresholdPathDiv = _settings.separation * 4;


                    if (linkedNodesDic.ContainsKey(c2s(nextX, nextY)))
                    {
                        LinkedNode node = linkedNodesDic[c2s(nextX, nextY)];
                        
                        // With enablelinkDistanceThreshold on, the 3D distance must be under 4 ×
                        // separation. At separation 1, a step of 1 sideways and 5 up is √26 ≈ 5.1
                        // and is not linked.
                        if (!_settings.enablelinkDistanceThreshold || (linkedNodesDic[c2s(x, y)].GetVector3() - node.GetVector3()).magnitude < thresholdPathDiv) 
                            linkedNodesDic[c2s(x, y)].neighbours.AddLast(node);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("error ");
            }
        }



        /// <summary>
        /// True when the cell at the offset is type 2. An off-grid cell throws
        /// KeyNotFoundException, which AddN catches.
        /// </summary>
        bool IsNWalkable(int x, int y, int incrementX, int incrementY)
        {
            return (nodesDic[c2s(x + incrementX,y + incrementY)].nodeType == 2);
        }



        /// <summary>
        /// Same "x_z" key format used in GenNodes and BuildLinkedMap; c2s(3, 7) is "3_7".
        /// </summary>
        string c2s(int x, int y)
        {
            return x.ToString() + "_" + y.ToString();
        }



        /// <summary>
        /// Result of FindLocationHeight; both fields stay null when no qualifying hit is found.
        /// </summary>
        public struct LocHeightRes
        {
            public PathFinderTerrain terrColliderRef;
            public float? height;
        }


        /// <summary>
        /// Chosen ray hit of one grid point; terrain is null for the −10 fallback.
        /// </summary>
        public class PointDef
        {
            public RaycastHit hit;
            public PathFinderTerrain terrain;
        }


        /// <summary>
        /// Per-point record built by GenNodes, separate from BELMEVAN.Pathfinding.Node.
        /// </summary>
        public class Node
        {
            public Vector3 pos;
            public float slope;
            public byte nodeType;
            public byte nodeSubtype;
        }


        [System.Serializable]
        public class PfMapGenerationSettings
        {
            public bool enablelinkDistanceThreshold = false;
            public Int32 width = 25;
            public Int32 height = 25;
            public float separation = 1; //distance betwen nodes
            public Vector3 startPos = new Vector3(0,0,0);
            /// <summary>
            /// heightMaxY is where every ray starts, and the gap down to heightMinY sets how far it
            /// reaches.
            /// </summary>
            public float heightMaxY = 10000;
            public float heightMinY = -1000;
            /// <summary>
            /// Subtype 2 can appear only while deepWaterHeight is below shallowWaterHeight;
            /// otherwise every point at or below shallowWaterHeight gets 4.
            /// </summary>
            public float shallowWaterHeight = 3.15f;
            public float deepWaterHeight = 1.8f;
            public bool includeDiagonals = true;



        }
    }
}
