/*
 * Tracks the storage bag windows and reads and writes bag contents kept as strings in the
 * Variables store. OpenBag creates a UI_StorageBag object for a bag, or closes the bag if it is
 * already open, places the window at a saved position or below the other bags and adds it to the
 * list. The other methods walk that list to show, hide, close, redraw or report bags.
 * TakeItemsFromStorageBag moves items from a bag's stored string into the inventory and writes the
 * remainder back.
 */
using System.Collections.Generic;
using UnityEngine;

using static UI_Inventory;

public class UI_StorageBagHandler : MonoBehaviour
{
    public static UI_StorageBagHandler instance;
    /// <summary>
    /// No code here removes entries, so closed and destroyed bags stay in the list, and the loops
    /// check for null and for the active flag.
    /// </summary>
    public List<UI_StorageBag> listOfStorageBagUIs = new List<UI_StorageBag>();

    public LUI.LUIRect container;

    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Builds the LUI core, then the StorageBags container.
    /// </summary>
    public void ManualStart()
    {
        LUI.LUI_Core.instance.Setup();
        container = LUI.LUI_Core.instance.AddEmptyContainer("StorageBags");
    }

    public void OpenBag(int id)
    {
        // Opening a bag that is already open closes it instead, so this method toggles.
        if (BagOpen(id))
        {
            CloseBag(id);
            return;
        }
        var go = new GameObject("StorageBag");
        var sb = go.AddComponent<UI_StorageBag>();
        sb.storageBagId = id;
        sb.SetupWindow();
        sb.Open();
        sb.BringToFront();
        sb.text_windowTitle.SetText(ItemHandler.instance.GetItem(id).itemName ?? "");
        // The default position is read before the bag joins the list, and the stacking loop below
        // skips bags with the same id.
        Vector2 sbp = sb.dragBar.GetPosition();
        listOfStorageBagUIs.Add(sb);
        // A saved SBPos-<id> variable takes priority over stacking.
        if(Variables.instance.GetVariable("SBPos-" + id.ToString()) != null)
        {
            sb.dragBar.SetPosition(JalvetraRuntimeUtils.StringToVector2(Variables.instance.GetVarStringValue("SBPos-" + id.ToString())));
        }
        else
        {
            foreach (UI_StorageBag sb2 in listOfStorageBagUIs)
            {
                if (sb2 != null && sb2.storageBagId != id)
                {
                    Vector2 osbp = sb2.dragBar.GetPosition();
                    // Each other bag at or above the current y pushes the new one 25 pixels below
                    // it. With bags at y 0 and -25 visited in that order, a default of 0 becomes
                    // -25 and then -50.
                    if (sbp.y <= osbp.y)
                    {
                        sbp.y = osbp.y - 25;
                    }
                }
            }
            sb.dragBar.SetPosition(sbp);
        }
        // The window is kept within the screen after it is placed.
        sb.dragBar.ClampRectToScreen();
    }

    private bool BagOpen(int id)
    {
        foreach(UI_StorageBag sb in listOfStorageBagUIs)
        {
            // Only a live, active entry counts as open, so a closed bag is opened again as a new
            // window.
            if(sb != null && sb.gameObject != null && sb.active && sb.storageBagId == id)
            {
                return true;
            }
        }
        return false;
    }
    public void CloseBag(int id)
    {
        foreach (UI_StorageBag sb in listOfStorageBagUIs)
        {
            if(sb != null && sb.storageBagId == id)
            {
                // Every entry with this id is closed and its object destroyed, whether active or
                // not.
                sb.Close(null);
                Destroy(sb.gameObject);
            }
        }
    }

    internal void TakeItemsFromStorageBag(int bagId, int desiredItemId, int desiredAmount)
    {
        // Contents are kept as "id,amount" pairs joined by '|'. The first pass loads every pair
        // into a dictionary so that the whole string can be rebuilt after each take, and a
        // repeated item id makes Add throw.
        string variableName = "storageItem-" + bagId.ToString();
        Dictionary<int, int> items = new Dictionary<int, int>();
        if(Variables.instance.GetVarStringValue(variableName) != "")
        {
            string[] itemarray = Variables.instance.GetVarStringValue(variableName).Split('|');
            foreach (string itemstring in itemarray)
            {
                int itemid = JalvetraRuntimeUtils.StringToInt(itemstring.Split(',')[0]);
                int itemamount = JalvetraRuntimeUtils.StringToInt(itemstring.Split(',')[1]);
                items.Add(itemid, itemamount);
            }
        }

        if (Variables.instance.GetVarStringValue(variableName) != "")
        {
            string[] itemarray = Variables.instance.GetVarStringValue(variableName).Split('|');
            foreach (string itemstring in itemarray)
            {
                int itemid = JalvetraRuntimeUtils.StringToInt(itemstring.Split(',')[0]);
                int itemamount = JalvetraRuntimeUtils.StringToInt(itemstring.Split(',')[1]);
                // A desiredItemId of 0 means every item type in the bag.
                if (desiredItemId == 0 || itemid == desiredItemId)
                {
                    // With no empty slot, nothing is taken or rewritten for that entry.
                    int emptySlots = UI_Inventory.instance.CountEmptySlots();
                    if (emptySlots > 0)
                    {
                        ItemHandler.Item item = ItemHandler.instance.GetItem(itemid);
                        // A maxStack of 0 counts as 1, and values above 1000 are capped at 1000.
                        int stackSize = (item.maxStack == 0 ? 1 : (item.maxStack <= 1000 ? item.maxStack : 1000));
                        // The amount is the least of the room in the inventory, the amount in the
                        // bag and the amount still wanted: 2 empty slots with a stack of 50, 120
                        // in the bag and 200 wanted gives 100.
                        int amount = Mathf.Min(emptySlots* stackSize, itemamount, desiredAmount);
                        if(amount > 0)
                        {
                            UI_Inventory.instance.AddItem(item.typeId, amount);
                            UI_Chatbox.instance.AddChatMessage("You take " + amount.ToString() + " " + item.itemName + " from the bag.", UI_Chatbox.MessageType.gameplay);
                        }
                        // The amount still wanted shrinks, so later matching entries take only
                        // what is left.
                        desiredAmount -= amount;
                        if(desiredAmount < 0)
                        {
                            desiredAmount = 0;
                        }
                        string value = "";
                        // The string is rebuilt from the dictionary after each take, entries at 0
                        // are dropped and the trailing '|' is removed, so an emptied bag is stored
                        // as an empty string.
                        items[item.typeId] = itemamount - amount;
                        foreach (KeyValuePair<int, int> pair in items)
                        {
                            if(pair.Value > 0)
                            {
                                value += pair.Key.ToString() + "," + pair.Value.ToString() + "|";
                            }
                        }
                        if (value != "")
                        {
                            value = value.Remove(value.Length - 1);
                        }
                        Variables.instance.SetVarString(variableName, value);
                    }
                }
            }
        }
        // Every open window is redrawn, then the bag's own inventory slot refreshes its amount.
        UpdateItems();
        if(UI_Inventory.instance.FindSlotByItemId(bagId) != null)
        {
            UI_Inventory.instance.FindSlotByItemId(bagId).UpdateAmount();
        }
    }

    public void Enable()
    {
        foreach (UI_StorageBag sb in listOfStorageBagUIs)
        {
            if (sb != null)
            {
                if (sb.active)
                {
                    // Only active bags are shown again, and their active flag stays as it is, so
                    // Enable restores exactly the windows that Disable hid.
                    if (sb.dragBar != null){ sb.dragBar.SetActive(true); }
                }
            }
        }
    }
    public void Disable()
    {
        foreach (UI_StorageBag sb in listOfStorageBagUIs)
        {
            if (sb != null)
            {
                if (sb.active)
                {
                    if(sb.dragBar != null) { sb.dragBar.SetActive(false); }
                }
            }
        }
    }

    internal void ToggleAllBags()
    {
        bool allOpen = false;
        foreach (UI_StorageBag sb in listOfStorageBagUIs)
        {
            if(sb != null)
            {
                // Bag 9055 is left out of this check. If any other bag is active, every bag is
                // closed, 9055 included.
                if(sb.storageBagId != 9055 && sb.active)
                {
                    allOpen = true;
                }
            }
        }
        if (allOpen)
        {
            foreach (UI_StorageBag sb in listOfStorageBagUIs)
            {
                if(sb != null)
                {
                    sb.Close(null);
                }
            }
        }
        else
        {
            foreach (ItemSlot slot in UI_Inventory.instance.itemSlots)
            {
                ItemHandler.Item item = slot.GetItem();
                if (ItemHandler.instance.IsStorageItem(item.typeId) && item.storageAllItems)
                {
                    // No bag other than 9055 is active in this branch, so these OpenBag calls open
                    // rather than toggle closed.
                    instance.OpenBag(item.typeId);
                }
            }
            if (Player.instance.followers.followerId == 1080)
            {
                // OpenBag toggles, so this closes bag 9055 if it is already open.
                instance.OpenBag(9055);
            }
        }
    }
    internal void CloseAllBags()
    {
        foreach (UI_StorageBag sb in listOfStorageBagUIs)
        {
            if(sb != null)
            {
                if (sb.active)
                {
                    sb.Close(null);
                }
            }
        }
    }

    internal void UpdateItems()
    {
        foreach (UI_StorageBag sb in listOfStorageBagUIs)
        {
            if(sb != null)
            {
                sb.DrawItems();
            }
        }
    }
    internal void UpdateItems(int typeId)
    {
        foreach (UI_StorageBag sb in listOfStorageBagUIs)
        {
            if (sb != null)
            {
                if (sb.storageBagId == typeId)
                {
                    sb.DrawItems();
                }
            }
        }
    }
    /// <summary>
    /// Returns the ids of active bags in list order, for LoadOpenStorageBags to reopen later.
    /// </summary>
    internal List<int> SaveOpenStorageBagIds()
    {
        List<int> storageBags = new List<int>();
        foreach (UI_StorageBag sb in listOfStorageBagUIs)
        {
            if (sb != null)
            {
                if (sb.active)
                {
                    storageBags.Add(sb.storageBagId);
                }
            }
        }
        return storageBags;
    }
    public void LoadOpenStorageBags(List<int> ids)
    {
        foreach(int id in ids)
        {
            // Each id goes through OpenBag, so an id that is already open gets closed, and an id
            // listed twice is opened and then closed.
            OpenBag(id);
        }
    }
}
