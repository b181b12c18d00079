/*
 * Builds and runs the on-screen dialogue panel. A one-time Setup creates the background, dialogue
 * box, timer, close button, fifteen reusable option buttons and an off-screen camera that renders
 * into a texture. StartDialogue fills these widgets for one node: it picks an icon layout, sets
 * the text, shows the option buttons, and records in optionIndexes the option id behind each
 * visible slot. Mouse clicks, number keys and timeouts all end in SelectOption and
 * DialogueHandler.PlayerPickOption. Update counts down the node timer, reads number keys, and
 * fades every element in or out depending on DialogueHandler.instance.dialogueActive; once the
 * background is nearly transparent it turns the container off.
 */
using Scripts;
using System.Collections.Generic;
using LUI;
using UnityEngine;
using UnityEngine.UI;

public class UI_Dialogue : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the component that was most recently awakened.
	/// </summary>
	public static UI_Dialogue instance;
	/// <summary>
	/// Set by the first StartDialogue and cleared by Deactivate. While it is true, StartDialogue
	/// skips its opening steps (camera, default UI, quest refresh, fade reset), so moving from one
	/// node to the next does not repeat them.
	/// </summary>
	public bool active;
	public LUIRect container;
	public LUI_Image image_bg;
	public LUI_Text text_npcName;
	public LUI_Text text_dialogue;
	public LUI_Image image_dialogueIcon;
	private LUI_NavGroup navGroup;

	/// <summary>
	/// Seconds left on the current node's countdown; zero means there is no countdown. Update
	/// decrements it and runs the fallback when it reaches zero.
	/// </summary>
	public float timer;
	/// <summary>
	/// Full length of the countdown, used as the divisor when scaling the timer bar.
	/// </summary>
	public float timerOriginal;
	/// <summary>
	/// Node id shown when the timer expires. Zero means none, and then pickOptionfOptionNotPicked
	/// is used instead.
	/// </summary>
	public int showNodeIfOptionNotPicked;
	/// <summary>
	/// Option id passed to SelectOption on timeout when no fallback node is set.
	/// </summary>
	public int pickOptionfOptionNotPicked;

	/// <summary>
	/// Pool of fifteen buttons created once in Setup and reused for every node. The options shown
	/// for a node fill the slots from index 0 upward.
	/// </summary>
	public List<OptionButton> optionButtons = new List<OptionButton>();
	/// <summary>
	/// One entry per visible slot, in display order: the option id, or -1 for a greyed-out option.
	/// KeyboardSelectOption indexes into this list.
	/// </summary>
	private List<int> optionIndexes = new List<int>();
	private bool setup;
	private LUI_Button button_closeDialogue;
	private LUI_Image npcNameBg;
	private LUIRect container_options;
	private LUI_Image image_DialogueBox;
	private LUIRect container_timer;
	private LUI_Image image_timerClock;
	private LUI_Image image_timerBar;
	private LUI_Text text_timer;

	public Camera dialogueCamera;
	public LUI_Image renderImage;
	public LUI_Text text_showReply;
	private Vector2 oldPos;

	/// <summary>
	/// Seconds until the option button backgrounds come back on. StartDialogue sets it to 0.1 after
	/// hiding them, and Update counts it down.
	/// </summary>
	private float setupButtons;

	// Awake is called when the script instance is being loaded
	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Shows one node and its options. It can be called again while already active to move to
	/// another node: every call rebuilds the icon, text, buttons and navigation.
	/// </summary>
	public void StartDialogue(DialogueHandler.Node node, List<DialogueHandler.Option> options, string npcName)
	{
		// Setup returns at once after its first run. Calling it first ensures every widget used
		// below exists.
		Setup();
		// A positive nodeTimer starts a countdown. Otherwise the timer and both fallbacks are
		// zeroed, so the countdown branch in Update never runs.
		if (node.nodeTimer > 0)
		{
			timer = node.nodeTimer;
			timerOriginal = timer;
			showNodeIfOptionNotPicked = node.showNodeAfterTimer;
			pickOptionfOptionNotPicked = node.pickOptionAfterTimer;
			container_timer.SetActive(true);
		}
		else
		{
			timer = 0;
			showNodeIfOptionNotPicked = 0;
			pickOptionfOptionNotPicked = 0;
			container_timer.SetActive(false);
		}

		// Each shown button's background is switched off further down; Update turns all of them
		// back on once these 0.1 seconds have passed.
		setupButtons = 0.1f;

		if (!active)
		{
			CBCameraController.instance.StartDialogue();
			active = true;
			LUI.CBUI.instance.DisableDefaultUI();

			// Update quests
			QuestHandler.instance.QuestObjects();

			// Setup
			container.SetActive(true);
			// These alphas start at zero so the lerps in Update fade them in.
			image_bg.SetImageAlpha(0);
			image_DialogueBox.SetImageAlpha(0);
			npcNameBg.SetImageAlpha(0);
		}

		// The render image stays hidden unless the dialogue-camera-model branch below enables it.
		renderImage.SetActive(false);
		image_dialogueIcon.SetImageAlpha(0);
		image_dialogueIcon.SetSize(node.iconSize, node.iconSize);
		// The left-side content is chosen by precedence: the node's icon string, then its item
		// icon, then an active directions panel, then a dialogue camera model, and otherwise
		// nothing. The fifth SetStretch argument is 225 for the first three, 250 for the model
		// view and 50 when nothing is shown.
		if (node.icon != "")
		{
			image_dialogueIcon.SetImage("Dialogue/Icons/" + node.icon);
			text_dialogue.SetStretch(0, 1, 0, 1, 225, 55, 90, 40);
			Debug.Log("icon");
		}
		else if (node.itemIcon != 0)
		{
			image_dialogueIcon.SetImage(UI_Inventory.instance.GetItemIcon(node.itemIcon));
			text_dialogue.SetStretch(0, 1, 0, 1, 225, 55, 90, 40);
			Debug.Log("item icon");
		}
		else if (UI_Directions.instance.active)
		{
			image_dialogueIcon.SetImage(null);
			text_dialogue.SetStretch(0, 1, 0, 1, 225, 55, 90, 40);
			Debug.Log("item icon");
		}
		else if (DialogueHandler.instance.dialogueCameraModel != null)
		{
			image_dialogueIcon.SetImage(null);
			renderImage.SetActive(true);
			text_dialogue.SetStretch(0, 1, 0, 1, 250, 55, 90, 40);
		}
		else
		{
			image_dialogueIcon.SetImage(null);
			text_dialogue.SetStretch(0, 1, 0, 1, 50, 55, 90, 40);
		}

		UI_Cursor.instance.SetMouseHoverText("");
		AudioHandler.instance.DisableSounds();
		AudioHandler.instance.EnableSounds();
		// Text alpha goes back to zero so each new node fades in again through Update.
		text_dialogue.SetTextAlpha(0);
		text_dialogue.SetText(node.nodeText);

		// An empty or null name falls back to the current NPC's name. With no current NPC the name
		// stays as passed, and a null is shown as empty text.
		if (npcName == "" || npcName == null)
		{
			if (DialogueHandler.instance.currentNpc != null)
				npcName = DialogueHandler.instance.currentNpc.npcName;
		}
		if (!CBDebug.instance.debug)
		{
			text_npcName.SetText(npcName ?? "");
		}
		else
		{
			// In debug mode the label also carries the dialogue id and node id, for example "Guard
			// (12,3)".
			text_npcName.SetText(npcName + " (" + DialogueHandler.instance.currentDialogue.id + "," + node.nodeId + ")");
		}

		// Reset buttons
		foreach (OptionButton op in optionButtons)
		{
			op.button.SetActive(false);
			op.icon.SetActive(false);
			op.button.text.SetTextAlpha(0);
		}
		optionIndexes.Clear();

		// Display dialogue buttons
		int index = 0;
		List<LUI_Button> activeButtons = new List<LUI_Button>();
		foreach (DialogueHandler.Option o in options)
		{
			// Options that are unavailable and not flagged showGreyedOutOption take no slot, so
			// index counts only the options actually shown.
			if (!DialogueHandler.instance.OptionIsAvailable(o) && !o.showGreyedOutOption)
				continue;
			OptionButton ob = optionButtons[index];
			activeButtons.Add(ob.button);
			ob.button.SetActive(true);
			ob.button.text.SetTextAlpha(1);
			ob.button.image.SetActive(false);
			ob.button.button.interactable = true;
			ob.available = true;
			ob.optionId = o.optionId;

			// The frame and the unavailable marker are created fresh each time a slot is shown, so
			// any left over from an earlier node on this slot are destroyed first.
			if (ob.frame != null)
				ob.frame.Destroy();

			if (ob.image_optionUnavailable != null)
				ob.image_optionUnavailable.Destroy();

			// An available option registers its id for both clicks and keys and gets a numbered
			// label. For example, slot 0 with empty text reads "1:   [Continue]".
			if (DialogueHandler.instance.OptionIsAvailable(o))
			{
				optionIndexes.Add(o.optionId);
				ob.button.SetClickVariables(new object[] { o.optionId });
				ob.button.text.SetText((index + 1) + ":   " + (o.optionText == "" ? "[Continue]" : o.optionText));
			}
			else if (o.showGreyedOutOption)
			{
				// A greyed-out option maps to -1, which SelectOption ignores. It cannot be
				// clicked, gets an unavailable marker with a hover tooltip, and its text is
				// indented instead of numbered.
				optionIndexes.Add(-1);
				ob.button.SetClickVariables(new object[] { -1 });
				ob.button.button.interactable = false;
				ob.available = false;
				ob.image_optionUnavailable = LUI_Core.instance.AddImage("Dialogue/ReplyIcons/Unavailable", 
				Position.topLeft, Position.topLeft, new Vector2(45, -45), new Vector2(20, 20), ob.button);
				ob.image_optionUnavailable.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { "Option unavailable" }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });
				ob.button.text.SetText("       " + (o.optionText == "" ? "[Continue]" : o.optionText));
			}

			// The reply icon and tooltip are chosen by precedence: the option's own icon, a
			// skill-level check, a shop, an ability, a trainer, a trait check, a quest update, and
			// finally an exit marker when the next node id is 0. For named icons, a non-empty
			// iconHoverTooltip replaces the built-in text.
			string icon = "";
			string hover = "";
			if (o.icon != null && o.icon != "")
			{
				icon = "Dialogue/ReplyIcons/" + o.icon;
				if (o.iconHoverTooltip != "")
				{
					hover = o.iconHoverTooltip;
				}
				else
				{
					if (o.icon == "Quest")
						hover = "Progress quest";
					else if (o.icon == "Fight")
						hover = "Attack";
					else if (o.icon == "Loot")
						hover = "Receive Item";
					else if (o.icon == "LeadingExit")
						hover = "Leads to end of dialogue.";
					else if (o.icon == "StrangeGem")
						hover = "Show the strange gem.";
					else if (o.icon == "Task")
						hover = "Sometimes it's nice to offer a helping hand.";
					else if (o.icon == "Travel")
						hover = "Travel to another location.";
					else if (o.icon == "Follower")
						hover = "Gain a follower.";
				}
			}
			else if (o.HasDialogueCheck("HasSkillLevel"))
			{
				// The check value is split on a hyphen into skill and level. For example,
				// "Mining-20" gives the icon "Skills/Mining" and a tooltip of "Level 20 " followed
				// by the skill's display name and " required".
				icon = "Skills/" + o.GetDialogueCheck("HasSkillLevel").value.Split('-')[0];
				string skill = o.GetDialogueCheck("HasSkillLevel").value.Split('-')[0];
				string level = o.GetDialogueCheck("HasSkillLevel").value.Split('-')[1];
				hover = "Level " + level + " " + SkillsHandler.instance.GetSkillName(SkillsHandler.GetSkillTypeFromString(skill)) + " required";
			}
			else if (o.HasDialogueAction("OpenShop"))
			{
				icon = "Dialogue/ReplyIcons/Shop";
				hover = "Open shop '" + ShopHandler.instance.GetShop(o.GetDialogueActionInt("OpenShop")).name + "'";
			}
			else if (o.HasDialogueAction("LearnAbility"))
			{
				icon = "Abilities/" + o.GetDialogueActionInt("LearnAbility").ToString();
				hover = "Learn ability '" + AbilityHandler.instance.GetAbility(o.GetDialogueActionInt("LearnAbility")).name + "'";
			}
			else if (o.HasDialogueAction("OpenTrainer"))
			{
				icon = "Dialogue/Trainer";
				hover = "Open Trainer";
			}
			else if (o.HasDialogueCheck("HasTrait"))
			{
				// A trait with a positive generateTrainerTierIcon uses its trainer skill's icon;
				// any other trait uses its own icon, looked up by id.
				Traits.Trait t = Traits.instance.GetTemplate(Utils.StringToInt(o.GetDialogueCheck("HasTrait").value));
				if (t.generateTrainerTierIcon > 0)
					icon = "Skills/" + t.trainerSkill;
				else
					icon = "Traits/" + t.id;
				hover = "Trait '" + Traits.instance.GetTemplate(Utils.StringToInt(o.GetDialogueCheck("HasTrait").value)).name + "' required";
			}
			else if (o.HasDialogueAction("UpdateQuest"))
			{
				icon = "Dialogue/ReplyIcons/Quest";
				hover = "Progress quest";
			}
			else if (o.icon != null && o.icon != "")
			{
				icon = "Dialogue/ReplyIcons/" + o.icon;
				if (o.iconHoverTooltip != "")
				{
					hover = o.iconHoverTooltip;
				}
				else
				{
					if (o.icon == "Quest")
						hover = "Progress Quest";
					else if (o.icon == "Fight")
						hover = "Attack";
					else if (o.icon == "Loot")
						hover = "Receive Item";
					else if (o.icon == "LeadingExit")
						hover = "Leads to end of dialogue.";
					else if (o.icon == "StrangeGem")
						hover = "Show the strange gem.";
					else if (o.icon == "Task")
						hover = "Sometimes it's nice to offer a helping hand.";
					else if (o.icon == "Travel")
						hover = "Travel to another location.";
					else if (o.icon == "Follower")
						hover = "Gain a follower.";
				}
			}
			else if (o.nextNode.nodeId == 0)
			{
				icon = "Dialogue/ReplyIcons/Exit";
				hover = "End Dialogue";
			}

			// An item icon wins over the reply icon chosen above. The text moves right to make
			// room for it, and the hover shows the item's name.
			if (o.itemIcon != 0)
			{
				ob.button.text.SetStretch(0, 1, 0, 1, 45, 5, 0, 0);
				ob.icon.SetActive(true);
				ob.icon.SetImage(UI_Inventory.instance.GetItemIcon(o.itemIcon));
				ob.icon.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { ItemHandler.instance.GetItem(o.itemIcon).itemName ?? "" }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });
			}
			else if (icon != "")
			{
				ob.button.text.SetStretch(0, 1, 0, 1, 45, 5, 0, 0);
				ob.icon.SetActive(true);
				ob.icon.SetImage(icon);
				// Skill and trait icons get a frame image stretched over the icon. It is stored on
				// the slot so the next showing destroys it.
				if (icon.StartsWith("Skills"))
				{
					ob.frame = LUI_Core.instance.AddImage("Dialogue/ReplyIcons/Skills/frame", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, ob.icon);
					ob.frame.SetStretch(0, 1, 0, 1);
				}
				if (icon.StartsWith("Traits"))
				{
					ob.frame = LUI_Core.instance.AddImage("Traits/Frame", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, ob.icon);
					ob.frame.SetStretch(0, 1, 0, 1);
				}
				ob.icon.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { hover ?? "" }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });
			}
			else if (!DialogueHandler.instance.OptionIsAvailable(o) && o.showGreyedOutOption)
			{
				ob.button.text.SetStretch(0, 1, 0, 1, 45, 5, 0, 0);
				ob.icon.SetActive(false);
			}
			else
			{
				ob.button.text.SetStretch(0, 1, 0, 1, 5, 5, 0, 0);
				ob.icon.SetActive(false);
			}
			index++;
		}

		// Shown buttons are laid out inside container_options. Any cell taller than 150 is capped
		// at 150 and moved down by half the excess: a 200-high cell becomes 150 and its y drops by
		// 25.
		LUI_Utilities.FillRectsVertically(activeButtons, container_options);
		foreach (LUI_Button lb in activeButtons)
		{
			float cellHeight = lb.GetSize().y;

			if (cellHeight > 150)
			{
				lb.SetSize(lb.GetSize().x, 150);
				lb.SetPosition(new Vector2(lb.GetPosition().x, lb.GetPosition().y - 0.5f * (cellHeight - 150)));
			}
		}
		// The close button is shown only while CanCloseDialogue allows it, which is debug mode.
		if (CanCloseDialogue())
		{
			button_closeDialogue.SetActive(true);
		}
		else
		{
			button_closeDialogue.SetActive(false);
		}

		// Navigation is rebuilt last because it reads each button's final active, available and
		// interactable state.
		RebuildControllerNavigation();
	}

	/// <summary>
	/// Builds the whole widget tree on the first call; every later call does nothing.
	/// </summary>
	private void Setup()
	{
		if (!setup)
		{
			setup = true;
			LUI_Core.instance.Setup();

			container = LUI_Core.instance.AddEmptyContainer("Dialogue");
                        // Extended down so it doesn't dissapear at low resolutions
                        image_bg = LUI_Core.instance.AddImage("Dialogue/BlackBg", Position.bottomLeft, Position.bottomLeft, new Vector2(0, -2), new Vector2(0, 900), container.GetParentTransform(), true);
			image_bg.SetHorizontalStretch(0, 1);

			container_timer = LUI_Core.instance.AddEmptyContainer("Timer", image_bg);
			image_timerBar = LUI_Core.instance.AddImage("White", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 70), new Vector2(15, 340), container_timer);
			image_timerBar.SetImageAlpha(0.5f);
			image_timerClock = LUI_Core.instance.AddImage("Dialogue/Timer", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 50), new Vector2(45, 45), container_timer);
			text_timer = LUI_Core.AddText(30, TextAnchor.MiddleCenter,
												Position.center, Position.center,
												new Vector2(0, 0), new Vector2(60, 30),
												image_timerClock, "");
			text_timer.AddOutline();

			button_closeDialogue = LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -450), new Vector2(35, 35), CloseDialogue, null, image_bg.GetParentTransform());

			// The options container spans 0.5 to 1 of the width and the dialogue box spans 0 to
			// 0.5, so the two sit side by side, each 450 high.
			container_options = LUI_Core.instance.AddContainer("options", Position.bottomLeft, Position.bottomLeft, Vector2.zero, new Vector2(0, 450), image_bg);
			container_options.SetHorizontalStretch(0.5f, 1, 40, 40);

			image_DialogueBox = LUI_Core.instance.AddImage("Dialogue/DialogueBg", Position.bottomLeft, Position.bottomLeft, Vector2.zero, new Vector2(0, 450), image_bg);
			image_DialogueBox.SetHorizontalStretch(0, 0.5f, 40, 40);
			image_dialogueIcon = LUI_Core.instance.AddImage(null, Position.middleLeft, Position.middleLeft, new Vector2(100, -30), new Vector2(128, 128), image_DialogueBox);

			npcNameBg = LUI_Core.instance.AddImage(null, Position.topMiddle, Position.topMiddle, new Vector2(0, -40), new Vector2(550, 64), image_DialogueBox);


			// A camera loaded from the Resources prefab "UICamera" renders only the DialogueCamera
			// layer, on a fully transparent background, into a 512 by 512 texture with a 16-bit
			// depth buffer. renderImage displays that texture.
			GameObject camObj = Resources.Load<GameObject>("UICamera");
			GameObject camBuild = Instantiate(camObj);
			dialogueCamera = camBuild.GetComponent<Camera>();
			dialogueCamera.transform.position = new Vector3(0.3f, 2.5f, 0f);
			dialogueCamera.transform.rotation = Quaternion.Euler(15, 0, 0);
			dialogueCamera.cullingMask = LayerMask.GetMask("DialogueCamera");
			dialogueCamera.clearFlags = CameraClearFlags.SolidColor;
			dialogueCamera.backgroundColor = new Color(0, 0, 0, 0);
			dialogueCamera.fieldOfView = 15;

			RenderTexture renderTexture = new RenderTexture(512, 512, 16);
			dialogueCamera.targetTexture = renderTexture;

			renderImage = LUI_Core.instance.AddImage(null, Position.bottomLeft, Position.bottomLeft, new Vector2(35, 25), new Vector2(400, 400), image_DialogueBox);
			// A UI/Default material carries the render texture as its main texture, so the image
			// shows the camera's output instead of a sprite.
			renderImage.image.material = new Material(Shader.Find("UI/Default"));
			renderImage.image.material.mainTexture = renderTexture;
			renderImage.image.enabled = true;
			renderImage.spawnedObject.name = "DialogueCamera";
			renderImage.SetImageAlpha(0);

			text_npcName = LUI_Core.AddText(30, TextAnchor.MiddleCenter,
												Position.center, Position.center,
												new Vector2(0, 10), new Vector2(500, 50),
												npcNameBg, "NPC name goes here");
			text_npcName.SetTextColor(new Color(0.7f, 0.66f, 0.57f));



			text_dialogue = LUI_Core.AddText(25, TextAnchor.MiddleCenter,
												Position.topLeft, Position.topLeft,
												new Vector2(0, 0), new Vector2(0, 0),
												image_DialogueBox.GetParentTransform(), "<Failed to load dialogue>");
			text_dialogue.SetStretch(0, 1, 0, 1);

			int optionIndex = 0;
			// All fifteen buttons are wired to SelectOption with a placeholder of 0. StartDialogue
			// replaces it with the real option id, or -1, before a button is shown.
			for (int i = 0; i < 15; i++)
			{
				OptionButton obj = new OptionButton();
				LUI_Button button = LUI_Core.instance.AddButton("Common/invisible", "Option", 12, Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, SelectOption, new object[] { 0 }, container_options.GetParentTransform());
				obj.button = button;
				button.SetHighlightSprite("Dialogue/DialogueButtonHighlighted");
				button.text.SetTextSize(20);
				button.text.SetHorizontalOverflow(HorizontalWrapMode.Wrap);
				button.text.SetTextAnchor(TextAnchor.MiddleLeft);
				button.text.SetStretch(0, 1, 0, 1, 5, 5, 0, 0);

				obj.icon = LUI_Core.instance.AddImage(null, Position.middleLeft, Position.middleLeft, new Vector2(2, 0), new Vector2(35, 35), button.image);
				optionButtons.Add(obj);
				optionIndex++;
			}

			// Text to display when replying to an option with a reply text.
			text_showReply = LUI_Core.AddText(20, TextAnchor.MiddleCenter,
				Position.bottomMiddle, Position.bottomMiddle,
				new Vector2(0, 200), new Vector2(1000, 40),
				container.GetParentTransform(), "Reply text here");
			text_showReply.SetTextAlpha(0f);

			// Added last. RebuildControllerNavigation returns early while navGroup is null.
			navGroup = gameObject.AddComponent<LUI_NavGroup>();
		}
	}

	/// <summary>
	/// Chains the navigable option buttons top to bottom in pool order; a slot counts only if it is
	/// active, available and interactable. Every item's links are cleared first so links from an
	/// earlier node do not survive. Skipped slots leave previous unchanged: if slots 0 and 2 are
	/// navigable and slot 1 is greyed out, slot 0 links straight down to slot 2.
	/// </summary>
	private void RebuildControllerNavigation()
	{
		if (navGroup == null)
		{
			return;
		}

		navGroup.Clear();

		LUI_NavItem previous = null;
		foreach (OptionButton optionButton in optionButtons)
		{
			if (optionButton.button == null || optionButton.button.navItem == null)
			{
				continue;
			}

			LUI_NavItem navItem = optionButton.button.navItem;
			bool canNavigate = optionButton.button.IsActive() && optionButton.available && optionButton.button.button.IsInteractable();
			navItem.selectable = canNavigate;
			navItem.up = null;
			navItem.down = null;
			navItem.left = null;
			navItem.right = null;

			if (!canNavigate)
			{
				continue;
			}

			navItem.up = previous;
			if (previous != null)
			{
				previous.down = navItem;
			}

			navGroup.Register(navItem);
			previous = navItem;
		}

		if (LUI_NavigationManager.instance == null)
		{
			return;
		}

		// If the group offers no default item, for example when every option is greyed out, the
		// group is cleared from the manager instead of being made active.
		if (navGroup.GetDefault() != null)
		{
			LUI_NavigationManager.instance.SetActiveGroup(navGroup);
		}
		else
		{
			LUI_NavigationManager.instance.ClearActiveGroup(navGroup);
		}
	}

	/// <summary>
	/// Clearing active makes the next StartDialogue repeat its opening steps. The nav group is also
	/// released from the manager.
	/// </summary>
	public void Deactivate()
	{
		active = false;

		if (LUI_NavigationManager.instance != null && navGroup != null)
		{
			LUI_NavigationManager.instance.ClearActiveGroup(navGroup);
		}
	}

	/// <summary>
	/// Shared endpoint for clicks, number keys and timeouts. An id of -1 marks a greyed-out option
	/// and is ignored. On timeout, pickOptionfOptionNotPicked arrives here directly as an option
	/// id.
	/// </summary>
	private void SelectOption(object[] vars)
	{
		int id = (int)vars[0];
		if (id == -1)
		{
			Debug.Log("Option not available");
			return;
		}
		AutoMinerProV4.RecordLine("a DialogueOption id=" + id);
		DialogueHandler.instance.PlayerPickOption(id);
	}

	/// <summary>
	/// Maps a zero-based visible slot to the option id that StartDialogue recorded. Out-of-range
	/// slots are ignored, so pressing 5 with three options shown does nothing.
	/// </summary>
	public void KeyboardSelectOption(int optionIndex)
	{
		if (optionIndex < 0 || optionIndex >= optionIndexes.Count)
		{
			return;
		}
		SelectOption(new object[] { optionIndexes[optionIndex] });
	}

	/// <summary>
	/// Click handler for the close button. It checks CanCloseDialogue again before ending the
	/// dialogue.
	/// </summary>
	private void CloseDialogue(object[] vars)
	{
		if (CanCloseDialogue())
		{
			DialogueHandler.instance.EndDialogue();
		}
	}

	/// <summary>
	/// Only debug mode allows closing the dialogue by hand.
	/// </summary>
	private bool CanCloseDialogue()
	{
		if (CBDebug.instance.debug)
		{
			return true;
		}
		return false;
	}

	private void Update()
	{
		if (setupButtons > 0)
		{
			// Counts down the delay set in StartDialogue, then re-enables the backgrounds of all
			// fifteen buttons, hidden ones included.
			setupButtons -= Time.deltaTime;
			if (setupButtons <= 0)
			{
				foreach (OptionButton ob in optionButtons)
				{
					ob.button.image.SetActive(true);
				}
			}
		}
		// While no dialogue is running, everything fades toward zero, with icons and buttons using
		// a rate of 10. The null check returns early before Setup has created the widgets.
		if (!DialogueHandler.instance.dialogueActive)
		{
			if (text_dialogue == null)
			{
				return;
			}

			text_dialogue.LerpTextAlpha(0);
			text_npcName.LerpTextAlpha(0);
			image_DialogueBox.LerpImageAlpha(0);
			renderImage.LerpImageAlpha(0);
			npcNameBg.LerpImageAlpha(0);
			image_dialogueIcon.LerpImageAlpha(0, 10);
			foreach (OptionButton ob in optionButtons)
			{
				ob.button.text.LerpTextAlpha(0, 10);
				ob.button.image.LerpImageAlpha(0, 10);
				ob.icon.LerpImageAlpha(0, 10);
			}
			if (image_bg.image.color.a > 0)
			{
				image_bg.LerpImageAlpha(0, 10);
				// The container is switched off once the background alpha reaches 0.05, which ends
				// the fade-out.
				if (image_bg.image.color.a <= 0.05f)
				{
					container.SetActive(false);
				}

			}
		}
		else
		{
			// Shows the time left formatted as "#.#" (2.34 gives "2.3", 0.4 gives ".4") and scales
			// the bar by the fraction remaining: 3 of 6 seconds gives 0.5. On expiry a fallback
			// node is preferred; otherwise the fallback option is picked.
			if (timer > 0)
			{
				timer -= Time.deltaTime;
				text_timer.SetText(timer.ToString("#.#"));
				image_timerBar.SetScale(1, (timer) / timerOriginal);
				if (timer <= 0)
				{
					if (showNodeIfOptionNotPicked != 0)
					{
						DialogueHandler.instance.StartDialogue(showNodeIfOptionNotPicked);
					}
					else
					{
						SelectOption(new object[] { pickOptionfOptionNotPicked });
					}
				}
			}

			// Keyboard selection
			if (Input.GetKeyDown(KeyCode.Space) && DialogueHandler.instance.optionsList.Count == 1)
			{
				KeyboardSelectOption(0);
			}

			// Keys 1 to 9 map to slots 0 to 8. Because this is an else-if chain, only the first
			// matching key in a frame counts, and slots past the ninth can be reached only by
			// mouse or controller.
			if (Input.GetKeyDown(KeyCode.Alpha1))
			{
				KeyboardSelectOption(0);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha2))
			{
				KeyboardSelectOption(1);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha3))
			{
				KeyboardSelectOption(2);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha4))
			{
				KeyboardSelectOption(3);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha5))
			{
				KeyboardSelectOption(4);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha6))
			{
				KeyboardSelectOption(5);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha7))
			{
				KeyboardSelectOption(6);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha8))
			{
				KeyboardSelectOption(7);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha9))
			{
				KeyboardSelectOption(8);
			}

			// Fades in at rate 3. Text on unavailable options settles at half opacity, which marks
			// them as greyed out.
			float alphaSpeed = 3;
			text_dialogue.LerpTextAlpha(1, alphaSpeed);
			text_npcName.LerpTextAlpha(1, alphaSpeed);
			image_bg.LerpImageAlpha(1, alphaSpeed);
			renderImage.LerpImageAlpha(1, alphaSpeed);
			image_DialogueBox.LerpImageAlpha(1, alphaSpeed);
			npcNameBg.LerpImageAlpha(1, alphaSpeed);
			image_dialogueIcon.LerpImageAlpha(1, alphaSpeed);
			foreach (OptionButton ob in optionButtons)
			{
				ob.button.image.LerpImageAlpha(1, alphaSpeed);
				ob.button.text.LerpTextAlpha(ob.available ? 1 : 0.5f, alphaSpeed);
				ob.icon.LerpImageAlpha(1, alphaSpeed);
			}
		}
	}

	/// <summary>
	/// State for one pooled slot: its button, its icon, and the extra images created for the
	/// current node.
	/// </summary>
	public class OptionButton
	{
		public LUI_Button button;
		public LUI_Image icon;
		/// <summary>
		/// False for greyed-out options. Navigation uses it to skip the slot, and Update uses it to
		/// dim the text.
		/// </summary>
		internal bool available;
		internal LUI_Image frame;
		internal LUI_Image image_optionUnavailable;
		internal int optionId;
	}
}
