/*
 * Builds the travel window for the homecoming ability: a titled 350-wide background with a close
 * button and a scroll list of destinations. Each destination asks for confirmation through a
 * two-button prompt before HomecomingAbilityHandler.Teleport is called with a position and either
 * the location or null. Activate destroys any earlier window and builds a new one from current
 * state, Deactivate only hides it, and IsActive reports whether the built window is showing. The
 * list holds unlocked non-hidden houses, in-range locations, the respawn point, and dimmed
 * out-of-range locations.
 */
using System.Collections.Generic;
using Assets.Scripts.Handlers;
using LUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class UI_HomecomingAbility : MonoBehaviour
    {
        LUIRect container;

        public static UI_HomecomingAbility instance;

        LUI_Image bg;
        LUI_ScrollView scrollview;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// False before the first Activate, when no container exists yet.
        /// </summary>
        public bool IsActive()
        {
            if (container == null) { return false; };
            if (container.IsActive())
            {
                return true;
            }
            return false;
        }

        public void Activate()
        {
            LUI_Core.instance.Setup();

            // The window is rebuilt on each Activate, so houses, quest phase and the player's
            // position are read fresh at every opening.
            if (container != null) { container.Destroy(); }

            container = LUI_Core.instance.AddEmptyContainer("UI/Homecoming ability");
            int width = 350;

            bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(width, 500), container.GetParentTransform(), true);

            //Window title
            LUI_Image titlebar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(width, 40), bg.GetParentTransform());
            titlebar.SetImageColor(Color.cyan);

            LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), titlebar.GetParentTransform(), "Available locations");

            //Close button
            LUI_Core.instance.AddButton("Common/button_close", "", 0, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, bg.GetParentTransform());

            //List
            scrollview = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5, -40), new Vector2(width - 5, 460), new Vector2(width, 900), bg.GetParentTransform());

            // u is the row index, headers included; each row sits at y = -5 - 40u.
            int u = 0;
            LUI_Core.AddText(14, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5, -5 - u * 40), new Vector2(width - 40, 35), scrollview.GetContentTransform(), "Your houses");
            u++;
            foreach (int houseId in PlayerHouseHandler.instance.unlockedHouses)
            {
                PlayerHouseHandler.PlayerHouseTemplate template = PlayerHouseHandler.instance.GetHouseTemplate(houseId);
                if (!template.hidden)
                {
                    // The click lambda uses the captured template rather than the argument array
                    // given to the button, and houses pass null as the second Teleport argument.
                    LUI_Core.instance.AddButton(template.name + "", Position.topLeft, Position.topLeft, new Vector2(5, -5 - u * 40), new Vector2(width - 40, 35), (x) =>
                    {
                        UI_Notifications.instance.ShowTwoButtonsConfirmation("Travel to " + template.name + "?", "Yes", "No", (y) =>
                        {
                            HomecomingAbilityHandler.instance.Teleport(new object[] { template.position, null });
                        });

                    }, new object[] { template.position, template }, scrollview.GetContentTransform());
                    u++;
                }
                
            }

            LUI_Core.AddText(14, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5, -5 - u * 40), new Vector2(width - 40, 35), scrollview.GetContentTransform(), "Nearby locations");
            u++;

            // Read once per Activate; it is the range reference when indoors and is also listed as
            // its own destination below.
            RespawnPointHandler.RespawnPoint respawnPoint = RespawnPointHandler.instance.GetRespawnPoint();

            // Homecoming locations are listed only once quest _1 has a phase above 0.
            if (QuestHandler.instance.getQuestPhase(DataLists.Quests._1) > 0)
            {
                foreach (HomecomingAbilityHandler.HomecomingLocation i in HomecomingAbilityHandler.instance.homecomingLocations)
                {
                    if (CBActions.instance.CheckCBChecks(i.generatedChecks, this))
                    {
                        // Range is measured ignoring height, from the respawn point when the
                        // current map is indoors and from the player otherwise. A location 150
                        // units from that point lands in this reachable group; one 250 away lands
                        // in the dimmed group below.
                        if ((MapsHandler.instance.GetMap(Utils.GetMapPos()).indoors && Utils.V3DistanceWithoutYAxis(i.pos, respawnPoint.pos) < 200) || (!MapsHandler.instance.GetMap(Utils.GetMapPos()).indoors && Utils.V3DistanceWithoutYAxis(i.pos, Player.instance.transform.position) < 200))
                        {
                            LUI_Core.instance.AddButton(i.name + "", Position.topLeft, Position.topLeft, new Vector2(5, -5 - u * 40), new Vector2(width - 40, 35), (x) =>
                            {
                                UI_Notifications.instance.ShowTwoButtonsConfirmation("Travel to " + i.name + "?", "Yes", "No", (y) =>
                                {
                                    HomecomingAbilityHandler.instance.Teleport(new object[] { i.pos, i });
                                });
                            }, null, scrollview.GetContentTransform());
                            u++;
                        }
                    }

                }
            }

            // The respawn point's button is added only if its checks pass, but the row counter
            // advances after this block either way, leaving an empty row when the button is
            // skipped.
            if (CBActions.instance.CheckCBChecks(respawnPoint.generatedChecks, this))
            {
                LUI_Core.instance.AddButton(respawnPoint.name + "", Position.topLeft, Position.topLeft, new Vector2(5, -5 - u * 40), new Vector2(width - 40, 35), (x) =>
                {
                    UI_Notifications.instance.ShowTwoButtonsConfirmation("Travel to " + respawnPoint.name + "?", "Yes", "No", (y) =>
                    {
                        HomecomingAbilityHandler.instance.Teleport(new object[] { respawnPoint.pos, null });
                    });
                }, new object[] { respawnPoint.pos }, scrollview.GetContentTransform());
            }

            u++;

            if (QuestHandler.instance.getQuestPhase(DataLists.Quests._1) > 0)
            {
                foreach (HomecomingAbilityHandler.HomecomingLocation i in HomecomingAbilityHandler.instance.homecomingLocations)
                {
                    if (CBActions.instance.CheckCBChecks(i.generatedChecks, this))
                    {
                        if ((MapsHandler.instance.GetMap(Utils.GetMapPos()).indoors && Utils.V3DistanceWithoutYAxis(i.pos, respawnPoint.pos) > 200) || (!MapsHandler.instance.GetMap(Utils.GetMapPos()).indoors && Utils.V3DistanceWithoutYAxis(i.pos, Player.instance.transform.position) > 200))
                        {
                            // Out-of-range locations appear at 40% opacity and only show a
                            // notification when clicked.
                            LUI_Button btn = LUI_Core.instance.AddButton(i.name + "", Position.topLeft, Position.topLeft, new Vector2(5, -5 - u * 40), new Vector2(width - 40, 35), (x) =>
                            {
                                UI_Notifications.instance.ShowNotification("You are too far to travel to this location.");
                            }, null, scrollview.GetContentTransform());
                            btn.image.SetImageAlpha(.4f);
                            btn.text.SetTextAlpha(.4f);
                            u++;
                        }
                    }
                }
            }

            // One extra row is counted and the height adds 40 more beyond it, so a u of 6 here
            // becomes 7 and gives a height of 320.
            u++;
            scrollview.SetContentHeight((u * 40 + 40));

        }

        /// <summary>
        /// Only hides the window; the container stays until the next Activate destroys it.
        /// </summary>
        public void Deactivate(object[] vars)
        {
            container.SetActive(false);
        }
    }
}
