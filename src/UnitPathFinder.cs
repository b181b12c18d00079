/*
 * Moves a unit along a list of world points each frame, turning it toward the next point on the
 * horizontal plane and placing its model on the highest walkable ground below. MoveTo fills the
 * path, either from the raycaster grid or as a single straight point, sets moving and picks the
 * animation and speed. Update then advances currentNodeIndex until the path is used up and Stop
 * clears moving. Speed changes come through SetSpeed, called by the animation selector and by
 * SetWalking.
 */
using System;
using System.Collections.Generic;
using FenreTo;
using UnityEngine;

public class UnitPathFinder : MonoBehaviour
{
    public Unit unit;

    // Movement Vars
    public bool moving;
    public bool walking;
    /// <summary>
    /// Last point of the current path, drawn as a gizmo line while moving.
    /// </summary>
    public Vector3 targetPos;
    /// <summary>
    /// Index of the path point being approached; MoveTo resets it to 0.
    /// </summary>
    public int currentNodeIndex = 0;
    /// <summary>
    /// Added to the ground point when FixHeight places the model.
    /// </summary>
    public Vector3 modelOffset;
    public bool debug;


    public float rotationSpeed = 800f;
    public float runSpeed = 1f;
    public float walkspeed = 1f;
    public float currentSpeed = 1f;

    public List<Vector3> path = new List<Vector3>();

    void Start()
    {

    }
    void OnDrawGizmos()
    {

        if (IsMovingTowardsTarget())
            Gizmos.DrawLine(transform.position, targetPos);
    }


    // Update is called once per frame
    void Update()
    {
        if(moving)
        {

            // Movement
            if (path == null || path.Count == 0 || currentNodeIndex >= path.Count)
            {
                Stop();
            }
            else
            {
                // Skips points already reached, e.g. a path whose first point is the unit's own
                // position, and may call Stop itself.
                SkipReachedPathNodes();
            }


            // moving is checked again because either branch above may have stopped the unit, and
            // path[currentNodeIndex] would then be out of range.
            if (moving)
            {
                Vector3 moveToPos = path[currentNodeIndex];
                // The transform moves in full 3D toward the point; the model's height is corrected
                // separately by FixHeight.
                transform.position = Vector3.MoveTowards(transform.position, moveToPos, currentSpeed * Time.deltaTime);
                FixHeight();


                if ((new Vector3(moveToPos.x, transform.position.y, moveToPos.z) - transform.position).sqrMagnitude > 0.0001f) // Make sure the direction is not zero otherwise the rotation will be reseted
                {
                    // The starting rotation is kept because LookAt turns instantly; the turn is
                    // then limited to rotationSpeed × deltaTime, e.g. 800 × 0.016 ≈ 12.8 degrees
                    // in a 60 fps frame.
                    Quaternion startingRotation = transform.rotation;
                    transform.LookAt(moveToPos);
                    Quaternion newRotation = Quaternion.Euler(0, transform.localEulerAngles.y, 0); // Smash all the unwanted axis into just one (unwanted rotations are for example the player model not standing up straight!)
                    transform.rotation = Quaternion.RotateTowards(startingRotation, newRotation, rotationSpeed * Time.deltaTime); // Rotate Towards
                    transform.rotation = Quaternion.Euler(0, transform.localEulerAngles.y, 0); // Smsh all the rotations
                }

                // Arrival is measured on x and z only, within 0.01 units.
                if (ReachedPathNode(moveToPos))
                {
                    currentNodeIndex++;
                    if (currentNodeIndex >= path.Count)
                    {
                            Stop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances past consecutive points already within reach, and stops if none remain.
    /// </summary>
    private void SkipReachedPathNodes()
    {
        while (currentNodeIndex < path.Count)
        {
            Vector3 currentNode = path[currentNodeIndex];

            if (ReachedPathNode(currentNode))
            {
                currentNodeIndex++;
                continue;
            }
            else
            {
                break;
            }
        }

        if (currentNodeIndex >= path.Count)
        {
            Stop();
        }
    }

    /// <summary>
    /// Ignores height by projecting the node onto the unit's current y.
    /// </summary>
    private bool ReachedPathNode(Vector3 node)
    {
        return Vector3.Distance(transform.position, new Vector3(node.x, transform.position.y, node.z)) < 0.01f;
    }

 
    /// <summary>
    /// Only clears moving; path and index are kept until the next MoveTo resets them.
    /// </summary>
    internal void Stop() // Call this to stop the agent from continueing the movement
    {
        moving = false;

     
    }

    internal bool IsMovingTowardsTarget()
    {
        return moving;
    }

    /// <summary>
    /// Chooses animation and speed in priority order: buff 17, then buff 22 with amount above 1,
    /// then walking mode, then running when the target is over 3 units away or running is forced,
    /// otherwise a walk at 2.5. Running is forced in combat or when the player's current move
    /// command asks for it; speed is set through unit.pfinder.
    /// </summary>
    public void SetUnitMoveAnimationAndSpeed(Vector3 movingTo)
    {
        bool alwaysRun = false;

        if (unit.IsInCombat())
        {
            alwaysRun = true;
        }

        if (unit.IsPlayer() && Player.instance.commands.IsMoving())
        {
                PlayerCommands.Command_Move move = (PlayerCommands.Command_Move)Player.instance.commands.GetCurrentCommand();

                if (move != null)
                {
                    if (move.alwaysRun)
                    {
                        alwaysRun = true;
                    }
                }
        }
      

        if (unit.buffs.HasBuff(17))
        {
            unit.animations.PlayAnimation(565);
            unit.pfinder.SetSpeed(2.5f);
        }
        else if (unit.buffs.HasBuff(22) && unit.buffs.GetBuff(22).amount > 1f)
        {
            unit.animations.PlayAnimation(589);
            unit.pfinder.SetSpeed(1.5f);
        }
        else if (unit.pfinder.walking)
        {
            unit.animations.PlayAnimation(unit.animations.anim_walk);
            unit.pfinder.SetSpeed(walkspeed);
        }
        else if (Vector3.Distance(unit.transform.position, movingTo) > 3f | alwaysRun)
        {
            unit.animations.PlayAnimation(unit.animations.anim_run);
            unit.pfinder.SetSpeed(unit.stats.GetStatValue(StatsHandler.StatType.movementSpeed));
        }
        else
        {
            unit.animations.PlayAnimation(unit.animations.anim_walk);
            unit.pfinder.SetSpeed(2.5f);
        }
    }

    internal List<Vector3> MoveTo(Vector3 target)
    {
        return MoveTo(target, true);
    }

    /// <summary>
    /// path is cleared first, so with buff 2 or 9, or with a calculated path requested while the
    /// unit is off the grid, path stays null and the unit stops; callers see that null in the
    /// return value.
    /// </summary>
    internal List<Vector3> MoveTo(Vector3 target, bool calculatePath) // Call this to have the agent calculate and move to a set destination
    {
        path = null;
        currentNodeIndex = 0;
        if (!unit.buffs.HasBuff(2) && !unit.buffs.HasBuff(9))
        {
            if (debug)
            {
                Debug.Log("Pathing");
            }


            if (calculatePath)
            {
                if (RayCasterGrid.instance.PositionIsOnGrid(transform.position))
                {
                    // The target is snapped to the nearest grid node first, so the speed choice
                    // and targetPos use the snapped point.
                    target = RayCasterGrid.instance.FindNearestNodePosition(target);
                    path = RayCasterGrid.instance.CalculatePath(transform.position, target);
                } 
            }
            else
            {
                // Without calculation the unit heads straight for target as a one-point path.
                path = new List<Vector3>() { target };
            }

        }

            if (path != null)
            {
                moving = true;
                SetUnitMoveAnimationAndSpeed(target);

                targetPos = path[Mathf.Clamp(path.Count - 1, 0, int.MaxValue)];

            }
            else
            {
                Stop();
            }

        return path;

    }
    internal void SetSpeed(float speed)
    {
        currentSpeed = speed;
    }


    public void FixHeight()
    {
        // Casts down from 2000 units above over 4000 units on the Default and pf_walkable layers,
        // ignoring triggers; a hit counts only if its collider or direct parent has an enabled
        // PathFinderTerrain marked walkable.
        RaycastHit[] hitInfo = Physics.RaycastAll(transform.position + new Vector3(0, 2000, 0), Vector3.down, 4000, LayerMask.GetMask("Default", "pf_walkable"), QueryTriggerInteraction.Ignore);
        bool foundPoint = false;
        if (hitInfo.Length != 0)
        {
            Vector3 newPoint = new Vector3(transform.position.x, -1000, transform.position.z);

            foreach (RaycastHit hit in hitInfo)
            {
                PathFinderTerrain terrainComponent = hit.collider.gameObject.GetComponent<PathFinderTerrain>();
                if (terrainComponent == null && hit.collider.transform.parent != null)
                {
                    terrainComponent = hit.collider.transform.parent.GetComponent<PathFinderTerrain>();
                }

                if (terrainComponent != null && terrainComponent.enabled && terrainComponent.walkable)
                {
                    // The highest qualifying hit wins, starting from y = -1000.
                    if (hit.point.y > newPoint.y)
                    {
                        newPoint = hit.point;
                        foundPoint = true;
                    }

                }
            }

            // Only the model moves, never this transform; a height change above 10 is ignored,
            // e.g. at y 5 a highest walkable hit at y 20 leaves the model in place even if a floor
            // at y 12 was also hit.
            if (foundPoint && Mathf.Abs(transform.position.y - newPoint.y) <= 10f)
            {
                unit.unitModel.transform.position = new Vector3(transform.position.x, newPoint.y, transform.position.z) + modelOffset;
            }
        }
    }

    /// <summary>
    /// Switches between walkspeed and the unit's movementSpeed stat; the walking flag is also read
    /// by the animation selector.
    /// </summary>
    internal void SetWalking(bool w)
    {
        walking = w;

        if (w)
        {
            SetSpeed(walkspeed);
        }
        else
        {
            SetSpeed(unit.stats.GetStatValue(StatsHandler.StatType.movementSpeed));
        }

    }


}
