/*
 * Activate builds an overlay container with a half-transparent black backdrop and 40 horizontal
 * and 40 vertical thin lines, 100 units apart. Each line carries a label giving its offset from
 * the top-left. Deactivate destroys the container. active mirrors which of the two ran last.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LUI;
public class UI_UIGrid : MonoBehaviour
{
    public static UI_UIGrid instance;
    public bool active;
    public LUIRect container;
    void Awake()
    {
        instance = this;
    }

    public void Activate()
    {
        this.active = true;
        LUI_Core.instance.Setup();

        container = LUI_Core.instance.AddEmptyContainer("Grid");

        LUI_Image bg = LUI_Core.instance.AddImage("White", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, container);
        // SetStretch(0, 1, 0, 1) spans the backdrop across the container, so it covers the whole
        // grid area.
        bg.SetStretch(0, 1, 0, 1);
        bg.SetImageColor(Color.black);
        bg.SetImageAlpha(0.5f);
        float x = 0;
        float y = 0;

        for (int i = 0; i < 40; i++)
        {
            // Row i sits at y = -i*100, so its labels read 0, 100 and so on to 3900 going down.
            // Each row line is stretched across the width.
            LUI.LUI_Image grid = LUI.LUI_Core.instance.AddImage("White", Position.topLeft, Position.topLeft, new Vector2(0, 0 - i * 100), new Vector2(1, 2), container);
            grid.SetHorizontalStretch(0, 1);


            LUI.LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(x, y - i * 100), new Vector2(50, 20), container, ((i * 100).ToString()));
        }

        for (int i = 0; i < 40; i++)
        {
            // Column i sits at x = i*100 and is stretched over the height. Its label uses font
            // size 30, unlike the row labels.
            LUI.LUI_Image grid = LUI.LUI_Core.instance.AddImage("White", Position.topLeft, Position.topLeft, new Vector2(i * 100, 0), new Vector2(2, 1), container);
            grid.SetVerticalStretch(0, 1);

            LUI.LUI_Core.AddText(30, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(i * 100, 0), new Vector2(50, 20), container, ((i * 100).ToString()));
        }
    }


    public void Deactivate()
    {
        this.active = false;
        // The null check means calling Deactivate before any Activate only clears active.
        if (container != null)
        {
            container.Destroy();
        }
    }

    void Update()
    {

    }
}
