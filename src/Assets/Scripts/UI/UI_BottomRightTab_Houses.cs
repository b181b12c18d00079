/*
 * Builds the Houses tab of the bottom-right panel as a scrolling list with headed sections: the
 * house the player is standing in, other owned houses, and unowned houses within 300 units.
 * SetupUI starts a once-a-second refresh that rebuilds the list through Activate while the tab is
 * active, keeping the scroll offset. Clicking a row calls ClickHouse, which clears the list and
 * shows a preview of that house with Return plus Teleport or Leave house buttons. inHousePreview
 * pauses the refresh until Activate or Deactivate clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;
using UnityEngine.UI;
using System;

namespace Assets.Scripts.UI
{
    public class UI_BottomRightTab_Houses : UI_BottomRightTab
    {
        public static UI_BottomRightTab_Houses instance;

        

        /// <summary>
        /// True while the single-house preview is on screen; UpdateList skips its rebuild then, so
        /// the preview is not wiped out by the next refresh.
        /// </summary>
        public bool inHousePreview = false;

        private void Awake()
        {
            instance = this;
        }

        public override void SetupUI()
        {
            tabName = "Houses";

            base.SetupUI();

            // First refresh two seconds after setup, then once per second.
            InvokeRepeating("UpdateList", 2, 1);
            
        }

        public void UpdateList()
        {
            if (active && !inHousePreview)
            {
                // The scroll offset is read before Activate and written back after it, so the
                // periodic rebuild does not move the view the player scrolled to.
                Vector2 lastScroll = scrollView.GetContentPosition();

                Activate();
                scrollView.SetContentPosition(lastScroll);
            }
        }

        public override void Activate()
        {
            // Both Activate and Deactivate leave preview mode, which is how the Return button and
            // reopening the tab resume the periodic refresh.
            inHousePreview = false;
            base.Activate();
        }

        public override void Deactivate()
        {
            inHousePreview = false;
            base.Deactivate();
        }

        public override void Draw()
        {
            // u counts rows drawn so far, headers included; each row sits at y = -5 - 40u and the
            // content height ends as 5 + 40u. With a current house, two other owned houses and one
            // nearby house there are 3 headers and 4 buttons, so u ends at 7 and the height is
            // 285.
            int u = 0;

            // Null when the player is not inside any house, in which case the whole "Current
            // house" section, header included, is left out.
            PlayerHouseHandler.PlayerHouseTemplate currentHouse = PlayerHouseHandler.instance.GetPlayerHouseAtPosition();
            if (currentHouse != null)
            {
                LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(-30, -5 - u * 40), new Vector2(250, 30), scrollView.GetContentTransform()).SetImageColor(Color.cyan);
                LUI_Core.AddText(20, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, -5 - u * 40), new Vector2(230, 30), scrollView.GetContentTransform(), "Current house");
                u++;

                // In debug mode every house button label is prefixed with the house id and a
                // colon.
                LUI_Core.instance.AddButton(112, (CBDebug.instance.debug ? currentHouse.houseId + ": " : "") + currentHouse.name, Position.topLeft, Position.topLeft, new Vector2(5, -5 - u * 40), new Vector2(scrollView.GetContentSize().x, 35), ClickHouse, new object[] { currentHouse }, scrollView.GetContentTransform()).SetHighlightSprite("whiteHighlight");
                u++;
            }

            LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(-30, -5 - u * 40), new Vector2(250, 30), scrollView.GetContentTransform()).SetImageColor(Color.cyan);
            LUI_Core.AddText(20, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, -5 - u * 40), new Vector2(230, 30), scrollView.GetContentTransform(), "Owned houses");
            u++;

            foreach(int houseId in PlayerHouseHandler.instance.unlockedHouses)
            {
                // The current house already has its own row above, so it is skipped here by id;
                // hidden owned houses are skipped as well.
                if(currentHouse == null || houseId != currentHouse.houseId)
                {
                    PlayerHouseHandler.PlayerHouseTemplate house = PlayerHouseHandler.instance.GetHouseTemplate(houseId);
                    if (!house.hidden)
                    {
                        LUI_Button btn = LUI_Core.instance.AddButton(112, (CBDebug.instance.debug ? house.houseId + ": " : "") + house.name, Position.topLeft, Position.topLeft, new Vector2(5, -5 - u * 40), new Vector2(scrollView.GetContentSize().x, 35), ClickHouse, new object[] { house }, scrollView.GetContentTransform());
                        btn.SetHighlightSprite("whiteHighlight");
                        btn.text.SetVerticalOverflow(VerticalWrapMode.Truncate);
                        btn.text.SetHorizontalOverflow(HorizontalWrapMode.Wrap);
                        u++;
                    }
                }

            }

            LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(-30, -5 - u * 40), new Vector2(250, 30), scrollView.GetContentTransform()).SetImageColor(Color.cyan);
            LUI_Core.AddText(20, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, -5 - u * 40), new Vector2(230, 30), scrollView.GetContentTransform(), "Nearby houses");
            u++;

            foreach(PlayerHouseHandler.PlayerHouseTemplate house in PlayerHouseHandler.instance.playerHouseTemplates)
            {
                if(!house.hidden)
                {
                    // Owned houses are excluded here, so no house shows in both the owned and
                    // nearby sections; hidden ones were filtered just above.
                    if(Utils.DistanceToPlayer(house.position) < 300f && !PlayerHouseHandler.instance.unlockedHouses.Contains(house.houseId))
                    {
                        LUI_Button btn = LUI_Core.instance.AddButton(112, (CBDebug.instance.debug ? house.houseId + ": " : "") + house.name, Position.topLeft, Position.topLeft, new Vector2(5, -5 - u * 40), new Vector2(scrollView.GetContentSize().x, 35), ClickHouse, new object[] { house }, scrollView.GetContentTransform());
                        btn.SetHighlightSprite("whiteHighlight");
                        btn.text.SetVerticalOverflow(VerticalWrapMode.Truncate);
                        btn.text.SetHorizontalOverflow(HorizontalWrapMode.Wrap);
                        u++;
                    }
                }
            }

            scrollView.SetContentHeight(5 + 40 * u);
        }

        /// <summary>
        /// Replaces the list content with a detail view of the clicked house, whose template
        /// arrives as vars[0] from the button's argument array. inHousePreview is set first so the
        /// refresh does not draw the list over it, and the content height is fixed at 375 for this
        /// view.
        /// </summary>
        public void ClickHouse(object[] vars)
        {
            inHousePreview = true;

            PlayerHouseHandler.PlayerHouseTemplate clickedHouse = (PlayerHouseHandler.PlayerHouseTemplate)vars[0];

            PlayerHouseHandler.PlayerHouseTemplate currentHouse = PlayerHouseHandler.instance.GetPlayerHouseAtPosition();

            // The clicked house counts as current only when the player is inside a house with the
            // same id; this chooses between the Leave house button and the Teleport button below.
            bool isCurrentHouse = false;
            if(currentHouse != null)
            {
                if(currentHouse.houseId == clickedHouse.houseId)
                {
                    isCurrentHouse = true;
                }
            }

            scrollView.ClearContents();
            scrollView.SetContentHeight(375);

            List<object> rects = new List<object>();

            LUIRect btnContainer = LUI_Core.instance.AddEmptyContainer("btns", scrollView.GetContentTransform());
            btnContainer.SetStretch(0f, 1f, 0f, 1f, 10, 10, 10, 10);
            // Return is always put in rects; a second button joins it only for an owned house that
            // is not current, or for the current house, so an unowned house gets Return alone.
            // Clicking Return calls Activate, which ends preview mode.
            rects.Add(LUI_Core.instance.AddButton("Return", Position.bottomLeft, Position.bottomLeft, new Vector2(5, 5), new Vector2(60, 30), (x) => { Activate();}, null, scrollView.GetContentTransform()));

            // The preview picture is loaded by house id from the PlayerHouses/Houses path.
            LUI_Core.instance.AddImage("PlayerHouses/Houses/" + clickedHouse.houseId, Position.topMiddle, Position.topMiddle, new Vector2(10, 0), new Vector2(240, 120), scrollView.GetContentTransform());

            LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(230, -120), new Vector2(230, 50), scrollView.GetContentTransform()).SetImageColor(Color.cyan);

            //Name
            LUI_Text name = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(10, -125), new Vector2(210, 40), scrollView.GetContentTransform(), clickedHouse.name + "");
            name.SetVerticalOverflow(VerticalWrapMode.Truncate);
            name.SetHorizontalOverflow(HorizontalWrapMode.Wrap);
            // Best fit lets a long name shrink to any size up to 20 instead of overflowing its 210
            // by 40 box.
            name.text.resizeTextForBestFit = true;
            name.text.resizeTextMinSize = 00;
            name.text.resizeTextMaxSize = 20;

            //Description
            LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(10, -170), new Vector2(210, 140), scrollView.GetContentTransform(), clickedHouse.description + "").SetFontStyle(FontStyle.Italic);

            //Coordinates
            LUI_Core.AddText(16, TextAnchor.MiddleLeft, Position.bottomMiddle, Position.bottomMiddle, new Vector2(5, 40), new Vector2(210, 30), scrollView.GetContentTransform(), "Coordinates: " + ((int)clickedHouse.position.x) + "," + ((int)clickedHouse.position.z));

            if (!isCurrentHouse)
            {
                if (PlayerHouseHandler.instance.unlockedHouses.Contains(clickedHouse.houseId))
                {
                    // Teleporting needs the item checked here and an idle command queue; only when
                    // both hold is one of that item removed and TeleportSpell cast to the house's
                    // stored position. Otherwise a chat message names which requirement failed.
                    rects.Add(LUI_Core.instance.AddButton("Teleport", Position.bottomLeft, Position.bottomLeft, new Vector2(10, 5), new Vector2(80, 30), (x) =>
                    {
                        if (UI_Inventory.instance.HasItem(DataLists.Items._777))
                        {
                            if (Player.instance.commands.IsIdle())
                            {
                                UI_Inventory.instance.RemoveItem(DataLists.Items._777);
                                Player.instance.attacks.TeleportSpell(clickedHouse.position);
                            }
                            else
                            {
                                UI_Chatbox.instance.AddChatMessage("You can't do that right now.", UI_Chatbox.MessageType.gameplay);
                            }
                        }
                        else
                        {
                            UI_Chatbox.instance.AddChatMessage("You need a house teleport scroll to do that.", UI_Chatbox.MessageType.gameplay);
                        }

                    }, null, scrollView.GetContentTransform()));
                }
            }
            else
            {
                rects.Add(LUI_Core.instance.AddButton("Leave house", Position.bottomLeft, Position.bottomLeft, new Vector2(10, 5), new Vector2(80, 30), (x) => {
                    if (Player.instance.commands.IsIdle())
                    {
                        // The house is looked up again at click time because the player may have
                        // left it since the preview was drawn; the captured currentHouse variable
                        // is overwritten with that result.
                        currentHouse = PlayerHouseHandler.instance.GetPlayerHouseAtPosition();
                        if(currentHouse != null && currentHouse.houseId == clickedHouse.houseId)
                        {
                            // Activate ends preview mode before the commands are queued. Queue
                            // order: fade to black, teleport to the house's position,
                            // GameHandler.CleanMemory, then fade back; only the first sets
                            // overrideQueue.
                            Activate();

                            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1 });
                            Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport() { canBeCancelled = false, pos = currentHouse.position});
                            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = GameHandler.CleanMemory});
                            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1 });
                        }
                        else
                        {
                            //Player isn't in this house, he's outdoors.
                            Activate();
                        }

                    }
                    else
                    {
                        UI_Chatbox.instance.AddChatMessage("You can't do that right now.", UI_Chatbox.MessageType.gameplay);
                    }
                
                }
                , null, scrollView.GetContentTransform()));
            }
            

            // Every button collected in rects is handed to the layout helper together with
            // btnContainer, which was stretched across the scroll content.
            LUI_Utilities.FillRectsHorizontally(rects, btnContainer, 30);
        }
    }
}
