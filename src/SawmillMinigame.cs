/*
 * Runs a sawmill minigame: the player fills a feeder with logs, pulls a lever to start the
 * machine, collects planks from a pile and trades them at a cart. Log count, plank count and the
 * broken flag live in Variables, not in fields. A once-per-second Tick1000 counts down to each
 * cutting attempt. TryMakePlank spends a log and starts a six-second cut, and Update finishes that
 * cut by adding a plank and woodcutting XP. Cutting too fast breaks the blade, and the blade must
 * be fixed before cutting works again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SawmillMinigame : MonoBehaviour
{
    public static SawmillMinigame instance;
    public Interactable lever;
    public Interactable blade;

    public Interactable plankPile;
    public Interactable cart;

    public Interactable plankstorage;
    public const string VarLogs = "SawmillMinigameLogs";
    public const string VarPlanks = "SawmillMinigamePlanks";
    public const string VarBroken = "SawmillBroken";
    public const int MaxPlanks = 40;
    public const int MaxLogs = 40;

    /// <summary>
    /// Tick1000 only counts down while this is true, and only Activate and Deactivate change it.
    /// </summary>
    public bool active = false;

    public EasyAnimator eAnimator;

    public const int MakePlankTime = 15;
    /// <summary>
    /// Counts whole seconds, one per Tick1000 call, until the next cutting attempt.
    /// </summary>
    public int makePlankTimer = 0;
    public const int PlankInProgressTime = 6;
    /// <summary>
    /// Seconds left on the plank being cut, lowered by Update each frame; a value above zero means
    /// a cut is under way.
    /// </summary>
    public float plankInProgressTimer = 0;


    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        lever.OnInteract += Lever_OnInteract;
        blade.OnInteract += Blade_OnInteract;
        plankPile.OnInteract += PlankPile_OnInteract;
        cart.OnInteract += Cart_OnInteract;
        // The string must match the method name; the first call comes one second after Start, then
        // one every second.
        InvokeRepeating("Tick1000", 1f, 1f);
        plankstorage.OnInteract += Plankstorage_OnInteract;

        eAnimator = GetComponent<EasyAnimator>();
    }

    private void Plankstorage_OnInteract(Interactable i)
    {
        if (UI_Inventory.instance.HasItem(1007))
        {
            // The cap is checked before the item is removed, so a log is only taken when the
            // feeder has room.
            if (Variables.instance.GetVarIntValue(VarLogs) < 50)
            {
                UI_Inventory.instance.RemoveItem(1007);
                Variables.instance.IncreaseVarInt(VarLogs);
                UI_NPCChatBubbles.instance.AddChatBubble("You load up the feeder with a log of Wildsfir.", plankstorage.transform, true);
                AudioHandler.instance.Play2DSound(940);
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("There isn't any room for more logs!", plankstorage.transform, true);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You don't hold any logs of Wildsfir.", plankstorage.transform, true);
            Player.instance.interact.CancelInteract();
        }
    }

    private void Cart_OnInteract(Interactable i)
    {
        if (UI_Inventory.instance.HasItem(1016))
        {
            UI_Inventory.instance.RemoveItem(1016);
            // Trades the plank item for item 1025, one for one.
            UI_Inventory.instance.AddItem(1025, 1, true);
            UI_NPCChatBubbles.instance.AddChatBubble("You load a plank onto the cart... and gain a sawmill token in return!", cart.transform, true);
            AudioHandler.instance.Play2DSound(942);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You don't hold any planks.", cart.transform, true);
            Player.instance.interact.CancelInteract();
        }
    }

    private void PlankPile_OnInteract(Interactable i)
    {
        if (HowManyPlanks() > 0)
        {
            Variables.instance.DecreaseVarInt(VarPlanks);
            UI_NPCChatBubbles.instance.AddChatBubble("You retrieve a plank from the pile...", plankPile.transform, true);
            int r = Utils.Random();
            // This extra item comes on top of the plank, not in place of it.
            if (r > 95)
            { 
                UI_Inventory.instance.AddItem(DataLists.Items._1006, 1, true);
            }

            UI_Inventory.instance.AddItem(DataLists.Items._1016, 1, true);
            AudioHandler.instance.Play2DSound(941);
            
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Only deficient planks currently remain in the pile.", plankPile.transform, true);
            Player.instance.interact.CancelInteract();
        }        
    }
 
    private void Tick1000()
    {
        if (active)
        {
            // Example: Activate sets this to 4, so the first attempt comes on the fourth tick, and
            // every 15 ticks after that.
            makePlankTimer--;
            if (makePlankTimer <= 0)
            {
                TryMakePlank();            
            }
        }
    }

    private void TryMakePlank()
    {
        // Reset before any check, so a failed attempt also waits a full interval.
        makePlankTimer = MakePlankTime;

        if (IsBroken() == true)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("<color=red>The blade has broken off!</color>", blade.transform, true);
            AudioHandler.instance.Play2DSound(943);
            Deactivate();        
            return;
        }

        if (HowManyLogs() > 0)
        {
            // MakePlankTime is longer than PlankInProgressTime, so timed attempts always find the
            // last cut finished. Only a lever pull while running (Activate's else branch) can land
            // inside a cut and reach the break below.
            if (plankInProgressTimer <= 0)
            {
                plankInProgressTimer = PlankInProgressTime;

                eAnimator.PlayAnimation(970);
                AudioHandler.instance.PlaySound(939, blade.transform.position);

                //Make plank.                
                Variables.instance.DecreaseVarInt(VarLogs);
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("The pace is too fast! You hear the blade break off in its casing!", blade.transform, true);
                AudioHandler.instance.Play2DSound(943);                
                Break();           
            }
            
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("The feeder is missing enough logs.", lever.transform, true);
            Deactivate();
        }
    }

    public int HowManyLogs()
    {
        return Variables.instance.GetVarIntValue(VarLogs);
    }


    public int HowManyPlanks()
    {
        return Variables.instance.GetVarIntValue(VarPlanks);
    }

    public bool IsBroken()
    {
        // Only the exact value 1 counts as broken; any other stored value reads as working.
        if (Variables.instance.GetVarIntValue(VarBroken) == 1)
        {
            return true;
        }

        return false;
    }


    void Lever_OnInteract(Interactable i)
    {
        Activate();
    }

    void Blade_OnInteract(Interactable i)
    {
        Fix();
    }

    private void Activate()
    {
        // Starting the machine needs quest 99 at phase 999; otherwise the NPC 1093 chat bubble
        // shows.
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._99) == 999)
        {
            if (active == false)
            {
                active = true;
                UI_NPCChatBubbles.instance.AddChatBubble("The sawmill springs to life!", lever.transform, true);
                AudioHandler.instance.Play2DSound(937);
                makePlankTimer = 4;
            }
            else
            {
                // Pulling the lever while running forces an attempt at once, which breaks the
                // blade if a cut is still under way.
                TryMakePlank();
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Hey now, get away from there!", NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._1093).transform, true);
        }
    }

    private void Deactivate()
    {
        if (active == true)
        {
            active = false;
            UI_NPCChatBubbles.instance.AddChatBubble("The sawmill comes to a halt!", blade.transform, true);
            AudioHandler.instance.Play2DSound(935);
            // Zeroing this cancels the cut in progress: Update skips it, so the log already spent
            // gives no plank.
            plankInProgressTimer = 0;
        }
    }

    private void Break()
    {
        UI_NPCChatBubbles.instance.AddChatBubble("You hear the blade break off in its casing!", blade.transform, true);
        AudioHandler.instance.Play2DSound(936);
        // The flag stays set until Fix clears it. If the machine is started again while broken,
        // the first attempt reports the broken blade and halts.
        Variables.instance.SetVarInt(VarBroken, 1);
        Deactivate();
    }

    private void Fix()
    {
        if (IsBroken() == true)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You repair the broken blade!", blade.transform, true);
            AudioHandler.instance.Play2DSound(945);
            // Only clears the flag; the lever must be pulled again to restart.
            Variables.instance.SetVarInt(VarBroken, 0);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("The blade is running normally.", blade.transform, true);
            AudioHandler.instance.Play2DSound(945);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (plankInProgressTimer > 0)
        {
            plankInProgressTimer -= Time.deltaTime;

            if (plankInProgressTimer <= 0)
            {
                //Make plank.
                if (HowManyPlanks() > MaxPlanks)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("<color=red>There is no more room for finished planks! The sawmill comes to a halt...</color>", plankPile.transform, true);
                    AudioHandler.instance.Play2DSound(943);
                    Deactivate();
                    return;
                }

                Variables.instance.IncreaseVarInt(VarPlanks);
                UI_NPCChatBubbles.instance.AddChatBubble("A fine plank emerges...", blade.transform, true);
                AudioHandler.instance.Play2DSound(3);

                // Each finished plank gives XP based on the player's current woodcutting level.
                Player.instance.levels.AddXp(SkillsHandler.SkillType.woodcutting, CalculateXP());
            }            
        }
    }

    public int CalculateXP()
    {
        // Example: level 10 gives 10^0.66 ≈ 4.57, times 8 ≈ 36.57, cast down to 36; level 1 gives
        // 8.
        int woodCut = Player.instance.levels.GetSkill(SkillsHandler.SkillType.woodcutting).GetLevel();
        float xp = Mathf.Pow(woodCut, 0.66f);
        xp *= 8;
        return (int)xp;
    }

}
