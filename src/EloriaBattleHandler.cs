/*
 * Runs a boss fight arena: a one-second tick swaps collider sets and the platform layer according
 * to the player's height, then looks up the boss NPC by type id and hooks its death event. The
 * teleport sequence in TPUpdate is a small state machine: triggerTpTimer counts time spent near
 * the idle boss, tpTimer then counts down, and tpPhase ensures each step fires exactly once. The
 * nested flame and worm classes spawn their effect or object when constructed, and the lists below
 * hold those instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EloriaBattleHandler : MonoBehaviour
{
    /// <summary>
    /// Each entry carries its own destroyed flag and deathTimer; TPUpdate adds the aimed auras here
    /// and RandomFlameProjectileHit fills the other two lists.
    /// </summary>
    public List<MovingFlameAura> followingFlames = new List<MovingFlameAura>();
    public List<FlameOnGround> flamesOnGround = new List<FlameOnGround>();
    public List<FlameCreatorWorm> flameCreatorWorms = new List<FlameCreatorWorm>();

    public bool active;

    public NPC boss;

    public List<GameObject> pillars = new List<GameObject>();

    public GameObject colliders;
    public GameObject groundcolliders;

    public GameObject platform;

    /// <summary>
    /// Seconds the player has stayed within 4 units of the boss; it resets to 0 as soon as the
    /// player steps away.
    /// </summary>
    public float triggerTpTimer;
    /// <summary>
    /// Counts down from 4 once a teleport starts; while it is above 0, the trigger branch in
    /// TPUpdate is skipped.
    /// </summary>
    public float tpTimer;

    /// <summary>
    /// Goes 0 → 1 → 2 during one teleport, so the move step and the attack step each run once even
    /// though TPUpdate checks every frame.
    /// </summary>
    public int tpPhase = 0;

    public float randomEffectsTimer;

    [Serializable]
    public class FlameCreatorWorm
    {
        public Transform gameObject;
        public float changeDirectionTimer;
        public float deathTimer;
        public float spawnFlameTimer;
        public float speed;

        public bool destroyed;

        /// <summary>
        /// Creates an empty GameObject at the spawn point with a 60 second death timer and speed 5.
        /// </summary>
        public FlameCreatorWorm(Vector3 _pos)
        {
            gameObject = new GameObject("FlameWorm").transform;
            gameObject.position = _pos;
            deathTimer = 60f;
            speed = 5;
        }
    }

    [Serializable]
    public class FlameOnGround
    {
        public Vector3 pos;
        public GameObject gfx;
        public float deathTimer;

        public bool destroyed;

        /// <summary>
        /// Keeps the GameObject returned by PlayEffect so it can be reached later; the death timer
        /// starts at 10 seconds.
        /// </summary>
        public FlameOnGround(Vector3 _pos)
        {
            pos = _pos;
            gfx = GFXHandler.instance.PlayEffect(143, _pos, 999);
            deathTimer = 10f;
        }
    }

    [Serializable]
    public class MovingFlameAura
    {
        public Vector3 pos;
        public GameObject gfx;
        public bool destroyed;
        public bool following;
        public float speed;
        public float deathTimer;

        /// <summary>
        /// This constructor makes a following aura with speed 2 and a 10 second life.
        /// </summary>
        public MovingFlameAura(Vector3 _pos)
        {
            pos = _pos;
            gfx = GFXHandler.instance.PlayEffect(139, _pos, 999);
            deathTimer = 10f;
            following = true;
            speed = 2;
        }

        /// <summary>
        /// The direction argument goes to Transform.LookAt, which takes a world position; callers
        /// pass the player's position. following stays false, and the aura is faster (5) and
        /// shorter-lived (5 s) than the following kind.
        /// </summary>
        public MovingFlameAura(Vector3 _pos, Vector3 direction)
        {
            pos = _pos;
            gfx = GFXHandler.instance.PlayEffect(139, _pos, 999);
            gfx.transform.LookAt(direction);
            deathTimer = 5f;
            speed = 5f;
        }
    }

    /// <summary>
    /// This starting state matches platformWalkable being false: ground colliders on, platform
    /// colliders off. The first tick runs after 1 second, then one runs every second.
    /// </summary>
    private void Start()
    {
        colliders.SetActive(false);
        groundcolliders.SetActive(true);
        InvokeRepeating("Tick1000", 1, 1);
    }

    private void Tick1000()
    {
        // The swap runs only on a change in platformWalkable, so the costly ForceUpdateMap is
        // called once per crossing of y = 50 and not every second.
        if (Utils.PlayerPosition().y > 50)
        {
            if (platformWalkable == false)
            {
                platformWalkable = true;

                platform.layer = 8;

                colliders.SetActive(true);
                groundcolliders.SetActive(false);

                // The grid map is rebuilt after the collider and layer swap so it reflects the new
                // set.
                FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            }
        }
        else
        {
            if (platformWalkable == true)
            {
                platformWalkable = false;
                colliders.SetActive(false);
                groundcolliders.SetActive(true);

                platform.layer = 0;

                FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            }
        }

        // During a cinematic only the boss lookup is skipped; the platform switching above still
        // runs.
        if (CinematicMaster3000.instance.CinematicActive()) return;

        // boss is reassigned on every tick and becomes null when no NPC of this type exists, which
        // leads to Deactivate.
        boss = NPCHandler.instance.GetNpcByTypeId(748);

        if (boss != null)
        {
            boss.OnNpcDeath += NpcDeath;

            if (active == false)
            {
                Activate();
            }
        }
        else
        {
            Deactivate();
        }
    }

    public bool platformWalkable;

    private void Activate()
    {
    }

    private void Deactivate()
    {
    }

    /// <summary>
    /// Worked trace: the player stays within 4 units, and after more than 5 s with the boss Idle,
    /// tpTimer is set to 4. About 1.5 s later tpTimer drops below 2.5, and phase 1 moves the boss.
    /// About 2 s after that tpTimer drops below 0.5, and phase 2 releases the boss and fires the
    /// auras. Both timers then reset to 0.
    /// </summary>
    private void TPUpdate()
    {
        if (boss != null)
        {
            if (tpTimer > 0)
            {
                tpTimer = tpTimer - Time.deltaTime;

                if (tpTimer < 2.5f && tpPhase == 0)
                {
                    tpPhase = 1;
                    // The target is a random point within 6 units of a spot 6 units ahead of the
                    // boss. It is snapped to the nearest grid node so the boss lands on a position
                    // the grid knows.
                    boss.transform.position = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(Utils.RandomPosition(boss.transform.position + boss.transform.forward * 6, 6));
                    // disableAnimations is lifted only around this PlayAnimation call and then set
                    // again; phase 2 is where it is finally cleared.
                    boss.animations.disableAnimations = false;
                    boss.animations.PlayAnimation(636);
                    boss.animations.disableAnimations = true;
                    GFXHandler.instance.PlayEffect(85, boss.transform.position);
                }
                else
                {
                    if (tpTimer < 0.5f && tpPhase == 1)
                    {
                        tpPhase = 2;
                        boss.customBehaviour = false;
                        boss.immuneToDamage = false;
                        boss.animations.disableAnimations = false;
                        boss.animations.PlayAnimation(814, 3, true);
                        boss.LookAtPosition(Player.instance.transform.position);

                        // Five auras spawn in a row 4 units behind the boss, offset sideways by
                        // -4, -2, 0, 2 and 4 units, all aimed at the player's position.
                        followingFlames.Add(new MovingFlameAura(boss.transform.position - boss.transform.forward * 4, Player.instance.transform.position));
                        followingFlames.Add(new MovingFlameAura(boss.transform.position - boss.transform.forward * 4 + boss.transform.right * 2, Player.instance.transform.position));
                        followingFlames.Add(new MovingFlameAura(boss.transform.position - boss.transform.forward * 4 + boss.transform.right * 4, Player.instance.transform.position));
                        followingFlames.Add(new MovingFlameAura(boss.transform.position - boss.transform.forward * 4 - boss.transform.right * 2, Player.instance.transform.position));
                        followingFlames.Add(new MovingFlameAura(boss.transform.position - boss.transform.forward * 4 - boss.transform.right * 4, Player.instance.transform.position));

                        // Zeroing both timers hands control back to the trigger branch, so the
                        // player must again stay close for more than 5 s before another teleport.
                        tpTimer = 0;
                        triggerTpTimer = 0;
                    }
                }
            }
            else
            {
                //Trigger TP
                if (Vector3.Distance(boss.transform.position, Player.instance.transform.position) < 4)
                {
                    triggerTpTimer = triggerTpTimer + Time.deltaTime;

                    // If the boss is busy after 5 s, the timer keeps growing, and the teleport
                    // fires on the first frame the boss is Idle again.
                    if (triggerTpTimer > 5 && boss.currentActionType == NPCAI.AIActionType.Idle)
                    {
                        tpTimer = 4f;
                        tpPhase = 0;
                        // The boss is made immune, switched to custom behaviour, and has its
                        // attack and pathing halted for the length of the sequence; phase 2
                        // restores the first two.
                        boss.immuneToDamage = true;
                        boss.customBehaviour = true;
                        boss.attacks.ForceResetAttack();
                        boss.pfinder.Stop();
                        boss.animations.PlayAnimation(635);
                        boss.animations.disableAnimations = true;
                        GFXHandler.instance.PlayEffect(4, boss.transform.position);
                    }
                }
                else
                {
                    triggerTpTimer = 0;
                }
            }
        }
    }

    void NpcDeath(NPC n)
    {
        Deactivate();
    }

    private void RandomFlameProjectileHit(ProjectileHandler.Projectile p)
    {
        // A ground flame always appears at the projectile's position; a worm is added at the same
        // spot only when Utils.Random() returns more than 50.
        flamesOnGround.Add(new FlameOnGround(p.position));

        //Flame creator worms spawning
        if (Utils.Random() > 50) flameCreatorWorms.Add(new FlameCreatorWorm(p.position));
    }

    private void Update()
    {
    }
}
