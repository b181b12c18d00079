/*
 * Plays three-channel note sequences through three 3D AudioSources that it creates under this
 * object, stepping through them on a repeating timer. PlayMusic reads a local sheet file into
 * notes and sets tempo. It then starts the timer that calls playSound and sends the raw step line,
 * tempo and instrument through RPCSender. loadMusicRPC takes the same kind of data as parameters
 * and starts the same timer without sending anything out. playSound reads the step at
 * currentSound, sets each channel's pitch from its note name, plays it, and advances until the
 * list runs out, when stopPlaying ends playback; ChangeInstrument swaps the clip shared by all
 * three sources.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start must run before ChangeInstrument or playSound, because sound1, sound2 and sound3 stay null
/// until Start creates them.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    /// <summary>
    /// Parsed steps, one inner list per step holding the note names for channels one to three in
    /// order; the string "0" silences that channel for that step. PlayMusic and loadMusicRPC clear
    /// and refill it.
    /// </summary>
    public List<List<string>> notes = new List<List<string>>();
    /// <summary>
    /// Beats per minute; the timer fires twice per beat, so playSound runs every 30/tempo seconds,
    /// for example tempo 120 gives 0.25 s.
    /// </summary>
    public int tempo;

    /// <summary>
    /// Set true when playback starts; stopPlaying checks it, so a stop is sent through RPCSender at
    /// most once per run.
    /// </summary>
    public bool isPlaying;
    /// <summary>
    /// Index of the next step playSound reads; loading a sheet sets it to 0. A value of -1 makes
    /// playSound do nothing and not advance.
    /// </summary>
    public int currentSound;

    /// <summary>
    /// The three channel sources, assigned in Start in loop order 0, 1, 2; all three share one clip
    /// chosen by ChangeInstrument.
    /// </summary>
    public AudioSource sound1;
    public AudioSource sound2;
    public AudioSource sound3;
    public AudioSource sound;

    /// <summary>
    /// Ids 0 and 1 select the clip in ChangeInstrument. Ids 1, 2 and 3 silence channels two and
    /// three in playSound, and 2 and 3 also replace channel one's note pitch with a random pitch
    /// just under 1.
    /// </summary>
    public int instrument = 0;

    /// <summary>
    /// Name without folder or extension; PlayMusic looks for MUSIC/&lt;name&gt;.txt, and when the
    /// name is null or empty it uses MUSIC/main_sheet.txt.
    /// </summary>
    public string customFileName;

    void Awake()
    {
    }

    void Start()
    {
        // Creates one child object per channel; the loop index decides which of sound1 to sound3
        // receives the new source.
        for (int i = 0; i < 3; i++)
        {
            GameObject soundGameObject = new GameObject("MusicSound " + i.ToString());
            soundGameObject.transform.SetParent(transform);
            DontDestroyOnLoad(soundGameObject);
            soundGameObject.transform.SetParent(transform);
            // The source sits exactly at this object's position, so the notes sound from the
            // player's location.
            soundGameObject.transform.localPosition = Vector3.zero;
            AudioSource a = soundGameObject.AddComponent<AudioSource>();
            // Sources are only started by playSound, so they must not sound when created.
            a.playOnAwake = false;
            // Fully 3D, with linear falloff between 5 and 15 units and no doppler, so moving
            // relative to the listener never bends the note pitches.
            a.spatialBlend = 1f;
            a.rolloffMode = AudioRolloffMode.Linear;
            a.maxDistance = 15f;
            a.minDistance = 5f;
            a.bypassEffects = false;
            a.dopplerLevel = 0f;
            // Output goes through the mixer group held by AudioHandler.instance, which must
            // already exist when Start runs or this line throws.
            a.outputAudioMixerGroup = AudioHandler.instance.audioMixerGroup_Sounds;

            if (i == 0)
            {
                sound1 = a;
            }
            else if (i == 1)
            {
                sound2 = a;
            }
            else if (i == 2)
            {
                sound3 = a;
            }

            // The curve holds volume 0.5 from 0 to 0.125 on its distance axis and falls to silence
            // at 0.25.
            AnimationCurve c = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.125f, 0.5f), new Keyframe(0.25f, 0.0f));
            a.SetCustomCurve(AudioSourceCurveType.CustomRolloff, c);
        }

        // Start ignores the instrument field and always loads the clip that ChangeInstrument uses
        // for id 0.
        AudioClip _as = Resources.Load<AudioClip>("Audio/637");
        sound1.clip = _as;
        sound2.clip = _as;
        sound3.clip = _as;
    }

    /// <summary>
    /// Ends local playback: cancels every pending Invoke on this component, including the playSound
    /// timer, and tells RPCSender to stop. When nothing is playing it does nothing, so a second
    /// call sends no second stop.
    /// </summary>
    public void stopPlaying()
    {
        if (isPlaying)
        {
            isPlaying = false;
            CancelInvoke();
            RPCSender.instance.StopPlayingMusic();
        }
    }

    /// <summary>
    /// Stores id and, for 0 or 1, loads that instrument's clip from Resources into all three
    /// sources. Any other id keeps the current clip but still changes which channels playSound
    /// sounds.
    /// </summary>
    public void ChangeInstrument(int id)
    {
        instrument = id;
        if (id == 0)
        {
            AudioClip _as = Resources.Load<AudioClip>("Audio/637");
            sound1.clip = _as;
            sound2.clip = _as;
            sound3.clip = _as;
        }
        if (id == 1)
        {
            AudioClip _as = Resources.Load<AudioClip>("Audio/638");
            sound1.clip = _as;
            sound2.clip = _as;
            sound3.clip = _as;
        }
    }

    /// <summary>
    /// Called by the InvokeRepeating timer once per half beat. It reads three note names from the
    /// current step, sets each enabled channel's pitch to 1.05946 raised to the note's semitone
    /// offset from C, plays it, and then advances currentSound.
    /// </summary>
    public void playSound()
    {
        // Past the last step, playback ends, which also cancels this timer; with an empty notes
        // list the first tick stops at once.
        if (currentSound >= notes.Count)
        {
            stopPlaying();
            return;
        }
        if (currentSound != -1)
        {
            // Each step needs at least three entries; PlayMusic and loadMusicRPC always build
            // exactly three.
            string channel1 = notes[currentSound][0];
            string channel2 = notes[currentSound][1];
            string channel3 = notes[currentSound][2];

            // Note names span two octaves on each side of C: lower-case c to b are offsets -12 to
            // -1, upper-case C to B are 0 to 11, the 2 prefix gives 12 to 23 and 3C gives 24.
            // 1.05946 is the equal-tempered semitone ratio, so "a" gives 1.05946^-3 ≈ 0.841 and
            // "2C" gives about 2.0, one octave above the clip. A name not listed leaves the
            // previous pitch in place, and the note still plays.
            if (channel1 != "0")
            {
                //lowest C
                if (channel1 == "c")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -12);
                }
                else if (channel1 == "c#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -11);
                }
                else if (channel1 == "d")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -10);
                }
                else if (channel1 == "d#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -9);
                }
                else if (channel1 == "e")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -8);
                }
                else if (channel1 == "f")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -7);
                }
                else if (channel1 == "f#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -6);
                }
                else if (channel1 == "g")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -5);
                }
                else if (channel1 == "g#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -4);
                }
                else if (channel1 == "a")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -3);
                }
                else if (channel1 == "a#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -2);
                }
                else if (channel1 == "b")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, -1);
                }

                else if (channel1 == "C")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 0);
                }
                else if (channel1 == "C#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 1);
                }
                else if (channel1 == "D")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 2);
                }
                else if (channel1 == "D#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 3);
                }
                else if (channel1 == "E")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 4);
                }
                else if (channel1 == "F")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 5);
                }
                else if (channel1 == "F#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 6);
                }
                else if (channel1 == "G")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 7);
                }
                else if (channel1 == "G#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 8);
                }
                else if (channel1 == "A")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 9);
                }
                else if (channel1 == "A#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 10);
                }
                else if (channel1 == "B")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 11);
                }
                else if (channel1 == "2C")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 12);
                }
                else if (channel1 == "2C#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 13);
                }
                else if (channel1 == "2D")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 14);
                }
                else if (channel1 == "2D#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 15);
                }
                else if (channel1 == "2E")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 16);
                }
                else if (channel1 == "2F")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 17);
                }
                else if (channel1 == "2F#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 18);
                }
                else if (channel1 == "2G")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 19);
                }
                else if (channel1 == "2G#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 20);
                }
                else if (channel1 == "2A")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 21);
                }
                else if (channel1 == "2A#")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 22);
                }
                else if (channel1 == "2B")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 23);
                }
                else if (channel1 == "3C")
                {
                    sound1.pitch = Mathf.Pow(1.05946f, 24);
                }
                // For instruments 2 and 3 the note name has no effect: pitch becomes a random
                // value from 0.99 to 1.0, so the clip plays near its own pitch with slight
                // variation.
                if (instrument == 2 || instrument == 3)
                {
                    sound1.pitch = Random.Range(99f, 100f) / 100f;
                }
                // The 49 is the delay argument of AudioSource.Play; restarting the source cuts off
                // any note still sounding on this channel.
                sound1.Play(49);
            }
            if (channel2 != "0")
            {
                // Channels two and three sound only for ids other than 1, 2 and 3; for those ids
                // their notes are skipped, but the step still advances.
                if (instrument != 1 && instrument != 2 && instrument != 3)
                {
                    // C is matched in its own check ahead of the chain rather than inside it; the
                    // result is still a pitch of 1.0.
                    if (channel2 == "C")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 0);
                    }
                    //lowest C
                    if (channel2 == "c")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -12);
                    }
                    else if (channel2 == "c#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -11);
                    }
                    else if (channel2 == "d")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -10);
                    }
                    else if (channel2 == "d#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -9);
                    }
                    else if (channel2 == "e")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -8);
                    }
                    else if (channel2 == "f")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -7);
                    }
                    else if (channel2 == "f#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -6);
                    }
                    else if (channel2 == "g")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -5);
                    }
                    else if (channel2 == "g#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -4);
                    }
                    else if (channel2 == "a")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -3);
                    }
                    else if (channel2 == "a#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -2);
                    }
                    else if (channel2 == "b")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, -1);
                    }

                    else if (channel2 == "C#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 1);
                    }
                    else if (channel2 == "D")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 2);
                    }
                    else if (channel2 == "D#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 3);
                    }
                    else if (channel2 == "E")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 4);
                    }
                    else if (channel2 == "F")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 5);
                    }
                    else if (channel2 == "F#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 6);
                    }
                    else if (channel2 == "G")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 7);
                    }
                    else if (channel2 == "G#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 8);
                    }
                    else if (channel2 == "A")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 9);
                    }
                    else if (channel2 == "A#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 10);
                    }
                    else if (channel2 == "B")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 11);
                    }
                    else if (channel2 == "2C")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 12);
                    }
                    else if (channel2 == "2C#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 13);
                    }
                    else if (channel2 == "2D")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 14);
                    }
                    else if (channel2 == "2D#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 15);
                    }
                    else if (channel2 == "2E")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 16);
                    }
                    else if (channel2 == "2F")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 17);
                    }
                    else if (channel2 == "2F#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 18);
                    }
                    else if (channel2 == "2G")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 19);
                    }
                    else if (channel2 == "2G#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 20);
                    }
                    else if (channel2 == "2A")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 21);
                    }
                    else if (channel2 == "2A#")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 22);
                    }
                    else if (channel2 == "2B")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 23);
                    }
                    else if (channel2 == "3C")
                    {
                        sound2.pitch = Mathf.Pow(1.05946f, 24);
                    }
                    sound2.Play(49);
                }
            }
            if (channel3 != "0")
            {
                if (instrument != 1 && instrument != 2 && instrument != 3)
                {
                    //lowest C
                    if (channel3 == "c")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -12);
                    }
                    else if (channel3 == "c#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -11);
                    }
                    else if (channel3 == "d")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -10);
                    }
                    else if (channel3 == "d#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -9);
                    }
                    else if (channel3 == "e")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -8);
                    }
                    else if (channel3 == "f")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -7);
                    }
                    else if (channel3 == "f#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -6);
                    }
                    else if (channel3 == "g")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -5);
                    }
                    else if (channel3 == "g#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -4);
                    }
                    else if (channel3 == "a")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -3);
                    }
                    else if (channel3 == "a#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -2);
                    }
                    else if (channel3 == "b")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, -1);
                    }

                    // Upper-case and numbered names are matched in a second chain after the
                    // lower-case one; since the name sets never overlap, at most one assignment
                    // runs.
                    if (channel3 == "C")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 0);
                    }
                    else if (channel3 == "C#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 1);
                    }
                    else if (channel3 == "D")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 2);
                    }
                    else if (channel3 == "D#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 3);
                    }
                    else if (channel3 == "E")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 4);
                    }
                    else if (channel3 == "F")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 5);
                    }
                    else if (channel3 == "F#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 6);
                    }
                    else if (channel3 == "G")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 7);
                    }
                    else if (channel3 == "G#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 8);
                    }
                    else if (channel3 == "A")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 9);
                    }
                    else if (channel3 == "A#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 10);
                    }
                    else if (channel3 == "B")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 11);
                    }
                    else if (channel3 == "2C")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 12);
                    }
                    else if (channel3 == "2C#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 13);
                    }
                    else if (channel3 == "2D")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 14);
                    }
                    else if (channel3 == "2D#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 15);
                    }
                    else if (channel3 == "2E")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 16);
                    }
                    else if (channel3 == "2F")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 17);
                    }
                    else if (channel3 == "2F#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 18);
                    }
                    else if (channel3 == "2G")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 19);
                    }
                    else if (channel3 == "2G#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 20);
                    }
                    else if (channel3 == "2A")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 21);
                    }
                    else if (channel3 == "2A#")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 22);
                    }
                    else if (channel3 == "2B")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 23);
                    }
                    else if (channel3 == "3C")
                    {
                        sound3.pitch = Mathf.Pow(1.05946f, 24);
                    }
                    sound3.Play(49);
                }
            }
            // Advances only after a real step, so -1 stays where it is.
            currentSound += 1;
        }
    }

    /// <summary>
    /// Loads a sheet from disk and starts playback from step 0. The first line holds the tempo
    /// after an '='. The second line holds the steps joined by '-', each step being three
    /// comma-separated note names. For example "tempo=120" and "C,0,e-D,E,0" give two steps, 0.25 s
    /// apart; only those two lines are read.
    /// </summary>
    public void PlayMusic()
    {
        currentSound = 0;
        // Clearing before the file check means a failed load also empties the list, so a timer
        // still running from an earlier sheet hits the end check on its next tick and stops.
        notes.Clear();

        string msgBeginning = "";

        string loadSheetMusic = "MUSIC/main_sheet.txt";
        // A custom name whose file is missing is reported in chat, and loading falls back to the
        // main sheet path.
        if (customFileName != null && customFileName != "")
        {
            if (System.IO.File.Exists("MUSIC/" + customFileName + ".txt"))
            {
                loadSheetMusic = "MUSIC/" + customFileName + ".txt";
            }
            else
            {
                UI_Chatbox.instance.AddChatMessage("Error: 'MUSIC/" + customFileName + ".txt could not be found.", UI_Chatbox.MessageType.system);
            }
        }

        // Relative paths resolve against the process's current working directory.
        if (System.IO.File.Exists(loadSheetMusic))
        {
            string[] text = System.IO.File.ReadAllLines(loadSheetMusic);
            string[] _tempo = text[0].Split('=');
            // Convert.ToInt32 throws if the text after '=' is not an integer, and a first line
            // without '=' throws when index 1 is read.
            tempo = System.Convert.ToInt32(_tempo[1]);
            // The raw step line is kept unparsed, so it can be sent as-is in the same '-' and ','
            // format that loadMusicRPC parses.
            msgBeginning = text[1];
            string[] msg = text[1].Split('-');
            foreach (string s in msg)
            {
                // Extra fields in a step are ignored; a step with fewer than three fields throws
                // here, whereas loadMusicRPC returns quietly instead.
                string[] s2 = s.Split(',');
                List<string> SL2 = new List<string>() { s2[0], s2[1], s2[2] };
                notes.Add(SL2);
            }
            // Cancels any earlier timer before starting the new one, so two sheets never step at
            // the same time.
            CancelInvoke();
            UI_Chatbox.instance.AddChatMessage("loaded", UI_Chatbox.MessageType.system);
            // The first call has no delay, and later calls come every 30/tempo seconds; tempo 90
            // gives about 0.333 s.
            InvokeRepeating("playSound", 0f, ((1f / (tempo / 60f)) / 2f));
            isPlaying = true;
            currentSound = 0;
            // Sends the tempo, the unparsed step line and the current instrument, matching the
            // parameters loadMusicRPC takes.
            RPCSender.instance.PlayMusic(tempo, msgBeginning, instrument);
        }
        else
        {
            UI_Chatbox.instance.AddChatMessage("Error: '" + loadSheetMusic + "' could not be found.", UI_Chatbox.MessageType.system);
        }
    }

    /// <summary>
    /// Stops the step timer when requested remotely. It makes no RPCSender call, so a received stop
    /// is not sent back out, and isPlaying is left as it is.
    /// </summary>
    public void stopMusicRPC()
    {
        CancelInvoke();
    }

    /// <summary>
    /// Starts playback from received data: t is the tempo, file is the '-'-joined step line and
    /// instrument is the id to switch to. A null line or a tempo of zero or below returns before
    /// any state changes.
    /// </summary>
    public void loadMusicRPC(int t, string file, int instrument)
    {
        if (t <= 0 || file == null)
        {
            return;
        }

        // The line is parsed into a temporary list first, so a bad step aborts before notes, tempo
        // or instrument change and current playback carries on.
        List<List<string>> received = new List<List<string>>();
        string[] msg = file.Split('-');
        foreach (string s in msg)
        {
            string[] s2 = s.Split(',');
            // An empty line also ends here, since it splits into one step with a single empty
            // field.
            if (s2.Length < 3)
            {
                return;
            }
            List<string> SL2 = new List<string>() { s2[0], s2[1], s2[2] };
            received.Add(SL2);
        }

        currentSound = 0;
        notes.Clear();

        tempo = t;

        // Switches the clip and sets the instrument field from the parameter, which hides the
        // field of the same name inside this method.
        ChangeInstrument(instrument);

        notes.AddRange(received);
        CancelInvoke();
        // Same timer as PlayMusic; t is positive here, so the interval is finite, for example 0.5
        // s at t = 60.
        InvokeRepeating("playSound", 0f, ((1f / (tempo / 60f)) / 2f));
        isPlaying = true;
        currentSound = 0;
    }

    void Update()
    {
    }
}
