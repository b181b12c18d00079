/*
 * Moves the player across a ledge in a fixed sequence: a walk to the first step marker, a sound, a
 * faster jump to the second marker after a short delay, a landing sound, then a brief idle
 * animation. Start collects the step markers from the child hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_LedgeJump : Interactable
{
    public List<Transform> steps = new List<Transform>();

    public override void Start()
    {
        base.Start();

        OnInteract += Interact;

        // GetComponentsInChildren includes this object's own transform. Names are lower-cased, so
        // "Step1" and "step1" both match, and steps keeps hierarchy order.
        foreach(Transform t in GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name.ToLower().StartsWith("step"))
            {
                steps.Add(t);
            }
        }
    }

    /// <summary>
    /// Reads steps[0] and steps[1], so at least two matching transforms are needed. Only the first
    /// command sets overrideQueue, and none of the commands can be cancelled.
    /// </summary>
    void Interact(Interactable i)
    {
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { overrideQueue = true, canBeCancelled = false, pos = steps[0].position, speed = 3, animationId = Player.instance.animations.GetWalkAnimation(), lookAtTarget = true });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = DataLists.Sfxs._905});
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = steps[1].position, speed = 12, animationId = DataLists.Animations._545, delayTimer = 0.4f, lookAtTarget = true });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = DataLists.Sfxs._923});
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
    }
}
