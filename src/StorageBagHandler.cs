/*
 * Moves items between the player's inventory and a storage bag whose contents live in a Variables
 * string keyed by the bag's item id. Each call builds a fresh StorageBag, which loads and pads its
 * slot list from that string. The call then changes the Slot objects in place and writes
 * everything back with Save, so slot edits not followed by Save are lost when the next StorageBag
 * is built. Room checks go through StorageBag and Slot counting, inventory changes go through
 * UI_Inventory, and full bags or inventories are reported in the chatbox.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class StorageBagHandler : MonoBehaviour
{
  /// <summary>
  /// Set in Awake, so the last handler to wake is the one other code reaches.
  /// </summary>
  public static StorageBagHandler instance;
  void Awake ()
  {
    instance = this;
  }
  public void TakeItemFromStorageBag(int bagId, int itemId, int amount, bool takeAll)
  {
    ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
    StorageBag storageBag = new StorageBag(bagId);
    // Item notifications are turned off for the whole transfer and turned back on as the method's
    // last step.
    UI_Inventory.instance.disableItemNotifications = true;
    if (takeAll)
    {
      //takes every stack of the item from bag until inventory is full
      foreach (Slot slot in storageBag.slots)
      {
        // Each matching stack is moved whole and saved at once. The loop stops at the first stack
        // the inventory cannot take, leaving it and any later stacks in the bag.
        if (slot.itemId == itemId && slot.amount > 0)
        {
          if (UI_Inventory.instance.CanAddItem(slot.itemId, slot.amount))
          {
            UI_Inventory.instance.AddItem(slot.itemId, slot.amount, true);
            slot.itemId = 0;
            slot.amount = 0;
            storageBag.Save();
          }
          else
          {
            UI_Chatbox.instance.AddChatMessage("Inventory full!", UI_Chatbox.MessageType.gameplay);
            break;
          }
        }
      }
    }
    else
    {
      // A slot holding exactly the requested amount is preferred; otherwise the first stack of the
      // item is used, and nothing is taken if the bag holds none.
      Slot slot = storageBag.FindSlotByItemId(itemId, amount) ?? storageBag.slots.FirstOrDefault(s => s.itemId == itemId && s.amount > 0);
      // Takes at most what the chosen stack holds: asking for 10 from a stack of 4 takes 4 and
      // clears the slot.
      int itemsToTake = slot == null ? 0 : Mathf.Min(amount, slot.amount);
      if (itemsToTake > 0)
      {
        if (UI_Inventory.instance.CanAddItem(slot.itemId, itemsToTake))
        {
          UI_Inventory.instance.AddItem(slot.itemId, itemsToTake, true);
          slot.amount -= itemsToTake;
          //Cleare if items reaches 0 amount
          if(slot.amount <= 0)
          {
            slot.itemId = 0;
          }
          storageBag.Save();
        }
        else
        {
          UI_Chatbox.instance.AddChatMessage("Inventory full!", UI_Chatbox.MessageType.gameplay);
        }
      }
    }
    UI_Inventory.instance.disableItemNotifications = false;
  }
  public void AddItemToStorageBag(int bagId, int itemId, int desiredAmount)
  {
    // A bag cannot be stored inside itself.
    if (itemId == bagId) {return;}
    ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
    StorageBag storageBag = new StorageBag(bagId);
    // The request is capped against this total below, so asking for more than fits moves only what
    // fits.
    int roomLeft = storageBag.CountHowManyItemsCanBeAdded(itemId);
    if(roomLeft <= 0)
    {
      Debug.Log("Bag full");
      UI_Chatbox.instance.AddChatMessage("The bag is full!", UI_Chatbox.MessageType.gameplay);
    }
    else
    {
      int itemsToAdd = Mathf.Min(desiredAmount, roomLeft);
      //add item to storageBag
      foreach(Slot slot in storageBag.slots)
      {
        //Figuring out how many empty spaces there is
        int count = slot.CountHowManyItemsCanBeAdded(itemId);
        // Each slot takes up to its own room. With maxStack 50 and 70 wanted, a first slot holding
        // 30 of the item gets 20 and the next empty slot gets the other 50. The same count is
        // removed from the inventory.
        if(count > itemsToAdd)
        {
          count = itemsToAdd;
        }
        if(count > 0)
        {
          itemsToAdd -= count;
          slot.amount += count;
          slot.itemId = itemId;
          UI_Inventory.instance.RemoveItem(itemId, count);
        }
        if(itemsToAdd <= 0)
        {
          break;
        }
      }
    }
    //save at end
    storageBag.Save();
  }
  /// <summary>
  /// In-memory view of one bag: its size comes from the bag item's storageSize and its contents
  /// from the Variables string "storageItem-" plus the bag id.
  /// </summary>
  public class StorageBag
  {
    internal int bagId;
    string variableId;
    public List<Slot> slots = new List<Slot>();
    public int bagSize;
    public StorageBag(int _bagId)
    {
      bagId = _bagId;
      ItemHandler.Item item = ItemHandler.instance.GetItem(bagId);
      variableId = "storageItem-" + bagId;
      bagSize = item.storageSize;
      slots = CreateSlotList(bagId);
    }
    public List<Slot> CreateSlotList(int bagId)
    {
      List<Slot> slots = new List<Slot>();
      //Splitting the data into the different slots
      if (Variables.instance.GetVarStringValue(variableId) != "")
      {
        // The stored format is "itemId,amount" pairs joined by '|'. Entries with a zero id or zero
        // amount are dropped, so saved empty slots collapse and blank slots are added back at the
        // end: "5,3|0,0|7,1" with bagSize 4 loads as 5x3, 7x1, empty, empty.
        string[] slotsData = Variables.instance.GetVarStringValue(variableId).Split('|');
        foreach (string slotData in slotsData)
        {
          Slot newSlot = new Slot();
          newSlot.itemId = JalvetraRuntimeUtils.StringToInt(slotData.Split(',')[0]);
          newSlot.amount = JalvetraRuntimeUtils.StringToInt(slotData.Split(',')[1]);
          //tests if slot is valid
          if (newSlot.itemId != 0 && newSlot.amount != 0)
          {
            slots.Add(newSlot);
          }
        }
      }
      //Fills up remainning slots
      while (slots.Count() < bagSize)
      {
        slots.Add(new Slot() { itemId = 0, amount = 0 });
      }
      return slots;
    }
    public void Save()
    {
      string savedString = "";
      foreach (Slot slot in slots)
      {
        savedString += slot.itemId.ToString() + "," + slot.amount.ToString() + "|";
      }
      // Drops the trailing '|' so the string splits back into one entry per slot.
      savedString = savedString.Remove(savedString.Length - 1);
      Variables.instance.SetVarString(variableId, savedString);
    }
    public int CountHowManyItemsCanBeAdded(int itemId)
    {
      ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
      // With a free slot and a stackable item whose maxStack is 2100000000, that value is returned
      // as the room without summing the slots.
      if(CountEmptySlots() > 0 && ItemHandler.instance.IsStackable(itemId) && item.maxStack == 2100000000)
      {
        return 2100000000;
      }
      else
      {
        int roomLeft = 0;
        foreach (Slot slot in slots)
        {
          roomLeft += slot.CountHowManyItemsCanBeAdded(itemId);
        }
        return roomLeft;
      }

    }
    public int CountEmptySlots()
    {
      int filledSlots = 0;
      foreach (Slot slot in slots)
      {
        if (slot.amount > 0)
        {
          filledSlots += 1;
        }
      }
      // Counts slots with a positive amount against bagSize, not against the list length.
      int emptySlots = bagSize - filledSlots;
      return emptySlots;
    }
    public Slot FindSlotByItemId(int itemId, int amount)
    {
      foreach (Slot slot in slots)
      {
        // An itemId of 0 matches the first slot, whatever it holds.
        if (slot.itemId == itemId && slot.amount == amount || itemId == 0)
        {
          return slot;
        }
      }
      return null;
    }
  }
  public class Slot
  {
    public int itemId;
    public int amount;
    public ItemHandler.Item GetItem()
    {
      return ItemHandler.instance.GetItem(itemId);
    }
    internal int CountHowManyItemsCanBeAdded(int _itemId)
    {
      ItemHandler.Item item = ItemHandler.instance.GetItem(_itemId);
      // A slot accepts the item only when it is empty (amount 0) or already holds that item.
      // Stackable items get maxStack minus amount, e.g. 50 - 30 = 20; non-stackable ones get 1 in
      // an empty slot and 0 otherwise.
      if (amount == 0 || itemId == _itemId)
      {
        if (ItemHandler.instance.IsStackable(_itemId))
        {
          if (item.maxStack == 2100000000)
          {
            return 2100000000;
          }
          else
          {
            return item.maxStack - amount;
          }
        }
        else
        {
          if (amount == 0)
          {
            return 1;
          }
        }
      }
      return 0;
    }
  }
}
