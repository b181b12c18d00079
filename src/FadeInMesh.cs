/*
 * Runs a one-time fade-in. Awake converts each matching material on child renderers to
 * alpha-blended Standard at alpha 0. Update raises one shared alpha until the switched materials
 * go back to the opaque shader, and then the component disables itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades meshes whose materials use the "Jalvetra/Standard" shader. They are switched to transparent
/// Standard, alpha is raised to 1, and then the opaque shader is restored.
/// </summary>
public class FadeInMesh : MonoBehaviour
{
    List<Renderer> rends = new List<Renderer>();
    private List<Renderer> checkingRends = new List<Renderer>();
    private List<Material> switchedMats = new List<Material>();
    public List<Saved> saveds = new List<Saved>();
    public bool active;
    /// <summary>
    /// One alpha is shared by every faded material and starts at the float default of 0, so all of
    /// them begin invisible and finish in the same frame.
    /// </summary>
    float alpha;

    void Awake()
    {
        rends.AddRange(GetComponentsInChildren<Renderer>());

        foreach(Renderer r in rends)
        {
            foreach(Material m in r.materials)
            {
                if(m.shader.name == "Jalvetra/Standard")
                {
                    checkingRends.Add(r);
                    switchedMats.Add(m);
                    m.shader = Shader.Find("Standard");
                    // Marks that at least one material was switched; if none was, Update disables
                    // the component on its first frame.
                    active = true;

                    // The blend modes, depth writes, keywords and render queue are set by hand,
                    // because changing _Mode from script does not apply the Standard shader's
                    // transparent settings by itself.
                    m.SetFloat("_Mode", 2);
                    m.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    m.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    m.SetInt("_ZWrite", 0);
                    m.DisableKeyword("_ALPHATEST_ON");
                    m.EnableKeyword("_ALPHABLEND_ON");
                    m.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                    m.renderQueue = 3000;

                    m.color = new Color(m.color.r, m.color.g, m.color.b, alpha);
                }
            }
        }
    }

    void Update()
    {
        if(active)
        {
            // Alpha rises by 0.5 per second, so the fade from 0 takes 2 seconds and passes the
            // 0.99 threshold after about 1.98 seconds.
            alpha = Mathf.MoveTowards(alpha, 1f, 0.5f * Time.deltaTime);

            foreach(Renderer r in checkingRends)
            {
                // Renderers destroyed during the fade are skipped.
                if(r != null)
                {
                    foreach(Material m in r.materials)
                    {
                        // Standard materials on the same renderers have their alpha driven too;
                        // only materials switched in Awake get the opaque Jalvetra shader back.
                        if(m.shader.name == "Standard" && m.HasProperty("_Color"))
                        {
                            m.color = new Color(m.color.r, m.color.g, m.color.b, alpha);

                            // All switched materials share one alpha and cross the threshold in
                            // the same pass. Disabling the component does not stop the current
                            // loop, so the rest are restored before Update returns.
                            if(m.color.a >= 0.99f && switchedMats.Contains(m))
                            {
                                m.shader = Shader.Find("Jalvetra/Standard");
                                m.SetFloat("_Mode", 0);
                                m.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                                m.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                                m.SetInt("_ZWrite", 1);
                                m.DisableKeyword("_ALPHATEST_ON");
                                m.DisableKeyword("_ALPHABLEND_ON");
                                m.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                                m.renderQueue = 2000;
                                
                                m.color = new Color(m.color.r, m.color.g, m.color.b, 1f);

                                this.enabled = false;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            this.enabled = false;
        }
    }

    public class Saved
    {
        public Material m;
    }
}
