/*
 * Handles quest 87 around an infected house. Every three seconds after a five-second delay, a
 * player inside the house bounds without both items 901 and 902 equipped takes true damage and a
 * buff effect. Using ability 140 with item 909 as the current consumable tries to take an air
 * sample, which swaps it for item 904 and moves the quest from phase 6 to 7, but only inside the
 * house. The ability event is subscribed in Start and unsubscribed in OnDestroy.
 */
using UnityEngine;

public class Q87PlagueQuestHandler : MonoBehaviour
{
    public Transform infectedHouseBounds;

    private void Start()
    {
        InvokeRepeating("Tick3000", 5, 3);
        Player.instance.attacks.OnUseAbility += OnUseAbility;
    }

    private void OnDestroy()
    {
        Player.instance.attacks.OnUseAbility -= OnUseAbility;
    }

    public void OnUseAbility(int id)
    {
        if (id == 140)
        {
            if (UI_Inventory.instance.currentConsumableItem.itemId == DataLists.Items._909)
            {
                TryGetAirSample();
            }
        }
    }

    void Tick3000()
    {
        if (Utils.ColliderContainsPoint(infectedHouseBounds.transform))
        {
            // Damage applies unless both items are equipped; wearing just one still triggers it.
            if (!Player.instance.equipment.HasItemEquipped(DataLists.Items._901) ||
                !Player.instance.equipment.HasItemEquipped(DataLists.Items._902))
            {
                UI_NPCChatBubbles.instance.AddChatBubbleNoName($"You're overwhelmed by plague spores!", Player.instance.transform);

                // 5% true damage
                DamageHandler.DamageType type = DamageHandler.DamageType.trueDamage;
                // Five percent of the health stat, truncated and at least 1: 150 health gives 7,
                // and 10 gives 1 instead of 0.
                DamageHandler.Damage dmg = new DamageHandler.Damage()
                {
                    damage = (int)Mathf.Max(1, (Player.instance.stats.GetStat(StatsHandler.StatType.health).value * 0.05f)),
                    damageType = type,
                    damageEffects = new System.Collections.Generic.List<DamageHandler.DamageEffect>()
                    {new DamageHandler.DamageEffect()
                    {
                        effectType = DamageHandler.DamageEffectType.buff, id = 15, time = 3, amount = (int)Mathf.Max(1, (Player.instance.stats.GetStat(StatsHandler.StatType.health).value * 0.05f))
                    }
                    }
                };

                Player.instance.TakeDamage(dmg);
                AudioHandler.instance.Play2DSound(891);
            }
        }
    }

    public void TryGetAirSample()
    {
        // Outside phase 6 nothing happens and no message is shown.
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 6)
        {
            if (Utils.ColliderContainsPoint(infectedHouseBounds.transform))
            {
                UI_Inventory.instance.RemoveItem(DataLists.Items._909);
                UI_Inventory.instance.AddItem(DataLists.Items._904);
                AudioHandler.instance.Play2DSound(890);

                UI_NPCChatBubbles.instance.AddChatBubbleNoName($"You wave the empty jar in the air. It makes you feel a bit stupid, but you think you have the sample.", Player.instance.transform, true);
                QuestHandler.instance.UpdateQuest(DataLists.Quests._87, 7);
            } else
            {
                UI_NPCChatBubbles.instance.AddChatBubbleNoName($"Taking an air sample outside of the plagued house would be rather pointless.", Player.instance.transform, true);
            }
        }
    }

    private void Update()
    {

    }

}
