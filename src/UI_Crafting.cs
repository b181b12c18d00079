/*
 * Runs the workbench crafting window: it lists the recipes for one workbench, shows the selected
 * recipe's materials, and turns ingredients into products on a one-second cycle. Setup builds the
 * window once and hides it, and Open rebuilds the recipe list each time a workbench is used.
 * SelectItem fills the detail panel and sets selectedRecipe, which Craft reads. Craft consumes
 * ingredients, adds the product and XP, and starts craftingTimer. Update counts that timer down,
 * restores the buttons when it expires, and repeats Craft while keepCrafting is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LUI;

public class UI_Crafting : MonoBehaviour
{
	/// <summary>
	/// Root of the whole window; Open and Close toggle it, so it must exist (Setup has run) before
	/// either is called.
	/// </summary>
	public LUIRect container;
	public LUI_ScrollView scrollView;
	/// <summary>
	/// Set in Awake so other scripts can reach this single window; a second instance would
	/// overwrite it.
	/// </summary>
	public static UI_Crafting instance;
	/// <summary>
	/// Gates Update, so the crafting timer only counts down while the window is shown.
	/// </summary>
	public bool active = false;

	LUI_Image craftingItemIcon;
	LUIRect materialsBg;
	/// <summary>
	/// Child of materialsBg that SelectItem destroys and rebuilds whenever a different recipe is
	/// selected.
	/// </summary>
	LUIRect materialsContainer;

	/// <summary>
	/// Parent of all recipe rows; Open destroys and recreates it so rows never pile up across
	/// openings.
	/// </summary>
	public LUIRect craftingListContainer;
	LUI_Text text_itemName;
	/// <summary>
	/// Only recipes whose workbenchId equals this value are listed by Open.
	/// </summary>
	public int workbenchId;
	LUI_Text title;

	/// <summary>
	/// Recipe that Craft acts on; Open resets it to null and SelectItem sets it, so Craft does
	/// nothing until a row is selected.
	/// </summary>
	public CraftingHandler.CraftingRecipe selectedRecipe;

	// Buttons
	LUI_Button button_craft;
	LUI_Button button_craftall;
	LUI_Button button_cancel;

	/// <summary>
	/// Update closes the window once this becomes null, for example after the workbench object is
	/// destroyed.
	/// </summary>
	public Interactable_Workbench currentWorkbench;

	/// <summary>
	/// Seconds left in the current craft action; Craft only starts a new craft when this is zero or
	/// below.
	/// </summary>
	public float craftingTimer;
	/// <summary>
	/// When true, Update calls Craft again each time the timer runs out; CraftOne, Cancel and every
	/// failure path inside Craft clear it.
	/// </summary>
	public bool keepCrafting = false;

	private void Awake()
	{
		instance = this;
	}

	void Start ()
	{
		Setup();
	}

	/// <summary>
	/// Builds the window once: background, top bar, title, close button, list headers, scroll list,
	/// the three action buttons, and the detail panel for the selected item. It ends by calling
	/// Close, so the window stays hidden until Open runs. LUI_Core.Setup is called first so the
	/// helpers below have a core to add into.
	/// </summary>
	public void Setup()
	{
		LUI_Core luiCore = LUI_Core.instance;
		luiCore.Setup();

		container = luiCore.AddContainer("Crafting", Position.topMiddle, Position.topMiddle, new Vector2(0, -100), new Vector3(650, 510));

		LUI_Image bg = luiCore.AddImage("DefaultUI/DefaultWindowBackground", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(650, 510), container.GetParentTransform(), true);

		LUI_Image topbar = luiCore.AddImage(111, Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(650, 40), container.GetParentTransform());
		topbar.SetImageColor(Color.cyan);

		title = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle,
			Vector2.zero, new Vector2(300, 45), container.GetParentTransform(), "");

		LUI_Button button_close = luiCore.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Close, null, topbar.GetParentTransform());

		// List header
		LUI_Text text = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft,
			new Vector2(5 + 133, -40), new Vector3(45, 40), container.GetParentTransform(), "Item");
		LUI_Text text2 = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft,
			new Vector2(5 + 250, -40), new Vector3(55, 40), container.GetParentTransform(), "Level");

		// List of crafting items
		scrollView = luiCore.AddScrollView(null, Position.topLeft, Position.topLeft,
			new Vector2(5, -70), new Vector2(320, 440), new Vector2(300, 1000), bg.GetParentTransform());

		button_cancel = luiCore.AddButton("Cancel", Position.bottomRight, Position.bottomRight,
			new Vector2(-120, 15), new Vector2(100, 40), Cancel, null, bg.GetParentTransform());

		button_craft = luiCore.AddButton("Craft 1", Position.bottomRight, Position.bottomRight,
			new Vector2(-170, 15), new Vector2(100, 40), CraftOne, null, bg.GetParentTransform());

		button_craftall = luiCore.AddButton("Craft all", Position.bottomRight, Position.bottomRight,
			new Vector2(-70, 15), new Vector2(100, 40), CraftAll, null, bg.GetParentTransform());

		// Cancel is only visible while a craft is in progress; Craft shows it and Update hides it
		// again.
		button_cancel.SetActive(false);

		// Container for crafting item and mats
		LUI_Image container2 = luiCore.AddImage("Common/Invisible", Position.topRight, Position.topRight, new Vector2(-5, -55), new Vector2(315, 370), bg.GetParentTransform());
		
		// Icon
		craftingItemIcon = luiCore.AddImage(UI_Inventory.instance.GetItemIcon(3), Position.topMiddle, Position.topMiddle, new Vector2(0, -75), new Vector2(80, 80), container2.GetParentTransform());

		// Item name
		text_itemName = LUI_Core.AddText(30, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle,
			new Vector2(0, -5), new Vector2(315, 128), container2.GetParentTransform(), "Item Name");

		// Materials background
		materialsBg = luiCore.AddContainer("Materialsbg", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 5), new Vector3(305, 130), container2.GetParentTransform());
        LUI_Image deco = luiCore.AddImage(48, Position.bottomMiddle, Position.topMiddle, new Vector2(0, -2), new Vector2(9, 45), materialsBg.GetParentTransform());

		// Hide the freshly built window until a workbench opens it.
		Close();
	}

	/// <summary>
	/// Stops repeat crafting. The current one-second action still finishes, and Update brings the
	/// craft buttons back when the timer expires.
	/// </summary>
	void Cancel(object[] vars)
	{
		keepCrafting = false;
		button_cancel.SetActive(false);
	}

	/// <summary>
	/// Opens the window for workbench id, resets the crafting state, and rebuilds the recipe list.
	/// Recipes are collected from every craftable item whose generated checks pass, then sorted by
	/// level. Each recipe is kept only if it belongs to this workbench, is unlocked, and is within
	/// the content level cap. Each kept row is 55 px below the previous one, and the first row the
	/// player has the level for is selected.
	/// </summary>
	public void Open(int id, Interactable_Workbench wb)
	{
		currentWorkbench = wb;
		AudioHandler.instance.Play2DSound(12);
		AudioHandler.instance.Play2DSound(45);

		// Opening stops any repeat crafting carried over from a previous workbench.
		keepCrafting = false;
		craftingTimer = 0;

		workbenchId = id;
		active = true;
		container.SetActive(true);

		if (craftingListContainer != null)
		{
			craftingListContainer.Destroy();
		}

		craftingListContainer = LUI_Core.instance.AddEmptyContainer("CraftingList", scrollView.GetContentTransform());

		title.SetText(CraftingHandler.instance.GetWorkbenchTemplate(id).workbenchName);

		List<CraftingHandler.CraftingRecipe> list = new List<CraftingHandler.CraftingRecipe>();

		foreach (ItemHandler.Item item in ItemHandler.instance.items)
		{
			if (item.hasCrafting)
			{
				foreach (CraftingHandler.CraftingRecipe recipe in item.craftingRecipe)
				{
					if (CBActions.instance.CheckCBChecks(recipe.generatedChecks, this))
					{
						list.Add(recipe);
					}
				}
			}
		}

		// OrderBy is a stable sort, so recipes with equal levels keep their item-list order.
		List<CraftingHandler.CraftingRecipe> list2 = list.OrderBy(x => x.level).ToList();
		// k counts the rows actually displayed and drives both the row y-offset and the final
		// content height.
		int k = 0;
		bool selected = false;
		selectedRecipe = null;

		for(int i = 0; i < list2.Count; i++)
		{
			CraftingHandler.CraftingRecipe cr = list2[i];
			ItemHandler.Item productItem = ItemHandler.instance.GetItem(cr.product);

			if (cr.workbenchId == workbenchId)
			{
				if (cr.unlockedByDefault || CraftingHandler.instance.unlockedCraftingRecipes.Contains(productItem.typeId))
				{
					if (cr.level <= GameHandler.ContentMaxLevel && CanCraftItem(workbenchId, cr))
					{
						bool hasLevel = false;
						bool displayed = false;

						// A recipe is craftable when it needs no skill or the skill level meets
						// the recipe level.
						if (cr.skill == SkillsHandler.SkillType.none || Player.instance.levels.GetSkill(cr.skill).GetLevel() >= cr.level)
						{
							hasLevel = true;
						}

						// A recipe is shown from 10 levels below its requirement. For example, a
						// level 25 recipe appears at skill 15 and stays greyed out until skill 25.
						if(Player.instance.levels.GetSkill(cr.skill).GetLevel() >= cr.level - 10)
						{
							displayed = true;
						}

						if(displayed)
						{
							LUI_Button itemEntry = LUI_Core.instance.AddButton("Common/Invisible", "", Position.topLeft, Position.topLeft,
								new Vector2(5, (-5 - k * 55)), new Vector2(290, 50), SelectItem, new object[] { cr }, craftingListContainer.GetParentTransform());

							if(hasLevel)
							{
								// Only recipes the player has the level for get a hover highlight.
								itemEntry.SetHighlightSprite("Common/white-highlight");
							}

							LUI_Image icon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(productItem.typeId), Position.topLeft, Position.topLeft,
								new Vector2(5, -5), new Vector2(40, 40), itemEntry.GetParentTransform());

							icon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { productItem.typeId, icon }, UI_ItemTooltips.instance.Deactivate);

							LUI_Text text = LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft,
								new Vector2(50, -5), new Vector2(200, 20), itemEntry.GetParentTransform(), productItem.GetItemName());
							text.SetVerticalOverflow(VerticalWrapMode.Truncate);
							text.text.resizeTextMaxSize = 16;
							text.text.resizeTextForBestFit = true;

							// Recipe icons
							LUIRect recipeIconsContainer = LUI_Core.instance.AddContainer("Items", Position.topMiddle, Position.topLeft, new Vector2(150, -25), new Vector2(cr.items.Count * 20, 20), itemEntry.GetParentTransform());
							List<object> icons = new List<object>();

							// Icons
							for (int j = 0; j < cr.items.Count; j++)
							{
								CraftingHandler.CraftingRecipeItem recipeItem = cr.items[j];

								LUI_Image icon2 = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(recipeItem.itemId), Position.topLeft, Position.topLeft,
									new Vector2(), new Vector2());

								icon2.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { recipeItem.itemId, icon2 }, UI_ItemTooltips.instance.Deactivate);
								// Clicking an ingredient icon selects its recipe, the same as
								// clicking the row.
								icon2.AddClickDown(SelectItem, new object[] { cr });

								LUI_Text icon2Description = LUI_Core.AddText(15, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, 
									new Vector2(5, -5), new Vector2(20, 20), icon2, recipeItem.amount.ToString());
								icon2Description.AddOutline();

								icons.Add(icon2);

								if (!hasLevel)
								{
									icon2.SetImageAlpha(0.5f);
									icon2Description.SetTextColor(Color.gray);
								}
							}

							LUI_Utilities.FillRectsHorizontally(icons, recipeIconsContainer);

							// Recipe level
							LUI_Text text3 = LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft,
								new Vector2(255, -5), new Vector3(40, 40), itemEntry.GetParentTransform(), cr.level.ToString());

							// Under-level rows are dimmed: the icon is set to half alpha and the
							// texts to grey.
							if(!hasLevel)
							{
								icon.SetImageAlpha(0.5f);
								text.SetTextColor(Color.gray);
								text3.SetTextColor(Color.gray);
							}

							// The first listed recipe that is within level is auto-selected;
							// if none is, nothing is selected.
							if(!selected && hasLevel)
							{
								SelectItem(new object[] { cr });
								selected = true;
							}

							k++;
						}
					}
				}
			}
		}

		// The content height is 55 px per row plus 50, with 460 as the minimum. For example, 10
		// rows give 600, while 5 rows give 325, which is raised to 460.
		scrollView.SetContentHeight(((55 * k) + 50 > 460) ? (55 * k) + 50 : 460);
	}

	bool CanCraftItem(int workbenchId, CraftingHandler.CraftingRecipe craftingRecipe)
	{
		return true;
	}

	/// <summary>
	/// Crafts once immediately, then sets keepCrafting so Update repeats the craft every time the
	/// one-second timer expires.
	/// </summary>
	void CraftAll(object[] vars)
	{
		Craft(null);

		keepCrafting = true;
	}

	void CraftOne(object[] vars)
	{
		Craft(null);

		keepCrafting = false;
	}

	/// <summary>
	/// Parameterless overload used by Update's repeat loop.
	/// </summary>
	void Craft()
	{
		Craft(null);
	}

	/// <summary>
	/// Performs one craft of selectedRecipe if no craft is in progress. The checks run in order:
	/// skill level against the product's level, then materials, then inventory space. Each failed
	/// check clears keepCrafting and shows a notification. On success it consumes ingredients, adds
	/// the product, notifies quests and events, plays the workbench visuals, and awards XP. Clicks
	/// while craftingTimer is above zero are ignored.
	/// </summary>
	void Craft(object[] vars)
	{
		if (selectedRecipe == null)
		{
			keepCrafting = false;
			return;
		}

		if (craftingTimer <= 0)
		{
			// The action buttons are swapped for Cancel before any check runs; Update restores
			// them once the timer is at or below zero, including after a failed check.
			button_cancel.SetActive(true);
			button_craftall.SetActive(false);
			button_craft.SetActive(false);

			ItemHandler.Item craftingItem = ItemHandler.instance.GetItem(selectedRecipe.product);

			bool canCraft = true;

			if (Player.instance.levels.GetSkill(selectedRecipe.skill).GetLevel() < craftingItem.level)
			{
				canCraft = false;
			}

			if(canCraft)
			{ 
				if (CraftingHandler.instance.HasItemsToCraftItem(selectedRecipe))
				{
					// Despite its name, this flag marks cases where consuming an ingredient is
					// expected to free a slot: a non-stackable ingredient is held, or some slot
					// holds exactly the recipe amount. Either case lets the craft go ahead with a
					// full inventory.
					bool hasUnstackableItem = false;
					foreach (CraftingHandler.CraftingRecipeItem recipeItem in selectedRecipe.items)
					{
						Debug.Log("counting " + recipeItem.itemId + ", " + UI_Inventory.instance.CountItem(recipeItem.itemId));

						if (!ItemHandler.instance.IsStackable(recipeItem.itemId) && UI_Inventory.instance.CountItem(recipeItem.itemId) > 0)
						{
							hasUnstackableItem = true;
							break;
						}
						else
						{
							foreach (UI_Inventory.ItemSlot itemSlot in UI_Inventory.instance.itemSlots)
							{
								if (itemSlot.itemId == recipeItem.itemId && itemSlot.itemAmount == recipeItem.amount)
								{
									hasUnstackableItem = true;
									break;
								}
							}
						}
					}

					if (UI_Inventory.instance.CountEmptySlots() > 0 || hasUnstackableItem)
					{
						// Starts the one-second action; the HUD timer uses the same duration.
						craftingTimer = 1;

						UI_HUD.instance.ActivateActionTimer("Crafting", 1);

						foreach (CraftingHandler.CraftingRecipeItem recipeItem in selectedRecipe.items)
						{
							// Each unit is removed separately, so the material-saving roll below
							// is made per unit.
							for (int i = 0; i < recipeItem.amount; i++)
							{
								bool removeItem = true;

								// With the matching trait, carpentry or tailoring recipes can keep
								// an ingredient unit. The unit is kept when the roll exceeds 80 +
								// 19 × itemLevel / 100. For example, a level 50 ingredient gives a
								// threshold of 89.5, so rolls above 89.5 keep it.
								if (selectedRecipe.skill == SkillsHandler.SkillType.carpentry && Traits.instance.HasTrait(254) ||
								selectedRecipe.skill == SkillsHandler.SkillType.tailoring && Traits.instance.HasTrait(255))
								{
									ItemHandler.Item item = ItemHandler.instance.GetItem(recipeItem.itemId);

									if (JalvetraRuntimeUtils.Random(0f, 100f) > 80 + ((99 - 80) * ((float)item.level / 100)))
									{
										removeItem = false;
									}
								}

								if(removeItem)
								{ 
									UI_Inventory.instance.RemoveItem(recipeItem.itemId, 1);
								}
							}
						}

						// The product is added only after the ingredients are removed, so slots
						// freed by consumption are available for it.
						AddCraftedItem(selectedRecipe, craftingItem);
						QuestHandler.instance.CraftItem(craftingItem.typeId);
						Events.instance.TriggerCraftItem(craftingItem.typeId);

						if (CraftingHandler.instance.GetWorkbenchTemplate(selectedRecipe.workbenchId).handItemId != "")
						{
							Player.instance.ShowTemporaryHandItem(CraftingHandler.instance.GetWorkbenchTemplate(selectedRecipe.workbenchId).handItemId, 2.5f);
                        }

						// The workbench animation is started only if it is not already playing,
						// and the crafting sound plays only when the animation is started, so
						// repeat crafts don't restart either.
						if (CraftingHandler.instance.GetWorkbenchTemplate(selectedRecipe.workbenchId).animation != 0 && Player.instance.
							animations.easyAnimator.currentanimationId != CraftingHandler.instance.GetWorkbenchTemplate(selectedRecipe.workbenchId).animation)
						{
							Player.instance.animations.PlayAnimation(CraftingHandler.instance.GetWorkbenchTemplate(selectedRecipe.workbenchId).animation);
							Player.instance.animations.ResetAnimationToIdle(3, CraftingHandler.instance.GetWorkbenchTemplate(selectedRecipe.workbenchId).animation);

							if (CraftingHandler.instance.GetWorkbenchTemplate(selectedRecipe.workbenchId).craftingSound != 0)
							{
								AudioHandler.instance.Play2DSound(CraftingHandler.instance.GetWorkbenchTemplate(selectedRecipe.workbenchId).craftingSound);
							}
						}

						//Return to inventory screen
						if (UI_BottomRightTabs.instance.currentTab == 0)
						{
							UI_BottomRightTabs.instance.Button_Tab(new object[] { 1 });
						}

						int xp = CraftingHandler.GetCraftingXp(selectedRecipe.skill, selectedRecipe);

						// Cooking fish with trait _201 also gives fishing XP worth 20% of the
						// crafting XP. Trait _202 multiplies the cooking XP by 1.2, truncated, so
						// 50 becomes 60.
						if (selectedRecipe.skill == SkillsHandler.SkillType.cooking && ItemHandler.instance.GetItem(selectedRecipe.product).itemCategory.Contains(ItemHandler.ItemCategory.fish))
						{
							if (Traits.instance.HasTrait(DataLists.Traits._201))
							{
								Player.instance.levels.AddXp(SkillsHandler.SkillType.fishing, CraftingHandler.GetCraftingXp(selectedRecipe.skill, selectedRecipe) * 0.2f);
							}

							if (Traits.instance.HasTrait(DataLists.Traits._202))
							{
								xp = (int)(xp * 1.2f);
							}
						}

						Player.instance.levels.AddXp(selectedRecipe.skill, xp);
					}
					else
					{
						keepCrafting = false;
						UI_Notifications.instance.ShowDefaultNotification("Inventory full!");
					}
				}
				else
				{
					keepCrafting = false;
					UI_Notifications.instance.ShowDefaultNotification("You don't have the materials to craft this item!");
				}
			}
			else
			{
				keepCrafting = false;
				UI_Notifications.instance.ShowDefaultNotification("You don't have the level to craft this item!");
			}
		}
	}

	/// <summary>
	/// Adds one crafted product to the inventory. For armor, head, ring, shield, bracelet and
	/// trinket items, the highest trainer trait tier sets a chance of 12, 9, 7 or 5, checked in
	/// that order. A successful Utils.Random roll swaps in the exceptional variant, the item whose
	/// id is 100000 higher. Quest items, items marked cannotCraftExceptional, and products with no
	/// such variant always stay normal.
	/// </summary>
	void AddCraftedItem(CraftingHandler.CraftingRecipe cr, ItemHandler.Item product)
	{
		SkillsHandler.SkillType skillType = cr.skill;

		int typeId = product.typeId;

		if(product.itemType == ItemHandler.ItemType.armor || product.itemType == ItemHandler.ItemType.head || product.itemType == ItemHandler.ItemType.ring ||
			product.itemType == ItemHandler.ItemType.shield || product.itemType == ItemHandler.ItemType.bracelet || product.itemType == ItemHandler.ItemType.trinket)
		{
			int chance = 0;

			if (Traits.instance.HasTrainerTrait(skillType, 4))
			{
				chance = 12;
			}
			else if (Traits.instance.HasTrainerTrait(skillType, 3))
			{
				chance = 9;
			}
			else if (Traits.instance.HasTrainerTrait(skillType, 2))
			{
				chance = 7;
			}
			else if(Traits.instance.HasTrainerTrait(skillType, 1))
			{
				chance = 5;
			}

			if (Utils.Random() < chance && !product.itemCategory.Contains(ItemHandler.ItemCategory.questitem) && !product.cannotCraftExceptional &&
				ItemHandler.instance.GetItem(typeId + 100000) != null)
			{
				//Exceptional item
				typeId += 100000;
				UI_Chatbox.instance.AddChatMessage("<color=cyan>You succeed in crafting an item of exceptional quality!</color>", UI_Chatbox.MessageType.gameplay);
			}
		}

		UI_Inventory.instance.AddItem(typeId, 1, true);
	}

	/// <summary>
	/// Button callback; vars[0] must be a CraftingRecipe. selectedRecipe is assigned before the
	/// level check, so when the player is below the product's level, Craft now uses this recipe
	/// while the detail panel keeps showing the previous one.
	/// </summary>
	void SelectItem(object[] vars)
	{
		selectedRecipe = (CraftingHandler.CraftingRecipe)vars[0];
		ItemHandler.Item item = ItemHandler.instance.GetItem(selectedRecipe.product);

		if (Player.instance.levels.GetSkill(selectedRecipe.skill).GetLevel() < item.level)
		{
			return;
		}

		craftingItemIcon.SetImage(UI_Inventory.instance.GetItemIcon(item.typeId));
		// The old hover is removed first so hovers don't stack on the reused icon.
		craftingItemIcon.RemoveMouseHover();
		craftingItemIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { selectedRecipe.product, craftingItemIcon }, UI_ItemTooltips.instance.Deactivate);

		int appendSpot = selectedRecipe.items.Count;

		if (materialsContainer != null)
		{
			materialsContainer.Destroy();
			materialsContainer = null;
		}

		text_itemName.SetText(item.GetItemName());

		materialsContainer = LUI_Core.instance.AddEmptyContainer("Mats", materialsBg.GetParentTransform());

		// Each material slot is 64 px wide with a 2 px gap, starting at x = 2.
		for (int i = 0; i < appendSpot; i++)
		{
			CraftingHandler.CraftingRecipeItem recipeItem = selectedRecipe.items[i];
			LUIRect newItemContainer = LUI_Core.instance.AddContainer("Item" + i, Position.topLeft, Position.topLeft, new Vector2(2 + i * (64+2), -2), new Vector2(64, 128), materialsContainer.GetParentTransform());
			LUI_Core.AddText(35, TextAnchor.MiddleCenter, Position.bottomLeft, Position.bottomLeft,
				new Vector2(0, 0), new Vector2(64, 64), newItemContainer.GetParentTransform(), recipeItem.amount.ToString());

			//New item icon
			LUI_Image newItemIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(recipeItem.itemId), Position.topLeft, Position.topLeft, 
				new Vector2(8, -15), new Vector2(48, 48), newItemContainer.GetParentTransform());

			newItemIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { recipeItem.itemId, newItemIcon }, UI_ItemTooltips.instance.Deactivate);
		}

		// The background width fits the slots: 4 + 66 per material. For example, 3 materials give
		// 202 px.
		materialsBg.SetSize(4 + appendSpot * (64+2), materialsBg.GetSize().y);
	}

	/// <summary>
	/// Overload with the button callback signature, used by the close button.
	/// </summary>
	void Close(object[] vars)
	{
		Close();
	}

	public void Close()
	{
		active = false;
		container.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		if (active)
		{
			craftingTimer -= 1 * Time.deltaTime;

			if (craftingTimer <= 0)
			{
				button_cancel.SetActive(false);
				button_craftall.SetActive(true);
				button_craft.SetActive(true);

				if(currentWorkbench == null)
                {
					Close();
					return;
                }

				if (keepCrafting)
				{
					Craft();
					craftingTimer = 1;
				}
			}
		}
	}
}
