using System;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The root objects of the two scenes that the game loads by name, as the engine would create
    /// them from the scene files: the components that the code reaches through .instance or Find.
    /// </summary>
    public static class Scenes
    {
        public const float FrameLength = 1f / 60f;

        static readonly Type[] mainMenu =
        {
            typeof(LUI.LUI_Core), typeof(LUI.LUI_TextureLoader), typeof(SaveHandler), typeof(UI_Notifications), typeof(UI_Options), typeof(AudioHandler), typeof(FileReader), typeof(UI_RightClickMenu), typeof(CBDebug), typeof(UI_Cursor), typeof(KeyboardInputs),
            typeof(VideoOptions), typeof(AudioOptions), typeof(GameplayOptions), typeof(OnlineOptions), typeof(AccessibilityOptions), typeof(ExperimentalOptions),
        };

        static readonly Type[] baseScene =
        {
            typeof(LUI.LUI_Core),
            typeof(AbilityHandler), typeof(AudioHandler), typeof(CBDebug), typeof(Calculations),
            typeof(CharacterCreationHandler), typeof(CinematicMaster3000), typeof(CraftingHandler),
            typeof(DamageHandler), typeof(EasyAnimationHandler), typeof(GFXHandler), typeof(GemShop),
            typeof(HitSplashHandler), typeof(ItemHandler), typeof(LootHandler),
            typeof(MapsHandler), typeof(ProjectileHandler), typeof(QuestHelperArrows),
            typeof(Assets.Scripts.Handlers.RaycastsHandler), typeof(SkillsHandler), typeof(StatsHandler), typeof(UnitHandler),
            typeof(UI_Abilities), typeof(UI_ActionBar), typeof(UI_BottomRightTab_Quests),
            typeof(UI_BottomRightTabs_Equipment), typeof(UI_CharacterCreation), typeof(UI_Crafting),
            typeof(UI_Cursor), typeof(UI_Dialogue), typeof(UI_Healthbars), typeof(UI_HitSplashes),
            typeof(UI_ItemTooltips), typeof(UI_Minimap), typeof(UI_Options), typeof(UI_QuestTracker),
            typeof(UI_QueuedPopups), typeof(UI_RightClickMenu), typeof(UI_Shop), typeof(UI_SimpleMouseHover),
            typeof(UI_Skills), typeof(UI_Spellbook), typeof(UI_Stats), typeof(UI_XPTrackers),
        };

        public static void Register()
        {
            EngineHost.RegisterScene("MainMenu", () =>
            {
                Roots(mainMenu);
                // The menu's backdrop: its camera and sounds, and the splash screens it fades through.
                var menu = new GameObject("MainMenu").AddComponent<UI_MainMenu>();
                menu.cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
                menu.music = new GameObject("Music").AddComponent<AudioSource>();
                menu.ambience = new GameObject("Ambience").AddComponent<AudioSource>();
                menu.rain = new GameObject("Rain", typeof(Animator)).AddComponent<AudioSource>();
                menu.splashScreens = new[] { "MainMenu/Splash" };
                menu.splashScreenTimer = 5f;
                new GameObject("_Thunderstorm").AddComponent<ThunderStorm>().lightning = new GameObject("Lightning", typeof(Light));
            });
            EngineHost.RegisterScene("Base", () =>
            {
                // The key bindings come first, then GameHandler: its Start reads the bindings and creates
                // the systems that the others' Starts use.
                new GameObject("KeyboardInputs", typeof(KeyboardInputs));
                new GameObject("GameHandler", typeof(GameHandler));
                Roots(baseScene);
                new GameObject("SunLight", typeof(Light));
                new GameObject("IndoorLight", typeof(Light));
                new GameObject("PathFinder", typeof(FenreTo.RayCasterGrid));
                // Character creation's lights: on while it runs, the other one after.
                var cc = UnityEngine.Object.FindObjectOfType<CharacterCreationHandler>();
                cc.lights = new GameObject("CharacterCreationLights", typeof(Light));
                cc.afterCCLight = new GameObject("AfterCCLight", typeof(Light));
                new GameObject("TreasureChestHandler", typeof(TreasureChestHandler));
                // The mountain raiders' region handler, with no gangs or escape places here.
                var bandits = new GameObject("OgreMountainBanditsHandler");
                new GameObject("EscapeLocations").transform.SetParent(bandits.transform);
                new GameObject("Gangs").transform.SetParent(bandits.transform);
                bandits.AddComponent<OgreMountainBanditsHandler>();
                UnityEngine.Object.FindObjectOfType<LootHandler>().prefab_lootBag = Resources.Load<GameObject>("LootBag");
                // Each cinematic's objects stand in a child "c_{id}_..." of the cinematic master.
                var cinematics = UnityEngine.Object.FindObjectOfType<CinematicMaster3000>().transform;
                foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.dataPath, "Resources", "Cinematics"), "Cinematic_*.xml"))
                {
                    var c = new GameObject("c_" + System.IO.Path.GetFileNameWithoutExtension(file).Substring("Cinematic_".Length) + "_Cinematic");
                    c.transform.SetParent(cinematics);
                    c.SetActive(false);
                }
            });
            // The scenes that GameHandler loads beside "Base".
            EngineHost.RegisterScene("AudioAreas", () =>
            {
                foreach (string loop in new[] { "CityLoop", "RiverLoop", "SeaLoop" }) new GameObject(loop, typeof(AudioSource));
            });
            EngineHost.RegisterScene("DialogueCameraPositions", () => new GameObject("DialogueCameraPositions"));
            // The open world's tiles: where a new game starts, Eastfield and the woods camp (the carts' stop).
            // The level is not written: a blank ground stands in for it, at the height of the tile's data (Data/XMLs).
            EngineHost.RegisterScene("8_14", () => Ground(8, 14, 55));
            EngineHost.RegisterScene("16_1", () => Ground(16, 1, 35));
            EngineHost.RegisterScene("6_12", () => Ground(6, 12, 40));
            EngineHost.RegisterScene("OnlineAreas", () =>
            {
                // One area where playing online is possible: a box of 400 x 400 round the start.
                var areas = new GameObject("OnlineAreas", typeof(OnlineAreasChecker));
                var box = new GameObject("OnlineArea", typeof(TriggerBox)).transform;
                box.SetParent(areas.transform);
                box.position = new Vector3(850, 55, 1450); // where a new game starts (SaveHandler)
                box.localScale = new Vector3(400, 100, 400);
            });
        }

        // One walkable box over the 100 x 100 tile, its top at the given height, as the path finder reads it.
        static void Ground(int x, int y, float height)
        {
            var ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("pf_walkable") };
            ground.transform.position = new Vector3(x * 100 + 50, height - 0.5f, y * 100 + 50);
            ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
            ground.AddComponent<PathFinderTerrain>().walkable = true;
        }

        static void Roots(Type[] types)
        {
            // The scene's canvas, which CBUI holds and the UI is built under.
            var canvas = new GameObject("Canvas", typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler), typeof(UnityEngine.UI.GraphicRaycaster));
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            var cbui = new GameObject("CBUI").AddComponent<LUI.CBUI>();
            cbui.canvas = canvas.GetComponent<Canvas>();
            cbui.canvasRect = canvas.GetComponent<RectTransform>();
            cbui.cursorTextures = new Texture2D[5]; // the five mouse cursors (art)
            foreach (Type t in types) new GameObject(t.Name, t);
            // The sound system's sources and mixer groups.
            var audio = UnityEngine.Object.FindObjectOfType<AudioHandler>();
            if (audio != null)
            {
                var mixer = new UnityEngine.Audio.AudioMixer();
                UnityEngine.Audio.AudioMixerGroup Group() => new UnityEngine.Audio.AudioMixerGroup { audioMixer = mixer };
                AudioSource Source(string name) { var s = new GameObject(name).AddComponent<AudioSource>(); s.transform.SetParent(audio.transform); return s; }
                audio.audioMixer = mixer;
                audio.audioMixerGroup_Master = Group(); audio.audioMixerGroup_Sounds = Group(); audio.audioMixerGroup_Music = Group();
                audio.audioMixerGroup_Ambience = Group(); audio.audioMixerGroup_Dialogue = Group();
                audio.audiosource_music = Source("Music"); audio.audiosource_battlemusic = Source("BattleMusic");
                audio.seaLoop = Source("SeaLoop"); audio.riverLoop = Source("RiverLoop"); audio.cityLoop = Source("CityLoop");
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Application.quitRequested; i++) EngineHost.Step(FrameLength);
        }
    }
}
