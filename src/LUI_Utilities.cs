/*
 * Static layout and visibility helpers for LUI elements. The FillRects methods split a given area
 * into equal slices and lay the given buttons or rects down or across it, reparenting each to the
 * area's parent transform. The camera check tests a world point against the viewport of the main
 * camera held by CBUI.
 */
using LUI;
using System.Collections.Generic;
using UnityEngine;

public class LUI_Utilities : MonoBehaviour
{
    void Start()
    {
        
    }

    public static bool WorldPositionIsInCameraView(Vector3 pos)
    {
        // Viewport coordinates run 0 to 1 across the view and z is the depth in front of the
        // camera, so a point behind the camera is rejected even when its x and y fall inside the
        // square.
        Vector3 screenPoint = CBUI.instance.mainCamera.WorldToViewportPoint(pos);

        if(screenPoint.x <= 1 && screenPoint.x >= 0 && screenPoint.y <= 1 && screenPoint.y >= 0 && screenPoint.z > 0)
        {
            return true;
        }
        return false;
    }

    void Update()
    {
        
    }


    public static void FillRectsVertically(List<LUI_Button> buttons, LUIRect availableSpace)
    {
        // The buttons are copied into a List<object> because a List<LUI_Button> cannot be passed
        // where a List<object> is expected.
        List<object> objects = new List<object>();
        foreach(LUI_Button b in buttons)
        {
            objects.Add(b);
        }
        FillRectsVertically(objects, availableSpace);
    }

    public static void FillRectsVertically(List<object> rects, LUIRect availableSpace)
    {
        // Each element gets the full width and 1/n of the height, stacked downward: an area of 200
        // by 300 with 3 rects gives 200 by 100 rects at y offsets 0, -100 and -200.
        Vector2 size = new Vector2(availableSpace.GetSize().x, availableSpace.GetSize().y / rects.Count);
        float nYOffset = 0;
        foreach (var rect in rects)
        {
            if (rect is LUI_Button)
            {
                LUI_Button b = (LUI_Button)rect;
                b.SetParent(availableSpace.GetParentTransform());
                b.SetSize(size);
                b.SetPosition(0, nYOffset);
                nYOffset -= size.y;
            }
            else
            {
                // Anything that is not an LUI_Button is cast to LUIRect, so an element of any
                // other type throws InvalidCastException.
                LUIRect r = (LUIRect)rect;
                r.SetParent(availableSpace.GetParentTransform());
                r.SetSize(size);
                r.SetPosition(0, nYOffset);
                nYOffset -= size.y;
            }
        }
    }

    internal static void FillRectsHorizontally(List<object> rects, LUIRect availableSpace)
    {
        FillRectsHorizontally(rects, availableSpace, 0);
    }

    internal static void FillRectsHorizontally(List<object> rects, LUIRect availableSpace, int maxHeight)
    {
        // Width is split evenly. A maxHeight of 0 means the full height, otherwise the height is
        // capped at it, so a 300-high area with maxHeight 40 yields rects 40 high.
        Vector2 size = new Vector2(availableSpace.GetSize().x / rects.Count, maxHeight == 0 ? availableSpace.GetSize().y : Mathf.Clamp(availableSpace.GetSize().y, 0, maxHeight));
        float nXOffset = 0;
        foreach (var rect in rects)
        {
            if (rect is LUI_Button)
            {
                LUI_Button b = (LUI_Button)rect;
                b.SetParent(availableSpace.GetParentTransform());
                b.SetSize(size);
                b.SetPosition(nXOffset, 0);
                nXOffset += size.x;
            }
            else
            {
                LUIRect r = (LUIRect)rect;
                r.SetParent(availableSpace.GetParentTransform());
                r.SetSize(size);
                r.SetPosition(nXOffset, 0);
                nXOffset += size.x;
            }
        }
    }
}
