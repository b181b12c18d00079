/*
 * Loads, applies and saves the game's video settings as one Options object stored as JSON in
 * Data/Options/video.txt under Application.dataPath. Start reads the file, falls back to defaults
 * when it is missing or unreadable, and fills zero-valued fields the stored JSON may lack. On the
 * first Update the options are completed again and pushed out by ApplyOptions, which sanitizes
 * them, drives QualitySettings, the screen, the camera and its post-processing profile, the UI
 * canvas scalers and the terrain, then writes the file back. The options UI feeds new values in
 * through SetOptionsFromUI, and motion blur is switched separately by ToggleMotionBlur.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static UnityEngine.Screen;
using static UnityEngine.UI.LayoutElement;

public class VideoOptions : MonoBehaviour
{
    public static VideoOptions instance;
    [System.Serializable]
    public class Options
    {
        /// <summary>
        /// Serialized whole by JsonUtility; fields absent from a stored file keep their default
        /// values, usually 0 or false, which CheckMissingOptions and SetNullOptions treat as unset.
        /// </summary>
        public int textureQuality, shadowDistance, targetFps = 60, characterFade;
        public bool vsync, fullscreen;
        public Vector2 screenResolution;
        public float drawDistance;
        public int fov;
        public bool motionBlur, antiAliasing;
        public float UIScale, brightness;
        public bool ambientOcclusion, bloom, chromaticAberration, depthOfField;
        public int terrainDetailDistance;
        public bool disableCameraSway;
        public int npcLoadLimit;
        public bool disableBackgroundNpcs;
        public int pathfindingQuality;
        public int npcWanderingFrequency;
        public float cameraHeight;
        public float dynamicResolutionScale;
    }
    public Options options;
    /// <summary>
    /// These bounds are used when clamping the stored value and again just before the buffers are
    /// resized.
    /// </summary>
    public const float MinDynamicResolutionScale = 0.5f;
    public const float MaxDynamicResolutionScale = 1f;
    public const float DefaultDynamicResolutionScale = 1f;
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        Load();
    }

    /// <summary>
    /// lateStart marks that the one-time apply on the first frame has run; enableMBDelay holds the
    /// seconds left before motion blur is switched on.
    /// </summary>
    private bool lateStart;
    private float enableMBDelay;
    // Update is called once per frame
    void Update()
    {
        // Counts down the delay armed by ToggleMotionBlur(true); 0.1 s at 60 fps runs out on about
        // the sixth frame, and only then is the MotionBlur setting activated.
        if (enableMBDelay > 0)
        {
            enableMBDelay -= 1 * Time.deltaTime;
            if (enableMBDelay <= 0)
            {
                if (CBCameraController.instance != null)
                {
                    PostProcessVolume pp = CBCameraController.instance.cam.gameObject.GetComponent<PostProcessVolume>();
                    PostProcessLayer ppl = CBCameraController.instance.cam.gameObject.GetComponent<PostProcessLayer>();

                    pp.profile.GetSetting<MotionBlur>().active = true;
                }
            }
        }
        // Applying on the first frame rather than in Start lets the camera, UI and terrain objects
        // of the loaded scene run their own Awake and Start before ApplyOptions reaches them.
        if (!lateStart)
        {
            lateStart = true;
            CheckMissingOptions();
            ApplyOptions();
        }
    }

    /// <summary>
    /// Zero in these fields stands for a value the JSON did not supply, so a stored 0 cannot
    /// survive here. The fill values belong to this method alone: a file missing npcLoadLimit gets
    /// 10, while SetDefault uses 20.
    /// </summary>
    private void CheckMissingOptions()
    {
        if (options.fov == 0)
        {
            options.fov = 75;
        }
        if (options.npcLoadLimit == 0)
        {
            options.npcLoadLimit = 10;
        }
        if (options.pathfindingQuality == 0)
        {
            options.pathfindingQuality = 3;
        }
        if (options.npcWanderingFrequency == 0)
        {
            options.npcWanderingFrequency = 3;
        }
        if(options.characterFade == 0)
        {
            options.characterFade = 2;
        }
        if (options.dynamicResolutionScale == 0f)
        {
            options.dynamicResolutionScale = DefaultDynamicResolutionScale;
        }
    }
    /// <summary>
    /// A parse failure is handled like a null result and yields defaults without saving, so an
    /// unreadable file is only replaced when ApplyOptions saves on the first frame.
    /// </summary>
    void Load()
    {
        if (File.Exists(Application.dataPath + "/Data/Options/video.txt"))
        {
            string fileText = System.IO.File.ReadAllText(Application.dataPath + "/Data/Options/video.txt");
            try
            {
                options = JsonUtility.FromJson<Options>(fileText);
            }
            catch (Exception)
            {
                options = null;
            }
            if (options == null)
            {
                SetDefault();
            }
        }
        else
        {
            // A missing file is written out straight away with the defaults.
            SetDefault();
            Save();
        }
        CheckMissingOptions();
    }
    /// <summary>
    /// Creates Data and Data/Options as needed, then deletes and rewrites video.txt with a single
    /// line of JSON holding the whole Options object.
    /// </summary>
    void Save()
    {
        if (!System.IO.Directory.Exists(Application.dataPath + "/Data"))
        {
            System.IO.Directory.CreateDirectory(Application.dataPath + "/Data");
        }
        if (!System.IO.Directory.Exists(Application.dataPath + "/Data/Options"))
        {
            System.IO.Directory.CreateDirectory(Application.dataPath + "/Data/Options");
        }
        if (System.IO.File.Exists(Application.dataPath + "/Data/Options/video.txt"))
        {
            System.IO.File.Delete(Application.dataPath + "/Data/Options/video.txt");
        }

        StreamWriter streamWriter = System.IO.File.CreateText(Application.dataPath + "/Data/Options/video.txt");
        streamWriter.WriteLine(JsonUtility.ToJson(options));
        streamWriter.Close();
    }
    /// <summary>
    /// Replaces options wholesale from the UI widgets, so fields with no widget here,
    /// textureQuality and motionBlur, reset to 0 and false. Slider floats are truncated for int
    /// fields, and brightness too, so 12.7 is stored as 12. The fade toggle maps to 2 or 1, both
    /// nonzero, so it is never refilled. Nothing is applied or saved until ApplyOptions runs.
    /// </summary>
    public void SetOptionsFromUI()
    {
        options = new Options
        {
            shadowDistance = (int)UI_Options.instance.video_slider_shadowDistance.GetValue(),
            brightness = (int)UI_Options.instance.video_slider_brightness.GetValue(),
            fullscreen = UI_Options.instance.video_toggle_fullScreen.isOn,
            antiAliasing = UI_Options.instance.video_toggle_antialiasing.isOn,
            bloom = UI_Options.instance.video_toggle_bloom.isOn,
            depthOfField = UI_Options.instance.video_toggle_depthOfField.isOn,
            chromaticAberration = UI_Options.instance.video_toggle_chromaticAberration.isOn,
            ambientOcclusion = UI_Options.instance.video_toggle_ambientOcclusion.isOn,
            disableCameraSway = UI_Options.instance.video_toggle_disableCameraSway.isOn,
            screenResolution = UI_Options.instance.video_screenResolution,
            vsync = UI_Options.instance.video_toggle_vsync.isOn,
            characterFade = UI_Options.instance.video_toggle_characterFade.isOn ? 2 : 1,
            disableBackgroundNpcs = UI_Options.instance.video_toggle_disableBackgroundNpcs.isOn,
            targetFps = (int)UI_Options.instance.video_slider_targetframerate.GetValue(),
            pathfindingQuality = (int)UI_Options.instance.video_slider_pfinderQuality.GetValue(),
            npcLoadLimit = (int)UI_Options.instance.video_slider_npcLoadLimit.GetValue(),
            npcWanderingFrequency = (int)UI_Options.instance.video_slider_npcWanderingFrequency.GetValue(),
            terrainDetailDistance = (int)UI_Options.instance.video_slider_terrainDetailDistance.GetValue(),
            fov = (int)UI_Options.instance.video_slider_fov.GetValue(),
            drawDistance = UI_Options.instance.video_slider_viewDistance.GetValue(),
            UIScale = UI_Options.instance.video_slider_uiScaleFactor.GetValue(),
            cameraHeight = UI_Options.instance.video_slider_cameraHeight.GetValue(),
            dynamicResolutionScale = UI_Options.instance.video_slider_dynamicResolutionScale.GetValue()
        };
    }
    public void SetDefault()
    {
        // The starting resolution is the last entry of Screen.resolutions.
        Vector2 maxResolution = new Vector2(Screen.resolutions[Screen.resolutions.Length-1].width, Screen.resolutions[Screen.resolutions.Length - 1].height);
        options = new Options
        {
            textureQuality = 0,
            fullscreen = true,
            motionBlur = false,
            antiAliasing = true,
            bloom = true,
            ambientOcclusion = true,
            depthOfField = true,
            chromaticAberration = true,
            shadowDistance = 50,
            screenResolution = maxResolution,
            targetFps = 60,
            npcLoadLimit = 20,
            npcWanderingFrequency = 2,
            characterFade = 2,
            terrainDetailDistance = 60,
            drawDistance = 1f,
            UIScale = 1f,
            brightness = 0f,
            vsync = false,
            fov = 75,
            disableCameraSway = false,
            disableBackgroundNpcs = false,
            pathfindingQuality = 3,
            cameraHeight = 0f,
            dynamicResolutionScale = DefaultDynamicResolutionScale
        };
    }

    /// <summary>
    /// Disabling takes effect on the camera's profile at once; enabling only arms the 0.1 s delay
    /// that Update completes. Neither path changes options.motionBlur.
    /// </summary>
    public void ToggleMotionBlur(bool t)
    {
        if (!t)
        {
            if (CBCameraController.instance != null)
            {
                PostProcessVolume pp = CBCameraController.instance.cam.gameObject.GetComponent<PostProcessVolume>();
                PostProcessLayer ppl = CBCameraController.instance.cam.gameObject.GetComponent<PostProcessLayer>();

                pp.profile.GetSetting<MotionBlur>().active = t;
            }
        }
        else
        {
            enableMBDelay = 0.1f;
        }
    }
    /// <summary>
    /// Zero and out-of-range values are repaired and clamped first, because every later step reads
    /// the sanitized options and the final Save writes them back.
    /// </summary>
    public void ApplyOptions()
    {
        SetNullOptions();
        ClampOptions();
        if(CBCameraController.instance != null)
        {
            CBCameraController.instance.viewDistanceMultiplier = options.drawDistance;
        }
        QualitySettings.globalTextureMipmapLimit = options.textureQuality;
        QualitySettings.shadowDistance = options.shadowDistance;
        // Below 25 units shadows are switched off entirely: a distance of 20 disables them, while
        // 25 keeps all shadows.
        if(options.shadowDistance < 25)
        {
            QualitySettings.shadows = ShadowQuality.Disable;
        }
        else
        {
            QualitySettings.shadows = ShadowQuality.All;
        }
        // With vsync on, Unity uses the vsync count and typically ignores the target frame rate
        // set next.
        QualitySettings.vSyncCount = options.vsync ? 1 : 0;
        Application.targetFrameRate = options.targetFps;
        Screen.fullScreen = options.fullscreen;
        // ClampOptions has already raised the resolution to at least 1270 by 720.
        Screen.SetResolution((int)options.screenResolution.x, (int)options.screenResolution.y, options.fullscreen);

        ApplyDynamicResolutionScale();

        if (EnvironmentAreaHandler.instance != null)
        {
            EnvironmentAreaHandler.instance.speedUpTimer = 5;
            EnvironmentAreaHandler.instance.speedMultiplier = 10;
        }

        if (CBCameraController.instance != null)
        {
            CBCameraController.instance.cam.farClipPlane = 45;
            // While character creation is active the field of view is left alone; otherwise it is
            // held to 30–90 whatever the stored value.
            if (!UI_CharacterCreation.instance.active)
            {
                CBCameraController.instance.cam.fieldOfView = Mathf.Clamp(options.fov, 30, 90);
            }
            CBCameraController.instance.ClampZoom();
            CBCameraController.instance.ClampRot();
            // cameraHeight is clamped to -1..0.5, so the offset height runs from 0 to 1.5.
            CBCameraController.instance.lockedCameraOffset = new Vector3(0, 1 + options.cameraHeight, 0);

            PostProcessVolume mainPP = CBCameraController.instance.cam.gameObject.GetComponent<PostProcessVolume>();
            PostProcessLayer mainPPL = CBCameraController.instance.cam.gameObject.GetComponent<PostProcessLayer>();

            // Each effect block below sets the effect's active flag and gives it a new enabled
            // parameter whose value and override state both follow the option.
            DepthOfField dof = mainPP.profile.GetSetting<DepthOfField>();
            dof.active = options.depthOfField;
            UnityEngine.Rendering.PostProcessing.BoolParameter bdof = new UnityEngine.Rendering.PostProcessing.BoolParameter();
            bdof.value = options.depthOfField;
            bdof.overrideState = options.depthOfField;
            dof.enabled = bdof;

            Bloom bloom = mainPP.profile.GetSetting<Bloom>();
            bloom.active = options.bloom;
            UnityEngine.Rendering.PostProcessing.BoolParameter bbloom = new UnityEngine.Rendering.PostProcessing.BoolParameter();
            bbloom.value = options.bloom;
            bbloom.overrideState = options.bloom;
            bloom.enabled = bbloom;

            ChromaticAberration chrom = mainPP.profile.GetSetting<ChromaticAberration>();
            chrom.active = options.chromaticAberration;
            UnityEngine.Rendering.PostProcessing.BoolParameter bchrom = new UnityEngine.Rendering.PostProcessing.BoolParameter();
            bchrom.value = options.chromaticAberration;
            bchrom.overrideState = options.chromaticAberration;
            chrom.enabled = bchrom;

            AmbientOcclusion ao = mainPP.profile.GetSetting<AmbientOcclusion>();
            ao.active = options.ambientOcclusion;
            UnityEngine.Rendering.PostProcessing.BoolParameter bao = new UnityEngine.Rendering.PostProcessing.BoolParameter();
            bao.value = options.ambientOcclusion;
            bao.overrideState = options.ambientOcclusion;
            ao.enabled = bao;

            MotionBlur mb = mainPP.profile.GetSetting<MotionBlur>();
            mb.active = options.motionBlur;
            UnityEngine.Rendering.PostProcessing.BoolParameter bmb = new UnityEngine.Rendering.PostProcessing.BoolParameter();
            bmb.value = options.motionBlur;
            bmb.overrideState = options.motionBlur;
            mb.enabled = bmb;

            // Anti-aliasing is either FXAA or off.
            if (options.antiAliasing)
            {
                mainPPL.antialiasingMode = UnityEngine.Rendering.PostProcessing.PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
            }
            else
            {
                mainPPL.antialiasingMode = UnityEngine.Rendering.PostProcessing.PostProcessLayer.Antialiasing.None;
            }

            ColorGrading cg = mainPP.profile.GetSetting<ColorGrading>();
            cg.brightness.value = options.brightness;
        }

        // Reference width for the canvas scalers; a wider reference makes a width-matched UI draw
        // smaller. At scale 1 on a 1920-wide screen this gives 1920 - 700 + 700 = 1920, and at
        // scale 2 it gives 1920 - 1400 + 700 = 1220, which enlarges the UI. Below 1 the screen
        // width is not used: scale 0.9 gives 1920 + 1000 = 2920.
        int newReferenceResolutionWidth = 0;
        if (options.UIScale >= 1)
        {
            newReferenceResolutionWidth = ((int)(options.screenResolution.x - 1400 * (options.UIScale / 2))) + 700;
        }
        else
        {
            newReferenceResolutionWidth = 1920 + (int)(10000 * (1 - options.UIScale));

        }

        // Only the reference width changes, and each canvas keeps its own reference height; the
        // scene canvas and the persistent canvas get the same width.
        Vector2 ccsRef = LUI.CBUI.instance.canvas.GetComponent<CanvasScaler>().referenceResolution;
        LUI.CBUI.instance.canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(newReferenceResolutionWidth, ccsRef.y);
        ccsRef = LUI.CBUI.instance.dontDestroyCanvas.GetComponent<CanvasScaler>().referenceResolution;
        LUI.CBUI.instance.dontDestroyCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(newReferenceResolutionWidth, ccsRef.y);

        if(TerrainHandler.instance != null)
        {
            TerrainHandler.instance.SetTerrainDetailDistance(options.terrainDetailDistance);
        }

        Save();
    }

    /// <summary>
    /// Clamps again to 0.5–1, resizes the scalable buffers by the same factor in both directions,
    /// and lets the camera use dynamic resolution so the resize reaches its rendering.
    /// </summary>
    private void ApplyDynamicResolutionScale()
    {
        float clampedScale = Mathf.Clamp(options.dynamicResolutionScale, MinDynamicResolutionScale, MaxDynamicResolutionScale);
        ScalableBufferManager.ResizeBuffers(clampedScale, clampedScale);
        if (CBCameraController.instance != null && CBCameraController.instance.cam != null)
        {
            CBCameraController.instance.cam.allowDynamicResolution = true;
        }
    }
    /// <summary>
    /// Repairs zero and nonsense values before clamping. An out-of-range UI scale such as 5 becomes
    /// 1 rather than being clamped to 3, so the UIScale clamp in ClampOptions has nothing left to
    /// do on this path. A zero draw distance becomes 1, not the 0.3 floor.
    /// </summary>
    void SetNullOptions()
    {
        if (options.drawDistance == 0)
        {
            options.drawDistance = 1f;
        }
        if (options.terrainDetailDistance == 0)
        {
            options.terrainDetailDistance = 1;
        }
        if (options.dynamicResolutionScale == 0f)
        {
            options.dynamicResolutionScale = DefaultDynamicResolutionScale;
        }
        if (options.UIScale > 3f || options.UIScale < 0.05f)
        {
            options.UIScale = 1f;
        }
    }
    /// <summary>
    /// Bounds the numeric options; for example a targetFps of 300 is stored as 200 and one of 10 as
    /// 20.
    /// </summary>
    private void ClampOptions()
    {
        options.brightness = Mathf.Clamp(options.brightness, -20f, 100f);
        options.UIScale = Mathf.Clamp(options.UIScale, 0.05f, 3f);
        options.targetFps = Mathf.Clamp(options.targetFps, 20, 200);
        options.npcLoadLimit = Mathf.Clamp(options.npcLoadLimit, 5, 200);
        options.npcWanderingFrequency = Mathf.Clamp(options.npcWanderingFrequency, 1, 10);
        options.terrainDetailDistance = Mathf.Clamp(options.terrainDetailDistance, 1, 100);
        options.drawDistance = Mathf.Clamp(options.drawDistance, 0.3f, 1f);
        options.cameraHeight = Mathf.Clamp(options.cameraHeight, -1f, 0.5f);
        options.dynamicResolutionScale = Mathf.Clamp(options.dynamicResolutionScale, MinDynamicResolutionScale, MaxDynamicResolutionScale);
        //Set min resolution
        if (options.screenResolution.x < 1270 || options.screenResolution.y < 720)
        {
            // If either dimension is under the minimum, both are replaced, so 1920 by 600 becomes
            // 1270 by 720.
            Debug.Log("Clamped resolution " + options.screenResolution);
            options.screenResolution = new Vector2(1270, 720);
        }
    }
}
