/*
 * The large monolith of quest 74, which reacts to the quest phase and to whether every small
 * monolith in smolrokks is active. Phase 0, or any unfinished set of small stones, gives the
 * dormant message. Phase 1 starts cinematic 99, and phase 999 says the stone is dead. Any other
 * phase with all small stones active leads to NPC 810. On the first touch, tracked by the
 * MonolithPuzzleDone variable, it plays an effect and a sound at that NPC. The player is then
 * walked to a fixed spot facing the NPC, and the interaction follows after a delay of 2. Later
 * touches only queue the interaction, after 0.5.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_EtherlightMonolith : Interactable
{
    public List<Interactable_EtherlightMonolithSmall> smolrokks = new List<Interactable_EtherlightMonolithSmall>();
    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
    }

    private void OverrideInteract(Interactable i)
    {
        // getQuestPhase is called again for each test. Phases 2 to 998, such as the phase 3 that
        // the small monoliths set, fall to the final else.
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._74) == 0)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("The ancient monolith appears to be dormant.", i.transform);
        }
        else if (QuestHandler.instance.getQuestPhase(DataLists.Quests._74) == 1)
        {
            CinematicMaster3000.instance.StartCinematic(99);
        }
        else if (QuestHandler.instance.getQuestPhase(DataLists.Quests._74) == 999)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("The stone feels dead now.", i.transform);
        }
        else
        {
            // An empty smolrokks list leaves active true, so the puzzle counts as solved when no
            // small stones are assigned.
            bool active = true;
            foreach (Interactable_EtherlightMonolithSmall item in smolrokks)
            {
                if (!item.active)
                {
                    active = false;
                    break;
                }
            }
            if (active)
            {
                if (Variables.instance.GetVarIntValue("MonolithPuzzleDone") == 0)
                {

                    UI_NPCChatBubbles.instance.AddChatBubble("Something happens as you touch the stone!", i.transform);
                    Variables.instance.SetVarInt("MonolithPuzzleDone", 1);

                    // Visible NPCs are refreshed before NPC 810 is looked up. The lookups read
                    // .transform on the result directly, so that NPC must be found or this throws.
                    NPCHandler.instance.CheckVisibleNpcs();
                    GFXHandler.instance.PlayEffect(145, NPCHandler.instance.GetNpcByTypeId(810).transform.position + new Vector3(0f, 1.5f, 0f));
                    AudioHandler.instance.PlaySound(613, NPCHandler.instance.GetNpcByTypeId(810).transform.position);

                    // The walk target is a fixed world point, not one taken from this object. The
                    // player idles at the end and then turns toward NPC 810.
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
                    {
                        canBeCancelled = false,
                        overrideQueue = true,
                        pos = new Vector3(998.17f, 32.86639f, 442.49f),
                        lookAtTarget = true,
                        timer = 1.2f,
                        speed = 2,
                        animationId = Player.instance.animations.GetWalkAnimation(),
                        endAnimationId = Player.instance.animations.GetIdleAnimation()

                    });
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition
                    {
                        canBeCancelled = false,
                        pos = NPCHandler.instance.GetNpcByTypeId(810).transform.position
                    });

                    // The NPC interaction is passed to DelayedActions with a timer of 2 here and
                    // 0.5 on later touches. The command queue is not used for it.
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
                    {
                        actionType = DelayedActions.ActionType.InteractWithNpc,
                        npcTypeId = 810,
                        timer = 2
                    });
                }
                else
                {
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
                    {
                        actionType = DelayedActions.ActionType.InteractWithNpc,
                        npcTypeId = 810,
                        timer = 0.5f
                    });
                }
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("The ancient monolith appears to be dormant.", i.transform);
            }
        }
    }
}
