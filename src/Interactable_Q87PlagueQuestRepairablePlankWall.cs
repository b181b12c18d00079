/*
 * Lets the player board up a broken wall during quest 87 phase 11 and keeps the result across
 * loads. Start hides the new planks, then restores either the boarded look with the blocker active
 * (saved state "1") or the broken planks with the blocker off. Interaction checks materials, a
 * hammer and carpentry level. Only after the player confirms does Repair take the items, save the
 * state and move the quest to phase 12.
 */
using UnityEngine;

public class Interactable_Q87PlagueQuestRepairablePlankWall : Interactable
{
    public bool repaired;
    public GameObject blocker;
    public GameObject planks;
    public GameObject brokenPlanks;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;

        planks.SetActive(false);

        if (PositionStatesHandler.instance.GetState(transform.position) == "1")
        {
            planks.SetActive(true);
            repaired = true;
            brokenPlanks.SetActive(false);
            blocker.SetActive(true);
        }
        else
        {
            brokenPlanks.SetActive(true);
            blocker.SetActive(false);
        }
    }

    void OverrideInteract(Interactable i)
    {
        if (repaired)
        {
            UI_NPCChatBubbles.instance.AddChatBubbleNoName("It's boarded, none shall pass! Unless, of course, they carry a massive hammer...", transform, true);
        }
        else
        {
            // Outside phase 11, an unrepaired wall gives no response at all.
            if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 11)
            {
                // All four must hold: 2 of _492, 10 of _322, a hammer-category item in the
                // inventory or equipped, and carpentry level 15 or more. The items are only
                // checked here and are taken later in Repair.
                if (UI_Inventory.instance.HasItem(DataLists.Items._492, 2) && UI_Inventory.instance.HasItem(DataLists.Items._322, 10) && ItemHandler.instance.HasItemCategoryInventoryOrEquipped(ItemHandler.ItemCategory.hammer) && Player.instance.levels.GetSkill(SkillsHandler.SkillType.carpentry).GetLevel() >= 15)
                {
                    UI_Notifications.instance.ShowTwoButtonsConfirmation("Use 2 planks and 10 nails to board the door?", "Yes", "No", Repair);
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName("Level 15 crafting, a hammer, 10 nails and 2 regular planks are required to repair the boards.", transform, true);
                }
            }
        }
    }

    void Repair(object[] vars)
    {
        repaired = true;
        UI_NPCChatBubbles.instance.AddChatBubble("You seal the entrance to the house.", transform, true);
        PositionStatesHandler.instance.SetState(transform.position, "1");
        planks.SetActive(true);
        brokenPlanks.SetActive(false);
        blocker.SetActive(true);
        AudioHandler.instance.Play2DSound(886);

        UI_Inventory.instance.RemoveItem(DataLists.Items._492, 2);
        UI_Inventory.instance.RemoveItem(DataLists.Items._322, 10);
        // Refreshes the ray caster grid after the blocker is enabled, so the grid reflects the
        // change.
        FenreTo.RayCasterGrid.instance.ForceUpdateMap();

        QuestHandler.instance.UpdateQuest(DataLists.Quests._87, 12);
    }
}
