/*
 * Snaps this object's BoxCollider center onto a tile center and zeroes its rotation. At play time
 * this runs once, after a random 0.25–0.75 second delay, and then the component disables itself.
 * Example: x 3.2 becomes ceil 4 minus 0.5, giving 3.5. Setting the static drawBlockers flag makes
 * the enabled component's Update re-snap every frame.
 */
using UnityEngine;
using System;

public class TileBlocker : MonoBehaviour
{
    public static bool drawBlockers;
    public static bool drawPivotPoints;
    public bool overrideColor;
    public Color colorOverride;
    BoxCollider c;
    MeshRenderer rend;

    void Start()
    {
        Invoke("DelayedStart", JalvetraRuntimeUtils.Random(0.25f, 0.75f));
    }

    void DelayedStart()
    {
        if (Application.isPlaying)
        {
            // When the world x or z scale falls outside 0.99–1.01, the object is moved to the
            // scene root.
            if (transform.lossyScale.x > 1.01f|| transform.lossyScale.x < 0.99f|| transform.lossyScale.z > 1.01f|| transform.lossyScale.z < 0.99f)
            {
                transform.parent = null;
            }
            if (c == null)
            {
                c = GetComponent<BoxCollider>();
            }
            c.center = new Vector3(Mathf.CeilToInt(transform.position.x) - 0.5f, transform.position.y, Mathf.CeilToInt(transform.position.z) - 0.5f) - this.transform.position;
            transform.rotation = Quaternion.Euler(0, 0, 0);
            this.enabled = false;
        }
    }

    void Update()
    {
        if (drawBlockers)
        {
            if (c == null)
            {
                c = GetComponent<BoxCollider>();
            }
            c.center = new Vector3(Mathf.CeilToInt(transform.position.x) - 0.5f, transform.position.y, Mathf.CeilToInt(transform.position.z) - 0.5f) - this.transform.position;
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }
}
