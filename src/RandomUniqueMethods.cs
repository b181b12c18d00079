/*
 * Holds one-off effect methods that take their arguments as an object array. TestExplosion plays
 * an effect at the given enemy's position and hits the player with heavy damage plus a knockback
 * pushed away from that enemy. Awake stores the component as the shared instance.
 */
using UnityEngine;
using Assets.Scripts.UI;
using System.Collections.Generic;

public class RandomUniqueMethods : MonoBehaviour
{
	public static RandomUniqueMethods instance; // Singleton

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// vars[0] must be a GameObject, or the cast throws before any effect plays.
	/// </summary>
	public static void TestExplosion(object[] vars)
	{
		// Given: vars[0] = Enemy
		GameObject closestEnemy = (GameObject)vars[0];

		// Make GFX
		GFXHandler.instance.PlayEffect(42, closestEnemy.transform.position);

		// Damage player
		Player player = Player.instance;

		DamageHandler.Damage damage = new DamageHandler.Damage();

		DamageHandler.Damage damageStat = damage;
		damageStat.damageEffects = new List<DamageHandler.DamageEffect>()
		{
			new DamageHandler.DamageEffect()
			{
				effectType = DamageHandler.DamageEffectType.knockback,
				time = 1f,
				amount = 2f,
				damageDealerPosition = closestEnemy.transform.position,
			}
		};

		damageStat.damage = 1337f;
		damageStat.attackerAccuracy = 100f;

		player.TakeDamage(damage);
	}
}
