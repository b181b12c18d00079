/*
 * Keeps the status effects on one unit and applies what they do when they start, while they run
 * and when they end. AddBuff builds a Buff from its BuffsHandler template and merges it into an
 * existing one when the template is not stackable. It then passes it through CanAddBuff's immunity
 * and shield checks, applies its start change in BuffEffects and shows it through UI_Buffs.
 * Tick250 counts down each buff's frequency and end timers, calling FrequencyTick for repeating
 * effects and EndBuff, which undoes BuffEffects, when a timer runs out. While Tick250 walks the
 * list, adds and removes are queued and applied after the walk. A stat change made in BuffEffects
 * is undone only by the matching EndBuff case using the stored amount, so the two must be changed
 * together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the buff state for the Unit passed to the constructor. Every branch below acts on that
/// unit's stats, pathfinder, attacks, animations and transform, so a Unit lacking one of these
/// parts cannot take the type ids that use it.
/// </summary>
public class UnitBuffs {

    /// <summary>Named buff ids for PlayerCommands: BuffIds' ids where it names them; Dizzy is the
    /// drunk buff (its tick makes the player dizzy), Chilled and Cold the Frostburn and Cold weather slows.</summary>
    public static class BuffType
    {
        public const int Dizzy = BuffIds.Drunk, Stealth = BuffIds.Stealth, Frozen = BuffIds.Frozen, Rooted = BuffIds.Root, Chilled = 73, Cold = 75;
    }

    public Unit unit;
    /// <summary>
    /// Active buffs in the order they were added. Several entries of one type come from stackable
    /// templates, which is why the lookups below return the first, the highest or the longest
    /// match. Tick250 replaces this list object each tick, so code outside this class should not
    /// keep a reference to it across ticks.
    /// </summary>
    public List<Buff> buffs = new List<Buff>();
    public List<UI_Buffs.Buff> UIBuffs = new List<UI_Buffs.Buff>();

        /// <summary>
        /// Source of Buff.uniqueId, raised once for every Buff that AddBuff creates, including
        /// buffs CanAddBuff later refuses. Merging into an existing non-stackable buff creates
        /// nothing and uses no id. UI_Buffs entries are removed by this id, not by type.
        /// </summary>
        public int uniqueIdCounter = 0;

    /// <summary>
    /// Buffs requested while duringLoop is true. They cannot join buffs yet, because Tick250 is
    /// walking that list with foreach. Tick250 checks and applies them after its walk.
    /// </summary>
    public List<Buff> buffsToAddAfterLoop = new List<Buff>();
    /// <summary>
    /// Buffs that RemoveBuff or RemoveBuffs asked to end while duringLoop was true. Outside the
    /// loop the same methods fill this queue and flush it at once.
    /// </summary>
    public List<Buff> buffsToRemoveAFterLoop = new List<Buff>();
    /// <summary>
    /// True only between the start and end of Tick250's walk over buffs. AddBuff, RemoveBuff and
    /// RemoveBuffs read it to decide between acting at once and queueing.
    /// </summary>
    public bool duringLoop;

    public UnitBuffs(Unit u) {
        this.unit = u;
    }

    public class Buff {
        
        public int typeId;
        public int uniqueId;
        /// <summary>
        /// Seconds left to run. Tick250 counts down only positive values, so a value of 0 or below,
        /// such as the -1 from AddBuff(id), makes a buff that never ends on its own.
        /// </summary>
        public float endTimer;
        /// <summary>
        /// Strength read by the type's branches. Some types overwrite the caller's value when they
        /// are added (the defence shields, the blessings, cold weather), and EndBuff then undoes
        /// the stored value rather than the one passed in.
        /// </summary>
        public float amount;
        public float frequency;
        /// <summary>
        /// Not set by AddBuff, so it starts at 0 and FrequencyTick fires on the first Tick250 after
        /// the buff enters the list. After each firing it is reset to frequency; with a frequency
        /// of 0 it fires on every tick.
        /// </summary>
        public float frequencyTimer;
        /// <summary>
        /// Copied from the template's saved flag in AddBuff.
        /// </summary>
        public bool saved;
        /// <summary>
        /// AddBuff never sets this, so callers assign it on the returned Buff. Damage built in
        /// FrequencyTick and in EndBuff's case 96 names it as the attacker, and it stays null if
        /// never assigned.
        /// </summary>
        public Unit damageDealerUnit;
        /// <summary>
        /// Duration as first given. Spell Power and Accuracy Boost use it as the lifetime of their
        /// following effect, while endTimer is the part that counts down.
        /// </summary>
        public float totalTime;
        public bool drawAtBottom;
        /// <summary>
        /// Set from AddBuff's last argument. Types 3 and 41 pass it straight to TakeDamage on each
        /// frequency tick, so those types need a packet.
        /// </summary>
        internal DamageHandler.Damage damagePacket;
        /// <summary>
        /// Effect object tied to the buff's life. EndBuff destroys it first, which ends the
        /// 9999-second hood, mask and shadowblade effects.
        /// </summary>
        public GameObject removeOnDestroy;
        public SkillsHandler.SkillType skill;
        
        /// <summary>
        /// AddBuff overwrites this list with its own argument, which is null unless given.
        /// GetVariableValue therefore checks for null.
        /// </summary>
        public List<BuffVariable> buffVariables = new List<BuffVariable>();

        /// <summary>
        /// Linear search that returns the first variable with a matching id. When the list is null
        /// or has no match it returns 0, so callers read 0 as "not given". For example, Stun falls
        /// back to Stun_01 when StartAnimation is missing.
        /// </summary>
        public int GetVariableValue(string id) {
            if (buffVariables != null) {
                foreach (BuffVariable bv in buffVariables) {
                    if (bv.id == id) {
                        return bv.value;
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Named integer options carried by a buff. The drunk and hangover ticks set StartAnimation,
    /// EndAnimation and GFX, which the Stun branches in BuffEffects and FrequencyTick read back.
    /// </summary>
    public class BuffVariable {
            public string id;
            public int value;
        }

    /// <summary>
    /// Advances every buff by timeStep seconds in four steps. It fires frequency effects, ends
    /// buffs whose timer runs out, applies adds queued during the walk and then ends queued
    /// removals. Effects that add or remove buffs mid-walk are therefore seen only at the end of
    /// the same call.
    /// </summary>
    public void Tick250(float timeStep) {

            // While dialogue is active the whole tick is skipped, so timers freeze and no
            // repeating damage or healing happens. No time is made up afterwards.
            if (DialogueHandler.instance.dialogueActive) {
                return;
            }
        
            // Buffs still running are copied into a new list instead of being removed from buffs,
            // because the foreach below may not change the list it walks.
            List<Buff> newBuffs = new List<Buff>();
            duringLoop = true;
            foreach (Buff b in buffs) {

                // The frequency check runs before the end timer, so a buff's final tick still
                // fires its repeating effect before EndBuff runs.
                b.frequencyTimer -=1 * timeStep;
                if (b.frequencyTimer <= 0) {
                    b.frequencyTimer = b.frequency;

                    //OnFrequency
                    FrequencyTick(b);
                }

                // Only positive timers count down. A buff with endTimer of 0 or below skips to the
                // else branch and is kept every tick.
                if (b.endTimer > 0) {

                    b.endTimer -= 1 * timeStep;
                    // With a time of 1 and a timeStep of 0.25, endTimer goes 0.75, 0.5, 0.25 and
                    // 0, so EndBuff runs on the fourth tick and the buff is not copied to
                    // newBuffs.
                    if (b.endTimer <= 0) {
                        Debug.Log("ending buff " + b.typeId);
                        EndBuff(b);
                        
                    }
                    else {
                        newBuffs.Add(b);
                    }

                }
                else {
                    newBuffs.Add(b);
                }

            }
            duringLoop = false;
            // The new list drops every buff that just ended. duringLoop was cleared above, so
            // AddBuff calls made from BuffEffects or CanAddBuff below act at once instead of being
            // queued again.
            buffs = newBuffs;

            //add any new buffs
            foreach (Buff b in buffsToAddAfterLoop) {
                if (CanAddBuff(b)) {
                    buffs.Add(b);
                    BuffEffects(b);
                    //Ui
                    UI_Buffs.instance.AddUnitBuff(unit, b);
                }
            }
            buffsToAddAfterLoop.Clear();

            // Queued removals run against the new list. EndBuff undoes each effect, and Remove
            // takes the entry out if it is still present.
            foreach (Buff b in buffsToRemoveAFterLoop) {
                EndBuff(b);
                buffs.Remove(b);
            }
            buffsToRemoveAFterLoop.Clear();

    }

    /// <summary>
    /// Adds a buff that never expires, because -1 is not positive, with amount 0 and the template's
    /// frequency.
    /// </summary>
    public Buff AddBuff(int id) {
        return AddBuff(id, -1);
    }

    public Buff AddBuff(int id, float time) {
        return AddBuff(id, time, 0);
    }

    public Buff AddBuff(int id, float time, float amount) {
        // The frequency comes from BuffsHandler for the type whenever the caller does not give
        // one.
        return AddBuff(id, time, amount, BuffsHandler.instance.GetBuffFrequency(id));
    }

    public Buff AddBuff(int id, float time, float amount, float frequency) {
        return AddBuff(id, time, amount, frequency, null);
    }

    public Buff AddBuff(int id, float time, float amount, float frequency, List<BuffVariable> buffVariables) {
        return AddBuff(id, time, amount, frequency, buffVariables, null);
    }

    /// <summary>
    /// Creates the buff, or extends an existing one, and returns it. The returned Buff may be
    /// queued, or refused by CanAddBuff and never stored, so callers cannot assume HasBuff is true
    /// afterwards.
    /// </summary>
    public Buff AddBuff(int id, float time, float amount, float frequency, List<BuffVariable> buffVariables, DamageHandler.Damage damagePacket) {
        
        // The template decides two things: whether a second entry of this type may exist, and
        // whether the buff is marked saved.
        BuffsHandler.BuffTemplate t = BuffsHandler.instance.GetBuffTemplate(id);

        //Stackable
        if (!t.stackable) {
            // For a non-stackable type only the end time is merged. With 3 s left and a new time
            // of 5 the timer becomes 5, while a new time of 2 leaves it at 3. The new call's
            // amount, frequency, variables and packet are dropped, and the existing buff is
            // returned.
            if (HasBuff(id)) {

                Buff b = GetBuff(id);

                if (time > b.endTimer) {
                    b.endTimer = time;
                }
                return b;
            }
        }
        
        Buff buff = new Buff();
        buff.typeId = id;
        // Each new buff takes the current counter value before the counter rises, so ids are never
        // reused within one UnitBuffs.
        buff.uniqueId = uniqueIdCounter;
        uniqueIdCounter++;
        buff.frequency = frequency;
        buff.damagePacket = damagePacket;
        
        // endTimer counts down while totalTime keeps the starting duration for effects that need
        // the full length.
        buff.endTimer = time;
        buff.totalTime = time;
        buff.amount = amount;
        buff.buffVariables = buffVariables;
        
        buff.saved = t.saved;

        // Outside Tick250 the buff is checked, applied and shown at once. Inside it, the buff
        // waits in buffsToAddAfterLoop and is checked only after the walk.
        if (!duringLoop) {
            //add instantly
            if (CanAddBuff(buff)) {
                buffs.Add(buff);
                BuffEffects(buff);
                //Ui
                UI_Buffs.instance.AddUnitBuff(unit, buff);
            }
        }
        else {
            //wait till end of loop
            buffsToAddAfterLoop.Add(buff);
        }
        return buff;
    }

    /// <summary>
    /// Decides whether a new buff may start, and may consume another buff as a side effect. Control
    /// immunity is tested first, so an immune NPC with a Stability shield keeps the shield when
    /// stunned. Every other refusal removes the blocking buff.
    /// </summary>
    bool CanAddBuff(Buff b) {

        if (IsControlBuff(b.typeId) && UnitIsControlImmune()) {
            return false;
        }

        //Antipoison anti potion
        if (b.typeId == 15) {
            if (HasBuff(102)) {
                Debug.Log("ANtipoison!!!");
                RemoveBuffs(15);
                return false;
            }
        }

        //Stability shield
        if (b.typeId == 2) {
            if (HasBuff(27)) {
                Debug.Log("Stability!!!");
                GFXHandler.instance.PlayEffect(GFXHandler.Effect.shield, unit.transform.position + new Vector3(0, 1, 0));
                RemoveBuffs(27);
                return false;
            }
        }

        if (b.typeId == 9) {
            if (HasBuff(27)) {
                Debug.Log("Stability!!!");
                GFXHandler.instance.PlayEffect(GFXHandler.Effect.shield, unit.transform.position + new Vector3(0, 1, 0));
                RemoveBuffs(27);
                return false;
            }
        }

        // Type 42 is blocked by 27 like the control types, but it is not in IsControlBuff, so
        // control-immune NPCs still take it.
        if (b.typeId == 42) {
            if (HasBuff(27)) {
                Debug.Log("Stability!!!");
                GFXHandler.instance.PlayEffect(GFXHandler.Effect.shield, unit.transform.position + new Vector3(0, 1, 0));
                RemoveBuffs(27);
                return false;
            }
        }

        if (b.typeId == 7) {
            if (HasBuff(27)) {
                Debug.Log("Stability!!!");
                GFXHandler.instance.PlayEffect(GFXHandler.Effect.shield, unit.transform.position + new Vector3(0, 1, 0));
                RemoveBuffs(27);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Ids 2, 9 and 7 count as control effects. Only CanAddBuff uses this, to pair them with
    /// UnitIsControlImmune.
    /// </summary>
    bool IsControlBuff(int typeId) {
        if (typeId == 2) {
            return true;
        }
        if (typeId == 9) {
            return true;
        }
        if (typeId == 7) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only NPCs can be control immune. A player, or a unit without unitNpc, always returns false.
    /// </summary>
    bool UnitIsControlImmune() {
        if (unit != null) {
            if (unit.unitNpc != null) {
                if (unit.unitNpc.controlImmune) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the UI entries and the list without calling EndBuff. No stat change is undone, no
    /// removeOnDestroy object is destroyed and the pending queues are left as they are.
    /// </summary>
    public void ForceRemoveAll() {

        foreach (Buff b in buffs) {
            UI_Buffs.instance.RemoveUnitBuff(this.unit, b.uniqueId);
        }

        this.buffs.Clear();
    }

    /// <summary>
    /// Overwrites the timer of every entry of the type. A value of 0 or below turns them into buffs
    /// that never end, and a positive value restarts the countdown.
    /// </summary>
    public void SetBuffTime(int id, float time) {
        foreach (Buff b in buffs) {
            if (b.typeId == id) {
                b.endTimer = time;
            }
        }
    }

    /// <summary>
    /// Returns the largest endTimer among entries of the type. A missing type and a type with only
    /// never-ending entries (negative timers) both return 0.
    /// </summary>
    public float GetBuffTime(int id) {
        float longest = 0;
        foreach (Buff b in buffs) {
            if (b.typeId == id) {
                if (b.endTimer > longest) {
                    longest = b.endTimer;
                }
            }
        }
        return longest;
    }

    /// <summary>
    /// Returns the first entry of the type in list order, skipping null entries, or null. Queued
    /// adds are not searched.
    /// </summary>
    public Buff GetBuff(int id) {
        foreach (Buff b in buffs) {
            if (b != null) {
                if (b.typeId == id) {
                    return b;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the entry with the largest amount. On a tie the earlier entry wins, and null comes
    /// back when the type is absent.
    /// </summary>
    public Buff GetBuffWithHighestAmount(int id) {
        Buff highestBuff = null;
        foreach (Buff b in buffs) {
            if (b.typeId == id) {
                if (highestBuff == null || b.amount > highestBuff.amount) {
                    highestBuff = b;
                }
            }
        }
        return highestBuff;
    }

    /// <summary>
    /// Removes every type whose template is not marked notRemovedOnDeath. RemoveBuffs removes all
    /// copies of the type. Earlier indexes hold only kept types, so the removed entries sit at i or
    /// later, and stepping i back once re-reads the entry that slid into slot i. During Tick250 the
    /// removals are only queued, the count does not drop and the walk simply moves on.
    /// </summary>
    public void RemoveBuffsOnDeath() {
        for (int i = 0; i < buffs.Count; i++) {
            Buff b = buffs[i];
            if (!BuffsHandler.instance.GetBuffTemplate(b.typeId).notRemovedOnDeath) {
                int countBefore = buffs.Count;
                RemoveBuffs(b.typeId);
                if (buffs.Count < countBefore) {
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Largest amount among entries of the type, starting from 0. Absent types and types with only
    /// negative amounts both report 0, unlike GetBuffWithHighestAmount.
    /// </summary>
    public float GetBuffAmount(int id) {
        float amount = 0;
        foreach (Buff b in buffs) {
            if (b.typeId == id) {
                if (b.amount > amount) {
                    amount = b.amount;
                }
            }
        }
        return amount;
    }

    /// <summary>
    /// Applies a buff's start effect once, when it enters the list, and picks the branch by typeId.
    /// Types without a branch here only act through FrequencyTick or EndBuff. Drunk and Hangover
    /// set camera blur to 0.2 times amount, so amount 3 gives 0.6, and EndBuff resets it to 0.
    /// </summary>
    void BuffEffects(Buff b) {
        if (b.typeId == 2) {
            //Stun
            unit.pfinder.Stop();
            // Stun stops movement and tries to cancel an attack already under way. The NPC branch
            // below also resets the AI cycle so it does not carry on from where it stopped.
            unit.attacks.AttemptCancelAttack();

            if (unit.unitNpc != null) {
                NPCAI.instance.ResetCycle(unit.unitNpc);
                // NPCs whose animation set has no stun animation (0) show their idle animation
                // instead.
                NPCAI.instance.SetNpcAnimation(unit.unitNpc, unit.unitNpc.animations.anim_stun == 0 ? unit.unitNpc.animations.GetIdleAnimation() : unit.unitNpc.animations.anim_stun, true);
            }
            else if (unit.unitPlayer != null) {
                unit.unitPlayer.commands.ForceClearCommands();
                // Players play the StartAnimation variable if it is given. The drunk stun passes a
                // custom one, and a plain stun falls back to Stun_01 because GetVariableValue
                // returns 0.
                int animationId = b.GetVariableValue("StartAnimation");
                //Stun
                unit.unitPlayer.animations.PlayAnimation(animationId == 0 ? DataLists.Animations.Stun_01 : animationId);
            }

            // The stun effect plays above the unit for the buff's full time unless GFX is set. The
            // drunk stun sets GFX to -1 to hide it.
            if (b.GetVariableValue("GFX") == 0) {
                GFXHandler.instance.PlayEffect(GFXHandler.Effect.stun, unit.transform.position + new Vector3(0, 2, 0), b.endTimer);
            }
        }
        else if (b.typeId == 4) {
            //+dmgphys
            unit.stats.AddStat(StatsHandler.StatType.damagePhysical, (int)b.amount, true);
        }
        else if (b.typeId == 5) {
            //Run Speed
            unit.stats.AddStat(StatsHandler.StatType.movementSpeed, (int)b.amount, false);
        }
        else if (b.typeId == 107) {
            //Run Speed
            unit.stats.AddStat(StatsHandler.StatType.movementSpeed, (int)b.amount, false);
        }
        else if (b.typeId == 104) {
            //Health Regen
            unit.stats.AddStat(StatsHandler.StatType.healthregen, (int)b.amount, true);
        }
        else if (b.typeId == 105) {
            //Battle Focus
            unit.stats.AddStat(StatsHandler.StatType.critical, 35, true);
        }
        else if (b.typeId == 106) {
            //Battle Rage
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, 120, true);
            unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, 120, true);
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, 120, true);

            unit.stats.AddStat(StatsHandler.StatType.accuracyMagical, 80, true);
            unit.stats.AddStat(StatsHandler.StatType.accuracyPhysical, 80, true);
            unit.stats.AddStat(StatsHandler.StatType.accuracyRanged, 80, true);

            unit.stats.AddStat(StatsHandler.StatType.damageMagical, 8, true);
            unit.stats.AddStat(StatsHandler.StatType.damagePhysical, 8, true);
            unit.stats.AddStat(StatsHandler.StatType.damageRanged, 8, true);
        }
        else if (b.typeId == 72) {
            //Crippling speed
            unit.stats.AddStat(StatsHandler.StatType.movementSpeed, (int)b.amount, false);
        }
        else if (b.typeId == 82) {
            //Knockback
            if (unit.IsNpc()) {
                unit.pfinder.Stop();
                unit.attacks.ForceResetAttack();
                // Knockback applies only to NPCs. It stops the path and the attack, then moves to
                // the point Utils.GetForwardPosition gives for the reversed facing (rotation +
                // 180) and distance -5.
                unit.unitNpc.pfinder.MoveTo(Utils.GetForwardPosition(unit.transform.position, unit.unitNpc.rotation + 180, -5));
            }
        } 
        else if (b.typeId == 42) {
            //Tornado
            b.removeOnDestroy = GFXHandler.instance.PlayFollowingEffect(129, unit.transform);

            //Crippling speed
            unit.stats.AddStat(StatsHandler.StatType.movementSpeed, -(int)b.amount, false);
            
        }
        else if (b.typeId == 9) {
            //Rooted
            unit.pfinder.Stop();
            // Root only stops the path and plays a standing animation. It leaves attacks alone,
            // unlike Stun.
            if (unit.unitNpc != null) {
                NPCAI.instance.SetNpcAnimation(unit.unitNpc, unit.unitNpc.animations.GetIdleAnimation());
            }
            else if (unit.unitPlayer != null) {
                unit.unitPlayer.animations.PlayAnimation(DataLists.Animations.Stun_01);
            }
        } 
        else if (b.typeId == 10) {
            //Physical Armour Down
            unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, -(int)b.amount, true);
        }
        else if (b.typeId == 112) {
            //Magical Armour Down
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -(int)b.amount, true);
        }
        else if (b.typeId == 113) {
            //Ranged Armour Down
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -(int)b.amount, true);
        }
        else if (b.typeId == 33) {
            //Skull Armour Down
            unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, -(int)b.amount);
            // All three resistances drop by the same amount, and EndBuff case 33 adds the amount
            // back to each.
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -(int)b.amount);
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -(int)b.amount);
        }
        else if (b.typeId == 98) {
            //Shade Weakness
            unit.stats.AddStat(StatsHandler.StatType.damagePhysical, 40, true);
            // Fixed values that do not depend on amount. EndBuff case 98 undoes the same six
            // numbers.
            unit.stats.AddStat(StatsHandler.StatType.accuracyPhysical, 500, true);
            unit.stats.AddStat(StatsHandler.StatType.movementSpeed, 2, true);
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -600, true);
            unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, -600, true);
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -600, true);
        }
        else if (b.typeId == 16) {
            //Magic Accuracy Down
            unit.stats.AddStat(StatsHandler.StatType.accuracyMagical, (int)b.amount, true);
        }
        else if (b.typeId == 80) {
            // Fixed bonuses of 30 magic resistance and 10 healing, undone by EndBuff case 80.
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, 30, true);
            unit.stats.AddStat(StatsHandler.StatType.healing, 10, true);
        }
        else if (b.typeId == 19) {
            //Magic Defence Shield

            b.amount = (int)(5 + Mathf.Abs(unit.stats.GetStatValue(StatsHandler.StatType.resistanceMagical)) * 0.5f);
            // The shield is sized from the current resistance and stored in amount: a resistance
            // of 40 gives 5 + 20 = 25, and -30 gives 5 + 15 = 20 because of Abs. Storing it lets
            // EndBuff remove exactly 25 even after the resistance has changed.
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, (int)b.amount, true);
        }
        else if (b.typeId == 20) {
            //Defence Shield
            b.amount = (int)(5 + Mathf.Abs(unit.stats.GetStatValue(StatsHandler.StatType.resistancePhysical)) * 0.5f);
            // Physical and ranged both get the size worked out from physical resistance alone, and
            // EndBuff case 20 takes the same amount off both.
            unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, (int)b.amount, true);
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, (int)b.amount, true);
        }
        else if (b.typeId == 21) {
            //Ranged Defence Shield
            b.amount = (int)(5 + Mathf.Abs(unit.stats.GetStatValue(StatsHandler.StatType.resistanceRanged)) * 0.5f);
            // Sized from ranged resistance in the same way as the shields above.
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, (int)b.amount, true);
        }
        else if (b.typeId == 22) {
            //Drunk
            CBCameraController.instance.SetBlur(0.2f * b.amount);
        }
        else if (b.typeId == 81) {
            //Hangover
            CBCameraController.instance.SetBlur(0.2f * b.amount);
        }
        else if (b.typeId == 23) {
            //All Blessing
            b.amount = 200;
            // The blessings ignore the caller's amount and store 200. Their EndBuff cases
            // therefore remove 200.
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, (int)b.amount, true);
        }
        else if (b.typeId == 24) {
            //All Blessing
            b.amount = 200;
            unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, (int)b.amount, true);
        }
        else if (b.typeId == 84) {
            //All Blessing
            b.amount = 200;
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, (int)b.amount, true);
        }
        else if (b.typeId == 95) {
            //mage blessing
            b.amount = 200;
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, (int)b.amount, true);
        }
        else if (b.typeId == 94) {
            //ranged blessing
            b.amount = 200;
            // This branch raises two resistances, and EndBuff case 94 lowers the same two.
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, (int)b.amount, true);
            unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, (int)b.amount, true);
        }
        else if (b.typeId == 32) {
            //Spell Power
            b.removeOnDestroy = GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.spellpower, unit.transform, b.totalTime);
            // The glow follows the unit for totalTime and is also kept in removeOnDestroy, so an
            // early removal cuts it off.
            unit.stats.AddStat(StatsHandler.StatType.damagePhysical, (int)b.amount, true);
            unit.stats.AddStat(StatsHandler.StatType.damageMagical, (int)b.amount, true);
            unit.stats.AddStat(StatsHandler.StatType.damageRanged, (int)b.amount, true);
        }
        else if (b.typeId == 88) {
            //Accuracy Boost
            b.removeOnDestroy = GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.accuracyboostbuff, unit.transform, b.totalTime);
            // Raises the three accuracy stats by amount with a following effect, both undone in
            // EndBuff case 88.
            unit.stats.AddStat(StatsHandler.StatType.accuracyPhysical, (int)b.amount, true);
            unit.stats.AddStat(StatsHandler.StatType.accuracyMagical, (int)b.amount, true);
            unit.stats.AddStat(StatsHandler.StatType.accuracyRanged, (int)b.amount, true);
        }
        else if (b.typeId == 101) {
            //Critical Boost
            unit.stats.AddStat(StatsHandler.StatType.critical, (int)b.amount, true);
        }
        else if (b.typeId == 36) {
            //Greater Blood Aggression
            unit.stats.AddStat(StatsHandler.StatType.damagePhysical, 3, true);
            // Raising the health stat by 10 and healing 10 together keeps the current health in
            // step with the new maximum. EndBuff case 36 takes both back and deals 15 true damage.
            unit.stats.AddStat(StatsHandler.StatType.health, 10);
            unit.AddHealth(10);
        }
        else if (b.typeId == 39) {
            //Blessed Magic
            unit.stats.AddStat(StatsHandler.StatType.DamageVsUndead, (int)b.amount, true);
        }
        else if (b.typeId == 40) {
            //Melee Power
            unit.stats.AddStat(StatsHandler.StatType.damagePhysical, (int)b.amount, true);
        }
        else if (b.typeId == 44) {
            //Magic Power
            unit.stats.AddStat(StatsHandler.StatType.damageMagical, (int)b.amount, true);
        }
        else if (b.typeId == 45) {
            //Melee Power
            unit.stats.AddStat(StatsHandler.StatType.damagePhysical, (int)b.amount, true);
        }
        else if (b.typeId == 91) {
            //Ranged Power
            unit.stats.AddStat(StatsHandler.StatType.damageRanged, (int)b.amount, true);
        }
        else if (b.typeId == 48) {
            //Ranged accuracy
            unit.stats.AddStat(StatsHandler.StatType.accuracyPhysical, (int)b.amount, true);
        }
        else if (b.typeId == 49) {
            //Magic accuracy
            unit.stats.AddStat(StatsHandler.StatType.accuracyMagical, (int)b.amount, true);
        }
        else if (b.typeId == 50) {
            //Ranged accuracy
            unit.stats.AddStat(StatsHandler.StatType.accuracyRanged, (int)b.amount, true);
        }
        else if (b.typeId == 55) {
            //Magic armour
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, (int)b.amount, true);
        }
        else if (b.typeId == 56) {
            //Ranged armour
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, (int)b.amount, true);
        }
        else if (b.typeId == 54) {
            //Melee armour
            unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, (int)b.amount, true);
        }
        else if (b.typeId == 52) {
            //Magic power
            unit.stats.AddStat(StatsHandler.StatType.damageMagical, (int)b.amount, true);
        }
        else if (b.typeId == 53) {
            //Ranged power
            unit.stats.AddStat(StatsHandler.StatType.damageRanged, (int)b.amount, true);
        }
        else if (b.typeId == 51) {
            //Melee power
            unit.stats.AddStat(StatsHandler.StatType.damagePhysical, (int)b.amount, true);
        }
        else if (b.typeId == 68) {
            //Physical power
            unit.stats.AddStat(StatsHandler.StatType.damagePhysical, (int)b.amount, true);
        }
        else if (b.typeId == 69) {
            //Ranged power
            unit.stats.AddStat(StatsHandler.StatType.damageRanged, (int)b.amount, true);
        }
        else if (b.typeId == 117) {
            //Dragonfire shield (mage defence)
            unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, 300, true);
            // Fixed 300 to each resistance, removed in EndBuff case 117.
            unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, 300, true);
            unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, 300, true);
        }
        else if (b.typeId == 70) {
            //Mage mana link
            unit.stats.AddStat(StatsHandler.StatType.manaregen, (int)b.amount, true);
        }
        else if (b.typeId == 73) {
            //Frostburn
            unit.stats.AddStat(StatsHandler.StatType.movementSpeed, (int)b.amount);
        } 
        else if (b.typeId == 75) {
            //Cold weather
            //add amount based on trait
            if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.woodcutting, 4)) {
                // The amount comes from the highest woodcutting trainer trait held, looked up on
                // Traits.instance rather than on unit: tier 4 gives 2, 3 gives 1.5, 2 gives 1 and
                // 1 gives 0.5. With none of these traits the caller's amount is kept.
                b.amount = 2f;
            }
            else if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.woodcutting, 3)) {
                b.amount = 1.5f;
            }
            else if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.woodcutting, 2)) {
                b.amount = 1f;
            }
            else if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.woodcutting, 1)) {
                b.amount = 0.5f;
            }
            // The amount is passed as a float, not cast to int, so a value of 1.5 is applied in
            // full, and EndBuff case 75 subtracts the same float.
            unit.stats.AddStat(StatsHandler.StatType.movementSpeed, b.amount);
        }
        else if (b.typeId == 85) {
            //Hood
            b.removeOnDestroy = GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.assassinshood, unit.transform, 9999);
        }
        else if (b.typeId == 86) {
            //Mask
            b.removeOnDestroy = GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.assassinsmask, unit.transform, 9999);
        }
        else if (b.typeId == 87) {
            //Shadowblade
            b.removeOnDestroy = GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.assassinsshadowblade, unit.transform, 9999);
        }
        else if (b.typeId == 110) {
            //Bear trap speed
            unit.stats.AddStat(StatsHandler.StatType.movementSpeed, -(int)b.amount);
            // Lowers speed by amount and plays the snap effect and sound once, when the trap buff
            // starts. EndBuff case 110 gives the speed back.
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.beartrapsnap, unit.transform.position);
            AudioHandler.instance.PlaySound(AudioHandler.Sound.beartrapsnap, unit.transform.position);
        }
    }

    /// <summary>
    /// Undoes a buff's start effect and runs any end effect, then removes its UI entry. It does not
    /// take the buff out of buffs, so callers must drop it themselves, as Tick250 and RemoveBuff(s)
    /// do.
    /// </summary>
    public void EndBuff(Buff b) {

        // The attached effect object goes first, so even types without a case below lose their
        // following effect.
        if (b.removeOnDestroy != null) {
            GameObject.Destroy(b.removeOnDestroy);
        }

        switch (b.typeId) {
            
            // Stun changed no stats, so nothing is undone here. Its recovery animation is handled
            // by FrequencyTick near the end of its timer.
            case 2:
                break;
            case 4:
                unit.stats.AddStat(StatsHandler.StatType.damagePhysical, -(int)b.amount);
                break;
            case 5:
                unit.stats.AddStat(StatsHandler.StatType.movementSpeed, -(int)b.amount);
                break;
            case 107:
                unit.stats.AddStat(StatsHandler.StatType.movementSpeed, -(int)b.amount);
                break;
            case 106:
                //Battle rage
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -120, false);
                unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, -120, false);
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -120, false);

                unit.stats.AddStat(StatsHandler.StatType.accuracyMagical, -80, false);
                unit.stats.AddStat(StatsHandler.StatType.accuracyPhysical, -80, false);
                unit.stats.AddStat(StatsHandler.StatType.accuracyRanged, -80, false);
                
                unit.stats.AddStat(StatsHandler.StatType.damageMagical, -8, false);
                unit.stats.AddStat(StatsHandler.StatType.damagePhysical, -8, false);
                unit.stats.AddStat(StatsHandler.StatType.damageRanged, -8, false);
                break;
            case 104:
                //Health regen
                unit.stats.AddStat(StatsHandler.StatType.healthregen, -(int)b.amount);
                break;
            case 105:
                //Battle Focus
                unit.stats.AddStat(StatsHandler.StatType.critical, -35, true);
                break;
            case 72:
                //Cripple ended
                unit.stats.AddStat(StatsHandler.StatType.movementSpeed, -(int)b.amount);
                break;
            // Tornado lowered speed by amount in BuffEffects, so ending it adds amount back.
            case 42:
                //Tornado ended
                unit.stats.AddStat(StatsHandler.StatType.movementSpeed, (int)b.amount);
                break;
            case 7:
                //KB ended
                break;
            case 9:
                //Rooted ended
                break;
            case 98:
                //Shade weakness ended
                unit.stats.AddStat(StatsHandler.StatType.damagePhysical, -40);
                unit.stats.AddStat(StatsHandler.StatType.accuracyPhysical, -500);
                unit.stats.AddStat(StatsHandler.StatType.movementSpeed, -2);
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, 600, true);
                unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, 600, true);
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, 600, true);
                break;
            case 10:
                //Phys armour down
                unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, (int)b.amount);
                break;
            case 112:
                //Magical armour down
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, (int)b.amount);
                break;
            case 113:
                //Ranged armour down
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, (int)b.amount);
                break;
            case 80:
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -30, true);
                unit.stats.AddStat(StatsHandler.StatType.healing, -10, true);
                break;
            case 33:
                //Skull armour down
                unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, (int)b.amount);
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, (int)b.amount);
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, (int)b.amount);
                break;
            case 117:
                //Dragonfire shield (mage defence)
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -300);
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -300);
                unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, -300);
                // When the shield has stored damage it shows the total as a hit splat and a chat
                // bubble, then starts a 30 s cooldown. During Tick250 that AddBuff is queued.
                if (Variables.instance.GetVarIntValue("DragonFireShieldStoredDamage") > 0) {
                    UI_HitSplashes.instance.AddSpecialHitsplat(unit.transform, 
                    "+" + Variables.instance.GetVarIntValue("DragonFireShieldStoredDamage").ToString(), 
                    new Color(0.6f, 0.2f, 1f));
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName(
                    "<color=#8403fc>" + Variables.instance.GetVarIntValue("DragonFireShieldStoredDamage").ToString() + " damage was absorbed into your dragonslayer weapons!</color>", 
                    unit.transform);
                    unit.buffs.AddBuff((int)BuffsHandler.Type.DragonfireShieldCooldown, 30);
                }
                break;
            case 118:
                //Dragonfire shield cooldown
                Variables.instance.SetVarInt("DragonFireShieldStoredDamage", 0);
                break;
            case 16:
                //Magic accuracy
                unit.stats.AddStat(StatsHandler.StatType.accuracyMagical, -(int)b.amount);
                break;
            case 19:
                //Magic defence
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -(int)b.amount);
                break;
            case 20:
                //Defence
                unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, -(int)b.amount);
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -(int)b.amount);
                break;
            case 21:
                //Ranged defence
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -(int)b.amount);
                break;
            case 12:
                //Dwarven fortress out of bounds

                DamageHandler.Damage d = new DamageHandler.Damage();
                // The blast scales with the unit's health stat: with a value of 100 it deals 1 +
                // 200 = 201 magic damage within 7 units, skipping team 4.
                d.damage = 1 + 2 * (int)unit.stats.GetStatValue(StatsHandler.StatType.health);
                d.attackerAccuracy = 100;
                d.damageType = DamageHandler.DamageType.magic;
                d.attackerUnit = unit;
                d.damageFlags = new DamageHandler.DamageFlags() { teamsToIgnoreInAoe = new List<int>() { 4 } };

                DamageHandler.instance.AoeDamage(d, unit.transform.position, 7f);

                GFXHandler.instance.PlayEffect(GFXHandler.Effect.redbloodpuff, unit.transform.position);
                // Kills through unit.unitNpc, so this type can only be used on NPCs.
                NPCHandler.instance.KillNpc(unit.unitNpc.uniqueId);
                break;
            case 22:
                //drunk
                CBCameraController.instance.SetBlur((0));
                break;
            case 81:
                //hangover
                CBCameraController.instance.SetBlur((0));
                break;
            case 23:
                //All magic blessing
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -(int)b.amount);
                break;
            case 24:
                //all blessing
                unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, -(int)b.amount);
                break;
            case 94:
                //all blessing
                unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, -(int)b.amount);
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -(int)b.amount);
                break;
            case 95:
                //mage blessing
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -(int)b.amount);
                break;
            case 84:
                //ranged blessing
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -(int)b.amount);
                break;
            case 32:
                //Spell power
                unit.stats.AddStat(StatsHandler.StatType.damagePhysical, -(int)b.amount);
                unit.stats.AddStat(StatsHandler.StatType.damageMagical, -(int)b.amount);
                unit.stats.AddStat(StatsHandler.StatType.damageRanged, -(int)b.amount);
                break;
            case 101:
                //Critical boost
                unit.stats.AddStat(StatsHandler.StatType.critical, -(int)b.amount);
                break;
            case 88:
                //Accuracy Boost
                unit.stats.AddStat(StatsHandler.StatType.accuracyPhysical, -(int)b.amount);
                unit.stats.AddStat(StatsHandler.StatType.accuracyMagical, -(int)b.amount);
                unit.stats.AddStat(StatsHandler.StatType.accuracyRanged, -(int)b.amount);
                break;
            case 36:
                //Attack my boy ended
                unit.stats.AddStat(StatsHandler.StatType.damagePhysical, -3);
                unit.stats.AddStat(StatsHandler.StatType.health, -10, true);
                // The 15 true damage lands after the health stat has dropped by 10.
                unit.TakeDamage(new DamageHandler.Damage() { damage = 15, damageType = DamageHandler.DamageType.trueDamage });
                break;
            case 39:
                //blessed magic
                unit.stats.AddStat(StatsHandler.StatType.DamageVsUndead, -(int)b.amount);
                break;
            case 40:
                //Melee power
                unit.stats.AddStat(StatsHandler.StatType.damagePhysical, -(int)b.amount);
                break;
            case 44:
                //Magic power
                unit.stats.AddStat(StatsHandler.StatType.damageMagical, -(int)b.amount);
                break;
            case 45:
                //Melee power
                unit.stats.AddStat(StatsHandler.StatType.damagePhysical, -(int)b.amount);
                break;
            case 91:
                //Ranged power
                unit.stats.AddStat(StatsHandler.StatType.damageRanged, -(int)b.amount);
                break;
            case 48:
                //Ranged accuracy
                unit.stats.AddStat(StatsHandler.StatType.accuracyPhysical, -(int)b.amount);
                break;
            case 49:
                //Magic accuracy
                unit.stats.AddStat(StatsHandler.StatType.accuracyMagical, -(int)b.amount);
                break;
            case 50:
                //Ranged accuracy
                unit.stats.AddStat(StatsHandler.StatType.accuracyRanged, -(int)b.amount);
                break;
            case 55:
                //Magic armour
                unit.stats.AddStat(StatsHandler.StatType.resistanceMagical, -(int)b.amount);
                break;
            case 56:
                //Ranged armour
                unit.stats.AddStat(StatsHandler.StatType.resistanceRanged, -(int)b.amount);
                break;
            case 54:
                //Melee armour
                unit.stats.AddStat(StatsHandler.StatType.resistancePhysical, -(int)b.amount);
                break;
            case 52:
                //Magic power
                unit.stats.AddStat(StatsHandler.StatType.damageMagical, -(int)b.amount);
                break;
            case 53:
                //Ranged power
                unit.stats.AddStat(StatsHandler.StatType.damageRanged, -(int)b.amount);
                break;
            case 51:
                //Melee power
                unit.stats.AddStat(StatsHandler.StatType.damagePhysical, -(int)b.amount);
                break;
            case 68:
                //Physical power
                unit.stats.AddStat(StatsHandler.StatType.damagePhysical, -(int)b.amount);
                break;
            case 69:
                //Ranged power
                unit.stats.AddStat(StatsHandler.StatType.damageRanged, -(int)b.amount);
                break;
            case 70:
                //Mage mana link
                unit.stats.AddStat(StatsHandler.StatType.manaregen, -(int)b.amount);
                break;
            case 73:
                //Frostburn
                unit.stats.AddStat(StatsHandler.StatType.movementSpeed, -(int)b.amount);
                break;
            // Subtracts the float amount that BuffEffects stored, including the trait-based value,
            // so fractional speed is returned exactly.
            case 75:
                //Cold weather
                unit.stats.AddStat(StatsHandler.StatType.movementSpeed, -b.amount);


                break;
            case 96:
                //Bard song, shade shovel proc

                foreach (NPC n in NPCHandler.instance.GetNearbyNpcs(unit, 20f)) {
                    // Each NPC within 20 units that can fight, lacks the Gravebolt tag and lacks
                    // buff 97 becomes a target. Giving it buff 97 for 10 s keeps it from being
                    // picked again during that time.
                    if (n.canFight && !n.unitTags.Contains((int)UnitTags.Type.Gravebolt) && !n.buffs.HasBuff(97)) {
                        n.buffs.AddBuff(97, 10);

                        // Each bolt deals 50 to 100 magic damage with high accuracy, credited to
                        // the buff's damageDealerUnit, and carries a short GravemarkedCooldown and
                        // a 2 s Stun onto the target.
                        DamageHandler.Damage dh = new DamageHandler.Damage() {
                            damage = JalvetraRuntimeUtils.Random(50, 100),
                            attackerAccuracy = 300,
                            damageType = DamageHandler.DamageType.magic,
                            attackerUnit = b.damageDealerUnit,
                            damageEffects = new List<DamageHandler.DamageEffect>() {
                                new DamageHandler.DamageEffect() {
                                    effectType = DamageHandler.DamageEffectType.buff,
                                    id = (int)BuffsHandler.Type.GravemarkedCooldown,
                                    time = 0.25f
                                },
                                new DamageHandler.DamageEffect() {
                                    effectType = DamageHandler.DamageEffectType.buff,
                                    id = (int)BuffsHandler.Type.Stun,
                                    time = 2f
                                }
                            }
                        };
                        AudioHandler.instance.PlaySound(AudioHandler.Sound.graveboltcast, unit.transform.position);
                        ProjectileHandler.instance.CreateProjectile((int)ProjectileHandler.Type.gravebolt, unit.transform.position + new Vector3(0, 1, 0), n, dh, 
                            (int)GFXHandler.Effect.beartrapsnap, AudioHandler.Sound.gravehit, 10, n);

                        // After each bolt, a roll of JalvetraRuntimeUtils.Random above 70 ends the
                        // volley early, so the number of targets varies from call to call.
                        if (JalvetraRuntimeUtils.Random() > 70) {
                            break; //hit 1 per long buff tick to avoid lag spike
                        }
                    }
                }


                break;
            case 110:
                //Bear trap speed
                unit.stats.AddStat(StatsHandler.StatType.movementSpeed, (int)b.amount);
                break;
        }

        // The UI entry is removed by uniqueId, so stacked buffs of one type each remove only their
        // own icon.
        UI_Buffs.instance.RemoveUnitBuff(this.unit, b.uniqueId);
    }

    /// <summary>
    /// Searches only buffs. Entries queued in buffsToAddAfterLoop are not seen until Tick250
    /// applies them.
    /// </summary>
    public bool HasBuff(int id) {
        for (int i = 0; i < buffs.Count; i++) {
            if (buffs[i].typeId == id) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs a buff's repeating effect each time its frequency timer reaches 0. Tick250 calls it
    /// during its walk, so any AddBuff made here is queued until the walk ends.
    /// </summary>
    void FrequencyTick(Buff b) {

        if (b.typeId == 29) {
            //STAR THEORY
            int dps = (int)Math.Max(1, unit.stats.GetStatValue(StatsHandler.StatType.health) * 0.015f);
            unit.AddHealth(dps);

            dps = (int)Math.Max(1, unit.stats.GetStatValue(StatsHandler.StatType.mana) * 0.03f);
            unit.AddMana(dps);

            GFXHandler.instance.PlayEffect(GFXHandler.Effect.heal, unit.transform.position + new Vector3(0, 1, 0));
        }
        else if (b.typeId == 3) {
            // Deals whatever packet the buff was created with. Each tick repeats the same packet
            // object.
            unit.TakeDamage(b.damagePacket);
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.heal, unit.transform.position + new Vector3(0, 1, 0));
            AudioHandler.instance.PlaySound(AudioHandler.Sound.gangrenedamage, unit.transform.position);
        }
        else if (b.typeId == 107) {
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.battlecryspellbuff, unit.transform.position + new Vector3(0, 1, 0));
        }
        else if (b.typeId == 41) {
            unit.TakeDamage(b.damagePacket);
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.heal, unit.transform.position + new Vector3(0, 1, 0));
            AudioHandler.instance.PlaySound(AudioHandler.Sound.gangrenedamage, unit.transform.position);
            // Also hits everything within 3 units with the unit's own default magic damage.
            DamageHandler.instance.AoeDamage(unit.attacks.DefaultMagicDamage(), unit.transform.position, 3f); //uses same figures
        }
        else if (b.typeId == 31) {
            // Drains amount mana per tick by adding a negative value.
            unit.AddMana(-(int)b.amount);
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.manadrain, unit.transform.position + new Vector3(0, 1, 0));
        }
        else if (b.typeId == 28) {
            unit.AddHealth((int)b.amount);
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.heal, unit.transform.position + new Vector3(0, 1, 0));
        }
        else if (b.typeId == 63) {
            unit.AddHealth((int)b.amount);
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.heal, unit.transform.position + new Vector3(0, 1, 0));
        }
        else if (b.typeId == 15) {
            int dmg = (int)b.amount;
            if (unit.IsPlayer()) {
                // For players, each of the two items cuts the damage by 30% on its own, truncating
                // after each step. Amount 100 becomes 70 with one item and 49 with both.
                if (unit.unitPlayer.equipment.HasItemEquipped(DataLists.Items._901)) {
                    dmg = (int)(dmg * 0.7f);
                }
                if (unit.unitPlayer.equipment.HasItemEquipped(DataLists.Items._902)) {
                    dmg = (int)(dmg * 0.7f);
                }
            }

            unit.TakeDamage(new DamageHandler.Damage() { damage = dmg, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.trueDamage, attackerUnit = b.damageDealerUnit, takeHitAnimation = -1 });
            GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.onFire, unit.transform);

        }
        else if (b.typeId == 89) {
            int dmg = (int)b.amount;
            if (unit.IsPlayer()) {
                if (unit.unitPlayer.equipment.HasItemEquipped(DataLists.Items._901)) {
                    dmg = (int)(dmg * 0.7f);
                }
                if (unit.unitPlayer.equipment.HasItemEquipped(DataLists.Items._902)) {
                    dmg = (int)(dmg * 0.7f);
                }
            }

            unit.TakeDamage(new DamageHandler.Damage() { damage = dmg, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.trueDamage, attackerUnit = b.damageDealerUnit, takeHitAnimation = -1 });
            GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.onFire, unit.transform);
        }
        else if (b.typeId == 90) {
            // amount is passed without an int cast, so fractional burn damage is kept, unlike
            // types 15 and 89.
            unit.TakeDamage(new DamageHandler.Damage() { damage = b.amount, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.trueDamage, attackerUnit = b.damageDealerUnit, takeHitAnimation = -1 });
            GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.onFire, unit.transform);
            AudioHandler.instance.Play2DSound(AudioHandler.Sound.vulnerablefire);
        }
        else if (b.typeId == 65) {
            unit.TakeDamage(new DamageHandler.Damage() { damage = (int)b.amount, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.physical, attackerUnit = b.damageDealerUnit });
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.darkexplosion, unit.transform.position + new Vector3(0, 1, 0));
        }
        else if (b.typeId == 64) {
            // Types 64 and 62 give no attackerUnit, so their damage is credited to no unit.
            unit.TakeDamage(new DamageHandler.Damage() { damage = (int)b.amount, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.trueDamage });
            GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.onFire, unit.transform);


        }
        else if (b.typeId == 62) {
            unit.TakeDamage(new DamageHandler.Damage() { damage = (int)b.amount, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.trueDamage });
            GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.onFire, unit.transform);
        }
        else if (b.typeId == 17) {
            GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.scentoftheprey, unit.transform);
        }
        else if (b.typeId == 22) {
            //Drunk
            Debug.Log("Drunk freq " + b.amount);
            // No dizziness at amount 2 or below. Above that, Random.Range(0, 101) draws 0 to 100
            // and must beat 100 - amount * 10. Amount 3 needs 71 or more, which is 30 of 101
            // values, and amount 11 or more always succeeds.
            if (b.amount > 2 && UnityEngine.Random.Range(0, 101) > 100 - b.amount * 10f) {
                //dizzy
                CBCameraController.instance.ShakeCamera(8f, 3f);
                UI_NPCChatBubbles.instance.AddChatBubble("Urgh!", unit.transform);
                List<BuffVariable> buffVariables = new List<BuffVariable>();
                buffVariables.Add(new BuffVariable() { id = "StartAnimation", value = DataLists.Animations.StandAttack_02 });
                buffVariables.Add(new BuffVariable() { id = "EndAnimation", value = DataLists.Animations.StandAttack_04 });
                buffVariables.Add(new BuffVariable() { id = "GFX", value = -1 }); //no gfx
                // A 2 s stun with frequency 0, so its FrequencyTick runs every tick. The variables
                // set the start and end animations and hide the stun effect.
                unit.buffs.AddBuff((int)BuffsHandler.Type.Stun, 2f, 0, 0, buffVariables);
            }
        }
        else if (b.typeId == 81) {
            //Hangover
            Debug.Log("Drunk freq " + b.amount);
            if (b.amount > 2 && UnityEngine.Random.Range(0, 101) > 100 - b.amount * 10f) {
                //dizzy
                CBCameraController.instance.ShakeCamera(8f, 3f);
                UI_NPCChatBubbles.instance.AddChatBubble("Urgh!", unit.transform);
                List<BuffVariable> buffVariables = new List<BuffVariable>();
                buffVariables.Add(new BuffVariable() { id = "StartAnimation", value = DataLists.Animations.StandAttack_02 });
                buffVariables.Add(new BuffVariable() { id = "EndAnimation", value = DataLists.Animations.StandAttack_04 });
                buffVariables.Add(new BuffVariable() { id = "GFX", value = -1 }); //no gfx
                // The hangover uses the same roll but adds a 90 s HangoverDazed buff with the same
                // variables instead of a stun.
                unit.buffs.AddBuff((int)BuffsHandler.Type.HangoverDazed, 90f, 0, 0, buffVariables);
            }
        }
        else if (b.typeId == 2) {
            //Stun wears off collapse thing
            if (b.endTimer < 2) {

                // These checks run only in the last 2 s of the stun, on each of its frequency
                // ticks. A given EndAnimation is played with the extra arguments 1 and false;
                // otherwise animation 117 is replaced with 116.
                if (b.GetVariableValue("EndAnimation") != 0) {
                    unit.animations.PlayAnimation(b.GetVariableValue("EndAnimation"), 1, false);
                }
                else {
                    if (unit.animations.easyAnimator.currentanimationId == 117) {
                        unit.animations.PlayAnimation(116); //run
                    }
                }
            }
        }
        else if (b.typeId == 7) {
            //Stun wears off collapse thing
            if (b.endTimer < 2) {
                // Knockback gets the same recovery check in its last 2 s, without an EndAnimation
                // option.
                Debug.Log("kb, reviving " + unit.animations.easyAnimator.currentanimationId);
                if (unit.animations.easyAnimator.currentanimationId == 117) {
                    unit.animations.PlayAnimation(116); //run
                }
            }
        } 
        else if (b.typeId == 25) {
            //aggression heals
            unit.AddHealth((int)b.amount);
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.heal, unit.transform.position + new Vector3(0, 1, 0));
        }
        else if (b.typeId == 34) {
            unit.AddMana((int)b.amount);
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.regenManaEffect, unit.transform.position + new Vector3(0, 1, 0));
        }
        else if (b.typeId == 30) {
            unit.TakeDamage(new DamageHandler.Damage() { damage = (int)b.amount, attackerAccuracy = 100, damageType = DamageHandler.DamageType.magic, attackerUnit = b.damageDealerUnit });
            GFXHandler.instance.PlayFollowingEffect(GFXHandler.Effect.electricaleffect, unit.transform);
            AudioHandler.instance.PlaySound(AudioHandler.Sound.dreadlevoicanarcing, unit.transform.position);
        }
        else if (b.typeId == 46) {
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.electricaleffect, unit.transform.position + new Vector3(0, 1, 0));
            DamageHandler.Damage withattacker = unit.attacks.DefaultMagicDamage();
            withattacker.damageType = DamageHandler.DamageType.trueDamage;
            // Takes the unit's default magic packet and changes it to 1337 true damage, then deals
            // it to everything within 10 units.
            withattacker.damage = 1337;
            DamageHandler.instance.AoeDamage(withattacker, unit.transform.position, 10f);
        }
        else if (b.typeId == 47) {
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.ghostloot, unit.transform.position + new Vector3(0, 1, 0));
            // Collects loot bags within 20 units of Player.instance, not of this unit. Walking
            // from the end keeps the indexes valid if CollectLoot takes bags out of lootBags.
            for (int i = LootHandler.instance.lootBags.Count - 1; i >= 0; i--) {
                Interactable_Loot f = LootHandler.instance.lootBags[i];
                if (Vector3.Distance(f.transform.position, Player.instance.transform.position) < 20) {
                    LootHandler.instance.CollectLoot(f);
                    GFXHandler.instance.PlayEffect(GFXHandler.Effect.electricaleffect, f.transform.position + new Vector3(0, 1, 0));
                }
            }
        }
        /*else it's just an idle buff, no effects in a loop*/
    }

    /// <summary>
    /// Queues only the first entry of the type. Outside Tick250 it then flushes the whole removal
    /// queue at once, ending and removing each queued buff.
    /// </summary>
    internal void RemoveBuff(int typeId) {

        foreach (Buff b in buffs) {
            if (b.typeId == typeId) {
                buffsToRemoveAFterLoop.Add(b);
                break;
            }
        }

        if (!duringLoop) {
            foreach (Buff b in buffsToRemoveAFterLoop) {
                EndBuff(b);
                buffs.Remove(b);
            }
            buffsToRemoveAFterLoop.Clear();
        }
    }
    /// <summary>
    /// Like RemoveBuff, but queues every entry of the type, so stacked copies are all ended. Inside
    /// Tick250 the removal waits until the walk is over.
    /// </summary>
    public void RemoveBuffs(int typeId)
    {
        foreach (Buff b in buffs)
        {
            if (b.typeId == typeId)
            {
                buffsToRemoveAFterLoop.Add(b);
            }
        }

        if (!duringLoop)
        {
            foreach (Buff b in buffsToRemoveAFterLoop)
            {
                EndBuff(b);
                buffs.Remove(b);
            }
            buffsToRemoveAFterLoop.Clear();
        }
    }

    /// <summary>
    /// Counts the entries of one type in buffs. Only stackable types, or adds merged while queued,
    /// go above 1, and queued adds are not counted.
    /// </summary>
    internal int CountBuff(int buffId) {
        int c = 0;
        foreach (Buff b in buffs) {
            if (b.typeId == buffId) {
                c++;
            }
        }
        return c;
    }

}
