/*
 * Runs the bank window: a grid of 780 item slots split into ten named tabs, plus a search box,
 * withdraw and deposit buttons and drag-and-drop between slots. SetupUI builds every slot once,
 * and each button, icon, drag and tab callback is wired to a handler here that reaches slots by
 * their 1-based slotId. Items enter through AddItem, which is used by deposits, by drag merges and
 * by LoadItems. They leave through WithdrawItem into UI_Inventory, and Save writes every slot back
 * out. The code calls LUI_Core.Setup before SetupUI, and calls SetupUI before Activate, because
 * Activate uses the container that SetupUI creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LUI;
using UnityEngine;

public class UI_Bank : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so that TabName and other classes can reach the bank without holding a
	/// reference to it.
	/// </summary>
	public static UI_Bank instance;

	public LUIRect container;
	public bool active;
	/// <summary>
	/// Becomes true on the first SetupUI call so the UI is built only once. Deactivate checks it,
	/// so Deactivate does nothing before the UI exists.
	/// </summary>
	public bool setup;

	public LUI_InputField input_search;
	public LUI_Text text_search;
	/// <summary>
	/// Holds the lowercased search text last applied; an empty string means no filter is active.
	/// </summary>
	public string currentKeyword = "";

	/// <summary>
	/// Zero-based index of the tab last shown by ClickTab. FindNextEmptySlot starts looking for
	/// space at this tab.
	/// </summary>
	public int lastSelectedTab = 0;

	[System.Serializable]
	public class ItemSlot : UI_Inventory.InventorySlot
	{
		/// <summary>
		/// A 1-based id given in creation order, so the tab with zero-based index t holds ids
		/// t*78+1 through (t+1)*78.
		/// </summary>
		public int slotId;
		/// <summary>
		/// Zero marks an empty slot throughout this class.
		/// </summary>
		public int itemId;

		public LUI_Button button;
		public LUI_Image itemIcon;
		public LUI_Text text_amount;

		/// <summary>
		/// A 1-based tab number, matching TabName.id and the tabId of the drag targets on the
		/// left-side tab buttons.
		/// </summary>
		public int tabId;

		/// <summary>
		/// Also handles removal: a negative amount subtracts, and once the total reaches zero or
		/// less the slot is cleared.
		/// </summary>
		public void AddAmount(int amount)
		{
			itemAmount += amount;
			UpdateAmount();
			if (itemAmount <= 0)
			{
				ClearSlot();
			}
		}

		/// <summary>
		/// Sets a new tooltip hover after removing the old one, so a reused slot shows the tooltip
		/// for the new item.
		/// </summary>
		public void AddItem(int id, int amount)
		{
			itemId = id;
			itemAmount = amount;
			itemIcon.SetImage(UI_Inventory.instance.GetItemIcon(id));
			itemIcon.RemoveMouseHover();
			itemIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { id, itemIcon, this }, UI_ItemTooltips.instance.Deactivate);
			button.image.SetImage("InventorySlotWhite");
			UpdateAmount();
		}

		public ItemHandler.Item GetItem()
		{
			return ItemHandler.instance.GetItem(itemId);
		}

		public void ClearSlot()
		{
			itemId = 0;
			itemAmount = 0;
			itemIcon.SetImage(null);
			itemIcon.RemoveMouseHover();
			text_amount.SetText("");
			button.image.SetImage("InventorySlot");
		}

		/// <summary>
		/// Shows the count only when it is above one. Counts from 10,000 are shortened by
		/// truncation: 25,999 shows as "25K" in yellow, 1,500,000 as "1M" in green, and
		/// 2,300,000,000 as "2B". A count of 9,999 shows in full in white.
		/// </summary>
		internal void UpdateAmount()
		{
			if (itemAmount > 0)
			{
				button.image.SetImage("InventorySlotWhite");
			}
			else
			{
				button.image.SetImage("InventorySlot");
			}

			Color textColor = Color.white;
			if (itemAmount > 1)
			{
				string amountText = itemAmount.ToString();

				if (itemAmount >= 1000000000)
				{

					textColor = new Color(161f / 255f, 52f / 255f, 235f / 255f);

					amountText = ((int)(itemAmount / 1000000000f)).ToString("0") + "B";

				}
				else if (itemAmount >= 1000000)
				{

					textColor = Color.green;

					amountText = ((int)(itemAmount / 1000000f)).ToString("0") + "M";

				}
				else if (itemAmount >= 10000)
				{

					textColor = Color.yellow;

					amountText = ((int)(itemAmount / 1000f)).ToString("0") + "K";

				}

				text_amount.SetText(amountText);
			}
			else
			{
				text_amount.SetText("");
			}

			text_amount.SetTextColor(textColor);
		}
	}

	[System.Serializable]
	public class TabName
	{
		public LUI_Text text;
		public int id;

		/// <summary>
		/// Reads the name each time it runs, so the left tab button and the scroll header both pick
		/// up a rename when UpdateTabNames runs.
		/// </summary>
		public void UpdateName()
		{
			text.SetText(UI_Bank.instance.GetTabName(id));
		}
	}

	public LUI_ScrollView scrollView;

	private LUI_Text text_previewName;
	private LUI_Image image_previewIcon;
	private LUI_Text preview_amount;
	private LUI_Button preview_equip;
	private LUI_Button preview_use;
	private LUI_Button preview_drop;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Polled by InvokeRepeating every half second. It reruns only when the lowercased text differs
	/// from currentKeyword, so typing the same word in new capitals does nothing.
	/// </summary>
	void SearchTick()
	{
		if (active)
		{
			//check search box again
			string input = input_search.GetText();
			//check if theyve even typed something
			if (input != "")
			{
				//check if its the same as our current search word
				if (input.ToLower() != currentKeyword)
				{
					// The keyword is stored lowercased, and the lowercased input is compared
					// against it, so a search only reruns when the text changes.
					currentKeyword = input.ToLower();
					//this is a new one, search for it

					int num = 0; //will store num results
					// Ensures that only the first matching slot in slot order scrolls the view.
					// tabId is 1-based while ClickTab takes a zero-based index, hence the minus
					// one.
					bool hasSwitched = false;

					//mark all slots incorrect that dont match
					foreach (ItemSlot slot in itemSlots)
					{
						if (slot.GetItem().itemName.ToLower().Contains(currentKeyword))
						{
							//correct!
							slot.text_amount.SetTextAlpha(1f);
							slot.itemIcon.SetImageAlpha(1f);
							num += 1;
							if (!hasSwitched)
							{
								hasSwitched = true;
								ClickTab(new object[] { slot.tabId - 1 });
							}
						}
						else
						{
							//incorrect , wrongo
							slot.text_amount.SetTextAlpha(0.1f);
							// Non-matching slots are dimmed to 10% alpha rather than hidden, so
							// the grid layout never shifts.
							slot.itemIcon.SetImageAlpha(0.1f);
						}
					}

					text_search.SetText("Search (" + num + ")");

				}
			}
			else
			{
				//clear highlighted selections if we need to:

				if (currentKeyword != "")
				{
					// Runs only when a filter was active, so an empty box does not reset the
					// alphas on every tick.
					text_search.SetText("Search");
					currentKeyword = "";
					foreach (ItemSlot slot in itemSlots)
					{
						slot.text_amount.SetTextAlpha(1f);
						slot.itemIcon.SetImageAlpha(1f);
					}
				}
			}
		}
	}

	public void ManualStart()
	{
		LUI_Core.instance.Setup();
		// UpdateAmounts is empty, so this repeating call has no effect.
		InvokeRepeating("UpdateAmounts", 0, 0.1f);
		SetupUI();
		// Search polling starts one second after setup and then repeats every 0.5 seconds.
		InvokeRepeating("SearchTick", 1f, 0.5f);
	}

	public int CalculateValue()
	{
		int value = 0;

		foreach (ItemSlot slot in itemSlots)
		{
			// Each item counts as 30% of its price, truncated but never below 1. A price of 10
			// gives 3 per item, so five of them add 15; a price of 2 gives 0.6, which is raised to
			// 1.
			value += (int)Mathf.Max(1, slot.GetItem().price * 0.30f) * slot.itemAmount;

		}

		return value;
	}

	/// <summary>
	/// Sums over all slots, so it still gives the full total if an item is split across several
	/// stacks.
	/// </summary>
	public int CountItem(int itemId)
	{
		int amount = 0;
		foreach (ItemSlot slot in itemSlots)
		{
			if (slot.itemId == itemId)
			{
				amount += slot.itemAmount;
			}
		}
		return amount;
	}

	/// <summary>
	/// One list per row of 13 slots, filled by SetupUI; tab header rows are not included.
	/// </summary>
	public List<List<ItemSlot>> rows = new List<List<ItemSlot>>();

	void UpdateAmounts()
	{

	}

	void Update()
	{

	}

	/// <summary>
	/// Filled in slotId order by SetupUI, so a scan in list order is also a scan in slot order.
	/// </summary>
	public List<ItemSlot> itemSlots = new List<ItemSlot>();

	/// <summary>
	/// Clears only the first slot holding the item, whatever its amount.
	/// </summary>
	public void RemoveItem(int itemId)
	{
		ItemSlot slot = FindSlotByItemId(itemId);
		if (slot != null)
		{
			slot.ClearSlot();
		}
	}

	public void RemoveItem(int itemId, int amount)
	{
		ItemSlot slot = FindSlotByItemId(itemId);
		if (slot != null)
		{

			// Passes a negative amount to AddAmount, which already clears the slot when the count
			// falls to zero or below.
			slot.AddAmount((amount * -1));
			if (slot.itemAmount <= 0) { slot.ClearSlot(); }
		}
	}

	/// <summary>
	/// Entries with itemId 0, which Save writes for empty slots, are skipped. Every other entry
	/// goes back into its saved slotId.
	/// </summary>
	internal void LoadItems(List<DBObjects.DBItemSlot> s)
	{
		foreach (DBObjects.DBItemSlot itemSlot in s)
		{
			if (itemSlot.itemId != 0)
			{
				AddItem(itemSlot.itemId, itemSlot.itemAmount, itemSlot.slotId);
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
	/// <summary>
	/// An id above 1,000,000 is the banknote form of an item and is stored as the base item, so
	/// 1,000,131 is banked as 131. Unknown ids are dropped silently. An existing stack of the item
	/// is grown first; otherwise slotId -1 means take the next free slot, and any other value means
	/// place the item into that exact slot while loading.
	/// </summary>
	public void AddItem(int i, int itemAmount, int slotId)
	{
		int itemId = i;

		if (i > 1000000) itemId = i - 1000000;

		bool checkPickup = false;
		if (ItemHandler.instance.GetItem(itemId) != null)
		{


			ItemSlot getSlot = FindSlotByItemId(itemId);
			if (getSlot != null)
			{
				getSlot.AddAmount(itemAmount);
			}
			else
			{
				checkPickup = true;
			}

			if (checkPickup)
			{
				if (slotId == -1)
				{
					//PLAY SFX
					if ((SaveHandler.instance.loaded) && (!UI_CharacterCreation.instance.active))
					{
						// The sound plays only once a save is loaded and outside character
						// creation, so loading or building a character stays silent.
						AudioHandler.instance.Play2DSound(3);
					}

					ItemSlot nextEmptySlot = FindNextEmptySlot();
					if (nextEmptySlot != null)
					{
						nextEmptySlot.AddItem(itemId, itemAmount);
					}
					else
					{
						UI_Notifications.instance.ShowDefaultNotification("Not enough space!");
					}
				}
				else
				{
					//LOAD THIS BIH IN

					ItemSlot newSlot = GetSlotByIndex(slotId);
					if (newSlot != null)
					{
						newSlot.AddItem(itemId, itemAmount);
					}
					else
					{
						//couldnt find a slot ??? whats wrong with this account  lol

						//add it to inv
						UI_Inventory.instance.AddItem(i, itemAmount, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Set only by ToggleBanknotes, and reset to false when SetupUI builds the toggle.
	/// </summary>
	public bool withdrawBanknotes;

	public void WithdrawItem(ItemSlot slot, int amount, bool withdrawall)
	{
		if (slot.itemId != 0)
		{
			int itemId = slot.itemId;
			// Turns the withdrawal into banknotes by adding the 1,000,000 offset that AddItem
			// strips. Item 131 is excluded and is always withdrawn as itself.
			if (withdrawBanknotes && itemId != 131)
			{
				itemId += 1000000;

			}

			ItemHandler.Item itemGet = ItemHandler.instance.GetItem(itemId);

			int emptySlots = UI_Inventory.instance.CountEmptySlots();

			// A shift-click withdraws the item's maxStack, or the whole stack when maxStack is 0.
			// Either way the amount is then capped at what the slot holds.
			if (withdrawall)
			{
				//withdraw the entire stack, but prevent going over bag cap
				if (itemGet.maxStack == 0)
				{
					amount = slot.itemAmount;
				}
				else
				{
					amount = itemGet.maxStack;
				}
			}
			if (amount > slot.itemAmount)
			{
				amount = slot.itemAmount;
			}


			// Non-stackable items each need their own inventory slot. For example, 5 swords with 3
			// empty slots become a withdrawal of 3.
			if (!ItemHandler.instance.IsStackable(itemGet.typeId))
			{
				if (amount > emptySlots)
				{
					amount = emptySlots;
				}
			}

			if (slot.GetItem().pickupSfx != 0)
			{
				AudioHandler.instance.Play2DSound(slot.GetItem().pickupSfx);
			}

			// Both sounds play before the space check, so they are heard even when the inventory
			// is full.
			AudioHandler.instance.Play2DSound(732);

			if (UI_Inventory.instance.CanAddItem(itemId, amount))
			{
				UI_Inventory.instance.AddItem(itemId, amount);
				// Only the amount actually placed into the inventory leaves the bank, and the slot
				// clears itself at zero.
				slot.AddAmount(-amount);
			}
			else
			{
				UI_Notifications.instance.ShowDefaultNotification("Inventory full!");
			}
		}


	}

	/// <summary>
	/// Starts after the first slot of the selected tab. With lastSelectedTab 2, that is slotId 157
	/// onward, because each tab holds 78 slots. If the search finds nothing, it wraps to scan from
	/// slot 1.
	/// </summary>
	public ItemSlot FindNextEmptySlot()
	{
		//find it after our last one

		int findStartingAt = (lastSelectedTab * 78);

		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.slotId > findStartingAt)
			{
				if (itemSlot.itemId == 0)
				{
					return itemSlot;
				}
			}
		}

		//couldnt find one! just cycle as normal :(
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId == 0)
			{
				return itemSlot;
			}
		}
		return null;
	}

	/// <summary>
	/// Takes a 1-based tab number and is used when an item is dropped onto a left-side tab button.
	/// </summary>
	public ItemSlot FindNextEmptySlot(int tabId)
	{
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId == 0 && itemSlot.tabId == tabId)
			{
				return itemSlot;
			}
		}

		return null;
	}

	public int CountEmptySlots()
	{
		int i = 0;
		foreach (ItemSlot slot in itemSlots)
		{
			if (slot.itemId == 0)
			{
				i += 1;
			}
		}
		return i;
	}

	/// <summary>
	/// Returns false before SetupUI has created the field.
	/// </summary>
	public bool InputActive()
	{
		if (input_search == null)
		{
			return false;
		}
		return input_search.IsFocused();
	}

	/// <summary>
	/// Returns the first slot in slot order that holds the item. It returns null when the item is
	/// absent, and with id 0 it finds the first empty slot.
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
	public List<TabName> tabNames = new List<TabName>();
	/// <summary>
	/// Ten left buttons are added first, so tabNames[0..9] are the buttons for tabs 1 to 10. Their
	/// matching scroll headers follow at indexes 10 to 19. Each grid position y lies 44 units lower
	/// (4 padding plus 40 spacing). Every seventh y becomes a tab header, so each tab gets 6 rows
	/// of 13 slots. That gives 78 slots per tab, 780 in all, with slot ids 1 to 780.
	/// </summary>
	public void SetupUI()
	{
		if (!setup)
		{
			setup = true;

			container = LUI_Core.instance.AddEmptyContainer("UI/Bank");

			//Add UI Background
			LUI_Image background = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(750, 600), container.GetParentTransform(), true);

			//add top bar
			LUI_Image topBar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(750, 40), background.GetParentTransform());
			topBar.SetImageColor(Color.cyan);

			LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), topBar.GetParentTransform(), "Personal storage");

			//close button
			LUI_Core.instance.AddButton("Common/button_close", "", 484, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, background.GetParentTransform());

			//add tabs on left
			int extraHeight = 45;
			// Button i calls ClickTab with the zero-based index i, and its label and drag target
			// use i + 1.
			for (int i = 0; i < 10; i++)
			{
				LUI_Button button_tab = LUI_Core.instance.AddButton(GetTabName(i + 1), Position.topLeft, Position.topLeft, new Vector2(10, -extraHeight - (i * 50)), new Vector2(150, 45), ClickTab, new object[] { i }, background.GetParentTransform());

				tabNames.Add(new TabName { id = i + 1, text = button_tab.text }); //to cycle later

				button_tab.text.text.horizontalOverflow = HorizontalWrapMode.Wrap;
				button_tab.text.text.verticalOverflow = VerticalWrapMode.Truncate;
				button_tab.text.text.resizeTextForBestFit = true;
				button_tab.text.text.resizeTextMinSize = 1;
				button_tab.text.text.resizeTextMaxSize = 14;

				//allow item drag to switch between types!
				button_tab.image.spawnedObject.AddComponent<LUI_DragToArea>();
				// Lets DragItemEnd detect a drop on this button and move the item into that tab.
				button_tab.image.spawnedObject.AddComponent<LUI_DragToAreaBankTab>().tabId = i + 1;
			}

			//search box
			text_search = LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.bottomLeft, Position.bottomLeft, new Vector2(13, 30), new Vector2(150, 25), background, "Search");
			input_search = LUI_Core.instance.AddInputField(Position.bottomLeft, Position.bottomLeft, new Vector2(10, 10), new Vector2(120, 22), background.GetParentTransform(), TextAnchor.MiddleLeft);

			// Clears the box; the next SearchTick sees the empty text and removes the filter.
			LUI_Core.instance.AddButton("Common/button_close", "", 484, Position.bottomLeft, Position.bottomLeft, new Vector2(130, 11), new Vector2(20, 20), delegate (object[] x) { input_search.SetText(""); }, null, background.GetParentTransform());

			//add some toggles and buttons on bottom

			//banknotes toggle
			withdrawBanknotes = false;
			LUI_Core.instance.AddToggleButton("Withdraw banknotes", Position.bottomLeft, Position.bottomLeft, new Vector2(165, 35), background.GetParentTransform(), ToggleBanknotes);

			LUI_Core.instance.AddButton("Deposit inventory", Position.bottomRight, Position.bottomRight, new Vector2(-10, 10), new Vector2(140, 30), DepositInventory, null, background.GetParentTransform());
			LUI_Core.instance.AddButton("Deposit equipment", Position.bottomRight, Position.bottomRight, new Vector2(-160, 10), new Vector2(140, 30), DepositEquipment, null, background.GetParentTransform());

			scrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft,
												new Vector2(0, 0), new Vector2(0, 0),
												new Vector2(background.GetSize().x - 40, 3283), background.GetParentTransform());
			scrollView.SetStretch(0, 1, 0, 1, 150, 0, 40, 55);

			int slotAmount = 0;
			int spacing = 40;
			int padding = 4;
			int bagWidth = 13;
			int extraSpaceEvery20 = 7;
			int extraRows = 1;
			int numTabsCreated = 1;

			//tab names
			TabName newTab = new TabName();
			newTab.id = numTabsCreated;
			newTab.text = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -padding - 0), new Vector2(500, spacing), scrollView.GetContentTransform(), GetTabName(1));
			tabNames.Add(newTab);

			LUI_Core.instance.AddButton("...", Position.topRight, Position.topRight, new Vector2(0, -padding - 0), new Vector2(25, 25), ShowRenameTabInput, new object[] { 1 }, scrollView.GetContentTransform());
			// The loop runs y from 1 to 69, and each header consumes one y, so 60 rows of slots
			// remain.
			for (int y = 1; y < 70; y++)
			{

				List<ItemSlot> row = new List<ItemSlot>();

				for (int x = 0; x < bagWidth; x++)
				{

					// Fires at y = 7, 14 … 63, and only for the first slot of that row. The header
					// takes row y, y then moves down one, and the slot row is built there. The
					// extraRows bound holds at every multiple of seven in this loop.
					if (y > 5 && (y % extraSpaceEvery20 == 0) && extraRows < y / extraSpaceEvery20 * 2)
					{
						//also add a tab name to this, at the same time
						//tab names
						LUI_Text tabName = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -padding - y * (padding + spacing)), new Vector2(500, spacing), scrollView.GetContentTransform(), GetTabName(extraRows + 1));

						LUI_Core.instance.AddButton("...", Position.topRight, Position.topRight, new Vector2(0, -padding - y * (padding + spacing)), new Vector2(25, 25), ShowRenameTabInput, new object[] { extraRows + 1 }, scrollView.GetContentTransform());

						numTabsCreated += 1;
						newTab = new TabName();
						newTab.id = numTabsCreated;
						newTab.text = tabName;
						tabNames.Add(newTab);

						y += 1;
						extraRows += 1;

					}

					//add item slot
					slotAmount += 1;

					ItemSlot newSlot = new ItemSlot();
					// Set after any header on this row, so each slot belongs to the tab whose
					// header sits above it.
					newSlot.tabId = numTabsCreated;

					newSlot.button = LUI_Core.instance.AddButton("InventorySlot", "", 12, Position.topLeft, Position.topLeft, new Vector2(15 + (x * (padding + spacing)), (-padding - y * (padding + spacing))), new Vector2(spacing, spacing),
						LeftClickItem, new object[] { slotAmount }, scrollView.GetContentTransform());

					row.Add(newSlot);

					newSlot.button.image.image.raycastTarget = true;
					// Both the slot's background and its icon get a UI_BankSlot with the same
					// slotId, so a drop on either one resolves to this slot.
					newSlot.button.image.spawnedObject.AddComponent<UI_BankSlot>().slotId = slotAmount;
					newSlot.button.image.spawnedObject.AddComponent<LUI_DragToArea>();

					newSlot.button.image.spawnedObject.name = "Image_ButtonImage";

					//add item icon
					newSlot.itemIcon = LUI_Core.instance.AddImage(null, Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(spacing, spacing), newSlot.button.GetParentTransform());
					newSlot.itemIcon.spawnedObject.name = "Image_ItemIcon";
					newSlot.itemIcon.AddClickUp(LeftClickItem, new object[] { slotAmount });
					newSlot.itemIcon.AddRightClickDown(UI_RightClickMenu.instance.Activate, new object[] { newSlot });

					newSlot.itemIcon.spawnedObject.AddComponent<UI_BankSlot>().slotId = slotAmount;
					newSlot.itemIcon.spawnedObject.AddComponent<LUI_DragToArea>();

					//add drag check
					newSlot.slotId = slotAmount;
					// The drag data carries the icon, which is what gets dragged, and the slotId
					// of the slot the drag starts from.
					newSlot.itemIcon.AddDrag(DragItemStart, DragItemEnd, new object[] { newSlot.itemIcon, newSlot.slotId });

					//Add TextAmount
					newSlot.text_amount = LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(spacing * 2, spacing),
					newSlot.button.GetParentTransform(), "");
					newSlot.text_amount.AddOutline();
					newSlot.text_amount.SetDepth(-1);

					itemSlots.Add(newSlot);

				}
				rows.Add(row);
			}

			// Builds the window hidden; Activate shows it.
			Deactivate(null);
		}
	}

	void DepositEquipment(object[] obj)
	{

		foreach (PlayerEquipment.EquipmentSlot slot in Player.instance.equipment.equipmentSlots)
		{
			if (slot.itemId != 0)
			{
				// Room is checked before AddItem because AddItem can take the last empty slot. The
				// item is unequipped only when the bank had room for it, which avoids losing it.
				bool hasSpace = HasRoomFor(slot.itemId);
				AddItem(slot.itemId);
				if (hasSpace)
				{
					Player.instance.equipment.UnequipSlot(slot.slotType, false);
				}
			}
		}

	}

	void DepositInventory(object[] obj)
	{
		foreach (UI_Inventory.ItemSlot slot in UI_Inventory.instance.itemSlots)
		{
			// The same pattern as for equipment: the inventory slot is cleared only if the bank
			// could hold the item.
			bool hasSpace = HasRoomFor(slot.itemId);
			AddItem(slot.itemId, slot.itemAmount);
			if (hasSpace)
			{
				slot.ClearSlot();
			}
		}
	}

	// The room AddItem looks for: a stack of the item (a banknote as its base item) or an empty slot.
	bool HasRoomFor(int itemId)
	{
		return FindSlotByItemId(itemId > 1000000 ? itemId - 1000000 : itemId) != null || FindNextEmptySlot() != null;
	}

	void ShowRenameTabInput(object[] obj)
	{
		int tabId = (int)obj[0];

		UI_Notifications.instance.ShowTextInput("Rename tab", "OK", GetTabName(tabId), RenameTab, new object[] { tabId });
	}

	void RenameTab(object[] vars)
	{
		// Names are cut to 70 characters and stored per tab under "BankTabName" plus the 1-based
		// tab number.
		string newName = ((string)vars[0]).Length > 70 ? ((string)vars[0]).Substring(0, 70) : (string)vars[0];

		int i = (int)vars[1];

		UI_Notifications.instance.ShowNotification("Renamed " + GetTabName(i) + " to " + newName);

		Variables.instance.SetVarString("BankTabName" + i, newName);

		UpdateTabNames();
	}

	/// <summary>
	/// Takes a zero-based index. Each tab's header sits 7 grid rows of 44 units down, so the offset
	/// is 308 per tab: index 2 gives 616.
	/// </summary>
	void ClickTab(object[] obj)
	{
		int i = (int)obj[0];

		//find the position of the tab name
		int textSearchPos = 0;
		if (i + 1 == 1)
		{
			textSearchPos = 0;
		}
		else
		{
			textSearchPos = 308 + (i - 1) * 308;
		}

		Debug.Log("setting " + i + " " + textSearchPos);

		scrollView.SetContentPosition(new Vector2(0, textSearchPos));

		lastSelectedTab = i;

		//make the text bold too

		foreach (TabName tab in tabNames)
		{
			tab.text.SetFontStyle(FontStyle.Normal);
		}

		// tabNames[i] is the left-side button for this tab, so only that button turns bold.
		tabNames[i].text.SetFontStyle(FontStyle.Bold);

	}

	/// <summary>
	/// Falls back to "Tab n" when no name has been stored, for example "Tab 3".
	/// </summary>
	string GetTabName(int v)
	{
		string newName = Variables.instance.GetVarStringValue("BankTabName" + v);

		if (newName != "")
		{
			return newName;
		}

		return "Tab " + v;
	}

	/// <summary>
	/// The toggle passes itself as the first argument; the bank flips it and mirrors its state.
	/// </summary>
	void ToggleBanknotes(object[] vars)
	{
		LUI_ToggleButton toggle = (LUI_ToggleButton)vars[0];
		toggle.Toggle();
		if (toggle.isOn)
		{
			withdrawBanknotes = true;
		}
		else
		{
			withdrawBanknotes = false;
		}
	}

	void DragItemStart(object[] vars)
	{
		Debug.Log("StartDrag");

		LUI_DragHandler.instance.StartDrag(((LUIRect)vars[0]));
	}

	/// <summary>
	/// The target is the first empty slot of a tab when the item is dropped on a tab button, or the
	/// slot under the pointer. Dropping onto the source slot does nothing. Matching stackable items
	/// are merged into the target, and anything else is swapped by id and amount. When the drag
	/// ends, the drag handler is reset and the source button's children are re-sorted.
	/// </summary>
	void DragItemEnd(object[] vars)
	{
		Debug.Log("endDrag");
		int startingSlot = (int)vars[1];

		ItemSlot slot1 = GetSlotByIndex(startingSlot);

		bool validDrag = false;

		GameObject hoveredObject = LUI_DragHandler.instance.EndDrag();

		Debug.Log((object)hoveredObject == null ? "" : hoveredObject.ToString());
		//is hoevered object a bank slot???
		UI_BankSlot hoveringOverSlot = null;
		LUI_DragToAreaBankTab hoveringOverTab = null;
		if (hoveredObject != null)
		{
			hoveringOverSlot = hoveredObject.gameObject.GetComponent<UI_BankSlot>();
			hoveringOverTab = hoveredObject.gameObject.GetComponent<LUI_DragToAreaBankTab>();
		}

		if (hoveredObject != null)
		{

			ItemSlot slot2 = null;
			Debug.Log("found");

			if (hoveringOverTab != null)
			{
				//switching tabs - find next item slot in this tab
				slot2 = FindNextEmptySlot(hoveringOverTab.tabId);
			}
			else if (hoveringOverSlot != null)
			{
				slot2 = GetSlotByIndex(hoveringOverSlot.slotId);
			}
			if (slot2 != null)
			{
				Debug.Log("found bank");
				AudioHandler.instance.Play2DSound(14);
				Debug.Log("Swapping");
				if (slot1.slotId != slot2.slotId)
				{
					//new or stack
					if (slot2.itemId != 0 &&
																	slot2.itemId == slot1.itemId
																	&& ItemHandler.instance.IsStackable(slot2.itemId))
					{
						slot2.AddAmount(slot1.itemAmount);
						slot1.ClearSlot();

					}
					else
					{


						//swap the slots

						int slot1hold1 = slot1.itemId;
						int slot1hold2 = slot1.itemAmount;

						int slot2hold1 = slot2.itemId;
						int slot2hold2 = slot2.itemAmount;

						//update first one
						slot1.itemIcon.SetImage(UI_Inventory.instance.GetItemIcon(slot2hold1));
						slot1.itemIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { slot2hold1, slot1.itemIcon, slot1 }, UI_ItemTooltips.instance.Deactivate);
						slot1.itemId = slot2hold1;
						slot1.itemAmount = slot2hold2;
						slot1.UpdateAmount();
						// Brings the amount text in front of the new icon so the count stays
						// visible.
						slot1.text_amount.BringToFront();

						//update 2nd one
						slot2.itemIcon.SetImage(UI_Inventory.instance.GetItemIcon(slot1hold1));
						slot2.itemIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { slot1hold1, slot2.itemIcon, slot2 }, UI_ItemTooltips.instance.Deactivate);
						slot2.itemId = slot1hold1;
						slot2.itemAmount = slot1hold2;
						slot2.UpdateAmount();
						slot2.text_amount.BringToFront();

					}
				}

			}

		}
		else
		{
			//hovering over UI?
			LUI.CBUI.instance.HoveringOverUI();
		}

		// validDrag is never set to true in this method, so this reset runs after every drop.
		if (!validDrag)
		{
			LUI_DragHandler.instance.ResetDrag();

			//reset the actual LUI items order in Z axis
			slot1.button.SortChildren();
		}
	}

	/// <summary>
	/// Writes every slot, empty ones included with itemId 0, so LoadItems can restore each item to
	/// its exact position.
	/// </summary>
	internal List<DBObjects.DBItemSlot> Save()
	{
		List<DBObjects.DBItemSlot> slots = new List<DBObjects.DBItemSlot>();
		foreach (ItemSlot slot in itemSlots)
		{
			slots.Add(new DBObjects.DBItemSlot() { itemId = slot.itemId, itemAmount = slot.itemAmount, slotId = slot.slotId });
		}
		return slots;
	}

	/// <summary>
	/// Takes the item id and amount from the argument array. It clears the first stack of the item
	/// and spawns loot of the given amount at the player.
	/// </summary>
	void DropItem(object[] vars)
	{
		int itemId = (int)vars[0];
		int itemAmount = (int)vars[1];

		RemoveItem(itemId);

		LootHandler.instance.CreateLoot(itemId, itemAmount, Player.instance.transform.position);

		ExitPreview(null);

	}

	public void DropAllItems()
	{
		//i dont think well ever need this
		foreach (ItemSlot itemSlot in itemSlots)
		{
			if (itemSlot.itemId != 0)
			{
				DropItem(new object[] { itemSlot.itemId, itemSlot.itemAmount });
			}
		}
	}

	/// <summary>
	/// SingleOrDefault returns null when no slot matches. It throws if two slots share an id, and
	/// SetupUI gives each slot a unique one.
	/// </summary>
	public ItemSlot GetSlotByIndex(int i)
	{
		return itemSlots.SingleOrDefault(x => x.slotId == i);
	}

	/// <summary>
	/// A shift-click withdraws a full stack through WithdrawItem; a plain click withdraws one.
	/// Clicks during a drag are ignored.
	/// </summary>
	void LeftClickItem(object[] vars)
	{
		ItemSlot slot = GetSlotByIndex((int)vars[0]);

		if (!LUI_DragHandler.instance.IsDragging())
		{
			if (Input.GetKey(KeyCode.LeftShift))
			{
				WithdrawItem(slot, 1, true);
			}
			else
			{
				WithdrawItem(slot, 1, false);
			}
		}

		UI_ItemTooltips.instance.Deactivate();
	}

	public bool HasItem(int itemId)
	{
		return HasItem(itemId, 1);
	}
	/// <summary>
	/// Looks only at the first stack of the item, so amounts split across stacks are not added
	/// together.
	/// </summary>
	public bool HasItem(int itemId, int amount)
	{
		if (ItemHandler.instance.GetItem(itemId) != null)
		{
			ItemSlot getSlot = FindSlotByItemId(itemId);
			if (getSlot != null)
			{
				if (getSlot.itemAmount >= amount)
				{
					return true;
				}
			}
		}

		return false;
	}

	void ExitPreview(object[] vars)
	{
	}

	/// <summary>
	/// Hides the window and resets the search state and all slot alphas. The parameter is unused,
	/// which lets this method serve directly as the close button's callback.
	/// </summary>
	public void Deactivate(params object[] vars)
	{
		if (setup)
		{
			active = false;
			container.SetActive(active);
			input_search.SetText("");
			currentKeyword = "";

			foreach (ItemSlot slot in itemSlots)
			{
				slot.text_amount.SetTextAlpha(1f);
				slot.itemIcon.SetImageAlpha(1f);
			}
		}
	}

	public void Activate()
	{
		UI_TutorialTips.instance.ShowTip(18);

		active = true;
		container.SetActive(active);
		AudioHandler.instance.Play2DSound(483);

		// Opening the bank also switches the bottom-right panel to tab 1 if it is not already
		// showing.
		if (UI_BottomRightTabs.instance.currentTab != 1)
		{
			UI_BottomRightTabs.instance.Button_Tab(new object[] { 1 });
		}

		UpdateTabNames();
	}
	void UpdateTabNames()
	{
		foreach (TabName tab in tabNames)
		{
			tab.UpdateName();
		}
	}

	/// <summary>
	/// Only flips visibility. Unlike Deactivate, it keeps the search text and slot dimming as they
	/// are.
	/// </summary>
	public void Toggle(object[] vars)
	{
		active = !active;

		Debug.Log("Toggling " + active);

		container.SetActive(active);
	}
}
