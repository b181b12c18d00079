/*
 * Holds inspector settings for a marker: a mesh toggle, the mesh, a color and box extents.
 */
using UnityEngine;

public class PositionMarker : MonoBehaviour
{
    public bool drawMesh;
    protected Vector3 halfExtents = Vector3.one;
    protected Vector3 center = Vector3.zero;

    public Mesh mesh;
    public Color color = Color.green;
}
