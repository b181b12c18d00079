/*
 * Works out how much damage a unit takes from a hit, and delivers area and delayed ground damage.
 * CalculateDamageTaken takes a Damage record and its target. It rolls the attacker's accuracy
 * against the target's resistance, applies stat bonuses and buff-driven reductions or blocks, and
 * runs the dragonfire rules for the player. It then writes the final roll into modifiedDamage and
 * returns the same object. AoeDamage finds the units within a radius and passes the Damage to each
 * one's TakeDamage. AddGroundDamage queues a timed GroundDamage entry, which Update counts down
 * each frame and then turns into an AoeDamage call at the stored position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = System.Diagnostics.Debug;
using Random = UnityEngine.Random;

public class DamageHandler : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the DamageHandler that awoke most recently is the one other code reaches
    /// through it.
    /// </summary>
    public static DamageHandler instance;

    /// <summary>
    /// Maps a damage type to its display label. Melee shares physical's value and so also yields
    /// "Physical", and a value outside the four listed cases yields an empty string.
    /// </summary>
    public static string GetDamageTypeName(DamageHandler.DamageType t) {
        if (t == DamageType.magic) return "Magical";
        if (t == DamageType.physical) return "Physical";
        if (t == DamageType.ranged) return "Ranged";
        if (t == DamageType.trueDamage) return "True damage";

        return "";
    }
    
    private void Awake() {
        instance = this;
    }

    [Serializable]
    public class Damage {
        public float damage;
        /// <summary>
        /// A working value during CalculateDamageTaken. On return it holds the final damage roll,
        /// not the base damage.
        /// </summary>
        public float modifiedDamage;
        /// <summary>
        /// Zero makes CalculateDamageTaken derive accuracy from the attacker unit. A nonzero value
        /// is used as the attacker's maximum roll as it stands.
        /// </summary>
        public float attackerAccuracy;
        public bool critical;
        public DamageType damageType;
        public SkillsHandler.SkillType skillUsed = SkillsHandler.SkillType.none;
        public DamageFlags damageFlags;
        /// <summary>
        /// When non-empty, elements 0 and 1 act as lower and upper multipliers of the modified
        /// damage for the final roll. This replaces the default roll and its extra rolls.
        /// </summary>
        public float[] randomizerRange;
        public Unit attackerUnit;
        public AbilityHandler.Ability ability = null;
        public int takeHitAnimation = 0;
        public string customDamageSource;
        public bool cannotReflectDamage = false;
        public List<DamageEffect> damageEffects = new List<DamageEffect>();
    }

    [Serializable]
    public class GroundDamage {
        public Damage dmg;
        public Vector3 pos;
        public float timer;
        public int endGfx;
        public int endSfx;
        /// <summary>
        /// Created by AddGroundDamage when an indicator effect id is given, and destroyed when the
        /// entry fires.
        /// </summary>
        internal GameObject areaIndicator;
    }

    [Serializable]
    public class DamageFlags {
        public bool friendlyFire;
        public bool ignoreResistances;

        public bool aoeDamage;
        /// <summary>
        /// Update passes this to AoeDamage as the radius when a ground damage entry fires.
        /// </summary>
        public float aoeDamageRadius;

        public bool heal;
        /// <summary>
        /// AoeDamage skips units on these teams, players included.
        /// </summary>
        public List<int> teamsToIgnoreInAoe;
        /// <summary>
        /// Matched against npcTypeId in AoeDamage, so it has no effect on players.
        /// </summary>
        public List<int> npcsToIgnoreInAoe;

        /// <summary>
        /// Stops buff 8 from reducing the hit. The accuracy-versus-resistance block roll still
        /// applies.
        /// </summary>
        public bool cannotBeBlocked;

        /// <summary>
        /// Marks a hit for the dragonfire rules in CalculateDamageTaken, which apply only when the
        /// target is the player. It also keeps buff 117 from storing the hit.
        /// </summary>
        public bool dragonFire;
    }

    [Serializable]
    public class DamageEffect {
        public DamageEffectType effectType;
        public float amount;
        public float time;
        public int id;
        public StatsHandler.StatType statType;
        public Unit damageDealerUnit;
        public Vector3 damageDealerPosition;
        public float frequency;
    }

    public enum DamageEffectType {
        knockback,
        buff,
        repairBuilding,
        AddMana,
        PlayGfx,
        Lifesteal,
        shieldDeflect,
        /// <summary>
        /// Has the same value as knockback, so both names compare equal.
        /// </summary>
        Knockback = knockback,
    }

    public enum DamageType {
        physical,
        /// <summary>
        /// Has the same value as physical, so any test for physical also catches melee.
        /// </summary>
        melee = physical,
        ranged,
        magic,
        trueDamage,
    }

    /// <summary>
    /// Mutates and returns the Damage passed in. Order matters: bonuses and reductions adjust
    /// modifiedDamage first, blocks zero it, and the final roll picks a value up to it. The debug,
    /// critical and true-damage overrides then replace that roll in turn, with true damage last.
    /// </summary>
    public Damage CalculateDamageTaken(Damage damage, Unit damageTaker) {
        // A zero base hit returns at once. modifiedDamage and critical keep whatever they held,
        // and no defence experience is given.
        if (damage.damage == 0) return damage;
        damage.modifiedDamage = damage.damage;

        float rollAttacker = 0;
        float rollDefender = 0;

        float maxRollAttacker = damage.attackerAccuracy;

        // True damage matches none of the branches below, so the defender's maximum stays zero and
        // its roll falls between 0 and 2.
        float maxRollDefender = 0;

        if (damage.damageType == DamageType.magic) {
            maxRollDefender = damageTaker.stats.GetStatValue(StatsHandler.StatType.resistanceMagical);
        } else if (damage.damageType == DamageType.physical) {
            maxRollDefender = damageTaker.stats.GetStatValue(StatsHandler.StatType.resistancePhysical);
        } else if (damage.damageType == DamageType.ranged) {
            maxRollDefender = damageTaker.stats.GetStatValue(StatsHandler.StatType.resistanceRanged);
        }

        if (damage.attackerUnit != null) {
            
            if (damage.attackerAccuracy == 0) {
                maxRollAttacker = Calculations.GetAccuracy(damage.damageType, damage.skillUsed, damage.attackerUnit);
            } else {
                maxRollAttacker = damage.attackerAccuracy;
            }

            // Undead specific
            if (damageTaker.unitTags.Contains(1)) {
                damage.modifiedDamage += damage.attackerUnit.stats.GetStatValue(StatsHandler.StatType.DamageVsUndead);
            }

            // Beast specific
            if (damageTaker.unitTags.Contains(6)) {
                damage.modifiedDamage += damage.attackerUnit.stats.GetStatValue(StatsHandler.StatType.DamageVsBeasts);
            }

            // Critter specific
            if (damageTaker.unitTags.Contains(5)) {
                damage.modifiedDamage += damage.attackerUnit.stats.GetStatValue(StatsHandler.StatType.CritterSlaying);
            }

            // Indoors, buff 76 on the attacker doubles its maximum roll. Outdoors, a player
            // attacker instead gains 50 from the trait matching the damage type, so 80 accuracy
            // becomes 130 for magic with trait 266.
            if (MapsHandler.instance.GetMap().indoors) {
                if (damage.attackerUnit.buffs.HasBuff(76)) {
                    maxRollAttacker *= 2;
                }
            } else {
                if (damage.attackerUnit.IsPlayer()) {
                    if (damage.damageType == DamageType.magic) {
                        if (Traits.instance.HasTrait(266)) {
                            maxRollAttacker += 50;
                        }
                    } else if (damage.damageType == DamageType.physical) {
                        if (Traits.instance.HasTrait(265)) {
                            maxRollAttacker += 50;
                        }
                    } else if (damage.damageType == DamageType.ranged) {
                        if (Traits.instance.HasTrait(267)) {
                            maxRollAttacker += 50;
                        }
                    }
                }
            }

            // This hit consumes buff 79, which doubles the damage after the tag bonuses above have
            // been added.
            if (damage.attackerUnit.buffs.HasBuff(79)) {
                damage.attackerUnit.buffs.RemoveBuffs(79);
                damage.modifiedDamage *= 2;
                GFXHandler.instance.PlayEffect(174, damageTaker.transform.position);
                AudioHandler.instance.Play2DSound(949);
            }
        }

        bool blocked = false;

        if (damage.attackerUnit != null) {
            // The chance is 2 plus the critical stat. The int overload of Random.Range excludes
            // 101, giving 0 to 100. A critical stat of 3 gives a chance of 5, so rolls of 96 to
            // 100 crit. Without an attacker, critical keeps whatever the caller set.
            float critChance = 2 + damage.attackerUnit.stats.GetStatValue(StatsHandler.StatType.critical);
            if ((Random.Range(0, 101)) > (100 - critChance)) {
                damage.critical = true;
            } else {
                damage.critical = false;
            }
        }

        // roll attacker
        float baseRollAttacker = 0;
        var maxATK = maxRollAttacker;
        if (maxATK > 0) {
            // A critical hit takes the full maximum as its roll, which makes the defender block
            // further down harder to trigger.
            if (damage.critical) {
                baseRollAttacker = maxATK;
            } else {
                baseRollAttacker = Random.Range(0, maxRollAttacker);
            }
        } else {
            // With a maximum of zero or less, the float range runs from that value up to 2.
            baseRollAttacker = Random.Range(maxRollAttacker, 2);
        }

        // roll defender
        if (maxRollDefender > 0) {
            rollDefender = Random.Range(0, maxRollDefender);
        } else {
            rollDefender = Random.Range(maxRollDefender, 2);
        }

        if (damage.attackerUnit != null) {
            // Warns a player attacker whose maximum roll is under a fifth of the defender's. For
            // example, 10 against 60 gives 0.17.
            if ((damage.attackerUnit.unitPlayer != null) && (maxRollDefender > 0) && ((maxRollAttacker / maxRollDefender) < 0.2f)) {
                UI_Chatbox.instance.AddChatMessage("Your attacks are not very effective...", UI_Chatbox.MessageType.combat);
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("Your attacks are not very effective...", damage.attackerUnit.transform);
            }
        }

        if (CBDebug.instance.showRng) {
            UI_NPCChatBubbles.instance.AddChatBubble("AttackerRoll: " + (baseRollAttacker.ToString("#.#")) + " (max " + (maxRollAttacker) + "), DefRoll: " + (rollDefender.ToString("#.#")) + " (max " + maxRollDefender + ")", damage.attackerUnit.transform);
        }

        // The reductions below stack, and each truncates to a whole number. A 55 magic hit against
        // buffs 60 and 23 becomes 27, then 2.
        if (damageTaker.buffs.HasBuff(60)) {
            damage.modifiedDamage = (int)(damage.modifiedDamage * 0.5f);
        }

        if (damageTaker.buffs.HasBuff(23) && damage.damageType == DamageType.magic) {
            damage.modifiedDamage = (int)(damage.modifiedDamage * 0.1);
            AudioHandler.instance.PlaySound(1025, damageTaker.transform.position);
            GFXHandler.instance.PlayEffect(223, damageTaker.transform.position);
        }

        if (damageTaker.buffs.HasBuff(24) && damage.damageType == DamageType.physical) {
            damage.modifiedDamage = (int)(damage.modifiedDamage * 0.1f);
            AudioHandler.instance.PlaySound(1025, damageTaker.transform.position);
            GFXHandler.instance.PlayEffect(223, damageTaker.transform.position);
        }

        if (damageTaker.buffs.HasBuff(84) && damage.damageType == DamageType.ranged) {
            damage.modifiedDamage = (int)(damage.modifiedDamage * 0.1f);
            AudioHandler.instance.PlaySound(1025, damageTaker.transform.position);
            GFXHandler.instance.PlayEffect(223, damageTaker.transform.position);
        }

        if (damageTaker.buffs.HasBuff(94)) {
            if (damage.damageType == DamageType.ranged || damage.damageType == DamageType.physical) {
                damage.modifiedDamage = (int)(damage.modifiedDamage * 0.1f);
                AudioHandler.instance.PlaySound(1025, damageTaker.transform.position);
                GFXHandler.instance.PlayEffect(223, damageTaker.transform.position);
            }
        }

        if (damageTaker.buffs.HasBuff(95) && damage.damageType == DamageType.magic) {
            damage.modifiedDamage = (int)(damage.modifiedDamage * 0.1f);
            AudioHandler.instance.PlaySound(1025, damageTaker.transform.position);
            GFXHandler.instance.PlayEffect(223, damageTaker.transform.position);
        }

        // Buffs 116, 115 and 99 cancel the hit outright and mark it blocked, so the final roll
        // further down is skipped.
        if (damageTaker.buffs.HasBuff(116) && damage.damageType == DamageType.ranged) {
            damage.modifiedDamage = 0;
            blocked = true;
        }

        if (damageTaker.buffs.HasBuff(115) && damage.damageType == DamageType.physical) {
            damage.modifiedDamage = 0;
            blocked = true;
        }

        if (damageTaker.buffs.HasBuff(99)) {
            damage.modifiedDamage = 0;
            blocked = true;
        }

        // Buff 117 together with item 9300 or 9301 banks half the base damage, not the reduced
        // amount, into a stored counter; a 30 hit adds 15. It then halves the current damage.
        // Dragonfire hits are excluded.
        if (damageTaker.buffs.HasBuff(117)) {
            if (ItemHandler.instance.HasItemInventoryOrEquipped(9300, 1) || ItemHandler.instance.HasItemInventoryOrEquipped(9301, 1)) {
                if ((damage.damageFlags == null) || ((damage.damageFlags != null) && !damage.damageFlags.dragonFire)) {
                    Variables.instance.SetVarInt("DragonFireShieldStoredDamage", Variables.instance.GetVarIntValue("DragonFireShieldStoredDamage") + (int)(damage.damage * 0.5f));
                    UI_HitSplashes.instance.AddSpecialHitsplat(damageTaker.transform, "+" + ((int) (damage.damage * 0.5f)).ToString() + " (" + Variables.instance.GetVarIntValue("DragonFireShieldStoredDamage").ToString() + ")", new Color(0.6f, 0.2f, 1f));
                    damage.modifiedDamage *= 0.5f;
                    blocked = true;
                }
            }
        }

        bool blockBuffActive = false;
        if (damageTaker.buffs.HasBuff(8)) {
            if ((damage.damageFlags == null) || ((damage.damageFlags != null) && !damage.damageFlags.cannotBeBlocked)) {
                blockBuffActive = true;
                if ((damageTaker.unitPlayer == null) || ((damageTaker.unitPlayer != null) && !Traits.instance.HasTrait(28))) {
                    blocked = true;
                    var buffData = damageTaker.buffs.GetBuff(8);
                    // The fraction kept comes from the buff timer. endTimer 1 with totalTime 4
                    // keeps 0.75, so 40 becomes 30.
                    var percentDamageAbsorbed = 1 - (buffData.endTimer / buffData.totalTime);
                    damage.modifiedDamage = (int)(damage.modifiedDamage * percentDamageAbsorbed);

                    if (damageTaker.unitPlayer != null) {
                        // Only for the player: traits 191 and 192 each fire when Utils.Random() is
                        // above 80. One adds buff 32; the other restores a tenth of the health
                        // stat.
                        if (Traits.instance.HasTrait(DataLists.Traits._191) && Utils.Random() > 80) {
                            damageTaker.buffs.AddBuff(32, 4, 2);
                        }

                        if (Traits.instance.HasTrait(DataLists.Traits._192) && Utils.Random() > 80) {
                            damageTaker.AddHealth((int) (damageTaker.stats.GetStat(StatsHandler.StatType.health).value * 0.1f));
                        }
                    }
                }
            }
        }

        // check blocked
        if (!blockBuffActive && !Traits.instance.HasTrait(28) && (rollDefender > baseRollAttacker)) {
            // Reached when buff 8 did not apply, trait 28 is absent and the defender roll beat the
            // attacker roll. Trait 28 is read from the player's traits whatever the target is.
            blocked = true;
            damage.modifiedDamage = 0;
        }

        // dragonfire
        if ((damage.damageFlags != null) && damage.damageFlags.dragonFire && damageTaker.IsPlayer()) {
            // Dragonfire against the player undoes any earlier block. The amount is then replaced
            // according to buff 117 and whether items 9302 and 9304 are both worn.
            blocked = false;

            bool hasDragoneyeShield = false;
            if (Player.instance.equipment.HasItemEquipped(9302) && Player.instance.equipment.HasItemEquipped(9304)) {
                hasDragoneyeShield = true;
            }
            
            if (!damageTaker.buffs.HasBuff(117) && hasDragoneyeShield) {
                // Ability 355 takes the whole health stat, and other dragonfire takes 30% of
                // current health. Either value is only an upper bound, since the roll further down
                // picks a value between 1 and it.
                if (damage.ability.abilityId == 355) {
                    damage.modifiedDamage = damageTaker.stats.GetStatValue(StatsHandler.StatType.health) * 1f;
                } else {
                    damage.modifiedDamage = damageTaker.currentHealth * 0.3f;
                }

                GFXHandler.instance.PlayFollowingEffect(282);
                UI_Chatbox.instance.AddChatMessage("<color=red>Your armor blocks some of the dragonfire, but you are still scorched by the flames!</color>", UI_Chatbox.MessageType.gameplay);
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("<color=red>You are burned by dragonfire!</color>", damageTaker.transform);
            } else if (damageTaker.buffs.HasBuff(117) && !hasDragoneyeShield) {
                if (damage.ability.abilityId == 355) {
                    damage.modifiedDamage = damageTaker.stats.GetStatValue(StatsHandler.StatType.health) * 1f;
                } else {
                    damage.modifiedDamage = damageTaker.currentHealth * 0.3f;
                }

                GFXHandler.instance.PlayFollowingEffect(282);
                UI_Chatbox.instance.AddChatMessage("<color=red>Your spell blocks some of the dragonfire, but you are still scorched by the flames!</color>", UI_Chatbox.MessageType.gameplay);
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("<color=red>You are burned by dragonfire!</color>", damageTaker.transform);
            } else if (!damageTaker.buffs.HasBuff(117) && !hasDragoneyeShield) {
                // With neither protection, the amount is 2 times the health stat for ability 355
                // and 0.4 times otherwise. For example, 100 health gives 40 before the roll.
                if (damage.ability.abilityId == 355) {
                    damage.modifiedDamage = damageTaker.stats.GetStatValue(StatsHandler.StatType.health) * 2f;
                } else {
                    damage.modifiedDamage = damageTaker.stats.GetStatValue(StatsHandler.StatType.health) * 0.4f;
                }

                GFXHandler.instance.PlayFollowingEffect(282);
                UI_Chatbox.instance.AddChatMessage("<color=red>Without adequate protection, you are horribly burned by dragonfire!</color>", UI_Chatbox.MessageType.gameplay);
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("<color=red>You are horribly burned by dragonfire!</color>", damageTaker.transform);
            } else {
                // Both protections together negate the hit. At quest 125 phase 999 the shield also
                // gains a charge, capped at 10.
                blocked = true;
                damage.modifiedDamage = 0;

                if (QuestHandler.instance.getQuestPhase(125) == 999) {
                    if (Variables.instance.GetVarIntValue("DragonfireCharges") < 10) {
                        Variables.instance.IncreaseVarInt("DragonfireCharges");
                        UI_NPCChatBubbles.instance.AddChatBubbleNoName("<color=green>Your shield absorbs some of the dragonfire!</color>", damageTaker.transform);
                        UI_Chatbox.instance.AddChatMessage("<color=green>Your shield absorbs some of the dragonfire! The shield now has " + Variables.instance.GetVarIntValue("DragonfireCharges").ToString() + " charges.</color>", UI_Chatbox.MessageType.gameplay);
                    }
                } else {
                    UI_Chatbox.instance.AddChatMessage("<color=green>You successfully resist all of the dragonfire!</color>", UI_Chatbox.MessageType.gameplay);
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName("<color=green>You successfully resist all of the dragonfire!</color>", damageTaker.transform);
                }

                Player.instance.attacks.SetAbilityCooldown(357, 0.5f);
            }
        }

        // A blocked hit skips the roll and leaves rollAttacker at 0. The result is then zero
        // unless one of the overrides below replaces it.
        if (!blocked) {
            if ((damage.randomizerRange != null) && (damage.randomizerRange.Length != 0)) {
                // For example, modifiedDamage 20 with range 0.5 and 1 rolls a float from 10 to 21,
                // which is truncated to a whole number.
                rollAttacker = (int)Random.Range(damage.modifiedDamage * damage.randomizerRange[0], (damage.modifiedDamage * damage.randomizerRange[1]) + 1);
            } else {
                // This is the float overload, so the roll can be fractional, anywhere from 1 to
                // modifiedDamage + 1.
                rollAttacker = UnityEngine.Random.Range(1, damage.modifiedDamage + 1);
                
                // roll multiple times if acc is significantly higher than defender roll
                int extraRolls = 0;
                int diff = 10;
                // Each pass checks a threshold that doubles only when it is met. Attacker max 50
                // against defender max 10 passes at 10, 20 and 40, then fails at 80 and keeps
                // failing, giving 3 extra rolls. The loop caps the count at 10.
                for (int i = 1; i <= 10; i++) {
                    if (maxRollAttacker >= (maxRollDefender + diff)) {
                        extraRolls++;
                        diff *= 2;
                    }
                }
                
                if (CBDebug.instance.showRng) {
                    UI_NPCChatBubbles.instance.AddChatBubble("ExtraRolls: " + extraRolls, damage.attackerUnit.transform);
                }

                // Keeps the best of the base roll and the extra rolls.
                for (int rollI = 0; rollI < extraRolls; rollI++) {
                    float roll = UnityEngine.Random.Range(1, damage.modifiedDamage + 1);
                    if (roll > rollAttacker) {
                        rollAttacker = roll;
                    }
                }
            }
        }

        // A debug switch that forces the full modified damage, even on a blocked hit.
        if (CBDebug.instance.maxHits) {
            rollAttacker = damage.modifiedDamage;
        }

        if (damage.critical) {
            // A critical replaces the roll with 1.5 times modifiedDamage, truncated, so 20 becomes
            // 30. A hit that a block zeroed stays at 0.
            rollAttacker = (int) (damage.modifiedDamage * 1.5f);
        }

        if (damageTaker.unitPlayer != null) {
            if (blocked) {
                // Defence experience comes from the base damage: 0.75 of it when blocked and 0.5
                // otherwise, times the player's default multiplier. A base of 40 gives 30 or 20
                // before the multiplier.
                damageTaker.unitPlayer.levels.AddXp(SkillsHandler.SkillType.defence, (int) (damage.damage * 0.75f * Player.instance.playerLevels.GetDefaultDamageToXpMultiplier(SkillsHandler.SkillType.defence)));
            } else {
                damageTaker.unitPlayer.levels.AddXp(SkillsHandler.SkillType.defence, (int) (damage.damage * 0.5f * Player.instance.playerLevels.GetDefaultDamageToXpMultiplier(SkillsHandler.SkillType.defence)));
            }
        }

        // True damage ignores every step above, blocks included, and the result equals the base
        // damage exactly.
        if (damage.damageType == DamageType.trueDamage) {
            rollAttacker = damage.damage;
        }
        
        // Callers read the outcome from modifiedDamage; the base damage field is left as it was.
        damage.modifiedDamage = rollAttacker;
        return damage;
    }

    /// <summary>
    /// AddGroundDamage fills this list, and Update empties it as timers expire.
    /// </summary>
    public List<GroundDamage> groundDamages = new List<GroundDamage>();

    /// <summary>
    /// Hands the same Damage instance to each qualifying unit strictly inside aoeRadius of pos.
    /// </summary>
    public void AoeDamage(Damage damage, Vector3 pos, float aoeRadius) {
        bool friendlyFire = false;
        if ((damage.damageFlags != null) && damage.damageFlags.friendlyFire) {
            friendlyFire = true;
        }

        // With no attacker there is no team to compare, so every team counts as a target. This
        // also keeps the team check below from reading a null attacker.
        if (damage.attackerUnit == null) {
            friendlyFire = true;
        }

        List<int> teamsToIgnore = new List<int>();
        if (damage.damageFlags != null) {
            if (damage.damageFlags.teamsToIgnoreInAoe != null) {
                teamsToIgnore = damage.damageFlags.teamsToIgnoreInAoe;
            }
        }
        List<int> npcsToIgnore = new List<int>();
        if (damage.damageFlags != null) {
            if (damage.damageFlags.npcsToIgnoreInAoe != null) {
                npcsToIgnore = damage.damageFlags.npcsToIgnoreInAoe;
            }
        }

        foreach (var unit in UnitHandler.instance.GetUnits()) {
            if ((unit != null) && Vector3.Distance(pos, unit.transform.position) < aoeRadius) {
                // Players that pass the team filters are always hit. NPCs must also be able to
                // fight, and those tagged 21 are spared unless friendly fire is on.
                if (friendlyFire || unit.GetTeam() != damage.attackerUnit.GetTeam()) {
                    if (!teamsToIgnore.Contains(unit.GetTeam())) {
                        if (unit.IsPlayer()) {
                            unit.TakeDamage(damage);
                        } else {
                            if (unit.unitNpc.canFight) {
                                if (friendlyFire || !unit.unitTags.Contains(21)) {
                                    if (!npcsToIgnore.Contains(unit.unitNpc.npcTypeId)) {
                                        unit.TakeDamage(damage);
                                    }
                                }
                            }       
                        }
                    }
                }
            }
        }
    }

    private void Update() {
        for (int i = 0; i < groundDamages.Count; i++) {
            var g = groundDamages[i];
            if (g != null) {
                // Counts down in seconds. The entry fires on the first frame its timer reaches
                // zero or below.
                g.timer -= 1 * Time.deltaTime;
                if (g.timer <= 0) {
                    if (g.endGfx != 0) {
                        GFXHandler.instance.PlayEffect(g.endGfx, g.pos);
                    }

                    if (g.endSfx != 0) {
                        AudioHandler.instance.PlaySound(g.endSfx, g.pos);
                    }

                    // Entries made by AddGroundDamage always have non-null damageFlags, because it
                    // creates them when missing.
                    AoeDamage(g.dmg, g.pos, g.dmg.damageFlags.aoeDamageRadius);
                    groundDamages.Remove(g);

                    if (g.areaIndicator != null) {
                        Destroy(g.areaIndicator);
                    }
                }
            }
        }
    }

    public GroundDamage AddGroundDamage(Damage dmg, float radius, Vector3 pos, float time, int endGfx, int endSfx) {
        // Uses indicator effect 45. Pass 0 to the other overload to show no indicator.
        return AddGroundDamage(45, dmg, radius, pos, time, endGfx, endSfx);
    }

    public GroundDamage AddGroundDamage(int areaIndicatorGfxId, Damage dmg, float radius, Vector3 pos, float time, int endGfx, int endSfx) {
        GroundDamage gd = new GroundDamage();
        gd.dmg = dmg;
        gd.pos = pos;
        gd.endGfx = endGfx;
        gd.endSfx = endSfx;
        gd.timer = time;

        if (areaIndicatorGfxId != 0) {
            gd.areaIndicator = GFXHandler.instance.PlayEffect(areaIndicatorGfxId, pos, time);
            // Scales the effect to the diameter on x and z, so radius 2.5 gives 5 by 3 by 5.
            gd.areaIndicator.transform.localScale = new Vector3(radius * 2, 3, radius * 2);
        }
        
        // The flags are created on the caller's Damage object, so the caller sees the change.
        if (gd.dmg.damageFlags == null) {
            gd.dmg.damageFlags = new DamageFlags();
        }

        // A Damage that already has aoeDamage set keeps its own radius, and the radius argument
        // then only sizes the indicator.
        if (!gd.dmg.damageFlags.aoeDamage) {
            gd.dmg.damageFlags.aoeDamage = true;
            gd.dmg.damageFlags.aoeDamageRadius = radius;
        }

        groundDamages.Add(gd);
        return gd;
    }
}
