/*
 * When the parent NPC dies, this drops a ground damage area at the NPC's position. The damage
 * comes from the NPC's default melee damage, with attacker accuracy set to 999 and friendly fire
 * enabled. The handler is hooked in Start, so an NPC component must exist among the parents by
 * then.
 */
using Scripts;
using System.Collections.Generic;
using UnityEngine;
using static DamageHandler;

namespace Scripts
{
	public class GOGPlagueRat : MonoBehaviour
	{
        private void Start()
		{
			GetComponentInParent<NPC>().OnNpcDeath += OnDeath;
		}

		private void OnDeath(NPC n)
		{
			DamageHandler.Damage damage = n.attacks.DefaultPhysicalMeleeDamage();
			damage.attackerAccuracy = 999;
			DamageHandler.Damage regenBuffDamage = damage;
			regenBuffDamage.damageEffects = new List<DamageEffect> { new DamageEffect() { effectType = DamageEffectType.buff, amount = (int)(damage.damage*0.5f), time = 4, frequency = 1, id = 89 } };
			damage.damageFlags = new DamageHandler.DamageFlags() { friendlyFire = true };
			DamageHandler.instance.AddGroundDamage(damage, 2.5f, transform.position, 1, 161, 1001);
		}
    }
}
