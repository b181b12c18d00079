/*
 * Draws a draggable window showing the contents of one storage bag item, identified by
 * storageBagId. DrawItems reads the bag's capacity from its item definition and its contents from
 * a saved string variable. It draws a grid of empty cells for the capacity, then lays the stored
 * items over those cells from the top-left, one cell per item unless the item is stackable.
 * Clicking an item takes it out through StorageBagHandler and redraws the window; right-clicking
 * opens the context menu. Both close the window instead when the player does not hold the bag,
 * except for bag 9055. While the window is dragged, Update stores its position in a per-bag
 * variable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_StorageBag : LUI.LUI_DragWindow
{

    public static UI_StorageBag instance;
    LUI.LUI_ScrollView scrollView_Inventory;
    public LUI.LUIRect container_inventory;
    /// <summary>
    /// Must be set before SetupWindow or DrawItems. It serves as the item id for the capacity and
    /// as the key suffix for both the contents and position variables.
    /// </summary>
    internal int storageBagId;

    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Builds the window only when its background has not been spawned, so later calls do nothing
    /// and refreshes must go through DrawItems.
    /// </summary>
    public override void SetupWindow()
    {
        if (image_windowbackground == null || image_windowbackground.spawnedObject == null)
        {
            LUI.LUI_Core.instance.Setup();
            SetupDragWindow("Window", new Vector2(205, 100));
            text_windowTitle.SetHorizontalStretch(0, 1, 0, 35);
            DrawItems();
        }
    }

    public void DrawItems()
    {
        // The whole grid is destroyed and rebuilt on every call.
        if (container_inventory != null)
        {
            container_inventory.Destroy();
        }

        container_inventory = LUI.LUI_Core.instance.AddEmptyContainer("StorageBag", image_windowbackground);

        scrollView_Inventory = LUI.LUI_Core.instance.AddScrollView(null, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), container_inventory);
        scrollView_Inventory.SetStretch(0, 1, 0, 1, 0, -20, 40, 0);
        scrollView_Inventory.SetContentHeight(375);

        // Five cells per row.
        int width = 5;

        // Capacity is the bag item's storageSize, which sets both the number of empty cells and
        // the window height.
        int slots = ItemHandler.instance.GetItem(storageBagId).storageSize;

        // Tags the background itself with the bag id, so items dropped anywhere on the window land
        // in this bag. Because DrawItems runs on every take, the existing component is reused.
        UI_StorageInventorySlot backgroundSlot = image_windowbackground.spawnedObject.GetComponent<UI_StorageInventorySlot>();
        if (backgroundSlot == null)
        {
            backgroundSlot = image_windowbackground.spawnedObject.AddComponent<UI_StorageInventorySlot>();
        }
        backgroundSlot.bagId = storageBagId;
        if (image_windowbackground.spawnedObject.GetComponent<LUI_DragToArea>() == null)
            image_windowbackground.AddDragToArea();
        image_windowbackground.image.raycastTarget = true;

        List<Slot> inventorySlots = new List<Slot>();

        // Contents are stored as "id,amount" pairs separated by '|'. For example, "12,3|40,1|"
        // yields two entries and skips the empty trailing piece. Entries with an amount of zero or
        // less, or with id 0, are dropped.
        string[] inventory = Variables.instance.GetVarStringValue("storageItem-" + storageBagId).Split("|");
        foreach (string spot in inventory)
        {

            if (spot != "")
            {
                int itemId = JalvetraRuntimeUtils.StringToInt(spot.Split(',')[0]);
                int amount = JalvetraRuntimeUtils.StringToInt(spot.Split(',')[1]);

                if (amount > 0 && itemId != 0)
                {
                    inventorySlots.Add(new Slot { itemId = itemId, amount = amount });
                }
            }
        }

        int index = 0;
        //Draw inventory
        for (int i = 0; i < slots; i++)
        {
            int slotSize2 = 45;
            int slotPaddingInbetween2 = 5;
            // Each cell is 50 px apart, at x = 5 + column * 50 and y = -10 - row * 50. Index 7 is
            // column 2, row 1, which gives (105, -60).
            int x2 = 5 + (index % width) * (slotSize2 + slotPaddingInbetween2);
            int y2 = -10 - (index / width) * (slotSize2 + slotPaddingInbetween2);

            LUI.LUIRect emptySlotContainer = LUI.LUI_Core.instance.AddContainer("Item", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(x2, y2), new Vector2(slotSize2, slotSize2), scrollView_Inventory.GetContentTransform());
            LUI.LUI_Image slotAdd2 = LUI.LUI_Core.instance.AddImage("InventorySlot", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(slotSize2, slotSize2), emptySlotContainer);
            // Every empty cell carries the bag id and a drop area, so an item dropped on any cell
            // targets this bag.
            slotAdd2.spawnedObject.AddComponent<UI_StorageInventorySlot>().bagId = storageBagId;
            slotAdd2.AddDragToArea();
            slotAdd2.image.raycastTarget = true;

            index++;
        }
        // The index restarts so items are laid over the empty cells from the first one.
        index = 0;

        //Draw items
        foreach (Slot slot in inventorySlots)
        {
            int itemId = slot.itemId;
            int amount = slot.amount;

            int xAdd = 0;
            int yAdd = 0;


            ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);

            // A non-stackable item with amount 3 takes three cells, none of them showing a count.
            // A stackable item takes one cell showing its count.
            int i = amount;
            int amountOfItems = 0;
            if (ItemHandler.instance.IsStackable(itemId))
            {
                i = 1;
                amountOfItems = amount;
            }
            for (int k = 0; k < i; k++)
            {
                int finalamount = amountOfItems;
                int slotSize = 45;
                int slotPaddingInbetween = 5;
                int x = 5 + xAdd + (index % width) * (slotSize + slotPaddingInbetween);
                int y = -10 + yAdd - (index / width) * (slotSize + slotPaddingInbetween);

                ItemSlot slot_base = new ItemSlot();
                slot_base.itemId = itemId;
                // Every cell's payload carries the full stored amount, even for non-stackable
                // items spread over several cells, and ClickItem passes that amount on.
                slot_base.amount = amount;
                slot_base.bagId = storageBagId;


                LUI.LUIRect itemSlotContainer = LUI.LUI_Core.instance.AddContainer("Item", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(x, y), new Vector2(slotSize, slotSize), scrollView_Inventory.GetContentTransform());
                LUI.LUI_Core.instance.AddImage("InventorySlotWhite", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(slotSize, slotSize), itemSlotContainer);


                // The layers stack as the white slot, then the item icon, then the frame, each
                // added after the one below it.
                LUI.LUI_Image backgroundItem = LUI.LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(itemId), LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(slotSize, slotSize), itemSlotContainer);

                backgroundItem.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { itemId, backgroundItem }, UI_ItemTooltips.instance.Deactivate);
                backgroundItem.AddRightClickDown(RightClickItem, new object[] { slot_base });

                backgroundItem.AddClickDown(ClickItem, new object[] { slot_base });

                LUI.LUI_Core.instance.AddImage("Common/SkillIconFrame", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(slotSize, slotSize), itemSlotContainer);

                // Only stackable items have a count above zero. A count of exactly 1 gets an empty
                // label.
                if (finalamount > 0)
                {

                    LUI.LUI_Text textAmount = LUI.LUI_Core.AddText(15, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(3, -3), new Vector2(45, 45), backgroundItem, finalamount + "");
                    textAmount.AddOutline();
                    Color colorAmount = Color.white;


                    if (finalamount > 1)
                    {
                        string amountText = finalamount + "";
                        // Large counts are truncated and colour-coded: 25,600 shows "25K" in
                        // yellow, 3,400,000 shows "3M" in green, and a billion or more shows "B"
                        // in purple. Counts below 10,000 are shown in full in white.
                        if (finalamount >= 1000000000)
                        {
                            colorAmount = new Color(161f / 255f, 52f / 255f, 235f / 255f);
                            int amountB = (int)((float)finalamount / 1000000000f);
                            amountText = amountB.ToString("0") + "B";
                        }
                        else
                        if (finalamount >= 1000000)
                        {
                            colorAmount = Color.green;
                            int amountM = (int)((float)finalamount / 1000000f);
                            amountText = amountM.ToString("0") + "M";
                        }
                        else
                        if (finalamount >= 10000)
                        {
                            colorAmount = Color.yellow;
                            int amountK = (int)((float)finalamount / 1000f);
                            amountText = amountK.ToString("0") + "K";
                        }

                        textAmount.SetText(amountText + "");
                    }
                    else
                    {
                        textAmount.SetText("");
                    }


                    textAmount.SetTextColor(colorAmount);

                }


                index++;
            }

        }

        // Height rounds rows up. 12 slots give Ceil(2.4)=3 rows, a 150 content height, so a
        // partly filled last row is counted.
        SetWindowSize(new Vector2(5 + width * 50, 50 + Mathf.Ceil((float)slots / (float)width) * 50));

        // Uses the capacity rather than the number of items, so the content matches the empty-cell
        // grid.
        scrollView_Inventory.SetContentHeight(Mathf.Ceil((float)slots / (float)width) * 50);

    }

    /// <summary>
    /// The menu opens only while the player still holds the bag, or for bag 9055. Otherwise the
    /// window closes.
    /// </summary>
    void RightClickItem(object[] vars)
    {

        if (UI_Inventory.instance.HasItem(storageBagId) || storageBagId == 9055)
        {

            ItemSlot info = (ItemSlot)vars[0];
            UI_RightClickMenu.instance.Activate(info);

        }
        else
        {
            Close(null);
        }
    }
    void ClickItem(object[] vars)
    {

        ItemSlot info = (ItemSlot)vars[0];
        // After taking the item, the bag's own slot in the player inventory updates its amount,
        // then this window redraws from the changed variable.
        if (UI_Inventory.instance.HasItem(storageBagId) || storageBagId == 9055)
        {
            StorageBagHandler.instance.TakeItemFromStorageBag(storageBagId, info.itemId, info.amount, false);

            var slot = UI_Inventory.instance.FindSlotByItemId(storageBagId);
            if (slot != null)
            {
                slot.UpdateAmount();
            }
            DrawItems();
        }
        else
        {
            Close(null);
        }
    }


    /// <summary>
    /// One parsed id and amount pair from the saved contents string.
    /// </summary>
    public class Slot
    {
        public int itemId;
        public int amount;
    }

    /// <summary>
    /// The payload given to the click handlers and the right-click menu. bagId carries which bag
    /// the item came from.
    /// </summary>
    public class ItemSlot
    {
        internal int amount;
        internal int itemId;
        public int bagId;
    }


    private void Update()
    {
        UpdateDrag();

        if (dragging)
        {
            // Saved every frame while dragging, as integer "x,y" under "SBPos-" followed by the
            // bag id.
            Variables.instance.SetVarString("SBPos-" + storageBagId, (int)dragBar.GetPosition().x + "," + (int)dragBar.GetPosition().y);
        }
    }
}
