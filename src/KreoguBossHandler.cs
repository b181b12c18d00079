/*
 * Runs a boss encounter whenever an NPC of type 1538 exists, checking once per second. Tick1000
 * switches the handler on or off, and once per activation it runs a phase change when the boss
 * drops under half health: the boss turns immune and plays a scripted sequence, then heals and
 * resumes a few ticks later. Update separately queues delayed ground explosions around the boss
 * while no cinematic plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static DamageHandler;

public class KreoguBossHandler : MonoBehaviour
{

    public bool active;
    public NPC boss;
    public Transform[] addSpawnLocations;

    /// <summary>
    /// A queued blast that deals damage once its timer drops below 2 and plays its finishing effect
    /// when the timer reaches zero.
    /// </summary>
    public class Explosion
    {
        public bool active;
        public float timer;
        public Vector3 pos;
        internal bool addedDamage;
    }

    public bool spawnedAdds;
    public float changePhaseTimer;
    public List<NPC> spawnedNpcs = new List<NPC>();

    public List<Explosion> explosions = new List<Explosion>();

    void Start()
    {
        InvokeRepeating("Tick1000", 1, 1); //We check if we should activate/deactivate every second
    }

    float spawnTimer;
    public float explosionTimer;

    /// <summary>
    /// The boss is fetched again every tick, so if it disappears Deactivate runs on each tick until
    /// one exists again.
    /// </summary>
    void Tick1000()
    {
        boss = NPCHandler.instance.GetNpcByTypeId(1538);
        if (boss != null)
        {
            if (!active)
            {
                Activate();
            }
        }
        else
        {
            Deactivate();
        }

        if (active)
        {


            // spawnedAdds makes the phase change fire only once per activation; Activate clears
            // it.
            if (!spawnedAdds && Utils.GetHealthPercent(boss) < 0.5f)
            {
                spawnedAdds = true;
                boss.immuneToDamage = true;
                boss.customBehaviour = true;
                GFXHandler.instance.PlayEffect(117, boss.transform.position);
                AudioHandler.instance.PlaySound(1031, boss.transform.position);
                // Counts whole ticks and is decremented on this same tick, so the sequence ends
                // three ticks after the trigger.
                changePhaseTimer = 4;
                UI_NPCChatBubbles.instance.AddChatBubble("You think after all this time I would allow you to defeat me?!", boss.transform);
                NPCAI.instance.ChangeNpcAiBehavior(boss, 69);
                boss.animations.PlayAnimation(1024);
                boss.animations.disableAnimations = true;
            }
            if (changePhaseTimer > 0)
            {
                changePhaseTimer--;
                // From 4 the counter goes 3, 2, 1, 0, so this block and the next both run on the
                // tick it hits 0: animation 491 is forced through the animation lock, then the
                // boss heals and drops its immunity and custom behaviour.
                if (changePhaseTimer < 1)
                {
     
                    boss.animations.disableAnimations = false;
                    boss.animations.PlayAnimation(491);
                    boss.animations.disableAnimations = true;
                }
                if (changePhaseTimer <= 0)
                {
                    AudioHandler.instance.PlaySound(683, boss.transform.position);
                    boss.AddHealth(50);
                    GFXHandler.instance.PlayEffect(61, boss.transform.position);
                    AudioHandler.instance.PlaySound(52, boss.transform.position);
                    boss.animations.disableAnimations = false;
                    boss.immuneToDamage = false;
                    boss.customBehaviour = false;
                }
            }
        }
    }

    /// <summary>
    /// Resets the phase flag and spawn timer and removes leftover tracked NPCs without effects.
    /// </summary>
    void Activate()
    {
        active = true;
        spawnTimer = 0;
        spawnedAdds = false;
        foreach (NPC n in spawnedNpcs)
        {
            if (n != null)
                NPCHandler.instance.RemoveNpc(n.uniqueId);
        }
        spawnedNpcs.Clear();
    }

    void Deactivate()
    {

        active = false;
        foreach(NPC n in spawnedNpcs)
        {
            if(n != null)
            {
                GFXHandler.instance.PlayEffect(41, n.transform.position);
                NPCHandler.instance.RemoveNpc(n.uniqueId);
            }
        }
        // Also removes every NPC of type 9068, the kind CreateExplosion spawns, with an effect at
        // each.
        foreach (NPC n in NPCHandler.instance.GetNpcsByTypeId(9068))
        {
            if (n != null)
            {
                GFXHandler.instance.PlayEffect(41, n.transform.position);
                NPCHandler.instance.RemoveNpc(n.uniqueId);
            }
        }
        spawnedNpcs.Clear();
    }

    /// <summary>
    /// Picks a point within 10 units of the boss, snaps it to the nearest grid node and queues a
    /// four-second explosion there; does nothing without a boss.
    /// </summary>
    public void CreateExplosion()
    {
        if(boss != null)
        {
            Vector3 pos = Utils.RandomPosition(boss.transform.position, 10);
            pos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(pos);
            AudioHandler.instance.PlaySound(906, pos);
            GFXHandler.instance.PlayEffect(259, pos);
            explosions.Add(new Explosion { timer = 4, active = true, pos = pos });
            // When Utils.Random() exceeds 90, also spawns a type-9068 NPC on the path map near the
            // player.
            if (Utils.Random() > 90)
            {
                NPCHandler.instance.SpawnNpc(9068, Utils.RandomPositionOnPathMap(Utils.PlayerPosition(), 10));
            }

        }

    }

    void Update()
    {
        if (!CinematicMaster3000.instance.CinematicActive())
        {
            explosionTimer -= Time.deltaTime;
            if(explosionTimer <= 0)
            {
                CreateExplosion();
                explosionTimer = Utils.Random(1, 4);
            }
            foreach (Explosion e in explosions)
            {
                if (e.active)
                {
                    e.timer -= Time.deltaTime;
                    // Damage lands once per explosion, about two seconds after creation.
                    if(e.timer < 2 && !e.addedDamage)
                    {
                        e.addedDamage = true;
                        // Deals 20 to 40 true damage at the explosion, excluding the boss's own
                        // type 1538.
                        DamageHandler.instance.AddGroundDamage(new DamageHandler.Damage {
                            damage = Utils.Random(20, 40),
                            damageType = DamageType.trueDamage,
                            damageFlags = new DamageHandler.DamageFlags
                            {
                                npcsToIgnoreInAoe = new List<int> { 1538},
                            }
                        },2.5f,
                        e.pos,
                        2f,0,0
                        );
                    }
                    if (e.timer <= 0)
                    {
                        e.active = false;
                        AudioHandler.instance.PlaySound(866, e.pos);
                        GFXHandler.instance.PlayEffect(260, e.pos);
                    }
                }
            }
        }
    }


}
