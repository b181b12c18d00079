/*
 * Moves the player between two fixed points when a particular dialogue option is picked. Start
 * subscribes OnPlayerPickOption to the dialogue handler and looks up the "Swamp" and "Town" child
 * transforms, and OnDestroy removes the same handler. Option 1 on one pair of nodes sends the
 * player to the town point and on the other pair to the swamp point, each time through a queued
 * fade to black, teleport and fade back.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class SmugglerVillageHandler : MonoBehaviour
    {
		public static SmugglerVillageHandler instance;

        public Transform positionSwamp;
        public Transform positionTown;

		void Awake()
		{
			instance = this;
		}

        void Start()
        {
            DialogueHandler.instance.OnPlayerPickOption += OnPlayerPickOption;

            // These lookups overwrite whatever was assigned to the public fields in the inspector,
            // and they match children by name.
            positionSwamp = transform.Find("Swamp");
            positionTown = transform.Find("Town");
        }

        void OnDestroy()
        {
            DialogueHandler.instance.OnPlayerPickOption -= OnPlayerPickOption;
        }

        /// <summary>
        /// Picks on any other dialogue, node or option fall through with no effect; both matching
        /// branches end the dialogue before queueing their commands.
        /// </summary>
        void OnPlayerPickOption(string dialogueId, int nodeId, int optionId)
        {
            if(dialogueId == "")
            {
                if(nodeId == 5050 || nodeId == 5051)
                {
                    if(optionId == 1)
                    {
                        DialogueHandler.instance.EndDialogue();

                        // Only the first of the three commands sets overrideQueue; the other two
                        // are added behind it, so the teleport runs after the fade-to-black
                        // command and before the fade back.
                        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1});
                        Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport() { canBeCancelled = false, pos = positionTown.position});
                        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1 });
                    }
                }

                if(nodeId == 5060 || nodeId == 5061)
                {
                    if(optionId == 1)
                    {
                        DialogueHandler.instance.EndDialogue();
                        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1 });
                        Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport() { canBeCancelled = false, pos = positionSwamp.position });
                        Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1 });
                    }
                }
            }
        }
    }
}
