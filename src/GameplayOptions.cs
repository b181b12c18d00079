/*
 * Keeps the gameplay options as JSON in Data/Options/gameplay.txt under the game's data folder.
 * Start loads the file, writing defaults when it is missing or when autoSave is false. On the
 * first Update the options are clamped and saved again. SetOptionsFromUI rebuilds the options from
 * the options-screen controls, after which ApplyOptions clamps and writes them.
 */
using System.IO;
using UnityEngine;

public class GameplayOptions : MonoBehaviour
{
    public static GameplayOptions instance;
    
    public Options options;

    /// <summary>
    /// Makes Update apply the options only once, on the first frame after Start has loaded them.
    /// </summary>
    private bool lateStart;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Load();
    }

    void Update()
    {
        if (!lateStart)
        {
            lateStart = true;
            ApplyOptions();
        }
    }

    void Load()
    {
        if (File.Exists(Application.dataPath + "/Data/Options/gameplay.txt"))
        {
            string json = File.ReadAllText(Application.dataPath + "/Data/Options/gameplay.txt");

            options = JsonUtility.FromJson<Options>(json);

            // A stored autoSave of false is treated as a reset: the file is overwritten with
            // defaults.
            if (!options.autoSave)
            {
                SetDefault();
                Save();
            }
        }
        else
        {
            SetDefault();
            Save();
        }
    }

    void Save()
    {
        if (!Directory.Exists(Application.dataPath + "/Data"))
        {
            Directory.CreateDirectory(Application.dataPath + "/Data");
        }

        if (!Directory.Exists(Application.dataPath + "/Data/Options"))
        {
            Directory.CreateDirectory(Application.dataPath + "/Data/Options");
        }

        // The old file is deleted and a new one created, so each save writes the whole object
        // fresh.
        if (File.Exists(Application.dataPath + "/Data/Options/gameplay.txt"))
        {
            File.Delete(Application.dataPath + "/Data/Options/gameplay.txt");
        }

        StreamWriter writer = File.CreateText(Application.dataPath + "/Data/Options/gameplay.txt");

        writer.WriteLine(JsonUtility.ToJson(options));

        writer.Close();
    }

    public void SetOptionsFromUI()
    {
        // A fresh object is built, so fields not read from the UI fall back to their defaults:
        // playerReplyTime becomes 0, which ClampOptions raises to 0.4, and the other unset flags
        // become false.
        options = new Options();
        options.cameraRotationSpeedMultiplier = UI_Options.instance.gameplay_slider_cameraRotationSpeed.GetValue();
        options.autoRetaliate = UI_Options.instance.gameplay_toggle_autoretaliate.isOn;
        options.showSelectedAbilities = UI_Options.instance.gameplay_toggle_showselectedabilities.isOn;
        options.showXpTrackers = UI_Options.instance.gameplay_toggle_showXpTrackers.isOn;
        options.autoSave = true;
        options.showTimeStampsInChat = UI_Options.instance.gameplay_toggle_showTimeStampsInChat.isOn;
        options.showClosestWaypointMarker = false;
        options.hideDamageNumbers = UI_Options.instance.gameplay_toggle_showDamageNumbers.isOn;
        options.lockMinimapNorth = UI_Options.instance.gameplay_toggle_lockMinimapNorth.isOn;
    }

    public void SetDefault()
    {
        Vector2 optimalResolution = new Vector2(Screen.resolutions[Screen.resolutions.Length-1].width, Screen.resolutions[Screen.resolutions.Length-1].height);
        
        options = new Options();
        options.playerReplyTime = 4f;
        options.showPlayerInDialogue = false;
        options.autoRetaliate = true;
        options.showSelectedAbilities = true;
        options.showXpTrackers = true;
        options.showQuestHelperArrows = false;
        options.showPathMarkers = false;
        options.autoSave = true;
        options.showTimeStampsInChat = true;
        options.showClosestWaypointMarker = false;
        options.lockMinimapNorth = false;
        options.cameraRotationSpeedMultiplier = 1f;
        options.hideDamageNumbers = false;
    }

    public void ApplyOptions()
    {
        ClampOptions();
        
        Save();
    }

    void ClampOptions()
    {
        // For example, a reply time of 10 becomes 6 and a rotation multiplier of 0.2 becomes 0.5.
        options.playerReplyTime = Mathf.Clamp(options.playerReplyTime, .4f, 6);
        options.cameraRotationSpeedMultiplier = Mathf.Clamp(options.cameraRotationSpeedMultiplier, .5f, 1.5f);
    }
    
    [System.Serializable]
    public class Options
    {
        public float playerReplyTime;
        public bool showPlayerInDialogue;
        public bool autoRetaliate;
        public bool showSelectedAbilities;
        public bool showQuestHelperArrows;
        public bool showXpTrackers;
        public bool showPathMarkers;
        public bool autoSave = true;
        public bool showTimeStampsInChat;
        public bool hideDamageNumbers;
        public bool showClosestWaypointMarker;
        public bool lockMinimapNorth;
        public float cameraRotationSpeedMultiplier;
    }
}
