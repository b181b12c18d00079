/*
 * Builds the bottom-right button grid and routes clicks to the matching panel, keeping one panel
 * open at a time. SetupUI draws the background art, a feedback button, the hidden shared tab
 * background and a button for each listed tab id; every tab button calls Button_Tab with its id.
 * Button_Tab deactivates the panels, then either closes the open one when its id comes again or
 * highlights and toggles the new one. currentTab holds the open id, where -1 after setup and 0
 * after closing both mean none is open. selectedImages maps each drawn id to its highlight
 * overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;
using Assets.Scripts.UI;

public class UI_BottomRightTabs : MonoBehaviour {
	public static UI_BottomRightTabs instance;
	public List<Button> buttons = new List<Button>();
	public class Button {
		public UI_BottomRightTab tab;
		public LUI_Button button;
	}
	public List<UI_BottomRightTab> tabs = new List<UI_BottomRightTab>();
	LUIRect container;

	public LUIRect image_tabBackground;
	public int currentTab;
	int buttonCounter;
	public Dictionary<int, LUI_Image> selectedImages = new Dictionary<int, LUI_Image>();

	/// <summary>
	/// Tab ids serve as button arguments, switch cases and selectedImages keys; Stats gets no
	/// button here.
	/// </summary>
	public const int Inventory = 1,
		Equipment = 2, 
		Skills = 3,
		Spellbook = 4,
		Quests = 5,
		Abilities = 6, 
		Bestiary = 7,
		Notepad = 8,
		Traits = 9,
		Options = 10,
		Achievements = 11,
		XPCounters = 12,
		Houses = 13, 
		Stats = 14;
	void Awake() {
		instance = this;
	}
	void OpenBugReport(object[] obj) {
		UI_Options.instance.ToggleWindow();
		UI_Options.instance.SelectMenu(new object[] { 5 });
	}

	public void SetupUI() {
		LUI_Core.instance.Setup();
		container = LUI_Core.instance.AddEmptyContainer("BottomRightTabs");

		LUI_Image bugButton = LUI_Core.instance.AddImage("UIGraphics/UILowerButtonsBG", Position.bottomRight, Position.bottomRight, new Vector2(0, 0), new Vector2(350, 350), container);

		LUI_Core.instance.AddButton("Bug", "", Position.bottomLeft, Position.bottomLeft, new Vector2(-5, 0), new Vector2(45, 45), OpenBugReport, null, bugButton).AddMouseHoverText("Report a bug or send feedback");

		image_tabBackground = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.bottomRight, Position.bottomRight, new Vector2(-5, 110), new Vector2(250, 420), container.GetParentTransform(), true);
		// Hidden until a tab opens; every UI_BottomRightTab parents its container under this
		// image.
		image_tabBackground.SetActive(false);

		DrawButton(1);
		DrawButton(2);
		DrawButton(3);
		DrawButton(4);
		DrawButton(5);
		DrawButton(6);
		DrawButton(7);
		DrawButton(8);
		DrawButton(9);
		DrawButton(Options);
		DrawButton(Achievements);
		DrawButton(Houses);
		// XPCounters gets a button only in dev builds, so otherwise its id is absent from
		// selectedImages.
		if(GameHandler.devBuild) {
			DrawButton(XPCounters);
		}
		// While this is still -1, a Button_Tab(-1) counts as a click on the open tab and takes the
		// closing branch.
		currentTab = -1;
		
	}

	public void Deactivate() {
		container.SetActive(false);
	}
	public void Activate() {
		container.SetActive(true);
	}

	public void AddTitle(string s, LUIRect parent) {
		LUI_Image text = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(), new Vector2(0, 40), parent.GetParentTransform());
		text.SetHorizontalStretch(0, 1);
		text.SetImageColor(Color.cyan);


		LUI_Core.AddText(23, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(), new Vector2(300, 45), parent.GetParentTransform(), s ?? "");


	}

    public void OpenTab(int tab) {
		// Comparing with the open id means OpenTab never closes a tab that is already showing,
		// unlike a button click.
		if(instance.currentTab != tab) {
            instance.Button_Tab(new object[] { tab });
        }

    }

    public void CloseAllTabs() {
		// Either branch of Button_Tab with -1 hides all highlights; this method then hides the
		// background and stores 0 regardless.
		Button_Tab(new object[] { -1 });
		image_tabBackground.SetActive(false);
		AudioHandler.instance.Play2DSound(Houses);
		currentTab = 0;
	}

	public void Button_Tab(params object[] vars) {
		// vars[0] must be a boxed int, as DrawButton and OpenTab pass it.
		int id = (int)vars[0];

		// Options only toggles its own window and leaves the open tab, the highlights and
		// currentTab unchanged.
		if(id == Options) {
			UI_Options.instance.ToggleWindow();
			return;
		}

		// Each registered tab's Deactivate hides the shared background, which is why the opening
		// branch below shows it again afterward.
		foreach(UI_BottomRightTab tab in tabs) {
			tab.Deactivate();
		}
		UI_Inventory.instance.Deactivate();

		UI_Inventory.instance.Deactivate();
		UI_BottomRightTabs_Equipment.instance.Deactivate();
		UI_Skills.instance.Deactivate();
		UI_Spellbook.instance.Deactivate();
		UI_Stats.instance.Deactivate();
		UI_Abilities.instance.Deactivate();
		UI_Bestiary.instance.Deactivate();
		UI_Notepad.instance.Deactivate();
		UI_DebugTab.instance.Deactivate();


		// Clicking the open tab's button closes it: background and all highlights off, currentTab
		// reset to 0.
		if(currentTab == id) {
			image_tabBackground.SetActive(false);
			AudioHandler.instance.Play2DSound(XPCounters);
			currentTab = 0;
			foreach(LUI_Image image in selectedImages.Values) {
				image.SetActive(false);
			}
		}
		else {

			foreach(LUI_Image image in selectedImages.Values) {
				image.SetActive(false);
			}
			if(id != -1) {
				// The id must have been drawn by DrawButton, or this dictionary lookup throws
				// before the switch is reached.
				selectedImages[id].SetActive(true);
			}


			image_tabBackground.SetActive(true);
			// Inventory widens the background to 300 units and every other tab uses 250, keeping
			// the height.
			if(id == Inventory) {
				image_tabBackground.SetSize(300, image_tabBackground.GetSize().y);
			}
			else {
				image_tabBackground.SetSize(250, image_tabBackground.GetSize().y);
			}

			AudioHandler.instance.Play2DSound(Houses);
			currentTab = id;
			switch(id) {
				case -1:
					break;
				case Inventory:
					UI_Inventory.instance.Toggle();
					break;
				case Equipment:
					UI_BottomRightTabs_Equipment.instance.Toggle();
					break;
				case Skills:
					UI_Skills.instance.Toggle();
					break;
				case Spellbook:
					// Spellbook and Abilities share one panel, told apart by the spellBookType set
					// before toggling.
					UI_Spellbook.instance.spellBookType = AbilityHandler.SpellBookType.spells;
					UI_Spellbook.instance.Toggle();
					break;
				case Quests:
					UI_BottomRightTab_Quests.instance.Toggle();
					break;
				case Abilities:
					UI_Spellbook.instance.spellBookType = AbilityHandler.SpellBookType.abilities;
					UI_Spellbook.instance.Toggle();
					break;
				case Bestiary:
					UI_Bestiary.instance.Toggle();
					break;
				case Notepad:
					UI_Notepad.instance.Toggle();
					break;
				case Traits:
					UI_BottomRightTab_Traits.instance.Toggle();
					break;
				case Achievements:
					UI_BottomRightTab_Achievements.instance.Toggle();
					break;
				case XPCounters:
					UI_DebugTab.instance.Toggle();
					break;
				case Houses:
					UI_BottomRightTab_Houses.instance.Toggle();
					break;
				default:
					Debug.Log("BottomRightTabs: Unknown tab id");
					break;
			}
		}



	}

	void DrawButton(int tabId) {
		object icon = 32;
		string hoverText = "";

		if(tabId == Inventory) {
			icon = "BottomRightTabs/Inventory";
			hoverText = "Inventory\n" + KeyboardInputs.instance.FindInputKey("Inventory").keyCode.ToString();
		}
		if(tabId == Equipment) {
			icon = "BottomRightTabs/Equipment";
			hoverText = "Equipment\n" + KeyboardInputs.instance.FindInputKey("Equipment").keyCode.ToString();
		}
		if(tabId == Skills) {
			icon = "BottomRightTabs/Skills";
			hoverText = "Skills\n" + KeyboardInputs.instance.FindInputKey("Skills").keyCode.ToString();
		}
		if(tabId == Spellbook) {
			icon = "BottomRightTabs/Spellbook";
			hoverText = "Spellbook\n" + KeyboardInputs.instance.FindInputKey("Spells").keyCode;
		}
		if(tabId == Quests) {
			icon = "BottomRightTabs/Quests";
			hoverText = "Quests\n" + KeyboardInputs.instance.FindInputKey("Quests").keyCode.ToString();
		}
		if(tabId == Abilities) {
			icon = "BottomRightTabs/Abilities";
			hoverText = "Abilities\n" + KeyboardInputs.instance.FindInputKey("Abilities").keyCode.ToString();
		}
		if(tabId == Bestiary) {
			icon = "BottomRightTabs/Bestiary";
			hoverText = "Bestiary\n" + KeyboardInputs.instance.FindInputKey("Bestiary").keyCode.ToString();
		}
		if(tabId == Notepad) {
			icon = "BottomRightTabs/Notepad";
			hoverText = "Notepad\n" + KeyboardInputs.instance.FindInputKey("Notepad").keyCode.ToString();
		}
		if(tabId == Traits) {
			icon = "BottomRightTabs/Traits";
			hoverText = "Traits\n" + KeyboardInputs.instance.FindInputKey("Traits").keyCode;
		}
		if(tabId == Options) {
			icon = "BottomRightTabs/Options";
			hoverText = "Options\n" + KeyboardInputs.instance.FindInputKey("Options").keyCode;
		}
		if(tabId == XPCounters) {
			icon = "BottomRightTabs/XPCounters";
			hoverText = "Debug stuff";
		}
		if(tabId == Achievements) {
			icon = "BottomRightTabs/Achievements";
			hoverText = "Achievements";
		}
		
		if(tabId == Houses) {
			icon = "BottomRightTabs/Houses";
			hoverText = "Houses";
		}
		
		LUI_Button button = null;
		int numberOfRows = 2;
		int buttonSize = 50;

		// Buttons fill columns of two, moving leftward from the bottom-right corner. The counter
		// picks the column (counter / 2, 50 units left for each) and the slot within it (counter %
		// 2, 50 units up). The fourth button, counter 3, lands in column 1 at (-55, 55).
		int currentRow = buttonCounter / numberOfRows;
		button = LUI_Core.instance.AddButton(XPCounters, "", 0, Position.bottomRight, Position.bottomRight, new Vector2(-5 - currentRow * buttonSize, 5 + ((buttonCounter - currentRow * numberOfRows)) * buttonSize),
			new Vector2(buttonSize, buttonSize), Button_Tab, new object[] { tabId }, container.GetParentTransform());

		LUI_Core.instance.AddImage(icon, Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(40, 40), button.GetParentTransform());

		LUI_Image selected = LUI_Core.instance.AddImage(113, Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(40, 40), button.GetParentTransform());
		selected.SetActive(false);
		// Dictionary.Add throws if the same tab id is drawn twice.
		selectedImages.Add(tabId, selected);



		
		button.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { hoverText ?? "" }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });

		// The counter advances only after placement, so the first button takes slot 0 of column 0.
		buttonCounter++;
	}
	void Update() {

	}
	public void ActivateTab() {
		// Each UI_BottomRightTab calls this and DeactivateTab to show or hide the shared
		// background.
		image_tabBackground.SetActive(true);
	}

	public void DeactivateTab() {
		image_tabBackground.SetActive(false);
	}
}
