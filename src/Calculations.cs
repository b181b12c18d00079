/*
 * Static formulas for damage and accuracy; instance is set in Awake.
 */
using UnityEngine;

public class Calculations : MonoBehaviour
{
    // The handler to get other code methods from
    public static Calculations instance;

    // Runs when the game is started
    void Awake()
    {
        Calculations.instance = this;
    }

    void Start()
    {

    }

    /// <summary>
    /// One plus half the level, truncated. Level 5 gives 1 + (int)2.5 = 3, and level 0 gives 1.
    /// </summary>
    public static int DamageFromLevel(int level)
    {
        return 1 + (int)(level * 0.5f);
    }

    void Update()
    {
    }

    /// <summary>
    /// The unit's accuracy stat for the damage type plus the skill level, clamped to at least 1. A
    /// skill of none, or any damage type other than magic, melee or ranged, leaves 0 and so returns
    /// 1.
    /// </summary>
    internal static float GetAccuracy(DamageHandler.DamageType damageType, SkillsHandler.SkillType skill, Unit unit)
    {
        float accuracy = 0;
        if (skill != SkillsHandler.SkillType.none)
        {
            if (damageType == DamageHandler.DamageType.magic)
            {
                accuracy = unit.stats.GetStatValue(StatsHandler.StatType.accuracyMagical) + (int)(unit.levels.GetSkill(skill).GetLevel() * 1);
            }
            else if (damageType == DamageHandler.DamageType.melee)
            {
                accuracy = unit.stats.GetStatValue(StatsHandler.StatType.accuracyPhysical) + (int)(unit.levels.GetSkill(skill).GetLevel() * 1);
            }
            else if (damageType == DamageHandler.DamageType.ranged)
            {
                accuracy = unit.stats.GetStatValue(StatsHandler.StatType.accuracyRanged) + (int)(unit.levels.GetSkill(skill).GetLevel() * 1);
            }
        }
        accuracy = Mathf.Clamp(accuracy, 1, int.MaxValue);
        return accuracy;
    }



    /// <summary>
    /// Null gives 0. Otherwise the result is 2 plus 80 per 100 levels required, truncated, so
    /// levelRequired 50 gives 2 + 40 = 42.
    /// </summary>
    internal static int DamageFromSpellLevel(AbilityHandler.Ability currentAbility)
    {
        if (currentAbility == null) return 0;
        return (int)(2 + ((float)currentAbility.levelRequired / 100f) * 80f);
    }
}
