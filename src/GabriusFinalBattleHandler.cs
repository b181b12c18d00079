/*
 * Runs the final boss fight. Once a second Tick1000 looks up the boss NPC by type id and sets or
 * clears the active flag, and every five seconds Tick5000 has a companion NPC call out while the
 * fight is active. Each frame Update runs the teleport attack through TPUpdate, sometimes starts
 * one of several flame attacks, and moves three lists of hazards forward: worms that leave flames,
 * flames on the ground, and moving flame auras. Hazards are marked destroyed inside their loop and
 * removed afterwards. Pillars found among the child objects cure poison when touched and absorb
 * moving flames that pass close to them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Assets.Scripts.Handlers;

public class GabriusFinalBattleHandler : MonoBehaviour
{
    /// <summary>
    /// Scans only direct children. Each one whose name contains "Pillar" goes into pillars, and
    /// those that also have an Interactable are subscribed to TouchPillar.
    /// </summary>
    private void Start()
    {
        foreach(Transform t in transform)
        {
            if(t.name.Contains("Pillar"))
            {
                pillars.Add(t.gameObject);

                if(t.GetComponent<Interactable>() != null)
                {
                    pillarInteractables.Add(t.GetComponent<Interactable>());
                }
            }
        }

        foreach(Interactable i in pillarInteractables)
        {
            i.OnInteract += TouchPillar;
        }

        // Both ticks begin after one second. Tick1000 is the only place that assigns boss, so
        // until it runs, Update sees a null boss and tears down any hazards.
        InvokeRepeating("Tick1000", 1f, 1f);
        InvokeRepeating("Tick5000", 1f, 5f);
    }

    /// <summary>
    /// Touching a pillar removes Poison, with an effect, a sound and a chat bubble. Without poison
    /// the touch only shows a chat bubble.
    /// </summary>
    void TouchPillar(Interactable i)
    {
        if(Player.instance.buffs.HasBuff(BuffHandler.Buff.Poison))
        {
            Player.instance.buffs.RemoveBuffs(BuffHandler.Buff.Poison);
            AudioHandler.instance.PlaySound(870, Player.instance.transform.position);
            GFXHandler.instance.PlayEffect(148, Player.instance.transform.position);
            UI_NPCChatBubbles.instance.AddChatBubble("The poison wears off.", i.transform, true);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing interesting happens.", i.transform, true);
        }
    }

    /// <summary>
    /// These lists belong to this handler. Entries are added by Update, TPUpdate and
    /// RandomFlameProjectileHit, and Update removes them once their destroyed flag is set.
    /// </summary>
    public List<MovingFlameAura> followingFlames = new List<MovingFlameAura>();
    public List<FlameOnGround> flamesOnGround = new List<FlameOnGround>();
    public List<FlameCreatorWorm> flameCreatorWorms = new List<FlameCreatorWorm>();

    /// <summary>
    /// An invisible transform that walks forward and drops ground flames as it goes. The field
    /// named gameObject holds a Transform. Its direction and spawn timers start at zero, so on its
    /// first live frame it picks a heading and drops a flame.
    /// </summary>
    [Serializable]
    public class FlameCreatorWorm
    {
        public Transform gameObject;
        public float changeDirectionTimer;
        public float deathTimer;
        public float spawnFlameTimer;
        public float speed;
        public bool destroyed;

        public FlameCreatorWorm(Vector3 _pos)
        {
            gameObject = new GameObject("FlameWorm").transform;
            gameObject.position = _pos;
            deathTimer = 60f;
            speed = 5f;
        }
    }

    /// <summary>
    /// A flame that stays in one place at pos and burns for up to 10 seconds unless the player
    /// steps on it first.
    /// </summary>
    [Serializable]
    public class FlameOnGround
    {
        public Vector3 pos;
        public GameObject gfx;
        public float deathTimer;
        public bool destroyed;

        public FlameOnGround(Vector3 _pos)
        {
            pos = _pos;
            gfx = GFXHandler.instance.PlayEffect(150, _pos, 999);
            deathTimer = 10f;
        }
    }

    /// <summary>
    /// A flame with two modes. The single-argument constructor makes a homing flame (following
    /// true, speed 2, 10 seconds). The two-argument one makes a straight-line flame (following
    /// false, speed 5, 5 seconds).
    /// </summary>
    [Serializable]
    public class MovingFlameAura
    {
        public Vector3 pos;
        public GameObject gfx;
        public bool destroyed;
        public bool following;
        public float speed;
        public float deathTimer;

        public MovingFlameAura(Vector3 _pos)
        {
            pos = _pos;
            gfx = GFXHandler.instance.PlayEffect(152, _pos, 999);
            deathTimer = 10f;
            following = true;
            speed = 2f;
        }

        /// <summary>
        /// LookAt takes a world point, so direction is the point the flame faces, which is the
        /// player position at every call site. Update then moves the flame along that facing.
        /// </summary>
        public MovingFlameAura(Vector3 _pos, Vector3 direction)
        {
            pos = _pos;
            gfx = GFXHandler.instance.PlayEffect(152, _pos, 999);
            gfx.transform.LookAt(direction);
            deathTimer = 5f;
            speed = 5f;
        }
    }

    public bool active;
    public NPC boss;
    public GameObject platform;

    /// <summary>
    /// triggerTpTimer adds up time the player stays within 4 units. tpTimer counts the teleport
    /// down from 4 seconds, and tpPhase records which of its steps have already run (0, 1, 2).
    /// </summary>
    public float triggerTpTimer;
    public float tpTimer;
    public int tpPhase;

    /// <summary>
    /// Does nothing during cinematics. The companion (type 845) is looked up on every call. It
    /// warns while the boss has FinalBossLadyBuff; otherwise it may taunt when the player is not
    /// poisoned and Utils.Random() is above 90.
    /// </summary>
    void Tick5000()
    {
        if(CinematicMaster3000.instance.CinematicActive())
        {
            return;
        }

        if(active)
        {
            NPC npc = NPCHandler.instance.GetNpcByTypeId(845);
            
            if(boss.buffs.HasBuff(BuffHandler.Buff.FinalBossLadyBuff))
            {
                UI_NPCChatBubbles.instance.AddChatBubble("He continues to heal! Use the dagger, Lord Aercrest!", npc.transform);
            }
            else if(!Player.instance.buffs.HasBuff(BuffHandler.Buff.Poison) && Utils.Random() > 90)
            {
                UI_NPCChatBubbles.instance.AddChatBubble(Utils.PickRandomStringFromList(new List<string>() { "...can he just die already!", "Hold fast, Lord Aercrest!", "I'll do my best to distract him!" }), npc.transform);
            }
        }
    }

    /// <summary>
    /// Refreshes the boss reference every second and subscribes NpcDeath on it, so a death clears
    /// active. If no boss is found, the fight deactivates.
    /// </summary>
    void Tick1000()
    {
        if (CinematicMaster3000.instance.CinematicActive())
        {
            return;
        }

        boss = NPCHandler.instance.GetNpcByTypeId(844);

        if (boss != null)
        {
            boss.OnNpcDeath += NpcDeath;

            if (!active)
            {
                Activate();
            }
        }
        else
        {
            Deactivate();
        }
    }

    void Activate()
    {
        active = true;
    }

    void Deactivate()
    {
        active = false;
    }

    /// <summary>
    /// Works in two stages. While tpTimer is zero it watches for the trigger. Once started, it
    /// counts tpTimer down through two timed steps.
    /// </summary>
    void TPUpdate()
    {
        if(boss != null)
        {
            if(tpTimer > 0)
            {
                tpTimer -= Time.deltaTime;

                // tpTimer starts at 4, so this step runs about 1.5 seconds in. The boss moves to
                // the grid node nearest a random point within 6 units of a spot 6 units ahead of
                // it. Animations are unlocked just long enough to play the arrival clip, then
                // locked again.
                if (tpTimer < 2.5f && tpPhase == 0)
                {
                    tpPhase = 1;

                    boss.transform.position = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(Utils.RandomPosition(boss.transform.position + boss.transform.forward * 6f, 6f));
                    boss.animations.disableAnimations = false;
                    boss.animations.PlayAnimation(636);
                    boss.animations.disableAnimations = true;
                    GFXHandler.instance.PlayEffect(85, boss.transform.position);
                }
                else if(tpTimer < 0.5f && tpPhase == 1)
                { 
                    tpPhase = 2;
                    boss.customBehaviour = false;
                    boss.immuneToDamage = false;
                    boss.animations.disableAnimations = false;

                    if(!boss.buffs.HasBuff(BuffHandler.Buff.FinalBossLordBuff))
                    {
                        boss.animations.PlayAnimation(814, 3f, true);

                        boss.LookAtPosition(Player.instance.transform.position);

                        followingFlames.Add(new MovingFlameAura(boss.transform.position - (boss.transform.forward * 4f), Player.instance.transform.position));
                        followingFlames.Add(new MovingFlameAura(boss.transform.position - (boss.transform.forward * 4f) + (boss.transform.right * 2f), Player.instance.transform.position));
                        followingFlames.Add(new MovingFlameAura(boss.transform.position - (boss.transform.forward * 4f) + (boss.transform.right * 4f), Player.instance.transform.position));

                        followingFlames.Add(new MovingFlameAura(boss.transform.position - (boss.transform.forward * 4f) - (boss.transform.right * 2f), Player.instance.transform.position));
                        followingFlames.Add(new MovingFlameAura(boss.transform.position - (boss.transform.forward * 4f) - (boss.transform.right * 4f), Player.instance.transform.position));
                    }

                    // Zeroing both timers returns to the trigger branch, so another teleport needs
                    // a fresh 5 seconds of closeness.
                    tpTimer = 0;
                    triggerTpTimer = 0;
                }
            }
            else
            {
                // The proximity time must be continuous: stepping out of 4 units, or the boss
                // gaining FinalBossLordBuff, resets it to zero.
                if(Vector3.Distance(boss.transform.position, Player.instance.transform.position) < 4f && !boss.buffs.HasBuff(BuffHandler.Buff.FinalBossLordBuff))
                {

                    triggerTpTimer += Time.deltaTime;

                    // Starting the teleport also needs the boss to be idle. It makes the boss
                    // immune, takes it off normal AI, cancels its attack and path, and freezes its
                    // animations after the vanish clip.
                    if(triggerTpTimer > 5f && boss.currentActionType == NPCAI.AIActionType.Idle)
                    {
                        tpTimer = 4f;
                        tpPhase = 0;
                        boss.immuneToDamage = true;
                        boss.customBehaviour = true;
                        boss.attacks.ForceResetAttack();
                        boss.pfinder.Stop();

                        boss.animations.PlayAnimation(635);
                        boss.animations.disableAnimations = true;
                        GFXHandler.instance.PlayEffect(4, boss.transform.position);
                        AudioHandler.instance.PlaySound(613, boss.transform.position);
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

    public List<GameObject> pillars = new List<GameObject>();
    public List<Interactable> pillarInteractables = new List<Interactable>();

    public float randomEffectsTimer;
    public bool platformWalkable;
    public float weaknessTimer;

    /// <summary>
    /// Runs when a scattered projectile lands. It always leaves a ground flame and, when
    /// Utils.Random() is above 50, also starts a worm at that spot.
    /// </summary>
    void RandomFlameProjectileHit(ProjectileHandler.Projectile p)
    {
        flamesOnGround.Add(new FlameOnGround(p.position));

        if(Utils.Random() > 50)
        {
            flameCreatorWorms.Add(new FlameCreatorWorm(p.position));
            AudioHandler.instance.PlaySound(872, p.position);
        }
    }

    void Update()
    {
        // TPUpdate runs before the hazard loops, so flames it creates move in this same frame.
        TPUpdate();

        randomEffectsTimer -= Time.deltaTime;

        if (randomEffectsTimer <= 0)
        {
            // The next roll is set 4 to 10 seconds away even when the conditions below fail, so a
            // missed chance waits for the full interval.
            randomEffectsTimer = Utils.Random(4, 10);

            // Random attacks only happen while the boss is in its "combat" cycle, targeting a
            // player unit, and without FinalBossLordBuff.
            if (boss != null && boss.currentAICycleType == "combat" && boss.attacks.attackTarget != null && boss.attacks.attackTarget.unitPlayer != null && !boss.buffs.HasBuff(BuffHandler.Buff.FinalBossLordBuff))
            {
                // Values 2 and 4 share one branch, so the straight flame owns two of the four
                // entries.
                int random = Utils.PickRandomIntFromList(new List<int> { 1, 2, 3, 4 });

                if(random == 1)
                {
                    // A homing flame appears within 3 units of a point 7 units behind the player.
                    followingFlames.Add(new MovingFlameAura(Utils.RandomPosition(Player.instance.transform.position - Player.instance.transform.forward * 7f, 3f)));
                }
                else if (random == 3)
                {
                    // Fires eight projectiles at grid-snapped random points within 15 units of the
                    // boss. Each landing calls RandomFlameProjectileHit.
                    for (int i = 0; i < 8; i++)
                    {
                        Vector3 endPos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(Utils.RandomPosition(boss.transform.position, 15f));

                        ProjectileHandler.Projectile p = ProjectileHandler.instance.CreateSimpleProjectile(34, boss.transform.position + new Vector3(0f, 1f, 0), endPos, 0, 791, 7);
                        p.methodToCallWhenReachedTarget = RandomFlameProjectileHit;
                    }
                }
                else if(random == 4 || random == 2)
                {
                    followingFlames.Add(new MovingFlameAura(Utils.RandomPosition(boss.transform.position - boss.transform.forward * 5f, 3f), Player.instance.transform.position));
                }
            }
        }

        // A worm is destroyed when the boss is gone, its timer runs out, or it strays more than 20
        // units from the boss. Otherwise it walks along its facing. At speed 5 with a flame every
        // 0.25 seconds, the dropped flames land about 1.25 units apart.
        foreach (FlameCreatorWorm f in flameCreatorWorms)
        {
            f.deathTimer -= Time.deltaTime;

            if (boss == null)
            {
                f.destroyed = true;
                Destroy(f.gameObject.gameObject);
            }
            else if (f.deathTimer <= 0)
            {
                f.destroyed = true;
                Destroy(f.gameObject.gameObject);
            }
            else if (Vector3.Distance(f.gameObject.position, boss.transform.position) > 20f)
            {
                f.destroyed = true;
                Destroy(f.gameObject.gameObject);
            }
            else
            {
                f.gameObject.position = Vector3.MoveTowards(f.gameObject.position, f.gameObject.position + f.gameObject.forward, f.speed * Time.deltaTime);

                f.changeDirectionTimer -= Time.deltaTime;
                f.deathTimer -= Time.deltaTime;

                f.spawnFlameTimer -= Time.deltaTime;

                if (f.spawnFlameTimer <= 0)
                {
                    f.spawnFlameTimer = 0.25f;

                    // Casts down from 2 units above the worm so the flame sits on walkable
                    // terrain.
                    Vector3 pos = RaycastsHandler.instance.RaycastWalkableTerrainDown(f.gameObject.position + new Vector3(0f, 2f, 0f));
                    flamesOnGround.Add(new FlameOnGround(pos));
                }

                if (f.changeDirectionTimer <= 0)
                {
                    f.changeDirectionTimer = Utils.Random(3, 5);

                    // Picks a new random yaw every 3 to 5 seconds.
                    f.gameObject.rotation = Quaternion.Euler(0f, Utils.Random(0, 360), 0f);
                }
            }
        }

        // Removal waits until after the loop, because changing a List inside its foreach throws
        // InvalidOperationException.
        flameCreatorWorms.RemoveAll(x => x.destroyed);

        // A ground flame bursts within 1.5 units of the player. It deals the boss's default magic
        // damage with accuracy raised to 1000, and otherwise expires after its timer.
        foreach (FlameOnGround f in flamesOnGround)
        {
            f.deathTimer -= Time.deltaTime;

            if (boss == null)
            {
                f.destroyed = true;
                Destroy(f.gfx);
            }
            else if (Vector3.Distance(f.pos, Player.instance.transform.position) < 1.5f)
            {
                f.destroyed = true;
                Destroy(f.gfx);

                GFXHandler.instance.PlayEffect(151, f.pos);
                AudioHandler.instance.PlaySound(871, f.pos);

                DamageHandler.Damage dmg = boss.attacks.DefaultMagicDamage();
                dmg.attackerAccuracy = 1000f;
                Player.instance.TakeDamage(dmg);
            }
            else if (f.deathTimer <= 0)
            {
                f.destroyed = true;
                Destroy(f.gfx);
            }
        }

        flamesOnGround.RemoveAll(x => x.destroyed);

        // Each flame moves first and is then checked. Homing flames chase the player's current
        // position. Straight flames step toward a point one unit ahead of their effect's facing.
        foreach (MovingFlameAura f in followingFlames)
        {
            f.deathTimer -= Time.deltaTime;

            if(f.following)
            {
                f.pos = Vector3.MoveTowards(f.pos, Player.instance.transform.position, f.speed * Time.deltaTime);
            }
            else
            {
                f.pos = Vector3.MoveTowards(f.pos, f.gfx.transform.position + f.gfx.transform.forward, f.speed * Time.deltaTime);
            }

            if (boss == null)
            {
                f.destroyed = true;
                Destroy(f.gfx);
            }
            else if (Vector3.Distance(f.pos, Player.instance.transform.position) < 1.5f)
            {
                f.destroyed = true;
                Destroy(f.gfx);

                GFXHandler.instance.PlayEffect(151, f.pos);
                AudioHandler.instance.PlaySound(871, f.pos);

                // The hit replaces the default amount with 50 to 60 true damage.
                DamageHandler.Damage dmg = boss.attacks.DefaultMagicDamage();
                dmg.damage = Utils.Random(50, 60);
                dmg.damageType = DamageHandler.DamageType.trueDamage;
                Player.instance.TakeDamage(dmg);
            }
            else if (f.deathTimer < 0)
            {
                f.destroyed = true;
                Destroy(f.gfx);

                GFXHandler.instance.PlayEffect(151, f.pos);
                AudioHandler.instance.PlaySound(871, f.pos);
            }
            else
            {
                // A surviving flame that comes within 2 units of any pillar is absorbed without
                // damage.
                foreach(GameObject p in pillars)
                {
                    if(Vector3.Distance(f.pos, p.transform.position) < 2f)
                    {
                        f.destroyed = true;
                        Destroy(f.gfx);

                        GFXHandler.instance.PlayEffect(151, f.pos);
                        AudioHandler.instance.PlaySound(871, f.pos);
                    }
                }
            }

            // Moves the visible effect to match the flame's logical position.
            if (f.gfx != null)
            {
                f.gfx.transform.position = f.pos;
            }
        }

        followingFlames.RemoveAll(x => x.destroyed);

        // Every 20 to 40 seconds, if the boss's current health divided by its health stat is below
        // 0.8, it gains FinalBossLadyBuff.
        druidHealTimer -= Time.deltaTime;

        if(druidHealTimer <= 0 && boss != null)
        {
            druidHealTimer = Utils.Random(20, 40);

            if(boss.currentHealth / boss.stats.GetStatValue(StatsHandler.StatType.health) < 0.8f)
            {
                boss.buffs.AddBuff(BuffHandler.Buff.FinalBossLadyBuff, 30, 10f);
            }
        }
    }

    /// <summary>
    /// Starts at zero, so the first health check runs on the first frame a boss is present.
    /// </summary>
    float druidHealTimer;

}
