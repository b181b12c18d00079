/*
 * Runs a two-stage scripted boss fight for one NPC, which a once-per-second poll finds by type id.
 * Each frame, Update first advances a single state machine (normal, jump, turret volley, stage
 * change) that is timed by stateTimer, then moves the turret shots and the turret base. Only
 * ChangeState assigns the state: it runs StateEnd for the old state and then StateStart for the
 * new one. So exit effects such as queuing turret shots or giving back player input happen on the
 * change. In stage 0 the boss stays invulnerable until its health drops below 5%, which starts a
 * platform-fall cutscene that ends in a jump and stage 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// primary key for npc spawn 238

public class DemonBossHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last handler to wake is the one other code reaches through this static.
    /// </summary>
    public static DemonBossHandler instance;
    /// <summary>
    /// Resolved by Tick1000 and null until an NPC with type id 238 exists; StateStart and
    /// StateUpdate use it without a null check.
    /// </summary>
    public NPC boss;
    /// <summary>
    /// Only changes from 0 to 1, in StateEnd for changeStage; Tick1000 reads it every second to set
    /// godmode.
    /// </summary>
    public int stage = 0; // 0 = first stage, 1 = second stage
    [Header("Projectiles")]
    public List<GameObject> projectilePrefabs = new List<GameObject>();
    /// <summary>
    /// Live turret shots; CreateProjectile adds them and UpdateProjectiles removes them once they
    /// hit or expire.
    /// </summary>
    public List<Projectile> projectiles = new List<Projectile>();
    /// <summary>
    /// Plain data for one turret shot, not a component; destroyed marks it for removal in the same
    /// update pass.
    /// </summary>
    public class Projectile {
        public GameObject spawnedObject;
        public float speed;
        public bool destroyed;
        /// <summary>
        /// Seconds left before the shot is removed without hitting; starts at 10.
        /// </summary>
        public float deathTimer;
    }
    [Header("Turrets")]
    
    public List<Turret> turrets = new List<Turret>();
    [System.Serializable]
    public class Turret {
        public Transform transform;
        /// <summary>
        /// Seconds until this turret fires; a positive value means a shot is pending, which keeps
        /// the base from retracting.
        /// </summary>
        public float startFiringTimer;
    }
    /// <summary>
    /// Target yaw for the turret base during a volley, rolled in StateStart.
    /// </summary>
    private float turretRotation;
    private void Awake() {
        instance = this;
    }
    private void Start() {
        // Tick1000 first runs after one second, then once every second.
        InvokeRepeating("Tick1000", 1f, 1f);
        SetupTurrets();
        SetupProjectiles();
        playerPositionDuringPlatformFall = this.transform.FindDeepChild("PlayerPositionDuringPlatformFall");
        playerPositionAfterPlatformFall = this.transform.FindDeepChild("PlayerPositionAfterPlatformFall");
        demonPositionDuringPlatformFall = this.transform.FindDeepChild("DemonPositionDuringPlatformFall");
        demonJumpToPositionAfterPlatformFall = this.transform.FindDeepChild("DemonJumpToPositionAfterPlatformFall");
        // Transform.Find with a plain name only checks direct children, so Platform1 must sit
        // directly under this object.
        platform1 = this.transform.Find("Platform1");
    }
    /// <summary>
    /// Polls for the boss until found; after that, each tick reapplies godmode by stage and checks
    /// the stage-change threshold.
    /// </summary>
    private void Tick1000() {
        if (boss == null) {
            boss = NPCHandler.instance.GetNpcByTypeId(238);
        } else {
            if (stage == 0) {
                boss.godmode = true; // in stage 1, the boss is permanently invincible. only way to damage the boss is to deplete his health past 5%.
            } else {
                boss.godmode = false; // in stage 2, the boss is no longer invincible.
            }
            // switch to stage 2 check
            if (stage == 0 && currentState != State.changeStage && boss.currentHealth / (float)boss.stats.GetStatValue(StatsHandler.StatType.health) < 0.05f) { // boss at 5%
                // Adds the gap between max and current health, so the boss ends at exactly max.
                boss.AddHealth(boss.stats.GetStatValue(StatsHandler.StatType.health) - boss.currentHealth); // heal boss back to full
                boss.AddMana(50); // give boss more mana
                ChangeState(State.changeStage);
            }
        }
        // troll damage spam
        if (stage == 1 && boss == null && Utils.GetMapPos(Player.instance.transform.position) == new Vector2(14,7) && UnityEngine.Random.Range(0,101) > 50) {
            // The counter is not reset anywhere in this class, so hits deal 1, 2, 3 and so on.
            DamageHandler.Damage damage = new DamageHandler.Damage() {damageType = DamageHandler.DamageType.trueDamage, damage = 1 + damageAfterBossDiedCounter};
            damageAfterBossDiedCounter += 1;
            // Integer Random.Range(-10,10) gives x and z offsets from -10 to 9, and the spawn sits
            // four units below the player.
            var projectile = ProjectileHandler.instance.CreateProjectile(23, Player.instance.transform.position + new Vector3(UnityEngine.Random.Range(-10,10), -4, UnityEngine.Random.Range(-10,10)), Player.instance, damage, 42, 0, 20, null);
            projectile.heightCurveMultiplier = 2f;
        }
    }
    private void Tick5000() {
        if (boss != null) {
            if (UnityEngine.Random.Range(0,101) > 50) {
                // Whichever way the roll goes, the boss's cycle type is set to demoncombat.
                NPCAI.instance.ChangeCycleType(boss, "demoncombat");
            } else {
                NPCAI.instance.ChangeCycleType(boss, "demoncombat");
            }
        }
    }
    private int damageAfterBossDiedCounter = 0;
    public enum State {
        normal,
        jumpStart, jumpLand,
        fireTurrets,
        changeStage
    }
    /// <summary>
    /// Starts as normal, the first enum member.
    /// </summary>
    private State currentState;
    /// <summary>
    /// Seconds since the last StateStart; Update adds deltaTime before StateUpdate reads it.
    /// </summary>
    private float stateTimer;
    private void Update() {
        stateTimer += Time.deltaTime;
        // State logic runs before the turret update, so a volley queued in StateEnd starts
        // counting down in the same frame.
        StateUpdate();
        UpdateProjectiles();
        UpdateTurrets();
    }
    private void ChangeState(State s) {
        // Calls for the current state do nothing, so the timer is not reset and the entry effects
        // are not replayed.
        if (currentState != s) {
            StateEnd();
            currentState = s;
            StateStart();
        }
    }
    private void StateStart() {
        // Cleared first, so each state's timing in StateUpdate counts from its entry.
        stateTimer = 0f;
        switch(currentState) {
            case State.jumpStart:
                // Starts the rise; StateUpdate switches to the fall once the height passes 4.
                jumpingUp = true;
                jumpStartPos = boss.transform.position;
                boss.customBehaviour = true;
                boss.pfinder.Stop();
                boss.animations.PlayAnimation(609); // jumpstart animation
                // add delayed damage
                DamageHandler.instance.AddGroundDamage(new DamageHandler.Damage(){attackerUnit=boss,attackerAccuracy=200f,damage=UnityEngine.Random.Range(45,55),damageType=DamageHandler.DamageType.physical},3f,jumpTarget, 1f, 34, 0);
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() {actionType = DelayedActions.ActionType.PlayGfx, gfxId = 34, position = jumpTarget, timer = 1f});
                break;
            case State.jumpLand:
                boss.animations.PlayAnimation(608); // jumpland animation
                break;
            case State.fireTurrets:
                boss.customBehaviour = true;
                boss.pfinder.Stop();
                boss.animations.PlayAnimation(611);//jerk off animation
                // Integer Random.Range gives whole degrees from 0 to 359.
                turretRotation = UnityEngine.Random.Range(0,360);
                break;
            case State.changeStage:
                Player.instance.animations.PlayAnimation(104); // knck knockdown animation
                platform1.GetComponent<Animator>().enabled = true; // begin the animation. obviously the timing will have to match the length of the player's knck_knockdown animation
                CBCameraController.instance.ShakeCamera(5f,10f); // more camera shake than usual
                Player.instance.inputs.ToggleInput(false); // so the player can't move because they're stupid and will ruin the cutscene
                Player.instance.commands.ForceClearCommands(); // cancel the current player command (like they're running toward a portal or something)
                boss.attacks.AttemptCancelAttack(); // cancel the bosses attack
                boss.customBehaviour = true; // so the boss doesn't immediately get up
                boss.pfinder.Stop(); // so boss isn't walking around
                break;
        }
    }
    private void StartFireTurrets() {
        ChangeState(State.fireTurrets);
    }
    /// <summary>
    /// Staggers the volley in 0.4 s steps: in sorted order the first turret fires 0.4 s after the
    /// countdown starts, the second at 0.8 s, and so on.
    /// </summary>
    private void FireTurrets() {
        float timer = 0.4f;
        float timerh = timer;
        foreach(Turret turret in turrets) {
            turret.startFiringTimer = timerh;
            timerh += timer;
        }
    }
    private void SetupProjectiles() {
        // Loads the prefab from a Resources folder at path Projectiles/23.
        projectilePrefabs.Add(Resources.Load("Projectiles/23", typeof(GameObject)) as GameObject);
    }
    /// <summary>
    /// A shot starts at the turret's pose and flies along its forward axis at 10 units/s for up to
    /// 10 s, a range of about 100 units.
    /// </summary>
    private void CreateProjectile(Transform turret) {
        Projectile projectile = new Projectile();
        projectile.speed = 10f;
        projectile.deathTimer = 10f;
        projectile.spawnedObject = Instantiate(projectilePrefabs[0]);
        projectile.spawnedObject.transform.position = turret.transform.position;
        projectile.spawnedObject.transform.rotation = turret.transform.rotation;
        projectiles.Add(projectile);
    }
    private void UpdateProjectiles() {
        var player = Player.instance;
        // Removal waits for a second loop because removing from projectiles inside its own foreach
        // would throw.
        List<Projectile> projectilesToRemove = new List<Projectile>();
        foreach(Projectile projectile in projectiles) {
            if (projectile.destroyed == false) {
                projectile.deathTimer -= Time.deltaTime;
                projectile.spawnedObject.transform.position += projectile.spawnedObject.transform.forward * projectile.speed * Time.deltaTime;
                // The hit test is a plain distance of 1.5 units from the player's position, with
                // no colliders involved.
                if (Vector3.Distance(projectile.spawnedObject.transform.position, player.transform.position) < 1.5f) {
                    projectile.destroyed = true;
                    projectilesToRemove.Add(projectile);
                    GFXHandler.instance.PlayEffect(76, projectile.spawnedObject.transform.position);
                    // A fixed 5 magic damage with no attacker unit set.
                    player.TakeDamage(new DamageHandler.Damage(){damage = 5, damageType = DamageHandler.DamageType.magic, attackerAccuracy = 100f});
                } else if (projectile.deathTimer <= 0f) {
                    projectile.destroyed = true;
                    projectilesToRemove.Add(projectile);
                }
            }
        }
        foreach(var p in projectilesToRemove) {
            GameObject.Destroy(p.spawnedObject);
            projectiles.Remove(p);
        }
    }
    /* TURRETS */
    private Transform turretBase;
    private Transform turretsActivePos;
    private Transform turretsDeactivatedPos;
    /// <summary>
    /// _TurretBase must be a direct child, and each of its direct children whose name starts with
    /// Turret becomes a turret.
    /// </summary>
    private void SetupTurrets() {
        turretBase = this.transform.Find("_TurretBase");
        turretsActivePos = this.transform.Find("_TurretsActivePos");
        turretsDeactivatedPos = this.transform.Find("_TurretsDeactivePos");
        // get all turrets from turretbase
        foreach(Transform turret in turretBase.transform) {
            if (turret.name.StartsWith("Turret")) {
                Turret t = new Turret();
                t.transform = turret;
                turrets.Add(t);
            }
        }
        // A string sort, so Turret1, Turret10, Turret2 fire in that order.
        turrets = turrets.OrderBy(x => x.transform.gameObject.name).ToList();
    }
    private void UpdateTurrets() {
        // During the volley the base moves at 10 units/s and turns at 50 degrees/s toward the
        // rolled yaw.
        if (currentState == State.fireTurrets) {
            turretBase.position = Vector3.MoveTowards(turretBase.position, turretsActivePos.position, 10f * Time.deltaTime);
            turretBase.rotation = Quaternion.RotateTowards(turretBase.rotation, Quaternion.Euler(0f, turretRotation, 0f), 50f * Time.deltaTime);
        } else {
            // return turrets unless they are being fired
            bool allFinished = true;
            foreach(var turret in turrets) {
                if (turret.startFiringTimer > 0f) {
                    allFinished = false;
                    break;
                }
            }
            if (allFinished) {
                turretBase.position = Vector3.MoveTowards(turretBase.position, turretsDeactivatedPos.position, 5f * Time.deltaTime);
            }
        }
        // Countdowns run only while the base is within 1 unit of the active position, whatever the
        // state.
        if (Vector3.Distance(turretBase.position, turretsActivePos.position) < 1f) {
            foreach(var turret in turrets) {
                if (turret.startFiringTimer > 0f) {
                    turret.startFiringTimer -= Time.deltaTime;
                    // Each FireTurrets call gives each turret one shot; afterwards its timer stays
                    // at zero or below.
                    if (turret.startFiringTimer <= 0f) {
                        CreateProjectile(turret.transform);
                        AudioHandler.instance.PlaySound(531, turret.transform.position);
                    }
                }
            }
        }
    }
    /* jumping from platform fall */
    private bool jumpingUp;
    /// <summary>
    /// Added to the target's height while jumping; it climbs to just over 4 and then falls back to
    /// 0.
    /// </summary>
    private float jumpHeight;
    private Vector3 jumpStartPos;
    private Vector3 jumpTarget;
    /// <summary>
    /// With no attack target the boss just returns to normal; during changeStage it aims for the
    /// fixed post-fall anchor and not the target.
    /// </summary>
    public void Jump() {
        if (boss.attacks.attackTarget != null) {
            if (currentState == State.changeStage) {
                jumpTarget = demonJumpToPositionAfterPlatformFall.position;
            } else {
                jumpTarget = boss.attacks.attackTarget.transform.position;
            }
            ChangeState(State.jumpStart);
        } else {
            ChangeState(State.normal);
        }
    }
    private void StateUpdate() {
        switch(currentState) {
            case State.jumpStart:
                boss.LookAtPositionSmooth(jumpTarget);
                // For the first 0.5 s the boss only turns toward the target.
                if (stateTimer > 0.5f) {
                    // manage jump heights
                    if (jumpingUp) {
                        // At 10 units/s the height passes 4 after about 0.4 s and takes about as
                        // long to fall, while the boss chases the raised point at 15 units/s.
                        jumpHeight += 10f * Time.deltaTime;
                        if (jumpHeight > 4f) {
                            jumpingUp = false;
                        }
                    } else {
                        jumpHeight -= 10f * Time.deltaTime;
                        if (jumpHeight < 0f) {
                            jumpHeight = 0f;
                        }
                    }
                    boss.transform.position = Vector3.MoveTowards(boss.transform.position, jumpTarget + new Vector3(0f, jumpHeight, 0f), 15f * Time.deltaTime);
                    // Distance is measured to the ground-level target, so landing can trigger
                    // while the boss is still in the air; jumpLand then pulls it down.
                    if (Vector3.Distance(boss.transform.position, jumpTarget) < 2f) {
                        ChangeState(State.jumpLand);
                        CBCameraController.instance.ShakeCamera(2f, 3f);
                    }
                }
                break;
            case State.jumpLand:
                boss.transform.position = Vector3.MoveTowards(boss.transform.position, jumpTarget, 15f * Time.deltaTime);
                // The landing settles for 1 s before StateEnd gives control back to the AI.
                if (stateTimer > 1f) {
                    ChangeState(State.normal);
                }
                break;
            case State.fireTurrets:
                // The shots are queued in StateEnd when this 1.25 s state exits.
                if (stateTimer > 1.25f)
                    ChangeState(State.normal);
                break;
            case State.changeStage:
                if (stateTimer > 5.25f) {
                    Player.instance.animations.PlayAnimation(117); // knck_down_end
                    Player.instance.transform.position = Vector3.MoveTowards(Player.instance.transform.position, playerPositionAfterPlatformFall.position, 10f * Time.deltaTime);
                } else {        
                    Player.instance.transform.position = Vector3.MoveTowards(Player.instance.transform.position, playerPositionDuringPlatformFall.position, 10f * Time.deltaTime);
                    Player.instance.LookAtPositionSmooth(playerPositionDuringPlatformFall.position);
                }
                // Jump runs while currentState is still changeStage, so it uses its fixed-target
                // branch. Its state change runs StateEnd for changeStage, which restores input and
                // sets stage 1.
                if (stateTimer > 7f) {
                    // play boss jump
                    Jump();
                    if (currentState == State.changeStage)
                        ChangeState(State.normal);
                    NPCAI.instance.ChangeNpcAiBehavior(boss, 43);
                }
                // ShakeCamera is called every frame in this half-second window.
                if (stateTimer > 5f && stateTimer < 5.5f) {
                    CBCameraController.instance.ShakeCamera(3f, 10f);
                }
                if (stateTimer > 1f && stateTimer < 6f) {
                    if (stateTimer > 1f && stateTimer < 2f) {
                        boss.animations.PlayAnimation(609); // jumpstart animation
                    } else {
                        boss.animations.PlayAnimation(604); // idle animation
                    }
                    // After 1.3 s the boss moves to its anchor at 15 units/s and turns at 250
                    // degrees/s.
                    if (stateTimer > 1.3f) { // timer to start walking
                        boss.transform.position = Vector3.MoveTowards(boss.transform.position, demonPositionDuringPlatformFall.position, 15f * Time.deltaTime);
                        boss.transform.rotation = Quaternion.RotateTowards(boss.transform.rotation, demonPositionDuringPlatformFall.rotation, 250f * Time.deltaTime);
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Exit work: the landing and the volley give control back to the AI, and changeStage gives
    /// back input and sets stage 1; normal and jumpStart do nothing on exit.
    /// </summary>
    private void StateEnd() {
        switch(currentState) {
            case State.jumpLand:
                boss.customBehaviour = false;
                boss.animations.PlayAnimation(604); // restore idle animation
                break;
            case State.fireTurrets:
                // Queues the staggered shots as the volley state exits.
                FireTurrets();
                boss.animations.PlayAnimation(604);//end jerk off animation
                boss.customBehaviour = false;
                break;
            case State.changeStage:
                Player.instance.inputs.ToggleInput(true); // reactivate input
                Player.instance.animations.PlayAnimation(Player.instance.animations.anim_idle);
                boss.customBehaviour = false;
                stage = 1;
                break;
        }
    }
    /// <summary>
    /// Start overwrites these with the results of name lookups.
    /// </summary>
    public Transform playerPositionDuringPlatformFall;
    public Transform playerPositionAfterPlatformFall;
    public Transform demonPositionDuringPlatformFall;
    public Transform demonJumpToPositionAfterPlatformFall;
    public Transform platform1;
}
