/*
 * Takes the player across six stepping stones, children named "1" to "6", on interaction. The
 * handler checks CanInteract again, walks the player onto whichever end is within 6 units (the
 * start end if both are), turns toward the far end, and queues a hop to each remaining stone.
 * Every command is uncancellable and the first one sets overrideQueue, so the whole crossing is
 * built in a single call.
 */
using FenreTo;
using System.Collections.Generic;
using UnityEngine;

public class Interactable_SteppingDebrisExtended : Interactable
{
    public override void Start()
    {
        base.Start();
        OnInteract += Interactable_SteppingDebrisExtended_OnInteract;
    }

    void Interactable_SteppingDebrisExtended_OnInteract(Interactable interactable)
    {
        if (CanInteract() == false)
        {
            return;
        }

        // All six positions are read again on each interaction, so moving the children in the
        // scene changes the route.
        Vector3 start_pos = Utils.GetChildGameObjectByName(this.gameObject, "1").transform.position;
        Vector3 pos_2 = Utils.GetChildGameObjectByName(this.gameObject, "2").transform.position;
        Vector3 pos_3 = Utils.GetChildGameObjectByName(this.gameObject, "3").transform.position;
        Vector3 pos_4 = Utils.GetChildGameObjectByName(this.gameObject, "4").transform.position;
        Vector3 pos_5 = Utils.GetChildGameObjectByName(this.gameObject, "5").transform.position;
        Vector3 end_pos = Utils.GetChildGameObjectByName(this.gameObject, "6").transform.position;
        // Stays empty if neither end is within 6 units, so only the idle animation is queued.
        List<Vector3> path = new List<Vector3>();
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

        if (Vector3.Distance(Player.instance.transform.position, start_pos) < 6)
        {
            Debug.Log("Startside");
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = start_pos, animationId = Player.instance.animations.anim_walk, speed = 3f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition() { canBeCancelled = false, pos = end_pos });
            // The route skips the stone the player already stands on: from the start side it is 2,
            // 3, 4, 5, 6.
            path = new List<Vector3>() { pos_2, pos_3, pos_4, pos_5, end_pos };

        }
        else if (Vector3.Distance(Player.instance.transform.position, end_pos) < 6)
        {
            Debug.Log("otherside");
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = end_pos, animationId = Player.instance.animations.anim_walk, speed = 3f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition() { canBeCancelled = false, pos = start_pos });
            // Mirror of the start side: 5, 4, 3, 2, then 1.
            path = new List<Vector3>() { pos_5, pos_4, pos_3, pos_2, start_pos};
        }
        if (Random.Range(1, 101) < 1)
        {
            // Other sequence: a jump toward stone 2, then a slow move to the grid node nearest it,
            // each with its own animation, plus sound 472.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = pos_2, speed = 7f, animationId = 546, delayTimer = 0.4f });
            Vector3 pos2 = RayCasterGrid.instance.FindNearestNode(pos_2).Value;
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = 547, timer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition() { canBeCancelled = false, pos = pos2 });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = pos2, speed = 1.5f, animationId = 548 });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            // Played at once rather than queued, so it sounds when the commands are built, not
            // when the player arrives.
            AudioHandler.instance.Play2DSound(472);
        }
        else
        {
            foreach (Vector3 pos in path)
            {
                // Each hop is four commands: sound 905, a forced move at speed 7 with animation
                // 545 after a 0.4 delay, sound 923, then 0.15 of idle.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 905 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = pos, speed = 7f, animationId = 545, delayTimer = 0.4f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 923 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            }
        }
    }
}
