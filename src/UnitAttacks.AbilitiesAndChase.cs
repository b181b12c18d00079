/*
 * Runs a unit's ability effects (ore refining, potion and simple buffs, the teleport spell),
 * builds the Damage records for magic, bow, ranged, crossbow and melee attacks, and drives ability
 * selection and chasing. SelectAbility sets selectedAbility and either calls StartAttack at once
 * or leaves it to Chase. Chase is called each tick with a timestep: it moves the unit toward or
 * away from attackTarget and calls StartAttack when in range with attackTimer at zero or below.
 * AttackFinished then clears the timers and may go back to the default ability. These methods
 * share attackTarget, currentAbility, selectedAbility, attackTimer, attackDelayTimer,
 * recalculatePathTimer and previousTargetPosition.
 */
using System.Collections.Generic;
using UnityEngine;


public partial class UnitAttacks : MonoBehaviour
{
    /// <summary>
    /// Chase uses this range when the selected ability has an attackDistance of 0 or an abilityId
    /// of 0.
    /// </summary>
    public float defaultAttackDistance = 3;
    /// <summary>
    /// In Chase, a target nearer than this (but inside attack range) makes the unit step back
    /// instead of attacking, whenever the path countdown runs out.
    /// </summary>
    public float tooCloseDistance = 2;

    public List<int> learnedAbilities = new List<int>();

    public List<AbilityHandler.AbilityCooldown> abilityCooldowns = new List<AbilityHandler.AbilityCooldown>();

    #region ABILITIES

    /// <summary>
    /// Swaps one ore for one refined item and grants skill xp, which HarvestablesHandler works out
    /// from the skill and the ore item's level. If the inventory has no ore, nothing happens.
    /// </summary>
    void RefineAbility(int oreId, int refinedId, SkillsHandler.SkillType skill)
    {
        // Read before ForceResetAttack runs, so the reselect below uses the ability that did this
        // refine.
        int currentAbilityId = currentAbility.abilityId;


        var inventory = UI_Inventory.instance;

        if (inventory.HasItem(oreId))
        {
            inventory.RemoveItem(oreId);
            inventory.AddItem(refinedId, 1);

            player.levels.AddXp(skill, HarvestablesHandler.instance.GetHarvestingXp(skill, ItemHandler.instance.GetItem(oreId).level));

            //if can refine again, force reset attack and select ability
            if (inventory.HasItem(oreId))
            {
                ForceResetAttack();
                SelectAbility(currentAbilityId);
            }

        }
    }


    /// <summary>
    /// Adds or refreshes a buff and, for the player, consumes the current consumable. The player's
    /// duration is scaled by alchemy trainer traits and trait 261.
    /// </summary>
    void PotionBuffFromPotionsNothingElsePls(int buffId, int amount, int time, int gfx)
    {
        if (unit.IsPlayer())
        {
            // Each trainer tier adds its own bonus, and the bonuses add up: tiers 1 to 4 give up
            // to 2.0, and trait 261 lifts that to 2.25. Example: time 60 with tiers 1 and 2 gives
            // 60 * 1.3 = 78.
            float plus = 1f;
            if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.alchemy, 1))
            {
                plus += 0.1f;
            }
            if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.alchemy, 2))
            {
                plus += 0.2f;
            }
            if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.alchemy, 3))
            {
                plus += 0.3f;
            }
            if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.alchemy, 4))
            {
                plus += 0.4f;
            }

            if (Traits.instance.HasTrait(261))
            {
                plus += 0.25f;
            }

            // The cast truncates. Example: 45 * 1.25 = 56.25 becomes 56.
            time = (int)((float)time * plus);

        }


        // A new buff takes both time and amount. An existing buff only has its time reset, so its
        // amount is left as it was.
        if (!unit.buffs.HasBuff(buffId))
        {
            unit.buffs.AddBuff(buffId, time, amount);
        }
        else
        {
            unit.buffs.SetBuffTime(buffId, time);
        }
        // A gfx of 0 means no effect. The effect is placed one unit above Player.instance, not
        // above this unit.
        if (gfx != 0)
        {
            GFXHandler.instance.PlayEffect(gfx, Player.instance.transform.position + new Vector3(0, 1, 0));
        }

        if (unit.IsPlayer())
        {
            UI_Inventory.instance.RemoveCurrentConsumableItem();
        }
    }


    /// <summary>
    /// Like the potion buff but with a fixed 60 duration and no trait scaling. It plays gfx with no
    /// zero check and consumes no item.
    /// </summary>
    void SimpleBuff(int buffId, int amount, int gfx)
    {
        int time = 60;
        if (!unit.buffs.HasBuff(buffId))
        {
            unit.buffs.AddBuff(buffId, time, amount);
        }
        else
        {
            unit.buffs.SetBuffTime(buffId, time);
        }
        GFXHandler.instance.PlayEffect(gfx, Player.instance.transform.position + new Vector3(0, 1, 0));
    }


    /// <summary>
    /// Same as the two-argument overload with forceTeleport false, so the area checks apply.
    /// </summary>
    public void TeleportSpell(Vector3 pos)
    {
        TeleportSpell(pos, false);
    }
    public void TeleportSpell(Vector3 pos, bool forceTeleport)
    {
        // forceTeleport skips every area check below.
        if (!forceTeleport)
        {
            //teleports are apparently really badly handled. setting them to disabled and having nice messages instead. cry.
            var currentMap = MapsHandler.instance.GetMap();
            // Blocking applies only on maps with teleportsdisabled, and only outside a player
            // house.
            if (currentMap.teleportsdisabled && PlayerHouseHandler.instance.GetPlayerHouseAtPosition() == null)
            {
                // In these two scenes teleporting is blocked only until quest 120 reaches phase
                // 999. On any other disabled map it is always blocked.
                if (currentMap.sceneId == new Vector2(22, 12) || currentMap.sceneId == new Vector2(22, 11))
                {
                    if (QuestHandler.instance.getQuestPhase(120) != 999)
                    {
                        // A blocked teleport plays the fail sound, effect and chat bubble, then
                        // returns before any item is consumed or any command is queued.
                        AudioHandler.instance.Play2DSound(852);
                        GFXHandler.instance.PlayEffect(149, transform.position + new Vector3(0, 1, 0));
                        UI_NPCChatBubbles.instance.AddChatBubbleNoName("Teleports do not work in this area.", transform);
                        return;
                    }
                }
                else
                {
                    AudioHandler.instance.Play2DSound(852);
                    GFXHandler.instance.PlayEffect(149, transform.position + new Vector3(0, 1, 0));
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName("Teleports do not work in this area.", transform);
                    return;
                }
            }
        }

        // The consumable is used up only when its item carries the ability being cast, so casting
        // from a spellbook costs no item.
        if (UI_Inventory.instance.currentConsumableItem != null && UI_Inventory.instance.currentConsumableItem.GetItem().abilityId == currentAbility.abilityId)
        {
            UI_Inventory.instance.RemoveCurrentConsumableItem();
        }


        // What follows is a fixed command sequence on the player's queue. None of the commands can
        // be cancelled, and only this first one sets overrideQueue. Damage immunity turned on here
        // stays on until the last call-method command switches it off.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            overrideQueue = true,
            canBeCancelled = false,
            method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = (object[] x) => { Player.instance.immuneToDamage = true; }
        });
        // The cast animation 635 is queued twice in a row.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
        {
            canBeCancelled = false,
            animationId = 635
        });


        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
        {
            canBeCancelled = false,
            animationId = 635
        });
        // Freezes animation changes while the fade and the teleport run.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = (object[] x) => { Player.instance.animations.disableAnimations = true; }
        });


        // Both positions are read when this is queued, so the effect and sound play at the
        // departure point.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayGfx()
        {
            canBeCancelled = false,
            gfxId = 4,
            pos = Player.instance.transform.position
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx()
        {
            canBeCancelled = false,
            sfxId = 613,
            pos = Player.instance.transform.position,
            timer = 1f
        });

        // The fade waits one second (its timer) before starting.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method = UI_FadeToBlack.instance.FadeToBlack,
            timer = 1f
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method = GameHandler.CleanMemory
        });

        // The actual move happens 2 seconds after the fade and the memory cleanup.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport()
        {
            canBeCancelled = false,
            pos = pos,
            timer = 2f,
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method = GameHandler.instance.RestartGameDuringTeleportOrAfkIfNeeded
        });

        // Animations are unlocked so one landing animation can be set, then locked again so that
        // pose holds through the fade-in.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = (object[] x) => { Player.instance.animations.disableAnimations = false; }
        });


        // When Random() returns more than 95, the rarer landing animation 637 plays instead of
        // 636.
        if (JalvetraRuntimeUtils.Random() > 95)
        {
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = 637
            });
        }
        else
        {
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = 636 //idle holding the ground //read a book
            });
        }
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = (object[] x) => { Player.instance.animations.disableAnimations = true; }
        });


        // Arrival effect and sound use the destination pos, not the player's position.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayGfx()
        {
            canBeCancelled = false,
            gfxId = 85,
            pos = pos
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx()
        {
            canBeCancelled = false,
            sfxId = 614,
            pos = pos
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method = UI_FadeToBlack.instance.FadeOutOfBlack,
            timer = 2.5f
        });

        // Restores damage and animations at the end of the sequence. A sequence cut short before
        // this command leaves the player immune.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = (object[] x) => {
                Player.instance.immuneToDamage = false;
                Player.instance.animations.disableAnimations = false;
            }
        });

        //fix for texture going all floaty when using teleport spell - idle animation reset should fix it
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
        {
            canBeCancelled = false,
            animationId = player.animations.GetIdleAnimation()
        });

        // Realigns the player's height after the move, as the last queued step.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = (object[] x) => { Player.instance.pfinder.FixHeight(); }
        });
    }

    #endregion

    #region CALCULATE DAMAGE

    //mage default / spell
    public DamageHandler.Damage DefaultMagicDamage()
    {
        // Damage is the sum of the magical damage stat, the spell-level damage of currentAbility
        // and the magic-level damage, truncated to int.
        var damageType = DamageHandler.DamageType.magic;
        var skillType = SkillsHandler.SkillType.magic;

        float damageMagical = unit.stats.GetStatValue(StatsHandler.StatType.damageMagical);
        int levelDmg = Calculations.DamageFromLevel(unit.levels.GetSkill(skillType).GetLevel());

        int spellDamage = Calculations.DamageFromSpellLevel(currentAbility);

        float damage = damageMagical + spellDamage + levelDmg;

        return new DamageHandler.Damage() { damage = (int)damage, damageType = damageType, attackerUnit = unit, skillUsed = skillType, ability = currentAbility };
    }

    //OLD ABILITY for archery / bow -- damage based on distance
    public DamageHandler.Damage DefaultBowDamage()
    {

        var skillType = SkillsHandler.SkillType.archery;

        int levelDmg = Calculations.DamageFromLevel(unit.levels.GetSkill(skillType).GetLevel());
        float damageRanged = unit.stats.GetStatValue(StatsHandler.StatType.damageRanged);

        // Farther shots hit harder. multiplier = clamp(1.5 * distance / attackDistance, 1, 1.5).
        // With attackDistance 10: at 4 units it is 0.6, clamped to 1; at 8 units 1.2; at 10 or
        // more 1.5. Needs a non-null attackTarget.
        float multiplier = Mathf.Clamp(1.5f * Vector3.Distance(unit.transform.position, attackTarget.transform.position) / currentAbility.attackDistance, 1f, 1.5f);

        float damage = (damageRanged + levelDmg) * multiplier;


        return new DamageHandler.Damage() { damage = (int)damage, damageType = DamageHandler.DamageType.ranged, attackerUnit = unit, skillUsed = SkillsHandler.SkillType.archery, ability = currentAbility };
    }

    /// <summary>
    /// Flat ranged damage (stat plus archery-level damage) with no distance factor.
    /// </summary>
    public DamageHandler.Damage DefaultRangedDamage() //the abilitiy
    {
        var skillType = SkillsHandler.SkillType.archery;

        int levelDmg = Calculations.DamageFromLevel(unit.levels.GetSkill(skillType).GetLevel());
        float dmg = unit.stats.GetStatValue(StatsHandler.StatType.damageRanged) + levelDmg;

        return new DamageHandler.Damage() { damage = (int)dmg, damageType = DamageHandler.DamageType.ranged, attackerUnit = unit, skillUsed = SkillsHandler.SkillType.archery, ability = currentAbility };
    }

    public DamageHandler.Damage DefaultCrossbowDamage()
    {
        var skillType = SkillsHandler.SkillType.archery;

        int levelDmg = Calculations.DamageFromLevel(unit.levels.GetSkill(skillType).GetLevel());
        float damageRanged = unit.stats.GetStatValue(StatsHandler.StatType.damageRanged);

        // The reverse of the bow curve: closer shots hit harder. multiplier = clamp(2 * (1 -
        // distance / attackDistance), 1, 2). With attackDistance 10: at 0 units it is 2, at 2.5
        // units 1.5, and at 5 or more 1.
        float multiplier = Mathf.Clamp(2f * (1-(Vector3.Distance(unit.transform.position, attackTarget.transform.position) / currentAbility.attackDistance)), 1f, 2f);

        float damage = (damageRanged + levelDmg) * multiplier;

        return new DamageHandler.Damage() { damage = (int)damage, damageType = DamageHandler.DamageType.ranged, attackerUnit = unit, skillUsed = SkillsHandler.SkillType.archery, ability = currentAbility };
    }

    /// <summary>
    /// Builds swordsmanship melee damage and applies it straight to attackTarget.
    /// </summary>
    void DefaultPhysicalMeleeAttack()
    {
        var dmg = DefaultPhysicalMeleeDamage();

        attackTarget.TakeDamage(dmg);
    }
    /// <summary>
    /// With no skill given, the damage uses swordsmanship levels.
    /// </summary>
    public DamageHandler.Damage DefaultPhysicalMeleeDamage()
    {
        return DefaultPhysicalMeleeDamage(SkillsHandler.SkillType.swordsmanship);
    }
    /// <summary>
    /// Damage is the skill-level damage plus the physical damage stat. The skill is also stored on
    /// the Damage as skillUsed.
    /// </summary>
    public DamageHandler.Damage DefaultPhysicalMeleeDamage(SkillsHandler.SkillType skillUsed)
    {
        var damageType = DamageHandler.DamageType.physical;
        int levelDmg = Calculations.DamageFromLevel(unit.levels.GetSkill(skillUsed).GetLevel());
        float damagePhysical = unit.stats.GetStatValue(StatsHandler.StatType.damagePhysical);

        float dmg = levelDmg + damagePhysical;

        return new DamageHandler.Damage() { damage = (int)dmg, damageType = damageType, attackerUnit = unit, skillUsed = skillUsed, ability = currentAbility };
    }

    /// <summary>
    /// The monster version of the direct melee hit against attackTarget.
    /// </summary>
    void DefaultMonsterMeleeAttack()
    {
        var dmg = DefaultMonsterMeleeDamage();

        attackTarget.TakeDamage(dmg);
    }
    /// <summary>
    /// Level damage comes from the NPC's own level, not from a skill. The physical accuracy stat
    /// goes into attackerAccuracy, and skillUsed is left unset.
    /// </summary>
    DamageHandler.Damage DefaultMonsterMeleeDamage()
    {
        var damageType = DamageHandler.DamageType.physical;
        int levelDmg = Calculations.DamageFromLevel(unit.unitNpc.level);
        float damagePhysical = unit.stats.GetStatValue(StatsHandler.StatType.damagePhysical);
        float accuracyPhysical = unit.stats.GetStatValue(StatsHandler.StatType.accuracyPhysical);

        float dmg = levelDmg + damagePhysical;

        return new DamageHandler.Damage() { damage = (int)dmg, damageType = damageType, attackerUnit = unit, ability = currentAbility, attackerAccuracy = accuracyPhysical };
    }
    #endregion

    #region ATTACK FUNCTIONS 


    /// <summary>
    /// Same as the two-argument overload with no animation override.
    /// </summary>
    public void SelectAbility(int id)
    {
        SelectAbility(id, 0);
    }
    public void SelectAbility(int abilityId, int _overrideAbilityAnimation)
    {
        // Player selection is ignored while input is disabled.
        if (player != null && Player.instance.inputs.disableInput)
        {
            //feels random but prevents casting when dead plus dialog during cast
            return;
        }
        // An ability marked cannotBeCancelled locks the selection until it ends.
        if (selectedAbility != null && selectedAbility.cannotBeCancelled)
        {
            return;
        }

        //this is not perfect
        overrideAbilityAnimation = _overrideAbilityAnimation;
        // A zero position makes Chase's "target moved more than 1" check pass on its next repath,
        // so a fresh path is computed. A target within 1 unit of the origin would not trigger it.
        previousTargetPosition = Vector3.zero;

        //for player, check overrides (Emberstaff etc)

        if (player != null)
        {
            // Equipment swaps the requested ability: 20 becomes 135 with the Emberstaff, 16
            // becomes 136 and 17 becomes 137 with the matching items. Later checks use the swapped
            // id.
            if (abilityId == 20 && player.equipment.HasItemEquipped(DataLists.Items._336_Emberstaff_)) { abilityId = 135; }
            if (abilityId == 16 && player.equipment.HasItemEquipped(DataLists.Items._353)) { abilityId = 136; }
            if (abilityId == 17 && player.equipment.HasItemEquipped(DataLists.Items._354)) { abilityId = 137; }
        }




        var ability = AbilityHandler.instance.GetAbility(abilityId);

        // The base CanSelectAbility always allows the selection. Subclasses may override it to
        // refuse.
        if (!CanSelectAbility(abilityId, false))
        {
            return;
        }

        selectedAbility = ability;
        UI_UnitSelectedAbility.instance.Add(unit);

        Debug.Log(gameObject.name + " Selecting abi " + abilityId + ", " + overrideAbilityAnimation + "; " + selectedAbility.name);

        if (player != null && selectedAbility != null) //spellbooks
        {
            UI_Spellbook.instance.SetActiveSpell(selectedAbility.abilityId);
            UI_Abilities.instance.SetActiveSpell(selectedAbility.abilityId);
        }


        // The attack starts at once for abilities that need no target, or for instant-cast
        // abilities that are usable now with a valid target. Otherwise Chase starts it once the
        // unit is in range.
        if (!selectedAbility.requiresTarget || (selectedAbility.instantCast && CanUseAbility(selectedAbility.abilityId, true) && HasValidTarget()))
        {
            StartAttack(overrideAbilityAnimation);


        }
    }
    /// <summary>
    /// Base version accepts every id. sendErrorMsg is unused here.
    /// </summary>
    public virtual bool CanSelectAbility(int abilityId, bool sendErrorMsg = false)
    {
        return true;
    }
    /// <summary>
    /// Resets the attack and delay timers and the attacked flag, and drops a missing or dead
    /// target.
    /// </summary>
    public virtual void AttackFinished()
    {
        attackTimer = 0;
        attacked = false;
        attackDelayTimer = 0;

        if (attackTarget == null || attackTarget.dead)
        {
            SetTarget(null);
        }

        if (unit.unitNpc != null)
        {
            // NPCs go back to their default ability only after a melee or use-ability action. The
            // AI then moves to its next action unless a cinematic is running.
            if (unit.unitNpc.currentAction.actionType == NPCAI.AIActionType.MeleeAttack || unit.unitNpc.currentAction.actionType == NPCAI.AIActionType.UseAbility)
            {
                SetDefaultAbility();

                if (!CinematicMaster3000.instance.CinematicActive()) { NPCAI.instance.NextAction(unit.unitNpc); }
            }

        }
        else
        {
            //Player: stop using ABiliite cause singleCast / cooldown
            if (currentAbility.singleCast || currentAbility.cooldown > 0)
            {
                // A single-cast or cooldown ability returns the player to the default ability only
                // if it is still the one selected. A different ability picked during the attack
                // stays selected.
                if (currentAbility.abilityId == selectedAbility.abilityId)
                {
                    SetDefaultAbility();
                }
            }


        }
    }
    /// <summary>
    /// Buffs are checked in order, and the first match wins. Buff 17 gives animation 565 at speed
    /// 2.5. Buff 22 with an amount above 1 gives 589 at speed 1.5. Otherwise the unit runs at its
    /// movementSpeed stat when alwaysRun is set or the goal is more than 3 units away, and walks at
    /// 2.5 when it is closer. Example: 2 units away without alwaysRun means a walk.
    /// </summary>
    public void SetUnitMoveAnimationAndSpeed(Vector3 movingTo, bool alwaysRun)
    {
        if (unit.buffs.HasBuff(17))
        {
            unit.animations.PlayAnimation(565);
            unit.pfinder.SetSpeed(2.5f);
        }
        else if (unit.buffs.HasBuff(22) && unit.buffs.GetBuff(22).amount > 1)
        {
            unit.animations.PlayAnimation(589);
            unit.pfinder.SetSpeed(1.5f);
        }
        else if (Vector3.Distance(unit.transform.position, movingTo) > 3f || alwaysRun)
        {

            unit.animations.PlayAnimation(unit.animations.anim_run);
            unit.pfinder.SetSpeed(unit.stats.GetStatValue(StatsHandler.StatType.movementSpeed));
        }
        else
        {
            unit.animations.PlayAnimation(unit.animations.anim_walk);
            unit.pfinder.SetSpeed(2.5f);
        }
    }

    /// <summary>
    /// Player movement goes through the player's pfinder. NPCs use unitNpc.pfinder instead.
    /// </summary>
    void PlayerChaseMoveTo(Vector3 pos)
    {
        player.pfinder.MoveTo(pos);
    }

    /// <summary>
    /// Called with the frame's timestep, which only feeds recalculatePathTimer.
    /// </summary>
    public void Chase(float timestep)
    {
        // While an attack is running with its delay timer still counting, the unit only turns to
        // face the target (unless the ability sets dontLookAtTarget) and does not move.
        if (attackTimer > 0 && currentAbility != null && !currentAbility.dontLookAtTarget && attackTarget != null && attackDelayTimer > 0)
        {
            unit.LookAtPositionSmooth(attackTarget.transform.position);
            return;
        }

        if (attackTarget != null && !attackTarget.dead)
        {
            float distance = Vector3.Distance(transform.position, attackTarget.transform.position);

            float defaultAttackDistance = this.defaultAttackDistance;
            // The selected ability's own range replaces the default only when both its distance
            // and its id are nonzero.
            if (selectedAbility.attackDistance != 0 && selectedAbility.abilityId != 0)
            {
                defaultAttackDistance = selectedAbility.attackDistance;
            }

            if (distance < defaultAttackDistance)
            {
                // Between tooCloseDistance and the attack range, the unit stops, faces the target
                // and attacks. Too close with the countdown already at zero or below also lands
                // here.
                if (distance > tooCloseDistance || recalculatePathTimer <= 0)
                {
                    if (unit.pfinder.IsMovingTowardsTarget())
                    {
                        unit.pfinder.Stop();
                        unit.animations.PlayAnimation(unit.animations.GetIdleAnimation());
                    }

                    unit.LookAtPositionSmooth(attackTarget.transform.position);

                    if (attackTimer <= 0)
                    {
                        StartAttack(overrideAbilityAnimation);
                        return;
                    }
                }
                else
                {
                    // While too close, the countdown runs in this branch, and the tick that takes
                    // it to zero steps the unit back. Example: timer 0.25 and timestep 0.1 go
                    // 0.15, then 0.05, then -0.05, and the unit backs off on the third tick.
                    recalculatePathTimer -= 1 * timestep;

                    //Only recalculate path every X seconds
                    if (recalculatePathTimer <= 0)
                    {
                        recalculatePathTimer = 0.5f;

                        //Get away from unit if too close
                        if (attackTimer <= 0)
                        {
                            if (player != null)
                            {
                                if (!player.buffs.HasBuff(BuffIds.Root))
                                {
                                    // Picks a retreat point from GetForwardPosition with the yaw
                                    // turned 180 degrees and 5 as its last argument, aiming away
                                    // from where the unit faces. Root stops the move.
                                    var towards = Utils.GetForwardPosition(transform.position, (int)transform.localEulerAngles.y + 180, 5);
                                    PlayerChaseMoveTo(towards);
                                }
                            }
                            else
                            {
                                if (!unit.buffs.HasBuff(BuffIds.Root))
                                {
                                    unit.pfinder.SetWalking(false);
                                    unit.unitNpc.pfinder.MoveTo(Utils.GetForwardPosition(transform.position, (int)transform.localEulerAngles.y + 180, 5));
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                // Out of range, the path to the target is recomputed at most every 0.2 seconds.
                recalculatePathTimer -= 1 * timestep;

                if (recalculatePathTimer <= 0)
                {
                    recalculatePathTimer = 0.2f;

                    // A repath happens only if the target has moved more than 1 unit since the
                    // last one.
                    if (Vector3.Distance(previousTargetPosition, attackTarget.transform.position) > 1)
                    {
                        // The position is recorded before the delay and Root checks, so a move
                        // skipped for those reasons is not retried until the target moves another
                        // unit.
                        previousTargetPosition = attackTarget.transform.position;

                        if (attackDelayTimer <= 0)
                        {
                            if (player != null)
                            {
                                if (!player.buffs.HasBuff(BuffIds.Root))
                                {
                                    PlayerChaseMoveTo(attackTarget.transform.position);
                                }
                            }
                            else
                            {
                                if (!unit.buffs.HasBuff(BuffIds.Root))
                                {
                                    unit.pfinder.SetWalking(false);
                                    unit.unitNpc.pfinder.MoveTo(attackTarget.transform.position);
                                }
                            }
                        }


                    }
                }
            }
        }
        else
        {
            // With no live target, any pending attack is cancelled and the target is cleared.
            AttemptCancelAttack();
            SetTarget(null);
        }
    }

    #endregion
}
