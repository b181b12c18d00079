/*
 * Moves the player across a flight of steps on interaction. Start collects every transform in the
 * hierarchy whose name starts with "step", ignoring case, in hierarchy order. Interact queues an
 * idle pose and damage immunity, a run through the steps in the direction the player is standing
 * at, then idle again and immunity off.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_Stairs : Interactable
{
    public List<Transform> steps = new List<Transform>();

    public override void Start()
    {
        base.Start();
        OnInteract += Interact;
        foreach (Transform t in this.GetComponentsInChildren<Transform>())
        {
            // The list must hold at least one step, otherwise steps[0] in Interact throws.
            if (t.gameObject.name.ToLower().StartsWith("step")) { steps.Add(t); }
        }
    }

    void Interact(Interactable interactable)
    {
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.01f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate (object[] x) { Player.instance.immuneToDamage = true; } });

        // The player must be within 4 units of the first step and less than 1 unit from it
        // vertically. The second distance uses a point that shares the player's x and z, so it
        // measures only the height gap.
        if (Vector3.Distance(Player.instance.transform.position, steps[0].position) < 4 && Vector3.Distance(Utils.PlayerPosition(), new Vector3(Utils.PlayerPosition().x,steps[0].position.y,Utils.PlayerPosition().z)) < 1)
        {
            for (int co = 0; co < steps.Count; co++)
            {
                Transform loc = steps[co];
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = loc.position, animationId = Player.instance.animations.anim_run, speed = 5f, lookAtTarget = true });

            }
        }
        else if(Vector3.Distance(Player.instance.transform.position, steps[steps.Count-1].position) < 4 && Vector3.Distance(Utils.PlayerPosition(), new Vector3(Utils.PlayerPosition().x,steps[steps.Count - 1].position.y,Utils.PlayerPosition().z)) < 1)
        {
            for (int co = steps.Count-1; co >= 0; co--)
            {
                Transform loc = steps[co];
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = loc.position, animationId = Player.instance.animations.anim_run, speed = 5f, lookAtTarget = true });
            }

        }
        else
        {
            Debug.Log("steps too far");
        }

        // Queued in every case, including the too-far case, so the immunity turned on above is
        // switched off again.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate (object[] x) { Player.instance.immuneToDamage = false; } });
    }
}
