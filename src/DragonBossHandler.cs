/*
 * Runs a boss encounter as a state machine that loops through Grounded, Takeoff, Flying,
 * FlyingShoot and Landing, with a Healing detour. An outside call to EnterFakeDeath starts a
 * second phase of FakeDeath followed by Empowered. A 0.25 s poll in TickActive decides each time
 * whether the fight is active, meaning the player is inside the trigger box and a living boss NPC
 * exists, and it resets all fight state when that stops being true. Update runs the per-frame
 * logic of the current state and, once stateTimer runs out, picks the next looping state.
 * EnterState applies that state's collider, AI behaviour, animations, buffs and immunity. In the
 * Empowered phase the boss leaps or rushes at its target, and rushing into a spawned stone pillar
 * stuns it.
 */
using FenreTo;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Expects a child named "2ndPhaseParticles" and a child TriggerBox, and looks up the boss NPC at
/// runtime rather than needing it assigned.
/// </summary>
public class DragonBossHandler : MonoBehaviour
{
    /// <summary>
    /// Update only moves between Grounded, Takeoff, Flying, FlyingShoot and Landing, and into
    /// Healing. FakeDeath is reached only through EnterFakeDeath, and Empowered is reached only
    /// from FakeDeath. Nothing in Update leaves Empowered.
    /// </summary>
    public enum DragonState
    {
        Grounded,
        Healing,
        Takeoff,
        Flying,
        FlyingShoot,
        Landing,
        FakeDeath,
        Empowered
    }

    /// <summary>
    /// Set in Awake, so the last handler to wake becomes the shared instance.
    /// </summary>
    public static DragonBossHandler instance;

    [Header("References")]
    public TriggerBox tb;
    public NPC boss;
    public BossMusicHandler bossMusicHandler;

    [Header("Activation")]
    public bool active;
    /// <summary>
    /// Start overwrites any inspector value with the "2ndPhaseParticles" child and hides it until
    /// the revive stage of fake death.
    /// </summary>
    public GameObject secondPhaseGfx;

    [Header("State")]
    public DragonState currentState = DragonState.Grounded;

    [Header("Fake Death")]
    public Transform fakeDeathMoveSpot;
    public float fakeDeathMoveSpeed = 2f;
    public float fakeDeathTurnSpeed = 5f;

    [Header("Empowered Phase")]
    public List<Transform> stoneSpawnPoints = new List<Transform>();
    public GameObject stonePrefab;
    public float empoweredAbilityInterval = 4f;
    /// <summary>
    /// Counts down to the next Empowered ability. It is reset to 2 on entering Empowered and at the
    /// end of a stun, to 4 after a rush hits the target, and otherwise to empoweredAbilityInterval
    /// or 1.5 s.
    /// </summary>
    public float empoweredAbilityTimer;
    public float stunDuration = 4f;
    public float stunTimer;
    public bool stunned;
    /// <summary>
    /// The two bounds may be entered in either order, because CreateEmpoweredHitDamage sorts them
    /// before rolling.
    /// </summary>
    public int empoweredHitDamageMin = 500;
    public int empoweredHitDamageMax = 600;
    public float megaStompDamageRadius = 3f;
    public bool isJumping;
    /// <summary>
    /// Both ends are snapped to grid nodes in StartMegaStomp and lerped between over a fixed 1.8 s.
    /// </summary>
    private Vector3 jumpStart;
    private Vector3 jumpEnd;
    public float jumpTimer;
    public bool isRushing;
    /// <summary>
    /// A horizontal unit vector between grid nodes, fixed for the whole rush.
    /// </summary>
    private Vector3 rushDir;
    public float rushTimer;
    public float rushDuration = 2f;
    public float rushSpeed = 7f;
    /// <summary>
    /// Fake death runs 4 s of death animation and then 3 s of revive, both set in
    /// EnterState(FakeDeath) and counted down in UpdateFakeDeath.
    /// </summary>
    public float fakeDeathAnimTimer;
    public float fakeReviveAnimTimer;
    public bool fakeDeathReviving;

    [Header("Timing")]
    public const float groundedDuration = 20f;
    public const float flyingDuration = 7f;
    public float flyingShootDuration = 6f;
    public float transitionDuration = 2f;
    /// <summary>
    /// The countdown for the looping states only. Healing and FakeDeath set huge values because
    /// Update returns before the countdown in those states, and they end through healer deaths or
    /// the fake-death walk.
    /// </summary>
    public float stateTimer;
    public float shootTimer;
    [Header("Flying Shoot")]
    public float flyingShootInterval = 0.5f;
    [Header("Healing")]
    public Transform[] healerSpawnLocations;
    public float healerHealIntervalMin = 1f;
    public float healerHealIntervalMax = 2f;
    public bool firstHealingPhaseDone;

    private const int GROUNDED_WALK_ANIM_ID = 1156;
    private const int GROUNDED_ANIM_ID = 1157;
    private const int TAKEOFF_ANIM_ID = 1158;
    private const int LANDING_ANIM_ID = 1159;
    private const int FLYING_ANIM_ID = 1160;

    private const int flying_death = 1167;
    private const int grounded_death = 1168;

    private const int megastomp_anim = 1178;
    private const int rush_anim = 1175;
    private const int HEALING_ANIM_ID = 1180;

    /// <summary>
    /// Healers from the current Healing phase. Dead or null entries stay in the list until every
    /// healer is gone or the fight resets.
    /// </summary>
    private readonly List<NPC> spawnedHealers = new List<NPC>();
    /// <summary>
    /// Seconds left before each healer's next heal, keyed by NPC uniqueId and stored back every
    /// frame.
    /// </summary>
    private readonly Dictionary<int, float> healerNextHealTime = new Dictionary<int, float>();

    private const int GROUNDED_AI_BEHAVIOR_ID = 70;
    private const int FLYING_AI_BEHAVIOR_ID = 71;
    private const int HEALER_NPC_TYPE_ID = 9201;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        secondPhaseGfx = transform.Find("2ndPhaseParticles").gameObject;
        secondPhaseGfx.SetActive(false);

        tb = GetComponentInChildren<TriggerBox>();
        FindBossMusicHandler();

        // Polls activity by method name every 0.25 s, so a player leaving the trigger is noticed
        // within a quarter second.
        InvokeRepeating("TickActive", 0, 0.25f);
        // EnterState returns early unless active is already true and boss is set, so on a normal
        // start this call changes nothing and the boss stays in the field's default Grounded
        // state.
        EnterState(DragonState.Grounded);
    }

    /// <summary>
    /// Public entry to the second phase. It sets the health stat to 1000, fills the boss to it, and
    /// raises the "Q125DragonFakeDeath" flag, which UpdateFakeDeath clears when the revive ends. If
    /// the fight is inactive, EnterState ignores the switch but the health and flag changes still
    /// apply.
    /// </summary>
    public void EnterFakeDeath()
    {
        AudioHandler.instance.PlaySound(1118, boss.transform.position);

        boss.stats.SetStat(StatsHandler.StatType.health, 1000);
        boss.SetHealth(boss.stats.GetStatValue(StatsHandler.StatType.health));
        Variables.instance.SetVarInt("Q125DragonFakeDeath", 1);

        EnterState(DragonState.FakeDeath);
    }

    private List<GameObject> activeStones = new List<GameObject>();

    /// <summary>
    /// Recomputes active from scratch on each poll, so it only stays true while the trigger
    /// contains the player's point and the boss is alive.
    /// </summary>
    private void TickActive()
    {
        bool wasActive = active;
        if (tb != null && JalvetraRuntimeUtils.ColliderContainsPoint(tb.transform))
        {
            active = true;
        }
        else
        {
            active = false;
        }

        if (boss == null)
        {
            // The boss is found by type id 9200, the same id NpcDeath checks. The death handler is
            // subscribed only at the moment a non-null, living boss reference is first picked up.
            boss = NPCHandler.instance.GetNpcByTypeId(9200);
            if (boss == null || boss.dead)
            {
                active = false;
            }
            else
            {
                boss.OnNpcDeath += NpcDeath;
            }
        }
        else
        {
            if (boss.dead)
            {
                active = false;
            }
        }


        // Runs only on the falling edge from active to inactive, so the teardown happens once per
        // exit rather than on every poll.
        if (wasActive && !active)
        {
            foreach (NPC healer in spawnedHealers)
            {
                if (healer != null)
                {
                    NPCHandler.instance.RemoveNpc(healer.uniqueId);
                }
            }

            // Resets every piece of fight state so the next entry starts fresh, including making
            // the first healing phase mandatory again.
            stateTimer = 0f;
            spawnedHealers.Clear();
            healerNextHealTime.Clear();
            ClearStones();
            firstHealingPhaseDone = false;

            activeStones.Clear();
            secondPhaseGfx.SetActive(false);
            FindBossMusicHandler();
            if (bossMusicHandler != null)
            {
                bossMusicHandler.SetCombat1Requested(false);
            }
            isJumping = false;
            jumpTimer = 0f;
            rushTimer = 0f;
            isRushing = false;

            if (currentState == DragonState.Empowered && boss != null)
            {
                AudioHandler.instance.PlaySound(1126, boss.transform.position);
            }

            // Assigned directly because EnterState would return early now that active is false.
            currentState = DragonState.Grounded;

            // Only a living boss is removed, so leaving after a kill keeps the dead boss.
            if (boss != null && !boss.dead)
            {
                NPCHandler.instance.RemoveNpc(boss.uniqueId);
            }

        }
    }

    /// <summary>
    /// Handles the boss death event and ignores any other NPC type. When quest 125 is at phase 999,
    /// it adds 5 dragonfire charges capped at 10. For example, 7 charges become min(12, 10) = 10.
    /// At 10 or more nothing changes and no message is shown.
    /// </summary>
    private void NpcDeath(NPC n)
    {
        if (n.npcTypeId == 9200)
        {
            FindBossMusicHandler();
            if (bossMusicHandler != null)
            {
                bossMusicHandler.PlayIntroAfterBossDeath();
            }

            if (QuestHandler.instance.getQuestPhase(125) == 999)
            {
                int currentCharges = Variables.instance.GetVarIntValue("DragonfireCharges");
                if (currentCharges < 10)
                {
                    int newCharges = Mathf.Min(currentCharges + 5, 10);
                    Variables.instance.SetVarInt("DragonfireCharges", newCharges);
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName("<color=green>Your shield absorbs a surge of dragonfire!</color>", Player.instance.transform);
                    UI_Chatbox.instance.AddChatMessage("<color=green>Your shield absorbs a surge of dragonfire! The shield now has " + newCharges + " charges.</color>", UI_Chatbox.MessageType.gameplay);
                }
            }
        }
    }

    /// <summary>
    /// Has the same gates as EnterState. Healing, FakeDeath and Empowered each return before the
    /// state countdown. FlyingShoot falls through, so its shooting and its timer both run in the
    /// same frame.
    /// </summary>
    void Update()
    {
        if (!active)
        {
            return;
        }

        if (boss == null)
        {
            return;
        }
        if (boss.dead)
        {
            return;
        }

        UpdateBossMusic();

        if (currentState == DragonState.Healing)
        {
            // Refreshed every frame so the player stays flagged as in combat for the whole phase.
            Player.instance.inCombatTimer = 10f;

            int livingCount = 0;
            for (int i = spawnedHealers.Count - 1; i >= 0; i--)
            {
                NPC healer = spawnedHealers[i];
                if (healer == null || healer.dead)
                {
                    continue;
                }

                livingCount++;

                float nextHealTime;
                // A healer with no stored time gets 0, so it heals on this frame.
                if (!healerNextHealTime.TryGetValue(healer.uniqueId, out nextHealTime))
                {
                    nextHealTime = 0f;
                }

                nextHealTime -= Time.deltaTime;
                if (nextHealTime <= 0f)
                {
                    // Each heal rolls a new 1 to 2 s wait and sends a projectile whose damage
                    // carries the heal flag. UnityEngine's integer Random.Range excludes its upper
                    // bound, so the amount is 10 to 24.
                    nextHealTime = UnityEngine.Random.Range(healerHealIntervalMin, healerHealIntervalMax);

                    Unit bossUnit = boss;
                    if (bossUnit != null)
                    {
                        DamageHandler.Damage dmg = new DamageHandler.Damage();
                        dmg.damage = UnityEngine.Random.Range(10, 25);
                        dmg.damageType = DamageHandler.DamageType.magic;
                        dmg.attackerUnit = healer;
                        dmg.attackerAccuracy = 999;
                        dmg.damageFlags = new DamageHandler.DamageFlags();
                        dmg.damageFlags.heal = true;

                        ProjectileHandler.instance.CreateProjectile(69, healer.GetMainHandPosition(), bossUnit, dmg, 61, 372, 6, healer);
                    }
                }

                healerNextHealTime[healer.uniqueId] = nextHealTime;
            }

            // The phase also ends at once if no healer spawned at all.
            if (livingCount <= 0)
            {
                spawnedHealers.Clear();
                healerNextHealTime.Clear();

                // Clean up
                boss.buffs.RemoveBuff(99);

                // Return to the air phase after the healers death or expire
                EnterState(DragonState.Takeoff);
            }
            return;
        }

        if (currentState == DragonState.FakeDeath)
        {
            Player.instance.inCombatTimer = 10f;
            UpdateFakeDeath();
            return;
        }

        if (currentState == DragonState.Empowered)
        {
            Player.instance.inCombatTimer = 10f;
            UpdateEmpowered();
            return;
        }

        // Special case fluid state
        if (currentState == DragonState.FlyingShoot)
        {
            Player.instance.inCombatTimer = 10f;
            // shootTimer is zeroed on entry, so the first volley fires on the first frame and then
            // every flyingShootInterval, 0.5 s by default.
            shootTimer -= Time.deltaTime;
            if (shootTimer <= 0f)
            {
                shootTimer = flyingShootInterval;
                Unit target = boss.attacks.attackTarget;
                if (target != null)
                {
                    // Aims within 2 units of the target and rolls 350 to 449 damage. The ground
                    // damage zone is linked to the projectile through groundDamageToActivate,
                    // which ties the hit to the projectile's landing spot rather than the boss.
                    Vector3 targetPos = Utils.RandomPosition(target.transform.position, 2);

                    int damage = UnityEngine.Random.Range(350, 450);

                    DamageHandler.Damage dmg = new DamageHandler.Damage();
                    dmg.damage = damage;
                    dmg.damageType = DamageHandler.DamageType.magic;
                    dmg.attackerUnit = boss;
                    dmg.attackerAccuracy = 1500;
                    dmg.damageFlags = new DamageHandler.DamageFlags();
                    dmg.damageFlags.aoeDamage = true;
                    dmg.damageFlags.aoeDamageRadius = 1.25f;

                    DamageHandler.GroundDamage groundDamage = DamageHandler.instance.AddGroundDamage(dmg, 1.25f, targetPos, 999, 220, 1000);

                    ProjectileHandler.Projectile proj = ProjectileHandler.instance.CreateSimpleProjectile(68, boss.transform.FindDeepChild("head").position, targetPos, 0, 1116, 4, 8);
                    proj.heightCurveMultiplier = 2f;
                    proj.groundDamageToActivate = groundDamage;
                }
            }
        }

        // Reached only by the looping states, because the phase states above returned earlier.
        stateTimer -= Time.deltaTime;
        if (stateTimer > 0f)
        {
            return;
        }

        // The transition waits while the boss still has an attack delay running, so a state change
        // never starts mid-attack.
        if (boss.attacks.attackDelayTimer > 0f)
        {
            return;
        }

        switch (currentState)
        {
            case DragonState.Grounded:
                // Below 50% health, the first check always heals. After that, healing happens only
                // when JalvetraRuntimeUtils.Random() returns more than 50, and otherwise the boss
                // takes off as it does above half health.
                if (Utils.GetHealthPercent(boss) < 0.5f)
                {
                    if (JalvetraRuntimeUtils.Random() > 50 || !firstHealingPhaseDone)
                    {
                        firstHealingPhaseDone = true;
                        EnterState(DragonState.Healing);
                    }
                    else
                    {
                        EnterState(DragonState.Takeoff);
                    }
                    break;
                }
                else
                {
                    EnterState(DragonState.Takeoff);
                    break;
                }
            case DragonState.Takeoff:
                EnterState(DragonState.Flying);
                break;
            case DragonState.Flying:
                // After Flying, there is an even chance to add the shooting pass before landing.
                if (UnityEngine.Random.value < 0.5f)
                {
                    EnterState(DragonState.FlyingShoot);
                }
                else
                {
                    EnterState(DragonState.Landing);
                }
                break;
            case DragonState.FlyingShoot:
                EnterState(DragonState.Landing);
                break;
            case DragonState.Landing:
                EnterState(DragonState.Grounded);
                break;
        }
    }

    /// <summary>
    /// Ignores the call when inactive or when the boss is missing or dead. currentState is set
    /// before UpdateBossMusic so the music request reflects the new state. Every state first stops
    /// pathing and resets the boss's current attack.
    /// </summary>
    private void EnterState(DragonState newState)
    {
        if (!active)
        {
            return;
        }

        if (boss == null)
        {
            return;
        }
        if (boss.dead)
        {
            return;
        }

        currentState = newState;
        UpdateBossMusic();

        boss.pfinder.Stop();
        boss.attacks.ForceResetAttack();

        // Uses the first BoxCollider found under the boss. Grounded, Flying and Empowered resize
        // it, and the other states keep whatever size was last set.
        BoxCollider bc = boss.GetComponentInChildren<BoxCollider>();
        switch (currentState)
        {
            case DragonState.Grounded:

                bc.center = new Vector3(0f, 1.326689f, -0.8416717f);
                bc.size = new Vector3(1.32f, 2.573377f, 3.686652f);

                boss.immuneToDamage = false;
                boss.customBehaviour = false;
                // Grounded hands control back to the AI with the ground behaviour and points every
                // idle, move, stun, hit and death animation at the ground set.
                NPCAI.instance.ChangeNpcAiBehavior(boss, GROUNDED_AI_BEHAVIOR_ID);
                NPCAI.instance.NextAction(boss);
                boss.attacks.ForceResetAttack();

                boss.animations.anim_idle = GROUNDED_ANIM_ID;
                boss.animations.anim_walk = GROUNDED_WALK_ANIM_ID;
                boss.animations.anim_run = GROUNDED_WALK_ANIM_ID;
                boss.animations.anim_death = grounded_death;
                boss.animations.PlayAnimation(GROUNDED_ANIM_ID);
                boss.animations.anim_stun = GROUNDED_ANIM_ID;
                boss.animations.anim_knockback = GROUNDED_ANIM_ID;
                boss.buffs.AddBuff(116);
                boss.animations.anim_takeHit = GROUNDED_ANIM_ID;

                // A constant 20 s on the ground before Update may pick the next state.
                stateTimer = groundedDuration;
                break;
            case DragonState.Healing:
                boss.buffs.AddBuff(99);
                boss.customBehaviour = true;

                AudioHandler.instance.PlaySound(1144, boss.transform.position);
                GFXHandler.instance.PlayEffect(287, boss.transform.position);
                boss.animations.PlayAnimation(HEALING_ANIM_ID);

                // Leftover healers from an earlier phase are removed before three new ones are
                // spawned.
                foreach (NPC healer in spawnedHealers)
                {
                    if (healer != null)
                    {
                        NPCHandler.instance.RemoveNpc(healer.uniqueId);
                    }
                }
                spawnedHealers.Clear();
                healerNextHealTime.Clear();

                for (int i = 0; i < 3; i++)
                {
                    Vector3 spawnPos;
                    // The inspector locations are used only when at least three exist, and only
                    // the first three are read. Otherwise the healers spawn 12 units along +x, -x
                    // and +z from the boss. Every spot is snapped to the nearest grid node.
                    if (healerSpawnLocations != null && healerSpawnLocations.Length >= 3)
                    {
                        spawnPos = healerSpawnLocations[i].position;
                    }
                    else
                    {
                        Vector3 offset = Vector3.zero;
                        if (i == 0) offset = new Vector3(12f, 0f, 0f);
                        if (i == 1) offset = new Vector3(-12f, 0f, 0f);
                        if (i == 2) offset = new Vector3(0f, 0f, 12f);
                        spawnPos = boss.transform.position + offset;
                    }

                    Vector3 kinemaPos = FindNearestGridPosition(spawnPos);
                    GFXHandler.instance.PlayEffect(77, kinemaPos);

                    NPC healer = NPCHandler.instance.SpawnNpc(HEALER_NPC_TYPE_ID, kinemaPos);
                    // A failed spawn is skipped, so fewer than three healers can exist. The phase
                    // length depends only on how many of them live.
                    if (healer != null)
                    {
                        healer.customBehaviour = true;
                        spawnedHealers.Add(healer);
                        healerNextHealTime[healer.uniqueId] = UnityEngine.Random.Range(healerHealIntervalMin, healerHealIntervalMax);
                    }
                }

                // Large enough never to run out. Healing ends when Update counts no living
                // healers.
                stateTimer = 999999f;
                break;
            case DragonState.Takeoff:
                // Takeoff and Landing make the boss immune and leave the AI with customBehaviour
                // while the 2 s transition animation plays.
                boss.immuneToDamage = true;
                boss.customBehaviour = true;
                boss.buffs.RemoveBuffs(116);
                boss.animations.PlayAnimation(TAKEOFF_ANIM_ID);
                stateTimer = transitionDuration;
                break;
            case DragonState.Flying:
                // The flying collider sits higher and is larger than the ground box.
                bc.center = new Vector3(0f, 4.71f, -1.045771f);
                bc.size = new Vector3(2.11f, 4.83f, 3.278454f);

                boss.immuneToDamage = false;
                boss.customBehaviour = false;
                NPCAI.instance.ChangeNpcAiBehavior(boss, FLYING_AI_BEHAVIOR_ID);
                NPCAI.instance.NextAction(boss);
                boss.attacks.ForceResetAttack();
                boss.buffs.AddBuff(115);
                boss.animations.anim_idle = FLYING_ANIM_ID;
                boss.animations.anim_walk = FLYING_ANIM_ID;
                boss.animations.anim_run = FLYING_ANIM_ID;
                boss.animations.anim_death = flying_death;
                boss.animations.anim_stun = FLYING_ANIM_ID;
                boss.animations.anim_knockback = FLYING_ANIM_ID;
                boss.animations.anim_takeHit = FLYING_ANIM_ID;
                boss.animations.PlayAnimation(FLYING_ANIM_ID);

                stateTimer = flyingDuration;
                break;
            // Only reached from Flying, so it keeps Flying's collider and death, stun and hit
            // animations and resets only the movement ones.
            case DragonState.FlyingShoot:
                boss.immuneToDamage = false;
                boss.customBehaviour = false;
                NPCAI.instance.ChangeNpcAiBehavior(boss, FLYING_AI_BEHAVIOR_ID);
                NPCAI.instance.NextAction(boss);
                boss.attacks.ForceResetAttack();
                boss.animations.anim_idle = FLYING_ANIM_ID;
                boss.animations.anim_walk = FLYING_ANIM_ID;
                boss.animations.anim_run = FLYING_ANIM_ID;
                boss.animations.PlayAnimation(FLYING_ANIM_ID);

                shootTimer = 0f;
                stateTimer = flyingShootDuration;
                break;
            case DragonState.Landing:
                // Removes the buff that Flying added, as Takeoff does for Grounded's buff.
                boss.immuneToDamage = true;
                boss.customBehaviour = true;
                boss.buffs.RemoveBuffs(115);
                boss.animations.PlayAnimation(LANDING_ANIM_ID);
                stateTimer = transitionDuration;
                break;
            // Clears both cycle buffs and makes the boss immune. It cancels the player's attack
            // and target, and arms 4 s of death animation then 3 s of revive for UpdateFakeDeath.
            // stateTimer is never read in this state.
            case DragonState.FakeDeath:
                FindBossMusicHandler();
                if (bossMusicHandler != null)
                {
                    bossMusicHandler.PlayFakeDeathTransitionToCombat2();
                }
                boss.buffs.RemoveBuffs(115);
                boss.buffs.RemoveBuffs(116);

                boss.immuneToDamage = true;
                boss.customBehaviour = true;
                boss.pfinder.Stop();
                boss.attacks.ForceResetAttack();
                fakeDeathAnimTimer = 4;
                fakeReviveAnimTimer = 3;
                fakeDeathReviving = false;

                Player.instance.attacks.AttemptCancelAttack();
                Player.instance.attacks.SetTarget(null);

                stateTimer = 9999;

                break;
            // Restores the grounded collider size but leaves the boss under customBehaviour, so
            // UpdateEmpowered moves it directly. anim_takeHit is set to 0. Stones spawn at once
            // and the first ability comes after 2 s.
            case DragonState.Empowered:
                bc.center = new Vector3(0f, 1.326689f, -0.8416717f);
                bc.size = new Vector3(1.32f, 2.573377f, 3.686652f);
                boss.buffs.RemoveBuffs(115);
                boss.buffs.RemoveBuffs(116);
                boss.animations.PlayAnimation(LANDING_ANIM_ID);


                boss.animations.anim_stun = GROUNDED_ANIM_ID;
                boss.animations.anim_death = grounded_death;
                boss.animations.anim_takeHit = 0;

                boss.immuneToDamage = false;
                boss.customBehaviour = true;
                boss.buffs.AddBuff(99);
                SpawnStones();

                empoweredAbilityTimer = 2;
                stunTimer = 0;
                stunned = false;
                break;
        }
    }

    /// <summary>
    /// Runs every active frame and on every state change. FakeDeath and Empowered never request the
    /// first combat track.
    /// </summary>
    private void UpdateBossMusic()
    {
        FindBossMusicHandler();
        if (bossMusicHandler == null)
        {
            return;
        }

        bool requestCombat1 = Player.instance != null && Player.instance.IsInCombat() && IsCombat1MusicState(currentState);
        bossMusicHandler.SetCombat1Requested(requestCombat1);
    }

    private bool IsCombat1MusicState(DragonState state)
    {
        switch (state)
        {
            case DragonState.Grounded:
            case DragonState.Healing:
            case DragonState.Takeoff:
            case DragonState.Flying:
            case DragonState.FlyingShoot:
            case DragonState.Landing:
                return true;
        }
        return false;
    }

    /// <summary>
    /// The reference is cached once found. The search goes from this object, to its children, to
    /// the whole scene, and repeats on every call while nothing is found.
    /// </summary>
    private void FindBossMusicHandler()
    {
        if (bossMusicHandler != null)
        {
            return;
        }

        bossMusicHandler = GetComponent<BossMusicHandler>();
        if (bossMusicHandler != null)
        {
            return;
        }

        bossMusicHandler = GetComponentInChildren<BossMusicHandler>();
        if (bossMusicHandler != null)
        {
            return;
        }

        bossMusicHandler = FindObjectOfType<BossMusicHandler>();
    }

    /// <summary>
    /// Has three stages chosen by the timers. During the first 4 s the death animation plays. When
    /// that timer crosses zero, an effect lasting groundedDuration (20 s) starts. During the next 3
    /// s the second-phase particles show and the revive animation plays, and the flag is cleared at
    /// the end. Finally the boss walks to fakeDeathMoveSpot.
    /// </summary>
    private void UpdateFakeDeath()
    {
        if (fakeDeathAnimTimer > 0)
        {
            boss.animations.PlayAnimation(boss.animations.anim_death);
            fakeDeathAnimTimer -= Time.deltaTime;

            if (fakeDeathAnimTimer <= 0)
            {
                GFXHandler.instance.PlayFollowingEffect(272, boss.transform, groundedDuration);
                AudioHandler.instance.PlaySound(1119, boss.transform.position);
            }
        }
        else if (fakeReviveAnimTimer > 0)
        {
            secondPhaseGfx.SetActive(true);
            fakeReviveAnimTimer -= Time.deltaTime;

            if (fakeReviveAnimTimer <= 0)
            {
                GFXHandler.instance.PlayFollowingEffect(274, boss.transform, 9999);
                Variables.instance.SetVarInt("Q125DragonFakeDeath", 0);
            }

            boss.animations.PlayAnimation(1174);
        }
        else
        {
            // With no move spot assigned the boss stays in FakeDeath.
            if (fakeDeathMoveSpot == null)
            {
                return;
            }

            Vector3 targetPos = FindNearestGridPosition(fakeDeathMoveSpot.position);
            Vector3 toTarget = (targetPos - boss.transform.position);

            // Turns toward the grid-snapped spot and steps fakeDeathMoveSpeed × deltaTime along
            // it, for example 2 × 0.016 ≈ 0.03 units at 60 fps, with height taken from the nearest
            // node. Within 0.2 units it snaps onto the spot and enters Empowered.
            if (toTarget.magnitude > 0.2f)
            {
                Quaternion targetRot = Quaternion.LookRotation(toTarget.normalized);
                boss.transform.rotation = Quaternion.Slerp(boss.transform.rotation, targetRot, fakeDeathTurnSpeed * Time.deltaTime);

                boss.transform.position = FindNearestGridHeightPosition(boss.transform.position + toTarget.normalized * fakeDeathMoveSpeed * Time.deltaTime);
            }
            else
            {
                boss.transform.position = targetPos;
                EnterState(DragonState.Empowered);
            }
        }
    }

    /// <summary>
    /// Priority runs stun, then leap, then rush, then a new ability. Each ongoing action returns,
    /// so only one runs per frame and no new ability starts until the current one ends.
    /// </summary>
    private void UpdateEmpowered()
    {
        Player.instance.inCombatTimer = 10f;


        if (stunned)
        {
            // At the end of the stun, the buff removed by OnStoneHit is restored and the next
            // ability waits 2 s.
            stunTimer -= Time.deltaTime;
            if (stunTimer <= 0)
            {
                stunned = false;
                boss.buffs.AddBuff(99);
                empoweredAbilityTimer = 2;

                boss.animations.PlayAnimation(1179);

                UI_NPCChatBubbles.instance.AddChatBubble("Rawrrrgh ... ?", boss.transform);
            }
            return;
        }

        if (isJumping)
        {
            // A leap always lasts 1.8 s. After 0.9 s, t is 0.5 and the boss is halfway along the
            // line, at the height of the nearest grid node. The final frame places it exactly on
            // jumpEnd before the stomp lands.
            jumpTimer += Time.deltaTime;
            float t = Mathf.Clamp01(jumpTimer / 1.8f);

            Vector3 horizontalBase = Vector3.Lerp(jumpStart, jumpEnd, t);
            Vector3 currentPos = FindNearestGridHeightPosition(horizontalBase);
            if (t >= 1f)
            {
                currentPos = jumpEnd;
            }

            Vector3 moveDir = (currentPos - boss.transform.position);
            moveDir.y = 0;
            if (moveDir.sqrMagnitude > 0.001f)
            {
                Quaternion lookRot = Quaternion.LookRotation(moveDir.normalized);
                boss.transform.rotation = Quaternion.Slerp(boss.transform.rotation, lookRot, fakeDeathTurnSpeed * Time.deltaTime);
            }

            boss.transform.position = currentPos;

            if (t >= 1f)
            {
                isJumping = false;
                DoStompDamage();
            }
            return;
        }

        if (isRushing)
        {
            // Moves rushSpeed × deltaTime per frame along rushDir. With the defaults that is up to
            // 7 × 2 = 14 units if nothing stops it.
            rushTimer += Time.deltaTime;

            Vector3 rushVisualDir = rushDir;
            rushVisualDir.y = 0f;
            if (rushVisualDir.sqrMagnitude > 0.001f)
            {
                Quaternion lookRot = Quaternion.LookRotation(rushVisualDir.normalized);
                boss.transform.rotation = Quaternion.Slerp(boss.transform.rotation, lookRot, fakeDeathTurnSpeed * Time.deltaTime);
            }

            // Rush along grid heights
            boss.transform.position = FindNearestGridHeightPosition(boss.transform.position + rushDir * rushSpeed * Time.deltaTime);
            boss.pfinder.FixHeight();

            // The stone check runs before the player check. A stone hit clears isRushing through
            // OnStoneHit, which is why the off-platform stomp below also tests isRushing.
            CheckStoneHits();
            CheckRushPlayerHit();

            // Check if we ran off the platform edge
            float distToGrid = Vector3.Distance(boss.transform.position, FindNearestGridPosition(boss.transform.position));
            bool offPlatform = distToGrid >= 1.5f;

            if (isRushing && offPlatform && rushTimer < 0.5f)
            {
                isRushing = false;
                StartMegaStomp();
                return;
            }

            if (rushTimer >= rushDuration || offPlatform)
            {
                isRushing = false;
                boss.transform.position = FindNearestGridPosition(boss.transform.position);

                boss.animations.PlayAnimation(1179);
            }
            return;
        }

        // Scans the stones. Any active stone counts, and one within 2 units of the boss means the
        // boss is standing by a pillar.
        empoweredAbilityTimer -= Time.deltaTime;
        if (empoweredAbilityTimer <= 0)
        {
            // Check stones
            bool anyStonesActive = false;
            bool safeStonesExist = false;
            for (int i = 0; i < activeStones.Count; i++)
            {
                GameObject stone = activeStones[i];
                if (stone == null) continue;
                DragonStone ds = stone.GetComponent<DragonStone>();
                if (ds != null && ds.active)
                {
                    anyStonesActive = true;
                    if (Vector3.Distance(boss.transform.position, stone.transform.position) < 2)
                    {
                        safeStonesExist = true;
                        break;
                    }
                }
            }

            // Next to a live pillar the boss leaps to fakeDeathMoveSpot instead of attacking from
            // there.
            if (safeStonesExist)
            {
                StartMegaStomp(fakeDeathMoveSpot.position);
            }
            else if (!anyStonesActive)
            {
                // no problem, random attack any time
                if (UnityEngine.Random.value < 0.5f)
                {
                    StartMegaStomp();
                }
                else
                {
                    StartRush();
                }
            }
            else
            {
                // While stones remain, rushes are twice as likely as leaps, about 2/3 against 1/3,
                // and only rushes can hit a pillar.
                if (UnityEngine.Random.value < 0.33333f)
                {
                    StartMegaStomp();
                }
                else
                {
                    StartRush();
                }
            }

            // Abilities come every empoweredAbilityInterval while stones stand and every 1.5 s
            // once all are gone. A rush that hits the target later overrides this with 4.
            if (anyStonesActive)
            {
                empoweredAbilityTimer = empoweredAbilityInterval;
            }
            else
            {
                empoweredAbilityTimer = 1.5f;
            }
        }
    }


    /// <summary>
    /// Removes the buff that DoStompDamage adds back. It snaps both leap ends to grid nodes and
    /// teleports the boss onto the start node. disableAnimations stays true for the whole leap and
    /// is cleared when the stomp lands.
    /// </summary>
    private void StartMegaStomp(Vector3 pos)
    {
        AudioHandler.instance.PlaySound(1122, boss.transform.position);
        boss.buffs.RemoveBuff(99);

        UI_NPCChatBubbles.instance.AddChatBubble("*VINDRACAUR PREPARES A FURIOUS LEAP*", boss.transform, false);
        UI_Chatbox.instance.AddChatMessage("<color=red>VINDRACAUR PREPARES A FURIOUS LEAP, EXPOSING HER BELLY...!</color>", UI_Chatbox.MessageType.combat);

        GameObject eff = GFXHandler.instance.PlayFollowingEffect(269, boss.transform.FindDeepChild("head"));
        eff.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

        jumpStart = FindNearestGridPosition(boss.transform.position);
        jumpEnd = FindNearestGridPosition(pos);

        boss.transform.position = jumpStart;

        boss.animations.PlayAnimation(megastomp_anim, 1f, true);
        boss.animations.disableAnimations = true;
        jumpTimer = 0f;
        isJumping = true;
    }

    /// <summary>
    /// GetEmpoweredTarget falls back to the player, so this only does nothing when both the attack
    /// target and Player.instance are null.
    /// </summary>
    private void StartMegaStomp()
    {
        Unit target = GetEmpoweredTarget();
        if (target == null)
        {
            return;
        }

        StartMegaStomp(target.transform.position);
    }

    /// <summary>
    /// Shakes the camera when the player is within 6 units and deals damage with knockback 3 only
    /// within megaStompDamageRadius, 3 by default. Only the player is checked, not the attack
    /// target.
    /// </summary>
    private void DoStompDamage()
    {
        boss.transform.position = FindNearestGridPosition(boss.transform.position);
        boss.animations.disableAnimations = false;
        boss.buffs.AddBuff(99);

        UI_NPCChatBubbles.instance.AddChatBubble("ROAR !!!", boss.transform);

        GFXHandler.instance.PlayEffect(270, boss.transform.position);

        float distToPlayer = Vector3.Distance(boss.transform.position, Player.instance.transform.position);
        if (distToPlayer < 6f)
        {
            CBCameraController.instance.ShakeCamera(3, 10);
        }

        if (distToPlayer <= megaStompDamageRadius)
        {
            DamageHandler.Damage dmg = CreateEmpoweredHitDamage(boss.transform.position, 3f);
            Player.instance.TakeDamage(dmg);
            boss.animations.PlayAnimation(1179);
        }
    }

    /// <summary>
    /// Direction comes from grid node to grid node with height removed. When both the boss and the
    /// target resolve to the same node, there is nothing to rush along, so the boss leaps onto that
    /// node instead.
    /// </summary>
    private void StartRush()
    {
        Unit target = GetEmpoweredTarget();
        if (target == null)
        {
            return;
        }

        Vector3 bossGridPos = FindNearestGridPosition(boss.transform.position);
        Vector3 targetGridPos = FindNearestGridPosition(target.transform.position);

        // Direction and distance are based on grid nodes
        Vector3 dir = (targetGridPos - bossGridPos);
        dir.y = 0f;
        if (dir.sqrMagnitude <= 0.001f)
        {
            StartMegaStomp(targetGridPos);
            return;
        }

        boss.transform.position = bossGridPos;
        rushDir = dir.normalized;

        rushTimer = 0f;
        isRushing = true;

        AudioHandler.instance.PlaySound(1123, boss.transform.position);

        GameObject eff = GFXHandler.instance.PlayFollowingEffect(269, boss.transform.FindDeepChild("head"));
        eff.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        UI_NPCChatBubbles.instance.AddChatBubble("*VINDRACAUR CHARGES!*", boss.transform);

        boss.animations.PlayAnimation(rush_anim, 1f, true);
    }

    /// <summary>
    /// Prefers the boss's current attack target and otherwise falls back to the player.
    /// </summary>
    private Unit GetEmpoweredTarget()
    {
        Unit target = boss.attacks.attackTarget;
        if (target != null)
        {
            return target;
        }
        return Player.instance;
    }

    /// <summary>
    /// Returns the input unchanged when the grid reports no nearest node.
    /// </summary>
    private Vector3 FindNearestGridPosition(Vector3 pos)
    {
        Vector3? grid = RayCasterGrid.instance.FindNearestNode(pos);
        if (grid.HasValue)
        {
            return grid.Value;
        }

        return pos;
    }

    /// <summary>
    /// Keeps x and z and takes only the node's height. For example, (5, 0, 3) with nearest node
    /// (5.2, 1.5, 2.8) gives (5, 1.5, 3).
    /// </summary>
    private Vector3 FindNearestGridHeightPosition(Vector3 pos)
    {
        pos.y = FindNearestGridPosition(pos).y;
        return pos;
    }

    /// <summary>
    /// Spawns one stone per spawn point on its nearest node and adds DragonStone at runtime. The
    /// stonePrefab must carry an EasyAnimator.
    /// </summary>
    private void SpawnStones()
    {
        AudioHandler.instance.PlaySound(1120, boss.transform.position);
        activeStones.Clear();
        foreach (Transform spawnPoint in stoneSpawnPoints)
        {
            GameObject stone = Instantiate(stonePrefab, FindNearestGridPosition(spawnPoint.position), Quaternion.identity);
            stone.AddComponent<DragonStone>();
            activeStones.Add(stone);
            stone.GetComponent<EasyAnimator>().PlayAnimation(1173);
        }

        CBCameraController.instance.ShakeCamera();
    }

    /// <summary>
    /// Within 1.5 units of the target, the rush deals damage with knockback 3 from the boss. It
    /// delays the next ability to 4 s, ends the rush, and snaps the boss back to the nearest node.
    /// </summary>
    private void CheckRushPlayerHit()
    {
        Unit target = GetEmpoweredTarget();
        if (target == null)
        {
            return;
        }

        if (Vector3.Distance(boss.transform.position, target.transform.position) <= 1.5f)
        {
            DamageHandler.Damage dmg = CreateEmpoweredHitDamage(boss.transform.position, 3f);
            GFXHandler.instance.PlayEffectLookAt(271, boss.transform.position, boss.transform.position + boss.transform.forward);
            AudioHandler.instance.PlaySound(1124, boss.transform.position);

            target.TakeDamage(dmg);
            empoweredAbilityTimer = 4;
            CBCameraController.instance.ShakeCamera(3, 10);

            boss.animations.PlayAnimation(1177);
            isRushing = false;
            boss.transform.position = FindNearestGridPosition(boss.transform.position);
        }
    }

    /// <summary>
    /// Walks the list backward so RemoveAt is safe, and stops after the first hit, so one frame
    /// shatters at most one stone. The stone is deactivated and turned to face the boss before
    /// OnStoneHit reads its position. It is then destroyed 2 s after its break animation starts.
    /// </summary>
    private void CheckStoneHits()
    {
        for (int i = activeStones.Count - 1; i >= 0; i--)
        {
            GameObject stone = activeStones[i];
            if (stone == null) continue;
            DragonStone ds = stone.GetComponent<DragonStone>();
            if (ds == null || !ds.active) continue;

            // Hit if boss rush path intersects the stone (proximity check)
            if (Vector3.Distance(boss.transform.position, stone.transform.position) <= 1.5f)
            {
                ds.active = false;
                Vector3 dirToBoss = boss.transform.position - stone.transform.position;
                dirToBoss.y = 0;
                if (dirToBoss.sqrMagnitude > 0.001f)
                {
                    stone.transform.rotation = Quaternion.LookRotation(dirToBoss.normalized);
                }
                AudioHandler.instance.PlaySound(1124, boss.transform.position);
                AudioHandler.instance.PlaySound(1125, boss.transform.position);
                OnStoneHit(ds);

                Destroy(stone, 2f);
                stone.GetComponent<EasyAnimator>().PlayAnimation(1172);
                activeStones.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Public. It does nothing on an empty list. Each stone gets a random yaw, is deactivated,
    /// plays its break animation and is destroyed after 2 s.
    /// </summary>
    public void ClearStones()
    {
        if (activeStones.Count == 0)
        {
            return;
        }

        if (boss != null)
        {
            AudioHandler.instance.PlaySound(1125, boss.transform.position);
        }

        for (int i = 0; i < activeStones.Count; i++)
        {
            GameObject stone = activeStones[i];
            if (stone == null) continue;

            stone.transform.rotation = Quaternion.Euler(0, JalvetraRuntimeUtils.Random(0, 360), 0);
            GFXHandler.instance.PlayEffect(270, stone.transform.position);

            DragonStone ds = stone.GetComponent<DragonStone>();
            if (ds != null)
            {
                ds.active = false;
            }

            stone.GetComponent<EasyAnimator>().PlayAnimation(1172);
            Destroy(stone, 2f);
        }

        activeStones.Clear();
    }

    /// <summary>
    /// Always stuns the boss for stunDuration, ends any rush and removes the buff that the stun's
    /// end restores. The player takes splash damage only when they are within 3 units of the stone
    /// and on the far side from the boss.
    /// </summary>
    public void OnStoneHit(DragonStone s)
    {
        boss.animations.PlayAnimation(1176);

        GFXHandler.instance.PlayEffectLookAt(271, boss.transform.position, boss.transform.position + boss.transform.forward);

        GFXHandler.instance.PlayEffect(273, boss.transform.position);


        UI_Chatbox.instance.AddChatMessage("<color=red>You are hit by the shattering stone pillar !!!</color>", UI_Chatbox.MessageType.gameplay);

        boss.buffs.RemoveBuff(99);
        UI_NPCChatBubbles.instance.AddChatBubble("SHRIEK !!!", boss.transform);

        stunned = true;
        stunTimer = stunDuration;
        isRushing = false;


        Unit target = GetEmpoweredTarget();
        if (target == null || s == null)
        {
            return;
        }

        Vector3 stonePos = s.gameObject.transform.position;
        Vector3 playerPos = target.transform.position;
        Vector3 bossPos = boss.transform.position;

        // Only check if player is within 3 units of the stone
        float distPlayerToStone = Vector3.Distance(playerPos, stonePos);
        if (distPlayerToStone <= 3f)
        {
            // Vector from stone to boss and stone to player
            Vector3 stoneToBoss = (bossPos - stonePos).normalized;
            Vector3 stoneToPlayer = (playerPos - stonePos).normalized;

            // The direction from stone to player should mostly be opposite to stone to boss
            // so dot product should be negative if the player is behind the stone relative to the boss
            float dot = Vector3.Dot(stoneToBoss, stoneToPlayer);
            // For example, with the stone at the origin, the boss at (2, 0, 0) and the player at
            // (-1, 0, 0), the dot is 1 × -1 = -1, so the player is hit. With the player at (0, 0,
            // 1) the dot is 0, so they are not.
            if (dot < 0f)
            {
                UI_NPCChatBubbles.instance.AddChatBubble("Argh...!", target.transform);

                DamageHandler.Damage dmg = CreateEmpoweredHitDamage(s.gameObject.transform.position, 1f);
                target.TakeDamage(dmg);
            }
        }
    }

    /// <summary>
    /// Orders the bounds, then adds 1 to the upper one because integer Random.Range excludes its
    /// maximum, so the defaults roll 500 to 600 inclusive. The hit is true damage with a 2 s
    /// knockback pushing away from damageDealerPosition.
    /// </summary>
    private DamageHandler.Damage CreateEmpoweredHitDamage(Vector3 damageDealerPosition, float knockbackAmount)
    {
        int minDamage = Mathf.Min(empoweredHitDamageMin, empoweredHitDamageMax);
        int maxDamage = Mathf.Max(empoweredHitDamageMin, empoweredHitDamageMax);

        DamageHandler.Damage dmg = new DamageHandler.Damage();
        dmg.damage = UnityEngine.Random.Range(minDamage, maxDamage + 1);
        dmg.attackerUnit = boss;
        dmg.attackerAccuracy = 999;
        dmg.damageType = DamageHandler.DamageType.trueDamage;
        dmg.damageEffects = new List<DamageHandler.DamageEffect>()
        {
            new DamageHandler.DamageEffect()
            {
                effectType = DamageHandler.DamageEffectType.knockback,
                amount = knockbackAmount,
                time = 2f,
                damageDealerPosition = damageDealerPosition
            }
        };

        return dmg;
    }
}
