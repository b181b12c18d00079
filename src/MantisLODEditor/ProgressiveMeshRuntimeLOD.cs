/*
 * Swaps the meshes of the MeshFilter and SkinnedMeshRenderer components under this object among
 * detail levels built from a ProgressiveMesh asset, picking the level from how much of the screen
 * the object covers or how far it is from the main camera. On enable, get_all_meshes records the
 * original shared meshes and builds one mesh copy per level for each mesh whose key is listed in
 * the asset's uuids. It stores those copies on the asset, so every component using the same asset
 * shares them. Update re-evaluates on a jittered timer: it hides all renderers below cull_ratio
 * when culling is allowed, and otherwise assigns each mesh the chosen level, clamped to that
 * mesh's range. On disable or destroy, clean_all puts the original meshes back, and a static
 * per-asset user count lets the last user destroy the built levels.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MantisLODEditor
{
    public class ProgressiveMeshRuntimeLOD : MonoBehaviour
    {
        /// <summary>
        /// Source asset: index 0 of its triangles array is the level count. get_all_meshes reads
        /// triangles, uuids and lod_meshes without null checks, so the asset must be assigned
        /// before the component is enabled.
        /// </summary>
        public ProgressiveMesh progressiveMesh;

        

        /// <summary>
        /// Optional UI labels, each written only when assigned; fpsHint refreshes on every timer
        /// tick, lodHint and triangleHint only when the level changes.
        /// </summary>
        public UnityEngine.UI.Text fpsHint;
        public UnityEngine.UI.Text lodHint;
        public UnityEngine.UI.Text triangleHint;

        /// <summary>
        /// Pairs of [lowest, highest] level per mesh, where pair i belongs to the mesh at position
        /// i in progressiveMesh.uuids and the chosen level is clamped into it. A null or empty
        /// array is replaced by default full ranges in get_all_meshes.
        /// </summary>
        public int[] mesh_lod_range = null;

        /// <summary>
        /// Any value other than 0 or 1 leaves percent at 0. That selects the last level, or culls
        /// when culling is enabled and cull_ratio is above 0.
        /// </summary>
        [Header("0=size, 1=dist")]
        public int lod_strategy = 0;

        /// <summary>
        /// When true, each built level mesh gets Mesh.Optimize after its triangles are replaced.
        /// </summary>
        public bool optimize_on_the_fly = true;
        /// <summary>
        /// While true, renderers are never hidden; otherwise they are disabled once percent drops
        /// below cull_ratio.
        /// </summary>
        public bool never_cull = true;
        public float cull_ratio = 0.1f;
        /// <summary>
        /// Distance at which the distance strategy's percent reaches 0; with 50, a camera 20 units
        /// from the centre gives 1 - 20/50 = 0.6.
        /// </summary>
        public float disappear_distance = 50.0f;
        /// <summary>
        /// Seconds between evaluations before jitter is applied at the end of each tick.
        /// </summary>
        public float updateInterval = 0.25f;

        /// <summary>
        /// Last applied level; -1 matches no real level, so the first evaluation after enabling
        /// always assigns meshes.
        /// </summary>
        private int current_lod = -1;

        /// <summary>
        /// allFilters and allRenderers are gathered once per enable. shared_meshes and mesh_uuids
        /// are indexed filters first, then renderers, and Update and clean_all walk them in that
        /// same order.
        /// </summary>
        private Component[] allFilters = null;
        private Component[] allRenderers = null;
        private Mesh[] shared_meshes = null;
        private string[] mesh_uuids;
        /// <summary>
        /// Every Renderer under the object, fetched again before each visibility, culling or bounds
        /// pass so that added or removed children are counted.
        /// </summary>
        private Component[] allBasicRenderers;

        /// <summary>
        /// Seconds until the next evaluation; it counts down in Update and can go slightly negative
        /// before being reset.
        /// </summary>
        private float currentTimeToInterval = 0;
        /// <summary>
        /// True while this component has disabled the renderers. Disabled renderers report
        /// isVisible false, so this flag, not visibility, decides whether they are evaluated again.
        /// </summary>
        private bool culled = false;
        /// <summary>
        /// True between a completed get_all_meshes and a completed clean_all. It keeps Awake plus
        /// OnEnable from building or counting twice, and OnDisable plus OnDestroy from releasing
        /// twice.
        /// </summary>
        private bool working = false;
        // How many enabled objects use each shared ProgressiveMesh's built levels.
        private static readonly Dictionary<ProgressiveMesh, int> lodUsers = new Dictionary<ProgressiveMesh, int>();
        
        /// <summary>
        /// Snapshot of a mesh's blend shapes: names are indexed by shape, weights by shape then
        /// frame, and each delta array by shape, frame and vertex.
        /// </summary>
        struct BlendWeightData
        {
            public string[] names;
            public float[][] weights;
            public Vector3[][][] deltaVerts;
            public Vector3[][][] deltaNormals;
            public Vector3[][][] deltaTangents;
        }
        /// <summary>
        /// Unity calls Awake before the first OnEnable, and OnEnable calls Awake again; the working
        /// flag turns that second call into a no-op.
        /// </summary>
        private void Awake()
        {
            get_all_meshes();
        }
        // Start is called before the first frame update
        void Start()
        {
            
        }

        /// <summary>
        /// Returns the larger fraction of the main camera's pixel width or height covered by the
        /// children's renderers, capped at 1. Each renderer's bounds becomes a sphere whose radius
        /// is the half diagonal, and the sphere's six axis extreme points are projected to the
        /// screen. For example, a 480-pixel span on a 1920-wide screen gives 0.25, and 270 of 1080
        /// pixels high also gives 0.25.
        /// </summary>
        float ratio_of_screen()
        {
            // Start at opposite extremes so the first projected point sets both bounds.
            Vector3 boundsMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 boundsMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (Renderer r in allBasicRenderers)
            {
                Vector3 center = r.bounds.center;
                float radius = r.bounds.extents.magnitude;
                Vector3[] ary = { new Vector3(center.x - radius, center.y, center.z),
                                   new Vector3(center.x + radius, center.y, center.z),
                                   new Vector3(center.x, center.y - radius, center.z),
                                   new Vector3(center.x, center.y + radius, center.z),
                                   new Vector3(center.x, center.y, center.z - radius),
                                   new Vector3(center.x, center.y, center.z + radius)};
                foreach (Vector3 x in ary)
                {
                    // Only the screen x and y of each point are kept; the depth is ignored.
                    Vector3 y = Camera.main.WorldToScreenPoint(x);
                    boundsMin.x = (y.x < boundsMin.x) ? y.x : boundsMin.x;
                    boundsMin.y = (y.y < boundsMin.y) ? y.y : boundsMin.y;
                    boundsMax.x = (y.x > boundsMax.x) ? y.x : boundsMax.x;
                    boundsMax.y = (y.y > boundsMax.y) ? y.y : boundsMax.y;
                }
            }
            float xSize = (boundsMax.x - boundsMin.x) / Camera.main.pixelWidth;
            float ySize = (boundsMax.y - boundsMin.y) / Camera.main.pixelHeight;
            float percent = (xSize > ySize) ? xSize : ySize;
            if (percent > 1)
            {
                percent = 1;
            }
            return percent;
        }
        /// <summary>
        /// Returns 1 minus the distance from the main camera to the centre of the children's
        /// combined world-space box, divided by distance0, floored at 0. The box is built from the
        /// same six sphere points per renderer as ratio_of_screen, so the centre is the middle of
        /// their union, not an average of centres.
        /// </summary>
        float ratio_of_distance(float distance0)
        {
            Vector3 boundsMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 boundsMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (Renderer r in allBasicRenderers)
            {
                Vector3 center = r.bounds.center;
                float radius = r.bounds.extents.magnitude;
                Vector3[] ary = { new Vector3(center.x - radius, center.y, center.z),
                                   new Vector3(center.x + radius, center.y, center.z),
                                   new Vector3(center.x, center.y - radius, center.z),
                                   new Vector3(center.x, center.y + radius, center.z),
                                   new Vector3(center.x, center.y, center.z - radius),
                                   new Vector3(center.x, center.y, center.z + radius)};
                foreach (Vector3 y in ary)
                {
                    boundsMin.x = (y.x < boundsMin.x) ? y.x : boundsMin.x;
                    boundsMin.y = (y.y < boundsMin.y) ? y.y : boundsMin.y;
                    boundsMin.z = (y.z < boundsMin.z) ? y.z : boundsMin.z;
                    boundsMax.x = (y.x > boundsMax.x) ? y.x : boundsMax.x;
                    boundsMax.y = (y.y > boundsMax.y) ? y.y : boundsMax.y;
                    boundsMax.z = (y.z > boundsMax.z) ? y.z : boundsMax.z;
                }
            }
            Vector3 center0 = (boundsMin + boundsMax) * 0.5f;
            float distance = Vector3.Distance(Camera.main.transform.position, center0);
            // Example: distance0 50 and distance 60 give -0.2, which becomes 0. Distance 0 gives
            // 1, so for a positive distance0 no upper clamp is needed.
            float percent = 1 - distance / distance0;
            if (percent < 0)
            {
                percent = 0;
            }
            return percent;
        }
        /// <summary>
        /// On each tick, decides culling and the level from a coverage percent between 0 and 1. A
        /// higher percent maps to a lower level index through level = (int)((1 - percent) * level
        /// count).
        /// </summary>
        void Update()
        {
            if (progressiveMesh)
            {
                // The countdown advances only while progressiveMesh is assigned.
                currentTimeToInterval -= Time.deltaTime;
                if (currentTimeToInterval <= 0)
                {
                    bool basicInCamera = false;
                    // Visibility is probed only for shown renderers; if none is visible to any
                    // camera, the evaluation is skipped and the current meshes stay.
                    if (!culled)
                    {
                        allBasicRenderers = gameObject.GetComponentsInChildren(typeof(Renderer));
                        foreach (Renderer x in allBasicRenderers)
                        {
                            if (x.isVisible)
                            {
                                basicInCamera = true;
                                break;
                            }
                        }
                    }

                    if (culled || basicInCamera)
                    {
                        // Stays 0 when there is no active main camera, which picks the last level,
                        // or culls if culling is enabled and cull_ratio is above 0.
                        float percent = 0;
                        if (Camera.main != null && Camera.main.gameObject != null && Camera.main.gameObject.activeInHierarchy)
                        {
                            allBasicRenderers = gameObject.GetComponentsInChildren(typeof(Renderer));
                            if (lod_strategy == 0)
                            {
                                percent = ratio_of_screen();
                            }
                            if (lod_strategy == 1)
                            {
                                percent = ratio_of_distance(disappear_distance);
                            }
                        }
                        // A percent exactly equal to cull_ratio does not cull.
                        if (!never_cull && percent < cull_ratio)
                        {
                            if (!culled)
                            {
                                allBasicRenderers = gameObject.GetComponentsInChildren(typeof(Renderer));
                                foreach (Renderer x in allBasicRenderers)
                                {
                                    x.enabled = false;
                                }
                                culled = true;
                            }
                        }
                        else
                        {
                            // Renderers are re-enabled before the level is chosen, so the object
                            // shows again as soon as percent reaches cull_ratio or above.
                            if (culled)
                            {
                                allBasicRenderers = gameObject.GetComponentsInChildren(typeof(Renderer));
                                foreach (Renderer x in allBasicRenderers)
                                {
                                    x.enabled = true;
                                }
                                culled = false;
                            }
                            // The level count is the first entry of the flat triangle array.
                            int mesh_lod_count = progressiveMesh.triangles[0];
                            {
                                // Example with 5 levels: percent 0.3 gives (int)(0.7 * 5) = 3,
                                // percent 1 gives 0, and percent 0 gives 5, which is clamped to 4
                                // below.
                                int lod = (int)((1 - percent) * mesh_lod_count);
                                if (lod > (mesh_lod_count - 1))
                                {
                                    lod = mesh_lod_count - 1;
                                }
                                // Meshes are reassigned only when the overall level changes, so
                                // per-mesh ranges are applied only at those moments.
                                if (current_lod != lod)
                                {
                                    int triangle_count = 0;
                                    int mesh_index = 0;
                                    // mesh_index walks mesh_uuids in the order get_all_meshes
                                    // filled it, filters first, and carries on into the renderer
                                    // loop.
                                    foreach (Component x in allFilters)
                                    {
                                        string uuid = mesh_uuids[mesh_index];
                                        // Position of this mesh's key in the asset's uuids. It
                                        // selects the range pair, and a mesh whose key is absent
                                        // keeps its current mesh.
                                        int mesh_count = System.Array.IndexOf(progressiveMesh.uuids, uuid);
                                        if (mesh_count != -1)
                                        {
                                            int lod1 = lod;
                                            // Clamp into [min, max]; level 3 with pair [0, 2]
                                            // becomes 2, and with pair [4, 6] becomes 4.
                                            if (lod1 < mesh_lod_range[mesh_count * 2])
                                            {
                                                lod1 = mesh_lod_range[mesh_count * 2];
                                            }
                                            if (lod1 > mesh_lod_range[mesh_count * 2 + 1])
                                            {
                                                lod1 = mesh_lod_range[mesh_count * 2 + 1];
                                            }
                                            // Levels exist only for keys that get_all_meshes
                                            // built, and lod_meshes is shared by all components on
                                            // the same asset.
                                            if (progressiveMesh.lod_meshes != null && progressiveMesh.lod_meshes.ContainsKey(uuid))
                                            {
                                                Lod_Mesh lod_mesh = progressiveMesh.lod_meshes[uuid][lod1];
                                                ((MeshFilter)x).sharedMesh = lod_mesh.mesh;
                                                // triangle_count sums index counts, not triangles,
                                                // hence the division by 3 when it is shown.
                                                triangle_count += lod_mesh.triangle_count;
                                            }
                                        }
                                        ++mesh_index;
                                    }
                                    foreach (Component x in allRenderers)
                                    {
                                        // Null entries are skipped but still advance mesh_index,
                                        // so later keys stay aligned.
                                        if (x != null)
                                        {
                                            string uuid = mesh_uuids[mesh_index];
                                            int mesh_count = System.Array.IndexOf(progressiveMesh.uuids, uuid);
                                            if (mesh_count != -1)
                                            {
                                                int lod1 = lod;
                                                if (lod1 < mesh_lod_range[mesh_count * 2])
                                                {
                                                    lod1 = mesh_lod_range[mesh_count * 2];
                                                }
                                                if (lod1 > mesh_lod_range[mesh_count * 2 + 1])
                                                {
                                                    lod1 = mesh_lod_range[mesh_count * 2 + 1];
                                                }
                                                if (progressiveMesh.lod_meshes != null && progressiveMesh.lod_meshes.ContainsKey(uuid))
                                                {
                                                    Lod_Mesh lod_mesh = progressiveMesh.lod_meshes[uuid][lod1];
                                                    ((SkinnedMeshRenderer)x).sharedMesh = lod_mesh.mesh;
                                                    triangle_count += lod_mesh.triangle_count;
                                                }
                                            }
                                        }
                                        ++mesh_index;
                                    }
                                    // The label shows the overall level, before any per-mesh
                                    // clamping.
                                    if (lodHint)
                                    {
                                        lodHint.text = "Level Of Detail: " + lod.ToString();
                                    }
                                    if (triangleHint)
                                    {
                                        triangleHint.text = "Triangle Count: " + (triangle_count / 3).ToString();
                                    }
                                    current_lod = lod;
                                }
                            }
                        }
                    }
                    if (fpsHint)
                    {
                        // Frames per second from Unity's smoothed frame time, rounded; a smoothed
                        // time of 0.02 s gives 50.
                        int fps = Mathf.RoundToInt(1 / Time.smoothDeltaTime);
                        fpsHint.text = "FPS: " + fps.ToString();
                    }
                    // currentTimeToInterval is at most 0 here and holds the overshoot; it is
                    // scaled by a random factor from 0.5 to 1.5 and added to updateInterval.
                    // Example: interval 0.25, overshoot -0.02 and Random.value 0.5 give 0.25 -
                    // 0.02 = 0.23. The jitter spreads the ticks of many instances over different
                    // frames.
                    currentTimeToInterval = updateInterval + (Random.value + 0.5f) * currentTimeToInterval;
                }
            }
        }
        /// <summary>
        /// Returns the triangle count of one mesh at one level, summed over all its materials, by
        /// walking the flat array. The array holds the level count, then per level a mesh count,
        /// per mesh a material count, and per material an index count followed by that many
        /// indices. mesh_count0 is the mesh's position within the level, and the result is 0 when
        /// no block matches.
        /// </summary>
        public int get_triangles_count_from_progressive_mesh(int lod0, int mesh_count0)
        {
            int triangle_count = 0;
            int index = 0;
            int lod_name_count = progressiveMesh.triangles[index++];
            for(int lod = 0;lod < lod_name_count;++lod)
            {
                int mesh_count = progressiveMesh.triangles[index++];
                for (int mesh_index = 0;mesh_index < mesh_count;++mesh_index)
                {
                    int material_count = progressiveMesh.triangles[index++];
                    for(int material_index = 0; material_index < material_count;++material_index)
                    {
                        int itemCount = progressiveMesh.triangles[index++];
                        if (lod == lod0 && mesh_index == mesh_count0)
                        {
                            triangle_count += itemCount;
                        }
                        // Skip this block's indices to reach the next count.
                        index += itemCount;
                    }
                }
            }
            return triangle_count / 3;
        }
        /// <summary>
        /// Uses the same walk to return a copy of the index list for one level, mesh and material,
        /// or null when no such block exists.
        /// </summary>
        int[] get_triangles_from_progressive_mesh(int lod0,int mesh_count0,int mat0)
        {
            int index = 0;
            int lod_name_count = progressiveMesh.triangles[index++];
            for(int lod = 0;lod < lod_name_count;++lod)
            {
                int mesh_count = progressiveMesh.triangles[index++];
                for (int mesh_index = 0;mesh_index < mesh_count;++mesh_index)
                {
                    int material_count = progressiveMesh.triangles[index++];
                    for(int material = 0;material < material_count;++material)
                    {
                        int itemCount = progressiveMesh.triangles[index++];
                        if (lod == lod0 && mesh_index == mesh_count0 && material == mat0)
                        {
                            int[] triangles = new int[itemCount];
                            System.Array.Copy(progressiveMesh.triangles,index,triangles,0,itemCount);
                            return triangles;
                        }
                        index += itemCount;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Replaces each submesh's indices with the stored indices for the given level, treating
        /// submesh z as material z. The key's position in uuids is the mesh number inside the flat
        /// array, and a key absent from uuids leaves the mesh unchanged.
        /// </summary>
        void set_triangles(Mesh mesh,string uuid,int lod)
        {
            int mesh_count = System.Array.IndexOf(progressiveMesh.uuids,uuid);
            if (mesh_count != -1)
            {
                for (int z = 0; z < mesh.subMeshCount; ++z)
                {
                    int[] triangles = get_triangles_from_progressive_mesh(lod,mesh_count, z);
                    mesh.SetTriangles(triangles, z);
                }
            }
        }
        /// <summary>
        /// Copies every blend shape frame's weight, plus its vertex, normal and tangent deltas,
        /// into a BlendWeightData; each delta array has one entry per vertex. A mesh without blend
        /// shapes gets a struct whose arrays are all null.
        /// </summary>
        BlendWeightData get_blend_weight_data(Mesh mesh)
        {
            if (mesh.blendShapeCount == 0)
            {
                return new BlendWeightData();
            }
            BlendWeightData data = new BlendWeightData();
            data.names = new string[mesh.blendShapeCount];
            data.weights = new float[mesh.blendShapeCount][];
            data.deltaVerts = new Vector3[mesh.blendShapeCount][][];
            data.deltaNormals = new Vector3[mesh.blendShapeCount][][];
            data.deltaTangents = new Vector3[mesh.blendShapeCount][][];
            for (int index0 = 0; index0 < mesh.blendShapeCount; ++index0)
            {
                data.names[index0] = mesh.GetBlendShapeName(index0);
                data.weights[index0] = new float[mesh.GetBlendShapeFrameCount(index0)];
                data.deltaVerts[index0] = new Vector3[mesh.GetBlendShapeFrameCount(index0)][];
                data.deltaNormals[index0] = new Vector3[mesh.GetBlendShapeFrameCount(index0)][];
                data.deltaTangents[index0] = new Vector3[mesh.GetBlendShapeFrameCount(index0)][];
                for (int index1 = 0; index1 < mesh.GetBlendShapeFrameCount(index0); ++index1)
                {
                    data.deltaVerts[index0][index1] = new Vector3[mesh.vertexCount];
                    data.deltaNormals[index0][index1] = new Vector3[mesh.vertexCount];
                    data.deltaTangents[index0][index1] = new Vector3[mesh.vertexCount];
                    data.weights[index0][index1] = mesh.GetBlendShapeFrameWeight(index0, index1);
                    mesh.GetBlendShapeFrameVertices(index0, index1, data.deltaVerts[index0][index1], data.deltaNormals[index0][index1], data.deltaTangents[index0][index1]);
                }
            }
            return data;
        }

        /// <summary>
        /// Builds the key that matches scene meshes to the asset from the name, the vertex count,
        /// the submesh count and each submesh's index count, joined with underscores. A mesh named
        /// Body with 1200 vertices and submeshes of 3000 and 600 indices gives
        /// Body_1200_2_3000_600. Meshes that agree on all of these share one key and so one set of
        /// built levels.
        /// </summary>
        private string get_uuid_from_mesh(Mesh mesh)
        {
            string uuid = mesh.name + "_" + mesh.vertexCount.ToString() + "_" + mesh.subMeshCount.ToString();
            for(int z = 0;z < mesh.subMeshCount;++z)
            {
                uuid += "_" + mesh.GetIndexCount(z).ToString();
            }
            return uuid;
        }
        /// <summary>
        /// Gives every mesh the full range [0, level count - 1]. The mesh count is read from index
        /// 1, which is the mesh count of the first level in the flat array.
        /// </summary>
        void create_default_mesh_lod_range()
        {
            int mesh_lod_count = progressiveMesh.triangles[0];
            int meshCount = progressiveMesh.triangles[1];
            mesh_lod_range = new int[meshCount * 2];
            for (int z = 0; z < meshCount; ++z)
            {
                mesh_lod_range[z * 2] = 0;
                mesh_lod_range[z * 2 + 1] = mesh_lod_count - 1;
            }
        }

        /// <summary>
        /// Records each component's key and original mesh. For each key listed in
        /// progressiveMesh.uuids but not yet in lod_meshes, it makes one copy of the original mesh
        /// per level and gives each copy that level's triangles. Because lod_meshes lives on the
        /// asset, a second component with the same asset reuses the copies instead of building
        /// them. It ends by registering this component as a user of the asset.
        /// </summary>
        void get_all_meshes()
        {
            if (!working)
            {
                int mesh_lod_count = progressiveMesh.triangles[0];
                if (mesh_lod_range == null || mesh_lod_range.Length == 0)
                {
                    create_default_mesh_lod_range();
                }
                // clean_all nulls both arrays together, so re-enabling gathers the components
                // afresh.
                if (allFilters == null && allRenderers == null)
                {
                    allFilters = gameObject.GetComponentsInChildren(typeof(MeshFilter));
                    allRenderers = gameObject.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
                }
                int count = allFilters.Length + allRenderers.Length;
                if (count > 0)
                {
                    // shared_meshes keeps the original meshes that clean_all restores.
                    shared_meshes = new Mesh[count];
                    mesh_uuids = new string[count];
                    int mesh_index = 0;
                    foreach (Component x in allFilters)
                    {
                        string uuid = get_uuid_from_mesh(((MeshFilter)x).sharedMesh);
                        mesh_uuids[mesh_index] = uuid;
                        shared_meshes[mesh_index] = ((MeshFilter)x).sharedMesh;
                        if (progressiveMesh.lod_meshes == null)
                        {
                            progressiveMesh.lod_meshes = new Dictionary<string, Lod_Mesh[]>();
                        }
                        if (!progressiveMesh.lod_meshes.ContainsKey(uuid) && System.Array.IndexOf(progressiveMesh.uuids,uuid) != -1)
                        {
                            // Each level is a full copy of the original mesh, so vertex data is
                            // duplicated per level and only the triangle lists differ.
                            Lod_Mesh[] lod_meshes0 = new Lod_Mesh[mesh_lod_count];
                            for (int lod = 0; lod < mesh_lod_count; ++lod)
                            {
                                lod_meshes0[lod] = new Lod_Mesh();
                                lod_meshes0[lod].mesh = GameObject.Instantiate(((MeshFilter)x).sharedMesh);
                                set_triangles(lod_meshes0[lod].mesh,uuid, lod);
                                if (optimize_on_the_fly)
                                {
                                    lod_meshes0[lod].mesh.Optimize();
                                }
                                // Stores the index count, which is three times the triangle count.
                                lod_meshes0[lod].triangle_count = lod_meshes0[lod].mesh.triangles.Length;
                            }
                            progressiveMesh.lod_meshes.Add(uuid, lod_meshes0);
                        }
                        mesh_index++;
                    }
                    foreach (Component x in allRenderers)
                    {
                        string uuid = get_uuid_from_mesh(((SkinnedMeshRenderer)x).sharedMesh);
                        mesh_uuids[mesh_index] = uuid;
                        shared_meshes[mesh_index] = ((SkinnedMeshRenderer)x).sharedMesh;
                        if (progressiveMesh.lod_meshes == null)
                        {
                            progressiveMesh.lod_meshes = new Dictionary<string, Lod_Mesh[]>();
                        }
                        if (!progressiveMesh.lod_meshes.ContainsKey(uuid) && System.Array.IndexOf(progressiveMesh.uuids, uuid) != -1)
                        {
                            Lod_Mesh[] lod_meshes0 = new Lod_Mesh[mesh_lod_count];
                            for (int lod = 0; lod < mesh_lod_count; ++lod)
                            {
                                lod_meshes0[lod] = new Lod_Mesh();
                                lod_meshes0[lod].mesh = GameObject.Instantiate(((SkinnedMeshRenderer)x).sharedMesh);
                                set_triangles(lod_meshes0[lod].mesh, uuid, lod);
                                if (optimize_on_the_fly)
                                {
                                    lod_meshes0[lod].mesh.Optimize();
                                }
                                lod_meshes0[lod].triangle_count = lod_meshes0[lod].mesh.triangles.Length;
                            }
                            progressiveMesh.lod_meshes.Add(uuid, lod_meshes0);
                        }
                        mesh_index++;
                    }
                }
                allBasicRenderers = gameObject.GetComponentsInChildren(typeof(Renderer));
                // A random first delay between 0 and updateInterval, so instances enabled in the
                // same frame do not all tick together.
                currentTimeToInterval = Random.value * updateInterval;
                current_lod = -1;
                // Increments this asset's user count; clean_all decrements it.
                lodUsers[progressiveMesh] = (lodUsers.TryGetValue(progressiveMesh, out int users) ? users : 0) + 1;
                working = true;
            }
        }
        /// <summary>
        /// Restores the field defaults. With mesh_lod_range null, the next get_all_meshes builds
        /// default full ranges, and levels that are already built are not rebuilt.
        /// </summary>
        public void reset_all_parameters()
        {
            optimize_on_the_fly = true;
            mesh_lod_range = null;
            never_cull = true;
            lod_strategy = 0;
            cull_ratio = 0.1f;
            disappear_distance = 50.0f;
            updateInterval = 0.25f;
        }
        /// <summary>
        /// Reverses get_all_meshes: it restores the recorded original meshes in the same
        /// filters-then-renderers order, drops the component arrays and releases this component's
        /// use of the asset. Any exception is logged with the object's name and leaves working
        /// true.
        /// </summary>
        void clean_all()
        {
            if (working)
            {
                try
                {
                    if (allFilters.Length + allRenderers.Length > 0)
                    {
                        int index = 0;
                        foreach (Component x in allFilters)
                        {
                            ((MeshFilter)x).sharedMesh = shared_meshes[index];
                            index++;
                        }
                        foreach (Component x in allRenderers)
                        {
                            ((SkinnedMeshRenderer)x).sharedMesh = shared_meshes[index];
                            index++;
                        }
                    }
                    shared_meshes = null;
                    allBasicRenderers = null;
                    allFilters = null;
                    allRenderers = null;
                    // The last user to disable destroys and clears the built levels, so the next
                    // enable rebuilds them from the original meshes.
                    lodUsers[progressiveMesh]--;
                    // Destroy defers the release of each copy until the end of the current frame.
                    if (lodUsers[progressiveMesh] <= 0 && progressiveMesh.lod_meshes != null)
                    {
                        foreach (Lod_Mesh[] lod_meshes0 in progressiveMesh.lod_meshes.Values)
                        {
                            foreach (Lod_Mesh lod_mesh in lod_meshes0)
                            {
                                if (lod_mesh != null && lod_mesh.mesh != null)
                                {
                                    Destroy(lod_mesh.mesh);
                                }
                            }
                        }
                        progressiveMesh.lod_meshes = null;
                    }
                    working = false;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("Error " + gameObject.name + ", " + ex.ToString());
                }
            }
        }
        
        /// <summary>
        /// Repeats the enable setup so that a component disabled and enabled again rebuilds its
        /// state; on the first enable, Awake has already run and working makes this call do
        /// nothing.
        /// </summary>
        private void OnEnable()
        {
            Awake();
            Start();
        }
        private void OnDisable()
        {
            clean_all();
        }
        /// <summary>
        /// When OnDestroy follows OnDisable, working is already false, so the asset's user count is
        /// released only once.
        /// </summary>
        private void OnDestroy()
        {
            clean_all();
        }
    }
}
