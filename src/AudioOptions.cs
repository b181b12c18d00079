/*
 * Stores the player's audio settings as JSON in the game's data folder and pushes them into the
 * audio mixers. Awake publishes the static instance, and Start loads the file or writes defaults.
 * The first Update then applies the settings, so mixer levels are set only after loading.
 * ApplyOptions converts each 0–100 value to a mixer level and saves, so every apply also rewrites
 * the file. SetOptionsFromUI copies the tab's controls in before such an apply.
 */
using System.IO;
using UnityEngine;


public class AudioOptions : MonoBehaviour {

    public static AudioOptions instance;

    [System.Serializable]
    public class Options {
        public int master;
        public int sfx;
        public int music;
        public int ambience;
        public int dialogue;

        public bool muteAll;

        public bool chatMessageNotifications;
    }

    public Options options;

    /// <summary>
    /// Set on the first Update so ApplyOptions runs once, a frame after Start has loaded the
    /// options.
    /// </summary>
    bool lateStart;

    void Awake() {
        instance = this;
    }

    void Start() {
        Load();
    }

    void Update() {
        if (!lateStart) {
            lateStart = true;
            ApplyOptions();
        }
    }

    void Load() {
        // A missing file is treated as a first run: defaults are written out at once, so the next
        // load finds a file.
        if (File.Exists(Application.dataPath + "/Data/Options/audio.txt")) {
            string content = File.ReadAllText(Application.dataPath + "/Data/Options/audio.txt");
            options = JsonUtility.FromJson<Options>(content);
        } else {
            SetDefault();
            Save();
        }
    }
    void Save() {

        if (!Directory.Exists(Application.dataPath + "/Data")) {
            Directory.CreateDirectory(Application.dataPath + "/Data");
        }
        if (!Directory.Exists(Application.dataPath + "/Data/Options")) {
            Directory.CreateDirectory(Application.dataPath + "/Data/Options");
        }
        // The old file is deleted before File.CreateText writes a single line of JSON in its
        // place.
        if (File.Exists(Application.dataPath + "/Data/Options/audio.txt")) {
            File.Delete(Application.dataPath + "/Data/Options/audio.txt");
        }
        StreamWriter sw = File.CreateText(Application.dataPath + "/Data/Options/audio.txt");
        sw.WriteLine(JsonUtility.ToJson(options));
        sw.Close();
    }
    /// <summary>
    /// Builds a fresh Options from the tab's controls; master and dialogue, which the tab has no
    /// control for, keep their values.
    /// </summary>
    public void SetOptionsFromUI() {
        options = new Options {
            master = options.master,
            dialogue = options.dialogue,
            sfx = (int) UI_Options.instance.audio_slider_sounds.GetValue(),
            music = (int) UI_Options.instance.audio_slider_music.GetValue(),
            ambience = (int) UI_Options.instance.audio_slider_ambience.GetValue(),
            muteAll = UI_Options.instance.audio_toggle_muteall.isOn,
            chatMessageNotifications = UI_Options.instance.audio_toggle_chatMessageNotifications.isOn,
        };
    }

    /// <summary>
    /// muteAll is left unset here, so the defaults start unmuted, and master starts at 0.
    /// </summary>
    public void SetDefault() {
        options = new Options {
            master = 0,
            sfx = 70,
            music = 70,
            ambience = 70,
            dialogue = 70,

            chatMessageNotifications = true,
        };
    }

    /// <summary>
    /// Maps a 0–100 slider to decibels. 0 gives -80; anything else gives -20 + value/100 × 25,
    /// truncated toward zero. Example: 70 gives -20 + 17.5 = -2.5, stored as -2; 100 gives 5; 1
    /// gives -19.75, stored as -19.
    /// </summary>
    int GetAudioVolumeFromSliderValue(int sliderValue) {
        if (sliderValue == 0) {
            return -80;
        }
        return (int) (-20f + (((float) sliderValue / 100f) * 25f));
    }

    public void ApplyOptions() {
        // Muting writes -80 to each exposed parameter without touching the stored slider values,
        // so unmuting restores the earlier levels.
        if (options.muteAll) {
            AudioHandler.instance.audioMixerGroup_Sounds.audioMixer.SetFloat("volSFX", -80f);

            AudioHandler.instance.audioMixerGroup_Music.audioMixer.SetFloat("volMusic", -80f);

            AudioHandler.instance.audioMixerGroup_Ambience.audioMixer.SetFloat("volAmbience", -80f);

            AudioHandler.instance.audioMixerGroup_Ambience.audioMixer.SetFloat("volDialogue", -80f);
        } else {
            AudioHandler.instance.audioMixerGroup_Sounds.audioMixer.SetFloat("volSFX", GetAudioVolumeFromSliderValue(options.sfx));

            AudioHandler.instance.audioMixerGroup_Music.audioMixer.SetFloat("volMusic", GetAudioVolumeFromSliderValue(options.music));

            AudioHandler.instance.audioMixerGroup_Ambience.audioMixer.SetFloat("volAmbience", GetAudioVolumeFromSliderValue(options.ambience));

            AudioHandler.instance.audioMixerGroup_Ambience.audioMixer.SetFloat("volDialogue", GetAudioVolumeFromSliderValue(options.dialogue));
        }

        Save();
    }

    void ClampOptions() {

    }
}
