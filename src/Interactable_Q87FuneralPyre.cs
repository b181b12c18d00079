/*
 * Handles funeral pyres for quest 87, covering sample collection in phase 3 and lighting in phase
 * 4. Plain interaction and item use each check first whether both _901 and _902 are equipped; if
 * either is missing, TakeDmg hurts the player before the handler continues. Lighting saves state
 * "1", shows the fire, disables the interactable and increments the shared Q87PyreCount. The
 * lighting that brings that count to 3 or more moves the quest to phase 5.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_Q87FuneralPyre : Interactable
{
    public GameObject fire;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideInteractItem;

        // Hidden first so that only the saved state lights it. Lit also disables the interactable,
        // so a restored pyre can't be lit or counted again.
        fire.SetActive(false);

        if (PositionStatesHandler.instance.GetState(transform.position) == "1")
        {
            Lit();
        }
    }

    void Lit()
    {
        fire.SetActive(true);
        DisableInteractable();
    }

    void OverrideInteractItem(Interactable i, int itemId)
    {
        if (itemId == DataLists.Items._910)
        {
            // Sample jar
            if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 3)
            {
                // A missing protective item only costs health here; the sample is still collected
                // below. The corpse pile's handler instead withholds the sample.
                if (!Player.instance.equipment.HasItemEquipped(DataLists.Items._901) || !Player.instance.equipment.HasItemEquipped(DataLists.Items._902))
                {
                    TakeDmg();
                }
                // Collect sample
                UI_NPCChatBubbles.instance.AddChatBubble("You crack open one of the corpses' jaw and yellowy pus pours out into your sample jar...", transform, true);
                QuestHandler.instance.UpdateQuest(DataLists.Quests._87, 4);
                AudioHandler.instance.Play2DSound(888);
                UI_Inventory.instance.RemoveItem(DataLists.Items._910);
                UI_Inventory.instance.AddItem(DataLists.Items._908);
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("I shouldn't touch this right now.", transform, true);
            }
        }
        else if (ItemHandler.instance.ItemHasCategory(itemId, ItemHandler.ItemCategory.torch))
        {
            if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 4)
            {
                if (!Player.instance.equipment.HasItemEquipped(DataLists.Items._901) || !Player.instance.equipment.HasItemEquipped(DataLists.Items._902))
                {
                    TakeDmg();
                }
                // Light pyre
                PositionStatesHandler.instance.SetState(transform.position, "1");
                UI_NPCChatBubbles.instance.AddChatBubble("You light the funeral pyre.", transform, true);
                Lit();
                AudioHandler.instance.Play2DSound(889);

                // The count is shared by every pyre through Variables. For example, with two pyres
                // already lit, this one makes it 3 and advances the quest.
                Variables.instance.IncreaseVarInt("Q87PyreCount");

                if (Variables.instance.GetVarIntValue("Q87PyreCount") >= 3)
                {
                    QuestHandler.instance.UpdateQuest(DataLists.Quests._87, 5);
                }
            }
            else
            {
                // Can't light it right now!
                UI_NPCChatBubbles.instance.AddChatBubble("This isn't prudent right now.", transform, true);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing interesting happens.", transform, true);
        }
    }

    void OverrideInteract(Interactable i)
    {
        // Damage comes before the phase check, so an unprotected player is hurt on every plain
        // interaction, whether or not the pyre then lights.
        if (!Player.instance.equipment.HasItemEquipped(DataLists.Items._901) || !Player.instance.equipment.HasItemEquipped(DataLists.Items._902))
        {
            TakeDmg();
        }

        // Plain interaction needs a torch-category item equipped, while the item path accepts a
        // torch used directly.
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 4 && Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.torch))
        {
            // Light pyre
            PositionStatesHandler.instance.SetState(transform.position, "1");
            UI_NPCChatBubbles.instance.AddChatBubble("You light the funeral pyre.", transform, true);
            Lit();
            AudioHandler.instance.Play2DSound(889);

            Variables.instance.IncreaseVarInt("Q87PyreCount");

            if (Variables.instance.GetVarIntValue("Q87PyreCount") >= 3)
            {
                QuestHandler.instance.UpdateQuest(DataLists.Quests._87, 5);
            }
        }
        else
        {
            // Can't light it right now!
            UI_NPCChatBubbles.instance.AddChatBubble("Plague spores hang around the piled corpses.", transform, true);
        }
    }

    /// <summary>
    /// Deals true damage of 10% of current health, truncated, and adds effect id 15 for 6 s with an
    /// amount of 10% of the health stat, at least 1. For example, current health 57 and stat 80
    /// give 5 damage and amount 8. Current health 9 gives 0 damage, but the effect still applies.
    /// </summary>
    void TakeDmg()
    {
        UI_NPCChatBubbles.instance.AddChatBubble("You're overwhelmed by plague spores!", transform, true);

        DamageHandler.Damage d = new DamageHandler.Damage()
        {
            damage = (int)(Player.instance.currentHealth * 0.1f),
            damageType = DamageHandler.DamageType.trueDamage
        };
        d.damageEffects = new List<DamageHandler.DamageEffect>()
        {
            new DamageHandler.DamageEffect
            {
                effectType = DamageHandler.DamageEffectType.buff,
                id = 15, time = 6f,
                amount =  (int)Mathf.Max(1f, (Player.instance.stats.GetStat(StatsHandler.StatType.health).value * 0.1f))
            }
        };
        Player.instance.TakeDamage(d);
        AudioHandler.instance.Play2DSound(891);
    }
}
