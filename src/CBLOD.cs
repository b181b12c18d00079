/*
 * Every 0.2 seconds, compares this object's distance to the shared static camera and switches
 * shadow casting and visibility for the child renderers found at Start. A distance of -1 turns
 * that check off.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CBLOD : MonoBehaviour
{
    public int renderDistance = 50;
    public int shadowDistance = 30;
    public static Transform cam;

    Renderer[] renderers;

    void Start()
    {
        renderers = GetComponentsInChildren<Renderer>();

        InvokeRepeating("Check", 0f, 0.2f);
    }

    /// <summary>
    /// Nothing happens until other code sets cam. Distance is measured from this root, so all
    /// children switch together; with the defaults at 40 units, renderers stay on but shadows turn
    /// off.
    /// </summary>
    void Check()
    {
        if (cam == null)
            return;

        foreach (Renderer r in renderers)
        {
            if (r != null)
            {
                float d = Vector3.Distance(transform.position, cam.transform.position);

                if (shadowDistance != -1)
                {
                    if (d < shadowDistance)
                        r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                    else
                        r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }

                if (renderDistance != -1)
                {
                    if (d < renderDistance)
                        r.enabled = true;
                    else
                        r.enabled = false;
                }
            }
        }
    }
}
