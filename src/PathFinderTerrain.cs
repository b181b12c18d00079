/*
 * Unless dontDisableOnStart is set, Awake hides the object's renderer and, for non-walkable
 * objects, removes any tilt by keeping only the Y rotation.
 */
using UnityEngine;

public class PathFinderTerrain : MonoBehaviour {
    [Header("Disables renderer and sets scale for blockers")]
    public bool walkable = true;

    public bool dontDisableOnStart;

    public int relevance;

    public bool water;

    void Awake()
    {
        if (!dontDisableOnStart)
        {
            if (GetComponent<Renderer>() != null)
            {
                GetComponent<Renderer>().enabled = false;
            }

            if (!walkable)
            {
                // Zeroing the X and Z angles keeps the blocker upright and preserves only its
                // heading.
                transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
            }
        }
    }

}
