/*
 * Boots and supervises a game session from the base scene. Start creates one child GameObject per
 * handler and UI type, migrates the options folder, then calls the explicit setup methods in a
 * fixed order, spawns the player and camera, and loads the additive helper scenes. A
 * once-per-second tick counts play, session and idle time; it frees memory after short idle spells
 * and, after long idle spells in a long session, calls ReloadGame. ReloadGame saves, tears down
 * every scene and object except a few kept ones, and reloads the Base scene with the same save
 * selected. In dev builds, Update lets the keypad move the player relative to the camera's
 * heading.
 */
using System;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.UI;
using Photon.Pun;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;

public class GameHandler : MonoBehaviour
{
    /// <summary>
    /// Filled in Start from FileReader once that handler exists.
    /// </summary>
    public static string GameVersion;
    /// <summary>
    /// OpenWiki appends a cleaned page name to this prefix.
    /// </summary>
    public static string WikiAddress = "https://game-wiki.example/wiki/doku.php?id=";
    public static int ContentMaxLevel = 100;
    /// <summary>
    /// Set in Awake when FileReader reports a dev build; it enables keypad movement in Update and
    /// the debug settings in Start.
    /// </summary>
    public static bool devBuild = false;
    public static bool demo = false;
    /// <summary>
    /// Singleton reference assigned in Awake; if more than one GameHandler exists, the last one to
    /// wake wins.
    /// </summary>
    public static GameHandler instance;
    /// <summary>
    /// Incremented once per Tick1000, so it counts seconds.
    /// </summary>
    public int playTime;
    /// <summary>
    /// Consecutive idle seconds; it returns to 0 on any tick where the cursor moved, the player has
    /// commands, is in combat or a cinematic is playing.
    /// </summary>
    public int afkTimer;
    public Vector3 previousCursorPosition;
    /// <summary>
    /// Static so that the static CleanMemory can reset it; it counts seconds since the last
    /// cleanup.
    /// </summary>
    public static int timeSinceMemoryCleanup;
   
    /// <summary>
    /// One tick per second, so the 2700 threshold in RestartGameDuringTeleportOrAfkIfNeeded equals
    /// 45 minutes.
    /// </summary>
    public int sessionTimer; // nya~ Tracks how long the player has been in the game this session without restarting

    /// <summary>
    /// Spaces become underscores and apostrophes are dropped, so "Troll's Den" opens the prefix
    /// followed by "Trolls_Den".
    /// </summary>
    public static void OpenWiki(string s)
    {
        s = s.Replace(" ", "_");
        s = s.Replace("'", "");
        Application.OpenURL(WikiAddress+s);
    }

    /// <summary>
    /// Cinematics is loaded additively so the base scene stays loaded alongside it.
    /// </summary>
    void Awake()
    {
        instance = this;
        
        GameObject mapTileGameObject = GameObject.Find("MapTileTextures");
        if (mapTileGameObject != null)
        {
            mapTileGameObject.SetActive(false);
        }
        
        SceneManager.LoadSceneAsync("Cinematics", LoadSceneMode.Additive);
        
        if (FileReader.DevBuild())
        {
            devBuild = true;
        }
        
    }

    /// <summary>
    /// Called by name from InvokeRepeating in Start, so renaming this method silently stops the
    /// tick.
    /// </summary>
    void Tick1000()
    {
        sessionTimer++;
        playTime++;
        timeSinceMemoryCleanup++;
        
        // All four conditions must hold for the tick to count as idle; the cursor check compares
        // with the position stored on the previous tick.
        if (Input.mousePosition == previousCursorPosition && Player.instance.commands.IsIdle() && Player.instance.IsInCombat() == false && CinematicMaster3000.instance.CinematicActive() == false)
        {
            afkTimer++;
        }
        else
        {
            afkTimer = 0;
        }
        
        // Stored for the comparison on the next tick.
        previousCursorPosition = Input.mousePosition;

        // Runs after six idle seconds, and at most once per 121 ticks, because the counter must
        // exceed 120 again after each cleanup resets it.
        if (afkTimer > 5 && timeSinceMemoryCleanup > 120)
        {
            CleanMemory();
        }

        // After 301 idle seconds this only restarts if the session is also older than 2700
        // seconds; otherwise it is re-checked on every later idle tick.
        if (afkTimer > 300)
        {
            instance.RestartGameDuringTeleportOrAfkIfNeeded();
        }
    }

    /// <summary>
    /// Forces a garbage collection, then starts unloading assets that nothing references; the
    /// unload is asynchronous and is not awaited here.
    /// </summary>
    public static void CleanMemory()
    {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        timeSinceMemoryCleanup = 0;
    }

    /// <summary>
    /// Unity calls this both when focus is gained and when it is lost, so either change triggers a
    /// cleanup if more than 10 seconds have passed since the last one.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (timeSinceMemoryCleanup > 10)
        {
            CleanMemory();
        }
    }

    void Start()
    {
        // The first tick comes after one second, then one every second.
        InvokeRepeating("Tick1000", 1, 1);
        
        // Each Add creates an active GameObject with that component, so the component's Awake runs
        // immediately and its instance is set before the ManualStart and SetupUI calls further
        // down.
        Add(typeof (FileReader));
        Add(typeof (CBActions));
        Add(typeof (NPCHandler));
        Add(typeof (NPCVariables));
        Add(typeof (Variables));
        Add(typeof (EnvironmentEffects));
        Add(typeof (ShopHandler));
        Add(typeof (FastTravel));
        Add(typeof (FastTravelPortals));
        Add(typeof (CanoeFastTravelHandler));
        Add(typeof (OpenWorldLoader));
        Add(typeof (RandomUniqueMethods));
        Add(typeof (EnvironmentAreaHandler));
        Add(typeof (BonusStars));
        Add(typeof (BuffsHandler));
        Add(typeof (Assets.Scripts.NetworkRequester));
        Add(typeof (RandomNpcInteractions));  
        Add(typeof (DelayedActions));
        Add(typeof (Events));
        Add(typeof (PlayerHouseHandler));
        Add(typeof (HarvestablesHandler));
        Add(typeof (QuestHandler));
        Add(typeof (FastTravelHorse));
        Add(typeof (Handlers.SalvagingHandler));
        Add(typeof (PositionStatesHandler));
        Add(typeof (RespawnPointHandler));
        Add(typeof (Assets.Scripts.Handlers.HomecomingAbilityHandler));
        Add(typeof (TerrainHandler));
        Add(typeof (PermanentStatBoostsHandler));
        Add(typeof (Scripts.AutoMinerProV4));
        
        // Creating this object makes WeatherController.instance available for the camera link
        // below.
        Instantiate((GameObject)Resources.Load("WeatherController"), transform);
        
        // The options folder moves from persistentDataPath to dataPath before the option handlers
        // are created, because GameplayOptions reads and writes under dataPath.
        string deprecatedPath = Path.Combine(Application.persistentDataPath, "Data/Options");
        string desiredPath = Path.Combine(Application.dataPath, "Data/Options");

        // Check if the folder at the deprecated location exists
        if (Directory.Exists(deprecatedPath))
        {
            // Check if the destination folder exists
            if (!Directory.Exists(desiredPath))
            {
                // Move the folder to the new location
                Directory.Move(deprecatedPath, desiredPath);

                Debug.Log("Moved folder from " + deprecatedPath + " to " + desiredPath);
            }
            else
            {
                Debug.LogWarning("Destination folder already exists at " + desiredPath + ", so deleting the old one nya~ 😿");
                // When both folders exist, the one at dataPath wins and the old folder is deleted
                // recursively with its contents discarded.
                Directory.Delete(deprecatedPath, true);
            }
        }
        
        Add(typeof (VideoOptions));
        Add(typeof (AudioOptions));
        Add(typeof (OnlineOptions));
        Add(typeof (AccessibilityOptions));
        Add(typeof (ExperimentalOptions));
        Add(typeof (JalvetraEventLogger));
        Add(typeof (GameplayOptions));
        Add(typeof (Traits));
        Add(typeof (HouseHandler));
        Add(typeof (DialogueHandler));
        Add(typeof (MusicPlayer));
        Add(typeof (NetworkHandler));
        Add(typeof (NetworkPlayersHandler));
        Add(typeof (RPCSender));
        Add(typeof (RPCReceiver));
        Add(typeof (FurnitureRandomizerHandler));
        Add(typeof (Assets.Scripts.Hotfixes));
        Add(typeof (Q1GatheringPowerHandler));
        Add(typeof (Assets.Scripts.Handlers.C3Handler));
        Add(typeof (Assets.Scripts.Handlers.Q73Handler));
        Add(typeof (Assets.Scripts.Handlers.Q14Handler));
        Add(typeof (Assets.Scripts.Handlers.Q76Handler));
        Add(typeof (Q54Handler));
        Add(typeof (Assets.Scripts.Q89FishingTrophy));
        Add(typeof (Scripts.Q91Handler));
        Add(typeof (Q121Handler));
        Add(typeof (Scripts.PackMuleHandler));
        Add(typeof (Scripts.TrollWoodsFastTravelCarts));
        Add(typeof (Scripts.OgreTownFastTravelCart));
        Add(typeof (AchievementHandler));
        Add(typeof (Assets.Scripts.Handlers.ScavengerShopHandler));
        Add(typeof (Assets.Scripts.Handlers.ArtisanOrdersHandler));
        Add(typeof (Assets.Scripts.AnalyticsHandler));
        Add(typeof (Assets.Scripts.Handlers.ConstructablesHandler));
        Add(typeof (POHRuneTeleporter));
        Add(typeof (InteractableHandler));
        Add(typeof (StorageBagHandler));
        Add(typeof (Assets.Scripts.UI.UI_HUDIcons));
        Add(typeof (UI_Bestiary));
        Add(typeof (UI_HighlightInteractables));
        Add(typeof (UI_GabriusSpell));
        Add(typeof (UI_BossHealthbar));
        Add(typeof (UI_BonusStars));
        Add(typeof (UI_ArtisanOrders));
        Add(typeof (UI_Directions));
        Add(typeof (UI_RespawningNpcs));
        Add(typeof (UI_Trainer));
        Add(typeof (UI_DemoInfo));
        Add(typeof (UI_PlaytestEndInfo));
        Add(typeof (UI_PlayerFeedbackInfo));
        Add(typeof (UI_FeedbackPopup));
        Add(typeof (UI_HUD));
        Add(typeof (UI_FastTravel));
        Add(typeof (UI_FastTravelPortals));
        Add(typeof (UI_CanoeFastTravel));
        Add(typeof (UI_DeathInfo));
        Add(typeof (UI_Chatbox));
        Add(typeof (UI_HUDConnectionStatus));
        Add(typeof (UI_InspectPlayer));
        Add(typeof (UI_Book));
        Add(typeof (UI_Notepad));
        Add(typeof (UI_TutorialTips));
        Add(typeof (UI_DebugSaves));
        Add(typeof (UI_Buffs));
        Add(typeof (UI_QuestComplete));
        Add(typeof (UI_Reward));
        Add(typeof (UI_AbilityTooltips));
        Add(typeof (UI_TextToolTips));
        Add(typeof (UI_TraitTooltips));
        Add(typeof (UI_Cinematics));
        Add(typeof (UI_NPCChatBubbles));
        Add(typeof (UI_UnitSelectedAbility));
        Add(typeof (UI_Bank));
        Add(typeof (UI_Inventory));
        Add(typeof (UI_FadeToBlack));
        Add(typeof (UI_Debug));
        Add(typeof (UI_DevConsole));
        Add(typeof (UI_PauseGame));
        Add(typeof (UI_Notifications));
        Add(typeof (UI_UIGrid));
        Add(typeof (Assets.Scripts.UI.UI_HomecomingAbility));
        Add(typeof (UI_DebugTab));
        Add(typeof (UI_Achievements));
        Add(typeof (UI_VariableTrackers));
        Add(typeof (Assets._GameAssets.Scripts.UI.UI_WorldMap));
        Add(typeof (Scripts.UI.UI_ItemFinder));
        Add(typeof (UI_StorageBagHandler));
        Add(typeof (UI_SelectableXpReward));
        Add(typeof (UI_SelectableAchievementXpReward));
        Add(typeof (UI_AssociatedCraftingRecipes));
        Add(typeof (UI_AmbusherRewards));
        
        Add(typeof (UI_BottomRightTabs));
        Add(typeof (UI_BottomRightTab_Traits));
        Add(typeof (UI_BottomRightTab_Achievements));
        Add(typeof (Assets.Scripts.UI.UI_BottomRightTab_Houses));
        
        Add(typeof (ErrorLogger));
        
        // FileReader was the first type added, so its instance exists by now.
        GameVersion = FileReader.instance.GameVersion();
        
        // These setup calls run in a fixed order here rather than depending on Unity's Start
        // order; reordering them can touch handlers that are not yet set up.
        UI_HUD.instance.SetupUI();
        UI_ActionBar.instance.SetupUI();
        UI_Buffs.instance.SetupUI();
        Assets.Scripts.UI.UI_HUDIcons.instance.SetupUI();
        QuestHandler.instance.ManualStart();
        Events.instance.ManualStart();
        NPCHandler.instance.ManualStart();
        DialogueHandler.instance.ManualStart();
        AbilityHandler.instance.ManualStart();
        UI_Minimap.instance.SetupUI();
        UI_BottomRightTabs.instance.SetupUI();
        ItemHandler.instance.ManualStart();
        ShopHandler.instance.ManualStart();
        HarvestablesHandler.instance.ManualStart();
        AchievementHandler.instance.ManualStart();
        UI_NPCChatBubbles.instance.SetupUI();
        UI_Inventory.instance.SetupUI();
        UI_Bank.instance.ManualStart();
        UI_BottomRightTabs_Equipment.instance.SetupUI();
        UI_Skills.instance.SetupUI();
        UI_BottomRightTab_Quests.instance.SetupUI();
        UI_Bestiary.instance.SetupUI();
        UI_BottomRightTab_Traits.instance.SetupUI();
        UI_Notepad.instance.SetupUI();
        UI_Stats.instance.SetupUI();
        UI_Abilities.instance.SetupUI();
        UI_DebugTab.instance.SetupUI();
        Assets.Scripts.UI.UI_BottomRightTab_Houses.instance.SetupUI();
        UI_BottomRightTab_Achievements.instance.SetupUI();
        UI_RespawningNpcs.instance.ManualStart();
        EasyAnimationHandler.instance.ManualStart();
        FastTravel.instance.ManualStart();
        FastTravelPortals.instance.ManualStart();
        CanoeFastTravelHandler.instance.ManualStart();

        // The "__" names set on the spawned Player and Camera prefabs make them easy to find among
        // scene objects.
        GameObject player = Instantiate( Resources.Load<GameObject>("Player"));
        player.gameObject.name = "__Player";
        GameObject cam = Instantiate( Resources.Load<GameObject>("Camera"));
        cam.gameObject.name = "__Camera";
        
        // The camera follows the player, the weather follows the camera, and the open-world loader
        // tracks the player, so these links must be set before Player.ManualStart.
        cam.GetComponentInChildren<CBCameraController>().target = player.transform;
        WeatherController.instance.target = cam.transform;
        
        OpenWorldLoader.instance.player = player.transform;
        
        Player.instance.ManualStart();
        
        RenderSettings.fog = true;
        
        EnvironmentAreaHandler.instance.ManualStart();
        Assets.Scripts.Handlers.ScavengerShopHandler.instance.ManualStart();
        Scripts.Q91Handler.instance.ManualStart();

        // A stored non-zero "debug" preference turns debug mode on, and the Steam check is
        // switched off in dev builds.
        if (devBuild)
        {
            if (PlayerPrefs.HasKey("debug"))
            {
                CBDebug.instance.debug = PlayerPrefs.GetInt("debug") != 0;
            }
            
            NetworkHandler.instance.disableSteamCheck = true;
        }

        Physics.autoSimulation = true;
        SceneManager.LoadSceneAsync("WorldMapTexts", LoadSceneMode.Additive);
        // SetupAudioAreas is attached to completed so it only runs once the AudioAreas scene has
        // actually loaded.
        SceneManager.LoadSceneAsync("AudioAreas", LoadSceneMode.Additive).completed += AudioHandler.instance.SetupAudioAreas;
        SceneManager.LoadSceneAsync("DialogueCameraPositions", LoadSceneMode.Additive);
        SceneManager.LoadSceneAsync("OnlineAreas", LoadSceneMode.Additive);
        
        AudioHandler.instance.ManualStart();

        // The Steam ID is written under CBSID only if no value is stored yet, so the first stored
        // ID is kept on later launches.
        if (SteamManager.Initialized)
        {
            if (!PlayerPrefs.HasKey("CBSID"))
            {
                PlayerPrefs.SetString("CBSID", SteamUser.GetSteamID().ToString());
                Debug.Log("Steam id " + SteamUser.GetSteamID().ToString());
            }
        }
        
        Hotfixes.instance.ManualStart();
        Q89FishingTrophy.instance.ManualStart();
    }

    /// <summary>
    /// Internal so other classes can request a restart; it does nothing until the session has
    /// lasted more than 2700 seconds.
    /// </summary>
    internal void RestartGameDuringTeleportOrAfkIfNeeded()
    {
        if (sessionTimer > 2700)
        {
            ReloadGame();
        }
    }

    /// <summary>
    /// Saves chat and game state, unloads every loaded scene, and destroys all objects except the
    /// kept ones. It then primes SaveHandler to load the same save and loads Base, where a fresh
    /// GameHandler boots again.
    /// </summary>
    internal void ReloadGame()
    {
        SaveHandler.instance.currentSave.chatMessages = UI_Chatbox.instance.chatMessages;
        Player.instance.commands.ForceClearCommands();
        SaveHandler.instance.AutoSave(true);
        // The save name is captured before teardown because currentSave is replaced further down.
        string sName = SaveHandler.instance.currentSave.saveName;
        SaveHandler.instance.OnApplicationQuit();
        // Scenes are unloaded asynchronously; LoadScene below replaces whatever remains in single
        // mode.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.isLoaded)
            {
                SceneManager.UnloadSceneAsync(scene);
            }
        }
        foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            // The Photon and Steam objects, the SaveHandler object and anything flagged
            // DontUnloadUnusedAsset survive; everything else is destroyed.
            if (go != null && go.hideFlags != HideFlags.DontUnloadUnusedAsset && go.name != "PhotonMono" && go.name != "SteamManager" && go.GetComponent<SaveHandler>() == null)
            {
                Destroy(go);
            }
        }

        SaveHandler.instance.OnApplicationQuit();
        // Keeps SaveHandler's object alive through the single-mode LoadScene, which would
        // otherwise unload it.
        DontDestroyOnLoad(SaveHandler.instance.gameObject);
        SaveHandler.instance.selectedSaveName = sName;
        // These flags are reset so SaveHandler handles the next scene as it would a fresh start,
        // loading the save chosen above.
        SaveHandler.instance.lateStart = false;
        SaveHandler.instance.lateStartTimer = 1f;
        SaveHandler.instance.loaded = false;
        SaveHandler.instance.currentSave = SaveHandler.instance.GetSave(sName);
        SceneManager.LoadScene("Base");
    }

    /// <summary>
    /// The object is named after the type's full name and holds one component of that type;
    /// parenting keeps all handlers under this object.
    /// </summary>
    void Add(Type c)
    {
        GameObject go = new GameObject(c.ToString(), c);
        go.transform.SetParent(transform);
    }

    /// <summary>
    /// Only acts in dev builds, and not while the free camera is active.
    /// </summary>
    void Update()
    {
        if (devBuild)
        {
            if (CBFreeCamera.instance != null && CBFreeCamera.instance.active)
            {
                return;
            }
            
            Vector3 camMove = Vector3.zero;
            if (Input.GetKey(KeyCode.Keypad8))
            {
                camMove += new Vector3(0, 0, 1);    
            }
            
            if (Input.GetKey(KeyCode.Keypad5))
            {
                camMove += new Vector3(0, 0, -1);    
            }
            
            if (Input.GetKey(KeyCode.Keypad6))
            {
                camMove += new Vector3(1, 0, 0);    
            }
            
            if (Input.GetKey(KeyCode.Keypad4))
            {
                camMove += new Vector3(-1, 0, 0);    
            }
            
            if (Input.GetKey(KeyCode.Keypad9))
            {
                camMove += new Vector3(0, 1, 0);    
            }
            
            if (Input.GetKey(KeyCode.Keypad7))
            {
                camMove += new Vector3(0, -1, 0);   
            }

            // Twenty units per second, scaled by frame time.
            float speed = 20f * Time.deltaTime;
            
            if (camMove != Vector3.zero )
            {
                // Normalising keeps diagonal movement at the same speed as straight movement.
                camMove = camMove.normalized;
                
                Quaternion rotation = CBCameraController.instance.transform.rotation;
                // The camera is flattened to its yaw for a moment so forward and right lie in the
                // horizontal plane, and its rotation is restored afterwards; a camera tilted 45°
                // down would otherwise push the player into the ground.
                CBCameraController.instance.transform.rotation = Quaternion.Euler(0f, rotation.eulerAngles.y, 0f);
                
                Vector3 movement = Player.instance.transform.position + CBCameraController.instance.transform.forward * camMove.z  * speed + CBCameraController.instance.transform.right * camMove.x * speed + new Vector3(0, camMove.y * speed, 0);
                
                CBCameraController.instance.transform.rotation = rotation;
                
                // Only the player moves; the camera follows through the target set in Start.
                Player.instance.transform.position = movement;
            }
        }
    }
}
