/*
 * Runs the town area's quest-driven scenery, its wandering townsfolk and the library door. Start
 * hides both trigger boxes, spawns one NPC per WanderingCitizen at the first child of its
 * pathsRoot, and schedules Check to run once a second. Check reads the phase of quest 16 and the
 * player's position to switch the house door, the jail entrance and the gates, and to start
 * cinematics. Update then steers each citizen from waypoint to waypoint while its AI is idle. The
 * library door either sends the player into a guard's dialog or teleports them past it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThornhillHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is only set once this object has awakened; a handler that awakens
    /// later replaces it.
    /// </summary>
    public static ThornhillHandler instance;
    [System.Serializable]
    public class WanderingCitizen
    {
        public int npcId;
        public NPC npc;
        public List<GameObject> positions = new List<GameObject>();
        public int currentTargetIndex;
        public GameObject pathsRoot;
        public float stuckTimer;
        public float updateMovementTimer;

        /// <summary>
        /// Throws if positions is empty or the index is out of range. Update wraps the index back
        /// to 0 right after advancing it, so the next call stays in range.
        /// </summary>
        public Vector3 GetCurrentTargetPosition()
        {
            return positions[currentTargetIndex].transform.position;
        }
    }
    public List<WanderingCitizen> wanderingCitizens = new List<WanderingCitizen>();

    public BoxCollider citybounds;
    public GameObject gates;

    public GameObject playerHouseDoor;

    public GameObject secretEntranceToJail;

    public BoxCollider playerHouseCinematicBounds;

    public Interactable libraryDoor;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Both trigger boxes stay inactive outside Check, which activates each one only around its
        // Contains test.
        playerHouseCinematicBounds.gameObject.SetActive(false);

        citybounds.gameObject.SetActive(false);
        // The first Check runs 2 seconds after Start, then every second.
        InvokeRepeating("Check", 2, 1);

        foreach(WanderingCitizen w in wanderingCitizens)
        {
            // GetComponentInChildren<Transform> returns pathsRoot's own transform, and enumerating
            // a Transform yields its direct children in hierarchy order. pathsRoot needs at least
            // one child, because positions[0] is used for the spawn.
            foreach (Transform t in w.pathsRoot.GetComponentInChildren<Transform>())
            {
                w.positions.Add(t.gameObject);

                // Waypoint markers stay in the scene but are not drawn during play.
                if(t.gameObject.GetComponent<Renderer>() != null)
                    t.gameObject.GetComponent<Renderer>().enabled = false;
            }

            w.npc = NPCHandler.instance.SpawnNpc(w.npcId, w.positions[0].transform.position);
            w.npc.customBehaviour = true;
            w.npc.returnDistance = 999f;
        }

        libraryDoor.OnInteract += InteractLibraryDoor;
    }

    void InteractLibraryDoor(Interactable i)
    {
        bool foundAGuard = false;
        // When the variable is 2, the guard search is skipped and the player is teleported at
        // once.
        if(Variables.instance.GetVarIntValue("GettingSausagesForLibraryGuards") != 2) //not already gettin sausages
        {
            //go through all npcs, see if there are active guards
            foreach(NPC n in NPCHandler.instance.activeNpcs)
            {
                if (n != null)
                {
                    if (!n.dead && n.npcTypeId == 205)
                    {
                        foundAGuard = true;
                        //npc is found, force dialog with this npc. First time it should trigger the gettin sausages quest
                        NPCHandler.instance.InteractWithNpc(n);
                        // Only the first living guard found is talked to, and finding one also
                        // stops the teleport below.
                        break;
                    }
                }
            }
        }
        //if no guards or variable is set, quest part is completed; Let player pass
        if (!foundAGuard)
        {
            Player.instance.Teleport(new Vector3(1130, 20, 1385.8f));
        }
    }

    /// <summary>
    /// Polled from InvokeRepeating, so every branch reruns each second and must be fine to repeat.
    /// </summary>
    void Check()
    {
        if(QuestHandler.instance.getQuestPhase(16) >= 3)
        {
            // Unity reports empty bounds for a collider on an inactive object, so the box is
            // switched on just for this test and off again below.
            playerHouseCinematicBounds.gameObject.SetActive(true);
            secretEntranceToJail.SetActive(true);

            if(playerHouseCinematicBounds.bounds.Contains(Player.instance.transform.position) && Variables.instance.GetVarIntValue("playerhousecinematic") == 0)
            {
                // The flag is set before the cinematic starts so that cinematic 15 plays once,
                // even though Check keeps running while the player stands in the box.
                Variables.instance.SetVarInt("playerhousecinematic", 1);
                CinematicMaster3000.instance.StartCinematic(15);
            }

            playerHouseCinematicBounds.gameObject.SetActive(false);
            playerHouseDoor.SetActive(true);
        }
        else
        {
            playerHouseDoor.SetActive(false);

            if(secretEntranceToJail != null)
                secretEntranceToJail.SetActive(false);
        }

        // Comparing with gatesOpen means the gates and the map rebuild change only on a
        // transition, and the gates close again if the phase falls back below 2.
        if (gatesOpen)
        {
            if (QuestHandler.instance.getQuestPhase(16) < 2)
            {
                gatesOpen = false;
                gates.SetActive(true);
                //updates visual path in the level
                FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            }
        }
        else
        {
            if (QuestHandler.instance.getQuestPhase(16) >= 2)
            {
                gatesOpen = true;
                gates.SetActive(false);
                //updates visual path in the level
                FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            }
        }

        // Example: in phase 1, entering the box moves quest 16 to phase 2 and plays cinematic 14.
        // The next Check sees phase 2 and opens the gates.
        citybounds.gameObject.SetActive(true);
        if (citybounds.bounds.Contains(Player.instance.transform.position))
        {
            if(QuestHandler.instance.getQuestPhase(16) == 1)
            {
                QuestHandler.instance.UpdateQuest(16, 2);
                CinematicMaster3000.instance.StartCinematic(14);
            }
        }
        citybounds.gameObject.SetActive(false);
    }

    /// <summary>
    /// Last gate state applied by Check. It starts false, so the first Check that sees phase 2 or
    /// more opens the gates.
    /// </summary>
    private bool gatesOpen;


    /// <summary>
    /// Makes every non-null active NPC of type 205 aggressive, with no quest or variable check.
    /// </summary>
    public void LibraryGuardsAttack()
    {
        Debug.Log("Lib");

        foreach (NPC n in NPCHandler.instance.activeNpcs)
        {
            if (n != null)
            {
                if (n.npcTypeId == 205)
                {
                    n.aggressive = true;
                }
            }
        }
    }

    void Update()
    {
        foreach(WanderingCitizen w in wanderingCitizens)
        {
            if(w != null && w.npc != null)
            {
                // Citizens are steered only while their AI cycle is "idle", so any other AI state
                // is left to run on its own.
                if(w.npc.currentAICycleType == "idle")
                {

                    // A new move order is issued on arrival, when the pathfinder has stopped, or
                    // once a second through updateMovementTimer.
                    if (Vector3.Distance(w.npc.transform.position, w.GetCurrentTargetPosition()) < 2f || !w.npc.pfinder.moving || w.updateMovementTimer <= 0)
                    {
                        if (Vector3.Distance(w.npc.transform.position, w.GetCurrentTargetPosition()) < 2f)
                        {
                            w.currentTargetIndex++;
                            // Each waypoint reached restores the 20-second budget for reaching the
                            // next one.
                            w.stuckTimer = 20;
                        }


                        w.updateMovementTimer = 1f;
                        if (w.currentTargetIndex > w.positions.Count - 1)
                        {
                            w.currentTargetIndex = 0;
                        }
                        NPCAI.instance.SetNpcWalking(w.npc, true);
                        w.npc.pfinder.MoveTo(w.GetCurrentTargetPosition());
                        w.npc.customBehaviour = true;
                    }
                    else
                    {
                        w.updateMovementTimer -= 1 * Time.deltaTime;
                    }

                    // Example: if 20 seconds pass without reaching a waypoint, the citizen is put
                    // back on positions[0] and its route starts over.
                    w.stuckTimer -= 1 * Time.deltaTime;
                    if (w.stuckTimer <= 0)
                    {
                        w.npc.transform.position = w.positions[0].transform.position;
                        w.currentTargetIndex = 0;
                    }
                    
                }
            }
        }
    }

}
