/*
 * Runs a character-creation screen built with the LUI toolkit. Activate poses the player and
 * camera, then builds two side panels: a left one with an introduction and a priced trait list,
 * and a right one with hair, beard, clothes, skin color and hair color pickers. Appearance picks
 * go straight to the player's equipment loader pc. Trait picks toggle ids in selectedTraits,
 * change a point budget, and redraw the trait list plus three summary strips stacked above the
 * Done button: bonus items, starting levels and selected traits. Done goes through ConfirmDone,
 * which blocks an overspent budget and otherwise asks before Done applies traits and outfit and
 * starts a cinematic.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;

public class UI_CharacterCreation : MonoBehaviour
{
	/// <summary>
	/// One bonus item entry, built by UpdateStartingItems from each starting-items line whose trait
	/// is selected; amount is the count printed under its icon.
	/// </summary>
	public class StartingItem
	{
		public int itemId;
		public int amount;
	}

	/// <summary>
	/// One starting skill entry from a selected skill trait; UpdateStartingLevels always fills
	/// level with 3.
	/// </summary>
	public class StartingLevel
	{
		public SkillsHandler.SkillType skill;
		public int level;
	}

	/// <summary>
	/// Set in Awake, so other code reaches whichever instance woke last.
	/// </summary>
	public static UI_CharacterCreation instance;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Handler of the Done button. It checks the trait budget and routes every accepted case
	/// through a Yes/No dialog whose Yes calls Done.
	/// </summary>
	void ConfirmDone(object[] vars)
	{
		// An overspent budget stops here with no dialog. The red glow is shown and the info panel
		// scrolls toward the trait list so the player can deselect.
		if (traitPointsLeft < 0)
		{
			UI_Notifications.instance.ShowNotification("Too much knowledge would only be a curse. Select fewer traits to continue.");
			tooManyTraitPoint.SetActive(true);
			scrollview_info.SetContentPosition(new Vector2(0, 2000));
			return;
		}
		if (traitPointsLeft > 0)
		{
			// Pluralises the count: 1 gives "1 unused Trait point", 3 gives "3 unused Trait
			// points".
			UI_Notifications.instance.ShowTwoButtonsConfirmation("You have " + traitPointsLeft+" unused Trait point"+
				(traitPointsLeft == 1 ? "":"s") + ". Are you sure you want to continue? These settings cannot be changed afterwards.", "Yes", "No", Done); return;
		}
		// Reached only when traitPointsLeft is exactly 0.
		UI_Notifications.instance.ShowTwoButtonsConfirmation("Are you sure you want to continue? These settings cannot be changed afterwards.", "Yes", "No", Done);
	}
	/// <summary>
	/// Applies the choices. It first tears down the screen's containers, then commits traits and
	/// outfit, restores the camera and hands over to the cinematic and the post-creation lights.
	/// </summary>
	void Done(object[] vars)
	{
		if (container != null)
		{
			container.Destroy();
		}
		if (container_startingItems != null)
		{
			container_startingItems.Destroy();
		}
		if (container_startingLevels != null)
		{
			container_startingLevels.Destroy();
		}

		// Traits are added in the order they were selected, which is the order of selectedTraits.
		foreach (int i in selectedTraits)
		{
			Traits.instance.AddTrait(i);
		}
		// Adds one of the chosen outfit item to the inventory, then equips that same id.
		UI_Inventory.instance.AddItem(selectedOutfit, 1);
		Player.instance.equipment.EquipItem(selectedOutfit);
		CBCameraController.instance.cam.fieldOfView = 70f;
		CBCameraController.instance.characterCreationActive = false;
		// Clearing active stops Update500 from calling SetActive on the container destroyed above.
		active = false;

		CinematicMaster3000.instance.StartCinematic(7);

		CharacterCreationHandler.instance.lights.SetActive(false);
		CharacterCreationHandler.instance.afterCCLight.SetActive(true);
	}
	
	/// <summary>
	/// Vertical layout unit in pixels. Activate sets it to 50 before DrawTraits runs, and
	/// DrawTraits sizes its icons from it.
	/// </summary>
	int rowHeight;

	LUI_ScrollView scrollview;
	LUIRect container;
	LUI_Image image_windowbackground;
	public bool active = false;
	LUI_Image image_trohpyL, image_trohpyR;
	LUI_Image image_infoBackground;
	LUI_ScrollView scrollview_info;
	LUIRect container_startingItems;
	LUIRect container_startingLevels;
	LUIRect container_startingTraits;
	LUI_Button button_done;
	LUI_Image tooManyTraitPoint;
	LUI_ScrollView scrollView_Traits;
	/// <summary>
	/// Remaining trait budget. Activate sets it to 20 and each selected trait adds its price, so
	/// negative prices spend points and positive prices return them. It may go below zero; only
	/// ConfirmDone refuses that.
	/// </summary>
	int traitPointsLeft;
	LUIRect skinColorVariationsRect;
	LUIRect hairColorVariationsRect;

	/// <summary>
	/// Cleared at each Activate.
	/// </summary>
	public List<LUI_Text> alphaLerpTexts = new List<LUI_Text>();

	/// <summary>
	/// Rebuilds the bonus items strip from scratch. The starting-items file is re-read on every
	/// call and filtered by the current selectedTraits.
	/// </summary>
	void UpdateStartingItems()
	{
		if (container_startingItems != null)
		{
			container_startingItems.Destroy();
		}
		// Anchored 220 pixels above the bottom of the screen container, which puts this strip
		// lowest, just above the Done button.
		container_startingItems = LUI_Core.instance.AddContainer("StartingItems", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 220), new Vector2(0, 0), container);
		startingItems.Clear();
		foreach (string s in FileReader.instance.ReadStartingItems())
		{
			// Lines starting with "//" are skipped, and lines with no dash are ignored too.
			if (!s.StartsWith("//"))
			{
				if (s.Contains("-"))
				{
					// Expected form is traitId-itemId-amount. For example "12-40-3" adds 3 of item
					// 40 when trait 12 is selected. Two lines for selected traits naming the same
					// item give two separate entries.
					string[] args = s.Split('-');
					int traitId = Utils.StringToInt(args[0]);
					int itemId = Utils.StringToInt(args[1]);
					int amount = Utils.StringToInt(args[2]);

					if (selectedTraits.Contains(traitId))
					{
						startingItems.Add(new StartingItem() { itemId = itemId, amount = amount });
					}
				}
			}
		}

		// With no matches only the empty container remains. The strips above then drop by 130
		// pixels, because their offsets test startingItems.Count.
		if (startingItems.Count > 0)
		{
			// The glow is parented to the container's parent transform, so it sits behind the
			// strip's own children.
			LUI_Image glow = LUI_Core.instance.AddImage("CharacterCustomization/Glow", Position.topMiddle, Position.topMiddle, new Vector2(0, -40), new Vector2(400f, 95), container_startingItems.GetParentTransform());
			glow.SetImageColor(Color.cyan);
			LUI_Core.AddText(TextAnchor.MiddleCenter, Position.center, Position.center, new Vector2(0, -50), new Vector2(250, 50), container_startingItems, "Bonus items:");

			Utils.AddUIMouseHover("Early item bonuses as you progress in the main story.", LUI_Core.instance.AddImage("Info", Position.center, Position.center, new Vector2(-70, -52), new Vector2(15, 15), container_startingItems));

			int i = 0;
			foreach (StartingItem startingItem in startingItems)
			{
				// Icons are 50 pixels apart and shifted left by Count*25 from the zero-width,
				// bottom-centred container. For 3 items the x offsets are -75, -25 and 25, which
				// centres the 45-pixel cells roughly on the middle.
				LUIRect itemContainer = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, new Vector2(i * 50 - startingItems.Count * 25, -65), new Vector2(45, 45), container_startingItems);

				LUI_Core.instance.AddImage("Common/Black", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), itemContainer);
				LUI_Image itemImage = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(startingItem.itemId), Position.center, Position.center, Vector2.zero, new Vector2(40, 40), itemContainer);
				LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), itemContainer);
				itemImage.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { startingItem.itemId, itemImage }, UI_ItemTooltips.instance.Deactivate, null);

				// The count label sits below the icon because of its -25 offset from the icon's
				// bottom edge.
				LUI_Core.AddText(15, TextAnchor.LowerCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, -25), new Vector2(45, 25), itemImage, startingItem.amount.ToString()).AddOutline();

				i++;
			}
		}
	}

	/// <summary>
	/// Rebuilds the starting levels strip. It must run after UpdateStartingItems, because its
	/// height offset reads startingItems.Count.
	/// </summary>
	void UpdateStartingLevels()
	{
		if (container_startingLevels != null)
		{
			container_startingLevels.Destroy();
		}
		// Rises 130 pixels above the items strip only when that strip has entries. Otherwise it
		// takes the 220 slot itself.
		container_startingLevels = LUI_Core.instance.AddContainer("StartingLevels", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 220+(startingItems.Count>0?130:0) ), new Vector2(0, 0), container);
		startingLevels.Clear();

		// Fixed table from trait id to skill, each granting level 3. Entries appear in this
		// if-chain order, not in selection order.
		if(selectedTraits.Contains(22))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.alchemy, level = 3 });
		}
		if (selectedTraits.Contains(16))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.archery, level = 3 });
		}
		if (selectedTraits.Contains(19))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.blacksmithy, level = 3 });
		}
		if (selectedTraits.Contains(21))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.carpentry, level = 3 });
		}
		if (selectedTraits.Contains(23))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.cooking, level = 3 });
		}
		if (selectedTraits.Contains(18))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.defence, level = 3 });
		}
		if (selectedTraits.Contains(13))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.fishing, level = 3 });
		}
		if (selectedTraits.Contains(17))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.magic, level = 3 });
		}
		if (selectedTraits.Contains(15))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.mining, level = 3 });
		}
		if (selectedTraits.Contains(14))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.swordsmanship, level = 3 });
		}
		if (selectedTraits.Contains(20))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.tailoring, level = 3 });
		}
		if (selectedTraits.Contains(12))
		{
			startingLevels.Add(new StartingLevel() { skill = SkillsHandler.SkillType.woodcutting, level = 3 });
		}

		// Uses the same centring arithmetic as the bonus items, with 50-pixel spacing and a
		// Count*25 shift.
		if (startingLevels.Count > 0)
		{
			LUI_Image glow = LUI_Core.instance.AddImage("CharacterCustomization/Glow", Position.topMiddle, Position.topMiddle, new Vector2(0, -40), new Vector2(400f, 95), container_startingLevels.GetParentTransform());
			glow.SetImageColor(Color.cyan);
			LUI_Core.AddText(TextAnchor.MiddleCenter, Position.center, Position.center, new Vector2(0, -50), new Vector2(250, 50), container_startingLevels, "Starting levels:");

			int i = 0;
			foreach (StartingLevel startingLevel in startingLevels)
			{
				LUIRect startingLevelContainer = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, new Vector2(i * 50 - startingLevels.Count * 25, -65), new Vector2(45, 45), container_startingLevels);

				LUI_Core.instance.AddImage("Common/Black", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), startingLevelContainer);
				// The icon sprite path is the skill enum's name under "Skills/".
				LUI_Image itemImage = LUI_Core.instance.AddImage("Skills/"+startingLevel.skill.ToString(), Position.center, Position.center, Vector2.zero, new Vector2(40, 40), startingLevelContainer);
				LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), startingLevelContainer);
				// Hovering writes the skill's display name to the cursor text, and leaving writes
				// an empty string.
				itemImage.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { SkillsHandler.instance.GetSkillName(startingLevel.skill) }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });

				LUI_Core.AddText(15, TextAnchor.LowerCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, -25), new Vector2(45, 25), itemImage, startingLevel.level.ToString()).AddOutline();

				i++;
			}
		}
	}
	/// <summary>
	/// Rebuilds the selected traits strip. It must run last because its offset reads both
	/// startingItems.Count and startingLevels.Count.
	/// </summary>
	void UpdateStartingTraits()
	{
		if (container_startingTraits != null)
		{
			container_startingTraits.Destroy();
		}
		// Example: when items and levels both have entries, this strip sits at 220 + 130 + 130 =
		// 480 pixels above the bottom.
		container_startingTraits = LUI_Core.instance.AddContainer("StartingTraits", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 220 + (startingItems.Count > 0 ? 130 : 0) + (startingLevels.Count > 0 ? 130 : 0)), new Vector2(0, 0), container);
		if (selectedTraits.Count > 0)
		{
			LUI_Image glow = LUI_Core.instance.AddImage("CharacterCustomization/Glow", Position.topMiddle, Position.topMiddle, new Vector2(0, -40), new Vector2(400f, 95), container_startingTraits.GetParentTransform());
			glow.SetImageColor(Color.cyan);
			LUI_Core.AddText(TextAnchor.MiddleCenter, Position.center, Position.center, new Vector2(0, -50), new Vector2(250, 50), container_startingTraits, "Selected Traits:");

			int i = 0;
			// Icons follow selection order because selectedTraits is iterated as is.
			foreach (int traitId in selectedTraits)
			{
				LUIRect traitContainer = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, new Vector2(i * 50 - selectedTraits.Count * 25, -65), new Vector2(45, 45), container_startingTraits);

				LUI_Core.instance.AddImage("Common/Black", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), traitContainer);
				LUI_Image traitImage = LUI_Core.instance.AddImage("Traits/" + traitId.ToString(), Position.center, Position.center, Vector2.zero, new Vector2(40, 40), traitContainer);
				LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), traitContainer);
				traitImage.AddMouseHover(UI_TraitTooltips.instance.Tooltip, new object[] {traitId, traitImage }, UI_TraitTooltips.instance.Deactivate, new object[] { "" });

				// An empty outlined label under each trait icon, matching the layout of the item
				// and level strips.
				LUI_Core.AddText(15, TextAnchor.LowerCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, -25), new Vector2(45, 25), traitImage, "").AddOutline();

				i++;
			}
		}
	}

	/// <summary>
	/// Called every half second via InvokeRepeating from Activate. While the screen is active it
	/// hides the container whenever the book UI is open, and shows it again once the book closes.
	/// </summary>
	void Update500()
	{
		if (active)
		{
			if (UI_Book.instance.active)
			{
				container.SetActive(false);
			}
			else
			{
				container.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Entry point for the screen. It poses the player and camera, resets the trait budget, and
	/// rebuilds the whole UI tree under a fresh container.
	/// </summary>
	public void Activate()
	{
		AudioHandler.instance.Play2DSound(508);
		// Starts immediately and repeats every 0.5 seconds. Update500 does nothing once active is
		// false.
		InvokeRepeating("Update500", 0f, 0.5f);

		traitPointsLeft = 20;
		// Book 4 is the one opened by the left panel's book button in ReadMore_Location.
		UI_Book.instance.PreloadBook(4);

		CBUI.instance.DisableDefaultUI();
		UI_BottomRightTabs.instance.CloseAllTabs();

		Player.instance.transform.rotation = Quaternion.Euler(0, 0, 0);
		Player.instance.animations.PlayAnimation(578, 0.75f, true);
		CBCameraController.instance.SetCameraRotation(200, 20);
		CBCameraController.instance.characterCreationActive = true;
		CBCameraController.instance.zoom = 3;

		active = true;

		// LUI_Core.Setup runs before any element is added below.
		LUI_Core.instance.Setup();
		alphaLerpTexts.Clear();

		// Destroys the container from an earlier activation so a second call does not stack two
		// screens.
		if (container != null)
		{
			container.Destroy();
		}

		container = LUI_Core.instance.AddEmptyContainer("CharacterCreation");
		// Sends the screen container to the back.
		container.SendToBack();

		LUI_Image glow = LUI_Core.instance.AddImage("CharacterCustomization/Glow", Position.topMiddle, Position.topMiddle, new Vector2(0, -50), new Vector2(600f, 65), container.GetParentTransform());
		glow.SetImageColor(Color.cyan);
		LUI_Core.AddText(30, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -60), new Vector2(900, 45), container, "Character creation");

		image_infoBackground = LUI_Core.instance.AddImage("CharacterCustomization/Bg", Position.middleLeft, Position.middleLeft, new Vector2(20, 0), new Vector2(450, 820), container.GetParentTransform());
		image_infoBackground.SetImageAlpha(0.5f);

		// The left info panel's scroll view. Its content holds the title, the introduction, the
		// book button and the trait list.
		scrollview_info = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5, -45), new Vector2(440, 550), image_infoBackground);

		scrollview_info.SetHorizontalStretch(0, 1, 5, 5);
		scrollview_info.SetVerticalStretch(0, 1, 0, 0);

		// pointer counts rowHeight rows down the current scroll content. Row n sits at y = -5 -
		// n*50, so row 5 is at -255.
		int pointer = 0;
		rowHeight = 50;

		LUI_Image glow2 = LUI_Core.instance.AddImage("CharacterCustomization/Glow", Position.topMiddle, Position.topMiddle, new Vector2(0, -20), new Vector2(410f, 89f), scrollview_info.GetContentTransform()); ;
		glow2.SetImageColor(Color.cyan);
		LUI_Core.AddText(40, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(15, -25), new Vector2(410, 50), scrollview_info.GetContentTransform(), "Rothar Aercrest");

		LUI_Core.AddText(25, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(15, -65), new Vector2(410, 50), scrollview_info.GetContentTransform(), "Lord of Imberthale");
		LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15, -135), new Vector2(410, 50), scrollview_info.GetContentTransform(), "You are Lord Rothar Aercrest, the ruler of a remote northern province called Imberthale.");

		LUI_Core.AddText(15, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(134, -208), new Vector2(100, 25), scrollview_info.GetContentTransform(), "Read more");
		// The title and introduction texts use fixed offsets. These jumps move pointer past them
		// (and later past the book button) so the Traits heading lands below.
		pointer += 3;
		// An invisible button under a blinking book icon. The icon ignores raycasts, so clicks
		// reach the button, which runs ReadMore_Location.
		LUI_Button readMoreButton = LUI_Core.instance.AddButton("invisible", "", Position.topMiddle, Position.topMiddle, new Vector2(35, -205), new Vector2(35, 35), ReadMore_Location, null, scrollview_info.GetContentTransform());
		readMoreButton.AddMouseHoverText("Click to open");
		LUI_Image readmoreicon = LUI_Core.instance.AddImage("Common/Book", Position.center, Position.center, Vector2.zero, new Vector2(35, 35), readMoreButton);
		readmoreicon.RaycastImage(false);
		readmoreicon.SetMaterial("Blinking");
		pointer+=2;


		LUI_Core.AddText(25, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15, -5 - pointer * rowHeight), new Vector2(200, rowHeight), scrollview_info.GetContentTransform(), "Traits");
		pointer++;
		LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(15, -5 - pointer * rowHeight), new Vector2(400, rowHeight + 25), scrollview_info.GetContentTransform(), "Choose up to 4 background traits.");

		// container_traits must exist before DrawTraits, which copies its position and size and
		// then replaces it.
		container_traits = LUI_Core.instance.AddContainer("Traits", Position.topLeft, Position.topLeft, new Vector2(5, -5 - pointer * rowHeight - 15), new Vector2(420, 490), scrollview_info.GetContentTransform());
		DrawTraits();
		pointer += 3;


		image_windowbackground = LUI_Core.instance.AddImage("CharacterCustomization/Bg", Position.middleRight, Position.middleRight, new Vector2(-20, 0), new Vector2(450, 820), container.GetParentTransform());
		image_windowbackground.SetImageAlpha(0.5f);

		// The right panel's scroll view, stretched to fill its background. pointer restarts at 0
		// for it.
		scrollview = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), image_windowbackground);

		scrollview.SetHorizontalStretch(0, 1, 5, 5);
		scrollview.SetVerticalStretch(0, 1, 0, 0);

		pointer = 0;

		// pc must be assigned before any Change* or SelectMain* call below, because they all write
		// to it.
		pc = Player.instance.equipment.equipmentLoader;


		LUI_Core.AddText(25, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15, -5 - pointer * rowHeight), new Vector2(200, rowHeight), scrollview.GetContentTransform(), "Hair");
		pointer++;
		int columns = 0;
		int rows = 0;

		List<int> hairs = new List<int>();
		hairs.Add(1);
		hairs.Add(2);
		hairs.Add(3);
		hairs.Add(4);
		hairs.Add(5);
		hairs.Add(6);
		hairs.Add(7);
		hairs.Add(8);
		hairs.Add(9);
		hairs.Add(10);
		hairs.Add(11);

		// Seven icons per row, because the wrap happens when columns exceeds 6. The 11 hair styles
		// fill a row of 7 and a row of 4, and the pointer++ after the loop closes the partial row.
		foreach (int i in hairs)
		{
			int iconSize = rowHeight;

			LUI_Button ib1 = LUI_Core.instance.AddButton("invisible", "", Position.topLeft, Position.topLeft, new Vector2(10 + columns * iconSize, -5 - pointer * rowHeight), new Vector2(iconSize, iconSize), ChangeHair, new object[] { i }, scrollview.GetContentTransform());
			ib1.SetHighlightSprite("Common/white-highlight");
			LUI_Core.instance.AddImage("CharacterCustomization/HairStyles/" + i, Position.center, Position.center, Vector2.zero, new Vector2(iconSize, iconSize), ib1.image.GetParentTransform());

			columns++;
			if (columns > 6)
			{
				pointer++;
				columns = 0;
			}
		}
		pointer++;

		LUI_Core.AddText(25, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15, -5 - pointer * rowHeight), new Vector2(200, rowHeight), scrollview.GetContentTransform(), "Beard");
		pointer++;
		columns = 0;
		rows = 0;
		List<int> beards = new List<int>();
		beards.Add(0);
		beards.Add(1);
		beards.Add(2);
		beards.Add(3);
		beards.Add(4);
		// Five beard styles fit on one row. Style 0 is offered like the others.
		foreach (int i in beards)
		{
			int iconSize = rowHeight;

			LUI_Button ib1 = LUI_Core.instance.AddButton("invisible", "", Position.topLeft, Position.topLeft, new Vector2(10 + columns * iconSize, -5 - pointer * rowHeight), new Vector2(iconSize, iconSize), ChangeBeard, new object[] { i }, scrollview.GetContentTransform());
			ib1.SetHighlightSprite("Common/white-highlight");
			LUI_Core.instance.AddImage("CharacterCustomization/BeardStyles/" + i, Position.center, Position.center, Vector2.zero, new Vector2(iconSize, iconSize), ib1.image.GetParentTransform());

			columns++;
			if (columns > 6)
			{
				pointer++;
				columns = 0;
			}
		}
		pointer++;



		LUI_Core.AddText(25, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15, -5 - pointer * rowHeight), new Vector2(200, rowHeight), scrollview.GetContentTransform(), "Hair color");
		pointer++;
		columns = 0;
		rows = 0;


		List<Color> main_hair_color_variations = new List<Color>();

		int columns_hair = 27;
		float saturation_hair = 0.4f;
		float lightness_hair = 0.85f;
		
		// Hue steps are 1/(27-2) = 0.04 apart, so nominally 25 hues from Rainbow. Each is
		// desaturated by 0.4 and darkened to 0.85.
		for (float i = 0; i < 1; i += 1f / (columns_hair - 2))
		{
			Color baseColor_hair = Desat(Rainbow(i), saturation_hair);
			float light_hair = lightness_hair;
			main_hair_color_variations.Add(new Color(baseColor_hair.r * light_hair, baseColor_hair.g * light_hair, baseColor_hair.b * light_hair));
		}
		// Two grays complete the palette, so with 25 hues the 27 swatches fill exactly one
		// 27-column row.
		main_hair_color_variations.Add(new Color(0.2f, 0.2f, 0.2f));
		main_hair_color_variations.Add(Color.gray);

		foreach (Color c in main_hair_color_variations)
		{
			// Each swatch is one 27th of the content width minus 20 pixels of margin, and half a
			// row tall.
			float w = (scrollview.GetContentSize().x - 20) / (columns_hair);
			float h = rowHeight / 2;

			LUI_Button ib1 = LUI_Core.instance.AddButton("Common/White", "", Position.topLeft, Position.topLeft, new Vector2(10 + columns * w, -5 - pointer * rowHeight - rows * h), new Vector2(w, h), SelectMainHairColor, new object[] { c }, scrollview.GetContentTransform());
			// Hovering a palette swatch, not just clicking it, rebuilds the variant grid for that
			// base color. This only lists shades and does not change the hair yet.
			ib1.image.SetImageColor(c); ib1.image.AddMouseHover(SelectMainHairColor, new object[] { c }, null, null);

			columns++;
			if (columns >= columns_hair)
			{
				rows++;
				columns = 0;
			}
		}

		// The variant grid starts 25 pixels below the palette row's top. Three 25-pixel rows end
		// at pointer*50 + 105, which is exactly where the heading two rows down begins, hence the
		// two pointer++ lines.
		hairColorVariationsRect = LUI_Core.instance.AddContainer("ColorVars", Position.topLeft, Position.topLeft, new Vector2(10, -5 - rowHeight * pointer - 25), new Vector2(450, (rowHeight) * 3), scrollview.GetContentTransform());
		// Shows variants of the first hue at start. This requires hairColorVariationsRect to exist
		// first.
		SelectMainHairColor(new object[] { main_hair_color_variations[0] });
		pointer++;
		pointer++;



		LUI_Core.AddText(25, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15, -5 - pointer * rowHeight), new Vector2(200, rowHeight), scrollview.GetContentTransform(), "Clothes");
		pointer++;
		columns = 0;
		rows = 0;
		List<int> clothes = new List<int>();
		clothes.Add(506);
		clothes.Add(507);
		clothes.Add(508);
		// These three ids are inventory items. Their icons come from UI_Inventory, and
		// ChangeClothes loads them into the Outfit slot.
		foreach (int i in clothes)
		{
			int iconSize = rowHeight;

			LUI_Button ib1 = LUI_Core.instance.AddButton("invisible", "", Position.topLeft, Position.topLeft, new Vector2(10 + columns * iconSize, -5 - pointer * rowHeight), new Vector2(iconSize, iconSize), ChangeClothes, new object[] { i }, scrollview.GetContentTransform());
			ib1.SetHighlightSprite("Common/white-highlight");
			LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(i), Position.center, Position.center, Vector2.zero, new Vector2(iconSize, iconSize), ib1.image.GetParentTransform());

			columns++;
			if (columns > 6)
			{
				pointer++;
				columns = 0;
			}

		}
		// Selects the first outfit as the default, so selectedOutfit is valid even if the player
		// never clicks one.
		ChangeClothes(new object[] { clothes[0] });
		pointer++;


		LUI_Core.AddText(25, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15, -5 - pointer * rowHeight), new Vector2(200, rowHeight), scrollview.GetContentTransform(), "Skin color");
		pointer++;
		columns = 0; rows = 0;


		List<Color> main_skin_color_variations = new List<Color>();

		int columns_skin = 27;
		float saturation_skin = 0.4f;
		float lightness_skin = 0.85f;

		// Same palette construction as the hair colors: nominally 25 hues plus two grays in 27
		// columns.
		for (float i = 0; i < 1; i += 1f / (columns_skin - 2))
		{
			Color baseColor_skin = Desat(Rainbow(i), saturation_skin);
			float light_skin = lightness_skin;
			main_skin_color_variations.Add(new Color(baseColor_skin.r * light_skin, baseColor_skin.g * light_skin, baseColor_skin.b * light_skin));
		}
		main_skin_color_variations.Add(new Color(0.2f, 0.2f, 0.2f));
		main_skin_color_variations.Add(Color.gray);

		foreach (Color c in main_skin_color_variations)
		{
			float w = (scrollview.GetContentSize().x - 20) / (columns_skin);
			float h = rowHeight / 2;

			LUI_Button ib1 = LUI_Core.instance.AddButton("Common/White", "", Position.topLeft, Position.topLeft, new Vector2(10 + columns * w, -5 - pointer * rowHeight - rows * h), new Vector2(w, h), SelectMainSkinColor, new object[] { c }, scrollview.GetContentTransform());
			ib1.image.SetImageColor(c); ib1.image.AddMouseHover(SelectMainSkinColor, new object[] { c }, null, null);

			columns++;
			if (columns >= columns_skin)
			{
				rows++;
				columns = 0;
			}
		}

		// The skin variant grid has four 25-pixel rows ending at pointer*50 + 130. The three
		// pointer++ lines below leave room for it before the content height is taken.
		skinColorVariationsRect = LUI_Core.instance.AddContainer("ColorVars", Position.topLeft, Position.topLeft, new Vector2(10, -5 - rowHeight * pointer - 25), new Vector2(450, (rowHeight) * 3), scrollview.GetContentTransform());
		SelectMainSkinColor(new object[] { main_skin_color_variations[0] });
		pointer++;
		pointer++;
		pointer++;

		// The scroll content height is derived from the final row count, so every section above
		// must advance pointer for its rows.
		scrollview.SetContentHeight((pointer * rowHeight));


		// The Done button is anchored to the bottom of the screen container, below the three
		// summary strips.
		button_done = LUI_Core.instance.AddButton("Done", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 10), new Vector2(150, 50), ConfirmDone, null, container);
	}

	/// <summary>
	/// Each click steps the camera five times in one direction; RotateRight mirrors it.
	/// </summary>
	void RotateLeft(object[] vars)
	{
		for (int i = 0; i < 5; i++)
		{
			CBCameraController.instance.RotateCameraLeft();
		}
	}
	void RotateRight(object[] vars)
	{
		for (int i = 0; i < 5; i++)
		{
			CBCameraController.instance.RotateCameraRight();
		}
	}
	LUIRect container_traits;
	/// <summary>
	/// Rebuilds the trait list in place, restoring the previous scroll offset. Called from Activate
	/// and after every trait toggle.
	/// </summary>
	void DrawTraits()
	{
		// The old container's position and size are copied before destroying it, so the new one
		// lands in the same place.
		Vector2 pos = container_traits.GetPosition();
		Vector2 size = container_traits.GetSize();
		container_traits.Destroy();
		container_traits = LUI_Core.instance.AddContainer("Traits", Position.topLeft, Position.topLeft, pos, size, scrollview_info.GetContentTransform());

		float prevYScrollPos = 0f;
		if(scrollView_Traits != null)//Save scroll position to keep reasonable alignment when buying/selling traits
		{
			prevYScrollPos = scrollView_Traits.GetContentPosition().y;
		}

		scrollView_Traits = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, container_traits);

		scrollView_Traits.SetHorizontalStretch(0, 1);
		scrollView_Traits.SetVerticalStretch(0, 1, 0, 15);

		int col = 0;
		int row = 0;

		// A red glow behind the points counter, created hidden on every redraw. ConfirmDone shows
		// it on an overspent budget.
		tooManyTraitPoint = LUI_Core.instance.AddImage("CharacterCustomization/Glow", Position.topRight, Position.topRight, new Vector2(0, 65), new Vector2(200, rowHeight), container_traits.GetParentTransform());
		tooManyTraitPoint.SetImageColor(Color.red);
		tooManyTraitPoint.SetActive(false);
		// The counter turns red once the budget is negative.
		LUI_Text pointsLeft = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topRight, Position.topRight, new Vector2(0, 65), new Vector2(200, rowHeight), container_traits, "Points left: " + traitPointsLeft);
		if (traitPointsLeft < 0)
		{
			pointsLeft.SetTextColor(Color.red);
		}

		List<int> readTraits = new List<int>();
		// The starting-traits file gives the candidate trait ids, one per line.
		foreach (string s in FileReader.instance.ReadStartingTraits())
		{
			readTraits.Add(Utils.StringToInt(s));
		}


		// The display order is built from four passes over the file ids: skill traits, then
		// non-skill traits with negative price, then zero price, then positive price. A 0 entry
		// separates the groups.
		List<int> priorityTraits = new List<int>();
		foreach (int i in readTraits)
		{
			if(Traits.instance.GetTemplate(i).skillTrait)
			{
				priorityTraits.Add(i);
			}
		}

		priorityTraits.Add(0);

		foreach (int i in readTraits)
		{
			Traits.Trait trait = Traits.instance.GetTemplate(i);
			if (!trait.skillTrait && trait.price < 0)
			{
				priorityTraits.Add(i);
			}
		}
		priorityTraits.Add(0);

		foreach (int i in readTraits)
		{
			Traits.Trait trait = Traits.instance.GetTemplate(i);
			if (!trait.skillTrait && trait.price == 0)
			{
				priorityTraits.Add(i);
			}
		}
		priorityTraits.Add(0);

		foreach (int i in readTraits)
		{
			Traits.Trait trait = Traits.instance.GetTemplate(i);
			if (!trait.skillTrait && trait.price > 0)
			{
				priorityTraits.Add(i);
			}
		}


		// With rowHeight 50 each icon is 37.5 pixels, and rows are laid out at a pitch of 39.5.
		float iconSize = rowHeight * 0.75f;
		float iconPadding = 0;

		foreach (int i in priorityTraits)
		{
			// A separator. A 0 entry draws an empty label and advances one row, leaving a gap. The
			// named headings apply only to ids -1 to -4, and -2 to -4 also add an extra row before
			// the heading.
			if (i <= 0)
			{
				if(i!=-1 && i != 0)
				{
					row++;
				}

				string catName = "";
				if(i == -1) { catName = "Skills"; }
				if (i == -2) { catName = "Positive traits"; }
				if (i == -3) { catName = "Handicaps"; }
				if (i == -4) { catName = "Neutral traits"; }

				LUI_Core.AddText(TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10 + col * iconSize, -5 - iconPadding - (row * (iconSize+2))), new Vector2(600, iconSize), scrollView_Traits.GetContentTransform(), catName);
				col = 0;
				row++;
			}
			else
			{

				Traits.Trait trait = Traits.instance.GetTemplate(i);

				LUI_Image traitIcon = LUI_Core.instance.AddImage("Traits/" + i.ToString(), Position.topLeft, Position.topLeft, new Vector2(10 + col * iconSize, -5 - iconPadding - (row * (iconSize + 2))), new Vector2(iconSize, iconSize), scrollView_Traits.GetContentTransform());
				LUI_Image frame = LUI_Core.instance.AddImage("Traits/Frame", Position.center, Position.center, Vector2.zero, new Vector2(iconSize, iconSize), traitIcon.GetParentTransform());
				// The frame color follows the same grouping: cyan for skill traits, red for
				// positive price, gray for zero, green for negative.
				if (trait.skillTrait)
				{
					frame.SetImageColor(Color.cyan);
				}
				else { if (trait.price > 0) { frame.SetImageColor(Color.red); } else { if (trait.price == 0) { frame.SetImageColor(Color.gray); } else { frame.SetImageColor(Color.green); } } }

				LUI_Core.AddText(TextAnchor.MiddleLeft, Position.middleLeft, Position.middleLeft, new Vector2(80, 0), new Vector2(600, iconSize), traitIcon, trait.name);

				// A positive price shows as "+n" in green because selecting it returns points;
				// zero shows "+0" in grey.
				if (trait.price > 0)
				{
					LUI_Core.AddText(TextAnchor.MiddleCenter, Position.middleLeft, Position.middleLeft, new Vector2(40, 0), new Vector2(iconSize, iconSize), traitIcon, "+" + trait.price).SetTextColor(Color.green);
				}	else {
					if (trait.price == 0)
					{
						LUI_Core.AddText(TextAnchor.MiddleCenter, Position.middleLeft, Position.middleLeft, new Vector2(40, 0), new Vector2(iconSize, iconSize), traitIcon, "+" + trait.price).SetTextColor(Color.grey);
					}else
					{
						// A negative price shows as its absolute value. An unselected trait
						// costing more than the remaining budget is greyed and its icon dimmed,
						// but it stays clickable.
						LUI_Text traitPrice = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.middleLeft, Position.middleLeft, new Vector2(40, 0), new Vector2(iconSize, iconSize), traitIcon, Mathf.Abs(trait.price)+"");
						if (!selectedTraits.Contains(i)) { if (traitPointsLeft < Mathf.Abs(trait.price)) { traitPrice.SetTextColor(Color.gray); traitIcon.SetImageAlpha(0.3f); } else { traitPrice.SetTextColor(Color.red); } } else { traitPrice.SetTextColor(Color.red); }
					}
				}

				// An invisible button 600 pixels wide covers the icon and its name. It passes both
				// the id and the template to SelectTrait.
				LUI_Button traitButton = LUI_Core.instance.AddButton("invisible", "", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(600, iconSize), SelectTrait, new object[] { i, trait }, traitIcon);
				traitButton.AddMouseHover(UI_TraitTooltips.instance.Tooltip, new object[] { i, traitIcon }, UI_TraitTooltips.instance.Deactivate, null);
				traitButton.SetHighlightSprite("Common/white-highlight");

				// A stretched overlay marks traits already in selectedTraits.
				if(selectedTraits.Contains(i))
				{
					LUI_Core.instance.AddImage("Traits/Selected", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, traitIcon).SetStretch(0, 1, 0, 1);
				}

				// col is reset right after incrementing, so each trait gets its own row.
				col++;
				if (col > 0)
				{
					row++;
					col = 0;
				}
			}

		}
		row++;
		// Example: 20 rows give 20*37.5 + 0 + 40 = 790 pixels of content.
		scrollView_Traits.SetContentHeight((row * iconSize)+iconPadding+40);

		// Restores the saved offset so the list does not jump back to the top after each toggle.
		scrollView_Traits.SetContentPosition(new Vector2(0, prevYScrollPos));
	}

	/// <summary>
	/// Toggles one trait. Removing subtracts its price and adding adds it, so the budget returns
	/// exactly on deselect. Example: a price of -5 takes 20 to 15, and deselecting brings it back
	/// to 20. No budget check happens here.
	/// </summary>
	void SelectTrait(object[] vars)
	{
		int id = (int)vars[0];
		Traits.Trait trait = (Traits.Trait)vars[1];

		if (selectedTraits.Contains(id))
		{
			selectedTraits.Remove(id);
			traitPointsLeft -= trait.price;
			AudioHandler.instance.Play2DSound(507);
		}
		else
		{
			selectedTraits.Add(id);
			traitPointsLeft += trait.price;
			AudioHandler.instance.Play2DSound(506);
		}

		// The trait list is redrawn first, then the summary strips in this fixed order, because
		// each strip's height offset reads the lists filled by the ones before it.
		DrawTraits();
		UpdateStartingItems();
		UpdateStartingLevels();
		UpdateStartingTraits();
	}

	public List<StartingItem> startingItems = new List<StartingItem>();
	public List<StartingLevel> startingLevels = new List<StartingLevel>();

	public int selectedOutfit;
	/// <summary>
	/// Records the outfit id that Done later adds and equips, and loads it on the player at once.
	/// </summary>
	public void ChangeClothes(object[] vars)
	{
		AudioHandler.instance.Play2DSound(510);
		selectedOutfit = (int)vars[0];
		pc.Load(selectedOutfit, CBEQLoader.SlotType.Outfit);
	}

	/// <summary>
	/// Hides the screen and opens a book page. Update500 shows the screen again once the book is no
	/// longer active.
	/// </summary>
	void ReadMore_Rothar(object[] vars)
	{
		container.SetActive(false);
		UI_Book.instance.OpenBook(5);
	}
	void ReadMore_Location(object[] vars)
	{
		container.SetActive(false);
		UI_Book.instance.OpenBook(4);
	}

	/// <summary>
	/// Blends a color toward its weighted gray p = 0.3r + 0.6g + 0.1b by fraction f: 0 keeps the
	/// color and 1 gives pure gray. Example: red (1,0,0) with f = 0.4 gives p = 0.3 and a result of
	/// (0.72, 0.12, 0.12).
	/// </summary>
	Color Desat(Color c, float f)
	{
		float r = c.r;
		float g = c.g;
		float b = c.b;

		float p = 0.3f * r + 0.6f * g + 0.1f * b;

		float dr = r + f * (p - r);
		float dg = g + f * (p - g);
		float db = b + f * (p - b);
		return new Color(dr, dg, db);
	}
	/// <summary>
	/// Maps progress around a hue wheel in six sectors, each ramping one channel with ascending or
	/// descending 0-255 values. Example: 0.25 gives div 1.5, sector 1, descending 128, so the color
	/// is (128/255, 1, 0).
	/// </summary>
	public Color Rainbow(float progress)
	{
		float div = (Mathf.Abs(progress % 1) * 6);

		int ascending = (int)((div % 1) * 255);
		int descending = 255 - ascending;

		switch ((int)(div))
		{
			case 0: return FromArgb(255, ascending, 0);
			case 1: return FromArgb(descending, 255, 0);
			case 2: return FromArgb(0, 255, ascending);
			case 3: return FromArgb(0, descending, 255);
			case 4: return FromArgb(ascending, 0, 255);
			default: return FromArgb(255, 0, descending);
		}
	}
	/// <summary>
	/// Scales 0-255 channel values to Unity's 0-1 range.
	/// </summary>
	Color FromArgb(float r, float g, float b)
	{
		return new Color(r / 255f, g / 255f, b / 255f);
	}

	/// <summary>
	/// Stores the style on pc and reloads the Hair slot. ChangeHairColor later reloads with this
	/// stored style.
	/// </summary>
	void ChangeHair(object[] vars)
	{
		AudioHandler.instance.Play2DSound(510);
		pc.hairStyle = (int)vars[0];
		pc.Load(pc.hairStyle, CBEQLoader.SlotType.Hair);
	}
	void ChangeBeard(object[] vars)
	{
		AudioHandler.instance.Play2DSound(510);
		pc.beardStyle = (int)vars[0];
		pc.Load(pc.beardStyle, CBEQLoader.SlotType.Beard);
	}
	/// <summary>
	/// Stores the color on pc, then reloads both hair and beard with their current styles.
	/// </summary>
	void ChangeHairColor(object[] vars)
	{
		AudioHandler.instance.Play2DSound(510);
		pc.hairColor = (Color)vars[0];
		pc.Load(pc.hairStyle, CBEQLoader.SlotType.Hair);
		pc.Load(pc.beardStyle, CBEQLoader.SlotType.Beard);
	}
	/// <summary>
	/// After storing the skin color, reloads the current outfit and the Head slot.
	/// </summary>
	void ChangeSkinColor(object[] vars)
	{
		AudioHandler.instance.Play2DSound(510);
		pc.skinColor = (Color)vars[0];
		pc.Load(selectedOutfit, CBEQLoader.SlotType.Outfit);
		pc.Load(1, CBEQLoader.SlotType.Head);
	}
	/// <summary>
	/// Trait ids in the order selected, with no duplicates because SelectTrait removes an id that
	/// is already present.
	/// </summary>
	public List<int> selectedTraits = new List<int>();

	CBEQLoader pc;

	/// <summary>
	/// Swatches currently in each variant grid, kept so the next SelectMain* call can destroy them
	/// before building new ones.
	/// </summary>
	public List<LUI_Button> hairColorVariantButtons = new List<LUI_Button>();
	public List<LUI_Button> skinColorVariantButtons = new List<LUI_Button>();

	/// <summary>
	/// Rebuilds the hair shade grid for one base color: three lightness levels times six
	/// desaturation steps, nominally 18 swatches in three rows of six. Clicking a swatch calls
	/// ChangeHairColor.
	/// </summary>
	void SelectMainHairColor(object[] vars)
	{
		foreach (LUI_Button b in hairColorVariantButtons)
		{
			b.Destroy();
		}
		hairColorVariantButtons.Clear();

		Color c = (Color)vars[0];

		List<Color> hair_color_variations = new List<Color>();

		int columns_hair = 6;
		List<float> lightnesses_hair = new List<float>();
		lightnesses_hair.Add(0.85f);
		lightnesses_hair.Add(0.5f);
		lightnesses_hair.Add(0.3f);

		foreach (float light_level in lightnesses_hair)
		{
			// The desaturation fraction runs 0, 1/6 and so on up to nominally 5/6, so the first
			// column keeps the base hue and the columns grow grayer to the right.
			for (float i = 0; i < 1; i += 1f / columns_hair)
			{

				Color baseColor_hair = Desat(c, i);
				float light_hair = light_level;
				hair_color_variations.Add(new Color(baseColor_hair.r * light_hair, baseColor_hair.g * light_hair, baseColor_hair.b * light_hair));
			}
		}

		int columns = 0;
		int rows = 0;

		// This local shadows the field, so swatch height is always 25 pixels here.
		int rowHeight = 50;

		foreach (Color col in hair_color_variations)
		{
			float w = (scrollview.GetContentSize().x - 20) / (columns_hair);
			float h = rowHeight / 2;

			// Positions are relative to hairColorVariationsRect, so the grid moves with that
			// container.
			LUI_Button ib1 = LUI_Core.instance.AddButton("Common/White", "", Position.topLeft, Position.topLeft, new Vector2(0 + columns * w, -rows * h), new Vector2(w, h), ChangeHairColor, new object[] { col }, hairColorVariationsRect);
			hairColorVariantButtons.Add(ib1);
			ib1.image.SetImageColor(col);

			columns++;
			if (columns >= columns_hair)
			{
				rows++;
				columns = 0;
			}
		}
	}
	/// <summary>
	/// Same as SelectMainHairColor, but with four lightness levels, giving nominally 24 swatches in
	/// four rows that call ChangeSkinColor.
	/// </summary>
	void SelectMainSkinColor(object[] vars)
	{
		foreach (LUI_Button b in skinColorVariantButtons)
		{
			b.Destroy();
		}
		skinColorVariantButtons.Clear();

		Color c = (Color)vars[0];

		List<Color> skin_color_variations = new List<Color>();

		int columns_skin = 6;
		List<float> lightnesses_skin = new List<float>();
		lightnesses_skin.Add(0.85f);
		lightnesses_skin.Add(0.6f);
		lightnesses_skin.Add(0.4f);
		lightnesses_skin.Add(0.2f);

		foreach (float light_level in lightnesses_skin)
		{
			for (float i = 0; i < 1; i += 1f / columns_skin)
			{

				Color baseColor_skin = Desat(c, i);
				float light_skin = light_level;
				skin_color_variations.Add(new Color(baseColor_skin.r * light_skin, baseColor_skin.g * light_skin, baseColor_skin.b * light_skin));
			}
		}

		int columns = 0;
		int rows = 0;

		int rowHeight = 50;

		foreach (Color col in skin_color_variations)
		{
			float w = (scrollview.GetContentSize().x - 20) / (columns_skin);
			float h = rowHeight / 2;

			LUI_Button ib1 = LUI_Core.instance.AddButton("Common/White", "", Position.topLeft, Position.topLeft, new Vector2(0 + columns * w, -rows * h), new Vector2(w, h), ChangeSkinColor, new object[] { col }, skinColorVariationsRect);
			skinColorVariantButtons.Add(ib1);
			ib1.image.SetImageColor(col);

			columns++;
			if (columns >= columns_skin)
			{
				rows++;
				columns = 0;
			}
		}
	}
}
