// Stand-in for MantisLOD's progressive mesh data (mesh level-of-detail asset): plain data.
using System.Collections.Generic;
using UnityEngine;

namespace MantisLODEditor
{
    public class Lod_Mesh
    {
        public Mesh mesh;
        public int triangle_count;
    }

    public class ProgressiveMesh : ScriptableObject
    {
        public int[] triangles;
        public string[] uuids;
        public Dictionary<string, Lod_Mesh[]> lod_meshes;
    }
}
