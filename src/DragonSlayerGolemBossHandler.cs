using UnityEngine;

public class DragonSlayerGolemBossHandler : MonoBehaviour
{
    /// <summary>
    /// Tick1s looks the boss up by this type id every second. Its presence is what activates or
    /// deactivates the handler.
    /// </summary>
    private readonly int BossTypeId = 9203;

    // Ability edited by BossAbilityModifier
    private const int GolemAbilityId = 353;

    // Starting cast time at full HP
    private const float StartingAttackTime = 6f;

    // Cast time reduction per powerup
    private const float AttackTimeReductionPerPowerup = 2f;

    // Powerup triggers when HP is at or below 25%
    private const float PowerupHpThreshold = 0.25f;

    private const int MaxPowerups = 3;

    // Effect and chat line on powerup
    private const int StrengthGfxId = 117;
    private const string StrengthChatLine = "HESITATION AND DELAY ARE FATAL...";

    // Every 20s toggle resistances and announce
    private const float StateSwitchIntervalSeconds = 20f;

    // Effect played on resistance switch
    private const int StateSwitchGfxId = 61;

    /// <summary>
    /// Set at activation and lowered by 100 on each powerup. 150 becomes 50, then -50, then -150
    /// after three powerups.
    /// </summary>
    private int NormalResistanceValue;
    private string MagicStateLine = "YOUR SPELLS WANE AGAINST MY SKIN OF STONE";

    private string MeleeStateLine = "YOUR BLADES BREAK UPON MY SKIN OF STONE";

    private int BoostedResistanceValue = 1000;

    // Per-powerup flat changes
    private const int DamagePerPowerup = 10;
    private const int AccuracyPerPowerup = 150;

    // Health reduction per powerup (flat multiplier)
    private const float HealthMultiplierPerPowerup = 0.7f;

    private NPC boss;

    private bool active;

    // Timers
    private float stateTimer = 0f;              // counts down to next state switch
    /// <summary>
    /// Only toggled by SwitchState. ApplyState writes both resistances every time it runs.
    /// </summary>
    private bool magicResistState = false;      // false = low magic, high physical; true = low physical, high magic
    private bool stateWasInCombat = false;      // used to restart the 20s timer on new encounter

    // Powerups
    private bool powerupArmed = true;           // prevents multiple triggers while HP stays below threshold
    private int powerupCount = 0;
    private float startingHealth = 0f;

    private void Start()
    {
        // Update boss once per second
        InvokeRepeating("Tick1s", 1f, 1f);
    }

    private void Tick1s()
    {
        boss = NPCHandler.instance.GetNpcByTypeId(BossTypeId);

        if (boss == null)
        {
            Deactivate();
            return;
        }

        if (!active)
            Activate();

        UpdatePowerupsAtHalfHpOnly();
        UpdateStateSwitching();
    }

    private void Activate()
    {
        active = true;

        stateTimer = 0f;
        magicResistState = false;
        stateWasInCombat = false;

        // Reset powerup state
        BoostedResistanceValue = 1000;
        // Both resistance values are reset on each activation, so a respawned boss starts with
        // them restored.
        NormalResistanceValue = 150;
        powerupCount = 0;
        powerupArmed = true;
        // Max health is captured once at activation and is the base for every later health
        // reduction.
        startingHealth = boss.stats.GetStatValue(StatsHandler.StatType.health);

        // Start with magic resist low, physical resist high
        ApplyState(magicResistState);

        // Ensure the ability starts at 6s
        SetStartingAttackTime();
    }

    private void Deactivate()
    {
        active = false;
        stateTimer = 0f;
        stateWasInCombat = false;

        powerupCount = 0;
        // The next Activate re-arms powerups.
        powerupArmed = false;
    }

    private void SetStartingAttackTime()
    {
        AbilityHandler.Ability ability = AbilityHandler.instance.GetAbility(GolemAbilityId);

        if (ability == null)
            return;

        ability.attackTime = StartingAttackTime;
    }

    private void UpdatePowerupsAtHalfHpOnly()
    {
        if (boss == null)
            return;

        if (powerupCount >= MaxPowerups)
            return;

        // A powerup fires once each time HP crosses 25% going down, at most three times. Despite
        // the method name, the threshold is 25%.
        float hpPct = Mathf.Clamp01(Utils.GetHealthPercent(boss));

        // Re-arm only when HP recovers above threshold
        if (hpPct > PowerupHpThreshold)
            powerupArmed = true;

        if (powerupArmed && hpPct <= PowerupHpThreshold)
        {
            powerupArmed = false;
            DoPowerup();
        }
    }

    private void DoPowerup()
    {
        if (boss == null)
            return;

        // Strength effect on boss
        GFXHandler.instance.PlayEffect(StrengthGfxId, boss.transform.position);

        // Chat line
        UI_Chatbox.instance.AddChatMessage("<color=cyan>The golem surges with power, at the cost of its resistances.</color>", UI_Chatbox.MessageType.gameplay);
        UI_NPCChatBubbles.instance.AddChatBubble(StrengthChatLine, boss.transform);

        // Stat changes
        NormalResistanceValue -= 100;
        ApplyState(magicResistState);

        boss.stats.AddStat(StatsHandler.StatType.damagePhysical, DamagePerPowerup);
        boss.stats.AddStat(StatsHandler.StatType.accuracyPhysical, AccuracyPerPowerup);

        // Health reduction
        powerupCount++;
        ReduceHealthPerPowerup();

        // Cast time reduction
        ReduceAttackTimePerPowerup();
    }

    private void ReduceHealthPerPowerup()
    {
        // Flat reduction: total = base * (0.7 ^ count)
        float newMaxHealth = Mathf.Max(1f, startingHealth * Mathf.Pow(HealthMultiplierPerPowerup, powerupCount));

        boss.stats.SetStat(StatsHandler.StatType.health, newMaxHealth);
        // Current health is set to the new maximum, which refills it. HP then sits above 25% again
        // and re-arms the next powerup.
        boss.SetHealth(boss.stats.GetStatValue(StatsHandler.StatType.health));
    }

    private void ReduceAttackTimePerPowerup()
    {
        AbilityHandler.Ability ability = AbilityHandler.instance.GetAbility(GolemAbilityId);

        if (ability == null)
            return;

        // Cast time goes 6, then 4, then 2, then the 1.5 floor. This value lives on the shared
        // ability and persists until Activate resets it.
        ability.attackTime = Mathf.Max(1.5f, ability.attackTime - AttackTimeReductionPerPowerup);
    }

    private void UpdateStateSwitching()
    {
        if (boss == null)
            return;

        bool inCombat = boss.IsInCombat();

        // Reset timer when idle
        if (!inCombat)
        {
            stateTimer = 0f;
            stateWasInCombat = false;
            return;
        }

        // When combat starts, start the 20s cycle immediately (switch immediately on spawn-in combat)
        if (!stateWasInCombat)
        {
            stateWasInCombat = true;
            stateTimer = 0f;
            SwitchState();
            return;
        }

        // Count up during combat
        stateTimer += 1f;

        if (stateTimer < StateSwitchIntervalSeconds)
            return;

        // Reset and swap
        stateTimer = 0f;
        SwitchState();
    }

    private void SwitchState()
    {
        magicResistState = !magicResistState;
        ApplyState(magicResistState);

        // FX on switch
        GFXHandler.instance.PlayEffect(StateSwitchGfxId, boss.transform.position);

        // Chat/bubble
        UI_NPCChatBubbles.instance.AddChatBubble(magicResistState ? MagicStateLine : MeleeStateLine, boss.transform);
    }

    private void ApplyState(bool magicState)
    {
        if (boss == null)
            return;

        if (magicState)
        {
            // High magic resistance, normal physical resistance
            boss.stats.SetStat(StatsHandler.StatType.resistanceMagical, BoostedResistanceValue);
            boss.stats.SetStat(StatsHandler.StatType.resistancePhysical, NormalResistanceValue);
        }
        else
        {
            // High physical resistance, normal magic resistance
            boss.stats.SetStat(StatsHandler.StatType.resistanceMagical, NormalResistanceValue);
            boss.stats.SetStat(StatsHandler.StatType.resistancePhysical, BoostedResistanceValue);
        }
    }
}
