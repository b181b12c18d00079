/*
 * Fires a ballista at the player while the player stands inside a trigger box. CheckActive tests
 * containment once a second. When active, Update counts down a cooldown and then launches a
 * projectile carrying area ground damage at a randomized point near the player.
 */
using UnityEngine;

public class OgreStrongholdBallistaHandler : MonoBehaviour
{
	public TriggerBox tb;

	public bool active;

	public float shootCooldown = 5f;

	public Transform shootFromPosition;

	public EasyAnimator ea;

	public float shootCooldownTimer;

	private void Start()
	{
		InvokeRepeating("CheckActive", 1f, 1f);
	}

	private void CheckActive()
	{
		if (JalvetraRuntimeUtils.ColliderContainsPoint(tb))
		{
			active = true;
		}
		else
		{
			active = false;
		}
	}

	private void Update()
	{
		if (!active)
		{
			return;
		}
		// The timer only runs while active and starts at zero unless set in the inspector, so the
		// first shot comes as soon as the player is detected.
		if (shootCooldownTimer <= 0f)
		{
			ea.PlayAnimation(94);
			Vector3 vector = JalvetraRuntimeUtils.RandomPosition(JalvetraRuntimeUtils.PlayerPosition(), 2);
			if (Player.instance.pfinder.IsMovingTowardsTarget())
			{
				// If the player is moving toward their path target, the impact point shifts 3
				// units ahead along the player's facing.
				vector += Player.instance.transform.forward * 3f;
			}
			// The integer Range excludes 100, so damage is 60 to 99.
			int num = Random.Range(60, 100);
			DamageHandler.Damage damageDetails = new DamageHandler.Damage
			{
				damage = num,
				damageType = DamageHandler.DamageType.physical,
				attackerAccuracy = 999f,
				damageFlags = new DamageHandler.DamageFlags
				{
					aoeDamage = true,
					aoeDamageRadius = 2.5f
				}
			};
			DamageHandler.GroundDamage damage = DamageHandler.instance.AddGroundDamage(damageDetails, 2.5f, vector, 999f, 34, 0);
			ProjectileHandler.instance.CreateSimpleProjectile(61, shootFromPosition.position, vector, 0, 1087, 30, 3f).groundDamageToActivate = damage;
			GFXHandler.instance.PlayEffect(250, shootFromPosition.position);
			AudioHandler.instance.Play2DSound(1080);
			shootCooldownTimer = shootCooldown;
		}
		else
		{
			shootCooldownTimer -= Time.deltaTime;
		}
	}
}
