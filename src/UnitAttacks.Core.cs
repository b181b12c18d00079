using System;
using UnityEngine;


public partial class UnitAttacks : MonoBehaviour
{
    public Unit unit;
    public Player player;

    public Unit attackTarget;
    public AbilityHandler.Ability currentAbility;
    public AbilityHandler.Ability selectedAbility;
    public int previousAbilityId;

    // An attack runs while attackTimer > 0. The hit lands when attackDelayTimer (the wind-up) runs
    // out; the rest of attackTimer is the recovery before the next attack.
    public float attackTimer;
    public float attackDelayTimer;
    public bool attacked;

    public float recalculatePathTimer;
    public Vector3 previousTargetPosition;
    public int overrideAbilityAnimation;

    public Action<int> OnUseAbility;

    void Awake()
    {
        // The unit (NPC or Player) is on the same object; NPCs also set it after adding this.
        unit = GetComponent<Unit>();
        player = GetComponent<Player>();
    }

    public virtual void Start()
    {
        if (selectedAbility == null)
        {
            selectedAbility = AbilityHandler.instance.GetAbility(0);
        }
    }

    void Update()
    {
        UpdateAttacks();
    }

    public virtual void UpdateAttacks()
    {
        // Cooldowns count down every frame; an entry is removed when it runs out, so an ability is
        // on cooldown exactly while it has an entry.
        for (int i = abilityCooldowns.Count - 1; i >= 0; i--)
        {
            abilityCooldowns[i].cooldown -= Time.deltaTime;
            if (abilityCooldowns[i].cooldown <= 0)
            {
                abilityCooldowns.RemoveAt(i);
            }
        }

        if (attackTimer <= 0)
        {
            return;
        }
        if (unit.dead)
        {
            ForceResetAttack();
            return;
        }

        if (!attacked)
        {
            attackDelayTimer -= Time.deltaTime;
            if (attackDelayTimer <= 0)
            {
                attackDelayTimer = 0;
                AbilityAttackHit();

                // The hit may have reset the attack (no ability, target gone, out of ammo).
                if (attackTimer <= 0)
                {
                    return;
                }
            }
        }

        attackTimer -= Time.deltaTime;
        if (attackTimer <= 0)
        {
            AttackFinished();
        }
    }

    public void StartAttack(int _overrideAbilityAnimation)
    {
        // A newly selected ability cuts a swing that is still winding up, so the swing's hit cannot
        // clear the consumable chosen for it; after the hit it waits for the recovery.
        AttemptCancelAttack();
        if (attackTimer > 0 || selectedAbility == null)
        {
            return;
        }
        if (selectedAbility.requiresTarget && !HasValidTarget())
        {
            return;
        }
        // An ability that cannot be paid for is dropped, so a chase does not retry it every frame.
        if (!CanUseAbility(selectedAbility.abilityId, true))
        {
            SetDefaultAbility();
            return;
        }

        currentAbility = selectedAbility;
        overrideAbilityAnimation = _overrideAbilityAnimation;
        attacked = false;

        // The NPC's basic attack uses its own attack speed and delay; everything else uses the
        // ability's attack time, with the hit halfway through it (at once for instant casts).
        NPC npc = unit.unitNpc;
        attackTimer = currentAbility.attackTime;
        if (npc != null && currentAbility.abilityId == 0)
        {
            attackTimer = npc.attackTime / npc.attackSpeedMultiplier;
        }
        if (attackTimer <= 0)
        {
            attackTimer = 0.1f;
        }

        if (currentAbility.instantCast)
        {
            attackDelayTimer = 0;
        }
        else if (npc != null)
        {
            attackDelayTimer = Mathf.Min(npc.attackDelayTime, attackTimer);
        }
        else
        {
            attackDelayTimer = attackTimer * 0.5f;
        }

        StartAttackEffects();
    }

    public virtual void StartAttackEffects()
    {
        if (!currentAbility.dontLookAtTarget && attackTarget != null)
        {
            unit.LookAtPosition(attackTarget.transform.position);
        }

        // Animation: the override from SelectAbility, else the weapon's attack animation for its own
        // ability, else a random attack animation of the NPC for its basic attack.
        int anim = overrideAbilityAnimation;
        if (anim == 0 && player != null)
        {
            ItemHandler.Item weapon = player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon);
            if (weapon != null && weapon.abilityId == currentAbility.abilityId)
            {
                anim = weapon.useAnimation;
            }
        }
        if (anim == 0 && unit.unitNpc != null && currentAbility.abilityId == 0 && unit.animations.anim_attack.Count > 0)
        {
            anim = Utils.PickRandomItemFromList(unit.animations.anim_attack);
        }
        if (anim != 0)
        {
            unit.animations.PlayAnimation(anim, 1f, true);
            unit.animations.ResetAnimationToIdle(attackTimer, anim);
        }

        if (unit.unitNpc != null && unit.unitNpc.sfxAttack.Count > 0)
        {
            AudioHandler.instance.PlaySound(Utils.PickRandomItemFromList(unit.unitNpc.sfxAttack), transform.position);
        }

        // Casting anything but the weapon's attack shows the player's action bar until it ends.
        if (player != null && !currentAbility.weaponAbility && !currentAbility.instantCast)
        {
            UI_HUD.instance.ActivateActionTimer(currentAbility.name, attackTimer);
        }
    }

    /// <summary>
    /// Stops the attack at once, hit or not; currentAbility is kept.
    /// </summary>
    public void ForceResetAttack()
    {
        attackTimer = 0;
        attackDelayTimer = 0;
        attacked = false;

        if (player != null)
        {
            UI_HUD.instance.DeactivateActionTimer();
        }
    }

    /// <summary>
    /// Cancels an attack that is still winding up, unless its ability cannot be cancelled. Once the
    /// hit has landed the recovery runs on, so cancelling cannot skip it.
    /// </summary>
    public void AttemptCancelAttack()
    {
        if (attackTimer <= 0 || attacked)
        {
            return;
        }
        if (currentAbility != null && currentAbility.cannotBeCancelled)
        {
            return;
        }
        ForceResetAttack();
    }

    public void SetTarget(Unit target)
    {
        attackTarget = target;

        // Zero forces the next chase to re-path at once.
        previousTargetPosition = Vector3.zero;
        recalculatePathTimer = 0;
    }

    public bool HasValidTarget()
    {
        return attackTarget != null && !attackTarget.dead;
    }

    /// <summary>
    /// Cooldown, mana (unless a free cast, as in AbilityAttackHit), special power and, for the
    /// player, ingredients.
    /// </summary>
    public bool CanUseAbility(int abilityId, bool sendErrorMsg = false)
    {
        AbilityHandler.Ability ability = AbilityHandler.instance.GetAbility(abilityId);
        if (ability == null)
        {
            return false;
        }

        bool freeCast = false;
        if (player != null)
        {
            ItemHandler.Item weapon = player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon);
            freeCast = (weapon != null && weapon.abilityId == abilityId) || player.buffs.HasBuff(59);
        }

        string error = null;
        if (abilityCooldowns.Exists(c => c.abilityId == abilityId))
        {
            error = ability.name + " is not ready yet!";
        }
        else if (!freeCast && unit.currentMana < ability.manaRequirement)
        {
            error = "You don't have enough mana to cast " + ability.name + "!";
        }
        else if (unit.currentSpecialPower < ability.specialPowerRequirement)
        {
            error = "You don't have enough special power!";
        }
        else if (player != null && ability.spellIngredients.Exists(s => !UI_Inventory.instance.HasItem(s.itemId, s.amount)))
        {
            error = "You don't have the ingredients to cast " + ability.name + "!";
        }

        if (error != null && sendErrorMsg && player != null)
        {
            UI_Chatbox.instance.AddChatMessage(error, UI_Chatbox.MessageType.gameplay);
        }
        return error == null;
    }

    public void SetAbilityCooldown(AbilityHandler.Ability ability)
    {
        SetAbilityCooldown(ability.abilityId, ability.cooldown);
    }
    public void SetAbilityCooldown(int abilityId, float cooldown)
    {
        // One entry per ability: setting it again replaces the time left.
        AbilityHandler.AbilityCooldown cd = abilityCooldowns.Find(c => c.abilityId == abilityId);
        if (cd == null)
        {
            abilityCooldowns.Add(new AbilityHandler.AbilityCooldown { abilityId = abilityId, cooldown = cooldown });
        }
        else
        {
            cd.cooldown = cooldown;
        }
    }

    public virtual void SetDefaultAbility()
    {
        selectedAbility = AbilityHandler.instance.GetAbility(0);
        overrideAbilityAnimation = 0;
    }

    public virtual void LearnAbility(int abilityId)
    {
        if (!learnedAbilities.Contains(abilityId))
        {
            learnedAbilities.Add(abilityId);
        }
    }

    /// <summary>
    /// After a weapon swap, a weapon or special attack that is selected gives way to the new
    /// weapon's default ability.
    /// </summary>
    public void ChangeWeapon()
    {
        AttemptCancelAttack();
        if (selectedAbility == null || selectedAbility.weaponAbility || selectedAbility.specialPowerRequirement > 0)
        {
            SetDefaultAbility();
        }
        UpdateSpec();
    }

    public virtual void UpdateSpec()
    {
    }
}
