/*
 * Spawns background NPCs that walk loops of waypoints laid out as children of this object. A
 * repeating check waits until the checks in visibilityChecks pass, then, unless background NPCs
 * are disabled in the video options, spawns one NPC per suitable child and records its waypoints.
 * Update then steers each idle NPC toward its current waypoint about once a second. It advances
 * and wraps the index as waypoints are reached, and sends the NPC back to its first waypoint after
 * 20 seconds without progress.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using static Variables;

public class WanderingNpcs : MonoBehaviour
{
    public string visibilityChecks;
    [System.Serializable]
    public class WanderingCitizen
    {
        public int npcId;
        public NPC npc;
        public int currentTargetIndex;
        public GameObject pathsRoot;
        public List<GameObject> positions = new List<GameObject>();
        public float stuckTimer;
        public float updateMovementTimer;

        public Vector3 GetCurrentTargetPosition()
        {
            return positions[currentTargetIndex].transform.position;
        }
    }
    public List<WanderingCitizen> wanderingCitizens = new List<WanderingCitizen>();
    public bool started;
    void Start()
    {
        InvokeRepeating("CheckStart", 1, 1);

    }
    /// <summary>
    /// Runs every second but does its work once: started is set as soon as the checks pass, so when
    /// background NPCs are disabled nothing spawns and the check is never retried.
    /// </summary>
    void CheckStart()
    {
        if (started)
        {
            return;
        }
        if (!CBActions.instance.CheckCBChecks(visibilityChecks, this))
        {
            return;
        }
        started = true;
        if(VideoOptions.instance.options.disableBackgroundNpcs)
        {
            return;
        }
        foreach (Transform child in transform)
        {
            // A child whose name holds no comma becomes a citizen, with the name read as its NPC
            // id; each of that child's own children is a waypoint, hidden by disabling its
            // renderer. At least one waypoint is needed, since the NPC spawns at positions[0].
            if (!child.gameObject.name.Contains(","))
            {
                WanderingCitizen newCitizen = new WanderingCitizen();
                newCitizen.npcId = child.gameObject.name.StringToInt();
                foreach (Transform loc in child)
                {
                    newCitizen.positions.Add(loc.gameObject);
                    if (loc.gameObject.GetComponent<Renderer>() != null)
                    {
                        loc.gameObject.GetComponent<Renderer>().enabled = false;
                    }
                }
                if(newCitizen.npc != null)
                {
                    NPCHandler.instance.RemoveNpc(newCitizen.npc.uniqueId);
                }
                ErrorLogger.Instance.HandleLog("Wandering Npc Spawn " + newCitizen.npcId, "", LogType.Error);
                newCitizen.npc = NPCHandler.instance.SpawnNpc(newCitizen.npcId, newCitizen.positions[0].transform.position);
                newCitizen.npc.customBehaviour = true;
                newCitizen.npc.returnDistance = 999;
                newCitizen.npc.disableDistanceVisibilityCheck = true;
                wanderingCitizens.Add(newCitizen);
            }
            else
            {
                WanderingCitizen newCitizen = new WanderingCitizen();
                string[] npcData = child.gameObject.name.Split(',');
                newCitizen.npcId = npcData[0].StringToInt();
            }
        }
    }
    void Update()
    {
        if (DialogueHandler.instance.dialogueActive)
        {
            return;
        }
        // Only citizens whose NPC is in the idle AI cycle are steered; for the others both timers
        // stay frozen.
        foreach (WanderingCitizen wc in wanderingCitizens)
        {
            if (wc != null && wc.npc != null && wc.npc.currentAICycleType == "idle")
            {
                if (wc.updateMovementTimer <= 0)
                {
                    // Coming within 2 units counts as reaching the waypoint, which moves the
                    // citizen on to the next one and restarts the 20 second stuck timer.
                    if(Vector3.Distance(wc.npc.transform.position, wc.GetCurrentTargetPosition()) < 2)
                    {
                        wc.currentTargetIndex++;
                        wc.stuckTimer = 20;
                    }

                    // The next update comes 1 to 1.5 seconds later, so citizens do not all repath
                    // on the same frame.
                    wc.updateMovementTimer = 1 + UnityEngine.Random.Range(0,0.5f);
                    if (wc.currentTargetIndex > wc.positions.Count - 1)
                    {
                        wc.currentTargetIndex = 0;
                    }
                    NPCAI.instance.SetNpcWalking(wc.npc, true);
                    wc.npc.pfinder.MoveTo(wc.GetCurrentTargetPosition());
                    wc.npc.customBehaviour = true;
                    // If the pathfinder settled on a target more than 4 units from the waypoint,
                    // the NPC is stopped and idled and the stuck timer is reset, so it retries on
                    // a later update instead of being teleported.
                    if(Vector3.Distance(wc.npc.pfinder.targetPos, wc.GetCurrentTargetPosition()) > 4)
                    {
                        wc.npc.pfinder.Stop();
                        wc.stuckTimer = 20;
                        wc.npc.animations.PlayAnimation(wc.npc.animations.GetIdleAnimation());
                    }
                }
                else
                {
                    wc.updateMovementTimer -= 1 * Time.deltaTime;
                }
                // stuckTimer starts at 0, so on the first idle frame the NPC is snapped to
                // positions[0], where it spawned; the next movement update then finds it within 2
                // units and advances to index 1 with a fresh 20 seconds.
                wc.stuckTimer -= 1 * Time.deltaTime;
                if (wc.stuckTimer <= 0)
                {
                    wc.npc.transform.position = wc.positions[0].transform.position;
                    wc.currentTargetIndex = 0;
                }
            }
        }
    }
}
