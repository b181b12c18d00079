/*
 * Shows a window of fast-travel destinations reachable from the current location and starts a
 * horse ride to the chosen one. Activate rebuilds the window from FastTravel's unlocked locations,
 * keeping those other than the current location that the current location lists as connections.
 * StartTravel records the target, starts the horse toward it, and adds a separate "End travel"
 * button, then closes the window.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;

public class UI_FastTravel : MonoBehaviour
{
    LUIRect container;
    public static UI_FastTravel instance;
    LUI_Image bg;
    LUI_ScrollView scrollview;
    public LUI_Button button_stopRide;
    
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Returns false until Activate has built the container at least once.
    /// </summary>
    public bool IsActive()
    {
        if(container == null)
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
        container = LUI_Core.instance.AddEmptyContainer("UI/Transport");
        int width = 350;
        bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(width, 500), container.GetParentTransform());

        // Title bar size and text match the other travel and feedback windows.
        LUI_Image title = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(width, 40), bg.GetParentTransform());
        title.SetImageColor(Color.cyan);
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), title.GetParentTransform(), "Available locations");

        LUI_Core.instance.AddButton("Common/button_close", "", 0, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, bg.GetParentTransform());

        scrollview = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5, -50), new Vector2(width - 5, 450), new Vector2(width, 900), bg.GetParentTransform());
        int j = 0;
        // A destination is listed only when unlocked, not the current location, a direct
        // connection of the current location, and resolvable through GetWayshrine.
        foreach (int i in FastTravel.instance.unlockedLocations)
        {
            if (i != FastTravel.instance.activeLocation.id)
            {
                if (FastTravel.instance.activeLocation.connections.Contains(i))
                {
                    if (FastTravel.instance.GetWayshrine(i) != null)
                    {
                        // Rows step 40 units down from -5, so the third button sits at y = -85.
                        LUI_Core.instance.AddButton(FastTravel.instance.GetWayshrine(i).name ?? "", Position.topLeft, Position.topLeft, new Vector2(5, -5 + (-j * 40)), new Vector2(width - 40, 35), StartTravel, new object[] { FastTravel.instance.GetWayshrine(i) }, scrollview.GetContentTransform());
                        j++;
                    }
                }
            }
        }
        // Adds 40 units of slack below the last row; for example 3 rows give a content height of
        // 160.
        scrollview.SetContentHeight((j * 40) + 40);
    }

    public void Deactivate(object[] vars)
    {
        container.SetActive(false);
    }

    void StartTravel(object[] vars)
    {
        // Destroys any earlier end-travel button first, so only one exists at a time.
        if(button_stopRide != null)
            button_stopRide.Destroy();
        // Created without a parent argument, so it is not part of this window's container and
        // stays visible after Deactivate.
        button_stopRide = LUI_Core.instance.AddButton("End travel", Position.center, Position.center, new Vector2(0, -250), new Vector2(150, 30), delegate (object[] x) { FastTravelHorse.instance.EndTravel(); });

        FastTravel.FastTravelLocation location = (FastTravel.FastTravelLocation)vars[0];
        FastTravel.instance.selectedTargetWayshrine = location;
        FastTravelHorse.instance.Activate(location.position);
        // Stores the target id first and the departure id second.
        FastTravelHorse.instance.locationIds = new List<int>() { location.id, FastTravel.instance.activeLocation.id };
        Deactivate(null);
    }
}
