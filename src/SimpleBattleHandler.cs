/*
 * Runs a battle between configured teams while a set of CBActions checks passes. Start builds the
 * checks from activeChecks and schedules Tick1000 once per second; each tick re-evaluates them,
 * setting active or calling End, then updates every team. A team update sends idle squads to
 * battleFieldMiddle, makes each unit's NPC aggressive toward all other teams' unit types, and
 * spawns a squad at the team's start when it has too few NPCs. End removes every squad unit's NPC
 * through NPCHandler.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SimpleBattleHandler : MonoBehaviour
{
    public bool active;
    public static SimpleBattleHandler instance;
    public string activeChecks;
    public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();

    public int maxNpcCount = 5;
    public List<Team> teams = new List<Team>();
    public int dontSpawnOnTopOfPlayerDistance = 4;
    public Transform battleFieldMiddle;
    
    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        generatedChecks = CBActions.instance.CreateCBChecks(activeChecks);
        InvokeRepeating("Tick1000", 0, 1);
    }

    void Tick1000()
    {
        // Invoked ticks keep arriving while the component is disabled, so they are ignored here.
        if (!enabled) { return; }

        if (CBActions.instance.CheckCBChecks(generatedChecks, this)) {
            active = true;
        } else
        {
            // End runs on every failing tick, not just when the battle stops, so NPCs keep being
            // removed each second while the checks fail.
            End();
        }

        if (!active) { return; }

        foreach (Team t in teams)
        {
            UpdateTeam(t);
        }
    }

    void UpdateTeam(Team t)
    {
        List<NPC> currentNpcs = new List<NPC>();
        foreach (UnitSquad s in t.squads)
        {

            //Set MoveTo
            if(s.squadState == UnitSquad.State.Idle)
            {
                s.MoveTo(battleFieldMiddle.position);
            }

            foreach(Unit u in s.units)
            {
                if(u != null && u.unitNpc != null)
                {
                    currentNpcs.Add(u.unitNpc);
                }
            }

            foreach (Unit u in s.units)
            {
                if (u == null || u.unitNpc == null) { continue; }

                u.unitNpc.aggressive = true;
                u.unitNpc.aggroDistance = 10;

                foreach (Team t2 in teams)
                {
                    if(t2.id != t.id)
                    {

                        foreach (int i in t2.unitList)
                        {

                            // Types are added only if missing, so repeated ticks don't fill
                            // aggroNpcTypes with duplicates.
                            if (!u.unitNpc.aggroNpcTypes.Contains(i))
                            {
                                u.unitNpc.aggroNpcTypes.Add(i);
                            }

                        }
                    }
                }
            }
        }

        // Counts NPCs across all the team's squads; with maxNpcCount 5 and 4 live NPCs, one new
        // squad is created this tick.
        if (currentNpcs.Count < maxNpcCount)
        {
            // Spawns only between the two distances: with view distance 50 and
            // dontSpawnOnTopOfPlayerDistance 4, a start 10 away spawns, 3 or 60 away does not.
            if(JalvetraRuntimeUtils.DistanceToPlayer(t.startPos.position) < MapsHandler.instance.GetMap().npcviewdistance)
            {
                if (JalvetraRuntimeUtils.DistanceToPlayer(t.startPos.position) > dontSpawnOnTopOfPlayerDistance)
                {

                    UnitSquad squadController = new GameObject("Team " + t.id.ToString() + " squad").AddComponent<UnitSquad>();
                    squadController.transform.position = t.startPos.position;
                    squadController.unitList = t.unitList;

                    t.squads.Add(squadController);


                }
            }

        }
    }

    void Update()
    {
        
    }

    public void End()
    {
        if (active)
        {
            active = false;
        }

        foreach (Team t in teams)
        {
            foreach (UnitSquad s in t.squads)
            {
                if(s != null)
                {
                    foreach (Unit u in s.units)
                    {
                        if (u != null && u.unitNpc != null)
                        {
                            NPCHandler.instance.RemoveNpc(u.unitNpc.uniqueId);
                        }
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class Team
    {
        public int id;
        public List<UnitSquad> squads = new List<UnitSquad>();
        public Transform startPos;
        public List<int> unitList = new List<int>();

    }
}
