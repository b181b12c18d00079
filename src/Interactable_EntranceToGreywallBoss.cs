/*
 * Moves the player into the boss entrance along marker children. Start collects every transform
 * under this object, including itself, whose name starts with "step" in any letter case, in the
 * order GetComponentsInChildren returns them. Interact then walks the player to steps[0] and plays
 * sound 905. It then moves the player fast to steps[1] with animation 545, plays sound 923 and
 * ends on a short idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_EntranceToGreywallBoss : Interactable
{
    public List<Transform> steps = new List<Transform>();
    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        OnInteract += Interact;
        // New entries are appended, so any entries already in steps stay in front of the found
        // ones. At least two entries are needed, because Interact reads steps[0] and steps[1].
        Transform[] array = GetComponentsInChildren<Transform>();
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i].gameObject.name.ToLower().StartsWith("step"))
            {
                steps.Add(array[i]);
            }
        }
    }

    private void Interact(Interactable i)
    {
        // None of these commands can be cancelled, and only this first one sets overrideQueue.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
        {
            overrideQueue = true,
            canBeCancelled = false,
            pos = steps[0].position,
            speed = 3,
            animationId = Player.instance.animations.GetWalkAnimation(),
            lookAtTarget = true
        });


        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx
        {
            canBeCancelled = false,
            sfxId = 905
        });
        // This move runs at speed 12, against 3 for the walk in, and waits out a 0.4 delayTimer.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
        {
            canBeCancelled = false,
            pos = steps[1].position,
            speed = 12,
            animationId = 545,
            delayTimer = 0.4f,
            lookAtTarget = true
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx
        {
            canBeCancelled = false,
            sfxId = 923
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
        {
            canBeCancelled = false,
            animationId = Player.instance.animations.GetIdleAnimation(),
            timer = 0.15f
        });
    }
}
