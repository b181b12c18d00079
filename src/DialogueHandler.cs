/*
 * Runs branching NPC conversations. Dialogue graphs are loaded from XML on first use, the
 * conversation steps from node to node as the player picks options, and the current speaker is
 * rendered for a separate dialogue camera. StartDialogue finds or loads the Dialogue, runs the
 * effects of the node being left, and updates currentNpc and currentFocusObject. It then rebuilds
 * the camera model if needed, filters the node's options and passes them to UI_Dialogue.
 * PlayerPickOption(int) applies an option's effects and calls StartDialogue with the next node,
 * and a node id of 0 or a missing node ends the conversation through EndDialogue. Update runs the
 * countdowns these methods set: player idle reset, camera framing, delayed NPC animation and
 * queued chat bubbles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LUI;
using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
/// Scene singleton that owns all conversation state. Other components and the nested Node class
/// reach it through the static instance field, so only one active copy is expected.
/// </summary>
public class DialogueHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. If several handlers exist, the last one to wake replaces the others.
    /// </summary>
    public static DialogueHandler instance;

    /// <summary>
    /// Set to true only after StartDialogue has shown a real node, and set to false in EndDialogue.
    /// PlayerPickOption(int) ignores input while it is false, and Update checks it before putting
    /// the player back to idle.
    /// </summary>
    public bool dialogueActive;

    public float resetNpcAnimationTimer;
    /// <summary>
    /// Seconds until the player's gesture is replaced by the idle animation. PlayerPickOption(int)
    /// sets it to 2 whenever it plays an option animation.
    /// </summary>
    public float resetPlayerAnimationTimer;

    /// <summary>
    /// Delay before playNpcAnimationId plays on both the world NPC and the camera model.
    /// StartDialogue arms it at 0.6 seconds, and EndDialogue zeroes it so it cannot fire after the
    /// conversation is torn down.
    /// </summary>
    public float playNpcAnimationTimer;
    public int playNpcAnimationId;

    /// <summary>
    /// Cleared for every node that StartDialogue shows. It is set again only when that node has an
    /// anim attribute and the dontResetNpcAnimation attribute.
    /// </summary>
    public bool dontResetNpcAnimation;

    public List<DelayedNpcDialogueChat> delayedNpcDialogueChat = new List<DelayedNpcDialogueChat>();

    /// <summary>
    /// Cache of parsed dialogue files. LoadDialogue appends to it, and GetDialogue searches it by
    /// id.
    /// </summary>
    public List<Dialogue> dialogues = new List<Dialogue>();

    public List<OtherAction> otherActions = new List<OtherAction>();

    /// <summary>
    /// The options offered for the current node: only those that pass their checks or are marked
    /// showGreyedOutOption. PlayerPickOption(int) searches only this list, so an option that was
    /// filtered out cannot be picked by id.
    /// </summary>
    public List<Option> optionsList = new List<Option>();

    public List<NPC> spawnedNpcs = new List<NPC>();

    /// <summary>
    /// Raised for nodes whose loaded text contains '$'. Subscribers receive the Node and may
    /// rewrite its nodeText before SetNodeTextVariables returns it.
    /// </summary>
    public static event Action<Node> OnSetNodeVariables;

    /// <summary>
    /// Invoked with the current dialogue id, node id and option id before the built-in per-node
    /// reactions run.
    /// </summary>
    public Action<string, int, int> OnPlayerPickOption;

    /// <summary>
    /// Null when the focus is a plain GameObject. A StartDialogue call with a null focus keeps
    /// whatever NPC was here before, and EndDialogue does not clear it.
    /// </summary>
    public NPC currentNpc;
    public NPC currentShopNpc;
    /// <summary>
    /// Null between conversations. StartDialogue uses this to tell a fresh start (opening sound,
    /// NPCs stopped) from a step inside a running conversation (the previous node's effects run).
    /// </summary>
    public Node currentNode;
    public Option currentOption;
    public Dialogue currentDialogue;

    /// <summary>
    /// Called only from Node.SetTextVariables. With no subscribers it returns nodeText unchanged;
    /// otherwise it returns whatever text the handlers left on the node.
    /// </summary>
    string SetNodeTextVariables(Node node)
    {
        if (OnSetNodeVariables != null)
        {
            OnSetNodeVariables(node);
        }

        return node.nodeText;
    }

    /// <summary>
    /// Only empties the cache. Each dialogue is then read from its XML file again the next time
    /// StartDialogue asks for its id.
    /// </summary>
    public void ReloadDialogue()
    {
        dialogues.Clear();
    }

    /// <summary>
    /// Awake runs before any Start, so other components can use instance from their own Start
    /// onward.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    public void ManualStart()
    {
    }

    /// <summary>
    /// Cleared by StartDialogue when a conversation begins while none is active. This handler never
    /// sets it back to true.
    /// </summary>
    public bool npcAIEnabled;

    /// <summary>
    /// Set to 0.1 seconds when StartDialogue spawns a new camera model. When Update sees it reach
    /// zero, it recolours the model and frames the dialogue camera once.
    /// </summary>
    public float setupDialogueCameraModelTimer;

    /// <summary>
    /// npcTypeId of the model now in dialogueCameraModel. While the talker keeps the same type, the
    /// model is reused instead of being rebuilt.
    /// </summary>
    public int dialogueCameraModelId;

    /// <summary>
    /// Four independent countdowns. Each one is decremented only while it is positive, so its
    /// action fires once, on the frame it crosses to zero or below, and a timer of zero stays idle.
    /// </summary>
    void Update()
    {
        if (resetPlayerAnimationTimer > 0)
        {
            resetPlayerAnimationTimer -= 1 * Time.deltaTime;
            if (resetPlayerAnimationTimer <= 0)
            {
                // If the conversation ended meanwhile, this reset is skipped; EndDialogue has
                // already chosen the player's animation.
                if (dialogueActive == true)
                {
                    Player.instance.animations.PlayAnimation(Player.instance.animations.GetIdleAnimation());
                }
            }
        }

        if (setupDialogueCameraModelTimer > 0f)
        {
            setupDialogueCameraModelTimer -= Time.deltaTime;
            if (setupDialogueCameraModelTimer <= 0f)
            {
                // The layer is set again here, and materials whose name starts with "Ghost" get a
                // _TintColor equal to their _FresnelColor with alpha 0.25.
                Renderer[] listOfRenders = dialogueCameraModel.GetComponentsInChildren<Renderer>();
                foreach (Renderer component in listOfRenders)
                {
                    component.gameObject.layer = LayerMask.NameToLayer("DialogueCamera");
                    foreach (Material mat in component.materials)
                    {
                        if (mat.name.StartsWith("Ghost"))
                        {
                            Color color = mat.GetColor("_FresnelColor");
                            mat.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0.25f));
                        }
                    }
                }

                // Default camera pose before framing: at (0.3, 2.5, 0), pitched 15 degrees down,
                // field of view 15. The bounds-based branch below depends on this field of view of
                // 15.
                Camera cam = UI_Dialogue.instance.dialogueCamera;
                cam.transform.position = new Vector3(0.3f, 2.5f, 0f);
                cam.transform.rotation = Quaternion.Euler(15f, 0f, 0f);
                cam.fieldOfView = 15f;
                if (DialogueHandler.instance.dialogueCameraModel != null)
                {
                    // Models with a CBNPCEQ component are framed on their EQ_Head bone, found
                    // under a child whose name contains "_Armature". The camera aims 0.3 to the
                    // side of the head and 0.25 below it. Other models are fitted to the bounds of
                    // their first Renderer.
                    if (DialogueHandler.instance.dialogueCameraModel.GetComponent<CBNPCEQ>() != null)
                    {
                        foreach (Transform part in DialogueHandler.instance.dialogueCameraModel.transform)
                        {
                            if (part.gameObject.name.Contains("_Armature"))
                            {
                                Transform eq_head = part.FindDeepChild("EQ_Head");
                                if (eq_head != null)
                                {
                                    UI_Dialogue.instance.dialogueCamera.transform.LookAt(
                                        eq_head.transform.position + new Vector3(0.3f, -0.25f, 0f));
                                }
                            }
                        }
                    }
                    else
                    {
                        Renderer model = DialogueHandler.instance.dialogueCameraModel.GetComponentInChildren<Renderer>();
                        if (model != null)
                        {
                            Vector3 mesh_center = model.bounds.center;
                            Vector3 mesh_bounds = model.bounds.extents;
                            UI_Dialogue.instance.dialogueCamera.transform.position =
                                new Vector3(0.3f, 2.5f, 0f); // reset camera position
                            UI_Dialogue.instance.dialogueCamera.transform
                                .LookAt(mesh_center + new Vector3(0f, 0.4f, 0f));
                            // The distance at which the bounds' radius fills half the field of
                            // view. With extents of magnitude 1 and a field of view of 15,
                            // sin(7.5°) ≈ 0.1305, so the camera sits about 7.66 units back along
                            // its forward axis from the mesh centre.
                            float lookDistance = mesh_bounds.magnitude /
                                                 Mathf.Sin(Mathf.Deg2Rad * UI_Dialogue.instance.dialogueCamera
                                                     .fieldOfView * 0.5f);
                            UI_Dialogue.instance.dialogueCamera.transform.position = mesh_center -
                                                                                     UI_Dialogue.instance
                                                                                         .dialogueCamera.transform
                                                                                         .forward *
                                                                                     lookDistance;
                            UI_Dialogue.instance.dialogueCamera.transform.position +=
                                new Vector3(0.3f, 0.3f, 0f); // slight offset to reposition camera a bit

                            // The angle subtended by the largest bounds dimension, which is
                            // clamped to 15–90 and then halved. Example: largest size 2 at
                            // distance 7.66 gives atan(0.261) ≈ 14.6°, doubled to 29.3°, so the
                            // field of view becomes about 14.6°. The result always lies between
                            // 7.5 and 45.
                            float angle = Mathf.Atan(Mathf.Max(model.bounds.size.x, model.bounds.size.y,
                                model.bounds.size.z) / lookDistance) * Mathf.Rad2Deg * 2f;

                            UI_Dialogue.instance.dialogueCamera.fieldOfView =
                                0.5f * Mathf.Clamp(angle, 15f, 90f);
                        }
                    }
                }
            }
        }

        // Plays the chosen animation on the world NPC and schedules its return to idle after the
        // clip's length. It plays the same clip on the camera model and queues a DelayedAction
        // that puts the model back to the NPC's idle animation after the same length. Both
        // currentNpc and dialogueCameraModel must be set, which StartDialogue ensures when it arms
        // the timer.
        if (playNpcAnimationTimer > 0)
        {
            playNpcAnimationTimer -= 1 * Time.deltaTime;

            if (playNpcAnimationTimer <= 0)
            {
                NPCAI.instance.SetNpcAnimation(currentNpc, playNpcAnimationId, true);
                currentNpc.animations.ResetAnimationToIdle(
                    EasyAnimationHandler.instance.GetAnimation(playNpcAnimationId).length, playNpcAnimationId);
                DialogueHandler.instance.dialogueCameraModel.GetComponent<EasyAnimator>()
                    .PlayAnimation(playNpcAnimationId);

                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction()
                {
                    actionType = DelayedActions.ActionType.PlayAnimation,
                    animator = DialogueHandler.instance.dialogueCameraModel.GetComponent<EasyAnimator>(),
                    timer = EasyAnimationHandler.instance.GetAnimation(playNpcAnimationId).length,
                    animationId = currentNpc.animations.GetIdleAnimation()
                });
            }
        }

        // A pending chat counts down; at zero it is shown as a bubble over its NPC and removed.
        for (int i = 0; i < delayedNpcDialogueChat.Count; i++)
        {
            DelayedNpcDialogueChat delayedChat = delayedNpcDialogueChat[i];
            if (delayedChat != null)
            {
                if (delayedChat.timer > 0)
                {
                    delayedChat.timer -= 1 * Time.deltaTime;

                    if (delayedChat.timer <= 0)
                    {
                        // Text over 200 characters is cut at 200 and split on spaces, and the last
                        // piece is dropped because it may be a partial word. The rest is rejoined,
                        // the trailing space is removed and "..." is appended. For a 250-character
                        // line whose 200th character falls mid-word, that word is lost and the
                        // bubble ends at the previous word followed by "...".
                        string finalString = delayedChat.text;
                        if (delayedChat.text.Length > 200)
                        {
                            string[] nodeTextArray = delayedChat.text.Substring(0, 200).Split(' ');
                            finalString = "";
                            for (int j = 0; j < nodeTextArray.Length - 1; j++)
                            {
                                finalString += nodeTextArray[j] + " ";
                            }

                            finalString = finalString.Remove(finalString.Length - 1);
                            finalString += "...";
                        }

                        UI_NPCChatBubbles.instance.AddChatBubble(finalString, delayedChat.npc.transform);
                        // The entry is removed once it has been shown, so each queued line appears
                        // only once.
                        delayedNpcDialogueChat.Remove(delayedChat);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the side effects attached to the node being left, not the one being entered.
    /// StartDialogue calls it before deciding whether to end, so these effects also fire when the
    /// next node is 0. The parameters are the handler's own field passed by ref, and nextNode is
    /// not read.
    /// </summary>
    void nodeActions(ref Node currentNode, ref Node nextNode)
    {
        if (currentNode != null)
        {
            // Order of effects: scripted actions first, then global and NPC variables, then
            // cinematic, shop, window log and finally item removal before item addition. The NPC
            // variable write requires currentNpc to be non-null.
            CBActions.instance.ExecuteCBActions(currentNode.dialogueActions);
            if (currentNode.setrandomvar == true)
            {
                Variables.instance.SetVarInt(currentNode.setrandomvarId, currentNode.setrandomvarValue);
            }

            if (currentNode.setvar == true)
            {
                NPCVariables.instance.SetVarInt(currentNpc.npcTypeId, currentNode.setvarId, currentNode.setvarValue);
            }

            if (currentNode.cinematic != 0)
            {
                CinematicMaster3000.instance.StartCinematic(currentNode.cinematic);
            }

            if (currentNode.openShopId != 0)
            {
                ShopHandler.instance.OpenShop(currentNode.openShopId);
            }

            if (currentNode.openWindow == true)
            {
                Debug.Log("opening window " + currentNode.openWindowId);
            }

            if (currentNode.removeItem == true)
            {
                UI_Inventory.instance.RemoveItem(currentNode.removeItemId, currentNode.removeItemAmount);
            }

            if (currentNode.addItem == true)
            {
                UI_Inventory.instance.AddItem(currentNode.addItemId, currentNode.addItemAmount);
            }
        }
    }

    /// <summary>
    /// Hard-coded reactions keyed by the id of the node on screen when the option was picked, and
    /// for some nodes also by option id. They apply only inside the default dialogue, whose id is
    /// the empty string. PlayerPickOption(int) runs them after the option's otherAction and before
    /// its generic item, variable and quest effects.
    /// </summary>
    void PlayerPickOption(string dialogueId, int nodeId, int optionId)
    {
        if (OnPlayerPickOption != null)
        {
            OnPlayerPickOption(currentDialogue.id, nodeId, optionId);
        }

        if (currentDialogue.id == "")
        {
            if (nodeId == 118)
            {
                UI_Inventory.instance.RemoveItem(142);
            }

            if (nodeId == 364)
            {
                UI_TutorialTips.instance.ShowTip(2);
            }

            if (nodeId == 366)
            {
                NPC aleron = NPCHandler.instance.GetNpcByTypeId(226);
                if (aleron != null)
                {
                    NPCHandler.instance.RemoveNpc(aleron.uniqueId);
                }
            }

            if (nodeId == 358)
            {
                QuestHandler.instance.UpdateQuest(46, 1);
                // Spawns an NPC of that type at the current talker's position, refreshes NPC
                // visibility so it shows at once, and gives it a chat bubble. Item 383 is added
                // only if the player neither carries it nor has it equipped, so repeating the node
                // cannot duplicate it.
                NPC aleron = NPCHandler.instance.SpawnNpc(226, currentNpc.transform.position);
                NPCHandler.instance.CheckVisibleNpcs();
                UI_NPCChatBubbles.instance.AddChatBubble(
                    "Remember what I said - hide and wait for them to come close. I'll be right behind you, sir.",
                    aleron.transform);

                if (UI_Inventory.instance.HasItem(383) == false &&
                    Player.instance.equipment.HasItemEquipped(383) == false)
                {
                    UI_Inventory.instance.AddItem(383);
                }
            }

            if (nodeId == 413)
            {
                UI_Inventory.instance.RemoveItem(146, 100);
            }

            if (nodeId == 532)
            {
                if (optionId == 2)
                {
                    UI_BottomRightTabs.instance.OpenTab(4);
                    UI_TutorialTips.instance.ShowTip(9);
                }
            }

            if (nodeId == 539)
            {
                UI_BottomRightTabs.instance.OpenTab(4);
                UI_TutorialTips.instance.ShowTip(8);
            }

            // Only one branch of this else-if chain can run per pick. The ifs before and after it
            // are checked independently.
            if ((nodeId == 1850) && (optionId == 4))
            {
                FastTravel.instance.ActivateWayshrinesUI();
            }
            else if (nodeId == 1388)
            {
                // The slot is looked up before the removal, so the replacement item lands in the
                // same slot the old one occupied.
                int oldSlotId = UI_Inventory.instance.FindSlotByItemId(371).slotId;
                UI_Inventory.instance.RemoveItem(371);
                UI_Inventory.instance.AddItem(372, 1, oldSlotId);
                QuestHandler.instance.UpdateQuest(41, 2);
            }
            else if (nodeId == 1470)
            {
                QuestHandler.instance.UpdateQuest(41, 999);
                QuestHandler.instance.UpdateQuest(44, 1);
                UI_Inventory.instance.AddItem(373, 1);
            }
            else if ((nodeId == 1522) || (nodeId == 1525))
            {
                CinematicMaster3000.instance.StartCinematic(26);
            }
            else if (nodeId == 1527)
            {
                Player.instance.Teleport(new Vector3(331.4f, 3f, 331f));
            }
            else if (nodeId == 245)
            {
                NPCHandler.instance.SpawnNpc(217, NPCHandler.instance.GetNpcByTypeId(20).transform.position);
                NPCHandler.instance.CheckVisibleNpcs();
            }

            if ((nodeId == 1953) && (optionId == 1))
            {
                // Makes the current talker hostile with an aggro distance of 15. The same three
                // settings appear below for other node and option pairs, and some of those also
                // add a health bar tag.
                currentNpc.canFight = true;
                currentNpc.aggressive = true;
                currentNpc.aggroDistance = 15;
            }

            // Each of the four items is checked on its own, so one pick can exchange several of
            // them. A player holding 462 and 464 loses both and gains 50 + 30 = 80 of item 131.
            if (nodeId == 2124)
            {
                if (UI_Inventory.instance.HasItem(462) == true)
                {
                    UI_Inventory.instance.RemoveItem(462);
                    UI_Inventory.instance.AddItem(131, 50);
                }

                if (UI_Inventory.instance.HasItem(463) == true)
                {
                    UI_Inventory.instance.RemoveItem(463);
                    UI_Inventory.instance.AddItem(131, 40);
                }

                if (UI_Inventory.instance.HasItem(464) == true)
                {
                    UI_Inventory.instance.RemoveItem(464);
                    UI_Inventory.instance.AddItem(131, 30);
                }

                if (UI_Inventory.instance.HasItem(465) == true)
                {
                    UI_Inventory.instance.RemoveItem(465);
                    UI_Inventory.instance.AddItem(131, 30);
                }
            }
            
            if ((nodeId == 2200) && (optionId == 1))
            {
                currentNpc.canFight = true;
                currentNpc.aggressive = true;
                currentNpc.aggroDistance = 15;
            }
            
            if ((nodeId == 2032) && (optionId == 1))
            {
                currentNpc.canFight = true;
                currentNpc.aggressive = true;
                currentNpc.aggroDistance = 15;
                UI_Healthbars.instance.AddUnitTag(currentNpc, currentNpc.gameObject, currentNpc.npcName);
            }
            
            if ((nodeId == 2371) && (optionId == 1))
            {
                currentNpc.canFight = true;
                currentNpc.aggressive = true;
                currentNpc.aggroDistance = 15;
                UI_Healthbars.instance.AddUnitTag(currentNpc, currentNpc.gameObject, currentNpc.npcName);
            }
        }
    }

    /// <summary>
    /// Dispatches on an option's otherAction id. Zero, which is the default because LoadDialogue
    /// never sets this field, and any id without a branch do nothing. The ref node parameters are
    /// not read.
    /// </summary>
    void otherNodeActions(int actionId, ref Node currentNode, ref Node nextNode)
    {
        if (actionId == 1)
        {
            Debug.Log("Bank");
        }
        else if (actionId == 2)
        {
            QuestHandler.instance.UpdateQuest(2, 1);
            // The tab is switched and the tip shown only when that tab is not already open, so
            // repeating the action does not re-show the tip.
            if (UI_BottomRightTabs.instance.currentTab != 5)
            {
                UI_BottomRightTabs.instance.Button_Tab(5);
                UI_TutorialTips.instance.ShowTip(5);
            }
        }
        else if (actionId == 4)
        {
            // Gives item 139 only if the player has none, so this action can be repeated without
            // stacking copies.
            if (UI_Inventory.instance.HasItem(139, 1) == false)
            {
                UI_Inventory.instance.AddItem(139);
            }
        }
        else if (actionId == 5)
        {
            QuestHandler.instance.UpdateQuest(2, 999);
        }
        else if (actionId == 6)
        {
            NPCHandler.instance.FindNpcSpawnerById(19).startingPosition =
                NPCHandler.instance.GetNpcByTypeId(17).transform.position;
        }
        else if (actionId == 7)
        {
            GFXHandler.instance.PlayMainHandEffect(Player.instance, 68);
            GFXHandler.instance.PlayOffHandEffect(Player.instance, 68);
        }
        else if (actionId == 8)
        {
            UI_Inventory.instance.RemoveItem(150);
            UI_Inventory.instance.RemoveItem(154);
            UI_Inventory.instance.RemoveItem(238);
        }
        else if (actionId == 9)
        {
            UI_Inventory.instance.RemoveItem(164);
        }
        else if (actionId == 11)
        {
            UI_Inventory.instance.RemoveItem(131, 20);
        }
        else if (actionId == 12)
        {
            // Quest 14 is completed only if it is not already at phase 999, and this happens
            // before quest 15 moves to phase 2.
            if (QuestHandler.instance.getQuestPhase(14) != 999)
            {
                QuestHandler.instance.UpdateQuest(14, 999);
            }

            QuestHandler.instance.UpdateQuest(15, 2);
            UI_GabriusSpell.instance.Activate();
        }
        else if (actionId == 13)
        {
            QuestHandler.instance.UpdateQuest(16, 3);
            // Requires currentNpc. The price is read from that NPC type's "houseprice" variable,
            // both for the message and for the amount of item 131 removed.
            UI_Chatbox.instance.AddChatMessage(
                "You've purchased a house in Turnip District for " +
                NPCVariables.instance.GetNpcVarIntValue(currentNpc.npcTypeId, "houseprice") + " gold.",
                UI_Chatbox.MessageType.gameplay);
            UI_Inventory.instance.RemoveItem(131,
                NPCVariables.instance.GetNpcVarIntValue(currentNpc.npcTypeId, "houseprice"));
        }
        else if (actionId == 14)
        {
            UI_Inventory.instance.AddItem(265);
            // Actions 14 and 15 give different items but both advance quest 16 from phase 3 to 4,
            // and only when it is at phase 3. They record the choice in quest variable 1 as 0 or
            // 1. GetNextNode reads that variable back for nodes 1322–1324.
            if (QuestHandler.instance.getQuestPhase(16) == 3)
            {
                QuestHandler.instance.UpdateQuest(16, 4);
                QuestHandler.instance.SetQuestVar(16, 1, 0);
            }
        }
        else if (actionId == 15)
        {
            UI_Inventory.instance.AddItem(266);
            if (QuestHandler.instance.getQuestPhase(16) == 3)
            {
                QuestHandler.instance.UpdateQuest(16, 4);
                QuestHandler.instance.SetQuestVar(16, 1, 1);
            }
        }
        else if (actionId == 16)
        {
            Debug.Log("Aciton 16");
            // Picks a walking route from the player's x position relative to 1216.75. The player
            // walks to the near point, turns to face the far one, crosses slowly with animation
            // 517, and then idles for 0.5 seconds. The else branch mirrors this. All commands are
            // queued in order and cannot be cancelled.
            if (Player.instance.transform.position.x < 1216.75f)
            {
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Move()
                {
                    canBeCancelled = false, inputPosition = new Vector3(1214.994f, 3f, 1283.83f)
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove()
                    { canBeCancelled = false, pos = new Vector3(1214.994f, 3f, 1283.83f), speed = 4f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition()
                    { canBeCancelled = false, pos = new Vector3(1219.67f, 3f, 1283.66f) });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove()
                    { canBeCancelled = false, pos = new Vector3(1218.151f, 3f, 1283.685f), speed = 1f, animationId = 517 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
                    { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.5f });
            }
            else
            {
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Move()
                {
                    canBeCancelled = false, inputPosition = new Vector3(1218.151f, 3f, 1283.685f)
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove()
                    { canBeCancelled = false, pos = new Vector3(1218.151f, 3f, 1283.685f), speed = 4f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition()
                    { canBeCancelled = false, pos = new Vector3(1214.994f, 3f, 1283.83f) });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove()
                    { canBeCancelled = false, pos = new Vector3(1215.7f, 3f, 1284.153f), speed = 1f, animationId = 517 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
                    { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.5f });
            }
        }
        
        else if (actionId == 18)
        {
            UI_Inventory.instance.AddItem(324);
        }
        else if (actionId == 19)
        {
            UI_Inventory.instance.AddItem(332);
        }
        else if (actionId == 20)
        {
            UI_Inventory.instance.AddItem(333);
            UI_Inventory.instance.RemoveItem(332);
        }
        else if (actionId == 21)
        {
            QuestHandler.instance.UpdateQuest(16, 999);
            QuestHandler.instance.UpdateQuest(41, 1);
        }
        else if (actionId == 22)
        {
            UI_Inventory.instance.AddItem(131, 5);
        }
        else if (actionId == 23)
        {
            TrollArena.instance.Activate();
        }
        else if (actionId == 24)
        {
            UI_Inventory.instance.AddItem(365, 1);
        }
        else if (actionId == 25)
        {
            ThornhillHandler.instance.LibraryGuardsAttack();
        }
        else if (actionId == 26)
        {
            UI_Inventory.instance.RemoveItem(131, 20);
        }
        else if (actionId == 27)
        {
            UI_Inventory.instance.AddItem(366, 1);
        }
        else if (actionId == 28)
        {
            UI_Inventory.instance.AddItem(367, 1);
        }
        else if (actionId == 29)
        {
            // Only one item is consumed, with 170 preferred over 169. The variable is set in
            // either case; if neither item is held, nothing happens.
            if (UI_Inventory.instance.HasItem(170) == true)
            {
                UI_Inventory.instance.RemoveItem(170);
                Variables.instance.SetVarInt("CemeteryCaretakerSaved", 1);
            }
            else if (UI_Inventory.instance.HasItem(169) == true)
            {
                UI_Inventory.instance.RemoveItem(169);
                Variables.instance.SetVarInt("CemeteryCaretakerSaved", 1);
            }
        }
        else if (actionId == 30)
        {
            UI_Inventory.instance.AddItem(368, 1);
        }
    }

    /// <summary>
    /// Public entry for an option click. Only the first option in optionsList with this id is
    /// applied, and the method returns after it. Steps in order: chat echo, player gesture, hand
    /// item, sound, otherAction, per-node reactions, talker switch, item and variable effects,
    /// scripted actions, quest update, then navigation. StartDialogue then also runs the effects of
    /// the node being left.
    /// </summary>
    public void PlayerPickOption(int optionId)
    {
        if (!dialogueActive)
        {
            return;
        }

        foreach (Option option in optionsList)
        {
            if (option.optionId == optionId)
            {
                currentOption = option;
                // The echo is skipped for empty text and for "Continue", which LoadDialogue
                // substitutes for empty option text.
                if (option.optionText != null && option.optionText != "" && option.optionText != "Continue")
                {
                    UI_Chatbox.instance.AddChatMessage("<color=orange>Rothar:</color> " + option.optionText,
                        UI_Chatbox.MessageType.dialogue);
                }

                if (option.animation != 0)
                {
                    instance.resetPlayerAnimationTimer = 2f;
                    Player.instance.animations.PlayAnimation(option.animation);
                }
                else
                {
                    //random
                    if (option.optionText != null && option.optionText != "" && option.optionText.Contains("*") == false
                        && option.optionText != "Continue")
                    {
                        instance.resetPlayerAnimationTimer = 2f;
                        List<int> animations = new List<int>();
                        animations.Add(9050);
                        animations.Add(9052);
                        animations.Add(9053);
                        Player.instance.animations.PlayAnimation(animations[Random.Range(0, animations.Count)]);
                    }
                }

                if (option.showItemOnPlayerHand != 0)
                {
                    Player.instance.ShowTemporaryHandItem(option.showItemOnPlayerHand.ToString());
                }

                if (option.sfx != 0)
                {
                    AudioHandler.instance.Play2DSound(option.sfx);
                }

                otherNodeActions(option.otherAction, ref currentNode, ref currentNode);
                // Uses currentNode before StartDialogue replaces it, so node-keyed reactions see
                // the node the option belongs to.
                PlayerPickOption(currentDialogue.id, currentNode.nodeId, optionId);

                // Every active NPC of the matching type is assigned in turn, because the loop does
                // not break; the last one found becomes the talker and turns to face the player.
                if (option.switchTalker != 0)
                {
                    foreach (NPC npc in NPCHandler.instance.activeNpcs)
                    {
                        if (npc.npcTypeId == option.switchTalker)
                        {
                            currentNpc = npc;
                            if (!currentNpc.dontRotateOnInteract)
                            {
                                currentNpc.LookAtPositionSmooth(Player.instance.transform.position);
                            }
                        }
                    }
                }

                if (option.removeItem)
                {
                    UI_Inventory.instance.RemoveItem(option.removeItemId, option.removeItemAmount);
                }

                if (option.addItem)
                {
                    UI_Inventory.instance.AddItem(option.addItemId, option.addItemAmount);
                }

                if (option.setvar)
                {
                    NPCVariables.instance.SetVarInt(currentNpc.npcTypeId, option.setvarId, option.setvarValue);
                }

                if (option.setrandomvar)
                {
                    Variables.instance.SetVarInt(option.setrandomvarId, option.setrandomvarValue);
                }

                // selectedNpc is set only for this call, so the scripted actions can target the
                // talker, and it is cleared again right after.
                CBActions.instance.selectedNpc = currentNpc;
                CBActions.instance.ExecuteCBActions(option.dialogueActions);
                CBActions.instance.selectedNpc = null;

                if (option.updateQuestAfter)
                {
                    QuestHandler.instance.UpdateQuest(option.questId, option.questPhase);
                }

                // A target of -1 means the next node is computed by GetNextNode. An empty
                // dialogueId stays in the current dialogue, and any other id switches to that
                // dialogue file. A target of 0 reaches StartDialogue and ends the conversation.
                if (option.nextNode.nodeId != -1)
                {
                    if (option.nextNode.dialogueId == "")
                    {
                        StartDialogue(currentDialogue.id, option.nextNode.nodeId);
                    }
                    else
                    {
                        StartDialogue(option.nextNode.dialogueId, option.nextNode.nodeId);
                    }
                }
                else
                {
                    StartDialogue(currentDialogue.id, GetNextNode(currentNode.nodeId, optionId));
                }

                return;
            }
        }
    }

    /// <summary>
    /// Computed successor for options whose target is -1. optionId is not used. Nodes 1322–1324
    /// branch on quest 16 variable 1 (0 leads to 1325, anything else to 1329); any node without a
    /// rule returns 0, which ends the dialogue.
    /// </summary>
    public int GetNextNode(int nodeId, int optionId)
    {
        if (nodeId == 497)
        {
            return 123;
        }

        if ((nodeId == 1322) || (nodeId == 1323) || (nodeId == 1324))
        {
            if (QuestHandler.instance.GetQuestIntVar(16, 1) == 0)
            {
                return 1325;
            }
            else
            {
                return 1329;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns two fields joined by '|', each "-" unless overridden. For example, node 5 yields
    /// "-|-", and only node 700 changes the first field.
    /// </summary>
    public string GetNodeVariables(int nodeId)
    {
        string questVariables = "-";
        string variables = "-";

        if (nodeId == 700)
        {
            questVariables = "lol";
        }

        return questVariables + "|" + variables;
    }

    /// <summary>
    /// An empty dialogue id selects the default file, which LoadDialogue maps to Dialogue.xml.
    /// </summary>
    public void StartDialogue(int nodeId)
    {
        StartDialogue("", nodeId);
    }

    public void StartDialogue(string dialogueId, int nodeId)
    {
        StartDialogue(dialogueId, nodeId, null);
    }

    /// <summary>
    /// focusObject may be an NPC or a GameObject. Passing null keeps the previous talker and focus.
    /// </summary>
    public void StartDialogue(int nodeId, object focusObject)
    {
        StartDialogue("", nodeId, focusObject);
    }

    /// <summary>
    /// Linear search that returns the first cached dialogue with this id, or null if it has not
    /// been loaded.
    /// </summary>
    public Dialogue GetDialogue(string id)
    {
        foreach (Dialogue dialogue in dialogues)
        {
            if (dialogue.id == id)
            {
                return dialogue;
            }
        }
        return null;
    }

    /// <summary>
    /// A separate copy of the talker's prefab placed at (0, 0, 5) on the DialogueCamera layer,
    /// owned by this handler. It is destroyed when the talker type changes, when the focus has no
    /// NPC, and in EndDialogue.
    /// </summary>
    public GameObject dialogueCameraModel;

    public GameObject currentFocusObject;

    /// <summary>
    /// Shows a node or ends the conversation. It lazily loads the dialogue, resolves the focus and
    /// talker, runs the leaving node's effects, and then either presents the next node or calls
    /// EndDialogue. The next node is presented only when it exists and its id is not 0.
    /// </summary>
    public void StartDialogue(string dialogueId, int nodeId, object focusObject)
    {
        Dialogue dialogue = GetDialogue(dialogueId);
        if (dialogue == null)
        {
            // A cache miss loads the file and looks it up again. A second miss only raises a
            // notification in development builds.
            LoadDialogue(dialogueId);
            dialogue = GetDialogue(dialogueId);
            if (dialogue == null)
            {
                if (GameHandler.devBuild == true)
                {
                    UI_Notifications.instance.ShowOkNotification("Failed to load dialogue \n\n '" + dialogueId +
                                                             "'\n\n" + nodeId);
                }
            }
        }

        if (dialogueActive == false)
        {
            npcAIEnabled = false;
        }

        currentDialogue = dialogue;
        // getNode reports a missing non-zero id with a notification and returns null, which leads
        // to EndDialogue below.
        Node nextDialogueNode = dialogue.getNode(nodeId);
        if (nextDialogueNode != null)
        {
            (nextDialogueNode).SetTextVariables();
        }

        // Queued player commands are cleared only when a real node will show. Walking commands
        // that otherNodeActions queued for an option leading to node 0 therefore survive the end
        // of the dialogue.
        if (nextDialogueNode != null && nextDialogueNode.nodeId != 0)
        {
            Player.instance.commands.ForceClearCommands();
        }

        Player.instance.inputs.DeactivateOutline();
        UI_ItemTooltips.instance.Deactivate();

        NPC focusNpc = null;
        GameObject focusGo = null;
        // An NPC, or a GameObject carrying an NPC component, becomes both talker and focus. A
        // plain GameObject becomes the focus with no talker.
        if (focusObject is NPC)
        {
            focusNpc = (NPC) focusObject;
        }

        if (focusObject is GameObject)
        {
            focusGo = (GameObject) focusObject;
        }

        if (focusGo != null)
        {
            if (focusGo.GetComponent<NPC>() != null)
            {
                focusNpc = focusGo.GetComponent<NPC>();
            }
        }

        if (focusNpc != null)
        {
            currentNpc = focusNpc;
            currentFocusObject = focusNpc.gameObject;
        }
        else if (focusGo != null)
        {
            currentNpc = null;
            currentFocusObject = focusGo;
        }

        // Unless the NPC opts out, it turns toward the player, or toward the NPC type named by the
        // node's lookAtNpc attribute if one is active.
        if (currentNpc != null)
        {
            if (!currentNpc.dontRotateOnInteract)
            {
                if (nextDialogueNode != null)
                {
                    if (nextDialogueNode.lookatNpc == 0)
                    {
                        currentNpc.LookAtPositionSmooth(Player.instance.transform.position);
                    }
                    else
                    {
                        NPC lookAtNPC = NPCHandler.instance.GetNpcByTypeId(nextDialogueNode.lookatNpc);
                        if (lookAtNPC != null)
                        {
                            currentNpc.LookAtPositionSmooth(lookAtNPC.transform.position);
                        }
                    }
                }
            }
        }

        // A non-null currentNode means this is a step inside a running conversation: the effects
        // of the node being left run, and the dialogue audio waits for the player's reply-time
        // option. Otherwise it is a fresh start: an opening sound plays, all NPCs stop, and the
        // audio starts without delay.
        if (currentNode != null)
        {
            nodeActions(ref currentNode, ref nextDialogueNode);
            AudioHandler.instance.PlayDialogue(nodeId, GameplayOptions.instance.options.playerReplyTime);
        }
        else
        {
            AudioHandler.instance.Play2DSound(12);
            if (nodeId != 0)
            {
                Scripts.AutoMinerProV4.RecordLine("c Dialogue");
            }

            NPCHandler.instance.StopAllNpcs();
            AudioHandler.instance.PlayDialogue(nodeId, 0f);
        }

        if ((nextDialogueNode != null) && (nextDialogueNode.nodeId != 0))
        {
                currentNode = nextDialogueNode;

                AudioHandler.instance.PlayDialogueTTS((nextDialogueNode).nodeText, 0f);

                if (currentFocusObject != null)
                {
                    // The player turns toward the focus before any talker switch below, so on a
                    // switching node the player faces the previous focus.
                    Player.instance.LookAtPositionSmooth(currentFocusObject.transform.position);
                }
                
                if (nextDialogueNode.switchTalker)
                {
                    // A switchtalker value of 0 moves the focus to the player. Otherwise the last
                    // active NPC of that type becomes currentNpc and the focus, because the loop
                    // does not break.
                    if (nextDialogueNode.switchTalkerId == 0)
                    {
                        currentFocusObject = Player.instance.gameObject;
                    }
                    else
                    {
                        foreach (NPC npc in NPCHandler.instance.activeNpcs)
                        {
                            if (npc != null)
                            {
                                if (npc.gameObject != null)
                                {
                                    if (npc.npcTypeId == nextDialogueNode.switchTalkerId)
                                    {
                                        currentNpc = npc;
                                        currentFocusObject = currentNpc.gameObject;
                                    
                                        if (!currentNpc.dontRotateOnInteract)
                                        {
                                            if (nextDialogueNode != null)
                                            {
                                                if (nextDialogueNode.lookatNpc == 0)
                                                {
                                                    currentNpc.LookAtPositionSmooth(Player.instance.transform.position);
                                                }
                                                else
                                                {
                                                    NPC lookAtNPC = NPCHandler.instance.GetNpcByTypeId(nextDialogueNode.lookatNpc);
                                                    if (lookAtNPC != null)
                                                    {
                                                        currentNpc.LookAtPositionSmooth(lookAtNPC.transform.position);
                                                    }
                                                }
                                            }
                                        }
                                        Debug.Log("Currentnpc: " + currentNpc.gameObject.name);
                                    }
                                }
                            }
                        }
                    }
                }

                if (nextDialogueNode.sfx != 0)
                {
                    AudioHandler.instance.Play2DSound(nextDialogueNode.sfx);
                }

                UI_Chatbox.instance.AddChatMessage(
                    "<color=orange>" + (nextDialogueNode).npcName + ":</color> " +
                    (nextDialogueNode).nodeText, UI_Chatbox.MessageType.dialogue, false);

                dontResetNpcAnimation = false;
                if (currentNpc != null)
                {

                    if ((nextDialogueNode).hasAnimation)
                    {
                        if (nextDialogueNode.dontResetNpcAnimation == true)
                        {
                            dontResetNpcAnimation = true;
                        }

                        // Animation ids 0 and 1 ask for a random talk animation from the NPC's own
                        // list, which is skipped when the text contains '*'. Any other id is
                        // played as given. Either way it starts after the 0.6-second timer.
                        if ((nextDialogueNode.animationID == 0) || (nextDialogueNode.animationID == 1))
                        {
                            if (!(nextDialogueNode).nodeText.Contains("*"))
                            {
                                playNpcAnimationTimer = 0.6f;
                                playNpcAnimationId = Utils.PickRandomIntFromList(currentNpc.animations.anim_talk);
                            }
                        }
                        else
                        {
                            playNpcAnimationId = (nextDialogueNode).animationID;
                            playNpcAnimationTimer = 0.6f;
                        }
                    }
                }

                if (currentNpc != null)
                {
                    if ((nextDialogueNode).showHandItem != "")
                    {
                        currentNpc.ShowTemporaryHandItem((nextDialogueNode).showHandItem, 3f);
                    }
                }
                
                if (currentNpc != null)
                {
                    // The camera model is rebuilt only when there is none or the talker's type
                    // differs from the one shown. The prefab path uses modelId, or typeId when
                    // modelId is 0: type 40 with modelId 0 loads "NPCs/npc_40", and a missing
                    // prefab falls back to "NPCs/npc_0".
                    if ((dialogueCameraModel == null) || (currentNpc.npcTypeId != dialogueCameraModelId))
                    {
                        dialogueCameraModelId = currentNpc.npcTypeId;
                        if (dialogueCameraModel != null)
                        {
                            Destroy(dialogueCameraModel);
                        }

                        NPCHandler.NPCTemplate npcTemplate = NPCHandler.instance.getNpcTemplate(currentNpc.npcTypeId);
                        GameObject npcModel = Resources.Load<GameObject>("NPCs/npc_" +
                                                                         (npcTemplate.modelId == 0
                                                                             ? npcTemplate.typeId
                                                                             : npcTemplate.modelId));
                        if (npcModel == null)
                        {
                            npcModel = Resources.Load<GameObject>("NPCs/npc_0");
                        }

                        // The model is created under the handler and then detached into world
                        // space. It is posed at yaw 150 and started on the NPC's idle animation.
                        dialogueCameraModel = Instantiate(npcModel, transform);
                        if (dialogueCameraModel.GetComponent<CBNPCEQ>() != null)
                        {
                            dialogueCameraModel.GetComponent<CBNPCEQ>().fadeItems = false;
                        }

                        dialogueCameraModel.transform.SetParent(null);
                        dialogueCameraModel.transform.position = new Vector3(0f, 0f, 5f);
                        dialogueCameraModel.transform.rotation = Quaternion.Euler(0f, 150f, 0f);
                        dialogueCameraModel.GetComponent<EasyAnimator>().transitionSpeed = 2f;
                        dialogueCameraModel.GetComponent<EasyAnimator>()
                            .PlayAnimation(currentNpc.animations.GetIdleAnimation());

                        Renderer[] listOfRenders = dialogueCameraModel.GetComponentsInChildren<Renderer>();
                        foreach (Renderer component in listOfRenders)
                        {
                            component.gameObject.layer = LayerMask.NameToLayer("DialogueCamera");
                        }

                        // The render image is set to alpha 0 here, and the actual framing happens
                        // in Update 0.1 seconds later.
                        setupDialogueCameraModelTimer = 0.1f;
                        if (UI_Dialogue.instance.renderImage != null)
                            if (UI_Dialogue.instance.renderImage.image != null)
                            {
                                UI_Dialogue.instance.renderImage.SetImageAlpha(0f);
                            }
                    }
                }
                else
                {
                    // With no NPC to show, the model is destroyed. The stale dialogueCameraModelId
                    // does not matter, because the null check above forces a rebuild next time.
                    if (dialogueCameraModel != null)
                    {
                        Destroy(dialogueCameraModel);
                    }
                }

                // Options whose checks fail are still kept when marked showGreyedOutOption, so the
                // UI receives them for display.
                optionsList.Clear();
                foreach (Option o in nextDialogueNode.options)
                {
                    if (OptionIsAvailable(o) || o.showGreyedOutOption)
                    {
                        optionsList.Add(o);
                    }
                }

                // Set only after all effects and UI state are ready, so option picks are accepted
                // only for a node that is fully presented.
                dialogueActive = true;
                UI_Dialogue.instance.StartDialogue(nextDialogueNode, optionsList, nextDialogueNode.npcName);
        }
        else
        {
            EndDialogue();
        }
    }

    /// <summary>
    /// Tears down a conversation. First it may queue one exit bark: the first bark whose checks
    /// pass and whose random roll is below its rate. Then it destroys the camera model, stops audio
    /// and UI, restores the default UI unless a cinematic is running, and autosaves.
    /// </summary>
    public void EndDialogue()
    {
        if (currentNpc != null)
        {
            if (currentNpc.exitDialogueBarks.Count > 0)
            {
                foreach (NPCHandler.Bark bark in currentNpc.exitDialogueBarks)
                {
                    if (CBActions.instance.CheckCBChecks(bark.checks, this) && Utils.Random() < bark.rate)
                    {
                        // The bubble and the animation share one random delay of 1–2 seconds, and
                        // the NPC returns to idle 2 seconds after that delay. A bark with anim 0
                        // uses the NPC's talk animation. The break limits the output to one bark.
                        float randomTime = JalvetraRuntimeUtils.Random(1f, 2f);
                        DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
                        {
                            actionType = DelayedActions.ActionType.ChatBubble,
                            chat = bark.text,
                            transform = currentNpc.transform,
                            timer = randomTime
                        });

                        int anim = bark.anim;
                        if (anim == 0)
                        {
                            anim = currentNpc.animations.GetTalkAnimation();
                        }

                        DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
                        {
                            actionType = DelayedActions.ActionType.PlayAnimation,
                            animationId = anim,
                            unit = currentNpc,
                            timer = randomTime
                        });
                        currentNpc.animations.ResetAnimationToIdle(randomTime + 2f, anim);
                        break;
                    }
                }
            }
        }

        if (dialogueCameraModel != null)
        {
            Destroy(dialogueCameraModel.gameObject);
        }

        dialogueActive = false;
        playNpcAnimationTimer = 0f;
        currentNode = null;
        AudioHandler.instance.EndDialogue();
        AudioHandler.instance.EndDialogueTTS();

        UI_Directions.instance.Deactivate(null);
        CBCameraController.instance.EndDialogue();
        // A cinematic started by the final node's effects, which nodeActions runs just before
        // this, keeps the default UI hidden.
        if (CinematicMaster3000.instance.CinematicActive()==false)
        {
            LUI.CBUI.instance.EnableDefaultUI();
        }

        UI_Dialogue.instance.Deactivate();

        // Animation 42 plays unless the player has buff 7.
        if (Player.instance.buffs.HasBuff(7) == false)
        {
            Player.instance.animations.PlayAnimation(42);
        }

        UI_Chatbox.instance.AddChatMessage("<End of dialogue>", UI_Chatbox.MessageType.dialogue);

        currentFocusObject = null;
        SaveHandler.instance.AutoSave(true);
    }

    /// <summary>
    /// Evaluates the option's XML checks with the option itself as context. A rejection is logged
    /// with the option text and returns false.
    /// </summary>
    public bool OptionIsAvailable(Option o)
    {
        if (CBActions.instance.CheckCBChecks(o.xmlChecks, o) == false)
        {
            Debug.Log("Option " + o.optionText + " not available");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Parses Application.dataPath/Data/XMLs/Dialogue/&lt;id&gt;.xml, using "Dialogue" for the
    /// empty id, into a Dialogue. The result is appended to the cache and camera positions are
    /// registered for the id. Every child of the root dialogue element becomes one Node, and every
    /// child of a node becomes one Option.
    /// </summary>
    public void LoadDialogue(string dialogueId)
    {
        Dialogue d = new Dialogue();
        d.id = dialogueId;
        d.nodesList = new List<Node>();
        int i = 0;

        TextAsset xmlFile = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Data/XMLs/Dialogue/"+ (dialogueId==""? "Dialogue": dialogueId) + ".xml")));
        if (xmlFile == null)
        {
            return;
        }

        XmlDocument xml = new XmlDocument();
        // With a null XmlResolver, XmlDocument does not resolve external DTDs or entities named in
        // the file.
        xml.XmlResolver = null;
        xml.LoadXml((xmlFile).text);
        foreach (XmlNode node in xml["dialogue"].ChildNodes)
        {
            Node n = new Node();
            // text and id are read without null checks, so a node missing either attribute throws
            // out of this method and the dialogue is not cached. A literal backslash-n in the text
            // becomes a newline.
            n.nodeText = node.Attributes["text"].Value.Replace("\\n", "\n");
            n.originalNodeText = n.nodeText;
            n.nodeId = System.Convert.ToInt32(node.Attributes["id"].Value);


            if (node.Attributes["actions"] != null)
            {
                n.dialogueActions = CBActions.instance.CreateCBActions(node.Attributes["actions"].Value);
            }

            if (node.Attributes["npcName"] != null)
            {
                n.npcName = node.Attributes["npcName"].Value;
            }

            // Presence-only flag: any value, even "false", turns it on. The same holds for
            // showGreyedOutOption.
            if (node.Attributes["dontResetNpcAnimation"] != null)
            {
                n.dontResetNpcAnimation = true;
            }

            if (node.Attributes["itemIcon"] != null)
            {
                n.itemIcon = System.Convert.ToInt32(node.Attributes["itemIcon"].Value);
            }

            if (node.Attributes["iconSize"] != null)
            {
                n.iconSize = Utils.GetXmlInt(node, "iconSize", n.iconSize);
            }

            if (node.Attributes["sfx"] != null)
            {
                n.sfx = System.Convert.ToInt32(node.Attributes["sfx"].Value);
            }

            if (node.Attributes["icon"] != null)
            {
                n.icon = node.Attributes["icon"].Value;
            }
            else
            {
                n.icon = "";
            }


            if (node.Attributes["type"] != null)
            {
                n.type = System.Convert.ToInt32(node.Attributes["type"].Value);
            }

            // Any switchtalker value turns the switch on, and a value of 0 makes StartDialogue
            // focus the player.
            if (node.Attributes["switchtalker"] != null)
            {
                n.switchTalker = true;
                n.switchTalkerId = System.Convert.ToInt32(node.Attributes["switchtalker"].Value);
            }

            if (node.Attributes["lookAtNpc"] != null)
            {
                n.lookatNpc = Utils.StringToInt(node.Attributes["lookAtNpc"].Value);
            }

            // Presence of anim sets hasAnimation. The values 0 and 1 mean "random talk animation"
            // when the node is shown.
            if (node.Attributes["anim"] != null)
            {
                n.hasAnimation = true;
                n.animationID = System.Convert.ToInt32(node.Attributes["anim"].Value);
            }


            if (node.Attributes["handitem"] != null)
            {
                n.showHandItem = node.Attributes["handitem"].Value;
                Debug.Log("loaded handitem " + n.showHandItem);
            }
            else
            {
                n.showHandItem = "";
            }
            
            if (node.Attributes["timer"] != null)
            {
                n.nodeTimer = Utils.ConvertStringToFloat(node.Attributes["timer"].Value);
            }
            
            if (node.Attributes["pickoption"] != null)
            {
                n.pickOptionAfterTimer = Utils.StringToInt(node.Attributes["pickoption"].Value);
            }
            
            if (node.Attributes["shownode"] != null)
            {
                n.showNodeAfterTimer = Utils.StringToInt(node.Attributes["shownode"].Value);
            }
            
            
            //OPTIONS GO HERE
            n.options = new List<Option>();
            foreach (XmlNode optionNode in node.ChildNodes)
            {
                // Each option is parsed inside its own try, so an option missing optiontext or
                // next is logged and skipped while its siblings still load.
                try
                {
                    Option o = new Option();
                    // A missing optionid is logged but the option is kept, with id 0.
                    if (optionNode.Attributes["optionid"] != null)
                    {
                        o.optionId = System.Convert.ToInt32(optionNode.Attributes["optionid"].Value);
                    }
                    else
                    {
                        Debug.LogError("Option ID for node " + n.nodeId + " not found!");
                    }

                    o.optionText = optionNode.Attributes["optiontext"].Value;
                    if (o.optionText == null || o.optionText == "")
                    {
                        // "Continue" marks an option with no spoken line. PlayerPickOption(int)
                        // neither echoes it to the chat box nor gestures for it.
                        o.optionText = "Continue";
                    }

                    o.nextNode = new NodeId();
                    o.nextNode.nodeId = 0;
                    o.nextNode.dialogueId = "";

                    // "intro-12" splits into dialogue "intro" and node 12. "12" stays in the
                    // current dialogue. In "-1" the dash is at index 0, so no split happens and
                    // the whole string goes to Utils.StringToInt.
                    if (optionNode.Attributes["next"].Value.IndexOf('-') > 0)
                    {
                        o.nextNode.dialogueId = optionNode.Attributes["next"].Value.Split('-')[0];
                        o.nextNode.nodeId =
                            Utils.StringToInt(optionNode.Attributes["next"].Value.Split('-')[1]);
                    }
                    else
                    {
                        o.nextNode.nodeId = Utils.StringToInt(optionNode.Attributes["next"].Value);
                    }

                    if (optionNode.Attributes["icon"] != null)
                    {
                        o.icon = optionNode.Attributes["icon"].Value;
                    }

                    if (optionNode.Attributes["itemIcon"] != null)
                    {
                        o.itemIcon = Utils.GetXmlInt(optionNode, "itemIcon");
                    }

                    if (optionNode.Attributes["showGreyedOutOption"] != null)
                    {
                        o.showGreyedOutOption = true;
                    }

                    if (optionNode.Attributes["iconTooltip"] != null)
                    {
                        o.iconHoverTooltip = optionNode.Attributes["iconTooltip"].Value;
                    }
                    else
                    {
                        o.iconHoverTooltip = "";
                    }

                    // Actions and checks default to empty lists, so the lookup helpers on Option
                    // and the checks in OptionIsAvailable never iterate null.
                    if (optionNode.Attributes["actions"] != null)
                    {
                        o.dialogueActions = CBActions.instance.CreateCBActions(optionNode.Attributes["actions"].Value);
                    }
                    else
                    {
                        o.dialogueActions = new List<CBActions.CBAction>();
                    }

                    if (optionNode.Attributes["checks"] != null)
                    {
                        o.xmlChecks = CBActions.instance.CreateCBChecks(optionNode.Attributes["checks"].Value);
                    }
                    else
                    {
                        o.xmlChecks = new List<CBActions.CBCheck>();
                    }

                    if (optionNode.Attributes["anim"] != null)
                    {
                        o.animation = System.Convert.ToInt32(optionNode.Attributes["anim"].Value);
                    }

                    if (optionNode.Attributes["showitem"] != null)
                    {
                        o.showItemOnPlayerHand = System.Convert.ToInt32(optionNode.Attributes["showitem"].Value);
                    }

                    if (optionNode.Attributes["switchtalker"] != null)
                    {
                        o.switchTalker = System.Convert.ToInt32(optionNode.Attributes["switchtalker"].Value);
                    }

                    n.options.Add(o);
                }
                catch
                {
                    Debug.LogError("Failed to load reply option for node " + n.nodeId);
                }
            }

            d.nodesList.Add(n);
            i++;
        }

        dialogues.Add(d);
        CBCameraController.instance.AddDialogueCameraPositions(d.id);
    }

    /// <summary>
    /// One parsed file. id is the cache key, the empty string for the default file.
    /// </summary>
    [System.Serializable]
    public class Dialogue
    {
        public string id;
        public Dictionary<int, Transform> dialogueNodeIdCameraPositions = new Dictionary<int, Transform>();
        public Dictionary<int, Transform> dialogueNpcIdCameraPositions = new Dictionary<int, Transform>();

        /// <summary>
        /// Linear search that returns the first node with the id. Node 0 is the end marker, so a
        /// missing 0 returns null silently, while any other missing id also raises a notification.
        /// </summary>
        public Node getNode(int nodeId)
        {
            foreach (Node n in nodesList)
            {
                if (n.nodeId == nodeId)
                {
                    return n;
                }
            }

            if (nodeId != 0)
            {
                UI_Notifications.instance.ShowOkNotification("Error: '" + id + "' - '" + nodeId +
                                                             "' not found! Please send a bug report!");
            }

            return null;
        }

        public List<Node> nodesList = new List<Node>();
    }

    /// <summary>
    /// One line of dialogue together with its replies and the effects that nodeActions applies when
    /// the player leaves it.
    /// </summary>
    public class Node
    {
        public int nodeId;
        public string nodeText;
        /// <summary>
        /// Keeps the text as loaded, so the '$' test still finds placeholders after nodeText has
        /// been rewritten.
        /// </summary>
        public string originalNodeText;
        public bool openShop;
        public int openShopId;

        /// <summary>
        /// Substitution is attempted only when the loaded text contains '$'. Otherwise nodeText is
        /// left as loaded.
        /// </summary>
        internal void SetTextVariables()
        {
            if (originalNodeText.Contains("$"))
            {
                nodeText = DialogueHandler.instance.SetNodeTextVariables(this);
            }
        }

        public int questId;
        public int questPhase;
        public bool switchTalker;
        public int switchTalkerId;

        public bool hasAnimation;

        public List<Option> options = new List<Option>();
        public List<CBActions.CBAction> dialogueActions = new List<CBActions.CBAction>();
        public int cinematic;
        public int animationID;
        public int sfx;
        public int type;
        public bool addItem;
        public int addItemId;
        public int addItemAmount;
        internal bool openWindow;
        internal int openWindowId;
        internal string npcName;
        internal bool dontResetNpcAnimation;
        internal bool removeItem;
        internal int removeItemId;
        internal int removeItemAmount;
        internal bool setrandomvar;
        internal string setrandomvarId;
        internal int setrandomvarValue;
        public bool setvar;
        public string setvarId;
        public int setvarValue;
        internal int lookatNpc;
        internal int itemIcon;
        internal string icon;
        internal int iconSize = 128;
        public float nodeTimer;
        public int pickOptionAfterTimer;
        public int showNodeAfterTimer;
        public string showHandItem;
    }

    public class OtherAction
    {
        public int id;
        public int type;
        public int cost;
        public int windowType;
        public int npc;
        public int scene;
        public int questid;
        public int varid;
        public int valueint;
        public Vector3 pos;
    }

    /// <summary>
    /// Target of an option. An empty dialogueId means the current dialogue, and
    /// PlayerPickOption(int) treats a nodeId of -1 as "ask GetNextNode".
    /// </summary>
    public class NodeId
    {
        public string dialogueId;
        public int nodeId;
    }

    /// <summary>
    /// One reply under a node. LoadDialogue sets the fields that PlayerPickOption(int) acts on, and
    /// xmlChecks decides whether the reply is offered.
    /// </summary>
    [System.Serializable]
    public class Option
    {
        public int optionId;
        public NodeId nextNode;
        public int otherAction;
        public int switchTalker;
        public string optionText;
        public bool hasQuestRequirement;
        public bool hasItemRequirement;
        public bool hasQuestVarRequirement;
        public QuestRequirement questRequirement;
        public QuestVarRequirement questVarRequirement;
        public int showItemOnPlayerHand;
        public bool updateQuestAfter;
        public int questId;
        public int questPhase;
        public int animation;
        public List<ItemRequirement> itemRequirement = new List<ItemRequirement>();
        public List<CBActions.CBAction> dialogueActions = new List<CBActions.CBAction>();
        internal int sfx;
        internal bool setvar;
        internal string setvarId;
        internal int setvarValue;
        internal bool setrandomvar;
        internal string setrandomvarId;
        internal int setrandomvarValue;
        internal bool hasRandomVarRequirement;
        internal string randomVarId;
        internal int randomVarValue;
        internal RandomVarRequirement randomVarRequirement;
        internal bool addItem;
        internal int addItemId;
        internal int addItemAmount;
        internal bool removeItem;
        internal int removeItemId;
        internal int removeItemAmount;
        public string icon;
        internal string iconHoverTooltip;
        public List<CBActions.CBCheck> xmlChecks;
        internal bool showGreyedOutOption;
        internal int itemIcon;

        /// <summary>
        /// True if any check names the variable v. It relies on xmlChecks being non-null, which
        /// LoadDialogue guarantees.
        /// </summary>
        internal bool HasDialogueCheck(string v)
        {
            foreach (CBActions.CBCheck cBCheck in xmlChecks)
            {
                if (cBCheck.var == v)
                {
                    return true;
                }
            }

            return false;
        }

        internal bool HasDialogueAction(string v)
        {
            foreach (CBActions.CBAction dialogueAction in dialogueActions)
            {
                if (dialogueAction.var == v)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Converts the value of the first action naming v. It returns 0 when there is none, which
        /// cannot be told apart from an action whose value is 0.
        /// </summary>
        internal int GetDialogueActionInt(string v)
        {
            foreach (CBActions.CBAction dialogueAction in dialogueActions)
            {
                if (dialogueAction.var == v)
                {
                    return Convert.ToInt32(dialogueAction.value);
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the first check naming v, or null.
        /// </summary>
        internal CBActions.CBCheck GetDialogueCheck(string v)
        {
            foreach (CBActions.CBCheck cBCheck in xmlChecks)
            {
                if (cBCheck.var == v)
                {
                    return cBCheck;
                }
            }

            return null;
        }
    }

    public class QuestRequirement
    {
        public int questId;
        public int minPhase;
        public int maxPhase;
    }

    public class RandomVarRequirement
    {
        internal string id;
        internal int value;
    }

    public class ItemRequirement
    {
        public int itemTypeId;
        public int amount;
    }

    public class QuestVarRequirement
    {
        public int questId;
        public int varId;
        public int varValue;
    }

    /// <summary>
    /// A line queued for later. At zero Update shows it as a bubble over npc and drops the entry.
    /// </summary>
    public class DelayedNpcDialogueChat
    {
        /// <summary>
        /// The bubble is anchored to this NPC's transform.
        /// </summary>
        public NPC npc;
        /// <summary>
        /// Seconds left. Update counts it down only while it is positive.
        /// </summary>
        public float timer;
        /// <summary>
        /// Lines over 200 characters are shortened at a word boundary and end with "...".
        /// </summary>
        public string text;
    }
}
