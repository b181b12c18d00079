/*
 * Defines the stat types and turns them into text: parsing names into types, formatting a stat's
 * value, and giving display names and tooltips. The singleton instance is set in Awake.
 */
using System;
using UnityEngine;


[Serializable]
public class StatsHandler : MonoBehaviour
{
    public static StatsHandler instance;
    public enum StatType { health,accuracyPhysical,accuracyMagical,accuracyRanged,damagePhysical,damageMagical,damageRanged,resistancePhysical,resistanceMagical,resistanceRanged,healing,movementSpeed,mana,manaregen, healthregen, power, critical, DamageVsUndead, DamageVsBeasts, CritterSlaying, none, harvestingSpeedWoodcutting}

    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Case-insensitive match against the enum names; unknown names give none without logging,
    /// unlike the skill lookup.
    /// </summary>
    public static StatType GetStatTypeFromString(string s)
    {
        foreach (StatType t in Enum.GetValues(typeof(StatType)))
        {
            if (t.ToString().ToLower() == s.ToString().ToLower())
            {
                return t;
            }
        }
        return StatType.none;
    }

    [Serializable]
    public class Stat
    {
        public StatType type;
        public float value;
        /// <summary>
        /// Mana regen shows 0.1 plus a fifth of the value with one decimal, so 2 gives 0.5;
        /// movement speed shows one decimal; all other stats round up, so 3.2 gives 4.
        /// </summary>
        internal string GetValueString()
        {
            if(type == StatType.manaregen)
            {
                return (0.1f + (value / 5)).ToString("0.0");
            }else if(type == StatType.movementSpeed)
            {
                return value.ToString("0.0");
            }

            return Mathf.Ceil(value).ToString();
        }
    }

    /// <summary>
    /// Every type except none has a display name; none falls through to its enum name.
    /// </summary>
    public string GetStatName(StatType t)
    {
        if(t == StatType.health) { return "Health"; }
        if (t == StatType.accuracyPhysical) { return "Melee Accuracy"; }
        if (t == StatType.accuracyMagical) { return "Spell Accuracy"; }
        if (t == StatType.accuracyRanged) { return "Ranged Accuracy"; }
        if (t == StatType.resistancePhysical) { return "Melee Protection"; }
        if (t == StatType.resistanceMagical) { return "Spell Resistance"; }
        if (t == StatType.resistanceRanged) { return "Ranged Protection"; }
        if (t == StatType.damagePhysical) { return "Melee Damage"; }
        if (t == StatType.damageMagical) { return "Spell Damage"; }
        if (t == StatType.damageRanged) { return "Ranged Damage"; }
        if (t == StatType.manaregen) { return "Mana Restoration"; }
        if (t == StatType.healthregen) { return "Health Regeneration"; }
        if(t == StatType.healing) { return "Healing"; }
        if (t == StatType.movementSpeed) { return "Movement Speed"; }
        if (t == StatType.mana) { return "Mana"; }
        if (t == StatType.critical) { return "Critical Strike"; }
        if (t == StatType.power) { return "Energy"; }
        if (t == StatType.DamageVsUndead) { return "Undead Slaying"; }
        if (t == StatType.DamageVsBeasts) { return "Beast Slaying"; }
        if (t == StatType.CritterSlaying) { return "Critter Slaying"; }
        if(t == StatType.harvestingSpeedWoodcutting) { return "Woodcutting speed"; }


        return t.ToString();
    }

    /// <summary>
    /// Only CritterSlaying has a tooltip; every other type gets an empty string.
    /// </summary>
    internal string GetStatTooltip(StatType t)
    {
        if (t == StatType.CritterSlaying)
        {
            return "Increases damage against Critters";
        }
        return "";
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
