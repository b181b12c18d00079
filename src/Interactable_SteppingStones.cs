/*
 * Lets the player cross a row of stepping stones by queueing a chain of uncancellable player
 * commands when the object is interacted with. Start collects the transforms in its hierarchy
 * whose names start with "step", and Interact reads that list to build the route. Depending on
 * Utils.Random(), the player either hops from the nearer end stone by stone and lands on an
 * interact position, or hops onto the nearest stone, goes through the water points, takes damage
 * and climbs out at the nearest grid node. Damage immunity is switched on at the start of the
 * queue and off at its end.
 */
using FenreTo;
using static PlayerCommands;
using System.Collections.Generic;
using UnityEngine;

public class Interactable_SteppingStones : Interactable
{

    /// <summary>
    /// Filled in Start in the order GetComponentsInChildren returns, which is this object first and
    /// then its children depth-first, so the walk order follows the hierarchy. Entries assigned in
    /// the inspector stay, and the found ones are appended after them.
    /// </summary>
    public List<Transform> steps = new List<Transform>();

    public override void Start()
    {
        base.Start();
        OnInteract += Interact;
        var transforms = GetComponentsInChildren<Transform>();
        foreach (Transform t in transforms)
            if (t.gameObject.name.ToLower().StartsWith("step"))
                steps.Add(t);
    }

    /// <summary>
    /// Every outcome reads steps[0] or a nearest step, so at least one step must exist. The
    /// crossing outcome also reads interactPositions[0] and [1].
    /// </summary>
    void Interact(Interactable interactable)
    {
        // This is the only command here with overrideQueue set; every later command is marked
        // canBeCancelled = false.
        Player.instance.commands.AddCommand(new Command_PlayAnimation()
        {
            overrideQueue = true,
            canBeCancelled = false,
            animationId = Player.instance.animations.GetIdleAnimation(),
            timer = 0.01f
        });
        // Immunity is set inside a queued callback rather than directly, so it changes when the
        // queue reaches this point. The matching callback at the end of the method clears it.
        Player.instance.commands.AddCommand(new Command_CallMethod()
        {
            canBeCancelled = false,
            method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = x =>
            {
                Player.instance.immuneToDamage = true;
            }
        });
        // Values above 20 pick the crossing; any other value sends the player into the water
        // branch.
        if (Utils.Random() > 20)
        {
            // Walks from whichever end is nearer. For example, with the player 2 units from
            // steps[0] and 9 units from the last step, stones are visited 0, 1, ... Count - 1. On
            // a tie the reverse loop is used.
            if (Utils.DistanceToPlayer(steps[0].position) < Utils.DistanceToPlayer(steps[steps.Count - 1].position))
            {
                // Each stone gets the same four commands: sound 905, a forced move with animation
                // 545 and lookAtTarget, sound 923, and a 0.15 s idle animation.
                for (var i = 0; i < steps.Count; i++)
                {
                    var step = steps[i];
                    Player.instance.commands.AddCommand(new Command_PlaySfx()
                    {
                        canBeCancelled = false,
                        sfxId = 905
                    });
                    Player.instance.commands.AddCommand(new Command_ForceMove()
                    {
                        canBeCancelled = false,
                        pos = step.position,
                        speed = 7f,
                        animationId = 545,
                        delayTimer = 0.4f,
                        lookAtTarget = true
                    });
                    Player.instance.commands.AddCommand(new Command_PlaySfx()
                    {
                        canBeCancelled = false,
                        sfxId = 923
                    });
                    Player.instance.commands.AddCommand(new Command_PlayAnimation()
                    {
                        canBeCancelled = false,
                        animationId = Player.instance.animations.GetIdleAnimation(),
                        timer = 0.15f
                    });
                }
                Player.instance.commands.AddCommand(new Command_PlaySfx()
                {
                    canBeCancelled = false,
                    sfxId = 905
                });
                // The last hop lands on whichever of the two interact positions is closest to the
                // stone the walk ended on.
                Player.instance.commands.AddCommand(new Command_ForceMove()
                {
                    canBeCancelled = false,
                    pos = Utils.GetClosestVector3(new List<Vector3>() { interactPositions[0].position, interactPositions[1].position }, steps[steps.Count - 1].position),
                    speed = 7f,
                    animationId = 545,
                    delayTimer = 0.4f,
                    lookAtTarget = true
                });
                Player.instance.commands.AddCommand(new Command_PlaySfx()
                {
                    canBeCancelled = false,
                    sfxId = 923
                });
                Player.instance.commands.AddCommand(new Command_PlayAnimation()
                {
                    canBeCancelled = false,
                    animationId = Player.instance.animations.GetIdleAnimation(),
                    timer = 0.15f
                });
            }
            else
            {
                // Mirror of the loop above: it walks from the last stone back to steps[0] and
                // finishes at the interact position closest to steps[0].
                for (var i = steps.Count - 1; i >= 0; i--)
                {
                    var step = steps[i];
                    Player.instance.commands.AddCommand(new Command_PlaySfx()
                    {
                        canBeCancelled = false,
                        sfxId = 905
                    });
                    Player.instance.commands.AddCommand(new Command_ForceMove()
                    {
                        canBeCancelled = false,
                        pos = step.position,
                        speed = 7f,
                        animationId = 545,
                        delayTimer = 0.4f,
                        lookAtTarget = true
                    });
                    Player.instance.commands.AddCommand(new Command_PlaySfx()
                    {
                        canBeCancelled = false,
                        sfxId = 923
                    });
                    Player.instance.commands.AddCommand(new Command_PlayAnimation()
                    {
                        canBeCancelled = false,
                        animationId = Player.instance.animations.GetIdleAnimation(),
                        timer = 0.15f
                    });
                }
                Player.instance.commands.AddCommand(new Command_PlaySfx()
                {
                    canBeCancelled = false,
                    sfxId = 905
                });
                Player.instance.commands.AddCommand(new Command_ForceMove()
                {
                    canBeCancelled = false,
                    pos = Utils.GetClosestVector3(new List<Vector3>() { interactPositions[0].position, interactPositions[1].position }, steps[0].position),
                    speed = 7f,
                    animationId = 545,
                    delayTimer = 0.4f,
                    lookAtTarget = true
                });
                Player.instance.commands.AddCommand(new Command_PlaySfx()
                {
                    canBeCancelled = false,
                    sfxId = 923
                });
                Player.instance.commands.AddCommand(new Command_PlayAnimation()
                {
                    canBeCancelled = false,
                    animationId = Player.instance.animations.GetIdleAnimation(),
                    timer = 0.15f
                });
            }
        }
        else
        {
            // Step positions are copied into a Vector3 list because GetClosestVector3 takes
            // vectors. The stone nearest the player becomes the single hop target, moved to with
            // animation 546 and no lookAtTarget.
            List<Vector3> list = new List<Vector3>();
            foreach (var entry in steps)
            {
                list.Add(entry.position);
            }
            var closest = Utils.GetClosestVector3(list, Utils.PlayerPosition());
            Player.instance.commands.AddCommand(new Command_PlaySfx()
            {
                canBeCancelled = false,
                sfxId = 905
            });
            Player.instance.commands.AddCommand(new Command_ForceMove()
            {
                canBeCancelled = false,
                pos = closest,
                speed = 7f,
                animationId = 546,
                delayTimer = 0.4f
            });
            Player.instance.commands.AddCommand(new Command_PlaySfx()
            {
                canBeCancelled = false,
                sfxId = 925
            });
            // The water route goes to water1, then to a point 1 unit above water2, then to water2
            // itself, each at speed 5. Effect 53 and sound 868 are queued at that raised point,
            // between the last two moves.
            Player.instance.commands.AddCommand(new Command_ForceMove()
            {
                canBeCancelled = false,
                pos = Utils.GetChildGameObjectByName(gameObject, "water1").transform.position,
                speed = 5f,
            });
            Player.instance.commands.AddCommand(new Command_ForceMove()
            {
                canBeCancelled = false,
                pos = Utils.GetChildGameObjectByName(gameObject, "water2").transform.position + new Vector3(0f, 1f, 0f),
                speed = 5f,
            });
            Player.instance.commands.AddCommand(new Command_PlayGfx()
            {
                gfxId = 53,
                pos = Utils.GetChildGameObjectByName(gameObject, "water2").transform.position + new Vector3(0f, 1f, 0f)
            });
            Player.instance.commands.AddCommand(new Command_PlaySfx()
            {
                canBeCancelled = false,
                sfxId = 868
            });
            Player.instance.commands.AddCommand(new Command_ForceMove()
            {
                canBeCancelled = false,
                pos = Utils.GetChildGameObjectByName(gameObject, "water2").transform.position,
                speed = 5f,
            });
            // Immunity is lifted only for the damage call and restored right after it. The damage
            // is 10% of current health truncated toward zero: 57 health gives (int)5.7 = 5, and
            // any health below 10 gives 0.
            Player.instance.commands.AddCommand(new Command_CallMethod()
            {
                canBeCancelled = false,
                method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = (x) =>
                {
                    Player.instance.immuneToDamage = false;
                    Player.instance.TakeDamage(new DamageHandler.Damage()
                    {
                        damage = (int)((float)Player.instance.currentHealth * 0.1f),
                        damageType = DamageHandler.DamageType.trueDamage
                    });
                    Player.instance.immuneToDamage = true;
                }
            });
            // Evaluated once, when Interact runs, from the player's position at that moment. Both
            // the look command and the climb-out move below reuse it.
            var tile = RayCasterGrid.instance.FindNearestNode(Utils.PlayerPosition()).Value;

            Player.instance.commands.AddCommand(new Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = 547,
                timer = 0.15f
            });
            Player.instance.commands.AddCommand(new Command_LookAtPosition()
            {
                canBeCancelled = false,
                pos = tile
            });
            Player.instance.commands.AddCommand(new Command_ForceMove()
            {
                canBeCancelled = false,
                pos = tile,
                speed = 1.5f,
                animationId = 548
            });
            Player.instance.commands.AddCommand(new Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = Player.instance.animations.GetIdleAnimation(),
                timer = 0.15f
            });
        }
        // Shared tail for both branches: a final idle animation, then the callback that clears the
        // immunity switched on at the start.
        Player.instance.commands.AddCommand(new Command_PlayAnimation()
        {
            canBeCancelled = false,
            animationId = Player.instance.animations.GetIdleAnimation(),
            timer = 0.15f
        });
        Player.instance.commands.AddCommand(new Command_CallMethod()
        {
            canBeCancelled = false,
            method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = x =>
            {
                Player.instance.immuneToDamage = false;
            }
        });
    }
}
