/*
 * Takes the player across six pillars, children "1" to "6", on interaction. The handler checks
 * CanInteract again, walks the player onto whichever end is within 6 units (the start end if both
 * are), faces the far end, then queues a hop to each remaining pillar. Every command is
 * uncancellable and the first sets overrideQueue, so the crossing is built in one call.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_SteppingPillars : Interactable
{
    public override void Start()
    {
        base.Start();
        OnInteract += Interactable_SteppingPillars_OnInteract; ;
    }

    void Interactable_SteppingPillars_OnInteract(Interactable interactable)
    {
        // A false result returns before any command is queued.
        if (CanInteract() == false)
        {
            return;
        }

        Vector3 start_pos = Utils.GetChildGameObjectByName(this.gameObject, "1").transform.position;
        Vector3 pos_2 = Utils.GetChildGameObjectByName(this.gameObject, "2").transform.position;
        Vector3 pos_3 = Utils.GetChildGameObjectByName(this.gameObject, "3").transform.position;
        Vector3 pos_4 = Utils.GetChildGameObjectByName(this.gameObject, "4").transform.position;
        Vector3 pos_5 = Utils.GetChildGameObjectByName(this.gameObject, "5").transform.position;
        Vector3 end_pos = Utils.GetChildGameObjectByName(this.gameObject, "6").transform.position;
        // Stays empty unless an end is within 6 units; then the loop adds nothing and only the
        // idle animation is queued.
        List<Vector3> path = new List<Vector3>();
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

        if (Vector3.Distance(Player.instance.transform.position, start_pos) < 6)
        {
            Debug.Log("Startside");
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = start_pos, animationId = Player.instance.animations.anim_walk, speed = 3f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition() { canBeCancelled = false, pos = end_pos });
            // From the start end: 2, 3, 4, 5, 6, five hops in all.
            path = new List<Vector3>() { pos_2, pos_3, pos_4, pos_5, end_pos };

        }
        else if (Vector3.Distance(Player.instance.transform.position, end_pos) < 6)
        {
            Debug.Log("otherside");
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = end_pos, animationId = Player.instance.animations.anim_walk, speed = 3f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition() { canBeCancelled = false, pos = start_pos });
            // From the other end the order is reversed: 5, 4, 3, 2, 1.
            path = new List<Vector3>() { pos_5, pos_4, pos_3, pos_2, start_pos };
        }
        foreach (Vector3 pos in path)
        {
            // Sound 905 before each move and sound 923 after it frame the hop. The move runs at
            // speed 7 with animation 545 after a 0.4 delay, followed by 0.15 of idle.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 905 });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = pos, speed = 7f, animationId = 545, delayTimer = 0.4f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 923 });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
        }
    }
}
