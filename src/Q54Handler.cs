/*
 * Reacts to dialogue choices. Picking option 1 at node 1831 of Dialogue_GreywallDungeon ends the
 * dialogue and queues a fade to black, a teleport and a fade back on the player's command queue;
 * the handler subscribes in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class Q54Handler : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        DialogueHandler.instance.OnPlayerPickOption += OnPlayerPickOption;
    }

    private void OnDestroy()
    {
        DialogueHandler.instance.OnPlayerPickOption -= OnPlayerPickOption;
    }

    private void OnPlayerPickOption(string dialogueId, int nodeId, int optionId)
    {
        if (dialogueId == "Dialogue_GreywallDungeon")
        {
            if (nodeId == 1831)
            {
                if (optionId == 1)
                {
                    DialogueHandler.instance.EndDialogue();
                    // The three commands are queued in order, fade, teleport, fade back, so the
                    // move happens between the fades; only the first sets overrideQueue, and none
                    // can be cancelled.
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1 });
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport() { canBeCancelled = false, pos = new Vector3(1670.93f, 12.05183f, 1672.72f) });
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1});
                }
            }
        }
    }

}
