/*
 * Walks the player through a door from the side they stand on to the other side. On the first
 * interaction the door looks up its Pos1, Pos2 and Middle children. Each interaction then picks
 * the marker nearest the player as the near side and the other marker as the target. When the
 * player is roughly level with the door, it queues four uncancellable steps: an idle, the door's
 * animation 929, a walk to the far marker and a final idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_Door : Interactable
{
    public List<Transform> positions = new List<Transform>();
    public Transform middle;
    public bool setup;
    public override void Start()
    {
        interactTime = 0;
        interactDelay = 0;
        anim = 0;

        base.Start();
        OnInteract += OverrideInteract;
    }
    public void OverrideInteract(Interactable i)
    {
        // The child lookup runs only once, and Pos1 and Pos2 must exist because positions[0] and
        // positions[1] are read right after. If setup is already true when the scene loads,
        // positions has to be filled in beforehand.
        if (!setup)
        {
            setup = true;
            positions.Add(transform.Find("Pos1"));
            positions.Add(transform.Find("Pos2"));
            middle = transform.Find("Middle");
        }
        // Example: if the player is nearer Pos2, closestTarget is positions[1], so the walk target
        // becomes positions[0] on the far side.
        Transform closestTarget = Utils.GetClosestTransform(positions.ToArray(), Utils.PlayerPosition());
        Transform targetWalkPosition = null;
        if (closestTarget.Equals(positions[0]))
        {
            targetWalkPosition = positions[1];
        }
        else
        {
            targetWalkPosition = positions[0];
        }

        // Nothing happens unless the player is within 1.5 units of the door's height. A player
        // standing 2 units above or below it gets no response.
        if (Mathf.Abs(Player.instance.transform.position.y - transform.position.y) < 1.5f)
        {

            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
            {
                overrideQueue = true,
                canBeCancelled = false,
                animationId = Player.instance.animations.GetIdleAnimation()
            });

            // The callback plays animation 929 on the door's EasyAnimator. It is queued with a 0.1
            // timer between the idle and the walk.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
            {
                canBeCancelled = false,
                method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = (object[] x) => {
                    GetComponent<EasyAnimator>().PlayAnimation(929);
                },
                timer = 0.1f
            });

            // The walk uses speed 4 and fixHeight, and the player looks at the target.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
            {
                canBeCancelled = false,
                pos = targetWalkPosition.position,
                fixHeight = true,
                animationId = Player.instance.animations.GetWalkAnimation(),
                speed = 4f,
                lookAtTarget = true
            });

            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
            {
                canBeCancelled = true,
                animationId = Player.instance.animations.GetIdleAnimation()
            });
        }
    }
}
