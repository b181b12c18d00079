/*
 * Teleports the player to tpToPosition on interaction. It queues three uncancellable commands: a 1
 * second fade to black, the teleport, and a 1 second fade back out, so the move is hidden behind
 * the black screen.
 */
using UnityEngine;

public class Interactable_SimpleFadeTeleporter : Interactable
{
    public Transform tpToPosition;
    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
    }

    void OverrideInteract(Interactable i)
    {
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport() { canBeCancelled = false, pos = tpToPosition.position });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
    }
}
