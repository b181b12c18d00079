/*
 * Lets a player with the required fishing level and a fishing rod catch item _9109 and earn
 * fishing XP each time they interact and the inventory has room. CanInteract gates the interaction
 * and equips a rod from the inventory when none is worn. OverrideInteract, registered on
 * OnInteract in Start, adds the catch and the XP.
 */
using UnityEngine;

public class Interactable_IceFishing : Interactable
{
    /// <summary>
    /// Required fishing level, also passed to GetHarvestingXp as the level to base the XP on.
    /// </summary>
    public int level = 45;

    public override void Start()
    {
        base.Start();
        UI_Minimap.instance.AddMapIcon(transform, UI_Minimap.MapIconType.fish, objectName);

        OnInteract += OverrideInteract;
    }

    public override bool CanInteract()
    {
        if (Player.instance.levels.GetSkill(SkillsHandler.SkillType.fishing).GetLevel() < level)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You need level " + level.ToString() + " in fishing to do that.", transform);
            return false;
        }

        // With no rod equipped, the first inventory slot whose item is in the fishingrod category
        // is equipped and the interaction is allowed at once, returning before base.CanInteract.
        if (!Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.fishingrod))
        {
            foreach (UI_Inventory.ItemSlot itemSlot in UI_Inventory.instance.itemSlots)
            {
                if (itemSlot.GetItem().itemCategory.Contains(ItemHandler.ItemCategory.fishingrod))
                {
                    Player.instance.equipment.EquipItem(itemSlot.itemId);
                    return true;
                }
            }

            UI_NPCChatBubbles.instance.AddChatBubble("You need a fishing rod to do that.", transform);
            return false;
        }

        return base.CanInteract();
    }

    void OverrideInteract(Interactable i)
    {
        if(UI_Inventory.instance.CanAddItem(DataLists.Items._9109))
        {
            UI_Inventory.instance.AddItem(DataLists.Items._9109, 1, true, true);

            // xp
            float baseXp = HarvestablesHandler.instance.GetHarvestingXp(SkillsHandler.SkillType.fishing, level);

            // Every matching buff multiplies the XP, so several compound: buffs of 1.5 and 2 turn
            // 10 XP into 30.
            foreach (UnitBuffs.Buff b in Player.instance.buffs.buffs)
            {
                if (b.typeId == 67 && b.skill == SkillsHandler.SkillType.fishing)
                {
                    baseXp = b.amount * baseXp;
                }
            }

            Player.instance.levels.AddXp(SkillsHandler.SkillType.fishing, baseXp);
        } 
        else
        {
            // When the inventory cannot take the catch, the player's interaction is cancelled, and
            // no item or XP is given.
            UI_NPCChatBubbles.instance.AddChatBubble("Inventory full!", transform);
            Player.instance.interact.CancelInteract();
        }
    }
}
