/*
 * Runs a horse ride that carries the player toward targetPos by hopping between registered
 * waypoints. Activate spawns a horse at the player and adds uncancellable player commands that
 * mount the player, the last of which calls StartTravel. StartTravel binds the player to the horse
 * and sets moving. While moving, Update asks NextWaypoint for a step when needed, moves and turns
 * the horse, and snaps it to the ground. EndTravel dismounts the player. visitedPoints and
 * locationIds are the state shared between these methods during one ride.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenreTo;
using UnityEngine;

public class FastTravelHorse : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened component is the one other code reaches.
    /// </summary>
    public static FastTravelHorse instance;

    /// <summary>
    /// Filled through AddWaypoint; NextWaypoint scans the whole list on every pick.
    /// </summary>
    public List<Waypoint> waypoints = new List<Waypoint>();
    /// <summary>
    /// Ids of the current route: NextWaypoint compares only element 0 with a waypoint's
    /// locationIds, but checks both ends of an excluded route against the whole list.
    /// </summary>
    public List<int> locationIds = new List<int>();

    /// <summary>
    /// Set by Activate; coming within 10 units ends the ride, and in the first search pass a
    /// waypoint must be closer to it than the horse is.
    /// </summary>
    public Vector3 targetPos;

    public Transform horse;
    public EasyAnimator horseAnimator;

    public float horseSpeed = 8f;
    public float horseRotationSpeed = 250f;

    /// <summary>
    /// True only between StartTravel and EndTravel; Update does nothing while it is false.
    /// </summary>
    public bool moving;
    public bool active;

    /// <summary>
    /// Stores positions rather than Waypoint objects, so two waypoints at the same spot count as
    /// one visited point.
    /// </summary>
    public List<Vector3> visitedPoints = new List<Vector3>();

    /// <summary>
    /// Position after the previous moving frame; Update ends the ride when a frame leaves the horse
    /// exactly here.
    /// </summary>
    Vector3 horseLastPosition;

    [Serializable]
    public class Waypoint
    {
        public Transform pos;
        public List<int> locationIds = new List<int>();
        /// <summary>
        /// Each entry is read as "a-b", split on '-', and its first two parts are taken as location
        /// ids.
        /// </summary>
        public List<string> excludedRoutes = new List<string>();

        public bool debug;
    }

    /// <summary>
    /// Null until the first pick, and null again when NextWaypoint finds nothing, which makes
    /// Update end the ride.
    /// </summary>
    public Waypoint currentWaypoint;

    /// <summary>
    /// Hides the marker's renderer and copies its data; the List fields are reference types, so the
    /// Waypoint shares the marker's lists instead of copying them.
    /// </summary>
    public void AddWaypoint(HorseTravelWaypoint w)
    {
        w.GetComponent<Renderer>().enabled = false;
        waypoints.Add(new Waypoint
        {
            pos = w.transform,
            locationIds = w.locationIds,
            excludedRoutes = w.excludedRoutesOmg,
            debug = w.debug
        });
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
    }

    public void Activate(Vector3 pos)
    {
        active = true;
        // Removes a horse left from an earlier ride so only one exists at a time.
        if (horse != null)
            Destroy(horse.gameObject);
        horse = Instantiate(Resources.Load<GameObject>("Horse").transform);

        horseAnimator = horse.GetComponentInChildren<EasyAnimator>();
        horseAnimator.PlayAnimation(766);

        // The horse appears where the player stands; the first move command then places the player
        // one unit to the horse's left (position minus right).
        horse.transform.position = Player.instance.transform.position;
        targetPos = pos;

        // Cleared so Update's first moving frame picks a waypoint starting from the horse's spawn
        // point.
        currentWaypoint = null;

        // Clears the player's pending commands so none of them mix into the mounting sequence
        // added below.
        Player.instance.commands.ForceClearCommands();

        Player.instance.commands.AddCommand(new PlayerCommands.Command_Move()
        {
            canBeCancelled = false,
            inputPosition = horse.transform.position - horse.transform.right,
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition()
        {
            canBeCancelled = false,
            pos = horse.transform.position,
            timer = 0.25f
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
        {
            canBeCancelled = false,
            animationId = 562,
            timer = 0.5f
        });

        // Lifts the player 1.15 units above the horse origin, onto its back.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove()
        {
            canBeCancelled = false,
            pos = horse.transform.position + new Vector3(0, 1.15f, 0),
            speed = 2f
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition()
        {
            canBeCancelled = false,
            pos = horse.transform.position + horse.transform.forward,
            timer = 0.25f
        });

        // Every mounting command uses canBeCancelled = false; StartTravel runs only through this
        // last command.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
        {
            canBeCancelled = false,
            method = StartTravel,
            delayTimer = 1
        });
    }

    void StartTravel()
    {
        // Visited points reset per ride, so waypoints used on an earlier ride are eligible again.
        visitedPoints.Clear();
        moving = true;

        horseAnimator.PlayAnimation(765);

        Player.instance.inputs.ToggleInput(false);
        // Parenting to the CharacterBindPoint child makes the player follow every horse movement
        // and turn without extra code in Update.
        Player.instance.transform.SetParent(horse.transform.FindDeepChild("CharacterBindPoint"));
        Player.instance.transform.localRotation = Quaternion.Euler(345, 180, 0);
        // Clears what is left of the mounting commands now that the player is bound to the horse.
        Player.instance.commands.ForceClearCommands();
    }

    /// <summary>
    /// Public so a ride can also be stopped from outside, and Update calls it when the ride is
    /// over.
    /// </summary>
    public void EndTravel()
    {
        active = false;
        UI_FastTravel.instance.button_stopRide.SetActive(false);

        horseAnimator.PlayAnimation(766);
        AudioHandler.instance.PlaySound(694, horse.transform.position);
        // The 2 second delay keeps the horse readable for the lines below and lets it remain
        // visible briefly after the dismount.
        Destroy(horse.gameObject, 2);
        moving = false;

        Player.instance.transform.SetParent(GameHandler.instance.transform.parent);
        // Only the horse's yaw is kept, so the player stands upright facing the way the horse
        // faced.
        Player.instance.transform.localRotation = Quaternion.Euler(0, horse.transform.eulerAngles.y, 0);
        Player.instance.inputs.ToggleInput(true);

        // Looks for a walkable grid node 1.5 units to the horse's right; if none is found the
        // player is left where it was unparented, with no commands.
        var endPoint = RayCasterGrid.instance.FindNearestNode(horse.transform.position + horse.transform.right * 1.5f);

        Player.instance.commands.ForceClearCommands();

        if (endPoint != null)
        {
            var pos = endPoint.Value;

            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition()
            {
                pos = pos,
                timer = 0.25f
            });

            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove()
            {
                canBeCancelled = false,
                pos = pos,
                speed = 7,
                animationId = 545,
                
                delayTimer = 0.4f
            });

            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = Player.instance.animations.GetIdleAnimation(),
                timer = 0.15f
            });

        }
    }

    /// <summary>
    /// Casts a ray straight down from 200 units above the horse over 500 units, so ground from 200
    /// above to 300 below is found; with no hit the height stays unchanged.
    /// </summary>
    protected void FixHeight()
    {
        RaycastHit hit;
        float maxDistance = 500f;
        var raycastoffset = Vector3.up * 200f;

        // Only the pf_walkable layer counts and triggers are ignored, so other colliders cannot
        // lift the horse.
        if (Physics.Raycast(horse.transform.position + raycastoffset, (-raycastoffset), out hit, maxDistance, LayerMask.GetMask("pf_walkable"), QueryTriggerInteraction.Ignore))
        {
            horse.transform.position = new Vector3(horse.transform.position.x, hit.point.y, horse.transform.position.z);
        }
    }

    private void Update()
    {
        if (moving)
        {
            // Picks a new waypoint when there is none, its transform is destroyed, or the horse is
            // within 1 unit; NextWaypoint skips points within 1 unit, so the pick moves on.
            if(currentWaypoint == null || currentWaypoint.pos == null || Vector3.Distance(horse.transform.position, currentWaypoint.pos.position) < 1f)
            {
                NextWaypoint();
            }
            // After a failed pick there is nothing to ride toward, so the ride ends before the
            // movement code below touches the waypoint.
            if (currentWaypoint == null || currentWaypoint.pos == null)
            {
                EndTravel();
                return;
            }

            if(Vector3.Distance(horse.transform.position, targetPos) < 10)
            {
                EndTravel();
            }

            // The step is capped at horseSpeed times deltaTime, e.g. 8 × 0.02 = 0.16 units in a 50
            // fps frame.
            horse.transform.position = Vector3.MoveTowards(horse.transform.position, currentWaypoint.pos.position, horseSpeed * Time.deltaTime);
            FixHeight();

            // A frame with no change in position at all ends the ride, so a horse that cannot move
            // does not wait forever.
            if(horse.transform.position == horseLastPosition)
                EndTravel(); 
            horseLastPosition = horse.transform.position;

            // LookAt gives the full rotation toward the waypoint; only its yaw is kept, and
            // RotateTowards limits the turn to horseRotationSpeed degrees per second, e.g. 250 ×
            // 0.02 = 5 degrees per frame.
            var rotFrom = horse.transform.rotation;
            horse.transform.LookAt(currentWaypoint.pos.position);
            var rotTo = Quaternion.Euler(0, horse.transform.localEulerAngles.y, 0);
            horse.transform.rotation = Quaternion.RotateTowards(rotFrom, rotTo, horseRotationSpeed * Time.deltaTime);
            // Zeroes pitch and roll again so the horse never tilts.
            horse.transform.rotation = Quaternion.Euler(0, horse.transform.localEulerAngles.y, 0);
        }
    }

    /// <summary>
    /// Two passes pick the nearest usable waypoint between 1 and 20 units from the horse that is
    /// not yet visited. The first pass also needs a matching location, no excluded route, and a
    /// point closer to the target than the horse. The fallback pass drops the excluded-route and
    /// closer-to-target checks. E.g. with the horse 50 from the target, a point 5 away and 47 from
    /// the target passes the first pass, while a point 3 away and 52 from the target can win only
    /// in the fallback pass.
    /// </summary>
    void NextWaypoint()
    {
        Debug.Log("next wp");
        var currentDist = Vector3.Distance(horse.transform.position, targetPos);

        Waypoint bestWaypoint = null;
        // Ignored until the first candidate, because the comparison also accepts any pick while
        // bestWaypoint is null.
        float bestDist = 0;

        foreach (var waypoint in waypoints)
        {
            if (waypoint.debug) Debug.Log("debugging!");

            if (waypoint == null) continue;
            if (waypoint.pos == null) continue;
            if (visitedPoints.Contains(waypoint.pos.position)) continue;

            bool addToList = true;

            // A waypoint with no locationIds is open to every route; otherwise one of its ids must
            // equal locationIds[0].
            if(waypoint.locationIds.Count > 0)
            {
                addToList = false;
                foreach (var id in waypoint.locationIds)
                    if (locationIds[0] == id)
                        addToList = true;
            }

            if(waypoint.excludedRoutes.Count > 0)
            {
                foreach (var excludedRoute in waypoint.excludedRoutes)
                {
                    int location1 = JalvetraRuntimeUtils.StringToInt(excludedRoute.Split('-')[0]);
                    int location2 = JalvetraRuntimeUtils.StringToInt(excludedRoute.Split('-')[1]);

                    // Excluded when both ends are on the route, e.g. "3-7" with locationIds {3,
                    // 7}.
                    if(locationIds.Contains(location1) && locationIds.Contains(location2))
                    {
                        addToList = false;
                    }
                }
            }

            if (!addToList)
                continue;

            var waypointTargetDist = Vector3.Distance(waypoint.pos.position, targetPos);
            var waypointHorseDist = Vector3.Distance(waypoint.pos.position, horse.transform.position);

            // Points within 1 unit count as already reached; points 20 or more units away are too
            // far for one step.
            if (waypointHorseDist <= 1f) continue;
            if (waypointHorseDist >= 20f) continue;
            // The first pass only moves forward: the waypoint must be strictly closer to the
            // target than the horse.
            if (waypointTargetDist >= currentDist) continue;

            if (bestWaypoint == null || waypointHorseDist < bestDist)
            {
                bestWaypoint = waypoint;
                bestDist = waypointHorseDist;
            }
        }


        // Fallback pass without the excluded-route and distance-to-target checks, so the horse can
        // still step sideways or back when no forward point exists.
        if(bestWaypoint == null)
        {
            foreach (var waypoint in waypoints)
            {
                if (waypoint == null) continue;
                if (waypoint.pos == null) continue;
                if (visitedPoints.Contains(waypoint.pos.position)) continue;

                bool addToList = true;

                if (waypoint.locationIds.Count > 0)
                {
                    addToList = false; ;
                    foreach (var id in waypoint.locationIds)
                        if (locationIds[0] == id)
                            addToList = true;
                }

                if (!addToList)
                    continue;

                var waypointTargetDist = Vector3.Distance(waypoint.pos.position, targetPos);
                var waypointHorseDist = Vector3.Distance(waypoint.pos.position, horse.transform.position);

                if (waypointHorseDist <= 1f) continue;
                if (waypointHorseDist >= 20f) continue;

                if (bestWaypoint == null || waypointHorseDist < bestDist)
                {
                    bestWaypoint = waypoint;
                    bestDist = waypointHorseDist;
                }
            }
        }

        if (bestWaypoint == null)
            Debug.Log("no waypoint found");

        currentWaypoint = bestWaypoint;
        // Marks the pick as visited so later searches on this ride skip it.
        if(bestWaypoint != null)
            visitedPoints.Add(bestWaypoint.pos.position);
    }
}
