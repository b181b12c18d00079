/*
 * Acts as one shared audio hub for the game: a pool of positioned AudioSources for sound effects,
 * a looping music source with a battle-music twin, and per-id ambience sources that fade in and
 * out. ManualStart builds all the sources and, outside the main menu, starts timed checks that
 * read the player's position against MusicArea volumes and the map to choose music and ambience
 * ids. Update then does the frame-by-frame fading, ducking and countdowns. Per-id volumes come
 * from setting lines read through FileReader. Sound ids are plain ints that map to Resources paths
 * under "Audio/".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;

public class AudioHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so when more than one handler wakes, the last one to do so is the one
    /// other code reaches.
    /// </summary>
    public static AudioHandler instance;
    /// <summary>Named sound ids; the gravebolt pair as NPC.Death plays them, the rest free ids above the highest one used (1144).</summary>
    public static class Sound
    {
        public const int beartrapsnap = 1145, graveboltcast = 1098, gravehit = 1097, gangrenedamage = 1148, vulnerablefire = 1149, dreadlevoicanarcing = 1150;
    }
    /// <summary>
    /// Tracks one started sound; timer begins at the clip length in seconds and Update counts it
    /// down, removing the entry at zero.
    /// </summary>
    public class PlayingSound 
    {
        public int id;
        public float timer;
        internal AudioSource audiosource;
    }
    /// <summary>
    /// Pairs an ambience AudioSource with the id it was loaded for, so Update can look up that id's
    /// volume cap.
    /// </summary>
    public class PlayingAmbience
    {
        public AudioSource a;
        public int id;
    }
    /// <summary>
    /// Cache of effect clips by id; a failed Resources.Load is stored as null too, so a missing id
    /// is not requested again.
    /// </summary>
    public Dictionary<int, AudioClip> loadedClips = new Dictionary<int, AudioClip>();
    public Dictionary<int, AudioClip> loadedMusic = new Dictionary<int, AudioClip>();
    public Dictionary<int, AudioClip> loadedAmbience = new Dictionary<int, AudioClip>();
    /// <summary>
    /// Volume per id parsed from settings lines; ids with no entry play at 1 via the lookups below.
    /// </summary>
    public Dictionary<int, float> audioVolumeSettings = new Dictionary<int, float>();
    public Dictionary<int, float> musicVolumeSettings = new Dictionary<int, float>();
    public Dictionary<int, float> ambienceVolumeSettings = new Dictionary<int, float>();
    /// <summary>
    /// Effect sources built by SetupSounds; GetClip hands out the one at currentObjectIndex and
    /// Play advances it round-robin.
    /// </summary>
    public List<AudioSource> objectPool = new List<AudioSource>();
    public AudioSource audiosource_music;
    public AudioSource audiosource_battlemusic;
    public AudioMixer audioMixer;
    public AudioMixerGroup audioMixerGroup_Master;
    public AudioMixerGroup audioMixerGroup_Sounds;
    public AudioMixerGroup audioMixerGroup_Music;
    public AudioMixerGroup audioMixerGroup_Ambience;
    public AudioMixerGroup audioMixerGroup_Dialogue;
    /// <summary>
    /// While above zero, every fade in Update moves an extra 1 volume unit per second;
    /// SpeedUpTransition sets it to 0.5 s.
    /// </summary>
    private float speedUpTimer;
    private int currentObjectIndex;
    private GameObject TTSDialogueAudioGameObject;
    /// <summary>
    /// Ids that may not overlap themselves: Play2DSound and PlaySound skip them while an entry for
    /// the id is still in playingSounds.
    /// </summary>
    public List<int> singleSounds = new List<int>();
    /// <summary>
    /// Ids whose playback ducks the music for the clip's length through lowermusictimer.
    /// </summary>
    public List<int> lowerMusicSounds = new List<int>();
    public List<MusicArea> musicAreas = new List<MusicArea>();
    public List<PlayingSound> playingSounds = new List<PlayingSound>();
    private bool temporarilyDisableSounds;
    public GameObject currentDialogue;
    /// <summary>
    /// Seconds left during which Update pulls music volume toward 0.25; set by PlayDialogue and by
    /// Play for lowerMusicSounds.
    /// </summary>
    public float lowermusictimer;
    /// <summary>
    /// Set when an area with speedUpTransition triggered a fast fade, so that returning to map
    /// music also gets one fast fade; CheckMusic and CheckAmbience both set and clear it.
    /// </summary>
    public bool speedUpTransitionToNormalMusicAfterCustomMusicAreaIWonderHowLongAVariableNameCanBeBrainlet;
    public void SpeedUpTransition() 
    {
        speedUpTimer = 0.5f;
    }
    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// In the MainMenu scene the handler starts itself; elsewhere ManualStart must run before any
    /// sound plays, because GetClip indexes objectPool, which only SetupSounds fills.
    /// </summary>
    private void Start()
    {
        if (gameObject.scene.name == "MainMenu") ManualStart();
        // Every 5 s after a 1 s delay, ResetCounter turns the running count into
        // averageSfxPer5sec, which PlaySound uses to shrink hearing range.
        InvokeRepeating("ResetCounter", 1, 5);
    }
    public int averageSfxPer5sec;
    public int soundCounter;
    /// <summary>
    /// Divides the count for the last 5 s window by 5 and truncates, then restarts the count; 133
    /// sounds give 26.6, stored as 26.
    /// </summary>
    private void ResetCounter()
    {
        averageSfxPer5sec = (int)(soundCounter / 5f);
        soundCounter = 0;
    }
    public void EndDialogueTTS() 
    {
        if (TTSDialogueAudioGameObject != null) Destroy(TTSDialogueAudioGameObject);
    }
    public void PlayDialogueTTS(string s, float delay) 
    {

    }
    /// <summary>
    /// Order matters: settings load first, then the effect pool and the two music sources are
    /// created; the timed checks need OpenWorldLoader's player, so they start only outside
    /// MainMenu, with CheckMusic and CheckAmbience first running after 3 s.
    /// </summary>
    public void ManualStart() 
    {
        SetupAudioSettings();
        SetupSounds();
        SetupMusic();
        SetupBattleMusic();
        if (gameObject.scene.name != "MainMenu") 
        {
            InvokeRepeating("UpdateSeaLoopVolume", 0, 0.2f);
            InvokeRepeating("UpdateRiverLoopVolume", 0, 0.2f);
            InvokeRepeating("UpdateCityLoopVolume", 0, 0.2f);
            InvokeRepeating("CheckMusic", 3, 0.2f);
            InvokeRepeating("CheckAmbience", 3, 0.2f);
            InvokeRepeating("UpdateSoundCooldowns", 1, 0.25f);
        }
        
    }
    private float combatTimer;
    /// <summary>
    /// Signature fits an AsyncOperation completion callback; the argument is not read. It looks up
    /// the three loop sources in the "AudioAreas" scene that the Update*LoopVolume methods drive.
    /// </summary>
    public void SetupAudioAreas(AsyncOperation o) 
    {
        cityLoop = Utils.GetGameObjectInScene("AudioAreas", "CityLoop").GetComponent<AudioSource>();
        riverLoop = Utils.GetGameObjectInScene("AudioAreas", "RiverLoop").GetComponent<AudioSource>();
        seaLoop = Utils.GetGameObjectInScene("AudioAreas", "SeaLoop").GetComponent<AudioSource>();
    }
    public AudioSource seaLoop;
    public AudioSource riverLoop;
    public AudioSource cityLoop;
    /// <summary>
    /// Each setting line is split on commas as "id,volume". All three tables are cleared first; any
    /// parse failure or repeated id throws, is logged, and leaves the tables holding only the lines
    /// read before it.
    /// </summary>
    public void SetupAudioSettings() 
    {
        audioVolumeSettings.Clear();
        musicVolumeSettings.Clear();
        ambienceVolumeSettings.Clear();
        try 
        {
            foreach (string setting in FileReader.instance.ReadAudioClipSettings())
            {
                audioVolumeSettings.Add(System.Convert.ToInt32(setting.Split(',')[0]), Utils.ConvertStringToFloat(setting.Split(',')[1]));
            }
            foreach (string setting in FileReader.instance.ReadMusicSettings())
            {
                musicVolumeSettings.Add(System.Convert.ToInt32(setting.Split(',')[0]), Utils.ConvertStringToFloat(setting.Split(',')[1]));
            }
            foreach (string setting in FileReader.instance.ReadAmbienceSettings())
            {
                ambienceVolumeSettings.Add(System.Convert.ToInt32(setting.Split(',')[0]), Utils.ConvertStringToFloat(setting.Split(',')[1]));
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed to setup audiosettings :" + e);
        }
        
    }
    /// <summary>
    /// Stops every tracked source with this id, but leaves the playingSounds entries, so
    /// SoundIsPlaying stays true until their timers run out.
    /// </summary>
    public void StopSound(int id) 
    {
        if (SoundIsPlaying(id)) 
        {
            foreach (PlayingSound p in playingSounds) 
            {
                if (p != null && p.id == id) 
                {
                    if (p.audiosource != null) 
                    {
                        p.audiosource.Stop();
                        Debug.Log("Stopping sound");
                    }
                }
            }
        }
        else 
        {
            Debug.Log("not fond");
        }
    }
    /// <summary>
    /// Builds 50 fully 3D sources under this object with linear rolloff between 25 and 75 units and
    /// no Doppler; audioMixerGroup_Sounds must already be assigned, since it is copied onto each
    /// source here.
    /// </summary>
    private void SetupSounds()
    {
        lowerMusicSounds = new List<int> { 44 };
        singleSounds = new List<int> { 3, 85, 525, 480, 481, 482, 533, 639, 640, 641, 642, 643, 832, 43, 1064, 1140 };
        for (int i = 0; i < 50; i++) 
        {
            GameObject gameobject = new GameObject("Sound " + i.ToString());
            DontDestroyOnLoad(gameobject);
            gameobject.transform.SetParent(transform);
            gameobject.transform.localPosition = Vector3.zero;

            AudioSource audioSource = gameobject.AddComponent<AudioSource>();

            audioSource.spatialBlend = 1;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
            audioSource.maxDistance = 75;
            audioSource.minDistance = 25;
            audioSource.bypassEffects = false;
            audioSource.dopplerLevel = 0;
            audioSource.outputAudioMixerGroup = audioMixerGroup_Sounds;
            // Spread curve over normalised distance: 0.5 (180 degrees) up to 0.125 of maxDistance,
            // falling to 0 by 0.25, so nearby sounds are wide and farther ones become point
            // sources.
            AnimationCurve curve = new AnimationCurve(
                new Keyframe(0, 0.5f), new Keyframe(0.125f, 0.5f), new Keyframe(0.25f, 0));
            audioSource.SetCustomCurve(AudioSourceCurveType.Spread, curve);

            objectPool.Add(audioSource);
        }
    }
    /// <summary>
    /// Only Play2DSound and PlaySound check this flag; music, ambience and dialogue keep playing.
    /// </summary>
    internal void DisableSounds()
    {
        temporarilyDisableSounds = true;
    }
    internal void EnableSounds()
    {
        temporarilyDisableSounds = false;
    }
    /// <summary>
    /// Replaces any running dialogue with a new 2D source on the dialogue mixer group. A missing
    /// clip leaves no dialogue at all, since the old one is destroyed first. With a 4 s clip and 1
    /// s delay, and the dialogue option above zero, music is ducked for 5 s.
    /// </summary>
    public void PlayDialogue(int id, float delay)
    {
        if (currentDialogue != null) Destroy(currentDialogue);
        AudioClip clip = Resources.Load<AudioClip>("Audio/Dialogue/" + id.ToString());
        if (clip != null) 
        {
            GameObject gameobject = new GameObject("Dialogue " + id.ToString());
            currentDialogue = gameobject;
            DontDestroyOnLoad(gameobject);
            gameobject.transform.SetParent(transform);
            gameobject.transform.localPosition = Vector3.zero;

            AudioSource a = gameobject.AddComponent<AudioSource>();
            a.outputAudioMixerGroup = AudioHandler.instance.audioMixerGroup_Dialogue;
            a.clip = clip;
            a.spatialBlend = 0;
            a.rolloffMode = AudioRolloffMode.Linear;
            a.maxDistance = 75;
            a.minDistance = 25;
            a.bypassEffects = false;
            a.dopplerLevel = 0;
            a.PlayDelayed(delay);
            if (AudioOptions.instance.options.dialogue > 0)
            {
                lowermusictimer = a.clip.length + delay;
            }
        }
    }
    /// <summary>
    /// Also clears lowermusictimer, so the music duck ends together with the dialogue.
    /// </summary>
    public void EndDialogue()
    {
        if (currentDialogue != null) Destroy(currentDialogue);
        lowermusictimer = 0;
    }
    /// <summary>
    /// Calls CBChecks on every area, then keeps the last area that is active, has a music id and
    /// contains the player, with priority at least the best so far. Because the best starts at 0,
    /// negative priorities never win; of two areas at priority 2, the later one in the list wins.
    /// </summary>
    public MusicArea GetMusicArea() 
    {
        int highestCurrentPriority = 0;
        MusicArea currentMusicArea = null;
        foreach (MusicArea m in musicAreas) 
        {
            if (m != null) 
            {
                m.CBChecks();
                bool w = m.active && m.gameObject.activeInHierarchy && m.musicId != 0 && Utils.ColliderContainsPoint(m.transform, OpenWorldLoader.instance.player.position) && m.priority >= highestCurrentPriority;
                if (w == true) 
                {
                    highestCurrentPriority = m.priority;
                    currentMusicArea = m;
                }
            }
        }
        return currentMusicArea;
    }
    /// <summary>
    /// Same selection as GetMusicArea, but requires a non-zero ambienceId instead of musicId.
    /// </summary>
    public MusicArea GetAmbienceArea()
    {
        int highestCurrentPriority = 0;
        MusicArea currentMusicArea = null;
        foreach (MusicArea m in musicAreas)
        {
            if (m != null)
            {
                m.CBChecks();
                bool w = m.active && m.gameObject.activeInHierarchy && m.ambienceId != 0 && Utils.ColliderContainsPoint(m.transform, OpenWorldLoader.instance.player.position) && m.priority >= highestCurrentPriority;
                if (w == true)
                {
                    highestCurrentPriority = m.priority;
                    currentMusicArea = m;
                }
            }
        }
        return currentMusicArea;
    }
    /// <summary>
    /// Unlike GetAmbienceArea, areas with ambienceId 0 are not skipped, so a winning area can
    /// return 0; with no matching area the result is also 0.
    /// </summary>
    public int GetMusicAreaAmbienceId()
    {
        int highestCurrentPriority = 0;
        int identifiedAmbienceId = 0;
        foreach (MusicArea m in musicAreas)
        {
            if (m != null)
            {
                m.CBChecks();
                bool w = m.active && m.gameObject.activeInHierarchy && Utils.ColliderContainsPoint(m.transform, OpenWorldLoader.instance.player.position) && m.priority >= highestCurrentPriority;
                if (w == true)
                {
                    highestCurrentPriority = m.priority;
                    identifiedAmbienceId = m.ambienceId;
                }
            }
        }
        return identifiedAmbienceId;
    }
    /// <summary>
    /// Runs every 0.2 s. An area's music overrides the map music; ChangeMusic ignores repeats of
    /// the current id, so calling it every tick only starts a change when the id differs.
    /// </summary>
    public void CheckMusic() 
    {
        MusicArea a = GetMusicArea();
        if (a != null) 
        {
            // The speedUpTimer check keeps this from re-arming the fast fade on every tick while
            // the player stays in the area.
            if (a.speedUpTransition && speedUpTimer <= 0) 
            {
                SpeedUpTransition();
                speedUpTransitionToNormalMusicAfterCustomMusicAreaIWonderHowLongAVariableNameCanBeBrainlet = true;
            }
            ChangeMusic(a.musicId);
        }
        else 
        {
            // Outside any music area, the music comes from the map at the player's map position.
            MapsHandler.Map m = MapsHandler.instance.GetMap(Utils.GetMapPos(OpenWorldLoader.instance.player.position));
            if (speedUpTransitionToNormalMusicAfterCustomMusicAreaIWonderHowLongAVariableNameCanBeBrainlet) 
            {
                SpeedUpTransition();
                speedUpTransitionToNormalMusicAfterCustomMusicAreaIWonderHowLongAVariableNameCanBeBrainlet = false;
            }
            ChangeMusic(m.music);
        }
    }
    /// <summary>
    /// Mirrors CheckMusic for ambience and shares the same flag and speedUpTimer with it, so
    /// whichever check runs first after leaving an area consumes the flag.
    /// </summary>
    public void CheckAmbience() 
    {
        MusicArea a = GetAmbienceArea();
        if (a != null)
        {
            if (a.speedUpTransition && speedUpTimer <= 0)
            {
                SpeedUpTransition();
                speedUpTransitionToNormalMusicAfterCustomMusicAreaIWonderHowLongAVariableNameCanBeBrainlet = true;
            }
            ChangeAmbience(a.ambienceId);
        }
        else
        {
            MapsHandler.Map m = MapsHandler.instance.GetMap(Utils.GetMapPos(OpenWorldLoader.instance.player.position));
            if (speedUpTransitionToNormalMusicAfterCustomMusicAreaIWonderHowLongAVariableNameCanBeBrainlet)
            {
                SpeedUpTransition();
                speedUpTransitionToNormalMusicAfterCustomMusicAreaIWonderHowLongAVariableNameCanBeBrainlet = false;
            }
            ChangeAmbience(m.ambience);
        }
    }
    /// <summary>
    /// The music source starts silent and looping; Update raises its volume once a clip has been
    /// loaded and assigned.
    /// </summary>
    private void SetupMusic() 
    {
        GameObject m = new GameObject("Music");
        DontDestroyOnLoad(m);
        m.transform.SetParent(transform);
        m.transform.localPosition = Vector3.zero;

        AudioSource m_music = m.AddComponent<AudioSource>();

        m_music.spatialBlend = 0;
        m_music.rolloffMode = AudioRolloffMode.Linear;
        m_music.maxDistance = 50;
        m_music.bypassEffects = false;
        m_music.dopplerLevel = 0;
        m_music.volume = 0;
        m_music.loop = true;
        m_music.outputAudioMixerGroup = audioMixerGroup_Music;

        audiosource_music = m_music;
    }
    /// <summary>
    /// Same setup as the music source; only the combat branch in Update changes its volume.
    /// </summary>
    private void SetupBattleMusic()
    {
        GameObject m = new GameObject("BattleMusic");
        DontDestroyOnLoad(m);
        m.transform.SetParent(transform);
        m.transform.localPosition = Vector3.zero;

        AudioSource m_music = m.AddComponent<AudioSource>();

        m_music.spatialBlend = 0;
        m_music.rolloffMode = AudioRolloffMode.Linear;
        m_music.maxDistance = 50;
        m_music.bypassEffects = false;
        m_music.dopplerLevel = 0;
        m_music.volume = 0;
        m_music.loop = true;
        m_music.outputAudioMixerGroup = audioMixerGroup_Music;

        audiosource_battlemusic = m_music;
    }
    /// <summary>
    /// Creates a silent, looping 2D source for one ambience id and lists it as current;
    /// LoadAmbience assigns the clip and starts playback when the async load finishes, and Update
    /// fades it in.
    /// </summary>
    private void SetupAmbience(int id)
    {
        GameObject m = new GameObject("Ambience " + id.ToString());
        DontDestroyOnLoad(m);
        m.transform.SetParent(transform);
        m.transform.localPosition = Vector3.zero;

        AudioSource m_music = m.AddComponent<AudioSource>();

        m_music.spatialBlend = 0;
        m_music.rolloffMode = AudioRolloffMode.Linear;
        m_music.maxDistance = 50;
        m_music.bypassEffects = false;
        m_music.dopplerLevel = 0;
        m_music.volume = 0;
        m_music.loop = true;
        LoadAmbience(id, m_music);
        m_music.outputAudioMixerGroup = audioMixerGroup_Ambience;
        currentAmbiences.Add(new PlayingAmbience { a = m_music, id = id });
    }
    /// <summary>
    /// Update calls this only after checking that loadedMusic already holds the id.
    /// </summary>
    private AudioClip GetMusic(int id) 
    {
        if (!loadedMusic.ContainsKey(id)) LoadMusic(id);
        return loadedMusic[id];
    }
    private AudioClip GetAmbience(int id)
    {
        return loadedAmbience[id];
    }
    /// <summary>
    /// Loads the clip into the pooled source at currentObjectIndex without advancing the index;
    /// Play advances it afterwards.
    /// </summary>
    private AudioSource GetClip(int id)
    {
        AudioSource source = objectPool[currentObjectIndex];
        source.clip = LoadClip(id);
        return source;
    }
    public AudioClip LoadClip(int id) 
    {
        if (loadedClips.ContainsKey(id)) 
        {
            return loadedClips[id];
        }
        AudioClip a = Resources.Load<AudioClip>("Audio/" + id.ToString());
        loadedClips.Add(id, a);
        return a;
    }
    /// <summary>
    /// A null pos leaves the source where its last use placed it. A clip in lowerMusicSounds
    /// extends the music duck to the longer of the time left and its own length.
    /// </summary>
    private void Play(int id, AudioSource source, Vector3 ? pos = null) 
    {
        if (pos != null) source.transform.position = pos.Value;
        source.Play();
        if (lowerMusicSounds.Contains(id)) 
        {
            lowermusictimer = Mathf.Max(lowermusictimer, source.clip.length);
        }
        currentObjectIndex++;
        // The index wraps after 24, so sources 0 to 24 are reused in turn and the 26th sound in a
        // row takes over the source of the 1st.
        if (currentObjectIndex > 24) currentObjectIndex = 0;
    }
    /// <summary>
    /// Plays without positional falloff (spatialBlend 0). Unlike PlaySound it does not check or set
    /// cooldowns or distance, and it plays even when the clip is null, though only a clip with a
    /// length is tracked in playingSounds.
    /// </summary>
    public void Play2DSound(int id, Vector3? pos = null) 
    {
        if (temporarilyDisableSounds) return;
        bool sound_is_already_playing = singleSounds.Contains(id) && SoundIsPlaying(id);
        if (!sound_is_already_playing) 
        {
            AudioSource source = GetClip(id);
            source.spatialBlend = 0;
            source.volume = audioVolumeSettings.ContainsKey(id) ? audioVolumeSettings[id] : 1;
            if (id == 411) Debug.Log("PH SFX");
            soundCounter++;
            if (source != null && source.clip != null) playingSounds.Add(new PlayingSound { id = id, timer = source.clip.length, audiosource = source });
            Play(id, source, pos);
        }
    }
    /// <summary>
    /// Answers from playingSounds timers, not from the AudioSource state, so a stopped or replaced
    /// source still counts until its timer ends.
    /// </summary>
    private bool SoundIsPlaying(int id)
    {
        foreach (PlayingSound s in playingSounds) 
        {
            if (s != null && s.id == id) return true;
        }
        return false;
    }
    /// <summary>
    /// soundCooldowns holds each id's cooldown length; soundCooldownTimers holds the time left,
    /// which counts down in 0.25 s steps.
    /// </summary>
    public Dictionary<int, float> soundCooldowns = new Dictionary<int, float>();
    public Dictionary<int, float> soundCooldownTimers = new Dictionary<int, float>();
    /// <summary>
    /// Only sets the length; the cooldown starts when SetSoundCooldownTimer runs, so changing the
    /// length does not affect a timer already running.
    /// </summary>
    public void AddSoundCooldown(int id, float cd) 
    {
        if (soundCooldowns.ContainsKey(id)) 
        {
            soundCooldowns[id] = cd;
        }
        else 
        {
            soundCooldowns.Add(id, cd);
        }
    }
    public bool SoundOnCooldown(int id) 
    {
        if (soundCooldownTimers.ContainsKey(id)) 
        {
            if (soundCooldownTimers[id] > 0) return true;
        }
        return false;
    }
    /// <summary>
    /// Ids without a registered length get no timer, so SoundOnCooldown stays false for them.
    /// </summary>
    public void SetSoundCooldownTimer(int id) 
    {
        if (soundCooldowns.ContainsKey(id)) 
        {
            if (soundCooldownTimers.ContainsKey(id))
            {
                soundCooldownTimers[id] = soundCooldowns[id];
            }
            else 
            {
                soundCooldownTimers.Add(id, soundCooldowns[id]);
            }
        }
    }
    /// <summary>
    /// Runs every 0.25 s and subtracts that interval; a 1 s cooldown therefore blocks the id for
    /// four ticks. Keys are copied to a list first because the dictionary is written while
    /// iterating.
    /// </summary>
    private void UpdateSoundCooldowns() 
    {
        foreach (int k in new List<int>(soundCooldownTimers.Keys)) 
        {
            if (soundCooldownTimers[k] > 0)
            {
                soundCooldownTimers[k] -= 0.25f;
            }
        }
    }
    /// <summary>
    /// Hearing range shrinks when many sounds play: an average above 40 gives 10 units, above 25
    /// gives 20, otherwise 30; an average of 26 therefore gives 20.
    /// </summary>
    public void PlaySound(int id, Vector3 pos)
    {
        float maxDis = 30;
        if (averageSfxPer5sec > 40) maxDis = 10;
        else if (averageSfxPer5sec > 25) maxDis = 20;
        PlaySound(id, pos, maxDis);
    }
    /// <summary>
    /// Checks, in order: the global disable, the cooldown, and distance to the player (skipped when
    /// there is no Player). The cooldown is armed before the single-sound check, so a suppressed
    /// single sound still starts its cooldown.
    /// </summary>
    public void PlaySound(int id, Vector3 pos, float maxDistance)
    {
        if (temporarilyDisableSounds) return;
        if (SoundOnCooldown(id)) return;
        if (Player.instance != null) 
        {
            if (Utils.DistanceToPlayer(pos) > maxDistance) return;
        }
        SetSoundCooldownTimer(id);
        bool sound_is_already_playing = singleSounds.Contains(id) && SoundIsPlaying(id);
        if (!sound_is_already_playing)
        {
            AudioSource source = GetClip(id);
            if (source.clip != null)
            {
                soundCounter++;
                source.volume = audioVolumeSettings.ContainsKey(id) ? audioVolumeSettings[id] : 1;
                source.spatialBlend = 1;
                source.maxDistance = maxDistance;
                // minDistance 2 and the given maxDistance replace the 25/75 set in SetupSounds,
                // and stay on the pooled source for its next use.
                source.minDistance = 2;
                playingSounds.Add(new PlayingSound { id = id, timer = source.clip.length, audiosource = source });
                Play(id, source, pos);
                if (id == 411) Debug.Log("PH SFX");
            }
            else 
            {
                Debug.Log("null audio clip " + id.ToString());
            }
        }
    }
    /// <summary>
    /// Starts a load on every call, even for a cached id; the coroutine only adds the clip when the
    /// id is not already in the cache.
    /// </summary>
    private void LoadMusic(int id)
    {
        loadingAsyncMusic = true;
        StartCoroutine(LoadAsyncMusic(id));
    }
    IEnumerator LoadAsyncMusic(int id) 
    {
        ResourceRequest request = Resources.LoadAsync<AudioClip>("Audio/Music/" + id.ToString());
        while (!request.isDone) yield return request;
        AudioClip a = (AudioClip)request.asset;
        if (!loadedMusic.ContainsKey(id)) loadedMusic.Add(id, a);
        loadingAsyncMusic = false;
    }
    /// <summary>
    /// The source receives the clip and starts playing when the load finishes; a source destroyed
    /// before then is skipped, and the clip is still cached.
    /// </summary>
    private void LoadAmbience(int id, AudioSource a)
    {
        loadingAsyncAmbience = true;
        StartCoroutine(LoadAsyncAmbience(id, a));
    }
    IEnumerator LoadAsyncAmbience(int id, AudioSource a)
    {
        ResourceRequest request = Resources.LoadAsync<AudioClip>("Audio/Ambience/" + id.ToString());
        while (!request.isDone) yield return request;
        AudioClip l = (AudioClip)request.asset;
        if (a != null) 
        {
            a.clip = l;
            a.Play();
        }
        if (!loadedAmbience.ContainsKey(id)) loadedAmbience.Add(id, l);
        loadingAsyncAmbience = false;
    }
    /// <summary>
    /// Update waits for loadingAsyncMusic to be false before it swaps in the new clip.
    /// </summary>
    public bool loadingAsyncMusic;
    public bool loadingAsyncAmbience;
    public int currentMusic;
    public int currentAmbience;
    public bool changingMusic;
    public int changeToMusic;
    /// <summary>
    /// An id of 0 is ignored and currentMusic is left as it was, so the current track keeps
    /// playing. Otherwise the change is recorded and Update fades the old track out before
    /// switching.
    /// </summary>
    public void ChangeMusic(int id) 
    {
        if (currentMusic != id)
        {
            if (id != 0)
            {
                changingMusic = true;
                changeToMusic = id;
                currentMusic = id;
                LoadMusic(id);
            }
        }
    }
    /// <summary>
    /// Every current ambience moves to removingAmbiences to fade out while the new one is created
    /// and fades in, so two ambiences cross-fade.
    /// </summary>
    public void ChangeAmbience(int id) 
    {
        if (currentAmbience != id)
        {
            foreach (PlayingAmbience pa in currentAmbiences) 
            {
                removingAmbiences.Add(pa);
            }
            currentAmbiences.Clear();
            SetupAmbience(id);
            currentAmbience = id;
        }
    }
    public List<PlayingAmbience> removingAmbiences = new List<PlayingAmbience>();
    public List<PlayingAmbience> currentAmbiences = new List<PlayingAmbience>();
    public void StartCombat() 
    {
    }
    public void EndCombat() 
    {
        combatTimer = 0;
    }
    /// <summary>
    /// Work per frame: the speed-up countdown, sound timers, ambience fades, then music. The combat
    /// branch returns early, so the normal music logic pauses while combatTimer runs.
    /// </summary>
    void Update()
    {
        if (speedUpTimer > 0) speedUpTimer -= Time.deltaTime;
        // Counts each tracked sound down by real elapsed time, which is what ends the single-sound
        // block in SoundIsPlaying.
        for (int i = 0; i < playingSounds.Count; i++) 
        {
            PlayingSound p = playingSounds[i];
            if (p != null) 
            {
                p.timer -= 1f * Time.deltaTime;
                if (p.timer <= 0) 
                {
                    playingSounds.Remove(p);
                }
            }
        }
        // Fades current ambiences in at 0.1 per second (1.1 while speedUpTimer runs), capped at
        // the id's volume; reaching 1 takes 10 s normally.
        foreach (PlayingAmbience p in currentAmbiences) 
        {
            if (p.a != null) 
            {
                p.a.volume += (0.1f + (speedUpTimer > 0 ? 1 : 0)) * Time.deltaTime;
                if (p.a.volume > GetAmbienceVolume(p.id)) p.a.volume = GetAmbienceVolume(p.id);
            }
        }
        // Fades old ambiences out at the same rate and destroys each one at zero; a destroyed
        // source then compares equal to null and is skipped.
        foreach (PlayingAmbience pa in removingAmbiences) 
        {
            if (pa.a != null) 
            {
                pa.a.volume -= (0.1f + (speedUpTimer > 0 ? 1 : 0)) * Time.deltaTime;
                if (pa.a.volume <= 0) 
                {
                    Destroy(pa.a.gameObject);
                }
            }
        }
        // While combatTimer runs, music eases toward 0 and battle music toward 1, each moving half
        // the remaining gap per second; afterwards the battle music eases back to 0.
        if (combatTimer > 0)
        {
            combatTimer -= 1f * Time.deltaTime;
            audiosource_music.volume = Mathf.Lerp(audiosource_music.volume, 0, 0.5f * Time.deltaTime);
            audiosource_battlemusic.volume = Mathf.Lerp(audiosource_battlemusic.volume, 1, 0.5f * Time.deltaTime);
            return;
        }
        else 
        {
            audiosource_battlemusic.volume = Mathf.Lerp(audiosource_battlemusic.volume, 0, 0.5f * Time.deltaTime);
        }
        // With no Player, or while the player is dead, music volume is left where it is.
        if (Player.instance != null)
        {
            if (!Player.instance.dead) 
            {
                if (changingMusic == true)
                {
                    // Fades the old track out at 0.2 per second (1.2 while speedUpTimer runs), so
                    // a full-volume track takes 5 s to reach zero normally.
                    audiosource_music.volume -= (0.2f + (speedUpTimer > 0 ? 1 : 0)) * Time.deltaTime;
                    if (audiosource_music.volume <= 0)
                    {
                        // At zero volume the new clip is swapped in only once its load has
                        // finished; until then the old track stays silent.
                        if (!loadingAsyncMusic && loadedMusic.ContainsKey(changeToMusic))
                        {
                            audiosource_music.clip = GetMusic(changeToMusic);
                            changingMusic = false;
                            // The new track starts directly at its set volume, with no fade-in.
                            audiosource_music.volume = GetMusicVolume(changeToMusic);
                            audiosource_music.Play();
                        }
                    }
                }
                else
                {
                    if (lowermusictimer > 0)
                    {
                        lowermusictimer -= 1 * Time.deltaTime;
                        // Eases toward 0.25 while ducked; at 60 frames per second each frame
                        // closes about 8 percent of the gap.
                        audiosource_music.volume = Mathf.Lerp(audiosource_music.volume, 0.25f, 5 * Time.deltaTime);
                    }
                    else
                    {
                        // When not ducked, eases back to the current track's set volume, which
                        // defaults to 1.
                        audiosource_music.volume = Mathf.Lerp(audiosource_music.volume, GetMusicVolume(changeToMusic), 5 * Time.deltaTime);
                    }

                }
            }
            
        }
    }
    /// <summary>
    /// Parameter name aside, this returns the volume for any music id, or 1 when none is set.
    /// </summary>
    private float GetMusicVolume(int changeToMusic) 
    {
        if (musicVolumeSettings.ContainsKey(changeToMusic)) return musicVolumeSettings[changeToMusic];
        return 1;
    }
    private float GetAmbienceVolume(int changeToMusic)
    {
        if (ambienceVolumeSettings.ContainsKey(changeToMusic)) return ambienceVolumeSettings[changeToMusic];
        return 1;
    }
    
    /// <summary>
    /// Runs every 0.2 s. It finds the nearest AreaSoundChecker with sound 1 within 100 units (d
    /// stays -1 if none), then eases the sea loop toward (1 - d/30) * 2, clamped to 0..0.7. At d =
    /// 24 the target is 0.4; at d = 12 it is 1.2, clamped to 0.7; from 30 units on it is 0.
    /// </summary>
    private void UpdateSeaLoopVolume() 
    {
        AudioSource s = seaLoop;
        if (s == null) return;
        float d = -1;
        Player p = Player.instance;
        if (p != null && AreaSoundChecker.list != null) 
        {
            foreach (AreaSoundChecker a in AreaSoundChecker.list) 
            {
                if (a != null && a.sound == 1) 
                {
                    float checkerDistance = Vector3.Distance(a.transform.position, p.transform.position);
                    // d == -1 lets the first checker be considered; checkers at 100 units or more
                    // never replace d.
                    if (checkerDistance < d || d == -1) 
                    {
                        if (checkerDistance < 100) d = checkerDistance;
                    }
                }
            }
            // While currentAmbience is 4, or with no checker in range, the loop eases to silence
            // instead.
            if (d != -1 && currentAmbience != 4) s.volume = Mathf.Lerp(s.volume, Mathf.Clamp((1 - d / 30) * 2, 0, 0.7f), 5 * Time.deltaTime);
            else s.volume = Mathf.Lerp(s.volume, 0, 5 * Time.deltaTime);
        }
        else 
        {
            // With no player or no checker list, the loop is silenced at once rather than faded.
            s.volume = 0;
        }
    }
    /// <summary>
    /// Same as UpdateSeaLoopVolume for checkers with sound 2, with the target capped at 0.5.
    /// </summary>
    private void UpdateRiverLoopVolume()
    {
        AudioSource s = riverLoop;
        if (s == null) return;
        float d = -1;
        Player p = Player.instance;
        if (p != null && AreaSoundChecker.list != null)
        {
            foreach (AreaSoundChecker a in AreaSoundChecker.list)
            {
                if (a != null && a.sound == 2)
                {
                    float checkerDistance = Vector3.Distance(a.transform.position, p.transform.position);
                    if (checkerDistance < d || d == -1)
                    {
                        if (checkerDistance < 100) d = checkerDistance;
                    }
                }
            }
            if (d != -1 && currentAmbience != 4) s.volume = Mathf.Lerp(s.volume, Mathf.Clamp((1 - d / 30) * 2, 0, 0.5f), 5 * Time.deltaTime);
            else s.volume = Mathf.Lerp(s.volume, 0, 5 * Time.deltaTime);
        }
        else
        {
            s.volume = 0;
        }
    }
    /// <summary>
    /// Same as UpdateSeaLoopVolume for checkers with sound 3, with the target capped at 0.5.
    /// </summary>
    private void UpdateCityLoopVolume()
    {
        AudioSource s = cityLoop;
        if (s == null) return;
        float d = -1;
        Player p = Player.instance;
        if (p != null && AreaSoundChecker.list != null)
        {
            foreach (AreaSoundChecker a in AreaSoundChecker.list)
            {
                if (a != null && a.sound == 3)
                {
                    float checkerDistance = Vector3.Distance(a.transform.position, p.transform.position);
                    if (checkerDistance < d || d == -1)
                    {
                        if (checkerDistance < 100) d = checkerDistance;
                    }
                }
            }
            if (d != -1 && currentAmbience != 4) s.volume = Mathf.Lerp(s.volume, Mathf.Clamp((1 - d / 30) * 2, 0, 0.5f), 5 * Time.deltaTime);
            else s.volume = Mathf.Lerp(s.volume, 0, 5 * Time.deltaTime);
        }
        else
        {
            s.volume = 0;
        }
    }
}
