/*
 * Builds a draggable window that lists game items by category. SetupWindow creates one button per
 * ItemHandler.ItemType value inside a scroll view, and each button calls Fill with its value. Fill
 * replaces the previous list with icons, hover tooltips and level-name labels for the matching
 * items, sorted by level, then sizes the scroll content to fit.
 */
using System;
using System.Linq;
using LUI;
using Scripts;
using UnityEngine;

namespace Scripts.UI
{
    public class UI_ItemFinder : LUI_DragWindow
    {
        public static UI_ItemFinder instance;
        private LUIRect container_content;
        private LUI_ScrollView scrollView;
        public LUIRect contentContainer;

        private void Awake()
        {
            // The static instance points at the last UI_ItemFinder to wake.
            instance = this;
        }

        public override void SetupWindow()
        {
            // The window is built only once; later calls change nothing while the background
            // object exists.
            if(image_windowbackground == null || image_windowbackground.spawnedObject == null)
            {
                LUI_Core.instance.Setup();
                SetupDragWindow("Window", new Vector2(600f, 800f));

                scrollView = LUI_Core.instance.AddScrollView(Position.topLeft, Position.topLeft, new Vector2(10f, -30f), new Vector2(image_windowbackground.GetSize().x - 40f, image_windowbackground.GetSize().y - 60f), image_windowbackground.GetParentTransform());
                int count = 0;
                foreach (ItemHandler.ItemType value in Enum.GetValues(typeof(ItemHandler.ItemType)))
                {
                    // Buttons sit in a row 50 px apart in the same scroll content, so the third
                    // type lands at x 100.
                    LUI_Core.instance.AddButton(value.ToString(), Position.topLeft, Position.topLeft, new Vector2(count * 50, 0f), new Vector2(50f, 30f), Fill, new object[]{value}, scrollView.GetContentTransform());
                    count++;
                }
            }
        }

        private void Fill(object[] vars)
        {
            // Destroying the old container first keeps only one category listed at a time.
            if(contentContainer != null)
            {
                contentContainer.Destroy();
            }

            contentContainer = LUI_Core.instance.AddEmptyContainer("content", scrollView.GetContentTransform());
            ItemHandler.ItemType t = (ItemHandler.ItemType)vars[0];
            int realCount = 0;
            int size = 40;
            int startY = -80;
            foreach(var item in ItemHandler.instance.items.OrderBy(x => x.level).ToList())
            {
                if(item.itemType == t)
                {
                    // Rows start at y -80, below the button row, and step 40 px down, so the third
                    // match sits at -160.
                    var icon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(item.typeId), Position.topLeft, Position.topLeft, new Vector2(0f, startY - (size * realCount)), new Vector2(size, size), contentContainer);
                    icon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[]{item.typeId, icon}, UI_ItemTooltips.instance.Deactivate);
                    var text = LUI_Core.AddText(TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(size + 20, startY - (size * realCount)), new Vector2(600f, size), contentContainer, item.level.ToString() + " - " + item.itemName);
                    realCount++;
                }
            }
            // Height adds 200 px of slack, so 5 items give 400.
            scrollView.SetContentHeight((realCount * size) + 200);
        }

        private void Update()
        {
            UpdateDrag();
        }
    }
}
