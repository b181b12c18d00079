/*
 * Shows a multi-line text tooltip next to the cursor for a hovered image. The input is split on
 * '|' into bulleted lines, and the background widens to the widest line and grows with each line's
 * height. Update keeps the tooltip following the cursor and clamped to the screen. This continues
 * only while the target image is active, enabled and has a sprite; otherwise the tooltip removes
 * itself.
 */
using UnityEngine;

public class UI_TextToolTips : MonoBehaviour
{
    public static UI_TextToolTips instance;
    LUI.LUIRect container;

    LUI.LUI_Image image_bg;
    bool lateStart;

    public bool active = false;
    public LUI.LUI_Image hoveringTargetImage;
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {

        LUI.LUI_Core.instance.Setup();

    }
    public void Tooltip(object[] vars)
    {
        // vars[0] is the text and vars[1] is the hovered image.
        Tooltip((string)vars[0], (LUI.LUI_Image)vars[1]);

    }
    public void Tooltip(string textsstring, LUI.LUI_Image img)
    {
        string[] texts = textsstring.Split('|');

        hoveringTargetImage = img;

        active = true;
        if (container != null)
        {
            container.Destroy();
        }

        // Any earlier tooltip container is destroyed and replaced.
        container = LUI.LUI_Core.instance.AddEmptyContainer("ItemTooltips");
        container.BringToFront();
        float width = 400;

        image_bg = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.topLeft, LUI.Position.topLeft, Vector2.zero, new Vector2(width, 600), container.GetParentTransform());

        int fontsize = 25;

        float offset = 0;

        foreach (string text in texts)
        {
            LUI.LUI_Core.instance.AddImage("TextToolTip/Bullet", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, -15 - offset), new Vector3(10, 10), image_bg);

            LUI.LUI_Text proptext = LUI.LUI_Core.AddText(16, TextAnchor.UpperCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(25, -10 - offset), new Vector2(width - 20, fontsize * 5), image_bg.GetParentTransform(), text + "");
            proptext.SetSizeToPreferred();
            // The width starts at 400 and only grows, to the widest preferred line width.
            if (width < proptext.GetSize().x)
            {
                width = proptext.GetSize().x;
            }

            // Lines stack downward by their preferred heights plus a 10 px gap.
            offset += proptext.GetPreferredHeight() + 10;

        }

        // Two lines of preferred height 20 give an offset of 60, so the background becomes 430 by
        // 70.
        image_bg.SetSize(width + 30, offset + 10);
    }

    public void Deactivate(object[] vars)
    {
        Deactivate();
    }
    public void Deactivate()
    {
        // Only the background is destroyed here. The container goes on the next Tooltip call.
        if (image_bg != null)
        {
            image_bg.Destroy();
        }
        active = false;
    }

    void Update()
    {
        if (!lateStart)
        {
            lateStart = true;
            
        }
        if (active)
        {
            if (hoveringTargetImage != null && hoveringTargetImage.IsActive() && hoveringTargetImage.image.enabled && hoveringTargetImage.image.sprite != null)
            {
                image_bg.FollowCursor(new Vector2(25, 0));
                image_bg.ClampRectToScreen();
                image_bg.SetAnchor(LUI.Position.topLeft);
                container.BringToFront();
            }
            else
            {
                Deactivate();
            }
        }
    }
}
