/*
 * Runs short text scripts that drive game events. A comma-separated list of name=value actions is
 * parsed into CBAction records and sent by name to the quest, inventory, NPC, dialogue, camera and
 * UI singletons. A similar list of checks is parsed into CBCheck records and reduced to a single
 * pass or fail. CheckActionSet ties the two together: SetupCBActionSets parses its three strings
 * once, and ExecuteCBActionSets then runs either the main actions or the failure actions,
 * depending on the checks. Actions and checks share the selected NPC, template, object, position
 * and unit fields as their current subject, so callers set these before running a script.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Scene component reached through the static instance. Work happens only when other code calls its
/// public methods; effects that take time are handed to other systems, such as the player command
/// queue.
/// </summary>
public class CBActions : MonoBehaviour
{
    /// <summary>
    /// Holds the last CBActions whose Awake ran; other code reaches the component through this
    /// field rather than through a stored reference.
    /// </summary>
    public static CBActions instance;
    /// <summary>
    /// Current NPC subject: Dialogue, NpcChat, SetNpcInteractable and NpcChatCycle act on it, and
    /// the NpcLevel check reads its level. No method here assigns it.
    /// </summary>
    public NPC selectedNpc;
    /// <summary>
    /// Read only by the NpcLevel check, and only when selectedNpc is null, so a level can come from
    /// an NPC described by its template.
    /// </summary>
    public NPCHandler.NPCTemplate selectedNpcTemplate;
    /// <summary>
    /// Current scene object: PositionState, PlayGfx, the ChatMessage bubbles, the Dialogue
    /// fallback, TriggerContainsPlayer and the PositionState check all use its transform.
    /// </summary>
    public GameObject selectedObject;
    /// <summary>
    /// Position that the DistanceToPlayer check measures from. That check overwrites it with
    /// selectedObject's position whenever selectedObject is set, so a value the caller supplies
    /// survives only while no object is selected.
    /// </summary>
    public Vector3 selectedPosition;
    /// <summary>
    /// Set after the first CreateCBChecks failure, so the editor popup appears at most once for
    /// this component; later failures still return a partial list, but without a popup.
    /// </summary>
    private bool errorShowed;
    /// <summary>
    /// Unit that the health, buff and target checks examine. The HasBuff check replaces a null
    /// value with the player, and because this is a field, that choice stays in place for later
    /// calls until a caller resets it.
    /// </summary>
    public Unit selectedUnit;

    #region Mono Methods

    /// <summary>
    /// Registers the singleton when the component wakes, so instance is usable only after this
    /// scene object has loaded.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    #endregion Mono Methods

    #region Execute Actions

    /// <summary>
    /// Parses the script text on every call and then runs it; SetupCBActionSets avoids this
    /// repeated parsing for action sets by storing the parsed lists.
    /// </summary>
    public void ExecuteCBActions(string actions)
    {
        ExecuteCBActions(CreateCBActions(actions));
    }

    /// <summary>
    /// Runs the actions in list order, each finishing its own call before the next one starts. An
    /// action name that matches no branch is skipped without error, and the first branch whose name
    /// matches wins. An exception from a malformed value stops the remaining actions in the list.
    /// </summary>
    public void ExecuteCBActions(List<CBActions.CBAction> list)
    {
        foreach (var action in list)
        {
            // value holds the whole action value as an integer, for actions that take a single id;
            // TryParse leaves it at 0 for text such as "3-4" or "intro-2", so those actions read
            // action.value instead.
            int value = 0;
            Int32.TryParse(action.value, out value);

            if (action.var == "UpdateQuest")
            {
                // Each pipe-separated entry is a dash pair: "3-2|5-1" makes two calls,
                // UpdateQuest(3, 2) and then UpdateQuest(5, 1). Convert.ToInt32 throws on a part
                // that is not numeric.
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    QuestHandler.instance.UpdateQuest(Convert.ToInt32(s.Split('-')[0]), Convert.ToInt32(s.Split('-')[1]));
                }
            }

            else if (action.var == "TrackQuest")
            {
                // TrackQuest, AddTrait and LearnAbility take the single integer parsed into value,
                // which is 0 if the text was not a plain number.
                UI_QuestTracker.instance.TrackQuest(value);
            }

            else if (action.var == "AddTrait")
            {
                Traits.instance.AddTrait(value);
            }
            else if (action.var == "LearnAbility")
            {
                Player.instance.attacks.LearnAbility(value);
            }
            else if (action.var == "UnlockCrafting")
            {
                // Each pipe entry is one recipe id: "4|9" learns recipes 4 and 9, in that order.
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    CraftingHandler.instance.LearnCraftingRecipe(Utils.StringToInt(s));
                }
            }
            else if (action.var == "SetCounterVar")
            {
                // Takes the same name-amount pairs as SetVar but passes an extra true to
                // SetVarInt; "kills-3" sets the variable kills to 3.
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    Variables.instance.SetVarInt(s.Split('-')[0], Convert.ToInt32(s.Split('-')[1]), true);
                }
            }
            else if (action.var == "SetVar")
            {
                // Overwrites each named variable: "doorOpen-1|bridge-0" sets doorOpen to 1 and
                // bridge to 0. Only the first two dash fields are read.
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    Variables.instance.SetVarInt(s.Split('-')[0], Convert.ToInt32(s.Split('-')[1]));
                }
            }
            else if (action.var == "SetCameraRotation")
            {
                // The value is split on '-', and the second field is passed as the first argument,
                // so "a-b" calls SetCameraRotation(b, a).
                CBCameraController.instance.SetCameraRotation(Utils.StringToInt(action.value.Split('-')[1]), Utils.StringToInt(action.value.Split('-')[0]));
            }
            else if (action.var == "PositionState")
            {
                // Needs selectedObject, whose world position serves as the key for the stored
                // state; PlayGfx below likewise plays its effect at that position.
                PositionStatesHandler.instance.SetState(selectedObject.transform.position, action.value);
            }
            else if (action.var == "PlayGfx")
            {
                GFXHandler.instance.PlayEffect(Utils.StringToInt(action.value), selectedObject.transform.position);
            }
            else if (action.var == "PlaySfx")
            {
                // Logs the sound id before playing it as a 2D sound, so each PlaySfx leaves a line
                // in the console.
                Debug.Log("sfx" + Utils.StringToInt(action.value));
                AudioHandler.instance.Play2DSound(Utils.StringToInt(action.value));
            }
            else if (action.var == "HandItem")
            {
                // The raw value text is passed on without parsing.
                Player.instance.ShowTemporaryHandItem(action.value);
            }
            else if (action.var == "EndCinematic")
            {
                // Ends whichever cinematic the cinematic system reports as active.
                CinematicMaster3000.instance.Deactivate(CinematicMaster3000.instance.GetActiveCinematic());
            }
            else if (action.var == "EnableNpcAI")
            {
                Debug.Log("EnableNpcAI");
                // Sets the AI flag on whichever system is running. Dialogue takes precedence if
                // both are active, and if neither is, the action does nothing beyond the log line.
                if (DialogueHandler.instance.dialogueActive)
                {
                    DialogueHandler.instance.npcAIEnabled = true;
                }
                else if (CinematicMaster3000.instance.CinematicActive())
                {
                    CinematicMaster3000.instance.npcAIEnabled = true;
                }
            }
            else if (action.var == "IncreaseVar")
            {
                // Read, modify and write for each entry: with gold at 10, "gold-5" stores 15.
                // Entries run in order, so "gold-5|gold-2" adds 7 in total.
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    Variables.instance.SetVarInt(s.Split('-')[0], Variables.instance.GetVarIntValue(s.Split('-')[0]) + Convert.ToInt32(s.Split('-')[1]));
                }
            }
            else if (action.var == "DecreaseVar")
            {
                // Mirror of IncreaseVar: with gold at 10, "gold-4" stores 6.
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    Variables.instance.SetVarInt(s.Split('-')[0], Variables.instance.GetVarIntValue(s.Split('-')[0]) - Convert.ToInt32(s.Split('-')[1]));
                }
            }
            else if (action.var == "SetNpcVar")
            {
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    // Two fields (name-value) target the NPC type of the current dialogue NPC, so
                    // DialogueHandler.currentNpc must be set. Three fields give the type
                    // explicitly, as in "4-met-1", which sets met to 1 for type 4.
                    if (s.Split('-').Length == 2)
                    {
                        NPCVariables.instance.SetVarInt(DialogueHandler.instance.currentNpc.npcTypeId, s.Split('-')[0], Convert.ToInt32(s.Split('-')[1]));
                    }
                    else
                    {
                        NPCVariables.instance.SetVarInt(Convert.ToInt32(s.Split('-')[0]), s.Split('-')[1], Convert.ToInt32(s.Split('-')[2]));
                    }
                }
            }
            else if (action.var == "SpawnNpc")
            {
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    // Each entry is typeId-x-y-z: "12-10.5-0-3" spawns NPC type 12 at (10.5, 0,
                    // 3).
                    NPCHandler.instance.SpawnNpc(Utils.StringToInt(s.Split('-')[0]), new Vector3(Utils.ConvertStringToFloat(s.Split('-')[1]), Utils.ConvertStringToFloat(s.Split('-')[2]), Utils.ConvertStringToFloat(s.Split('-')[3])));
                }
            }
            else if (action.var == "TeleportFade")
            {
                // Only dash fields 1 to 3 are read, as x, y and z; field 0 is present in the value
                // but is not used here.
                string infoString = action.value;
                Vector3 pos = new Vector3(Utils.ConvertStringToFloat(infoString.Split('-')[1]), Utils.ConvertStringToFloat(infoString.Split('-')[2]), Utils.ConvertStringToFloat(infoString.Split('-')[3]));
                // The dialogue is closed before the fade commands are queued.
                DialogueHandler.instance.EndDialogue();
                // Queues three player commands that cannot be cancelled, with timers of 1, 2 and
                // 1: fade to black, teleport to pos, fade back in. Only the first command sets
                // overrideQueue.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    overrideQueue = true,
                    canBeCancelled = false,
                    method = new Action(UI_FadeToBlack.instance.FadeToBlack),
                    timer = 1f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport()
                {
                    canBeCancelled = false,
                    pos = pos,
                    timer = 2f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = new Action(UI_FadeToBlack.instance.FadeOutOfBlack),
                    timer = 1f
                });
            }
            else if (action.var == "TeleportFadeToNpc")
            {
                // value is the spawner id. When no position is found, the whole action is skipped,
                // including ending the dialogue.
                Vector3? npcPos = NPCHandler.instance.FindNpcSpawnerPosition(value);
                if (npcPos != null)
                {
                    // Moves the destination half a unit along both x and z from the spawner
                    // position, leaving y unchanged.
                    npcPos = npcPos + new Vector3(0.5f, 0, 0.5f);
                    DialogueHandler.instance.EndDialogue();
                    // Same fade, teleport and fade sequence as TeleportFade, with the adjusted
                    // spawner position as the destination.
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                    {
                        overrideQueue = true,
                        canBeCancelled = false,
                        method = new Action(UI_FadeToBlack.instance.FadeToBlack),
                        timer = 1f
                    });
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport()
                    {
                        canBeCancelled = false,
                        pos = npcPos.Value,
                        timer = 2f
                    });
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                    {
                        canBeCancelled = false,
                        method = new Action(UI_FadeToBlack.instance.FadeOutOfBlack),
                        timer = 1f
                    });
                }
            }
            else if (action.var == "RemoveNpc")
            {
                // Unique ids are gathered first and removed afterwards, so activeNpcs is not being
                // enumerated while RemoveNpc runs. The Contains test keeps each id once, even when
                // a type id is listed twice.
                List<int> npcsToRemove = new List<int>();
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    int npcTypeId = Utils.StringToInt(s);
                    foreach (NPC npc in NPCHandler.instance.activeNpcs)
                    {
                        if (npc.npcTypeId == npcTypeId && !npcsToRemove.Contains(npc.uniqueId))
                        {
                            npcsToRemove.Add(npc.uniqueId);
                        }
                    }
                }

                foreach (int npc in npcsToRemove)
                {
                    NPCHandler.instance.RemoveNpc(npc);
                }
            }
            else if (action.var == "Dialogue")
            {
                // A dash selects the file form "file-id", so "intro-3" starts dialogue 3 of file
                // intro; otherwise the whole value is the parsed integer id.
                if (action.value.Contains("-")) // incase the dialogue to start is from a file
                {

                    string file = action.value.Split('-')[0];
                    int dialogueId = Utils.StringToInt(action.value.Split('-')[1]);

                    // The selected NPC is preferred as the dialogue partner; selectedObject is
                    // used only when no NPC is selected.
                    if (selectedNpc != null)
                    {
                        DialogueHandler.instance.StartDialogue(file, dialogueId, selectedNpc);
                    }
                    else
                    {
                        DialogueHandler.instance.StartDialogue(file, dialogueId, selectedObject);
                    }
                }
                else
                {
                    if (selectedNpc != null)
                    {
                        DialogueHandler.instance.StartDialogue(value, selectedNpc);
                    }
                    else
                    {
                        DialogueHandler.instance.StartDialogue(value, selectedObject);
                    }
                }
            }
            else if (action.var == "NpcChat")
            {
                bool useNpcTargetId = false;
                // The targeted form needs a dash with an integer before it. "5-Hi|Hello" targets
                // NPC type 5, while "Hi-there|Bye" has no integer prefix and is treated as plain
                // lines spoken by selectedNpc.
                if (action.value.Contains('-') && JalvetraRuntimeUtils.IsInt(action.value.Split('-')[0]))
                {
                    useNpcTargetId = true;
                }

                if (useNpcTargetId)
                {
                    int npcTypeId = Utils.StringToInt(action.value.Split('-')[0]);
                    // If no NPC of that type is found, no bubble is shown.
                    NPC npc = NPCHandler.instance.GetNpcByTypeId(npcTypeId);
                    if (npc != null)
                    {
                        // Everything after the first dash is the list of lines, so dashes inside
                        // the lines survive: "5-a-b|c" offers "a-b" and "c", and one is picked at
                        // random.
                        List<string> chatList = action.value.Substring(action.value.IndexOf('-') + 1).Split('|').ToList();
                        UI_NPCChatBubbles.instance.AddChatBubble(Utils.PickRandomItemFromList(chatList), npc.transform, true);
                    }
                }
                else
                {
                    List<string> chatList = action.value.Split('|').ToList();
                    // Untargeted lines always appear above selectedNpc, so that field must be set.
                    UI_NPCChatBubbles.instance.AddChatBubble(Utils.PickRandomItemFromList(chatList), selectedNpc.transform, true);
                }

            }
            else if (action.var == "PlayerChatBubble")
            {
                // The value is shown word for word above the player.
                UI_NPCChatBubbles.instance.AddChatBubble(action.value, Player.instance.transform, true);
            }
            else if (action.var == "SetNpcInteractable")
            {
                // "typeId-flag" sets the flag on the NPC found for that type, if there is one; a
                // value without a dash sets it on selectedNpc.
                if (action.value.Contains("-"))
                {

                    int npcTypeId = Utils.StringToInt(action.value.Split('-')[0]);
                    NPC npc = NPCHandler.instance.GetNpcByTypeId(npcTypeId);
                    if (npc != null)
                    {
                        npc.interactable = Utils.StringToBool(action.value.Split('-')[1]);
                    }
                }
                else
                {
                    selectedNpc.interactable = Utils.StringToBool(action.value);
                }
            }
            else if (action.var == "ChatMessage")
            {
                // The message always goes to the chat box. A bubble is also shown over
                // selectedObject, unless no object is selected or the object carries a TriggerBox
                // component.
                UI_Chatbox.instance.AddChatMessage(action.value, UI_Chatbox.MessageType.gameplay);
                if (selectedObject != null && selectedObject.GetComponent<TriggerBox>() == null)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble(action.value, selectedObject.transform, 0f, false);
                }
            }
            else if (action.var == "ChatMessageRed")
            {
                // Works like ChatMessage, but the chat box copy is wrapped in a red rich text
                // color tag; the bubble text stays uncolored.
                UI_Chatbox.instance.AddChatMessage("<color=red>" + action.value + "</color>", UI_Chatbox.MessageType.gameplay);
                if (selectedObject != null && selectedObject.GetComponent<TriggerBox>() == null)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble(action.value, selectedObject.transform, 0f, false);
                }
            }
            else if (action.var == "ChatMessageCyan")
            {
                // Cyan variant of ChatMessageRed; only the chat box copy is colored.
                UI_Chatbox.instance.AddChatMessage("<color=cyan>" + action.value + "</color>", UI_Chatbox.MessageType.gameplay);
                if (selectedObject != null && selectedObject.GetComponent<TriggerBox>() == null)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble(action.value, selectedObject.transform, 0f, false);
                }
            }
            else if (action.var == "ChatMessageYellow")
            {
                // Yellow variant of ChatMessageRed; only the chat box copy is colored.
                UI_Chatbox.instance.AddChatMessage("<color=yellow>" + action.value + "</color>", UI_Chatbox.MessageType.gameplay);
                if (selectedObject != null && selectedObject.GetComponent<TriggerBox>() == null)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble(action.value, selectedObject.transform, 0f, false);
                }
            }
            else if (action.var == "PopupMessage")
            {
                // Shows the text in an OK notification and also records it in the chat box as a
                // system message.
                UI_Notifications.instance.ShowOkNotification(action.value);
                UI_Chatbox.instance.AddChatMessage(action.value, UI_Chatbox.MessageType.system);
            }
            else if (action.var == "Cinematic")
            {
                CinematicMaster3000.instance.StartCinematic(value);
            }
            else if (action.var == "EnableCameraPP")
            {
                // Only the exact value "1" turns post-processing on; any other value, including an
                // empty one, turns it off.
                if (action.value == "1")
                {
                    CBCameraController.instance.postprocessing.active = true;
                }
                else
                {
                    CBCameraController.instance.postprocessing.active = false;
                }
            }
            else if (action.var == "CameraPP")
            {
                // Each pipe entry is a named setting. Only entries starting with FocusDistance are
                // read, as in "FocusDistance-2.5"; other entries are ignored.
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    if (s.StartsWith("FocusDistance"))
                    {
                        CBCameraController.instance.postprocessing.focusDistance = Utils.ConvertStringToFloat(s.Split('-')[1]);
                    }

                }
            }
            else if (action.var == "InteractWithNpc")
            {
                // Interacts with whatever GetNpcByTypeId returns for the type id in value.
                NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(value));
            }
            else if (action.var == "OpenShop")
            {
                // OpenShop and Book use the id parsed into value; CloseShop and OpenBank ignore
                // the value.
                ShopHandler.instance.OpenShop(value);
            }
            else if (action.var == "CloseShop")
            {
                ShopHandler.instance.CloseShop();
            }
            else if (action.var == "OpenBank")
            {
                UI_Bank.instance.Activate();
            }
            else if (action.var == "Book")
            {
                UI_Book.instance.OpenBook(value);
            }
            else if (action.var == "UnequipSlot")
            {
                // Sounds are disabled before unequipping and enabled again afterwards, so every
                // listed slot changes with sound off. Each entry is a slot name converted by
                // StringToItemSlot.
                AudioHandler.instance.DisableSounds();
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    Player.instance.equipment.UnequipSlot(ItemHandler.instance.StringToItemSlot(s));
                }
                AudioHandler.instance.EnableSounds();
            }
            else if (action.var == "EquipItem")
            {
                AudioHandler.instance.DisableSounds();
                // Equips only if the inventory holds the item; sound is turned off around this
                // step either way.
                if (UI_Inventory.instance.HasItem(value))
                {
                    Player.instance.equipment.EquipItem(value);
                }
                AudioHandler.instance.EnableSounds();
            }
            else if (action.var == "EquipItemForce")
            {
                // Passes true to EquipItem and skips the inventory check that EquipItem performs.
                AudioHandler.instance.DisableSounds();
                Player.instance.equipment.EquipItem(value, true);
                AudioHandler.instance.EnableSounds();
            }
            else if (action.var == "RemoveItems")
            {
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    // The inventory is tried first: if it holds the amount, that many are removed.
                    // Otherwise the equipped item is removed if it is worn, and the amount is not
                    // used. If neither holds the item, the entry does nothing.
                    int itemId = Utils.StringToInt(s.Split('-')[0]);
                    int amount = Utils.StringToInt(s.Split('-')[1]);
                    if (UI_Inventory.instance.HasItem(itemId, amount, true))
                    {
                        UI_Inventory.instance.RemoveItem(itemId, amount, true);
                    }
                    else if (Player.instance.equipment.HasItemEquipped(itemId))
                    {
                        Player.instance.equipment.RemoveItem(itemId);
                    }
                }
            }
            else if (action.var == "AddItems")
            {
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    // An entry with a third dash field, such as "10-2-1", adds with an extra true
                    // argument; the content of the third field is not read. "10-2" uses the
                    // shorter overload.
                    if (s.Split('-').Length > 2)
                    {
                        UI_Inventory.instance.AddItem(Convert.ToInt32(s.Split('-')[0]), Convert.ToInt32(s.Split('-')[1]), true, true);
                    }
                    else
                    {
                        UI_Inventory.instance.AddItem(Convert.ToInt32(s.Split('-')[0]), Convert.ToInt32(s.Split('-')[1]), true);
                    }
                }
            }
            else if (action.var == "AddRandomItem")
            {
                var varArray = action.value.Split('|');
                // Random.Range with int bounds excludes the upper bound, so each pipe entry is
                // equally likely: with three entries the index is 0, 1 or 2.
                string s = varArray[UnityEngine.Random.Range(0, varArray.Length)];
                int itemId = Utils.StringToInt(s.Split('-')[0]);
                int amount = 1;
                // The amount is optional and defaults to 1, so "7" adds one of item 7 and "7-4"
                // adds four.
                if (s.Split('-').Length > 1)
                {
                    amount = Utils.StringToInt(s.Split('-')[1]);
                }
                UI_Inventory.instance.AddItem(itemId, amount, true, true);
            }
            else if (action.var == "QuestTimer")
            {
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    // Three fields pass the middle text as the second argument; two fields pass
                    // null there, so "3-60" calls SetQuestTimer(3, null, 60).
                    if (s.Split('-').Length == 3)
                    {
                        QuestHandler.instance.SetQuestTimer(Convert.ToInt32(s.Split('-')[0]), s.Split('-')[1], Convert.ToInt32(s.Split('-')[2]));
                    }
                    else
                    {
                        QuestHandler.instance.SetQuestTimer(Convert.ToInt32(s.Split('-')[0]), null, Convert.ToInt32(s.Split('-')[1]));
                    }
                }
            }
            else if (action.var == "AddXp")
            {
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    // Each entry is skillName-amount; the name goes through GetSkillFromString
                    // before the xp is added.
                    Player.instance.levels.AddXp(Player.instance.levels.GetSkillFromString(s.Split('-')[0]), Utils.StringToInt(s.Split('-')[1]));
                }
            }
            else if (action.var == "AddBuff")
            {
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    // An entry with three fields calls the three-argument AddBuff; any other entry
                    // uses the first two fields.
                    if (s.Split('-').Length == 3)
                    {
                        Player.instance.buffs.AddBuff(Utils.StringToInt(s.Split('-')[0]), Utils.StringToInt(s.Split('-')[1]), Utils.StringToInt(s.Split('-')[2]));
                    }
                    else
                    {
                        Player.instance.buffs.AddBuff(Utils.StringToInt(s.Split('-')[0]), Utils.StringToInt(s.Split('-')[1]));
                    }
                }
            }
            else if (action.var == "Removebuff")
            {
                // Matches only the exact name Removebuff. The first dash field of each entry is
                // the buff id passed to RemoveBuffs, and later fields are ignored.
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    Player.instance.buffs.RemoveBuffs(Utils.StringToInt(s.Split('-')[0]));
                }
            }
            else if (action.var.EndsWith("RespawnNpcsInMap"))
            {
                // Matched by suffix, so any name ending in RespawnNpcsInMap runs this branch. Each
                // entry is a pair of map coordinates "x-y", turned into a Vector2.
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    int xX = Convert.ToInt32(s.Split('-')[0]);
                    int xY = Convert.ToInt32(s.Split('-')[1]);
                    Vector2 scene = new Vector2(xX, xY);
                    NPCHandler.instance.RespawnNpcsInMap(scene);
                }
            }
            else if (action.var == "SetNpcAnimation")
            {
                var varArray = action.value.Split('|');
                foreach (string s in varArray)
                {
                    // Each entry is typeId-kind-animation. For kind idle, both the template and
                    // every live NPC of the type change, so later spawns use it too. For kind
                    // talk, only live NPCs change, and their talk list is replaced by the single
                    // animation. Other kinds change nothing.
                    int npcTypeId = Utils.StringToInt(s.Split('-')[0]);
                    string animationType = s.Split('-')[1];
                    int animationToLearn = Utils.StringToInt(s.Split('-')[2]);

                    NPCHandler.NPCTemplate npcTemplate = NPCHandler.instance.getNpcTemplate(npcTypeId);
                    if (animationType == "idle")
                    {
                        npcTemplate.anim_idle = animationToLearn;
                    }

                    foreach (NPC npc in NPCHandler.instance.activeNpcs)
                    {
                        // Null entries in activeNpcs are skipped.
                        if (npc != null && npc.npcTypeId == npcTypeId)
                        {
                            if (animationType == "idle")
                            {
                                npc.animations.anim_idle = animationToLearn;
                            }

                            if (animationType == "talk")
                            {
                                npc.animations.anim_talk = new List<int> { animationToLearn };
                            }
                        }
                    }
                }
            }
            else if (action.var == "FailQuest")
            {
                // value is the id of the quest to fail.
                QuestHandler.instance.FailQuest(value);
            }
            else if (action.var == "UseAbility")
            {
                // Parses action.value through StringToInt rather than using the TryParse result in
                // value.
                Player.instance.attacks.SelectAbility(Utils.StringToInt(action.value));
            }
            else if (action.var == "OpenTrainer")
            {
                // "skill-level": the skill name is converted first, and the second field is passed
                // as an integer.
                UI_Trainer.instance.Activate(Player.instance.levels.GetSkillFromString(action.value.Split('-')[0]), Utils.StringToInt(action.value.Split('-')[1]));
            }
            else if (action.var == "AddFollower")
            {
                Player.instance.followers.AddFollower(value);
            }
            else if (action.var == "RemoveFollower")
            {
                // Zero, which is also what a value that cannot be parsed yields, calls the
                // parameterless RemoveFollower; any other number is passed as the follower id.
                if (value == 0)
                {
                    Player.instance.followers.RemoveFollower();
                }
                else
                {
                    Player.instance.followers.RemoveFollower(value);
                }
            }
            else if (action.var == "ShowDirectionsUI")
            {
                UI_Directions.instance.Activate();
            }
            else if (action.var == "ShakeCamera")
            {
                // "power-decay", both integers; an exception is thrown if either field is missing
                // or not numeric.
                int power = Convert.ToInt32(action.value.Split('-')[0]);
                int decay = Convert.ToInt32(action.value.Split('-')[1]);
                CBCameraController.instance.ShakeCamera(power, decay);
            }
            else if (action.var == "NpcAggro")
            {
                // Makes every NPC of the type hostile: it can fight, becomes aggressive with
                // aggroDistance 15, and gets a health bar tag with its name. Null entries are
                // skipped.
                List<NPC> npcs = NPCHandler.instance.GetNpcsByTypeId(value);
                foreach (NPC npc in npcs)
                {
                    if (npc != null)
                    {
                        npc.canFight = true;
                        npc.aggressive = true;
                        npc.aggroDistance = 15;
                        UI_Healthbars.instance.AddUnitTag(npc, npc.gameObject, npc.npcName);
                    }
                }
            }
            else if (action.var == "NpcChatCycle")
            {
                var varArray = action.value.Split('|');
                NPC npc = selectedNpc;
                int typeId = npc.npcTypeId;

                int currentIndex = NPCVariables.instance.GetNpcVarIntValue(typeId, "RandomDialogue");
                if (currentIndex > varArray.Length - 1) currentIndex = 0;
                string currentDialogue = varArray[currentIndex];

                // The index is advanced and wrapped before the bubble is built, so the debug
                // suffix shows the index of the next line rather than the one being displayed.
                currentIndex++;
                if (currentIndex > varArray.Length - 1) currentIndex = 0;

                UI_NPCChatBubbles.instance.AddChatBubble(currentDialogue + (CBDebug.instance.debug ? " (" + currentIndex + ")" : ""), npc.transform, true);
                NPCVariables.instance.SetVarInt(typeId, "RandomDialogue", currentIndex);

                //set cycle
                npc.customBehaviour = false;
                // Builds a single-use cycle named custom: play a random talk animation for 3
                // seconds, then remove the custom cycle and switch back to idle, each after 0.25
                // seconds.
                NPCAI.AICycle cycleSpeak = new NPCAI.AICycle { cycleName = "custom" };
                cycleSpeak.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.PlayAnimation, time = 3f, vars = new List<NPCAI.AIAction.Var> { new NPCAI.AIAction.Var { id = "animation", value = Utils.PickRandomIntFromList(npc.animations.anim_talk) + "" } } });
                cycleSpeak.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.RemoveCycle, cycleType = "custom", time = 0.25f });
                cycleSpeak.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.ChangeCycleType, cycleType = "idle", time = 0.25f });

                // The cycle is added to the NPC's cycles before the switch, so a custom cycle
                // exists when ChangeCycleType selects it.
                npc.AIBehaviour.cycles.Add(cycleSpeak);
                NPCAI.instance.ChangeCycleType(npc, "custom");
            }
            else if (action.var == "AddAchievement")
            {
                // The value is the achievement's string id, used as written.
                AchievementHandler.instance.UnlockAchievement(action.value);
            }
            else if (action.var == "StartCombat")
            {
                Player.instance.CombatStart();
            }
            else if (action.var == "EndCombat")
            {
                // Ends combat by setting inCombatTimer to zero directly.
                Player.instance.inCombatTimer = 0;
            }
        }
    }
    /// <summary>
    /// Parses the three raw strings of each set into its generated lists. This must run before
    /// ExecuteCBActionSets: until then the generated lists are the empty defaults, so the checks
    /// pass trivially and no actions run.
    /// </summary>
    internal void SetupCBActionSets(List<CheckActionSet> actionSets)
    {
        foreach (var aSet in actionSets)
        {
            aSet.generatedActions = CreateCBActions(aSet.actions);
            aSet.generatedChecks = CreateCBChecks(aSet.checks);
            aSet.generatedChecksFailedActions = CreateCBActions(aSet.checksFailedActions);
        }
    }

    /// <summary>
    /// Each set is evaluated and run on its own, in order, so one set's actions can change state
    /// that a later set's checks read. The set itself is passed as the check source for error logs.
    /// </summary>
    internal void ExecuteCBActionSets(List<CheckActionSet> actionSets)
    {
        foreach (var aSet in actionSets)
        {
            if (CheckCBChecks(aSet.generatedChecks, aSet))
            {
                ExecuteCBActions(aSet.generatedActions);
            }
            else
            {
                ExecuteCBActions(aSet.generatedChecksFailedActions);
            }
        }
    }

    /// <summary>
    /// Serializable with public fields, so the raw strings can be set through Unity serialization;
    /// the generated lists are rebuilt from them whenever SetupCBActionSets runs.
    /// </summary>
    [Serializable]
    public class CheckActionSet
    {
        /// <summary>
        /// Raw check script in name=value form, for example "Var=gold-10,!InCombat".
        /// </summary>
        public string checks;
        /// <summary>
        /// Raw action script run when the checks pass; checksFailedActions is run when they fail.
        /// </summary>
        public string actions;
        public string checksFailedActions;
        public List<CBAction> generatedActions = new List<CBAction>();
        public List<CBCheck> generatedChecks = new List<CBCheck>();
        public List<CBAction> generatedChecksFailedActions = new List<CBAction>();
    }

    /// <summary>
    /// One parsed action: var is the name matched in ExecuteCBActions, and value is its argument
    /// text after the '&gt;' and '&lt;' substitutions.
    /// </summary>
    [Serializable]
    public class CBAction
    {
        public string var;
        public string value;
    }

    /// <summary>
    /// One parsed check: var is the check name, which most checks let you invert with a leading
    /// '!'; value is kept exactly as written.
    /// </summary>
    [Serializable]
    public class CBCheck
    {
        public string var;
        public string value;
    }

    #endregion Execute Actions

    #region ParseReadableStrings

    /// <summary>
    /// Splits the text on ',' into name=value entries. A value may write '&gt;' for a comma and
    /// '&lt;' for a dash, and these are swapped back here, so "ChatMessage=Hi&gt; you" yields the
    /// value "Hi, you". Null or empty input gives an empty list.
    /// </summary>
    public List<CBAction> CreateCBActions(String vars)
    {
        List<CBAction> list = new List<CBAction>();
        if (vars != null && vars != "")
        {
            foreach (string var in vars.Split(','))
            {
                string varStringValue = "";
                if (var.Contains("="))
                {
                    // Only the text between the first and second '=' is kept as the value.
                    varStringValue = var.Split('=')[1];
                    varStringValue = varStringValue.Replace('>', ',');
                    varStringValue = varStringValue.Replace('<', '-');
                }

                // The name is everything before the first '='. "EndCinematic" becomes the name
                // EndCinematic with an empty value, and the empty piece left by a trailing comma
                // becomes an action with an empty name that matches no branch.
                list.Add(new CBAction { var = var.Split('=')[0], value = varStringValue });
            }
        }

        return list;
    }



    /// <summary>
    /// Uses the same name=value split as CreateCBActions, but values are not rewritten, so a
    /// leading '&gt;' reaches the distance checks unchanged. Empty entries are dropped. If parsing
    /// throws, the entries built so far are returned.
    /// </summary>
    public List<CBCheck> CreateCBChecks(String vars)
    {
        List<CBCheck> list = new List<CBCheck>();

        try
        {
            if (vars != null && vars != "")
            {
                foreach (string var in vars.Split(','))
                {
                    if (var != null && var != "")
                    {
                        list.Add(new CBCheck { var = var.Split('=')[0], value = var.Contains("=") ? var.Split('=')[1] : "" });
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Reports only the first failure through the editor popup, showing the raw text and
            // the exception.
            if (!errorShowed)
            {
                Utils.ShowEditorPopup("CBCheck creation failed!!!!!! Fix plz!!! \n\n" + vars + "\n\n" + ex);
                errorShowed = true;
            }
        }

        return list;
    }

    #endregion ParseReadableStrings

    #region Check Checks

    /// <summary>
    /// Parses the text on each call and then evaluates it; source is used only to label error logs.
    /// </summary>
    public bool CheckCBChecks(string checks, object source = null)
    {
        return CheckCBChecks(CreateCBChecks(checks), source);
    }

    /// <summary>
    /// An empty list passes. Otherwise there are two passes over the same checks. The first handles
    /// quest, item, variable, map, NPC, house and state checks, and returns false at the first
    /// failure or exception. The second handles combat, target and inventory-combination checks,
    /// and treats any name it does not know as passing. Every check must pass, so a list acts as a
    /// logical AND.
    /// </summary>
    public bool CheckCBChecks(List<CBCheck> checks, object source = null)
    {
        if (checks.Count == 0)
        {
            return true;
        }
        foreach (var check in checks)
        {
            try
            {
                // value is the check value as an integer, or 0 when it is not a plain number such
                // as "3-1-4"; checks on a single number, such as HealthPercentage, use it.
                int value = 0;
                Int32.TryParse(check.value, out value);

                // Covers any name ending in Quest except those ending in FailedQuest. Entries are
                // "questId-min-max", inclusive: "3-2-5" passes while quest 3's phase is between 2
                // and 5, and the '!' form passes only while the phase is outside that range. Each
                // pipe entry must pass.
                if (check.var.EndsWith("Quest") && !check.var.EndsWith("FailedQuest"))
                {
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int questId = Convert.ToInt32(s.Split('-')[0]);
                        int questPhaseMin = Convert.ToInt32(s.Split('-')[1]);
                        int questPhaseMax = Convert.ToInt32(s.Split('-')[2]);

                        if (check.var.StartsWith("!"))
                        {
                            if (QuestHandler.instance.getQuestPhase(questId) < questPhaseMin || QuestHandler.instance.getQuestPhase(questId) > questPhaseMax)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (QuestHandler.instance.getQuestPhase(questId) < questPhaseMin || QuestHandler.instance.getQuestPhase(questId) > questPhaseMax)
                            {
                                return false;
                            }
                        }

                    }
                }

                #region Unit Checks

                else if (check.var.Replace("!", "") == "HasBuff")
                {
                    // Falls back to the player when no unit is selected, and the field keeps the
                    // player afterwards.
                    if (selectedUnit == null)
                    {
                        selectedUnit = Player.instance;
                    }

                    // A pipe list of buff ids: the plain form needs every buff, and the '!' form
                    // needs none of them.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int buffId = Convert.ToInt32(s);

                        if (check.var.StartsWith("!"))
                        {
                            if (!selectedUnit.buffs.HasBuff(buffId))
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!selectedUnit.buffs.HasBuff(buffId))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.Replace("!", "") == "PlayerHasBuff")
                {
                    // Same as HasBuff, but always examines the player and ignores selectedUnit.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int buffId = Convert.ToInt32(s);

                        if (check.var.StartsWith("!"))
                        {
                            if (!Player.instance.buffs.HasBuff(buffId))
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!Player.instance.buffs.HasBuff(buffId))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HealthPercentage"))
                {
                    // value is a whole percentage compared with health divided by max health. With
                    // value 50, the '!' form fails above 0.5 and the plain form fails below 0.5,
                    // so exactly half health passes both.
                    if (check.var.StartsWith("!"))
                    {
                        if (selectedUnit.currentHealth / selectedUnit.stats.GetStatValue(StatsHandler.StatType.health) > value / 100f)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (selectedUnit.currentHealth / selectedUnit.stats.GetStatValue(StatsHandler.StatType.health) < value / 100f)
                        {
                            return false;
                        }
                    }
                }

                #endregion Unit Checks

                else if (check.var.EndsWith("FailedQuest"))
                {
                    // A pipe list of quest ids: the plain form passes only when each quest's phase
                    // is -1, and the '!' form only when none of them is -1.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int questId = Convert.ToInt32(s);

                        if (check.var.StartsWith("!"))
                        {
                            if (QuestHandler.instance.getQuestPhase(questId) != -1)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (QuestHandler.instance.getQuestPhase(questId) != -1)
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("FailedQuestAt"))
                {
                    // Entries are "questId-phase". The plain form passes when the quest's phase is
                    // -1 and its failedAtPhase equals phase; the '!' form passes when either
                    // condition is false.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int questId = Convert.ToInt32(s.Split('-')[0]);
                        int questPhase = Convert.ToInt32(s.Split('-')[1]);

                        if (check.var.StartsWith("!"))
                        {
                            if (QuestHandler.instance.getQuestPhase(questId) != -1 || QuestHandler.instance.GetQuest(questId).failedAtPhase != questPhase)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (QuestHandler.instance.getQuestPhase(questId) == -1 && QuestHandler.instance.GetQuest(questId).failedAtPhase == questPhase)
                            {
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HasItemEquipped"))
                {
                    // A pipe list of item ids: the plain form needs each item equipped, and the
                    // '!' form needs none of them equipped.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int itemId = Convert.ToInt32(s);

                        if (check.var.StartsWith("!"))
                        {
                            if (!Player.instance.equipment.HasItemEquipped(itemId))
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!Player.instance.equipment.HasItemEquipped(itemId))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HasItemCategoryEquipped"))
                {
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        // Category names are resolved by GetItemCategoryByName; the rules then
                        // match HasItemEquipped.
                        ItemHandler.ItemCategory itemCat = ItemHandler.instance.GetItemCategoryByName(s);

                        if (check.var.StartsWith("!"))
                        {
                            if (!Player.instance.equipment.HasItemCategoryEquipped(itemCat))
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!Player.instance.equipment.HasItemCategoryEquipped(itemCat))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HasItemInventoryOrEquipped"))
                {
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        // Entries are "itemId-amount". An entry is satisfied when the item is
                        // equipped or the inventory holds the amount. The plain form needs every
                        // entry satisfied, and the '!' form needs none satisfied.
                        int itemId = Convert.ToInt32(s.Split('-')[0]);
                        int amount = Convert.ToInt32(s.Split('-')[1]);

                        if (check.var.StartsWith("!"))
                        {
                            if (!Player.instance.equipment.HasItemEquipped(itemId) && !UI_Inventory.instance.HasItem(itemId, amount))
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!Player.instance.equipment.HasItemEquipped(itemId) && !UI_Inventory.instance.HasItem(itemId, amount))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("ItemExistsGlobal"))
                {
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int itemId = Convert.ToInt32(s.Split('-')[0]);
                        // The amount is optional. Zero, which is also the result for a missing
                        // field, selects the one-argument ItemExistsGlobal, and a positive amount
                        // selects the two-argument form: "8" asks whether item 8 exists at all,
                        // and "8-3" passes the amount 3.
                        int amount = 0;

                        if (s.Split('-').Length > 1)
                        {
                            amount = Utils.StringToInt(s.Split('-')[1]);
                        }

                        if (check.var.StartsWith("!"))
                        {
                            if (amount > 0)
                            {
                                if (!ItemHandler.instance.ItemExistsGlobal(itemId, amount))
                                {
                                    continue;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (!ItemHandler.instance.ItemExistsGlobal(itemId))
                                {
                                    continue;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            if (amount > 0)
                            {
                                if (ItemHandler.instance.ItemExistsGlobal(itemId, amount))
                                {
                                    continue;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (!ItemHandler.instance.ItemExistsGlobal(itemId))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("NpcVar"))
                {
                    // This branch must stay ahead of the Var branch, because every name ending in
                    // NpcVar also ends in Var.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int npcTypeId = 0;
                        int minCond = 0;
                        int maxCond = 0;
                        int currentValue = 0;

                        // Four fields, "typeId-var-min-max", name the NPC type; three fields,
                        // "var-min-max", use the type of the current dialogue NPC. The range is
                        // inclusive, so "4-met-1-1" passes only when met is 1 for type 4. The '!'
                        // form passes when the value is outside the range.
                        if (s.Split('-').Length == 4)
                        {
                            npcTypeId = Convert.ToInt32(s.Split('-')[0]);
                            string varId = s.Split('-')[1];
                            minCond = Convert.ToInt32(s.Split('-')[2]);
                            maxCond = Convert.ToInt32(s.Split('-')[3]);
                            currentValue = NPCVariables.instance.GetNpcVarIntValue(npcTypeId, varId);
                        }
                        else
                        {
                            npcTypeId = DialogueHandler.instance.currentNpc.npcTypeId;
                            string varId = s.Split('-')[0];
                            minCond = Convert.ToInt32(s.Split('-')[1]);
                            maxCond = Convert.ToInt32(s.Split('-')[2]);
                            currentValue = NPCVariables.instance.GetNpcVarIntValue(npcTypeId, varId);
                        }

                        if (check.var.StartsWith("!"))
                        {
                            if (currentValue >= minCond && currentValue <= maxCond)
                            {
                                return false;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (currentValue >= minCond && currentValue <= maxCond)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("PlayerMapPosition"))
                {
                    // The value is one rectangle, "xMin-yMin-xMax-yMax", not a pipe list. The
                    // plain form passes when the player's map position lies inside, bounds
                    // included, so "2-3-4-5" accepts (2,3) through (4,5). The '!' form passes when
                    // the position is outside.
                    var varArray = check.value.Split('-');


                        int xMin = Utils.StringToInt(varArray[0]);
                        int yMin = Utils.StringToInt(varArray[1]);

                        int xMax = Utils.StringToInt(varArray[2]);
                        int yMax = Utils.StringToInt(varArray[3]);

                        Vector2 min = new Vector2(xMin, yMin);
                        Vector2 max = new Vector2(xMax, yMax);

                        Vector2 mapPos = Utils.GetMapPos(Utils.PlayerPosition());

                        if (check.var.StartsWith("!"))
                        {
                            if (!(mapPos.x < min.x || mapPos.x > max.x || mapPos.y < min.y || mapPos.y > max.y))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (mapPos.x < min.x || mapPos.x > max.x || mapPos.y < min.y || mapPos.y > max.y)
                            {
                                return false;
                            }
                        }
                }
                else if (check.var.EndsWith("Var"))
                {
                    // Three or more fields, "name-min-max", test an inclusive range; two fields,
                    // "name-n", test current >= n. With gold at 12, "gold-10" passes and
                    // "gold-10-11" fails; the '!' form inverts each.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        if (s.Split('-').Length > 2)
                        {
                            string varId = s.Split('-')[0];
                            int minCond = Convert.ToInt32(s.Split('-')[1]);
                            int maxCond = Convert.ToInt32(s.Split('-')[2]);
                            int currentValue = Variables.instance.GetVarIntValue(varId);

                            if (check.var.StartsWith("!"))
                            {
                                if (currentValue >= minCond && currentValue <= maxCond)
                                {
                                    return false;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (currentValue >= minCond && currentValue <= maxCond)
                                {
                                    continue;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            string varId = s.Split('-')[0];
                            int correctValue = Convert.ToInt32(s.Split('-')[1]);
                            int currentValue = Variables.instance.GetVarIntValue(varId);

                            if (check.var.StartsWith("!"))
                            {
                                if (currentValue >= correctValue)
                                {
                                    return false;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (currentValue >= correctValue)
                                {
                                    continue;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("Map"))
                {
                    // Entries "x-y" name a map cell. The plain form needs the player's map
                    // position to equal each entry. The '!' form needs it to differ from each, so
                    // "!Map=1-1|2-1" passes anywhere except those two cells.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int xX = Convert.ToInt32(s.Split('-')[0]);
                        int xY = Convert.ToInt32(s.Split('-')[1]);

                        if (check.var.StartsWith("!"))
                        {
                            if (Utils.GetMapPos(Player.instance.transform.position) != new Vector2(xX, xY))
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (Utils.GetMapPos(Player.instance.transform.position) == new Vector2(xX, xY))
                            {
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("NpcLevel"))
                {
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int minLvl = Convert.ToInt32(s.Split('-')[0]);
                        int maxLvl = Convert.ToInt32(s.Split('-')[1]);
                        int npcLvl = 0;

                        // The level comes from selectedNpc, then from selectedNpcTemplate, and
                        // otherwise stays 0, so with neither set, a range starting at 0 passes.
                        // Entries "min-max" are inclusive.
                        if (selectedNpc != null)
                        {
                            npcLvl = selectedNpc.level;
                        }
                        else if (selectedNpcTemplate != null)
                        {
                            npcLvl = selectedNpcTemplate.level;
                        }

                        if (check.var.StartsWith("!"))
                        {
                            if (npcLvl >= minLvl && npcLvl <= maxLvl)
                            {
                                return false;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (npcLvl >= minLvl && npcLvl <= maxLvl)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HasSkillLevel"))
                {
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        // Entries are "skill-level": the plain form passes when the player's skill
                        // level is at least level, and the '!' form when it is below.
                        if (check.var.StartsWith("!"))
                        {
                            SkillsHandler.SkillType skill = SkillsHandler.GetSkillTypeFromString(s.Split('-')[0]);
                            int lvlNeeded = Convert.ToInt32(s.Split('-')[1]);

                            if (Player.instance.levels.GetSkill(skill).GetLevel() < lvlNeeded)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            SkillsHandler.SkillType skill = SkillsHandler.GetSkillTypeFromString(s.Split('-')[0]);
                            int lvlNeeded = Convert.ToInt32(s.Split('-')[1]);

                            if (Player.instance.levels.GetSkill(skill).GetLevel() < lvlNeeded)
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("AnyCinematicActive"))
                {
                    // Placed before CinematicActive because AnyCinematicActive also ends with that
                    // suffix. It ignores the value and asks whether any cinematic is running.
                    if (check.var.StartsWith("!"))
                    {
                        if (CinematicMaster3000.instance.CinematicActive())
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!CinematicMaster3000.instance.CinematicActive())
                        {
                            return false;
                        }
                    }
                }
                else if (check.var.EndsWith("Demo"))
                {
                    // Reads the global GameHandler.demo flag; the value is ignored.
                    if (check.var.StartsWith("!"))
                    {
                        if (GameHandler.demo)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!GameHandler.demo)
                        {
                            return false;
                        }
                    }
                }
                else if (check.var.EndsWith("CinematicActive"))
                {
                    // A pipe list of cinematic ids: the plain form needs each one playing, and the
                    // '!' form needs none of them playing.
                    if (check.var.StartsWith("!"))
                    {
                        var varArray = check.value.Split('|');
                        foreach (string s in varArray)
                        {
                            int csmid = Utils.StringToInt(s);
                            if (CinematicMaster3000.instance.CinematicIsPlaying(csmid))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        var varArray = check.value.Split('|');
                        foreach (string s in varArray)
                        {
                            int csmid = Utils.StringToInt(s);
                            if (!CinematicMaster3000.instance.CinematicIsPlaying(csmid))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("AnyHouseOwned"))
                {
                    // Must come before HouseOwned, which is also a suffix of AnyHouseOwned. The
                    // value's entries are not read: the test runs once per entry, and once for an
                    // empty value, since Split returns one empty entry. House id 5 is never
                    // counted; the plain form passes when any other id is unlocked, and the '!'
                    // form fails at the first such id.
                    if (check.var.StartsWith("!"))
                    {
                        var varArray = check.value.Split('|');
                        foreach (string s in varArray)
                        {
                            foreach (int id in PlayerHouseHandler.instance.unlockedHouses)
                            {
                                if (id != 5)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        var varArray = check.value.Split('|');
                        foreach (string s in varArray)
                        {
                            int count = 0;
                            foreach (int id in PlayerHouseHandler.instance.unlockedHouses)
                            {
                                if (id != 5)
                                {
                                    count++;
                                }
                            }
                            if (count == 0)
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HouseOwned"))
                {
                    if (check.var.StartsWith("!"))
                    {
                        var varArray = check.value.Split('|');
                        foreach (string s in varArray)
                        {
                            // A pipe list of house ids: the plain form needs each one unlocked,
                            // and the '!' form needs none unlocked. Id 5 is not treated specially
                            // here.
                            int houseId = Utils.StringToInt(s);
                            if (PlayerHouseHandler.instance.unlockedHouses.Contains(houseId))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        var varArray = check.value.Split('|');
                        foreach (string s in varArray)
                        {
                            int houseId = Utils.StringToInt(s);
                            if (!PlayerHouseHandler.instance.unlockedHouses.Contains(houseId))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HousesOwned"))
                {
                    // Counts unlocked houses other than id 5 and compares the count with the
                    // number given. With {5, 2, 7} unlocked the count is 2, so "2" passes and "3"
                    // fails; the '!' form passes only when the count is below the number.
                    if (check.var.StartsWith("!"))
                    {
                        var varArray = check.value.Split('|');
                        foreach (string s in varArray)
                        {
                            int ownedCount = 0;
                            int condCount = Utils.StringToInt(s);
                            foreach (int id in PlayerHouseHandler.instance.unlockedHouses)
                            {
                                if (id != 5)
                                {
                                    ownedCount++;
                                }
                            }

                            if (ownedCount >= condCount)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        var varArray = check.value.Split('|');
                        foreach (string s in varArray)
                        {
                            int ownedCount = 0;
                            int condCount = Utils.StringToInt(s);
                            foreach (int id in PlayerHouseHandler.instance.unlockedHouses)
                            {
                                if (id != 5)
                                {
                                    ownedCount++;
                                }
                            }

                            if (ownedCount < condCount)
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("CharacterCreation"))
                {
                    // Passes while the character creation UI is active, and the '!' form while it
                    // is not; the value is ignored.
                    if (check.var.StartsWith("!"))
                    {
                        if (UI_CharacterCreation.instance.active)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!UI_CharacterCreation.instance.active)
                        {
                            return false;
                        }
                    }
                }
                else if (check.var.EndsWith("InCombat"))
                {
                    // Reads combat state from Player.IsInCombat; the value is ignored.
                    if (check.var.StartsWith("!"))
                    {
                        if (Player.instance.IsInCombat())
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!Player.instance.IsInCombat())
                        {
                            return false;
                        }
                    }
                }
                else if (check.var.EndsWith("DistanceToPlayer"))
                {
                    // When an object is selected, its position replaces selectedPosition before
                    // measuring, and the field keeps that position afterwards.
                    if (selectedObject != null)
                    {
                        selectedPosition = selectedObject.transform.position;
                    }
                    
                    // The first character is always removed before parsing and chooses the
                    // direction. ">10" passes when the player is at least 10 units away, and any
                    // other one-character prefix, such as "<10", passes when the player is within
                    // 10.
                    if (check.value.StartsWith(">"))
                    {
                        if (Vector3.Distance(Player.instance.transform.position, selectedPosition) < Utils.StringToInt(check.value.Remove(0, 1)))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (Vector3.Distance(Player.instance.transform.position, selectedPosition) > Utils.StringToInt(check.value.Remove(0, 1)))
                        {
                            return false;
                        }
                    }
                }
                else if (check.var.EndsWith("DistanceToTarget"))
                {
                    // Measures from selectedUnit to its attack target, using the same prefix rule;
                    // with no selected unit or no target, the check passes.
                    if (selectedUnit != null)
                    {
                        Unit target = selectedUnit.attacks.attackTarget;
                        if (target != null)
                        {
                            if (check.value.StartsWith(">"))
                            {
                                if (Vector3.Distance(selectedUnit.transform.position, target.transform.position) < Utils.StringToInt(check.value.Remove(0, 1)))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (Vector3.Distance(selectedUnit.transform.position, target.transform.position) > Utils.StringToInt(check.value.Remove(0, 1)))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("PlayerDistanceToNpc"))
                {
                    // The value is "typeId->n" or "typeId-<n": the distance part follows the dash
                    // and keeps its prefix. If no NPC of the type is found, the check fails in
                    // both directions.
                    NPC npc = NPCHandler.instance.GetNpcByTypeId(Utils.StringToInt(check.value.Split('-')[0]));
                    if (npc == null)
                    {
                        return false;
                    }
                    if (check.value.Split('-')[1].StartsWith(">"))
                    {
                        if (Vector3.Distance(Player.instance.transform.position, npc.transform.position) < Utils.StringToInt(check.value.Split('-')[1].Remove(0, 1)))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (Vector3.Distance(Player.instance.transform.position, npc.transform.position) > Utils.StringToInt(check.value.Split('-')[1].Remove(0, 1)))
                        {
                            return false;
                        }
                    }
                }
                else if (check.var.EndsWith("PlayerDistanceToNpcSpawner"))
                {
                    // Same as PlayerDistanceToNpc, but measured to the spawner's startingPosition;
                    // an unknown spawner id makes the check fail.
                    NPCHandler.NPCSpawner npcSpawner = NPCHandler.instance.FindNpcSpawnerById(Utils.StringToInt(check.value.Split('-')[0]));
                    if (npcSpawner == null)
                    {
                        return false;
                    }
                    if (check.value.Split('-')[1].StartsWith(">"))
                    {
                        if (Vector3.Distance(Player.instance.transform.position, npcSpawner.startingPosition) < Utils.StringToInt(check.value.Split('-')[1].Remove(0, 1)))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (Vector3.Distance(Player.instance.transform.position, npcSpawner.startingPosition) > Utils.StringToInt(check.value.Split('-')[1].Remove(0, 1)))
                        {
                            return false;
                        }
                    }
                }
                else if (check.var.Replace("!", "") == "NpcVisible")
                {
                    // Matched by exact name after removing '!'. The plain form passes when
                    // GetNpcByTypeId finds each listed type, and the '!' form when it finds none.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int npcId = Convert.ToInt32(s);

                        if (check.var.StartsWith("!"))
                        {
                            if (NPCHandler.instance.GetNpcByTypeId(npcId) == null)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (NPCHandler.instance.GetNpcByTypeId(npcId) == null)
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("MultipleNpcsVisible"))
                {
                    // Uses the list count: the '!' form fails as soon as any NPC of a listed type
                    // exists, and the plain form needs at least one of each. The log lines trace
                    // the '!' outcome.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int npcId = Convert.ToInt32(s);

                        if (check.var.StartsWith("!"))
                        {
                            if (NPCHandler.instance.GetNpcsByTypeId(npcId).Count >= 1)
                            {
                                Debug.Log("TOO MANY NPCS");
                                return false;
                            }
                            Debug.Log("NPCS okey");
                        }
                        else
                        {
                            if (NPCHandler.instance.GetNpcsByTypeId(npcId).Count <1 )
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HasTrait"))
                {
                    // A pipe list of trait ids: the plain form needs each trait, and the '!' form
                    // needs none.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int traitId = Convert.ToInt32(s);

                        if (check.var.StartsWith("!"))
                        {
                            if (!Traits.instance.HasTrait(traitId))
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!Traits.instance.HasTrait(traitId))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HasAbility"))
                {
                    // Looks directly in the player's learnedAbilities list, with the same
                    // each-or-none rule.
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        int abilityId = Convert.ToInt32(s);

                        if (check.var.StartsWith("!"))
                        {
                            if (!Player.instance.attacks.learnedAbilities.Contains(abilityId))
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!Player.instance.attacks.learnedAbilities.Contains(abilityId))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("HasAchievement"))
                {
                    var varArray = check.value.Split('|');
                    foreach (string s in varArray)
                    {
                        // Achievement ids are strings and are used as written.
                        string abilityId = s;

                        if (check.var.StartsWith("!"))
                        {
                            if (!AchievementHandler.instance.HasAchievement(abilityId))
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!AchievementHandler.instance.HasAchievement(abilityId))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (check.var.EndsWith("PositionState"))
                {
                    // Compares the state string stored at selectedObject's position with the
                    // value; the '!' form passes when they differ.
                    if (check.var.StartsWith("!"))
                    {
                        if (PositionStatesHandler.instance.GetState(selectedObject.transform.position) == check.value)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (PositionStatesHandler.instance.GetState(selectedObject.transform.position) != check.value)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in a check, such as a missing dash field or an id that is not
                // numeric, is logged with the check and the source's type, and makes the whole
                // list fail. For a LootSpawner source, the log also includes its itemId and scene.
                string dataToCalculateLevel = "";
                if (source is LootHandler.LootSpawner)
                {
                    LootHandler.LootSpawner spawner = (LootHandler.LootSpawner)source;
                    dataToCalculateLevel = spawner.itemId + ", " + spawner.scene;
                }
                Debug.LogError("Check (var:" + check.var + ", value:" + check.value + ") from " + source.GetType().ToString() + " (" + dataToCalculateLevel + ") error: " + ex);
                return false;
            }
        }

        // Second pass, reached only when the first pass found no failure. Each check starts as not
        // complete and must set checkComplete, and the first incomplete check stops the loop.
        bool executeActions = true;
        foreach (var check in checks)
        {
            int value = 0;
            Int32.TryParse(check.value, out value);

            bool checkComplete = false;
            // Passes when the attack target is in its attack delay and its current ability id
            // equals value; selectedUnit must be set.
            if (check.var.EndsWith("TargetUsingAbility"))
            {
                Unit target = selectedUnit.attacks.attackTarget;
                if (target != null)
                {
                    if (target.attacks.attackDelayTimer > 0f && target.attacks.currentAbility.abilityId == value)
                    {
                        checkComplete = true;
                    }
                }
            }
            else if (check.var.EndsWith("HasItem"))
            {
                //item id, amount
                Dictionary<int, int> neededItems = new Dictionary<int, int>();

                // Entries are "itemId-amount", and each id may appear only once, since
                // Dictionary.Add throws on a repeated key. The plain form passes when the
                // inventory holds every amount, and the '!' form when at least one is missing.
                foreach (string s in check.value.Split('|'))
                {
                    int itemId = Convert.ToInt32(s.Split('-')[0]);
                    int amount = Convert.ToInt32(s.Split('-')[1]);
                    neededItems.Add(itemId, amount);
                }

                bool hasItems = true;
                foreach (var item in neededItems)
                {
                    if (!UI_Inventory.instance.HasItem(item.Key, item.Value, true))
                    {
                        hasItems = false;
                    }
                }

                if (check.var.StartsWith("!"))
                {
                    if (hasItems)
                    {
                        checkComplete = false;
                    }
                    else
                    {
                        checkComplete = true;
                    }
                }
                else
                {
                    if (hasItems)
                    {
                        checkComplete = true;
                    }
                    else
                    {
                        checkComplete = false;
                    }
                }
            }
            else if (check.var.Equals("TargetHealthLessThan"))
            {
                // TargetHealthLessThan and TargetHealthMoreThan compare the target's raw health
                // with value. These names are matched exactly, so they have no '!' form, and a
                // missing target leaves them incomplete.
                Unit target = selectedUnit.attacks.attackTarget;

                if (target != null && target.currentHealth < value)
                {
                    checkComplete = true;
                }
            }
            else if (check.var.Equals("TargetHealthMoreThan"))
            {
                Unit target = selectedUnit.attacks.attackTarget;

                if (target != null && target.currentHealth > value)
                {
                    checkComplete = true;
                }
            }
            else if (check.var.Equals("TargetHealthLessThanPercentage"))
            {
                // The percentage forms divide current health by max health and compare the result
                // with value / 100, so value 25 passes below a quarter of max health for the
                // less-than form.
                Unit target = selectedUnit.attacks.attackTarget;
                if (target != null && target.currentHealth / target.stats.GetStatValue(StatsHandler.StatType.health) < value / 100f)
                {
                    checkComplete = true;
                }
            }
            else if (check.var.Equals("TargetHealthMoreThanPercentage"))
            {
                Unit target = selectedUnit.attacks.attackTarget;
                if (target != null && target.currentHealth / target.stats.GetStatValue(StatsHandler.StatType.health) > value / 100f)
                {
                    checkComplete = true;
                }
            }
            else if (check.var.Equals("HealthLessThan"))
            {
                // Tests the selected unit's own health; with no unit selected, these checks stay
                // incomplete and fail.
                if (selectedUnit != null)
                {
                    if (selectedUnit.currentHealth < value)
                    {
                        checkComplete = true;
                    }
                }
            }
            else if (check.var.Equals("HealthLessThanPercentage"))
            {
                if (selectedUnit != null)
                {
                    if (selectedUnit.currentHealth / selectedUnit.stats.GetStatValue(StatsHandler.StatType.health) < value / 100f)
                    {
                        checkComplete = true;
                    }
                }
            }
            else if (check.var.Equals("HealthMoreThanPercentage"))
            {
                if (selectedUnit != null)
                {
                    if (selectedUnit.currentHealth / selectedUnit.stats.GetStatValue(StatsHandler.StatType.health) > value / 100f)
                    {
                        checkComplete = true;
                    }
                }
            }
            else if (check.var.EndsWith("VarLessThan"))
            {
                // The four Var comparison checks read "name-n". With gold at 5 and n at 5,
                // LessThan and MoreThan fail, while the OrEqual forms pass.
                string varId = check.value.Split('-')[0];
                int correctValue = JalvetraRuntimeUtils.StringToInt(check.value.Split('-')[1]);

                if (Variables.instance.GetVarIntValue(varId) < correctValue)
                {
                    checkComplete = true;
                }
            }
            else if (check.var.EndsWith("VarMoreThan"))
            {
                string varId = check.value.Split('-')[0];
                int correctValue = JalvetraRuntimeUtils.StringToInt(check.value.Split('-')[1]);

                if (Variables.instance.GetVarIntValue(varId) > correctValue)
                {
                    checkComplete = true;
                }
            }
            else if (check.var.EndsWith("VarLessOrEqualThan"))
            {
                string varId = check.value.Split('-')[0];
                int correctValue = JalvetraRuntimeUtils.StringToInt(check.value.Split('-')[1]);

                if (Variables.instance.GetVarIntValue(varId) <= correctValue)
                {
                    checkComplete = true;
                }
            }
            else if (check.var.EndsWith("VarMoreOrEqualThan"))
            {
                string varId = check.value.Split('-')[0];
                int correctValue = JalvetraRuntimeUtils.StringToInt(check.value.Split('-')[1]);

                if (Variables.instance.GetVarIntValue(varId) >= correctValue)
                {
                    checkComplete = true;
                }
            }
            else if (check.var.EndsWith("TargetAttacking"))
            {
                // The plain form needs the target's attackDelayTimer above zero; the '!' form
                // instead needs its attackTimer to be exactly zero.
                Unit target = selectedUnit.attacks.attackTarget;

                if (target != null)
                {
                    if (!check.var.StartsWith("!"))
                    {
                        if (target.attacks.attackDelayTimer > 0f)
                        {
                            checkComplete = true;
                        }
                    }
                    else
                    {
                        if (target.attacks.attackTimer == 0f)
                        {
                            checkComplete = true;
                        }
                    }
                }
            }
            else if (check.var.EndsWith("TargetTargetingMe"))
            {
                Unit target = selectedUnit.attacks.attackTarget;

                // Passes when the target's own attack target is selectedUnit.
                if (target != null && target.attacks.attackTarget != null)
                {
                    if (target.attacks.attackTarget.Equals(selectedUnit))
                    {
                        checkComplete = true;
                    }
                }
            }
            else if (check.var.EndsWith("TargetHasBuff"))
            {
                Unit target = selectedUnit.attacks.attackTarget;

                if (target != null)
                {
                    // The '!' form passes when the target has none of the listed buffs, and the
                    // plain form when it has every one; with no target the check stays incomplete.
                    if (check.var.StartsWith("!"))
                    {
                        bool buffFound = false;
                        foreach (string s in check.value.Split('|'))
                        {
                            int buffId = JalvetraRuntimeUtils.StringToInt(s);
                            if (target.buffs.HasBuff(buffId))
                            {
                                buffFound = true;
                            }
                        }
                        if (!buffFound)
                        {
                            checkComplete = true;
                        }
                    }
                    else
                    {
                        bool hasAllBuffs = true;

                        foreach (string s in check.value.Split('|'))
                        {
                            int buffId = JalvetraRuntimeUtils.StringToInt(s);
                            if (!target.buffs.HasBuff(buffId))
                            {
                                hasAllBuffs = false;
                            }
                        }
                        if (hasAllBuffs)
                        {
                            checkComplete = true;
                        }
                    }
                }
            }
            else if (check.var.EndsWith("CanUseAbility"))
            {
                // Passes value and false to CanUseAbility for selectedUnit.
                if (selectedUnit.attacks.CanUseAbility(value, false))
                {
                    checkComplete = true;
                }
            }
            else if (check.var.EndsWith("AttackFinished"))
            {
                // Passes while attackTimer is positive and attackDelayTimer has reached zero.
                if (selectedUnit.attacks.attackTimer > 0f && selectedUnit.attacks.attackDelayTimer <= 0f)
                {
                    checkComplete = true;
                }
            }

            else if (check.var.Replace("!", "") == "TriggerContainsPlayer")
            {
                // Matched by exact name after removing '!'. It tests the TriggerBox found in
                // selectedObject's children with ColliderContainsPoint, and the plain form passes
                // when that reports true.
                if (!check.var.StartsWith("!"))
                {
                    if (JalvetraRuntimeUtils.ColliderContainsPoint(selectedObject.GetComponentInChildren<TriggerBox>()))
                    {
                        checkComplete = true;
                    }
                }
                else
                {
                    if (!JalvetraRuntimeUtils.ColliderContainsPoint(selectedObject.GetComponentInChildren<TriggerBox>()))
                    {
                        checkComplete = true;
                    }
                }
            }
            else if (check.var.EndsWith("TargetMoving"))
            {
                // Uses the target's path finder: the plain form passes while IsMovingTowardsTarget
                // is true, and the '!' form while it is false.
                Unit target = selectedUnit.attacks.attackTarget;

                if (target != null)
                {
                    if (!check.var.StartsWith("!"))
                    {
                        if (target.pfinder.IsMovingTowardsTarget())
                        {
                            checkComplete = true;
                        }
                    }
                    else
                    {
                        if (!target.pfinder.IsMovingTowardsTarget())
                        {
                            checkComplete = true;
                        }
                    }
                }
            }
            else if (check.var.EndsWith("PlayerIsMoving"))
            {
                // Applies the same movement test to the player.
                Unit target = Player.instance;

                if (target != null)
                {
                    if (!check.var.StartsWith("!"))
                    {
                        if (target.pfinder.IsMovingTowardsTarget())
                        {
                            checkComplete = true;
                        }
                    }
                    else
                    {
                        if (!target.pfinder.IsMovingTowardsTarget())
                        {
                            checkComplete = true;
                        }
                    }
                }
            }
            else if (check.var.EndsWith("DoesntHaveAnyItem"))
            {
                //item id, amount
                checkComplete = true;
                // Starts as complete and fails if any "itemId-amount" entry is held in that
                // amount, so "4-1|6-2" fails when the player has one of item 4.
                foreach (string s in check.value.Split('|'))
                {
                    int itemId = Convert.ToInt32(s.Split('-')[0]);
                    int amount = Convert.ToInt32(s.Split('-')[1]);

                    if (UI_Inventory.instance.HasItem(itemId, amount))
                    {
                        checkComplete = false;
                    }
                }
            }
            else if (check.var.EndsWith("HasAnyItem"))
            {
                //item id, amount
                foreach (string s in check.value.Split('|'))
                {
                    // Completes if any entry is held; if none is held, the check stays incomplete.
                    int itemId = Convert.ToInt32(s.Split('-')[0]);
                    int amount = Convert.ToInt32(s.Split('-')[1]);

                    if (UI_Inventory.instance.HasItem(itemId, amount))
                    {
                        checkComplete = true;
                    }
                }
            }
            else if (check.var == "AnyNpcVisible")
            {
                // Matched by exact name only; completes when at least one listed NPC type is
                // found.
                foreach (string s in check.value.Split('|'))
                {
                    int npcTypeId = Convert.ToInt32(s);

                    if (NPCHandler.instance.GetNpcByTypeId(npcTypeId) != null)
                    {
                        checkComplete = true;
                    }
                }
            }
            else if (check.var.EndsWith("HasAnyItemButNotAll"))
            {
                // Completes when some but not all entries are held: with three entries, holding
                // two passes, while holding all three or none fails.
                bool hasAllItems = true;
                //item id, amount
                foreach (string s in check.value.Split('|'))
                {
                    int itemId = Convert.ToInt32(s.Split('-')[0]);
                    int amount = Convert.ToInt32(s.Split('-')[1]);

                    if (UI_Inventory.instance.HasItem(itemId, amount))
                    {
                        checkComplete = true;
                    }
                    else
                    {
                        hasAllItems = false;
                    }
                }
                if (hasAllItems)
                {
                    checkComplete = false;
                }
            }
            else
            {
                //if no conditions, completed!
                checkComplete = true;
            }

            // Checks from the first pass land in the final else and count as complete, so only a
            // check from the second pass can stop the loop here.
            if (!checkComplete)
            {
                executeActions = false;
                break;
            }
        }

        // True only if every check passed both passes.
        return executeActions;
    }

    #endregion Check Checks
}
