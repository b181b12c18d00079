/*
 * Builds a letterbox overlay of two black bands, each covering 15% of the screen height at
 * opposite ends, and hides it at the start. Activate and Deactivate show and hide only the band
 * container.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LUI;

public class UI_Cinematics : MonoBehaviour
{
    public static UI_Cinematics instance;
    private LUIRect container;
    /// <summary>
    /// Guards Start so the bands are built only once.
    /// </summary>
    private bool setup = false;

    public LUIRect container_blackFrame;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (setup)
        {
            return;
        }
        setup = true;

        LUI_Core.instance.Setup();
        container = LUI_Core.instance.AddEmptyContainer("CinematicsUI");

        container_blackFrame = LUI_Core.instance.AddEmptyContainer("Cinematics/BlackFrame", container);
        LUI_Image topBlack = LUI_Core.instance.AddImage("Common/simpleblack", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, container_blackFrame.GetParentTransform());
        topBlack.SetHorizontalStretch(0, 1);
        // The vertical anchors 0 to 0.15 give this band 15% of the parent's height; the second
        // band takes 0.85 to 1.
        topBlack.SetVerticalStretch(0, 0.15f);

        LUI_Image bottomBlack = LUI_Core.instance.AddImage("Common/simpleblack", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, container_blackFrame.GetParentTransform());
        bottomBlack.SetHorizontalStretch(0, 1);
        bottomBlack.SetVerticalStretch(0.85f, 1);
        container_blackFrame.SetActive(false);
    }

    public void Activate()
    {
        container_blackFrame.SetActive(true);
    }

    public void Deactivate()
    {
        container_blackFrame.SetActive(false);
    }
}
