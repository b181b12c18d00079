/*
 * Walks the player across a rope bridge as one chain of uncancellable commands. Start collects
 * children whose names start with step and hooks Interact onto OnInteract. Interact picks a
 * direction by whether the player is within 3 units of step1 or step3. It then queues a walk to
 * the near end, the crossing over step1, step2 and step3 (or the reverse) with animation 860, and
 * a walk out to the far interact position, all wrapped in damage immunity.
 */
using UnityEngine;
using System.Collections.Generic;

public class Interactable_RopeBridge : Interactable
{
    /// <summary>
    /// Filled in Start, but Interact looks its steps up by name instead of using this list.
    /// </summary>
    public List<Transform> steps = new List<Transform>();

    public override void Start()
    {
        base.Start();
        OnInteract += Interact;
        foreach(Transform t in GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name.ToLower().StartsWith("step"))
            {
                steps.Add(t);
            }
        }
    }

    /// <summary>
    /// Needs children named step1, step2 and step3 and at least two interactPositions: index 0 on
    /// the step1 side and index 1 on the step3 side.
    /// </summary>
    void Interact(Interactable interactable)
    {

        Vector3 pos1 = Utils.GetChildGameObjectByName(gameObject, "step1").transform.position;
        Vector3 pos2 = Utils.GetChildGameObjectByName(gameObject, "step2").transform.position;
        Vector3 pos3 = Utils.GetChildGameObjectByName(gameObject, "step3").transform.position;





        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

        // Immunity is switched on at the front of the queue and off by the last command, so it
        // covers the whole crossing.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate (object[] test) { Player.instance.immuneToDamage = true; } });

        // Speed on the bridge itself. The approach and exit walks use 3.
        float moveSpeed = 4;

        // If the player is near neither end, only the idle pauses and the two immunity commands
        // are queued.
        if (Vector3.Distance(Player.instance.transform.position, pos1) < 3)
        {
            Debug.Log("Startside");
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false,pos = interactPositions[0].position, animationId = Player.instance.animations.anim_walk, speed = 3});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = pos1, animationId = Player.instance.animations.anim_walk, speed = 3 });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            // The player turns to face the far end before stepping onto the bridge.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition    { canBeCancelled = false, pos = pos3, timer = 0.25f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = pos2, animationId = 860, speed = moveSpeed });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = pos3, animationId = 860, speed = moveSpeed });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = interactPositions[1].position, animationId = Player.instance.animations.anim_walk, speed = 3 });
        }
        else if (Vector3.Distance(Player.instance.transform.position, pos3) < 3)
        {
            Debug.Log("otherside");
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = interactPositions[1].position, animationId = Player.instance.animations.anim_walk, speed = 3 });
            

            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = pos1, timer = 0.25f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = pos3, animationId = Player.instance.animations.anim_walk, speed = 3 });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = pos2, animationId = 860, speed = moveSpeed});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = pos1, animationId = 860, speed = moveSpeed});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = interactPositions[0].position, animationId = Player.instance.animations.anim_walk, speed = 3 });
        }

        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate (object[] test) { Player.instance.immuneToDamage = false; } });
    }
}
