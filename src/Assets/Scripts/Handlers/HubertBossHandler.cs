/*
 * Runs a scripted charge-and-punch attack for the NPC of type 83. Tick1000 looks the boss up once
 * a second to activate or deactivate the handler. Each frame, while active and no dialogue is
 * open, a fixed 10 second timer may start ChargePunch if the player is within 15 units.
 * StateUpdate moves ChargePunch to Punch after 1.5 s and Punch back to Normal after 1 s.
 * ChangeState calls StateEnd on the old state before StateStart on the new one.
 */
using UnityEngine;

namespace Assets.Scripts.Handlers
{
public class HubertBossHandler : MonoBehaviour
{
    public bool active;

    public NPC boss;

    /// <summary>
    /// Activate never sets this, so it starts at 0 and the first range check happens on the first
    /// active frame.
    /// </summary>
    private float punchTimer;

    public float stateTimer;

    public State currentState;

    private void Start()
    {
        // The method is invoked by name every second after a 1 second delay; renaming Tick1000
        // silently stops it.
        InvokeRepeating("Tick1000", 1f, 1f);
    }

    private void Tick1000()
    {
        // Re-queried each tick, so the boss reference becomes null once the NPC is gone.
        boss = NPCHandler.instance.GetNpcByTypeId(83);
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
    }

    private void Update()
    {
        // An open dialogue freezes both the punch countdown and stateTimer.
        if (active && !DialogueHandler.instance.dialogueActive)
        {
            punchTimer -= Time.deltaTime;
            if (punchTimer <= 0f)
            {
                // The timer resets to 10 seconds whether or not the player is in range.
                punchTimer = 10f;
                if (Vector3.Distance(boss.transform.position, Player.instance.transform.position) < 15f)
                {
                    ChangeState(State.ChargePunch);
                }
            }
            StateUpdate();
        }
    }

    private void Activate()
    {
        active = true;
        stateTimer = 0f;
        currentState = State.Normal;
    }

    private void Deactivate()
    {
        active = false;
    }

    /// <summary>
    /// A request for the current state does nothing. StateEnd has to see the old state, so the
    /// order inside is fixed.
    /// </summary>
    private void ChangeState(State s)
    {
        if (boss != null)
        {
            if (currentState != s)
            {
                stateTimer = 0f;
                StateEnd();
                currentState = s;
                StateStart();
            }
        }
        else
        {
            Deactivate();
        }
    }

    /// <summary>
    /// Normal has no case and waits for Update. ChargePunch lasts until the first frame past 1.5 s,
    /// then Punch until the first frame past 1 s.
    /// </summary>
    private void StateUpdate()
    {
        stateTimer += Time.deltaTime;
        switch (currentState)
        {
            case State.ChargePunch:
                {
                    if (stateTimer > 1.5f)
                    {
                        ChangeState(State.Punch);
                    }

                    break;
                }
            case State.Punch:
                {
                    if (stateTimer > 1f)
                    {
                        ChangeState(State.Normal);
                    }

                    break;
                }
        }
    }

    private void StateStart()
    {
        switch (currentState)
        {
            // The boss is taken off its AI, turns toward the player's current position, and plays
            // the wind-up animation and effects.
            case State.ChargePunch:
                {
                    boss.customBehaviour = true;
                    boss.attacks.ForceResetAttack();
                    boss.pfinder.Stop();
                    boss.animations.PlayAnimation(842);
                    boss.LookAtPositionSmooth(Player.instance.transform.position);
                    GFXHandler.instance.PlayOffHandEffect(boss, 30);
                    GFXHandler.instance.PlayEffect(DataLists.Effects._117, boss.transform.position);
                    break;
                }
            case State.Punch:
                {
                    boss.customBehaviour = true;
                    boss.pfinder.Stop();
                    boss.animations.PlayAnimation(841);
                    GFXHandler.instance.PlayEffectLookAt(DataLists.Effects._115, boss.transform.position + boss.transform.forward, boss.transform.position);
                    AudioHandler.instance.PlaySound(695, boss.transform.position);
                    // The test samples 10 points 1 to 10 units ahead, 1.75 above the boss, and
                    // hits if the player is within 2 units horizontally of any. For example, a
                    // player 5 units ahead and 1.5 to the side matches at i = 4. The break deals
                    // damage once.
                    for (int i = 0;i < 10;i++)
                    {
                        Vector3 punchPos = boss.transform.position + new Vector3(0, 1.75f, 0) + (boss.transform.forward * (i + 1));
                        if (Utils.V3DistanceWithoutYAxis(Player.instance.transform.position, punchPos) < 2)
                        {
                            GFXHandler.instance.PlayEffect(DataLists.Effects._116, Player.instance.transform.position);
                            AudioHandler.instance.PlaySound(696, boss.transform.position);

                            // Magic damage of 10 or 11 (the int range excludes 12) with accuracy
                            // 50.
                            DamageHandler.Damage damage = new DamageHandler.Damage
                            {
                                attackerUnit = boss,
                                attackerAccuracy = 50f,
                                damage = Random.Range(10, 12),
                                damageType = DamageHandler.DamageType.magic
                            };
                            Player.instance.TakeDamage(damage);
                            break;
                        }
                    }

                    break;
                }
        }
    }

    private void StateEnd()
    {
        // Only leaving Punch restores the boss's own behaviour; moving from ChargePunch to Punch
        // keeps it scripted.
        if (currentState == State.Punch)
        {
            boss.customBehaviour = false;
        }
    }

    public enum State
    {
        Normal,
        ChargePunch,
        Punch
    }
}
}
