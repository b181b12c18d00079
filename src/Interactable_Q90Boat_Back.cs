/*
 * Offers the return trip from the island in quest 90. In phase 8, a confirmation leads to
 * TravelBack; in other phases, NPC _913 taunts the player instead. TravelBack plays a sound and
 * queues a fade, a teleport to tpToPosition and a fade back. Only after these does a queued lambda
 * with a 1 s timer advance the quest to QuestPhases.x9.
 */
using UnityEngine;

public class Interactable_Q90Boat_Back : Interactable
{
    [SerializeField] public Transform tpToPosition;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideInteractItem;
    }

    void OverrideInteract(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._90) == 8)
        {
            UI_Notifications.instance.ShowTwoButtonsConfirmation("Continue to journey to Haywind?", "Yes", "No", TravelBack);
        }
        else
        {
            // The NPC lookup result is used directly, so NPC _913 must be present whenever the
            // phase is not 8.
            UI_NPCChatBubbles.instance.AddChatBubble("Oi, don't run away from me - fight me!", NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._913).transform, true);
        }
    }

    /// <summary>
    /// Subscribed but empty, so using an item on this boat does nothing.
    /// </summary>
    void OverrideInteractItem(Interactable i, int itemId)
    {

    }

    void TravelBack(object[] vars)
    {
        AudioHandler.instance.Play2DSound(927);
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport { canBeCancelled = false, pos = tpToPosition.position });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = x =>
        {
            QuestHandler.instance.UpdateQuest(DataLists.Quests._90, DataLists.QuestPhases.x9);
        }, timer = 1f });
    }
}
