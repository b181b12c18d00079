/*
 * Shows a window of unlocked portal destinations and teleports the player to the chosen one.
 * Activate rebuilds the window on each call and lists every unlocked location other than the
 * current one that GetWayshrine can resolve; unlike the horse travel window, it applies no
 * connection filter. StartTravel records the target in FastTravelPortals, casts the player's
 * teleport to the target's position, and hides the window.
 */
using UnityEngine;
using LUI;

public class UI_FastTravelPortals : MonoBehaviour
{
    LUIRect container;
    public static UI_FastTravelPortals instance;
    LUI_Image bg;
    LUI_ScrollView scrollview;
    public LUI_Button button_stopRide;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// False until the window has been built at least once.
    /// </summary>
    public bool IsActive()
    {
        if (container == null)
            return false;
        if (container.IsActive())
            return true;
        return false;
    }

    public void Activate()
    {
        LUI_Core.instance.Setup();
        if (container != null)
            container.Destroy();
        container = LUI_Core.instance.AddEmptyContainer("UI/UI_FastTravelPortals");
        int width = 350;
        bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(width, 500), container.GetParentTransform());

        LUI_Image title = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(width, 40), bg.GetParentTransform());
        title.SetImageColor(Color.cyan);
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), title.GetParentTransform(), "Available locations");

        LUI_Core.instance.AddButton("Common/button_close", "", 0, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, bg.GetParentTransform());

        scrollview = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5, -50), new Vector2(width - 5, 450), new Vector2(width, 900), bg.GetParentTransform());
        int j = 0;
        // Any unlocked location other than the current one qualifies.
        foreach (int i in FastTravelPortals.instance.unlockedLocations)
        {
            if (i != FastTravelPortals.instance.activeLocation.id)
            {
                if (FastTravelPortals.instance.GetWayshrine(i) != null)
                {
                    // Each button is bound to its location object, which StartTravel reads back
                    // from vars[0].
                    LUI_Core.instance.AddButton(FastTravelPortals.instance.GetWayshrine(i).name ?? "", Position.topLeft, Position.topLeft, new Vector2(5, -5 + (-j * 40)), new Vector2(width - 40, 35), StartTravel, new object[] { FastTravelPortals.instance.GetWayshrine(i) }, scrollview.GetContentTransform());
                    j++;
                }
            }
        }
        // Content height is the row count times 40 plus 40; for example 2 rows give 120.
        scrollview.SetContentHeight((j * 40) + 40);
    }

    /// <summary>
    /// Hides rather than destroys; the next Activate destroys and rebuilds the window.
    /// </summary>
    public void Deactivate(object[] vars)
    {
        container.SetActive(false);
    }

    void StartTravel(object[] vars)
    {
        FastTravelPortals.FastTravelLocation location = (FastTravelPortals.FastTravelLocation)vars[0];
        FastTravelPortals.instance.selectedTargetWayshrine = location;
        Player.instance.attacks.TeleportSpell(location.position, true);
        Deactivate(null);
    }
}
