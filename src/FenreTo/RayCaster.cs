/*
 * Builds an editor-time pathing grid by casting a vertical ray for each cell of a width-by-height
 * lattice that starts at the component's position. Per cell it keeps the highest hit on the most
 * relevant enabled PathFinderTerrain, and it classes the cell as blocked or walkable and as dry,
 * shallow or deep water. updatePoints fills hits, nodes, nodesDic and heightsData. BuildLinkedMap
 * then links walkable cells into LinkedNodes and wraps them in a LinkedPathingMap, and
 * OptimizeLinkedMap can replace that map with merged 2x2 nodes. calculatePath, the gizmo drawing
 * and the export methods all read the pathingMap last built. OnDrawGizmos drives the periodic
 * rescans and test-path searches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace FenreTo {
    public class RayCaster : MonoBehaviour {

        /// <summary>
        /// Gates the rescans and all drawing in OnDrawGizmos; the timed path recalculation there
        /// runs before this check, so it still happens when this is off.
        /// </summary>
        public bool On = true;

        [Header("Display options")]
        public bool showCubes = true;
        public bool showCastPoints = true;

        public bool showWalkableNodes = true;
        public bool showBlockedNodes = true;
        public bool showTooSteepNodes = true;
        public bool showWaterNodes = true;
        public bool showLinkedMap = true;
        /// <summary>
        /// Drawing the optimized map queries pathingMap, so a map must already be built whenever
        /// this is on and the scan has hits.
        /// </summary>
        public bool showOptimizedMap = true;
        /// <summary>
        /// Alpha used only for the edge lines of the unoptimized linked map.
        /// </summary>
        [Range(0, 1)]
        public float gizmoOpacity = 1;
        [Header("Scan options")]
        public int width = 25;
        public int height = 25;
        /// <summary>
        /// Rays start at world y maxY and travel abs(maxY - minY) downwards, so with 10000 and
        /// -1000 they are 11000 units long and reach down to y = -1000.
        /// </summary>
        public int maxY = 10000;
        public int minY = -1000;
        /// <summary>
        /// Used as a modulus of the gizmo call counter, so it must not be zero; with 20, an
        /// automatic rescan happens on every 20th gizmo call.
        /// </summary>
        public int refreshSteps = 20;
        /// <summary>
        /// World distance between neighbouring ray columns; the optional link distance limit is
        /// four times this value.
        /// </summary>
        public float separation = 1;
        /// <summary>
        /// Slope angle in degrees above which a node counts as too steep for display, grouping in
        /// OptimizeLinkedMap and the path search.
        /// </summary>
        public float toSteepValue = 45;
        [Header("Water")]
        public float shallowWaterHeight = 3.15f;
        public float deepWaterHeight = 1.8f;
        /// <summary>
        /// When set, OnDrawGizmos reruns updatePoints and BuildLinkedMap every refreshSteps calls.
        /// </summary>
        public bool autoUpdate;
        /// <summary>
        /// When set, links longer than 4 * separation are not added; with separation 1 a link of
        /// 4.2 units is dropped.
        /// </summary>
        public bool enablelinkDistanceThreshold;

        /// <summary>
        /// Seconds, counted with Time.deltaTime inside OnDrawGizmos, between automatic calls to
        /// calculatePath.
        /// </summary>
        public float calcFrec = 1;

        public bool calcPath = true;

        /// <summary>
        /// Only nodes of type 1 are drawn with the cliff icon, and only when this is set.
        /// </summary>
        public bool showCliffs = true;

        /// <summary>
        /// Half the edge of the cube around the scene camera in which optimized nodes are drawn;
        /// drawAreaYOffset shifts that cube vertically.
        /// </summary>
        public int drawArea = 50;
        public int drawAreaYOffset = -30;

        /// <summary>
        /// The two smoothers run in this order on a found path, each only if its flag is set.
        /// </summary>
        public bool useBasicSmoother = true;
        public float basicSmootherPercentage = 0.55f;

        public bool useDouglasSmoother = true;
        public float douglasSmootherEpsilon = 0.4f;

        /// <summary>
        /// Applied only to the copies made in OptimizeLinkedMap: shallow (type 2) or deep (type 4)
        /// water nodes get the given y and a slope of 1.
        /// </summary>
        public bool normalizeShallowWaterHeight;
        public float shallowWaterNodesHeight;

        public bool normalizeDeepWaterHeight;
        public float deepWaterNodesHeight;

        [Header("File generation options")]
        public int sceneId;
        /// <summary>
        /// When set, OptimizeLinkedMap keeps reduced nodes and links of type 0 instead of dropping
        /// them.
        /// </summary>
        public bool includeUnwalkableNodesInFinalMap;
        /// <summary>
        /// buildMap leaves out blocked, deep water and void cells unless the matching flag is set.
        /// </summary>
        public bool recordBlocked;
        public bool recordDeepWater;
        public bool recordVoid;

        [Header("Test options")]
        public GameObject childA;
        public GameObject childB;

        /// <summary>
        /// Folder prefix that buildBinaryFile combines with the level folder and file name.
        /// </summary>
        string JsonPath = "Assets/Data/LevelsData/";
        string BinaryPath = "Assets/Data/LevelsData/";

        /// <summary>
        /// One chosen RaycastHit per cell in row-major order; OnDrawGizmos creates the list, so
        /// updatePoints needs at least one gizmo call first.
        /// </summary>
        List<RaycastHit> hits;
        /// <summary>
        /// Linked nodes from BuildLinkedMap, in scan order; ReduceGroup appends merged nodes to the
        /// end of this list.
        /// </summary>
        List<LinkedNode> linkedNodes = new List<LinkedNode>();
        /// <summary>
        /// Grid nodes from genNodes2, one per cell in row-major order, read by buildMap and the
        /// node gizmos.
        /// </summary>
        List<Node> nodes;
        /// <summary>
        /// Grid nodes keyed by c2s(column, row); BuildLinkedMap looks up every cell here.
        /// </summary>
        Dictionary<string, Node> nodesDic = new Dictionary<string, Node>();
        /// <summary>
        /// Accumulated gizmo time since the last automatic path search.
        /// </summary>
        float t;
        /// <summary>
        /// Counts gizmo calls to schedule automatic rescans.
        /// </summary>
        int counter;
        /// <summary>
        /// Flat serializable grid built by buildMap.
        /// </summary>
        PathingMapSerializable map;
        /// <summary>
        /// Points of the last found test path, drawn in yellow.
        /// </summary>
        List<Vector3> path;

        /// <summary>
        /// Per-cell heights from the last scan; genNodes2 reads its heights and interpolated
        /// slopes.
        /// </summary>
        HeightsDataMap heightsData;
        /// <summary>
        /// Reused stopwatch for wander path timing; CalculateWanderPath resets it after each run so
        /// every timing starts from zero.
        /// </summary>
        Stopwatch sww = new Stopwatch();
        PfPath wanderPath;

        /// <summary>
        /// Pairs the hit chosen for a cell with its terrain; terrain stays null when no enabled
        /// PathFinderTerrain was hit above the fallback point.
        /// </summary>
        public class PointDef {
            public RaycastHit hit;
            public PathFinderTerrain terrain;
        }

        /// <summary>
        /// The current search graph: BuildLinkedMap creates it from the raw links and
        /// OptimizeLinkedMap replaces it with the merged graph.
        /// </summary>
        LinkedPathingMap pathingMap;



        /// <summary>
        /// Runs a test search between childA and childB on the current pathingMap, smooths the
        /// result if enabled, and stores its node positions in path for drawing.
        /// </summary>
        public void calculatePath() {

            if (childA == null || childB == null) {
                Debug.LogError("Both childs must be defined!");
            }

            // With no map built yet, the search is skipped without any message.
            if (pathingMap != null) {
                var sw = new Stopwatch();
                sw.Start();

                // Both actors' cast positions and radii, plus the slope limit, are passed to the
                // search.
                var p = pathingMap.Search(childA.GetComponent<PfRaycasterActor>().castedPosition,
                    childA.GetComponent<PfRaycasterActor>().radius,
                    childB.GetComponent<PfRaycasterActor>().castedPosition,
                    childB.GetComponent<PfRaycasterActor>().radius,
                    toSteepValue,
                    true);
                UnityEngine.Debug.Log("Search time: " + ((float)sw.ElapsedTicks / 10000000).ToString() + " , or ms: " + sw.ElapsedMilliseconds.ToString() + " , ticks : " + sw.ElapsedTicks.ToString());
                if (p != null) {
                    // Both smoothers are given the same path object p, and the node positions read
                    // below come from p after they run.
                    if (useBasicSmoother) {
                        var smoother = new BasicSmoother();
                        smoother.Smooth(p, basicSmootherPercentage);
                    }
                    if (useDouglasSmoother) {
                        var smoother = new DouglasPeukerSmoother();
                        smoother.Smooth(p, douglasSmootherEpsilon);
                    }
                    // Copies each node position into a Vector3 so the gizmo code can draw the
                    // path.
                    path = (from x in p.nodes select new Vector3(x.pos.x, x.pos.y, x.pos.z)).ToList();
                } else {
                    Debug.LogError("Found path is null");
                }
            }
        }


        /// <summary>
        /// Asks the current pathingMap for a wander path from childA's cast position, applies the
        /// basic smoother to it, and logs the time taken; pathingMap must already be built.
        /// </summary>
        public void CalculateWanderPath() {
            Debug.Log("calculating wander path");
            if (childA != null) {
                sww.Start();
                int i;
                for (i = 0; i < 1; i++) {
                    // The fixed arguments are passed to GetWanderPath unchanged.
                    wanderPath = pathingMap.GetWanderPath(childA.GetComponent<PfRaycasterActor>().castedPosition, 60, 2, 5, 3, new int[] { 1, 2});
                }
                var smoother = new BasicSmoother();
                smoother.Smooth(wanderPath, basicSmootherPercentage);

                sww.Stop();
                Debug.Log((i+1).ToString() + " wander paths calculated in " + sww.ElapsedMilliseconds + " ms , " + sww.ElapsedTicks + " ticks");
                // Resetting clears the elapsed time, so the next call measures only its own work.
                sww.Reset();
            }
        }

        /// <summary>
        /// Row-major index: with width 25, cell (3, 2) gives 2 * 25 + 3 = 53.
        /// </summary>
        int CoordToIndex(int x, int y, int width) {
            return y * width + x;
        }

        /// <summary>
        /// Reverse of CoordToIndex: with width 25, index 53 gives (53 % 25, 53 / 25) = (3, 2).
        /// </summary>
        Vector2 IndexToCoord(int index, int width) {
            return new Vector2(index % width, index / width);
        }

        /// <summary>
        /// Type 0 is the only type treated as not walkable.
        /// </summary>
        bool linkedNodeWalkable(LinkedNode node) {
            return node.type != 0;
        }

        /// <summary>
        /// Compares the stored slope with toSteepValue; with the default 45, a slope of 46 is too
        /// steep.
        /// </summary>
        bool linkedNodeTooSteep(LinkedNode node) {
            return node.slope > toSteepValue;
        }

        /// <summary>
        /// Walkable and not steeper than toSteepValue.
        /// </summary>
        bool linkedNodeWalkableSlopeCheck(LinkedNode node) {
            return node.type != 0 && !linkedNodeTooSteep(node);
        }
        /// <summary>
        /// Appends targetNode to originNode's neighbours, but never a target of type 0 or 3, and,
        /// when the distance limit is on, only if the nodes are closer than 4 * separation.
        /// </summary>
        void AddNeighbour(LinkedNode originNode, LinkedNode targetNode) {
            float linkMaxDistanceToRemove = separation * 4;
            if (!enablelinkDistanceThreshold || (originNode.GetVector3() - targetNode.GetVector3()).magnitude < linkMaxDistanceToRemove) {
                if (targetNode.type != 0 && targetNode.type != 3) {
                    originNode.neighbours.AddLast(targetNode);
                }
            }
        }

        /// <summary>
        /// Merges linked nodes in 2x2 blocks into averaged reduced nodes, then builds a fresh graph
        /// holding only copies of the reduced nodes and replaces pathingMap with it. It must follow
        /// BuildLinkedMap, since it reads linkedNodes and their neighbour lists, and it adds to
        /// linkedNodes as it runs.
        /// </summary>
        public void OptimizeLinkedMap() {
            int reductions = 0;
            int width = this.width;

            for (int i = 0; i < linkedNodes.Count; i++) {
                // Treats the list position as a row-major grid position: with width 25, index 26
                // gives x = 1, y = 1.
                int x = i % width;
                int y = i / width;

                // Blocks are anchored at even columns and odd rows, so anchor (0, 1) takes in the
                // nodes to its right, below (lower z) and diagonally right-down, covering cells
                // (0,0), (1,0), (0,1) and (1,1).
                if (x % 2 == 0 && y % 2 == 1) {
                    LinkedNode currentNode = linkedNodes[i];
                    if (!currentNode.reduced) {
                        LinkedNode right = null;
                        LinkedNode rightDown = null;
                        LinkedNode down = null;

                        // "down" is a neighbour in the same column with lower z and "right" one in
                        // the same row with higher x, each within 0.1 units; when several
                        // neighbours match, the last one in list order is used.
                        foreach (LinkedNode neighbour in currentNode.neighbours) {
                            if (Math.Abs(currentNode.x - neighbour.x) < .1f && currentNode.z > neighbour.z) {
                                down = neighbour;
                            } else if (Math.Abs(currentNode.z - neighbour.z) < .1f && currentNode.x < neighbour.x) {
                                right = neighbour;
                            }
                        }

                        if (down != null && right != null) {
                            foreach (LinkedNode neighbour in currentNode.neighbours) {
                                // The diagonal partner must sit at right's x offset and down's z
                                // offset, each within 0.15 units.
                                if (Math.Abs(neighbour.x - currentNode.x - (right.x - currentNode.x)) < .15f && Math.Abs(neighbour.z - currentNode.z - (down.z - currentNode.z)) < .15f) {
                                    rightDown = neighbour;
                                }
                            }

                            if (currentNode != null && right != null && rightDown != null && down != null) {

                                // Groups the four block nodes by key, one group per key, so only
                                // nodes with the same key are merged together.
                                Dictionary<byte, List<LinkedNode>> dic = new Dictionary<byte, List<LinkedNode>>();
                                byte t = 0;

                                t = currentNode.type;
                                // Nodes that are too steep but not type 0 get the key 250, which
                                // keeps them out of the groups of flat nodes of the same type.
                                if (linkedNodeTooSteep(currentNode) && currentNode.type != 0) {
                                    t = 250;
                                }
                                if (dic.ContainsKey(t)) {
                                    dic[t].Add(currentNode);
                                } else {
                                    dic.Add(t, new List<LinkedNode>() { currentNode });
                                }

                                t = right.type;
                                if (linkedNodeTooSteep(right) && right.type != 0) {
                                    t = 250;
                                }
                                if (dic.ContainsKey(t)) {
                                    dic[t].Add(right);
                                } else {
                                    dic.Add(t, new List<LinkedNode>() { right });
                                }

                                t = rightDown.type;
                                if (linkedNodeTooSteep(rightDown) && rightDown.type != 0) {
                                    t = 250;
                                }
                                if (dic.ContainsKey(t)) {
                                    dic[t].Add(rightDown);
                                } else {
                                    dic.Add(t, new List<LinkedNode>() { rightDown });
                                }

                                t = down.type;
                                if (linkedNodeTooSteep(down) && down.type != 0) {
                                    t = 250;
                                }
                                if (dic.ContainsKey(t)) {
                                    dic[t].Add(down);
                                } else {
                                    dic.Add(t, new List<LinkedNode>() { down });
                                }

                                // Each non-empty group becomes one reduced node, so a block yields
                                // one to four reduced nodes.
                                foreach (var item in dic) {
                                    reductions += ReduceGroup(item.Value);
                                }

                            }
                        }
                    }
                }
            }

            // The original-to-copy map is rebuilt from scratch on every run.
            generalNodesToNewNodesDict.Clear();

            int c = 0;

            // Copies every node, original and reduced, with sequential uniqueIndex values; the
            // export writes neighbour links as these indices.
            foreach (var item in linkedNodes) {
                LinkedNode node = new LinkedNode {
                    x = item.x,
                    y = item.y,
                    z = item.z,
                    slope = item.slope,
                    type = item.type,
                    reduced = item.reduced,
                    uniqueIndex = c++
                };

                // Flattens water copies to the configured heights when enabled, with their slope
                // set to 1.
                if(item.type == 2 && normalizeShallowWaterHeight) {
                    node.y = shallowWaterNodesHeight;
                    node.slope = 1;
                }
                else if (item.type == 4 && normalizeDeepWaterHeight) {
                    node.y = deepWaterNodesHeight;
                    node.slope = 1;
                }

                generalNodesToNewNodesDict.Add(item, node);
            }

            // Keeps a copy only for reduced nodes that are walkable or allowed by
            // includeUnwalkableNodesInFinalMap, and links it only to the copies of reduced
            // neighbours passing the same test.
            foreach (LinkedNode item in linkedNodes) {
                if (item.reduced && (linkedNodeWalkable(item) || includeUnwalkableNodesInFinalMap)) {
                    foreach (LinkedNode target in item.neighbours) {
                        if (linkedNodeWalkable(target) || includeUnwalkableNodesInFinalMap) {
                            if (target.reduced) {
                                generalNodesToNewNodesDict[item].neighbours.AddLast(generalNodesToNewNodesDict[target]);

                            }
                        }
                    }
                }else {
                    // Removing the copy of every other node leaves the dictionary holding only the
                    // final graph.
                    generalNodesToNewNodesDict.Remove(item);
                }
            }

            Debug.Log("Nodes after optimization: " + generalNodesToNewNodesDict.Count);

            // The new map is given the original-to-copy dictionary, whose values are the kept
            // nodes.
            pathingMap = new LinkedPathingMap(generalNodesToNewNodesDict);
        }

        /// <summary>
        /// Multiplies by 10^digits, casts to int (which drops the fraction toward zero) and divides
        /// back: 12.3456 with 2 digits gives 1234.56, then 1234, then 12.34, and -1.239 gives
        /// -1.23.
        /// </summary>
        public static double TruncateDouble(double value, int digits) {
            double mult = Mathf.Pow(10.0f, (float)digits);
            double result = ((int)(value * mult)) / mult;
            return result;
        }

        /// <summary>
        /// Builds one reduced node at the average position and slope of the given nodes and links
        /// it both ways with each node in the group and each of their neighbours; returns 1 when a
        /// node was made and 0 for a null or empty list.
        /// </summary>
        int ReduceGroup(List<LinkedNode> nodes) {
            if (nodes != null && nodes.Count != 0) {
                float x = 0, y = 0, z = 0, s = 0;
                HashSet<LinkedNode> ns = new HashSet<LinkedNode>();
                int type = 0;
                int allBlocked = 0;
                foreach (LinkedNode n in nodes) {
                    x += n.x;
                    y += n.y;
                    z += n.z;
                    s += n.slope;

                    foreach (var neigh in n.neighbours) {
                        ns.Add(neigh);
                    }
                    ns.Add(n);
                    // The type comes from the last node in the list, which matters only for the
                    // key-250 group, whose members may differ in type.
                    type = n.type;

                    if (!linkedNodeWalkable(n)) {
                        allBlocked++;
                    }
                }


                // Averages over the group: slopes 10 and 20 give (byte)15, and the byte cast drops
                // any fraction.
                LinkedNode reducedNode = new LinkedNode {
                    x = x / nodes.Count,
                    y = y / nodes.Count,
                    z = z / nodes.Count,
                    slope = (byte)(s / nodes.Count),
                    type = (byte)type,
                    reduced = true
                };

                // The set removes duplicates, so a node that is both a member and a neighbour is
                // linked only once each way.
                foreach (var n in ns) {
                    n.neighbours.AddLast(reducedNode);
                    reducedNode.neighbours.AddLast(n);
                }

                // Appending while OptimizeLinkedMap loops makes the new node visible to that loop,
                // which skips it because it is marked reduced.
                linkedNodes.Add(reducedNode);


                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Maps each node in linkedNodes to its copy in the optimized graph; after
        /// OptimizeLinkedMap only kept copies remain.
        /// </summary>
        Dictionary<LinkedNode, LinkedNode> generalNodesToNewNodesDict = new Dictionary<LinkedNode, LinkedNode>();
        /// <summary>
        /// Linked nodes keyed by c2s(column, row); only walkable cells have an entry.
        /// </summary>
        Dictionary<string, LinkedNode> linkedNodesDic = new Dictionary<string, LinkedNode>();
        /// <summary>
        /// Grid key built as "x_y", for example c2s(3, 12) gives "3_12".
        /// </summary>
        string c2s(int x, int y) {
            return x.ToString() + "_" + y.ToString();
        }

        /// <summary>
        /// Links the node at (x, y) to the node at (tx, ty) if both cells have linked nodes,
        /// subject to the diagonal rule and the optional distance limit; the link goes one way
        /// only.
        /// </summary>
        void AddNeighbourByCoord(int x, int y, int tx, int ty) {
            float linkMaxDistanceToRemove = separation * 4;
            if (linkedNodesDic.ContainsKey(c2s(tx, ty))) {

                // A diagonal link needs all four orthogonal neighbours of the origin to exist, so
                // cells on the grid border or next to a gap never get diagonal links.
                if (tx != x && ty != y) {
                    if (!linkedNodesDic.ContainsKey(c2s(x + 1, y)) || !linkedNodesDic.ContainsKey(c2s(x - 1, y))) {
                        return;
                    }
                    if (!linkedNodesDic.ContainsKey(c2s(x, y + 1)) || !linkedNodesDic.ContainsKey(c2s(x, y - 1))) {
                        return;
                    }
                }

                LinkedNode t = linkedNodesDic[c2s(tx, ty)];

                // Adds the link when no distance limit is set or when the distance between the two
                // nodes is under 4 * separation.
                if (!enablelinkDistanceThreshold || (linkedNodesDic[c2s(x, y)].GetVector3() - t.GetVector3()).magnitude < linkMaxDistanceToRemove) {
                    linkedNodesDic[c2s(x, y)].neighbours.AddLast(t);
                }
            }
        }
        /// <summary>
        /// Turns the walkable grid nodes from the last scan into LinkedNodes, links each to its
        /// existing grid neighbours and builds a new pathingMap from them; it needs genNodes2 to
        /// have run with the same width and height, because it looks up every cell key.
        /// </summary>
        public void BuildLinkedMap() {
            linkedNodes.Clear();
            linkedNodesDic.Clear();
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    string key = x.ToString() + "_" + y.ToString();
                    // Throws KeyNotFoundException if the grid size changed since the last scan, as
                    // the key would be missing.
                    Node item = nodesDic[key];
                    // Only nodeType 2 cells get a linked node; the linked type is derived from the
                    // node's type and subtype.
                    if (item.nodeType == 2) {
                        LinkedNode node = new LinkedNode {
                            x = item.pos.x,
                            y = item.pos.y,
                            z = item.pos.z,
                            type = (byte)LinkedNodeType.FromNodeTypes(item.nodeType, item.nodeSubtype),
                            slope = item.slope,
                        };
                        linkedNodesDic.Add(x.ToString() + "_" + y.ToString(), node);
                        linkedNodes.Add(node);
                    }
                }
            }

            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    if (linkedNodesDic.ContainsKey(c2s(x, y))) {
                        int i = CoordToIndex(x, y, width);
                        // Interior cells try all eight directions; the branches below list only
                        // the in-grid directions for corners and edges.
                        if (x != 0 && y != 0 && x != width - 1 && y != height - 1) {
                            AddNeighbourByCoord(x, y, x + 1, y);
                            AddNeighbourByCoord(x, y, x, y + 1);
                            AddNeighbourByCoord(x, y, x - 1, y);
                            AddNeighbourByCoord(x, y, x, y - 1);
                            AddNeighbourByCoord(x, y, x + 1, y + 1);
                            AddNeighbourByCoord(x, y, x - 1, y + 1);
                            AddNeighbourByCoord(x, y, x - 1, y - 1);
                            AddNeighbourByCoord(x, y, x + 1, y - 1);
                        }
                        else if (x == 0 && y == 0) {
                            AddNeighbourByCoord(x, y, x + 1, y);
                            AddNeighbourByCoord(x, y, x + 1, y + 1);
                            AddNeighbourByCoord(x, y, x, y + 1);
                        }
                        else if (x == 0 && y == height - 1) {
                            AddNeighbourByCoord(x, y, x + 1, y);
                            AddNeighbourByCoord(x, y, x + 1, y - 1);
                            AddNeighbourByCoord(x, y, x, y - 1);
                        }
                        else if (x == width - 1 && y == 0) {
                            AddNeighbourByCoord(x, y, x, y + 1);
                            AddNeighbourByCoord(x, y, x - 1, y);
                            AddNeighbourByCoord(x, y, x - 1, y + 1);
                        }
                        else if (x == width - 1 && y == height - 1) {
                            AddNeighbourByCoord(x, y, x, y - 1);
                            AddNeighbourByCoord(x, y, x - 1, y);
                            AddNeighbourByCoord(x, y, x - 1, y - 1);
                        }
                        else if (x == 0) {
                            AddNeighbourByCoord(x, y, x + 1, y);
                            AddNeighbourByCoord(x, y, x, y + 1);
                            AddNeighbourByCoord(x, y, x, y - 1);
                            AddNeighbourByCoord(x, y, x + 1, y + 1);
                            AddNeighbourByCoord(x, y, x + 1, y - 1);
                        }
                        else if (x == width - 1) {
                            AddNeighbourByCoord(x, y, x, y + 1);
                            AddNeighbourByCoord(x, y, x - 1, y);
                            AddNeighbourByCoord(x, y, x, y - 1);
                            AddNeighbourByCoord(x, y, x - 1, y + 1);
                            AddNeighbourByCoord(x, y, x - 1, y - 1);
                        }
                        else if (y == 0) {
                            AddNeighbourByCoord(x, y, x + 1, y);
                            AddNeighbourByCoord(x, y, x, y + 1);
                            AddNeighbourByCoord(x, y, x - 1, y);
                            AddNeighbourByCoord(x, y, x + 1, y + 1);
                            AddNeighbourByCoord(x, y, x - 1, y + 1);
                        }
                        else if (y == height - 1) {
                            AddNeighbourByCoord(x, y, x + 1, y);
                            AddNeighbourByCoord(x, y, x - 1, y);
                            AddNeighbourByCoord(x, y, x, y - 1);
                            AddNeighbourByCoord(x, y, x - 1, y - 1);
                            AddNeighbourByCoord(x, y, x + 1, y - 1);
                        }
                    }
                }
            }

            // Search uses this map of raw links until OptimizeLinkedMap replaces it.
            pathingMap = new LinkedPathingMap(linkedNodesDic.Values.ToList());

            Debug.Log("Resulted " + linkedNodes.Count + " linked nodes");
            Debug.Log("Resulted " + linkedNodesDic.Count + " linked nodes dic");
        }


        /// <summary>
        /// Fills a PathingMapSerializable with the scanned grid nodes that pass the record flags,
        /// storing grid coordinates, types, a byte slope and a truncated height; it needs
        /// updatePoints to have filled hits and nodes.
        /// </summary>
        public void buildMap() {
            if (hits.Count == 0) {
                Debug.Log("Map empty!");
                return;
            }

            map = new PathingMapSerializable(width, height);
            // The generation origin is the component's x and z, truncated to 3 decimals.
            map.genX = TruncateDouble(transform.position.x, 3);
            map.genY = TruncateDouble(transform.position.z, 3);
            map.sceneId = sceneId;


            int count = 0;

            // Walks the nodes in row-major order, so the list must hold width * height entries.
            for (int i = 0; i < width * height; i++) {
                Node n = nodes[i];
                short x = (short)(i % width);
                short y = (short)(i / width);

                // Cells in the last column or last row are not written.
                if (x == width - 1 || y == height - 1) {

                } else {
                    // Checks run in order: deep water, then void, then blocked; the first matching
                    // check whose record flag is off skips the node.
                    if (n.nodeSubtype == 4 && !recordDeepWater) /*deep water*/ {

                    } else if (n.nodeSubtype == 3 && !recordVoid) /*Void*/ {

                    } else if (n.nodeType == 1 && !recordBlocked) {

                    } else {
                        // S scales the slope by 256 / 90 before the byte cast, so 45 degrees gives
                        // 128 and 30 degrees gives 85; H keeps two decimals of the node height.
                        map.nodes.Add(
                            new PathingMapNodeSerializable {
                                Nt = n.nodeType,
                                Ns = n.nodeSubtype,
                                S = (byte)((n.slope / 90) * 256),
                                X = x,
                                Y = y,
                                H = TruncateDouble(n.pos.y, 2),
                            }
                        );
                        count++;
                    }
                }
            }
            Debug.Log(count + " nodes written!");
        }

        /// <summary>
        /// Checks that a scan exists and is not empty, runs buildMap, then forms the level file
        /// path from sceneId and logs it; any failure is logged and rethrown.
        /// </summary>
        public void buildBinaryFile() {
            if (hits == null) {
                Debug.Log("Map not yet built! Wait for the build!");
                return;
            }
            if (hits.Count == 0) {
                Debug.Log("Map empty!");
                return;
            }

            Debug.Log("Building Binary file...");
            try {
                buildMap();


                Debug.Log("Object built...");

                // Name is "pathdata-<sceneId>-test.gsopm"; for scene 7 that is
                // "pathdata-7-test.gsopm".
                var fileName = "pathdata-" + map.sceneId.ToString() + "-test.gsopm";
                var filePath = JsonPath + "/Level_" + sceneId.ToString() + "/" + fileName;

                Debug.Log("Object exported to " + filePath);
            } catch (Exception e) {
                Debug.LogError("Build failed");
                // Rethrown so the editor still shows the exception after the log line.
                throw e;
            }
        }

        /// <summary>
        /// Serializes the current pathingMap nodes to JSON under the level folder for sceneId,
        /// writing each node's index, slope, type, coordinates and neighbour indices.
        /// </summary>
        public void buildJsonFile() {
            if (pathingMap == null) {
                Debug.LogError("Map not built. Please click 'Update and make' ");
                return;
            }
            LinkedNodeSerializableMap map = new LinkedNodeSerializableMap();

            // The node list comes from the map; a null list is reported as an error.
            List<LinkedNode> item = pathingMap.GetNodes();

            if (item != null) {
                foreach (LinkedNode n in item) {
                    LinkedNodeSerializable nS = new LinkedNodeSerializable();
                    nS.i = n.uniqueIndex;
                    nS.s = (byte)n.slope;
                    nS.t = (byte)n.type;
                    nS.x = (double)TruncateDouble(n.x, 2);
                    nS.y = (double)TruncateDouble(n.y, 2);
                    nS.z = (double)TruncateDouble(n.z, 2);
                    // Neighbours are written as uniqueIndex values, so a reader resolves links
                    // through the i field of each node.
                    foreach (LinkedNode ln in n.neighbours) {
                        nS.n.Add(ln.uniqueIndex);
                    }
                    map.nodes.Add(nS);
                }

                Debug.Log("Object to export built. Writing json file...");
                // JsonUtility writes only the serializable fields of the map object.
                var json = JsonUtility.ToJson(map);
                var fileName = "linkedPathingMap_" + sceneId.ToString() + ".json";
                System.IO.Directory.CreateDirectory(@"Assets/_Project/Data/LevelsData/Level_" + sceneId.ToString() + "/");
                var path = "Assets/_Project/Data/LevelsData/Level_" + sceneId.ToString() + "/" + fileName;

                // The false argument overwrites any existing file instead of appending.
                StreamWriter writer = new StreamWriter(path, false);
                writer.Write(json);
                writer.Close();
                Debug.Log("Object exported to " + path);
            } else {
                Debug.LogError("Cant export: nodes in pathing map are null!");
            }
        }

        /// <summary>
        /// Builds one Node per cell from the scan: height from heightsData, slope from its
        /// interpolation at the hit x and z, type from the chosen terrain and subtype from the
        /// water thresholds; the results go into both nodes and nodesDic.
        /// </summary>
        void genNodes2(PointDef[] initialHits, int width, int height) {
            nodesDic.Clear();
            List<Node> nodes = new List<Node>();
            for (int i = 0; i < height; i++) {
                for (int g = 0; g < width; g++) {
                    PointDef hit = initialHits[i * width + g];

                    Vector3 pos = hit.hit.point;
                    // The x and z come from the hit point and the y from the height table, which
                    // updatePoints fills from the same hit.
                    Node n = new Node {
                        pos = new Vector3(pos.x, heightsData.heights[g, i], pos.z),
                        slope = heightsData.GetInterpolatedSlopeAngle(pos.x, pos.z)
                    };

                    // Walkable only when an enabled terrain was chosen for the cell and it is
                    // walkable; a missing terrain makes the cell blocked.
                    if (hit.terrain != null && hit.terrain.walkable) /*not blocked, at least walkable type*/ {
                        n.nodeType = 2;
                    } else /*blocked*/ {
                        n.nodeType = 1;
                    }

                    // With the defaults 3.15 and 1.8, a height of 2.0 gives subtype 2 (shallow),
                    // 1.0 gives 4 (deep) and 5.0 gives 1 (dry); blocked cells get a subtype as
                    // well.
                    if (shallowWaterHeight >= n.pos.y) {
                        if (deepWaterHeight >= n.pos.y) {
                            n.nodeSubtype = 4;
                        } else {
                            n.nodeSubtype = 2;
                        }
                    } else {
                        n.nodeSubtype = 1;
                    }

                    // Key is column then row, matching the lookups in BuildLinkedMap.
                    nodesDic.Add(c2s(g, i), n);
                    nodes.Add(n);
                }
            }

            this.nodes = nodes;
        }

        /// <summary>
        /// Builds one Node per cell from the cell and its +x, +z and +x+z samples, using the higher
        /// midpoint of the two diagonals as position and the steeper diagonal as slope.
        /// </summary>
        void genNodes(PointDef[] initialHits, int width, int height) {
            List<Node> nodes = new List<Node>();
            for (int z = 0; z < height; z++) {
                for (int x = 0; x < width; x++) {


                    PointDef hit = initialHits[z * width + x];


                    Vector3 pos = hit.hit.point;
                    Vector3 xPos;
                    xPos = default(Vector3);
                    Vector3 xzPos;
                    xzPos = default(Vector3);
                    Vector3 zPos;
                    zPos = default(Vector3);
                    PointDef xHit = null;
                    PointDef xzHit = null;
                    PointDef zHit = null;
                    bool skip = false;
                    // Cells in the last column or last row have no full square, so they get a
                    // blocked node with slope 90, offset by half a separation in x and z.
                    if (x + 1 < width) {
                        xHit = initialHits[z * width + x + 1];
                        xPos = initialHits[z * width + x + 1].hit.point;
                        skip = true;
                    } else {
                        nodes.Add(new Node { pos = new Vector3(initialHits[z * width + x].hit.point.x + separation / 2, initialHits[z * width + x].hit.point.y, initialHits[z * width + x].hit.point.z + separation / 2), slope = 90, nodeType = 1 });
                        continue;
                    }

                    if (z + 1 < height) {
                        zHit = initialHits[(z + 1) * width + x];
                        zPos = initialHits[(z + 1) * width + x].hit.point;
                        skip = true;
                    } else {
                        nodes.Add(new Node { pos = new Vector3(initialHits[z * width + x].hit.point.x + separation / 2, initialHits[z * width + x].hit.point.y, initialHits[z * width + x].hit.point.z + separation / 2), slope = 90, nodeType = 1 });
                        continue;
                    }

                    // Reached only when both the +x and +z samples exist, so the +x+z sample also
                    // exists.
                    if (z + 1 < height && x < width) {
                        xzHit = initialHits[(z + 1) * width + x + 1];
                        xzPos = initialHits[(z + 1) * width + x + 1].hit.point;
                        skip = true;
                    } else {
                        nodes.Add(new Node { pos = new Vector3(initialHits[z * width + x].hit.point.x + separation / 2, initialHits[z * width + x].hit.point.y, initialHits[z * width + x].hit.point.z + separation / 2), slope = 90, nodeType = 1 });
                        continue;
                    }


                    // d1 and d2 are the midpoints of the two diagonals; the higher one becomes the
                    // node position.
                    Vector3 d1 = (xzPos + pos) / 2;
                    Vector3 d2 = (xPos + zPos) / 2;
                    // Each angle is the incline of a diagonal against its horizontal direction:
                    // with separation 1 and a rise of 1.414 along the diagonal, the angle is 45
                    // degrees.
                    float an1 = Vector3.Angle(new Vector3(1, 0, 1), (xzPos - pos));
                    float an2 = Vector3.Angle(new Vector3(1, 0, -1), (xPos - zPos));
                    Vector3 hitPoint = d1.y > d2.y ? d1 : d2;

                    Node node = new Node {
                        pos = hitPoint,
                        slope = an1 > an2 ? an1 : an2,
                    };

                    if (skip) {
                        // All four corners need terrain for a node to be classed by walkability; a
                        // missing terrain makes it blocked with subtype 3.
                        if (hit.terrain != null && xHit.terrain != null && xzHit.terrain != null && zHit.terrain != null) {
                            if (hit.terrain.walkable && xHit.terrain.walkable && xzHit.terrain.walkable && zHit.terrain.walkable) /*not blocked, at least walkable type*/ {
                                node.nodeType = 2;
                                if (shallowWaterHeight >= node.pos.y) {
                                    if (deepWaterHeight >= node.pos.y) {
                                        node.nodeSubtype = 4;
                                    } else {
                                        node.nodeSubtype = 2;
                                    }
                                } else {
                                    node.nodeSubtype = 1;
                                }

                            } else /*blocked*/ {
                                node.nodeType = 1;
                            }
                        } else {
                            node.nodeType = 1; /*blocked*/
                            node.nodeSubtype = 3; /*void*/
                        }
                    }

                    nodes.Add(node);

                }
            }

            this.nodes = nodes;
        }

        /// <summary>
        /// Casts the ray grid and stores one chosen hit per cell, then builds heightsData and the
        /// grid nodes through genNodes2; hits must already exist, which OnDrawGizmos ensures.
        /// </summary>
        public void updatePoints() {
            hits.Clear();
            PointDef[] initialHits = new PointDef[width * height];
            float[,] heights = new float[width, height];
            for (int z = 0; z < height; z++) {
                for (int x = 0; x < width; x++) {
                    // Cell (x, z) sits at the component position plus x and z times separation, at
                    // height maxY.
                    Vector3 point = new Vector3(transform.position.x + x * separation, maxY, transform.position.z + z * separation);
                    // RaycastAll returns hits in no guaranteed order, so the passes below compare
                    // values instead of relying on order.
                    RaycastHit[] rayHits = Physics.RaycastAll(point, Vector3.down, Math.Abs(maxY - minY));
                    PathFinderTerrain hitTerrain = null;
                    // Fallback for cells with no usable hit: a point at y = -10 under the ray with
                    // no terrain.
                    RaycastHit hit = new RaycastHit() { point = new Vector3(point.x, -10, point.z) };
                    PointDef pointDef = new PointDef { hit = hit, terrain = null };

                    // First pass finds the highest relevance among enabled terrains hit by this
                    // ray.
                    float relevance = int.MinValue;

                    foreach (RaycastHit rayHit in rayHits) {
                        PathFinderTerrain terrain = rayHit.collider.gameObject.GetComponentInParent<PathFinderTerrain>();
                        if (terrain != null && terrain.enabled) {
                            if (terrain.relevance > relevance) {
                                relevance = terrain.relevance;
                            }
                        }
                    }

                    // Second pass keeps the highest hit whose terrain has that relevance; a hit
                    // must be above the current point, so hits at or below y = -10 are never
                    // chosen.
                    foreach (RaycastHit rayHit in rayHits) {


                        PathFinderTerrain terrain = rayHit.collider.gameObject.GetComponentInParent<PathFinderTerrain>();
                        if (terrain != null) {
                            if (terrain.relevance == relevance && terrain.enabled && rayHit.point.y > hit.point.y) {
                                hitTerrain = terrain;
                                hit = rayHit;
                                pointDef.terrain = hitTerrain;
                                pointDef.hit = hit;
                            }
                        }
                    }

                    hits.Add(hit);
                    initialHits[width * z + x] = pointDef;
                    // Heights are indexed [x, z], unlike the row-major hit arrays.
                    heights[x, z] = pointDef.hit.point.y;
                }
            }

            // Built before genNodes2, which reads its heights and slopes.
            heightsData = new HeightsDataMap(heights, 1, transform.position.x, transform.position.z);

            // Replaces nodes and nodesDic; BuildLinkedMap must be run again for the linked graph
            // to match.
            genNodes2(initialHits, width, height);
        }

        /// <summary>
        /// Runs every editor gizmo pass: it schedules test searches and rescans, then draws the
        /// scan points, grid nodes, linked graph, optimized graph and paths.
        /// </summary>
        void OnDrawGizmos() {
            // Resets to zero after each search, so searches run about every calcFrec seconds of
            // accumulated deltaTime.
            t += Time.deltaTime;
            if (t >= calcFrec)     {
                t = 0;
                if (calcPath) {
                    if (childA != null && childB != null) {
                        calculatePath();
                    }
                }
            }

            // Created here so updatePoints and the draw code can use the list before any scan.
            if (hits == null) {
                hits = new List<RaycastHit>();
            }


            counter++;
            if (On) {
                // Rescans and rebuilds the linked graph only when autoUpdate is on; the optimized
                // graph is not rebuilt here.
                if (counter % refreshSteps == 0) {
                    if (autoUpdate) {
                        updatePoints();
                        BuildLinkedMap();
                    }
                }

                if (hits.Count != 0) {
                    if (showCubes || showCastPoints) {
                        for (int y = 0; y < height; y++) {
                            for (int x = 0; x < width; x++) {
                                try {
                                    // If width or height changed since the last scan, this index
                                    // can fall outside hits; the index is logged and the exception
                                    // rethrown.
                                    RaycastHit hit = hits[y * width + x];
                                    if (showCubes) {
                                        Gizmos.color = Color.black;
                                        Gizmos.DrawWireCube(hit.point, new Vector3(1, 1, 1));
                                    }
                                    if (showCastPoints) {
                                        Gizmos.color = Color.cyan;
                                        Gizmos.DrawCube(hit.point, new Vector3(.1f, .1f, .1f));
                                    }
                                } catch (Exception e) {
                                    Debug.Log("index" + (y * width + x));
                                    throw e;
                                }

                            }
                        }
                    }

                    // Icon priority is blocked, then too steep, then walkable, shallow or deep
                    // water, so a steep water node shows only as steep.
                    if (showBlockedNodes || showTooSteepNodes || showWalkableNodes || showWaterNodes) {
                        foreach (Node n in nodes) {
                            if (n.nodeType == 1) {
                                if (showBlockedNodes) {
                                    Gizmos.DrawIcon(n.pos, "pathing_unwalkable", true);
                                }

                            } else if (n.slope > toSteepValue) {
                                if (showTooSteepNodes) {
                                    Gizmos.DrawIcon(n.pos, "pathing_cliff", true);
                                }
                            } else if (n.nodeType == 2) {
                                if (showWalkableNodes && n.nodeSubtype == 1) {
                                    Gizmos.DrawIcon(n.pos, "pathing_walkable", true);
                                }
                                if (showWaterNodes) {
                                    if (n.nodeSubtype == 2) {
                                        Gizmos.DrawIcon(n.pos, "pathing_water", true);
                                    } else if (n.nodeSubtype == 4) {
                                        Gizmos.DrawIcon(n.pos, "pathing_water_deep", true);
                                    }
                                }
                            }
                        }
                    }

                    // Draws only unreduced linked nodes and the links between them.
                    if (showLinkedMap) {
                        foreach (var item in linkedNodesDic.Values) {
                            if (!item.reduced) {
                                if (!linkedNodeWalkable(item)) {
                                    Gizmos.DrawIcon(item.GetVector3(), "pathing_unwalkable", true);
                                } else if (item.slope > toSteepValue && item.type == 1 && showCliffs) {
                                    Gizmos.DrawIcon(item.GetVector3(), "pathing_cliff", true);
                                } else if (item.type == 1) {
                                    Gizmos.DrawIcon(item.GetVector3(), "pathing_walkable", true);
                                } else if (item.type == 2) {
                                    Gizmos.DrawIcon(item.GetVector3(), "pathing_water", true);
                                } else if(item.type == 4) {
                                    Gizmos.DrawIcon(item.GetVector3(), "pathing_water_deep", true);
                                }

                                Gizmos.color = new Color(0, 1, 1, gizmoOpacity);
                                foreach (LinkedNode n in item.neighbours) {
                                    if (!n.reduced && !item.reduced) {
                                        // Shifts each line by 0.012 in x, with the sign depending
                                        // on direction, so the A-to-B and B-to-A links draw as two
                                        // separate lines.
                                        float sign = .012f * Mathf.Sign(item.GetVector3().x - n.GetVector3().x);
                                        Vector3 signOffset = new Vector3(sign, 0, 0);

                                        Gizmos.DrawLine(item.GetVector3() + signOffset, n.GetVector3() + signOffset);
                                    }
                                }
                            }
                        }
                    }

                    // Draws optimized nodes only inside a cube around the scene camera: with
                    // camera y 40, drawArea 50 and offset -30, the y range is -40 to 60.
                    if (showOptimizedMap && Camera.current != null) {
                        foreach (var item in pathingMap.FindNodeGroupsFromRect(Camera.current.transform.position.x - drawArea,
                                Camera.current.transform.position.y - drawArea + drawAreaYOffset,
                                Camera.current.transform.position.z - drawArea,
                                Camera.current.transform.position.x + drawArea,
                                Camera.current.transform.position.y + drawArea + drawAreaYOffset,
                                Camera.current.transform.position.z + drawArea)) {
                            foreach (var n in item) {

                                if (!linkedNodeWalkable(n)) {
                                    Gizmos.DrawIcon(n.GetVector3(), "pathing_unwalkable", true);
                                } else if (n.slope > toSteepValue && n.type == 1 && showCliffs) {
                                    Gizmos.DrawIcon(n.GetVector3(), "pathing_cliff", true);
                                } else if (linkedNodeWalkable(n)) {

                                    if (n.type == 1) {
                                        Gizmos.DrawIcon(n.GetVector3(), "pathing_walkable", true);
                                    }

                                    if (n.type == 2) {
                                        Gizmos.DrawIcon(n.GetVector3(), "pathing_water", true);
                                    }
                                    else if (n.type == 4) {
                                        Gizmos.DrawIcon(n.GetVector3(), "pathing_water_deep", true);
                                    }
                                }


                                Gizmos.color = Color.cyan;
                                foreach (LinkedNode t in n.neighbours) {
                                    Gizmos.DrawLine(n.GetVector3(), t.GetVector3());
                                }
                            }
                        }
                    }
                }

                // The test path is drawn as yellow spheres of radius 0.15 joined by lines.
                if (path != null) {
                    for (int i = 0; i < path.Count; i++) {
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawSphere(path[i] + Vector3.up * 0, 0.15f);
                        if (i + 1 < path.Count) {
                            Gizmos.color = Color.yellow;
                            Gizmos.DrawLine(path[i] + Vector3.up * 0, path[i + 1] + Vector3.up * 0);
                        }
                    }
                }

                if (wanderPath != null) {
                    for (int i = 0; i < wanderPath.nodes.Count; i++) {
                        Gizmos.color = Color.blue;
                        Gizmos.DrawSphere(wanderPath.nodes[i].pos + Vector3.up * 0, 0.15f);
                        if (i + 1 < wanderPath.nodes.Count) {
                            Gizmos.color = Color.blue;
                            Gizmos.DrawLine(wanderPath.nodes[i].pos + Vector3.up * 0, wanderPath.nodes[i + 1].pos + Vector3.up * 0);
                        }
                    }
                }
            }
        }






        /// <summary>
        /// Grid cell record for the scan: position, slope in degrees, nodeType 1 (blocked) or 2
        /// (walkable), and subtype 1 (dry), 2 (shallow), 4 (deep) or 3 (void) as set in this class.
        /// </summary>
        class Node {
            public Vector3 pos;
            public float slope;
            public byte nodeType;
            public byte nodeSubtype;
            
        }
    }
}
