/*
 * Drives a river boat for quest 90, first repaired in phase 2 and later used to ferry the player.
 * Start shows newBoat or oldBoat from the saved state for this position, which RepairBoat sets to
 * "1". Plain interaction picks a response by phase, while item use only reaches the repair checks.
 * Both open the same confirmation, whose callback ScreenFade queues a fade, the repair, a fade
 * back and a conversation with NPC _892. Travel is queued as player commands between a fade to
 * black and a fade back.
 */
using UnityEngine;

public class Interactable_Q90Boat : Interactable
{
    [SerializeField] public GameObject oldBoat;
    public GameObject newBoat;
    public Transform tpToPosition_Island;
    public Transform tpToPosition_HW;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideInteractItem;

        if (PositionStatesHandler.instance.GetState(transform.position) == "1")
        {
            newBoat.SetActive(true);
            oldBoat.SetActive(false);
        }
        else
        {
            oldBoat.SetActive(true);
            newBoat.SetActive(false);
        }
    }

    void OverrideInteract(Interactable i)
    {

        // Phases are tested in order: 1 or less describes the boat, 2 checks repair requirements,
        // and 3 or 4 ask for a sailor. Phase 5 matches no branch and does nothing. Phase 6 and
        // above sail out, except 999, which returns.
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._90) <= 1)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You gaze upon a sad looking river boat, well past its prime.", oldBoat.transform, true);
        }
        else if (QuestHandler.instance.getQuestPhase(DataLists.Quests._90) == 2)
        {
            // Skill is checked before materials, so an under-levelled player sees the skill
            // message even when holding every item. The material check needs 2 of _492, 1 of _485
            // and a hammer-category item in the inventory or equipped.
            if (Player.instance.levels.GetSkill(SkillsHandler.SkillType.carpentry).GetLevel() >= 15)
            {
                if (UI_Inventory.instance.HasItem(DataLists.Items._492, 2) && UI_Inventory.instance.HasItem(DataLists.Items._485, 1) && ItemHandler.instance.HasItemCategoryInventoryOrEquipped(ItemHandler.ItemCategory.hammer))
                {
                    UI_Notifications.instance.ShowTwoButtonsConfirmation("You are ready to repair Baynes' river barge - proceed?", "Yes", "No", ScreenFade);
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("I'll need 2 planks, a hammer and some rope to keep this thing from falling apart...", Player.instance.transform, true);
                }
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("Hmm, this poor thing will require more skill than I currently possess...\n(level 15 crafting required)", Player.instance.transform, true);
            }
        }
        else if (QuestHandler.instance.getQuestPhase(DataLists.Quests._90) == 3 || QuestHandler.instance.getQuestPhase(DataLists.Quests._90) == 4)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("I'll need to recruit a sailor to navigate the waterways...", Player.instance.transform, true);
        }
        // Boat to island
        else if (QuestHandler.instance.getQuestPhase(DataLists.Quests._90) >= 6 && QuestHandler.instance.getQuestPhase(DataLists.Quests._90) != 999)
        {
            // The != 999 test keeps phase 999 out of this branch, since 999 is also at least 6.
            // Phase 6 starts cinematic 142 through StartBoatRide instead of teleporting, and later
            // phases teleport straight to tpToPosition_Island.
            AudioHandler.instance.Play2DSound(928);
            // Only this first command sets overrideQueue. The others follow it, so the move
            // happens while the screen is black.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
            if (QuestHandler.instance.getQuestPhase(DataLists.Quests._90) == 6)
            {
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = StartBoatRide });
            }
            else
            {
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport { canBeCancelled = false, pos = tpToPosition_Island.position });
            }
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
        }
        //back to haywindwindworks
        else if(QuestHandler.instance.getQuestPhase(DataLists.Quests._90) == 999)
        {
            AudioHandler.instance.Play2DSound(927);
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport { canBeCancelled = false, pos = tpToPosition_HW.position });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
        }
    }

    void StartBoatRide()
    {
        CinematicMaster3000.instance.StartCinematic(142);
    }

    /// <summary>
    /// The item id is never read, so using any item in phase 2 leads to the same checks and
    /// confirmation as plain interaction.
    /// </summary>
    void OverrideInteractItem(Interactable i, int itemId)
    {
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._90) == 2)
        {
            if (Player.instance.levels.GetSkill(SkillsHandler.SkillType.carpentry).GetLevel() >= 15)
            {
                if (UI_Inventory.instance.HasItem(DataLists.Items._492, 2) && UI_Inventory.instance.HasItem(DataLists.Items._485, 1) && ItemHandler.instance.HasItemCategoryInventoryOrEquipped(ItemHandler.ItemCategory.hammer))
                {
                    UI_Notifications.instance.ShowTwoButtonsConfirmation("You are ready to repair Baynes' river barge - proceed?", "Yes", "No", ScreenFade);
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("I'll need 2 planks, a hammer and a rope to keep this thing from falling apart.", Player.instance.transform, true);
                }
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("Hmm, this poor thing will require more skill than I currently possess...\n(level 15 crafting required)", Player.instance.transform, true);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing interesting happens.", oldBoat.transform, true);
        }
    }

    /// <summary>
    /// Confirmation callback; its argument is ignored. The repair runs as a queued call with a 1 s
    /// timer after the fade, so the boats swap out of sight. The NPC conversation starts only after
    /// the fade back.
    /// </summary>
    void ScreenFade(object[] vars)
    {
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = RepairBoat, timer = 1f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = InteractWithNpc});
    }

    void InteractWithNpc()
    {
        NPCHandler.instance.InteractWithNpc(DataLists.Npcs._892);
    }

    /// <summary>
    /// Takes 2 of _492 and 1 of _485, then sets Q90BoatFixed to 1 and the position state to "1" so
    /// Start shows the repaired boat on later loads. The inventory was checked only when the prompt
    /// opened, not again here.
    /// </summary>
    void RepairBoat()
    {
        UI_Inventory.instance.RemoveItem(DataLists.Items._492, 2);
        UI_Inventory.instance.RemoveItem(DataLists.Items._485, 1);
        oldBoat.SetActive(false);
        newBoat.SetActive(true);
        Variables.instance.SetVarInt("Q90BoatFixed", 1);
        PositionStatesHandler.instance.SetState(transform.position, "1");
    }
}
