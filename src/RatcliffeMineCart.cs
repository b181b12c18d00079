/*
 * Each frame, hits every unit within 1.5 units of the cart that has no buff 7 and is either the
 * player or an NPC whose type id differs from the player's follower id. A hit plays two sounds and
 * deals 4 damage with a knockback away from the cart; non-player units also get the Energise buff.
 */
using UnityEngine;

public class RatcliffeMineCart : MonoBehaviour
{
	public Transform cart;

	private void Start()
	{
		
	}

	private void Update()
	{
		foreach (Unit unit in UnitHandler.instance.GetUnits())
		{
			if (unit != null && (unit.IsPlayer() || unit.unitNpc.npcTypeId != Player.instance.followers.followerId) && Vector3.Distance(cart.position, unit.transform.position) < 1.5f && !unit.buffs.HasBuff(7))
			{
				AudioHandler.instance.PlaySound(659, cart.position); // Construct scrape normal
				AudioHandler.instance.PlaySound(676, cart.position); // Hollow pop

				DamageHandler.Damage damage = new DamageHandler.Damage();
				damage.damage = 4f;
				damage.damageEffects = new System.Collections.Generic.List<DamageHandler.DamageEffect>();
				damage.damageEffects.Add(new DamageHandler.DamageEffect()
				{
					effectType = DamageHandler.DamageEffectType.knockback,
					amount = 3f,
					time = 4f,
					damageDealerPosition = cart.transform.position,
				});

				// The buff effect goes only to units without a player component, so the player
				// takes just the damage and knockback.
				if (unit.unitPlayer == null)
				{
					damage.damageEffects.Add(new DamageHandler.DamageEffect()
					{
						effectType = DamageHandler.DamageEffectType.buff,
						id = 2, // Energise
						time = 15f,
						damageDealerPosition = cart.transform.position,
					});
				}

				unit.TakeDamage(damage);
			}
		}
	}
}
