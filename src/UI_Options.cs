/*
 * Builds and runs the options window on the LUI toolkit: a column of page buttons on the left, a
 * scrolling right pane rebuilt for the selected page, and a bottom bar with Apply, Reset and
 * Return. SetupWindow creates the frame and opens the remembered page; CreateContent then fills
 * the right pane from the values held by VideoOptions, AudioOptions, GameplayOptions,
 * OnlineOptions and KeyboardInputs, keeping each created control in a field. ApplySettings reads
 * those same fields back through each options object's SetOptionsFromUI before calling
 * ApplyOptions, so it only works for the page currently built. While the window is open, Update
 * relabels that page's sliders every frame and polls the Photon client state. The bug-report page
 * gathers game state and starts uploads tied together by one new GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LUI;
using Steamworks;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Networking;
using Assets.Scripts;

/// <summary>
/// Used as a single instance reached through the static instance field; other code calls
/// ToggleWindow, InputActive and ChangedKeybind on it.
/// </summary>
public class UI_Options : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. The lambdas on the survey button and in ClearKeybind also go through this
    /// field rather than this.
    /// </summary>
    public static UI_Options instance;

    /// <summary>
    /// The right pane's content transform hosts container_content, and every page builder resets
    /// its content height to fit what it added.
    /// </summary>
    LUI_ScrollView scrollView_RightTab;
    LUI_ScrollView scrollView_LeftTab;
    /// <summary>
    /// Root of the current page's controls. Each CreateContent call destroys it and makes a new
    /// one, so pages never pile up on top of each other.
    /// </summary>
    LUIRect container_content;

    /// <summary>
    /// Flipped by ToggleWindow. Update returns at once while it is false, so no page controls are
    /// read when the window is closed.
    /// </summary>
    public bool active;
    public LUIRect container;
    LUI_Text text_title;

    LUI_Image image_windowbackground;
    LUIRect container_optionButtons;

    /// <summary>
    /// Page id set by SelectMenu. It is not reset when the window closes, so reopening shows the
    /// same page; it starts at 0, which is Menu_Video.
    /// </summary>
    int selectedMenu;
    /// <summary>
    /// These ids are not indexes into buttons. CreateContent maps them by hand: for example,
    /// Menu_Gameplay (4) highlights buttons[2] and Menu_BugReport (5) highlights buttons[4].
    /// </summary>
    public const int Menu_Video = 0;
    public const int Menu_Audio = 1;
    public const int Menu_QuitGame = 2;
    public const int Menu_Keybinds = 3;
    public const int Menu_Gameplay = 4;
    public const int Menu_BugReport = 5;
    public const int Menu_Online = 6;
    public const int Menu_Accessibility = 7;
    public const int Menu_Experimental = 8;
    /// <summary>
    /// Highlight overlay placed on the active page button. It is destroyed and added again on every
    /// CreateContent call.
    /// </summary>
    LUI_Image image_buttonHighlight;

    /// <summary>
    /// Page buttons in the order AddButtons creates them. CreateContent picks the highlighted
    /// button by index into this list, so changing that order changes which button lights up.
    /// </summary>
    List<LUI_Button> buttons = new List<LUI_Button>();

    // OnlineOptions
    public LUI_InputField online_inputField_onlineName, online_inputField_shardName;
    /// <summary>
    /// Ranges from 0 to 2. Update truncates the value and shows 0, 1 and 2 as Off, Towns and
    /// Always.
    /// </summary>
    public LUI_Slider online_slider_enableOnline;
    public LUI_Text online_text_connectionStatus;
    public LUI_Image online_image_connectionStatus;

    // AccessibilityOptions
    public LUI_ToggleButton accessibility_toggle_dialogueTTS;
    public string accessibility_TTSVoice;

    // bugReportOptions

    LUI_InputField bugReport_messageInputField;
    /// <summary>
    /// Bug-report input fields. SendBugReport trims the name to 30 characters and the contact to
    /// 60, and stores both in PlayerPrefs so the next form can be prefilled.
    /// </summary>
    LUI_InputField bugReport_emailInputField;
    LUI_InputField bugReport_nameInputField;

    // keybindOptions
    public LUIRect keybinds_pressKeyBox;
    /// <summary>
    /// Text inside keybinds_pressKeyBox. StartChangingKeybind fills it with the name of the key
    /// being remapped.
    /// </summary>
    public LUI_Text keybinds_pressKeyBoxText;

    // audio options
    public LUI_Slider audio_slider_master;
    public LUI_Slider audio_slider_sounds;
    public LUI_Slider audio_slider_music;
    public LUI_Slider audio_slider_ambience;
    public LUI_ToggleButton audio_toggle_muteall;
    public LUI_ToggleButton audio_toggle_chatMessageNotifications;

    
    // gameplay options
    public LUI_Slider gameplay_slider_replyTimer;
    public LUI_Slider gameplay_slider_cameraRotationSpeed;
    public LUI_ToggleButton gameplay_toggle_showPlayerInDialogue;
    public LUI_ToggleButton gameplay_toggle_autoretaliate;
    public LUI_ToggleButton gameplay_toggle_showselectedabilities;
    public LUI_ToggleButton gameplay_toggle_showXpTrackers;
    public LUI_ToggleButton gameplay_toggle_showPathMarkers;
    public LUI_ToggleButton gameplay_toggle_autoSave;
    public LUI_ToggleButton gameplay_toggle_showTimeStampsInChat;
    public LUI_ToggleButton gameplay_toggle_showClosestWaypointMarker;
    public LUI_ToggleButton gameplay_toggle_showDamageNumbers;
    public LUI_ToggleButton gameplay_toggle_lockMinimapNorth;


    // video options

    public LUI_ToggleButton video_toggle_uiScaleMode;
    public LUI_ToggleButton video_toggle_fullScreen;
	public LUI_ToggleButton video_toggle_disableLootParticles;
    public LUI_Slider video_slider_terrainDetailDistance;
    public LUI_Slider video_slider_terrainDetailDensity;
    public LUI_Slider video_slider_shadowDistance;
    public LUI_Slider video_slider_viewDistance;
    public LUI_Slider video_slider_cameraHeight;
    public LUI_Slider video_slider_fov;
    public LUI_Slider video_slider_brightness;
    public LUI_Slider video_slider_lodBias;
    public LUI_Slider video_slider_targetframerate;
    public LUI_Slider video_slider_dynamicResolutionScale;
    public LUI_Slider video_slider_pfinderQuality;
    public LUI_Slider video_slider_npcLoadLimit;
    public LUI_Slider video_slider_npcWanderingFrequency;
    public LUI_ToggleButton video_toggle_vsync;
    public LUI_ToggleButton video_toggle_characterFade;
    public LUI_ToggleButton video_toggle_disableBackgroundNpcs;
    public LUI_Text video_text_screenResolution;
    public LUI_Slider video_slider_uiScaleFactor;
    /// <summary>
    /// Resolution picked in the fullscreen list by SetScreenResolution. It is kept on this
    /// component instead of being written into VideoOptions.options.
    /// </summary>
    public Vector2 video_screenResolution;
    public LUI_ToggleButton video_toggle_motionblur;
    public LUI_ToggleButton video_toggle_antialiasing;
    public LUI_ToggleButton video_toggle_ambientOcclusion;
    public LUI_ToggleButton video_toggle_disableCameraSway;
    public LUI_ToggleButton video_toggle_depthOfField;
    public LUI_ToggleButton video_toggle_bloom;
    public LUI_ToggleButton video_toggle_chromaticAberration;

    // bug report options

    LUI_ToggleButton toggle_bugReport_sendSave;
    /// <summary>
    /// Toggles for the bug-report attachments. The save toggle is switched on each time the page is
    /// built; the screenshot toggle is left as AddToggleButton creates it.
    /// </summary>
    LUI_ToggleButton toggle_bugReport_sendScreenshot;

    /// <summary>
    /// Publishes this component through the static field before any Start method runs.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Prepares the LUI core. The window itself is not built until ToggleWindow opens it.
    /// </summary>
    void Start()
    {
        LUI_Core.instance.Setup();
        video_screenResolution = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height); // setting this to what it was at the start of the session.
    }
    
    /// <summary>
    /// Rebuilds only the right pane for selectedMenu. SetupWindow must have run first, because
    /// CreateContent uses container_optionButtons and scrollView_RightTab.
    /// </summary>
    public void OnActivate()
    {
        CreateContent();
    }

    /// <summary>
    /// Overload with the object[] signature that LUI buttons take as callbacks; the close and
    /// Return buttons use it. The argument is ignored.
    /// </summary>
    public void ToggleWindow(object[] vars)
    {
        ToggleWindow();     
    }

    /// <summary>
    /// Opening builds the whole window and closing destroys it; nothing is hidden and reused. Every
    /// open therefore rebuilds all controls from the stored options.
    /// </summary>
    public void ToggleWindow()
    {
        active = !active;
        if (active)
        {
            SetupWindow();
        }
        else
        {
            // Closing the window while on the Keybinds page calls SaveInputs, the same call Apply
            // makes on that page.
            if(selectedMenu == Menu_Keybinds)
            {
                KeyboardInputs.instance.SaveInputs();
            }
            if(container != null)
            {
                container.Destroy();
            }
        }
    }

    /// <summary>
    /// Builds a centred 600 by 600 window: background, header, title, close button, both scroll
    /// views, the bottom bar and the page buttons. It then opens the page held in selectedMenu.
    /// </summary>
    public void SetupWindow()
    {
        LUI_Core.instance.Setup();
        // Destroys a window left from an earlier open, so calling this twice does not stack two
        // windows.
        if (container != null)
        {
            container.Destroy();
        }

        container = LUI_Core.instance.AddEmptyContainer("Options");

        container.SetAnchor(Position.center);
        container.SetPivot(Position.center);
        container.SetSize(new Vector2(600f, 600f));

        image_windowbackground = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, Vector2.zero, container.GetParentTransform());
        // Turning raycastTarget on lets the background image receive pointer events over the whole
        // window area.
        image_windowbackground.image.raycastTarget = true;
        image_windowbackground.SetImageAlpha(0.95f);
        image_windowbackground.SetStretch(0f, 1f, 0f, 1f);

        LUI_Image header = LUI_Core.instance.AddImage("UIGraphics/Header2", Position.topLeft, Position.topLeft, new Vector2(0, -3.5f), new Vector2(0, 80), image_windowbackground.GetParentTransform());
        header.SetHorizontalStretch(0f, 1f, 3f, 3f);

		// Title text. Each page builder replaces it with its own heading.
		text_title = LUI_Core.AddText(40, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(20, 0), new Vector2(1500, 85), header.GetParentTransform(), "Options");

        LUI_Core.instance.AddButton("Common/button_close", "", 12, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), ToggleWindow, null, container);
        
        // Local function that adds the page buttons 30 units apart in the left scroll view; it
        // must run only after scrollView_LeftTab exists. The index order is Video 0, Audio 1,
        // Gameplay 2, Keybinds 3, Bug report 4, Online 5, a scene-dependent button at 6, Exit at 7
        // and the optional survey at 8.
        void AddButtons()
        {
            int buttonCount = 0;
            // A fresh list on each build, so indexes from an earlier window are not kept.
            buttons = new List<LUI_Button>();

            // Each y offset is -5 - buttonCount * 30. For example, the fourth button (buttonCount
            // 3) starts at -95, before FillRectsVertically lays all the buttons out again.
            LUI_Button button = LUI_Core.instance.AddButton("invisible", "Graphics and\nperformance", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), SelectMenu, new object[] { Menu_Video },  scrollView_LeftTab.GetContentTransform());
            buttonCount++;
            buttons.Add(button);

            button = LUI_Core.instance.AddButton("invisible", "Audio", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), SelectMenu, new object[] { Menu_Audio }, scrollView_LeftTab.GetContentTransform());
            buttonCount++;
            buttons.Add(button);

            button = LUI_Core.instance.AddButton("invisible", "Gameplay", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), SelectMenu, new object[] { Menu_Gameplay },  scrollView_LeftTab.GetContentTransform());
            buttonCount++;
            buttons.Add(button);

            button = LUI_Core.instance.AddButton("invisible", "Keybinds", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), SelectMenu, new object[] { Menu_Keybinds }, scrollView_LeftTab.GetContentTransform());
            buttonCount++;
            buttons.Add(button);

            button = LUI_Core.instance.AddButton("invisible", "Report a bug", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), SelectMenu, new object[] { Menu_BugReport }, scrollView_LeftTab.GetContentTransform());
            buttonCount++;
            buttons.Add(button);

            button = LUI_Core.instance.AddButton("invisible", "Online", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), SelectMenu, new object[] { Menu_Online }, scrollView_LeftTab.GetContentTransform());
            buttonCount++;
            buttons.Add(button);

            // In the MainMenu scene, slot 6 restores a save backup and closes the window; in any
            // other scene it pauses the game. Neither goes through SelectMenu, so neither becomes
            // a page.
            if (JalvetraRuntimeUtils.GetActiveScene().name == "MainMenu")
            {
                button = LUI_Core.instance.AddButton("invisible", "Restore save backup", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), (object[] x) => { UI_MainMenu.instance.RestoreSaveBackupButton(); ToggleWindow(); }, new object[] { }, scrollView_LeftTab.GetContentTransform());
                buttonCount++;
                buttons.Add(button);
            }
            else
            {
                button = LUI_Core.instance.AddButton("invisible", "Pause game", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), x => PauseGame(), new object[0], scrollView_LeftTab.GetContentTransform());
                buttonCount++;
                buttons.Add(button);
            }

            button = LUI_Core.instance.AddButton("invisible", "Exit", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), SelectMenu, new object[] { Menu_QuitGame }, scrollView_LeftTab.GetContentTransform());
            buttonCount++;
            buttons.Add(button);

            // Added only when that UI exists and its DoWeWannaShowIt returns true. The button
            // closes this window before opening the survey.
            if (UI_PlayerFeedbackInfo.instance != null && UI_PlayerFeedbackInfo.instance.DoWeWannaShowIt())
            {
                button = LUI_Core.instance.AddButton("invisible", "Feedback survey", Position.topLeft, Position.topLeft, new Vector2(3, -5 - buttonCount * 30), new Vector2(145, 30), x => { instance.ToggleWindow(null); UI_PlayerFeedbackInfo.instance.Activate(); }, new object[0], scrollView_LeftTab.GetContentTransform());
                buttonCount++;
                buttons.Add(button);
            }
        }

        // Both scroll views are created here, before AddButtons runs, because the page buttons are
        // parented to the left view's content.
        scrollView_LeftTab = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(0, -90), new Vector2(170, 405), new Vector2(150, 400), image_windowbackground.GetParentTransform());
        scrollView_RightTab = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(420, 360), new Vector2(400, 1000), image_windowbackground.GetParentTransform());
        // The stretch with fixed insets makes the right pane follow the window's size instead of
        // the 420 by 360 passed above.
        scrollView_RightTab.SetStretch(0, 1, 0, 1, 160, 15, 90, 40);
        container_optionButtons = LUI_Core.instance.AddContainer("OptionButtons", Position.bottomLeft, Position.bottomLeft, new Vector2(0, 8), new Vector2(0, 30), image_windowbackground);
        container_optionButtons.SetHorizontalStretch(0f, 1f, 8, 8);

        // Apply, Reset and Return, plus DataPath when the debug flag is set, are collected and
        // handed together to FillRectsHorizontally, which lays them out across the bar.
        List<object> buttonRects = new List<object>();
        buttonRects.Add(LUI_Core.instance.AddButton("DefaultUI/Button", "Apply", 12, Position.bottomLeft, Position.bottomLeft, new Vector2(295, 5), new Vector2(145, 30), ApplySettings, new object[] { }, container_optionButtons));
        buttonRects.Add(LUI_Core.instance.AddButton("DefaultUI/Button", "Reset", 12, Position.bottomLeft, Position.bottomLeft, new Vector2(150, 5), new Vector2(145, 30), Reset, new object[] { }, container_optionButtons));
        buttonRects.Add(LUI_Core.instance.AddButton("DefaultUI/Button", "Return", 12, Position.bottomLeft, Position.bottomLeft, new Vector2(5, 5), new Vector2(145, 30), ToggleWindow, new object[] { }, container_optionButtons));

        if (CBDebug.instance != null && CBDebug.instance.debug == true)
        {
            // Asks the OS to open Application.persistentDataPath, where Unity keeps per-user data.
            buttonRects.Add(LUI_Core.instance.AddButton("DefaultUI/Button", "DataPath", 12, Position.bottomLeft, Position.bottomLeft, new Vector2(5, 5), new Vector2(145, 30), x => { Application.OpenURL(Application.persistentDataPath); }, new object[] { }, container_optionButtons));
        }       

        LUI_Utilities.FillRectsHorizontally(buttonRects, container_optionButtons);

        // Runs after both scroll views exist. The left content height is then fixed at 400 units.
        AddButtons();
        scrollView_LeftTab.SetContentHeight(400);

        // Stretching container that fills the left content, so FillRectsVertically can share its
        // height among the page buttons.
        LUIRect buttonContainer = LUI_Core.instance.AddContainer("Buttons", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, scrollView_LeftTab.GetContentTransform());
        buttonContainer.SetHorizontalStretch(0f, 1f, 5f, 0);
        buttonContainer.SetVerticalStretch(0f, 1f);
        LUI_Utilities.FillRectsVertically(buttons, buttonContainer);

        // Caps each page button at 50 units tall. A button laid out 70 tall is cut to 50 and moved
        // down by (70 - 50) / 2 = 10, which keeps its centre where it was when its pivot is at the
        // top.
        foreach (LUI_Button button in buttons)
        {
            button.SetHighlightSprite("whiteHighlight");

            float height = button.GetSize().y;
            float maxHeight = 50;
            if (height > maxHeight)
            {
                button.SetSize(button.GetSize().x, maxHeight);
                button.SetPosition(new Vector2(button.GetPosition().x, button.GetPosition().y - (0.5f) * (height - maxHeight)));
            }
        }

        // Reopens the last chosen page. On the first open this is Video, because selectedMenu
        // starts at 0.
        SelectMenu(new object[] { selectedMenu });
    }

    /// <summary>
    /// Closes the options window and hands over to the pause screen through UI_PauseGame.
    /// </summary>
    private void PauseGame()
    {
        ToggleWindow();
        if (container != null)
        {
            container.Destroy();
        }
        UI_PauseGame.instance.PauseGame();
    }

    /// <summary>
    /// Callback for the page buttons. vars[0] holds the boxed page id from the button's argument
    /// array, and the unboxing cast needs exactly an int.
    /// </summary>
    public void SelectMenu(object[] vars)
    {
        selectedMenu = (int)vars[0];
        CreateContent();
    }

    /// <summary>
    /// Clears the old page and its highlight, shows the bottom bar, runs one page builder and
    /// highlights that page's button. A selectedMenu with no branch below, such as
    /// Menu_Accessibility, leaves an empty pane with no highlight.
    /// </summary>
    void CreateContent(object[] vars = null)
    {
        if (image_buttonHighlight != null)
        {
            image_buttonHighlight.Destroy();
        }
        object activeButton = null;

        // Shown on every rebuild, because the bug-report page hides it and the next page has to
        // bring it back.
        container_optionButtons.SetActive(true);

        if (container_content != null)
        {
            container_content.Destroy();
        }

        // Every page builder attaches its controls to this container or to its parent transform.
        container_content = LUI_Core.instance.AddEmptyContainer("Content container", scrollView_RightTab.GetContentTransform());

        if (selectedMenu == Menu_Video)
        {
            CreateVideoSettings();
            activeButton = buttons[0];
        }
        else if (selectedMenu == Menu_Audio)
        {
            CreateAudioSettings();
            activeButton = buttons[1];
        }
        else if (selectedMenu == Menu_Keybinds)
        {
            CreateKeybindsSettings();
            activeButton = buttons[3];
        }
        else if (selectedMenu == Menu_Gameplay)
        {
            CreateGameplaySettings();
            activeButton = buttons[2];
        }
        else if (selectedMenu == Menu_BugReport)
        {
            CreateBugReportMenu();
            activeButton = buttons[4];
            // The bug-report page has its own Send button, so Apply, Reset and Return are hidden
            // while it is shown.
            container_optionButtons.SetActive(false);
        }
        else if (selectedMenu == Menu_Online)
        {
            CreateOnlineMenu();
            activeButton = buttons[5];
        }
        else if (selectedMenu == Menu_Experimental)
        {
            CreateExperimentalMenu();
            activeButton = buttons[6];
        }
        else if (selectedMenu == Menu_QuitGame)
        {
            activeButton = buttons[7];
            CreateExitMenu();
        }

        // The highlight becomes a child of the page button and is stretched over the whole of it.
        if (activeButton != null)
        {
            image_buttonHighlight = LUI_Core.instance.AddImage("Options/buttonHighlight", Position.center, Position.center, Vector2.zero, Vector2.zero, activeButton);
            image_buttonHighlight.SetStretch(0f, 1f, 0f, 1f);
        }
    }

    /// <summary>
    /// Saves, unloads every loaded scene and destroys the remaining GameObjects, except those
    /// flagged DontUnloadUnusedAsset and those named PhotonMono or SteamManager. It then loads the
    /// MainMenu scene.
    /// </summary>
    void ExitToMainMenu(object[] vars)
    {
        // Saving happens before the teardown, while the game objects still exist.
        SaveHandler.instance.OnApplicationQuit();
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.isLoaded == true)
            {
                SceneManager.UnloadSceneAsync(scene);
            }
        }
        GameObject[] gameObjects = FindObjectsOfType<GameObject>();
        foreach (GameObject gameObject in gameObjects)
        {
            if (gameObject != null && gameObject.hideFlags != HideFlags.DontUnloadUnusedAsset)
            {
                // Kept by exact object name, so renaming either object would get it destroyed
                // here.
                if(gameObject.name != "PhotonMono" && gameObject.name != "SteamManager")
                {
                    Destroy(gameObject);
                }
            }
        }
        SaveHandler.instance.OnApplicationQuit();
        // LoadScene in its default single mode replaces whatever scenes are still loaded.
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Application.Quit ends a built player; it has no effect while running inside the Unity
    /// editor.
    /// </summary>
    void ExitGame(object[] vars)
    {
        Application.Quit();
    }


    /// <summary>
    /// Restores defaults on the options object for the current page, then rebuilds the page so its
    /// controls show them. Pages without a branch here, such as Exit or Experimental, are only
    /// rebuilt.
    /// </summary>
    void Reset(object[] vars)
    {
        if (selectedMenu == Menu_Audio)
        {
            AudioOptions.instance.SetDefault();
        }
        else if (selectedMenu == Menu_Video)
        {
            VideoOptions.instance.SetDefault();
        }
        else if(selectedMenu == Menu_Gameplay)
        {
            GameplayOptions.instance.SetDefault();
        }
        else if (selectedMenu == Menu_Accessibility)
        {
            AccessibilityOptions.instance.SetDefault();
        }
        else if (selectedMenu == Menu_Online)
        {
            OnlineOptions.instance.SetDefault();
        }
        else if(selectedMenu == Menu_Keybinds)
        {
            // The keybind defaults are set on KeyboardInputs here. SaveInputs runs later, on Apply
            // or when the window closes on this page.
            KeyboardInputs.instance.SetDefaultInputs();
        }

        CreateContent();
    }

    /// <summary>
    /// Copies the visible page's controls into its options object with SetOptionsFromUI, then calls
    /// ApplyOptions. Both steps read this class's control fields, which only exist for the page
    /// that is built. The "Options saved!" notice is shown whichever page is open, even one with no
    /// branch.
    /// </summary>
    void ApplySettings(object[] vars)
    {
        if (selectedMenu == Menu_Video)
        {
            VideoOptions.instance.SetOptionsFromUI();
            VideoOptions.instance.ApplyOptions();

            // After the video options are applied, the raycaster grid is told to rebuild its map,
            // if that grid exists.
            if (FenreTo.RayCasterGrid.instance != null)
            {
                FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            }
        }
        else if (selectedMenu == Menu_Audio)
        {
            AudioOptions.instance.SetOptionsFromUI();
            AudioOptions.instance.ApplyOptions();
        }
        else if (selectedMenu == Menu_Gameplay)
        {
            GameplayOptions.instance.SetOptionsFromUI();
            GameplayOptions.instance.ApplyOptions();
        }
        else if(selectedMenu == Menu_Keybinds)
        {
            KeyboardInputs.instance.SaveInputs();
        }
        else if(selectedMenu == Menu_Accessibility)
        {
            AccessibilityOptions.instance.SetOptionsFromUI();
            AccessibilityOptions.instance.ApplyOptions();
        }
        else if(selectedMenu == Menu_Experimental)
        {
            ExperimentalOptions.instance.SetOptionsFromUI();
            ExperimentalOptions.instance.ApplyOptions();
        }
        else if (selectedMenu == Menu_Online)
        {
            OnlineOptions.instance.SetOptionsFromUI();
            OnlineOptions.instance.ApplyOptions();
        }

        UI_Notifications.instance.ShowNotification("Options saved!");
    }

    /// <summary>
    /// Reconnect button. Stores the typed server name on NetworkHandler when it exists, then
    /// disconnects from Photon; no connect call is made here.
    /// </summary>
    void Reconnect(object[] vars = null)
    {
        if (NetworkHandler.instance != null) NetworkHandler.instance.selectedShardName = online_inputField_shardName.GetText();
        Photon.Pun.PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Sets only the title and the pane height; it adds no controls.
    /// </summary>
    void CreateAccessibilityMenu()
    {
        text_title.SetText("Accessibility");

        scrollView_RightTab.SetContentHeight(360);
    }

    /// <summary>
    /// Shows only a warning line at row 1 (y = -5 - 30 = -35). The row counter moves on, but no
    /// controls follow.
    /// </summary>
    void CreateExperimentalMenu()
    {
        text_title.SetText("Experimental");

        int row = 1;

        LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(380, 30), container_content.GetParentTransform(), "<color=orange>Warning! Experimental features are not fully developed, they might cause unstability and unintended behavior.</color>");
        row += 3;

        row += 6;
        scrollView_RightTab.SetContentHeight(360);
    }

    void SetTTSVoice(object[] vars)
    {
    }

    /// <summary>
    /// Builds the online page: an explanation text, the online-mode slider, a connection status
    /// line with a coloured dot, and name and server fields with a Reconnect button. Update keeps
    /// the status line and the slider label current.
    /// </summary>
    void CreateOnlineMenu()
    {
        text_title.SetText("Online options");

        int row = 0;

        LUI_Core.AddText(16, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -15 - row * 30), new Vector2(420, 30), container_content.GetParentTransform(), "Although Cursebreaker is a singleplayer game, it provides an option for a social multiplayer; in other words, you will be able to see other adventurers online, but the interactions are limited to chatting and inspecting equipment only. It will not be possible to trade with them or otherwise engage in gameplay-related activities with them.");
        // The long explanation starts at y -15, and row jumps by 6 to leave 180 units for it.
        row += 6;
        // The info icon goes at -5 - row * 30 + 23 with row 6, i.e. y = -162, near the slider
        // created next on the same row.
        Utils.AddUIMouseHover("Automatically connect online to see other players. Stay online either always or only in towns.", LUI_Core.instance.AddImage("Info", Position.topLeft, Position.topLeft, new Vector2(30f, -5f - row * 30 + 15f + 8f), new Vector2(15f, 15f), container_content));
        online_slider_enableOnline = LUI_Core.instance.AddSlider("Enable online mode", 0f, 2f, Position.topLeft, Position.topLeft, new Vector2(5f, -5f - row * 30), container_content.GetParentTransform());
        // The slider starts at the stored enableOnline value; Apply reads it back through
        // OnlineOptions.SetOptionsFromUI.
        online_slider_enableOnline.SetValue(OnlineOptions.instance.options.enableOnline);
        row++;
        online_image_connectionStatus = LUI_Core.instance.AddImage("Options/connectionStatus", Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(25, 25), container_content);

        // Initial status text. Update overwrites it every frame with a friendlier name.
        online_text_connectionStatus = LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(35, -5 - row * 30), new Vector2(500, 30), container_content.GetParentTransform(), "Connection status: " + Photon.Pun.PhotonNetwork.NetworkClientState.ToString());

        row++;

        // The server field starts with the current Photon room name when in a room, otherwise with
        // "1".
        string serverName = Photon.Pun.PhotonNetwork.InRoom ? Photon.Pun.PhotonNetwork.CurrentRoom.Name : "1";

        row++;
        LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 30), container_content.GetParentTransform(), "Display name");
        row++;

        online_inputField_onlineName = LUI_Core.instance.AddInputField(Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(180, 35), container_content, TextAnchor.UpperLeft);
        online_inputField_onlineName.SetText(OnlineOptions.instance.options.onlineName);

        row++;
        row++;

        LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 30), container_content.GetParentTransform(), "Server");
        row++;


        online_inputField_shardName = LUI_Core.instance.AddInputField(Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(180, 35), container_content, TextAnchor.UpperLeft);
        online_inputField_shardName.SetText(serverName);

        // Reconnect sits 190 units right of the server field and 3 units lower, on the same row.
        LUI_Core.instance.AddButton("Reconnect", Position.topLeft, Position.topLeft, new Vector2(5 + 190, -5 - row * 30 - 3), new Vector2(100, 30), Reconnect, null, container_content);

        row++;

        row++;
        row = 0;

        row++;

        row++;

        scrollView_RightTab.SetContentHeight(360);
    }

    /// <summary>
    /// Exit page: reports how long ago the last autosave was and offers a return to the main menu
    /// or a full quit.
    /// </summary>
    void CreateExitMenu()
    {
        text_title.SetText("Exit");

        int row = 0;
        int save = SaveHandler.instance.secondsSinceLastSave;
        // Wording taken from secondsSinceLastSave: 0 gives "less than a second", 1 gives "1
        // second", 42 gives "42 seconds".
        string secondsSinceSave = save == 1 ? "1 second" : save == 0 ? "less than a second" : save + " seconds";

        LUI_Core.AddText(18, TextAnchor.MiddleCenter, Position.center, Position.center, new Vector2(0, 75), new Vector2(300, 60), container_content.GetParentTransform(), "Are you sure you want to exit the game? Your progress is automatically saved when you exit. The last autosave was " + secondsSinceSave + " ago.");

        row++;
        row++;

        // Both exit buttons are placed by the centre of the pane, not by the row counter.
        LUI_Core.instance.AddButton("Exit to main menu", Position.center, Position.center, new Vector2(0, -35), new Vector2(150, 30), ExitToMainMenu, null, container_content);
        LUI_Core.instance.AddButton("Exit game", Position.center, Position.center, new Vector2(0, -70), new Vector2(150, 30), ExitGame, null, container_content);

        scrollView_RightTab.SetContentHeight(360);
    }

    /// <summary>
    /// Bug-report form: message field, optional name and contact fields prefilled from PlayerPrefs,
    /// two attachment toggles with info icons, and a Send button anchored to the pane's bottom.
    /// </summary>
    void CreateBugReportMenu()
    {
        text_title.SetText("Report a bug or send feedback");

        LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(400, 30), container_content.GetParentTransform(), "<color=orange>Before reporting a bug\n• Disable any mods\n• Make sure the game is launched through Steam\n• Download the latest updates on Steam</color>");
        LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -420), new Vector2(400, 30), container_content.GetParentTransform(), "Please reach out to us on Discord if you need help!");
        LUI_Core.instance.AddButton("Join Discord", Position.topLeft, Position.topLeft, new Vector2(5, -445), new Vector2(130, 20), x => { Application.OpenURL("https://studio.example/discord"); }, null, container_content);

        bugReport_messageInputField = LUI_Core.instance.AddInputField(Position.topLeft, Position.topLeft, new Vector2(5, -90), new Vector2(370, 140), container_content, TextAnchor.UpperLeft);
        // Multi-line entry where Enter inserts a newline. The 600-character limit matches the cut
        // that SendBugReport applies.
        bugReport_messageInputField.inputField.lineType = InputField.LineType.MultiLineNewline;
        bugReport_messageInputField.inputField.characterLimit = 600;
        bugReport_messageInputField.SetText("Please describe the issue in as much detail as possible.");

        LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -245), new Vector2(200, 30), container_content.GetParentTransform(), "Name (Optional)");
        bugReport_nameInputField = LUI_Core.instance.AddInputField(Position.topLeft, Position.topLeft, new Vector2(5, -245 - 20), new Vector2(180, 35), container_content, TextAnchor.UpperLeft);
        // These keys are written by SendBugReport, so a returning reporter's name and contact
        // appear again.
        if (PlayerPrefs.HasKey("BugreportName"))
        {
            bugReport_nameInputField.SetText(PlayerPrefs.GetString("BugreportName"));
        }

        LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5 + 200, -245), new Vector2(200, 30), container_content.GetParentTransform(), "Email/Discord (Optional)");
        bugReport_emailInputField = LUI_Core.instance.AddInputField(Position.topLeft, Position.topLeft, new Vector2(5 + 200, -245 - 20), new Vector2(180, 35), container_content, TextAnchor.UpperLeft);
        if (PlayerPrefs.HasKey("BugreportEmail"))
        {
            bugReport_emailInputField.SetText(PlayerPrefs.GetString("BugreportEmail"));
        }

        // Both attachment toggles share the generic Toggle callback; SendBugReport reads their
        // isOn state.
        toggle_bugReport_sendSave = LUI_Core.instance.AddToggleButton("Send save file", Position.topLeft, Position.topLeft, new Vector2(5f, -305), container_content.GetParentTransform(), Toggle);
        toggle_bugReport_sendSave.ToggleOn();

        toggle_bugReport_sendScreenshot = LUI_Core.instance.AddToggleButton("Send screenshot", Position.topLeft, Position.topLeft, new Vector2(5f + 200, -305), container_content.GetParentTransform(), Toggle);

        Utils.AddUIMouseHover("Send a copy of your save file to the developers for debugging?\nThis can be helpful if you've encountered a game-breaking bug\nor a problem where the cause is unclear.", LUI_Core.instance.AddImage("Info", Position.topLeft, Position.topLeft, new Vector2(120f, -310), new Vector2(15, 15), container_content));
        Utils.AddUIMouseHover("Capture a screenshot of the game after sending this report\nand send it to the developers for debugging?", LUI_Core.instance.AddImage("Info", Position.topLeft, Position.topLeft, new Vector2(345f, -310), new Vector2(15, 15), container_content));

        // Send is anchored bottom-left, so it sits at the bottom of the pane rather than at a
        // fixed row.
        LUI_Core.instance.AddButton("Send", Position.bottomLeft, Position.bottomLeft, new Vector2(5, 5), new Vector2(380, 40), SendBugReport, null, container_content);

        scrollView_RightTab.SetContentHeight(410);
    }

    /// <summary>
    /// Returns true while any bug-report or online text field has keyboard focus, so other code can
    /// tell that typing is in progress. Fields from pages never built are null and are skipped.
    /// </summary>
    public bool InputActive()
    {
        if(bugReport_messageInputField != null && bugReport_messageInputField.IsFocused())
        {
            return true;
        }
        if (bugReport_emailInputField != null && bugReport_emailInputField.IsFocused())
        {
            return true;
        }
        if (bugReport_nameInputField != null && bugReport_nameInputField.IsFocused())
        {
            return true;
        }
        if (online_inputField_shardName != null && online_inputField_shardName.IsFocused())
        {
            return true;
        }
        if (online_inputField_onlineName != null && online_inputField_onlineName.IsFocused())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Closes the window, then builds a report keyed by a new GUID. It starts uploads for the save
    /// and the screenshot when their toggles are on, and for the logs; posts any matching automated
    /// replies to chat; and passes the summary and the message to NetworkRequester.
    /// </summary>
    void SendBugReport(object[] vars)
    {
        ToggleWindow();
        // The player id comes from the PlayerPrefs key CBUID; PlayerPrefs.GetString returns an
        // empty string when the key is missing.
        string playerId = PlayerPrefs.GetString("CBUID");
        string saveId = SaveHandler.instance.currentSave.uniqueSaveId;
        string message = bugReport_messageInputField.GetText();
        // Hard caps of 600 characters for the message, 30 for the name and 60 for the contact. For
        // example, a 75-character contact keeps its first 60.
        message = message.Length > 600 ? message.Substring(0, 600) : message;
        string name = bugReport_nameInputField.GetText();
        name = name.Length > 30 ? name.Substring(0, 30) : name;
        string email = bugReport_emailInputField.GetText();
        email = email.Length > 60 ? email.Substring(0, 60) : email;
        // The trimmed values are stored for prefilling the next form.
        PlayerPrefs.SetString("BugreportName", name);
        PlayerPrefs.SetString("BugreportEmail", email);

        string saveMessage = "";
        string logsMessage = "";

        // One GUID ties the report to the save, screenshot and log uploads. It is also registered
        // with NetworkHandler when that exists.
        string guid = System.Guid.NewGuid().ToString();

        if (NetworkHandler.instance != null)
        {
            NetworkHandler.instance.RegisterBugReportGuid(guid);
        }

        if (toggle_bugReport_sendSave.isOn)
        {
            // Coroutines are started on this MonoBehaviour, so they stop if this component is
            // disabled or destroyed.
            StartCoroutine(SendSaveToDevs.SendSave(guid, SaveHandler.instance.GetSaveJsonForBugReport(guid, SaveHandler.instance.currentSave)));
            saveMessage = "Save: https://studio.example/SendSave/" + guid + ".txt \n";
        }

        string screenMessage = "";
        if (toggle_bugReport_sendScreenshot.isOn)
        {
            screenMessage = "Screenshot: https://studio.example/SendScreenshot/uploads/" + guid + ".jpg\n";
            StartCoroutine(SendSaveToDevs.CaptureAndUploadScreenshot(guid));
        }

        // Diagnostics added to the logs: active NPCs as type(uniqueId), the ids the player can
        // see, and spawners that share an id or a type.
        string activeMessage = "Active:";
        foreach (NPC npc in NPCHandler.instance.activeNpcs)
        {
            activeMessage += (npc.npcTypeId.ToString() + "(" + npc.uniqueId.ToString() + "), ");
        }
        activeMessage += " VisibleIds: ";
        foreach (int visibleId in Player.instance.visibleNpcIds)
        {
            activeMessage += visibleId.ToString() + ",";
        }

        activeMessage += "Spawners (duplicates only): ";
        // Spawner ids that occur more than once; for example, ids 5, 5, 7 give {5}. The next line
        // does the same for typeId, and the loop lists every spawner whose id or type is in either
        // set.
        HashSet<int> duplicateIds = NPCHandler.instance.npcSpawners.GroupBy(n => n.uniqueId).Where(g => g.Count() > 1).SelectMany(n => n).Select(n=>n.uniqueId).ToHashSet();
        HashSet<int> duplicateTypes = NPCHandler.instance.npcSpawners.GroupBy(n => n.typeId).Where(g => g.Count() > 1).SelectMany(n => n).Select(n => n.typeId).ToHashSet();
        foreach (NPCHandler.NPCSpawner spawner in NPCHandler.instance.npcSpawners.Where(n=> duplicateIds.Contains(n.uniqueId) || duplicateTypes.Contains(n.typeId)))
        {
            activeMessage += (spawner.typeId.ToString() + "(" + spawner.uniqueId.ToString() + "), ");
        }

        // Loaded world scenes from OpenWorldLoader, written as (x,y) pairs.
        string scenesMessage = "Scenes:";
        foreach (Vector2 loadedScene in OpenWorldLoader.instance.loadedScenes)
        {
            scenesMessage += "(" + loadedScene.x + "," + loadedScene.y + "), ";
        }

        string options = "";
        // Only the video options go into the logs, serialized by JsonUtility.
        options = JsonUtility.ToJson(VideoOptions.instance.options);
        string logs = ErrorLogger.Instance.GetAllLoggedErrors();
        logs = logs + ("\n\n\n" + activeMessage);
        logs = logs + ("\n\n\n" + options);
        logs = logs + ("\n\n\n" + scenesMessage);

        // The three sections are always appended above, so logs is never empty here and the logs
        // upload always starts.
        if (logs != "")
        {
            StartCoroutine(SendSaveToDevs.SendLogs(guid, logs));
            logsMessage = "Logs: https://studio.example/SendLogs/" + guid + ".txt \n";
        }




        // The version string gets a " (DEMO)" suffix when GameHandler.demo is set.
        string version = GameHandler.GameVersion + (GameHandler.demo ? " (DEMO)" : "");
        // Cleared only after the message text was read above.
        bugReport_messageInputField.SetText("");

        // Summary sent with the message: GUID, version, name, contact, a tp3 line with the
        // player's position, local date and time, player, save and Steam ids, Photon state, room
        // and actor number, and the upload lines built above. The Steam id is read only when
        // SteamManager is initialized.
        string additionalInfo = "\nMessage: " + message +


            "\nGUID: " + guid +
            "\nVersion: " + version +
            "\nName: " + name +
            "\nEmail: " + email +
            "\ntp3 " + Player.instance.transform.position.x + " " + Player.instance.transform.position.y + " " + Player.instance.transform.position.z +
            "\nTime: " + DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString() + "" +
            "\nPlayerId: " + playerId +
            "\nSaveId: " + saveId +
            "\nSteamId: " + (SteamManager.Initialized ? Steamworks.SteamUser.GetSteamID().ToString() : "Not connected") +
            "\nConnection Status: " + Photon.Pun.PhotonNetwork.NetworkClientState.ToString() +
            ", InRoom: " + Photon.Pun.PhotonNetwork.InRoom.ToString() + (Photon.Pun.PhotonNetwork.InRoom ? (", Server: " + Photon.Pun.PhotonNetwork.CurrentRoom.Name) : "") +
            " ActorId: " + Photon.Pun.PhotonNetwork.LocalPlayer.ActorNumber +
            "\n" +
            saveMessage +
            screenMessage + 
            logsMessage;


        // Each entry pairs a keyword list with a reply. The lowercased message is checked against
        // each keyword; the first hit posts that reply to chat and stops checking that entry. One
        // entry replies at most once, while several entries can each reply. A keyword containing
        // capitals can never match.
        foreach (KeyValuePair<List<string>, string> kvp in NetworkHandler.instance.bugreportResponses)
        {
            foreach (string s in kvp.Key)
            {
                if (message.ToLower().Contains(s))
                {
                    UI_Chatbox.instance.AddChatMessage("<color=red>Automated response from the developers: " + kvp.Value + "</color>" , UI_Chatbox.MessageType.forceShow);
                    break;
                }
            }
        }

        // Sent right after the upload coroutines were started, without waiting for them to finish.
        NetworkRequester.instance.SendBugReport(additionalInfo, message);
    }

    /// <summary>
    /// Lists each remappable key as a row button showing its name and bound key, with an x button
    /// to clear it. It then builds the hidden key-capture overlay.
    /// </summary>
    void CreateKeybindsSettings()
    {
        int row = 0;

        text_title.SetText("Keybinds");

        LUI_Core.AddText(TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - 30 * row), new Vector2(200, 30), container_content.GetParentTransform(), "Click a key to change keybind");
        row += 2;

        foreach(KeyboardInputs.InputKey inputKey in KeyboardInputs.instance.inputKeys)
        {
            if(inputKey.canBeRemapped == true)
            {
                // Clicking a row starts capture for that key; the InputKey is passed through the
                // button's argument array.
                LUI_Button keyButton = LUI_Core.instance.AddButton(inputKey.key, Position.topLeft, Position.topLeft, new Vector2(-10, -5 - row * 30), new Vector2(375, 25), StartChangingKeybind, new object[] { inputKey }, container_content);
                keyButton.text.SetTextAnchor(TextAnchor.MiddleLeft);
                keyButton.text.SetPosition(15, 0f);
                // The bound key's display name comes from KeyboardInputs.GetKeyCodeName and is
                // right-aligned inside the row button.
                LUI_Core.AddText(TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-15, 0), new Vector2(175, 25), keyButton.GetParentTransform(), KeyboardInputs.GetKeyCodeName(inputKey.keyCode));
                LUI_Core.instance.AddButton("x", Position.topLeft, Position.topRight, new Vector2(5, 0), new Vector2(25, 25), ClearKeybind, new object[] { inputKey }, keyButton.GetParentTransform());
                row++;
            }
        }

        // Height is 30 per row plus 50. For example, 20 remappable keys end with row at 22 (the
        // header takes two rows), giving 22 * 30 + 50 = 710.
        scrollView_RightTab.SetContentHeight(row * 30 + 50);

        // Parented to the whole window container, not to the page, and created hidden.
        // StartChangingKeybind shows it and ChangedKeybind hides it.
        keybinds_pressKeyBox = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, new Vector2(0, 0), new Vector2(500, 350), container, true);
        keybinds_pressKeyBoxText = LUI_Core.AddText(18, TextAnchor.MiddleCenter, Position.center, Position.center, new Vector2(0, 0), new Vector2(500, 350), keybinds_pressKeyBox, "");
        keybinds_pressKeyBox.SetActive(false);
    }

    /// <summary>
    /// Called once a key has been set or cleared (ClearKeybind calls it here). Hides the overlay,
    /// notifies KeyboardInputs and rebuilds the page so the row shows the new key; the rebuild also
    /// recreates the overlay.
    /// </summary>
    public void ChangedKeybind(KeyboardInputs.InputKey changingKey, KeyCode kcode)
    {
        keybinds_pressKeyBox.SetActive(false);
        KeyboardInputs.instance.NotifyKeybindsChanged();
        CreateContent();

        if (UI_Chatbox.instance != null)
        {
            // The chat line is posted only when a chatbox exists, as a system message.
            UI_Chatbox.instance.AddChatMessage("Changed '" + changingKey.key + "' key to '" + kcode.ToString() + "'", UI_Chatbox.MessageType.system);
        }
    }

    /// <summary>
    /// Unbinds by setting KeyCode.None, then reports it like any other change, so the chat line
    /// reads None.
    /// </summary>
    void ClearKeybind(object[] vars){
        KeyboardInputs.InputKey inputKey = (KeyboardInputs.InputKey)vars[0];
        inputKey.keyCode = KeyCode.None;
        instance.ChangedKeybind(inputKey, KeyCode.None);
    }

    /// <summary>
    /// Shows the overlay and puts KeyboardInputs into capture mode for the clicked key, with
    /// changingInputsStartupTimer set to 0.1.
    /// </summary>
    void StartChangingKeybind(object[] vars)
    {
        keybinds_pressKeyBox.SetActive(true);
        KeyboardInputs.instance.changingInputs = true;
        KeyboardInputs.instance.changingInputsStartupTimer = 0.1f;
        KeyboardInputs.instance.changingKey = (KeyboardInputs.InputKey)vars[0];
        keybinds_pressKeyBoxText.SetText("Press any key to change keybind for '" + KeyboardInputs.instance.changingKey.key + "' or ESC to cancel");
    }

    /// <summary>
    /// Audio page: sounds, music and ambience sliders from 0 to 100 and two toggles, all loaded
    /// from AudioOptions.
    /// </summary>
    void CreateAudioSettings()
    {
      

        int row = 0;

        text_title.SetText("Audio options");

        // Starts at row 2, leaving the top 60 units empty.
        row += 2;

        audio_slider_sounds = LUI_Core.instance.AddSlider("Sounds", 0,100, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        audio_slider_sounds.SetValue(AudioOptions.instance.options.sfx);
        row += 2;

        audio_slider_music = LUI_Core.instance.AddSlider("Music", 0,100, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        audio_slider_music.SetValue(AudioOptions.instance.options.music);
        row += 2;

        audio_slider_ambience = LUI_Core.instance.AddSlider("Ambience", 0, 100, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        audio_slider_ambience.SetValue(AudioOptions.instance.options.ambience);
        row += 2;

        audio_toggle_muteall = LUI_Core.instance.AddToggleButton("Mute all", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        // Each toggle is flipped once, and only when the stored option is true; otherwise it stays
        // as AddToggleButton created it. The other pages follow the same rule.
        if (AudioOptions.instance.options.muteAll == true)
        {
            audio_toggle_muteall.Toggle(false);
        }
        row += 3;

        audio_toggle_chatMessageNotifications = LUI_Core.instance.AddToggleButton("Chatbox message notification sounds", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (AudioOptions.instance.options.chatMessageNotifications == true)
        {
            audio_toggle_chatMessageNotifications.Toggle(false);
        }
        row += 3;

        // The row ends at 14 here, giving a content height of 14 * 30 + 50 = 470.
        scrollView_RightTab.SetContentHeight(row * 30 + 50);
    }

    /// <summary>
    /// Gameplay page: six toggles and one slider, loaded from GameplayOptions. The rows end at 15,
    /// so the content height is 500.
    /// </summary>
    void CreateGameplaySettings()
    {
        int row = 0;

        text_title.SetText("Gameplay options");


        gameplay_toggle_showTimeStampsInChat = LUI_Core.instance.AddToggleButton("Show timestamps in chat", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (GameplayOptions.instance.options.showTimeStampsInChat == true)
        {
            gameplay_toggle_showTimeStampsInChat.Toggle(false);
        }
        row += 2;

        gameplay_toggle_autoretaliate = LUI_Core.instance.AddToggleButton("Auto retaliate", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (GameplayOptions.instance.options.autoRetaliate == true)
        {
            gameplay_toggle_autoretaliate.Toggle(false);
        }
        row += 2;

        gameplay_toggle_showselectedabilities = LUI_Core.instance.AddToggleButton("Show selected abilities", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (GameplayOptions.instance.options.showSelectedAbilities == true)
        {
            gameplay_toggle_showselectedabilities.Toggle(false);
        }
        row += 2;

        gameplay_toggle_lockMinimapNorth = LUI_Core.instance.AddToggleButton("Lock minimap north", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (GameplayOptions.instance.options.lockMinimapNorth == true)
        {
            gameplay_toggle_lockMinimapNorth.Toggle(false);
        }
        row += 2;

        gameplay_toggle_showXpTrackers = LUI_Core.instance.AddToggleButton("Show XP trackers", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (GameplayOptions.instance.options.showXpTrackers == true)
        {
            gameplay_toggle_showXpTrackers.Toggle(false);
        }
        row += 3;

        // Multiplier slider from 0.5 to 1.5. Update labels it with the format #.#, so 0.5 shows
        // ".5" and 1 shows "1".
        gameplay_slider_cameraRotationSpeed = LUI_Core.instance.AddSlider("Camera rotation speed", 0.5f, 1.5f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        gameplay_slider_cameraRotationSpeed.SetValue(GameplayOptions.instance.options.cameraRotationSpeedMultiplier);
        row += 2;


        // Labelled "Hide damage numbers" and loaded from hideDamageNumbers, although the field
        // name says show.
        gameplay_toggle_showDamageNumbers = LUI_Core.instance.AddToggleButton("Hide damage numbers", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (GameplayOptions.instance.options.hideDamageNumbers == true)
        {
            gameplay_toggle_showDamageNumbers.Toggle(false);
        }
        row += 2;

        scrollView_RightTab.SetContentHeight(row * 30 + 50);
    }

    /// <summary>
    /// Graphics page: four preset buttons, sliders, toggles, a resolution list and post-processing
    /// toggles, all loaded from VideoOptions.instance.options. The presets and the list only change
    /// these controls and video_screenResolution. Apart from the camera-height preview in Update,
    /// nothing reaches the game until Apply.
    /// </summary>
    void CreateVideoSettings()
    {
        text_title.SetText("Graphics and performance");

        int row = 0;

        LUI_Core.AddText(16, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(300, 30), container_content.GetParentTransform(), "Preset options");
        row++;

        // The preset buttons pass 1 to 4 to SetPresetGraphics.
        LUI_Core.instance.AddButton("Lowest", Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(80, 35), SetPresetGraphics, new object[] { 1 }, container_content.GetParentTransform());
        LUI_Core.instance.AddButton("Low", Position.topLeft, Position.topLeft, new Vector2(85, -5 - row * 30), new Vector2(80, 35), SetPresetGraphics, new object[] { 2 }, container_content.GetParentTransform());
        LUI_Core.instance.AddButton("Medium", Position.topLeft, Position.topLeft, new Vector2(165, -5 - row * 30), new Vector2(80, 35), SetPresetGraphics, new object[] { 3 }, container_content.GetParentTransform());
        LUI_Core.instance.AddButton("Max", Position.topLeft, Position.topLeft, new Vector2(245, -5 - row * 30), new Vector2(80, 35), SetPresetGraphics, new object[] { 4 }, container_content.GetParentTransform());

        row += 3;

        video_slider_viewDistance = LUI_Core.instance.AddSlider("View distance", 0.3f, 1f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_viewDistance.SetValue(VideoOptions.instance.options.drawDistance);
        row += 2;

        video_slider_dynamicResolutionScale = LUI_Core.instance.AddSlider("Dynamic resolution", 0.5f, 1f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_dynamicResolutionScale.SetValue(VideoOptions.instance.options.dynamicResolutionScale);
        row += 2;

        video_slider_shadowDistance = LUI_Core.instance.AddSlider("Shadow distance", 24f, 80f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_shadowDistance.SetValue(VideoOptions.instance.options.shadowDistance);
        row += 2;

        video_slider_terrainDetailDistance = LUI_Core.instance.AddSlider("Terrain detail distance", 1f, 100f, Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_terrainDetailDistance.SetValue(VideoOptions.instance.options.terrainDetailDistance);
        row += 2;

        video_slider_fov = LUI_Core.instance.AddSlider("Field of view", 30f, 90f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_fov.SetValue(VideoOptions.instance.options.fov);
        row += 2;

        video_slider_cameraHeight = LUI_Core.instance.AddSlider("Camera height", -1f, 0.5f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_cameraHeight.SetValue(VideoOptions.instance.options.cameraHeight);
        row += 2;

        video_slider_brightness = LUI_Core.instance.AddSlider("Brightness", -20, 100f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_brightness.SetValue(VideoOptions.instance.options.brightness);
        row += 2;

        video_slider_targetframerate = LUI_Core.instance.AddSlider("Target frame rate", 20f, 200f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_targetframerate.SetValue(VideoOptions.instance.options.targetFps);
        row += 2;

        video_slider_npcLoadLimit = LUI_Core.instance.AddSlider("Characters load speed", 5, 30, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_npcLoadLimit.SetValue(VideoOptions.instance.options.npcLoadLimit);
        row += 2;

        video_slider_npcWanderingFrequency = LUI_Core.instance.AddSlider("Character wandering frequency", 1, 10, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        // The label is widened by 100 units to fit the longer text that Update gives it.
        video_slider_npcWanderingFrequency.text.SetSize(new Vector2(video_slider_npcWanderingFrequency.text.GetSize().x + 100, video_slider_npcWanderingFrequency.text.GetSize().y));
        video_slider_npcWanderingFrequency.SetValue(VideoOptions.instance.options.npcWanderingFrequency);
        row += 2;

        // Info icons sit 5 units above their control's row, at an x chosen to clear that control's
        // label.
        Utils.AddUIMouseHover("Lowering movement quality results in less smooth character movement but might improve stuttering", LUI_Core.instance.AddImage("Info", Position.topLeft, Position.topLeft, new Vector2(230, -10 - row * 30), new Vector2(15, 15), container_content));
        video_slider_pfinderQuality = LUI_Core.instance.AddSlider("Movement quality", 1f, 3f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_pfinderQuality.SetValue(VideoOptions.instance.options.pathfindingQuality);
        row += 2;

        video_slider_uiScaleFactor = LUI_Core.instance.AddSlider("UI Scale", 0.05f, 3f, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(200, 20), container_content.GetParentTransform());
        video_slider_uiScaleFactor.SetValue(VideoOptions.instance.options.UIScale);
        row += 2;

        video_toggle_disableCameraSway = LUI_Core.instance.AddToggleButton("Disable camera sway in dialogue and cinematics", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (VideoOptions.instance.options.disableCameraSway == true)
        {
            video_toggle_disableCameraSway.Toggle(false);
        }
        row += 2;

        Utils.AddUIMouseHover("VSync: Prevents screen tearing, but might affect frame rate", LUI_Core.instance.AddImage("Info", Position.topLeft, Position.topLeft, new Vector2(60, -10 - row * 30), new Vector2(15, 15), container_content));
        video_toggle_vsync = LUI_Core.instance.AddToggleButton("VSync", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (VideoOptions.instance.options.vsync == true)
        {
            video_toggle_vsync.Toggle(false);
        }
        row += 2;

        Utils.AddUIMouseHover("Smoothly fade in characters when they appear", LUI_Core.instance.AddImage("Info", Position.topLeft, Position.topLeft, new Vector2(120, -10 - row * 30), new Vector2(15, 15), container_content));
        video_toggle_characterFade = LUI_Core.instance.AddToggleButton("Character fade", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        // Character fade is stored as an int; the toggle starts flipped only when the value is 2.
        if (VideoOptions.instance.options.characterFade == 2)
        {
            video_toggle_characterFade.Toggle(false);
        }
        row += 2;

        Utils.AddUIMouseHover("Disabling background characters that don't have any interactions might improve performance and stuttering", LUI_Core.instance.AddImage("Info", Position.topLeft, Position.topLeft, new Vector2(250, -10 - row * 30), new Vector2(15, 15), container_content));
        video_toggle_disableBackgroundNpcs = LUI_Core.instance.AddToggleButton("Disable background characters", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (VideoOptions.instance.options.disableBackgroundNpcs == true)
        {
            video_toggle_disableBackgroundNpcs.Toggle(false);
        }
        row += 2;
        
        video_toggle_fullScreen = LUI_Core.instance.AddToggleButton("Fullscreen", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (VideoOptions.instance.options.fullscreen == true)
        {
            video_toggle_fullScreen.Toggle(false);
        }
        row += 2;

        // Shows the stored resolution. SetScreenResolution rewrites this text when a list entry is
        // clicked.
        video_text_screenResolution = LUI_Core.AddText(16, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - 30 * row), new Vector2(400, 30), container_content.GetParentTransform(), "Fullscreen resolution ( " + VideoOptions.instance.options.screenResolution.x.ToString() + " x " + VideoOptions.instance.options.screenResolution.y.ToString() + " )");
        row++;

        // Inner scroll view 125 units tall. It is sized first for all of Screen.resolutions, then
        // cut to the entries kept below.
        LUI_ScrollView resolutionScrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5, -5 - row * 30), new Vector2(255, 125), new Vector2(300, Screen.resolutions.Length * 30 + 30), container_content.GetParentTransform());
        int resolutionCount = 0;
        foreach (Resolution screenRes in Screen.resolutions)
        {
            // Only modes at least 1270 wide and 720 high are offered, so 1280 x 720 is listed and
            // 1024 x 768 is not. Each button passes its width and height as boxed ints.
            if (screenRes.width >= 1270 && screenRes.height >= 720)
            {
                LUI_Core.instance.AddButton("Common/white-highlight", screenRes.width.ToString() + " x " + screenRes.height.ToString(), 12, Position.topLeft, Position.topLeft, new Vector2(5, -5 - resolutionCount * 30), new Vector2(230, 30), SetScreenResolution, new object[] { screenRes.width, screenRes.height }, resolutionScrollView.GetContentTransform());
                resolutionCount++;
            }
        }
        resolutionScrollView.SetContentHeight(resolutionCount * 30 + 30);
        // Six rows (180 units) are reserved for the 125-unit list.
        row += 6;

        LUI_Core.AddText(25, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - 30 * row), new Vector2(200, 30), container_content.GetParentTransform(), "Post-processing");
        row += 2;

        video_toggle_antialiasing = LUI_Core.instance.AddToggleButton("Antialiasing", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (VideoOptions.instance.options.antiAliasing == true)
        {
            video_toggle_antialiasing.Toggle(false);
        }
        row += 2;

        video_toggle_ambientOcclusion = LUI_Core.instance.AddToggleButton("Ambient occlusion", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (VideoOptions.instance.options.ambientOcclusion == true)
        {
            video_toggle_ambientOcclusion.Toggle(false);
        }
        row += 2;

        video_toggle_bloom = LUI_Core.instance.AddToggleButton("Bloom", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (VideoOptions.instance.options.bloom == true)
        {
            video_toggle_bloom.Toggle(false);
        }
        row += 2;

        video_toggle_depthOfField = LUI_Core.instance.AddToggleButton("Depth of field", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (VideoOptions.instance.options.depthOfField == true)
        {
            video_toggle_depthOfField.Toggle(false);
        }
        row += 2;

        video_toggle_chromaticAberration = LUI_Core.instance.AddToggleButton("Chromatic aberration", Position.topLeft, Position.topLeft, new Vector2(5f, -5 - row * 30), container_content.GetParentTransform(), Toggle);
        if (VideoOptions.instance.options.chromaticAberration == true)
        {
            video_toggle_chromaticAberration.Toggle(false);
        }
        row += 2;

        // Same height rule as the other pages: last row times 30, plus 50.
        scrollView_RightTab.SetContentHeight(row * 30 + 50);

    }

    /// <summary>
    /// Stores the clicked mode and updates the label. The casts need the boxed ints that the list
    /// buttons pass.
    /// </summary>
    void SetScreenResolution(object[] vars)
    {
        video_screenResolution = new Vector2((int)vars[0], (int)vars[1]);
        video_text_screenResolution.SetText("Fullscreen resolution ( " + video_screenResolution.x.ToString() + " x " + video_screenResolution.y.ToString() + " )");
    }

    /// <summary>
    /// Moves the graphics controls to preset 1 (Lowest) to 4 (Max) without applying them. For v
    /// above 1, view distance is 0.2 + 0.2v, shadow distance 25 + 10v and wandering frequency 2v;
    /// Medium (3) gives 0.8, 55 and 6.
    /// </summary>
    void SetPresetGraphics(object[] vars)
    {
        int v = (int)vars[0];
        if(v == 1)
        {
            // Lowest uses fixed values instead. Its shadow distance of 24 is labelled 0 by Update,
            // since it is below 25.
            video_slider_shadowDistance.SetValue(24);
            video_slider_viewDistance.SetValue(0.3f);
            video_slider_npcWanderingFrequency.SetValue(1);
            video_toggle_characterFade.ToggleOff();
        }
        else
        {
            video_slider_viewDistance.SetValue(0.2f + v * 0.2f);
            video_slider_shadowDistance.SetValue(25 + v * 10);
            video_slider_npcWanderingFrequency.SetValue(v * 2);
            video_toggle_characterFade.ToggleOn();
        }

        // Movement quality and load speed are 3 and 30 for Medium and Max, 2 and 20 for Low, and 1
        // and 10 for Lowest.
        if (v == 4 || v == 3)
        {
            video_slider_pfinderQuality.SetValue(3);
            video_slider_npcLoadLimit.SetValue(30);
        }
        else if (v == 2)
        {
            video_slider_npcLoadLimit.SetValue(20);
            video_slider_pfinderQuality.SetValue(2);
        }
        else if (v == 1)
        {
            video_slider_npcLoadLimit.SetValue(10);
            video_slider_pfinderQuality.SetValue(1);
        }

        // Terrain detail distance is 15 + 15v: 30, 45, 60 and 75 for presets 1 to 4.
        video_slider_terrainDetailDistance.SetValue(15 + v * 15);

        // Dynamic resolution is 0.5 for Lowest, 0.75 for Low and 1 for Medium and Max.
        if(v == 1)
        {
            video_slider_dynamicResolutionScale.SetValue(0.5f);
        }
        else if(v == 2)
        {
            video_slider_dynamicResolutionScale.SetValue(0.75f);
        }
        else
        {
            video_slider_dynamicResolutionScale.SetValue(1f);
        }

        // Ambient occlusion is on from Medium up; the other post effects and VSync are on from Low
        // up.
        if (v >= 3)
        {
            video_toggle_ambientOcclusion.ToggleOn();
        }
        else
        {
            video_toggle_ambientOcclusion.ToggleOff();
        }

        if (v >= 2)
        {
            video_toggle_chromaticAberration.ToggleOn();
            video_toggle_depthOfField.ToggleOn();
            video_toggle_bloom.ToggleOn();
            video_toggle_antialiasing.ToggleOn();
            video_toggle_vsync.ToggleOn();
        }
        else
        {
            video_toggle_chromaticAberration.ToggleOff();
            video_toggle_depthOfField.ToggleOff();
            video_toggle_bloom.ToggleOff();
            video_toggle_antialiasing.ToggleOff();
            video_toggle_vsync.ToggleOff();
        }
    }

    /// <summary>
    /// Shared toggle callback. It casts vars[0] to LUI_ToggleButton and flips it.
    /// </summary>
    void Toggle(object[] vars)
    {
        LUI_ToggleButton button = (LUI_ToggleButton)vars[0];
        button.Toggle();
    }

    /// <summary>
    /// Maps 3 to High and 2 to Low; any other value gives an empty string.
    /// </summary>
    string GetTextureQualityText(int v)
    {
        if(v == 3)
        {
            return "High";
        }
        else if(v == 2)
        {
            return "Low";
        }
        return "";
    }

    /// <summary>
    /// 0 gives Off and any other value gives On.
    /// </summary>
    string GetVSyncText(int v)
    {
        if(v == 0)
        {
            return "Off";
        }
        return "On";
    }

    /// <summary>
    /// Audio slider label: 0 gives Off and 45 gives 45%.
    /// </summary>
    string GetAudioText(int v)
    {
        if(v == 0)
        {
            return "Off";
        }
        return v.ToString() + "%";
    }

    /// <summary>
    /// Refreshes the open page's labels every frame from live slider values; on the Online page it
    /// also polls Photon's client state. Only the current page's controls are read, since the other
    /// pages are not built.
    /// </summary>
    private void Update()
    {
        if(active == false)
        {
            return;
        }

        if(selectedMenu == Menu_Video)
        {
            // Percent labels multiply by 100 and then truncate, so a dynamic resolution of 0.756
            // shows 75%.
            video_slider_targetframerate.text.SetText("Target frame rate: " + ((int)video_slider_targetframerate.GetValue()).ToString());
            video_slider_dynamicResolutionScale.text.SetText("Dynamic resolution: " + ((int)(video_slider_dynamicResolutionScale.GetValue() * 100)).ToString() + "%");

            video_slider_npcLoadLimit.text.SetText("Characters load speed: " + ((int)video_slider_npcLoadLimit.GetValue()).ToString());
            video_slider_npcWanderingFrequency.text.SetText("Characters wandering frequency: " + ((int)video_slider_npcWanderingFrequency.GetValue()).ToString());

            string pFinderType = "";
            // The movement-quality value is truncated to an int: 1, 2 and 3 read Lowest, Low and
            // Max.
            if(((int)video_slider_pfinderQuality.GetValue()) == 1)
            {
                pFinderType = "Lowest";
            }
            if (((int)video_slider_pfinderQuality.GetValue()) == 2)
            {
                pFinderType = "Low";
            }
            if (((int)video_slider_pfinderQuality.GetValue()) == 3)
            {
                pFinderType = "Max";
            }
            video_slider_pfinderQuality.text.SetText("Movement quality: " + pFinderType);

            video_slider_fov.text.SetText("Field of view: " + ((int)video_slider_fov.GetValue()).ToString());

            video_slider_cameraHeight.text.SetText("Camera height: " + video_slider_cameraHeight.GetValue().ToString("F1"));

            // Live preview: the camera offset follows the slider before Apply, with y = 1 + value.
            // A value of -0.5 gives 0.5, and the 0.5 maximum gives 1.5.
            if (CBCameraController.instance != null)
            {
                CBCameraController.instance.lockedCameraOffset = new Vector3(0, 1f + video_slider_cameraHeight.GetValue(), 0);
            }
            video_slider_viewDistance.text.SetText("View distance: " + ((int)(video_slider_viewDistance.GetValue() * 100)).ToString() + "%");

            // Values below 25 are labelled 0. This covers the slider minimum of 24, which the
            // Lowest preset also uses.
            if (video_slider_shadowDistance.GetValue() < 25)
            {
                video_slider_shadowDistance.text.SetText("Shadow distance: 0");
            }
            else
            {
                video_slider_shadowDistance.text.SetText("Shadow distance: " + ((int)video_slider_shadowDistance.GetValue()).ToString());
            }

            video_slider_terrainDetailDistance.text.SetText("Terrain detail distance: " + ((int)video_slider_terrainDetailDistance.GetValue()).ToString());
            video_slider_brightness.text.SetText("Brightness " + ((int)video_slider_brightness.GetValue()).ToString());
            // A UI scale of 1.25 shows 125%.
            int percent = (int)(video_slider_uiScaleFactor.GetValue()*100);
            video_slider_uiScaleFactor.text.SetText("UI Scale: " + percent.ToString() + "%");
        }
        else if(selectedMenu == Menu_Audio)
        {
            audio_slider_sounds.text.SetText("Sounds: " + GetAudioText((int)audio_slider_sounds.GetValue()));
            audio_slider_music.text.SetText("Music: " + GetAudioText((int)audio_slider_music.GetValue()));
            audio_slider_ambience.text.SetText("Ambience: " + GetAudioText((int)audio_slider_ambience.GetValue()));
        }
        else if(selectedMenu == Menu_Gameplay)
        {
            gameplay_slider_cameraRotationSpeed.text.SetText("Camera rotation speed: " + gameplay_slider_cameraRotationSpeed.GetValue().ToString("#.#"));
        }
        else if (selectedMenu == Menu_Online)
        {
            string onlineMode = "";
            // The slider range 0 to 2 maps to Off, Towns and Always after truncation.
            if ((int)online_slider_enableOnline.GetValue() == 0)
            {
                onlineMode = "Off";
            }
            if ((int)online_slider_enableOnline.GetValue() == 1)
            {
                onlineMode = "Towns";
            }
            if ((int)online_slider_enableOnline.GetValue() == 2)
            {
                onlineMode = "Always";
            }
            online_slider_enableOnline.text.SetText("Online mode: " + onlineMode);

            // Photon state names are renamed for display: Joined becomes Connected, PeerCreated
            // becomes Disconnected and JoinedLobby becomes In queue...; other names show as they
            // are.
            string connectionStatus = Photon.Pun.PhotonNetwork.NetworkClientState.ToString();
            if(connectionStatus == "Joined")
            {
                connectionStatus = "Connected";
            }

            if (connectionStatus == "PeerCreated")
            {
                connectionStatus = "Disconnected";
            }
            if (connectionStatus == "JoinedLobby")
            {
                connectionStatus = "In queue...";
            }
            // Only the Connected status adds the current room name to the status line.
            if (connectionStatus == "Connected")
            {
                online_text_connectionStatus.SetText("Connection status: Connected to server " + Photon.Pun.PhotonNetwork.CurrentRoom.Name);
            }
            else
            {
                online_text_connectionStatus.SetText("Connection status: " + connectionStatus);
            }

            // Status dot colour: red for Disconnected, green for Connected, yellow for every other
            // state.
            if (connectionStatus == "Disconnected")
            {
                online_image_connectionStatus.SetImageColor(Color.red);
            }
            else if (connectionStatus == "Connected")
            {
                online_image_connectionStatus.SetImageColor(Color.green);
            }
            else
            {
                online_image_connectionStatus.SetImageColor(Color.yellow);
            }
        }

    }
}
