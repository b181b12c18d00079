/*
 * Shows a window listing teleport destinations when the player interacts, and starts a teleport
 * spell to the chosen one after a confirmation. Start fills locations and registers the interact
 * handler, which calls Activate unless uiActive is set. Activate rebuilds the window from scratch
 * each time and adds one button per location that passes its checks. The confirmation's callback
 * calls StartTravel, which teleports the player and hides the window.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_MountainTeleporterPortal : Interactable
{
    public bool uiActive;

    /// <summary>
    /// Root of the window. Activate destroys any previous one before creating a new container,
    /// while Deactivate only hides it.
    /// </summary>
    private LUI.LUIRect container;
    private LUI.LUI_Image bg;
    private LUI.LUI_ScrollView scrollview;
    public Transform interactable;
    private Vector2 scrollPos = Vector2.zero;

    public List<Location> locations = new List<Location>();

    public class Location
    {
        /// <summary>
        /// Condition string passed to CBActions.CheckCBChecks to decide whether the location is
        /// listed; none of the four locations added in Start sets it.
        /// </summary>
        internal string checks;
        internal string name;
        internal Vector3 position;
    }

    public override void Start()
    {
        base.Start();

        OnInteract += Interactable_HighStriker_OnInteract;

        locations.Add(new Location() { position = new Vector3(2063.61f, 51.33545f, 1043.84f), name = "Old Wilderness Ruins (Northwest)" });
        locations.Add(new Location() { position = new Vector3(2105.3f, 38.72169f, 732.3f), name = "Tyrant's Rock (Southwest)" });
        locations.Add(new Location() { position = new Vector3(2373.18f, 33.45021f, 935.09f), name = "Ogre Stronghold Valley (East)" });
        locations.Add(new Location() { position = new Vector3(2472.66f, 31.49324f, 733.93f), name = "Ironsilt Shallows (Southeast)" });
    }

    private void Interactable_HighStriker_OnInteract(Interactable i)
    {
        // While uiActive is true the window is not rebuilt; DeactivateUI clears it.
        if (uiActive)
        {
            return;
        }

        Activate();
    }

    public void Deactivate(object[] vars)
    {
        container.SetActive(false);
    }

    public void Activate()
    {
        LUI.LUI_Core.instance.Setup();

        if (container != null)
        {
            container.Destroy();
        }

        container = LUI.LUI_Core.instance.AddEmptyContainer("UI/MountainPortal");

        int width = 350;

        // Background 350 wide and 500 tall, centred on screen. The title bar, close button and
        // scroll view are parented to it.
        bg = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(width, 500), container.GetParentTransform(), true);

        LUI.LUI_Image bgTitle = LUI.LUI_Core.instance.AddImage(111, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(width, 40), bg.GetParentTransform());
        bgTitle.SetImageColor(Color.cyan);

        LUI.LUI_Core.AddText(20, TextAnchor.MiddleCenter, LUI.Position.topMiddle, LUI.Position.topMiddle, Vector2.zero, new Vector2(300, 45), bgTitle.GetParentTransform(), "Available locations");
        LUI.LUI_Core.instance.AddButton("Common/button_close", "", 0, LUI.Position.topRight, LUI.Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, bg.GetParentTransform());

        // The visible area is 345 by 450, placed 50 below the top to clear the title bar. The
        // content height is reset after the rows are added.
        scrollview = LUI.LUI_Core.instance.AddScrollView(null, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -50), new Vector2(width - 5, 450), new Vector2(width, 900), bg.GetParentTransform());

        // Row counter: each row is 40 high and placed at y = -5 - itemIndex * 40, so row 0 (the
        // heading) sits at -5 and the first location at -45.
        int itemIndex = 0;

        LUI.LUI_Core.AddText(14, TextAnchor.MiddleCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5 - itemIndex * 40), new Vector2(width - 40, 35), scrollview.GetContentTransform(), "Available locations");
        itemIndex++;

        foreach (Location loc in locations)
        {
            if (loc == null)
                continue;

            // Skipped locations do not advance itemIndex, so the listed buttons stay packed with
            // no gaps.
            if (!CBActions.instance.CheckCBChecks(loc.checks, this))
                continue;

            // The click lambda captures this iteration's loc, so each button confirms and travels
            // to its own location. The object array holding loc.position is passed to AddButton,
            // but the lambda does not read it.
            LUI.LUI_Core.instance.AddButton(loc.name, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5 - itemIndex * 40), new Vector2(width - 40, 35), x =>
            {
                UI_Notifications.instance.ShowTwoButtonsConfirmation("Travel to " + loc.name + "?", "Yes", "No", y =>
                {
                    StartTravel(new object[] { loc });
                });
            }, new object[] { loc.position }, scrollview.GetContentTransform());

            itemIndex++;
        }

        // Four listed locations give itemIndex 5 and a content height of 5 * 40 + 40 = 240.
        scrollview.SetContentHeight(itemIndex * 40 + 40);
    }

    /// <summary>
    /// Expects vars[0] to be a Location. After starting the teleport it hides the window through
    /// Deactivate.
    /// </summary>
    void StartTravel(object[] vars)
    {
        Location loc = (Location)vars[0];
        Player.instance.attacks.TeleportSpell(loc.position, true);
        Deactivate(null);
    }

    /// <summary>
    /// Unlike Deactivate, this clears uiActive and destroys the container rather than hiding it.
    /// </summary>
    public void DeactivateUI(object[] vars)
    {
        uiActive = false;

        if (container != null)
            container.Destroy();
    }
}
