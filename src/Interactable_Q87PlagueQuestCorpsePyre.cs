/*
 * Handles the corpse pile in quest 87 phase 3, where the player must have both _901 and _902
 * equipped to act unharmed. Without them, both plain interaction and any item use deal the same
 * spore damage as the funeral pyre's TakeDmg, without its sound. With them, plain interaction only
 * hints, and using _910 swaps it for _908 and advances the quest to phase 4. Outside phase 3, both
 * handlers only show a refusal bubble.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_Q87PlagueQuestCorpsePyre : Interactable
{
    public bool repaired;
    public GameObject planks;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideInteractItem;
    }

    void OverrideInteract(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 3)
        {
            // This test is the inverse of the damage checks elsewhere: both items equipped means
            // protected, so this branch only hints.
            if (Player.instance.equipment.HasItemEquipped(DataLists.Items._901) && Player.instance.equipment.HasItemEquipped(DataLists.Items._902))
            {
                // Sample jar required
                UI_NPCChatBubbles.instance.AddChatBubble("I should collect samples of plague pus before doing anything else.", transform, true);
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("You're overwhelmed by plague spores!", transform);
                // Damage is 10% of current health truncated toward zero, so below 10 health it
                // deals 0 while the effect still applies. The effect amount is 10% of the health
                // stat with a floor of 1; for example, stat 35 gives 3.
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
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("I shouldn't touch this right now.", transform, true);
        }
    }

    void OverrideInteractItem(Interactable i, int itemId)
    {
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 3)
        {
            if (Player.instance.equipment.HasItemEquipped(DataLists.Items._901) && Player.instance.equipment.HasItemEquipped(DataLists.Items._902))
            {
                // Only _910 collects a sample. The protection check runs before the item check, so
                // an unprotected player is hurt whatever item is used.
                if (itemId == DataLists.Items._910)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("You crack open one of the corpses' jaw and yellowy pus pours out into your sample jar...", transform);
                    QuestHandler.instance.UpdateQuest(DataLists.Quests._87, 4);
                    UI_Inventory.instance.RemoveItem(DataLists.Items._910);
                    UI_Inventory.instance.AddItem(DataLists.Items._908);
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("I should collect some plague pus for the doctor.", transform);
                }
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("You're overwhelmed by plague spores!", transform);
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
            }
        }
        else
        {
            
            UI_NPCChatBubbles.instance.AddChatBubble("I shouldn't touch this right now.", transform, true);
        }
    }
}
