/*
 * Handles a log that blocks a path during quest 99. At phase 1, interacting with item 350 or 1029
 * equipped, or using either of those items on the log, starts cinematic 156. Any other item, or no
 * suitable item equipped, gives a hint. At any other phase both handlers show the same description
 * bubble.
 */
using UnityEngine;

public class Interactable_Q99WoodLog : Interactable
{
    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideUseItemInteract;
    }

    private void OverrideInteract(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(99) == 1)
        {
            // Either of the two item IDs counts, the same pair the use-item handler accepts.
            if (Player.instance.equipment.HasItemEquipped(350) || Player.instance.equipment.HasItemEquipped(1029))
            {
                CinematicMaster3000.instance.StartCinematic(156);
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("This must be the log the foreman complained about; a wildsfir hatchet or better is required to bite into its trunk.", transform, true);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("A huge log blocks the path ahead. You wonder how it got here.", transform, true);
        }
    }

    private void OverrideUseItemInteract(Interactable i, int itemId)
    {
        if (QuestHandler.instance.getQuestPhase(99) == 1)
        {
            // Here the item must be the one being used; having it equipped is not enough.
            if (itemId == 350 || itemId == 1029)
            {
                CinematicMaster3000.instance.StartCinematic(156);
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("It's not very useful against this log.", transform, true);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("A huge log blocks the path ahead. You wonder how it got here.", transform, true);
        }
    }
}
