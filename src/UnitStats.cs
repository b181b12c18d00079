/*
 * Stores a unit's stats in a dictionary keyed by stat type. SetStat is the single write path and
 * applies side effects when a unit is attached. It clamps current health or mana into the new
 * range and refreshes the bars. It pushes movement speed to the pathfinder. For player units it
 * also updates the stats, equipment and HUD panels. AddStat and the item add and remove helpers
 * all route through SetStat.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UnitStats
{
    public Unit unit;

    public float GetStatValue(StatsHandler.StatType statType)
    {
        // A missing stat reads as 0, unlike GetStat, which logs an error and returns null.
        if (stats.ContainsKey(statType))
        {
            return stats[statType].value;
        }
        else
        {
            return 0;
        }
    }
    public string GetStatValueString(StatsHandler.StatType statType)
    {
        if (stats.ContainsKey(statType))
        {
            return stats[statType].GetValueString();
        }
        else
        {
            return "0";
        }
    }

    public StatsHandler.Stat GetStat(StatsHandler.StatType statType)
    {
        if (stats.ContainsKey(statType))
        {
            return stats[statType];
        }
        else
        {
            Debug.LogError("STat "+ statType.ToString() + " not found");
            return null;
        }
    }
    public void SetStat(StatsHandler.StatType statType, float value)
    {
        if (stats.ContainsKey(statType))
        {
            stats[statType].value = value;
        }
        else
        {
            // The first write to a stat type creates its entry, so later reads find it.
            stats.Add(statType, new StatsHandler.Stat { type = statType, value = value });
        }
        if (unit != null)
        {
            if (statType == StatsHandler.StatType.health)
            {
                // Current health is kept between 1 and the new maximum. With current 30 and a new
                // maximum of 25 it drops to 25, and a current of 0 is raised to 1.
                unit.currentHealth = Mathf.Clamp(unit.currentHealth, 1, GetStatValue(StatsHandler.StatType.health));
                UI_Healthbars.instance.UpdateUnitHealth(unit);
            }
            if (statType == StatsHandler.StatType.mana)
            {
                unit.currentMana = Mathf.Clamp(unit.currentMana, 1, GetStatValue(StatsHandler.StatType.mana));
                UI_Healthbars.instance.UpdateUnitMana(unit);
            }
            if (statType == StatsHandler.StatType.movementSpeed)
            {
                // Clamping happens after the value is stored. Setting 150 leaves 150 in the
                // dictionary, but the pathfinder and the UI receive 100.
                value = Mathf.Clamp(value, 0f, 100);
                unit.pfinder.runSpeed = value;
                // Only a unit already moving gets its animation and speed refreshed toward its
                // current target.
                if (unit.pfinder.IsMovingTowardsTarget())
                {
                    unit.pfinder.SetUnitMoveAnimationAndSpeed(unit.pfinder.targetPos);
                }
            }
            if (unit.unitPlayer != null)
            {
                UI_Stats.instance.UpdateStat(statType, value);
                UI_BottomRightTabs_Equipment.instance.UpdateStat(statType, value);
                if(statType == StatsHandler.StatType.health)
                {
                    UI_HUD.instance.UpdateHealth();
                }
            }
        }
    }

    public void AddStat(StatsHandler.StatType statType, float value)
    {
        AddStat(statType, value, false);
    }
    public void AddStat(StatsHandler.StatType statType, float value, bool announce)
    {
        if (announce)
        {
            // This branch reads unit directly, so announce needs a non-null unit. For non-players
            // it also needs unitNpc. Negative values already carry their minus sign from ToString,
            // so only positive ones get a "+".
            if (unit.IsPlayer())
            {
                if (value > 0)
                {
                    UI_Chatbox.instance.AddChatMessage("<color=green>+" + value.ToString() + " " + StatsHandler.instance.GetStatName(statType) + "</color>", UI_Chatbox.MessageType.combat);
                }
                else
                {
                    UI_Chatbox.instance.AddChatMessage(value.ToString() + " " + StatsHandler.instance.GetStatName(statType), UI_Chatbox.MessageType.combat);
                }
            }
            else
            {
                if (value > 0)
                {
                    UI_Chatbox.instance.AddChatMessage("<color=orange>"+ unit.unitNpc.npcName + "</color>: +" + value.ToString() + " " + StatsHandler.instance.GetStatName(statType), UI_Chatbox.MessageType.combat);
                }
                else
                {
                    UI_Chatbox.instance.AddChatMessage("<color=orange>" + unit.unitNpc.npcName + "</color>: " + value.ToString() + " " + StatsHandler.instance.GetStatName(statType), UI_Chatbox.MessageType.combat);
                }
            }
        }
        SetStat(statType, GetStatValue(statType) + value);
    }

    public void AddItemStats(List<StatsHandler.Stat> itemstats)
    {
        foreach (StatsHandler.Stat s in itemstats)
        {
            // Current health changes before the maximum does. The later clamp in SetStat then
            // keeps it within the new maximum.
            if(s.type == StatsHandler.StatType.health)
            {
                unit.currentHealth += s.value;
            }
            AddStat(s.type, s.value);
        }
    }
    public void RemoveItemStats(List<StatsHandler.Stat> itemstats)
    {
        foreach (StatsHandler.Stat s in itemstats)
        {
            if (s.type == StatsHandler.StatType.health)
            {
                // The order matters on removal. With 60 of 60 health and a +10 item, current drops
                // to 50 and the maximum then becomes 50. A current pushed below 1 is raised back
                // to 1 by the clamp.
                unit.currentHealth -= s.value;
            }
            AddStat(s.type, -s.value);
        }
    }

    public Dictionary<StatsHandler.StatType, StatsHandler.Stat> stats = new Dictionary<StatsHandler.StatType, StatsHandler.Stat>();
}
