/*
 * Plays a boss fight's music on five AudioSources that the component adds to its own GameObject:
 * an intro loop, a silent layer that fades up under the intro once combat begins, a first combat
 * loop, a one-shot fake-death sting and a second combat loop. MusicLoop is the main coroutine. It
 * switches from intro to combat only when the intro wraps around, and from combat back to intro
 * with a fade. FakeDeathTransitionToCombat2 and FadeOutCombat2AndPlayIntro take over for the later
 * boss phases. The running music coroutine is kept in musicCoroutine and a fade-out in
 * triggerFadeCoroutine, and each public entry point stops both before starting its own. Update
 * fades the music out while a cinematic plays or the player is outside the trigger box, and starts
 * it again afterwards.
 */
using UnityEngine;

public class BossMusicHandler : MonoBehaviour
{
    public bool playOnStart = true;

    /// <summary>
    /// Seeded by Start and then changed only by Update, which compares against it so it reacts once
    /// per enter or exit.
    /// </summary>
    bool playerInsideMusicTrigger = true;

    [Header("Clips")]
    public AudioClip introLoopClip;
    public AudioClip introToCombatTransitionClip;
    public AudioClip combatLoopClip;
    public AudioClip fakeDeathTransitionClip;
    public AudioClip combatLoop2Clip;

    [Header("Volumes")]
    public float introLoopVolume = 1f;
    public float introToCombatTransitionVolume = 1f;
    public float combatLoopVolume = 1f;
    public float fakeDeathTransitionVolume = 1f;
    public float combatLoop2Volume = 1f;

    [Header("Fades")]
    public float introToCombatTransitionFadeSpeed = 0.25f;
    public float fadeOutSpeed = 0.5f;

    [Header("Playback")]
    public TriggerBox tb;

    AudioSource introLoop;
    AudioSource introToCombatTransition;
    AudioSource combatLoop;
    AudioSource fakeDeathTransition;
    AudioSource combatLoop2;

    Coroutine musicCoroutine;
    Coroutine triggerFadeCoroutine;

    AudioSource currentLoop;

    // Default volumes captured after source creation.
    float introLoopDefaultVolume = 1f;
    float combatLoopDefaultVolume = 1f;
    float fakeDeathTransitionDefaultVolume = 1f;
    float combatLoop2DefaultVolume = 1f;

    /// <summary>
    /// Set to true by UpdateIntroToCombatTransition once combat is requested during the intro, so
    /// the ramp keeps rising even if the request drops. Only PlayIntroToCombatTransitionMuted and
    /// StopIntroToCombatTransition clear it.
    /// </summary>
    bool introToCombatTransitionActive;
    /// <summary>
    /// When true, Combat1Requested returns externalCombatRequested and ignores the player's combat
    /// state.
    /// </summary>
    bool useExternalCombatRequest;
    bool externalCombatRequested;
    bool audioSourcesCreated;
    /// <summary>
    /// Edge flag, so a cinematic starting fades the music out once and its end restarts it once.
    /// </summary>
    bool mutedForCinematic;

    void Awake()
    {
        // Create the music AudioSources as early as possible so other scripts
        // (for example Gabrius boss logic) can always use them, even if those
        // scripts run before Start().
        EnsureAudioSources();
    }

    /// <summary>
    /// The mixer group is applied again here in case AudioHandler.instance was not available when
    /// Awake created the sources.
    /// </summary>
    void Start()
    {
        if (tb == null)
            tb = GetComponentInChildren<TriggerBox>();

        // Seeding the stored state keeps the first Update from treating the starting position as
        // an enter or exit.
        playerInsideMusicTrigger = MusicTriggerAllowsPlayback();

        ApplyMusicMixerGroupToAllSources();

        if (playOnStart && MusicPlaybackAllowed())
            StartMusic();
    }

    void Update()
    {
        // On the first blocked frame the music fades out. Later blocked frames only return, which
        // also leaves the trigger state unchecked for the length of the cinematic.
        if (CinematicBlocksMusic())
        {
            if (!mutedForCinematic)
            {
                mutedForCinematic = true;
                FadeOutAndStopMusic();
            }
            return;
        }

        // On the first frame after a cinematic, music restarts only if playOnStart is set and the
        // trigger allows playback.
        if (mutedForCinematic)
        {
            mutedForCinematic = false;
            if (playOnStart && MusicPlaybackAllowed())
                StartMusic();
        }

        if (tb == null)
            return;

        bool insideTrigger = MusicTriggerAllowsPlayback();

        // Only a change between inside and outside acts, so staying inside does not restart the
        // music every frame.
        if (insideTrigger == playerInsideMusicTrigger)
            return;

        playerInsideMusicTrigger = insideTrigger;

        // On entering, StartMusic picks the intro or combat loop from Combat1Requested. On
        // leaving, the music fades out instead of cutting off.
        if (insideTrigger)
        {
            if (playOnStart)
                StartMusic();
        }
        else
        {
            FadeOutAndStopMusic();
        }
    }

    void OnDisable()
    {
        StopMusic();
    }

    // Starts the boss music manually.
    public void StartMusic()
    {
        EnsureAudioSources();

        // Returns here without touching the current music when the trigger or a cinematic blocks
        // playback.
        if (!MusicPlaybackAllowed())
            return;

        // Any fade-out or music coroutine is replaced. PlayLoop then brings the chosen loop back
        // to its default volume.
        if (triggerFadeCoroutine != null)
        {
            StopCoroutine(triggerFadeCoroutine);
            triggerFadeCoroutine = null;
        }

        if (musicCoroutine != null)
            StopCoroutine(musicCoroutine);

        // Example: if the player is already in combat, the music opens on combatLoop with no intro
        // and no ramp.
        AudioSource loopToStart = Combat1Requested() ? combatLoop : introLoop;

        musicCoroutine = StartCoroutine(MusicLoop(loopToStart));
    }

    // I keep this method so Gabrius logic can control combat music
    // without changing the rest of the boss scripts.
    public void SetCombat1Requested(bool requested)
    {
        // From here on only this flag decides combat, until UsePlayerCombatDetection is called.
        useExternalCombatRequest = true;
        externalCombatRequested = requested;
    }

    // Makes the handler go back to checking the Player's combat state.
    public void UsePlayerCombatDetection()
    {
        // externalCombatRequested keeps its value but is ignored while this flag is false.
        useExternalCombatRequest = false;
    }

    // Attach this to the stance phase where Gabrius fake-dies.
    public void PlayFakeDeathTransitionToCombat2()
    {
        EnsureAudioSources();

        // This is cleared before the playback check, so in external mode combat counts as not
        // requested even if the call returns early. The Combat 2 phase itself checks
        // Player.instance directly and not this flag.
        externalCombatRequested = false;

        if (!MusicPlaybackAllowed())
            return;

        if (triggerFadeCoroutine != null)
        {
            StopCoroutine(triggerFadeCoroutine);
            triggerFadeCoroutine = null;
        }

        if (musicCoroutine != null)
            StopCoroutine(musicCoroutine);

        musicCoroutine = StartCoroutine(FakeDeathTransitionToCombat2());
    }

    public void PlayIntroAfterBossDeath()
    {
        EnsureAudioSources();

        // Cleared first, so in external mode the intro that follows is not switched straight back
        // to combatLoop.
        externalCombatRequested = false;

        if (!MusicPlaybackAllowed())
            return;

        if (triggerFadeCoroutine != null)
        {
            StopCoroutine(triggerFadeCoroutine);
            triggerFadeCoroutine = null;
        }

        if (musicCoroutine != null)
            StopCoroutine(musicCoroutine);

        // FadeOutCombat2AndPlayIntro ends by starting a new MusicLoop and storing it in
        // musicCoroutine.
        musicCoroutine = StartCoroutine(FadeOutCombat2AndPlayIntro());
    }

    /// <summary>
    /// This is a hard stop with no fade. Coroutines are cancelled and each source is halted and
    /// rewound. Loop volumes keep their values until PlayLoop sets them again.
    /// </summary>
    public void StopMusic()
    {
        EnsureAudioSources();

        if (musicCoroutine != null)
        {
            StopCoroutine(musicCoroutine);
            musicCoroutine = null;
        }

        if (triggerFadeCoroutine != null)
        {
            StopCoroutine(triggerFadeCoroutine);
            triggerFadeCoroutine = null;
        }

        StopAudioSource(introLoop);
        StopIntroToCombatTransition();
        StopAudioSource(combatLoop);
        StopAudioSource(fakeDeathTransition);
        StopAudioSource(combatLoop2);

        currentLoop = null;
    }

    void FadeOutAndStopMusic()
    {
        EnsureAudioSources();

        if (musicCoroutine != null)
        {
            StopCoroutine(musicCoroutine);
            musicCoroutine = null;
        }

        if (triggerFadeCoroutine != null)
            StopCoroutine(triggerFadeCoroutine);

        currentLoop = null;
        triggerFadeCoroutine = StartCoroutine(FadeOutAndStopAllSources());
    }

    /// <summary>
    /// Keeps going until every source is stopped and at volume 0, so a source that is stopped but
    /// still has volume is faded down too. Example: a loop at 1 with fadeOutSpeed 0.5 takes about 2
    /// seconds. fadeOutSpeed must be above 0 or this never finishes.
    /// </summary>
    System.Collections.IEnumerator FadeOutAndStopAllSources()
    {
        while (AnySourceAudibleOrPlaying())
        {
            FadeAudioSource(introLoop);
            FadeAudioSource(introToCombatTransition);
            FadeAudioSource(combatLoop);
            FadeAudioSource(fakeDeathTransition);
            FadeAudioSource(combatLoop2);

            yield return null;
        }

        StopAudioSource(introLoop);
        StopIntroToCombatTransition();
        StopAudioSource(combatLoop);
        StopAudioSource(fakeDeathTransition);
        StopAudioSource(combatLoop2);

        // Cleared so later calls see that no fade is running.
        triggerFadeCoroutine = null;
    }

    // Main music manager.
    System.Collections.IEnumerator MusicLoop(AudioSource startingLoop)
    {
        // Runs for as long as the component is enabled. A switch from intro to combat waits until
        // the intro wraps around, while a switch from combat to intro fades out at once.
        currentLoop = startingLoop;

        while (enabled)
        {
            // With no usable source, it waits a frame and picks again from the combat state
            // instead of looping forever within one frame.
            if (currentLoop == null || currentLoop.clip == null)
            {
                yield return null;
                currentLoop = Combat1Requested() ? combatLoop : introLoop;
                continue;
            }

            // A loop left below its default level by an interrupted fade is restarted at full
            // volume, and a fake-death sting still fading with it is stopped.
            if (!currentLoop.isPlaying || currentLoop.volume < GetDefaultVolume(currentLoop))
            {
                StopAudioSource(fakeDeathTransition);
                PlayLoop(currentLoop);
            }

            // The wrap check below compares sample positions frame by frame, starting from this
            // pass.
            int previousSample = currentLoop.timeSamples;

            while (currentLoop != null && currentLoop.isPlaying)
            {
                // Called once per frame, so the ramp's MoveTowards step matches that frame's
                // deltaTime.
                UpdateIntroToCombatTransition();

                // Player left combat, so fade combat loop out and restore normal music.
                if (currentLoop == combatLoop && !Combat1Requested())
                {
                    yield return FadeOutCombat1AndPlayIntro();
                    break;
                }

                yield return null;

                if (currentLoop == null)
                    break;

                int currentSample = currentLoop.timeSamples;

                // If timeSamples jumped backwards, that means the clip looped.
                if (currentSample < previousSample)
                    break;

                previousSample = currentSample;
            }

            // Safety check in case the clip ended and settings changed.
            bool wantsCombat = Combat1Requested();
            // At a loop boundary, if combat is now wanted while the intro plays, combatLoop starts
            // from its beginning here. This is the only point where intro switches to combat, and
            // the ramp layer has been fading up until now.
            AudioSource expectedLoop = wantsCombat ? combatLoop : introLoop;

            if (expectedLoop != currentLoop)
            {
                currentLoop = expectedLoop;
                PlayLoop(currentLoop);
            }
            else if (currentLoop == introLoop && !wantsCombat)
            {
                // If the intro continues without combat, the ramp layer restarts silent at time 0
                // with the new intro pass. This keeps the two aligned and resets any ramp that had
                // started.
                PlayIntroToCombatTransitionMuted();
            }
        }
    }

    // Plays fake death music, then starts Combat 2 music.
    System.Collections.IEnumerator FakeDeathTransitionToCombat2()
    {
        // Stopping the intro, the ramp and Combat 2 leaves combatLoop as the only music fading
        // under the sting.
        currentLoop = null;

        StopAudioSource(introLoop);
        StopIntroToCombatTransition();
        StopAudioSource(combatLoop2);

        if (fakeDeathTransition != null && fakeDeathTransition.clip != null)
        {
            // SetupTransitionAudioSource made this source loop, so it must be set to non-looping
            // here or the wait below would never end.
            fakeDeathTransition.loop = false;
            ApplyMusicMixerGroup(fakeDeathTransition);
            fakeDeathTransition.volume = fakeDeathTransitionDefaultVolume;
            fakeDeathTransition.time = 0f;
            fakeDeathTransition.Play();

            while (fakeDeathTransition.isPlaying)
            {
                // While fakeDeathTransition is playing, combatLoop is usually not audible,
                // but keeping this fade here makes the handoff cleaner if events overlap.
                FadeAudioSource(combatLoop);
                yield return null;
            }
        }
        else
        {
            // Without a sting clip, combatLoop is faded all the way out before Combat 2 starts.
            while (combatLoop != null && combatLoop.isPlaying && combatLoop.volume > 0f)
            {
                FadeAudioSource(combatLoop);
                yield return null;
            }
        }

        // If the sting ends before combatLoop reaches 0, combatLoop is cut off here.
        StopAudioSource(combatLoop);
        StopAudioSource(fakeDeathTransition);

        currentLoop = combatLoop2;
        PlayLoop(currentLoop);

        // Leaves Combat 2 as soon as there is no player or the player is out of combat, whatever
        // SetCombat1Requested said. The loop also ends without further action if the component is
        // disabled or currentLoop changes.
        while (enabled && currentLoop != null && currentLoop == combatLoop2)
        {
            if (Player.instance == null || !Player.instance.IsInCombat())
            {
                yield return FadeOutCombat2AndPlayIntro();
                yield break;
            }

            yield return null;
        }
    }

    System.Collections.IEnumerator FadeOutCombat1AndPlayIntro()
    {
        currentLoop = null;
        StopIntroToCombatTransition();

        while (combatLoop != null && combatLoop.isPlaying && combatLoop.volume > 0f)
        {
            FadeAudioSource(combatLoop);
            yield return null;
        }

        StopAudioSource(combatLoop);

        // PlayLoop also restarts the ramp layer, silent, alongside the intro.
        currentLoop = introLoop;
        PlayLoop(currentLoop);
    }

    System.Collections.IEnumerator FadeOutCombat2AndPlayIntro()
    {
        currentLoop = null;

        StopAudioSource(fakeDeathTransition);

        StopIntroToCombatTransition();

        while (combatLoop2 != null && combatLoop2.isPlaying && combatLoop2.volume > 0f)
        {
            FadeAudioSource(combatLoop2);
            yield return null;
        }

        StopAudioSource(combatLoop2);

        currentLoop = introLoop;
        PlayLoop(currentLoop);

        // Boss-death flow is separate from trigger-zone playback.
        // Once the boss actually dies, restore the normal loop so music can
        // keep ticking even if the player steps out of the music trigger.
        musicCoroutine = StartCoroutine(MusicLoop(currentLoop));
    }

    bool Combat1Requested()
    {
        if (useExternalCombatRequest)
            return externalCombatRequested;

        return Player.instance != null && Player.instance.IsInCombat();
    }

    // Trigger settings get handled outside this script.
    bool MusicTriggerAllowsPlayback()
    {
        // Without a TriggerBox, every position counts as inside.
        return tb == null || JalvetraRuntimeUtils.ColliderContainsPoint(tb.transform);
    }

    bool MusicPlaybackAllowed()
    {
        return MusicTriggerAllowsPlayback() && !CinematicBlocksMusic();
    }

    bool CinematicBlocksMusic()
    {
        return CinematicMaster3000.instance != null &&
            CinematicMaster3000.instance.CinematicIsPlaying(313);
    }

    /// <summary>
    /// Defaults are read once, when the sources are created, so later edits to the volume fields do
    /// not reach them. The exception is introToCombatTransitionVolume, which the ramp reads every
    /// frame.
    /// </summary>
    void CacheDefaultVolumes()
    {
        introLoopDefaultVolume = introLoopVolume;
        combatLoopDefaultVolume = combatLoopVolume;
        fakeDeathTransitionDefaultVolume = fakeDeathTransitionVolume;
        combatLoop2DefaultVolume = combatLoop2Volume;
    }

    void EnsureAudioSources()
    {
        // This guard lets Awake and every public call use this method while sources are added only
        // once.
        if (audioSourcesCreated)
            return;

        CreateAudioSources();
        CacheDefaultVolumes();

        SetupAudioSource(introLoop);
        SetupTransitionAudioSource(introToCombatTransition);
        SetupAudioSource(combatLoop);
        SetupTransitionAudioSource(fakeDeathTransition);
        SetupAudioSource(combatLoop2);

        ApplyMusicMixerGroupToAllSources();

        audioSourcesCreated = true;
    }

    void CreateAudioSources()
    {
        // Creating these in code keeps the prefab simple and lets this script own
        // all looping/fade/combat transition behavior.
        introLoop = CreateMusicSource(introLoopClip, true, introLoopVolume);
        // The ramp layer and the sting start silent. Their volumes are set when they are played.
        introToCombatTransition = CreateMusicSource(introToCombatTransitionClip, true, 0f);
        combatLoop = CreateMusicSource(combatLoopClip, true, combatLoopVolume);
        fakeDeathTransition = CreateMusicSource(fakeDeathTransitionClip, false, 0f);
        combatLoop2 = CreateMusicSource(combatLoop2Clip, true, combatLoop2Volume);
    }

    AudioSource CreateMusicSource(AudioClip clip, bool loop, float volume)
    {
        // Each call adds another AudioSource to this GameObject, and the guard in
        // EnsureAudioSources keeps the count at five.
        AudioSource source = gameObject.AddComponent<AudioSource>();

        source.clip = clip;
        source.loop = loop;
        source.volume = volume;
        source.playOnAwake = false;

        // Music is 2D/global, so keep it constant no matter where the player
        // is in the boss room.
        source.spatialBlend = 0f;
        source.dopplerLevel = 0f;
        source.spread = 0f;
        source.panStereo = 0f;
        source.reverbZoneMix = 0f;
        source.rolloffMode = AudioRolloffMode.Linear;

        // Keep the distance values valid even though spatialBlend is 0.
        source.minDistance = 1f;
        source.maxDistance = 500f;

        ApplyMusicMixerGroup(source);

        source.Stop();

        return source;
    }

    void SetupAudioSource(AudioSource source)
    {
        if (source == null)
            return;

        source.loop = true;
        source.playOnAwake = false;
        source.Stop();
    }

    void SetupTransitionAudioSource(AudioSource source)
    {
        if (source == null)
            return;

        source.loop = true;
        source.playOnAwake = false;
        source.volume = 0f;
        source.Stop();
    }

    void PlayLoop(AudioSource source)
    {
        if (source == null || source.clip == null)
            return;

        // Only the three loops are stopped here. The callers handle the sting and the ramp layer.
        StopOtherLoopSources(source);

        source.loop = true;
        ApplyMusicMixerGroup(source);
        // Restores the cached default volume, which undoes any fade left on the source.
        source.volume = GetDefaultVolume(source);
        source.time = 0f;
        source.Play();

        if (source == introLoop)
        {
            // The ramp source runs alongside introLoop. Once combat is requested it
            // fades up from silence to create the subtle intro/combat mix.
            PlayIntroToCombatTransitionMuted();
        }
        else
        {
            StopIntroToCombatTransition();
        }
    }

    void StopOtherLoopSources(AudioSource sourceToKeep)
    {
        if (sourceToKeep != introLoop)
            StopAudioSource(introLoop);

        if (sourceToKeep != combatLoop)
            StopAudioSource(combatLoop);

        if (sourceToKeep != combatLoop2)
            StopAudioSource(combatLoop2);
    }

    void PlayIntroToCombatTransitionMuted()
    {
        if (introToCombatTransition == null || introToCombatTransition.clip == null)
            return;

        // Clearing this means the ramp waits for a new combat request before rising.
        introToCombatTransitionActive = false;

        introToCombatTransition.loop = true;
        ApplyMusicMixerGroup(introToCombatTransition);
        introToCombatTransition.volume = 0f;
        introToCombatTransition.time = 0f;
        introToCombatTransition.Play();
    }

    void ApplyMusicMixerGroupToAllSources()
    {
        ApplyMusicMixerGroup(introLoop);
        ApplyMusicMixerGroup(introToCombatTransition);
        ApplyMusicMixerGroup(combatLoop);
        ApplyMusicMixerGroup(fakeDeathTransition);
        ApplyMusicMixerGroup(combatLoop2);
    }

    void ApplyMusicMixerGroup(AudioSource source)
    {
        if (source == null)
            return;

        // The group is re-applied before each play, so a handler that appears after the sources
        // were made is still used. With no handler, the output is left unchanged.
        if (AudioHandler.instance == null)
            return;

        source.outputAudioMixerGroup = AudioHandler.instance.audioMixerGroup_Music;
    }

    void UpdateIntroToCombatTransition()
    {
        // The ramp only moves while the intro is the active loop.
        if (currentLoop != introLoop || introToCombatTransition == null)
            return;

        if (Combat1Requested())
            introToCombatTransitionActive = true;

        if (introToCombatTransitionActive)
        {
            // This is intentionally just a volume ramp; the transition source was
            // started together with the intro loop, so it stays aligned with it.
            introToCombatTransition.volume = Mathf.MoveTowards(
                introToCombatTransition.volume,
                introToCombatTransitionVolume,
                introToCombatTransitionFadeSpeed * Time.deltaTime
            );
        }
    }

    void StopIntroToCombatTransition()
    {
        if (introToCombatTransition == null)
            return;

        introToCombatTransitionActive = false;
        introToCombatTransition.Stop();
        introToCombatTransition.time = 0f;
        introToCombatTransition.volume = 0f;
    }

    void FadeAudioSource(AudioSource source)
    {
        if (source == null)
            return;

        source.volume = Mathf.MoveTowards(
            source.volume,
            0f,
            fadeOutSpeed * Time.deltaTime
        );

        // Stopping at 0 lets AnySourceAudibleOrPlaying treat the source as finished.
        if (source.volume <= 0f)
            source.Stop();
    }

    bool AnySourceAudibleOrPlaying()
    {
        return SourceAudibleOrPlaying(introLoop) ||
            SourceAudibleOrPlaying(introToCombatTransition) ||
            SourceAudibleOrPlaying(combatLoop) ||
            SourceAudibleOrPlaying(fakeDeathTransition) ||
            SourceAudibleOrPlaying(combatLoop2);
    }

    bool SourceAudibleOrPlaying(AudioSource source)
    {
        // A stopped source that still has volume counts too, so the fade-out brings every volume
        // down to 0.
        return source != null && (source.isPlaying || source.volume > 0f);
    }

    float GetDefaultVolume(AudioSource source)
    {
        if (source == introLoop) return introLoopDefaultVolume;
        if (source == combatLoop) return combatLoopDefaultVolume;
        if (source == fakeDeathTransition) return fakeDeathTransitionDefaultVolume;
        if (source == combatLoop2) return combatLoop2DefaultVolume;

        // This fallback returns the ramp layer's current volume, or 1 for null. MusicLoop only
        // passes in the three loops.
        return source != null ? source.volume : 1f;
    }

    void StopAudioSource(AudioSource source)
    {
        if (source == null)
            return;

        source.Stop();
        // Rewinds as well as stopping, and leaves the volume unchanged.
        source.time = 0f;
    }

    /// <summary>
    /// Unity calls this in the editor when the component is added or reset. It restores the
    /// inspector defaults and looks for a child TriggerBox.
    /// </summary>
    void Reset()
    {
        playOnStart = true;
        tb = GetComponentInChildren<TriggerBox>();
        introLoopVolume = 1f;
        introToCombatTransitionVolume = 1f;
        combatLoopVolume = 1f;
        fakeDeathTransitionVolume = 1f;
        combatLoop2Volume = 1f;
        introToCombatTransitionFadeSpeed = 0.25f;
        fadeOutSpeed = 0.5f;
    }
}
