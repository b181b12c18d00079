using System.IO;
using UnityEngine;

/// <summary>
/// Loads, saves and applies accessibility options kept as JSON in Data/Options/accessibility.txt
/// under the application data path: dialogue read aloud and the voice for it.
/// </summary>
public class AccessibilityOptions : MonoBehaviour
{
    public static AccessibilityOptions instance;

    [System.Serializable]
    public class Options
    {
        public bool dialogueTTS;
        public string ttsVoice = "";
    }

    public Options options;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Load();
    }

    /// <summary>
    /// A missing file writes the defaults to disk.
    /// </summary>
    void Load()
    {
        if (File.Exists(Application.dataPath + "/Data/Options/accessibility.txt"))
        {
            options = JsonUtility.FromJson<Options>(File.ReadAllText(Application.dataPath + "/Data/Options/accessibility.txt"));
        }
        else
        {
            SetDefault();
            Save();
        }
    }

    void Save()
    {
        Directory.CreateDirectory(Application.dataPath + "/Data/Options");
        File.WriteAllText(Application.dataPath + "/Data/Options/accessibility.txt", JsonUtility.ToJson(options) + "\n");
    }

    /// <summary>
    /// Widgets that the accessibility tab has not built keep the current value.
    /// </summary>
    public void SetOptionsFromUI()
    {
        options = new Options
        {
            dialogueTTS = UI_Options.instance.accessibility_toggle_dialogueTTS != null ? UI_Options.instance.accessibility_toggle_dialogueTTS.isOn : options.dialogueTTS,
            ttsVoice = UI_Options.instance.accessibility_TTSVoice ?? options.ttsVoice,
        };
    }

    public void SetDefault()
    {
        options = new Options();
    }

    /// <summary>
    /// Switching read-aloud off stops a line that is being read.
    /// </summary>
    public void ApplyOptions()
    {
        if (!options.dialogueTTS && AudioHandler.instance != null)
        {
            AudioHandler.instance.EndDialogueTTS();
        }
        Save();
    }
}
