/*
 * Runs a scripted charge-and-punch attack for a boss NPC that is looked up by type each second.
 * Tick1000 finds the boss, activates the handler, and heals the boss while a bridge counter
 * variable is below 4; when the boss is gone it deactivates. While active, Update rolls a random
 * 5–14 second timer that may start ChargePunch if the player is close. StateUpdate then moves
 * ChargePunch to Punch and Punch back to Normal. ChangeState calls StateEnd on the old state
 * before StateStart on the new one. Both timers skip frames while a cinematic runs.
 */
namespace Assets.Scripts.Handlers
{
    using UnityEngine;

    public class GuardianOfEtherlightHandler : MonoBehaviour
    {
        public bool active;

        public NPC boss;

        /// <summary>
        /// Counts down in Update. Activate sets it to 20, so the first punch roll comes 20 seconds
        /// after activation.
        /// </summary>
        private float punchTimer;

        /// <summary>
        /// Seconds spent in currentState. It is reset by ChangeState and Activate and advanced by
        /// StateUpdate.
        /// </summary>
        public float stateTimer;

        public GuardianOfEtherlightHandler.State currentState;

        private void Start()
        {
            // The method is invoked by name, first after 1 second and then every second, so
            // renaming Tick1000 stops the ticks without a compile error.
            InvokeRepeating("Tick1000", 1f, 1f);
        }

        private void Tick1000()
        {
            if (CinematicMaster3000.instance.CinematicActive())
            {
                return;
            }

            // The boss is re-queried every tick, so a despawned boss becomes null and leads to
            // Deactivate below.
            boss = NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._628);
            if (boss != null)
            {
                if (!active)
                {
                    Activate();
                }

                // Regeneration runs only while the counter is under 4 and GetHealthPercent reports
                // less than 1. For example, with the counter at 3 the boss gains 20 health per
                // second; from 4 upward it gains none.
                if (Variables.instance.GetVarIntValue("EtherlightDungeonBridgeCounter") < 4 && Utils.GetHealthPercent(boss) < 1f)
                {
                    boss.AddHealth(20f);
                }
            }
            else
            {
                Deactivate();
            }
        }

        private void Update()
        {
            if (CinematicMaster3000.instance.CinematicActive())
            {
                return;
            }

            if (active)
            {
                punchTimer -= Time.deltaTime;
                if (punchTimer <= 0f)
                {
                    // The int overload of Random.Range excludes its maximum, so the next roll is 5
                    // to 14 whole seconds. The timer restarts even when the player is out of
                    // range.
                    punchTimer = Random.Range(5, 15);
                    if (Vector3.Distance(boss.transform.position, Player.instance.transform.position) < 100f)
                    {
                        // If a punch is already charging, ChangeState ignores this because the
                        // state is unchanged.
                        ChangeState(GuardianOfEtherlightHandler.State.ChargePunch);
                    }
                }
                StateUpdate();
            }
        }

        /// <summary>
        /// Called only from Tick1000 when the boss exists and the handler was inactive. It puts the
        /// fight in Normal with a 20 second grace period.
        /// </summary>
        private void Activate()
        {
            active = true;
            stateTimer = 0f;
            currentState = GuardianOfEtherlightHandler.State.Normal;
            punchTimer = 20f;
        }

        private void Deactivate()
        {
            // Only the flag is cleared; currentState, the timers and the boss's customBehaviour
            // keep their values.
            active = false;
        }

        private void ChangeState(GuardianOfEtherlightHandler.State s)
        {
            if (boss != null)
            {
                // Re-requesting the current state is a no-op, so stateTimer is not restarted
                // mid-state.
                if (currentState != s)
                {
                    stateTimer = 0f;
                    // StateEnd must run while currentState still holds the old state, and
                    // StateStart after the new one is set.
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
        /// Normal has no case and stays until Update rolls a punch. Timing: ChargePunch at 0 s
        /// becomes Punch on the first frame past 1.5 s, then Normal on the first frame past 1 s
        /// more.
        /// </summary>
        private void StateUpdate()
        {
            stateTimer += Time.deltaTime;
            switch (currentState)
            {
                case GuardianOfEtherlightHandler.State.ChargePunch:
                    {
                        if (stateTimer > 1.5f)
                        {
                            ChangeState(GuardianOfEtherlightHandler.State.Punch);
                        }

                        break;
                    }
                case GuardianOfEtherlightHandler.State.Punch:
                    {
                        if (stateTimer > 1f)
                        {
                            ChangeState(GuardianOfEtherlightHandler.State.Normal);
                        }

                        break;
                    }
            }
        }

        private void StateStart()
        {
            switch (currentState)
            {
                // The boss is taken off its normal AI: attacks are reset and pathfinding stopped.
                // It turns toward where the player stands now, and one of the five listed voice
                // clips plays.
                case GuardianOfEtherlightHandler.State.ChargePunch:
                    {
                        AudioHandler.instance.Play2DSound(DataLists.Audio._776);
                        boss.customBehaviour = true;
                        boss.attacks.ForceResetAttack();
                        boss.pfinder.Stop();
                        boss.animations.PlayAnimation(DataLists.Npcs.Animations._864);
                        boss.LookAtPositionSmooth(Player.instance.transform.position);
                        GFXHandler.instance.PlayOffHandEffect(boss, DataLists.Effects._30);
                        GFXHandler.instance.PlayEffect(DataLists.Effects._125, boss.transform.position);
                        AudioHandler.instance.Play2DSound(Utils.PickRandomIntFromList(new System.Collections.Generic.List<int>() { DataLists.Audio._777, DataLists.Audio._778, DataLists.Audio._779, DataLists.Audio._780, DataLists.Audio._781 }));
                        break;
                    }
                case GuardianOfEtherlightHandler.State.Punch:
                    {
                        AudioHandler.instance.Play2DSound(DataLists.Audio._775);
                        boss.customBehaviour = true;
                        boss.pfinder.Stop();
                        // The punch travels along the boss's facing from the charge-up, so moving
                        // aside during the wind-up avoids it.
                        GFXHandler.instance.PlayEffectLookAt(DataLists.Effects._123, boss.transform.position + boss.transform.forward, boss.transform.position);
                        AudioHandler.instance.PlaySound(DataLists.Audio._695, boss.transform.position);
                        // The test samples 100 points 1 to 100 units ahead, 1.75 above the boss,
                        // and hits if the player is within 2 units horizontally of any of them.
                        // For example, a player 10 units ahead and 1 unit to the side matches at i
                        // = 9. The break applies damage at most once.
                        for (int i = 0;i < 100;i++)
                        {
                            Vector3 punchPos = boss.transform.position + new Vector3(0, 1.75f, 0) + (boss.transform.forward * (i + 1));
                            if (Utils.V3DistanceWithoutYAxis(Player.instance.transform.position, punchPos) < 2)
                            {
                                GFXHandler.instance.PlayEffect(DataLists.Effects._124, Player.instance.transform.position);
                                AudioHandler.instance.PlaySound(DataLists.Audio._696, boss.transform.position);

                                // True damage of 30–39 with accuracy 999, plus effect id 2 as a
                                // buff for 3 seconds.
                                DamageHandler.Damage damage = new DamageHandler.Damage
                                {
                                    attackerUnit = boss,
                                    attackerAccuracy = 999f,
                                    damage = Random.Range(30, 40),
                                    damageType = DamageHandler.DamageType.trueDamage,
                                    damageEffects = new System.Collections.Generic.List<DamageHandler.DamageEffect>()
                                    {
                                        new DamageHandler.DamageEffect{ effectType = DamageHandler.DamageEffectType.buff, id = 2, time = 3f }
                                    }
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
            // Only leaving Punch hands the boss back to its AI; ChargePunch to Punch keeps
            // customBehaviour set.
            if (currentState == GuardianOfEtherlightHandler.State.Punch)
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
