using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LUI;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using Photon.Pun;
using UnityEngine.Events;
using System.Data;

public class UI_AssociatedCraftingRecipes: LUI_DragWindow {

	//Properties

	public static UI_AssociatedCraftingRecipes instance;

	/// <summary>
	/// Holds the rows for the recipes that use the item; a new one is created on every draw.
	/// </summary>
	private LUI_ScrollView scrollView_Inventory;
	/// <summary>
	/// Root of everything DrawItems adds; it is destroyed and recreated on each draw, which clears
	/// the previous layout.
	/// </summary>
	public LUIRect container_inventory;

	/// <summary>
	/// Item shown by the window; DrawItems reduces values above 1000000 by 1000000 before using
	/// them.
	/// </summary>
	public int selectedItemId;

	//Functions

	private void Awake()
	{
		instance = this;
	}

	public override void SetupWindow()
	{
		// Builds the background only when it is missing, so repeated setup calls don't add a
		// second window or move the drag bar again.
		if (image_windowbackground == null || image_windowbackground.spawnedObject == null)
		{
			LUI_Core.instance.Setup();

			SetupDragWindow("Information", new Vector2(405, 500));

			//Reposition drag bar
			dragBar.SetPosition(dragBar.GetPosition().x, dragBar.GetPosition().y - 100);
		}
	}

	public override void OnActivate()
	{
		base.OnActivate();
		// Redraws after the base activation, so the window reflects the current selectedItemId
		// each time it opens.
		DrawItems();
	}

	/// <summary>
	/// Record of amount, item id and bag id; RightClickItem expects one as the first element of its
	/// arguments.
	/// </summary>
	public class ItemSlot
	{
		internal int amount;
		internal int itemId;
		public int bagId;
	}

	public void DrawItems() {
		// One subtraction only: 1000306 becomes 306, but 2000306 becomes 1000306.
		if (selectedItemId > 1000000) {
			selectedItemId -= 1000000;
        }
		if (container_inventory != null)
		{
			container_inventory.Destroy();
		}
		container_inventory = LUI_Core.instance.AddEmptyContainer("AssociatedCraftingRecipes",image_windowbackground);
		container_inventory.SetStretch(0, 1, 0, 1, 0, 0, 50, 0);

		if (scrollView_Inventory != null)
		{
			// The old scroll view's contents are cleared before a new scroll view replaces it.
			scrollView_Inventory.ClearContents();
		}

		scrollView_Inventory = LUI_Core.instance.AddScrollView(Position.topLeft, Position.topLeft, new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), container_inventory);
		scrollView_Inventory.SetContentHeight(375);

		ItemHandler.Item item = ItemHandler.instance.GetItem(selectedItemId);

		// Slot edge length shared by the header slot and every recipe row.
		int slotSize = 45;
		//Add the item we're hovering over at the top
		LUIRect container_Item = LUI_Core.instance.AddContainer("Item", Position.topLeft, Position.topLeft, new Vector2(5, 0), new Vector2(slotSize, slotSize), container_inventory);
		LUI_Core.instance.AddImage("InventorySlotWhite", Position.center, Position.center, Vector2.zero, new Vector2(slotSize, slotSize), container_Item);
		LUI_Image itemImage = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(selectedItemId), Position.center, Position.center, Vector2.zero, new Vector2(slotSize, slotSize), container_Item);
		LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(slotSize, slotSize), container_Item);
		itemImage.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { selectedItemId, itemImage }, UI_ItemTooltips.instance.Deactivate);
		// Clicking the header reselects the same id and reopens the window.
		itemImage.AddClickDown(ClickItem, new object[] { selectedItemId });
		LUI_Text itemName = LUI_Core.AddText(16, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(50, 0), new Vector2(200, 25), container_Item, item.itemName);
		itemName.text.verticalOverflow = VerticalWrapMode.Truncate;
		itemName.text.resizeTextForBestFit = true;
		// Best fit can shrink long names but never grows them above 14.
		itemName.text.resizeTextMaxSize = 14;
		//Add the items the item can be crafted from
		if (item.hasCrafting)
        {
			// Only the first recipe of the item is shown in the header.
			CraftingHandler.CraftingRecipe craftingRecipe = item.craftingRecipe[0];

			// The header shows the not-learned message both when these checks fail and when the
			// recipe is locked.
			if (CBActions.instance.CheckCBChecks(craftingRecipe.generatedChecks, this))
			{
				if (craftingRecipe.unlockedByDefault || CraftingHandler.instance.unlockedCraftingRecipes.Contains(selectedItemId))
				{
					// Strip width is 20 per ingredient, so 3 ingredients give 60. It is parented
					// beside the header slot, 25 units below the name.
					LUIRect container_ItemsToCraft = LUI_Core.instance.AddContainer("Items", Position.topLeft, Position.topLeft, new Vector2(50, -25), new Vector2(craftingRecipe.items.Count * 20, 20), container_Item.GetParentTransform());
					List<object> itemRects = new List<object>();
					foreach (CraftingHandler.CraftingRecipeItem craftingRecipeItem in craftingRecipe.items)
					{
						// Created without a parent; FillRectsHorizontally lays these images out
						// inside the strip afterwards.
						LUI_Image itemImage2 = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(craftingRecipeItem.itemId), Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero);
						LUI_Button itemButton = LUI_Core.instance.AddButton("Invisible", "", Position.center, Position.center, Vector2.zero, Vector2.zero, ClickItem, new object[] { craftingRecipeItem.itemId }, itemImage2);
						// The tooltip is anchored on the header image, not on the ingredient icon.
						itemButton.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { craftingRecipeItem.itemId, itemImage }, UI_ItemTooltips.instance.Deactivate);
						itemButton.SetHighlightSprite("CraftingInfo/ClickItemHighlight");
						itemButton.SetStretch(0, 1, 0, 1);
						LUI_Core.AddText(15, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(20, 20), itemImage2, craftingRecipeItem.amount.ToString()).AddOutline();

						itemRects.Add(itemImage2);
					}
					LUI_Utilities.FillRectsHorizontally(itemRects, container_ItemsToCraft);
				}

				else {
					LUI_Core.AddText(12, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(50, -25), new Vector2(300, 25), container_Item, "You haven't learned the crafting recipe for this item.");
				}
			}

			else {
				LUI_Core.AddText(12, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(50, -25), new Vector2(300, 25), container_Item, "You haven't learned the crafting recipe for this item.");
			}

			// The level comes from the item, while the skill name comes from its first recipe.
			LUI_Core.AddText(14, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(250, 0), new Vector2(300, 50), container_Item, "Level " + item.level + " " + SkillsHandler.instance.GetSkillName(craftingRecipe.skill));

		}
		else {
			LUI_Core.AddText(12, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(50, -25), new Vector2(300, 25), container_Item, "This item cannot be crafted.");
		}

		//Add on sources of the item
		int itemSourceIndex = 0;

		foreach (HarvestablesHandler.HarvestableTemplate harvestablesTemplate in HarvestablesHandler.instance.harvestablesList)
		{
			foreach (HarvestingItem harvestingItem in harvestablesTemplate.harvestingItems)
			{
				if (harvestingItem.itemTypeId == selectedItemId)
				{
					if (CBActions.instance.CheckCBChecks(harvestingItem.generatedChecks, this))
					{
						// Harvestables with no skill omit the level and skill part of the
						// sentence.
						if (harvestablesTemplate.skill == SkillsHandler.SkillType.none) {
							LUI_Core.AddText(12, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -50 - itemSourceIndex * 25), new Vector2(365, 25), container_Item, "Can be gathered from " + harvestablesTemplate.name + ".");

                        }

						else {
							LUI_Core.AddText(12, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -50 - itemSourceIndex * 25), new Vector2(365, 25), container_Item, "Can be gathered from " + harvestablesTemplate.name + " with level " + harvestablesTemplate.level.ToString() + " " + SkillsHandler.instance.GetSkillName(harvestablesTemplate.skill) + ".");
						}

						itemSourceIndex++;
						// Leaves the inner loop after the first passing match, so each harvestable
						// is listed once even if it yields the item through several entries.
						break;
					}

				}

			}
		}

		// Tooltip text built up below; drops tracks NPC ids already handled, and drops2 tracks
		// names, so NPCs sharing a name count as one enemy.
		string npcsString = "<color=cyan>Enemies that drop " + item.itemName + ":\n</color>";
		List<int> drops = new List<int>();
		List<string> drops2 = new List<string>();
		int npcAmount = 0;
		foreach (LootHandler.DropTable dropTable in LootHandler.instance.dropTables)
		{
			foreach (LootHandler.DropTableItem dti in dropTable.drops)
			{
				if (dti.itemTypeId == selectedItemId)
				{
					foreach (int npcId in dropTable.npcIds)
					{
						// Only NPCs present in the spawner list count, and each id is handled
						// once.
						if (NPCHandler.instance.npcSpawnerIds.Contains(npcId) && !drops.Contains(npcId))
						{
							string npcString = NPCHandler.instance.getNpcTemplate(npcId).npcName;

							if (!drops2.Contains(npcString)) {
								drops2.Add(npcString);
								npcAmount++;

								// Only the first 10 names go into the tooltip. Any number modulo 1
								// is 0, so every listed name is followed by a line break.
								if (npcAmount <= 10)
								{
									npcsString += "-" + npcString;

									if (npcAmount % 1 == 0)
									{
										npcsString += "\n";
									}
								}
							}

							// The id is recorded even when its name was already counted, so the
							// same id is skipped later.
							drops.Add(npcId);

						}

					}

					// Tag matching adds every NPC template carrying any of the table's tags,
					// subject to the drop entry's checks and the spawner list.
					if (dropTable.tags.Count > 0)
					{
						foreach (int tag in dropTable.tags)
						{
							foreach (NPCHandler.NPCTemplate npcTemplate in NPCHandler.instance.npcTemplates)
							{
								if (npcTemplate.unitTags.Contains(tag))
								{
									// Exposed to CBActions so the drop checks can evaluate this
									// template; it is reset to null after each template.
									CBActions.instance.selectedNpcTemplate = npcTemplate;
									if (CBActions.instance.CheckCBChecks(dti.checks, dti))
									{
										if (NPCHandler.instance.npcSpawnerIds.Contains(npcTemplate.typeId)) {
											string npcString = npcTemplate.npcName;

											if (!drops2.Contains(npcString))
											{
												drops2.Add(npcString);
												npcAmount++;

												if (npcAmount <= 10)
												{
													npcsString += "-" + npcString;

													if (npcAmount % 1 == 0)
													{
														npcsString += "\n";
													}
												}
											}
										}

									}

									CBActions.instance.selectedNpcTemplate = null;
								}
							}
						}
					}

				}

			}

		}

		if (npcAmount > 0) {
			if (npcAmount > 10) {
				// With 13 enemies the tooltip ends "... and 3 more".
				npcsString += "... and " + (npcAmount - 10) + " more";
			}

			// Shows only the count; the info icon at x 370 on the same line carries the name list
			// as its tooltip.
			LUI_Core.AddText(12, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -50 - itemSourceIndex * 25), new Vector2(365, 25), container_Item, "Drops as loot from " + npcAmount + " " + (npcAmount == 1 ? "enemy" : "enemies") + ".");

			Utils.AddUIMouseHover(npcsString, LUI_Core.instance.AddImage("Info", Position.topLeft, Position.topLeft, new Vector2(370, -50 - itemSourceIndex * 25), new Vector2(15, 15), container_Item));
			itemSourceIndex++;
		}

		int shopAmount = 0;
		string shopsString = "<color=cyan>Shops that sell " + item.itemName + ":</color>\n";

		List<int> shopIds = new List<int>(); //Keep track of the shops we've added already
		foreach (ShopHandler.Shop shop in ShopHandler.instance.shops)
		{
			foreach (ShopHandler.ShopItem shopItem in shop.items)
			{
				// Stock is fetched for every shop entry, before the id is compared.
				int itemStock = ShopHandler.instance.GetShopStock(shop.id, shopItem.itemTypeId);

				if (shopItem.itemTypeId == selectedItemId)
				{
					// A stock of -1 also makes the shop count.
					if (itemStock > 0 || itemStock == -1)
					{
						// A shop listing the item more than once is counted once.
						if (!shopIds.Contains(shop.id))
						{
							shopIds.Add(shop.id);
							shopAmount++;
							if (shopAmount <= 10)
							{
								shopsString += "- " + shop.name + "";
								if (shopAmount % 1 == 0)
								{
									shopsString += "\n";
								}
							}

						}
					}
				}


			}



		}

		// shopIds gains exactly one entry whenever shopAmount is incremented, so both hold the
		// same count here.
		if (shopIds.Count() > 0)
		{
			if (shopAmount > 10)
			{
				shopsString += "... and " + (shopAmount - 10) + " more";
			}

			// The label uses the singular "shop" only for exactly one shop.
			LUI_Core.AddText(12, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -50 - itemSourceIndex * 25), new Vector2(365, 25), container_Item, "Can be bought from " + shopIds.Count + " shop" + (shopIds.Count == 1 ? "" : "s") + ".");

			Utils.AddUIMouseHover(shopsString, LUI_Core.instance.AddImage("Info", Position.topLeft, Position.topLeft, new Vector2(370, -50 - itemSourceIndex * 25), new Vector2(15, 15), container_Item));
			itemSourceIndex++;
		}

		//Add on what the item has been used to craft
		List<CraftingHandler.CraftingRecipe> craftingRecipesUsableWith = new List<CraftingHandler.CraftingRecipe>();
		foreach (ItemHandler.Item item2 in ItemHandler.instance.items)
		{
			if (item2.hasCrafting)
			{
				// Writes to the log only, and does not change what is drawn.
				if (item2.typeId == 306) {
					Debug.Log("checking item " + item2.typeId);
                }
				foreach (CraftingHandler.CraftingRecipe craftingRecipe in item2.craftingRecipe)
				{
					if (CBActions.instance.CheckCBChecks(craftingRecipe.generatedChecks, this))
					{
						// Unlock state is looked up by the product item's id, not by the selected
						// item.
						if (craftingRecipe.unlockedByDefault || CraftingHandler.instance.unlockedCraftingRecipes.Contains(item2.typeId))
						{
							foreach (CraftingHandler.CraftingRecipeItem craftingRecipeItem in craftingRecipe.items)
							{
								// A recipe that lists the selected item in two entries is added
								// twice.
								if (craftingRecipeItem.itemId == selectedItemId)
								{
									craftingRecipesUsableWith.Add(craftingRecipe);
								}
							}
						}
					}
				}
			}

		}
		
		// Rows are sorted by ascending recipe level; OrderBy is stable, so equal levels keep
		// item-list order.
		craftingRecipesUsableWith = craftingRecipesUsableWith.OrderBy(x => x.level).ToList();

		// Moves the scroll view's top edge below the source lines: with 2 source lines the offset
		// is 100 + 50 = 150.
		scrollView_Inventory.SetStretch(0, 1, 0, 1, 5, 5, 100 + itemSourceIndex * 25, 5);

		if (craftingRecipesUsableWith.Count > 0)
		{
			// The heading goes on the root container at -75 - itemSourceIndex*25, and "recipes"
			// becomes plural above one.
			LUI_Core.AddText(12, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(10, -75 - itemSourceIndex * 25), new Vector2(300, 25), container_inventory, "Used as a crafting material in " + craftingRecipesUsableWith.Count + " crafting recipe" + (craftingRecipesUsableWith.Count > 1 ? "s" : ""));

			int innerCount = 0;
			// Row height: row n starts at y = -5 - 60n inside the scroll content.
			int containerSpan = 60;
			foreach (CraftingHandler.CraftingRecipe craftingRecipe in craftingRecipesUsableWith)
			{
				ItemHandler.Item productItem = ItemHandler.instance.GetItem(craftingRecipe.product);

				ItemSlot item2Slot = new ItemSlot();
				LUIRect container_Item2 = LUI_Core.instance.AddContainer("Item", Position.topLeft, Position.topLeft, new Vector2(5, -5 - (containerSpan * innerCount)), new Vector2(slotSize, slotSize), scrollView_Inventory.GetContentTransform());
				LUI_Core.instance.AddImage("InventorySlotWhite", Position.center, Position.center, Vector2.zero, new Vector2(slotSize, slotSize), container_Item2);
				LUI_Image itemImage2 = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(productItem.typeId), Position.center, Position.center, Vector2.zero, new Vector2(slotSize, slotSize), container_Item2);
				LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(slotSize, slotSize), container_Item2);
				// Invisible button covering the product slot; clicking it switches the window to
				// the product.
				LUI_Button itemButton = LUI_Core.instance.AddButton("Invisible", "", Position.center, Position.center, Vector2.zero, new Vector2(slotSize, slotSize), ClickItem, new object[] { productItem.typeId }, container_Item2);
				itemButton.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { productItem.typeId, itemImage2 }, UI_ItemTooltips.instance.Deactivate);
				itemButton.SetHighlightSprite("CraftingInfo/ClickItemHighlight");

				LUI_Text itemName2 = LUI_Core.AddText(16, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(50, 0), new Vector2(200, 25), container_Item2, productItem.itemName);
				itemName2.text.verticalOverflow = VerticalWrapMode.Truncate;
				itemName2.text.resizeTextForBestFit = true;
				LUI_Core.AddText(14, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(250, 0), new Vector2(140, 50), container_Item2, "Level " + craftingRecipe.level + " " + SkillsHandler.instance.GetSkillName(craftingRecipe.skill));

				// The ingredient strip is placed 25 below the row's top (-25 - 60n) and attached
				// to the row's parent, the scroll content.
				LUIRect container_ItemsToCraft = LUI_Core.instance.AddContainer("Items", Position.topLeft, Position.topLeft, new Vector2(50, -25 - (containerSpan * innerCount)), new Vector2(craftingRecipe.items.Count * 20, 20), container_Item2.GetParentTransform());
				List<object> itemRects = new List<object>();
				foreach (CraftingHandler.CraftingRecipeItem craftingRecipeItem in craftingRecipe.items)
				{
					LUI_Image itemImage3 = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(craftingRecipeItem.itemId), Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero);
					LUI_Button itemButton2 = LUI_Core.instance.AddButton("Invisible", "", Position.center, Position.center, Vector2.zero, Vector2.zero, ClickItem, new object[] { craftingRecipeItem.itemId }, itemImage3);
					// Ingredient tooltips are anchored on the row's product image.
					itemButton2.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { craftingRecipeItem.itemId, itemImage2 }, UI_ItemTooltips.instance.Deactivate);
					itemButton2.SetHighlightSprite("CraftingInfo/ClickItemHighlight");
					itemButton2.SetStretch(0, 1, 0, 1);
					LUI_Core.AddText(15, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(20, 20), itemImage3, craftingRecipeItem.amount.ToString()).AddOutline();

					itemRects.Add(itemImage3);
				}
				LUI_Utilities.FillRectsHorizontally(itemRects, container_ItemsToCraft);

				innerCount++;
			}

			// Replaces the initial 375 height: 4 rows give 240.
			scrollView_Inventory.SetContentHeight(containerSpan * innerCount);
		}
	}

	private void RightClickItem(object[] vars)
	{
		// vars[0] must be an ItemSlot, or the cast throws.
		ItemSlot itemSlot = (ItemSlot)vars[0];
		UI_RightClickMenu.instance.Activate(itemSlot);
	}

	private void ClickItem(object[] vars)
	{
		// vars[0] must be a boxed int item id; after Open, the window shows the clicked item.
		selectedItemId = (int)vars[0];
		Open();
	}

	private void Update()
	{
		// Drag handling runs every frame.
		UpdateDrag();
	}
}
