/*
 * Fires a ballista at the player while the player stands inside a trigger box. A repeating
 * one-second check sets active; while active, Update counts down a cooldown and, when it runs out,
 * places a pending area ground damage at the player's x and y with a fixed z, launches a simple
 * projectile that arms it on impact, and plays launch effects and sound.
 */
using UnityEngine;

public class Q111BallistaHandler : MonoBehaviour
{
    public TriggerBox tb;
    public bool active;
    public Transform shootFromPosition;
    public float shootCooldownTimer = 0;
    public float shootCooldown = 5.0f;

    // Use this for initialization
    void Start () {
        InvokeRepeating("CheckActive", 1, 1);
    }

    void CheckActive()
    {
        // Check if player is in the gatehouse
        if (JalvetraRuntimeUtils.ColliderContainsPoint(tb))
        {
            active = true;
        } else
        {
            active = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
		if (active)
        {
            if (shootCooldownTimer <= 0)
            {
                Vector3 targetPosition = new Vector3(JalvetraRuntimeUtils.PlayerPosition().x, JalvetraRuntimeUtils.PlayerPosition().y, 1462);
                // The int overload of Random.Range excludes its upper bound, so damage is 25 to
                // 29.
                int damage = UnityEngine.Random.Range(25, 30);
                DamageHandler.DamageType type = DamageHandler.DamageType.physical;
                DamageHandler.Damage dmg = new DamageHandler.Damage() { damage = damage, damageType = type, attackerAccuracy = 999, damageFlags = new DamageHandler.DamageFlags() { aoeDamage = true, aoeDamageRadius = 2.5f } };
                DamageHandler.GroundDamage ground = DamageHandler.instance.AddGroundDamage(dmg, 2.5f, targetPosition, 999, 34, 0);
                // Height 3 overrides the distance-based arc; linking the ground damage lets
                // ProjectileHit zero its timer on impact.
                ProjectileHandler.Projectile spawnedProjectile = ProjectileHandler.instance.CreateSimpleProjectile(61, shootFromPosition.position, targetPosition, 0, 1087, 30, 3);
                spawnedProjectile.groundDamageToActivate = ground;
                GFXHandler.instance.PlayEffect(250, shootFromPosition.position);
                AudioHandler.instance.Play2DSound(950);
                shootCooldownTimer = shootCooldown;
            } else
            {
                // The cooldown counts down only while active, so leaving the box pauses it.
                shootCooldownTimer -= Time.deltaTime;
            }
        }
	}
}
