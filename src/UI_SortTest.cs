/*
 * Exercises LUI depth sorting. Start sets up LUI, stacks a background and two item icons on the
 * same 50 by 50 rect, and adds three buttons. Each button assigns depths to the three images and
 * then calls SortChildren on their shared container.
 */
using UnityEngine;
using LUI;

public class UI_SortTest : MonoBehaviour
{
    public static UI_SortTest instance;

    LUIRect container;
    LUI_Image bg;

    LUI_Image coins;
    LUI_Image map;
    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Setup runs before any Add call in this component.
        LUI_Core.instance.Setup();
        container = LUI_Core.instance.AddEmptyContainer("SortTest");

        bg = LUI_Core.instance.AddImage(12, LUI.Position.center, LUI.Position.center, new Vector2(0, -100), new Vector2(50, 50), container);
        coins = LUI_Core.instance.AddImage("ItemIcons/131", LUI.Position.center, LUI.Position.center, new Vector2(0, -100), new Vector2(50, 50), container);
        map = LUI_Core.instance.AddImage("ItemIcons/375", LUI.Position.center, LUI.Position.center, new Vector2(0, -100), new Vector2(50, 50), container);

        LUI_Core.instance.AddButton("coins on top", LUI.Position.center, LUI.Position.center, new Vector2(-100, 0), new Vector2(50, 30), coinsontop, null, container);
        LUI_Core.instance.AddButton("map", LUI.Position.center, LUI.Position.center, new Vector2(100, 0), new Vector2(50, 30), Sort2, null, container);
        LUI_Core.instance.AddButton("bgfront", LUI.Position.center, LUI.Position.center, new Vector2(0, 0), new Vector2(50, 30), Sort3, null, container);
    }

    /// <summary>
    /// Depths are 1 for the background, 0 for the map and -1 for the coins.
    /// </summary>
    void coinsontop(object[] vars)
    {
        bg.SetDepth(1);
        map.SetDepth(0);
        coins.SetDepth(-1);
        container.SortChildren();
    }

    /// <summary>
    /// Swaps map and coins relative to coinsontop: map -1, coins 0.
    /// </summary>
    void Sort2(object[] vars)
    {
        bg.SetDepth(1);
        map.SetDepth(-1);
        coins.SetDepth(0);
        container.SortChildren();
    }

    /// <summary>
    /// Map and coins share depth 1, so their order relative to each other is left to SortChildren.
    /// </summary>
    void Sort3(object[] vars)
    {
        bg.SetDepth(0);
        map.SetDepth(1);
        coins.SetDepth(1);
        container.SortChildren();

    }
}
