/// <summary>
/// Runs a boss fight for NPC type 482. Once a second, Tick1000 sets active from the trigger box
/// check and quest 54 being at phase 15 or later. It also finds the boss and hooks its death, and
/// toggles falling rocks while the boss is respawning. While active, Update counts down three
/// timers: changeStyleTimer picks a random style, changingStyleTimer steps through a 2 second
/// wind-up and a 2 second wind-down, and gridTimer resolves a grid attack. Boss death sets
/// GOGRewardChest, and at phase 16 it moves quest 54 to phase 17 and starts cinematic 198.
/// </summary>
public class GhostOfGreywallBossHandler : UnityEngine.MonoBehaviour
{
    public static GhostOfGreywallBossHandler instance;

    /// <summary>
    /// Recomputed every second by Tick1000; while false, Update returns at once, so all timers
    /// pause rather than run out.
    /// </summary>
    public bool active;

    public TriggerBox tb;

    /// <summary>
    /// Found lazily in Tick1000. Update dereferences it when a timer expires, and changeStyleTimer
    /// is first set only once the boss is found.
    /// </summary>
    public NPC boss;

    public UnityEngine.GameObject fallingRocks;

    /// <summary>
    /// Moves normal, then changingStyleUp, then changingStyleDown, then back to normal.
    /// </summary>
    public GhostOfGreywallBossHandler.ChangingStyleState currentState;

    public GhostOfGreywallBossHandler.Style currentStyle;

    /// <summary>
    /// Seconds until the next style change; zero or below means no change is pending.
    /// </summary>
    public float changeStyleTimer;

    public float changingStyleTimer;

    /// <summary>
    /// The centre x of the safe grid column, which GridHit compares against.
    /// </summary>
    public float gridHitX;

    public float gridTimer;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Runs Tick1000 at once and then every second.
        InvokeRepeating("Tick1000", 0f, 1f);
    }

    private void OnBossDeath(Unit u)
    {
        GFXHandler.instance.PlayEffect(222, boss.transform.position);
        AudioHandler.instance.PlaySound(1021, boss.transform.position);
        UnityEngine.Debug.Log("on boss death");
        Variables.instance.SetVarInt("GOGRewardChest", 1);
        // Only the exact phase 16 advances the quest, so a later death at phase 17 or beyond does
        // not replay the cinematic.
        if (QuestHandler.instance.getQuestPhase(54) == 16)
        {
            QuestHandler.instance.UpdateQuest(54, 17);
            CinematicMaster3000.instance.StartCinematic(198);
        }
    }

    private void Tick1000()
    {
        active = JalvetraRuntimeUtils.ColliderContainsPoint(tb.transform) && QuestHandler.instance.getQuestPhase(DataLists.Quests._54) >= 15;

        // A destroyed NPC compares equal to null in Unity, so the lookup and death subscription
        // repeat for a newly spawned boss.
        if (boss == null)
        {
            boss = NPCHandler.instance.GetNpcByTypeId(482);
            if (boss != null)
            {
                boss.onUnitDeath += OnBossDeath;
                // The first style change comes one second after the boss is found.
                changeStyleTimer = 1f;
            }
        }

        if ((boss == null || boss.dead) && QuestHandler.instance.getQuestPhase(DataLists.Quests._54) >= 16)
        {
            // When the boss is dead but not respawning, neither branch runs, so the rocks keep
            // whatever state they had.
            if (NPCHandler.instance.IsRespawning(482))
            {
                fallingRocks.SetActive(true);
                if (JalvetraRuntimeUtils.ColliderContainsPoint(tb)
                    && JalvetraRuntimeUtils.Random() > 85
                    && !CinematicMaster3000.instance.CinematicActive()
                    && !DialogueHandler.instance.dialogueActive
                    && Variables.instance.GetVarIntValue("Q54GhostsFinalEncounter") == 1)
                {
                    GFXHandler.instance.PlayEffect(86, Player.instance.transform.position);
                    // The cast applies to currentHealth before the multiply, so 57.8 health
                    // becomes 57, which gives 5.7 true damage.
                    Player.instance.TakeDamage(new DamageHandler.Damage
                    {
                        damage = (int)Player.instance.currentHealth * 0.1f,
                        damageType = DamageHandler.DamageType.trueDamage
                    });
                }
            }
        }
        else
        {
            // Reached when the boss is alive or quest 54 is below phase 16.
            fallingRocks.SetActive(false);
        }
    }

    private void Update()
    {
        if (!active)
        {
            return;
        }
        if (gridTimer > 0f)
        {
            gridTimer -= UnityEngine.Time.deltaTime;
            if (gridTimer <= 0f)
            {
                GridHit();
            }
        }
        if (changeStyleTimer > 0f)
        {
            changeStyleTimer -= UnityEngine.Time.deltaTime;
            if (changeStyleTimer <= 0f)
            {
                // Style changes wait until the boss's attack delay has run out.
                if (boss.attacks.attackDelayTimer <= 0f)
                {
                    System.Collections.Generic.List<GhostOfGreywallBossHandler.Style> styles = new System.Collections.Generic.List<GhostOfGreywallBossHandler.Style>();
                    styles.Add(GhostOfGreywallBossHandler.Style.magic);
                    styles.Add(GhostOfGreywallBossHandler.Style.ranged);
                    styles.Add(GhostOfGreywallBossHandler.Style.fastAttacks);
                    StartChangingStyle(Utils.PickRandomItemFromList(styles));
                }
                else
                {
                    // A small positive value keeps the timer alive, so the check repeats on the
                    // next active frame.
                    changeStyleTimer = 0.01f;
                }
            }
        }
        if (changingStyleTimer > 0f)
        {
            changingStyleTimer -= UnityEngine.Time.deltaTime;
            if (changingStyleTimer <= 0f)
            {
                // End of the wind-up: start a second 2 second wind-down and apply the style at
                // this midpoint.
                if (currentState == GhostOfGreywallBossHandler.ChangingStyleState.changingStyleUp)
                {
                    currentState = GhostOfGreywallBossHandler.ChangingStyleState.changingStyleDown;
                    changingStyleTimer = 2f;
                    ApplyStyle();
                    return;
                }
                if (currentState == GhostOfGreywallBossHandler.ChangingStyleState.changingStyleDown)
                {
                    // End of the wind-down: hand control back to the normal AI and lift the damage
                    // immunity set in StartChangingStyle.
                    currentState = GhostOfGreywallBossHandler.ChangingStyleState.normal;
                    boss.customBehaviour = false;
                    boss.immuneToDamage = false;
                    boss.animations.disableAnimations = false;
                    NPCAI.instance.ResetCycle(boss);
                    // Unity's integer Random.Range excludes the maximum, so the next change comes
                    // after 4 to 9 whole seconds.
                    changeStyleTimer = UnityEngine.Random.Range(4, 10);
                }
            }
        }
    }

    private void StartChangingStyle(GhostOfGreywallBossHandler.Style style)
    {
        // The boss is immune to damage and under custom behaviour for the whole 4 seconds of
        // wind-up and wind-down.
        changingStyleTimer = 2f;
        currentStyle = style;
        boss.immuneToDamage = true;
        boss.customBehaviour = true;
        NPCAI.instance.ResetCycle(boss);
        boss.attacks.ForceResetAttack();
        currentState = GhostOfGreywallBossHandler.ChangingStyleState.changingStyleUp;
        AudioHandler.instance.PlaySound(1017, boss.transform.position);
        boss.animations.PlayAnimation(1007);
        // Stays set until the wind-down ends and clears it.
        boss.animations.disableAnimations = true;
        if (currentStyle == GhostOfGreywallBossHandler.Style.magic)
        {
            NPCAI.instance.ChangeNpcAiBehavior(boss, 66);
            GFXHandler.instance.PlayEffect(197, boss.transform.position);
        }
        else if (currentStyle == GhostOfGreywallBossHandler.Style.ranged)
        {
            NPCAI.instance.ChangeNpcAiBehavior(boss, 65);
            GFXHandler.instance.PlayEffect(196, boss.transform.position);
        }
        else if (currentStyle == GhostOfGreywallBossHandler.Style.fastAttacks)
        {
            NPCAI.instance.ChangeNpcAiBehavior(boss, 67);
            GFXHandler.instance.PlayEffect(196, boss.transform.position);
        }
        else if (currentStyle == GhostOfGreywallBossHandler.Style.grid)
        {
            GFXHandler.instance.PlayEffect(197, boss.transform.position);
        }
    }

    /// <summary>
    /// Runs at the midpoint of the change; only grid needs extra work here, since the other styles
    /// changed the AI behaviour at the start.
    /// </summary>
    private void ApplyStyle()
    {
        if (currentStyle == GhostOfGreywallBossHandler.Style.grid)
        {
            StartGrid();
        }
    }

    private void StartGrid()
    {
        AudioHandler.instance.PlaySound(1018, boss.transform.position);
        gridTimer = 2f;
        UnityEngine.Vector3 playerPosition = Utils.PlayerPosition();
        // One column is left out of the effects and becomes the only safe place when GridHit fires
        // 2 seconds later.
        int safeColumn = Utils.Random(1, 19);
        for (int column = 0; column < 20; column++)
        {
            // The columns sit at x offsets from -10 to +9 around the player's x, one unit apart.
            UnityEngine.Vector3 cellPosition = playerPosition + new UnityEngine.Vector3(-10 + column, 0f, 0f);
            if (column != safeColumn)
            {
                cellPosition = Utils.FloorV3(cellPosition);
                GFXHandler.instance.PlayEffect(195, cellPosition);
            }
            else
            {
                // The x from FloorV3 is truncated to an int and moved to the cell centre, so an x
                // of 5 gives 5.5.
                gridHitX = (int)Utils.FloorV3(cellPosition).x + 0.5f;
            }
        }
    }

    private void GridHit()
    {
        UnityEngine.Vector3 playerPosition = Utils.PlayerPosition();
        AudioHandler.instance.PlaySound(1019, boss.transform.position);
        // Only x is compared, and being more than 0.5 away counts as a hit: with gridHitX 5.5, a
        // player at x 6.1 is 0.6 away and takes the damage.
        float distance = UnityEngine.Mathf.Abs(playerPosition.x - gridHitX);
        UnityEngine.Debug.Log("dist " + distance + ", " + playerPosition.x + ", " + gridHitX);
        if (distance > 0.5f)
        {
            DamageHandler.Damage damage = new DamageHandler.Damage
            {
                attackerAccuracy = 800f,
                damageType = DamageHandler.DamageType.magic,
                damage = Utils.Random(60, 120),
                attackerUnit = boss
            };
            Player.instance.TakeDamage(damage);
        }
    }

    public enum ChangingStyleState
    {
        normal = 0,
        changingStyleUp = 1,
        changingStyleDown = 2
    }

    public enum Style
    {
        magic = 0,
        ranged = 1,
        grid = 2,
        fastAttacks = 3
    }
}
