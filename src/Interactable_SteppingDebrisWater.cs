/*
 * Takes the player across water on four stepping stones, children "1" to "4", on interaction.
 * After checking CanInteract again, it walks the player to whichever end lies within 4 units (the
 * start end if both do), turns toward the far end and queues one hop per remaining stone. A second
 * sequence moves the player through the children "water1" and "water2", shows effect 53, and ends
 * at the grid node nearest stone 2. All commands are uncancellable and the first sets
 * overrideQueue.
 */
using FenreTo;
using System.Collections.Generic;
using UnityEngine;

public class Interactable_SteppingDebrisWater : Interactable
{
    public override void Start()
    {
        base.Start();
        OnInteract += Interactable_SteppingDebrisWater_OnInteract;
    }

    void Interactable_SteppingDebrisWater_OnInteract(Interactable interactable)
    {
        if (CanInteract() == false)
        {
            return;
        }

        // Positions are looked up on every interaction, so the route follows the children's
        // current placement.
        Vector3 start_pos = Utils.GetChildGameObjectByName(this.gameObject, "1").transform.position;
        Vector3 pos_2 = Utils.GetChildGameObjectByName(this.gameObject, "2").transform.position;
        Vector3 pos_3 = Utils.GetChildGameObjectByName(this.gameObject, "3").transform.position;
        Vector3 end_pos = Utils.GetChildGameObjectByName(this.gameObject, "4").transform.position;
        // Stays empty when the player is more than 4 units from both ends, so only the idle
        // animation is queued.
        List<Vector3> path = new List<Vector3>();
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

        if (Vector3.Distance(Player.instance.transform.position, start_pos) < 4)
        {
            Debug.Log("Startside");
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = start_pos, animationId = Player.instance.animations.anim_walk, speed = 3f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition() { canBeCancelled = false, pos = end_pos });
            // Start-side route: 2, 3, 4, skipping stone 1 under the player.
            path = new List<Vector3>() { pos_2, pos_3, end_pos };

        }
        else if (Vector3.Distance(Player.instance.transform.position, end_pos) < 4)
        {
            Debug.Log("otherside");
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = end_pos, animationId = Player.instance.animations.anim_walk, speed = 3f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition() { canBeCancelled = false, pos = start_pos });
            // Other-side route: 3, 2, 1.
            path = new List<Vector3>() { pos_3, pos_2, start_pos };
        }

        if (Random.Range(51, 101) < 50)
        {
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = pos_2, speed = 7f, animationId = 546, delayTimer = 0.4f });
            // The water moves set no animationId, unlike the hops.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = Utils.GetChildGameObjectByName(this.gameObject, "water1").transform.position, speed = 5f});
            // water2 is approached from 1 unit above. Effect 53 plays at that same raised point
            // before the final drop to water2 itself.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = Utils.GetChildGameObjectByName(this.gameObject, "water2").transform.position + new Vector3(0,1,0), speed = 5f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayGfx() { gfxId = 53, pos = Utils.GetChildGameObjectByName(this.gameObject, "water2").transform.position + new Vector3(0, 1, 0) });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = Utils.GetChildGameObjectByName(this.gameObject, "water2").transform.position, speed = 5f });
            // Computed from the grid now, not when the command runs, so the exit point is fixed
            // when the sequence is queued.
            Vector3 pos2 = RayCasterGrid.instance.FindNearestNode(pos_2).Value;
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = 547, timer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition() { canBeCancelled = false, pos = pos2 });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = pos2, speed = 1.5f, animationId = 548 });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            // Plays at once, when the commands are queued, not when the player reaches the water.
            AudioHandler.instance.Play2DSound(472);
        }
        else
        {
            foreach (Vector3 pos in path)
            {
                // Each hop: sound 905, a forced move at speed 7 with animation 545 after a 0.4
                // delay, sound 923, then 0.15 of idle.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 905 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = pos, speed = 7f, animationId = 545, delayTimer = 0.4f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 923 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            }
        }
    }
}
