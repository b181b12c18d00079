/*
 * Draws this box as editor gizmos when the PlayerPrefs flag CBGizmosTriggerBoxes is 1: a
 * translucent white filled and wire cube at all times, plus a green wire outline when selected.
 * The gizmo matrix places the box at center in the object's space, using its rotation and lossy
 * scale.
 */
using UnityEngine;

public class TriggerBox : MonoBehaviour
{
    void Start()
    {

    }

    /// <summary>
    /// The defaults give a unit cube at the object's origin. The fields are protected, so derived
    /// types can set them.
    /// </summary>
    protected Vector3 halfExtents = Vector3.one;
    protected Vector3 center = Vector3.zero;

    void OnDrawGizmos()
    {
        if (PlayerPrefs.GetInt("CBGizmosTriggerBoxes") == 1)
        {
            Gizmos.matrix = Matrix4x4.TRS(transform.TransformPoint(center), transform.rotation, transform.lossyScale);
            Gizmos.color = new Color(1, 1, 1, 0.25f);
            Gizmos.DrawCube(Vector3.zero, halfExtents);
            Gizmos.color = new Color(1f, 1f, 1f, 0.25f);
            Gizmos.DrawWireCube(Vector3.zero, halfExtents);
        }
    }

    void OnDrawGizmosSelected()
    {
        if (PlayerPrefs.GetInt("CBGizmosTriggerBoxes") == 1)
        {
            Gizmos.matrix = Matrix4x4.TRS(transform.TransformPoint(center), transform.rotation, transform.lossyScale);
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(Vector3.zero, halfExtents);
        }
    }

    void Update()
    {

    }
}
