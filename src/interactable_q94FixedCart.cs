/*
 * Offers travel by the repaired cart once quest 94 is at phase 999. Interacting opens a yes/no
 * prompt with Travel as its callback. Travel queues a fade to black, a teleport to tpToPosition
 * and a fade back in.
 */
using UnityEngine;

public class interactable_q94FixedCart : Interactable
{
    public Transform tpToPosition;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
    }

    private void OverrideInteract(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(94) == 999)
        {
            // At any phase other than 999, interacting does nothing.
            UI_Notifications.instance.ShowTwoButtonsConfirmation("Use the cart to travel between Haywind and Aurfield?", "Yes", "No", Travel);
        }
    }

    /// <summary>
    /// The vars argument is ignored; the destination is always this object's tpToPosition.
    /// </summary>
    void Travel(object[] vars)
    {
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport() { canBeCancelled = false, pos = tpToPosition.position, timer = 2f });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
        // The sound plays as soon as Travel is called, before the queued fade runs.
        AudioHandler.instance.Play2DSound(908);
    }
}
