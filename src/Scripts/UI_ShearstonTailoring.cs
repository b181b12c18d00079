/*
 * Shows a status panel for the tailoring machine while the point tested by
 * Utils.ColliderContainsPoint lies in any bounds transform and quest 96 is at phase 999. Tick500
 * runs every half second after a one-second delay, building the panel on entry, destroying it on
 * exit and refreshing its texts from the TailoringMachineHandler on this object. Update animates
 * the progress bar each frame from the handler's timer while the panel is active.
 */
using LUI;
using Scripts.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts
{
    public class UI_ShearstonTailoring : MonoBehaviour
    {
        /// <summary>
        /// True while the panel exists; the refresh and Update depend on it because the text and
        /// bar fields are unset before the first build.
        /// </summary>
        public bool active;
        LUIRect container;
        LUI_Text text_title;
        LUI_Text text_wool;
        LUI_Text text_clothesReady;
        LUI_Text text_machinestatus;
        LUI_Text text_filterStatus;
        LUI_Image image_progressBar;
        /// <summary>
        /// Replaced in Start by the TailoringMachineHandler on this same GameObject.
        /// </summary>
        public TailoringMachineHandler handler;
        /// <summary>
        /// Trigger regions; any one containing the tested point counts as in range.
        /// </summary>
        public List<Transform> bounds = new List<Transform>();
        private void Start()
        {
            LUI_Core.instance.Setup();
            // Tick500 is invoked by name, so renaming that method would silently stop the panel.
            InvokeRepeating("Tick500", 1f, 0.5f);
            handler = GetComponent<TailoringMachineHandler>();
        }

        private void Tick500()
        {
            bool inBounds = false;
            foreach(Transform t in bounds)
            {
                if(Utils.ColliderContainsPoint(t))
                {
                    inBounds = true;
                    break;
                }
            }
            // Both conditions must hold on every tick; losing either one tears the panel down.
            if(inBounds && QuestHandler.instance.getQuestPhase(96) == 999)
            {
                if(!active)
                {
                    active = true;
                    if(container != null)
                    {
                        container.Destroy();
                    }
                    container = LUI_Core.instance.AddEmptyContainer("ShearstonTailoring");
                    // The first background covers the whole 400 by 110 panel; the second darkens a
                    // 30 px header strip over it.
                    var image = LUI_Core.instance.AddImage("BlackBg", Position.topMiddle, Position.topMiddle, new Vector2(0f, -10f), new Vector2(400f, 110f), container);
                    image.SetImageAlpha(0.5f);
                    var image2 = LUI_Core.instance.AddImage("BlackBg", Position.topMiddle, Position.topMiddle, new Vector2(0f, -10f), new Vector2(400f, 30f), container);
                    image2.SetImageAlpha(0.5f);
                    text_title = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, 0f), new Vector2(300f, 50f), container, "Shearston Tailoring");
                    // Texts form a two-column grid with columns at x -100 and 100 and rows at y
                    // -50 and -80, so machine and refiner go left and wool and clothes go right.
                    int startY = -50;
                    int currentRow = 0;
                    int rowSize = 30;
                    int startX = -100;
                    int currentY = 0;
                    int columnSize = 200;
                    text_machinestatus = LUI_Core.AddText(TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(startX + (currentY * columnSize), startY - (currentRow * rowSize)), new Vector2(200f, 50f), container, "");
                    currentRow++;
                    text_filterStatus = LUI_Core.AddText(TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(startX + (currentY * columnSize), startY - (currentRow * rowSize)), new Vector2(200f, 50f), container, "");
                    currentRow++;
                    currentRow = 0; currentY++;
                    text_wool = LUI_Core.AddText(TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(startX + (currentY * columnSize), startY - (currentRow * rowSize)), new Vector2(200f, 50f), container, "");
                    currentRow++;
                    text_clothesReady = LUI_Core.AddText(TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(startX + (currentY * columnSize), startY - (currentRow * rowSize)), new Vector2(200f, 50f), container, "");
                    currentRow++;


                    // The bar is a child of the panel background, anchored bottom-left and
                    // starting at zero size; Update grows it.
                    image_progressBar = LUI_Core.instance.AddImage("White", Position.bottomLeft, Position.bottomLeft, Vector2.zero, Vector2.zero, image);
                    image_progressBar.SetImageColor(Utils.GetColor(Color.green));
                }
            }
            else
            {
                // Leaving range only destroys the panel; the field references remain, guarded by
                // active.
                if(active)
                {
                    active = false;
                    if(container != null)
                    {
                        container.Destroy();
                    }
                }
            }
            if(active)
            {
                text_machinestatus.SetText("Machine: " + (handler.active ? "Running" : "Stopped"));
                text_machinestatus.SetTextColor(handler.active ? Utils.GetColor(Color.green) : Utils.GetColor(Color.red));
                text_filterStatus.SetText("Refiner: " + (handler.filterBroke ? "Broken" : "Working"));
                text_filterStatus.SetTextColor(handler.filterBroke ? Utils.GetColor(Color.red) : Utils.GetColor(Color.green));
                text_wool.SetText("Wool: " + handler.GetWoolAmount().ToString());
                text_wool.SetTextColor(handler.GetWoolAmount() > 0 ? Utils.GetColor(Color.green) : Utils.GetColor(Color.red));
                text_clothesReady.SetText("Clothes ready: " + handler.GetReadyClothesAmount().ToString());
                // The colour escalates with the count: 50 or more is red, 41 to 49 and 31 to 40
                // each get their own RGB tone, and 30 or less is white.
                if(handler.GetReadyClothesAmount() >= 50)
                {
                    text_clothesReady.SetTextColor(Utils.GetColor(Color.red));
                }
                else if(handler.GetReadyClothesAmount() > 40)
                {
                    text_clothesReady.SetTextColor(Utils.Color255(188, 72, 23));
                }
                else if(handler.GetReadyClothesAmount() > 30)
                {
                    text_clothesReady.SetTextColor(Utils.Color255(168, 143, 50));
                }
                else
                {
                    text_clothesReady.SetTextColor(Utils.GetColor(Color.white));
                }
            }
        }

        private void Update()
        {
            if(active)
            {
                if(handler.active)
                {
                    // Width is (10 minus the timer) divided by 10, times 300 px, so a timer of 7.5
                    // gives 75 px; height stays 5.
                    image_progressBar.LerpSize(new Vector2((10 - handler.makeClothesTimer) / 10f * 300f, 5f));
                }
                else
                {
                    // When the machine is stopped, the bar uses the two-number LerpSize overload
                    // instead of the timer-based width.
                    image_progressBar.LerpSize(0f, 10f);
                }
            }
        }
    }
}
