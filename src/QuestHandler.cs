/*
 * Loads quest definitions from XML files into a list of Quest objects, each with its phases and
 * rewards, and then tracks each quest's current phase, its per-quest variables and its countdown
 * timers. Other game systems report events here, such as entering a map, NPC deaths and respawns,
 * and NPC loot, and particular quests are moved on by calling UpdateQuest or FailQuest.
 * UpdateQuest is the central step. It sets the phase, raises OnQuestUpdate and the Events trigger,
 * refreshes the tracker and quest tab, announces the change, grants rewards on phase 999 and
 * autosaves. A phase of 0 is the default, 1 announces a start, 999 means complete and -1 marks
 * failure. Awake sets the singleton instance, and quests can only be found after ManualStart has
 * loaded them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Scene-wide singleton that holds all quest state; other classes reach it through the static
/// instance field set in Awake.
/// </summary>
public class QuestHandler : MonoBehaviour
{
    /// <summary>
    /// One quest as read from XML, plus its live progress. LoadQuests always puts a placeholder
    /// phase with id -1 first in questPhases, so the -1 phase that FailQuest sets still resolves
    /// through GetCurrentPhase.
    /// </summary>
    [Serializable]
    public class Quest
    {
        /// <summary>Quest ids by name: the whisky for NPC 26 (quest 3), NPC 18's quest (6) and the first quest.</summary>
        public const int allirasTreasure = 3, portSarimBruises = 6, letsTalkDowntown = 1;
        /// <summary>
        /// Unique within the quests list, because LoadQuests skips any id it has already loaded.
        /// </summary>
        public int questId;
        public string questName;

        public List<QuestPhase> questPhases = new List<QuestPhase>();

        public List<QuestXPReward> questXPRewards = new List<QuestXPReward>();
        public List<QuestItemReward> questItemRewards = new List<QuestItemReward>();
        public List<QuestAbilityReward> questAbilityRewards = new List<QuestAbilityReward>();
        public List<QuestCustomReward> customRewards = new List<QuestCustomReward>();
        public List<QuestActionReward> actionRewards = new List<QuestActionReward>();
        /// <summary>
        /// Read from the optional silver attribute; it stays 0 when that attribute is absent.
        /// </summary>
        public int rewardSilver;

        /// <summary>
        /// Holds a QuestPhase.id. Both description builders branch on 999 for complete and on the
        /// failed flag, and FailQuest sets this to -1.
        /// </summary>
        public int currentPhase;
        public bool isTask;
        public bool isMainquest;
        /// <summary>
        /// Phase the quest was in when FailQuest ran, so that phase can show the failure text.
        /// UpdateQuest resets it to 0.
        /// </summary>
        public int failedAtPhase;
        /// <summary>
        /// Set by the mere presence of the dontshowcompletionscreen attribute, whatever its value.
        /// When set, UpdateQuest skips the completion sound.
        /// </summary>
        public bool dontShowCompletionScreen;
        public string completionText;
        /// <summary>
        /// Cleared by every UpdateQuest call, so moving a failed quest to any phase revives it.
        /// </summary>
        public bool failed;
        public bool hidden;

        /// <summary>
        /// Linear search that returns the first phase whose id matches currentPhase. On a miss it
        /// logs an error and returns a blank phase with id 0, empty texts and a zero arrow
        /// position, so callers never receive null.
        /// </summary>
        public QuestPhase GetCurrentPhase()
        {
            foreach (QuestPhase phase in questPhases)
            {
                if (phase.id == currentPhase)
                {
                    return phase;
                }
            }

            Debug.LogError("Quest " + questId.ToString() + " phase " + currentPhase.ToString() + " not found!!!!!");
            return new QuestPhase();
        }
    }

    [Serializable]
    public class QuestPhase
    {
        /// <summary>
        /// Extra paragraph for a phase. GetQuestPhaseDescription shows it only when CBActions
        /// accepts generatedChecks for that phase.
        /// </summary>
        public class Description
        {
            public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
            public string description = "";
        }

        public int id;
        public string phaseDescription = "";
        public string tldrDescription = "";
        public string trackerDescription = "";
        public string phaseFailedDescription = "";
        public List<Description> extradescriptions = new List<Description>();

        /// <summary>
        /// When loaded from XML, the y value is always 0, because only x and z come from the
        /// helperarrowpos attribute.
        /// </summary>
        public Vector3 helperArrowPos;
        /// <summary>
        /// NPC type id the helper arrow points at. A value of 0 makes GetQuestHelperArrowPosition
        /// use helperArrowPos instead.
        /// </summary>
        public int helperArrowNpc;
    }

    [Serializable]
    public class QuestXPReward
    {
        public SkillsHandler.SkillType skillType;
        public int xpAmount;

        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();
    }

    [Serializable]
    public class QuestItemReward
    {
        public int itemId;
        public int amount;
        /// <summary>
        /// True for rewards read from cosmeticitem nodes. QuestRewards skips these when it hands
        /// out items.
        /// </summary>
        internal bool cosmetic;

        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();
    }

    [Serializable]
    public class QuestAbilityReward
    {
        public int abilityId;

        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();
    }

    [Serializable]
    public class QuestCustomReward
    {
        public string text;
        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();
    }

    [Serializable]
    public class QuestActionReward
    {
        /// <summary>
        /// CBActions actions that QuestRewards executes when the checks pass.
        /// </summary>
        public List<CBActions.CBAction> actions = new List<CBActions.CBAction>();
        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();
    }

    [Serializable]
    public class QuestVariable
    {
        /// <summary>
        /// Keyed by the pair (questId, varId). addQuestVar and the int SetQuestVar add an entry
        /// only when that pair is missing, so each pair has at most one entry.
        /// </summary>
        public int questId;
        public int varId;
        public int valueInt;
        public string valueString;
    }

    /// <summary>
    /// A countdown. time falls each frame, while currentTime keeps the duration most recently given
    /// to SetQuestTimer.
    /// </summary>
    public class QuestTimer
    {
        public int questId;
        public string timerId;
        public float time;
        public float currentTime;
    }


    /// <summary>
    /// Mutes the popups and chat messages in UpdateQuest. Because QuestRewards is called inside the
    /// same block, completing a quest while this is set grants no rewards.
    /// </summary>
    public bool disableQuestNotifications;

    public List<Quest> quests = new List<Quest>();
    public List<QuestVariable> questVariables = new List<QuestVariable>();
    public List<QuestTimer> questTimers = new List<QuestTimer>();
    /// <summary>
    /// Polled once a second by QuestObjects after ManualStart, and once more after every
    /// UpdateQuest call.
    /// </summary>
    public List<IQuestObject> questObjects = new List<IQuestObject>();
    public static QuestHandler instance;

    /// <summary>
    /// Turns literal backslash escape sequences stored in XML text into real newlines. Null or
    /// empty input gives "".
    /// </summary>
    static string NormalizeQuestDescriptionText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "";
        }

        // The two-sequence form is replaced first. If the single sequences went first, a stored
        // backslash-r backslash-n would turn into two newlines instead of one.
        return text
            .Replace("\\r\\n", "\n")
            .Replace("\\n", "\n")
            .Replace("\\r", "\n");
    }

    /// <summary>
    /// Position the quest helper arrow should point at for the quest shown in the tracker.
    /// Vector3.zero is returned when no quest is tracked.
    /// </summary>
    public Vector3 GetQuestHelperArrowPosition()
    {
        if (UI_QuestTracker.instance.currentQuestId != 0)
        {
            Quest quest = GetQuest(UI_QuestTracker.instance.currentQuestId);
            QuestPhase phase = quest.GetCurrentPhase();

            // Order of preference: the live NPC of that type, then its spawner's starting
            // position, then the phase's fixed helperArrowPos.
            if (phase.helperArrowNpc != 0)
            {
                NPC npcByTypeId = NPCHandler.instance.GetNpcByTypeId(phase.helperArrowNpc);

                if (npcByTypeId != null)
                {
                    return npcByTypeId.transform.position;
                }

                // The spawner is looked up with the NPC type id as its spawner id, so this
                // fallback only works when the two ids coincide.
                NPCHandler.NPCSpawner spawner = NPCHandler.instance.FindNpcSpawnerById(phase.helperArrowNpc);

                if (spawner != null)
                {
                    return spawner.startingPosition;
                }
                else
                {
                    return quest.GetCurrentPhase().helperArrowPos;
                }
            }
            else
            {
                return quest.GetCurrentPhase().helperArrowPos;
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Runs quest side effects when the player enters a map. Nothing happens while a cinematic is
    /// playing.
    /// </summary>
    public void EnterMap(Vector2 currentMap)
    {
        if (!CinematicMaster3000.instance.CinematicActive())
        {
            // Both conditions must hold: the map coordinate must match exactly, and the player
            // must be within 10 units of the fixed point.
            if (currentMap == new Vector2(10, 3) && Vector3.Distance(new Vector3(1013.561f, 34.15125f, 320.553f), Player.instance.transform.position) < 10f)
            {
                // A quest that is already complete (999) is left alone. FailQuest itself does
                // nothing if the quest has already failed.
                if (getQuestPhase(52) != 999)
                {
                    FailQuest(52);
                }

                int num = instance.getQuestPhase(73);

                // Only moves quest 73 forward. A quest already at phase 3 or later, including 999,
                // is never set back.
                if (num < 3)
                {
                    instance.UpdateQuest(73, 3);

                    // Invoke finds OnlinePopup by its string name, so renaming that method breaks
                    // this call without a compile error. The PlayerPrefs flag stops the popup from
                    // being scheduled again once it has been shown.
                    if (!PlayerPrefs.HasKey("OnlineOptionsReview") || PlayerPrefs.GetInt("OnlineOptionsReview") == 0)
                    {
                        Invoke("OnlinePopup", 3f);
                    }
                }
            }
        }
    }

    void OnlinePopup()
    {
        // The flag is set before anything is shown, so the popup counts as seen whichever button
        // is pressed.
        PlayerPrefs.SetInt("OnlineOptionsReview", 1);
        UI_Chatbox.instance.AddChatMessage("You have entered the open world! Please review your online options before continuing.", UI_Chatbox.MessageType.system);
        // Both buttons lead to ShowOnlineOptions, so cancelling still opens the options.
        UI_Notifications.instance.ShowTwoButtonsConfirmation("You have entered the open world! Please review your online options before continuing.", "Ok", "Cancel", ShowOnlineOptions, ShowOnlineOptions);
    }

    void ShowOnlineOptions(object[] vars)
    {
        // Opens the options window, then selects an options menu by passing an index inside an
        // object array.
        UI_Options.instance.ToggleWindow();
        UI_Options.instance.SelectMenu(new object[]
        {
            6
        });
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Must be called after Awake. Quests load before the quest objects, because those objects'
    /// checks may look up quests.
    /// </summary>
    public void ManualStart()
    {
        LoadQuests();
        loadQuestObjects();

        // Calls QuestObjects by name every second, starting after one second.
        InvokeRepeating("QuestObjects", 1, 1);
    }

    /// <summary>
    /// Lets every registered quest object re-check its state. Null entries are skipped.
    /// </summary>
    public void QuestObjects()
    {
        foreach (IQuestObject q in questObjects)
        {
            if (q != null)
            {
                q.QuestObjectCheck();
            }
        }
    }

    public void CraftItem(int itemTypeId)
    {
    }

    public void OnUseAbility(int abilityId)
    {
    }

    /// <summary>
    /// Short one-line text for the quest tracker.
    /// </summary>
    public string GetQuestTrackerDescription(Quest q)
    {
        string s = "";

        // The failure check comes before the 999 check, so a failed quest always reads as failed.
        if (q.failed)
        {
            return "Quest failed!";
        }

        if (q.currentPhase == 999)
        {
            return "Quest complete!";
        }

        // There is no break, so if phase ids repeat, the last matching phase wins. A quest with no
        // matching phase gives "".
        foreach (QuestPhase t in q.questPhases)
        {
            if (t.id == q.currentPhase)
            {
                s = t.trackerDescription;
            }
        }

        // Quest 46, phase 1, appends a countdown to 8 based on quest variable 1. For example, with
        // the variable at 3 the text ends in " (5 left)". When NPC 226 is absent, the whole text
        // is replaced by a prompt.
        if (q.questId == 46 && q.currentPhase == 1)
        {
            if (NPCHandler.instance.GetNpcByTypeId(226) != null)
            {
                s += " (" + (8 - instance.GetQuestIntVar(46, 1)).ToString() + " left)";
            }
            else
            {
                s = "I should talk to Darron to start the hunt.";
            }
        }

        return s;
    }

    /// <summary>
    /// Builds the rich-text description of one phase in the quest log. Two hard-coded cases come
    /// first, then completion, then failure, then the generic focused or unfocused layout.
    /// </summary>
    public string GetQuestPhaseDescription(Quest q, QuestPhase qp)
    {
        // Only the current phase is focused. Other phases are wrapped in the dim colour #4B3D2F.
        bool focused = q.currentPhase == qp.id;
        string extraDescription;

        // Quest 2, phase 1, adds a green or red line depending on whether quests 6 and 4 are both
        // at 999. When both are complete, a single combined line replaces the two separate lines.
        if (q.questId == 2)
        {
            if (qp.id == 1)
            {
                string desc = (focused ? "" : "<color=#4B3D2F>") + qp.phaseDescription + (focused ? "" : "</color>");

                if (instance.getQuestPhase(6) == 999 && instance.getQuestPhase(4) == 999)
                {
                    desc += "<color=green>" + "\n\n• " + "I found both of my children. I should return to Fayle on the top floor of the manor." + "</color>";
                }
                else
                {
                    if (instance.getQuestPhase(6) == 999)
                    {
                        desc += "<color=green>" + "\n\n• " + "I found Gadawin." + "</color>";
                    }
                    else
                    {
                        desc += "<color=red>" + "\n\n• " + "I have not yet found Gadawin. He is probably playing war with his uncle on the grounds behind the manor." + "</color>";
                    }

                    if (instance.getQuestPhase(4) == 999)
                    {
                        desc += "<color=green>" + "\n\n• " + "I found Chairish." + "</color>";
                    }
                    else
                    {
                        desc += "<color=red>" + "\n\n• " + "I have not yet found Chairish. She is often in the forest beyond the bridge to the East." + "</color>";
                    }
                }

                return desc;
            }
        }
        else if (q.questId == 1)
        {
            // Quest 1, phase 3, returns before the generic path, so neither the extradescriptions
            // nor the failure text are shown for that phase.
            if (qp.id == 3)
            {
                string desc = (focused ? "" : "<color=#4B3D2F>") + qp.phaseDescription + (focused ? "" : "</color>");

                // An unfocused phase shows only its dimmed text, with no item checklist.
                if (!focused)
                {
                    return desc + "\n\n";
                }

                desc += "\n\nItems required:\n";

                bool has = false;

                int id = 222;

                int amount = 1;

                // An item counts as held if it is in either the inventory or the bank.
                if (UI_Inventory.instance.HasItem(id, amount) || UI_Bank.instance.HasItem(id, amount))
                {
                    has = true;
                }

                // A held item gets a green tick line; a missing item gets a plain dash line.
                if (has)
                {
                    desc += "\n<color=green>";
                    desc += "✓";
                }
                else
                {
                    desc += "\n";
                    desc += "- ";
                }

                desc += (amount).ToString() + " " + ItemHandler.instance.GetItem(id).GetItemName() + " ";

                if (has)
                {
                    desc += "</color>";
                }

                bool has2 = false;

                int id2 = 241;

                int amount2 = 1;

                if (UI_Inventory.instance.HasItem(id2, amount2) || UI_Bank.instance.HasItem(id2, amount2))
                {
                    has2 = true;
                }

                if (has2)
                {
                    desc += "\n<color=green>";
                    desc += "✓";
                }
                else
                {
                    desc += "\n";
                    desc += "- ";
                }

                desc += (amount2).ToString() + " " + ItemHandler.instance.GetItem(id2).GetItemName() + " ";

                if (has2)
                {
                    desc += "</color>";
                }

                return desc;
            }
        }
        // The completed phase shows its optional text, followed by a green "Quest complete!".
        if (qp.id == 999)
        {
            string returnString = "";

            if (qp.phaseDescription != "")
            {
                returnString += qp.phaseDescription + "\n\n";
            }

            returnString += "<color=green>Quest complete!</color>";

            return returnString;
        }

        // The failure text is attached only to the phase recorded in failedAtPhase. Other phases
        // of a failed quest fall through to the generic layout.
        if (q.failed && q.failedAtPhase == qp.id)
        {
            string desc = "";

            if (qp.phaseDescription != "")
            {
                desc += qp.phaseDescription + "\n\n";
            }

            if (qp.phaseFailedDescription != "")
            {
                desc += "<color=red>" + qp.phaseFailedDescription + "\n\n" + "</color>";
            }

            desc += "<color=red>Quest failed!</color>";

            return desc;
        }

        extraDescription = "";

        if (!focused)
        {
            extraDescription += "<color=#4B3D2F>";
        }

        // A focused phase shows its full text, then each extra paragraph whose checks pass, each
        // followed by a blank line.
        if (focused)
        {
            if (qp.phaseDescription != "")
            {
                extraDescription += qp.phaseDescription + "\n\n";
            }

            foreach (QuestPhase.Description dd in qp.extradescriptions)
            {
                if (CBActions.instance.CheckCBChecks(dd.generatedChecks, qp))
                {
                    extraDescription += NormalizeQuestDescriptionText(dd.description) + "\n\n";
                }
            }
        }
        else if (qp.tldrDescription != "")
        {
            // An unfocused phase prefers its short tldr text. Only when that is empty does it fall
            // back to the full text and any extra paragraphs whose checks pass.
            extraDescription += qp.tldrDescription + "\n\n";
        }
        else
        {
            if (qp.phaseDescription != "")
            {
                extraDescription += qp.phaseDescription + "\n\n";
            }

            foreach (QuestPhase.Description description in qp.extradescriptions)
            {
                if (CBActions.instance.CheckCBChecks(description.generatedChecks, qp))
                {
                    extraDescription += NormalizeQuestDescriptionText(description.description) + "\n\n";
                }
            }
        }

        // Closes the colour tag opened above for unfocused phases.
        if (!focused)
        {
            extraDescription += "</color>";
        }

        return extraDescription;
    }

    /// <summary>
    /// Returns the first timer matching both the quest id and the timer id, or null.
    /// </summary>
    public QuestTimer GetQuestTimer(int questId, string timerId)
    {
        foreach (QuestTimer timer in questTimers)
        {
            if (timer.questId == questId && timer.timerId == timerId)
            {
                return timer;
            }
        }

        return null;
    }

    /// <summary>
    /// A time of exactly 0 deletes the timer. Any other value creates the timer or restarts it.
    /// </summary>
    public void SetQuestTimer(int questId, string timerId, float time)
    {
        QuestTimer t = GetQuestTimer(questId, timerId);

        if (time == 0f)
        {
            if (t != null)
            {
                questTimers.Remove(t);
            }
        }
        else
        {
            if (t == null)
            {
                questTimers.Add(new QuestTimer
                {
                    questId = questId,
                    timerId = timerId,
                    time = time,
                    currentTime = time
                });
            }
            else
            {
                // Restarting overwrites the remaining time as well, so a timer that has already
                // ended counts down again and will fire once more.
                t.currentTime = time;
                t.time = time;
            }
        }
    }

    void EndTimer(QuestTimer t)
    {
        Events.instance.TriggerQuestTimerEnd(t);
    }

    /// <summary>
    /// Called every frame from Update. It decrements each running timer by the frame time and fires
    /// EndTimer once, on the frame where the timer reaches zero or below.
    /// </summary>
    void updateQuestTimers()
    {
        // The index loop, unlike foreach, does not throw if an end handler adds a timer while the
        // loop runs.
        for (int i = 0; i < questTimers.Count; i++)
        {
            QuestTimer t = questTimers[i];

            if (t != null)
            {
                // A timer that has ended stays in the list with a time of zero or less. It stops
                // ticking but still counts as present for GetQuestTimer.
                if (t.time > 0f)
                {
                    duringTimer(t);
                    // Example: with time 2 and a steady deltaTime of 0.5, the timer reaches 0 on
                    // the fourth frame and fires then.
                    t.time -= 1f*Time.deltaTime;
                    if (t.time <= 0f)
                    {
                        EndTimer(t);
                    }
                }
            }
        }
    }

    private void duringTimer(QuestTimer t)
    {
    }

    void loadQuestObjects()
    {
    }

    /// <summary>
    /// Makes sure a (questid, varId) entry exists, with valueInt 0, without changing an entry that
    /// is already there.
    /// </summary>
    public void addQuestVar(int questid, int varId)
    {
        bool contains = false;

        foreach (QuestVariable questVar in questVariables)
        {
            if (questVar.questId == questid && questVar.varId == varId)
            {
                contains = true;
            }
        }

        if (!contains)
        {
            QuestVariable var = new QuestVariable();
            var.questId = questid;
            var.varId = varId;
            questVariables.Add(var);
        }
    }

    /// <summary>
    /// Returns 0 both for a missing entry and for a stored 0, so callers cannot tell the two apart.
    /// </summary>
    public int GetQuestIntVar(int questid, int varid)
    {
        foreach (QuestVariable questVar in questVariables)
        {
            if (questVar.questId == questid && questVar.varId == varid)
            {
                return questVar.valueInt;
            }
        }

        return 0;
    }

    /// <summary>
    /// Updates the matching entry, or adds one when the pair is missing. For example,
    /// SetQuestVar(17, 1, 3) followed by GetQuestIntVar(17, 1) gives 3.
    /// </summary>
    public void SetQuestVar(int questid, int varid, int valueint)
    {
        bool contains = false;

        foreach (QuestVariable questVar in questVariables)
        {
            if (questVar.questId == questid && questVar.varId == varid)
            {
                questVar.valueInt = valueint;
                contains = true;
            }
        }

        if(!contains)
        {
            QuestVariable var = new QuestVariable();
            var.questId = questid;
            var.varId = varid;
            var.valueInt = valueint;
            questVariables.Add(var);
        }
    }

    /// <summary>
    /// This overload only changes entries that already exist. When no entry matches, the string is
    /// not stored.
    /// </summary>
    public void SetQuestVar(int questid, int varid, string valuestring)
    {
        foreach (QuestVariable questVar in questVariables)
        {
            if (questVar.questId == questid && questVar.varId == varid)
            {
                questVar.valueString = valuestring;
            }
        }
    }

    /// <summary>
    /// Returns 0 for an id that is not loaded, the same value as an untouched quest.
    /// </summary>
    public int getQuestPhase(int questId)
    {
        foreach (Quest q in quests)
        {
            if (q.questId == questId)
            {
                return q.currentPhase;
            }
        }

        return 0;
    }

    /// <summary>
    /// Called when a respawning NPC comes back. For NPC type 19 during quest 6, phase 6, it moves
    /// the quest to phase 7.
    /// </summary>
    public void NpcRespawn(NPCHandler.RespawningNpc n)
    {
        if (n.npcTypeId == 19)
        {
            if (instance.getQuestPhase(6) == 6)
            {
                instance.UpdateQuest(6, 7);
                AudioHandler.instance.EndCombat();
                NPCHandler.NPCSpawner npcSpawner = NPCHandler.instance.FindNpcSpawnerById(20);
                NPC npcByTypeId = NPCHandler.instance.GetNpcByTypeId(19);
                // Moves spawner 20's start to where NPC 19 currently stands, then refreshes which
                // NPCs are visible.
                npcSpawner.startingPosition = npcByTypeId.transform.position;
                NPCHandler.instance.CheckVisibleNpcs();

                // After 1.5 seconds, starts an interaction with NPC type 18.
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
                {
                    actionType = DelayedActions.ActionType.InteractWithNpc,
                    npcTypeId = 18,
                    timer = 1.5f
                });
            }
        }
    }

    /// <summary>
    /// Advances quests on NPC kills. The branches are an else-if chain, so each death runs only the
    /// branch for its type id.
    /// </summary>
    public void NpcDeath(NPC n)
    {
        if (n.npcTypeId == 14)
        {
            if (instance.getQuestPhase(4) == 2)
            {
                instance.UpdateQuest(4, 3);
            }
        }
        else if (n.npcTypeId == 9)
        {
            if (instance.getQuestPhase(6) == 2)
            {
                // The quest advances only if the kill was made with one of two particular weapon
                // item ids equipped. Any other weapon leaves the phase unchanged.
                PlayerEquipment.EquipmentSlot slot = Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon);

                if (slot.itemId == 159 || slot.itemId == 238)
                {
                    instance.UpdateQuest(6, 3);
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
                    {
                        actionType = DelayedActions.ActionType.InteractWithNpc,
                        npcTypeId = 18,
                        timer = 1.5f
                    });
                }
            }
        }
        else if (n.npcTypeId == 10)
        {
            if (instance.getQuestPhase(6) == 4)
            {
                PlayerEquipment.EquipmentSlot slot = Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon);

                if (slot.itemId == 160 || slot.itemId == 154)
                {
                    instance.UpdateQuest(6, 5);
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
                    {
                        actionType = DelayedActions.ActionType.InteractWithNpc,
                        npcTypeId = 18,
                        timer = 1.5f
                    });
                }
            }
        }
        else if (n.npcTypeId == 50)
        {
            // Quest 48 counts kills in the shared Variables entry "Q48KC" in phase 1, 3 or 5, each
            // for its own NPC type, and only while the quest has not failed.
            if (instance.getQuestPhase(48) == 5 && !instance.GetQuest(48).failed)
            {
                Variables.instance.IncreaseVarInt("Q48KC");
                UI_Chatbox.instance.AddChatMessage("Haywind Hunt-Off kill count: " + Variables.instance.GetVarIntValue("Q48KC"), UI_Chatbox.MessageType.gameplay);
            }
        }
        else if (n.npcTypeId == 79)
        {
            if (instance.getQuestPhase(12) == 3)
            {
                instance.UpdateQuest(12, 4);
            }
        }
        else if (n.npcTypeId == 63)
        {
            if (instance.getQuestPhase(17) == 1)
            {
                // Example: at a count of 7, this kill stores 8, and the check below then moves
                // quest 17 to phase 2.
                int currentCount = instance.GetQuestIntVar(17, 1);
                instance.SetQuestVar(17, 1, currentCount + 1);

                if (instance.GetQuestIntVar(17, 1) >= 8)
                {
                    instance.UpdateQuest(17, 2);
                }
            }

            if (instance.getQuestPhase(48) == 1 && !instance.GetQuest(48).failed)
            {
                Variables.instance.IncreaseVarInt("Q48KC");
                UI_Chatbox.instance.AddChatMessage("Haywind Hunt-Off kill count: " + Variables.instance.GetVarIntValue("Q48KC"), UI_Chatbox.MessageType.gameplay);
            }
        }
        else if (n.npcTypeId == 151)
        {
            if (instance.getQuestPhase(48) == 3 && !instance.GetQuest(48).failed)
            {
                Variables.instance.IncreaseVarInt("Q48KC");
                UI_Chatbox.instance.AddChatMessage("Haywind Hunt-Off kill count: " + Variables.instance.GetVarIntValue("Q48KC"), UI_Chatbox.MessageType.gameplay);
            }
        }
        else if (n.npcTypeId == 217)
        {
            // Moves spawner 20's start to the place where NPC 217 died and records the win in a
            // variable.
            NPCHandler.instance.FindNpcSpawnerById(20).startingPosition = n.transform.position;
            Variables.instance.SetVarInt("WonBodevarPostQuestDuel", 1);
        }
        else if (n.npcTypeId == 224 || n.npcTypeId == 225)
        {
            // Kills count toward quest 46 only during phase 1, and only while NPC type 226 is
            // present.
            if (instance.getQuestPhase(46) == 1)
            {
                NPC npc = NPCHandler.instance.GetNpcByTypeId(226);

                if (npc != null)
                {
                    int n2 = instance.GetQuestIntVar(46, 1);
                    instance.SetQuestVar(46, 1, n2 + 1);
                    List<string> list = new List<string>();
                    list.Add("T'was clearly trying to remain anonymoose, sir.");
                    list.Add("Ever tasted deer balls, sir? They're usually under a buck.");
                    list.Add("Didn't find that amoosing, now did you?");
                    list.Add("Look sir! Over deer!");
                    list.Add("Guess it wasn't fawnd of that, huh.");
                    list.Add("Would you call that murdeer, sir?");
                    list.Add("Think it was blind, sir. Had no eye-deer we were about to hit it.");
                    list.Add("That's it sir, think we've felled enough.");
                    List<string> racialDeerDeathQuips = list;
                    // NPC 226's "RandomDialogue" variable is the index of the next quip to show.
                    // It counts 0 to 7 and then wraps, so after showing quip 7 it stores 0.
                    int varIntValue = NPCVariables.instance.GetNpcVarIntValue(npc.npcTypeId, "RandomDialogue");
                    UI_NPCChatBubbles.instance.AddChatBubble(racialDeerDeathQuips[varIntValue] + (CBDebug.instance.debug ? " (" + varIntValue + ")" : ""), npc.transform, true);
                    varIntValue++;

                    if (varIntValue > racialDeerDeathQuips.Count - 1)
                    {
                        varIntValue = 0;
                    }

                    NPCVariables.instance.SetVarInt(npc.npcTypeId, "RandomDialogue", varIntValue);
                    UI_QuestTracker.instance.TrackQuest(instance.GetQuest(46));
                    // At 8 or more kills, the NPC interaction starts automatically.
                    if (instance.GetQuestIntVar(46, 1) >= 8)
                    {
                        NPCHandler.instance.InteractWithNpc(npc);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks a quest failed once; later calls do nothing until UpdateQuest clears the flag. An
    /// unknown id acts on a throwaway Quest from GetQuest.
    /// </summary>
    public void FailQuest(int id)
    {
        Quest q = GetQuest(id);

        if (!q.failed)
        {
            q.failed = true;
            // The phase is read before currentPhase is set to -1. In the other order,
            // failedAtPhase would record -1.
            q.failedAtPhase = getQuestPhase(id);
            q.currentPhase = -1;
            UI_BottomRightTab_Quests.instance.UpdateQuest();
            UI_QuestTracker.instance.UpdateQuest(q);
            UI_Notifications.instance.ShowQuestNotification("Quest '" + q.questName + "' failed", "");
            UI_Chatbox.instance.AddChatMessage("Quest '" + q.questName + "' failed!", UI_Chatbox.MessageType.gameplay);
        }
    }

    /// <summary>
    /// Drops a quest item at the position of NPC type 191 during quest 40, phase 1, unless the item
    /// is already in the inventory. The bank is not checked.
    /// </summary>
    public void NPCQuestLoot(NPC n)
    {
        if (n.npcTypeId == 191)
        {
            if (getQuestPhase(40) == 1)
            {
                if (!UI_Inventory.instance.HasItem(355))
                {
                    LootHandler.instance.CreateLoot(355, 1, n.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Raised for the updated quest before the tracker and notifications are refreshed.
    /// </summary>
    public static event Action<Quest> OnQuestUpdate;

    /// <summary>
    /// Sets the phase of a quest and runs every side effect of the change. When the id is unknown,
    /// the loop changes nothing, but the tab refresh, the event, QuestObjects and the autosave
    /// after it still run.
    /// </summary>
    public void UpdateQuest(int questId, int phase)
    {
        foreach (Quest q1 in quests)
        {
            if (q1.questId == questId)
            {
                // Any phase can be set, backwards included, and the failure state is cleared.
                q1.currentPhase = phase;
                q1.failedAtPhase = 0;
                q1.failed = false;
                OnQuestUpdate?.Invoke(q1);

                // The tracker switches to this quest when the tracker is inactive, when this is a
                // main quest, when it is already the tracked quest, or when the tracked quest has
                // been completed.
                if(!UI_QuestTracker.instance.active || q1.isMainquest || q1.questId == UI_QuestTracker.instance.currentQuestId || getQuestPhase(UI_QuestTracker.instance.currentQuestId) == 999)
                {
                    UI_QuestTracker.instance.Close();
                    UI_QuestTracker.instance.UpdateQuest(q1);
                }

                if (!disableQuestNotifications)
                {
                    // Popup updates are queued for every phase except 0 and 999.
                    if (phase != 999 && phase != 0)
                    {
                        UI_QueuedPopups.instance.AddQuestUpdateNotification(q1.questId, q1.currentPhase);
                    }

                    if (phase == 1)
                    {
                        UI_Chatbox.instance.AddChatMessage("Quest '" + q1.questName + "' started!", UI_Chatbox.MessageType.gameplay);
                    }
                    else if (phase == 999)
                    {
                        // Completion shows the completion UI, grants rewards through QuestRewards,
                        // plays the sound unless disabled, and re-checks achievements.
                        UI_QuestComplete.instance.Activate(questId);
                        UI_Chatbox.instance.AddChatMessage("Quest '" + q1.questName + "' completed!", UI_Chatbox.MessageType.gameplay);
                        QuestRewards(q1);

                        if (!q1.dontShowCompletionScreen)
                        {
                            AudioHandler.instance.Play2DSound(44);
                        }

                        AchievementHandler.instance.CheckAchievements();
                    }
                    else if (phase != 0)
                    {
                        UI_Chatbox.instance.AddChatMessage("Quest '" + q1.questName + "' updated!", UI_Chatbox.MessageType.gameplay);
                    }
                }
            }
        }

        UI_BottomRightTab_Quests.instance.UpdateQuest();
        Events.instance.TriggerQuestUpdate(questId, phase);

        // Turns the tracker on after any quest change.
        if(!UI_QuestTracker.instance.active)
        {
            UI_QuestTracker.instance.active = true;
        }

        QuestObjects();
        // Every quest change ends in an autosave.
        SaveHandler.instance.AutoSave(true);
    }

    /// <summary>
    /// Rebuilds the quests list from every Quests*.xml file in Data/XMLs/Quests. The files are read
    /// in a fixed order, and the first definition of each id wins.
    /// </summary>
    public void LoadQuests()
    {
        quests.Clear();
        System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
        int num = 0;
        string questDirecory = Path.Combine(Application.dataPath, "Data/XMLs/Quests");
        string[] allFiles = Directory.GetFiles(questDirecory, "Quests*.xml");
        List<string> orderedQuestFiles = new List<string>();
        List<string> questsXmlFile = new List<string>();

        // Quests.xml is set aside so it can be read last. The other files keep the order returned
        // by Directory.GetFiles.
        foreach (string questFile in allFiles)
        {
            if (Path.GetFileName(questFile).Equals("Quests.xml", StringComparison.OrdinalIgnoreCase))
            {
                questsXmlFile.Add(questFile);
            }
            else
            {
                orderedQuestFiles.Add(questFile);
            }
        }

        // Reading Quests.xml last means a quest id defined in another file overrides the same id
        // in Quests.xml.
        orderedQuestFiles.AddRange(questsXmlFile);
        string[] questFiles = orderedQuestFiles.ToArray();
        HashSet<int> loadedQuestIds = new HashSet<int>();

        foreach (string questFile in questFiles)
        {
            TextAsset xmlRaw = new TextAsset(File.ReadAllText(questFile));
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(xmlRaw.text);

            foreach (XmlNode questNode in xmlDocument["quests"].ChildNodes)
            {
                Quest quest = new Quest();
                quest.questId = Convert.ToInt32(questNode.Attributes["id"].Value);

                // A repeated id is skipped entirely, with its phases and rewards, not merged.
                if (loadedQuestIds.Contains(quest.questId))
                {
                    continue;
                }

                loadedQuestIds.Add(quest.questId);

                quest.questName = questNode.Attributes["name"].Value;

                if (questNode.Attributes["silver"] != null)
                {
                    quest.rewardSilver = Convert.ToInt32(questNode.Attributes["silver"].Value);
                }

                // These flags depend only on whether the attribute is present. For example,
                // mainquest="false" still sets isMainquest.
                if (questNode.Attributes["dontshowcompletionscreen"] != null)
                {
                    quest.dontShowCompletionScreen = true;
                }

                if (questNode.Attributes["mainquest"] != null)
                {
                    quest.isMainquest = true;
                }

                if (questNode.Attributes["hidden"] != null)
                {
                    quest.hidden = true;
                }

                if (questNode.Attributes["completiontext"] != null)
                {
                    quest.completionText = questNode.Attributes["completiontext"].Value;
                }

                // Placeholder phase with id -1, which is the phase a failed quest points at after
                // FailQuest.
                quest.questPhases.Add(new QuestPhase
                {
                    id = -1
                });

                foreach (XmlNode questPhaseNode in questNode.ChildNodes)
                {
                    if (questPhaseNode.Name == "phase")
                    {
                        QuestPhase questPhase = new QuestPhase();
                        questPhase.id = Convert.ToInt32(questPhaseNode.Attributes["id"].Value);
                        // The description attribute is required. A phase node without it throws,
                        // because the indexer returns null.
                        questPhase.phaseDescription = NormalizeQuestDescriptionText(questPhaseNode.Attributes["description"].Value);

                        if (questPhaseNode.Attributes["descriptiontldr"] != null)
                        {
                            questPhase.tldrDescription = NormalizeQuestDescriptionText(questPhaseNode.Attributes["descriptiontldr"].Value);
                        }

                        if (questPhaseNode.Attributes["trackerdescription"] != null)
                        {
                            questPhase.trackerDescription = NormalizeQuestDescriptionText(questPhaseNode.Attributes["trackerdescription"].Value);
                        }

                        if (questPhaseNode.Attributes["faileddescription"] != null)
                        {
                            questPhase.phaseFailedDescription = NormalizeQuestDescriptionText(questPhaseNode.Attributes["faileddescription"].Value);
                        }
                        else
                        {
                            questPhase.phaseFailedDescription = "";
                        }

                        if (questPhaseNode.Attributes["helperarrownpc"] != null)
                        {
                            questPhase.helperArrowNpc = Convert.ToInt32(questPhaseNode.Attributes["helperarrownpc"].Value);
                        }

                        if (questPhaseNode.Attributes["helperarrowpos"] != null)
                        {
                            // The attribute holds two numbers, which become x and z; the height is
                            // fixed at 0.
                            Vector2 helperVec = Utils.StringToVector2(questPhaseNode.Attributes["helperarrowpos"].Value);
                            questPhase.helperArrowPos = new Vector3(helperVec.x, 0, helperVec.y);
                        }
                        else
                        {
                            questPhase.helperArrowPos = Vector3.zero;
                        }

                        foreach (XmlNode questPhaseD in questPhaseNode.ChildNodes)
                        {
                            if (questPhaseD.Name == "extradescription")
                            {
                                QuestPhase.Description newD = new QuestPhase.Description();

                                // The checks attribute is optional. Without it, the new
                                // Description keeps its empty check list.
                                if (questPhaseD.Attributes["checks"] != null)
                                {
                                    newD.generatedChecks = CBActions.instance.CreateCBChecks(questPhaseD.Attributes["checks"].Value);
                                }

                                newD.description = NormalizeQuestDescriptionText(questPhaseD.Attributes["description"].Value);
                                questPhase.extradescriptions.Add(newD);
                            }
                        }

                        quest.questPhases.Add(questPhase);
                    }
                    else if (questPhaseNode.Name == "rewards")
                    {
                        // Each reward node becomes at most one reward. It is chosen by the first
                        // attribute present, in the order skill, item, cosmeticitem, ability,
                        // text, actions. A node with none of these is ignored.
                        foreach (XmlNode rewardNode in questPhaseNode.ChildNodes)
                        {
                            if (rewardNode.Attributes["skill"] != null)
                            {
                                QuestXPReward xpReward = new QuestXPReward();
                                xpReward.skillType = SkillsHandler.GetSkillTypeFromString(rewardNode.Attributes["skill"].Value);
                                // The xp attribute is required beside skill, just as amount is
                                // required beside item and cosmeticitem.
                                xpReward.xpAmount = Convert.ToInt32(rewardNode.Attributes["xp"].Value);

                                if (rewardNode.Attributes["checks"] != null)
                                {
                                    xpReward.checks = CBActions.instance.CreateCBChecks(rewardNode.Attributes["checks"].Value);
                                }

                                quest.questXPRewards.Add(xpReward);
                            }
                            else if (rewardNode.Attributes["item"] != null)
                            {
                                QuestItemReward itemReward = new QuestItemReward();
                                itemReward.itemId = Convert.ToInt32(rewardNode.Attributes["item"].Value);
                                itemReward.amount = Convert.ToInt32(rewardNode.Attributes["amount"].Value);

                                if (rewardNode.Attributes["checks"] != null)
                                {
                                    itemReward.checks = CBActions.instance.CreateCBChecks(rewardNode.Attributes["checks"].Value);
                                }

                                quest.questItemRewards.Add(itemReward);
                            }
                            else if (rewardNode.Attributes["cosmeticitem"] != null)
                            {
                                QuestItemReward itemReward = new QuestItemReward();
                                itemReward.itemId = Convert.ToInt32(rewardNode.Attributes["cosmeticitem"].Value);
                                itemReward.amount = Convert.ToInt32(rewardNode.Attributes["amount"].Value);
                                itemReward.cosmetic = true;

                                if (rewardNode.Attributes["checks"] != null)
                                {
                                    itemReward.checks = CBActions.instance.CreateCBChecks(rewardNode.Attributes["checks"].Value);
                                }

                                quest.questItemRewards.Add(itemReward);
                            }
                            else if (rewardNode.Attributes["ability"] != null)
                            {
                                QuestAbilityReward abilityReward = new QuestAbilityReward();
                                abilityReward.abilityId = Convert.ToInt32(rewardNode.Attributes["ability"].Value);

                                if (rewardNode.Attributes["checks"] != null)
                                {
                                    abilityReward.checks = CBActions.instance.CreateCBChecks(rewardNode.Attributes["checks"].Value);
                                }

                                quest.questAbilityRewards.Add(abilityReward);
                            }
                            else if (rewardNode.Attributes["text"] != null)
                            {
                                QuestCustomReward customReward = new QuestCustomReward();
                                customReward.text = rewardNode.Attributes["text"].Value;

                                if (rewardNode.Attributes["checks"] != null)
                                {
                                    customReward.checks = CBActions.instance.CreateCBChecks(rewardNode.Attributes["checks"].Value);
                                }

                                quest.customRewards.Add(customReward);
                            }
                            else if(rewardNode.Attributes["actions"] != null)
                            {
                                QuestActionReward aRew = new QuestActionReward();
                                aRew.actions = CBActions.instance.CreateCBActions(rewardNode.Attributes["actions"].Value);

                                if (rewardNode.Attributes["checks"] != null)
                                {
                                    aRew.checks = CBActions.instance.CreateCBChecks(rewardNode.Attributes["checks"].Value);
                                }

                                quest.actionRewards.Add(aRew);
                            }
                        }
                    }
                }

                quests.Add(quest);
                num++;
            }
        }
        
        stopwatch.Stop();
    }

    /// <summary>
    /// Drives the quest timers every frame.
    /// </summary>
    void Update()
    {
        updateQuestTimers();
    }

    /// <summary>
    /// Returns the first quest with this id. On a miss it logs an error and returns a new Quest
    /// that is not added to the list, so any change made to it is lost.
    /// </summary>
    public Quest GetQuest(int id)
    {
        foreach (Quest q in quests)
        {
            if (q.questId == id)
            {
                return q;
            }
        }

        Debug.LogError("Quest " + id + " not found!");

        return new Quest();
    }

    /// <summary>
    /// Hands out a completed quest's rewards in this order: items, abilities, actions, then
    /// experience. A reward is granted only when CBActions accepts its checks, with the reward
    /// itself passed as context.
    /// </summary>
    void QuestRewards(Quest q)
    {
        bool itemDrop = false;

        foreach (QuestItemReward itemReward2 in q.questItemRewards)
        {
            // Cosmetic items are skipped. When the inventory lacks room, the item is still passed
            // to AddItem, and the flag only triggers the single notice at the end.
            if (!itemReward2.cosmetic && CBActions.instance.CheckCBChecks(itemReward2.checks, itemReward2))
            {
                if (!UI_Inventory.instance.CanAddItem(itemReward2.itemId, itemReward2.amount))
                {
                    itemDrop = true;
                }

                UI_Inventory.instance.AddItem(itemReward2.itemId, itemReward2.amount, true);
            }
        }

        foreach (QuestAbilityReward abilityReward2 in q.questAbilityRewards)
        {
            if (CBActions.instance.CheckCBChecks(abilityReward2.checks, abilityReward2))
            {
                Player.instance.LearnAbility(abilityReward2.abilityId);
            }
        }

        // Action rewards run their CBActions list right away, in the order they were listed.
        foreach (QuestActionReward actionReward in q.actionRewards)
        {
            if (CBActions.instance.CheckCBChecks(actionReward.checks, actionReward))
            {
                CBActions.instance.ExecuteCBActions(actionReward.actions);
            }
        }

        foreach (QuestXPReward xpReward2 in q.questXPRewards)
        {
            // An experience reward is stored as a running total rather than applied to the skill
            // here. The fixed list of item ids is scanned for the item whose skill field matches
            // the reward's skill.
            if (CBActions.instance.CheckCBChecks(xpReward2.checks, xpReward2))
            {
                List<int> uid = new List<int>();
                uid.Add(830);
                uid.Add(831);
                uid.Add(832);
                uid.Add(833);
                uid.Add(834);
                uid.Add(835);
                uid.Add(836);
                uid.Add(837);
                uid.Add(838);
                uid.Add(839);
                uid.Add(840);
                uid.Add(841);

                foreach (int uidd in uid)
                {
                    ItemHandler.Item qs = ItemHandler.instance.GetItem(uidd);

                    if (qs.skill == xpReward2.skillType)
                    {
                        // The matching item is given only if it is in neither the inventory nor
                        // the bank; otherwise the player gets a chat message instead.
                        if (!UI_Inventory.instance.HasItem(uidd) && !UI_Bank.instance.HasItem(uidd))
                        {
                            if (!UI_Inventory.instance.CanAddItem(uidd, 1))
                            {
                                itemDrop = true;
                            }

                            UI_Inventory.instance.AddItem(uidd, 1, true);
                        }
                        else
                        {
                            UI_Chatbox.instance.AddChatMessage("You already have an experience reward book in your inventory or bank, and the experience you've gained has been added to it.", UI_Chatbox.MessageType.gameplay);
                        }

                        // The total under "QuestRewardXp-" plus the skill name grows in either
                        // case. For example, two rewards of 150 for the same skill leave 300.
                        Variables.instance.SetVarInt("QuestRewardXp-" + xpReward2.skillType.ToString(), xpReward2.xpAmount + Variables.instance.GetVarIntValue("QuestRewardXp-" + xpReward2.skillType));
                    }
                }
            }
        }

        // One notice covers all of the overflow items from this reward pass.
        if (itemDrop)
        {
            UI_Notifications.instance.ShowOkNotification("You have run out of inventory space! An item you received has been dropped on the ground.");
        }

        // Completing quest 1 also teaches ability 90, on top of the rewards read from XML.
        if (q.questId == 1)
        {
            Player.instance.LearnAbility(90);
        }
    }
}
