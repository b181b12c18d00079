/*
 * Builds a canoe fast-travel window that lists the unlocked locations and starts a trip when one
 * is confirmed. Activate rebuilds the window from scratch and fills it in three passes: discovered
 * locations within reach, discovered locations too far for the selected canoe material, and
 * undiscovered ones. The last two groups are dimmed, and their buttons only show a notice.
 * PositionCheck decides reach by comparing the player-to-location distance with a tier set by the
 * selected material. StartTravel spends one unit of that material and queues a fixed chain of
 * player commands that ends in a teleport, and the window closes either way.
 */
using UnityEngine;
using LUI;

public class UI_CanoeFastTravel : MonoBehaviour
{
    LUIRect container;
    /// <summary>
    /// Assigned in Awake, so the most recently awakened component is the one other code reaches.
    /// </summary>
    public static UI_CanoeFastTravel instance;
    LUI_Image bg;
    LUI_ScrollView scrollview;
    public LUI_Button button_stopRide;
    /// <summary>
    /// Overwritten with the player's current position on every PositionCheck call.
    /// </summary>
    public Vector3 playerPosition;
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Returns false until Activate has built a container at least once, and after that mirrors
    /// whether the container is active.
    /// </summary>
    public bool IsActive()
    {
        if (container == null)
        {
            return false;
        }
        if (container.IsActive())
        {
            return true;
        }
        return false;
    }

    public void Activate()
    {
        LUI_Core.instance.Setup();
        // An earlier window is destroyed rather than reused, so each call rebuilds every row from
        // the current position, material and checks.
        if (container != null)
        {
            container.Destroy();
        }
        container = LUI_Core.instance.AddEmptyContainer("UI/UI_CanoeFastTravel");
        // Serves as the window width; the title is 50 narrower, and the scroll rows are 40
        // narrower.
        int height = 350;
        bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, new Vector2(0, 0), new Vector2(height, 500), container.GetParentTransform(), true);
        LUI_Image header = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(height, 40), bg.GetParentTransform());
        header.SetImageColor(Color.cyan);
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, 0), new Vector2(height-50, 45), header.GetParentTransform(), "Available locations");
        LUI_Core.instance.AddButton("Common/button_close", "", 0, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, bg.GetParentTransform());

        scrollview = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5, -50), new Vector2(height-5, 450), new Vector2(height, 900), bg.GetParentTransform());
        // linecount is the row index, and each row sits at y = -5 - linecount*40. Row 0 is this
        // heading at -5, so the first location row sits at -45.
        int linecount = 0;
        LUI_Core.AddText(14, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5, -5-(linecount*40)), new Vector2(height-40, 35), scrollview.GetContentTransform(), "Available locations");
        linecount++;

        // First pass: discovered locations within reach get live buttons that ask for confirmation
        // before calling StartTravel. Locations whose lookup returns null are skipped here and in
        // the later passes.
        foreach (int id in CanoeFastTravelHandler.instance.unlockedLocations)
        {
            CanoeFastTravelHandler.FastTravelLocation loc = CanoeFastTravelHandler.instance.GetLocation(id);
            if (loc != null)
            {
                if (PositionCheck(loc) == true)
                {
                    if (CBActions.instance.CheckCBChecks(loc.checks, this) == true)
                    {
                        // The x and y parameters are not read; the confirmation closure captures
                        // loc and hands it to StartTravel in vars[0].
                        LUI_Core.instance.AddButton(loc.name, Position.topLeft, Position.topLeft, new Vector2(5, -5-(linecount*40)), new Vector2(height-40, 35), (object[] x) 
                        => {
                            UI_Notifications.instance.ShowTwoButtonsConfirmation("Travel to "+loc.name+"?", "Yes", "No", (object[] y)
                            => {
                                StartTravel(new object[]{loc});
                            });
                        }, new object[]{loc.position}, scrollview.GetContentTransform()
                    );
                    linecount++;
                    }
                }
            }
        }

        // Second pass: discovered locations that are out of reach. The button names the selected
        // material in a notice and is dimmed to 40% alpha.
        foreach (int id in CanoeFastTravelHandler.instance.unlockedLocations)
        {
            CanoeFastTravelHandler.FastTravelLocation loc = CanoeFastTravelHandler.instance.GetLocation(id);
            if (loc != null)
            {
                if (PositionCheck(loc) == false)
                {
                    if (CBActions.instance.CheckCBChecks(loc.checks, this) == true)
                    {
                        LUI_Button button = LUI_Core.instance.AddButton(loc.name, Position.topLeft, Position.topLeft, new Vector2(5, -5-(linecount*40)), new Vector2(height-40, 35), (object[] x) 
                        => {
                            UI_Notifications.instance.ShowNotification("Your canoe material ("+ItemHandler.instance.GetItem(Variables.instance.GetVarIntValue("CanoeFastTravelSelectedMaterial")).itemName+") is not strong enough to travel that far.");
                        }, new object[]{loc.position}, scrollview.GetContentTransform()
                    );
                    button.image.SetImageAlpha(0.4f);
                    button.text.SetTextAlpha(0.4f);
                    linecount++;
                    }
                }
            }
        }

        // Third pass: locations whose checks fail are listed last, dimmed, and without any
        // distance test.
        foreach (int id in CanoeFastTravelHandler.instance.unlockedLocations)
        {
            CanoeFastTravelHandler.FastTravelLocation loc = CanoeFastTravelHandler.instance.GetLocation(id);
            if (loc != null)
            {
                if (CBActions.instance.CheckCBChecks(loc.checks, this) == false)
                {
                    LUI_Button cb = LUI_Core.instance.AddButton(loc.name, Position.topLeft, Position.topLeft, new Vector2(5, -5-(linecount*40)), new Vector2(height-40, 35), (object[] x) 
                        => {
                            UI_Notifications.instance.ShowNotification("You haven't discovered this location yet.");
                        }, new object[]{loc.position}, scrollview.GetContentTransform()
                    );
                    cb.image.SetImageAlpha(0.4f);
                    cb.text.SetTextAlpha(0.4f);
                    linecount++;
                }
            }
        }
            
        // One extra 40 is left below the last row. For example, the heading plus three locations
        // gives linecount 4 and a content height of 200.
        scrollview.SetContentHeight(linecount*40+40);
    }


    /// <summary>
    /// Returns whether loc lies within the reach tier of the selected material. Material values not
    /// listed below keep the tier at 0, which allows travel only to locations 400 units away or
    /// closer.
    /// </summary>
    bool PositionCheck(CanoeFastTravelHandler.FastTravelLocation loc)
    {
        // The value is matched against exact values to pick a tier, not compared by size;
        // StartTravel uses the same value as an inventory item id.
        int materialStrength = Variables.instance.GetVarIntValue("CanoeFastTravelSelectedMaterial");
        int maxDist = 0;
        if (materialStrength == 61)
        {
            maxDist = 0;
        }

        if (materialStrength == 977)
        {
            maxDist = 1;
        }

        if (materialStrength == 62)
        {
            maxDist = 2;
        }

        if (materialStrength == 9107)
        {
            maxDist = 2;
        }

        if (materialStrength == 2009)
        {
            maxDist = 3;
        }

        if (materialStrength == 2010)
        {
            maxDist = 3;
        }

        if (materialStrength == 2011)
        {
            maxDist = 4;
        }

        playerPosition = JalvetraRuntimeUtils.PlayerPosition();
        float dist = Vector3.Distance(loc.position, playerPosition);
        // Tier 4 reaches any distance. Beyond 1100 needs tier 3, above 700 up to 1100 needs 2,
        // above 400 up to 700 needs 1, and 400 or less always passes. For example, at distance 800
        // tier 2 returns true, while tier 1 falls through to false.
        if (maxDist >= 4)
        {
            return true;
        }

        if (dist > 1100f)
        {
            if (maxDist >= 3)
            {
                return true;
            }
        }
        else if (dist > 700f)
        {
            if (maxDist >= 2)
            {
                return true;
            }
        }
        else if (dist > 400f)
        {
            if (maxDist >= 1)
            {
                return true;
            }
        }
        else if (dist <= 400f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only hides the container; the next Activate destroys it and builds a new one. vars is not
    /// read, so null is accepted.
    /// </summary>
    public void Deactivate(object[] vars)
    {
        container.SetActive(false);
    }

    /// <summary>
    /// vars[0] must hold the FastTravelLocation to travel to.
    /// </summary>
    void StartTravel(object[] vars)
    {
        int itemId = Variables.instance.GetVarIntValue("CanoeFastTravelSelectedMaterial");
        
        // The trip costs one unit of the selected material. Without it nothing is queued, but the
        // window still closes below.
        if (UI_Inventory.instance.HasItem(itemId) == true)
        {
            UI_Inventory.instance.RemoveItem(itemId);

            // The effect object is destroyed after 5 seconds. Each command copies its position as
            // a Vector3 value when queued, so the destruction does not move the queued targets.
            GameObject vfx = Instantiate(Resources.Load<GameObject>("FastTravelCanoe"));
            Destroy(vfx, 5f);
            vfx.transform.position = CanoeFastTravelHandler.instance.nearestWaterPosition;
            CanoeFastTravelHandler.FastTravelLocation location = (CanoeFastTravelHandler.FastTravelLocation)vars[0];
            CanoeFastTravelHandler.instance.selectedTargetWayshrine = location;
            // Commands are added in this order: sounds and an effect at the water point, a forced
            // walk there, turns and animations, fade to black, teleport, memory cleanup, and fade
            // back in. Only the first is flagged overrideQueue, and none can be cancelled.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx{overrideQueue=true, canBeCancelled=false, sfxId=837, timer=0.25f});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx{canBeCancelled=false, sfxId=868});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx{canBeCancelled=false, sfxId=436});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayGfx{canBeCancelled=false, gfxId=53, pos=vfx.transform.position});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition{canBeCancelled=false, pos=vfx.transform.position, timer=1f});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx{canBeCancelled=false, sfxId=905});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove{canBeCancelled=false, pos=vfx.transform.position, speed=12f, animationId=545, delayTimer=0.4f, lookAtTarget=true});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx{canBeCancelled=false, sfxId=923});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation{canBeCancelled=false, animationId=Player.instance.animations.GetIdleAnimation(), timer=0.15f});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition{canBeCancelled=false, pos=vfx.transform.position+vfx.transform.forward, timer=0.5f});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation{canBeCancelled=false, animationId=551, timer=0.2f});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod{canBeCancelled=false, method=UI_FadeToBlack.instance.FadeToBlack});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx{canBeCancelled=false, sfxId=927, timer=1.25f});
            // The teleport targets the same location position that PositionCheck measured the
            // distance against.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport{canBeCancelled=false, pos=location.position, timer=1f});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod{canBeCancelled=false, method=GameHandler.CleanMemory});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation{canBeCancelled=false, animationId=Player.instance.animations.GetIdleAnimation(), timer=0.15f});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod{canBeCancelled=false, method=UI_FadeToBlack.instance.FadeOutOfBlack, timer=0.1f});
        }

        Deactivate(null);
    }
}
