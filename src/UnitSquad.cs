/*
 * Spawns a squad of NPCs from a list of type ids and moves them as a group behind a leader. Setup
 * runs once, then Tick1000 runs four times a second. In idle, followers take formation slots
 * behind the leader; in combat, they adopt the leader's attack target. ChangeState and MoveTo send
 * orders to the leader alone. OnSquadDead fires when every unit is dead, and once no unit remains
 * the squad destroys itself and removes leftover NPCs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitSquad : MonoBehaviour {

    public bool setup;

    public enum State {
        Idle,
        Move,
        Combat
    }

    public State squadState;
    public bool disableTicks;
    public List<NPC> units = new List<NPC>();
    public List<int> unitList = new List<int>();

    public Action<UnitSquad> OnSquadDead;
    /// <summary>
    /// The leader is the first non-null unit. Each call keeps a single OnNpcDeath subscription on
    /// the leader, so the handler runs once per death. With no units left, the squad destroys itself and
    /// returns null.
    /// </summary>
    public NPC GetLeaderNpc() {
        foreach (NPC n in units) {
            if (n != null) {
                n.OnNpcDeath -= OnNpcDeath;
                n.OnNpcDeath += OnNpcDeath;
                return n;
            }
        }
        // Unity's overloaded null check reports an already destroyed component or object, so
        // Destroy is not called on a squad that is gone.
        if (this != null && gameObject != null) {
            CancelInvoke();
            Destroy(gameObject);
        }
        return null;
    }

    void OnNpcDeath(NPC npcDied) {
        bool allDied = true;
        foreach (NPC n in units) {
            // Every entry must be dead; an empty list counts as all dead.
            if (!n.dead) {
                allDied = false;
            }
        }
        if (allDied) {
            OnSquadDead?.Invoke(this);
        }
    }

    void OnDestroy() {
        foreach (NPC n in units) {
            if (n != null) {
                NPCHandler.instance.RemoveNpc(n.uniqueId);
            }
        }
    }

    void Start() {
        Setup();
    }

    public void Setup() {
        // Guards against a second spawn, since Start calls Setup and the method is public as well.
        if (setup) {
            return;
        }
        setup = true;
        foreach (int i in unitList) {
            NPC n = NPCHandler.instance.SpawnNpc(i, transform.position + new Vector3(UnityEngine.Random.Range(-3, 3), 0, UnityEngine.Random.Range(-3, 3)));
            // When a unit's onUnitDeath fires, it is removed from units, so GetLeaderNpc then
            // promotes the next unit.
            n.onUnitDeath += OnDeath;
            units.Add(n);
        }
        foreach (NPC n in units) {
            n.customBehaviour = true;
        }

        squadState = State.Idle;

        // Every unit starts under custom behaviour; only the leader is released, so it drives
        // movement for the rest.
        GetLeaderNpc().customBehaviour = false;

        InvokeRepeating("Tick1000", 1f, 0.25f);
    }

    void OnDeath(Unit u) {
        units.Remove(u.unitNpc);
    }

    public Vector3 GetIdlePosition(int counter) {
        int rowCount = 3;
        // Three slots per row, 1.5 units apart, with rows stepping back from the leader. Example:
        // counter 4 is row 1, slot 1, which is 1.5 behind and 1.5 to the right; counter 0 is the
        // leader's own spot.
        int row = counter / rowCount;
        int posInRow = counter % rowCount;
        return GetLeaderNpc().transform.position - GetLeaderNpc().transform.forward * 1.5f * row + GetLeaderNpc().transform.right * 1.5f * posInRow;
    }

    void Tick1000() {

        if (GetLeaderNpc() == null) { return; }

        if (GetLeaderNpc().attacks.attackTarget != null) {
            squadState = State.Combat;
        } else {
            squadState = State.Idle;
        }

        if (squadState == State.Idle) {
            int counter = 0;
            foreach (NPC n in units) {
                if (n != null) {
                    NPCAI.instance.SetNpcWalking(n, GetLeaderNpc().walking);

                    NPCAI.instance.ChangeCycleType(n, "idle");

                    // counter advances only for non-null units, so the leader, as the first
                    // non-null entry, takes slot 0 and is skipped.
                    if (counter > 0) {
                        n.customBehaviour = true;
                        Vector3 idlePosition = GetIdlePosition(counter);
                        // Within 1 unit of its slot, a follower is turned to the leader's yaw
                        // instead of being sent walking.
                        if (Vector3.Distance(n.transform.position, idlePosition) > 1f) {
                            n.pfinder.MoveTo(idlePosition, false);
                        } else {
                            n.SetRotationSlerp(GetLeaderNpc().transform.eulerAngles.y);
                        }
                    }
                    counter++;
                }
            }

        } else if (squadState == State.Combat) {
            foreach (NPC n in units) {
                // Followers drop custom behaviour and take the leader's attack target and the
                // combat cycle.
                if (!GetLeaderNpc().Equals(n)) {
                    n.customBehaviour = false;
                    n.attacks.SetTarget(GetLeaderNpc().attacks.attackTarget);

                    NPCAI.instance.ChangeCycleType(n, "combat");
                }
            }
        }
    }

    void TickUpdate() {

        if (squadState == State.Idle) {
            foreach (NPC n in units) {
                if (!n.pfinder.moving) {
                    n.animations.PlayAnimation(n.animations.anim_idle);
                }
            }
        }
    }

    public void ChangeState(State s) {
        if (GetLeaderNpc() == null) { return; }

        if (s == State.Combat) {
            NPCAI.instance.ChangeCycleType(GetLeaderNpc(), "combat");
        }
        if (s == State.Idle) {
            NPCAI.instance.ChangeCycleType(GetLeaderNpc(), "idle");
        }
    }

    public void MoveTo(Vector3 pos) {
        if (GetLeaderNpc() == null) { return; }

        // Orders within 1 unit of the leader's position are ignored; followers catch up through
        // their formation slots in Tick1000.
        if (Vector3.Distance(pos, GetLeaderNpc().transform.position) > 1f) {
            NPCAI.instance.ChangeCycleType(GetLeaderNpc(), "idle");

            if (JalvetraRuntimeUtils.DistanceToPlayer(GetLeaderNpc().transform.position) > 25f) {
                GetLeaderNpc().pfinder.MoveTo(pos, false);
            } else {
                GetLeaderNpc().pfinder.MoveTo(pos, false);
            }
        }
    }

    void Update() {
        TickUpdate();
    }

}
