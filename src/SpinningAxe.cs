using UnityEngine;

public class SpinningAxe : MonoBehaviour
{
    public Transform axe;
    public Transform axeHitPos;

    [Header("Cycle")]
    public float cycleDuration = 3f;   // total loop time (seconds)
    public float spinDuration  = 0.5f; // how long the axe spins each loop
    public float startOffset   = 0f;   // time offset into cycle at Start
    public bool reverseDirection;

    [Header("Rotation")]
    public float axeSpeed = 1080f;     // degrees per second while spinning

    [Header("Damage")]
    public float hitRange     = 1f;
    public float hitCooldown  = 1f;
    public int   damageAmount = 5;

    private float axeHitCd;
    private bool  wasSpinning;

    void Update()
    {
        if (axe == null) return;

        // Cooldown tick
        if (axeHitCd > 0f) axeHitCd -= Time.deltaTime;

        // Determine whether we're currently inside the spin window of the cycle.
        // Handle the case where the spin window wraps past the end of the cycle
        // by testing both segments (start..start+duration and 0..wrap portion).
        float cycle = Mathf.Max(0.01f, cycleDuration);
        float spin  = Mathf.Clamp(spinDuration, 0f, cycle);
        // Repeat also wraps negative offsets: -1 with a 3 s cycle starts at 2.
        float start = Mathf.Repeat(startOffset, cycle);
        // Phase follows scene time, so axes with the same settings spin together, and reloading
        // the level restarts the cycle.
        float t     = Mathf.Repeat(Time.timeSinceLevelLoad, cycle);

        bool spinning;
        float localTime; // 0..spin window
        if (start + spin <= cycle)
        {
            // Spin window falls inside this cycle, no wrap
            spinning  = t >= start && t < start + spin;
            localTime = t - start;
        }
        else
        {
            // Spin window wraps past the end of the cycle
            float wrapEnd = (start + spin) - cycle; // remainder at the beginning of the cycle
            // Example: cycle 3, start 2.8, spin 0.5 gives wrapEnd 0.3; at t 0.1 localTime is 0.3.
            spinning = t >= start || t < wrapEnd;
            if (t >= start)
                localTime = t - start;
            else
                localTime = (cycle - start) + t; // time since start plus time since cycle start
        }

        // One-shot sound on the frame we just entered the spin window
        if (spinning && !wasSpinning)
        {
            AudioHandler.instance.PlaySound(1140, transform.position, 10);
        }
        wasSpinning = spinning;

        if (!spinning)
        {
            axe.localRotation = Quaternion.Euler(90f, 0f, 0f);
            return;
        }

        // Rotate based on progress through the spin window (frame-rate independent)
        float dir  = reverseDirection ? -1f : 1f;
        // At 1080 deg/s a 0.5 s spin turns 540 degrees, ending at 180 before the idle pose snaps
        // it back to 0.
        float zRot = localTime * axeSpeed * dir;
        axe.localRotation = Quaternion.Euler(90f, 0f, zRot);

        // Player hit detection
        if (axeHitCd <= 0f
            && Player.instance != null
            && axeHitPos != null
            && Vector3.Distance(Player.instance.transform.position, axeHitPos.position) < hitRange)
        {
            DamageHandler.Damage d = new DamageHandler.Damage
            {
                damage = damageAmount,
                attackerAccuracy = 10000,
                damageType = DamageHandler.DamageType.physical,
            };
            d.damageEffects = new System.Collections.Generic.List<DamageHandler.DamageEffect>
            {
                new DamageHandler.DamageEffect
                {
                    effectType = DamageHandler.DamageEffectType.knockback,
                    amount = 3f,
                    time = 1f,
                    damageDealerPosition = axeHitPos.position,
                }
            };

            // Either buff avoids the damage, but the cooldown still starts below.
            if (!Player.instance.buffs.HasBuff(73) && !Player.instance.buffs.HasBuff(27))
            {
                AudioHandler.instance.PlaySound(81, transform.position);
                Player.instance.TakeDamage(d);
            }
            else
            {
                UI_HitSplashes.instance.AddSpecialHitsplat(Player.instance.transform, "Evade!", Color.white);
                AudioHandler.instance.PlaySound(670, transform.position);
            }

            // With the default 1 s cooldown and 0.5 s spin, the player can be hit at most once per
            // spin.
            axeHitCd = hitCooldown;
        }
    }
}
