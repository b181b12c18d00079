/*
 * Runs an automated skirmish between teams of NPCs around a set of conquest points. While active,
 * Spawn adds a few NPCs per team every seven seconds, each set to aggro the other team. Tick
 * returns any NPC without an attack target to the idle cycle four times a second. GetMovePosition
 * steers NPCs from their base to a conquest point and on to the enemy base. Deactivate removes
 * spawned NPCs through NPCHandler.
 */
using System;
using System.Collections; using System.Collections.Generic;
using UnityEngine;

public class BattleFieldHandler : MonoBehaviour {

    public static BattleFieldHandler instance;

    public bool active;

    [System.Serializable]
    public class Team {
        public int team;
        public List<NPC> npcs = new List<NPC>();
        public List<int> npcTypes = new List<int>();
        public Transform startPos;
    }
    public List<Team> teams = new List<Team>();
    public List<Transform> conquestPoints = new List<Transform>();

    void Awake() {
        instance = this;
    }
    void Start() {
        // Both keep repeating whatever the value of active; each handler returns early while the
        // field is off.
        InvokeRepeating("Spawn", 1, 7);
        InvokeRepeating("Tick", 1, 0.25f);
    }

    void Spawn() {
        if (!active) {
            return;
        }
        foreach (Team team in teams) {
            // The bound is redrawn each iteration from 2–4, since the upper bound is exclusive.
            // Two NPCs therefore always spawn, a third when a fresh draw is 3 or 4, and a fourth
            // only if the next draw is 4.
            for (int i = 0; i < UnityEngine.Random.Range(2, 5); i++) {
                // Integer Random.Range(-3, 3) yields -3 to 2, so the scatter leans slightly toward
                // negative x and z.
                NPC n = NPCHandler.instance.SpawnNpc(team.npcTypes[UnityEngine.Random.Range(0, team.npcTypes.Count)], team.startPos.position + new Vector3(UnityEngine.Random.Range(-3, 3), 0, UnityEngine.Random.Range(-3, 3)));
                n.transform.rotation = Quaternion.Euler(0, JalvetraRuntimeUtils.Random(0, 360), 0);
                n.returnDistance = 999;
                n.SetTeam(team.team);
                Debug.Log("spawned " + team.team + ", " + n.npcTypeId + "; " + n.uniqueId);

                n.aggroTeams.Add(GetOtherTeam(team.team).team);
                // Team 6 also treats team 2 as hostile, in addition to the opposing team.
                if (n.GetTeam() == 6) {
                    n.aggroTeams.Add(2);
                }
                team.npcs.Add(n);
            }
        }
    }

    public void Activate() {
        active = true;
        Spawn();
    }
    public void Deactivate() {
        foreach (Team team in teams) {
            foreach (NPC n in team.npcs) {
                if (n != null) {
                    NPCHandler.instance.RemoveNpc(n.uniqueId);
                }
            }
        }
        active = false;
    }

    void Tick() {
        if (!active) {
            return;
        }
        foreach (Team team in teams) {
            foreach (NPC n in team.npcs) {
                if (n != null) {
                    if (n.attacks.attackTarget == null) {
                        NPCAI.instance.ChangeCycleType(n, "idle");
                    }
                }
            }
        }
    }

    public Team GetNpcTeam(NPC n) {
        foreach (Team team in teams) {
            foreach (NPC n2 in team.npcs) {
                if (n2 != null && n2.uniqueId == n.uniqueId) {
                    return team;
                }
            }
        }
        return null;
    }

    public Vector3 GetMovePosition(NPC n) {
        Team team = GetNpcTeam(n);
        if (team != null) {
            // Example: an NPC 30 units from its own start, 50 from the enemy start and 15 from the
            // nearest conquest point heads for that point. Once within 10 of it, the NPC heads for
            // the enemy base.
            if (Vector3.Distance(n.transform.position, team.startPos.position) < 10f) {
                return conquestPoints[UnityEngine.Random.Range(0, conquestPoints.Count)].position + new Vector3(UnityEngine.Random.Range(-3, 3), 0, UnityEngine.Random.Range(-3, 3)); // find conquest point
            } else {
                Vector3 nextConquestPoint = Utils.GetClosestTransform(conquestPoints.ToArray(), n.transform.position).position;
                if (Vector3.Distance(n.transform.position, GetOtherTeam(team.team).startPos.position) < Vector3.Distance(n.transform.position, team.startPos.position)) {
                    return GetOtherTeam(team.team).startPos.position; // go to enemy base
                } else if (Vector3.Distance(n.transform.position, nextConquestPoint) < 10f) {
                    return GetOtherTeam(team.team).startPos.position; // go to enemy base
                } else if (Vector3.Distance(n.transform.position, nextConquestPoint) > 10f) {
                    return Utils.GetClosestTransform(conquestPoints.ToArray(), n.transform.position).position; // go to the closest conquestpoint to me
                } else {
                    return GetOtherTeam(team.team).startPos.position; // go to enemy base
                }
            }
        } else {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Returns the first team whose number differs, which is the sole opponent when there are two
    /// teams; returns null if every team has myTeam.
    /// </summary>
    public Team GetOtherTeam(int myTeam) {
        foreach (Team team in teams) {
            if (team.team != myTeam) {
                return team;
            }
        }
        return null;
    }

    void Update() {

    }
}
