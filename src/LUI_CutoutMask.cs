using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using LUI;

public class LUI_CutoutMask : Image
{
    Material cutoutMaterial;
    Material cutoutBase;

    public override Material materialForRendering
    {
        get
        {
            // A copy is built once for each base material, so the stencil change never touches the
            // shared base material.
            Material baseMaterial = base.materialForRendering;
            if (cutoutMaterial == null || cutoutBase != baseMaterial)
            {
                if (cutoutMaterial != null) { Destroy(cutoutMaterial); }
                cutoutBase = baseMaterial;
                cutoutMaterial = new Material(cutoutBase);
                // NotEqual stencil test draws this image only outside the mask, cutting a hole.
                cutoutMaterial.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            }
            return cutoutMaterial;
        }
    }
}
