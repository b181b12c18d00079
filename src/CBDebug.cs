/*
 * Keeps one globally reachable set of debug flags and applies a stored low-quality preference on
 * wake. DebugMsg sends a message to an NPC chat bubble, the log, or both.
 */
using UnityEngine;

public class CBDebug : MonoBehaviour
{
    public static CBDebug instance;
    public bool debug;

    public bool maxHits;
    internal bool showRng;
    public bool debugRaycast;
    public bool disablePfinder;
    internal bool debugColliders;
    public bool debugLootDrops;

    internal bool lowQuality;
    internal bool disableInput;

    void Awake()
    {
        instance = this;

        // A stored value of 1 turns on low quality and switches to quality level 1; any other
        // value, or no key at all, leaves the current level.
        if(PlayerPrefs.GetInt("LowQuality") == 1)
        {
            lowQuality = true;
        }

        if(lowQuality)
        {
            QualitySettings.SetQualityLevel(1);
        }

    }

    void Update()
    {
    }

    /// <summary>
    /// Each output is chosen separately, and with both flags false the call does nothing.
    /// </summary>
    internal void DebugMsg(string v, Transform t, bool debugModeChat, bool debugModeLog)
    {
        if(debugModeChat)
        {
            UI_NPCChatBubbles.instance.AddChatBubble(v, t);
        }

        if (debugModeLog)
        {
            Debug.Log(v);
        }
    }
}
