using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boss with type id 482 rotates its one weak defence style: 2 s wind-up, 2 s wind-down, then 15–30
/// s in the new style.
/// </summary>
public class GreywallBossHandler : MonoBehaviour
{
    public static GreywallBossHandler instance;
    public Transform bossSpawnPosition;
    public NPC boss;
    public State currentState;
    public Style defenceWeakness;
    private float changeStyleTimer;
    private float changingStyleTimer;

    void Awake() {
        instance = this;
    }

    void Start() {
        InvokeRepeating("Tick1000", 0f, 1f);
    }

    private void OnBossDeath(Unit u) {
        Debug.Log("on boss death");
        // Moves quest 54 from phase 3 to 4 only, so a kill at any other phase leaves the quest
        // alone.
        if (QuestHandler.instance.getQuestPhase(54) == 3) QuestHandler.instance.UpdateQuest(54, 4);
    }

    public enum State {
        normal, changingStyleUp, changingStyleDown
    }

    public enum Style {
        melee, magic, ranged
    }

    private void Tick1000() {
        // The death handler is attached only when the reference is first found, so it is attached
        // once per boss instance.
        if (boss == null) {
            boss = NPCHandler.instance.GetNpcByTypeId(482);
            if (boss != null) {
                boss.onUnitDeath += OnBossDeath;
                // The first style change starts one second after the boss is found.
                changeStyleTimer = 1;
            }
        }
    }

    /// <summary>
    /// Locks the boss, with immunity and no AI, for the whole transition; Update moves it through
    /// changingStyleUp, then changingStyleDown, then normal.
    /// </summary>
    void ChangeDefenceStyle(Style style) {
        changingStyleTimer = 2f;
        defenceWeakness = style;
        boss.immuneToDamage = true;
        boss.customBehaviour = true;
        NPCAI.instance.ResetCycle(boss);
        boss.attacks.ForceResetAttack();
        boss.animations.PlayAnimation(797);
        boss.animations.disableAnimations = true;
        currentState = State.changingStyleUp;
    }

    void Update() {
        if (changeStyleTimer > 0f) {
            changeStyleTimer -= Time.deltaTime;
            if (changeStyleTimer <= 0f) {
                List<Style> styles = new List<Style>();
                styles.Add(Style.magic);
                styles.Add(Style.melee);
                styles.Add(Style.ranged);
                // Random.Range with int bounds excludes the maximum, so 0–2 covers all three
                // styles.
                ChangeDefenceStyle(styles[Random.Range(0, 3)]);
            }
        }
        if (changingStyleTimer > 0f) {
            changingStyleTimer -= Time.deltaTime;
            if (changingStyleTimer <= 0f) {
                if (currentState == State.changingStyleUp) {
                    currentState = State.changingStyleDown;
                    changingStyleTimer = 2f;
                    // The weakness takes effect only at the midpoint of the transition, not when
                    // the style is chosen.
                    ApplyStyle();
                    boss.animations.disableAnimations = false;
                    boss.animations.PlayAnimation(798);
                    boss.animations.disableAnimations = true;
                }
                else if (currentState == State.changingStyleDown) {
                    currentState = State.normal;
                    boss.customBehaviour = false;
                    boss.immuneToDamage = false;
                    boss.animations.disableAnimations = false;
                    NPCAI.instance.ResetCycle(boss);
                    // The int overload gives whole seconds from 15 to 29.
                    changeStyleTimer = Random.Range(15, 30);
                }
            }
        }
    }

    /// <summary>
    /// Every resistance is first reset to 300, so only the chosen style's resistance is 0 and no
    /// earlier weakness carries over.
    /// </summary>
    void ApplyStyle() {
        boss.stats.SetStat(StatsHandler.StatType.resistanceMagical, 300);
        boss.stats.SetStat(StatsHandler.StatType.resistancePhysical, 300);
        boss.stats.SetStat(StatsHandler.StatType.resistanceRanged, 300);

        Color color = Color.cyan;
        if (defenceWeakness == Style.magic) {
            boss.stats.SetStat(StatsHandler.StatType.resistanceMagical, 0);
            color = Color.cyan;

        }
        else if (defenceWeakness == Style.ranged) {
            boss.stats.SetStat(StatsHandler.StatType.resistanceRanged, 0);
            color = Color.yellow;

        }
        else if (defenceWeakness == Style.melee) {
            boss.stats.SetStat(StatsHandler.StatType.resistancePhysical, 0);
            color = Color.red;
        }
        // fresnel colours
        var renderers = boss.spawnedModel.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var renderer in renderers) {
            foreach (var material in renderer.materials) {
                // The tint signals the current weakness; multiplying by 15 pushes the colour into
                // HDR brightness.
                material.SetColor("_FresnelColor", color * 15);
            }
        }
    }
}
