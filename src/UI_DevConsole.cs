/*
 * Runs an in-game developer console. Update listens for Return to open or close a text field built
 * through LUI_Core. Each submitted line goes to Command, which echoes it as chat and a speech
 * bubble, pushes it into a ten-entry history kept in PlayerPrefs, and then tests it against a long
 * chain of string matches that call into game singletons. A line is split on commas, and each part
 * runs through the whole chain in turn. A few slash commands work for everyone. The rest are
 * reached only with debug mode on, in a dev build, or when the line arrives with the "dc" prefix,
 * in which case it is first decoded with Decrypt using key 6.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LUI;
using Scripts.UI;
using Scripts.UI.Actionbar;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Whether the console is open is held in the inherited active flag. Update builds the input field
/// when active turns true and destroys it when active turns false.
/// </summary>
public class UI_DevConsole : LUI_Window {
    /// <summary>
    /// Replaced with a new field each time the console opens. It stays null until the first open,
    /// which consoleFocused checks for.
    /// </summary>
    public LUI_InputField inputfield_devConsole;

    /// <summary>
    /// Assigned in Awake; the last console object to wake is the one other code reaches.
    /// </summary>
    public static UI_DevConsole instance;

    /// <summary>
    /// Holds the input field only. Update destroys it on close and rebuilds it on every open.
    /// </summary>
    LUIRect container;

    /// <summary>
    /// Newest entry first. After any Command call the list holds at most 10 entries. Start loads it
    /// from PlayerPrefs and DrawPreviousCommands turns it into buttons.
    /// </summary>
    public List<string> previousCommands = new List<string>();

    /// <summary>
    /// Kept separate from container so the history buttons can be rebuilt after every command
    /// without recreating the input field.
    /// </summary>
    LUIRect previousCommandsContainer;

	void Awake()
	{
		// Awake runs before any Start, so other components can already reach the console through
		// instance in their own Start.
		instance = this;
	}

	void Start () {
		// LUI_Core must be set up before Update can add containers and input fields through it.
		LUI.LUI_Core.instance.Setup();

        if (PlayerPrefs.HasKey("DevConPreviousCommands"))
        {
            // The stored value is the comma-joined history written by Command. Command splits
            // input on commas before storing it, so no entry contains a comma and splitting
            // restores the entries one to one.
            string[] comms = PlayerPrefs.GetString("DevConPreviousCommands").Split(',');
            foreach(string s in comms)
            {
                previousCommands.Add(s);
            }
        }
    }

    /// <summary>
    /// Button callback from DrawPreviousCommands; vars[0] is the text bound to the button when it
    /// was drawn. The text is put into the field and run at once. Running it moves it to the front
    /// of the history again and redraws the buttons.
    /// </summary>
    void ClickPrevCommand(object[] vars)
    {
        inputfield_devConsole.SetText((string)vars[0]);
        Command((string)vars[0]);
    }

    /// <summary>
    /// Rebuilds the history buttons from scratch. The old container is destroyed before the debug
    /// check, so turning debug off makes the list vanish on the next redraw even though entries are
    /// still recorded.
    /// </summary>
    void DrawPreviousCommands()
    {
        if (previousCommandsContainer != null)
        {
            previousCommandsContainer.Destroy();
        }

        if (!CBDebug.instance.debug)
        {
            return;
        }

        previousCommandsContainer = LUI_Core.instance.AddEmptyContainer("Prevcom");
        int yPos = 0;
        foreach(string s in previousCommands)
        {
            // Buttons are 300 by 25 and stack downward from the top-left corner, starting 50 units
            // down. Entry index 2, for example, sits at y = -50 - 2 * 25 = -100.
            LUI_Core.instance.AddButton(s, Position.topLeft, Position.topLeft, new Vector2(0, -50 - (yPos * 25)), new Vector2(300, 25), ClickPrevCommand, new object[] { s }, previousCommandsContainer);
            yPos++;
        }
    }

    /// <summary>
    /// Per-frame key handling. When any of the notepad, options or notification inputs reports
    /// itself active, the whole method returns early, so Return typed into those fields neither
    /// opens nor submits the console.
    /// </summary>
    void Update () 
	{
        if(UI_Notepad.instance != null) {
            if (UI_Notepad.instance.InputActive()) {
                return;
            }
        }

        if (UI_Options.instance != null) {
            if (UI_Options.instance.InputActive()) {
                return;
            }
        }

        if (UI_Notifications.instance != null) {
            if (UI_Notifications.instance.InputActive()) {
                return;
            }
        }

        // Also stops the console while the notifications text-input object is shown in the
        // hierarchy. Each link of that chain may be null, so all of them are checked before
        // activeInHierarchy is read.
        if (UI_Notifications.instance != null && UI_Notifications.instance.container_textInput != null &&
            UI_Notifications.instance.container_textInput.spawnedObject != null)
        {
            if (UI_Notifications.instance.container_textInput.spawnedObject.activeInHierarchy)
            {
                return;

            }
        }

        // While open, submit and Escape are handled first. The Return check further down still
        // sees the same key press in the same frame, so one Return press submits the command and
        // then closes the console.
        if (active) {
            if ( Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                // An empty field skips Command, so Return on an empty field only closes the
                // console.
                if (inputfield_devConsole.GetText() != "")
                {
                    Command(inputfield_devConsole.GetText());
                    inputfield_devConsole.SetText("");
                    inputfield_devConsole.Focus();
                }
            }

            // Escape closes the console and its history buttons without running anything.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                active = false;
                container.Destroy();

                if (previousCommandsContainer != null)
                {
                    previousCommandsContainer.Destroy();
                }
            }
        }

        // Return toggles the console, closing it when open and opening it when closed. KeypadEnter
        // appears only in the submit check above, so it sends a command but leaves the console
        // open.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (active)
            {
                active = false;
                container.Destroy();

                if (previousCommandsContainer != null)
                {
                    previousCommandsContainer.Destroy();
                }

            }
            else
            {
                // The console does not open while a dialogue is active.
                if (UI_Dialogue.instance.active)
                {
                    return;
                }

                active = true;

                // Any container left from an earlier open is removed before a new one is made, so
                // only one input field exists at a time.
                if (container != null)
                {
                    container.Destroy();
                }

                container = LUI_Core.instance.AddEmptyContainer("DevConsole");

                // The field is 200 by 30, anchored bottom-middle and raised 225 units, and
                // parented to the container's transform.
                inputfield_devConsole = LUI_Core.instance.AddInputField( Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 225), new Vector2(200, 30), container.GetParentTransform(), TextAnchor.MiddleLeft);
                inputfield_devConsole.Focus();
                // The history is drawn on every open as well as after every command.
                DrawPreviousCommands();
            }
        }
    }

    /// <summary>
    /// Shared entry point for typed lines and history clicks. orig keeps the raw text because the
    /// "dc" test, its decoding and the "enc" argument all read orig and not the stripped copy in s.
    /// </summary>
    public void Command(string orig)
    {
        string s = orig;

        // Rich-text tags are removed before the text is broadcast or matched, so markup in a typed
        // line reaches neither the chat nor the comparisons below.
        s = Utils.RichTextStripper.StripRichTextFormat(s);

        // With a player present, every line, including debug commands, is sent as a chat message
        // at the player's position and shown as a bubble over the player.
        if (Player.instance != null)
        {
            RPCSender.instance.SendChatMessage(s, Player.instance.transform.position);
            // The flag on the bubbles handler is raised only around this one AddChatBubble call
            // and lowered immediately after it.
            UI_NPCChatBubbles.instance.dumbVarToFixSpaghettiCodeDontJudgeMeImBusyOk = true;
            UI_NPCChatBubbles.instance.AddChatBubble(s, Player.instance.transform, 2);
            UI_NPCChatBubbles.instance.dumbVarToFixSpaghettiCodeDontJudgeMeImBusyOk = false;
        }

        // dc path. A line that starts with "dc" and has not been seen before in this session has
        // the two-character prefix removed, and the rest is decoded with Decrypt and key 6. usedDC
        // then lets the decoded commands pass the gate below. Because useddcs keeps the exact raw
        // line, repeating it skips decoding: the text runs as plain input and stops at the gate
        // unless debug or a dev build allows it.
        bool usedDC = false;
        if (orig.StartsWith("dc") && !useddcs.Contains(orig))
        {
            useddcs.Add(orig);
            usedDC = true;
            s = orig.Remove(0, 2);
            s = Decrypt(s, 6);

        }

        //Multiple commands devided by ,
        string[] commands = s.Split(',');
        // Each comma-separated part runs through the full chain. Parts keep their spaces, so the
        // second part of "save, debug" is " debug", and it fails both exact and prefix matches.
        foreach(string s1 in commands)
        {
            // s is reused for the current part; orig still holds the whole line.
            s = s1;

            // Each part is pushed to the front and the list is cut to 10, so the oldest entry
            // drops off. Duplicates are kept, so running one command three times leaves three
            // copies.
            previousCommands.Insert(0, s);
            previousCommands = previousCommands.Take(10).ToList(); // keep only 10

            // Joins the history with commas, putting the separator before every entry except the
            // first. For example, ["b", "a"] is saved as "b,a", and Start splits it back.
            string prevComms = "";
            foreach (string s2 in previousCommands)
            {
                if (prevComms != "")
                {
                    prevComms += ",";
                }

                prevComms += s2;
            }

            PlayerPrefs.SetString("DevConPreviousCommands", prevComms);
            // The buttons are redrawn after each part, so a three-part line rebuilds them three
            // times.
            DrawPreviousCommands();

            // Every part, matched or not, is passed to the macro tool's RecordLine before any
            // matching.
            Scripts.AutoMinerProV4.RecordLine("a Command text=" + s);

            // Toggles debug mode, but outside a dev build it is forced back to false, so there
            // "debug" can only switch it off. The final value is stored under the "debug" key.
            if (s == "debug")
            {
                CBDebug.instance.debug = !CBDebug.instance.debug;

                if (!GameHandler.devBuild)
                {
                    CBDebug.instance.debug = false;
                }

                PlayerPrefs.SetInt("debug", CBDebug.instance.debug ? 1 : 0);

                UI_Notifications.instance.ShowDefaultNotification("Debug: " + CBDebug.instance.debug, 0);
            }

            // Empties the LUI texture loader's loadedTextures collection.
            if (s == "/clearcache")
            {
                LUI.LUI_TextureLoader.instance.loadedTextures.Clear();
                UI_Chatbox.instance.AddChatMessage("Cleared", UI_Chatbox.MessageType.system);
            }

            // The argument is clamped to 30..600 seconds, so 10 becomes 30 and 900 becomes 600.
            // The running BackupSave repeat is cancelled before a new one starts, using the value
            // as both the first delay and the interval, and the value is stored under
            // BackupFrequency. A missing or non-numeric argument throws out of Command.
            if (s.StartsWith("/backuptime "))
            {
                int num = Convert.ToInt32(s.Split(' ')[1]);
                num = Mathf.Clamp(num, 30, 600);
                LUI.LUI_TextureLoader.instance.loadedTextures.Clear();
                UI_Chatbox.instance.AddChatMessage("Set backup frequency to " + num + " seconds", UI_Chatbox.MessageType.system);
                SaveHandler.instance.CancelInvoke("BackupSave");
                SaveHandler.instance.InvokeRepeating(nameof(SaveHandler.BackupSave), num, num);
                PlayerPrefs.SetInt("BackupFrequency", num);
            }

            // An argument of 0 sets DisableQuitSave to 1. Any other number sets it to 0.
            if (s.StartsWith("/setexitsave "))
            {
                int num = Convert.ToInt32(s.Split(' ')[1]);

                if (num == 0)
                {
                    PlayerPrefs.SetInt("DisableQuitSave", 1);
                    UI_Chatbox.instance.AddChatMessage("The game will NOT be saved on exit", UI_Chatbox.MessageType.system);
                }
                else
                {
                    PlayerPrefs.SetInt("DisableQuitSave", 0);
                    UI_Chatbox.instance.AddChatMessage("The game will be saved on exit", UI_Chatbox.MessageType.system);
                }

            }

            // Turns the player to a random yaw, then knocks them back from a point one unit behind
            // them, since forward is a unit vector.
            if (s.StartsWith("/unstuck")) {
                Player.instance.transform.rotation = Quaternion.Euler(0, Utils.Random(0, 360), 0);
                Player.instance.Knockback(1, Player.instance.transform.position - Player.instance.transform.forward, 0.55f, 117);
            }

            // Opens the Data subfolder under persistentDataPath through Application.OpenURL.
            if (s.StartsWith("/datafolder"))
            {
                Application.OpenURL(Application.persistentDataPath + "/Data/");
            }

            // The slash and bare forms are tested separately. "/toggleui" matches only this test
            // and "toggleui" only the next one, so the canvas flips once either way.
            if (s.StartsWith("/toggleui")) {
                LUI.CBUI.instance.canvas.gameObject.SetActive(!LUI.CBUI.instance.canvas.gameObject.activeInHierarchy);
            }

            if (s.StartsWith("toggleui")) {
                LUI.CBUI.instance.canvas.gameObject.SetActive(!LUI.CBUI.instance.canvas.gameObject.activeInHierarchy);
            }

            // These are prefix tests, so "/dance3" also passes the "/dance" test:
            // PlayAnimation(653) is called first, then PlayAnimation(655).
            if (s.StartsWith("/dance"))
            {
                Player.instance.animations.PlayAnimation(653);
            }

            if (s.StartsWith("/dance1"))
            {
                Player.instance.animations.PlayAnimation(653);
            }

            if (s.StartsWith("/dance2"))
            {
                Player.instance.animations.PlayAnimation(654);
            }

            if (s.StartsWith("/dance3"))
            {
                Player.instance.animations.PlayAnimation(655);
            }

            if (s.StartsWith("/dance4"))
            {
                Player.instance.animations.PlayAnimation(656);
            }

            if (s.StartsWith("/dance5"))
            {
                Player.instance.animations.PlayAnimation(657);
            }

            if (s.StartsWith("/dance6"))
            {
                Player.instance.animations.PlayAnimation(658);
            }
            // Everything above runs for any player. From here on, a part runs only with debug on,
            // in a dev build, or when it came through the dc path. The gate uses return, not
            // continue, so later comma-separated parts are also dropped.
            if (!CBDebug.instance.debug && !GameHandler.devBuild && !usedDC) {
                return;
            }

            if (s == "test")
            {
                UI_AmbusherRewards.instance.Activate();
            }

            if (s == "restart")
            {
                GameHandler.instance.ReloadGame();
            }

            // Flips a 0/1 PlayerPrefs flag, treating a missing key as 0, so an unset key becomes 1
            // and 1 becomes 0. The notification shows the new value.
            if (s == "dontloadnearbyscenes") {
                PlayerPrefs.SetInt("DontLoadNearbyScenes", PlayerPrefs.GetInt("DontLoadNearbyScenes", 0) == 0 ? 1 : 0);
                UI_Notifications.instance.ShowNotification("Set "+PlayerPrefs.GetInt("DontLoadNearbyScenes", 0)); 
            }

            if (s == "dontloadnpcs")
            {
                // Same 0/1 flip as above, applied to the DontLoadNpcs key.
                PlayerPrefs.SetInt("DontLoadNpcs", PlayerPrefs.GetInt("DontLoadNpcs", 0) == 0 ? 1 : 0);
                UI_Notifications.instance.ShowNotification("Set " + PlayerPrefs.GetInt("DontLoadNpcs", 0));
            }

            if (s == "resetxph") {
                UI_DebugTab.instance.ClearCounters();
                UI_Chatbox.instance.AddChatMessage("Cleared", UI_Chatbox.MessageType.system);
            }

            if (s == "calculatevalue") {
                UI_Chatbox.instance.AddChatMessage(ItemHandler.instance.CalculateValue().ToString(), UI_Chatbox.MessageType.system);
            }

            if (s == "reloaddcp")
            {
                // Uses the id of DialogueHandler's currentDialogue, so this needs a dialogue
                // loaded there.
                CBCameraController.instance.AddDialogueCameraPositions(DialogueHandler.instance.currentDialogue.id);

                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s.StartsWith("setpositionstate")) {
                // The second space-separated word is the state name. Without it, indexing [1]
                // throws.
                PositionStatesHandler.instance.SetNearestPositionState(s.Split(' ')[1]);
            }

            if (s == "reloadartisanorders") {
                Assets.Scripts.Handlers.ArtisanOrdersHandler.instance.LoadOrders();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "reloadach") {
                AchievementHandler.instance.LoadAchievements();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "togglefog")
            {
                RenderSettings.fog = !RenderSettings.fog;

                UI_Notifications.instance.ShowNotification("foggg");
            }

            if (s == "disableinput")
            {
                CBDebug.instance.disableInput = !CBDebug.instance.disableInput;

                UI_Notifications.instance.ShowNotification("disableinput " + CBDebug.instance.disableInput);
            }

            if (s == "disablenpcmodels")
            {
                foreach (NPC n in NPCHandler.instance.activeNpcs)
                {
                    n.spawnedModel.SetActive(false);
                }
                UI_Notifications.instance.ShowNotification("disablenpcmodels");
            }

            if (s == "enablenpcmodels")
            {
                foreach (NPC n in NPCHandler.instance.activeNpcs)
                {
                    n.spawnedModel.SetActive(true);
                }
                UI_Notifications.instance.ShowNotification("enablenpcmodels");
            }

            if (s == "toggleviewdistance")
            {
                // Turning the override off also puts viewDistance back to 90.
                CBCameraController.instance.overrideViewDistance = !CBCameraController.instance.overrideViewDistance;
                if (!CBCameraController.instance.overrideViewDistance)
                {
                    CBCameraController.instance.viewDistance = 90;
                }

                UI_Notifications.instance.ShowNotification("viewdistance");
            }

            if (s == "reloadaudio") {
                AudioHandler.instance.SetupAudioSettings();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "checkach") {
                AchievementHandler.instance.CheckAchievements();
                UI_Notifications.instance.ShowNotification("CHecking");
            }

            if (s == "itemfinder") {
                Scripts.UI.UI_ItemFinder.instance.ToggleWindow();
            }

            if (s == "reloadtraits") {
                Traits.instance.LoadTraitTemplates();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "reloadwayshrines")
            {
                FastTravel.instance.LoadFastTravelLocations();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "reloadshops")
            {
                ShopHandler.instance.loadShops();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "reloadactions")
            {
                Events.instance.LoadActions();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "reloaditems") {
                Assets.Scripts.Handlers.ConstructablesHandler.instance.constructionTemplates.Clear(); // reload constructables cache
                ItemHandler.instance.ManualStart();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "removebuffs")
            {
                Player.instance.buffs.ForceRemoveAll();
            }

            if (s == "clearstars")
            {
                BonusStars.instance.starCounters.Clear();
                UI_Notifications.instance.ShowNotification("Cleared");
            }

            if (s == "respawnnpcs") {
                // Sets each pending NPC respawn timer to 1; the next loop does the same for
                // harvestables.
                foreach(NPCHandler.RespawningNpc r in NPCHandler.instance.respawningNpcs) {
                    r.time = 1;
                }
            }

            if (s == "respawnharvestables")
            {
                foreach (HarvestablesHandler.Respawning r in HarvestablesHandler.instance.respawning)
                {
                    r.time = 1;
                }
            }

            if (s == "showdps")
            {
                // AddComponent adds a new DPSDummy on every call, so repeating the command stacks
                // them on the player.
                Player.instance.gameObject.AddComponent<DPSDummy>();
            }

            if (s == "horse") {
                UI_FastTravel.instance.Activate();
            }

            if (s == "canoe") {
                CanoeFastTravelHandler.instance.UseCanoe();
            }

            if (s.StartsWith("unlockftlocation "))
            {
                // The argument is parsed as an int id and passed to FastTravel's UnlockWayshrine.
                FastTravel.instance.UnlockWayshrine(Convert.ToInt32(s.Split(' ')[1]));
            }

            if (s.StartsWith("anim "))
            {
                Player.instance.animations.PlayAnimation(Convert.ToInt32(s.Split(' ')[1]));
            }

            if (s == "fc")
            {
                // The FreeCamera prefab is loaded from Resources and instantiated only when no
                // instance exists. Toggle reads CBFreeCamera.instance right after Instantiate, so
                // the prefab must set it during instantiation.
                if (CBFreeCamera.instance == null)
                {
                    GameObject new_FreeCamera = (GameObject)Instantiate(Resources.Load<GameObject>("FreeCamera"));
                }
                CBFreeCamera.instance.Toggle();
            }

            if (s == "reloadanimations") {
                EasyAnimationHandler.instance.ReloadAnimations();
                UI_Notifications.instance.ShowNotification("Reloaded animations");
            }

            if (s == "reloaddialogue")
            {
                DialogueHandler.instance.ReloadDialogue();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "reloadnpcs") {
                NPCHandler.instance.LoadNpcTemplates();
                UI_Notifications.instance.ShowNotification("Reloaded");
            }

            if (s == "clearnpcs") {
                NPCHandler.instance.RemoveAllNpcs();
            }

            if (s.StartsWith("onlineid"))
            {
                // Prints the Photon ActorNumber of the local player, which is the id tpto and sid
                // expect.
                UI_Chatbox.instance.AddChatMessage("Your online ID is " + Photon.Pun.PhotonNetwork.LocalPlayer.ActorNumber, UI_Chatbox.MessageType.system);
            }

            if (s.StartsWith("players"))
            {
                UI_Chatbox.instance.AddChatMessage("Players:", UI_Chatbox.MessageType.system);

                foreach(NetworkPlayer p in NetworkPlayersHandler.instance.players)
                {
                    UI_Chatbox.instance.AddChatMessage(p.playerName + ", " + p.actorId, UI_Chatbox.MessageType.system);

                }
            }

            if (s.StartsWith("tpto "))
            {
                // Teleports to the network player with the given actor id, as listed by "players".
                NetworkPlayersHandler.instance.TeleportTo(Convert.ToInt32(s.Split(' ')[1]));
            }

            // Encrypts everything in orig after "enc " with key 6 and copies the result to the
            // clipboard. Reading orig keeps rich-text tags and commas, so a multi-part line is
            // encoded as one string. Prefixing the copied text with "dc" later runs it through the
            // dc path. The return ends Command, so nothing after this is matched.
            if (s.StartsWith("enc "))
            {
                Utils.CopyStringToClipboard(Encrypt(orig.Remove(0, "enc ".Length), 6));
                UI_Notifications.instance.ShowNotification("Copied");
                return;
            }


            if (s.StartsWith("tutorialtip "))
            {
                UI_TutorialTips.instance.ShowTip(Convert.ToInt32(s.Split(' ')[1]));
            }

            // "am " plus a name starts that macro, "ams" stops it, and bare "am" toggles the menu.
            // "amsetup" does not match "am " because it has no space.
            if (s.StartsWith("am ")) {
                Scripts.AutoMinerProV4.instance.StartMacro(s.Split(' ')[1]);
            }

            if (s == "ams") {
                Scripts.AutoMinerProV4.instance.StopMacro();
            }

            if (s == "am") {
                Scripts.AutoMinerProV4.instance.ToggleMenu();
            }

            // Resets the character to a fixed start: godmode on and saved, then variables, quests
            // and NPC variables cleared. Inventory and equipment are then emptied, every level is
            // set to 15, and three items are added and equipped. The second DropAllItems clears
            // whatever UnequipAll leaves in the inventory.
            if (s == "amsetup") {
                Player.instance.godmode = true;
                UI_Notifications.instance.ShowNotification("Godmode: " + Player.instance.godmode);
                PlayerPrefs.SetInt("godmode", Player.instance.godmode ? 1 : 0);

                Variables.instance.variables.Clear();
                UI_Chatbox.instance.AddChatMessage("cleared", UI_Chatbox.MessageType.system);

                // LoadQuests serves as the quest reset here and in "clearquests".
                QuestHandler.instance.LoadQuests();
                UI_Chatbox.instance.AddChatMessage("cleared quests", UI_Chatbox.MessageType.system);

                NPCVariables.instance.npcVariables.Clear();
                UI_Chatbox.instance.AddChatMessage("cleared npcvars", UI_Chatbox.MessageType.system);

                //initial gear and skills
                UI_Inventory.instance.DropAllItems();
                Player.instance.equipment.UnequipAll();
                UI_Inventory.instance.DropAllItems();

                Player.instance.levels.SetAllLevels(15);
                UI_Notifications.instance.ShowNotification("Set lvl " + 15);

                UI_Inventory.instance.AddItem(896);
                UI_Inventory.instance.AddItem(73);
                UI_Inventory.instance.AddItem(150);

                Player.instance.equipment.EquipItem(896);
                Player.instance.equipment.EquipItem(73);
                Player.instance.equipment.EquipItem(150);
            }

            if (s.StartsWith("camanim "))
            {
                // Plays an animation id on the camera controller's eAnimator instead of on the
                // player.
                CBCameraController.instance.eAnimator.PlayAnimation(Convert.ToInt32(s.Split(' ')[1]));
            }

            if (s.StartsWith("addfollower "))
            {
                Player.instance.followers.AddFollower(Convert.ToInt32(s.Split(' ')[1]));
            }

            if (s.StartsWith("removefollower"))
            {
                Player.instance.followers.RemoveFollower();
            }

            if (s.StartsWith("sid ")) {
                // Requests the Steam id of the network player with the given actor number.
                RPCSender.instance.RequestSteamId(Convert.ToInt32(s.Split(' ')[1]));
            }

            if (s.StartsWith("addbuff ")) {
                // Reads two ints, the buff id and then a second value, and throws if either is
                // missing.
                Player.instance.buffs.AddBuff(Convert.ToInt32(s.Split(' ')[1]), Convert.ToInt32(s.Split(' ')[2]));
            }

            if (s.StartsWith("changeinstrument ")) {
                Player.instance.musicPlayer.ChangeInstrument(Convert.ToInt32(s.Split(' ')[1]));
            }

            if (s.StartsWith("changesheet ")) {
                // Stores only the first word after the command, so a file name with spaces is cut
                // at the first space.
                Player.instance.musicPlayer.customFileName = s.Split(' ')[1];
            }

            if (s.StartsWith("playmusic")) {
                Player.instance.musicPlayer.PlayMusic();
            }

            if (s.StartsWith("addtrait "))
            {
                // The id is parsed twice, once for the call and once for the message, with the
                // same result.
                Traits.instance.AddTrait(Convert.ToInt32(s.Split(' ')[1]));

                UI_Notifications.instance.ShowNotification("Added " + Convert.ToInt32(s.Split(' ')[1]));
            }

            if (s.StartsWith("removetrait "))
            {
                Traits.instance.RemoveTrait(Convert.ToInt32(s.Split(' ')[1]));

                UI_Notifications.instance.ShowNotification("removed " + Convert.ToInt32(s.Split(' ')[1]));
            }

            if (s.StartsWith("cleartraits"))
            {
                // Clears unlockedTraits directly instead of going through RemoveTrait for each
                // one.
                Traits.instance.unlockedTraits.Clear();

                UI_Notifications.instance.ShowNotification("removed all");
            }

            // Reads a save as JSON from the system clipboard and renames it "DebugSave-" plus the
            // first four characters of its old name. It is written to Data/Saves as that name plus
            // .txt, deleting any file of that name first. An old name "Hero01" gives
            // DebugSave-Hero.txt, and the chat reports "Hero.txt", the text after the first dash.
            // An old name shorter than four characters throws at Substring.
            if (s.StartsWith("createdebugsave"))
            {
                string saveJson = GUIUtility.systemCopyBuffer;
                SaveHandler.Save save = JsonUtility.FromJson<SaveHandler.Save>(saveJson);
                string saveNameOg = save.saveName;
                save.saveName = "DebugSave" + "-" + saveNameOg.Substring(0, 4);


                saveJson = JsonUtility.ToJson(save);
                string saveName = save.saveName + ".txt";
                if (File.Exists(Application.persistentDataPath + "/Data/Saves/" + saveName))
                {
                    File.Delete(Application.persistentDataPath + "/Data/Saves/" + saveName);
                }

                StreamWriter writer = File.CreateText(Application.persistentDataPath + "/Data/Saves/" + saveName);
                writer.WriteLine(saveJson);
                writer.Close();

                UI_Chatbox.instance.AddChatMessage("Successfully created " + saveName.Split("-")[1], UI_Chatbox.MessageType.system);

            }

            if (s == "loaddebugsave")
            {
                // The path is relative, so it resolves against the process working directory, not
                // persistentDataPath. The parsed save is only appended to SaveHandler.saves;
                // nothing is written.
                string path = "Data/DebugSave.txt";
                
                if (File.Exists(path))
                {
                    SaveHandler.Save save = JsonUtility.FromJson<SaveHandler.Save>( File.ReadAllText(path));
                    SaveHandler.instance.saves.Add(save);

                    UI_Notifications.instance.ShowNotification("DebugSave loaded");

                }
                else
                {
                    UI_Notifications.instance.ShowNotification("DebugSave not found");
                }
            }

            if (s.StartsWith("setvar "))
            {
                try
                {
                    // The variable is fetched or created first only to read its isCounter flag,
                    // which SetVarInt then receives. Parse failures and a missing value land in
                    // the catch. The confirmation is skipped for dc input.
                    bool cc = Variables.instance.GetOrCreateVariable(s.Split(' ')[1]).isCounter;
                    Variables.instance.SetVarInt(s.Split(' ')[1], Convert.ToInt32(s.Split(' ')[2]), cc);

                    if (!usedDC)
                    {
                        UI_Chatbox.instance.AddChatMessage("Set " + s.Split(' ')[1] + " = " + Convert.ToInt32(s.Split(' ')[2]), UI_Chatbox.MessageType.system);
                    }
                }
                catch (Exception e)
                {
                    UI_Chatbox.instance.AddChatMessage("Error. Syntax: /setvar <varId> <varValue>", UI_Chatbox.MessageType.system);
                    Debug.LogError(e);
                }
            }

            if (s.StartsWith("setvarstring "))
            {
                try
                {
                    // Only the third word is stored, so a string value with spaces keeps just its
                    // first word. As with setvar, dc input gets no confirmation.
                    bool cc = Variables.instance.GetOrCreateVariable(s.Split(' ')[1]).isCounter;
                    Variables.instance.SetVarString(s.Split(' ')[1], s.Split(' ')[2]);

                    if (!usedDC)
                    {
                        UI_Chatbox.instance.AddChatMessage("Set " + s.Split(' ')[1] + " = " + s.Split(' ')[2], UI_Chatbox.MessageType.system);
                    }
                }
                catch (Exception e)
                {
                    UI_Chatbox.instance.AddChatMessage("Error. Syntax: /setvar <varId> <varValue>", UI_Chatbox.MessageType.system);
                    Debug.LogError(e);
                }
            }

            if (s.StartsWith("clearvars"))
            {
                Variables.instance.variables.Clear();
                // Clears the saved position states together with the variables.
                PositionStatesHandler.instance.savedPositionStates.Clear();
                UI_Chatbox.instance.AddChatMessage("cleared", UI_Chatbox.MessageType.system);
            }

            if (s.StartsWith("clearquests"))
            {
                QuestHandler.instance.LoadQuests();
                UI_Chatbox.instance.AddChatMessage("cleared quests", UI_Chatbox.MessageType.system);
            }

            if (s.StartsWith("clearnpcvars"))
            {
                NPCVariables.instance.npcVariables.Clear();
                UI_Chatbox.instance.AddChatMessage("cleared", UI_Chatbox.MessageType.system);
            }

            // The prefix has no trailing space, so a bare "increasevar" throws on the missing
            // argument and shows the syntax line through the catch.
            if (s.StartsWith("increasevar")) {
                try {
                    Variables.instance.IncreaseVarInt(s.Split(' ')[1]);
                    UI_Chatbox.instance.AddChatMessage("increased " + s.Split(' ')[1], UI_Chatbox.MessageType.system);
                }
                catch {
                    UI_Chatbox.instance.AddChatMessage("Error. Syntax: /increasevar <varId>", UI_Chatbox.MessageType.system);
                }
            }

            if (s.StartsWith("checkvar "))
            {
                // A found variable with a non-empty string value is shown quoted as a string;
                // otherwise its int value is shown. For an unknown name, three more chat lines are
                // queued through DelayedActions with timers 4, 10 and 15.
                Variables.Variable var = Variables.instance.GetVariable(s.Split(' ')[1]);
                if (var != null) {

                    if (var.GetValueString() != "")
                    {
                        UI_Chatbox.instance.AddChatMessage("Var " + s.Split(' ')[1] + "='" +   Variables.instance.GetVarStringValue(s.Split(' ')[1]) + "'", UI_Chatbox.MessageType.system);
                    }
                    else
                    {
                        UI_Chatbox.instance.AddChatMessage("Var " + s.Split(' ')[1] + "=" + Variables.instance.GetVarIntValue(s.Split(' ')[1]), UI_Chatbox.MessageType.system);
                    }
                }
                else
                {
                    UI_Chatbox.instance.AddChatMessage("var '" + s.Split(' ')[1] + "' not found >:(", UI_Chatbox.MessageType.system);

                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBoxMessage, chat = "like maybe search for some vars that actually exist??", timer = 4});
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBoxMessage, chat = "I'm pretty busy here you know..?", timer = 10});
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBoxMessage, chat = "geez..", timer = 15});
                }
            }

            if (s.StartsWith("setnpcvar ")) {
                try {
                    // Arguments are an int NPC id, a variable name and an int value. Any parse or
                    // lookup failure shows the syntax line.
                    NPCVariables.instance.SetVarInt(Convert.ToInt32(s.Split(' ')[1]), s.Split(' ')[2], Convert.ToInt32(s.Split(' ')[3]));
                    UI_Chatbox.instance.AddChatMessage("Success", UI_Chatbox.MessageType.system);
                }
                catch {
                    UI_Chatbox.instance.AddChatMessage("Error. Syntax: /setnpcvar <npcId> <varId> <varValue>", UI_Chatbox.MessageType.system);
                }
            }

            if (s.StartsWith("speed "))
            {
                // Writes Time.timeScale directly: 0 halts time-scaled updates, 1 is normal and 2
                // runs them at double speed.
                Time.timeScale = Utils.ConvertStringToFloat(s.Split(' ')[1]);
                UI_Chatbox.instance.AddChatMessage("Set speed " + Time.timeScale, UI_Chatbox.MessageType.system);
            }

            if (s.StartsWith("hc "))
            {
                // The index selects an entry in homecomingLocations; an index outside the list
                // throws.
                int index = Utils.StringToInt(s.Split(' ')[1]);
                Player.instance.transform.position = Assets.Scripts.Handlers.HomecomingAbilityHandler.instance.homecomingLocations[index].pos;
            }

            // Reads the NPC spawner JSON of each map in order and teleports to the first spawner
            // whose npcId matches. The return there ends Command entirely. Maps with no spawner
            // data are skipped, and entries that fail to parse are ignored, so "not found" appears
            // only when every map has been searched.
            if (s.StartsWith("tpnpc "))
            {
                int npcId = Utils.StringToInt(s.Split(' ')[1]);

                foreach(MapsHandler.Map m in MapsHandler.instance.maps)
                {
                    string[] jsons = FileReader.instance.ReadNpcSpawners(m.sceneId);

                    if (jsons == null)
                    {
                        continue;
                    }

                    foreach (string j in jsons)
                    {
                        try
                        {
                            Debug.Log(m.sceneId);
                            CBNPCSpawner.Spawner spawner = JsonUtility.FromJson<CBNPCSpawner.Spawner>(j);
                            if (spawner.npcId == npcId)
                            {
                                Player.instance.transform.position = spawner.pos;
                                return;
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                UI_Chatbox.instance.AddChatMessage("not found", UI_Chatbox.MessageType.system);
            }

            if (s.StartsWith("gc"))
            {
                // Forces a managed garbage collection, then asks Unity to unload assets that
                // nothing references.
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
            }
            if (s.StartsWith("debugsaves"))
            {
                UI_DebugSaves.instance.ToggleWindow();
            }
            if (s.StartsWith("achievements"))
            {
                UI_Achievements.instance.Activate();
            }

            if (s.StartsWith("resetcooldowns"))
            {
                foreach (AbilityHandler.AbilityCooldown a in Player.instance.attacks.abilityCooldowns)
                {
                    // Sets every player ability cooldown to 1; the next block does the same for
                    // NPC chat cooldowns.
                    a.cooldown = 1;
                }
            }

            if (s.StartsWith("resetnpcchats"))
            {
                foreach (RandomNpcInteractions.SimpleNpcChat simpleChat in RandomNpcInteractions.instance.simpleChats)
                {
                    simpleChat.currentCooldown = 1;
                }
            }

            if (s.StartsWith("cleartutorialtips"))
            {
                UI_TutorialTips.instance.shownTips.Clear();
                UI_Chatbox.instance.AddChatMessage("Cleared", UI_Chatbox.MessageType.system);
            }

            if (s.StartsWith("showtip "))
            {
                int tipId = Convert.ToInt32(s.Split(' ')[1]);
                UI_TutorialTips.instance.ShowTip(tipId);
            }

            if (s.StartsWith("setnpcai "))
            {
                // Looks up the NPC by its unique id, not its template id, and hands the int
                // behaviour type to NPCAI.
                int npcUniqueId = Convert.ToInt32(s.Split(' ')[1]);
                int behaviourType = Convert.ToInt32(s.Split(' ')[2]);
                NPCAI.instance.ChangeNpcAiBehavior(NPCHandler.instance.GetNpc(npcUniqueId), behaviourType);

                UI_Chatbox.instance.AddChatMessage("Set npc " + npcUniqueId + " AI behavior to " + behaviourType, UI_Chatbox.MessageType.system);
            }

            if (s.StartsWith("sellhouse "))
            {
                int houseId = Convert.ToInt32(s.Split(' ')[1]);
                PlayerHouseHandler.instance.SellHouse(houseId);
            }

            if (s.StartsWith("buyhouse "))
            {
                int houseId = Convert.ToInt32(s.Split(' ')[1]);
                PlayerHouseHandler.instance.BuyHouse(houseId);
            }

            if (s.StartsWith("cba ")) {
                UI_Chatbox.instance.AddChatMessage("cba " + s.Remove(0, 4), UI_Chatbox.MessageType.system);
                // Everything after the four-character "cba " prefix is echoed, built into actions
                // with CreateCBActions and executed at once.
                CBActions.instance.ExecuteCBActions(CBActions.instance.CreateCBActions(s.Remove(0, 4)));
            }

            if (s.StartsWith("cbc "))
            {
                UI_Chatbox.instance.AddChatMessage("cbc " + s.Remove(0, 4), UI_Chatbox.MessageType.system);
                // Checks are built from the text after "cbc " and evaluated with this console
                // passed as the context object. The result is echoed as TRUE or FALSE.
                if (CBActions.instance.CheckCBChecks(CBActions.instance.CreateCBChecks(s.Remove(0, 4)), this))
                {
                    UI_Chatbox.instance.AddChatMessage("TRUE cbc " + s.Remove(0, 4), UI_Chatbox.MessageType.system);
                }
                else
                {
                    UI_Chatbox.instance.AddChatMessage("FALSE cbc " + s.Remove(0, 4), UI_Chatbox.MessageType.system);
                }
            }

            if (s.StartsWith("sfx "))
            {
                int sfxId = Convert.ToInt32(s.Split(' ')[1]);
                // Plays the sound id at the player's position; "gfx" below does the same with an
                // effect id.
                AudioHandler.instance.PlaySound(sfxId, Player.instance.transform.position);
            }

            if (s.StartsWith("gfx "))
            {
                int gfxId = Convert.ToInt32(s.Split(' ')[1]);
                GFXHandler.instance.PlayEffect(gfxId, Player.instance.transform.position);
            }

            if (s.StartsWith("setnpcstat "))
            {
                // The three arguments are parsed before the try, so a bad id, stat name or value,
                // or a missing word, throws out of Command. Only failures from GetNpc onward reach
                // the syntax message.
                int npcId = Convert.ToInt32(s.Split(' ')[1]);
                StatsHandler.StatType OOCStat = StatsHandler.GetStatTypeFromString(s.Split(' ')[2]);
                int statValue = Convert.ToInt32(s.Split(' ')[3]);

                try
                {
                    NPCHandler.instance.GetNpc(npcId).stats.SetStat(OOCStat, statValue);
                    UI_Chatbox.instance.AddChatMessage("Set " + npcId + " " + OOCStat + " " + statValue, UI_Chatbox.MessageType.system);
                }
                catch
                {
                    UI_Chatbox.instance.AddChatMessage("Error. Syntax: /setnpcstat <npcUniqueId> <statName> <statValue>", UI_Chatbox.MessageType.system);
                }
            }

            if (s.StartsWith("additem "))
            {
                // Tries the argument as a numeric id first. When Convert throws, everything after
                // "additem " is lowercased and compared with every item name, case-insensitively.
                // The loop does not stop, so the last matching item wins, and 0 means not found.
                // "additem iron sword", for example, fails to parse "iron" and then looks up "iron
                // sword".
                try
                {
                    int itemId = Convert.ToInt32(s.Split(' ')[1]);
                    UI_Inventory.instance.AddItem(itemId);
                }
                catch
                {
                    string itemName = s.Remove(0, 8).ToLower();
                    UI_Chatbox.instance.AddChatMessage("Adding item " + itemName, UI_Chatbox.MessageType.system);
                    int item = 0;
                    foreach(ItemHandler.Item i in ItemHandler.instance.items)
                    {
                        if (i.itemName.ToLower() == itemName)
                        {
                            item = i.typeId;
                        }
                    }

                    if (item != 0)
                    {
                        UI_Inventory.instance.AddItem(item, 1, true);
                    }
                    else
                    {
                        UI_Chatbox.instance.AddChatMessage("Not found!", UI_Chatbox.MessageType.system);

                    }
                }
            }

            if (s.StartsWith("additems "))
            {
                int itemId = Convert.ToInt32(s.Split(' ')[1]);
                int amount = Convert.ToInt32(s.Split(' ')[2]);
                // Adds the given amount of one item id in a single call, with the same true flag
                // used by the name lookup in additem.
                UI_Inventory.instance.AddItem(itemId, amount, true);
            }

            if (s.StartsWith("fillbank"))
            {
                // Puts one of item 131 into every bank slot.
                foreach (UI_Bank.ItemSlot slot in UI_Bank.instance.itemSlots)
                {
                    slot.AddItem(131, 1);
                }
            }

            if (s.StartsWith("tp "))
            {
                // Only whole-number x and z are accepted, and the height is fixed at 30. "tp3"
                // below takes three floats instead.
                int x = Convert.ToInt32(s.Split(' ')[1]);
                int z = Convert.ToInt32(s.Split(' ')[2]);
                Player.instance.Teleport(new Vector3(x, 30, z));
            }

            if (s.StartsWith("loadmap "))
            {
                int sceneX = Convert.ToInt32(s.Split(' ')[1]);
                int sceneY = Convert.ToInt32(s.Split(' ')[2]);

                Vector2 _pos = new Vector2(sceneX, sceneY);
                // The scene coordinate is added to loadedScenes before the load starts. The
                // coroutine is started on OpenWorldLoader, so it belongs to that object and not to
                // the console.
                OpenWorldLoader.instance.loadedScenes.Add(_pos);
                OpenWorldLoader.instance.StartCoroutine(OpenWorldLoader.instance.LoadScene(_pos));

            }

            if (s.StartsWith("tp3 "))
            {
                float x = JalvetraRuntimeUtils.ConvertStringToFloat(s.Split(' ')[1]);
                float y = JalvetraRuntimeUtils.ConvertStringToFloat(s.Split(' ')[2]);
                float z = JalvetraRuntimeUtils.ConvertStringToFloat(s.Split(' ')[3]);
                Player.instance.Teleport(new Vector3(x, y, z));
            }

            if (s.StartsWith("tprel"))
            {
                // Adds x to the current x and y to the current height, leaving z unchanged: at
                // (10, 5, 20), "tprel 3 -2" goes to (13, 3, 20). The prefix has no space, so bare
                // "tprel" throws on the missing arguments.
                int x = Convert.ToInt32(s.Split(' ')[1]);
                int y = Convert.ToInt32(s.Split(' ')[2]);
                Vector3 currentPos = Player.instance.transform.position;
                Vector3 destPos = new Vector3(currentPos.x + x, currentPos.y + y, currentPos.z);
                Debug.Log("CurrentPos: " + Convert.ToString(currentPos) + " destPos: " + Convert.ToString(destPos));
                Player.instance.Teleport(destPos);
            }

            if (s.StartsWith("c "))
            {
                int id = Convert.ToInt32(s.Split(' ')[1]);
                // Starts the cinematic with the given id through CinematicMaster3000.
                CinematicMaster3000.instance.StartCinematic(id);
            }

            if (s.StartsWith("takedmg "))
            {
                int amount = Convert.ToInt32(s.Split(' ')[1]);

                // Deals true damage with attackerAccuracy set to 1000000.
                Player.instance.TakeDamage(new DamageHandler.Damage() { damage = amount, attackerAccuracy = 1000000, damageType = DamageHandler.DamageType.trueDamage });
            }

            if (s.StartsWith("addcrafting "))
            {
                int id = Convert.ToInt32(s.Split(' ')[1]);
                // Edits unlockedCraftingRecipes directly; the removecrafting and removeallcrafting
                // blocks below do the same.
                CraftingHandler.instance.unlockedCraftingRecipes.Add(id);

                UI_Notifications.instance.ShowNotification("added " + id);
            }
            if (s.StartsWith("removecrafting "))
            {
                int id = Convert.ToInt32(s.Split(' ')[1]);
                CraftingHandler.instance.unlockedCraftingRecipes.Remove(id);

                UI_Notifications.instance.ShowNotification("Removed "+ id);
            }
            if (s.StartsWith("removeallcrafting"))
            {
                CraftingHandler.instance.unlockedCraftingRecipes.Clear();
                UI_Notifications.instance.ShowNotification("Cleared");
            }

            if (s.StartsWith("addspell "))
            {
                int id = Convert.ToInt32(s.Split(' ')[1]);
                // addspell and removespell edit learnedAbilities directly, with no check for an
                // existing entry.
                Player.instance.attacks.learnedAbilities.Add(id);
                UI_Notifications.instance.ShowNotification("added");
            }

            if (s.StartsWith("removespell "))
            {
                int id = Convert.ToInt32(s.Split(' ')[1]);
                Player.instance.attacks.learnedAbilities.Remove(id);
                UI_Notifications.instance.ShowNotification("Removed");
            }

            if (s.StartsWith("addallspells"))
            {
                // Abilities already learned are skipped, so repeating the command adds no
                // duplicates.
                foreach (AbilityHandler.Ability a in AbilityHandler.instance.abilities)
                {
                    if (!Player.instance.attacks.learnedAbilities.Contains(a.abilityId))
                    {
                        Player.instance.attacks.learnedAbilities.Add(a.abilityId);
                    }
                }

                UI_Notifications.instance.ShowNotification("added");
            }

            if (s.StartsWith("clearspells"))
            {
                Player.instance.attacks.learnedAbilities.Clear();
                UI_Notifications.instance.ShowNotification("cleard");
            }

            if (s.StartsWith("addquesttimer "))
            {
                int questId = Convert.ToInt32(s.Split(' ')[1]);
                // Sets a timer on the quest named by the second word, with 5 as the last argument.
                QuestHandler.instance.SetQuestTimer(questId, s.Split(' ')[2], 5);
            }

            if (s.StartsWith("forceremoveitem "))
            {
                int itemId = Convert.ToInt32(s.Split(' ')[1]);
                // Clears only the first inventory slot that holds the id, then stops.
                foreach (UI_Inventory.ItemSlot slot in UI_Inventory.instance.itemSlots)
                {
                    if (slot.itemId == itemId)
                    {
                        slot.ClearSlot();
                        UI_Notifications.instance.ShowNotification("Removed");
                        break;
                    }
                }

            }

            if (s.StartsWith("setstats "))
            {
                int level = Convert.ToInt32(s.Split(' ')[1]);
                Player.instance.levels.SetAllLevels(level);

                UI_Notifications.instance.ShowNotification("Set lvl " + level);
            }

            // Preset loadout at level 3. Like bt2 and bt3, it empties inventory and equipment,
            // sets every level, adds and equips gear, then adds consumables. Each is a prefix
            // test, so any part starting with "bt1" runs it.
            if (s.StartsWith("bt1"))
            {
                UI_Inventory.instance.DropAllItems();
                Player.instance.equipment.UnequipAll();
                UI_Inventory.instance.DropAllItems();

                UI_Notifications.instance.ShowNotification("bt1");
                Player.instance.levels.SetAllLevels(3);

                UI_Inventory.instance.AddItem(376, 1, true);
                UI_Inventory.instance.AddItem(150, 1, true);
                Player.instance.equipment.EquipItem(376);
                Player.instance.equipment.EquipItem(150);

                UI_Inventory.instance.AddItem(169, 5, true);
                UI_Inventory.instance.AddItem(236, 2, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(195, 20, true);
            }

            if (s.StartsWith("bt2"))
            {
                UI_Inventory.instance.DropAllItems();
                Player.instance.equipment.UnequipAll();
                UI_Inventory.instance.DropAllItems();

                UI_Notifications.instance.ShowNotification("bt2");
                // bt2 sets every level to 5 and equips five pieces.
                Player.instance.levels.SetAllLevels(5);

                UI_Inventory.instance.AddItem(247, 1, true);
                UI_Inventory.instance.AddItem(376, 1, true);
                UI_Inventory.instance.AddItem(135, 1, true);
                UI_Inventory.instance.AddItem(150, 1, true);
                UI_Inventory.instance.AddItem(340, 1, true);
                Player.instance.equipment.EquipItem(247);
                Player.instance.equipment.EquipItem(376);
                Player.instance.equipment.EquipItem(135);
                Player.instance.equipment.EquipItem(150);
                Player.instance.equipment.EquipItem(340);

                UI_Inventory.instance.AddItem(169, 5, true);
                UI_Inventory.instance.AddItem(236, 2, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(214, 20, true);
            }

            if (s.StartsWith("bt3"))
            {
                UI_Inventory.instance.DropAllItems();
                Player.instance.equipment.UnequipAll();
                UI_Inventory.instance.DropAllItems();

                UI_Notifications.instance.ShowNotification("bt3");
                // bt3 sets every level to 10 and equips five pieces.
                Player.instance.levels.SetAllLevels(10);

                UI_Inventory.instance.AddItem(247, 1, true);
                UI_Inventory.instance.AddItem(248, 1, true);
                UI_Inventory.instance.AddItem(135, 1, true);
                UI_Inventory.instance.AddItem(669, 1, true);
                UI_Inventory.instance.AddItem(667, 1, true);
                Player.instance.equipment.EquipItem(247);
                Player.instance.equipment.EquipItem(248);
                Player.instance.equipment.EquipItem(135);
                Player.instance.equipment.EquipItem(669);
                Player.instance.equipment.EquipItem(667);

                UI_Inventory.instance.AddItem(169, 5, true);
                UI_Inventory.instance.AddItem(236, 2, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(205, 20, true);
            }

            if (s.StartsWith("testgear "))
            {
                // Cooldowns are reset and every action bar slot is cleared now. The rest of the
                // setup is queued as one delegate through DelayedActions with a 0.5 timer. The
                // delegate reads the shared variable s when it runs, not when it is queued, so the
                // level comes from whatever s holds at that time. For a single-part command, that
                // is this part.
                foreach (AbilityHandler.AbilityCooldown acd in Player.instance.attacks.abilityCooldowns)
                {
                    acd.cooldown = 1;
                }
                foreach (UI_ActionBar.Slot actionBarSlot in UI_ActionBar.instance.slots)
                {
                    UI_ActionBar.instance.ClearSlot(new object[] { actionBarSlot.slotId });
                }

                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() {actionType = DelayedActions.ActionType.CallMethod, methodToCall = new Action<object[]>((object[] x)=>
                {

                    foreach (AbilityHandler.Ability a in AbilityHandler.instance.abilities)
                    {
                        if (!Player.instance.attacks.learnedAbilities.Contains(a.abilityId))
                        {
                            Player.instance.attacks.learnedAbilities.Add(a.abilityId);
                            UI_Notifications.instance.ShowNotification("added " + a.name);
                        }
                    }

                    //initial gear and skills
                    UI_Inventory.instance.DropAllItems();
                    Player.instance.equipment.UnequipAll();
                    UI_Inventory.instance.DropAllItems();

                    // ItemHandler.TestItemLevel is set before ManualStart runs, and the 9000-range
                    // and 8992..8999 items are added only after it.
                    ItemHandler.TestItemLevel = Convert.ToInt32(s.Split(' ')[1]);
                    int lvl = Convert.ToInt32(s.Split(' ')[1]);
                    Player.instance.levels.SetAllLevels(lvl);
                    UI_Notifications.instance.ShowNotification("Set lvl " + lvl);
                    ItemHandler.instance.ManualStart();

                    UI_Inventory.instance.AddItem(9000, 1, true);
                    Player.instance.equipment.EquipItem(9000);
                    UI_Inventory.instance.AddItem(9001, 1, true);
                    Player.instance.equipment.EquipItem(9001);

                    UI_Inventory.instance.AddItem(9002, 1, true);
                    Player.instance.equipment.EquipItem(9002);
                    UI_Inventory.instance.AddItem(9003, 1, true);
                    Player.instance.equipment.EquipItem(9003);
                    UI_Inventory.instance.AddItem(9004, 1, true);
                    Player.instance.equipment.EquipItem(9004);

                    UI_Inventory.instance.AddItem(8993, 1, true);
                    UI_Inventory.instance.AddItem(8998, 1, true);
                    UI_Inventory.instance.AddItem(8999, 1, true);
                    Player.instance.equipment.EquipItem(8999);

                    UI_Inventory.instance.AddItem(8994, 1, true);
                    UI_Inventory.instance.AddItem(8995, 1, true);
                    UI_Inventory.instance.AddItem(8996, 1, true);
                    UI_Inventory.instance.AddItem(8997, 1, true);
                    UI_Inventory.instance.AddItem(8992, 1, true);

                    UI_Inventory.instance.AddItem(DataLists.Items._145, 10, true);

                    // Slot 0 gets item _476 from level 30 up, and item 169 below that.
                    if (lvl >= 30) {
                        UI_ActionBar.instance.DragItemToSlot(0, DataLists.Items._476);
                    }
                    else {
                        UI_ActionBar.instance.DragItemToSlot(0, 169);

                    }
                    // Slots 1..5 and 9..19 get fixed abilities, and slots 6..8 the items 389..391.
                    UI_ActionBar.instance.DragAbilityToSlot(1, 132);
                    UI_ActionBar.instance.DragAbilityToSlot(2, 205);
                    UI_ActionBar.instance.DragAbilityToSlot(3, 130);
                    UI_ActionBar.instance.DragAbilityToSlot(4, 30);
                    UI_ActionBar.instance.DragAbilityToSlot(5, 13);

                    UI_ActionBar.instance.DragItemToSlot(6, 389);
                    UI_ActionBar.instance.DragItemToSlot(7, 390);
                    UI_ActionBar.instance.DragItemToSlot(8, 391);

                    UI_ActionBar.instance.DragAbilityToSlot(9, 12);
                    UI_ActionBar.instance.DragAbilityToSlot(10, 10);
                    UI_ActionBar.instance.DragAbilityToSlot(11, 68);

                    UI_ActionBar.instance.DragAbilityToSlot(12, 23);
                    UI_ActionBar.instance.DragAbilityToSlot(13, 150);
                    UI_ActionBar.instance.DragAbilityToSlot(14, 151);

                    UI_ActionBar.instance.DragAbilityToSlot(15, 217);
                    UI_ActionBar.instance.DragAbilityToSlot(16, 218);
                    UI_ActionBar.instance.DragAbilityToSlot(17, 109);
                    UI_ActionBar.instance.DragAbilityToSlot(18, AbilityIds.RosalindsMortarPlayer251);
                    UI_ActionBar.instance.DragAbilityToSlot(19, 76);

                    // Unlocks every trainer trait not yet unlocked, announcing each one in chat.
                    foreach (Traits.Trait t in Traits.instance.traitTemplates.Values)
                    {
                        if (t.isTrainerTrait && !Traits.instance.unlockedTraits.Contains(t.id))
                        {
                            Traits.instance.unlockedTraits.Add(t.id);
                            UI_Chatbox.instance.AddChatMessage("Added trait " + t.name, UI_Chatbox.MessageType.gameplay);
                        }
                    }

                    // Tiers are tested from the highest down, so exactly one branch runs. Level
                    // 45, for example, takes the 40 branch and sets foodToReplace to item _196.
                    // Below 10 no branch runs, foodToReplace stays 0, and RemoveTestGearFoodSlot
                    // then does nothing.
                    int foodToReplace = 0;

                    if (lvl >= 60)
                    {

                        // When quest 125 is past phase 0, items 9300..9304 are added and ability
                        // 357 replaces ability 30 in slot 4.
                        if (QuestHandler.instance.getQuestPhase(125) > 0)
                        {
                            UI_Inventory.instance.AddItem(9300, 1, true);
                            UI_Inventory.instance.AddItem(9301, 1, true);
                            UI_Inventory.instance.AddItem(9302, 1, true);
                            UI_Inventory.instance.AddItem(9303, 1, true);
                            UI_Inventory.instance.AddItem(9304, 1, true);

                            UI_ActionBar.instance.DragAbilityToSlot(4, 357);

                        }


                        UI_Inventory.instance.AddItem(DataLists.Items._478, 3, true);
                        UI_Inventory.instance.AddItem(1039, 20, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._747, 5, true);
                        UI_Inventory.instance.AddItem(1288, 1, true);
                        UI_Inventory.instance.AddItem(1289, 1, true);
                        UI_Inventory.instance.AddItem(1290, 1, true);
                        UI_Inventory.instance.AddItem(389, 20, true);
                        UI_Inventory.instance.AddItem(390, 20, true);
                        UI_Inventory.instance.AddItem(391, 20, true);
                        UI_Inventory.instance.AddItem(1285, 1, true);
                        UI_Inventory.instance.AddItem(1286, 1, true);
                        UI_Inventory.instance.AddItem(1287, 1, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._2019, 20);

                        foodToReplace = DataLists.Items._2019;
                    }
                    else if (lvl >= 40)
                    {
                        UI_Inventory.instance.AddItem(DataLists.Items._476, 3, true);
                        UI_Inventory.instance.AddItem(1039, 20, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._747, 5, true);
                        UI_Inventory.instance.AddItem(389, 20, true);
                        UI_Inventory.instance.AddItem(390, 20, true);
                        UI_Inventory.instance.AddItem(391, 20, true);
                        UI_Inventory.instance.AddItem(1280, 1, true);
                        UI_Inventory.instance.AddItem(1281, 1, true);
                        UI_Inventory.instance.AddItem(1282, 1, true);
                        UI_Inventory.instance.AddItem(1277, 1, true);
                        UI_Inventory.instance.AddItem(1278, 1, true);
                        UI_Inventory.instance.AddItem(1279, 1, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._196, 20);

                        foodToReplace = DataLists.Items._196;
                    }
                    else if (lvl >= 30)
                    {
                        UI_Inventory.instance.AddItem(DataLists.Items._476, 3, true);
                        UI_Inventory.instance.AddItem(1039, 20, true);
                        UI_Inventory.instance.AddItem(236, 1, true);
                        UI_Inventory.instance.AddItem(747, 5, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._806, 1, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._804, 1, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._808, 1, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._196, 20, true);

                        foodToReplace = DataLists.Items._196;
                    }
                    else if (lvl >= 20)
                    {
                        UI_Inventory.instance.AddItem(DataLists.Items._169, 3, true);
                        UI_Inventory.instance.AddItem(236, 2, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._806, 1, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._804, 1, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._808, 1, true);
                        UI_Inventory.instance.AddItem(195, 20, true);

                        foodToReplace = DataLists.Items._195;

                    }
                    else if (lvl >= 10)
                    {
                        UI_Inventory.instance.AddItem(DataLists.Items._806, 1, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._804, 1, true);
                        UI_Inventory.instance.AddItem(DataLists.Items._808, 1, true);
                        UI_Inventory.instance.AddItem(195, 20, true);

                        foodToReplace = DataLists.Items._195;
                    }

                    RemoveTestGearFoodSlot(foodToReplace);

                    // Adds 1000 mana and 1000 health after the gear is equipped.
                    Player.instance.AddMana(1000);
                    Player.instance.AddHealth(1000);

                    // Adds one action bar row only when there are fewer than 2, and applies it
                    // with UpdateRows. So 1 becomes 2, and 2 or more is left alone.
                    if (UI_ActionBar.instance.rows < 2)
                    {
                        UI_ActionBar.instance.rows++;
                        UI_ActionBar.instance.UpdateRows();
                    }

                }), timer = 0.5f});



            }

            // Fixed level-75 version of testgear. The quest-125 items are always given, the action
            // bar layout is different and fills slots 0..28, and the delegate reads no command
            // text.
            if (s.StartsWith("q125testgear"))
            {
                foreach (AbilityHandler.AbilityCooldown acd in Player.instance.attacks.abilityCooldowns)
                {
                    acd.cooldown = 1;
                }
                foreach (UI_ActionBar.Slot actionBarSlot in UI_ActionBar.instance.slots)
                {
                    UI_ActionBar.instance.ClearSlot(new object[] { actionBarSlot.slotId });
                }

                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction()
                {
                    actionType = DelayedActions.ActionType.CallMethod, methodToCall = new Action<object[]>((object[] x) =>
                   {
                       foreach (AbilityHandler.Ability a in AbilityHandler.instance.abilities)
                       {
                           if (!Player.instance.attacks.learnedAbilities.Contains(a.abilityId))
                           {
                               Player.instance.attacks.learnedAbilities.Add(a.abilityId);
                               UI_Notifications.instance.ShowNotification("added " + a.name);
                           }
                       }

                       //initial gear and skills
                       UI_Inventory.instance.DropAllItems();
                       Player.instance.equipment.UnequipAll();
                       UI_Inventory.instance.DropAllItems();

                       ItemHandler.TestItemLevel = 75;

                       Player.instance.levels.SetAllLevels(75);
                       UI_Notifications.instance.ShowNotification("Set lvl " + 75);
                       ItemHandler.instance.ManualStart();

                       UI_Inventory.instance.AddItem(9000, 1, true);
                       Player.instance.equipment.EquipItem(9000);
                       UI_Inventory.instance.AddItem(9001, 1, true);
                       Player.instance.equipment.EquipItem(9001);

                       UI_Inventory.instance.AddItem(9002, 1, true);
                       Player.instance.equipment.EquipItem(9002);
                       UI_Inventory.instance.AddItem(9003, 1, true);
                       Player.instance.equipment.EquipItem(9003);
                       UI_Inventory.instance.AddItem(9004, 1, true);
                       Player.instance.equipment.EquipItem(9004);

                       UI_Inventory.instance.AddItem(8993, 1, true);
                       UI_Inventory.instance.AddItem(8998, 1, true);
                       UI_Inventory.instance.AddItem(8999, 1, true);
                       Player.instance.equipment.EquipItem(8999);

                       UI_Inventory.instance.AddItem(8994, 1, true);
                       UI_Inventory.instance.AddItem(8995, 1, true);
                       UI_Inventory.instance.AddItem(8996, 1, true);
                       UI_Inventory.instance.AddItem(8997, 1, true);
                       UI_Inventory.instance.AddItem(8992, 1, true);

                       UI_Inventory.instance.AddItem(DataLists.Items._145, 10, true);

                       UI_Inventory.instance.AddItem(9300, 1, true);
                       UI_Inventory.instance.AddItem(9301, 1, true);
                       UI_Inventory.instance.AddItem(9304, 1, true);
                       UI_Inventory.instance.AddItem(9302, 1, true);
                       UI_Inventory.instance.AddItem(9303, 1, true);

                       UI_Inventory.instance.AddItem(DataLists.Items._478, 3, true);
                       UI_Inventory.instance.AddItem(1039, 20, true);
                       UI_Inventory.instance.AddItem(DataLists.Items._747, 5, true);
                       UI_Inventory.instance.AddItem(1288, 1, true);
                       UI_Inventory.instance.AddItem(1289, 1, true);
                       UI_Inventory.instance.AddItem(1290, 1, true);
                       UI_Inventory.instance.AddItem(389, 20, true);
                       UI_Inventory.instance.AddItem(390, 20, true);
                       UI_Inventory.instance.AddItem(391, 20, true);
                       UI_Inventory.instance.AddItem(1285, 1, true);
                       UI_Inventory.instance.AddItem(1286, 1, true);
                       UI_Inventory.instance.AddItem(1287, 1, true);
                       UI_Inventory.instance.AddItem(DataLists.Items._2019, 20);


                        UI_ActionBar.instance.DragItemToSlot(0, 9304);
                       UI_ActionBar.instance.DragItemToSlot(1, 9302);
                       UI_ActionBar.instance.DragItemToSlot(2, 9303);
                       UI_ActionBar.instance.DragItemToSlot(3, 9301);
                       UI_ActionBar.instance.DragAbilityToSlot(4, 357);
                       UI_ActionBar.instance.DragItemToSlot(10, 9000);
                       UI_ActionBar.instance.DragItemToSlot(11, 9001);
                       UI_ActionBar.instance.DragItemToSlot(12, 9004);
                       UI_ActionBar.instance.DragItemToSlot(13, 9300);

                       UI_ActionBar.instance.DragAbilityToSlot(5, 132);
                       UI_ActionBar.instance.DragAbilityToSlot(6, 205);
                       UI_ActionBar.instance.DragAbilityToSlot(7, 130);
                       UI_ActionBar.instance.DragAbilityToSlot(8, 30);
                       UI_ActionBar.instance.DragAbilityToSlot(9, 13);

                       UI_ActionBar.instance.DragItemToSlot(14, 390);
                       UI_ActionBar.instance.DragItemToSlot(15, 391);

                       UI_ActionBar.instance.DragAbilityToSlot(16, 12);
                       UI_ActionBar.instance.DragAbilityToSlot(17, 10);
                       UI_ActionBar.instance.DragAbilityToSlot(18, 68);

                       UI_ActionBar.instance.DragAbilityToSlot(19, 23);
                       UI_ActionBar.instance.DragAbilityToSlot(20, 150);
                       UI_ActionBar.instance.DragAbilityToSlot(21, 151);

                       UI_ActionBar.instance.DragAbilityToSlot(22, 217);
                       UI_ActionBar.instance.DragAbilityToSlot(23, 218);
                       UI_ActionBar.instance.DragAbilityToSlot(24, 109);
                       UI_ActionBar.instance.DragAbilityToSlot(25, AbilityIds.RosalindsMortarPlayer251);
                       UI_ActionBar.instance.DragAbilityToSlot(26, 76);

                        UI_ActionBar.instance.DragItemToSlot(27, DataLists.Items._476);
                       UI_ActionBar.instance.DragItemToSlot(28, 389);
                       foreach (Traits.Trait t in Traits.instance.traitTemplates.Values)
                       {
                           if (t.isTrainerTrait && !Traits.instance.unlockedTraits.Contains(t.id))
                           {
                               Traits.instance.unlockedTraits.Add(t.id);
                               UI_Chatbox.instance.AddChatMessage("Added trait " + t.name, UI_Chatbox.MessageType.gameplay);
                           }
                       }

                       int foodToReplace = DataLists.Items._2019;
                       RemoveTestGearFoodSlot(foodToReplace);

                       Player.instance.AddMana(1000);
                       Player.instance.AddHealth(1000);

                       // Raises rows to 3 when below, and never lowers it.
                       if (UI_ActionBar.instance.rows < 3)
                       {
                           UI_ActionBar.instance.rows = 3;
                           UI_ActionBar.instance.UpdateRows();
                       }

                   }),
                    timer = 0.5f
                });
            }

            // The tiered gear and consumable kits that follow only add items to the inventory;
            // nothing is equipped or dropped.
            if (s.StartsWith("t1leather"))
            {
                UI_Inventory.instance.AddItem(659, 1, true);
                UI_Inventory.instance.AddItem(308, 1, true);
                UI_Inventory.instance.AddItem(315, 1, true);
                UI_Inventory.instance.AddItem(666, 1, true);
            }
            if (s.StartsWith("t2leather"))
            {
                UI_Inventory.instance.AddItem(607, 1, true);
                UI_Inventory.instance.AddItem(608, 1, true);
                UI_Inventory.instance.AddItem(659, 1, true);
                UI_Inventory.instance.AddItem(666, 1, true);
                UI_Inventory.instance.AddItem(667, 1, true);
            }
            if (s.StartsWith("t1armor"))
            {
                UI_Inventory.instance.AddItem(248, 1, true);
                UI_Inventory.instance.AddItem(247, 1, true);
                UI_Inventory.instance.AddItem(135, 1, true);
            }
            if (s.StartsWith("t2armor"))
            {
                UI_Inventory.instance.AddItem(249, 1, true);
                UI_Inventory.instance.AddItem(250, 1, true);
                UI_Inventory.instance.AddItem(651, 1, true);
                UI_Inventory.instance.AddItem(667, 1, true);
            }
            if (s.StartsWith("t3armor"))
            {
                UI_Inventory.instance.AddItem(DataLists.Items._253, 1, true);
                UI_Inventory.instance.AddItem(DataLists.Items._254, 1, true);
                UI_Inventory.instance.AddItem(DataLists.Items._652, 1, true);
                UI_Inventory.instance.AddItem(860, 1, true);
                UI_Inventory.instance.AddItem(660, 1, true);
            }
            if (s.StartsWith("t3robes"))
            {
                UI_Inventory.instance.AddItem(DataLists.Items._614, 1, true);
                UI_Inventory.instance.AddItem(DataLists.Items._613, 1, true);
                UI_Inventory.instance.AddItem(DataLists.Items._634, 1, true);
                UI_Inventory.instance.AddItem(893, 1, true);
                UI_Inventory.instance.AddItem(862, 1, true);
            }
            if (s.StartsWith("t3leather"))
            {
                UI_Inventory.instance.AddItem(309, 1, true);
                UI_Inventory.instance.AddItem(316, 1, true);
                UI_Inventory.instance.AddItem(634, 1, true);
                UI_Inventory.instance.AddItem(637, 1, true);
            }
            if (s.StartsWith("t2robes"))
            {
                UI_Inventory.instance.AddItem(611, 1, true);
                UI_Inventory.instance.AddItem(612, 1, true);
            }
            if (s.StartsWith("t1weapons"))
            {
                UI_Inventory.instance.AddItem(150, 1, true);
                UI_Inventory.instance.AddItem(154, 1, true);
                UI_Inventory.instance.AddItem(664, 1, true);
            }
            if (s.StartsWith("t2weapons"))
            {
                UI_Inventory.instance.AddItem(668, 1, true);
                UI_Inventory.instance.AddItem(669, 1, true);
                UI_Inventory.instance.AddItem(567, 1, true);
                UI_Inventory.instance.AddItem(568, 1, true);
            }
            if (s.StartsWith("t3weapons"))
            {
                UI_Inventory.instance.AddItem(155, 1, true);
                UI_Inventory.instance.AddItem(151, 1, true);
                UI_Inventory.instance.AddItem(379, 1, true);
                UI_Inventory.instance.AddItem(665, 1, true);
            }
            if (s.StartsWith("t1consumables"))
            {
                UI_Inventory.instance.AddItem(169, 5, true);
                UI_Inventory.instance.AddItem(236, 2, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(195, 20, true);
            }
            if (s.StartsWith("t2consumables"))
            {
                UI_Inventory.instance.AddItem(169, 5, true);
                UI_Inventory.instance.AddItem(236, 2, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(195, 20, true);
            }
            if (s.StartsWith("t3consumables"))
            {
                UI_Inventory.instance.AddItem(169, 5, true);
                UI_Inventory.instance.AddItem(236, 2, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(145, 5, true);
                UI_Inventory.instance.AddItem(747, 5, true);
                UI_Inventory.instance.AddItem(196, 20, true);
            }

            if (s.StartsWith("addtools"))
            {
                // Adds items 347 and 351.
                UI_Inventory.instance.AddItem(347, 1, true);
                UI_Inventory.instance.AddItem(351, 1, true);
            }

            if (s.StartsWith("dropallitems"))
            {
                // Same drop, unequip, drop sequence as the presets. "dropitems" below drops only
                // the inventory and leaves equipment on.
                UI_Inventory.instance.DropAllItems();
                Player.instance.equipment.UnequipAll();
                UI_Inventory.instance.DropAllItems();
            }

            if (s.StartsWith("unequipall"))
            {
                Player.instance.equipment.UnequipAll();
            }

            if (s.StartsWith("bank"))
            {
                UI_Bank.instance.Activate();
            }
            if (s.StartsWith("battle"))
            {
                // Toggles the battlefield by its active flag; "grid" below toggles the UI grid the
                // same way.
                if (BattleFieldHandler.instance.active)
                {
                    BattleFieldHandler.instance.Deactivate();
                }
                else
                {
                    BattleFieldHandler.instance.Activate();
                }
            }
            if (s.StartsWith("dropitems"))
            {
                UI_Inventory.instance.DropAllItems();
            }
            if (s.StartsWith("gabriusitems"))
            {
                // Added without the true flag that most kits pass, and includes 500 of item 131.
                UI_Inventory.instance.AddItem(222, 1);
                UI_Inventory.instance.AddItem(242, 1);
                UI_Inventory.instance.AddItem(225, 1);
                UI_Inventory.instance.AddItem(240, 3);
                UI_Inventory.instance.AddItem(241, 1);
                UI_Inventory.instance.AddItem(131, 500);

            }

            if (s.StartsWith("cam "))
            {
                int camMode = Convert.ToInt32(s.Split(' ')[1]);
                // The int is cast straight to CameraMode. C# does not check enum casts, so a
                // number with no named value is stored as-is and shows as that number in the
                // notification.
                CBCameraController.instance.cameraMode = (CBCameraController.CameraMode)camMode;

                UI_Notifications.instance.ShowNotification("Set cam: " + CBCameraController.instance.cameraMode);

            }

            if (s.StartsWith("resettime"))
            {
                UI_Debug.instance.debugTimer = 0;
            }

            if (s == "scanpfasync")
            {
                // The async form passes false to ForceUpdateMap and "scanpf" passes true.
                FenreTo.RayCasterGrid.instance.ForceUpdateMap(false);
            }

            if (s == "scanpf")
            {
                FenreTo.RayCasterGrid.instance.ForceUpdateMap(true);
            }

            if (s.StartsWith("opendatafolder"))
            {
                string path = Application.persistentDataPath;
                Application.OpenURL("file://" + path);
            }
            if (s.StartsWith("destroycrystals"))
            {
                // Clears the damage immunity of each crystal before dealing 999 damage. Null
                // entries in the list are skipped.
                foreach (NPC n in RuinsOfEtherlightDungeon.instance.crystals)
                {
                    if (n != null)
                    {
                        n.immuneToDamage = false;
                        n.TakeDamage(new DamageHandler.Damage() { damage = 999, attackerAccuracy = 100 });
                    }
                }
            }

            if (s.StartsWith("shop ")) {
                int shopId = Convert.ToInt32(s.Split(' ')[1]);
                ShopHandler.instance.OpenShop(shopId);
            }

            if (s.StartsWith("spawnnpc "))
            {
                int npcId = Convert.ToInt32(s.Split(' ')[1]);
                NPCHandler.instance.SpawnNpc(npcId, Player.instance.transform.position);
            }

            if (s.StartsWith("spawnnpcs "))
            {
                int npcId = Convert.ToInt32(s.Split(' ')[1]);
                int count = Convert.ToInt32(s.Split(' ')[2]);
                // Spawns count copies at the player's position; zero or a negative count spawns
                // none.
                for (int i = 0; i < count; i++)
                {
                    NPCHandler.instance.SpawnNpc(npcId, Player.instance.transform.position);
                }
            }

            if (s.StartsWith("setquest ")) {
                int questId = Convert.ToInt32(s.Split(' ')[1]);
                int phaseId = Convert.ToInt32(s.Split(' ')[2]);

                QuestHandler.instance.UpdateQuest(questId, phaseId);
            }

            if (s.StartsWith("failquest "))
            {
                int questId = Convert.ToInt32(s.Split(' ')[1]);
                QuestHandler.instance.FailQuest(questId);
            }

            if (s.StartsWith("grid"))
            {
                if (UI_UIGrid.instance.active)
                {
                    UI_UIGrid.instance.Deactivate();
                }
                else
                {
                    UI_UIGrid.instance.Activate();
                }
            }
            if (s.StartsWith("setquestvar ")) {
                int questId = Convert.ToInt32(s.Split(' ')[1]);
                int phaseId = Convert.ToInt32(s.Split(' ')[2]);
                int val = Convert.ToInt32(s.Split(' ')[3]);

                // The notification shows the three numbers before SetQuestVar runs.
                UI_Notifications.instance.ShowDefaultNotification("Set " + questId + ", " + phaseId + ", " + val, 0);
                QuestHandler.instance.SetQuestVar(questId, phaseId, val);
            }

            if (s.StartsWith("showdialogue ")) {
                int dialogId = Convert.ToInt32(s.Split(' ')[1]);
                // Starts the dialogue with the player's game object passed as the second argument.
                DialogueHandler.instance.StartDialogue(dialogId, Player.instance.transform.gameObject);
            }

            if (s.StartsWith("pos"))
            {
                // Shows the world position together with the map coordinate computed from it by
                // Utils.GetMapPos.
                UI_Notifications.instance.ShowDefaultNotification(Player.instance.transform.position + " (Map " + Utils.GetMapPos(Player.instance.transform.position) + ")", 0);
            }

            if (s.StartsWith("setlevel "))
            {
                string skill = s.Split(' ')[1];
                int lvl = Convert.ToInt32(s.Split(' ')[2]);
                // setlevel and setxp pass the skill name as a string, while addxp converts it with
                // GetSkillFromString first.
                Player.instance.levels.SetLevel(skill, lvl);
            }

            if (s.StartsWith("book "))
            {
                int id = Convert.ToInt32(s.Split(' ')[1]);
                UI_Book.instance.OpenBook(id);
            }

            if (s.StartsWith("setxp "))
            {
                string skill = s.Split(' ')[1];
                int xp = Convert.ToInt32(s.Split(' ')[2]);
                Player.instance.levels.SetXp(skill, xp);
            }

            if (s.StartsWith("handitem "))
            {
                string prefab = s.Split(' ')[1];
                Player.instance.ShowTemporaryHandItem(prefab);
            }

            if (s.StartsWith("addxp "))
            {
                string skill = s.Split(' ')[1];
                int xp = Convert.ToInt32(s.Split(' ')[2]);
                Player.instance.levels.AddXp(Player.instance.levels.GetSkillFromString(skill), xp);
            }

            // "tpmanoryard" also starts with "tpmanor", so it first teleports here and then to the
            // yard position further down, which is where the player ends up.
            if (s.StartsWith("tpmanor"))
            {
                Player.instance.Teleport(new Vector3(1405f, 2f, 1490f));
            }

            if (s.StartsWith("debugraycast"))
            {
                // These blocks each flip one CBDebug flag and show its new value.
                CBDebug.instance.debugRaycast = !CBDebug.instance.debugRaycast;
                UI_Notifications.instance.ShowNotification("debugraycast: " + CBDebug.instance.debugRaycast);
            }
            if (s.StartsWith("debugcolliders"))
            {
                CBDebug.instance.debugColliders = !CBDebug.instance.debugColliders;
                UI_Notifications.instance.ShowNotification("debugColliders: " + CBDebug.instance.debugColliders);
            }

            if (s.StartsWith("debugloot"))
            {
                CBDebug.instance.debugLootDrops = !CBDebug.instance.debugLootDrops;
                UI_Notifications.instance.ShowNotification("debugLootDrops: " + CBDebug.instance.debugLootDrops);
            }

            if (s.StartsWith("manaplz"))
            {
                Player.instance.AddMana(1000);
            }

            if (s.StartsWith("healthplz"))
            {
                Player.instance.AddHealth(1000);
            }

            if (s.StartsWith("powerplz"))
            {
                Player.instance.AddSpecialPower(1000);
            }

            if (s.StartsWith("godmode"))
            {
                // The new godmode value is saved under the "godmode" key.
                Player.instance.godmode = !Player.instance.godmode;
                UI_Notifications.instance.ShowNotification("Godmode: " + Player.instance.godmode);
                PlayerPrefs.SetInt("godmode", Player.instance.godmode ? 1 : 0);
            }

            if (s.StartsWith("lowquality"))
            {
                // The new value is saved under LowQuality as 1 or 0.
                CBDebug.instance.lowQuality = !CBDebug.instance.lowQuality;

                if (CBDebug.instance.lowQuality)
                {
                    PlayerPrefs.SetInt("LowQuality", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("LowQuality", 0);
                }
                UI_Notifications.instance.ShowNotification("LowQuality: " + CBDebug.instance.lowQuality);
                PlayerPrefs.SetInt("godmode", Player.instance.godmode ? 1 : 0);
            }


            if (s.StartsWith("togglepf"))
            {
                CBDebug.instance.disablePfinder = !CBDebug.instance.disablePfinder;
                // The notification shows disablePfinder, so "true" means pathfinding is disabled.
                UI_Notifications.instance.ShowNotification("Pfinder: " + CBDebug.instance.disablePfinder);
            }

            if (s.StartsWith("togglesteam"))
            {
                NetworkHandler.instance.disableSteamCheck = !NetworkHandler.instance.disableSteamCheck;
                UI_Notifications.instance.ShowNotification("steamcheck disabled : " + NetworkHandler.instance.disableSteamCheck);
            }

            if (s.StartsWith("tpmanoryard"))
            {
                Player.instance.Teleport(new Vector3(83, 3, 1419));
            }

            if (s.StartsWith("houses"))
            {
                // All bottom-right tabs are closed before the houses tab is toggled.
                UI_BottomRightTabs.instance.CloseAllTabs();
                Assets.Scripts.UI.UI_BottomRightTab_Houses.instance.Toggle();
            }

            if (s.StartsWith("equipment"))
            {
                Assets.Scripts.UI.UI_BottomRightTab_Houses.instance.Toggle();
            }

            if (s.StartsWith("quests"))
            {
                UI_BottomRightTab_Quests.instance.Toggle();
            }

            if (s.StartsWith("tphaywind"))
            {
                Player.instance.Teleport(new Vector3(339f, 2, 56f));

            }
            if (s.StartsWith("tpruins"))
            {
                Player.instance.Teleport(new Vector3(473, 4, 146));

            }

            if (s == "luidebug")
            {
                // Matched exactly, unlike most toggles here.
                LUI_Debugger.instance.active = !LUI_Debugger.instance.active;
                UI_Notifications.instance.ShowDefaultNotification("Debug: " + LUI_Debugger.instance.active, 0);
            }

            if (s.StartsWith("maxhits"))
            {
                CBDebug.instance.maxHits = !CBDebug.instance.maxHits;
                UI_Notifications.instance.ShowDefaultNotification("Debug: " + CBDebug.instance.maxHits, 0);
            }

            if (s.StartsWith("showrng"))
            {
                CBDebug.instance.showRng = !CBDebug.instance.showRng;
                UI_Notifications.instance.ShowDefaultNotification("RNG: " + CBDebug.instance.showRng, 0);
            }

            if (s.StartsWith("tpgoblin"))
            {
                Player.instance.Teleport(new Vector3(78f, 8, 1352));

            }

            if (s.StartsWith("defaultinputs")) {
                KeyboardInputs.instance.SetDefaultInputs();
            }

            if (s.StartsWith("autosave")) {
                // Flips the autosave option and reports the new state.
                GameplayOptions.instance.options.autoSave = !GameplayOptions.instance.options.autoSave;

                if (!GameplayOptions.instance.options.autoSave) {
                    UI_Notifications.instance.ShowNotification("autosave off");
                }
                else {
                    UI_Notifications.instance.ShowNotification("autosave on");
                }
            }

            if (s.StartsWith("setsavename "))
            {
                // Only the first word after the command becomes the save name.
                string saveName = s.Split(' ')[1];
                SaveHandler.instance.currentSave.saveName = saveName;
            }

            if (s.StartsWith("unlockachievement "))
            {
                string id = s.Split(' ')[1];
                AchievementHandler.instance.UnlockAchievement(id);
            }

            if (s.StartsWith("addportals"))
            {
                // Unlocks every portal location by its id.
                foreach(FastTravelPortals.FastTravelLocation ft in FastTravelPortals.instance.locations)
                {
                    FastTravelPortals.instance.UnlockWayshrine(ft.id);
                }
            }

            // "clearachievements" does not match this test because it needs a space after
            // "clearachievement". The single and all-achievement commands therefore do not
            // overlap, and the Steam variant is separate again.
            if (s.StartsWith("clearachievement "))
            {
                string id = s.Split(' ')[1];
                AchievementHandler.instance.ClearAchievement(id);
            }
            if (s.StartsWith("clearachievements"))
            {
                AchievementHandler.instance.ClearAchievements();
            }
            if (s.StartsWith("clearsteamachievements"))
            {
                AchievementHandler.instance.ClearSteamAchievements();
            }

            if (s.StartsWith("save"))
            {
                // Also matches any part that starts with "save".
                SaveHandler.instance.SaveGame();
                UI_Notifications.instance.ShowNotification("Saved");
            }

            if ( s == "deletesaves") {
                // Calls the main menu's AddSaves and switches autosave off.
                UI_MainMenu.instance.AddSaves();
                GameplayOptions.instance.options.autoSave = false;
            }

            if (s == "deletesave") {
                // The current save is wrapped in an object array because DeleteSave takes the
                // callback-style argument. The main menu's loaded-saves container is destroyed
                // when it exists, and autosave is switched off.
                SaveHandler.instance.DeleteSave(new object[] { SaveHandler.instance.currentSave });
                if (UI_MainMenu.instance.container_loadedSaves != null) {
                    UI_MainMenu.instance.container_loadedSaves.Destroy();
                }
                GameplayOptions.instance.options.autoSave = false;
                UI_Notifications.instance.ShowNotification("Deleted current save");
            }
        }
    }

    /// <summary>
    /// Called with the tier's food id by both testgear variants. 0 means no tier was chosen, so
    /// there is nothing to remove.
    /// </summary>
    private void RemoveTestGearFoodSlot(int foodItemId)
    {
        if (foodItemId == 0)
        {
            return;
        }

            UI_Inventory.instance.RemoveItem(foodItemId);
    }

    /// <summary>
    /// Lets other components ask whether typing is going to the console. Returns false until the
    /// console has been opened once.
    /// </summary>
    public bool consoleFocused() {
        if (inputfield_devConsole == null) {
            return false;
        }
        return inputfield_devConsole.IsFocused();
    }

    /// <summary>
    /// Holds every raw "dc" line already run, including the prefix. It lives in memory only, so it
    /// is empty again after a restart.
    /// </summary>
    public List<string> useddcs = new List<string>();
    
    /// <summary>
    /// Rotates each character of a 62-character alphabet forward by a key that grows with its
    /// position: (baseKey + i) % 36. Characters outside the alphabet, such as spaces and commas,
    /// are copied unchanged but still use up a position. With baseKey 6, "ab" becomes "gi": 'a' is
    /// index 26 and key 6 gives 32, 'g'; 'b' is index 27 and key 7 gives 34, 'i'. With baseKey 6,
    /// position 30 gets key 0 and stays unchanged.
    /// </summary>
    public static string Encrypt(string input, int baseKey)
    {
        char[] encrypted = new char[input.Length];

        for (int i = 0; i < input.Length; i++)
        {
            int key = (baseKey + i) % 36;
            encrypted[i] = ShiftCharacter(input[i], key);
        }

        return new string(encrypted);
    }

    // Decrypt function
    public static string Decrypt(string input, int baseKey)
    {
        // Exact inverse of Encrypt for the same baseKey, because each position is rotated back by
        // the same key. With key 6, "gi" decodes back to "ab". Command relies on this to run text
        // that "enc" produced.
        char[] decrypted = new char[input.Length];

        for (int i = 0; i < input.Length; i++)
        {
            int key = (baseKey + i) % 36;
            decrypted[i] = ShiftCharacter(input[i], -key);
        }

        return new string(decrypted);
    }

    // Helper function to shift a character
    private static char ShiftCharacter(char c, int shift)
    {
        // Letters and digits sit in one ring: A..Z are 0..25, a..z are 26..51 and 0..9 are 52..61.
        const string validChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        int index = validChars.IndexOf(c);

        if (index == -1) return c; // If not found, return the character unchanged.

        // Adding the alphabet length before the modulus keeps the index non-negative, since shifts
        // built from % 36 stay within -35..35. '9' (61) shifted by 3 gives 126 % 62 = 2, which is
        // 'C'. 'A' (0) shifted by -3 gives 59, which is '7'.
        int newIndex = (index + shift + validChars.Length) % validChars.Length;
        return validChars[newIndex];
    }

}
