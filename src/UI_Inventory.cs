/*
 * Runs the player's inventory as a grid of 35 slots: it stores each slot's item ID and amount, and
 * keeps the slot's icon, amount text and overlays in step with them. SetupUI builds the slots and
 * wires their hover, drag, click and right-click handlers; until it runs, itemSlots is empty and
 * every lookup finds nothing. Items arrive through the AddItem overloads and leave through
 * RemoveItem or DropItem, all funnelling into ItemSlot.AddItem, AddAmount or ClearSlot, which
 * redraw the slot. Clicks and drags route to equipping, consuming, banking, storage bags or
 * item-on-item use. LoadItems and Save turn slots into and out of DBItemSlot records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Handlers;
using static DBObjects;
using Handlers;
using LUI;
using static PlayerCommands;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player inventory UI and handles interaction with items in game
/// </summary>
public class UI_Inventory : MonoBehaviour
{
	/// <summary>
	/// Singleton set in Awake; nested ItemSlot code and other UI classes reach the inventory
	/// through it.
	/// </summary>
	public static UI_Inventory instance;

	public LUIRect container;
	public LUIRect container_inventory;

	/// <summary>
	/// Tracks visibility for Toggle and Deactivate.
	/// </summary>
	bool active;
	/// <summary>
	/// Set on the first SetupUI call so the slots are built only once; Deactivate also checks it
	/// because the containers are null before setup.
	/// </summary>
	public bool setup;

	LUI_ScrollView scrollView_Inventory;
	/// <summary>
	/// When true, AddItem and AddItemToPreferredSlotIfEmpty skip the green "+amount name" chat
	/// line.
	/// </summary>
	public bool disableItemNotifications;

	LUIRect container_stats;

	/// <summary>
	/// Slot recorded by ConsumeItemEffects so RemoveCurrentConsumableItem can later take one unit
	/// from it; DragItemEnd repoints it when that item is moved to another slot.
	/// </summary>
	public ItemSlot currentConsumableItem;

	LUIRect container_previewButtons;

	/// <summary>
	/// usingItem and usingItemSlot form the "use item on…" state: StartUsingItem sets both, and
	/// CancelUsingItem clears the flag and the overlays.
	/// </summary>
	public bool usingItem;
	public ItemSlot usingItemSlot;
	/// <summary>
	/// Short-lived click highlights, faded and destroyed each frame by UpdateHightlightedSlots.
	/// </summary>
	public List<HighlightedSlotIcon> highlightedSlotIcons = new List<HighlightedSlotIcon>();

	[Serializable]
	public class InventorySlot
	{
		// Amount held
		public int itemAmount;
	}

	/// <summary>
	/// One inventory cell: the item ID (0 means empty), the inherited amount and the UI images that
	/// show them.
	/// </summary>
	[Serializable]
	public class ItemSlot : InventorySlot
	{
		public bool bankSlot;
		/// <summary>
		/// Numbered 1 to 35 in the order SetupUI creates the slots; GetSlotByIndex looks slots up
		/// by this value, not by list position.
		/// </summary>
		public int slotId;
		// Item info
		public int itemId;

		// UI objects
		public LUI_Image button;

		public LUI_Image image_itemIcon;

		public LUI_Text text_amount;

		public LUI_Image usingSlotOverlay;

		public LUI_Image image_banknote;

		/// <summary>
		/// Adds a signed delta; once the total reaches zero or less the slot is emptied, so 5 plus
		/// -7 leaves an empty slot rather than -2.
		/// </summary>
		public void AddAmount(int amount)
		{
			itemAmount += amount;
			if (itemAmount <= 0)
			{
				ClearSlot();
			}
			else
			{
				UpdateAmount();
			}
		}

		public ItemHandler.Item GetItem()
		{
			return ItemHandler.instance.GetItem(itemId);
		}

		/// <summary>
		/// Overwrites whatever the slot held without merging; callers pick an empty slot first. The
		/// icon comes from the item's copyModel when it has one, and IDs above 1000000 get the
		/// banknote overlay.
		/// </summary>
		public void AddItem(int id, int amount)
		{
			itemId = id;
			itemAmount = amount;
			ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
			if (item.copyModel != 0)
			{
				image_itemIcon.SetImage(instance.GetItemIcon(item.copyModel));
			}
			else
			{
				image_itemIcon.SetImage(instance.GetItemIcon(id));
			}
			if (itemId > 1000000)
			{
				SetBanknote(true);
			}
			else
			{
				SetBanknote(false);
			}
			UpdateAmount();
		}

		/// <summary>
		/// Creates the banknote image lazily behind the icon and dims the icon to 0.78 alpha;
		/// turning it off destroys the image and restores full alpha, so repeated calls with the
		/// same value do nothing extra.
		/// </summary>
		public void SetBanknote(bool v)
		{
			if (v)
			{
				if (image_banknote == null)
				{
					image_banknote = LUI_Core.instance.AddImage("Inventory/Banknote", Position.topLeft, Position.topLeft, new Vector2(-2.5f, 2.5f), new Vector2(55f, 55f), button.GetParentTransform());
					image_banknote.SendToBack();
				}
				image_itemIcon.SetImageAlpha(0.78f);
			}
			else
			{
				if (image_banknote != null)
				{
					image_banknote.Destroy();
					image_banknote = null;
				}
				image_itemIcon.SetImageAlpha(255f / 255f);
			}
		}

		/// <summary>
		/// Resets ID and amount first, so UpdateAmount then shows the empty-slot background.
		/// </summary>
		public void ClearSlot()
		{
			itemId = 0;
			itemAmount = 0;
			image_itemIcon.SetImage("invisible");
			UpdateAmount();
			SetBanknote(false);
		}

		/// <summary>
		/// Picks the slot background by whether it holds anything, then chooses the amount label:
		/// abbreviated counts for stackables, a summed contents count for storage items, and blank
		/// otherwise.
		/// </summary>
		internal void UpdateAmount()
		{
			if (itemAmount > 0)
			{
				button.SetImage("InventorySlotWhite");
			}
			else
			{
				button.SetImage("InventorySlot");
			}
			if (ItemHandler.instance.IsStackable(itemId))
			{
				string text = itemAmount.ToString() ?? "";
				Color color = Color.white;
				// Counts are truncated, not rounded. 25,999 shows "25K" in yellow, 1,500,000 shows
				// "1M" in green and values of a billion or more show "B" in purple; below 10,000
				// the plain number in white is kept.
				if (itemAmount >= 1000000000)
				{
					color = new Color(161f / 255f, 52f / 255f, 235f / 255f);
					int num = (int)((float)itemAmount / 1E+09f);
					text = num.ToString("0") + "B";
				}
				else if (itemAmount >= 1000000)
				{
					color = Color.green;
					int num = (int)((float)itemAmount / 1000000f);
					text = num.ToString("0") + "M";
				}
				else if (itemAmount >= 10000)
				{
					color = Color.yellow;
					int num = (int)((float)itemAmount / 1000f);
					text = num.ToString("0") + "K";
				}
				text_amount.SetTextColor(color);
				text_amount.SetText(text ?? "");
			}
			else if (ItemHandler.instance.IsStorageItem(itemId))
			{
				// A storage item's contents live in a string variable keyed by "storageItem-" plus
				// its ID, as "id,count" entries joined by '|'. Entries that don't split into
				// exactly two parts, or whose count isn't an integer, are skipped.
				string text2 = "storageItem-" + itemId;
				string varStringValue = Variables.instance.GetVarStringValue(text2);
				int num2 = 0;
				string[] array = varStringValue.Split('|');
				foreach (string str in array)
				{
					string[] array2 = str.Split(',');
					int id = array2[0].StringToInt();
					if (array2.Length == 2 && int.TryParse(array2[1], out var result))
					{
						// For bags that accept all items, each stackable entry counts once and
						// non-stackables add their count, so "5,300|7,2" with 5 stackable and 7
						// not shows 3; other bags show the plain sum, 302.
						if (GetItem().storageAllItems)
						{
							if (ItemHandler.instance.IsStackable(id))
							{
								num2++;
							}
							else
							{
								num2 += result;
							}
						}
						else
						{
							num2 += result;
						}
					}
				}
				text_amount.SetText(num2.ToString() ?? "");
			}
			else
			{
				text_amount.SetText("");
			}
		}
	}

	/// <summary>
	/// Filled by SetupUI in slotId order, so list order equals slot order for FindNextEmptySlot and
	/// the other scans.
	/// </summary>
	public List<ItemSlot> itemSlots = new List<ItemSlot>();

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		InvokeRepeating("UpdateAmounts", 0f, 0.1f);
	}

	/// <summary>
	/// Adds up, per slot, 30% of the item price, at least 1, truncated to an integer, times the
	/// amount. A price of 10 gives 3 per unit and a price of 2 gives 1.
	/// </summary>
	public int CalculateValue()
	{
		int num = 0;
		foreach (ItemSlot itemSlot in itemSlots)
		{
			num += (int)Mathf.Max(1f, (float)itemSlot.GetItem().price * 0.3f) * itemSlot.itemAmount;
		}
		return num;
	}

	private void UpdateAmounts()
	{
	}

	/// <summary>
	/// Fades each highlight toward zero alpha and counts its timer down. Expired entries are
	/// gathered first and removed afterwards, because removing them inside the foreach would change
	/// the list while it is being enumerated.
	/// </summary>
	private void UpdateHightlightedSlots()
	{
		List<HighlightedSlotIcon> list = new List<HighlightedSlotIcon>();
		foreach (HighlightedSlotIcon highlightedSlotIcon in highlightedSlotIcons)
		{
			highlightedSlotIcon.icon.LerpImageAlpha(0f);
			highlightedSlotIcon.timer -= Time.deltaTime;
			if (highlightedSlotIcon.timer <= 0f)
			{
				list.Add(highlightedSlotIcon);
				highlightedSlotIcon.icon.Destroy();
			}
		}
		foreach (HighlightedSlotIcon item in list)
		{
			highlightedSlotIcons.Remove(item);
		}
	}

	/// <summary>
	/// Returns 0 when no item is in "use" mode, so callers can test the result against 0.
	/// </summary>
	internal int GetUsingItemId()
	{
		if (usingItem)
		{
			return usingItemSlot.itemId;
		}
		return 0;
	}

	private void Update()
	{
		UpdateHightlightedSlots();
	}

	/// <summary>
	/// Builds the inventory once, inside the bottom-right tab background: a container, a scroll
	/// view with a fixed content height of 375 and the title.
	/// </summary>
	public void SetupUI()
	{
		if (!setup)
		{
			setup = true;
			// Main container for inventory
			container = LUI_Core.instance.AddEmptyContainer("UI/Inventory", UI_BottomRightTabs.instance.image_tabBackground.GetParentTransform());
			container_inventory = LUI_Core.instance.AddEmptyContainer("UI/Inventory/Inventory", container.GetParentTransform());
			// Create scroll view
			scrollView_Inventory = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(0f, 0f), new Vector2(0f, 0f), container_inventory);
			scrollView_Inventory.SetStretch(0f, 1f, 0f, 1f, 0f, -20f, 40f, 0f);
			scrollView_Inventory.SetContentHeight(375f);
			// Inventory title
			UI_BottomRightTabs.instance.AddTitle("Inventory", container_inventory);
			// Add Item slots
			int num = 0;
			// Seven rows by five columns make 35 slots. Each slot is offset 57 px across and 53 px
			// down from (10, -5), so slot 7 (row 1, column 1) sits at (67, -58).
			for (int i = 0; i < 7; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					num++;
					ItemSlot itemSlot = new ItemSlot();
					itemSlot.button = LUI_Core.instance.AddImage("InventorySlot", Position.topLeft, Position.topLeft, new Vector2(10 + j * 57, -5 - i * 53), new Vector2(50f, 50f), scrollView_Inventory.GetContentTransform());
					itemSlot.image_itemIcon = LUI_Core.instance.AddImage("invisible", Position.topLeft, Position.topLeft, new Vector2(4f, -4f), new Vector2(42f, 42f), itemSlot.button.GetParentTransform());
					itemSlot.image_itemIcon.spawnedObject.name = "Image_ItemIcon_Slot" + num;
					// The hover data puts the icon at index 1 and the slot at index 2, which is
					// where ShowItemTooltip reads them.
					itemSlot.image_itemIcon.AddMouseHover(ShowItemTooltip, new object[3]
					{
						itemSlot,
						itemSlot.image_itemIcon,
						itemSlot
					}, UI_ItemTooltips.instance.Deactivate);
					itemSlot.text_amount = LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(3f, 0f), new Vector2(50f, 50f), itemSlot.button.GetParentTransform(), "");
					itemSlot.text_amount.SetDepth(-1);
					itemSlot.text_amount.AddOutline();
					itemSlot.slotId = num;
					// Hidden overlay that ActivateUsingOverlay shows while this slot's item is in
					// "use" mode.
					itemSlot.usingSlotOverlay = LUI_Core.instance.AddImage(113, Position.topLeft, Position.topLeft, new Vector2(0f, 0f), new Vector2(50f, 50f), itemSlot.button.GetParentTransform());
					itemSlot.usingSlotOverlay.SetActive(active: false);
					// Setup drag, click and right click to use
					itemSlot.image_itemIcon.AddDrag(DragItemStart, DragItemEnd, new object[2]
					{
						itemSlot.image_itemIcon,
						itemSlot.slotId
					});
					itemSlot.image_itemIcon.AddClickUp(LeftClickSlot, new object[1] { num });
					itemSlot.image_itemIcon.AddRightClickDown(UI_RightClickMenu.instance.Activate, new object[1]
					{
						itemSlot
					});
					// The UI_InventorySlot component carries the slotId, so DragItemEnd can tell
					// which slot an item was dropped onto.
					itemSlot.image_itemIcon.spawnedObject.AddComponent<UI_InventorySlot>().slotId = num;
					itemSlot.image_itemIcon.AddDragToArea();
					itemSlots.Add(itemSlot);
				}
			}
		}
	}

	// Removes all of the supplied item from player inventory
	public void RemoveAllItems(int itemId)
	{
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId == itemId)
			{
				itemSlot.ClearSlot();
			}
		}
	}

	// Removes 1 item
	public void RemoveItem(int itemId)
	{
		RemoveItem(itemId, 1);
	}

	// Removes supplied amount of items
	public void RemoveItem(int itemId, int amount)
	{
		RemoveItem(itemId, amount, true);
	}

	/// <summary>
	/// Stackables are taken from the slots in list order, carrying the shortfall on. Removing 15
	/// from slots holding 10 and 8 clears the first and leaves 3 in the second. With
	/// includeExceptionals, whatever is still owed is then taken from slots holding itemId +
	/// 100000.
	/// </summary>
	public void RemoveItem(int itemId, int amount, bool includeExceptionals)
	{
		int num = amount;
		// If stackable, remove from slot and reduce num
		if (ItemHandler.instance.IsStackable(itemId))
		{
			foreach (ItemSlot itemSlot in itemSlots)
			{
				if (itemSlot == null || itemSlot.itemId != itemId)
				{
					continue;
				}
				if (itemSlot.itemAmount >= num)
				{
					itemSlot.AddAmount(-num);
					num = 0;
					break;
				}
				num -= itemSlot.itemAmount;
				itemSlot.AddAmount(-itemSlot.itemAmount);
				if (itemSlot.itemAmount <= 0)
				{
					itemSlot.ClearSlot();
				}
			}
			if (!includeExceptionals)
			{
				return;
			}
			{
				foreach (ItemSlot itemSlot2 in itemSlots)
				{
					if (itemSlot2 == null || itemSlot2.itemId != itemId + 100000)
					{
						continue;
					}
					if (itemSlot2.itemAmount >= num)
					{
						itemSlot2.AddAmount(-num);
						break;
					}
					num -= itemSlot2.itemAmount;
					itemSlot2.AddAmount(-itemSlot2.itemAmount);
					if (itemSlot2.itemAmount <= 0)
					{
						itemSlot2.ClearSlot();
					}
				}
				return;
			}
		}
		// Non-stackables take one slot per unit, so each cleared slot counts as one, up to amount
		// slots; the same running count carries into the pass over the +100000 ID.
		int num2 = 0;
		for (int i = 0; i < itemSlots.Count; i++)
		{
			ItemSlot itemSlot3 = itemSlots[i];
			if (itemSlot3.itemId == itemId && num2 < amount)
			{
				itemSlot3.ClearSlot();
				num2++;
				if (num2 >= amount)
				{
					break;
				}
			}
		}
		if (!includeExceptionals)
		{
			return;
		}
		for (int j = 0; j < itemSlots.Count; j++)
		{
			ItemSlot itemSlot4 = itemSlots[j];
			if (itemSlot4.itemId == itemId + 100000 && num2 < amount)
			{
				itemSlot4.ClearSlot();
				num2++;
				if (num2 >= amount)
				{
					break;
				}
			}
		}
	}

	public void AddItem(int itemId)
	{
		AddItem(itemId, 1);
	}

	public void AddItem(int itemId, int itemAmount)
	{
		AddItem(itemId, itemAmount, -1);
	}

	public void AddItem(int itemId, int itemAmount, int slotId)
	{
		AddItem(itemId, itemAmount, slotId, false, false);
	}

	public void AddItem(int itemId, int itemAmount, bool dropIfInventoryFull)
	{
		AddItem(itemId, itemAmount, -1, dropIfInventoryFull, false);
	}

	public void AddItem(int itemId, int itemAmount, bool dropIfInventoryFull, bool showItemReceivedNotification)
	{
		AddItem(itemId, itemAmount, -1, dropIfInventoryFull, showItemReceivedNotification);
	}

	/// <summary>
	/// With slotId -1, the item is announced, merged into existing stacks where possible and
	/// otherwise spread over empty slots. With a real slotId it goes straight into that slot, with
	/// no announcement, which is how LoadItems restores a save. Unknown item IDs are ignored.
	/// </summary>
	public void AddItem(int itemId, int itemAmount, int slotId, bool dropIfInventoryFull, bool showItemReceivedNotification)
	{
		bool flag = false;
		ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
		if (item == null)
		{
			return;
		}
		if (slotId == -1)
		{
			if (!disableItemNotifications)
			{
				UI_Chatbox.instance.AddChatMessage("<color=green>+" + itemAmount + " " + item.GetItemName() + "</color>", UI_Chatbox.MessageType.loot);
			}
			if (showItemReceivedNotification)
			{
				UI_Notifications.instance.ShowItemReceivedNotification(itemId, Player.instance.transform, Player.instance.transform.position + Player.instance.transform.forward * 2f);
			}
		}
		// A stackable first tops up one stack that can take the whole amount; a maxStack of 0
		// means no limit, so any existing stack qualifies.
		if (slotId == -1 && ItemHandler.instance.IsStackable(itemId))
		{
			bool flag2 = false;
			foreach (ItemSlot itemSlot in itemSlots)
			{
				if (itemSlot.itemId == itemId && (item.maxStack == 0 || itemSlot.itemAmount + itemAmount <= item.maxStack))
				{
					itemSlot.AddAmount(itemAmount);
					flag2 = true;
					break;
				}
			}
			if (!flag2)
			{
				// If no single stack fits, the free room is summed over all stacks of the item.
				// With maxStack 100 and stacks of 90 and 95, adding 12 gives 12-10-5 = -3, so the
				// 12 is split 10 into the first and 2 into the second. If the room is too small,
				// nothing is topped up and the whole amount goes to empty slots.
				int num = itemAmount;
				foreach (ItemSlot itemSlot2 in itemSlots)
				{
					if (itemSlot2.itemId == itemId)
					{
						num -= item.maxStack - itemSlot2.itemAmount;
					}
				}
				if (num <= 0)
				{
					flag2 = true;
					num = itemAmount;
					foreach (ItemSlot itemSlot3 in itemSlots)
					{
						if (itemSlot3.itemId != itemId)
						{
							continue;
						}
						int num2 = item.maxStack - itemSlot3.itemAmount;
						if (num2 > num)
						{
							num2 = num;
						}
						itemSlot3.AddAmount(num2);
						num -= num2;
						if (num <= 0)
						{
							break;
						}
					}
				}
			}
			if (!flag2)
			{
				flag = true;
			}
		}
		else
		{
			flag = true;
		}
		if (flag)
		{
			if (slotId == -1)
			{
				if(!UI_CharacterCreation.instance.active)
				{
					AudioHandler.instance.Play2DSound(3);
				}
				// New stacks are at most maxStack each, or the whole amount when unlimited. Adding
				// 250 with maxStack 100 fills three empty slots with 100, 100 and 50. Each chunk
				// that finds no empty slot raises the "Inventory full!" notice and tip, and is
				// dropped as loot only when dropIfInventoryFull is set.
				if (ItemHandler.instance.IsStackable(itemId))
				{
					int num3 = itemAmount;
					int num4 = ((item.maxStack == 0) ? itemAmount : item.maxStack);
					if (num4 > 0)
					{
						do
						{
							if (num4 > num3)
							{
								num4 = num3;
							}
							ItemSlot itemSlot4 = FindNextEmptySlot();
							num3 -= num4;
							if (itemSlot4 != null)
							{
								itemSlot4.AddItem(itemId, num4);
								continue;
							}
							UI_Notifications.instance.ShowDefaultNotification("Inventory full!", 0f);
							UI_TutorialTips.instance.ShowTip(13);
							if (dropIfInventoryFull)
							{
								LootHandler.instance.CreateLoot(itemId, num4, Player.instance.transform.position, 600);
							}
						}
						while (num3 > 0);
					}
				}
				else
				{
					// Non-stackables take one empty slot per unit, with the same full-inventory
					// handling for each unit that doesn't fit.
					for (int i = 0; i < itemAmount; i++)
					{
						ItemSlot itemSlot5 = FindNextEmptySlot();
						if (itemSlot5 != null)
						{
							itemSlot5.AddItem(itemId, 1);
							continue;
						}
						UI_Notifications.instance.ShowDefaultNotification("Inventory full!", 0f);
						UI_TutorialTips.instance.ShowTip(13);
						if (dropIfInventoryFull)
						{
							LootHandler.instance.CreateLoot(itemId, 1, Player.instance.transform.position, 600);
						}
					}
				}
			}
			else
			{
				// If the given slotId matches no slot, the items are dropped as loot at the
				// player's feet instead.
				ItemSlot slotByIndex = GetSlotByIndex(slotId);
				if (slotByIndex != null)
				{
					slotByIndex.AddItem(itemId, itemAmount);
				}
				else
				{
					LootHandler.instance.CreateLoot(itemId, itemAmount, Player.instance.transform.position);
				}
			}
		}
	}

	/// <summary>
	/// Returns true only when the item went into the preferred slot, which must be empty and, for a
	/// capped stackable, able to take the amount. Otherwise it falls back to the normal AddItem and
	/// returns false, even though the item may still have been added elsewhere.
	/// </summary>
	public bool AddItemToPreferredSlotIfEmpty(int itemId, int itemAmount, int preferredSlotId)
	{
		ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
		ItemSlot slotByIndex = GetSlotByIndex(preferredSlotId);
		if (item != null && slotByIndex != null && slotByIndex.itemId == 0 && (!ItemHandler.instance.IsStackable(itemId) || item.maxStack == 0 || itemAmount <= item.maxStack))
		{
			if (!disableItemNotifications)
			{
				UI_Chatbox.instance.AddChatMessage("<color=green>+" + itemAmount + " " + item.GetItemName() + "</color>", UI_Chatbox.MessageType.loot);
			}
			if (!UI_CharacterCreation.instance.active)
			{
				AudioHandler.instance.Play2DSound(3);
			}
			slotByIndex.AddItem(itemId, itemAmount);
			return true;
		}
		AddItem(itemId, itemAmount);
		return false;
	}

	/// <summary>
	/// Records with item ID 0 are skipped; every other record goes back into its saved slotId
	/// through the slot-specific AddItem.
	/// </summary>
	internal void LoadItems(List<DBItemSlot> s)
	{
		foreach (DBItemSlot item in s)
		{
			if (item.itemId != 0)
			{
				AddItem(item.itemId, item.itemAmount, item.slotId);
			}
		}
	}

	// Returns amount of the supplied item ID
	public int CountItem(int itemId)
	{
		int num = 0;
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId == itemId)
			{
				num += itemSlot.itemAmount;
			}
		}
		return num;
	}

	// Returns first empty slot it finds in the players inventory
	public ItemSlot FindNextEmptySlot()
	{
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId == 0)
			{
				return itemSlot;
			}
		}
		return null;
	}

	// Can add 1 item
	public bool CanAddItem(int itemId)
	{
		return CanAddItem(itemId, 1);
	}

	/// <summary>
	/// An amount of 0 is always rejected. Capped stackables need ceil(amount / maxStack) empty
	/// slots, so 250 with maxStack 100 needs 3. Uncapped stackables need one empty slot, and
	/// non-stackables need one per unit.
	/// </summary>
	public bool CanAddItem(int itemId, int amount)
	{
		if (amount == 0)
		{
			return false;
		}
		ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
		int num = CountEmptySlots();
		if (ItemHandler.instance.IsStackable(itemId))
		{
			if (item.maxStack == 0)
			{
				if (num > 0)
				{
					return true;
				}
			}
			else
			{
				int num2 = Mathf.CeilToInt((float)amount / (float)item.maxStack);
				if (num >= num2)
				{
					return true;
				}
			}
		}
		else if (num >= amount)
		{
			return true;
		}
		// Without enough empty slots, a stackable can still fit into existing stacks. This repeats
		// AddItem's two checks, one stack with enough room or enough room summed over all stacks,
		// so the answer matches what AddItem will do.
		if (ItemHandler.instance.IsStackable(itemId))
		{
			foreach (ItemSlot itemSlot in itemSlots)
			{
				if (itemSlot.itemId == itemId && (item.maxStack == 0 || itemSlot.itemAmount + amount <= item.maxStack))
				{
					return true;
				}
			}
			int num3 = amount;
			foreach (ItemSlot itemSlot2 in itemSlots)
			{
				if (itemSlot2.itemId == itemId)
				{
					num3 -= item.maxStack - itemSlot2.itemAmount;
				}
			}
			if (num3 <= 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Writes one record for every slot, empty ones included with ID 0; LoadItems skips those.
	/// </summary>
	internal List<DBItemSlot> Save()
	{
		List<DBItemSlot> list = new List<DBItemSlot>();
		foreach (ItemSlot itemSlot in itemSlots)
		{
			list.Add(new DBItemSlot
			{
				itemId = itemSlot.itemId,
				itemAmount = itemSlot.itemAmount,
				slotId = itemSlot.slotId
			});
		}
		return list;
	}

	// Returns amount of empty slots
	public int CountEmptySlots()
	{
		int num = 0;
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId == 0)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Returns the first slot in list order holding the ID, or null.
	/// </summary>
	public ItemSlot FindSlotByItemId(int itemId)
	{
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId == itemId)
			{
				return itemSlot;
			}
		}
		return null;
	}

	// Shows item tooltip for the slot hovered
	public void ShowItemTooltip(object[] vars)
	{
		ItemSlot obj = (ItemSlot)vars[2];
		UI_ItemTooltips.instance.customMode = UI_ItemTooltips.TooltipMode.inventory;
		UI_ItemTooltips.instance.ItemTooltip(obj.itemId, (LUI_Image)vars[1], obj);
	}

	// Called when dragging an item, starts the drag
	void DragItemStart(object[] vars)
	{
		int num = (int)vars[1];
		ItemSlot slotByIndex = GetSlotByIndex(num);
		if (slotByIndex.itemId != 0)
		{
			_ = (LUI_Image)vars[0];
			LUI_DragHandler.instance.StartDrag((LUIRect)vars[0]);
			UI_RightClickMenu.instance.Deactivate((object[])null);
		}
	}

	// Swaps 2 items when an item has been released over another item
	void DragItemEnd(object[] vars)
	{
		((Graphic)((LUI_Image)vars[0]).image).raycastTarget = true;
		// What happens depends on the component found on the object under the drop: another
		// inventory slot, a bank slot, an action bar slot, or a storage bag slot. A drop over no
		// UI drops the item on the ground unless the bank is open. A drag from an empty slot only
		// resets the drag.
		int num = (int)vars[1];
		ItemSlot itemSlot = GetSlotByIndex(num);
		GameObject gameObject = LUI_DragHandler.instance.EndDrag();
		if (itemSlot.itemId == 0)
		{
			LUI_DragHandler.instance.ResetDrag();
			return;
		}
		UI_InventorySlot uI_InventorySlot = null;
		UI_BankSlot uI_BankSlot = null;
		UI_ActionBarSlot uI_ActionBarSlot = null;
		UI_StorageInventorySlot uI_StorageInventorySlot = null;
		if (gameObject != null)
		{
			uI_InventorySlot = gameObject.gameObject.GetComponent<UI_InventorySlot>();
			uI_BankSlot = gameObject.gameObject.GetComponent<UI_BankSlot>();
			uI_ActionBarSlot = gameObject.gameObject.GetComponent<UI_ActionBarSlot>();
			uI_StorageInventorySlot = gameObject.gameObject.GetComponent<UI_StorageInventorySlot>();
		}
		if (gameObject != null)
		{
			if (uI_InventorySlot != null)
			{
				CancelUsingItem();
				ItemSlot slotByIndex = GetSlotByIndex(uI_InventorySlot.slotId);
				ItemHandler.Item item = ItemHandler.instance.GetItem(itemSlot.itemId);
				AudioHandler.instance.Play2DSound(14);
				if (itemSlot.slotId != slotByIndex.slotId)
				{
					// Keeps a pending consumption pointing at the same item after it moves, so
					// RemoveCurrentConsumableItem takes from the right slot.
					if (currentConsumableItem != null)
					{
						if (currentConsumableItem.slotId == itemSlot.slotId)
						{
							currentConsumableItem = slotByIndex;
						}
						else if (currentConsumableItem.slotId == slotByIndex.slotId)
						{
							currentConsumableItem = itemSlot;
						}
					}
					// Same stackable item on both sides merges. With maxStack 100, target 70 and
					// source 50, 30 moves and the source keeps 20; an uncapped or fitting stack
					// moves whole and empties the source.
					if (slotByIndex.itemId != 0 && slotByIndex.itemId == itemSlot.itemId && ItemHandler.instance.IsStackable(slotByIndex.itemId))
					{
						if (item.maxStack == 0)
						{
							slotByIndex.AddAmount(itemSlot.itemAmount);
							itemSlot.ClearSlot();
						}
						else if (slotByIndex.itemAmount + itemSlot.itemAmount <= item.maxStack)
						{
							slotByIndex.AddAmount(itemSlot.itemAmount);
							itemSlot.ClearSlot();
						}
						else
						{
							int num2 = item.maxStack - slotByIndex.itemAmount;
							slotByIndex.AddAmount(num2);
							itemSlot.AddAmount(-num2);
						}
					}
					else
					{
						// Otherwise the two slots trade ID, amount and icon by hand, and each
						// slot's banknote overlay is recomputed from its new ID.
						int itemId = itemSlot.itemId;
						int itemAmount = itemSlot.itemAmount;
						int itemId2 = slotByIndex.itemId;
						int itemAmount2 = slotByIndex.itemAmount;
						if (itemId2 == 0)
						{
							itemSlot.image_itemIcon.SetImage("invisible");
						}
						else
						{
							itemSlot.image_itemIcon.SetImage(GetItemIcon(itemId2));
						}
						itemSlot.itemId = itemId2;
						itemSlot.itemAmount = itemAmount2;
						itemSlot.UpdateAmount();
						if (itemId == 0)
						{
							slotByIndex.image_itemIcon.SetImage("invisible");
						}
						else
						{
							slotByIndex.image_itemIcon.SetImage(GetItemIcon(itemId));
						}
						slotByIndex.itemId = itemId;
						slotByIndex.itemAmount = itemAmount;
						slotByIndex.UpdateAmount();
						slotByIndex.button.SortChildren();
						if (itemSlot.itemId > 1000000)
						{
							itemSlot.SetBanknote(true);
						}
						else
						{
							itemSlot.SetBanknote(false);
						}
						if (slotByIndex.itemId > 1000000)
						{
							slotByIndex.SetBanknote(true);
						}
						else
						{
							slotByIndex.SetBanknote(false);
						}
					}
				}
			}
			else if (uI_BankSlot != null)
			{
				CancelUsingItem();
				// Dropping on a bank slot deposits the whole stack or every matching item, and
				// prefers that bank slot if it is empty.
				DepositItemToBank(itemSlot, UI_Bank.instance.GetSlotByIndex(uI_BankSlot.slotId), 1, true);
			}
			else if (uI_ActionBarSlot != null)
			{
				CancelUsingItem();
				UI_ActionBar.instance.DragItemToSlot(uI_ActionBarSlot.slotId, itemSlot.itemId);
				Debug.Log("Swapping to actionbar");
				AudioHandler.instance.Play2DSound(14);
			}
			else if (uI_StorageInventorySlot != null)
			{
				CancelUsingItem();
				Debug.Log("Swapping to storage bag");
				UseItemOnStorageBag(itemSlot, uI_StorageInventorySlot.bagId);
				AudioHandler.instance.Play2DSound(14);
			}
			else
			{
				CancelUsingItem();
				Debug.Log("changing2");
			}
		}
		else if (!CBUI.instance.HoveringOverUI())
		{
			RaycastHit raycastHit = default(RaycastHit);
			if (Physics.Raycast(CBCameraController.instance.cam.ScreenPointToRay(Input.mousePosition), out raycastHit, 100f))
			{
				GameObject gameObject2 = raycastHit.collider.gameObject;
				gameObject2.GetComponent<NPC>();
				gameObject2.GetComponent<Interactable>();
			}
			// Drop / destroy item if not hovering over another item
			if (itemSlot != null && !UI_Bank.instance.active)
			{
				DropItem(new object[]
				{
					itemSlot
				});
			}
		}
		// Runs on every path that doesn't return early, so the drag state is always cleared.
		LUI_DragHandler.instance.ResetDrag();
		itemSlot.button.SortChildren();
	}

	/// <summary>
	/// Picks an icon path from the item's typeId range but subtracts the offset from itemId. A
	/// typeId between 100000 and 200000 drops 100000, above 1100000 drops 1100000, and above
	/// 1000000 drops 1000000, so 1000123 uses "ItemIcons/123". Generated icons use 384 for items
	/// with storage contents and otherwise fall through to copyModel or the ID itself. An unknown
	/// item gives "".
	/// </summary>
	public string GetItemIcon(int itemId)
	{
		ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
		if (item != null)
		{
			if (item.generateIcon)
			{
				if (item.storageItem.Count > 0)
				{
					return "ItemIcons/" + 384;
				}
			}
			else
			{
				if (item.typeId > 100000 && item.typeId < 200000)
				{
					return "ItemIcons/" + (itemId - 100000);
				}
				if (item.typeId > 1000000)
				{
					if (item.typeId > 1100000)
					{
						return "ItemIcons/" + (itemId - 1100000);
					}
					return "ItemIcons/" + (itemId - 1000000);
				}
			}
		}
		else
		{
			return "";
		}
		if (item.copyModel != 0)
		{
			itemId = item.copyModel;
		}
		return "ItemIcons/" + itemId;
	}

	public void EquipItem(object[] vars)
	{
		Player.instance.equipment.EquipItem((int)vars[0]);
	}

	public void DropItem(ItemSlot slot)
	{
		DropItem(new object[]
		{
			slot
		});
	}

	/// <summary>
	/// Closes the bag if it is an open storage item. Items that are undroppable or have typeId 0
	/// get a refusal notice. Otherwise the item's drop sound, or 533 if it has none, is played, the
	/// whole stack becomes loot at the player's position, and the slot is emptied.
	/// </summary>
	public void DropItem(object[] vars)
	{
		ItemSlot obj = (ItemSlot)vars[0];
		ItemHandler.Item item = obj.GetItem();
		if (ItemHandler.instance.IsStorageItem(item.typeId))
		{
			UI_StorageBagHandler.instance.CloseBag(item.typeId);
		}
		if (obj.itemId != 0 && item != null && !item.undroppable && item.typeId != 0)
		{
			if (item.dropSfx != 0)
			{
				AudioHandler.instance.Play2DSound(item.dropSfx);
			}
			else
			{
				AudioHandler.instance.Play2DSound(533);
			}
			LootHandler.instance.CreateLoot(obj.itemId, obj.itemAmount, Player.instance.transform.position, 120, false, true);
			obj.ClearSlot();
		}
		else
		{
			UI_Notifications.instance.ShowDefaultNotification("You cannot drop this item", -1f);
		}
	}

	/// <summary>
	/// Empty and undroppable slots are skipped; DropItem handles the rest one slot at a time.
	/// </summary>
	public void DropAllItems()
	{
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId != 0 && !ItemHandler.instance.GetItem(itemSlot.itemId).undroppable)
			{
				DropItem(new object[]
				{
					itemSlot
				});
			}
		}
	}

	/// <summary>
	/// SingleOrDefault returns null when no slot has the ID and throws if two share it, so slotIds
	/// must stay unique.
	/// </summary>
	public ItemSlot GetSlotByIndex(int i)
	{
		return itemSlots.SingleOrDefault((ItemSlot x) => x.slotId == i);
	}

	/// <summary>
	/// The bank gets the base ID with 1000000 taken off, so 1000123 is stored as 123. The deposit
	/// goes ahead only if the bank has an empty slot or, for stackables, already holds that base
	/// ID; otherwise it shows "Bank full!".
	/// </summary>
	public void DepositItemToBank(ItemSlot inventorySlot, UI_Bank.ItemSlot bankSlot, int amount, bool depositAll)
	{
		ItemHandler.Item item = inventorySlot.GetItem();
		bool flag = false;
		if (ItemHandler.instance.IsStorageItem(item.typeId))
		{
			UI_StorageBagHandler.instance.CloseBag(item.typeId);
		}
		int num = item.typeId;
		if (num > 1000000)
		{
			num -= 1000000;
		}
		if (ItemHandler.instance.IsStackable(item.typeId))
		{
			if (UI_Bank.instance.CountEmptySlots() > 0 || UI_Bank.instance.FindSlotByItemId(num) != null)
			{
				flag = true;
			}
		}
		else if (UI_Bank.instance.CountEmptySlots() > 0)
		{
			flag = true;
		}
		if (flag)
		{
			if (item.pickupSfx != 0)
			{
				AudioHandler.instance.Play2DSound(item.pickupSfx);
			}
			AudioHandler.instance.Play2DSound(733);
			// depositAll empties every inventory slot holding that typeId into the bank, aiming
			// for bankSlot when it is given and empty. Otherwise up to amount single units leave
			// this one slot, stopping early once it runs out.
			if (depositAll)
			{
				if (ItemHandler.instance.IsStackable(item.typeId))
				{
					{
						foreach (ItemSlot itemSlot in itemSlots)
						{
							if (itemSlot.itemId == item.typeId)
							{
								if (bankSlot != null && bankSlot.itemId == 0)
								{
									UI_Bank.instance.AddItem(num, itemSlot.itemAmount, bankSlot.slotId);
								}
								else
								{
									UI_Bank.instance.AddItem(num, itemSlot.itemAmount);
								}
								itemSlot.AddAmount(-itemSlot.itemAmount);
							}
						}
						return;
					}
				}
				foreach (ItemSlot itemSlot2 in itemSlots)
				{
					if (itemSlot2.itemId == item.typeId)
					{
						if (bankSlot != null && bankSlot.itemId == 0)
						{
							UI_Bank.instance.AddItem(num, itemSlot2.itemAmount, bankSlot.slotId);
						}
						else
						{
							UI_Bank.instance.AddItem(num, itemSlot2.itemAmount);
						}
						itemSlot2.AddAmount(-itemSlot2.itemAmount);
					}
				}
				return;
			}
			for (int i = 0; i < amount; i++)
			{
				if (inventorySlot.itemAmount > 0)
				{
					UI_Bank.instance.AddItem(num);
					inventorySlot.AddAmount(-1);
				}
			}
		}
		else
		{
			UI_Notifications.instance.ShowDefaultNotification("Bank full!", -1f);
		}
	}

	/// <summary>
	/// vars[0] is the slotId. Each click adds a one-second highlight. Checks run in priority order:
	/// shift-drop (not while banking), finishing a pending "use on", depositing (ctrl deposits
	/// all), books, equipment, consumables, build mode, open-all storage bags, and finally entering
	/// "use" mode. The tooltip is always closed.
	/// </summary>
	public void LeftClickSlot(object[] vars)
	{
		ItemSlot slotByIndex = GetSlotByIndex((int)vars[0]);
		if (slotByIndex != null && !LUI_DragHandler.instance.IsDragging())
		{
			HighlightedSlotIcon highlightedSlotIcon = new HighlightedSlotIcon();
			highlightedSlotIcon.timer = 1f;
			highlightedSlotIcon.icon = LUI_Core.instance.AddImage("ActionBar/SlotHightlight", Position.center, Position.center, Vector2.zero, new Vector2(50f, 50f), slotByIndex.image_itemIcon);
			highlightedSlotIcons.Add(highlightedSlotIcon);
			int num = slotByIndex.itemId;
			_ = slotByIndex.itemAmount;
			if (num != 0)
			{
				ItemHandler.Item item = ItemHandler.instance.GetItem(num);
				if (item != null)
				{
					if (Input.GetKey(KeyCode.LeftShift) && !UI_Bank.instance.active)
					{
						DropItem(slotByIndex);
					}
					else if (usingItem)
					{
						UseItemOnItem(usingItemSlot, slotByIndex);
						CancelUsingItem();
					}
					else if (UI_Bank.instance.active)
					{
						DepositItemToBank(slotByIndex, null, 1, Input.GetKey(KeyCode.LeftControl));
					}
					else if (item.bookId != 0)
					{
						UI_Book.instance.OpenBook(item.bookId);
					}
					else if (item.IsEquippable())
					{
						Player.instance.equipment.EquipItem(item.typeId);
					}
					else if (item.itemType == ItemHandler.ItemType.consumable)
					{
						ConsumeItemEffects(slotByIndex);
					}
					else if (item.itemCategory.Contains(ItemHandler.ItemCategory.constructable))
					{
						ConstructablesHandler.instance.StartBuildingMode(item);
					}
					else if (ItemHandler.instance.IsStorageItem(item.typeId) && item.storageAllItems)
					{
						UI_StorageBagHandler.instance.OpenBag(item.typeId);
					}
					else
					{
						StartUsingItem(slotByIndex);
					}
				}
			}
		}
		UI_ItemTooltips.instance.Deactivate();
	}

	/// <summary>
	/// Hidden item IDs settle the outcome here. Storage bags that accept the item come first, then
	/// any handler registered through Events, which ends processing when it returns true. Fixed ID
	/// pairings follow, then merging of equal stackables, and otherwise the "Nothing interesting
	/// happens" message.
	/// </summary>
	private void UseItemOnItem(ItemSlot item1, ItemSlot item2)
	{
		Debug.Log("Using item " + item1.itemId + " on " + item2.itemId);
		DisableUsingOverlay();
		if (ItemHandler.instance.IsStorageItem(item2.itemId) && (ItemHandler.instance.GetItem(item2.itemId).storageItem.Contains(item1.itemId) || ItemHandler.instance.GetItem(item2.itemId).storageAllItems))
		{
			UseItemOnStorageBag(item1, item2.itemId);
		}
		else
		{
			if (Events.instance.TriggerUseItemOnItem(item1.itemId, item2.itemId))
			{
				return;
			}
			// Item 2108 used on another item salvages it when SalvagingHandler allows and the item
			// isn't locked, and queues a two-second animation followed by idle.
			if (item1.itemId == 2108)
			{
				if (SalvagingHandler.instance.CanSalvage(item2.GetItem()) && !SalvagingHandler.instance.lockedItems.Contains(item2.itemId))
				{
					SalvagingHandler.instance.SalvageItemSlot(item2);
					AudioHandler.instance.Play2DSound(1071);
					Player.instance.commands.AddCommand(new Command_PlayAnimation
					{
						canBeCancelled = false,
						overrideQueue = true,
						animationId = 1056,
						timer = 2f
					});
					Player.instance.commands.AddCommand(new Command_PlayAnimation
					{
						canBeCancelled = false,
						animationId = Player.instance.animations.GetIdleAnimation()
					});
				}
				else
				{
					UI_Notifications.instance.ShowNotification("You cannot salvage this item.");
				}
			}
			else if (item1.itemId == 1213 || item2.itemId == 1213)
			{
				// Pairing item 1213 with another item adds item 131 worth 25% of the other's
				// price, truncated, so a price of 200 yields 50; one of each is then removed.
				// Pairing 1213 with itself only prints a message.
				if (item1.itemId == 1213 && item2.itemId == 1213)
				{
					UI_Chatbox.instance.AddChatMessage("Even these scrolls do not carry the power to turn themselves into gold.", UI_Chatbox.MessageType.gameplay);
				}
				else
				{
					if (item1.itemId == 1213)
					{
						AddItem(131, (int)((float)item2.GetItem().price * 0.25f));
						RemoveItem(item2.itemId);
					}
					else if (item2.itemId == 1213)
					{
						AddItem(131, (int)((float)item1.GetItem().price * 0.25f));
						RemoveItem(item1.itemId);
					}
					RemoveItem(1213, 1);
					AudioHandler.instance.Play2DSound(1055);
					GFXHandler.instance.PlayEffect(224, Player.instance.transform.position + Player.instance.transform.forward * 0.5f);
					Player.instance.commands.AddCommand(new Command_PlayAnimation
					{
						canBeCancelled = false,
						overrideQueue = true,
						animationId = 1056,
						timer = 2f
					});
					Player.instance.commands.AddCommand(new Command_PlayAnimation
					{
						canBeCancelled = false,
						animationId = Player.instance.animations.GetIdleAnimation()
					});
				}
			}
			else if (CheckUsingItem(404, 238, item1, item2))
			{
				RemoveItem(238);
				RemoveItem(404);
				AddItem(403);
			}
			else if (item1.itemId == 234 || item2.itemId == 234)
			{
				AudioHandler.instance.Play2DSound(844);
				// Item 234 with any bone-category item removes the bone, adds item 235 and gives
				// 10 alchemy XP, in either order. Other items paired with 234 only play the sound.
				if (item1.GetItem().itemCategory.Contains(ItemHandler.ItemCategory.bone) && item2.itemId == 234)
				{
					RemoveItem(item1.itemId);
					UI_Chatbox.instance.AddChatMessage("You crush the bones.", UI_Chatbox.MessageType.gameplay);
					AddItem(235);
					Player.instance.levels.AddXp(SkillsHandler.SkillType.alchemy, 10f);
				}
				else if (item2.GetItem().itemCategory.Contains(ItemHandler.ItemCategory.bone) && item1.itemId == 234)
				{
					RemoveItem(item2.itemId);
					UI_Chatbox.instance.AddChatMessage("You crush the bones.", UI_Chatbox.MessageType.gameplay);
					AddItem(235);
					Player.instance.levels.AddXp(SkillsHandler.SkillType.alchemy, 10f);
				}
			}
			else if (item1.itemId == item2.itemId && item1.slotId != item2.slotId && ItemHandler.instance.IsStackable(item1.itemId))
			{
				// Same stacking rules as a drag merge: item1 moves into item2 up to item2's
				// maxStack, and any remainder stays in item1.
				if (item1.GetItem().maxStack == 0)
				{
					item2.AddAmount(item1.itemAmount);
					item1.ClearSlot();
				}
				else if (item2.GetItem().maxStack >= item2.itemAmount + item1.itemAmount)
				{
					item2.AddAmount(item1.itemAmount);
					item1.ClearSlot();
				}
				else
				{
					int num = item2.GetItem().maxStack - item2.itemAmount;
					item2.AddAmount(num);
					item1.AddAmount(-num);
				}
			}
			else
			{
				UI_Chatbox.instance.AddChatMessage("Nothing interesting happens", UI_Chatbox.MessageType.gameplay);
			}
		}
	}

	/// <summary>
	/// Works only if the bag is held, or bagId is 9055. With more than one of the item, a slider
	/// from 0 to the total asks how many. With one, a single unit goes straight to the bag through
	/// the right-click menu's OreBag.
	/// </summary>
	public void UseItemOnStorageBag(ItemSlot item1, int bagId)
	{
		if (item1.itemId != 0)
		{
			if (instance.HasItem(bagId) || bagId == 9055)
			{
				int num = CountItem(item1.itemId);
				if (num > 1)
				{
					UI_Notifications.instance.ShowAmountSlider("How many?", "Ok", 0, num, AddItemToStorageBag, new object[2]
					{
						bagId,
						item1
					});
				}
				else
				{
					UI_RightClickMenu.instance.OreBag(new object[4]
					{
						bagId,
						0,
						1,
						item1.slotId
					});
				}
			}
			else
			{
				UI_StorageBagHandler.instance.CloseBag(bagId);
			}
		}
	}

	/// <summary>
	/// Reads the slider's chosen amount at index 0, followed by the bagId and slot given in
	/// UseItemOnStorageBag.
	/// </summary>
	void AddItemToStorageBag(object[] obj)
	{
		int num = (int)obj[0];
		int bagId = (int)obj[1];
		ItemSlot itemSlot = (ItemSlot)obj[2];
		UI_RightClickMenu.instance.OreBag(new object[4] { bagId, 0, num, itemSlot.slotId });
	}

	/// <summary>
	/// Matches the pair in either order.
	/// </summary>
	public bool CheckUsingItem(int id1, int id2, ItemSlot slot1, ItemSlot slot2)
	{
		if ((slot1.itemId == id1 && slot2.itemId == id2) || (slot1.itemId == id2 && slot2.itemId == id1))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Hides every slot's overlay, and hides the action bar selection marker whenever any action
	/// bar slot holds an item.
	/// </summary>
	public void DisableUsingOverlay()
	{
		foreach (ItemSlot itemSlot in itemSlots)
		{
			itemSlot.usingSlotOverlay.SetActive(active: false);
		}
		foreach (UI_ActionBar.Slot slot in UI_ActionBar.instance.slots)
		{
			if (slot.slotType == UI_ActionBar.SlotType.item)
			{
				UI_ActionBar.instance.image_selectedSpell.SetActive(active: false);
			}
		}
	}

	/// <summary>
	/// Also marks the action bar slot holding the same item; if several do, the last one in the
	/// list ends up selected.
	/// </summary>
	public void ActivateUsingOverlay(ItemSlot slot)
	{
		slot.usingSlotOverlay.SetActive();
		foreach (UI_ActionBar.Slot slot2 in UI_ActionBar.instance.slots)
		{
			if (slot2.slotType == UI_ActionBar.SlotType.item && slot2.itemId == slot.itemId)
			{
				UI_ActionBar.instance.image_selectedSpell.SetActive(active: true);
				UI_ActionBar.instance.image_selectedSpell.SetPosition(slot2.containerImage.GetPosition());
				UI_ActionBar.instance.selectedSlot = slot2;
			}
		}
	}

	/// <summary>
	/// Does nothing while crafting is open. Otherwise it records the slot for
	/// RemoveCurrentConsumableItem and fires the consumable event. An item with an ability toggles
	/// that ability: it deselects if already selected, otherwise it selects when usable. The other
	/// IDs have hard-coded actions; the 9060–9065 and 9097 IDs open the XP reward chooser with
	/// their listed amounts.
	/// </summary>
	public void ConsumeItemEffects(ItemSlot slot)
	{
		if (UI_Crafting.instance.active)
		{
			return;
		}
		currentConsumableItem = slot;
		Events.instance.TriggerConsumableItem(slot.itemId);
		if (ItemHandler.instance.GetItem(slot.itemId).abilityId != 0)
		{
			if (Player.instance.attacks.selectedAbility.abilityId == ItemHandler.instance.GetItem(slot.itemId).abilityId)
			{
				DisableUsingOverlay();
				Player.instance.attacks.SetDefaultAbility();
			}
			else if (Player.instance.attacks.CanUseAbility(ItemHandler.instance.GetItem(slot.itemId).abilityId, true))
			{
				DisableUsingOverlay();
				ActivateUsingOverlay(slot);
				Player.instance.attacks.SelectAbility(ItemHandler.instance.GetItem(slot.itemId).abilityId);
			}
		}
		else if (slot.itemId == DataLists.Items._777)
		{
			UI_BottomRightTabs.instance.CloseAllTabs();
			UI_BottomRightTabs.instance.OpenTab(13);
		}
		else if (slot.itemId == DataLists.Items._481)
		{
			// Selects ability 90 only at magic level 10 or above; otherwise it prints the level
			// requirement.
			if (Player.instance.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() >= 10)
			{
				Player.instance.attacks.SelectAbility(90);
			}
			else
			{
				UI_Chatbox.instance.AddChatMessage("You need level 10 in " + SkillsHandler.instance.GetSkillName(SkillsHandler.SkillType.magic) + " to use this spell.", UI_Chatbox.MessageType.gameplay);
			}
		}
		else if (slot.itemId == 9097)
		{
			UI_SelectableXpReward.instance.xpAmount = 100;
			UI_SelectableXpReward.instance.itemIdToRemove = slot.itemId;
			UI_SelectableXpReward.instance.Open();
		}
		else if (slot.itemId == 9060)
		{
			UI_SelectableXpReward.instance.xpAmount = 1000;
			UI_SelectableXpReward.instance.itemIdToRemove = slot.itemId;
			UI_SelectableXpReward.instance.Open();
		}
		else if (slot.itemId == 9061)
		{
			UI_SelectableXpReward.instance.xpAmount = 2500;
			UI_SelectableXpReward.instance.itemIdToRemove = slot.itemId;
			UI_SelectableXpReward.instance.Open();
		}
		else if (slot.itemId == 9062)
		{
			UI_SelectableXpReward.instance.xpAmount = 5000;
			UI_SelectableXpReward.instance.itemIdToRemove = slot.itemId;
			UI_SelectableXpReward.instance.Open();
		}
		else if (slot.itemId == 9063)
		{
			UI_SelectableXpReward.instance.xpAmount = 10000;
			UI_SelectableXpReward.instance.itemIdToRemove = slot.itemId;
			UI_SelectableXpReward.instance.Open();
		}
		else if (slot.itemId == 9064)
		{
			UI_SelectableXpReward.instance.xpAmount = 25000;
			UI_SelectableXpReward.instance.itemIdToRemove = slot.itemId;
			UI_SelectableXpReward.instance.Open();
		}
		else if (slot.itemId == 9065)
		{
			UI_SelectableXpReward.instance.xpAmount = 50000;
			UI_SelectableXpReward.instance.itemIdToRemove = slot.itemId;
			UI_SelectableXpReward.instance.Open();
		}
		else
		{
			Debug.Log("item abilty not found");
		}
	}

	/// <summary>
	/// Takes one unit from the recorded slot and clears the record; item 851 is never used up. If
	/// the item has a swapItem, one is added: back into the now-empty slot, unless it is stackable
	/// and already held, in which case it joins the existing stack.
	/// </summary>
	public void RemoveCurrentConsumableItem()
	{
		if (currentConsumableItem != null)
		{
			ItemSlot slotByIndex = GetSlotByIndex(currentConsumableItem.slotId);
			int itemId = slotByIndex.itemId;
			int slotId = slotByIndex.slotId;
			if (itemId == 851)
			{
				currentConsumableItem = null;
				return;
			}
			GetSlotByIndex(currentConsumableItem.slotId).AddAmount(-1);
			ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
			if (item.swapItem != 0)
			{
				if (slotByIndex.itemAmount <= 0)
				{
					if (ItemHandler.instance.IsStackable(item.swapItem) && instance.HasItem(item.swapItem))
					{
						AddItem(item.swapItem, 1);
					}
					else
					{
						AddItem(item.swapItem, 1, slotId);
					}
				}
				else
				{
					AddItem(item.swapItem, 1);
				}
			}
			currentConsumableItem = null;
		}
	}

	/// <summary>
	/// Returns true on the first slot whose item lists the category.
	/// </summary>
	public bool HasItemCategory(ItemHandler.ItemCategory c)
	{
		foreach (ItemSlot itemSlot in itemSlots)
		{
			List<ItemHandler.ItemCategory> list = itemSlot.GetItem().itemCategory;
			if (list.Contains(c))
			{
				return true;
			}
		}
		return false;
	}

	// Returns if the items is in the players inventory
	public bool HasItem(int itemId)
	{
		return HasItem(itemId, 1);
	}

	// Returns if the amount of that item is in the players inventory
	public bool HasItem(int itemId, int amount)
	{
		return HasItem(itemId, amount, true);
	}
	/// <summary>
	/// Sums amounts over all slots holding itemId and, with includeExceptionals, itemId + 100000,
	/// then compares the total with amount.
	/// </summary>
	public bool HasItem(int itemId, int amount, bool includeExceptionals)
	{
		int num = 0;
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId == itemId || (includeExceptionals && itemSlot.itemId == itemId + 100000))
			{
				num += itemSlot.itemAmount;
			}
		}
		if (num >= amount)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// vars[0] is the chosen amount and vars[1] the source slot. The split needs an empty slot and
	/// enough items in the source.
	/// </summary>
	void ConfirmSplit(object[] vars)
	{
		int num = (int)vars[0];
		ItemSlot itemSlot = (ItemSlot)vars[1];
		Debug.Log("splitting " + num);
		ItemSlot itemSlot2 = instance.FindNextEmptySlot();
		if (itemSlot2 != null)
		{
			if (instance.HasItem(itemSlot.itemId, num) && itemSlot.itemAmount >= num)
			{
				itemSlot2.AddItem(itemSlot.itemId, num);
				itemSlot.AddAmount(-num);
			}
		}
		else
		{
			UI_Chatbox.instance.AddChatMessage("Inventory full!", UI_Chatbox.MessageType.gameplay);
		}
	}

	/// <summary>
	/// Stacks larger than 2 get a slider from 1 to amount - 1, so both halves keep at least one.
	/// Smaller stacks move one unit without asking.
	/// </summary>
	public void StartSplitStack(object[] vars)
	{
		UI_RightClickMenu.instance.Deactivate((object[])null);
		ItemSlot itemSlot = (ItemSlot)vars[0];
		if (itemSlot.itemAmount > 2)
		{
			UI_Notifications.instance.ShowAmountSlider("Split stack of " + itemSlot.itemAmount + " " + itemSlot.GetItem().GetItemName(), "Split", 1, itemSlot.itemAmount - 1, ConfirmSplit, new object[1] { itemSlot });
		}
		else
		{
			ConfirmSplit(new object[2]
			{
				1,
				itemSlot
			});
		}
	}

	/// <summary>
	/// Only acts when an item is in "use" mode: it resets the cursor and removes the overlays.
	/// </summary>
	public void CancelUsingItem()
	{
		if (usingItem)
		{
			usingItem = false;
			UI_Cursor.instance.UsingItem(0);
			DisableUsingOverlay();
		}
	}

	/// <summary>
	/// Shows the overlay and stores the slot; the next left click on a slot finishes the action
	/// through UseItemOnItem.
	/// </summary>
	public void StartUsingItem(ItemSlot itemId)
	{
		ActivateUsingOverlay(itemId);
		usingItemSlot = itemId;
		usingItem = true;
	}

	// Removes UI from view
	public void Deactivate()
	{
		if (setup)
		{
			active = false;
			container.SetActive(active);
		}
	}

	/// <summary>
	/// Blanks the icon of every empty slot; Toggle calls it each time the inventory is shown.
	/// </summary>
	private void RemoveNullIcons()
	{
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId == 0)
			{
				itemSlot.image_itemIcon.SetImage("invisible");
			}
		}
	}

	// Shows / hides the UI
	public void Toggle()
	{
		active = !active;
		if (active)
		{
			container_inventory.SetActive();
			RemoveNullIcons();
		}
		container.SetActive(active);
	}

	/// <summary>
	/// A click highlight and the seconds it has left before UpdateHightlightedSlots destroys it.
	/// </summary>
	public class HighlightedSlotIcon
	{
		public LUI_Image icon;

		public float timer;
	}
}
