/*
 * Maps named player actions to Unity key codes and turns key, mouse and controller input into game
 * actions each frame. Start registers every action with a default key, applies saved or default
 * bindings from PlayerPrefs, and may move old arrow-key movement bindings to WASD. Update checks a
 * chain of UI states that can block input, then runs hotbar, tab, camera, movement, window and
 * interaction handlers. LateUpdate captures the next key press while a binding is being changed.
 * Bindings are saved as JSON that lists each action name with its key code's enum name, and the
 * hotbar key labels are refreshed after each load or save.
 */
using System;
using System.Collections.Generic;
using Assets._GameAssets.Scripts.UI;
using LUI;
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyboardInputs : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Other components reach the bindings and GetKey/GetKeyDown through this
    /// reference.
    /// </summary>
    public static KeyboardInputs instance;
    /// <summary>
    /// These action names, and the constants below, are the keys stored in the saved JSON and
    /// matched in LoadInputs. If a string changes, an older saved entry under the old name is no
    /// longer matched, and that action falls back to its default.
    /// </summary>
    public static string HighlightObjects = "Highlight objects";
    public static string RespawnNearbyEnemies = "Respawn nearby enemies";
    public static string OpenBags = "Open all storage bags";
    public static string OpenHorsyBag = "Access Horsy's Saddlebags";
    public static string ItemInfo = "Show item info";
	/// <summary>
	/// One entry per action, in the order AddInput was called. GetKey, GetKeyDown, FindInputKey and
	/// SaveInputs all read this list.
	/// </summary>
	public List<InputKey> inputKeys = new List<InputKey>();
    /// <summary>
    /// Filled in the same order as inputKeys, with each action's name.
    /// </summary>
    public List<string> keyStrings = new List<string>();
    public List<string> pressedKeys = new List<string>();
    /// <summary>
    /// Default bindings built by AddInput. LoadInputs applies them before saved entries, and
    /// SetDefaultInputs writes them out as the saved set.
    /// </summary>
    public List<SavedKey> defaultKeys = new List<SavedKey>();

    [Serializable]
    public class InputKey
    {
        public string key;
        public KeyCode keyCode;
        /// <summary>
        /// Set to false only for the Escape action, through the three-argument AddInput.
        /// </summary>
        public bool canBeRemapped;

    }
    [Serializable]
    public class SavedKey
    {
        public string key;
        public string keycode;
    }
    [Serializable]
    public class SavedInputPacket
    {
        public List<SavedKey> savedKeys = new List<SavedKey>();
    }

    /// <summary>
    /// The binding that LateUpdate overwrites with the next accepted key. It must be non-null
    /// whenever changingInputs is true.
    /// </summary>
    public InputKey changingKey;
    /// <summary>
    /// While true, GetKey and GetKeyDown report nothing, so gameplay ignores the key that is being
    /// assigned.
    /// </summary>
    public bool changingInputs;
    /// <summary>
    /// Counted down by LateUpdate. A new binding is accepted only once it reaches zero or below.
    /// </summary>
    public float changingInputsStartupTimer;

    public const string MoveForward = "Move forward";
    public const string MoveBack = "Move back";
    public const string MoveRight = "Move right";
    public const string MoveLeft = "Move left";
    public const string Stop = "Stop";
    public const string Escape = "Escape";
    public const string InteractNearest = "Interact nearest";
    public const string LootNearest = "Loot nearest";
    public const string AttackNearest = "Attack nearest";
    public const string RotateCameraFree = "Rotate camera";
    public const string RotateCameraLeft = "Rotate camera left";
    public const string RotateCameraRight = "Rotate camera right";
    public const string RotateCameraUp = "Rotate camera up";
    public const string RotateCameraDown = "Rotate camera down";

    public const string Hotbar1 = "Action bar slot 1";
    public const string Hotbar2 = "Action bar slot 2";
    public const string Hotbar3 = "Action bar slot 3";
    public const string Hotbar4 = "Action bar slot 4";
    public const string Hotbar5 = "Action bar slot 5";
    public const string Hotbar6 = "Action bar slot 6";
    public const string Hotbar7 = "Action bar slot 7";
    public const string Hotbar8 = "Action bar slot 8";
    public const string Hotbar9 = "Action bar slot 9";
    public const string Hotbar10 = "Action bar slot 10";
    public const string Hotbar11 = "Action bar slot 11";
    public const string Hotbar12 = "Action bar slot 12";
    public const string Hotbar13 = "Action bar slot 13";
    public const string Hotbar14 = "Action bar slot 14";
    public const string Hotbar15 = "Action bar slot 15";
    public const string Hotbar16 = "Action bar slot 16";
    public const string Hotbar17 = "Action bar slot 17";
    public const string Hotbar18 = "Action bar slot 18";
    public const string Hotbar19 = "Action bar slot 19";
    public const string Hotbar20 = "Action bar slot 20";
    public const string UseWeaponSpecial = "Special Attack";

    public const string WindowMap = "Map";
    public const string WindowWorldMap = "World Map";
    public const string WindowOptions = "Options";

    public const string Tab_Quests = "Quests";
    public const string Tab_Spells = "Spells";
    public const string Tab_Skills = "Skills";
    public const string Tab_Equipment = "Equipment";
    public const string Tab_Inventory = "Inventory";
    public const string Tab_Abilities = "Abilities";
    public const string Tab_Bestiary = "Bestiary";
    public const string Tab_Notepad = "Notepad";
    public const string Tab_Traits = "Traits";
    public const string Tab_Achievements = "Achievements Tab";
    public const string AllAchievements = "All achievements";

    public const string AddActionBarRow = "Add action bar row";
    public const string RemoveActionBarRow = "Remove action bar row";
    public const string CycleActionBarUp = "Cycle action bar rows up";
    public const string CycleActionBarDown = "Cycle action bar rows down";

    /// <summary>
    /// Trigger values below 0.15 count as zero in GetControllerTriggerZoomInput.
    /// </summary>
    const float ControllerTriggerDeadZone = 0.15f;
    const float ControllerTriggerZoomSpeed = 3f;
    /// <summary>
    /// A D-pad axis counts as pressed at an absolute value of 0.5 or more, and as released below
    /// that.
    /// </summary>
    const float ControllerDPadDeadZone = 0.5f;
    /// <summary>
    /// Axis values from the previous call to ControllerDPadDown. They are used to react only on the
    /// frame a press begins.
    /// </summary>
    float previousControllerDPadHorizontal;
    float previousControllerDPadVertical;

    /// <summary>
    /// The packet read by the most recent LoadInputs.
    /// </summary>
    public SavedInputPacket savedInput;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Registers every action with its default key name. Only names and defaults are set here. Key
    /// codes are assigned later by LoadInputs, so Start must run this first.
    /// </summary>
    void SetupInputs()
    {
        AddInput(Tab_Inventory, "F1");
        AddInput(Tab_Equipment, "F2");
        AddInput(Tab_Skills, "F3");
        AddInput(Tab_Spells, "F4");
        AddInput(Tab_Quests, "F5");
        AddInput(Tab_Abilities, "F6");
        AddInput(Tab_Bestiary, "F7");
        AddInput(Tab_Notepad, "F8");
        AddInput(Tab_Traits, "F9");
        AddInput(Tab_Achievements, "F10");

        // The options window and the non-remappable Escape action both default to the Escape key,
        // so one Escape press reaches both handlers in Update.
        AddInput(WindowOptions, Escape);
        AddInput(HighlightObjects, "LeftAlt");
        
        AddInput(RotateCameraDown, "DownArrow");
        AddInput(RotateCameraUp, "UpArrow");
        AddInput(RotateCameraLeft, "LeftArrow");
        AddInput(RotateCameraRight, "RightArrow");

        AddInput(Stop, "X");
        // "None" parses to KeyCode.None, which leaves the action unbound by default.
        AddInput(InteractNearest, "None");
        AddInput(AttackNearest, "None");
        AddInput(LootNearest, "None");
        AddInput(RotateCameraFree, "Mouse2");
        AddInput(Escape, Escape, false);

        AddInput(Hotbar1, "Alpha1");
        AddInput(Hotbar2, "Alpha2");
        AddInput(Hotbar3, "Alpha3");
        AddInput(Hotbar4, "Alpha4");
        AddInput(Hotbar5, "Alpha5");
        AddInput(Hotbar6, "Alpha6");
        AddInput(Hotbar7, "Alpha7");
        AddInput(Hotbar8, "Alpha8");
        AddInput(Hotbar9, "Alpha9");
        AddInput(Hotbar10, "Alpha0");
        AddInput(Hotbar11, "None");
        AddInput(Hotbar12, "None");
        AddInput(Hotbar13, "None");
        AddInput(Hotbar14, "None");
        AddInput(Hotbar15, "None");
        AddInput(Hotbar16, "None");
        AddInput(Hotbar17, "None");
        AddInput(Hotbar18, "None");
        AddInput(Hotbar19, "None");
        AddInput(Hotbar20, "None");
        AddInput(AddActionBarRow, "None");
        AddInput(RemoveActionBarRow, "None");
        AddInput(CycleActionBarUp, "None");
        AddInput(CycleActionBarDown, "None");

        AddInput(UseWeaponSpecial, "F");

        AddInput(WindowMap, "M");
        AddInput(WindowWorldMap, "N");

        AddInput(MoveForward, "W");
        AddInput(MoveBack, "S");
        AddInput(MoveLeft, "A");
        AddInput(MoveRight, "D");

        AddInput(RespawnNearbyEnemies, "None");

        AddInput(OpenBags, "None");
        AddInput(ItemInfo, "I");
        AddInput(AllAchievements, "None");

        AddInput(OpenHorsyBag, "None");
    }

    /// <summary>
    /// The order matters. Actions must exist before LoadInputs can match saved names to them, and
    /// the migration below reads the loaded codes.
    /// </summary>
    void Start()
    {
        SetupInputs();
        if (PlayerPrefs.HasKey("Inputs"))
            LoadInputs(); 
        else
            SetDefaultInputs(); 
        
        MigrateWasdMovementDefaults();
        NotifyKeybindsChanged();
    }

    /// <summary>
    /// Runs only when all four movement actions are exactly on the arrow keys. It moves them to W,
    /// S, A and D, unbinds any camera action that still sits on the WASD key matching its
    /// direction, and saves the result. Any other combination is left alone.
    /// </summary>
    void MigrateWasdMovementDefaults()
    {
        // These four lookups always find an entry, because SetupInputs registers all of them.
        var forward = FindInputKey(MoveForward);
        var back = FindInputKey(MoveBack);
        var left = FindInputKey(MoveLeft);
        var right = FindInputKey(MoveRight);
        bool old_arrow_defaults = forward.keyCode == KeyCode.UpArrow &&
            back.keyCode == KeyCode.DownArrow &&
            left.keyCode == KeyCode.LeftArrow &&
            right.keyCode == KeyCode.RightArrow;

        if (!old_arrow_defaults) return;

        forward.keyCode = KeyCode.W;
        back.keyCode = KeyCode.S;
        left.keyCode = KeyCode.A;
        right.keyCode = KeyCode.D;

        ClearOldWasdCameraDefault(RotateCameraUp, KeyCode.W);
        ClearOldWasdCameraDefault(RotateCameraDown, KeyCode.S);
        ClearOldWasdCameraDefault(RotateCameraLeft, KeyCode.A);
        ClearOldWasdCameraDefault(RotateCameraRight, KeyCode.D);

        SaveInputs();
    }

    /// <summary>
    /// Sets the camera binding to None only when it still equals the given key. For example,
    /// RotateCameraUp on W becomes None, while RotateCameraUp on UpArrow is kept.
    /// </summary>
    void ClearOldWasdCameraDefault(string inputName, KeyCode oldDefault)
    {
        var input = FindInputKey(inputName);
        if (input != null && input.keyCode == oldDefault)
        {
            input.keyCode = KeyCode.None;
        }
    }

    /// <summary>
    /// Overwrites the saved "Inputs" entry with the default list, then reloads. Any bindings the
    /// player changed are replaced.
    /// </summary>
    public void SetDefaultInputs()
    {
        SavedInputPacket defaultPacket = new SavedInputPacket();
        foreach(SavedKey key in defaultKeys)
        {
            defaultPacket.savedKeys.Add(key);
        }
        

        PlayerPrefs.SetString("Inputs", JsonUtility.ToJson(defaultPacket));
        LoadInputs();
        
    }


	/// <summary>
	/// Writes every binding, including non-remappable and unbound ones, as enum names, then
	/// refreshes the hotbar labels.
	/// </summary>
	public void SaveInputs()
    {
        SavedInputPacket packet = new SavedInputPacket();

        foreach (InputKey key in inputKeys)
        {
			SavedKey savedKey = new SavedKey();
            savedKey.key = key.key;
            savedKey.keycode = key.keyCode.ToString();
            packet.savedKeys.Add(savedKey);
        }


        PlayerPrefs.SetString("Inputs", JsonUtility.ToJson(packet));
        NotifyKeybindsChanged();
    }

    void AddInput(string keyString, string defaultKeyCode)
    {
        AddInput(keyString, defaultKeyCode, true);
    }

    /// <summary>
    /// Appends to inputKeys, keyStrings and defaultKeys together, so all three stay in registration
    /// order. No check is made for duplicate names.
    /// </summary>
    void AddInput(string keyString, string defaultKeyCode, bool remap)
    {

        InputKey newKey = new InputKey();
        newKey.key = keyString;
        newKey.canBeRemapped = remap;
        
        inputKeys.Add(newKey);
        keyStrings.Add(keyString);

        SavedKey defaultKey = new SavedKey();
        defaultKey.key = keyString;
        defaultKey.keycode = defaultKeyCode;

        defaultKeys.Add(defaultKey);
    }

    /// <summary>
    /// Reports whether the bound key is held this frame, and always false while rebinding. The name
    /// must be one registered in SetupInputs, because FindInputKey returns null for any other name.
    /// </summary>
    public bool GetKey(string key)
    {
        if (changingInputs == true)
            return false;

        if (Input.GetKey(FindInputKey(key).keyCode))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same as GetKey, but true only on the frame the bound key goes down.
    /// </summary>
    public bool GetKeyDown(string key)
    {
        if (changingInputs == true)
            return false;
        
        if (Input.GetKeyDown(FindInputKey(key).keyCode))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A linear search by exact, case-sensitive name. The first match is returned, or null if there
    /// is none.
    /// </summary>
    public InputKey FindInputKey(string keystring)
    {
        for (int i = 0; i < inputKeys.Count; i++)
        {
            InputKey key = inputKeys[i];
            if (key.key == keystring)
            {
                return key;
            }
        }

        return null;
    }

    void LateUpdate()
    {
        // A left click made while something is being dragged cancels the drag.
        if (LUI.LUI_DragHandler.instance.dragging && Input.GetMouseButtonDown(0))
            LUI.LUI_DragHandler.instance.ResetDrag();


        // The timer is reduced before the rebinding check below, so it can reach zero and allow a
        // press in the same frame.
        if (changingInputsStartupTimer > 0)
            changingInputsStartupTimer -= 1 * Time.deltaTime;

        //Rebinding logic
        if(changingInputs == true)
        {
            // Every KeyCode value is checked on each frame while rebinding. Escape is tested on
            // every pass, before any key is accepted, so a frame with Escape down only cancels and
            // never records a key, whatever the timer says.
            foreach (KeyCode vKey in Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    //exit
                    changingInputs = false;
                    UI_Options.instance.keybinds_pressKeyBox.SetActive(false);
                }
                else if (Input.GetKeyDown(vKey) && changingInputsStartupTimer <= 0)
                {
                    //accept
                    changingInputs = false;
                    changingKey.keyCode = vKey;
                    UI_Options.instance.ChangedKeybind(changingKey, vKey);
                }
            }
        }
    }

    /// <summary>
    /// Hotbar actions are numbered from 1 and slots from 0. For example, Hotbar10, bound by default
    /// to Alpha0, clicks slot 9. Several hotbar keys pressed in one frame each click their slot.
    /// </summary>
    void AbilityKeys()
    {
        if (GetKeyDown(Hotbar1))
        {
            UI_ActionBar.instance.ClickSlot(0);
        }
        if (GetKeyDown(Hotbar2))
        {
            UI_ActionBar.instance.ClickSlot(1);
        }
        if (GetKeyDown(Hotbar3))
        {
            UI_ActionBar.instance.ClickSlot(2);
        }
        if (GetKeyDown(Hotbar4))
        {
            UI_ActionBar.instance.ClickSlot(3);
        }
        if (GetKeyDown(Hotbar5))
        {
            UI_ActionBar.instance.ClickSlot(4);
        }
        if (GetKeyDown(Hotbar6))
        {
            UI_ActionBar.instance.ClickSlot(5);
        }
        if (GetKeyDown(Hotbar7))
        {
            UI_ActionBar.instance.ClickSlot(6);
        }
        if (GetKeyDown(Hotbar8))
        {
            UI_ActionBar.instance.ClickSlot(7);
        }
        if (GetKeyDown(Hotbar9))
        {
            UI_ActionBar.instance.ClickSlot(8);
        }
        if (GetKeyDown(Hotbar10))
        {
            UI_ActionBar.instance.ClickSlot(9);
        }
        if (GetKeyDown(Hotbar11))
        {
            UI_ActionBar.instance.ClickSlot(10);
        }
        if (GetKeyDown(Hotbar12))
        {
            UI_ActionBar.instance.ClickSlot(11);
        }
        if (GetKeyDown(Hotbar13))
        {
            UI_ActionBar.instance.ClickSlot(12);
        }
        if (GetKeyDown(Hotbar14))
        {
            UI_ActionBar.instance.ClickSlot(13);
        }
        if (GetKeyDown(Hotbar15))
        {
            UI_ActionBar.instance.ClickSlot(14);
        }
        if (GetKeyDown(Hotbar16))
        {
            UI_ActionBar.instance.ClickSlot(15);
        }
        if (GetKeyDown(Hotbar17))
        {
            UI_ActionBar.instance.ClickSlot(16);
        }
        if (GetKeyDown(Hotbar18))
        {
            UI_ActionBar.instance.ClickSlot(17);
        }
        if (GetKeyDown(Hotbar19))
        {
            UI_ActionBar.instance.ClickSlot(18);
        }
        if (GetKeyDown(Hotbar20))
        {
            UI_ActionBar.instance.ClickSlot(19);
        }

        if(GetKeyDown(UseWeaponSpecial))
        {
            UI_HUD.instance.UseSpecialAttack();
        }
    }
    /// <summary>
    /// A D-pad step takes priority. After it, only the first keyboard tab key found down is
    /// handled, so at most one tab opens per frame. The tab numbers match the entries in
    /// GetBottomRightTabNavigationOrder.
    /// </summary>
    void TabKeys()
    {
        if (ControllerBottomRightTabNavigation()) return;

        if(GetKeyDown(Tab_Inventory))
        {
            UI_BottomRightTabs.instance.Button_Tab(1);
            return;
        }
        if (GetKeyDown(Tab_Equipment))
        {
            UI_BottomRightTabs.instance.Button_Tab(2);
            return;
        }
        if (GetKeyDown(Tab_Skills))
        {
            UI_BottomRightTabs.instance.Button_Tab(3);
            return;
        }
        if (GetKeyDown(Tab_Spells))
        {
            UI_BottomRightTabs.instance.Button_Tab(4);
            return;
        }
        if (GetKeyDown(Tab_Quests))
        {
            UI_BottomRightTabs.instance.Button_Tab(5);
            return;
        }
        if (GetKeyDown(Tab_Abilities))
        {
            UI_BottomRightTabs.instance.Button_Tab(6);
            return;
        }
        if (GetKeyDown(Tab_Bestiary))
        {
            UI_BottomRightTabs.instance.Button_Tab(7);
            return;
        }
        if (GetKeyDown(Tab_Notepad))
        {
            UI_BottomRightTabs.instance.Button_Tab(8);
            return;
        }
        if (GetKeyDown(Tab_Traits))
        {
            UI_BottomRightTabs.instance.Button_Tab(9);
            return;
        }
        if (GetKeyDown(Tab_Achievements))
        {
            UI_BottomRightTabs.instance.Button_Tab(11);
            return;
        }
    }
    /// <summary>
    /// Joystick camera rotation and trigger zoom run on every call. The keyboard and mouse
    /// rotations apply only while their keys are held, and several can apply together.
    /// </summary>
    void CameraKeys()
    {
        CBCameraController.instance.RotateJoystickCamera();

        if (GetKey(RotateCameraFree))
        {
            CBCameraController.instance.RotateCamera();
        }
        if (GetKey(RotateCameraLeft))
        {
            CBCameraController.instance.RotateCameraLeft();
        }
        if (GetKey(RotateCameraRight))
        {
            CBCameraController.instance.RotateCameraRight();
        }
        if (GetKey(RotateCameraUp))
        {
            CBCameraController.instance.RotateCameraUp();
        }
        if (GetKey(RotateCameraDown))
        {
            CBCameraController.instance.RotateCameraDown();
        }
        CBCameraController.instance.ApplyZoomInput(GetControllerTriggerZoomInput());
    }

    /// <summary>
    /// The result is positive when the right trigger is pressed harder. Example: right 0.6 and left
    /// 0.1, with the left under the 0.15 dead zone and so zeroed, give (0.6 − 0) × 3 × deltaTime.
    /// At deltaTime 0.02 that is 0.036.
    /// </summary>
    float GetControllerTriggerZoomInput()
    {
        float zoomOut = Input.GetAxisRaw("XRI_Left_Trigger");
        float zoomIn = Input.GetAxisRaw("XRI_Right_Trigger");

        if (zoomOut < ControllerTriggerDeadZone)
        {
            zoomOut = 0f;
        }

        if (zoomIn < ControllerTriggerDeadZone)
        {
            zoomIn = 0f;
        }

        return (zoomIn - zoomOut) * ControllerTriggerZoomSpeed * Time.deltaTime;
    }

    /// <summary>
    /// Builds one direction from keys or stick and hands it to SmoothWASDSteering. A dead player is
    /// hard-stopped instead, and typing in the bank search skips movement entirely.
    /// </summary>
    void PlayerMovement()
    {
        if (UI_Bank.instance.active == true && UI_Bank.instance.input_search.IsActive())
            return;
        
        if (Player.instance.dead) {
            var hardStopSteering = Player.instance.GetComponent<SmoothWASDSteering>();
            if (hardStopSteering != null) hardStopSteering.HardStop();
            return;
        }

        // The Stop key clears queued commands before the disableInput check, so it takes effect
        // even when other input is disabled.
        bool stop = GetKeyDown(Stop);

        if (stop) {
            Player.instance.commands.ClearCommands();
        }
        
        if (Player.instance.inputs.disableInput)
            return;

        Vector2 rawMove = Vector2.zero;
        if (UI_ActionBar.instance == null || !UI_ActionBar.instance.ControllerRadialMovementBlocked())
        {
            rawMove = new Vector2(
                Input.GetAxisRaw("Move Horizontal"),
                Input.GetAxisRaw("Move Vertical")
            );
        }

        // A squared magnitude over 0.04 means a stick deflection over 0.2.
        bool joystickMoving = rawMove.sqrMagnitude > 0.04f;
        Vector3 direction = Vector3.zero;

        // Each key adds ±1 to one axis, so opposite keys cancel. W with S gives z = 0, and W with
        // D gives the unnormalized vector (1, 0, 1).
        if (GetKey(MoveForward))
        {
            direction.z++;
        }

        if (GetKey(MoveBack))
        {
            direction.z--;
        }

        if (GetKey(MoveRight))
        {
            direction.x++;
        }

        if (GetKey(MoveLeft))
        {
            direction.x--;
        }

        // Stick movement replaces both keyboard axes completely, not only the axis the stick moves
        // on.
        if (joystickMoving)
        {
            direction.x = rawMove.x;
            direction.z = rawMove.y;
        }

        // Drive keyboard and controller stick input through the smooth
        // steering component so both share one path.
        var steering = Player.instance.GetComponent<SmoothWASDSteering>();
        // The steering component is added on first use if the player does not have one yet.
        if (steering == null)
        {
            steering = Player.instance.gameObject.AddComponent<SmoothWASDSteering>();
        }
        steering.DriveFromAxis(direction, stop);
    }
    
    /// <summary>
    /// The options toggle is checked before the dialogue, controller and text-input gates, so it
    /// runs in those states too. Those gates then return early with only camera input, or with none
    /// at all.
    /// </summary>
    void Update()
    {
        if (SaveHandler.instance.loaded == false)
            return;

        if (UI_DevConsole.instance.active == true)
            return;

        if (CinematicMaster3000.instance.CinematicActive() == true)
            return;

        // This runs before the Escape block further down. When one Escape press closes a window
        // there, the window was still active here, so the options window does not open in that
        // same frame.
        if (GetKeyDown(WindowOptions))
        {
            if (UI_Bank.instance.active == false &&
                UI_Shop.instance.active == false &&
                UI_BottomRightTab_Quests.instance.journalActive == false &&
                UI_Skills.instance.journalActive == false &&
                UI_Bestiary.instance.journalActive == false &&
                UI_Book.instance.active == false &&
                UI_WorldMap.instance.active == false &&
                UI_DeathInfo.instance.active == false &&
                UI_Achievements.instance.active == false &&
                UI_Crafting.instance.active == false &&
                UI_QuestComplete.instance.active == false &&
                UI_FeedbackPopup.instance.active == false
            )
            {
                if (Interactable_SalvagingWorkbench.instance == null || Interactable_SalvagingWorkbench.instance.uiActive == false)
                {
                    if (UI_Notifications.instance.amountSliderActive == false)
                    {
                        // If any raycast result has a LUI_ToggleWindow parent, the options window
                        // is not opened. The Escape block below toggles that window instead.
                        bool anyActive = false;
                        foreach (RaycastResult r in LUI_RayCaster.instance.RayCastAll())
                        {
                            if (r.gameObject.GetComponentInParent<LUI_ToggleWindow>() != null)
                            {
                                anyActive = true;
                            }
                        }

                        if (anyActive == false)
                        {
                            UI_Options.instance.ToggleWindow();
                        }
                    }
                }
            }
        }

        if (UI_Dialogue.instance != null && UI_Dialogue.instance.active)
        {
            CameraKeys();
            return; //Don't allow use of hotbar abilities while in dialog
        }

        if (UI_ActionBar.instance != null && UI_ActionBar.instance.ControllerRadialInputActive()) return;
        // When a bottom-right tab is open, the controller back button only closes the tabs. The
        // rest of Update is skipped, so the Escape block does not see that press.
        if (ControllerCloseBottomRightTab()) return;

        if (UI_CharacterCreation.instance.active == true)
        {
            CameraKeys();
            return;
        }

        // Stops all gameplay keys while any listed panel reports active text input, so typed
        // letters do not trigger bindings.
        if ((UI_Notepad.instance != null && UI_Notepad.instance.InputActive()) ||
            (UI_Bank.instance != null && UI_Bank.instance.InputActive()) ||
            (UI_Bestiary.instance != null && UI_Bestiary.instance.InputActive()) ||
            (UI_Options.instance != null && UI_Options.instance.InputActive()) ||
            (UI_Notifications.instance != null && UI_Notifications.instance.InputActive()) ||
            (UI_FeedbackPopup.instance != null && UI_FeedbackPopup.instance.InputActive()))
        {
            return;
        }

        AbilityKeys();
        TabKeys();
        CameraKeys();
        PlayerMovement();

        if (GetKeyDown(AddActionBarRow))
            UI_ActionBar.instance.AddRow();

        if (GetKeyDown(RemoveActionBarRow))
            UI_ActionBar.instance.RemoveRow();

        if (GetKeyDown(CycleActionBarUp))
            UI_ActionBar.instance.CycleVisibleRows(UI_ActionBar.RowCycleDirection.Down);

        if (GetKeyDown(CycleActionBarDown))
            UI_ActionBar.instance.CycleVisibleRows(UI_ActionBar.RowCycleDirection.Up);

        if (GetKeyDown(AllAchievements))
        {
            UI_Achievements.instance.ToggleWindow();
        }

        if (GetKeyDown(RespawnNearbyEnemies))
        {
            UI_RespawningNpcs.instance.RespawnKey();
        }

        if(GetKeyDown(OpenBags))
        {
            UI_BottomRightTabs.instance.CloseAllTabs();
            UI_BottomRightTabs.instance.OpenTab(1);
            UI_StorageBagHandler.instance.ToggleAllBags();
        }

        // Opens the bag only after quest 102 reports phase 999 and the follower id is 1080.
        // Otherwise a chat message explains what is missing. Tab 1 is opened before the bag.
        if (GetKeyDown(OpenHorsyBag))
        {
            if(QuestHandler.instance.getQuestPhase(102) == 999)
            {
                if(Player.instance.followers.followerId == 1080)
                {
                    UI_BottomRightTabs.instance.CloseAllTabs();
                    UI_BottomRightTabs.instance.OpenTab(1);
                    UI_StorageBagHandler.instance.OpenBag(9055);
                }
                else
                {
                    UI_Chatbox.instance.AddChatMessage("Horsy must be with you to do that.", UI_Chatbox.MessageType.gameplay);
                }
            }
            else
            {
                UI_Chatbox.instance.AddChatMessage("You must complete the quest 'Stable Foods' before you can do that.", UI_Chatbox.MessageType.gameplay);
            }
        }

        // Takes the nearest interactable and the nearest interactable NPC within 5 units. The
        // closer of the two wins, measured to the object's interact position and to the NPC's
        // transform. On a tie the NPC is used, because the comparison is strict. If neither
        // exists, the highlight timer is set to 0.25.
        if (GetKeyDown(InteractNearest) || ControllerInteractDown())
        {
            Interactable interactable = InteractableHandler.instance.GetNearest();

            NPC npc = null;
            float npcDistance = float.MaxValue;
            foreach (NPC candidate in NPCHandler.instance.GetNearbyNpcs(JalvetraRuntimeUtils.PlayerPosition(), 5f))
            {
                if (candidate == null || !candidate.interactable) continue;
                float distance = Vector3.Distance(JalvetraRuntimeUtils.PlayerPosition(), candidate.transform.position);
                if (distance < npcDistance)
                {
                    npcDistance = distance;
                    npc = candidate;
                }
            }

            if (interactable != null)
            {
                if (npc != null)
                {
                    float interactableDistance = Vector3.Distance(JalvetraRuntimeUtils.PlayerPosition(), interactable.GetInteractPosition(Player.instance.transform));
                    float npcDistanceToPlayer = Vector3.Distance(JalvetraRuntimeUtils.PlayerPosition(), npc.transform.position);

                    if (interactableDistance < npcDistanceToPlayer)
                    {
                        Player.instance.interact.StartInteractCommand(interactable);
                    }
                    else
                    {
                        Player.instance.interact.StartInteractCommand(npc);
                    }
                }
                else
                {
                    Player.instance.interact.StartInteractCommand(interactable);
                }
            }
            else if (npc != null)
            {
                Player.instance.interact.StartInteractCommand(npc);
            }
            else
            {
                UI_HighlightInteractables.instance.highlightTimer = 0.25f;
            }
        }

        if (GetKeyDown(LootNearest))
        {
            Interactable interactable = InteractableHandler.instance.GetNearestLoot();
            if (interactable != null)
            {
                Player.instance.interact.StartInteractCommand(interactable);
            }
            else
            {
                UI_HighlightInteractables.instance.highlightTimer = 0.25f;
            }
        }

        // Looks within 10 units and skips NPCs that cannot fight or have attacking disabled. The
        // nearest one left gets an attack command with overrideQueue set. If none is found, the
        // highlight timer is set instead.
        if (GetKeyDown(AttackNearest) || ControllerAttackNearestDown())
        {
            NPC npc = null;
            float npcDistance = float.MaxValue;
            foreach (NPC candidate in NPCHandler.instance.GetNearbyNpcs(JalvetraRuntimeUtils.PlayerPosition(), 10f))
            {
                if (candidate == null) continue;
                if (!candidate.canFight || candidate.disableAttackOption || candidate.noLeftClickAttack) continue;

                float distance = Vector3.Distance(JalvetraRuntimeUtils.PlayerPosition(), candidate.transform.position);
                if (distance < npcDistance)
                {
                    npcDistance = distance;
                    npc = candidate;
                }
            }

            if (npc != null)
            {
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Attack() { overrideQueue = true, target = npc });
            }
            else
            {
                UI_HighlightInteractables.instance.highlightTimer = 0.25f;
            }
        }

        if (GetKeyDown(WindowMap))
        {
            UI_Minimap.instance.Zoom();
        }

        if (GetKeyDown(WindowWorldMap))
        {
            UI_WorldMap.instance.Toggle();
        }

        // While the bank search holds a keyword, Escape only clears and unfocuses the search. A
        // further press then runs the close branch.
        if (GetKeyDown(Escape) || ControllerBackDown())
        {
            if (UI_Bank.instance.active == true && UI_Bank.instance.currentKeyword != "")
            {
                UI_Bank.instance.input_search.SetText("");
                UI_Bank.instance.input_search.UnFocus();
            }
            else
            {
                //Close various things
                if (UI_Bank.instance.active == true)
                    UI_Bank.instance.Deactivate();
                
                if (UI_Book.instance.active == true)
                    UI_Book.instance.Close();

                if (UI_Skills.instance.journalActive == true)
                    UI_Skills.instance.CloseJournal();

                if (UI_WorldMap.instance.active == true)
                    UI_WorldMap.instance.Deactivate();

                if (UI_Bestiary.instance.journalActive == true)
                    UI_Bestiary.instance.CloseJournal();

                if (UI_BottomRightTab_Quests.instance.journalActive == true)
                    UI_BottomRightTab_Quests.instance.CloseJournal();


                if (UI_Shop.instance.active == true)
                    UI_Shop.instance.Close();

                if (UI_Achievements.instance.active == true)
                    UI_Achievements.instance.ToggleWindow();

                if (UI_Crafting.instance.active == true)
                    UI_Crafting.instance.Close();

                if (UI_QuestComplete.instance.active == true)
                    UI_QuestComplete.instance.Close();

                if (UI_FeedbackPopup.instance.active == true)
                    UI_FeedbackPopup.instance.Deactivate();

                if (UI_DeathInfo.instance.active == true)
                    UI_DeathInfo.instance.Deactivate();

                if (UI_Notifications.instance.amountSliderActive == true)
                    UI_Notifications.instance.HideAmountSlider();

                if (Interactable_SalvagingWorkbench.instance != null && Interactable_SalvagingWorkbench.instance.uiActive == true)
                    Interactable_SalvagingWorkbench.instance.DeactivateUI();

                bool anyActive = false;
                // A window hit by several raycast results is toggled once, because only its first
                // Add into the set succeeds.
                HashSet<object> toggledWindows = new HashSet<object>();
                foreach (RaycastResult r in LUI_RayCaster.instance.RayCastAll())
                {
                    if (r.gameObject.GetComponentInParent<LUI_ToggleWindow>() != null)
                    {
                        anyActive = true;
                        if (toggledWindows.Add(r.gameObject.GetComponentInParent<LUI_ToggleWindow>().dragWindow))
                            r.gameObject.GetComponentInParent<LUI_ToggleWindow>().dragWindow.ToggleWindow();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches each saved key name against every KeyCode name, then applies it to every binding of
    /// that name. Saved entries with unknown names or key codes are ignored, and bindings missing
    /// from the save take their default code. Note the JSON stores key names as strings, not enum
    /// numbers.
    /// </summary>
    void LoadInputs()
    {
        // The JSON holds the key names as text, as written by SaveInputs or SetDefaultInputs.
        savedInput = JsonUtility.FromJson<SavedInputPacket>(PlayerPrefs.GetString("Inputs"));

        KeyCode[] vKeys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

        // Defaults come first and saved entries after, so a saved code overwrites the default for
        // the same name. If a name appears twice in the save, its last entry wins.
        List<SavedKey> keysToApply = new List<SavedKey>(defaultKeys);
        keysToApply.AddRange(savedInput.savedKeys);
        foreach (SavedKey savedKey in keysToApply)
        {
            for (int i = 0; i < vKeys.Length; i++)
            {
                if (savedKey.keycode == vKeys[i].ToString())
                {
                    foreach (InputKey key in inputKeys)
                    {
                        if (key.key == savedKey.key)
                        {
                            key.keyCode = vKeys[i];
                        }
                    }
                    
                }
            }
        }
        // The hotbar labels are refreshed with the newly applied codes.
        NotifyKeybindsChanged();
    }

    /// <summary>
    /// Example: KeyCode.Alpha3 gives "3". KeyCode.Keypad3 and KeyCode.F are returned unchanged, as
    /// "Keypad3" and "F".
    /// </summary>
    public static string GetKeyCodeName(KeyCode keyCode)
    {
        // Number key enum names carry an "Alpha" prefix ("Alpha1");
        // strip it so keybind UI and hotbar key text show "1".
        if (keyCode.ToString().StartsWith("Alpha"))
        {
            return keyCode.ToString().Remove(0, 5);
        }
        return keyCode.ToString();
    }

    /// <summary>
    /// Called after every load and save. Nothing happens when there is no action bar instance.
    /// </summary>
    public void NotifyKeybindsChanged()
    {
        if (UI_ActionBar.instance != null)
        {
            UI_ActionBar.instance.RefreshHotbarKeyTexts();
        }
    }

    /// <summary>
    /// Returns true, which consumes the frame's tab handling, whenever a D-pad press starts. With
    /// no tab open, any direction opens tab 1. Otherwise it moves to the grid neighbour, and a move
    /// off the grid leaves the current tab open.
    /// </summary>
    bool ControllerBottomRightTabNavigation() {
        if (UI_BottomRightTabs.instance == null) return false;

        Vector2 direction;
        if (!ControllerDPadDown(out direction)) return false;

        if (UI_BottomRightTabs.instance.currentTab <= 0)
        {
            UI_BottomRightTabs.instance.OpenTab(1);
            return true;
        }

        int targetTab = GetBottomRightTabInDirection(UI_BottomRightTabs.instance.currentTab, direction);
        if (targetTab != UI_BottomRightTabs.instance.currentTab)
        {
            UI_BottomRightTabs.instance.OpenTab(targetTab);
        }

        return true;
    }

    /// <summary>
    /// Returns true only on the frame the back button goes down while some tab is open.
    /// </summary>
    bool ControllerCloseBottomRightTab() {
        if (!ControllerBackDown() || UI_BottomRightTabs.instance == null || UI_BottomRightTabs.instance.currentTab <= 0) return false;

        UI_BottomRightTabs.instance.CloseAllTabs();
        return true;
    }

    /// <summary>
    /// Fires only on the frame an axis crosses the 0.5 dead zone from below. For example,
    /// horizontal 0 then 1 gives right once, and a held 1 gives nothing after that. Horizontal is
    /// checked first, so pressing both at once reports only the horizontal direction. The previous
    /// values are updated on every call, but only when TabKeys calls this method.
    /// </summary>
    bool ControllerDPadDown(out Vector2 direction) {
        float horizontal = Input.GetAxisRaw("XRI_DPad_Horizontal");
        float vertical = Input.GetAxisRaw("XRI_DPad_Vertical");
        direction = Vector2.zero;

        if (Mathf.Abs(horizontal) >= ControllerDPadDeadZone && Mathf.Abs(previousControllerDPadHorizontal) < ControllerDPadDeadZone)
        {
            direction = horizontal > 0f ? Vector2.right : Vector2.left;
        }
        else if (Mathf.Abs(vertical) >= ControllerDPadDeadZone && Mathf.Abs(previousControllerDPadVertical) < ControllerDPadDeadZone)
        {
            direction = vertical > 0f ? Vector2.up : Vector2.down;
        }

        previousControllerDPadHorizontal = horizontal;
        previousControllerDPadVertical = vertical;
        return direction != Vector2.zero;
    }

    /// <summary>
    /// Treats the tab order as a grid two columns wide. Up selects column 1, down selects column 0,
    /// left moves one row further, and right moves one row back. Example: tab 3 is index 2, row 1,
    /// column 0. Left gives row 2, index 4, which is tab 5. Right from tab 1 gives index −2, which
    /// is out of range, so tab 1 stays.
    /// </summary>
    int GetBottomRightTabInDirection(int currentTab, Vector2 direction) {
        int currentIndex = GetBottomRightTabNavigationIndex(currentTab);
        // A tab not in the order, such as 12, sends navigation back to tab 1.
        if (currentIndex < 0) return 1;

        int column = currentIndex % 2;
        int row = currentIndex / 2;

        if (direction.y > 0.5f)
        {
            column = 1;
        }
        else if (direction.y < -0.5f)
        {
            column = 0;
        }
        else if (direction.x < -0.5f)
        {
            row += 1;
        }
        else if (direction.x > 0.5f)
        {
            row -= 1;
        }

        int targetIndex = row * 2 + column;
        int[] order = GetBottomRightTabNavigationOrder();
        if (targetIndex < 0 || targetIndex >= order.Length) return currentTab;

        return order[targetIndex];
    }

    int GetBottomRightTabNavigationIndex(int tab) {
        int[] order = GetBottomRightTabNavigationOrder();
        for (int i = 0; i < order.Length; i++)
        {
            if (order[i] == tab) return i;
        }

        return -1;
    }

    /// <summary>
    /// Returns a new array on every call. It is read row by row, two entries per row, so the
    /// position of each number sets its grid place for controller navigation.
    /// </summary>
    int[] GetBottomRightTabNavigationOrder() {
        return new int[] {
            1,   // Top-left: Inventory
            2,   // Top-right: Equipment
            3,   // Second row left: Skills
            4,   // Second row right: Spells
            5,   // Third row left: Quests
            6,   // Third row right: Abilities
            7,   // Fourth row left: Bestiary
            8,   // Fourth row right: Notepad
            9,   // Fifth row left: Traits
            10,  // Fifth row right
            11,  // Sixth row left: Achievements
            13   // Sixth row right
        };
    }

    /// <summary>
    /// Controller interact. It is read straight from the joystick button and cannot be remapped
    /// through inputKeys.
    /// </summary>
    bool ControllerInteractDown() {
        return Input.GetKeyDown(KeyCode.JoystickButton2);
    }

    bool ControllerBackDown() {
        return Input.GetKeyDown(KeyCode.JoystickButton3);
    }

    bool ControllerAttackNearestDown() {
        return Input.GetKeyDown(KeyCode.JoystickButton7);
    }
}
