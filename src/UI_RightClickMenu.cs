/*
 * Builds and shows a right-click context menu whose rows depend on what was clicked: an inventory,
 * bank or storage-bag slot, a shop item, a notepad entry, a save, a death-location marker, or a
 * list of raycast hits in the world. Activate checks the runtime type of its one argument,
 * rebuilds the panel, and then runs every option builder in a fixed order. Each builder returns at
 * once unless its own argument is non-null, and the builders share a row counter passed by ref, so
 * rows stack 25 px apart. Each row's callback either queues a player command or calls another
 * singleton handler, and most of them finish by calling Deactivate, which destroys the panel.
 * Update keeps the open panel on screen and closes it when the cursor leaves up or to the left.
 */
using System;
using System.Collections.Generic;
using LUI;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Construction;
using Assets.Scripts.Handlers;
using Assets.Scripts.UI;
using Handlers;

public class UI_RightClickMenu : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and reached by other code as the shared menu.
    /// </summary>
    public static UI_RightClickMenu instance;
    /// <summary>
    /// Rebuilt on every Activate and destroyed by Deactivate. Every button, icon and price text is
    /// parented under its transform, so destroying it removes the whole menu.
    /// </summary>
    public LUI_Image container;
    /// <summary> On activation, this value will be set to the cursor position on the screen. </summary>
    public Vector2 cursorStartPos;
    /// <summary>
    /// True from Activate until Deactivate. It gates the per-frame clamp and the leave check in
    /// Update.
    /// </summary>
    private bool active;
    /// <summary>
    /// Written by Interact_OpenShop and read later by OpenShop when the queued interact command
    /// calls it. OpenShop takes no arguments, so the id has to wait in this field.
    /// </summary>
    private int selectedShopId;
    /// <summary>
    /// Filled by StartTakeAllItems with the loot scripts under the clicked point. TakeAllItems
    /// walks it once the queued interact reaches the first pile.
    /// </summary>
    public List<Interactable_Loot> takeAllItemsList = new List<Interactable_Loot>();
    /// <summary>
    /// Width of the widest row so far, in pixels. Activate resets it to 0, AddButton only ever
    /// raises it, and the shop price rows force it to at least 210. Activate then uses it as the
    /// panel width.
    /// </summary>
    public float currentPreferredWidth;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
    }

    /// <summary>
    /// Overload matching the object-array callback style used by the buttons; only element 0 is
    /// read.
    /// </summary>
    public void Activate(object[] vars) { Activate(vars[0]); }
    /// <summary>
    /// Recognised argument types are the eight checked below. Any other object, or null, leaves
    /// every local null, so the menu shows only Cancel.
    /// </summary>
    public void Activate(object o)
    {
        UI_Inventory.ItemSlot itemslot = null;
        UI_Bank.ItemSlot bankitemslot = null;
        RaycastHit[] raycastList = null;
        UI_Shop.ShopItem shopItem = null;
        UI_Notepad.RightClickPacket noteRightClickPacket = null;
        UI_StorageBag.ItemSlot storageBagItemSlot = null;
        SaveHandler.Save save = null;
        RespawnPointHandler.RightClickPacket deathLocationPacket = null;
        // Each "is" test is independent, but a single object can only match its own runtime type,
        // so in practice at most one local is set.
        if (o is UI_Inventory.ItemSlot) itemslot = (UI_Inventory.ItemSlot)o;
        if (o is RaycastHit[]) raycastList = (RaycastHit[])o;
        if (o is UI_Shop.ShopItem) shopItem = (UI_Shop.ShopItem)o;
        if (o is UI_StorageBag.ItemSlot) storageBagItemSlot = (UI_StorageBag.ItemSlot)o;
        if (o is UI_Bank.ItemSlot) bankitemslot = (UI_Bank.ItemSlot)o;
        if (o is RespawnPointHandler.RightClickPacket) deathLocationPacket = (RespawnPointHandler.RightClickPacket)o;
        if (o is UI_Notepad.RightClickPacket) noteRightClickPacket = (UI_Notepad.RightClickPacket)o;
        if (o is SaveHandler.Save) save = (SaveHandler.Save)o;

        // Set before the panel exists so that Update clamps and tracks it from the next frame on.
        active = true;

        LUI_Core.instance.Setup();
        currentPreferredWidth = 0;

        // Destroys a menu that is still open, so a second right-click replaces the old panel
        // instead of stacking a new one on top.
        if (container != null) container.Destroy();
        // The 210 by 200 size is only a starting value; SetSize below replaces it once the rows
        // have been counted.
        container = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground",
                                               Position.topLeft, Position.topLeft,
                                               Vector2.zero,
                                               new Vector2(210, 200)
                                              );
        // Deactivate fills the third hover-callback slot of the panel, so that hover event closes
        // the menu as well as Update's leave check.
        container.AddMouseHover(null, null, Deactivate);
        // Row index shared with every builder through ref. Row n is placed at y = -5 - 25n, so
        // after three rows the counter is 3 and the next row sits at -80.
        int counter = 0;

        // The order of these calls fixes the order of the groups from top to bottom. Each call
        // continues from the counter the previous one left.
        BankItemOptions(bankitemslot, ref counter);
        InventoryItemOptions(itemslot, ref counter);
        RayCastListOptions(raycastList, ref counter);
        ShopItemOptions(shopItem, ref counter);
        ItemInStorageBagOptions(storageBagItemSlot, ref counter);
        Notepad(noteRightClickPacket, ref counter);
        Save(save, ref counter);
        DeathLocation(deathLocationPacket, ref counter);

        // Cancel always comes last, after whatever rows the builders added.
        AddButton("Cancel", new Vector2(5, (-5) - (counter * 25)), Deactivate, null);
        counter++;
        // Height is 10 + 25 per row. For example, four option rows plus Cancel give a counter of 5
        // and a height of 135, which is 125 for the rows plus 5 px of padding above and below.
        container.SetSize(currentPreferredWidth, 10 + (counter * 25));
        // The offset of minus half the width centres the panel horizontally on the cursor; the y
        // offset is 10.
        container.FollowCursor(new Vector2(-currentPreferredWidth * 0.5f, 10));
        container.ClampRectToScreen();
        container.BringToFront();
        // Taken after the clamp, so it holds the panel's final on-screen position, which may
        // differ from the raw cursor when the panel was pushed back inside the screen. Update
        // measures from this point.
        cursorStartPos = container.GetAbsolutePosition();
    }

    private void Update()
    {
        if (active)
        {
            // The clamp runs every frame, so the panel stays inside the screen if it moves or the
            // screen changes size.
            container.ClampRectToScreen();
            // Unity mouse coordinates grow to the right and upward. The menu closes once the
            // cursor is more than 25 px left of, or 25 px above, the stored position. Moving right
            // or down, into the panel body, does not trigger this check.
            if (Input.mousePosition.x < cursorStartPos.x - 25 || Input.mousePosition.y > cursorStartPos.y + 25)
            {
                Deactivate();
            }
        }
    }

    /// <summary>
    /// Queues two player commands. The first is a move that replaces the queue and stops within the
    /// NPC's custom distance, or within 2 when that is 0. The second is an interact whose callback
    /// is UI_Bank.Activate. The interact command gets the raw custom distance even when it is 0.
    /// </summary>
    private void Interact_Bank(object[] vars)
    {
        var obj = vars[0];
        // The cast throws if element 0 is not an NPC.
        NPC npcScript = (NPC)obj;
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
        {
            overrideQueue = true,
            customDistance = npcScript.customInteractDistance == 0 ? 2f : npcScript.customInteractDistance,
            inputPosition = Utils.GetPositionFromObject(obj)
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Interact
        {
            target = obj,
            customDistance = npcScript.customInteractDistance,
            methodToCall = UI_Bank.instance.Activate
        });
        Deactivate();
    }

    /// <summary>
    /// Same pattern as Interact_Bank, but the move defaults to distance 0, targets the NPC's
    /// transform position, and the interact command has no callback.
    /// </summary>
    private void Interact_Npc(object[] vars)
    {
        NPC npcScript = (NPC)vars[0];
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
        {
            overrideQueue = true,
            customDistance = npcScript.customInteractDistance == 0 ? 0f : npcScript.customInteractDistance,
            inputPosition = npcScript.transform.position
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Interact { target = npcScript, customDistance = npcScript.customInteractDistance });
        Deactivate();
    }

    /// <summary>
    /// Adds bag and furniture rows to an inventory item's menu. The storageAllItems branch and the
    /// storageItem branch exclude each other, while the constructable check runs in both cases. The
    /// OreBag arguments are item id, mode and amount, where mode 1 takes, mode 2 checks, and any
    /// other value fills.
    /// </summary>
    private void InventoryItemExtraOptions(UI_Inventory.ItemSlot itemSlot, ref int counter)
    {
        var item = itemSlot.GetItem();
        if (item.storageAllItems)
        {
            // This callback ignores its vars and opens the bag by the item's type id.
            AddButton("Open", new Vector2(5, (-5) - (counter * 25)), delegate
            {
                UI_StorageBagHandler.instance.OpenBag(item.typeId);
                Deactivate();
            }, new object[0]);
            counter++;
            AddButton("Check", new Vector2(5, (-5) - (counter * 25)), OreBag, new object[] { itemSlot.itemId, 2, 0 });
            counter++;
        }
        else if (item.storageItem.Count > 0)
        {
            // The "all" rows pass 100 as the amount. OreBag still caps a fill by free space and by
            // how many the inventory holds.
            AddButton("Fill 1", new Vector2(5, (-5) - (counter * 25)), OreBag, new object[] { itemSlot.itemId, 0, 1 });
            counter++;
            AddButton("Fill 5", new Vector2(5, (-5) - (counter * 25)), OreBag, new object[] { itemSlot.itemId, 0, 5 });
            counter++;
            AddButton("Fill all", new Vector2(5, (-5) - (counter * 25)), OreBag, new object[] { itemSlot.itemId, 0, 100 });
            counter++;
            AddButton("Take 1", new Vector2(5, (-5) - (counter * 25)), OreBag, new object[] { itemSlot.itemId, 1, 1 });
            counter++;
            AddButton("Take 5", new Vector2(5, (-5) - (counter * 25)), OreBag, new object[] { itemSlot.itemId, 1, 5 });
            counter++;
            AddButton("Take all", new Vector2(5, (-5) - (counter * 25)), OreBag, new object[] { itemSlot.itemId, 1, 100 });
            counter++;
            AddButton("Check", new Vector2(5, (-5) - (counter * 25)), OreBag, new object[] { itemSlot.itemId, 2, 0 });
            counter++;
        }

        // Furniture/constructables interaction.
        if (item.itemCategory.Contains(ItemHandler.ItemCategory.constructable))
        {
            AddButton("Place furniture", new Vector2(5, (-5) - (counter * 25)), PlaceFurniture, new object[] { itemSlot });
            counter++;
        }
    }

    /// <summary>
    /// Hands the slot's item definition to building mode and closes the menu; placing is left to
    /// the construction handler.
    /// </summary>
    public void PlaceFurniture(object[] vars)
    {
        UI_Inventory.ItemSlot item = (UI_Inventory.ItemSlot)vars[0];
        ConstructablesHandler.instance.StartBuildingMode(item.GetItem());
        Deactivate();
    }

    /// <summary>
    /// Bag contents are kept in a string variable named "storageItem-" plus the bag's type id, in
    /// the form "typeId,amount|typeId,amount". Mode 1 delegates to StorageBagHandler, mode 2
    /// reports the contents in chat, and any other mode fills the bag from the inventory. Every
    /// mode ends by refreshing the bag UI and the bag's inventory slot, then closing the menu.
    /// </summary>
    public void OreBag(object[] vars)
    {
        int itemId = (int)vars[0];
        ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
        int depositState = (int)vars[1];
        // Capacity that the fill and check messages compare against.
        int numberOfSlots = item.storageSize;
        string varname = "storageItem-" + item.typeId;
        if (depositState == 1)
        {
            int amountToMove = (int)vars[2];
            // Takes from entry index 0 with takeAll false; the handler decides what the amount
            // removes.
            StorageBagHandler.instance.TakeItemFromStorageBag(item.typeId, 0, amountToMove, false);
            UI_StorageBagHandler.instance.UpdateItems(item.typeId);
        }
        else if (depositState == 2)
        {
            // This count gives each stackable entry 1 and each non-stackable entry its amount. For
            // example, "5,30|7,2" with type 5 stackable and type 7 not counts 1 + 2 = 3 against
            // the capacity.
            if (item.storageAllItems)
            {
                var itemsInBag = 0;
                // An empty variable means nothing has been stored yet. Only non-empty strings are
                // split and parsed.
                if (Variables.instance.GetVarStringValue(varname) != "")
                {
                    string[] itemStrings = Variables.instance.GetVarStringValue(varname).Split('|');
                    foreach (string itemStr in itemStrings)
                    {
                        var item2 = JalvetraRuntimeUtils.StringToInt(itemStr.Split(',')[0]);
                        var amount = JalvetraRuntimeUtils.StringToInt(itemStr.Split(',')[1]);
                        if (ItemHandler.instance.IsStackable(item2))
                        {
                            itemsInBag++;
                        }
                        else
                        {
                            itemsInBag += amount;
                        }
                    }
                }

                // The header line appears only when the count is positive; the per-entry lines
                // follow it.
                if (itemsInBag > 0)
                {
                    UI_Chatbox.instance.AddChatMessage("There " + (itemsInBag == 1 ? "is " : "are ") + itemsInBag + "/" + numberOfSlots + " items in the bag:", UI_Chatbox.MessageType.gameplay);
                }
                if (Variables.instance.GetVarStringValue(varname) != "")
                {
                    var itemsMsg = false;
                    string[] itemStrings = Variables.instance.GetVarStringValue(varname).Split('|');
                    foreach (string itemStr in itemStrings)
                    {
                        var item2 = JalvetraRuntimeUtils.StringToInt(itemStr.Split(',')[0]);
                        var amount = JalvetraRuntimeUtils.StringToInt(itemStr.Split(',')[1]);
                        // Entries with amount 0 are skipped. If every entry is skipped, the bag is
                        // reported empty even though the string is not blank.
                        if (amount > 0)
                        {
                            UI_Chatbox.instance.AddChatMessage("- " + amount + " " + ItemHandler.instance.GetItem(item2).itemName, UI_Chatbox.MessageType.gameplay);
                            itemsMsg = true;
                        }
                    }
                    if (!itemsMsg)
                    {
                        UI_Chatbox.instance.AddChatMessage("The bag is empty.", UI_Chatbox.MessageType.gameplay);
                    }
                }
                else
                {
                    UI_Chatbox.instance.AddChatMessage("The bag is empty.", UI_Chatbox.MessageType.gameplay);
                }
            }
            else
            {
                // Unlike the branch above, this sums raw amounts with no stackable rule, so
                // "5,30|7,2" reports 32.
                int itemCount = 0;
                if (Variables.instance.GetVarStringValue(varname) != "")
                {
                    string[] itemStrings = Variables.instance.GetVarStringValue(varname).Split('|');
                    foreach (string itemStr in itemStrings)
                    {
                        int itemTypeId = JalvetraRuntimeUtils.StringToInt(itemStr.Split(',')[0]);
                        int itemAmount = JalvetraRuntimeUtils.StringToInt(itemStr.Split(',')[1]);
                        itemCount += itemAmount;
                    }
                }
                if (itemCount == 0)
                {
                    UI_Chatbox.instance.AddChatMessage("The bag is empty.", UI_Chatbox.MessageType.gameplay);
                }
                else
                {
                    UI_Chatbox.instance.AddChatMessage("There " + (itemCount == 1 ? "is " : "are ") + itemCount + "/" + numberOfSlots + " items in the bag.", UI_Chatbox.MessageType.gameplay);
                }
            }
        }
        else
        {
            // The amount is read only in fill mode; a check button can therefore pass 0 in that
            // slot.
            int amountToMove = (int)vars[2];
            int targetItemId = 0;
            // An optional fourth element is an inventory slot index. The item in that slot becomes
            // the only type to move, while 0 means any type the bag allows.
            if (vars.Length > 3 && vars[3] is int)
                targetItemId = UI_Inventory.instance.GetSlotByIndex((int)vars[3]).itemId;

            // For a bag that accepts all items, the target type is first added to the bag's
            // allowed list, with no duplicates, and the actual move is done by StorageBagHandler.
            if (item.storageAllItems)
            {
                if (!item.storageItem.Contains(targetItemId))
                {
                    item.storageItem.Add(targetItemId);
                }
                StorageBagHandler.instance.AddItemToStorageBag(itemId, targetItemId, amountToMove);
            }
            else
            {
                bool itemAdded = false;

                foreach (int itemId2 in item.storageItem)
                {
                    // With a target set, every allowed type except the target is skipped, and so
                    // is a target equal to the bag's own type, so a bag is never put into itself.
                    if (targetItemId != 0 && itemId2 != targetItemId) continue;
                    if (targetItemId != 0 && targetItemId == item.typeId) continue;
                    ItemHandler.Item itemToMove = ItemHandler.instance.GetItem(itemId2);

                    // The stored string is parsed again on every pass, because an earlier pass may
                    // already have rewritten it.
                    int itemsInBag = 0;
                    Dictionary<int, int> itemsInContainer = new Dictionary<int, int>();
                    if (Variables.instance.GetVarStringValue(varname) != "")
                    {
                        string[] itemStrings = Variables.instance.GetVarStringValue(varname).Split('|');
                        foreach (string itemStr in itemStrings)
                        {
                            int itemTypeId = JalvetraRuntimeUtils.StringToInt(itemStr.Split(',')[0]);
                            int itemAmount = JalvetraRuntimeUtils.StringToInt(itemStr.Split(',')[1]);
                            // Entries with type 0 or amount 0 are left out of the dictionary, so
                            // rewriting the string below drops them.
                            if (itemTypeId != 0 && itemAmount != 0)
                            {
                                itemsInBag += itemAmount;
                                itemsInContainer.Add(itemTypeId, itemAmount);
                            }
                        }
                    }
                    int amountInInventory = UI_Inventory.instance.CountItem(itemId2);
                    // Can be zero or negative when the bag is at or over capacity.
                    int spaceLeftInBag = numberOfSlots - itemsInBag;
                    int itemsRemainingSlots = UI_Inventory.instance.CountEmptySlots(); //The amount of slots in your inventory not containing an item.
                    string itemName = itemToMove.GetItemName();
                    if (depositState == 0)
                    {
                        // Going ahead requires free space, or a stackable type that already has an
                        // entry in the bag.
                        if (spaceLeftInBag > 0 || (ItemHandler.instance.IsStackable(itemToMove.typeId) && itemsInContainer.ContainsKey(itemToMove.typeId)))
                        {
                            if (amountInInventory > 0)
                            {
                                // Moves the smallest of free space, inventory count and requested
                                // amount. For example, with capacity 28, 20 already stored, 12 in
                                // the inventory and "Fill 5", it moves min(8, 12, 5) = 5 and
                                // reports (25/28).
                                int amountMoving = Mathf.Min(new int[] { spaceLeftInBag, amountInInventory, amountToMove });
                                if (amountMoving > 0)
                                {
                                    UI_Inventory.instance.RemoveItem(itemId2, amountMoving);
                                    string items = "";

                                    // The zero entry is added first so that the read and update
                                    // below find a key for a type that is new to the bag.
                                    if (!itemsInContainer.ContainsKey(itemToMove.typeId))
                                    {
                                        itemsInContainer.Add(itemToMove.typeId, 0);
                                    }
                                    int amountInBag = itemsInContainer[itemId2];
                                    itemsInContainer[itemToMove.typeId] = amountInBag + amountMoving;

                                    // Writes every entry back as "type,amount|" and then removes
                                    // the final separator. The dictionary is never empty at this
                                    // point, because it has just received the moved type.
                                    foreach (KeyValuePair<int, int> itemPair in itemsInContainer)
                                    {
                                        items += itemPair.Key + "," + itemPair.Value + "|";
                                    }
                                    items = items.Remove(items.Length - 1);
                                    Variables.instance.SetVarString(varname, items);
                                    UI_Chatbox.instance.AddChatMessage("You add " + amountMoving + " " + itemName + " to the bag. (" + (itemsInBag + amountMoving) + "/" + numberOfSlots + ")", UI_Chatbox.MessageType.gameplay);
                                    itemAdded = true;
                                }
                            }
                        }
                        else
                        {
                            // Stops looping over the remaining types. Since nothing was added, the
                            // "don't have anything" message below is also printed.
                            UI_Chatbox.instance.AddChatMessage("The bag is full!", UI_Chatbox.MessageType.gameplay);
                            break;
                        }
                    }
                }

                // Also shown when all allowed types were skipped or the inventory held none of
                // them.
                if (!itemAdded)
                {
                    UI_Chatbox.instance.AddChatMessage("You don't have anything to put in the bag.", UI_Chatbox.MessageType.gameplay);
                }
            }
        }
        // Refreshes the bag window and the amount shown on the bag's own inventory slot, if the
        // bag is still in the inventory.
        UI_StorageBagHandler.instance.UpdateItems(itemId);
        if (UI_Inventory.instance.FindSlotByItemId(item.typeId) != null)
        {
            UI_Inventory.instance.FindSlotByItemId(item.typeId).UpdateAmount();
        }
        Deactivate();
    }

    private void OpenShop()
    {
        // Reads the shop id that Interact_OpenShop stored before queuing the interact command.
        ShopHandler.instance.OpenShop(selectedShopId);
    }

    /// <summary>
    /// Expects element 0 to be the target and element 1 its shop id. It walks to within 2 units,
    /// and the interact command then opens that shop through OpenShop.
    /// </summary>
    private void Interact_OpenShop(object[] vars)
    {
        var obj = vars[0];
        selectedShopId = (int)vars[1];
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
        {
            overrideQueue = true,
            customDistance = 2f,
            inputPosition = Utils.GetPositionFromObject(obj)
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Interact
        {
            target = obj,
            methodToCall = OpenShop
        });
        Deactivate();
    }

    private void AddQuestMarker(object[] vars)
    {
        Deactivate();
    }

    /// <summary>
    /// A Trade row appears for any NPC with a non-zero shop id. The debug quest-marker row needs a
    /// dev build, debug mode, an open quest tracker and a selected quest; its label shows the quest
    /// id and current phase.
    /// </summary>
    private void NpcExtraOptions(NPC npc, ref int counter)
    {
        if (npc.shopId != 0)
        {
            AddButton("Trade - " + npc.npcName, new Vector2(5, (-5) - (counter * 25)), Interact_OpenShop, new object[] { npc, npc.shopId });
            counter++;
        }
        if (GameHandler.devBuild && CBDebug.instance.debug && UI_QuestTracker.instance.active)
        {
            if (UI_QuestTracker.instance.currentQuestId != 0)
            {
                AddButton("(Debug) Add quest marker Q" + UI_QuestTracker.instance.currentQuestId + " phase " + QuestHandler.instance.getQuestPhase(UI_QuestTracker.instance.currentQuestId), new Vector2(5, (-5) - (counter * 25)), AddQuestMarker, new object[] { npc });
                counter++;
            }
        }
    }

    /// <summary>
    /// One custom NPC row. optionName is both the row label prefix and the string passed to
    /// StartInteractCommand, and checks is evaluated by CBActions.CheckCBChecks to decide whether
    /// the row appears.
    /// </summary>
    public class RightClickOption
    {
        public string optionName;
        public string checks;
    }

    /// <summary>
    /// The Delete row passes the save straight to the save handler; no Deactivate call is wrapped
    /// around it here.
    /// </summary>
    private void Save(SaveHandler.Save save, ref int counter)
    {
        if (save == null)
        {
            return;
        }
        AddButton("Delete", new Vector2(5, -5 - (counter * 25)), SaveHandler.instance.AttemptDeleteSave, new object[] { save });
        counter++;
    }

    /// <summary>
    /// Edit and Delete both call UI_Notepad.Delete with the same text and text element. Only the
    /// third element differs: true for Edit and false for Delete.
    /// </summary>
    private void Notepad(UI_Notepad.RightClickPacket packet, ref int counter)
    {
        if (packet == null) return;

        AddButton("Move up", new Vector2(5, -5 - (counter * 25)), UI_Notepad.instance.MoveUp, new object[] { packet.text });
        counter++;
        AddButton("Move down", new Vector2(5, -5 - (counter * 25)), UI_Notepad.instance.MoveDown, new object[] { packet.text });
        counter++;
        AddButton("Edit", new Vector2(5, -5 - (counter * 25)), UI_Notepad.instance.Delete, new object[] { packet.text, packet.luitext, true });
        counter++;
        AddButton("Delete", new Vector2(5, -5 - (counter * 25)), UI_Notepad.instance.Delete, new object[] { packet.text, packet.luitext, false });
        counter++;
    }

    /// <summary>
    /// A single row. Setting the timer to 0 and removing every HUD icon named "DeathLocation"
    /// clears the markers, and the row then closes the menu.
    /// </summary>
    private void DeathLocation(RespawnPointHandler.RightClickPacket packet, ref int counter)
    {
        if (packet == null) return;

        AddButton("Remove all markers", new Vector2(5, -5 - (counter * 25)), delegate
        {
            RespawnPointHandler.instance.showDeathLocationTimer = 0;
            UI_HUDIcons.instance.RemoveAllIconsByName("DeathLocation");
            Deactivate();
        }, null);
        counter++;
    }

    /// <summary>
    /// Calls Interact on each gathered pile in list order and stops at the first one that returns
    /// false, leaving the rest on the ground.
    /// </summary>
    private void TakeAllItems()
    {
        foreach (var itemScript in takeAllItemsList)
        {
            bool validInteraction = itemScript.Interact();
            if (!validInteraction)
            {
                break; 
            }
        }
        Deactivate();
    }

    /// <summary> Shortened RayCastListOption call specifically for the generic Loot-item. </summary>
    private void StartTakeAllItems(object[] vars)
    {
        RaycastHit[] list = (RaycastHit[])vars[0];
        foreach (var item in list)
        {
            // GetComponent looks only at the collider's own object, while RayCastListOptions
            // searches parents, so only loot scripts on the hit object itself are gathered here.
            GameObject itemObject = item.collider.gameObject;
            Interactable_Loot script = itemObject.GetComponent<Interactable_Loot>();
            if (script != null)
            {
                //The first item in the list is the item that will get the 'MoveTo' attached to it, after we move to it.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
                {
                    overrideQueue = true,
                    inputPosition = itemObject.transform.position
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Interact
                {
                    target = script,
                    methodToCall = TakeAllItems
                });
                break;
            }
        }
        // Cleared and refilled on every call, so only piles from the latest Take all are kept.
        takeAllItemsList.Clear();
        foreach (var item in list)
        {
            GameObject itemObject = item.collider.gameObject;
            Interactable_Loot script = itemObject.GetComponent<Interactable_Loot>();
            if (script != null)
            {
                takeAllItemsList.Add(script);
            }
        }
        Deactivate();
    }

    /// <summary>
    /// Each hit gets at most one main group, chosen in the order loot, football, interactable, NPC,
    /// network player. A constructable pick-up row is added on top of that group. After the loop
    /// come Take all when more than one loot pile was found, then Move here, then a debug teleport
    /// to the first hit's point.
    /// </summary>
    private void RayCastListOptions(RaycastHit[] list, ref int counter)
    {
        if (list == null || list.Length == 0) return;
        int lootAmount = 0;
        foreach (var item in list)
        {
            GameObject itemObject = item.collider.gameObject;
            // GetComponentInParent also finds scripts on ancestor objects, so hits on child
            // colliders still resolve to their owner.
            Interactable_Loot lootScript = itemObject.GetComponentInParent<Interactable_Loot>();
            Interactable interactableScript = itemObject.GetComponentInParent<Interactable>();
            NPC npcScript = itemObject.GetComponentInParent<NPC>();
            NetworkPlayer netPlayerScript = itemObject.GetComponentInParent<NetworkPlayer>();
            Football footballScript = itemObject.GetComponentInParent<Football>();
            ConstructableBase baseCtblScript = itemObject.GetComponentInParent<Assets.Scripts.Construction.ConstructableBase>();
            if (lootScript != null)
            {
                lootAmount++;
                // Ids above 1000000 draw a 25 px banknote image with the item's icon on top of it,
                // 22 px wide, shifted by 1 px and at 70% alpha. Other ids draw only the plain 25
                // px icon.
                if (lootScript.itemId > 1000000)
                {
                    LUI_Core.instance.AddImage(
                                           "Inventory/Banknote",
                                           Position.topLeft,
                                           Position.topLeft,
                                           new Vector2(5, (-5) - (counter * 25)),
                                           new Vector2(25, 25),
                                           container.GetParentTransform()
                                          );
                    LUI_Core.instance.AddImage(
                                              UI_Inventory.instance.GetItemIcon(lootScript.itemId),
                                              Position.topLeft,
                                              Position.topLeft,
                                              new Vector2(6, -5 - (counter * 25) - 1),
                                              new Vector2(22, 22),
                                              container.GetParentTransform()
                                            ).SetImageAlpha(0.7f);
                }
                else
                {
                    LUI_Core.instance.AddImage(
                                              UI_Inventory.instance.GetItemIcon(lootScript.itemId),
                                              Position.topLeft,
                                              Position.topLeft,
                                              new Vector2(5, (-5) - (counter * 25)),
                                              new Vector2(25, 25),
                                              container.GetParentTransform()
                                             );
                }
                // The count appears in the label only for stacks larger than 1. Take rows start at
                // x = 30 to leave room for the icon, and AddButton adds that 30 to the width it
                // records.
                if (lootScript.amount > 1)
                {
                    AddButton("Take - " + lootScript.amount + " " + ItemHandler.instance.GetItem(lootScript.itemId).GetItemName(), new Vector2(30, (-5) - (counter * 25)), Interact, new object[] { lootScript });
                }
                else
                {
                    AddButton("Take - " + ItemHandler.instance.GetItem(lootScript.itemId).GetItemName(), new Vector2(30, (-5) - (counter * 25)), Interact, new object[] { lootScript });
                }
                counter++;
            }
            else if (footballScript != null)
            {
                // The three rows pass strength 0, 1 or 2 together with the football's Interactable
                // and the Football script; Football maps these to speed and delay.
                AddButton("Weak kick", new Vector2(5, (-5) - (counter * 25)), Football, new object[] { 0, footballScript.interactable, footballScript });
                counter++;
                AddButton("Kick", new Vector2(5, (-5) - (counter * 25)), Football, new object[] { 1, footballScript.interactable, footballScript });
                counter++;
                AddButton("Strong kick", new Vector2(5, (-5) - (counter * 25)), Football, new object[] { 2, footballScript.interactable, footballScript });
                counter++;
            }
            else if (interactableScript != null)
            {
                // The label comes from the object's own action name if it has one, otherwise
                // "Enter" for teleporter doors, and "Interact" for everything else.
                if (interactableScript.actionName != null && interactableScript.actionName != "")
                {
                    AddButton(interactableScript.actionName + " - " + interactableScript.objectName, new Vector2(5, (-5) - (counter * 25)), Interact, new object[] { interactableScript });
                }
                else if (interactableScript is Interactable_TeleporterDoor)
                {
                    AddButton("Enter - " + interactableScript.objectName, new Vector2(5, (-5) - (counter * 25)), Interact, new object[] { interactableScript });
                }
                else
                {
                    AddButton("Interact - " + interactableScript.objectName, new Vector2(5, (-5) - (counter * 25)), Interact, new object[] { interactableScript });
                }
                counter++;
            }
            else if (npcScript != null)
            {
                if (npcScript.interactable)
                {
                    AddButton("Talk to - " + npcScript.npcName, new Vector2(5, (-5) - (counter * 25)), Interact, new object[] { npcScript });
                    counter++;
                }
                // Attack is hidden for NPCs that cannot fight or have the option turned off, while
                // Inspect below needs only canFight.
                if (npcScript.canFight && !npcScript.disableAttackOption)
                {
                    AddButton("Attack - " + npcScript.npcName + " (Lv. " + npcScript.level + ")", new Vector2(5, (-5) - (counter * 25)), Attack, new object[] { npcScript });
                    counter++;
                }
                foreach (var rightClickOption in npcScript.rightClickOptions)
                {
                    // Each custom option appears only when its checks string passes
                    // CBActions.CheckCBChecks, with this menu given as context.
                    if (CBActions.instance.CheckCBChecks(rightClickOption.checks, this))
                    {
                        AddButton(rightClickOption.optionName + " - " + npcScript.npcName, new Vector2(5, -5 - (counter * 25)), NpcRightClickOption, new object[] { npcScript, rightClickOption.optionName });
                        counter++;
                    }
                }

                if (npcScript.canFight)
                {
                    AddButton("Inspect - " + npcScript.npcName, new Vector2(5, (-5) - (counter * 25)), InspectNpc, new object[] { npcScript });
                    counter++;
                }
                // Compared against the empty string only, so a null description still gets an
                // Examine row.
                if (npcScript.description != "")
                {
                    AddButton("Examine - " + npcScript.npcName, new Vector2(5, (-5) - (counter * 25)), Examine, new object[] { npcScript });
                    counter++;
                }

                NpcExtraOptions(npcScript, ref counter);
            }
            else if (netPlayerScript != null)
            {
                AddButton("Inspect - " + netPlayerScript.playerName, new Vector2(5, (-5) - (counter * 25)), NetworkPlayersHandler.instance.InspectPlayer, new object[] { netPlayerScript });
                counter++;
            }
            // Not part of the else-if chain, so a loot pile or NPC that is also a constructable
            // gets a Pick up row too.
            if (baseCtblScript != null)
            {
                ConstructableBase baseCtbl = baseCtblScript;
                // Unity's bool conversion is false for a destroyed component, which skips objects
                // removed since the raycast.
                if (baseCtbl)
                {
                    // Rows appear only when the prefab id resolves to a template, whose name forms
                    // the label.
                    var templ = ConstructablesHandler.instance.GetCtblPrefabTemplate(baseCtbl.prefabId);
                    if (templ != null)
                    {

                        AddButton("Pick up - " + templ.name, new Vector2(5, -5 - counter * 25), delegate 
                        {
                            ConstructablesHandler.instance.InteractConstructable(baseCtbl, ConstructablesHandler.InteractionAction.PICK_UP);
                            Deactivate();
                        }, null); 
                        counter++;
                    }
                }
            }
        }
        if (lootAmount > 1)
        {
            AddButton("Take all", new Vector2(5, (-5) - (counter * 25)), StartTakeAllItems, new object[] { list });
            counter++;
        }
        // Safe to index because empty lists return at the top. The first hit's point is where the
        // player walks or teleports.
        AddButton("Move here", new Vector2(5, (-5) - (counter * 25)), MoveTo, new object[] { list[0].point });
        counter++;
        if (GameHandler.devBuild)
        {
            AddButton("Teleport here (debug)", new Vector2(5, (-5) - (counter * 25)), TeleportTo, new object[] { list[0].point });
            counter++;
        }
    }

    /// <summary>
    /// Opens the bestiary at the NPC's type id. A non-NPC argument just closes the menu.
    /// </summary>
    private void InspectNpc(object[] vars)
    {
        NPC script = null;
        if (vars[0] is NPC) script = (NPC)vars[0];

        if (script != null)
        {
            UI_Bestiary.instance.OpenBestiaryByNpcTypeId(new object[] { script.npcTypeId });
        }
        Deactivate();
    }

    private void Examine(object[] vars)
    {
        NPC script = null;
        if (vars[0] is NPC) script = (NPC)vars[0];

        if (script != null)
        {
            // Posts the description to chat as a gameplay message, with null shown as an empty
            // line.
            UI_Chatbox.instance.AddChatMessage(script.description ?? "", UI_Chatbox.MessageType.gameplay);
        }

        Deactivate();
    }

    private void ConsumeItem(object[] vars)
    {
        UI_Inventory.instance.ConsumeItemEffects((UI_Inventory.ItemSlot)vars[0]);
        Deactivate();
    }

    private void DepositItem(object[] vars)
    {
        // Expects the inventory slot, an amount and an all flag, and passes null as the second
        // argument of DepositItemToBank.
        UI_Inventory.instance.DepositItemToBank((UI_Inventory.ItemSlot)vars[0], null, (int)vars[1], (bool)vars[2]);
        Deactivate();
    }

    /// <summary>
    /// Callback of the amount slider opened by "Withdraw x". It reads the chosen amount from index
    /// 0 and the slot from index 1, after the slot that was handed to ShowAmountSlider.
    /// </summary>
    private void WithdrawX(object[] vars)
    {
        var value = (int)vars[0];
        UI_Bank.ItemSlot itemslot = (UI_Bank.ItemSlot)vars[1];
        UI_Bank.instance.WithdrawItem(itemslot, value, false);
        Deactivate();
    }

    private void WithdrawBankItem(object[] vars)
    {
        // Expects the bank slot, an amount and an all flag, in that order.
        UI_Bank.instance.WithdrawItem((UI_Bank.ItemSlot)vars[0], (int)vars[1], (bool)vars[2]);
        Deactivate();
    }

    /// <summary>
    /// The slot's bagId serves three purposes: it picks the bag to take from, the bag window to
    /// refresh, and the inventory slot whose amount display is updated.
    /// </summary>
    private void WithdrawStorageBagItem(object[] vars)
    {
        UI_StorageBag.ItemSlot itemslot = (UI_StorageBag.ItemSlot)vars[0];
        int amount = (int)vars[1];
        bool takeAll = (bool)vars[2];

        StorageBagHandler.instance.TakeItemFromStorageBag(itemslot.bagId, itemslot.itemId, amount, takeAll);
        UI_StorageBagHandler.instance.UpdateItems(itemslot.bagId);
        if (UI_Inventory.instance.FindSlotByItemId(itemslot.bagId) != null)
        {
            UI_Inventory.instance.FindSlotByItemId(itemslot.bagId).UpdateAmount();
        }

        Deactivate();
    }

    /// <summary>
    /// Rows appear only while the bank window is open and the slot holds a real item. Stacks larger
    /// than 1 add fixed amounts, the amount minus one, a slider and Withdraw all. For example, a
    /// stack of 30 gives 1, 5, 10, 50, 29, x, all; the 50 row appears even though it is more than
    /// the slot holds.
    /// </summary>
    private void BankItemOptions(UI_Bank.ItemSlot itemslot, ref int counter)
    {
        if (itemslot == null) return;
        ItemHandler.Item item = ItemHandler.instance.GetItem(itemslot.itemId);
        if (item != null && item.typeId != 0 && UI_Bank.instance.active)
        {
            AddButton("Withdraw 1", new Vector2(5, (-5) - (counter * 25)), WithdrawBankItem, new object[] { itemslot, 1, false });
            counter++;
            if (itemslot.itemAmount > 1)
            {
                List<int> amounts = new List<int>() { 5, 10, 50, itemslot.itemAmount - 1 };
                foreach (var amount in amounts)
                {
                    AddButton("Withdraw " + amount, new Vector2(5, (-5) - (counter * 25)), WithdrawBankItem, new object[] { itemslot, amount, false });
                    counter++;
                }
                AddButton("Withdraw x", new Vector2(5, (-5) - (counter * 25)), delegate
                {
                    UI_Notifications.instance.ShowAmountSlider("How many?", "Ok", 1, itemslot.itemAmount, WithdrawX, new object[] { itemslot });
                    Deactivate();
                }, new object[] { itemslot });
                counter++;
                // Withdraw all passes amount 1 with the all flag set; the flag, not the number,
                // selects the whole stack.
                AddButton("Withdraw all", new Vector2(5, (-5) - (counter * 25)), WithdrawBankItem, new object[] { itemslot, 1, true });
                counter++;
            }
            AddButton("Info", new Vector2(5, (-5) - (counter * 25)), AssociatedCraftingRecipes, new object[] { itemslot.itemId });
            counter++;
        }
    }

    /// <summary>
    /// Rows for a real inventory item, in this order: bag and furniture extras, sell prices when a
    /// shop is open, equip, deposit when the bank is open, consume, read, use, split, info, drop,
    /// the follower give row, salvage lock and debug rows.
    /// </summary>
    private void InventoryItemOptions(UI_Inventory.ItemSlot itemslot, ref int counter)
    {
        if (itemslot == null) return;
        ItemHandler.Item item = ItemHandler.instance.GetItem(itemslot.itemId);
        if (item != null && item.typeId != 0)
        {
            InventoryItemExtraOptions(itemslot, ref counter);

            if (ShopHandler.instance.selectedShopId != 0)
            {
                // The shop's own currency cannot be sold back to it.
                if (item.typeId != ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId)
                {
                    //Sell item.
                    int cost = ShopHandler.instance.GetItemSellPrice(item.typeId);
                    // A price of 0 or less hides every Sell row.
                    if (cost > 0)
                    {
                        // Price rows are 200 px buttons placed at x = 5, so the panel needs at
                        // least 210 to fit them with a 5 px margin on the right.
                        if (currentPreferredWidth < 210) currentPreferredWidth = 210;

                        LUI_Button LUIbutton;
                        // A single item gets a plain "Sell" label and a stack gets "Sell 1". The
                        // price text sits at the right end with the currency icon to its right,
                        // and the larger rows show the per-unit price multiplied by their amount.
                        LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", "Sell" + (itemslot.itemAmount == 1 ? "" : " 1"), 12, Position.topLeft, Position.topLeft, new Vector2(5, (-5) - (counter * 25)), new Vector2(200, 25), SellShopItem, new object[] { item.typeId, 1 }, container.GetParentTransform());
                        LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
                        LUIbutton.text.SetHorizontalStretch(0, 1, 5, 5);
                        LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-28, 0), new Vector2(100, 25), LUIbutton.image.GetParentTransform(), cost.ToString());
                        LUI_Core.instance.AddImage(
                                                UI_Inventory.instance.GetItemIcon(ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId),
                                                Position.topRight,
                                                Position.topRight,
                                                new Vector2(-5, 0),
                                                new Vector2(25, 25),
                                                LUIbutton.image.GetParentTransform()
                                             );
                        counter++;
                        // Sell 5 appears when the slot holds 5, or when HasItem reports 5 of this
                        // id in the inventory, so unstacked copies spread over several slots count
                        // too. The 10 and 20 rows follow the same rule.
                        if (itemslot.itemAmount >= 5 || UI_Inventory.instance.HasItem(itemslot.itemId, 5))
                        {
                            LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", "Sell 5", 12, Position.topLeft, Position.topLeft, new Vector2(5, (-5) - (counter * 25)), new Vector2(200, 25), SellShopItem, new object[] { item.typeId, 5 }, container.GetParentTransform());
                            LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
                            LUIbutton.text.SetHorizontalStretch(0, 1, 5, 5);
                            LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-28, 0), new Vector2(100, 25), LUIbutton.image.GetParentTransform(), (5 * cost).ToString());
                            LUI_Core.instance.AddImage(
                                                UI_Inventory.instance.GetItemIcon(ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId),
                                                Position.topRight,
                                                Position.topRight,
                                                new Vector2(-5, 0),
                                                new Vector2(25, 25),
                                                LUIbutton.image.GetParentTransform()
                                             );
                            counter++;
                        }
                        if (itemslot.itemAmount >= 10 || UI_Inventory.instance.HasItem(itemslot.itemId, 10))
                        {
                            LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", "Sell 10", 12, Position.topLeft, Position.topLeft, new Vector2(5, (-5) - (counter * 25)), new Vector2(200, 25), SellShopItem, new object[] { item.typeId, 10 }, container.GetParentTransform());
                            LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
                            LUIbutton.text.SetHorizontalStretch(0, 1, 5, 5);
                            LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-28, 0), new Vector2(100, 25), LUIbutton.image.GetParentTransform(), (10 * cost).ToString());
                            LUI_Core.instance.AddImage(
                                                UI_Inventory.instance.GetItemIcon(ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId),
                                                Position.topRight,
                                                Position.topRight,
                                                new Vector2(-5, 0),
                                                new Vector2(25, 25),
                                                LUIbutton.image.GetParentTransform()
                                             );
                            counter++;
                        }
                        if (itemslot.itemAmount >= 20 || UI_Inventory.instance.HasItem(itemslot.itemId, 20))
                        {
                            LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", "Sell 20", 12, Position.topLeft, Position.topLeft, new Vector2(5, (-5) - (counter * 25)), new Vector2(200, 25), SellShopItem, new object[] { item.typeId, 20 }, container.GetParentTransform());
                            LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
                            LUIbutton.text.SetHorizontalStretch(0, 1, 5, 5);
                            LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-28, 0), new Vector2(100, 25), LUIbutton.image.GetParentTransform(), (20 * cost).ToString());
                            LUI_Core.instance.AddImage(
                                                UI_Inventory.instance.GetItemIcon(ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId),
                                                Position.topRight,
                                                Position.topRight,
                                                new Vector2(-5, 0),
                                                new Vector2(25, 25),
                                                LUIbutton.image.GetParentTransform()
                                             );
                            counter++;
                        }
                    }
                }
            }

            if (item.IsEquippable())
            {
                AddButton("Equip", new Vector2(5, (-5) - (counter * 25)), EquipItem, new object[] { item });
                counter++;
            }
            if (UI_Bank.instance.active)
            {
                // Stackable items get fixed deposit amounts plus all; other items get Deposit and
                // Deposit all, each passing amount 1.
                if (ItemHandler.instance.IsStackable(item.typeId))
                {
                    List<int> depositAmounts = new List<int>() { 1, 5, 10, 50 };
                    foreach (int amount in depositAmounts)
                    {
                        AddButton("Deposit " + amount, new Vector2(5, (-5) - (counter * 25)), DepositItem, new object[] { itemslot, amount, false });
                        counter++;
                    }
                    AddButton("Deposit all", new Vector2(5, (-5) - (counter * 25)), DepositItem, new object[] { itemslot, 1, true });
                    counter++;
                }
                else
                {
                    AddButton("Deposit", new Vector2(5, (-5) - (counter * 25)), DepositItem, new object[] { itemslot, 1, false });
                    counter++;
                    AddButton("Deposit all", new Vector2(5, (-5) - (counter * 25)), DepositItem, new object[] { itemslot, 1, true });
                    counter++;
                }
            }

            if (item.itemType == ItemHandler.ItemType.consumable)
            {
                AddButton("Consume", new Vector2(5, (-5) - (counter * 25)), ConsumeItem, new object[] { itemslot });
                counter++;
            }
            if (item.bookId != 0)
            {
                AddButton("Read", new Vector2(5, (-5) - (counter * 25)), ReadBook, new object[] { item.bookId });
                counter++;
            }

            // Use is added for every real item, whatever its type.
            AddButton("Use", new Vector2(5, (-5) - (counter * 25)), UseItem, new object[] { itemslot });
            counter++;

            if (itemslot.itemAmount > 1)
            {
                AddButton("Split stack", new Vector2(5, (-5) - (counter * 25)), UI_Inventory.instance.StartSplitStack, new object[] { itemslot });
                counter++;
            }

            AddButton("Info", new Vector2(5, (-5) - (counter * 25)), AssociatedCraftingRecipes, new object[] { itemslot.itemId });
            counter++;

            AddButton("Drop", new Vector2(5, (-5) - (counter * 25)), DropItem, new object[] { itemslot });
            counter++;

            // Shown only while the player's follower id is 1080; GiveItemToHorsy checks the
            // follower again before acting.
            if (Player.instance.followers.followerId == 1080)
            {
                AddButton("Give to 'Horsy'", new Vector2(5, (-5) - (counter * 25)), GiveItemToHorsy, new object[] { itemslot });
                counter++;
            }

            // The salvage row needs item 2108 in the inventory and a salvageable item. Its label
            // follows the current lock state, and both labels call the same toggle.
            if (UI_Inventory.instance.HasItem(2108) && SalvagingHandler.instance.CanSalvage(itemslot.GetItem()))
            {
                if (SalvagingHandler.instance.lockedItems.Contains(itemslot.itemId))
                {
                    AddButton("Allow salvaging", new Vector2(5, (-5) - (counter * 25)), DoNotSalvage, new object[] { itemslot });
                }
                else
                {
                    AddButton("Do not salvage", new Vector2(5, (-5) - (counter * 25)), DoNotSalvage, new object[] { itemslot });
                }
            counter++;
            }

            // Each debug row is shown only while CBDebug debug mode is on.
            if (CBDebug.instance.debug)
            {
                AddButton("Salvage(debug)", new Vector2(5, -5 - counter * 25), DebugSalvage, new object[] { itemslot });
                counter++;
            }

            if (CBDebug.instance.debug)
            {
                AddButton("Destroy(debug)", new Vector2(5, -5 - counter * 25), DestroyItem, new object[] { itemslot });
                counter++;
            }

            if (CBDebug.instance.debug)
            {
                AddButton("Sell(debug)", new Vector2(5, -5 - counter * 25), DebugSellItem, new object[] { itemslot });
                counter++;
            }

            if (CBDebug.instance.debug)
            {
                AddButton("igm (debug)", new Vector2(5, -5 - counter * 25), DebugOpenIgm, new object[] { itemslot });
                counter++;
            }
            if (CBDebug.instance.debug)
            {
                AddButton("Duplicate (debug)", new Vector2(5, -5 - counter * 25), delegate
                {
                    UI_Inventory.instance.AddItem(itemslot.itemId);
                    Deactivate();
                }, new object[] { itemslot });
                counter++;
                AddButton("Multiply (debug)", new Vector2(5, -5 - counter * 25), delegate
                {
                    // The slider runs from 0 to 20 and carries the item id, which
                    // MultiplyItemDebug reads at index 1 with the chosen amount at index 0.
                    UI_Notifications.instance.ShowAmountSlider("How many", "Ok", 0, 20, MultiplyItemDebug, new object[] { itemslot.itemId });
                    Deactivate();
                }, new object[] { itemslot });
                counter++;
                AddButton("Drop all (debug)", new Vector2(5, -5 - counter * 25), delegate
                {
                    UI_Inventory.instance.DropAllItems();
                    Deactivate();
                }, new object[] { itemslot });
                counter++;
            }

        }
    }

    /// <summary>
    /// Toggles the lock first and then reads the new state to choose the chat message, so the
    /// message always reports the state after the toggle.
    /// </summary>
    private void DoNotSalvage(object[] obj)
    {
        UI_Inventory.ItemSlot itemslot = (UI_Inventory.ItemSlot)obj[0];
        SalvagingHandler.instance.ToggleSalvageLock(itemslot.itemId);
        if (SalvagingHandler.instance.lockedItems.Contains(itemslot.itemId))
        {
            UI_Chatbox.instance.AddChatMessage(itemslot.GetItem().GetItemName() + " is now marked as 'Do Not Salvage.'", UI_Chatbox.MessageType.gameplay);
        }
        else
        {
            UI_Chatbox.instance.AddChatMessage(itemslot.GetItem().GetItemName() + " can now be salvaged.", UI_Chatbox.MessageType.gameplay);
        }
        Deactivate();
    }

    private void MultiplyItemDebug(object[] obj)
    {
        UI_Inventory.instance.AddItem((int)obj[1], (int)obj[0]);
    }

    /// <summary>
    /// Buy 1 is always added. Stackable items add 5, 10 and 50 only up to maxStack, where 0 means
    /// no limit; non-stackable items add only Buy 5. For example, a stackable item with maxStack 20
    /// gets Buy 1, Buy 5 and Buy 10. Price texts show shopItem.price times the amount, next to the
    /// selected shop's currency icon.
    /// </summary>
    private void ShopItemOptions(UI_Shop.ShopItem shopItem, ref int counter)
    {
        if (shopItem == null) return;
        ItemHandler.Item item = ItemHandler.instance.GetItem(shopItem.itemId);
        if (item != null)
        {
            if (currentPreferredWidth < 210) currentPreferredWidth = 210;
            LUI_Button LUIbutton;
            LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", "Buy 1", 12, Position.topLeft, Position.topLeft, new Vector2(5, (-5) - (counter * 25)), new Vector2(200, 25), BuyShopItem, new object[] { item.typeId, 1 }, container.GetParentTransform());
            LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
            LUIbutton.text.SetHorizontalStretch(0, 1, 5, 5);
            Debug.Log("Item " + shopItem.price);
            LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-28, 0), new Vector2(100, 25), LUIbutton.image.GetParentTransform(), shopItem.price.ToString());
            LUI_Core.instance.AddImage(
                                    UI_Inventory.instance.GetItemIcon(ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId),
                                    Position.topRight,
                                    Position.topRight,
                                    new Vector2(-5, 0),
                                    new Vector2(25, 25),
                                    LUIbutton.image.GetParentTransform()
                                 );
            counter++;
            if (ItemHandler.instance.IsStackable(item.typeId))
            {
                if (item.maxStack == 0 || item.maxStack >= 5)
                {
                    LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", "Buy 5", 12, Position.topLeft, Position.topLeft, new Vector2(5, (-5) - (counter * 25)), new Vector2(200, 25), BuyShopItem, new object[] { item.typeId, 5 }, container.GetParentTransform());
                    LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
                    LUIbutton.text.SetHorizontalStretch(0, 1, 5, 5);
                    LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-28, 0), new Vector2(100, 25), LUIbutton.image.GetParentTransform(), (5 * shopItem.price).ToString());
                    LUI_Core.instance.AddImage(
                                            UI_Inventory.instance.GetItemIcon(ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId),
                                            Position.topRight,
                                            Position.topRight,
                                            new Vector2(-5, 0),
                                            new Vector2(25, 25),
                                            LUIbutton.image.GetParentTransform()
                                         );
                    counter++;
                }
                if (item.maxStack == 0 || item.maxStack >= 10)
                {
                    LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", "Buy 10", 12, Position.topLeft, Position.topLeft, new Vector2(5, (-5) - (counter * 25)), new Vector2(200, 25), BuyShopItem, new object[] { item.typeId, 10 }, container.GetParentTransform());
                    LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
                    LUIbutton.text.SetHorizontalStretch(0, 1, 5, 5);
                    LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-28, 0), new Vector2(100, 25), LUIbutton.image.GetParentTransform(), (10 * shopItem.price).ToString());
                    LUI_Core.instance.AddImage(
                                            UI_Inventory.instance.GetItemIcon(ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId),
                                            Position.topRight,
                                            Position.topRight,
                                            new Vector2(-5, 0),
                                            new Vector2(25, 25),
                                            LUIbutton.image.GetParentTransform()
                                         );
                    counter++;
                }
                if (item.maxStack == 0 || item.maxStack >= 50)
                {
                    LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", "Buy 50", 12, Position.topLeft, Position.topLeft, new Vector2(5, (-5) - (counter * 25)), new Vector2(200, 25), BuyShopItem, new object[] { item.typeId, 50 }, container.GetParentTransform());
                    LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
                    LUIbutton.text.SetHorizontalStretch(0, 1, 5, 5);
                    LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-28, 0), new Vector2(100, 25), LUIbutton.image.GetParentTransform(), (50 * shopItem.price).ToString());
                    LUI_Core.instance.AddImage(
                                            UI_Inventory.instance.GetItemIcon(ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId),
                                            Position.topRight,
                                            Position.topRight,
                                            new Vector2(-5, 0),
                                            new Vector2(25, 25),
                                            LUIbutton.image.GetParentTransform()
                                         );
                    counter++;
                }
            }
            else
            {
                LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", "Buy 5", 12, Position.topLeft, Position.topLeft, new Vector2(5, (-5) - (counter * 25)), new Vector2(200, 25), BuyShopItem, new object[] { item.typeId, 5 }, container.GetParentTransform());
                LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
                LUIbutton.text.SetHorizontalStretch(0, 1, 5, 5);
                LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-28, 0), new Vector2(100, 25), LUIbutton.image.GetParentTransform(), (5 * shopItem.price).ToString());
                LUI_Core.instance.AddImage(
                                        UI_Inventory.instance.GetItemIcon(ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId).currencyTypeId),
                                        Position.topRight,
                                        Position.topRight,
                                        new Vector2(-5, 0),
                                        new Vector2(25, 25),
                                        LUIbutton.image.GetParentTransform()
                                     );
                counter++;
            }
        }
    }

    /// <summary>
    /// A real item in a storage bag gets two rows. The first is "Take 1" for a single item, or
    /// "Take N" with the whole amount. The second is Take all, which passes 1000 with the all flag
    /// set.
    /// </summary>
    private void ItemInStorageBagOptions(UI_StorageBag.ItemSlot itemslot, ref int counter)
    {
        if (itemslot == null) return;
        ItemHandler.Item item = ItemHandler.instance.GetItem(itemslot.itemId);
        if (item != null && item.typeId != 0)
        {
            if (itemslot.amount == 1)
            {
                AddButton("Take 1", new Vector2(5, (-5) - (counter * 25)), WithdrawStorageBagItem, new object[] { itemslot, 1, false });
                counter++;
            }
            else
            {
                AddButton("Take " + itemslot.amount, new Vector2(5, (-5) - (counter * 25)), WithdrawStorageBagItem, new object[] { itemslot, itemslot.amount, false });
                counter++;
            }
            AddButton("Take all", new Vector2(5, (-5) - (counter * 25)), WithdrawStorageBagItem, new object[] { itemslot, 1000, true });
            counter++;
        }
    }

    /// <summary>
    /// Adds a button row without an icon.
    /// </summary>
    public void AddButton(string text, Vector2 pos, Action<object[]> action, object[] vars) { AddButton(null, text, pos, action, vars); }

    /// <summary>
    /// Creates a 200 by 25 button under the panel, with left-aligned text inset by pos.x. It then
    /// raises currentPreferredWidth to the text's preferred width plus 30 plus pos.x. For example,
    /// text 120 px wide at x = 5 needs 155, and the same text at x = 30 needs 180. The width never
    /// shrinks within one build.
    /// </summary>
    public void AddButton(object icon, string text, Vector2 pos, Action<object[]> action, object[] vars)
    {
        LUI_Button LUIbutton;
        // Null text becomes an empty label. The button stores the action and vars and passes vars
        // back when clicked.
        LUIbutton = LUI_Core.instance.AddButton("Common/white-highlight", text ?? "", 12, Position.topLeft, Position.topLeft, pos, new Vector2(200, 25), action, vars, container.GetParentTransform());
        LUIbutton.text.SetTextAnchor(TextAnchor.MiddleLeft);
        LUIbutton.text.SetPosition(new Vector2(5f, 0f));
        LUIbutton.SetHorizontalStretch(0, 1, 5, 5);
        LUIbutton.text.SetHorizontalStretch(0, 1, pos.x, 5);

        float prefWidth = LUIbutton.text.GetPreferredWidth() + 30 + pos.x;
        if (prefWidth > currentPreferredWidth)
        {
            currentPreferredWidth = prefWidth;
        }
    }

    private void ReadBook(object[] vars)
    {
        // Opens the book by the id stored in the row's vars.
        UI_Book.instance.OpenBook((int)vars[0]);
        Deactivate();
    }

    /// <summary>
    /// Expects the item type id and the amount; the shop handler does the purchase itself.
    /// </summary>
    public void BuyShopItem(object[] vars)
    {
        int itemId = (int)vars[0];
        int amount = (int)vars[1];
        ShopHandler.instance.BuyItem(itemId, amount);
        Deactivate();
    }

    /// <summary>
    /// Same argument layout as BuyShopItem, for selling to the selected shop.
    /// </summary>
    public void SellShopItem(object[] vars)
    {
        int itemId = (int)vars[0];
        int amount = (int)vars[1];
        ShopHandler.instance.SellItem(itemId, amount);
        Deactivate();
    }

    /// <summary>
    /// Replaces the player's command queue with a move to the clicked world point.
    /// </summary>
    public void MoveTo(object[] vars)
    {
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
        {
            overrideQueue = true,
            inputPosition = (Vector3)vars[0]
        });
        Deactivate();
    }
    /// <summary>
    /// Moves the player's transform directly, without queuing any command.
    /// </summary>
    public void TeleportTo(object[] vars)
    {
        Player.instance.transform.position = (Vector3)vars[0];
        Deactivate();
    }

    /// <summary>
    /// Replaces the command queue with an attack on the target in element 0.
    /// </summary>
    public void Attack(object[] vars)
    {
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Attack
        {
            overrideQueue = true,
            target = vars[0]
        });
        Deactivate();
    }

    /// <summary>
    /// Passes the target to the player's interact helper, which is responsible for walking to it
    /// and acting.
    /// </summary>
    public void Interact(object[] vars)
    {
        var target = vars[0];
        Player.instance.interact.StartInteractCommand(target);
        Deactivate();
    }

    /// <summary>
    /// Like Interact, but also passes the chosen option name so the NPC can tell which custom row
    /// was clicked.
    /// </summary>
    public void NpcRightClickOption(object[] vars)
    {
        var target = (NPC)vars[0];
        var option = (string)vars[1];
        Player.instance.interact.StartInteractCommand(target, option);
        Deactivate();
    }

    /// <summary>
    /// Strength 0 gives speed 4 with a 0.4 s delay, 1 gives speed 8 with 0.5 s, and any other value
    /// gives speed 12 with 0.6 s. Both values are set before the interact command starts, so the
    /// kick uses them.
    /// </summary>
    public void Football(object[] vars)
    {
        int kickSpeed = (int)vars[0];
        var interactScript = (Interactable)vars[1];
        var footballScript = (Football)vars[2];
        if (kickSpeed == 0)
        {
            interactScript.interactDelay = 0.4f;
            footballScript.speed = 4;
        }
        else if (kickSpeed == 1)
        {
            footballScript.speed = 8;
            interactScript.interactDelay = 0.5f;
        }
        else
        {
            footballScript.speed = 12;
            interactScript.interactDelay = 0.6f;
        }
        Player.instance.interact.StartInteractCommand(interactScript);
        Deactivate();
    }

    private void EquipItem(object[] vars)
    {
        ItemHandler.Item item = (ItemHandler.Item)vars[0];
		// Equips by item type id, wrapped in the object-array form that UI_Inventory.EquipItem
		// takes.
		UI_Inventory.instance.EquipItem(new object[]{ item.typeId });
        Deactivate();
    }

    private void UnequipItem(object[] vars)
    {
        Deactivate();
    }

    private void UseItem(object[] vars)
    {
        UI_Inventory.ItemSlot itemslot = (UI_Inventory.ItemSlot)vars[0];
        // Hands the slot to the inventory, which starts its use-on-target flow.
        UI_Inventory.instance.StartUsingItem(itemslot);
        Deactivate();
    }

    private void GiveItemToHorsy(object[] vars)
    {
        UI_Inventory.ItemSlot itemslot = (UI_Inventory.ItemSlot)vars[0];
        // The row's condition is checked again here, together with finding an NPC of that type, so
        // a stale menu does nothing once the follower has changed. When both hold, the item is
        // moved into storage bag 9055.
        if (Player.instance.followers.followerId == 1080 && NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._1080) != null)
        {
            UI_Inventory.instance.UseItemOnStorageBag(itemslot, 9055);
        }
        Deactivate();
    }

    private void AssociatedCraftingRecipes(object[] vars)
    {
        int itemId = (int)vars[0];
        // The selected id must be set before Open, so the window opens on this item.
        UI_AssociatedCraftingRecipes.instance.selectedItemId = itemId;
        UI_AssociatedCraftingRecipes.instance.Open();
        Deactivate();
    }

    private void DropItem(object[] vars)
    {
        UI_Inventory.ItemSlot itemslot = (UI_Inventory.ItemSlot)vars[0];
        // The inventory's drop method takes its slot wrapped in an object array.
        UI_Inventory.instance.DropItem(new object[] { itemslot });
        Deactivate();
    }

    private void DebugOpenIgm(object[] vars)
    {
        Deactivate();
    }

    private void DebugSellItem(object[] vars)
    {
        UI_Inventory.ItemSlot itemslot = (UI_Inventory.ItemSlot)vars[0];
        // Adds item 131 worth half the unit price, truncated to an int before the stack count is
        // applied, then empties the slot. For example, price 15 and 4 units give 7 × 4 = 28.
        UI_Inventory.instance.AddItem(131, (int)(itemslot.GetItem().price * 0.5f) * itemslot.itemAmount);
        itemslot.ClearSlot();
        Deactivate();
    }

    private void DebugSalvage(object[] vars)
    {
        UI_Inventory.ItemSlot itemslot = (UI_Inventory.ItemSlot)vars[0];
        // Salvages the whole slot through the salvaging handler, with no lock or tool check.
        SalvagingHandler.instance.SalvageItemSlot(itemslot);
        Deactivate();
    }

    private void DestroyItem(object[] vars)
    {
        ((UI_Inventory.ItemSlot)vars[0]).ClearSlot();
        Deactivate();
    }

    /// <summary>
    /// Overload that lets Deactivate serve as a plain Action, for the hover hook and the delegate
    /// rows.
    /// </summary>
    public void Deactivate() { Deactivate(null); }

    /// <summary>
    /// Every row callback ends here. The panel and all its children are destroyed, and clearing
    /// active stops Update from touching the destroyed container.
    /// </summary>
    public void Deactivate(object[] vars)
    {
        container.Destroy();
        active = false;
    }
}
