/*
 * Gates a reward on quest 90's phase. Before phase 999 the object shows only a reminder bubble. At
 * exactly 999 it plays a sound and queues a fade to black, a teleport to tpToPosition_TH and a
 * fade back in on the player's command queue.
 */
using UnityEngine;

public class Interactable_Q90Boat_Reward : Interactable
{
    [SerializeField] public Transform tpToPosition_TH;
    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideInteractItem;
    }

    private void OverrideInteract(Interactable i)
    {
        // A phase above 999 matches neither branch, so the interaction does nothing then.
        if (QuestHandler.instance.getQuestPhase(90) < 999)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("I should talk to the merchant Baynes.", transform, true);
        }
        else if (QuestHandler.instance.getQuestPhase(90) == 999)
        {
            AudioHandler.instance.Play2DSound(927);
            // The order of the three commands matters: fade out, teleport, then fade in, so the
            // position changes behind the black screen. Only this first command sets
            // overrideQueue.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport() { canBeCancelled = false, pos = tpToPosition_TH.position });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
        }
    }


    private void OverrideInteractItem(Interactable i, int itemId)
    {

    }
}
