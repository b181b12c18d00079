/*
 * Turns certain dialogue choices into fast travel. It listens for the player picking a dialogue
 * option, and when the dialogue id, node and option match one of four hard-coded branches, it
 * takes a fixed world position for that option. It then adds four non-cancellable commands to the
 * player's command list: fade to black, teleport to that position, re-check visible NPCs, and fade
 * out of black. It also plays one 2D sound. The handler is subscribed in Start and removed in
 * OnDestroy, so it only reacts while this component exists.
 */
using UnityEngine;

namespace Scripts
{
    public class OgreTownFastTravelCart : MonoBehaviour
    {
        void Start()
        {
            // Reads DialogueHandler.instance in Start rather than Awake, so that singleton must
            // already be set by the time this component starts.
            DialogueHandler.instance.OnPlayerPickOption += OnPlayerPickOption;

        }

        private void OnDestroy()
        {
            // Removing the handler stops the dialogue singleton from calling back into a destroyed
            // component.
            DialogueHandler.instance.OnPlayerPickOption -= OnPlayerPickOption;
        }

        /// <summary>
        /// Each branch compares the dialogue id and node, maps the option number to a destination,
        /// and returns early for any other option. At most one branch can match a call, because
        /// each pairs a different node with its dialogue id.
        /// </summary>
        void OnPlayerPickOption(string dialgoueId, int node, int option)
        {
            // Node 6101 of this dialogue offers four destinations, options 1 to 4.
            if (dialgoueId == "Dialogue_HaywindMaraudersQuests" && node == 6101)
            {
                Vector3 position = Vector3.zero;
                // Options outside 1–4 return before anything is queued, so picking them does
                // nothing here.
                if (option == 1)
                {
                    position = new Vector3(2304.566f, 40.63329f, 653.4255f);
                }
                else if (option == 2)
                {
                    position = new Vector3(2190.518f, 36.16428f, 801.4311f);
                }
                else if (option == 3)
                {
                    position = new Vector3(2397.527f, 60.94781f, 861.558f);
                }
                else if (option == 4)
                {
                    position = new Vector3(2990.542f, 45.00092f, 749.5412f);
                }
                else
                    return;


                // The four commands are added in a fixed order with timers of 1, 2, 0.1 and 1. The
                // screen goes black before the teleport entry and comes back only after the NPC
                // check, so reordering them would change when the move is visible.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeToBlack,
                    timer = 1
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport()
                {
                    canBeCancelled = false,
                    pos = position,
                    timer = 2
                });

                // Queued after the teleport so the visible-NPC check comes after the player's
                // position changes.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = NPCHandler.instance.CheckVisibleNpcs,
                    timer = 0.1f
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeOutOfBlack,
                    timer = 1f
                });

                // Called directly rather than queued, so the sound starts when the option is
                // picked, not when the teleport command runs.
                AudioHandler.instance.Play2DSound(908);
            }

            // Node 6100 has a single destination on option 1, the same coordinates as option 1 of
            // node 6200.
            if (dialgoueId == "Dialogue_OgreMountains" && node == 6100)
            {
                Vector3 position = Vector3.zero;
                if (option == 1)
                {
                    position = new Vector3(2575.529f, 4.196269f, 1007.546f);
                }
                else
                    return;

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeToBlack,
                    timer = 1
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport()
                {
                    canBeCancelled = false,
                    pos = position,
                    timer = 2
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = NPCHandler.instance.CheckVisibleNpcs,
                    timer = 0.1f
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeOutOfBlack,
                    timer = 1f
                });

                AudioHandler.instance.Play2DSound(908);
            }

            // Node 6150 offers two destinations. Any option other than 1 or 2 returns without
            // queueing.
            if (dialgoueId == "Dialogue_OgreMountains" && node == 6150)
            {
                Vector3 position = Vector3.zero;
                if (option == 1)
                {
                    position = new Vector3(2384.409f, 34.05513f, 919.494f);
                }
                else if (option == 2)
                {
                    position = new Vector3(2652.62f, 31.72926f, 845.7f);;
                }
                else
                    return;

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeToBlack,
                    timer = 1
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport()
                {
                    canBeCancelled = false,
                    pos = position,
                    timer = 2
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = NPCHandler.instance.CheckVisibleNpcs,
                    timer = 0.1f
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeOutOfBlack,
                    timer = 1f
                });

                AudioHandler.instance.Play2DSound(908);
            }

            // Duplicates the node 6100 branch: same destination, same command sequence.
            if (dialgoueId == "Dialogue_OgreMountains" && node == 6200)
            {
                Vector3 position = Vector3.zero;
                if (option == 1)
                {
                    position = new Vector3(2575.529f, 4.196269f, 1007.546f);
                }
                else
                    return;

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeToBlack,
                    timer = 1
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport()
                {
                    canBeCancelled = false,
                    pos = position,
                    timer = 2
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = NPCHandler.instance.CheckVisibleNpcs,
                    timer = 0.1f
                });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                {
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeOutOfBlack,
                    timer = 1f
                });

                AudioHandler.instance.Play2DSound(908);
            }
        }

        void Update()
        {

        }
    }
}
