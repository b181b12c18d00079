/*
 * Resolves the moment an ability lands. AbilityAttackHit checks the current ability and its
 * target, decides which ability stays selected afterwards, and charges mana, spell ingredients and
 * special power. It then starts the cooldown and switches on the ability id to build that
 * ability's effect. Most branches build a DamageHandler.Damage, often from a Default*Damage
 * helper, and deliver it by TakeDamage, a projectile, ground damage or a delayed action. Others
 * add buffs, teleport, grant items or XP, or queue player commands. The shared fields it reads are
 * currentAbility, selectedAbility, previousAbilityId, attackTarget, player and the inventory's
 * currentConsumableItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Assets.Scripts.Handlers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class UnitAttacks : MonoBehaviour
{
	/// <summary>
	/// Runs once for each ability hit, with currentAbility already chosen. The work happens in
	/// three stages, in this order. Costs and bookkeeping come first, so they apply to every
	/// ability. The id-specific effect in the switch comes next. The shared trailing steps (stealth
	/// removal, hit sounds, clearing the consumable) run last, whichever case was taken. An id with
	/// no case still pays its costs and still gets the trailing steps.
	/// </summary>
	private void AbilityAttackHit()
	{
		// With no ability there is nothing to resolve, so ForceResetAttack ends the attack. This
		// keeps the flow away from the code below, which reads currentAbility without further
		// checks.
		if (currentAbility == null)
		{
			ForceResetAttack();
		}
		else if (currentAbility.requiresTarget && !attackTarget)
		{
			// An ability marked requiresTarget whose target no longer exists is aborted here,
			// before any mana, ingredient or special-power cost is paid.
			ForceResetAttack();
		}
		else
		{
			// This lookup must happen before previousAbilityId is overwritten further down. At
			// this point it still returns the ability used on the hit before this one, which may
			// be restored as the selection.
			AbilityHandler.Ability ability = AbilityHandler.instance.GetAbility(previousAbilityId);
			if ((bool)player)
			{
				// Only single-cast or cooldown abilities that are still the selected one are
				// swapped out. A freely repeatable ability stays selected for the next swing.
				if ((currentAbility.singleCast || currentAbility.cooldown > 0f) && currentAbility.abilityId == selectedAbility.abilityId)
				{
					// The previous ability is restored only when it is reusable: not single-cast
					// and not a weapon's own ability. For example, casting a single-cast spell
					// right after a normal spell puts the normal spell back as the active spell in
					// the spellbook, the ability bar and the selected-ability display. The
					// inventory's using-overlay is also turned off.
					if (ability != null && currentAbility.singleCast && !ability.singleCast && !ability.weaponAbility)
					{
						selectedAbility = ability;
						UI_Spellbook.instance.SetActiveSpell(selectedAbility.abilityId);
						UI_Abilities.instance.SetActiveSpell(selectedAbility.abilityId);
						UI_Inventory.instance.DisableUsingOverlay();
						UI_UnitSelectedAbility.instance.Add(unit);
					}
					else
					{
						// When the previous ability does not qualify, or there was none, selection
						// falls back to the default ability.
						SetDefaultAbility();
					}
				}
			}
			else
			{
				// Units without a player reference drop back to their default ability after every
				// hit, whatever the ability was.
				SetDefaultAbility();
			}
			// Recorded only after the selection logic has read the old value, so the next hit can
			// restore this ability.
			previousAbilityId = currentAbility.abilityId;
			// Filled only by branches that want a random impact sound. If it stays empty, the
			// trailing sound step plays nothing.
			List<int> hitSounds = new List<int>();
			ItemHandler.Item weapon = null;
			if ((bool)player)
			{
				weapon = player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon);
			}
			// Casting the ability that the equipped weapon carries, or having buff 59, skips the
			// mana cost. Spell ingredients and special power are still charged in both cases.
			bool freeCast = false;
			if ((bool)player && weapon != null && weapon.abilityId == currentAbility.abilityId)
			{
				freeCast = true;
			}
			if ((bool)player && player.buffs.HasBuff(59))
			{
				freeCast = true;
			}
			if (!freeCast)
			{
				// Spends mana by adding the negated manaRequirement. A requirement of zero leaves
				// mana unchanged.
				unit.AddMana(-currentAbility.manaRequirement);
			}
			// Each listed ingredient is removed from the player's inventory in its stated amount.
			// Units without a player reference never pay ingredients.
			if ((bool)player && currentAbility.spellIngredients.Count > 0)
			{
				foreach (AbilityHandler.SpellIngredient spellIngredient in currentAbility.spellIngredients)
				{
					UI_Inventory.instance.RemoveItem(spellIngredient.itemId, spellIngredient.amount);
				}
			}
			// Set before the switch, so it is set for every resolved ability id, including ids
			// with no case.
			attacked = true;
			// Charged unconditionally. Abilities with no special-power requirement subtract zero.
			unit.AddSpecialPower(-currentAbility.specialPowerRequirement);
			// Listeners get the ability id before the effect is applied, so they see the use even
			// if the branch below deals nothing.
			if (OnUseAbility != null)
			{
				OnUseAbility(currentAbility.abilityId);
			}
			if (currentAbility.cooldown > 0f)
			{
				// A cooldown starts only when the ability's cooldown value is positive.
				SetAbilityCooldown(currentAbility);
			}
			// Abilities that cost special power are one-shot: the special-ability indicator is
			// hidden and the selection returns to the default ability right away.
			if (currentAbility.specialPowerRequirement > 0)
			{
				UI_HUD.instance.image_specSelected.SetActive(value: false);
				SetDefaultAbility();
			}
			// The generic per-ability hit effect plays at chest height on the target, facing the
			// caster. It needs a non-zero hitGfx and an existing target.
			if (currentAbility.hitGfx != 0 && (bool)attackTarget)
			{
				GFXHandler.instance.PlayEffectLookAt(currentAbility.hitGfx, attackTarget.transform.position + new Vector3(0f, 1f, 0f), base.transform.position);
			}
			// Dispatches on the ability id. Every case ends in break, so case order has no effect
			// on behaviour.
			switch (currentAbility.abilityId)
			{
			case 0:
				// Players deal a flat 1 point of physical damage using their physical accuracy
				// stat, and queue three impact sounds. Non-players use the shared
				// DefaultMonsterMeleeAttack instead.
				if ((bool)player)
				{
					GFXHandler.instance.PlayEffectLookAt(2, attackTarget.transform.position + new Vector3(0f, 1f, 0f), base.transform.position);
					hitSounds = new List<int>
					{
						25,
						26,
						27
					};
					int baseDamage = 1;
					DamageHandler.Damage damage = new DamageHandler.Damage
					{
						damage = baseDamage,
						attackerAccuracy = unit.stats.GetStatValue(StatsHandler.StatType.accuracyPhysical),
						damageType = DamageHandler.DamageType.physical,
						attackerUnit = unit
					};
					// With int arguments, Random.Range excludes its upper bound, so it draws
					// 0..100. Values 76..100 pass the test: 25 of 101 outcomes, roughly a quarter
					// of hits, add buff 2 for 2 seconds.
					if (UnityEngine.Random.Range(0, 101) > 75)
					{
						damage.damageEffects = new List<DamageHandler.DamageEffect>
						{
							new DamageHandler.DamageEffect
							{
								effectType = DamageHandler.DamageEffectType.buff,
								id = 2,
								time = 2f
							}
						};
					}
					attackTarget.TakeDamage(damage);
				}
				else
				{
					DefaultMonsterMeleeAttack();
				}
				break;
			case 1:
				// Eating for the player. The food is the item in the current consumable slot. An
				// item whose typeId is 0 skips every step, including removal, but the eating
				// effect after this block still plays.
				if (unit.IsPlayer())
				{
					ItemHandler.Item food = ItemHandler.instance.GetItem(UI_Inventory.instance.currentConsumableItem.itemId);
					if (food != null && food.typeId != 0)
					{
						// Items with a positive foodLevel apply buff 25 with amount foodLevel, a
						// fixed 20 seconds and a frequency of 2. Other items use their own
						// foodTime, foodAmount and foodFrequency in the branch below.
						if (food.foodLevel > 0)
						{
							int amount = food.foodLevel;
							int time = 20;
							// Trait 259 adds a third of the duration, truncated: 20 becomes 20 +
							// (int)6.6 = 26. For fish, trait 268 compounds on that result: 26 +
							// (int)8.58 = 34.
							if (Traits.instance.HasTrait(259))
							{
								time += (int)((float)time * 0.33f);
							}
							if (Traits.instance.HasTrait(260))
							{
								// Trait 260 adds one to the amount, and trait 269 adds another for
								// fish, so a foodLevel 5 fish can reach 7.
								amount++;
							}
							if (food.itemCategory.Contains(ItemHandler.ItemCategory.fish))
							{
								if (Traits.instance.HasTrait(268))
								{
									time += (int)((float)time * 0.33f);
								}
								if (Traits.instance.HasTrait(269))
								{
									amount++;
								}
							}
							// An active buff 25 is not stacked. Only its remaining time is reset
							// to the new duration, so the amount from the earlier meal is kept
							// even if this food is stronger.
							if (!unit.buffs.HasBuff(25))
							{
								unit.buffs.AddBuff(25, time, amount, 2f);
							}
							else
							{
								unit.buffs.SetBuffTime(25, time);
							}
						}
						else
						{
							// Applies the same trait scaling as the branch above to the item's own
							// time and amount. Frequency is passed through unchanged.
							int time = food.foodTime;
							int amount = food.foodAmount;
							int frequency = food.foodFrequency;
							if (Traits.instance.HasTrait(259))
							{
								time += (int)((float)time * 0.33f);
							}
							if (Traits.instance.HasTrait(260))
							{
								amount++;
							}
							if (food.itemCategory.Contains(ItemHandler.ItemCategory.fish))
							{
								if (Traits.instance.HasTrait(268))
								{
									time += (int)((float)time * 0.33f);
								}
								if (Traits.instance.HasTrait(269))
								{
									amount++;
								}
							}
							if (!unit.buffs.HasBuff(25))
							{
								unit.buffs.AddBuff(25, time, amount, frequency);
							}
							else
							{
								unit.buffs.SetBuffTime(25, time);
							}
						}
						// Some food items also grant an extra buff. The extra buff is added only
						// if it is absent, so eating again while it is active does not refresh it.
						if (food.typeId == DataLists.Items._743 && !unit.buffs.HasBuff(40))
						{
							unit.buffs.AddBuff(40, 60f, 1f);
						}
						if (food.typeId == DataLists.Items._1013 && !unit.buffs.HasBuff(76))
						{
							unit.buffs.AddBuff(76, 120f, 1f);
						}
						if (food.typeId == DataLists.Items._1011 && !unit.buffs.HasBuff(77))
						{
							unit.buffs.AddBuff(77, 120f, 1f);
						}
						if (food.typeId == DataLists.Items._1012 && !unit.buffs.HasBuff(78))
						{
							unit.buffs.AddBuff(78, 120f, 1f);
						}
						if (food.typeId == DataLists.Items._1015 && !unit.buffs.HasBuff(80))
						{
							unit.buffs.AddBuff(80, 120f, 1f);
						}
						if (unit.IsPlayer())
						{
							// The eaten item leaves the inventory only after all buffs are
							// applied, since the branches above read the food item's fields.
							UI_Inventory.instance.RemoveCurrentConsumableItem();
						}
					}
				}
				else
				{
					// NPC eating: the amount is a tenth of the NPC level, truncated, with a floor
					// of 1. Level 25 gives 2; level 7 gives 0, which is raised to 1. Only the time
					// of an existing buff 25 is reset, and the use is counted in the FoodUsed
					// variable.
					int amount = (int)((float)unit.unitNpc.level * 0.1f);
					if (amount < 1)
					{
						amount = 1;
					}
					if (!unit.buffs.HasBuff(25))
					{
						unit.buffs.AddBuff(25, 10f, amount);
					}
					else
					{
						unit.buffs.SetBuffTime(25, 10f);
					}
					unit.IncreaseVariable("FoodUsed");
				}
				// The eating effect plays for players and NPCs alike, after either branch.
				GFXHandler.instance.PlayEffect(3, base.transform.position + new Vector3(0f, 1f, 0f));
				break;
			case 2:
				// Teleports to whatever respawn point the respawn handler currently returns.
				unit.Teleport(RespawnPointHandler.instance.GetRespawnPoint().pos);
				break;
			case 3:
				// A fixed-coordinate teleport through TeleportSpell, like the other
				// fixed-destination spells further down.
				TeleportSpell(new Vector3(555.6f, 31.3f, 437.6f));
				break;
			case 4:
				// Only queues the three impact sounds, which play after the switch. This case
				// deals no damage.
				hitSounds = new List<int>
				{
					25,
					26,
					27
				};
				break;
			case 5:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Magic projectile from chest height. Its height is overridden to 2 on the
				// returned projectile after creation.
				ProjectileHandler.instance.CreateProjectile(1, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 43, 366, 10, unit).height = 2f;
				break;
			}
			case 6:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				// The damage flags are replaced with a fresh object, so the buff 109 branch below
				// can set area fields directly.
				damage.damageFlags = new DamageHandler.DamageFlags();
				// With buff 100, the bleed (buff 15 at 30% of the hit, frequency 2, for 30
				// seconds) always applies, but only if the target is not already bleeding. It
				// replaces any effect list DefaultBowDamage set. Without buff 100, players with
				// trait 246 append the same bleed on a random roll above 80.
				if (unit.buffs.HasBuff(100))
				{
					if (!attackTarget.buffs.HasBuff(15))
					{
						damage.damageEffects = new List<DamageHandler.DamageEffect>
						{
							new DamageHandler.DamageEffect
							{
								effectType = DamageHandler.DamageEffectType.buff,
								amount = damage.damage * 0.3f,
								time = 30f,
								frequency = 2f,
								id = 15
							}
						};
					}
				}
				else if (unit.IsPlayer() && Traits.instance.HasTrait(246) && JalvetraRuntimeUtils.Random() > 80)
				{
					damage.damageEffects.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						amount = damage.damage * 0.3f,
						time = 30f,
						frequency = 2f,
						id = 15
					});
				}
				// Buff 109 adds the magical damage stat to the hit and turns it into a radius-3
				// area hit. It also appends buff 110 for half a second and buff 42 (amount 3, 2
				// seconds) to the existing effect list.
				if (unit.buffs.HasBuff(109))
				{
					damage.damage += unit.stats.GetStatValue(StatsHandler.StatType.damageMagical);
					damage.damageFlags.aoeDamage = true;
					damage.damageFlags.aoeDamageRadius = 3f;
					damage.damageEffects.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 110,
						time = 0.5f
					});
					damage.damageEffects.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 42,
						time = 2f,
						amount = 3f
					});
				}
				// Buff 35 coats the arrow with poison buff 30, unless the target is already
				// poisoned. The amount is the higher of the archery and alchemy levels divided by
				// 5, and at least 2. Levels 40 and 25 give 8; levels 5 and 3 give 1, which is
				// raised to 2. A coated shot uses projectile 29 instead of 2.
				if (unit.buffs.HasBuff(35) && !attackTarget.buffs.HasBuff(30))
				{
					int archeryLevel = unit.levels.GetSkill(SkillsHandler.SkillType.archery).GetLevel();
					int alchemyLevel = unit.levels.GetSkill(SkillsHandler.SkillType.alchemy).GetLevel();
					int poisonAmount = Mathf.Max(2, Mathf.Max(archeryLevel, alchemyLevel) / 5);
					damage.damageEffects.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 30,
						amount = poisonAmount,
						time = 5f
					});
					ProjectileHandler.instance.CreateProjectile(29, unit.GetMainHandPosition(), attackTarget, damage, 6, 37, 15, unit);
				}
				else
				{
					ProjectileHandler.instance.CreateProjectile(2, unit.GetMainHandPosition(), attackTarget, damage, 6, 37, 15, unit);
				}
				break;
			}
			case 7:
				// Teleports straight to fixed coordinates with unit.Teleport, without going
				// through TeleportSpell.
				unit.Teleport(new Vector3(248f, 2f, 142f));
				break;
			case 8:
			{
				// Default magic damage as projectile 3 from chest height, with no extra effects.
				DamageHandler.Damage damage = DefaultMagicDamage();
				ProjectileHandler.instance.CreateProjectile(3, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 7, 0, 20, unit);
				break;
			}
			case 9:
			{
				// Damage is 2 plus the magic level, so level 10 gives 12. Magic XP is granted
				// immediately on that nominal amount times the player's default damage-to-XP
				// multiplier, before the projectile has hit anything. Accuracy is the raw magic
				// level rather than a stat.
				int magicLevel = unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel();
				int damageAmount = 2 + magicLevel;
				unit.levels.AddXp(SkillsHandler.SkillType.magic, damageAmount * Player.instance.playerLevels.GetDefaultDamageToXpMultiplier(SkillsHandler.SkillType.magic));
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = damageAmount,
					attackerAccuracy = magicLevel,
					damageType = DamageHandler.DamageType.magic
				};
				ProjectileHandler.instance.CreateProjectile(4, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 7, 0, 20, unit);
				break;
			}
			case 10:
				// Buff 19 lasts 60 seconds and is added only if absent, so recasting during it
				// does not refresh the timer.
				if (!unit.buffs.HasBuff(19))
				{
					unit.buffs.AddBuff(19, 60f);
				}
				// Trait 241 adds a pulse of ground damage at the caster. It deals 1.25 times the
				// default magic damage plus 2, with a 0.7 to 1 randomizer: a base of 10 gives
				// (int)14.5 = 14.
				if (unit.IsPlayer() && Traits.instance.HasTrait(241))
				{
					DamageHandler.Damage damage = DefaultMagicDamage();
					damage.damage = (int)((float)damage.damage * 1.25f + 2f);
					damage.randomizerRange = new float[2] { 0.7f, 1f };
					DamageHandler.instance.AddGroundDamage(45, damage, 3f, base.transform.position, 0.01f, 149, 0);
				}
				AudioHandler.instance.PlaySound(619, base.transform.position);
				GFXHandler.instance.PlayFollowingEffect(11, base.transform);
				break;
			case 11:
				if (unit.IsPlayer())
				{
					// Players must be moving for the blink to work. The destination is the grid
					// node nearest their path target, then replaced by the last point of a path
					// calculated from the current position, so it is a reachable spot.
					if (unit.pfinder.IsMovingTowardsTarget())
					{
						Vector3 destination = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(unit.pfinder.targetPos);
						destination = FenreTo.RayCasterGrid.instance.CalculatePath(base.transform.position, destination).Last();
						// The blink happens only when that endpoint is within 25 units. Otherwise
						// only the effect and sound play, and a 1-second cooldown is set on the
						// ability.
						if (Vector3.Distance(base.transform.position, destination) <= 25f)
						{
							GFXHandler.instance.PlayEffect(12, base.transform.position);
							GFXHandler.instance.PlayEffect(13, destination);
							// The position is written directly, and the pathfinder is stopped so
							// the unit does not keep walking toward its old destination.
							base.transform.position = destination;
							unit.pfinder.Stop();
							AudioHandler.instance.PlaySound(1089, base.transform.position);
						}
						else
						{
							GFXHandler.instance.PlayEffect(13, base.transform.position);
							AudioHandler.instance.PlaySound(1089, base.transform.position);
							SetAbilityCooldown(currentAbility.abilityId, 1f);
						}
					}
					else if (unit.IsPlayer())
					{
						UI_Notifications.instance.ShowNotification("You must be moving to use this ability!");
					}
				}
				else if ((bool)attackTarget)
				{
					// NPCs blink onto the target if it is within 10 units, otherwise 10 units
					// along the direction to it. The point is then replaced by the last reachable
					// path point, and the same 25-unit limit decides whether they move.
					Vector3 destination = Vector3.zero;
					if (Vector3.Distance(base.transform.position, attackTarget.transform.position) <= 10f)
					{
						destination = attackTarget.transform.position;
					}
					else
					{
						Vector3 direction = (attackTarget.transform.position - base.transform.position).normalized;
						destination = base.transform.position + direction * 10f;
					}
					destination = FenreTo.RayCasterGrid.instance.CalculatePath(base.transform.position, destination).Last();
					if (Vector3.Distance(base.transform.position, destination) <= 25f)
					{
						GFXHandler.instance.PlayEffect(12, base.transform.position);
						GFXHandler.instance.PlayEffect(13, destination);
						AudioHandler.instance.PlaySound(1089, base.transform.position);
						base.transform.position = destination;
					}
					else
					{
						GFXHandler.instance.PlayEffect(13, base.transform.position);
						AudioHandler.instance.PlaySound(1089, base.transform.position);
					}
				}
				break;
			case 12:
			{
				// The heal is (int)(5 + 0.6 × magic level) plus the healing stat, and trait 293
				// doubles it. At level 10 with healing 3 this gives 11 + 3 = 14, or 28 with the
				// trait. The heal goes to the caster as heal-flagged damage.
				float healAmount = (int)(5f + 0.6f * (float)unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel());
				healAmount += unit.stats.GetStatValue(StatsHandler.StatType.healing);
				if (Traits.instance.HasTrait(293))
				{
					healAmount *= 2f;
				}
				DamageHandler.Damage heal = new DamageHandler.Damage
				{
					damage = healAmount,
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					attackerUnit = unit,
					ability = currentAbility
				};
				// Heal-flagged damage passed to TakeDamage is how every heal in this method is
				// applied.
				unit.TakeDamage(heal);
				AudioHandler.instance.PlaySound(372, base.transform.position);
				GFXHandler.instance.PlayEffect(61, base.transform.position + new Vector3(0f, 0f, 0f));
				break;
			}
			case 13:
			{
				GFXHandler.instance.PlayEffect(3, base.transform.position + new Vector3(0f, 1f, 0f));
				// Heal over time. The per-tick value, (int)(2 + 0.1 × magic level) plus the
				// healing stat, is packed into a heal-flagged damage object and attached to buff 3
				// for 10 seconds with frequency 1. Nothing is healed at the moment of the cast.
				float healAmount = (int)(2f + 0.1f * (float)unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel());
				healAmount += unit.stats.GetStatValue(StatsHandler.StatType.healing);
				DamageHandler.Damage flatDamage = new DamageHandler.Damage
				{
					damage = healAmount,
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					attackerUnit = unit,
					ability = currentAbility
				};
				AudioHandler.instance.PlaySound(633, base.transform.position);
				unit.buffs.AddBuff(3, 10f, 0f, 1f, null, flatDamage);
				break;
			}
			case 14:
			{
				GFXHandler.instance.PlayEffectLookAt(15, base.transform.position + base.transform.forward * 0.75f, base.transform.position);
				// The buff 4 amount grows by one every 10 magic levels: level 25 gives (int)3.5 =
				// 3. Buff 4 lasts 10 seconds.
				int amount = (int)(1f + (float)unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() / 10f);
				unit.buffs.AddBuff(4, 10f, amount);
				AudioHandler.instance.PlaySound(628, base.transform.position);
				break;
			}
			case 15:
				// Adds buff 5 for 3 seconds with amount 4, plus two following effects and a 2D
				// sound.
				unit.buffs.AddBuff(5, 3f, 4f);
				GFXHandler.instance.PlayFollowingEffect(177, base.transform);
				GFXHandler.instance.PlayFollowingEffect(176, base.transform);
				AudioHandler.instance.Play2DSound(634);
				break;
			case 16:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// When the spell comes from the equipped weapon, which also made it free of mana,
				// damage is cut to 85% and truncated: 20 becomes 17.
				if ((bool)player && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon) != null && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).abilityId == currentAbility.abilityId)
				{
					damage.damage = (int)((float)damage.damage * 0.85f);
				}
				ProjectileHandler.instance.CreateProjectile(31, unit.GetMainHandPosition(), attackTarget, damage, 16, 625, 20, unit).heightCurveMultiplier = 0.5f;
				break;
			}
			case 17:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Applies the same 85% weapon-spell reduction as the previous case before
				// projectile 6 is fired.
				if ((bool)player && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon) != null && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).abilityId == currentAbility.abilityId)
				{
					damage.damage = (int)((float)damage.damage * 0.85f);
				}
				ProjectileHandler.instance.CreateProjectile(6, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 17, 879, 10, unit);
				AudioHandler.instance.PlaySound(880, base.transform.position);
				break;
			}
			case 18:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Default magic damage, switched to true damage before the projectile is fired.
				damage.damageType = DamageHandler.DamageType.trueDamage;
				ProjectileHandler.instance.CreateProjectile(7, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 18, 1069, 7, unit);
				break;
			}
			case 19:
			{
				// Players heal by the consumable's foodLevel. Trait 262 adds half again while buff
				// 25 is active: 15 becomes 15 + 7 = 22. NPCs heal 10 plus 10 per full 20 levels:
				// level 45 gives 10 + 2 × 10 = 30.
				int healAmount = 0;
				if ((bool)unit.unitPlayer)
				{
					healAmount = ItemHandler.instance.GetItem(UI_Inventory.instance.currentConsumableItem.itemId).foodLevel;
					if (Traits.instance.HasTrait(262) && player.buffs.HasBuff(25))
					{
						healAmount += (int)((float)healAmount * 0.5f);
					}
					if ((bool)unit.unitPlayer)
					{
						UI_Inventory.instance.RemoveCurrentConsumableItem();
					}
				}
				else
				{
					// NPC potion use is counted in the PotionsUsed variable.
					unit.IncreaseVariable("PotionsUsed");
					healAmount = 10 + (int)((float)unit.unitNpc.level / 20f) * 10;
				}
				DamageHandler.Damage heal = new DamageHandler.Damage
				{
					damage = healAmount,
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					ability = currentAbility,
					attackerUnit = unit
				};
				GFXHandler.instance.PlayFollowingEffect(21, unit.transform);
				AudioHandler.instance.PlaySound(632, base.transform.position);
				unit.TakeDamage(heal);
				break;
			}
			case 20:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				if ((bool)player && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon) != null && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).abilityId == currentAbility.abilityId)
				{
					damage.damage = (int)((float)damage.damage * 0.85f);
				}
				if (unit.IsPlayer() && Traits.instance.HasTrait(240))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.Lifesteal,
							amount = 1f
						}
					};
				}
				// Fired from the midpoint between both hands. Trait 240 gives players full
				// lifesteal on this projectile.
				ProjectileHandler.instance.CreateProjectile(8, (unit.GetMainHandPosition() + unit.GetOffHandPosition()) * 0.5f, attackTarget, damage, 5, 523, 9, unit).heightCurveMultiplier = 0.75f;
				break;
			}
			case 22:
				// Teleports to the wayshrine currently selected in fast travel.
				unit.Teleport(FastTravel.instance.selectedTargetWayshrine.position);
				break;
			case 23:
			{
				// Rolls 1..3 magic damage; the int range excludes 4. Magic XP is granted on the
				// rolled amount before the projectile flies. The hit also applies buff 2 for 5
				// seconds.
				int damageAmount = UnityEngine.Random.Range(1, 4);
				unit.levels.AddXp(SkillsHandler.SkillType.magic, damageAmount * Player.instance.playerLevels.GetDefaultDamageToXpMultiplier(SkillsHandler.SkillType.magic));
				AudioHandler.instance.PlaySound(623, base.transform.position);
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = damageAmount,
					attackerAccuracy = 1f,
					attackerUnit = unit,
					damageType = DamageHandler.DamageType.magic,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 2,
							time = 5f
						}
					}
				};
				ProjectileHandler.instance.CreateProjectile(9, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 28, 624, 7, unit);
				break;
			}
			case 24:
				// Shared default melee attack with no ability-specific changes.
				DefaultPhysicalMeleeAttack();
				break;
			case 25:
			{
				// Damage comes from the swordsmanship level through DamageFromLevel, with a floor
				// of 1, times 1.5, then truncated. Accuracy is fixed at 100, and the hit lands
				// directly on the target without a projectile.
				float damageAmount = Mathf.Clamp(Calculations.DamageFromLevel(unit.levels.GetSkill(SkillsHandler.SkillType.swordsmanship).GetLevel()), 1, int.MaxValue) * 1.5f;
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = (int)damageAmount,
					damageType = DamageHandler.DamageType.physical,
					attackerUnit = unit,
					attackerAccuracy = 100f,
					skillUsed = SkillsHandler.SkillType.swordsmanship
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 26:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				ProjectileHandler.instance.CreateProjectile(10, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 31, 37, 20, unit).heightCurveMultiplier = 0.5f;
				break;
			}
			case 27:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				// Default melee damage with a knockback (amount 3, time 4) pushed away from the
				// caster's position.
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 3f,
						time = 4f,
						damageDealerPosition = base.transform.position
					}
				};
				damage.randomizerRange = new float[2] { 0.8f, 1f };
				attackTarget.TakeDamage(damage);
				break;
			}
			case 28:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.randomizerRange = new float[2] { 0.8f, 1f };
				attackTarget.TakeDamage(damage);
				break;
			}
			case 29:
			{
				// Restores special power equal to the consumable's foodLevel. Players also lose
				// the item.
				int foodLevel = ItemHandler.instance.GetItem(UI_Inventory.instance.currentConsumableItem.itemId).foodLevel;
				unit.AddSpecialPower(foodLevel);
				GFXHandler.instance.PlayFollowingEffect(32, unit.transform);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			}
			case 30:
				// Adds buff 8 for 2 seconds to the caster.
				unit.buffs.AddBuff(8, 2f);
				break;
			case 60:
				if ((bool)player)
				{
					// Dodge to the left. Players move along the camera's left (their position
					// minus the camera's right), and NPCs along their own left. Case 59 mirrors
					// this to the right with another fourth argument.
					unit.Knockback(3f, unit.transform.position - CBCameraController.instance.transform.right, 0.55f, 564, false);
				}
				else
				{
					unit.Knockback(3f, unit.transform.position - unit.transform.right, 0.55f, 564, false);
				}
				break;
			case 59:
				if ((bool)player)
				{
					unit.Knockback(3f, unit.transform.position + CBCameraController.instance.transform.right, 0.55f, 563, false);
				}
				else
				{
					unit.Knockback(3f, unit.transform.position + unit.transform.right, 0.55f, 563, false);
				}
				break;
			case 32:
			{
				// The consumable is spent only if it is the item that carries this ability, so
				// casting the same ability from the spellbook does not use up an unrelated item.
				if (unit.IsPlayer() && UI_Inventory.instance.currentConsumableItem != null && UI_Inventory.instance.currentConsumableItem.GetItem().abilityId == currentAbility.abilityId)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Half of the default magic damage, truncated, plus buff 33 with amount 20 for 20
				// seconds.
				damage.damage = (int)((float)damage.damage * 0.5f);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 33,
						time = 20f,
						amount = 20f
					}
				};
				ProjectileHandler.instance.CreateProjectile(22, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 71, 478, 7, unit);
				break;
			}
			case 33:
			{
				// Heals 60% of the health stat. The cast to int happens before the multiplication,
				// so a stat of 155.5 heals 155 × 0.6 = 93. Buff 92 is added for 10 seconds after
				// the heal.
				DamageHandler.Damage heal = new DamageHandler.Damage
				{
					damage = (int)unit.stats.GetStatValue(StatsHandler.StatType.health) * 0.6f,
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					attackerUnit = unit,
					ability = currentAbility
				};
				unit.TakeDamage(heal);
				unit.buffs.AddBuff(92, 10f);
				GFXHandler.instance.PlayEffect(36, base.transform.position);
				AudioHandler.instance.PlaySound(1099, base.transform.position);
				break;
			}
			case 34:
			{
				// Targets the caster itself with a radius-3 area hit that has friendlyFire set. It
				// also applies poison buff 30, whose amount is 10% of the truncated damage: 25
				// gives 2.5.
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 3f,
					friendlyFire = true
				};
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 30,
						time = 10f,
						amount = (int)damage.damage * 0.1f
					}
				};
				unit.TakeDamage(damage);
				break;
			}
			case 35:
				// Works like eating. Players use the consumable's foodLevel as the buff 34 amount
				// for 10 seconds. NPCs use a tenth of their level with a floor of 1. An existing
				// buff 34 only has its time reset.
				if ((bool)unit.unitPlayer)
				{
					int foodLevel = ItemHandler.instance.GetItem(UI_Inventory.instance.currentConsumableItem.itemId).foodLevel;
					if (!unit.buffs.HasBuff(34))
					{
						unit.buffs.AddBuff(34, 10f, foodLevel);
					}
					else
					{
						unit.buffs.SetBuffTime(34, 10f);
					}
					if ((bool)unit.unitPlayer)
					{
						UI_Inventory.instance.RemoveCurrentConsumableItem();
					}
				}
				else
				{
					int amount = (int)((float)unit.unitNpc.level * 0.1f);
					if (amount < 1)
					{
						amount = 1;
					}
					if (!unit.buffs.HasBuff(34))
					{
						unit.buffs.AddBuff(34, 10f, amount);
					}
					else
					{
						unit.buffs.SetBuffTime(34, 10f);
					}
				}
				break;
			case 36:
				if (unit.IsPlayer())
				{
					// Mana restored equals foodLevel. Trait 247 multiplies it by 1.5, trait 248
					// heals half of that result, and trait 263 with buff 25 adds half again
					// afterwards. foodLevel 20 with all three gives 30, heals 15, then restores 45
					// mana. Only players get any effect from this case.
					int manaAmount = ItemHandler.instance.GetItem(UI_Inventory.instance.currentConsumableItem.itemId).foodLevel;
					if (Traits.instance.HasTrait(247))
					{
						manaAmount = (int)((float)manaAmount * 1.5f);
					}
					if (Traits.instance.HasTrait(248))
					{
						unit.AddHealth((int)((float)manaAmount * 0.5f));
					}
					if (Traits.instance.HasTrait(263) && player.buffs.HasBuff(25))
					{
						manaAmount += (int)((float)manaAmount * 0.5f);
					}
					Player.instance.AddMana(manaAmount);
					GFXHandler.instance.PlayFollowingEffect(40);
					if ((bool)unit.unitPlayer)
					{
						UI_Inventory.instance.RemoveCurrentConsumableItem();
					}
				}
				break;
			case 38:
			{
				int magicLevel = unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel();
				float bonusDamage = unit.stats.GetStatValue(StatsHandler.StatType.damageMagical);
				float accuracy = unit.stats.GetStatValue(StatsHandler.StatType.accuracyMagical);
				// Damage is 1 + magic level / 10 + the magical damage stat, truncated: level 55
				// with a bonus of 3 gives 1 + 5.5 + 3 = 9.5, which becomes 9. The hit carries a
				// knockback and a radius-5 area.
				float damageAmount = 1f + (float)magicLevel / 100f * 10f + bonusDamage;
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = (int)damageAmount,
					attackerAccuracy = accuracy,
					damageType = DamageHandler.DamageType.magic,
					attackerUnit = unit,
					skillUsed = SkillsHandler.SkillType.magic,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.knockback,
							amount = 3f,
							time = 2f
						}
					},
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(3, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 7, 0, 20, unit);
				break;
			}
			case 39:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				int archeryLevel = unit.levels.GetSkill(SkillsHandler.SkillType.archery).GetLevel();
				float accuracy = unit.stats.GetStatValue(StatsHandler.StatType.accuracyMagical);
				// Damage scales with distance. At the full attackDistance the multiplier is 2, at
				// half of it 1, and close up it nears 0. With DamageFromLevel returning 10 at half
				// range: 10 × 1.5 × 1 = 15.
				float distanceMultiplier = 2f * Vector3.Distance(unit.transform.position, attackTarget.transform.position) / currentAbility.attackDistance;
				int damageAmount = (int)(Mathf.Clamp(Calculations.DamageFromLevel(archeryLevel), 1, int.MaxValue) * 1.5f * distanceMultiplier);
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = damageAmount,
					damageType = DamageHandler.DamageType.magic,
					skillUsed = SkillsHandler.SkillType.archery,
					attackerAccuracy = accuracy,
					attackerUnit = unit,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.knockback,
							amount = 3f,
							time = 2f
						}
					},
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(10, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 42, 37, 20, unit).heightCurveMultiplier = 0.5f;
				break;
			}
			case 40:
			{
				int magicLevel = unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel();
				float bonusDamage = unit.stats.GetStatValue(StatsHandler.StatType.damageMagical);
				float accuracy = unit.stats.GetStatValue(StatsHandler.StatType.accuracyMagical);
				// Same base formula as case 38, with no knockback or area, fired as projectile 11.
				float damageAmount = 1f + (float)magicLevel / 100f * 10f + bonusDamage;
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = (int)damageAmount,
					attackerAccuracy = accuracy,
					damageType = DamageHandler.DamageType.magic,
					attackerUnit = unit
				};
				ProjectileHandler.instance.CreateProjectile(11, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 43, 0, 10, unit);
				break;
			}
			case 41:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Half of the default magic damage on hit, plus buff 31 for 10 seconds whose
				// amount is that halved, truncated damage.
				damage.damage = (int)(damage.damage * 0.5f);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 31,
						time = 10f,
						amount = (int)damage.damage
					}
				};
				GFXHandler.instance.PlayEffect(92, attackTarget.transform.position + new Vector3(0f, 1f, 0f));
				attackTarget.TakeDamage(damage);
				break;
			}
			case 44:
			{
				// The ability to learn is read from the consumable's learnAbilityId. If it is
				// already known, only a chat message is shown and the item is kept.
				int abilityToLearn = UI_Inventory.instance.currentConsumableItem.GetItem().learnAbilityId;
				if (!Player.instance.attacks.learnedAbilities.Contains(abilityToLearn))
				{
					Player.instance.attacks.learnedAbilities.Add(abilityToLearn);
					AudioHandler.instance.PlaySound(617, Player.instance.transform.position);
					GFXHandler.instance.PlayEffect(3, base.transform.position + new Vector3(0f, 1f, 0f));
					if ((bool)unit.unitPlayer)
					{
						UI_Inventory.instance.RemoveCurrentConsumableItem();
					}
					// A newly learned ability is added to the action bar. The chat message calls
					// it an ability or a spell depending on its spellbook type, and an open
					// spellbook refreshes its list.
					UI_ActionBar.instance.AddSpellOnLevelUp(AbilityHandler.instance.GetAbility(abilityToLearn));
					if (AbilityHandler.instance.GetAbility(abilityToLearn).spellBookType == AbilityHandler.SpellBookType.abilities)
					{
						UI_Chatbox.instance.AddChatMessage("You have learned a new ability '" + AbilityHandler.instance.GetAbility(abilityToLearn).name + "'!", UI_Chatbox.MessageType.gameplay);
					}
					else
					{
						UI_Chatbox.instance.AddChatMessage("You have learned a new spell '" + AbilityHandler.instance.GetAbility(abilityToLearn).name + "'!", UI_Chatbox.MessageType.gameplay);
					}
					if (UI_Spellbook.instance.active)
					{
						UI_Spellbook.instance.UpdateAvailableSpells();
					}
				}
				else
				{
					UI_Chatbox.instance.AddChatMessage("You have already learned this spell.", UI_Chatbox.MessageType.gameplay);
				}
				break;
			}
			case 45:
			{
				// Players with buff 100 always apply the bleed, as long as the target lacks it.
				// Without buff 100, trait 245 gives the same bleed on a random roll above 80. NPCs
				// deal plain melee damage.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				if (unit.IsPlayer())
				{
					if (unit.buffs.HasBuff(100))
					{
						if (!attackTarget.buffs.HasBuff(15))
						{
							damage.damageEffects = new List<DamageHandler.DamageEffect>
							{
								new DamageHandler.DamageEffect
								{
									effectType = DamageHandler.DamageEffectType.buff,
									amount = damage.damage * 0.3f,
									time = 30f,
									frequency = 2f,
									id = 15
								}
							};
						}
					}
					else if (Traits.instance.HasTrait(245) && JalvetraRuntimeUtils.Random() > 80)
					{
						damage.damageEffects = new List<DamageHandler.DamageEffect>
						{
							new DamageHandler.DamageEffect
							{
								effectType = DamageHandler.DamageEffectType.buff,
								amount = damage.damage * 0.3f,
								time = 30f,
								frequency = 2f,
								id = 15
							}
						};
					}
				}
				attackTarget.TakeDamage(damage);
				break;
			}
			case 46:
			{
				AudioHandler.instance.PlaySound(534, base.transform.position);
				// Crossbow shot with a 0.8 to 1 randomizer. Fresh damage flags let the buff 109
				// branch add magical damage, a radius-3 area and buffs 110 and 42.
				DamageHandler.Damage damage = DefaultCrossbowDamage();
				damage.randomizerRange = new float[2] { 0.8f, 1f };
				damage.damageFlags = new DamageHandler.DamageFlags();
				if (unit.buffs.HasBuff(109))
				{
					damage.damage += unit.stats.GetStatValue(StatsHandler.StatType.damageMagical);
					damage.damageFlags.aoeDamage = true;
					damage.damageFlags.aoeDamageRadius = 3f;
					damage.damageEffects.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 110,
						time = 0.5f
					});
					damage.damageEffects.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 42,
						time = 2f,
						amount = 3f
					});
				}
				ProjectileHandler.instance.CreateProjectile(14, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 6, 37, 35, unit).heightCurveMultiplier = 0.5f;
				break;
			}
			case 47:
				DefaultPhysicalMeleeAttack();
				break;
			case 48:
			{
				// Rolls 60..99 physical damage with accuracy 999. The ground damage is registered
				// at the target's current position and linked to a simple projectile through
				// groundDamageToActivate.
				int damageAmount = UnityEngine.Random.Range(60, 100);
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = damageAmount,
					damageType = DamageHandler.DamageType.physical,
					attackerUnit = unit,
					attackerAccuracy = 999f,
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 2.5f
					}
				};
				DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 2.5f, attackTarget.transform.position, 999f, 34, 0);
				ProjectileHandler.instance.CreateSimpleProjectile(15, unit.transform.position, attackTarget.transform.position, 0, 0, 6, 10f).groundDamageToActivate = groundToActivate;
				break;
			}
			case 49:
			{
				// A radius-5 ground zone 4 units in front of the caster. The knockback origin is
				// that same point, so units are pushed outward from it.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.attackerAccuracy = 999f;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 5f
				};
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						damageDealerPosition = base.transform.position + base.transform.forward * 4f,
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 3f,
						time = 2f
					}
				};
				DamageHandler.instance.AddGroundDamage(damage, 5f, base.transform.position + base.transform.forward * 4f, 2.5f, 34, 0);
				break;
			}
			case 50:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				ProjectileHandler.instance.CreateProjectile(16, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 6, 37, 25, unit);
				break;
			}
			case 51:
			{
				DamageHandler.Damage damage = DefaultBowDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						time = 6f,
						id = 9
					}
				};
				ProjectileHandler.instance.CreateProjectile(17, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 55, 37, 10, unit);
				break;
			}
			case 52:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.attackerAccuracy = 999f;
				// Bleed is added only if the target is not already bleeding and the 0..100 roll
				// exceeds 75, about 25% of hits. Its amount is 20% of the hit, with time 120 and
				// frequency 10.
				if (!attackTarget.buffs.HasBuff(15) && UnityEngine.Random.Range(0, 101) > 75)
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							damageDealerPosition = base.transform.position + base.transform.forward * 4f,
							effectType = DamageHandler.DamageEffectType.buff,
							amount = damage.damage * 0.2f,
							time = 120f,
							frequency = 10f,
							id = 15
						}
					};
				}
				attackTarget.TakeDamage(damage);
				break;
			}
			case 53:
			{
				// Accuracy 999, with a radius-2.5 ground zone at the target that also applies
				// bleed at 40% of the hit for 15 seconds. It is triggered by projectile 17.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.attackerAccuracy = 999f;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 2.5f
				};
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						damageDealerPosition = attackTarget.transform.position,
						effectType = DamageHandler.DamageEffectType.buff,
						amount = damage.damage * 0.4f,
						time = 15f,
						id = 15
					}
				};
				DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(57, damage, 2.5f, attackTarget.transform.position, 999f, 58, 0);
				ProjectileHandler.instance.CreateSimpleProjectile(17, unit.transform.position, attackTarget.transform.position, 0, 0, 2, 5f).groundDamageToActivate = groundToActivate;
				break;
			}
			case 54:
				GFXHandler.instance.PlayFollowingEffect(21, unit.transform);
				// Removes every bleed buff 15 from the caster and consumes the item.
				if (unit.buffs.HasBuff(15))
				{
					unit.buffs.RemoveBuffs(15);
				}
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			case 55:
			{
				// Teleports to a fixed point and plays the arrival effect and sound there. It
				// plays animation 636 on player and returns to idle after 3 seconds.
				Vector3 destination = new Vector3(555.6f, 31.3f, 437.6f);
				unit.Teleport(destination);
				GFXHandler.instance.PlayEffect(85, destination);
				AudioHandler.instance.PlaySound(614, destination);
				player.animations.PlayAnimation(636, 1f, true);
				player.animations.ResetAnimationToIdle(3f, 636);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			}
			case 57:
				// Adds stealth buff 17 for 20 seconds if absent. Ability 57 is the one id exempt
				// from the stealth removal after the switch, so it does not cancel its own buff.
				if (!unit.buffs.HasBuff(17))
				{
					unit.buffs.AddBuff(17, 20f);
				}
				break;
			case 58:
			{
				// Works like case 44 but delegates to LearnAbility. The item is consumed only when
				// the ability is new.
				int abilityToLearn = UI_Inventory.instance.currentConsumableItem.GetItem().learnAbilityId;
				if (!Player.instance.attacks.learnedAbilities.Contains(abilityToLearn))
				{
					Player.instance.attacks.LearnAbility(abilityToLearn);
					if ((bool)unit.unitPlayer)
					{
						UI_Inventory.instance.RemoveCurrentConsumableItem();
					}
				}
				else
				{
					UI_Chatbox.instance.AddChatMessage("You have already learned this ability.", UI_Chatbox.MessageType.gameplay);
				}
				break;
			}
			case 61:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				// Stealth bonus: with buff 17 active, damage becomes 1 + 1.25 times the base,
				// truncated, so 12 gives 16. The trailing step then removes buff 17, so only this
				// one attack gets the bonus.
				if (unit.buffs.HasBuff(17))
				{
					damage.damage = 1 + (int)(damage.damage * 1.25f);
					UI_NPCChatBubbles.instance.AddChatBubbleNoName("Stealth attack!", base.transform);
				}
				attackTarget.TakeDamage(damage);
				break;
			}
			case 62:
			{
				DamageHandler.Damage damage = DefaultBowDamage();
				// Range(0, 101) > 50 passes for 51..100, which is 50 of 101 outcomes. Those hits
				// add buff 15 for 6 seconds.
				if (UnityEngine.Random.Range(0, 101) > 50)
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							time = 6f,
							id = 15
						}
					};
				}
				ProjectileHandler.instance.CreateProjectile(18, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 0, 0, 10, unit);
				break;
			}
			case 63:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				ProjectileHandler.instance.CreateProjectile(19, unit.GetMainHandPosition(), attackTarget, damage, 60, 370, 40, unit).height = 0.5f;
				break;
			}
			case 64:
				DefaultPhysicalMeleeAttack();
				break;
			case 65:
			{
				// Converts half of current health, truncated, into mana: 41 health costs 20 and
				// restores 20. The true damage lands on the caster itself, with takeHitAnimation
				// set to -1.
				int amount = (int)((float)unit.currentHealth * 0.5f);
				unit.TakeDamage(new DamageHandler.Damage
				{
					damage = amount,
					damageType = DamageHandler.DamageType.trueDamage,
					takeHitAnimation = -1
				});
				unit.AddMana(amount);
				break;
			}
			case 66:
				// Toggles buff 18: removes it if present, otherwise adds it with no arguments.
				if (unit.buffs.HasBuff(18))
				{
					unit.buffs.RemoveBuffs(18);
				}
				else
				{
					unit.buffs.AddBuff(18);
				}
				break;
			case 67:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageFlags = new DamageHandler.DamageFlags();
				damage.damageFlags.heal = true;
				// A heal-flagged magic projectile. It flies to the target when the target is
				// friendly and back to the caster otherwise.
				if (UnitHandler.instance.UnitIsFriendly(unit, attackTarget))
				{
					ProjectileHandler.instance.CreateProjectile(28, unit.GetMainHandPosition(), attackTarget, damage, 61, 372, 6, unit);
				}
				else
				{
					ProjectileHandler.instance.CreateProjectile(28, unit.GetMainHandPosition(), unit, damage, 61, 372, 6, unit);
				}
				break;
			}
			case 68:
			{
				// Mirrors case 10 with buff 20 and trait 242.
				if (!unit.buffs.HasBuff(20))
				{
					unit.buffs.AddBuff(20, 60f);
				}
				if (unit.IsPlayer() && Traits.instance.HasTrait(242))
				{
					DamageHandler.Damage damage = DefaultMagicDamage();
					damage.damage = (int)((float)damage.damage * 1.25f + 2f);
					damage.randomizerRange = new float[2] { 0.7f, 1f };
					DamageHandler.instance.AddGroundDamage(45, damage, 3f, base.transform.position, 0.01f, 149, 0);
				}
				GFXHandler.instance.PlayFollowingEffect(64, base.transform);
				AudioHandler.instance.PlaySound(618, base.transform.position);
				break;
			}
			case 69:
				if (!unit.buffs.HasBuff(21))
				{
					unit.buffs.AddBuff(21, 60f);
				}
				AudioHandler.instance.PlaySound(620, base.transform.position);
				GFXHandler.instance.PlayFollowingEffect(65, base.transform);
				break;
			case 70:
				unit.Teleport(new Vector3(68.6f, 13f, 1448.4f));
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			case 71:
			{
				// Drinking with buff 77 active first grants buff 79 for 10 seconds and a flat heal
				// of 20.
				if (unit.buffs.HasBuff(77))
				{
					unit.buffs.AddBuff(79, 10f);
					DamageHandler.Damage heal = new DamageHandler.Damage
					{
						damage = 20f,
						damageFlags = new DamageHandler.DamageFlags
						{
							heal = true
						},
						ability = currentAbility,
						attackerUnit = unit
					};
					unit.TakeDamage(heal);
					GFXHandler.instance.PlayFollowingEffect(21, unit.transform);
				}
				if (unit.buffs.HasBuff(22))
				{
					// The drunk level is read from the existing buff 22, which is then removed and
					// re-added below with one more level and a fresh 30 seconds. Messages use the
					// old level: the first drink adds level 0 silently, the second raises it to 1
					// silently, and the third says tipsy as it goes from 1 to 2.
					UnitBuffs.Buff drunkBuff = unit.buffs.GetBuff(22);
					float drunkLevel = drunkBuff.amount;
					drunkLevel += 1f;
					unit.buffs.RemoveBuffs(22);
					string message = "";
					if (drunkBuff.amount == 1f)
					{
						message = "You feel tipsy.";
					}
					else if (drunkBuff.amount == 2f)
					{
						message = "You feel a little dizzy.";
					}
					else if (drunkBuff.amount == 3f)
					{
						message = "You are drunk.";
					}
					else if (drunkBuff.amount > 3f && drunkBuff.amount <= 5f)
					{
						message = "You are very drunk.";
					}
					else if (drunkBuff.amount > 5f)
					{
						// Above level 5, buff 77 softens the penalty: only a message up to level
						// 10, then poison damage at half rate. Without buff 77, damage is 5% of
						// health per level, so health 100 at level 6 takes 30. The stored level is
						// also capped at 8.
						if (unit.buffs.HasBuff(77))
						{
							if (drunkBuff.amount > 10f)
							{
								message = "You are suffering from alcohol poisoning.";
								// For example, health 100 at level 12 with buff 77 takes 100 ×
								// 0.05 × 12 × 0.5 = 30 true damage, with no hit animation.
								int poisonDamage = (int)(unit.stats.GetStatValue(StatsHandler.StatType.health) * 0.05f * drunkBuff.amount * 0.5f);
								unit.TakeDamage(new DamageHandler.Damage
								{
									damage = poisonDamage,
									damageType = DamageHandler.DamageType.trueDamage,
									takeHitAnimation = -1
								});
							}
							else
							{
								message = "You are blackout drunk.";
							}
						}
						else
						{
							if (drunkLevel > 8f)
							{
								drunkLevel = 8f;
								message = "You are suffering from alcohol poisoning. You are blackout drunk, the drink misses your mouth and spills on your lap.";
							}
							else
							{
								message = "You are suffering from alcohol poisoning.";
							}
							int poisonDamage = (int)(unit.stats.GetStatValue(StatsHandler.StatType.health) * 0.05f * drunkBuff.amount);
							unit.TakeDamage(new DamageHandler.Damage
							{
								damage = poisonDamage,
								damageType = DamageHandler.DamageType.trueDamage,
								takeHitAnimation = -1
							});
						}
					}
					// The message is shown half a second later through DelayedActions. An empty
					// message is skipped.
					if (message != "")
					{
						DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
						{
							actionType = DelayedActions.ActionType.ChatBoxMessage,
							chat = message,
							timer = 0.5f
						});
					}
					// Re-adds buff 22 with the incremented level (capped at 8 without buff 77), 30
					// seconds and frequency 5.
					unit.buffs.AddBuff(22, 30f, drunkLevel, 5f);
				}
				else
				{
					unit.buffs.AddBuff(22, 30f, 0f, 5f);
				}
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			}
			case 72:
			{
				AudioHandler.instance.PlaySound(457, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				// Damage is cut to 20% and truncated, so 30 becomes 6. The hit carries buff 9 for
				// 6 seconds and a PlayGfx effect with id 67.
				damage.damage = (int)((float)damage.damage * 0.2f);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						time = 6f,
						id = 9
					},
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.PlayGfx,
						id = 67
					}
				};
				ProjectileHandler.instance.CreateProjectile(20, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 0, 459, 10, unit);
				break;
			}
			case 73:
			{
				// Heals by the full health stat read from player, not from unit.
				DamageHandler.Damage heal = new DamageHandler.Damage
				{
					damage = player.stats.GetStatValue(StatsHandler.StatType.health),
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					attackerUnit = unit,
					ability = currentAbility
				};
				unit.TakeDamage(heal);
				GFXHandler.instance.PlayEffect(61, base.transform.position + new Vector3(0f, 0f, 0f));
				break;
			}
			case 75:
			{
				// The thrown item is consumed before damage is computed. Players deal 8 + 0.75 ×
				// alchemy level, truncated, so level 20 gives 23; NPCs deal twice their level. The
				// hit is true damage in a radius-5 area with knockback, thrown on a high arc
				// (heightCurveMultiplier 3).
				if (unit.IsPlayer())
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				AudioHandler.instance.PlaySound(522, base.transform.position);
				int damageAmount = 0;
				if (unit.IsPlayer())
				{
					damageAmount = 8 + (int)((float)unit.levels.GetSkill(SkillsHandler.SkillType.alchemy).GetLevel() * 0.75f);
				}
				else
				{
					damageAmount = unit.unitNpc.level * 2;
				}
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = damageAmount,
					damageType = DamageHandler.DamageType.trueDamage,
					attackerAccuracy = 100f,
					attackerUnit = unit,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.knockback,
							amount = 3f,
							time = 2f
						}
					},
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(21, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 70, 37, 10, unit).heightCurveMultiplier = 3f;
				break;
			}
			case 76:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Adds a flat 2 to the default magic damage and places a radius-3 ground zone at
				// the target. Trait 239 adds 25% lifesteal for players.
				damage.damage = (int)(damage.damage + 2f);
				damage.randomizerRange = new float[2] { 0.7f, 1f };
				if (unit.IsPlayer() && Traits.instance.HasTrait(239))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.Lifesteal,
							amount = 0.25f
						}
					};
				}
				AudioHandler.instance.PlaySound(856, attackTarget.transform.position);
				GFXHandler.instance.PlayEffect(72, attackTarget.transform.position);
				DamageHandler.instance.AddGroundDamage(45, damage, 3f, attackTarget.transform.position, 0.5f, 73, 0);
				break;
			}
			case 77:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				GFXHandler.instance.PlayEffect(75, unit.GetOffHandPosition());
				ProjectileHandler.instance.CreateProjectile(23, unit.GetOffHandPosition(), attackTarget, damage, 76, 0, 7, unit).heightCurveMultiplier = 2.5f;
				break;
			}
			case 78:
			{
				// Summons only if no living NPC of type 239 is within 20 units. Otherwise the cast
				// restores 20 mana instead.
				bool summonNearby = false;
				foreach (NPC npc in NPCHandler.instance.GetNearbyNpcs(unit, 20f))
				{
					if (!npc.dead && npc.npcTypeId == 239)
					{
						summonNearby = true;
					}
				}
				if (!summonNearby)
				{
					// The loop bound calls Random.Range(1, 4) on every check. Each spawn point is
					// a random offset of -6..5 on both axes, snapped to the nearest grid node. Its
					// effect is scheduled after 0.4 seconds and the NPC spawn after 0.6 seconds.
					for (int i = 0; i < UnityEngine.Random.Range(1, 4); i++)
					{
						Vector3 spawnPos = base.transform.position + new Vector3(UnityEngine.Random.Range(-6, 6), 0f, UnityEngine.Random.Range(-6, 6));
						spawnPos = FenreTo.RayCasterGrid.instance.FindNearestNode(spawnPos).Value;
						ProjectileHandler.instance.CreateSimpleProjectile(24, unit.GetOffHandPosition(), spawnPos, 0, 0, 10);
						DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
						{
							actionType = DelayedActions.ActionType.SpawnNpc,
							npcTypeId = 239,
							position = spawnPos,
							timer = 0.6f
						});
						DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
						{
							actionType = DelayedActions.ActionType.PlayGfx,
							gfxId = 77,
							position = spawnPos,
							timer = 0.4f
						});
					}
				}
				else
				{
					unit.AddMana(20);
					GFXHandler.instance.PlayEffect(40, unit.GetOffHandPosition());
				}
				break;
			}
			case 79:
				// Cases 79 to 81 each add their buff for 2 seconds if absent, play their following
				// effect and consume the item.
				if (!unit.buffs.HasBuff(84))
				{
					unit.buffs.AddBuff(84, 2f);
				}
				GFXHandler.instance.PlayFollowingEffect(202, base.transform);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			case 80:
				if (!unit.buffs.HasBuff(23))
				{
					unit.buffs.AddBuff(23, 2f);
				}
				GFXHandler.instance.PlayFollowingEffect(200, base.transform);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			case 81:
				if (!unit.buffs.HasBuff(24))
				{
					unit.buffs.AddBuff(24, 2f);
				}
				GFXHandler.instance.PlayFollowingEffect(201, base.transform);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			case 82:
				// Adds buff 26 for 4 seconds with a following effect. This case does not check for
				// an existing buff 26.
				unit.buffs.AddBuff(26, 4f);
				GFXHandler.instance.PlayFollowingEffect(79, base.transform);
				break;
			case 83:
			{
				GFXHandler.instance.PlayEffectLookAt(71, attackTarget.transform.position + new Vector3(0f, 1.5f, 0f), unit.transform.position);
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						// The buff 10 amount is 20 plus 10 per full 10 magic levels, using integer
						// division: level 37 gives 20 + 30 = 50.
						effectType = DamageHandler.DamageEffectType.buff,
						id = 10,
						time = 30f,
						amount = 20 + unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() / 10 * 10
					}
				};
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 3f
				};
				// Damage is scaled by 1.5 and truncated after the effects are set, and the hit
				// covers a radius-3 area.
				damage.damage = (int)((float)damage.damage * 1.5f);
				damage.randomizerRange = new float[2] { 0.8f, 1f };
				attackTarget.TakeDamage(damage);
				break;
			}
			case 84:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				// A roll of 91..100, 10 of 101 outcomes, replaces any existing bleed on the target
				// with a fresh one. The new bleed has 10% of the hit as amount (at least 1), lasts
				// 30 seconds with frequency 5, and records the caster as its dealer. A 7-damage
				// hit gives 0.7, which is raised to 1.
				if (UnityEngine.Random.Range(0, 101) > 90)
				{
					if (attackTarget.buffs.HasBuff(15))
					{
						attackTarget.buffs.RemoveBuffs(15);
					}
					int bleedAmount = (int)Mathf.Max(1f, damage.damage * 0.1f);
					int bleedTime = 30;
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 15,
							amount = bleedAmount,
							time = bleedTime,
							frequency = 5f,
							damageDealerUnit = unit
						}
					};
				}
				attackTarget.TakeDamage(damage);
				break;
			}
			case 85:
				// Cases 85 and 86 both add buff 27 for 4 seconds. Only 85 plays a sound, and only
				// 86 consumes an item.
				GFXHandler.instance.PlayEffect(81, base.transform.position + new Vector3(0f, 2f, 0f));
				AudioHandler.instance.PlaySound(621, base.transform.position);
				unit.buffs.AddBuff(27, 4f);
				break;
			case 86:
				GFXHandler.instance.PlayEffect(81, base.transform.position + new Vector3(0f, 2f, 0f));
				unit.buffs.AddBuff(27, 4f);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			case 87:
			{
				// XP is the gap between the next level's threshold and the current one, plus one,
				// divided by the current level. A gap of 99 at level 3 gives 100 / 3 = 33. Levels
				// 1 and 2 are fixed at 20 and 15.
				SkillsHandler.SkillType skill = UI_Inventory.instance.currentConsumableItem.GetItem().skill;
				UnitSkills.Skill playerSkill = Player.instance.levels.GetSkill(skill);
				int xpGained = (int)((float)(SkillsHandler.GetXpRequiredForLevel(playerSkill.GetLevel() + 1) - SkillsHandler.GetXpRequiredForLevel(playerSkill.GetLevel()) + 1) * Mathf.Pow(playerSkill.GetLevel(), -1f));
				if (playerSkill.GetLevel() == 1)
				{
					xpGained = 20;
				}
				if (playerSkill.GetLevel() == 2)
				{
					xpGained = 15;
				}
				AudioHandler.instance.PlaySound(617, Player.instance.transform.position);
				Player.instance.levels.AddXp(skill, xpGained);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				UI_Chatbox.instance.AddChatMessage("You read the book and learn a little bit more about " + SkillsHandler.instance.GetSkillName(skill) + ". You've gained " + xpGained + " experience in " + SkillsHandler.instance.GetSkillName(skill) + ".", UI_Chatbox.MessageType.gameplay);
				break;
			}
			case 88:
				// Adds buff 29 for 20 seconds.
				unit.buffs.AddBuff(29, 20f);
				break;
			case 89:
			{
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				// Damage is a quarter of the physical accuracy stat, truncated, so 50 gives 12.
				// The item is consumed before the projectile is created.
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = (int)(unit.stats.GetStatValue(StatsHandler.StatType.accuracyPhysical) * 0.25f),
					damageType = DamageHandler.DamageType.physical,
					attackerAccuracy = 100f,
					attackerUnit = unit,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.knockback,
							amount = 1.5f,
							time = 4f,
							damageDealerPosition = base.transform.position
						}
					}
				};
				ProjectileHandler.instance.CreateProjectile(26, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 88, 0, 8, unit).heightCurveMultiplier = 3f;
				break;
			}
			case 90:
			{
				// Builds fresh damage from DefaultMagicDamage's amount plus 5, with accuracy fixed
				// at 100 and a radius-3 area. Targets with tag 1 also get knockback and buff 2 for
				// 4 seconds.
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = DefaultMagicDamage().damage,
					damageType = DamageHandler.DamageType.magic,
					attackerAccuracy = 100f,
					attackerUnit = unit,
					skillUsed = SkillsHandler.SkillType.magic
				};
				damage.damage += 5f;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 3f
				};
				if ((bool)attackTarget && attackTarget.unitTags.Contains(1))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.knockback,
							amount = 3f,
							time = 2f,
							damageDealerPosition = base.transform.position
						},
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 2,
							time = 4f
						}
					};
				}
				GFXHandler.instance.PlayEffectLookAt(98, base.transform.position + new Vector3(0f, 0.8f, 0f), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				AudioHandler.instance.PlaySound(650, base.transform.position);
				// The impact effect is delayed 0.2 seconds. The damage action is queued without
				// setting a timer.
				DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
				{
					actionType = DelayedActions.ActionType.PlayGfxLookAt,
					gfxId = 99,
					timer = 0.2f,
					position = attackTarget.transform.position + new Vector3(0f, 1.5f, 0f),
					lookAtPosition = base.transform.position + new Vector3(0f, 1.5f, 0f)
				});
				DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
				{
					actionType = DelayedActions.ActionType.TakeDamage,
					damage = damage,
					unit = attackTarget
				});
				break;
			}
			case 92:
				// Toggles buff 35, the poison coating that case 6 reads when firing arrows.
				if (unit.buffs.HasBuff(35))
				{
					unit.buffs.RemoveBuffs(35);
				}
				else
				{
					unit.buffs.AddBuff(35, 30f);
				}
				break;
			case 93:
				// Consumes the item first, then adds buff 36 for 30 seconds if absent.
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				if (!unit.buffs.HasBuff(36))
				{
					unit.buffs.AddBuff(36, 30f);
				}
				break;
			case 94:
			{
				// An effect at the target, default magic damage applied directly, and the item
				// consumed only if it carries this ability.
				GFXHandler.instance.PlayEffect(100, attackTarget.transform.position);
				DamageHandler.Damage damage = DefaultMagicDamage();
				AudioHandler.instance.PlaySound(651, attackTarget.transform.position);
				attackTarget.TakeDamage(damage);
				if (unit.IsPlayer() && UI_Inventory.instance.currentConsumableItem != null && UI_Inventory.instance.currentConsumableItem.GetItem().abilityId == currentAbility.abilityId)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			}
			case 367:
			{
				// chainId marks the units hit by this cast. It is the time in milliseconds plus a
				// random 0..999, stored as the amount of buff 119 on every unit the chain hits.
				int chainId = (int)(UnityEngine.Time.time * 1000f) + UnityEngine.Random.Range(0, 1000);
				int bouncesDone = 0;
				// Declared before it is assigned, so the delegate can refer to itself and hand
				// itself to each bounce projectile.
				System.Action<ProjectileHandler.Projectile> lightRayHit = null;
				// Runs when a projectile reaches its target. Each call tags the hit unit, then
				// collects living, hostile candidates within 20 units of it that carry fewer than
				// 3 tags from this chain. It fires one more projectile at a random candidate.
				lightRayHit = delegate(ProjectileHandler.Projectile hitProjectile)
				{
					if (hitProjectile != null && !(hitProjectile.targetUnit == null))
					{
						Unit hitUnit = hitProjectile.targetUnit;
						hitUnit.buffs.AddBuff(119, 30f, chainId);
						List<Unit> candidates = new List<Unit>();
						foreach (Unit candidate in UnitHandler.instance.GetUnits())
						{
							// NPC candidates must be able to fight and must not have tag 21. Units
							// that are not NPCs skip that test.
							if (!(candidate == null) && !(candidate == hitUnit) && !candidate.dead && !UnitHandler.instance.UnitIsFriendly(unit, candidate) && (!candidate.IsNpc() || (candidate.unitNpc.canFight && !candidate.unitTags.Contains(21))))
							{
								int chainHits = 0;
								foreach (UnitBuffs.Buff buff in candidate.buffs.buffs)
								{
									if (buff.typeId == 119 && (int)buff.amount == chainId)
									{
										chainHits++;
									}
								}
								if (chainHits < 3 && Vector3.Distance(hitUnit.transform.position, candidate.transform.position) <= 20f)
								{
									candidates.Add(candidate);
								}
							}
						}
						// bouncesDone is captured by the closure and shared by every bounce, so
						// one cast makes at most 20 bounces in total. When no candidate is left,
						// the chain ends.
						if (candidates.Count > 0 && bouncesDone < 20)
						{
							bouncesDone++;
							Unit nextTarget = candidates[UnityEngine.Random.Range(0, candidates.Count)];
							DamageHandler.Damage bounceDamage = DefaultMagicDamage();
							ProjectileHandler.Projectile bounceProjectile = ProjectileHandler.instance.CreateProjectile(3, hitUnit.transform.position + new Vector3(0f, 1f, 0f), nextTarget, bounceDamage, 0, 651, 25, unit);
							bounceProjectile.height = 1f;
							bounceProjectile.heightCurveMultiplier = 1f;
							bounceProjectile.methodToCallWhenReachedTarget = lightRayHit;
						}
					}
				};
				DamageHandler.Damage damage = DefaultMagicDamage();
				// The first projectile starts from the main hand and flies low and flat, then
				// starts the chain through the callback.
				ProjectileHandler.Projectile projectile = ProjectileHandler.instance.CreateProjectile(3, unit.GetMainHandPosition(), attackTarget, damage, 0, 651, 45, unit);
				projectile.height = 0.1f;
				projectile.heightCurveMultiplier = 0.1f;
				projectile.methodToCallWhenReachedTarget = lightRayHit;
				break;
			}
			case 95:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				// Damage is truncated with a floor of 1, then applied as a radius-2 area hit.
				damage.damage = Mathf.Max(1, (int)(damage.damage * 1f));
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 2f
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 96:
			{
				DamageHandler.Damage damage = DefaultBowDamage();
				// Bow projectile 13 with its height set to 3.
				ProjectileHandler.instance.CreateProjectile(13, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 0, 0, 5, unit).height = 3f;
				break;
			}
			case 97:
			{
				AudioHandler.instance.PlaySound(795, base.transform.position);
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Off-hand effect aimed at the target, and a main-hand magic projectile at height
				// 0.25.
				GFXHandler.instance.PlayOffHandEffectLookAt(unit, attackTarget.transform.position + new Vector3(0f, 1f, 0f), 102, 2f);
				ProjectileHandler.instance.CreateProjectile(30, unit.GetMainHandPosition(), attackTarget, damage, 101, 794, 10, unit).height = 0.25f;
				break;
			}
			case 98:
			{
				GFXHandler.instance.PlayEffect(103, attackTarget.transform.position);
				DamageHandler.Damage damage = DefaultMagicDamage();
				// A radius-3 ground zone of default magic damage at the target.
				DamageHandler.instance.AddGroundDamage(damage, 3f, attackTarget.transform.position, 1f, 0, 0);
				break;
			}
			case 99:
				// Adds buff 37 for 600 seconds and consumes the item.
				unit.buffs.AddBuff(37, 600f);
				GFXHandler.instance.PlayFollowingEffect(32, unit.transform);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			case 100:
				DefaultPhysicalMeleeAttack();
				break;
			case 101:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Default magic damage scaled by 1.25, truncated, applied directly with an effect
				// at the target.
				damage.damage = (int)((float)damage.damage * 1.25f);
				GFXHandler.instance.PlayEffect(110, attackTarget.transform.position);
				attackTarget.TakeDamage(damage);
				break;
			}
			case 102:
				if (!unit.buffs.HasBuff(39))
				{
					// Buff 39 amount is 3 plus one per 10 magic levels, so level 34 gives 6. It is
					// not refreshed while active.
					unit.buffs.AddBuff(39, 30f, 3 + (int)((float)unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() / 10f));
				}
				GFXHandler.instance.PlayEffect(119, unit.GetOffHandPosition());
				break;
			case 103:
				// Delegates the whole effect to HomecomingAbilityHandler.
				HomecomingAbilityHandler.instance.Activate();
				break;
			case 104:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 3f,
						time = 4f,
						damageDealerPosition = base.transform.position
					}
				};
				damage.randomizerRange = new float[2] { 0.8f, 1f };
				attackTarget.TakeDamage(damage);
				break;
			}
			case 105:
			{
				AudioHandler.instance.PlaySound(756, attackTarget.transform.position);
				GFXHandler.instance.PlayEffect(103, attackTarget.transform.position);
				DamageHandler.Damage damage = DefaultMagicDamage();
				// A fixed 20 true damage in a radius-3 ground zone at the target.
				damage.damage = 20f;
				damage.damageType = DamageHandler.DamageType.trueDamage;
				DamageHandler.instance.AddGroundDamage(damage, 3f, attackTarget.transform.position, 1f, 0, 0);
				break;
			}
			case 106:
				AudioHandler.instance.PlaySound(750, attackTarget.transform.position);
				GFXHandler.instance.PlayEffectLookAt(122, attackTarget.transform.position + attackTarget.transform.forward * 2.8f, attackTarget.transform.position);
				// Ground damage is placed 3 units in front of the target, along the target's own
				// facing.
				DamageHandler.instance.AddGroundDamage(DefaultPhysicalMeleeDamage(), 3f, attackTarget.transform.position + attackTarget.transform.forward * 3f, 1.25f, 0, 0);
				break;
			case 107:
				TeleportSpell(new Vector3(989.282f, 40.85703f, 648.6313f));
				break;
			case 43:
				TeleportSpell(new Vector3(408.4875f, 37.90219f, 1015.404f));
				break;
			case 108:
			{
				int count = 5;
				// The closer the caster is to the player, the fewer shots: 2 under 6 units, 3
				// under 15, otherwise 5. Each shot rolls 20..29 damage at a random offset of -5..4
				// per axis, snapped to the grid. The projectile parameter 5 + distance / 3 grows
				// with distance to the player, so 12 units gives 9.
				if (Vector3.Distance(unit.transform.position, Utils.PlayerPosition()) < 6f)
				{
					count = 2;
				}
				else if (Vector3.Distance(unit.transform.position, Utils.PlayerPosition()) < 15f)
				{
					count = 3;
				}
				for (int i = 0; i < count; i++)
				{
					int damageAmount = UnityEngine.Random.Range(20, 30);
					DamageHandler.Damage damage = new DamageHandler.Damage
					{
						damage = damageAmount,
						damageType = DamageHandler.DamageType.physical,
						attackerUnit = unit,
						attackerAccuracy = 40f,
						damageFlags = new DamageHandler.DamageFlags
						{
							aoeDamage = true,
							aoeDamageRadius = 2.5f
						}
					};
					AudioHandler.instance.Play2DSound(785);
					Vector3 impactPos = attackTarget.transform.position + new Vector3(UnityEngine.Random.Range(-5, 5), 0f, UnityEngine.Random.Range(-5, 5));
					impactPos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(impactPos);
					DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 2.5f, impactPos, 999f, 124, 0);
					ProjectileHandler.instance.CreateSimpleProjectile(32, unit.transform.position, impactPos, 0, 774, 5 + (int)(Vector3.Distance(base.transform.position, Player.instance.transform.position) / 3f), 10f).groundDamageToActivate = groundToActivate;
				}
				break;
			}
			case 109:
			{
				// Heal over time through buff 41 for 5 seconds with frequency 1. The per-tick heal
				// is (int)(2 + 0.1 × magic level) plus the healing stat. The following effect is
				// tied to the buff through removeOnDestroy.
				float healAmount = (int)(2f + 0.1f * (float)unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel());
				healAmount += unit.stats.GetStatValue(StatsHandler.StatType.healing);
				DamageHandler.Damage flatDamage = new DamageHandler.Damage
				{
					damage = healAmount,
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					attackerUnit = unit,
					ability = currentAbility
				};
				AudioHandler.instance.PlaySound(769, base.transform.position);
				AudioHandler.instance.PlaySound(772, base.transform.position);
				unit.buffs.AddBuff(41, 5f, 0f, 1f, null, flatDamage).removeOnDestroy = GFXHandler.instance.PlayFollowingEffect(126, base.transform, 9999f);
				break;
			}
			case 110:
			{
				// Magic projectile that applies buff 42 (amount 2, 4 seconds). The cast effect
				// faces the player's position.
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 42,
						amount = 2f,
						time = 4f
					}
				};
				GFXHandler.instance.PlayEffectLookAt(128, base.transform.position + base.transform.forward * 0.5f + new Vector3(0f, 1f, 0f), Player.instance.transform.position + new Vector3(0f, 1f, 0f));
				ProjectileHandler.instance.CreateProjectile(33, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 127, 770, 8, unit);
				break;
			}
			case 111:
			{
				// Melee hit that always applies bleed: amount 2, frequency 10, for 120 seconds.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 15,
						amount = 2f,
						time = 120f,
						frequency = 10f
					}
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 112:
			{
				DamageHandler.Damage attack;
				// With buff 43, fires a magic projectile. Without it, the caster takes 5% of its
				// own health stat as physical damage, with a knockback from just in front of it.
				// The attack variable is only used in that second branch.
				if (unit.buffs.HasBuff(43))
				{
					AudioHandler.instance.PlaySound(795, base.transform.position);
					GFXHandler.instance.PlayEffectLookAt(135, base.transform.position + new Vector3(0f, 1f, 0f), base.transform.position + base.transform.forward);
					DamageHandler.Damage damage = DefaultMagicDamage();
					ProjectileHandler.instance.CreateProjectile(34, unit.GetMainHandPosition(), attackTarget, damage, 136, 794, 20, unit);
				}
				else
				{
					AudioHandler.instance.PlaySound(794, base.transform.position);
					GFXHandler.instance.PlayEffect(134, base.transform.position + new Vector3(0f, 0.5f, 0f));
					attack = new DamageHandler.Damage
					{
						damage = (int)(unit.stats.GetStatValue(StatsHandler.StatType.health) * 0.05f),
						damageType = DamageHandler.DamageType.physical,
						attackerAccuracy = 100f,
						attackerUnit = unit,
						damageEffects = new List<DamageHandler.DamageEffect>
						{
							new DamageHandler.DamageEffect
							{
								effectType = DamageHandler.DamageEffectType.knockback,
								amount = 1.5f,
								time = 2f,
								damageDealerPosition = base.transform.position + base.transform.forward
							}
						}
					};
					unit.TakeDamage(attack);
				}
				break;
			}
			case 113:
			{
				DamageHandler.Damage attack;
				// Same as case 112, except the projectile also carries buff 2 for 5 seconds.
				if (unit.buffs.HasBuff(43))
				{
					AudioHandler.instance.PlaySound(795, base.transform.position);
					GFXHandler.instance.PlayEffectLookAt(135, base.transform.position + new Vector3(0f, 1f, 0f), base.transform.position + base.transform.forward);
					DamageHandler.Damage damage = DefaultMagicDamage();
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 2,
							time = 5f
						}
					};
					ProjectileHandler.instance.CreateProjectile(34, unit.GetMainHandPosition(), attackTarget, damage, 136, 794, 20, unit);
				}
				else
				{
					AudioHandler.instance.PlaySound(794, base.transform.position);
					GFXHandler.instance.PlayEffect(134, base.transform.position + new Vector3(0f, 0.5f, 0f));
					attack = new DamageHandler.Damage
					{
						damage = (int)(unit.stats.GetStatValue(StatsHandler.StatType.health) * 0.05f),
						damageType = DamageHandler.DamageType.physical,
						attackerAccuracy = 100f,
						attackerUnit = unit,
						damageEffects = new List<DamageHandler.DamageEffect>
						{
							new DamageHandler.DamageEffect
							{
								effectType = DamageHandler.DamageEffectType.knockback,
								amount = 1.5f,
								time = 2f,
								damageDealerPosition = base.transform.position + base.transform.forward
							}
						}
					};
					unit.TakeDamage(attack);
				}
				break;
			}
			case 114:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Main-hand effect aimed at the target plus magic projectile 35.
				GFXHandler.instance.PlayMainHandEffectLookAt(unit, attackTarget.transform.position + new Vector3(0f, 1f, 0f), 141, 2f);
				ProjectileHandler.instance.CreateProjectile(35, unit.GetMainHandPosition(), attackTarget, damage, 142, 866, 10, unit);
				break;
			}
			case 200:
			{
				// True damage of a quarter of the health stat in a radius-8 area with knockback.
				// Targets without tag 2 have the damage set to 0 but still receive the knockback
				// effect.
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				AudioHandler.instance.PlaySound(522, base.transform.position);
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = (int)(unit.stats.GetStatValue(StatsHandler.StatType.health) * 0.25f),
					damageType = DamageHandler.DamageType.trueDamage,
					attackerAccuracy = 100f,
					attackerUnit = unit,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.knockback,
							amount = 3f,
							time = 2f
						}
					},
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 8f
					}
				};
				if (!attackTarget.unitTags.Contains(2))
				{
					damage.damage = 0f;
				}
				ProjectileHandler.instance.CreateProjectile(36, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 136, 794, 5, unit).heightCurveMultiplier = 3f;
				break;
			}
			case 56:
				// Potion ids map to PotionBuffFromPotionsNothingElsePls with four arguments each.
				// This group varies only the first two.
				PotionBuffFromPotionsNothingElsePls(49, 5, 60, 40);
				break;
			case 37:
				PotionBuffFromPotionsNothingElsePls(48, 5, 60, 40);
				break;
			case 115:
				PotionBuffFromPotionsNothingElsePls(50, 5, 60, 40);
				break;
			case 116:
				PotionBuffFromPotionsNothingElsePls(53, 1, 60, 40);
				break;
			case 117:
				PotionBuffFromPotionsNothingElsePls(51, 1, 60, 40);
				break;
			case 118:
				PotionBuffFromPotionsNothingElsePls(52, 1, 60, 40);
				break;
			case 119:
				PotionBuffFromPotionsNothingElsePls(56, 5, 60, 40);
				break;
			case 120:
				PotionBuffFromPotionsNothingElsePls(54, 5, 60, 40);
				break;
			case 121:
				PotionBuffFromPotionsNothingElsePls(55, 5, 60, 40);
				break;
			case 122:
			{
				// The item id is read before the consumable is removed, and it decides the buff.
				// Three item ids each give their own 20-second buff and effect.
				// DataLists.Items._824 is added to the inventory whichever one was used.
				int itemId = UI_Inventory.instance.currentConsumableItem.itemId;
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				UI_Inventory.instance.AddItem(DataLists.Items._824);
				AudioHandler.instance.PlaySound(853, base.transform.position);
				if (itemId == DataLists.Items._825)
				{
					GFXHandler.instance.PlayFollowingEffect(146);
					unit.buffs.AddBuff(58, 20f);
				}
				else if (itemId == DataLists.Items._826)
				{
					GFXHandler.instance.PlayFollowingEffect(40);
					unit.buffs.AddBuff(59, 20f);
				}
				else if (itemId == DataLists.Items._827)
				{
					GFXHandler.instance.PlayFollowingEffect(148);
					unit.buffs.AddBuff(60, 20f);
				}
				break;
			}
			case 123:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.attackerAccuracy = 999f;
				// Bleed of amount 1, frequency 1, for 3 seconds, applied only if the target is not
				// already bleeding.
				if (!attackTarget.buffs.HasBuff(15))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							damageDealerPosition = base.transform.position + base.transform.forward * 4f,
							effectType = DamageHandler.DamageEffectType.buff,
							amount = 1f,
							time = 3f,
							frequency = 1f,
							id = 15
						}
					};
				}
				attackTarget.TakeDamage(damage);
				break;
			}
			case 124:
			{
				SkillsHandler.SkillType skill = UI_Inventory.instance.currentConsumableItem.GetItem().skill;
				// Pays out the XP stored in the variable QuestRewardXp- plus the skill, and sets
				// it to 0, so a second use pays nothing. Every copy of the book is then removed
				// from the bank (up to 9999) and from the inventory.
				int rewardXp = Variables.instance.GetVarIntValue("QuestRewardXp-" + skill);
				Variables.instance.SetVarInt("QuestRewardXp-" + skill, 0);
				AudioHandler.instance.PlaySound(617, Player.instance.transform.position);
				Player.instance.levels.AddXp(skill, rewardXp);
				UI_Bank.instance.RemoveItem(UI_Inventory.instance.currentConsumableItem.itemId, 9999);
				UI_Inventory.instance.RemoveAllItems(UI_Inventory.instance.currentConsumableItem.itemId);
				UI_Chatbox.instance.AddChatMessage("You read the book and learn a little bit more about " + SkillsHandler.instance.GetSkillName(skill) + ". You've gained " + rewardXp + " experience in " + SkillsHandler.instance.GetSkillName(skill) + ".", UI_Chatbox.MessageType.gameplay);
				break;
			}
			case 125:
			{
				AudioHandler.instance.PlaySound(795, base.transform.position);
				// Magic projectile 34 with a cast effect aimed along the caster's forward.
				GFXHandler.instance.PlayEffectLookAt(135, base.transform.position + new Vector3(0f, 1f, 0f), base.transform.position + base.transform.forward);
				DamageHandler.Damage damage = DefaultMagicDamage();
				ProjectileHandler.instance.CreateProjectile(34, unit.GetMainHandPosition(), attackTarget, damage, 136, 794, 20, unit);
				break;
			}
			case 126:
			{
				// The chat bubble is rate-limited by a cooldown variable that is set to 8 after
				// each showing. The projectile applies buffs 61 and 2 for 3 seconds each.
				if (Variables.instance.GetVarIntValue("Q72EloriaChatCd") <= 0)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("I have him with a spell, try to stab him!", unit.transform, true);
					Variables.instance.SetVarInt("Q72EloriaChatCd", 8, true);
				}
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 61,
						time = 3f
					},
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 2,
						time = 3f
					}
				};
				GFXHandler.instance.PlayMainHandEffectLookAt(unit, attackTarget.transform.position + new Vector3(0f, 1f, 0f), 141, 2f);
				ProjectileHandler.instance.CreateProjectile(37, unit.GetMainHandPosition(), attackTarget, damage, 71, 794, 10, unit);
				break;
			}
			case 127:
				// Removes buff 63 from the target with an effect. A target carrying buff 61 then
				// takes eight times the default melee damage; otherwise a normal melee attack is
				// made.
				if (attackTarget.buffs.HasBuff(63))
				{
					attackTarget.buffs.RemoveBuffs(63);
					GFXHandler.instance.PlayEffect(149, attackTarget.transform.position);
					AudioHandler.instance.PlaySound(852, attackTarget.transform.position);
				}
				if (attackTarget.buffs.HasBuff(61))
				{
					UI_NPCChatBubbles.instance.AddChatBubble("Argh!!", attackTarget.transform);
					DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
					damage.damage = damage.damage * 8f;
					attackTarget.TakeDamage(damage);
				}
				else
				{
					DefaultPhysicalMeleeAttack();
				}
				break;
			case 128:
				// Adds buff 28 for 20 seconds with amount 1.
				unit.buffs.AddBuff(28, 20f, 1f);
				GFXHandler.instance.PlayFollowingEffect(148, unit.transform);
				break;
			case 129:
			{
				// Double magic damage, truncated, with accuracy 999 in a radius-3 ground zone at
				// the target. The knockback origin is 4 units in front of the caster.
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.attackerAccuracy = 999f;
				damage.damage = (int)(damage.damage * 2f);
				float radius = 3f;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = radius
				};
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						damageDealerPosition = base.transform.position + base.transform.forward * 4f,
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 3f,
						time = 2f
					}
				};
				DamageHandler.instance.AddGroundDamage(damage, radius, attackTarget.transform.position, 2f, 140, 865);
				break;
			}
			case 130:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				AudioHandler.instance.PlaySound(867, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				// Bow damage scaled by 1.25 and truncated, fired as projectile 2 from the main
				// hand.
				damage.damage = (int)((float)damage.damage * 1.25f);
				ProjectileHandler.instance.CreateProjectile(2, unit.GetMainHandPosition(), attackTarget, damage, 6, 37, 30, unit).heightCurveMultiplier = 0.5f;
				break;
			}
			case 131:
			{
				AudioHandler.instance.PlaySound(795, base.transform.position);
				GFXHandler.instance.PlayEffectLookAt(135, base.transform.position + new Vector3(0f, 1f, 0f), base.transform.position + base.transform.forward);
				// Magic projectile 34 that applies buff 64 (amount 10, 15 seconds).
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 64,
						time = 15f,
						amount = 10f
					}
				};
				ProjectileHandler.instance.CreateProjectile(34, unit.GetMainHandPosition(), attackTarget, damage, 136, 794, 20, unit);
				break;
			}
			case 132:
			{
				AudioHandler.instance.PlaySound(877, base.transform.position);
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				// Melee damage scaled by 1.25. With buff 111 active, the hit also carries
				// lifesteal with amount 1.
				damage.damage = (int)((float)damage.damage * 1.25f);
				if (unit.buffs.HasBuff(111))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.Lifesteal,
							amount = 1f
						}
					};
				}
				attackTarget.TakeDamage(damage);
				break;
			}
			case 133:
			{
				// The heal is (int)(10 + 0.8 × magic level) plus the healing stat, so level 20
				// gives 26 plus healing.
				float healAmount = (int)(10f + 0.8f * (float)unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel());
				healAmount += unit.stats.GetStatValue(StatsHandler.StatType.healing);
				DamageHandler.Damage heal = new DamageHandler.Damage
				{
					damage = healAmount,
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					attackerUnit = unit,
					ability = currentAbility
				};
				unit.TakeDamage(heal);
				AudioHandler.instance.PlaySound(881, base.transform.position);
				GFXHandler.instance.PlayEffect(156, base.transform.position + new Vector3(0f, 0f, 0f));
				break;
			}
			case 134:
			{
				AudioHandler.instance.PlaySound(795, base.transform.position);
				GFXHandler.instance.PlayEffectLookAt(135, base.transform.position + new Vector3(0f, 1f, 0f), base.transform.position + base.transform.forward);
				DamageHandler.Damage damage = DefaultMagicDamage();
				ProjectileHandler.instance.CreateProjectile(34, unit.GetMainHandPosition(), attackTarget, damage, 136, 794, 20, unit);
				break;
			}
			case 135:
			{
				// Cases 135, 136 and 137 repeat the logic of cases 20, 16 and 17, including the
				// 85% weapon-spell reduction.
				DamageHandler.Damage damage = DefaultMagicDamage();
				if ((bool)player && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon) != null && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).abilityId == currentAbility.abilityId)
				{
					damage.damage = (int)((float)damage.damage * 0.85f);
				}
				if (unit.IsPlayer() && Traits.instance.HasTrait(240))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.Lifesteal,
							amount = 1f
						}
					};
				}
				ProjectileHandler.instance.CreateProjectile(8, (unit.GetMainHandPosition() + unit.GetOffHandPosition()) * 0.5f, attackTarget, damage, 5, 523, 9, unit).heightCurveMultiplier = 0.75f;
				break;
			}
			case 136:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				if ((bool)player && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon) != null && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).abilityId == currentAbility.abilityId)
				{
					damage.damage = (int)((float)damage.damage * 0.85f);
				}
				ProjectileHandler.instance.CreateProjectile(31, unit.GetMainHandPosition(), attackTarget, damage, 16, 625, 20, unit).heightCurveMultiplier = 0.5f;
				break;
			}
			case 137:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				if ((bool)player && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon) != null && player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).abilityId == currentAbility.abilityId)
				{
					damage.damage = (int)((float)damage.damage * 0.85f);
				}
				ProjectileHandler.instance.CreateProjectile(6, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 17, 879, 10, unit);
				AudioHandler.instance.PlaySound(880, base.transform.position);
				break;
			}
			case 138:
			{
				// Melee hit with a 0.8 to 1 randomizer and buff 2 for 3 seconds.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.randomizerRange = new float[2] { 0.8f, 1f };
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 2,
						time = 3f
					}
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 139:
			{
				GFXHandler.instance.PlayEffect(157, unit.transform.position);
				AudioHandler.instance.PlaySound(884, unit.transform.position);
				int radius = 5;
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Magic damage scaled by 1.6 and truncated, in a radius-5 ground zone centred on
				// the caster. The int radius is converted to float for the flags.
				damage.damage = (int)((float)damage.damage * 1.6f);
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = radius
				};
				damage.randomizerRange = new float[2] { 0.7f, 1f };
				DamageHandler.instance.AddGroundDamage(45, damage, radius, unit.transform.position, 0.25f, 0, 0);
				break;
			}
			case 140:
				Debug.Log("useitem");
				// selectedObject is set to the player only while the item-use event fires, then
				// cleared. Handlers of that event see the player as the selected object.
				CBActions.instance.selectedObject = Player.instance.gameObject;
				Events.instance.TriggerUseItemAbility(UI_Inventory.instance.currentConsumableItem.itemId);
				CBActions.instance.selectedObject = null;
				break;
			case 141:
			{
				GFXHandler.instance.PlayEffectLookAt(159, attackTarget.transform.position + new Vector3(0f, 1f, 0f), Utils.PlayerPosition());
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				// Targets without tag 1 also get buff 65 for 4 seconds, with amount half the hit:
				// 15 gives 7.
				if (!attackTarget.unitTags.Contains(1))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 65,
							amount = (int)((float)damage.damage * 0.5f),
							time = 4f
						}
					};
				}
				attackTarget.TakeDamage(damage);
				break;
			}
			case 142:
			{
				// Magic projectile 9 that applies buff 9 for 10 seconds.
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 9,
						time = 10f
					}
				};
				ProjectileHandler.instance.CreateProjectile(9, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 160, 894, 10, unit);
				break;
			}
			case 143:
			{
				// Players lose one item 923. The throw deals alchemy level / 5 in integer division
				// (24 gives 4) as true damage in a radius-5 area, and applies bleed buff 15 of the
				// same amount for 20 seconds.
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveItem(923);
				}
				AudioHandler.instance.PlaySound(522, base.transform.position);
				int amount = unit.levels.GetSkill(SkillsHandler.SkillType.alchemy).GetLevel() / 5;
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = amount,
					damageType = DamageHandler.DamageType.trueDamage,
					attackerAccuracy = 100f,
					attackerUnit = unit,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 15,
							time = 20f,
							amount = amount,
							damageDealerUnit = unit
						}
					},
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(38, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 161, 657, 5, unit).heightCurveMultiplier = 2f;
				break;
			}
			case 144:
				// Each refining ability calls RefineAbility with two item ids and the skill the
				// action belongs to.
				RefineAbility(DataLists.Items._33, DataLists.Items._930, SkillsHandler.SkillType.mining);
				break;
			case 145:
				RefineAbility(105, 936, SkillsHandler.SkillType.fishing);
				break;
			case 146:
				RefineAbility(186, 935, SkillsHandler.SkillType.fishing);
				break;
			case 147:
				// Turns one item _61 into one _943 and grants woodcutting XP at level 1. While
				// more _61 remain, the attack is reset and ability 147 selected again, so it
				// repeats until the stack is used up.
				UI_Inventory.instance.RemoveItem(DataLists.Items._61);
				UI_Inventory.instance.AddItem(DataLists.Items._943, 1, true, true);
				player.levels.AddXp(SkillsHandler.SkillType.woodcutting, HarvestablesHandler.instance.GetHarvestingXp(SkillsHandler.SkillType.woodcutting, 1));
				if (UI_Inventory.instance.HasItem(DataLists.Items._61))
				{
					ForceResetAttack();
					SelectAbility(147);
				}
				break;
			case 148:
				// Uses one _943 for level-10 woodcutting XP and resets the attack. It then queues
				// an uncancellable move 1.5 units behind the caster, overriding the command queue.
				UI_Inventory.instance.RemoveItem(DataLists.Items._943);
				player.levels.AddXp(SkillsHandler.SkillType.woodcutting, HarvestablesHandler.instance.GetHarvestingXp(SkillsHandler.SkillType.woodcutting, 10));
				GFXHandler.instance.PlayEffect(165, base.transform.position, 30f);
				ForceResetAttack();
				Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
				{
					canBeCancelled = false,
					inputPosition = unit.transform.position - unit.transform.forward * 1.5f,
					overrideQueue = true
				});
				break;
			case 149:
				// The consumable's id selects the skill and strength of buff 67. Three ids give
				// 1.05 for 120 seconds and three others 1.15 for 300 seconds, each for fishing,
				// woodcutting or mining. Any other id gets no buff, but the item is still removed.
				if (UI_Inventory.instance.currentConsumableItem.itemId == DataLists.Items._947)
				{
					UnitBuffs.Buff buff = player.buffs.AddBuff(67, 120f);
					buff.amount = 1.05f;
					buff.skill = SkillsHandler.SkillType.fishing;
				}
				else if (UI_Inventory.instance.currentConsumableItem.itemId == DataLists.Items._948)
				{
					UnitBuffs.Buff buff = player.buffs.AddBuff(67, 120f);
					buff.amount = 1.05f;
					buff.skill = SkillsHandler.SkillType.woodcutting;
				}
				else if (UI_Inventory.instance.currentConsumableItem.itemId == DataLists.Items._949)
				{
					UnitBuffs.Buff buff = player.buffs.AddBuff(67, 120f);
					buff.amount = 1.05f;
					buff.skill = SkillsHandler.SkillType.mining;
				}
				else if (UI_Inventory.instance.currentConsumableItem.itemId == 9100)
				{
					UnitBuffs.Buff buff = player.buffs.AddBuff(67, 300f);
					buff.amount = 1.15f;
					buff.skill = SkillsHandler.SkillType.fishing;
				}
				else if (UI_Inventory.instance.currentConsumableItem.itemId == 9101)
				{
					UnitBuffs.Buff buff = player.buffs.AddBuff(67, 300f);
					buff.amount = 1.15f;
					buff.skill = SkillsHandler.SkillType.woodcutting;
				}
				else if (UI_Inventory.instance.currentConsumableItem.itemId == 9102)
				{
					UnitBuffs.Buff buff = player.buffs.AddBuff(67, 300f);
					buff.amount = 1.15f;
					buff.skill = SkillsHandler.SkillType.mining;
				}
				UI_Inventory.instance.RemoveCurrentConsumableItem();
				break;
			case 150:
				// SimpleBuff gets an amount of (int)(1 + magic level / 10), so level 25 gives 3.
				// Cases 151 and 152 use the same formula with their own ids.
				SimpleBuff(68, (int)(1f + (float)unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() / 10f), 146);
				break;
			case 151:
				SimpleBuff(69, (int)(1f + (float)unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() / 10f), 146);
				break;
			case 152:
				SimpleBuff(70, (int)(1f + (float)unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() / 10f), 40);
				break;
			case 153:
			{
				// Restores a flat 12 health as heal-flagged damage and 12 mana, then consumes the
				// item.
				int amount = 12;
				DamageHandler.Damage heal = new DamageHandler.Damage
				{
					damage = amount,
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					ability = currentAbility,
					attackerUnit = unit
				};
				unit.TakeDamage(heal);
				Player.instance.AddMana(amount);
				GFXHandler.instance.PlayFollowingEffect(21);
				GFXHandler.instance.PlayFollowingEffect(40);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			}
			case 154:
			{
				bool found = false;
				// With quest 89 at phase 3 or later and the grove tree closer than 4 units,
				// luminescent worms are always found. Phase 3 is advanced to 4.
				if (QuestHandler.instance.getQuestPhase(DataLists.Quests._89) >= 3 && ShelteredGroveTree.GetDistanceToClosest() < 4f)
				{
					found = true;
					UI_Inventory.instance.AddItem(DataLists.Items._971);
					UI_Chatbox.instance.AddChatMessage("You find some luminescent worms.", UI_Chatbox.MessageType.gameplay);
					if (QuestHandler.instance.getQuestPhase(DataLists.Quests._89) == 3)
					{
						QuestHandler.instance.UpdateQuest(89, 4);
					}
				}
				if (Traits.instance.HasTrait(DataLists.Traits._211))
				{
					// With trait 211, every fishing resource within 15 units of the player rolls
					// separately against 75, or 40 with trait 212. Several worms can therefore be
					// found in one search.
					foreach (Interactable_Resource resource in HarvestablesHandler.instance.resources)
					{
						if (!(resource == null) && resource.requiredSkill == SkillsHandler.SkillType.fishing && Utils.DistanceToPlayer(resource.transform.position) < 15f)
						{
							int threshold = 75;
							if (Traits.instance.HasTrait(DataLists.Traits._212))
							{
								threshold = 40;
							}
							if (Utils.Random() > threshold)
							{
								found = true;
								UI_Inventory.instance.AddItem(DataLists.Items._962);
								AudioHandler.instance.PlaySound(903, unit.transform.position);
								UI_Chatbox.instance.AddChatMessage("You find some worms.", UI_Chatbox.MessageType.gameplay);
							}
						}
					}
				}
				// Trait 213 adds one more independent roll, which must exceed 90.
				if (Traits.instance.HasTrait(DataLists.Traits._213) && Utils.Random() > 90)
				{
					found = true;
					UI_Inventory.instance.AddItem(DataLists.Items._962);
					AudioHandler.instance.PlaySound(903, unit.transform.position);
					UI_Chatbox.instance.AddChatMessage("You find some worms.", UI_Chatbox.MessageType.gameplay);
				}
				// found stays false only if every source above failed, and then the nothing-found
				// message is shown.
				if (!found)
				{
					UI_Chatbox.instance.AddChatMessage("You don't find anything interesting.", UI_Chatbox.MessageType.gameplay);
				}
				break;
			}
			case 155:
				// Cases 155 and 157 add their bait buff for 120 seconds and remove one bait item
				// (962 or 971) from the inventory.
				UI_NPCChatBubbles.instance.AddChatBubbleNoName("You add some bait to your fishing rod.", unit.transform);
				unit.buffs.AddBuff(71, 120f);
				UI_Inventory.instance.RemoveItem(962);
				break;
			case 157:
				UI_NPCChatBubbles.instance.AddChatBubbleNoName("You add some bait to your fishing rod.", unit.transform);
				unit.buffs.AddBuff(74, 120f);
				UI_Inventory.instance.RemoveItem(971);
				break;
			case 156:
				// Adds buff 73 for 60 seconds with amount 1 and a 60-second following effect, then
				// consumes the item.
				unit.buffs.AddBuff(73, 60f, 1f);
				GFXHandler.instance.PlayFollowingEffect(168, base.transform, 60f);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			case 158:
			{
				GFXHandler.instance.PlayEffect(167, attackTarget.transform.position);
				// Default magic damage in a radius-3 area, applied directly with a knockback-type
				// effect.
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 3f
				};
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.knockback,
						id = 2,
						time = 3f,
						amount = 1f
					}
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 159:
			{
				// Here learnAbilityId holds a trait id. The item is consumed only when the trait
				// is new; otherwise a chat message is shown.
				int traitId = UI_Inventory.instance.currentConsumableItem.GetItem().learnAbilityId;
				if (!Traits.instance.HasTrait(traitId))
				{
					Traits.instance.AddTrait(traitId);
					AudioHandler.instance.PlaySound(617, Player.instance.transform.position);
					GFXHandler.instance.PlayEffect(3, base.transform.position + new Vector3(0f, 1f, 0f));
					if ((bool)unit.unitPlayer)
					{
						UI_Inventory.instance.RemoveCurrentConsumableItem();
					}
				}
				else
				{
					UI_Chatbox.instance.AddChatMessage("You have already learned this trait.", UI_Chatbox.MessageType.gameplay);
				}
				break;
			}
			case 160:
			{
				// Same as case 143 but consumes the current item, and applies poison buff 30 for
				// 10 seconds instead of bleed.
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				AudioHandler.instance.PlaySound(522, base.transform.position);
				int amount = unit.levels.GetSkill(SkillsHandler.SkillType.alchemy).GetLevel() / 5;
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = amount,
					damageType = DamageHandler.DamageType.trueDamage,
					attackerAccuracy = 100f,
					attackerUnit = unit,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 30,
							time = 10f,
							amount = amount
						}
					},
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(40, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 172, 929, 5, unit).heightCurveMultiplier = 2f;
				break;
			}
			case 201:
			{
				AudioHandler.instance.PlaySound(534, base.transform.position);
				DamageHandler.Damage damage = DefaultCrossbowDamage();
				// Crossbow projectile 16 at height 2, with no extra effects.
				ProjectileHandler.instance.CreateProjectile(16, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 6, 37, 25, unit).height = 2f;
				break;
			}
			case 202:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				// Crossbow damage with a knockback from 4 units in front of the caster, fired as
				// projectile 2 at height 2.
				DamageHandler.Damage damage = DefaultCrossbowDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						damageDealerPosition = base.transform.position + base.transform.forward * 4f,
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 3f,
						time = 2f
					}
				};
				ProjectileHandler.instance.CreateProjectile(2, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 6, 37, 25, unit).height = 2f;
				break;
			}
			case 203:
			{
				AudioHandler.instance.PlaySound(950, base.transform.position);
				DamageHandler.Damage damage = DefaultCrossbowDamage();
				// Crossbow damage multiplied by 2.5, with a wide 0.25 to 1 randomizer.
				damage.randomizerRange = new float[2] { 0.25f, 1f };
				damage.damage *= 2.5f;
				ProjectileHandler.instance.CreateProjectile(16, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 6, 37, 25, unit).height = 1f;
				break;
			}
			case 204:
			{
				int count = 1;
				if (Vector3.Distance(unit.transform.position, Utils.PlayerPosition()) < 6f)
				{
					count = 1;
				}
				else if (Vector3.Distance(unit.transform.position, Utils.PlayerPosition()) < 15f)
				{
					count = 1;
				}
				for (int i = 0; i < count; i++)
				{
					// Each shot rolls 20..29 physical damage with knockback, on a radius-2.5 zone
					// at the grid node nearest the target, triggered by projectile 43.
					int damageAmount = UnityEngine.Random.Range(20, 30);
					DamageHandler.Damage damage = new DamageHandler.Damage
					{
						damage = damageAmount,
						damageType = DamageHandler.DamageType.physical,
						attackerUnit = unit,
						attackerAccuracy = 100f,
						damageFlags = new DamageHandler.DamageFlags
						{
							aoeDamage = true,
							aoeDamageRadius = 2.5f
						},
						damageEffects = new List<DamageHandler.DamageEffect>
						{
							new DamageHandler.DamageEffect
							{
								damageDealerPosition = base.transform.position + base.transform.forward * 4f,
								effectType = DamageHandler.DamageEffectType.knockback,
								amount = 3f,
								time = 1f
							}
						}
					};
					AudioHandler.instance.Play2DSound(951);
					Vector3 impactPos = attackTarget.transform.position + new Vector3(UnityEngine.Random.Range(0.1f, 0.1f), 0f, UnityEngine.Random.Range(0.1f, 0.1f));
					impactPos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(impactPos);
					DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 2.5f, impactPos, 999f, 34, 0);
					ProjectileHandler.instance.CreateSimpleProjectile(43, unit.transform.position, impactPos, 0, 952, 8 + (int)(Vector3.Distance(base.transform.position, Player.instance.transform.position) / 3f), 5f).groundDamageToActivate = groundToActivate;
				}
				break;
			}
			case 205:
			{
				// Heals 10% of the health stat plus the healing stat: 200 health and 5 healing
				// give 25.
				float healAmount = unit.stats.GetStatValue(StatsHandler.StatType.health) / 100f * 10f;
				healAmount += unit.stats.GetStatValue(StatsHandler.StatType.healing);
				DamageHandler.Damage heal = new DamageHandler.Damage
				{
					damage = healAmount,
					damageFlags = new DamageHandler.DamageFlags
					{
						heal = true
					},
					attackerUnit = unit,
					ability = currentAbility
				};
				unit.TakeDamage(heal);
				GFXHandler.instance.PlayEffect(175, base.transform.position + new Vector3(0f, 0f, 0f));
				break;
			}
			case 206:
				// Adds buff 81 for 90 seconds with amount 100 and frequency 5, then consumes the
				// item.
				unit.buffs.AddBuff(81, 90f, 100f, 5f);
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				break;
			case 207:
			{
				// Rolls 30..39 physical damage at accuracy 200. The projectile starts 2.1 units
				// above the caster and triggers a radius-2.5 zone with knockback.
				int damageAmount = UnityEngine.Random.Range(30, 40);
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = damageAmount,
					damageType = DamageHandler.DamageType.physical,
					attackerUnit = unit,
					attackerAccuracy = 200f,
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 2.5f
					},
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							damageDealerPosition = base.transform.position + base.transform.forward * 4f,
							effectType = DamageHandler.DamageEffectType.knockback,
							amount = 3f,
							time = 1f
						}
					}
				};
				AudioHandler.instance.Play2DSound(951);
				Vector3 impactPos = attackTarget.transform.position + new Vector3(UnityEngine.Random.Range(0.1f, 0.1f), 0f, UnityEngine.Random.Range(0.1f, 0.1f));
				impactPos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(impactPos);
				DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 2.5f, impactPos, 999f, 34, 0);
				ProjectileHandler.instance.CreateSimpleProjectile(44, unit.transform.position + new Vector3(0f, 2.1f, 0f), impactPos, 0, 952, 4 + (int)(Vector3.Distance(base.transform.position, Player.instance.transform.position) / 3f), 5f).groundDamageToActivate = groundToActivate;
				break;
			}
			case 208:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						time = 6f,
						id = 9
					}
				};
				attackTarget.TakeDamage(damage);
				GFXHandler.instance.PlayEffect(160, Player.instance.transform.position);
				break;
			}
			case 209:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				// A Utils.Random() result above 50 adds a knockback from 4 units in front of the
				// caster.
				if (Utils.Random() > 50)
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							damageDealerPosition = base.transform.position + base.transform.forward * 4f,
							effectType = DamageHandler.DamageEffectType.knockback,
							amount = 3f,
							time = 1f
						}
					};
				}
				ProjectileHandler.instance.CreateProjectile(45, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 6, 37, 15, unit);
				break;
			}
			case 210:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				// Melee hit with a wide 0.5 to 1 randomizer.
				damage.randomizerRange = new float[2] { 0.5f, 1f };
				attackTarget.TakeDamage(damage);
				break;
			}
			case 211:
				DefaultPhysicalMeleeAttack();
				break;
			case 212:
			{
				AudioHandler.instance.PlaySound(877, base.transform.position);
				// Accuracy 999. Bleed at 20% of the hit for 10 seconds is added only if the target
				// is not already bleeding.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.attackerAccuracy = 999f;
				if (!attackTarget.buffs.HasBuff(15))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							amount = damage.damage * 0.2f,
							time = 10f,
							id = 15,
							damageDealerUnit = unit
						}
					};
				}
				attackTarget.TakeDamage(damage);
				break;
			}
			case 213:
			{
				UI_NPCChatBubbles.instance.AddChatBubble("Muahahaha!", base.transform);
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Half of the default magic damage, truncated, plus buff 33 (amount 20, 20
				// seconds) and buff 82 (3 seconds).
				damage.damage = (int)((float)damage.damage * 0.5f);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 33,
						time = 20f,
						amount = 20f
					},
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 82,
						time = 3f
					}
				};
				ProjectileHandler.instance.CreateProjectile(22, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 71, 478, 7, unit);
				break;
			}
			case 214:
				DefaultPhysicalMeleeAttack();
				break;
			case 215:
			{
				// Cases 215 and 217 first remove buff 8 from the target, then hit it with accuracy
				// 999 and a light knockback from the caster.
				if (attackTarget.buffs.HasBuff(8))
				{
					attackTarget.buffs.RemoveBuffs(8);
				}
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.attackerAccuracy = 999f;
				damage.attackerUnit = unit;
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						damageDealerPosition = base.transform.position,
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 1f,
						time = 2f
					}
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 216:
			{
				DamageHandler.Damage damage = DefaultBowDamage();
				// If the target carries buff 33, the shot raises buff 2's time from 5 to 10
				// seconds and buff 33's amount from 300 to 1000.
				bool cowardly = false;
				if (attackTarget.buffs.HasBuff(33))
				{
					cowardly = true;
					UI_NPCChatBubbles.instance.AddChatBubble("But I don't allow for cowardly tactics, yes?", base.transform);
				}
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 2,
						time = cowardly ? 10 : 5
					},
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 33,
						time = 15f,
						amount = cowardly ? 1000 : 300
					}
				};
				GFXHandler.instance.PlayEffectLookAt(178, unit.GetMainHandPosition(), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				ProjectileHandler.instance.CreateProjectile(46, unit.GetMainHandPosition(), attackTarget, damage, 179, 0, 45, unit);
				AudioHandler.instance.PlaySound(972, attackTarget.transform.position);
				break;
			}
			case 217:
			{
				if (attackTarget.buffs.HasBuff(8))
				{
					attackTarget.buffs.RemoveBuffs(8);
				}
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.attackerAccuracy = 999f;
				damage.attackerUnit = unit;
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						damageDealerPosition = base.transform.position,
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 1f,
						time = 2f
					}
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 218:
			{
				// Bow hit with buff 2 for 2 seconds and buff 33 of amount 300 for 8 seconds.
				DamageHandler.Damage damage = DefaultBowDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 2,
						time = 2f
					},
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 33,
						time = 8f,
						amount = 300f
					}
				};
				GFXHandler.instance.PlayEffectLookAt(178, unit.GetMainHandPosition(), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				ProjectileHandler.instance.CreateProjectile(46, unit.GetMainHandPosition(), attackTarget, damage, 179, 0, 45, unit);
				AudioHandler.instance.PlaySound(972, attackTarget.transform.position);
				break;
			}
			case 219:
				TeleportSpell(new Vector3(685.86f, 29.72378f, 286.62f));
				break;
			case 284:
				TeleportSpell(new Vector3(543.85f, 32.43514f, 406.83f));
				break;
			case 220:
			{
				GFXHandler.instance.PlayEffectLookAt(181, unit.GetMainHandPosition(), attackTarget.transform.position + new Vector3(0f, 1f, 0f));
				// The impact effect at the target is scheduled 0.3 seconds later, facing back to
				// the caster.
				DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
				{
					actionType = DelayedActions.ActionType.PlayGfxLookAt,
					gfxId = 180,
					timer = 0.3f,
					position = attackTarget.transform.position + new Vector3(0f, 1f, 0f),
					lookAtPosition = unit.transform.position + new Vector3(0f, 1f, 0f)
				});
				DamageHandler.Damage damage = DefaultBowDamage();
				// Bow damage with accuracy 1500, in a radius-1 ground zone at the target.
				damage.attackerAccuracy = 1500f;
				DamageHandler.instance.AddGroundDamage(damage, 1f, attackTarget.transform.position, 0.3f, 0, 1004);
				break;
			}
			case 221:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Double magic damage that cannot be blocked, with accuracy 1500, applied
				// directly.
				damage.damage *= 2f;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					cannotBeBlocked = true
				};
				damage.attackerAccuracy = 1500f;
				attackTarget.TakeDamage(damage);
				GFXHandler.instance.PlayEffectLookAt(183, unit.transform.position + new Vector3(0f, 1.5f, 0f), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				GFXHandler.instance.PlayEffectLookAt(182, attackTarget.transform.position + new Vector3(0f, 1f, 0f), unit.transform.position + new Vector3(0f, 1f, 0f));
				break;
			}
			case 222:
			{
				DamageHandler.Damage damage = DefaultBowDamage();
				GFXHandler.instance.PlayEffectLookAt(186, unit.GetMainHandPosition(), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				ProjectileHandler.instance.CreateProjectile(47, unit.GetMainHandPosition(), attackTarget, damage, 185, 1010, 20, unit);
				break;
			}
			case 223:
			{
				// Double ranged damage with accuracy 1500, unblockable and with lifesteal amount
				// 1.
				DamageHandler.Damage damage = DefaultRangedDamage();
				damage.damage *= 2f;
				damage.attackerAccuracy = 1500f;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					cannotBeBlocked = true
				};
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.Lifesteal,
						amount = 1f
					}
				};
				GFXHandler.instance.PlayEffectLookAt(188, unit.transform.position, attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				ProjectileHandler.instance.CreateProjectile(0, unit.GetMainHandPosition(), attackTarget, damage, 189, 1016, 40, unit);
				break;
			}
			case 224:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				GFXHandler.instance.PlayEffectLookAt(191, unit.GetMainHandPosition(), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				ProjectileHandler.instance.CreateProjectile(48, unit.GetMainHandPosition(), attackTarget, damage, 190, 1008, 20, unit);
				break;
			}
			case 225:
				// Adds buff 83 for 3 seconds. The following effect is tied to the buff through
				// removeOnDestroy.
				unit.buffs.AddBuff(83, 3f).removeOnDestroy = GFXHandler.instance.PlayFollowingEffect(193, base.transform, 9999f);
				break;
			case 226:
			{
				DamageHandler.Damage damage = DefaultBowDamage();
				GFXHandler.instance.PlayEffectLookAt(186, unit.GetOffHandPosition(), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				ProjectileHandler.instance.CreateProjectile(47, unit.GetOffHandPosition(), attackTarget, damage, 185, 1010, 20, unit);
				break;
			}
			case 227:
				DefaultMonsterMeleeAttack();
				break;
			case 228:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				GFXHandler.instance.PlayEffectLookAt(199, unit.GetMainHandPosition(), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				ProjectileHandler.instance.CreateProjectile(50, unit.GetMainHandPosition(), attackTarget, damage, 198, 1008, 10, unit);
				break;
			}
			case 229:
			{
				GFXHandler.instance.PlayEffect(204, attackTarget.transform.position);
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 1.5f,
						time = 2f
					}
				};
				DamageHandler.instance.AddGroundDamage(damage, 3f, attackTarget.transform.position, 1f, 0, 0);
				break;
			}
			case 230:
			{
				DamageHandler.Damage damage = DefaultBowDamage();
				GFXHandler.instance.PlayEffectLookAt(199, unit.GetMainHandPosition(), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				ProjectileHandler.instance.CreateProjectile(50, unit.GetMainHandPosition(), attackTarget, damage, 198, 1008, 20, unit).heightCurveMultiplier = 0.6f;
				break;
			}
			case 231:
				DefaultMonsterMeleeAttack();
				break;
			case 232:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Cases 232 to 234 fire heal-flagged projectiles whose amount comes from Random(1,
				// 3). Each applies its own buff (85, 86 or 87) for 5 seconds.
				damage.damage = JalvetraRuntimeUtils.Random(1, 3);
				damage.damageFlags = new DamageHandler.DamageFlags();
				damage.damageFlags.heal = true;
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 85,
						time = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(51, unit.GetMainHandPosition(), attackTarget, damage, 205, 991, 6, unit);
				break;
			}
			case 233:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageFlags = new DamageHandler.DamageFlags();
				damage.damage = JalvetraRuntimeUtils.Random(1, 3);
				damage.damageFlags.heal = true;
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 86,
						time = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(52, unit.GetMainHandPosition(), attackTarget, damage, 206, 991, 6, unit);
				break;
			}
			case 234:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageFlags = new DamageHandler.DamageFlags();
				damage.damage = JalvetraRuntimeUtils.Random(1, 3);
				damage.damageFlags.heal = true;
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 87,
						time = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(53, unit.GetMainHandPosition(), attackTarget, damage, 207, 991, 6, unit);
				break;
			}
			case 235:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				// Melee hit with a knockback (amount 2, time 3) from the caster and a 0.8 to 1
				// randomizer.
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 2f,
						time = 3f,
						damageDealerPosition = base.transform.position
					}
				};
				damage.randomizerRange = new float[2] { 0.8f, 1f };
				attackTarget.TakeDamage(damage);
				break;
			}
			case 236:
			{
				// From behind the target, the melee hit becomes true damage. From any other angle
				// it is a normal melee attack.
				if (JalvetraRuntimeUtils.UnitIsBehindTarget(unit, attackTarget))
				{
					DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
					damage.damageType = DamageHandler.DamageType.trueDamage;
					attackTarget.TakeDamage(damage);
				}
				else
				{
					DefaultPhysicalMeleeAttack();
				}
				break;
			}
			case 237:
			{
				DamageHandler.Damage damage = DefaultBowDamage();
				ProjectileHandler.instance.CreateProjectile(54, unit.GetMainHandPosition(), attackTarget, damage, 6, 996, 15, unit);
				break;
			}
			case 238:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				ProjectileHandler.instance.CreateProjectile(56, unit.GetMainHandPosition(), attackTarget, damage, 218, 998, 15, unit);
				break;
			}
			case 239:
			{
				// One strike at the target and three at random points within 5 units of it. Each
				// location gets its own 60..99 magic damage, a radius-1.25 zone and a projectile
				// that triggers it.
				List<Vector3> locations = new List<Vector3>
				{
					attackTarget.transform.position,
					Utils.RandomPosition(attackTarget.transform.position, 5f),
					Utils.RandomPosition(attackTarget.transform.position, 5f),
					Utils.RandomPosition(attackTarget.transform.position, 5f)
				};
				foreach (Vector3 location in locations)
				{
					int damageAmount = UnityEngine.Random.Range(60, 100);
					DamageHandler.Damage damage = new DamageHandler.Damage
					{
						damage = damageAmount,
						damageType = DamageHandler.DamageType.magic,
						attackerUnit = unit,
						attackerAccuracy = 999f,
						damageFlags = new DamageHandler.DamageFlags
						{
							aoeDamage = true,
							aoeDamageRadius = 1.25f
						}
					};
					DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 1.25f, location, 999f, 220, 1000);
					ProjectileHandler.instance.CreateSimpleProjectile(55, unit.GetMainHandPosition(), location, 0, 0, 4, 8f).groundDamageToActivate = groundToActivate;
				}
				break;
			}
			case 240:
			case 241:
			{
				// Cases 240 and 241 hit the target and then the caster itself, each with a
				// separately built melee damage at accuracy 999.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.attackerAccuracy = 999f;
				attackTarget.TakeDamage(damage);
				damage = DefaultPhysicalMeleeDamage();
				damage.attackerAccuracy = 999f;
				unit.TakeDamage(damage);
				break;
			}
			case 242:
			case 243:
				DefaultMonsterMeleeAttack();
				break;
			case 244:
			{
				// The same damage object is applied now and again through a delayed action 0.5
				// seconds later, so the target is hit twice.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 3f
				};
				attackTarget.TakeDamage(damage);
				DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
				{
					actionType = DelayedActions.ActionType.TakeDamage,
					damage = damage,
					unit = attackTarget,
					timer = 0.5f
				});
				break;
			}
			case 245:
				DefaultMonsterMeleeAttack();
				break;
			case 246:
				DefaultMonsterMeleeAttack();
				break;
			case 250:
			{
				GFXHandler.instance.PlayEffectLookAt(181, unit.GetOffHandPosition(), attackTarget.transform.position + new Vector3(0f, 1f, 0f));
				GFXHandler.instance.PlayEffect(227, base.transform.position);
				DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
				{
					actionType = DelayedActions.ActionType.PlayGfxLookAt,
					gfxId = 180,
					timer = 0.3f,
					position = attackTarget.transform.position + new Vector3(0f, 1f, 0f),
					lookAtPosition = unit.transform.position + new Vector3(0f, 1f, 0f)
				});
				DamageHandler.Damage damage = DefaultBowDamage();
				damage.attackerAccuracy = 999f;
				damage.attackerUnit = unit;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 2f
				};
				AudioHandler.instance.PlaySound(1004, attackTarget.transform.position);
				DamageHandler.instance.AddGroundDamage(damage, 2f, attackTarget.transform.position, 0.3f, 0, 1004);
				// Stacks of buff 93 are counted before this cast adds one, so self-effects fire on
				// the 3rd, 5th and 8th cast while earlier stacks last. With 7 stacks, buff 9 is
				// cleared and re-added for 20 seconds with a knockback. With 4 stacks, buff 9 is
				// added for 6 seconds. With 2 stacks, buff 10 is added with amount 50.
				int stacks = unit.buffs.CountBuff(93);
				if (stacks == 7)
				{
					GFXHandler.instance.PlayEffect(194, base.transform.position + new Vector3(0f, 0.5f, 0f));
					GFXHandler.instance.PlayEffectLookAt(182, base.transform.position + new Vector3(0f, 1f, 0f), base.transform.position + base.transform.forward);
					AudioHandler.instance.PlaySound(1006, base.transform.position);
					if (unit.buffs.HasBuff(9))
					{
						unit.buffs.RemoveBuffs(9);
					}
					DamageHandler.Damage selfEffect = new DamageHandler.Damage();
					selfEffect.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							damageDealerPosition = base.transform.position + base.transform.forward * 4f,
							effectType = DamageHandler.DamageEffectType.knockback,
							amount = 1.5f,
							time = 3f
						},
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 9,
							time = 20f
						}
					};
					unit.TakeDamage(selfEffect);
				}
				else if (stacks == 4)
				{
					GFXHandler.instance.PlayEffect(215, base.transform.position);
					AudioHandler.instance.PlaySound(993, base.transform.position);
					DamageHandler.Damage selfEffect = DefaultMagicDamage();
					selfEffect.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 9,
							time = 6f
						}
					};
					unit.TakeDamage(selfEffect);
				}
				else if (stacks == 2)
				{
					GFXHandler.instance.PlayEffect(149, base.transform.position + new Vector3(0f, 1f, 0f));
					AudioHandler.instance.PlaySound(852, base.transform.position);
					DamageHandler.Damage selfEffect = DefaultMagicDamage();
					selfEffect.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 10,
							amount = 50f,
							time = 5f
						}
					};
					unit.TakeDamage(selfEffect);
				}
				// A new stack is added for 10 seconds after the checks, so the count above never
				// includes the current cast.
				unit.buffs.AddBuff(93, 10f);
				break;
			}
			case 249:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Accuracy 999 with a knockback from the caster. Buff 92 is added to the caster
				// for 15 seconds.
				damage.attackerAccuracy = 999f;
				GFXHandler.instance.PlayEffect(227, base.transform.position);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						damageDealerPosition = unit.transform.position,
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 3f,
						time = 2f
					}
				};
				unit.buffs.AddBuff(92, 15f);
				GFXHandler.instance.PlayEffectLookAt(183, unit.transform.position + new Vector3(0f, 0.5f, 0f), attackTarget.transform.position + new Vector3(0f, 0.5f, 0f));
				GFXHandler.instance.PlayEffectLookAt(182, attackTarget.transform.position + new Vector3(0f, 1f, 0f), unit.transform.position + new Vector3(0f, 1f, 0f));
				attackTarget.TakeDamage(damage);
				break;
			}
			case 248:
			{
				// Ranged damage converted to true damage, times 1.5, with a 0.7 to 1 randomizer
				// and lifesteal. It is applied directly, and buff 92 is added for 15 seconds.
				DamageHandler.Damage damage = DefaultRangedDamage();
				damage.damageType = DamageHandler.DamageType.trueDamage;
				damage.damage *= 1.5f;
				damage.randomizerRange = new float[2] { 0.7f, 1f };
				GFXHandler.instance.PlayEffect(227, base.transform.position);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.Lifesteal,
						amount = 1f
					}
				};
				GFXHandler.instance.PlayEffectLookAt(188, unit.transform.position, attackTarget.transform.position + new Vector3(0f, 0.5f, 0f));
				GFXHandler.instance.PlayEffect(189, attackTarget.transform.position);
				AudioHandler.instance.PlaySound(1016, attackTarget.transform.position);
				attackTarget.TakeDamage(damage);
				unit.buffs.AddBuff(92, 15f);
				break;
			}
			case 251:
			{
				// One strike at the target and three within 3 units of it. Each location gets 1.25
				// times the default magic damage in a radius-1.25 zone triggered by a projectile.
				List<Vector3> locations = new List<Vector3>
				{
					attackTarget.transform.position,
					Utils.RandomPosition(attackTarget.transform.position, 3f),
					Utils.RandomPosition(attackTarget.transform.position, 3f),
					Utils.RandomPosition(attackTarget.transform.position, 3f)
				};
				foreach (Vector3 location in locations)
				{
					DamageHandler.Damage damage = DefaultMagicDamage();
					damage.damage *= 1.25f;
					damage.damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 1.25f
					};
					DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 1.25f, location, 999f, 220, 1000);
					ProjectileHandler.instance.CreateSimpleProjectile(55, unit.GetMainHandPosition(), location, 0, 0, 4, 8f).groundDamageToActivate = groundToActivate;
				}
				break;
			}
			case 252:
				TeleportSpell(new Vector3(1986.041f, 40.02351f, 1565.636f));
				break;
			case 253:
			{
				// Default monster melee damage that also applies buff 42 (amount 2, 4 seconds).
				DamageHandler.Damage damage = DefaultMonsterMeleeDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 42,
						amount = 2f,
						time = 4f
					}
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 254:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				AudioHandler.instance.PlaySound(867, base.transform.position);
				// Bow shot that applies buff 9 for 3 seconds. The multiplication by 1 only
				// truncates the damage value.
				DamageHandler.Damage damage = DefaultBowDamage();
				damage.damage = (int)((float)damage.damage * 1f);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 9,
						time = 3f
					}
				};
				ProjectileHandler.instance.CreateProjectile(2, unit.GetMainHandPosition(), attackTarget, damage, 228, 1038, 30, unit).heightCurveMultiplier = 0.5f;
				break;
			}
			case 255:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				AudioHandler.instance.PlaySound(1042, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				// Bow damage converted to true damage, times 1.5, with a 0.7 to 1 randomizer,
				// fired on a flat arc.
				damage.damageType = DamageHandler.DamageType.trueDamage;
				damage.damage *= 1.5f;
				damage.randomizerRange = new float[2] { 0.7f, 1f };
				ProjectileHandler.instance.CreateProjectile(2, unit.GetMainHandPosition(), attackTarget, damage, 229, 1039, 40, unit).heightCurveMultiplier = 0.25f;
				break;
			}
			case 256:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				AudioHandler.instance.PlaySound(867, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				damage.damage = (int)((float)damage.damage * 1f);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						damageDealerPosition = unit.transform.position,
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 4f,
						time = 1f
					}
				};
				// Players fire a tracking projectile. NPCs instead aim ground damage at the
				// target's position, placed 2 units ahead of the target when it is moving.
				if (unit.IsPlayer())
				{
					ProjectileHandler.instance.CreateProjectile(2, unit.GetMainHandPosition(), attackTarget, damage, 230, 1040, 30, unit).heightCurveMultiplier = 0.5f;
					break;
				}
				Vector3 targetPos = attackTarget.transform.position;
				if (attackTarget.pfinder.IsMovingTowardsTarget())
				{
					targetPos += attackTarget.transform.forward * 2f;
				}
				DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 1.5f, targetPos, 999f, 230, 1040);
				ProjectileHandler.instance.CreateSimpleProjectile(2, unit.GetMainHandPosition(), targetPos, 0, 0, 20, 8f).groundDamageToActivate = groundToActivate;
				break;
			}
			case 257:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				AudioHandler.instance.PlaySound(867, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				damage.damage = (int)((float)damage.damage * 1f);
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 2.5f
				};
				ProjectileHandler.instance.CreateProjectile(2, unit.GetMainHandPosition(), attackTarget, damage, 231, 1041, 30, unit).heightCurveMultiplier = 0.5f;
				break;
			}
			case 258:
			{
				// Dash. The target position is snapped to a grid node and replaced by the last
				// reachable path point. A queue of uncancellable player commands then plays a
				// sound, force-moves there at speed 16, returns to idle, plays a second sound and
				// starts a normal attack. The doubled melee damage arrives through a delayed
				// action 0.5 seconds later.
				Vector3 pos = attackTarget.transform.position;
				pos = FenreTo.RayCasterGrid.instance.FindNearestNode(pos).Value;
				pos = FenreTo.RayCasterGrid.instance.CalculatePath(base.transform.position, pos).Last();
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx
				{
					overrideQueue = true,
					canBeCancelled = false,
					sfxId = 905
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
				{
					canBeCancelled = false,
					pos = pos,
					speed = 16f,
					animationId = 1073,
					delayTimer = 0.25f,
					lookAtTarget = true
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
				{
					canBeCancelled = false,
					animationId = Player.instance.animations.GetIdleAnimation(),
					timer = 0.01f
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx
				{
					canBeCancelled = false,
					sfxId = 1046
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_Attack
				{
					target = attackTarget
				});
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.damage *= 2f;
				DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
				{
					actionType = DelayedActions.ActionType.TakeDamage,
					damage = damage,
					unit = attackTarget,
					timer = 0.5f
				});
				break;
			}
			case 259:
			{
				// Backstep. A point 3 units behind the caster is snapped to the grid and replaced
				// by the last reachable path point, then reached by a force-move that keeps facing
				// the target. Damage uses the defence skill, is doubled, and knocks the target
				// back from the caster.
				Vector3 pos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(unit.transform.position - unit.transform.forward * 3f);
				pos = FenreTo.RayCasterGrid.instance.FindNearestNode(pos).Value;
				pos = FenreTo.RayCasterGrid.instance.CalculatePath(base.transform.position, pos).Last();
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx
				{
					overrideQueue = true,
					canBeCancelled = false,
					sfxId = 905
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
				{
					canBeCancelled = false,
					pos = pos,
					lookAtPosition = attackTarget.transform.position,
					speed = 12f,
					animationId = 1076
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx
				{
					canBeCancelled = false,
					sfxId = 923
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
				{
					canBeCancelled = false,
					animationId = Player.instance.animations.GetIdleAnimation(),
					timer = 0.01f
				});
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage(SkillsHandler.SkillType.defence);
				damage.damage *= 2f;
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						damageDealerPosition = unit.transform.position,
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 4f,
						time = 1f
					}
				};
				GFXHandler.instance.PlayEffect(230, attackTarget.transform.position);
				attackTarget.TakeDamage(damage);
				break;
			}
			case 260:
				RefineAbility(62, 943, SkillsHandler.SkillType.woodcutting);
				break;
			case 261:
				RefineAbility(977, 943, SkillsHandler.SkillType.woodcutting);
				break;
			case 262:
				RefineAbility(34, 1232, SkillsHandler.SkillType.mining);
				break;
			case 274:
			{
				AudioHandler.instance.PlaySound(36, base.transform.position);
				DamageHandler.Damage damage = DefaultBowDamage();
				ProjectileHandler.instance.CreateProjectile(16, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 6, 37, 25, unit);
				break;
			}
			case 275:
				if (!unit.buffs.HasBuff(94))
				{
					unit.buffs.AddBuff(94, 2f);
				}
				GFXHandler.instance.PlayFollowingEffect(232, base.transform);
				break;
			case 276:
				if (!unit.buffs.HasBuff(95))
				{
					unit.buffs.AddBuff(95, 2f);
				}
				GFXHandler.instance.PlayFollowingEffect(233, base.transform);
				break;
			case 277:
			{
				// Smelts the ore in every slot holding _33 or _34, one item per matching slot.
				// Blacksmithy XP is summed from each ore's level and granted once at the end.
				int xpGained = 0;
				foreach (UI_Inventory.ItemSlot itemSlot in UI_Inventory.instance.itemSlots)
				{
					if (itemSlot.itemId == DataLists.Items._33)
					{
						UI_Inventory.instance.RemoveItem(DataLists.Items._33);
						UI_Inventory.instance.AddItem(DataLists.Items._161, 1, true, false);
						xpGained += HarvestablesHandler.instance.GetHarvestingXp(SkillsHandler.SkillType.blacksmithy, ItemHandler.instance.GetItem(DataLists.Items._33).level);
					}
					else if (itemSlot.itemId == DataLists.Items._34)
					{
						UI_Inventory.instance.RemoveItem(DataLists.Items._34);
						UI_Inventory.instance.AddItem(DataLists.Items._227_Iron_Ingot_, 1, true, false);
						xpGained += HarvestablesHandler.instance.GetHarvestingXp(SkillsHandler.SkillType.blacksmithy, ItemHandler.instance.GetItem(DataLists.Items._34).level);
					}
				}
				player.levels.AddXp(SkillsHandler.SkillType.blacksmithy, xpGained);
				break;
			}
			case 278:
			{
				// A fade-to-black journey queued as uncancellable commands: fade out, walk up to 3
				// units toward the destination, teleport 2 units short of it along the current
				// facing, clean memory, fade in, walk the rest at speed 2, then return to idle.
				Vector3 destination = new Vector3(425.77f, 31.14956f, 604.36f);
				Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
				{
					overrideQueue = true,
					canBeCancelled = false,
					method = UI_FadeToBlack.instance.FadeToBlack
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
				{
					canBeCancelled = false,
					inputPosition = Vector3.MoveTowards(Player.instance.transform.position, destination, 3f),
					timer = 1.25f
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport
				{
					canBeCancelled = false,
					pos = destination - 2f * Player.instance.transform.forward,
					timer = 1f
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
				{
					canBeCancelled = false,
					method = GameHandler.CleanMemory
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
				{
					canBeCancelled = false,
					method = UI_FadeToBlack.instance.FadeOutOfBlack,
					timer = 0.1f
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
				{
					canBeCancelled = false,
					pos = destination,
					timer = 1f,
					speed = 2f,
					animationId = Player.instance.animations.anim_walk,
					lookAtTarget = true
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
				{
					canBeCancelled = false,
					animationId = Player.instance.animations.GetIdleAnimation()
				});
				AudioHandler.instance.Play2DSound(930);
				break;
			}
			case 263:
				RefineAbility(DataLists.Items._187, 1243, SkillsHandler.SkillType.fishing);
				break;
			case 264:
				RefineAbility(DataLists.Items._188, 1243, SkillsHandler.SkillType.fishing);
				break;
			case 279:
				RefineAbility(DataLists.Items._189, 1243, SkillsHandler.SkillType.fishing);
				break;
			case 280:
			{
				GFXHandler.instance.PlayEffect(100, attackTarget.transform.position);
				DamageHandler.Damage damage = DefaultMagicDamage();
				attackTarget.TakeDamage(damage);
				AudioHandler.instance.PlaySound(651, attackTarget.transform.position);
				break;
			}
			case 281:
				DefaultMonsterMeleeAttack();
				break;
			case 282:
				DefaultMonsterMeleeAttack();
				break;
			case 283:
			{
				AudioHandler.instance.PlaySound(1063, base.transform.position);
				DamageHandler.Damage damage = DefaultMagicDamage();
				ProjectileHandler.instance.CreateProjectile(57, unit.GetMainHandPosition(), attackTarget, damage, 238, 1064, 15, unit);
				break;
			}
			case 285:
				// Requires quest 102 at phase 999. If the current follower is not id 1080, it is
				// removed and PackMuleCd is set to 2; otherwise a message says the follower is
				// already present.
				if (QuestHandler.instance.getQuestPhase(DataLists.Quests._102) == 999)
				{
					if (Player.instance.followers.followerId != 1080)
					{
						Player.instance.followers.RemoveFollower();
						AudioHandler.instance.Play2DSound(967);
						Variables.instance.SetVarInt("PackMuleCd", 2, true);
					}
					else
					{
						UI_Chatbox.instance.AddChatMessage("'Horsy' is already with you!", UI_Chatbox.MessageType.gameplay);
					}
				}
				else
				{
					UI_Chatbox.instance.AddChatMessage("You must complete the quest 'Stable Foods' to use this ability!", UI_Chatbox.MessageType.gameplay);
				}
				break;
			case 286:
			{
				// Magic damage times 1.25 in a radius-2 ground zone that applies buff 9 for 3
				// seconds.
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damage *= 1.25f;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 2f
				};
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 9,
						time = 3f
					}
				};
				DamageHandler.instance.AddGroundDamage(damage, 2f, attackTarget.transform.position, 2f, 239, 1066);
				break;
			}
			case 287:
			{
				// Five strikes: the target plus four random points within 5 units. Each deals
				// 60..99 magic damage with buff 9 in a radius-4 zone.
				List<Vector3> locations = new List<Vector3>
				{
					attackTarget.transform.position,
					Utils.RandomPosition(attackTarget.transform.position, 5f),
					Utils.RandomPosition(attackTarget.transform.position, 5f),
					Utils.RandomPosition(attackTarget.transform.position, 5f),
					Utils.RandomPosition(attackTarget.transform.position, 5f)
				};
				foreach (Vector3 location in locations)
				{
					int damageAmount = UnityEngine.Random.Range(60, 100);
					DamageHandler.Damage damage = new DamageHandler.Damage
					{
						damage = damageAmount,
						damageType = DamageHandler.DamageType.magic,
						attackerUnit = unit,
						attackerAccuracy = 999f,
						damageEffects = new List<DamageHandler.DamageEffect>
						{
							new DamageHandler.DamageEffect
							{
								effectType = DamageHandler.DamageEffectType.buff,
								id = 9,
								time = 3f
							}
						}
					};
					DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 4f, location, 999f, 239, 1000);
					ProjectileHandler.instance.CreateSimpleProjectile(58, unit.GetMainHandPosition(), location, 0, 0, 4, 8f).groundDamageToActivate = groundToActivate;
				}
				break;
			}
			case 288:
			{
				// A radius-6 zone around the caster. Its effects carry the rolled damage on buffs
				// 96 and 2 and add buff 97 for 10 seconds.
				int damageAmount = UnityEngine.Random.Range(60, 100);
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = damageAmount,
					damageType = DamageHandler.DamageType.magic,
					attackerUnit = unit,
					attackerAccuracy = 999f
				};
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 4f
				};
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 96,
						time = 0.25f,
						damageDealerUnit = unit,
						amount = damageAmount
					},
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 2,
						time = 2f,
						damageDealerUnit = unit,
						amount = damageAmount
					},
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 97,
						time = 10f
					}
				};
				DamageHandler.instance.AddGroundDamage(damage, 6f, base.transform.position, 0.5f, 243, 1096);
				break;
			}
			case 289:
			{
				GFXHandler.instance.PlayEffectLookAt(253, base.transform.position, attackTarget.transform.position);
				AudioHandler.instance.PlaySound(1070, base.transform.position);
				// Monster melee damage with a light knockback from the caster.
				DamageHandler.Damage damage = DefaultMonsterMeleeDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 1f,
						time = 2f,
						damageDealerPosition = base.transform.position
					}
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 297:
			{
				GFXHandler.instance.PlayEffectLookAt(253, base.transform.position, attackTarget.transform.position);
				AudioHandler.instance.PlaySound(1070, base.transform.position);
				// Melee damage times 1.25 as true damage, with a narrow 0.9 to 1 randomizer and a
				// light knockback.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.damage = damage.damage * 1.25f;
				damage.randomizerRange = new float[2] { 0.9f, 1f };
				damage.damageType = DamageHandler.DamageType.trueDamage;
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 1f,
						time = 2f,
						damageDealerPosition = base.transform.position
					}
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 290:
				// Cases 290, 298 and 337 teleport to fixed coordinates through TeleportSpell.
				TeleportSpell(new Vector3(2313.29f, 56.32058f, 754.9f));
				break;
			case 298:
				TeleportSpell(new Vector3(2178f, 41.67f, 1011f));
				break;
			case 337:
				TeleportSpell(new Vector3(285.49f, 34.22555f, 323.69f));
				break;
			case 291:
			{
				GFXHandler.instance.PlayEffect(244, base.transform.position);
				AudioHandler.instance.PlaySound(1094, base.transform.position);
				// Every NPC within 20 units that is alive, able to fight, an NPC and without tag
				// 21 gets a following effect now. After 0.75 seconds it takes 10..19 magic damage
				// with buff 42.
				foreach (NPC npc in NPCHandler.instance.GetNearbyNpcs(unit, 20f))
				{
					if (npc.dead || !npc.canFight || !npc.IsNpc() || npc.unitTags.Contains(21))
					{
						continue;
					}
					GFXHandler.instance.PlayFollowingEffect(245, npc.transform, 10f);
					int damageAmount = UnityEngine.Random.Range(10, 20);
					DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
					{
						timer = 0.75f,
						unit = npc,
						actionType = DelayedActions.ActionType.TakeDamage,
						damage = new DamageHandler.Damage
						{
							damage = damageAmount,
							damageType = DamageHandler.DamageType.magic,
							attackerUnit = unit,
							attackerAccuracy = 999f,
							damageEffects = new List<DamageHandler.DamageEffect>
							{
								new DamageHandler.DamageEffect
								{
									effectType = DamageHandler.DamageEffectType.buff,
									id = 42,
									time = 10f,
									amount = 2f
								}
							}
						}
					});
				}
				break;
			}
			case 292:
			case 336:
			{
				// The default targets are the target plus two random points within 3 units. A
				// moving target replaces them with 6 points on a half-circle ahead of it, at a
				// radius equal to its movement speed plus or minus 1. The angle step is 180 / 5 =
				// 36 degrees, giving -90, -54, -18, 18, 54 and 90 degrees from its forward.
				List<Vector3> targets = new List<Vector3>();
				targets.Add(attackTarget.transform.position);
				targets.Add(Utils.RandomPosition(attackTarget.transform.position, 3f));
				targets.Add(Utils.RandomPosition(attackTarget.transform.position, 3f));
				if (attackTarget.pfinder.IsMovingTowardsTarget())
				{
					targets.Clear();
					float speed = attackTarget.stats.GetStatValue(StatsHandler.StatType.movementSpeed) + JalvetraRuntimeUtils.Random(-1f, 1f);
					int pointCount = 6;
					float angleStep = 180f / (float)(pointCount - 1);
					for (int j = 0; j < pointCount; j++)
					{
						Vector3 direction = Quaternion.Euler(0f, angleStep * (float)j - 90f, 0f) * attackTarget.transform.forward;
						Vector3 point = attackTarget.transform.position + direction * speed;
						targets.Add(point);
					}
				}
				foreach (Vector3 target in targets)
				{
					Vector3 impactPos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(target);
					// Each impact gets its own damage amount from a fresh DefaultMagicDamage call.
					float damageAmount = DefaultMagicDamage().damage;
					DamageHandler.Damage damage = new DamageHandler.Damage
					{
						damage = damageAmount,
						damageType = DamageHandler.DamageType.magic,
						attackerUnit = unit,
						attackerAccuracy = 999f
					};
					damage.damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 1.25f
					};
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 9,
							time = 6f
						}
					};
					DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 1.25f, impactPos, 999f, 239, 1000);
					ProjectileHandler.instance.CreateSimpleProjectile(59, unit.GetMainHandPosition(), impactPos, 0, 0, 12, 8f).groundDamageToActivate = groundToActivate;
				}
				break;
			}
			case 293:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// Magic projectile 60 from chest height that applies buff 42 (amount 2, 5
				// seconds).
				AudioHandler.instance.PlaySound(623, base.transform.position);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 42,
						amount = 2f,
						time = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(60, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 247, 624, 15, unit);
				break;
			}
			case 294:
			{
				DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
				{
					actionType = DelayedActions.ActionType.PlayGfx,
					gfxId = 248,
					timer = 0.3f,
					position = attackTarget.transform.position + new Vector3(0f, 0f, 0f)
				});
				DamageHandler.Damage damage = DefaultBowDamage();
				damage.attackerAccuracy = 1500f;
				// Buff 42 is applied whenever the target lacks it. A target that already has it
				// gets it again only on a roll above 25.
				if (!attackTarget.buffs.HasBuff(42))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 42,
							amount = 3f,
							time = 2f
						}
					};
				}
				else if (JalvetraRuntimeUtils.Random() > 25)
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 42,
							amount = 3f,
							time = 2f
						}
					};
				}
				DamageHandler.instance.AddGroundDamage(damage, 1f, attackTarget.transform.position, 0.3f, 0, 1004);
				break;
			}
			case 295:
				// Adds buff 98 for 7 seconds with an 11-second following effect.
				GFXHandler.instance.PlayFollowingEffect(249, base.transform, 11f);
				unit.buffs.AddBuff(98, 7f);
				AudioHandler.instance.PlaySound(628, base.transform.position);
				break;
			case 296:
				// Adds DataLists.Items._1213 to the inventory with an effect in front of the
				// player.
				AudioHandler.instance.Play2DSound(1055);
				GFXHandler.instance.PlayEffect(224, Player.instance.transform.position + Player.instance.transform.forward * 0.5f);
				UI_Inventory.instance.AddItem(DataLists.Items._1213, 1, true, true);
				break;
			case 299:
				PotionBuffFromPotionsNothingElsePls(99, 0, 10, 32);
				break;
			case 300:
				// Tiered potions repeat the same call with a larger second argument: 20, 40, then
				// 80.
				PotionBuffFromPotionsNothingElsePls(54, 20, 60, 147);
				break;
			case 301:
				PotionBuffFromPotionsNothingElsePls(54, 40, 60, 147);
				break;
			case 302:
				PotionBuffFromPotionsNothingElsePls(54, 80, 60, 147);
				break;
			case 303:
				PotionBuffFromPotionsNothingElsePls(56, 20, 60, 147);
				break;
			case 304:
				PotionBuffFromPotionsNothingElsePls(56, 40, 60, 147);
				break;
			case 305:
				PotionBuffFromPotionsNothingElsePls(56, 80, 60, 147);
				break;
			case 306:
				PotionBuffFromPotionsNothingElsePls(55, 20, 60, 147);
				break;
			case 307:
				PotionBuffFromPotionsNothingElsePls(55, 40, 60, 147);
				break;
			case 308:
				PotionBuffFromPotionsNothingElsePls(55, 80, 60, 147);
				break;
			case 309:
				// Combined potions apply two buffs through two separate calls.
				PotionBuffFromPotionsNothingElsePls(51, 2, 60, 147);
				PotionBuffFromPotionsNothingElsePls(48, 20, 60, 147);
				break;
			case 310:
				PotionBuffFromPotionsNothingElsePls(51, 3, 60, 147);
				PotionBuffFromPotionsNothingElsePls(48, 32, 60, 147);
				break;
			case 311:
				PotionBuffFromPotionsNothingElsePls(51, 5, 60, 147);
				PotionBuffFromPotionsNothingElsePls(48, 64, 60, 147);
				break;
			case 312:
				PotionBuffFromPotionsNothingElsePls(53, 2, 60, 147);
				PotionBuffFromPotionsNothingElsePls(50, 20, 60, 147);
				break;
			case 313:
				PotionBuffFromPotionsNothingElsePls(53, 3, 60, 147);
				PotionBuffFromPotionsNothingElsePls(50, 32, 60, 147);
				break;
			case 314:
				PotionBuffFromPotionsNothingElsePls(53, 5, 60, 147);
				PotionBuffFromPotionsNothingElsePls(50, 64, 60, 147);
				break;
			case 315:
				PotionBuffFromPotionsNothingElsePls(52, 2, 60, 147);
				PotionBuffFromPotionsNothingElsePls(49, 20, 60, 147);
				break;
			case 316:
				PotionBuffFromPotionsNothingElsePls(52, 3, 60, 147);
				PotionBuffFromPotionsNothingElsePls(49, 32, 60, 147);
				break;
			case 317:
				PotionBuffFromPotionsNothingElsePls(52, 5, 60, 147);
				PotionBuffFromPotionsNothingElsePls(49, 64, 60, 147);
				break;
			case 318:
				// Cases 318 to 322 differ only in the third argument, from 3 up to 60.
				PotionBuffFromPotionsNothingElsePls(100, 0, 3, 0);
				break;
			case 319:
				PotionBuffFromPotionsNothingElsePls(100, 0, 6, 0);
				break;
			case 320:
				PotionBuffFromPotionsNothingElsePls(100, 0, 10, 0);
				break;
			case 321:
				PotionBuffFromPotionsNothingElsePls(100, 0, 20, 0);
				break;
			case 322:
				PotionBuffFromPotionsNothingElsePls(100, 0, 60, 0);
				break;
			case 323:
				PotionBuffFromPotionsNothingElsePls(27, 0, 10, 0);
				break;
			case 324:
				PotionBuffFromPotionsNothingElsePls(27, 0, 20, 0);
				break;
			case 325:
				PotionBuffFromPotionsNothingElsePls(27, 0, 30, 0);
				PotionBuffFromPotionsNothingElsePls(5, 1, 30, 0);
				break;
			case 326:
				PotionBuffFromPotionsNothingElsePls(101, 10, 20, 0);
				break;
			case 327:
				PotionBuffFromPotionsNothingElsePls(101, 20, 20, 0);
				break;
			case 328:
				PotionBuffFromPotionsNothingElsePls(102, 0, 180, 0);
				break;
			case 329:
				PotionBuffFromPotionsNothingElsePls(103, 0, 10, 0);
				break;
			case 369:
				PotionBuffFromPotionsNothingElsePls(106, 0, 60, 0);
				break;
			case 330:
				PotionBuffFromPotionsNothingElsePls(104, 10, 30, 0);
				break;
			case 331:
				PotionBuffFromPotionsNothingElsePls(104, 25, 30, 0);
				break;
			case 332:
			{
				// Same as case 143, but with item 1304 and buff 42 (amount 2, 8 seconds) on the
				// area.
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveItem(1304);
				}
				AudioHandler.instance.PlaySound(522, base.transform.position);
				int amount = unit.levels.GetSkill(SkillsHandler.SkillType.alchemy).GetLevel() / 5;
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = amount,
					damageType = DamageHandler.DamageType.trueDamage,
					attackerAccuracy = 100f,
					attackerUnit = unit,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 42,
							time = 8f,
							amount = 2f,
							damageDealerUnit = unit
						}
					},
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(62, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 254, 1074, 5, unit).heightCurveMultiplier = 2f;
				break;
			}
			case 333:
			{
				// Same as case 143, but with item 1305 and buff 2 for 5 seconds carrying the
				// alchemy amount.
				if ((bool)unit.unitPlayer)
				{
					UI_Inventory.instance.RemoveItem(1305);
				}
				AudioHandler.instance.PlaySound(522, base.transform.position);
				int amount = unit.levels.GetSkill(SkillsHandler.SkillType.alchemy).GetLevel() / 5;
				DamageHandler.Damage damage = new DamageHandler.Damage
				{
					damage = amount,
					damageType = DamageHandler.DamageType.trueDamage,
					attackerAccuracy = 100f,
					attackerUnit = unit,
					damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.buff,
							id = 2,
							time = 5f,
							amount = amount,
							damageDealerUnit = unit
						}
					},
					damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 5f
					}
				};
				ProjectileHandler.instance.CreateProjectile(63, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 255, 1075, 5, unit).heightCurveMultiplier = 2f;
				break;
			}
			case 334:
				PotionBuffFromPotionsNothingElsePls(105, 0, 10, 0);
				break;
			case 335:
			{
				AudioHandler.instance.PlaySound(795, base.transform.position);
				DamageHandler.Damage damage = DefaultMagicDamage();
				GFXHandler.instance.PlayOffHandEffectLookAt(unit, attackTarget.transform.position + new Vector3(0f, 1f, 0f), 102, 2f);
				ProjectileHandler.instance.CreateProjectile(30, unit.GetMainHandPosition(), attackTarget, damage, 101, 794, 10, unit).height = 0.25f;
				break;
			}
			case 267:
				RefineAbility(2003, 9077, SkillsHandler.SkillType.fishing);
				break;
			case 270:
				RefineAbility(2004, 9077, SkillsHandler.SkillType.fishing);
				break;
			case 273:
				RefineAbility(2005, 9077, SkillsHandler.SkillType.fishing);
				break;
			case 266:
				RefineAbility(2009, 9078, SkillsHandler.SkillType.woodcutting);
				break;
			case 269:
				RefineAbility(2010, 9078, SkillsHandler.SkillType.woodcutting);
				break;
			case 272:
				RefineAbility(2011, 9078, SkillsHandler.SkillType.woodcutting);
				break;
			case 265:
				RefineAbility(2000, 9079, SkillsHandler.SkillType.mining);
				break;
			case 268:
				RefineAbility(2001, 9079, SkillsHandler.SkillType.mining);
				break;
			case 271:
				RefineAbility(2002, 9079, SkillsHandler.SkillType.mining);
				break;
			case 338:
			{
				// Creates a new GameObject named Snowstorm at the caster's position with a
				// SnowStormAbility component, and plays effect 262.
				GameObject snowstorm = new GameObject("Snowstorm");
				snowstorm.transform.position = unit.transform.position;
				snowstorm.AddComponent<SnowStormAbility>();
				GFXHandler.instance.PlayEffect(262, base.transform.position, 60f);
				break;
			}
			case 339:
				// At most 5 bandage stacks of buff 108. A sixth use shows a message and adds
				// nothing.
				if (unit.buffs.CountBuff(108) < 5)
				{
					UI_NPCChatBubbles.instance.AddChatBubbleNoName("You apply a bandage.", unit.transform);
					unit.buffs.AddBuff(108);
				}
				else
				{
					UI_NPCChatBubbles.instance.AddChatBubbleNoName("You can only have 5 bandages at a time!", unit.transform);
				}
				break;
			case 340:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				// A quarter of the default magic damage, truncated, fired as projectile 22.
				damage.damage = (int)((float)damage.damage * 0.25f);
				ProjectileHandler.instance.CreateProjectile(22, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 71, 478, 7, unit);
				break;
			}
			case 341:
				// Buff 109 lasts 20 seconds. The bow and crossbow cases read it to add magical
				// damage and an area.
				unit.buffs.AddBuff(109, 20f);
				break;
			case 342:
				TeleportSpell(new Vector3(2233.91f, 24.16461f, 1518.28f));
				break;
			case 343:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				AudioHandler.instance.PlaySound(1007, base.transform.position);
				ProjectileHandler.instance.CreateProjectile(65, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 149, 1007, 15, unit);
				break;
			}
			case 344:
			{
				// Teleports to the beacon position if there is one; otherwise a message says no
				// beacon is nearby.
				Vector3? beaconPos = Interactable_HouseHomeComingBeacon.Get();
				if (beaconPos.HasValue)
				{
					TeleportSpell(beaconPos.Value);
				}
				else
				{
					UI_NPCChatBubbles.instance.AddChatBubbleNoName("There are no beacons nearby to teleport to.", unit.transform);
				}
				break;
			}
			case 345:
			{
				// The same dash as case 258, but faster (speed 30). It first grants buff 111 for
				// 10 seconds, which cases 132 and 346 read for lifesteal. The damage lands after
				// 0.3 seconds.
				Vector3 pos = attackTarget.transform.position;
				unit.buffs.AddBuff(111, 10f);
				GFXHandler.instance.PlayFollowingEffect(264);
				AudioHandler.instance.PlaySound(1104, unit.transform.position);
				pos = FenreTo.RayCasterGrid.instance.FindNearestNode(pos).Value;
				pos = FenreTo.RayCasterGrid.instance.CalculatePath(base.transform.position, pos).Last();
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx
				{
					overrideQueue = true,
					canBeCancelled = false,
					sfxId = 905
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
				{
					canBeCancelled = false,
					pos = pos,
					speed = 30f,
					animationId = 1073,
					delayTimer = 0.25f,
					lookAtTarget = true
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx
				{
					canBeCancelled = false,
					sfxId = 1046
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
				{
					canBeCancelled = false,
					animationId = Player.instance.animations.GetIdleAnimation(),
					timer = 0.01f
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_Attack
				{
					target = attackTarget
				});
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				damage.damage *= 2f;
				DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
				{
					actionType = DelayedActions.ActionType.TakeDamage,
					damage = damage,
					unit = attackTarget,
					timer = 0.3f
				});
				break;
			}
			case 346:
			{
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				// Melee hit that gains lifesteal of amount 0.5 while buff 111 is active.
				if (unit.buffs.HasBuff(111))
				{
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.Lifesteal,
							amount = 0.5f
						}
					};
				}
				attackTarget.TakeDamage(damage);
				break;
			}
			case 347:
			{
				// Cases 347 to 349 each consume their item only when the consumable carries this
				// ability. Each then fires a half-damage projectile with its own buff (112, 10 or
				// 113), amount 300, for 20 seconds.
				if (unit.IsPlayer() && UI_Inventory.instance.currentConsumableItem != null && UI_Inventory.instance.currentConsumableItem.GetItem().abilityId == currentAbility.abilityId)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damage = (int)((float)damage.damage * 0.5f);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 112,
						time = 20f,
						amount = 300f
					}
				};
				ProjectileHandler.instance.CreateProjectile(66, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 265, 852, 7, unit);
				break;
			}
			case 348:
			{
				if (unit.IsPlayer() && UI_Inventory.instance.currentConsumableItem != null && UI_Inventory.instance.currentConsumableItem.GetItem().abilityId == currentAbility.abilityId)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damage = (int)((float)damage.damage * 0.5f);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 10,
						time = 20f,
						amount = 300f
					}
				};
				ProjectileHandler.instance.CreateProjectile(66, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 265, 852, 7, unit);
				break;
			}
			case 349:
			{
				if (unit.IsPlayer() && UI_Inventory.instance.currentConsumableItem != null && UI_Inventory.instance.currentConsumableItem.GetItem().abilityId == currentAbility.abilityId)
				{
					UI_Inventory.instance.RemoveCurrentConsumableItem();
				}
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damage = (int)((float)damage.damage * 0.5f);
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 113,
						time = 20f,
						amount = 300f
					}
				};
				ProjectileHandler.instance.CreateProjectile(66, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 265, 852, 7, unit);
				break;
			}
			case 350:
			{
				AudioHandler.instance.PlaySound(1105, attackTarget.transform.position);
				// Twelve impact points: one within 1 unit of the target, three within 4 of it,
				// three within 4 of the caster, and five averaged between random points near both.
				// Friendly fire is on and each impact picks one of two sounds. The projectiles
				// start 10 units behind the caster at a height from Random(15, 30).
				List<Vector3> locations = new List<Vector3>
				{
					Utils.RandomPosition(attackTarget.transform.position, 1f),
					Utils.RandomPosition(attackTarget.transform.position, 4f),
					Utils.RandomPosition(attackTarget.transform.position, 4f),
					Utils.RandomPosition(attackTarget.transform.position, 4f),
					Utils.RandomPosition(unit.transform.position, 4f),
					Utils.RandomPosition(unit.transform.position, 4f),
					Utils.RandomPosition(unit.transform.position, 4f),
					(Utils.RandomPosition(attackTarget.transform.position, 4f) + Utils.RandomPosition(unit.transform.position, 4f)) / 2f,
					(Utils.RandomPosition(attackTarget.transform.position, 4f) + Utils.RandomPosition(unit.transform.position, 4f)) / 2f,
					(Utils.RandomPosition(attackTarget.transform.position, 4f) + Utils.RandomPosition(unit.transform.position, 4f)) / 2f,
					(Utils.RandomPosition(attackTarget.transform.position, 4f) + Utils.RandomPosition(unit.transform.position, 4f)) / 2f,
					(Utils.RandomPosition(attackTarget.transform.position, 4f) + Utils.RandomPosition(unit.transform.position, 4f)) / 2f
				};
				foreach (Vector3 location in locations)
				{
					DamageHandler.Damage damage = DefaultRangedDamage();
					damage.damage *= 1.25f;
					damage.damageType = DamageHandler.DamageType.trueDamage;
					damage.damageFlags = new DamageHandler.DamageFlags
					{
						aoeDamage = true,
						aoeDamageRadius = 1.25f,
						friendlyFire = true
					};
					DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 2f, location, 999f, 266, JalvetraRuntimeUtils.PickRandomItemFromList(new List<int> { 1106, 1107 }));
					ProjectileHandler.instance.CreateSimpleProjectile(67, unit.transform.position - unit.transform.forward * 10f + new Vector3(0f, JalvetraRuntimeUtils.Random(15, 30), 0f), location, 0, 0, JalvetraRuntimeUtils.Random(10, 15), 8f).groundDamageToActivate = groundToActivate;
				}
				break;
			}
			case 351:
			{
				GFXHandler.instance.PlayEffectLookAt(253, base.transform.position, attackTarget.transform.position);
				AudioHandler.instance.PlaySound(1070, base.transform.position);
				// Monster melee damage converted to true damage, with a knockback of 4 from the
				// caster.
				DamageHandler.Damage damage = DefaultMonsterMeleeDamage();
				damage.damageType = DamageHandler.DamageType.trueDamage;
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.knockback,
						amount = 4f,
						time = 2f,
						damageDealerPosition = base.transform.position
					}
				};
				attackTarget.TakeDamage(damage);
				break;
			}
			case 352:
			{
				DamageHandler.Damage damage = DefaultBowDamage();
				// Half bow damage that applies buff 114 for 60 seconds.
				damage.damage = damage.damage * 0.5f;
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 114,
						time = 60f
					}
				};
				GFXHandler.instance.PlayEffectLookAt(267, unit.GetMainHandPosition(), attackTarget.transform.position + new Vector3(0f, 1.5f, 0f));
				ProjectileHandler.instance.CreateProjectile(46, unit.GetMainHandPosition(), attackTarget, damage, 179, 0, 45, unit);
				AudioHandler.instance.PlaySound(972, attackTarget.transform.position);
				AudioHandler.instance.PlaySound(521, attackTarget.transform.position);
				break;
			}
			case 353:
				DefaultMonsterMeleeAttack();
				break;
			case 354:
			{
				// Monster melee damage that cannot be blocked, with a 0.8 to 1 randomizer.
				DamageHandler.Damage damage = DefaultMonsterMeleeDamage();
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					cannotBeBlocked = true
				};
				damage.randomizerRange = new float[2] { 0.8f, 1f };
				attackTarget.TakeDamage(damage);
				break;
			}
			case 355:
			{
				// Eight times the default magic damage, flagged dragonFire and unblockable,
				// applied directly.
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damage *= 8f;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					dragonFire = true,
					cannotBeBlocked = true
				};
				GFXHandler.instance.PlayEffectLookAt(268, unit.transform.position, unit.transform.position + unit.transform.forward);
				attackTarget.TakeDamage(damage);
				break;
			}
			case 356:
			{
				DamageHandler.Damage damage = DefaultMagicDamage();
				AudioHandler.instance.PlaySound(1007, base.transform.position);
				// The projectile starts from the child transform named head, found by a deep
				// search of the hierarchy.
				ProjectileHandler.instance.CreateProjectile(68, base.transform.FindDeepChild("head").position, attackTarget, damage, 220, 1116, 15, unit).heightCurveMultiplier = 2f;
				break;
			}
			case 357:
				// Clears the target and sets DragonFireShieldStoredDamage to 0. It holds animation
				// 9055 for 5 seconds and adds buff 117 with its following effect tied to the buff.
				SetTarget(null);
				AudioHandler.instance.PlaySound(1007, base.transform.position);
				Variables.instance.SetVarInt("DragonFireShieldStoredDamage", 0);
				unit.animations.ResetAnimationToIdle(5f, 9055);
				unit.buffs.AddBuff(117, 5f).removeOnDestroy = GFXHandler.instance.PlayFollowingEffect(275, base.transform, 9999f);
				break;
			case 358:
			{
				// Spends one DragonfireCharges. The hit reaches hostile NPCs that can fight, have
				// a different team and lack tag 21, inside a strip 4 wide and 15 long in front of
				// the caster along the flattened direction to the target.
				Variables.instance.DecreaseVarInt("DragonfireCharges");
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damage *= 2f;
				damage.attackerAccuracy = 500f;
				GFXHandler.instance.PlayEffectLookAt(278, unit.transform.position, attackTarget.transform.position);
				AudioHandler.instance.Play2DSound(1114);
				Vector3 origin = unit.transform.position;
				Vector3 direction = (attackTarget.transform.position - origin).normalized;
				direction.y = 0f;
				float halfWidth = 4f * 0.5f;
				float range = 15f;
				foreach (Unit target in UnitHandler.instance.GetUnitsInArea(origin, range))
				{
					if (target.IsNpc() && target.unitNpc.canFight && target.GetTeam() != unit.GetTeam() && !target.unitTags.Contains(21))
					{
						Vector3 offset = target.transform.position - origin;
						offset.y = 0f;
						// forwardDistance is the offset projected onto the direction, so units
						// behind (negative) or beyond 15 are skipped. The side vector is
						// perpendicular on the ground plane: a unit 10 ahead and 3 to the side
						// fails the 2-unit half-width test.
						float forwardDistance = Vector3.Dot(offset, direction);
						if (!(forwardDistance < 0f) && !(forwardDistance > range))
						{
							Vector3 side = Vector3.Cross(Vector3.up, direction);
							if (!(Mathf.Abs(Vector3.Dot(offset, side)) > halfWidth))
							{
								target.unitNpc.TakeDamage(damage);
							}
						}
					}
				}
				break;
			}
			case 359:
			{
				AudioHandler.instance.PlaySound(1063, base.transform.position);
				// Magic projectile from the off hand with lifesteal amount 1. Case 368 is the same
				// without lifesteal.
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damageEffects = new List<DamageHandler.DamageEffect>
				{
					new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.Lifesteal,
						amount = 1f
					}
				};
				ProjectileHandler.instance.CreateProjectile(57, unit.GetOffHandPosition(), attackTarget, damage, 238, 1064, 15, unit);
				break;
			}
			case 368:
			{
				AudioHandler.instance.PlaySound(1063, base.transform.position);
				DamageHandler.Damage damage = DefaultMagicDamage();
				ProjectileHandler.instance.CreateProjectile(57, unit.GetOffHandPosition(), attackTarget, damage, 238, 1064, 15, unit);
				break;
			}
			case 360:
			{
				// Normal monster melee attack plus an impact effect and sound at the target.
				DefaultMonsterMeleeAttack();
				GFXHandler.instance.PlayEffectLookAt(281, attackTarget.transform.position, base.transform.position);
				AudioHandler.instance.PlaySound(1136, attackTarget.transform.position);
				break;
			}
			case 361:
			{
				// Double magic damage that is unblockable, dragonFire and ignores resistances,
				// fired from the head.
				DamageHandler.Damage damage = DefaultMagicDamage();
				damage.damage *= 2f;
				damage.damageFlags = new DamageHandler.DamageFlags
				{
					cannotBeBlocked = true,
					dragonFire = true,
					ignoreResistances = true
				};
				AudioHandler.instance.PlaySound(1007, base.transform.position);
				ProjectileHandler.instance.CreateProjectile(68, base.transform.FindDeepChild("head").position, attackTarget, damage, 220, 1116, 15, unit).heightCurveMultiplier = 2f;
				break;
			}
			case 362:
			{
				// After the normal hit, any damage stored in DragonFireShieldStoredDamage is
				// released as an unblockable true-damage projectile. The store is then reset to 0
				// and buff 118 removed, so the stored amount is released only once.
				DamageHandler.Damage damage = DefaultPhysicalMeleeDamage();
				attackTarget.TakeDamage(damage);
				if (Variables.instance.GetVarIntValue("DragonFireShieldStoredDamage") > 0)
				{
					DamageHandler.Damage storedDamage = DefaultMagicDamage();
					storedDamage.damageType = DamageHandler.DamageType.trueDamage;
					storedDamage.damageFlags = new DamageHandler.DamageFlags
					{
						cannotBeBlocked = true
					};
					storedDamage.randomizerRange = new float[2] { 0.8f, 1f };
					storedDamage.damage = Variables.instance.GetVarIntValue("DragonFireShieldStoredDamage");
					ProjectileHandler.instance.CreateProjectile(68, unit.GetMainHandPosition(), attackTarget, storedDamage, 220, 1116, 15, unit).heightCurveMultiplier = 2f;
					Variables.instance.SetVarInt("DragonFireShieldStoredDamage", 0);
					unit.buffs.RemoveBuff(118);
				}
				break;
			}
			case 363:
			{
				AudioHandler.instance.PlaySound(534, base.transform.position);
				// Crossbow shot with the buff 109 upgrade, plus the same stored-damage release as
				// case 362 before the bolt is fired.
				DamageHandler.Damage damage = DefaultCrossbowDamage();
				damage.randomizerRange = new float[2] { 0.8f, 1f };
				damage.damageFlags = new DamageHandler.DamageFlags();
				if (unit.buffs.HasBuff(109))
				{
					damage.damage += unit.stats.GetStatValue(StatsHandler.StatType.damageMagical);
					damage.damageFlags.aoeDamage = true;
					damage.damageFlags.aoeDamageRadius = 3f;
					damage.damageEffects.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 110,
						time = 0.5f
					});
					damage.damageEffects.Add(new DamageHandler.DamageEffect
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 42,
						time = 2f,
						amount = 3f
					});
				}
				if (Variables.instance.GetVarIntValue("DragonFireShieldStoredDamage") > 0)
				{
					DamageHandler.Damage storedDamage = DefaultMagicDamage();
					storedDamage.damageType = DamageHandler.DamageType.trueDamage;
					storedDamage.damageFlags = new DamageHandler.DamageFlags
					{
						cannotBeBlocked = true
					};
					storedDamage.randomizerRange = new float[2] { 0.8f, 1f };
					storedDamage.damage = Variables.instance.GetVarIntValue("DragonFireShieldStoredDamage");
					ProjectileHandler.instance.CreateProjectile(68, unit.GetMainHandPosition(), attackTarget, storedDamage, 220, 1116, 15, unit).heightCurveMultiplier = 2f;
					Variables.instance.SetVarInt("DragonFireShieldStoredDamage", 0);
					unit.buffs.RemoveBuff(118);
				}
				ProjectileHandler.instance.CreateProjectile(14, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 6, 37, 35, unit).heightCurveMultiplier = 0.5f;
				break;
			}
			case 364:
			{
				// One strike at the target and three within 4 units. Each area ignores teams 2 and
				// 0, and the projectiles start at the caster's head.
				List<Vector3> locations = new List<Vector3>
				{
					attackTarget.transform.position,
					Utils.RandomPosition(attackTarget.transform.position, 4f),
					Utils.RandomPosition(attackTarget.transform.position, 4f),
					Utils.RandomPosition(attackTarget.transform.position, 4f)
				};
				foreach (Vector3 location in locations)
				{
					int damageAmount = UnityEngine.Random.Range(60, 100);
					DamageHandler.Damage damage = new DamageHandler.Damage
					{
						damage = damageAmount,
						damageType = DamageHandler.DamageType.magic,
						attackerUnit = unit,
						attackerAccuracy = 999f,
						damageFlags = new DamageHandler.DamageFlags
						{
							aoeDamage = true,
							aoeDamageRadius = 1.25f,
							teamsToIgnoreInAoe = new List<int> { 2, 0 }
						}
					};
					DamageHandler.GroundDamage groundToActivate = DamageHandler.instance.AddGroundDamage(damage, 1.25f, location, 999f, 220, 1000);
					ProjectileHandler.instance.CreateSimpleProjectile(55, unit.GetHeadPosition(), location, 0, 0, 6, 6f).groundDamageToActivate = groundToActivate;
				}
				break;
			}
			case 365:
			{
				// Needs item 9308 and consumes one per shot. When the last one is spent, or none
				// was held, the attack is reset and the default ability restored.
				if (UI_Inventory.instance.HasItem(9308))
				{
					UI_Inventory.instance.RemoveItem(9308, 1);
					AudioHandler.instance.PlaySound(522, base.transform.position);
					DamageHandler.Damage damage = DefaultRangedDamage();
					damage.damage *= 1.15f;
					// Accuracy adds the archery and swordsmanship levels to the physical and
					// ranged accuracy stats: 30 + 20 + 10 + 15 = 75.
					damage.attackerAccuracy = unit.levels.GetSkill(SkillsHandler.SkillType.archery).GetLevel() + unit.levels.GetSkill(SkillsHandler.SkillType.swordsmanship).GetLevel() + unit.stats.GetStatValue(StatsHandler.StatType.accuracyPhysical) + unit.stats.GetStatValue(StatsHandler.StatType.accuracyRanged);
					damage.damageFlags = new DamageHandler.DamageFlags
					{
						cannotBeBlocked = true
					};
					ProjectileHandler.instance.CreateProjectile(70, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 0, 0, 10, unit);
					if (!UI_Inventory.instance.HasItem(9308))
					{
						ForceResetAttack();
						SetDefaultAbility();
					}
					break;
				}
				ForceResetAttack();
				SetDefaultAbility();
				break;
			}
			case 366:
			{
				// Same as case 365, using item 9311 with 1.3 times the damage and lifesteal amount
				// 1.
				if (UI_Inventory.instance.HasItem(9311))
				{
					UI_Inventory.instance.RemoveItem(9311, 1);
					AudioHandler.instance.PlaySound(522, base.transform.position);
					DamageHandler.Damage damage = DefaultRangedDamage();
					damage.damage *= 1.3f;
					damage.attackerAccuracy = unit.levels.GetSkill(SkillsHandler.SkillType.archery).GetLevel() + unit.levels.GetSkill(SkillsHandler.SkillType.swordsmanship).GetLevel() + unit.stats.GetStatValue(StatsHandler.StatType.accuracyPhysical) + unit.stats.GetStatValue(StatsHandler.StatType.accuracyRanged);
					damage.damageFlags = new DamageHandler.DamageFlags
					{
						cannotBeBlocked = true
					};
					damage.damageEffects = new List<DamageHandler.DamageEffect>
					{
						new DamageHandler.DamageEffect
						{
							effectType = DamageHandler.DamageEffectType.Lifesteal,
							amount = 1f
						}
					};
					ProjectileHandler.instance.CreateProjectile(70, base.transform.position + new Vector3(0f, 1f, 0f), attackTarget, damage, 0, 0, 10, unit);
					if (!UI_Inventory.instance.HasItem(9311))
					{
						ForceResetAttack();
						SetDefaultAbility();
					}
					break;
				}
				ForceResetAttack();
				SetDefaultAbility();
				break;
			}
			}
			// Every ability except 57 breaks stealth buff 17. This runs after the switch, so case
			// 61 could still read the buff for its bonus.
			if (currentAbility.abilityId != 57 && unit.buffs.HasBuff(17))
			{
				unit.buffs.RemoveBuffs(17);
			}
			// One of the queued impact sounds is picked at random and played at the caster.
			if (hitSounds != null && hitSounds.Count > 0)
			{
				AudioHandler.instance.PlaySound(hitSounds[UnityEngine.Random.Range(0, hitSounds.Count)], base.transform.position);
			}
			// The ability's own hit sounds play in addition, also one picked at random.
			if (currentAbility.hitSfx != null && currentAbility.hitSfx.Count > 0)
			{
				AudioHandler.instance.PlaySound(currentAbility.hitSfx[UnityEngine.Random.Range(0, currentAbility.hitSfx.Count)], unit.transform.position);
			}
			if ((bool)unit.unitPlayer)
			{
				// Clears the player's current consumable after every hit, so it cannot carry over
				// to the next ability. Consumable cases must read it inside the switch.
				UI_Inventory.instance.currentConsumableItem = null;
			}
		}
	}
}
