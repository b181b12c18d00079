using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using LUI;

public class LUI_CutoutMask : Image
{
    public override Material materialForRendering
    {
        get
        {
            // A new material is built on every read so the stencil change never touches the shared
            // base material.
            Material material = new Material(base.materialForRendering);
            // NotEqual stencil test draws this image only outside the mask, cutting a hole.
            material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return material;
        }
    }
}
