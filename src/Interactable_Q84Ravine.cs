/*
 * Runs a ravine interaction for quest 84. Once item _485 is used here in phase 2, a hidden rope
 * object appears. Interacting after that fades the screen, teleports the player to tpToPosition
 * and fades back. The rope state is saved for this object's position through PositionStatesHandler
 * as "1", which Start reads to restore it. The action label is recomputed every half second from
 * the quest phase and IsRopeOn.
 */
using UnityEngine;

public class Interactable_Q84Ravine : Interactable
{
    [SerializeField] public GameObject rope;
    /// <summary>
    /// Set only by RopeOn and read only in phase 2. From phase 3 on, climbing works whether or not
    /// this is true.
    /// </summary>
    public bool IsRopeOn;
    public Transform tpToPosition;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideInteractItem;

        // Hidden first so that only the saved state decides whether the rope shows. An object with
        // no stored state keeps it off.
        rope.SetActive(false);

        if (PositionStatesHandler.instance.GetState(transform.position) == "1")
        {
            RopeOn();
        }

        // Runs at once and then every 0.5 s, so actionName can lag a quest phase change by up to
        // half a second.
        InvokeRepeating("SetInteractableActionTextWeShouldReallyHaveABetterWayToDoThisUgh", 0f, 0.5f);
    }

    void SetInteractableActionTextWeShouldReallyHaveABetterWayToDoThisUgh()
    {
        if (QuestHandler.instance.getQuestPhase(84) <= 1)
        {
            actionName = "Examine";
        }
        else if (QuestHandler.instance.getQuestPhase(84) == 2)
        {
            if (IsRopeOn)
            {
                actionName = "Climb rope";
            }
            else
            {
                actionName = "Examine";
            }
        }
        else if (QuestHandler.instance.getQuestPhase(84) >= 3)
        {
            actionName = "Climb rope";
        }
    }

    void RopeOn()
    {
        rope.SetActive(true);
        IsRopeOn = true;
    }

    void OverrideInteract(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(84) <= 1)
        {
            DialogueHandler.instance.StartDialogue("Dialogue_MiscHaywindQuests", 55);
        }
        else if (QuestHandler.instance.getQuestPhase(84) == 2)
        {
            // Queues fade, teleport and fade back. Only the first command sets overrideQueue, and
            // each CallMethod has a 1 s timer, so the teleport happens while the screen is dark.
            if (IsRopeOn)
            {
                // Climb rope down 
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport { canBeCancelled = false, pos = tpToPosition.position });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("I won't get down without a rope...", Player.instance.transform, true);
            }
        }
        else if (QuestHandler.instance.getQuestPhase(84) >= 3)
        {
            // Climb rope down 
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport { canBeCancelled = false, pos = tpToPosition.position });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
        }
    }

    void OverrideInteractItem(Interactable i, int itemId)
    {
        // Both the item id and phase 2 must match. On success the rope is shown, saved as "1" for
        // this position and one _485 is removed; anything else only gets the bubble.
        if (itemId == DataLists.Items._485 && QuestHandler.instance.getQuestPhase(84) == 2)
        {
            // Add rope
            RopeOn();
            PositionStatesHandler.instance.SetState(transform.position, "1");
            UI_Inventory.instance.RemoveItem(DataLists.Items._485);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing interesting happens...", transform, true);
        }
    }
}
