/*
 * Keeps one scene-wide list of in-flight projectiles, spawns each one's prefab from Resources by
 * id, and moves them all every frame along an arc toward a unit, a transform or a fixed point.
 * Shots fired locally are mirrored to other clients through RPCSender, while the CreateNetwork
 * methods rebuild incoming ones without sending again. Every creation path goes through Create,
 * which registers the projectile; Update then advances it, and on arrival ProjectileHit arms
 * ground damage, deals area or single-target damage, runs a callback and plays end effects before
 * destroying the mesh. The static instance is set in Awake, so callers need this object awake
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class ProjectileHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several handlers exist, the last one to wake is used.
    /// </summary>
    public static ProjectileHandler instance;
    /// <summary>Named projectile ids; gravebolt is the one NPC.Death fires for buff 96.</summary>
    public static class Type { public const int gravebolt = 58; }

    /// <summary>
    /// Per-flight state. position is the point on the straight path to the target, while the
    /// spawned mesh is drawn above it by the arc lift.
    /// </summary>
    [System.Serializable]
    public class Projectile
    {
        public Vector3 position;
        public Unit targetUnit;
        public GameObject spawnedObject;
        public float speed;

        public Unit owner;
        public DamageHandler.Damage damage;

        // FX
        public int endGfx;
        public int endSfx;

        /// <summary>
        /// Last drawn position. Update turns the mesh to face it, so the forward axis points back
        /// along the path, matching the initial facing set in Create.
        /// </summary>
        public Vector3 prevPos;
        public Vector3 startingPosition;
        public float startingDistance;
        /// <summary>
        /// Arc peak scale: the curve value is multiplied by this and by heightCurveMultiplier.
        /// </summary>
        public float height;
        public float heightCurveMultiplier;

        // simple projectiles have no targets
        public bool simpleProjectile;
        public Vector3 simpleProjectileTargetPosition;
        /// <summary>
        /// When set, Update re-reads its position each frame so the projectile chases a moving
        /// transform.
        /// </summary>
        internal Transform simpleProjectileTargetTransform;

        /// <summary>
        /// Invoked from ProjectileHit after damage is dealt and before the end effects play.
        /// </summary>
        public System.Action<Projectile> methodToCallWhenReachedTarget;

        /// <summary>
        /// Seconds the projectile waits, without moving, before flight starts; Create leaves it at
        /// 0.
        /// </summary>
        public float startDelay;

        /// <summary>
        /// ProjectileHit zeroes this ground damage's timer on arrival.
        /// </summary>
        public DamageHandler.GroundDamage groundDamageToActivate;

        public int projectileId;

        public List<DamageHandler.DamageEffect> damageEffects = new List<DamageHandler.DamageEffect>();
    }

    public List<Projectile> projectiles = new List<Projectile>();
    /// <summary>
    /// Only the simple-projectile creators check this flag; CreateProjectile sends its RPC
    /// regardless.
    /// </summary>
    public bool disableNetworkSync = false;

    /// <summary>
    /// Sampled with flight progress from 0 at launch to 1 at arrival; the sample times height gives
    /// the vertical lift.
    /// </summary>
    public AnimationCurve projectileYCurve;

    void Awake ()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
		
	}

    // Used by the network players to send projectiles to their network counterparts
    public Projectile CreateNetworkProjectile(int id, Vector3 startPos, int targetActorId, float speed)
    {
        Debug.Log($"networkP {targetActorId}");
        // Resolves the target by actor number. If no remote player has that number, it may be this
        // client's own player; any other id returns null and spawns nothing.
        NetworkPlayer targetPlayer = NetworkPlayersHandler.instance.GetPlayer(targetActorId);
        if (targetPlayer)
        {
            // found NP, spawn on it
            Projectile projectile = Create(id, startPos, targetPlayer.unit, null, 0, 0, (int)speed, null);
            // Create already stores the target; startingDistance is recomputed here to the
            // target's feet rather than to Create's raised aim point, and the height follows from
            // it.
            projectile.targetUnit = targetPlayer.unit;
            projectile.startingDistance = Vector3.Distance(startPos, targetPlayer.unit.transform.position);
            // The arc peak grows slightly faster than linearly with distance: a 10-unit shot gives
            // 0.03 × 10^1.9 ≈ 2.38 units.
            projectile.height = 0.03f * Mathf.Pow(projectile.startingDistance, 1.9f);
            return projectile;
        } else
        {
            // didnt find the NP, is it the local player? if so spawn it there.
            if (Photon.Pun.PhotonNetwork.LocalPlayer.ActorNumber == targetActorId)
            {
                Projectile projectile = Create(id, startPos, Player.instance, null, 0, 0, (int)speed, null);
                projectile.targetUnit = Player.instance;
                projectile.startingDistance = Vector3.Distance(startPos, Player.instance.transform.position);
                projectile.height = 0.03f * Mathf.Pow(projectile.startingDistance, 1.9f);
                return projectile;
            }
        }
        return null;
    }

    public Projectile CreateNetworkSimpleProjectile(int id, Vector3 startPos, Vector3 endPos, float speed)
    {
        // Sends no RPC, so a mirrored shot is not echoed back. The float speed is truncated to
        // int, so 12.7 becomes 12.
        Projectile projectile = Create(id, startPos, null, null, 0, 0, (int)speed, null);
        projectile.simpleProjectile = true;
        projectile.simpleProjectileTargetPosition = endPos;
        projectile.startingDistance = Vector3.Distance(startPos, endPos);
        projectile.height = 0.03f * Mathf.Pow(projectile.startingDistance, 1.9f);
        return projectile;
    }

    // This is different from the network one as it has many callbacks and the target is always known
    public Projectile CreateSimpleProjectile(int id, Vector3 startPos, Vector3 endPos, int endGfx = 0, int endSfx = 0, int speed = 10)
    {
        // A height of 0 selects the distance-based arc in the full overload.
        return CreateSimpleProjectile(id, startPos, endPos, endGfx, endSfx, speed, 0);
    }
    public Projectile CreateSimpleProjectile(int id, Vector3 startPos, Vector3 endPos, int endGfx, int endSfx, int speed, float height)
    {
        if (!disableNetworkSync)
        {
            // The RPC carries only id, positions and speed, so end effects, sound and a custom
            // height stay on this client; remote clients use the default arc.
            RPCSender.instance.CreateSimpleProjectile(id, startPos, endPos, speed);
        }
        Projectile projectile = Create(id, startPos, null, null, endGfx, endSfx, speed, null);
        projectile.simpleProjectile = true;
        projectile.simpleProjectileTargetPosition = endPos;
        projectile.startingDistance = Vector3.Distance(startPos, endPos);
        // Exactly 0 means use the default arc; any other value, including a negative one, is used
        // as given.
        if (height == 0)
        {
            projectile.height = 0.03f * Mathf.Pow(projectile.startingDistance, 1.9f);
        } else
        {
            projectile.height = height;
        }
        return projectile;
    }

    public Projectile CreateSimpleProjectile(int id, Vector3 startPos, Transform targetTransform, int endGfx, int endSfx, int speed)
    {
        return CreateSimpleProjectile(id, startPos, targetTransform, endGfx, endSfx, speed, 0);
    }
    public Projectile CreateSimpleProjectile(int id, Vector3 startPos, Transform targetTransform, int endGfx, int endSfx, int speed, float height)
    {
        if (!disableNetworkSync)
        {
            // Remote clients receive the transform's position at this moment only, so they fly to
            // a fixed point while this client follows the moving transform.
            RPCSender.instance.CreateSimpleProjectile(id, startPos, targetTransform.position, speed);
        }
        Projectile projectile = Create(id, startPos, null, null, endGfx, endSfx, speed, null);
        projectile.simpleProjectile = true;
        projectile.simpleProjectileTargetTransform = targetTransform;
        // Kept as a fallback: if the transform is destroyed mid-flight, Update keeps flying to the
        // last position it read.
        projectile.simpleProjectileTargetPosition = targetTransform.position;
        projectile.startingDistance = Vector3.Distance(startPos, targetTransform.position);
        if (height == 0)
        {
            projectile.height = 0.03f * Mathf.Pow(projectile.startingDistance, 1.9f);
        }
        else
        {
            projectile.height = height;
        }
        return projectile;
    }

    // This create methods netsyncs for both players, dont use for simple projectiles, use the other one above.
    public Projectile CreateProjectile(int id, Vector3 startPos, Unit targetUnit, DamageHandler.Damage damage, int endGfx, int endSfx, int speed, Unit owner)
    {
        // Only player-owned shots are broadcast, and owner and targetUnit are read without null
        // checks. An NPC target is sent as a simple projectile aimed one unit above it; any other
        // target must carry a NetworkPlayer whose actorId the remote side resolves in
        // CreateNetworkProjectile.
        if (owner.unitPlayer != null)
        {
            if (targetUnit.unitNpc != null)
            {
                RPCSender.instance.CreateSimpleProjectile(id, startPos, targetUnit.transform.position + new Vector3(0, 1, 0), speed);
            } else
            {
                Debug.Log($"Target unit {targetUnit.gameObject.name}, {targetUnit.GetComponent<NetworkPlayer>().actorId}");
                RPCSender.instance.CreateProjectile(id, startPos, targetUnit.GetComponent<NetworkPlayer>().actorId, speed);
            }
        }

        return Create(id, startPos, targetUnit, damage, endGfx, endSfx, speed, owner);
    }

    // Call methods above
    public Projectile Create(int id, Vector3 startPos, Unit targetUnit, DamageHandler.Damage damage, int endGfx, int endSfx, int speed, Unit owner)
    {
        // Registers the projectile locally with no network traffic; the other create methods call
        // this and then adjust the result.
        Projectile projectile = new Projectile();
        projectile.projectileId = id;
        projectile.targetUnit = targetUnit;
        projectile.speed = speed;
        projectile.damage = damage;
        // The resource path is the numeric id, e.g. id 58 loads Projectiles/58.
        projectile.spawnedObject = Instantiate(Resources.Load("Projectiles/" + id, typeof(GameObject)), startPos, Quaternion.identity) as GameObject;
        projectile.spawnedObject.name = $"Projectile {id}";
        projectile.spawnedObject.transform.position = startPos;
        if (targetUnit != null)
        {
            // Mirroring the target through the start point (2·start − target) points the forward
            // axis away from the target, the same facing Update keeps with LookAt(prevPos).
            projectile.spawnedObject.transform.LookAt(2 * projectile.spawnedObject.transform.position - targetUnit.transform.position);
        }
        projectile.owner = owner;
        projectile.endGfx = endGfx;
        projectile.endSfx = endSfx;
        projectile.position = startPos;
        projectile.startingPosition = startPos;
        // 1 leaves the curve unscaled; callers can change it after creation to flatten or raise
        // the arc.
        projectile.heightCurveMultiplier = 1;

        if (targetUnit != null)
        {
            // Measured to one unit above the target plus its height offset, the same point Update
            // aims at for unit targets.
            projectile.startingDistance = Vector3.Distance((projectile.targetUnit.transform.position + new Vector3(0, 1, 0)) + projectile.targetUnit.height, startPos);
        }
        // With no target, startingDistance is still 0 here, so height is 0 until the calling
        // method sets both.
        projectile.height = 0.03f * Mathf.Pow(projectile.startingDistance, 1.9f);

        projectiles.Add(projectile);
        return projectile;
    }

    private void Update()
    {
        // Removals are collected and applied after the loop so indices stay valid while iterating.
        List<Projectile> removeList = new List<Projectile>();
        for (int i = 0; i < projectiles.Count; i++)
        {
            Projectile p = projectiles[i];
            if (p != null)
            {
                // A unit projectile whose target is gone, or any projectile whose mesh is gone, is
                // dropped without ProjectileHit, so it deals no damage and plays no end effects.
                if (p.targetUnit != null || p.simpleProjectile)
                {
                    if (p.spawnedObject != null)
                    {
                        // Check delay
                        if (p.startDelay <= 0)
                        {
                            // Move
                            Vector3 pTarget = Vector3.zero;
                            if (p.simpleProjectile)
                            {
                                // With a transform, the target is refreshed each frame and written
                                // back into simpleProjectileTargetPosition.
                                if (p.simpleProjectileTargetTransform == null)
                                    pTarget = p.simpleProjectileTargetPosition;
                                else
                                    pTarget = p.simpleProjectileTargetPosition = p.simpleProjectileTargetTransform.position;
                            }
                            else
                                pTarget = p.targetUnit.transform.position + new Vector3(0, 1, 0) + p.targetUnit.height;
                            // MoveTowards never overshoots, so the remaining distance reaches
                            // exactly 0 at arrival.
                            p.position = Vector3.MoveTowards(p.position, pTarget, p.speed * Time.deltaTime);

                            // Calc height
                            float distRemaining = Vector3.Distance(p.position, pTarget);
                            float y = 0;
                            // Progress runs from 0 at launch to 1 at arrival: startingDistance 10
                            // with 4 left gives 0.6, and the curve value there times height and
                            // multiplier lifts the mesh. At zero distance the lift stays 0.
                            if (distRemaining > 0)
                            {
                                y = projectileYCurve.Evaluate((p.startingDistance - distRemaining) / p.startingDistance) * p.height * p.heightCurveMultiplier;
                            }

                            // Move mesh
                            p.spawnedObject.transform.position = new Vector3(p.position.x, p.position.y + y, p.position.z);

                            p.spawnedObject.transform.LookAt(p.prevPos);

                            // prev pos
                            p.prevPos = p.spawnedObject.transform.position;

                            // Check if reached target
                            if (distRemaining < 0.2f)
                            {
                                // Arrival within 0.2 units counts as a hit; ProjectileHit destroys
                                // the mesh itself, so only list removal remains here.
                                ProjectileHit(p, pTarget);
                                removeList.Add(p);
                            }

                            // Check distance just in case
                            if (distRemaining > 100)
                            {
                                // A projectile more than 100 units from its target is discarded
                                // silently, with no damage or effects.
                                removeList.Add(p);
                                Destroy(p.spawnedObject);
                            }
                        } else
                        {
                            // Remove delay
                            p.startDelay -= 1 * Time.deltaTime;
                        }

                    }
                    else
                    {
                        removeList.Add(p);
                        if (p.spawnedObject != null)
                        {
                            Destroy(p.spawnedObject);
                        }
                    }
                }
                else
                {
                    removeList.Add(p);
                    if (p.spawnedObject != null)
                    {
                        Destroy(p.spawnedObject);
                    }
                }
            }
        }
        if (removeList.Count > 0)
        {
            foreach (Projectile p in removeList)
            {
                projectiles.Remove(p);
            }
            removeList.Clear();
        }
    }

    /// <summary>
    /// Order matters: ground damage is armed first, deflection data is filled in before damage is
    /// dealt, the callback runs after damage, and the mesh is destroyed last because the end effect
    /// may read its position.
    /// </summary>
    private void ProjectileHit(Projectile p, Vector3 targetPos)
    {
        // Activate any ground damages?
        if (p.groundDamageToActivate != null)
        {
            // Zeroing the timer of the ground damage a caller linked beforehand ties it to the
            // moment of impact.
            p.groundDamageToActivate.timer = 0;
        }

        // Check for shield deflection
        if (p.damage != null && p.damageEffects != null)
        {
            if (p.damage.damageEffects.Count > 0)
            {
                foreach (DamageHandler.DamageEffect d in p.damage.damageEffects)
                {
                    if (d.effectType == DamageHandler.DamageEffectType.shieldDeflect)
                    {
                        // Vector3.zero counts as unset, so a shield deflect effect without a
                        // dealer position gets the launch point.
                        if (d.damageDealerPosition == Vector3.zero)
                            d.damageDealerPosition = p.startingPosition;
                    }
                }
            }
        }

        // Deal Damage
        if (p.damage != null && p.damage.damageFlags != null && p.damage.damageFlags.aoeDamage)
        {
            // Area damage is centred on the point on the straight path, not on the lifted mesh
            // position.
            DamageHandler.instance.AoeDamage(p.damage, p.position, p.damage.damageFlags.aoeDamageRadius);
        } else
        {
            // Due to some despawn we can check if the target is here but not inside the castle?
            if (p.targetUnit != null)
            {
                // Single-target damage needs a unit, so a simple projectile without area damage
                // deals nothing here.
                p.targetUnit.TakeDamage(p.damage);
            }
        }

        // Use any methods?
        if (p.methodToCallWhenReachedTarget != null)
            p.methodToCallWhenReachedTarget(p);

        // PlayFX
        if (p.endGfx != 0)
        {
            // The hit effect is turned toward the owner, or toward the projectile mesh when there
            // is no owner.
            if (p.owner != null)
            {
                GFXHandler.instance.PlayEffectLookAt(p.endGfx, targetPos, p.owner.transform.position);
            } else
            {
                GFXHandler.instance.PlayEffectLookAt(p.endGfx, targetPos, p.spawnedObject.transform.position);
            }
        }
        if (p.endSfx != 0)
        {
            AudioHandler.instance.PlaySound(p.endSfx, p.position);
        }

        // Remove mesh
        Destroy(p.spawnedObject);
    }
}
