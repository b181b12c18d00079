/*
 * Holds one combatant's shared state (team, health, mana, special power, buffs, stats and combat
 * timer) and runs its heal and damage pipeline. Outside code drives it through UnitUpdate each
 * frame and BaseCombatTick250 on a quarter-second step, which run regeneration and count down
 * combat. TakeDamage sorts a hit into a heal, a forwarded network hit, an area split or a direct
 * hit. A direct hit is calculated, modified, clamped, applied through AddHealth and can end in
 * Death. Every health change passes through SetHealth, which clamps and refreshes the health bar.
 * SetupUnit creates stats and the path finder that most methods read.
 */
using FenreTo;
using Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Unit : MonoBehaviour
{
	/// <summary>
	/// Compared for equality in OnUnitTakeDamage to choose which nearby NPCs receive support
	/// projectiles.
	/// </summary>
	public int team;

	public string name;

	public List<int> unitTags = new List<int>();

	public UnitPathFinder pfinder;

	/// <summary>
	/// Together with buff 103, SetHealth keeps health at 1 or more, so the below-1 death checks in
	/// TakeDamage cannot pass.
	/// </summary>
	public bool godmode;

	/// <summary>
	/// Checked only after the heal branch in TakeDamage, so an immune unit can still be healed.
	/// </summary>
	public bool immuneToDamage;

	public UnitAnimations animations;

	public UnitSkills levels;

	/// <summary>
	/// Set by Death; once true, TakeDamage ignores both hits and heals.
	/// </summary>
	public bool dead;

	[HideInInspector]
	public Vector3 knockbackToPos;

	[HideInInspector]
	public float knockedBackTimer;

	/// <summary>
	/// SetHealth keeps this between 0 and the health stat.
	/// </summary>
	public float currentHealth;

	/// <summary>
	/// AddSpecialPower keeps this between 0 and 100.
	/// </summary>
	public float currentSpecialPower;

	/// <summary>
	/// AddMana keeps this between 0 and the mana stat.
	/// </summary>
	public float currentMana;

	public NPC unitNpc;

	public Player unitPlayer;

	public UnitBuffs buffs;

	public UnitStats stats;

	public UnitAttacks attacks;

	public GameObject unitModel;

	[HideInInspector]
	public Vector3 height;

	/// <summary>
	/// CombatStart sets this to 10 and each BaseCombatTick250 subtracts 0.25, so 40 ticks without a
	/// hit end combat and run CombatEnd once.
	/// </summary>
	public float inCombatTimer;

	/// <summary>
	/// Counted down by real seconds in UnitUpdate until it is no longer positive.
	/// </summary>
	public float canPlayTakehitSfx;

	/// <summary>
	/// The regeneration timers start at 0, so the first BaseCombatTick250 fires every regeneration
	/// step at once.
	/// </summary>
	private float manaRegenTimer;

	private float healthRegenTimer;

	private float powerRegenTimer;

	private Vector3 lookAtPosition;

	/// <summary>
	/// Seconds left for the smooth turn in UnitUpdate; only time spent not following a path counts
	/// down.
	/// </summary>
	private float lookAtPositionTimer;

	/// <summary>
	/// String-keyed integer counters; a key never set reads as 0 through GetVariableIntValue.
	/// </summary>
	public Dictionary<string, int> unitVariables = new Dictionary<string, int>();

	/// <summary>
	/// Each distinct unit that landed a non-heal hit, recorded before the damage is calculated.
	/// </summary>
	public List<Unit> attackerUnits = new List<Unit>();

	/// <summary>
	/// Invoked at the end of Death, after other units have dropped this one as a target.
	/// </summary>
	public Action<Unit> onUnitDeath;

	/// <summary>
	/// At most one temporary model per hand: showing a new one destroys the previous one first.
	/// </summary>
	private GameObject temporaryHandItemModel;

	private GameObject temporaryOffHandItemModel;

	public bool isNetworkPlayer;

	/// <summary>
	/// Fractional mana carried between ManaRegen steps until at least one whole point has built up.
	/// </summary>
	public float currentManaRegenAmount;

	public int GetTeam()
	{
		return team;
	}

	public void SetTeam(int i)
	{
		team = i;
	}

	public bool IsInCombat()
	{
		return inCombatTimer > 0f;
	}

	public virtual void Teleport(Vector3 vector3)
	{
		base.transform.position = vector3;
	}

	/// <summary>
	/// Melee and ranged hits use the defence skill level, magic uses the magic skill level, and any
	/// other type gives 0.
	/// </summary>
	public int GetDefenceLevel(DamageHandler.DamageType t)
	{
		if (t == DamageHandler.DamageType.melee || t == DamageHandler.DamageType.ranged)
		{
			return levels.GetSkill(SkillsHandler.SkillType.defence).GetLevel();
		}
		if (t == DamageHandler.DamageType.magic)
		{
			return levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel();
		}
		return 0;
	}

	/// <summary>
	/// Uses AddComponent, so calling it twice adds a second path finder component.
	/// </summary>
	public void SetupUnit()
	{
		stats = new UnitStats();
		stats.unit = this;
		pfinder = base.gameObject.AddComponent<UnitPathFinder>();
		pfinder.unit = this;
	}

	/// <summary>
	/// Example: 95 plus 10 gives 105, which is cut to 100. Negative values drain power and stop at
	/// 0.
	/// </summary>
	public virtual void AddSpecialPower(int v)
	{
		currentSpecialPower += v;
		if (currentSpecialPower > 100f)
		{
			currentSpecialPower = 100f;
		}
		if (currentSpecialPower < 0f)
		{
			currentSpecialPower = 0f;
		}
		UI_Healthbars.instance.UpdateUnitSpecial(this);
	}

	/// <summary>
	/// The pool is clamped to the mana stat. A hit splash appears only for a player, only on a gain
	/// that did not fill the pool, and only when the gain exceeds 5% of the maximum or buff 29 is
	/// present. Example: with a maximum of 200 the threshold is 10, so +12 from 50 shows a splash
	/// and +8 does not.
	/// </summary>
	public virtual void AddMana(int amount)
	{
		float statValue = stats.GetStatValue(StatsHandler.StatType.mana);
		currentMana += amount;
		if (currentMana > statValue)
		{
			currentMana = statValue;
		}
		if (currentMana < 0f)
		{
			currentMana = 0f;
		}
		UI_Healthbars.instance.UpdateUnitMana(this);
		if (amount > 0 && currentMana < statValue && unitPlayer != null)
		{
			if ((float)amount > statValue * 0.05f || buffs.HasBuff(29))
			{
				HitSplashHandler.instance.CreateUnitHitSplash(this, amount, 1);
			}
		}
	}

	/// <summary>
	/// The order matters. Health is clamped to the maximum, then floored at 0, then trait 11 caps a
	/// player at half the maximum cut to an integer, and last godmode or buff 103 raises it to at
	/// least 1. Example: maximum 151 with trait 11 caps health at 75.
	/// </summary>
	public virtual void SetHealth(float health)
	{
		currentHealth = health;
		if (currentHealth > stats.GetStatValue(StatsHandler.StatType.health))
		{
			currentHealth = stats.GetStatValue(StatsHandler.StatType.health);
		}
		if (currentHealth < 0f)
		{
			currentHealth = 0f;
		}
		if (unitPlayer != null && Traits.instance.HasTrait(11) && currentHealth > stats.GetStatValue(StatsHandler.StatType.health) * 0.5f)
		{
			currentHealth = (int)(stats.GetStatValue(StatsHandler.StatType.health) * 0.5f);
		}
		if (godmode || buffs.HasBuff(103))
		{
			if (currentHealth < 1f)
			{
				currentHealth = 1f;
			}
		}
		UI_Healthbars.instance.UpdateUnitHealth(this);
	}

	/// <summary>
	/// A positive amount does nothing at full health, is blocked entirely by buff 92, and is halved
	/// by buff 114. A negative amount passes through unchanged. Example: healing 15 with buff 114
	/// adds 7.5 while the splash shows 7.
	/// </summary>
	public virtual void AddHealth(float amount)
	{
		if (amount > 0f && currentHealth == stats.GetStatValue(StatsHandler.StatType.health))
		{
			return;
		}
		if (amount > 0f && buffs.HasBuff(92))
		{
			GFXHandler.instance.PlayEffect(149, base.transform.position);
			AudioHandler.instance.PlaySound(852, base.transform.position);
			UI_NPCChatBubbles.instance.AddChatBubbleNoName("A curse prevents you from healing!", base.transform, true);
			return;
		}
		if (amount > 0f && buffs.HasBuff(114))
		{
			amount *= 0.5f;
		}
		HitSplashHandler.instance.CreateUnitHitSplash(this, (int)amount, 0);
		SetHealth(currentHealth + amount);
	}

	/// <summary>
	/// Each call counts as 0.25 seconds. All timers here step by that fixed amount rather than by
	/// Time.deltaTime, so calling it at another rate changes regeneration and combat length.
	/// </summary>
	public void BaseCombatTick250()
	{
		ManaRegen();
		HealthRegen();
		PowerRegen();
		if (inCombatTimer > 0f)
		{
			inCombatTimer -= 0.25f;
			if (inCombatTimer <= 0f)
			{
				CombatEnd();
			}
		}
	}

	/// <summary>
	/// Affects player units only. The unit leaves animation 1040 for idle. Trait 252 heals 20% of
	/// maximum health, at least 1, through AddHealth, so curse and halving still apply. Example:
	/// maximum 30 heals 6; maximum 3 gives 0.6, raised to 1.
	/// </summary>
	private void CombatEnd()
	{
		if (IsPlayer())
		{
			if (Traits.instance.HasTrainerTrait(SkillsHandler.SkillType.woodcutting, 1) && !Player.instance.buffs.HasBuff(75))
			{
				Player.instance.buffs.AddBuff(75);
			}
			if (unitPlayer.animations.easyAnimator.currentanimationId == 1040)
			{
                unitPlayer.animations.PlayAnimation(unitPlayer.animations.GetIdleAnimation());
            }
			if (Traits.instance.HasTrait(252))
			{
				int amount = (int)Math.Max(1f, stats.GetStatValue(StatsHandler.StatType.health) * 0.2f);
				AddHealth(amount);
			}
		}
	}

	public void CombatStart()
    {
        // The trait 251 buffs are granted only when entering combat from outside it, not when a
        // later hit refreshes the timer.
        if (inCombatTimer <= 0f && IsPlayer() && Traits.instance.HasTrait(251))
        {
            if (!buffs.HasBuff(5))
			{
                buffs.AddBuff(5, 3f, 2f);
            }
			if (!buffs.HasBuff(32))
			{
                buffs.AddBuff(32, 15f, 2f);
            }
        }
        // Buff 75 may be added by CombatEnd and is dropped whenever combat starts.
        if (buffs.HasBuff(75))
		{
            buffs.RemoveBuffs(75);
        }

		inCombatTimer = 10f;
    }

	/// <summary>
	/// Called from outside each frame. Knockback movement and the smooth turn toward lookAtPosition
	/// both scale with Time.deltaTime.
	/// </summary>
	public void UnitUpdate()
	{
		if (canPlayTakehitSfx > 0f)
		{
			canPlayTakehitSfx -= 1f * Time.deltaTime;
		}
		if (buffs.HasBuff(7))
		{
			base.transform.position = Vector3.MoveTowards(base.transform.position, knockbackToPos, 15f * Time.deltaTime);
		}
		if (lookAtPositionTimer > 0f && !pfinder.IsMovingTowardsTarget())
		{
			lookAtPositionTimer -= 1f * Time.deltaTime;
			// LookAt runs only to find the target yaw. The rotation then starts again from the
			// saved one and turns by at most rotationSpeed degrees per second, keeping yaw only so
			// the unit never tilts.
			Quaternion rotation = base.transform.rotation;
			base.transform.LookAt(lookAtPosition);
			Quaternion to = Quaternion.Euler(0f, base.transform.localEulerAngles.y, 0f);
			base.transform.rotation = Quaternion.RotateTowards(rotation, to, pfinder.rotationSpeed * Time.deltaTime);
			base.transform.rotation = Quaternion.Euler(0f, base.transform.localEulerAngles.y, 0f);
		}
	}

	public void LookAtPositionSmooth(Vector3 position)
	{
		lookAtPosition = position;
		lookAtPositionTimer = 1f;
	}

	public void LookAtPosition(Vector3 position)
	{
		base.transform.LookAt(position);
		base.transform.rotation = Quaternion.Euler(0f, base.transform.eulerAngles.y, 0f);
	}

	/// <summary>
	/// Borrows the transform to find a point one unit ahead at the given yaw, restores the old
	/// rotation, and lets UnitUpdate turn toward that point over the next second.
	/// </summary>
	public void SetRotationSlerp(float yRot)
	{
		Quaternion rotation = base.transform.rotation;
		base.transform.rotation = Quaternion.Euler(0f, yRot, 0f);
		lookAtPosition = base.transform.position + base.transform.forward;
		lookAtPositionTimer = 1f;
		base.transform.rotation = rotation;
	}

	public void CancelLookAt()
	{
		lookAtPositionTimer = 0f;
	}

	/// <summary>
	/// Stops pathing and makes every unit in UnitHandler that targets this one cancel its attack
	/// and clear its target. It does not change health or destroy the object.
	/// </summary>
	public virtual void Death(DamageHandler.Damage damage)
	{
		dead = true;
		pfinder.Stop();
		foreach (Unit unit in UnitHandler.instance.units)
		{
			if (unit != null && unit.attacks.attackTarget != null && unit.attacks.attackTarget.Equals(this))
			{
				unit.attacks.AttemptCancelAttack();
				unit.attacks.SetTarget(null);
			}
		}
		if (onUnitDeath != null)
		{
			onUnitDeath(this);
		}
	}

	/// <summary>
	/// A missing key starts at 1.
	/// </summary>
	internal void IncreaseVariable(string v)
	{
		if (unitVariables.ContainsKey(v))
		{
			unitVariables[v]++;
			return;
		}
		unitVariables.Add(v, 1);
	}

	internal void SetVariable(string v, int i)
	{
		if (unitVariables.ContainsKey(v))
		{
			unitVariables[v] = i;
			return;
		}
		unitVariables.Add(v, i);
	}

	internal int GetVariableIntValue(string v)
	{
		if (unitVariables.ContainsKey(v))
		{
			return unitVariables[v];
		}
		return 0;
	}

	public void Knockback(float amount, Vector3 from, float time)
	{
		Knockback(amount, from, time, -1, true);
	}

	/// <summary>
	/// NPCs with controlImmune and units with buff 8 ignore knockback. Otherwise the unit faces the
	/// source, steps amount units backward, snaps to the nearest grid node and uses the last point
	/// of a path there, so it only lands where it can reach. If that end lies more than twice
	/// amount away, the unit stays put. Example: amount 3 with a path ending 7 away keeps the
	/// current position.
	/// </summary>
	public void Knockback(float amount, Vector3 from, float time, int animation, bool rotate = true)
	{
		if (unitNpc != null && unitNpc.controlImmune)
		{
			return;
		}
		if (buffs.HasBuff(8))
		{
			return;
		}
		attacks.AttemptCancelAttack();
		pfinder.Stop();
		Quaternion rotation = base.transform.rotation;
		// Facing the source makes a negative step along forward point away from it.
		base.transform.LookAt(from);
		base.transform.rotation = Quaternion.Euler(0f, base.transform.localEulerAngles.y, 0f);
		knockbackToPos = RayCasterGrid.instance.FindNearestNode(base.transform.position + base.transform.forward * (0f - amount)).Value;
		knockbackToPos = RayCasterGrid.instance.CalculatePath(base.transform.position, knockbackToPos).Last();
		if (!rotate)
		{
			base.transform.rotation = rotation;
		}
		if (Vector3.Distance(base.transform.position, knockbackToPos) > amount * 2f)
		{
			knockbackToPos = base.transform.position;
		}
		knockedBackTimer = time;
		// Buff 7 lasts time seconds and is what UnitUpdate checks to slide the unit toward
		// knockbackToPos.
		buffs.AddBuff(7, time);
		if (unitNpc != null)
		{
			NPCAI.instance.ResetCycle(unitNpc);
			if (animation == -1)
			{
				// With no animation given, an NPC uses its knockback animation, or its idle
				// animation when that id is 0.
				NPCAI.instance.SetNpcAnimation(unitNpc, (unitNpc.animations.anim_knockback == 0) ? unitNpc.animations.GetIdleAnimation() : unitNpc.animations.anim_knockback, true);
			}
			else
			{
				NPCAI.instance.SetNpcAnimation(unitNpc, animation, true);
			}
		}
		else if (unitPlayer != null)
		{
			unitPlayer.commands.ForceClearCommands();
			unitPlayer.attacks.AttemptCancelAttack();
			if (animation == -1)
			{
				// With no animation given, a player plays animation 57.
				unitPlayer.animations.PlayAnimation(57);
			}
			else
			{
				unitPlayer.animations.PlayAnimation(animation);
			}
		}
	}

	public virtual void ShowTemporaryHandItem(string itemId)
	{
		ShowTemporaryHandItem(itemId, 1f);
	}

	public virtual void ShowTemporaryOffHandItem(string itemId)
	{
		ShowTemporaryOffHandItem(itemId, 1f);
	}

	/// <summary>
	/// A missing prefab makes Resources.Load return null, and Unity's Instantiate then throws,
	/// which sends control to the second attempt with the custom folder. The model is parented to
	/// the main hand, zeroed locally, and destroyed after time seconds.
	/// </summary>
	public virtual void ShowTemporaryHandItem(string itemId, float time)
	{
		if (temporaryHandItemModel != null)
		{
			UnityEngine.Object.Destroy(temporaryHandItemModel);
		}
		try
		{
			GameObject gameObject = UnityEngine.Object.Instantiate((GameObject)Resources.Load("TemporaryHandItems/" + itemId, typeof(GameObject)));
			gameObject.transform.SetParent(GetMainHandTransform());
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			temporaryHandItemModel = gameObject;
			UnityEngine.Object.Destroy(temporaryHandItemModel, time);
		}
		catch (Exception ex)
		{
			if (CBDebug.instance.debug)
			{
				Debug.Log("TemporaryHandItem " + itemId + " not found " + ex);
			}
			try
			{
				// This attempt parents to the unit root first and then moves the model to the hand
				// transform.
				GameObject gameObject2 = UnityEngine.Object.Instantiate(Resources.Load("TemporaryHandItemsCustom/" + itemId, typeof(GameObject)), base.transform) as GameObject;
				gameObject2.transform.SetParent(GetMainHandTransform());
				gameObject2.transform.localPosition = Vector3.zero;
				gameObject2.transform.localRotation = Quaternion.identity;
				temporaryHandItemModel = gameObject2;
				UnityEngine.Object.Destroy(temporaryHandItemModel, time);
			}
			catch
			{
				Debug.Log("Temporary weapon model " + itemId + " not found");
			}
		}
	}

	/// <summary>
	/// Mirrors ShowTemporaryHandItem, using the off hand and its own stored model.
	/// </summary>
	public virtual void ShowTemporaryOffHandItem(string itemId, float time)
	{
		if (temporaryOffHandItemModel != null)
		{
			UnityEngine.Object.Destroy(temporaryOffHandItemModel);
		}
		try
		{
			GameObject gameObject = UnityEngine.Object.Instantiate((GameObject)Resources.Load("TemporaryHandItems/" + itemId, typeof(GameObject)));
			gameObject.transform.SetParent(GetOffHandTransform());
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			temporaryOffHandItemModel = gameObject;
			UnityEngine.Object.Destroy(temporaryOffHandItemModel, time);
		}
		catch (Exception ex)
		{
			if (CBDebug.instance.debug)
			{
				Debug.Log("TemporaryHandItem " + itemId + " not found " + ex);
			}
			try
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate(Resources.Load("TemporaryHandItemsCustom/" + itemId, typeof(GameObject)), base.transform) as GameObject;
				gameObject2.transform.SetParent(GetOffHandTransform());
				gameObject2.transform.localPosition = Vector3.zero;
				gameObject2.transform.localRotation = Quaternion.identity;
				temporaryOffHandItemModel = gameObject2;
				UnityEngine.Object.Destroy(temporaryOffHandItemModel, time);
			}
			catch
			{
				Debug.Log("Temporary weapon model " + itemId + " not found");
			}
		}
	}

	/// <summary>
	/// Falls back to the unit's root transform when no "EQ_Head" child is found, so callers always
	/// receive a transform.
	/// </summary>
	public Transform GetHeadTransform()
	{
		Transform transform = TransformDeepChildExtension.FindDeepChild(base.transform, "EQ_Head");
		if (transform != null)
		{
			return transform;
		}
		return base.transform;
	}

	public Vector3 GetHeadPosition()
	{
		return GetHeadTransform().position;
	}

	public Transform GetMainHandTransform()
	{
		Transform transform = TransformDeepChildExtension.FindDeepChild(base.transform, "MainHandPosition");
		if (transform != null)
		{
			return transform;
		}
		return base.transform;
	}

	public Transform GetOffHandTransform()
	{
		Transform transform = TransformDeepChildExtension.FindDeepChild(base.transform, "OffHandPosition");
		if (transform != null)
		{
			return transform;
		}
		return base.transform;
	}

	public Vector3 GetMainHandPosition()
	{
		return GetMainHandTransform().position;
	}

	public Vector3 GetOffHandPosition()
	{
		Transform transform = TransformDeepChildExtension.FindDeepChild(base.transform, "OffHandPosition");
		if (transform != null)
		{
			return transform.position;
		}
		return base.transform.position;
	}

	/// <summary>
	/// Both foot lookups fall back to the unit's root position.
	/// </summary>
	public Vector3 GetRightFootPosition()
	{
		Transform transform = TransformDeepChildExtension.FindDeepChild(base.transform, "RightFootPosition");
		if (transform != null)
		{
			return transform.position;
		}
		return base.transform.position;
	}

	public Vector3 GetLeftFootPosition()
	{
		Transform transform = TransformDeepChildExtension.FindDeepChild(base.transform, "LeftFootPosition");
		if (transform != null)
		{
			return transform.position;
		}
		return base.transform.position;
	}

	/// <summary>
	/// Guards come first: null and dead. Heal-flagged damage is handled next: ignored for network
	/// players, blocked by buff 92, otherwise its effects are applied and it is added as health.
	/// Then come immunity, forwarding to the owning client for network players, and area splitting.
	/// Only after these does a hit go through calculation and modifiers.
	/// </summary>
	public virtual void TakeDamage(DamageHandler.Damage damage)
	{
		if (damage == null)
		{
			return;
		}
		if (dead)
		{
			return;
		}
		if (damage.damageFlags != null && damage.damageFlags.heal)
		{
			if (isNetworkPlayer)
			{
				return;
			}
			if (buffs.HasBuff(92))
			{
				GFXHandler.instance.PlayEffect(149, base.transform.position);
				AudioHandler.instance.PlaySound(852, base.transform.position);
				UI_NPCChatBubbles.instance.AddChatBubbleNoName("A curse prevents you from healing!", base.transform, true);
				return;
			}
			float num2 = damage.damage;
			DamageEffects(damage);
			AddHealth(num2);
			if (damage.attackerUnit != null)
			{
				UI_Chatbox.instance.ShowDamage((int)num2, damage, this);
			}
			return;
		}
		if (immuneToDamage)
		{
			return;
		}
		if (isNetworkPlayer)
		{
			// The local copy takes no health change; the hit is sent by RPC with the network
			// player's actor id.
			RPCSender.instance.TakeDamage(damage, GetComponent<NetworkPlayer>().actorId);
			return;
		}
		if (damage.damageFlags != null && damage.damageFlags.aoeDamage)
		{
			// The flag is cleared before the damage goes to DamageHandler.AoeDamage, so if that
			// same damage object reaches TakeDamage again it takes the normal path instead of
			// spreading again.
			damage.damageFlags.aoeDamage = false;
			DamageHandler.instance.AoeDamage(damage, base.transform.position, damage.damageFlags.aoeDamageRadius);
			return;
		}
		if (damage.attackerUnit != null && !attackerUnits.Contains(damage.attackerUnit))
		{
			attackerUnits.Add(damage.attackerUnit);
		}
		// Everything after this reads modifiedDamage from the calculated result.
		damage = DamageHandler.instance.CalculateDamageTaken(damage, this);

		DamageEffects(damage);
		// DamageEffects has already run, so a knockback in this same hit is still stopped by buff
		// 8 before the buff is used up here.
		if (buffs.HasBuff(8))
		{
			buffs.RemoveBuffs(8);
			AudioHandler.instance.PlaySound(82, base.transform.position);
			HitSplashHandler.instance.CreateSpecialHitsplash(this, 0);
			if (unitPlayer != null)
			{
                unitPlayer.attacks.ForceResetAttack();
			}
		}
		// Player hits on NPCs: trait 24 multiplies by 1.5 and truncates. NPC type 9200 takes
		// nothing unless the player has item 9300 or 9301 equipped.
		if (IsNpc() && damage.modifiedDamage != 0f && damage.attackerUnit != null && damage.attackerUnit.unitPlayer != null)
		{
			if (Traits.instance.HasTrait(24))
			{
				damage.modifiedDamage = (int)((float)damage.modifiedDamage * 1.5f);
			}
			if (unitNpc.npcTypeId == 9200 && !Player.instance.equipment.HasItemEquipped(9300) && !Player.instance.equipment.HasItemEquipped(9301))
			{
				damage.modifiedDamage = 0f;
				UI_HitSplashes.instance.AddSpecialHitsplat(base.transform, "Immune!", Color.white);
			}
		}
		if (IsNpc() && unitNpc.npcTypeId == 1487 && damage.attackerUnit != null)
		{
			// A positive dot product means the attacker is in front of NPC type 1487, which
			// cancels the hit. Example: an attacker straight ahead gives 1.
			Vector3 normalized = (damage.attackerUnit.transform.position - base.transform.position).normalized;
			if (Vector3.Dot(base.transform.forward, normalized) > 0f)
			{
				damage.modifiedDamage = 0f;
				AudioHandler.instance.PlaySound(82, base.transform.position);
				HitSplashHandler.instance.CreateSpecialHitsplash(this, 0);
			}
		}
		// Checked before CombatStart below, so only the opening hit on a unit outside combat gains
		// 10%, truncated. Example: 25 becomes 27.
		if (!IsInCombat() && damage.attackerUnit != null && damage.attackerUnit.IsPlayer() && Traits.instance.HasTrait(264))
		{
			damage.modifiedDamage += (int)((float)damage.modifiedDamage * 0.1f);
		}
		// Caps the hit at the whole part of current health, so lifesteal and XP never count
		// overkill. Example: health 12.7 and damage 40 gives 12, which leaves 0.7 and triggers
		// death below.
		damage.modifiedDamage = Mathf.Clamp(damage.modifiedDamage, 0f, (int)currentHealth);
		foreach (DamageHandler.DamageEffect damageEffect in damage.damageEffects)
		{
			if (damageEffect.effectType == DamageHandler.DamageEffectType.Lifesteal && damage.attackerUnit != null)
			{
				// Heals the attacker by the clamped damage times the effect amount.
				damage.attackerUnit.AddHealth(damage.modifiedDamage * damageEffect.amount);
				GFXHandler.instance.PlayEffect(148, damage.attackerUnit.transform.position);
			}
		}
		// XP goes only to a player who hit a non-player unit for nonzero damage with a named
		// skill.
		if (unitPlayer == null && damage.modifiedDamage != 0f && damage.attackerUnit != null && damage.attackerUnit.unitPlayer != null && damage.skillUsed != SkillsHandler.SkillType.none)
		{
			damage.attackerUnit.unitPlayer.levels.AddXp(damage.skillUsed, damage.modifiedDamage * Player.instance.playerLevels.GetDefaultDamageToXpMultiplier(damage.skillUsed));
		}
		OnUnitTakeDamage(damage);
		DPSDummy component = base.gameObject.GetComponent<DPSDummy>();
		if (component != null)
		{
			component.TakeDmg(damage.modifiedDamage);
		}
		CombatStart();
		if (damage.critical)
		{
			GFXHandler.instance.PlayFollowingEffect(66, base.transform);
		}
		// Triggers when damage was positive, or otherwise when the random roll exceeds 50,
		// provided an attacker and an ability are set.
		if (IsPlayer() && (damage.modifiedDamage > 0f || JalvetraRuntimeUtils.Random() > 50) && damage.attackerUnit != null && damage.ability != null)
		{
			PackMuleHandler.instance.TakeDamage();
		}
		// Applied as negative healing, so SetHealth's clamps and floors still apply.
		AddHealth(-damage.modifiedDamage);
		if (IsNpc() && unitNpc.npcTypeId == 9200 && currentHealth < 1f && DragonBossHandler.instance.currentState != DragonBossHandler.DragonState.Empowered)
		{
			DragonBossHandler.instance.EnterFakeDeath();
        }
		// NPC type 844 can only die from ability 127 while it has buff 61; otherwise its health is
		// floored at 1. The killing path removes buffs 2 and 61, and below 1 health it runs Death,
		// updates the quest and starts a cinematic. It then returns before the chat damage line.
		if (unitNpc != null && unitNpc.npcTypeId == 844)
		{
			if (damage.ability == null || damage.ability.abilityId != 127 || !buffs.HasBuff(61))
			{
				if (currentHealth < 1f)
				{
					SetHealth(1f);
				}
			}
			else
			{
				if (buffs.HasBuff(61))
				{
					buffs.RemoveBuffs(2);
					buffs.RemoveBuffs(61);
				}
				if (currentHealth < 1f)
				{
					Player.instance.attacks.ForceResetAttack();
					Player.instance.buffs.ForceRemoveAll();
					Death(damage);
					QuestHandler.instance.UpdateQuest(72, 4);
					CinematicMaster3000.instance.StartCinematic(127);
					return;
				}
			}
		}
		// The threshold is below 1 rather than 0 because health is a float.
		if (currentHealth < 1f)
		{
			Debug.Log("deth");
			Death(damage);
		}
		UI_Chatbox.instance.ShowDamage((int)damage.modifiedDamage, damage, this);
	}

	/// <summary>
	/// Lifesteal is handled separately in TakeDamage. A buff effect with frequency 0 uses 1, its
	/// amount is truncated to an integer, and buff 42 lasts half as long on a player wearing item
	/// 9150.
	/// </summary>
	private void DamageEffects(DamageHandler.Damage damage)
	{
		foreach (DamageHandler.DamageEffect damageEffect in damage.damageEffects)
		{
			if (damageEffect.effectType == DamageHandler.DamageEffectType.buff)
			{
				float time = damageEffect.time;
				if (damageEffect.id == 42 && IsPlayer() && unitPlayer.equipment.HasItemEquipped(9150))
				{
					time *= 0.5f;
				}
				buffs.AddBuff(damageEffect.id, time, (int)damageEffect.amount, (damageEffect.frequency == 0f) ? 1f : damageEffect.frequency).damageDealerUnit = this;
			}
			else if (damageEffect.effectType == DamageHandler.DamageEffectType.Knockback)
			{
				Knockback(damageEffect.amount, damageEffect.damageDealerPosition, damageEffect.time);
			}
			else if (damageEffect.effectType == DamageHandler.DamageEffectType.AddMana)
			{
				AddMana((int)damageEffect.amount);
				GFXHandler.instance.PlayFollowingEffect(40, base.transform);
			}
			else if (damageEffect.effectType == DamageHandler.DamageEffectType.PlayGfx)
			{
				GFXHandler.instance.PlayEffect(damageEffect.id, base.transform.position);
			}
		}
	}

	public bool IsNpc()
	{
		if (unitNpc != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs on every hit that reaches it, including zero-damage ones. It notifies traits and strips
	/// buffs 13, 17 and 29. cannotReflectDamage on the new damage objects keeps each reflection
	/// from setting off another.
	/// </summary>
	private void OnUnitTakeDamage(DamageHandler.Damage damage)
	{
		Traits.instance.OnUnitTakeDamage(this, damage);
		if (buffs.HasBuff(13))
		{
			buffs.RemoveBuffs(13);
		}
		if (buffs.HasBuff(17))
		{
			buffs.RemoveBuffs(17);
		}
		if (buffs.HasBuff(29))
		{
			buffs.RemoveBuffs(29);
		}
		if (damage.attackerUnit != null)
		{
			// Attacker buff 58 makes this unit take the attacker's default magic damage. Otherwise
			// this unit's own buff 83 fires a double-damage projectile back and is used up.
			if (!damage.cannotReflectDamage && damage.attackerUnit.buffs.HasBuff(58))
			{
				GFXHandler.instance.PlayEffect(149, base.transform.position);
				AudioHandler.instance.PlaySound(852, base.transform.position);
				DamageHandler.Damage damage2 = damage.attackerUnit.attacks.DefaultMagicDamage();
				damage2.cannotReflectDamage = true;
				damage2.customDamageSource = "Charged Ancient Power Gem";
				// A recursive call; the flag set above stops this branch from firing again for it.
				TakeDamage(damage2);
			}
			else if (!damage.cannotReflectDamage && buffs.HasBuff(83))
			{
				GFXHandler.instance.PlayEffect(149, base.transform.position);
				AudioHandler.instance.PlaySound(1013, base.transform.position);
				DamageHandler.Damage damage3 = attacks.DefaultMagicDamage();
				damage3.damage *= 2f;
				damage3.cannotReflectDamage = true;
				damage3.customDamageSource = "Reflected";
				ProjectileHandler.instance.CreateProjectile(49, GetMainHandPosition(), damage.attackerUnit, damage3, 194, 1014, 10, this);
				buffs.RemoveBuffs(83);
			}
			// Buff 85 is used up and sends a 1-point heal projectile carrying buffs 32 and 88 to
			// each same-team NPC within 30 units. Buffs 86 and 87 are else-if branches, so at most
			// one of them runs, and only when buff 85 is absent.
			if (!damage.cannotReflectDamage && buffs.HasBuff(85))
			{
				buffs.RemoveBuffs(85);
				AudioHandler.instance.PlaySound(992, base.transform.position);
				var nearbyNpcs = NPCHandler.instance.GetNearbyNpcs(this, 30f);
				foreach (NPC unit in nearbyNpcs)
				{
					if (GetTeam() != unit.GetTeam())
					{
						continue;
					}
					DamageHandler.Damage damage4 = unitNpc.attacks.DefaultMagicDamage();
					damage4.damageFlags = new DamageHandler.DamageFlags();
					damage4.damageFlags.heal = true;
					damage4.damage = 1f;
					// damage5 is the same object as damage4, so the effect list set through it
					// travels with the projectile.
					DamageHandler.Damage damage5 = damage4;
					List<DamageHandler.DamageEffect> list = new List<DamageHandler.DamageEffect>();
					list.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 32,
						amount = 20f,
						time = 10f
					});
					list.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 88,
						amount = 300f,
						time = 10f
					});
					damage5.damageEffects = list;
					ProjectileHandler.instance.CreateProjectile(51, GetMainHandPosition(), unit, damage4, 211, 993, 6, this);
				}
			}
			else if (!damage.cannotReflectDamage && buffs.HasBuff(86))
			{
				buffs.RemoveBuffs(86);
				AudioHandler.instance.PlaySound(992, base.transform.position);
				var nearbyNpcs2 = NPCHandler.instance.GetNearbyNpcs(this, 30f);
				foreach (NPC unit2 in nearbyNpcs2)
				{
					if (GetTeam() == unit2.GetTeam())
					{
						DamageHandler.Damage damage6 = unitNpc.attacks.DefaultMagicDamage();
						damage6.damageFlags = new DamageHandler.DamageFlags();
						damage6.damageFlags.heal = true;
						ProjectileHandler.instance.CreateProjectile(52, GetMainHandPosition(), unit2, damage6, 212, 993, 6, this);
					}
				}
			}
			else if (!damage.cannotReflectDamage && buffs.HasBuff(87))
			{
				buffs.RemoveBuffs(87);
				AudioHandler.instance.PlaySound(992, base.transform.position);
				DamageHandler.Damage damage7 = unitNpc.attacks.DefaultMagicDamage();
				DamageHandler.Damage damage8 = damage7;
				List<DamageHandler.DamageEffect> list2 = new List<DamageHandler.DamageEffect>();
				list2.Add(new DamageHandler.DamageEffect
				{
					effectType = DamageHandler.DamageEffectType.buff,
					id = 10,
					amount = 150f,
					time = 10f
				});
				list2.Add(new DamageHandler.DamageEffect
				{
					effectType = DamageHandler.DamageEffectType.buff,
					id = 9,
					time = 6f
				});
				damage8.damageEffects = list2;
				ProjectileHandler.instance.CreateProjectile(53, GetMainHandPosition(), Player.instance, damage7, 215, 993, 6, this);
			}
		}
		// Uses the raw damage, not modifiedDamage. Buff 26 refills half of this unit's maximum
		// mana.
		if (damage.attackerUnit != null && damage.attackerUnit.unitPlayer != null && damage.damage > 0f)
		{
			if (buffs.HasBuff(26))
			{
				AddMana((int)(stats.GetStatValue(StatsHandler.StatType.mana) * 0.5f));
				GFXHandler.instance.PlayEffect(40, base.transform.position + new Vector3(0f, 1.5f, 0f));
			}
			// Range(0, 101) gives 0 to 100, so 25 of 101 outcomes pass. The heal projectile to the
			// attacker carries 1 plus 10% of the raw damage, truncated. Example: 47 damage heals
			// 5.
			if (damage.attackerUnit.unitPlayer.equipment.GetEquippedItemId(ItemHandler.ItemType.trinket) == 174 && UnityEngine.Random.Range(0, 101) > 75)
			{
				GFXHandler.instance.PlayEffect(3, base.transform.position + new Vector3(0f, 1f, 0f));
				ProjectileHandler.instance.CreateProjectile(9, base.transform.position + new Vector3(0f, 1.5f, 0f), damage.attackerUnit.unitPlayer, new DamageHandler.Damage
				{
					damage = 1 + (int)(damage.damage * 0.1f),
					attackerUnit = this,
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					ability = AbilityHandler.instance.GetAbility(74)
				}, 3, 0, 10, this);
				Debug.Log("hea " + 1 + (int)(damage.damage * 0.1f));
			}
		}
	}

	/// <summary>
	/// Adds 10 power every 10 seconds, which is 40 ticks.
	/// </summary>
	private void PowerRegen()
	{
		powerRegenTimer -= 0.25f;
		if (powerRegenTimer <= 0f)
		{
			powerRegenTimer = 10f;
			int v = 10;
			if (v > 0)
			{
				AddSpecialPower(v);
			}
		}
	}

	/// <summary>
	/// Every 15 seconds it heals the health regeneration stat rounded up; buffs 90 and 92 stop it.
	/// Trait 11 on a player adds 1 and halves the wait to 7.5 seconds. Example: a stat of 2.3 heals
	/// 3, or 4 with the trait.
	/// </summary>
	private void HealthRegen()
	{
		healthRegenTimer -= 0.25f;
		if (healthRegenTimer <= 0f)
		{
			healthRegenTimer = 15f;
			int num = Mathf.CeilToInt(stats.GetStatValue(StatsHandler.StatType.healthregen));
			if (unitPlayer != null && Traits.instance.HasTrait(11))
			{
				num++;
				healthRegenTimer *= 0.5f;
			}
			if (buffs.HasBuff(90) || buffs.HasBuff(92))
			{
				num = 0;
			}
			if (num > 0)
			{
				AddHealth(num);
			}
		}
	}

	/// <summary>
	/// Each second it adds 0.1 plus a fifth of the mana regeneration stat to the accumulator. Only
	/// an amount strictly above 1 pays out, and the fraction is kept. Example: a stat of 2 gives
	/// 0.5 per second. After 2 seconds the total is 1.0, which does not pay out; after 3 it is 1.5,
	/// so 1 mana is added and 0.5 remains.
	/// </summary>
	private void ManaRegen()
	{
		manaRegenTimer -= 0.25f;
		if (manaRegenTimer <= 0f)
		{
			manaRegenTimer = 1f;
			float num = 0.1f + stats.GetStatValue(StatsHandler.StatType.manaregen)/5f;
            currentManaRegenAmount += num;
			if (currentManaRegenAmount > 1f)
			{
				AddMana((int)currentManaRegenAmount);
				currentManaRegenAmount -= (int)currentManaRegenAmount;
			}

        }
	}

	internal bool IsPlayer()
	{
		if (unitPlayer != null)
		{
			return true;
		}
		return false;
	}
}
