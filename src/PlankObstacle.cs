/*
 * Scripts a crossing of a plank obstacle when its Interactable is used. Interact queues a chain of
 * non-cancellable player commands: the player goes to whichever end plank, child "1" or "4", is
 * within 3 units and walks across through the other children. When broken is set, the walk stops
 * partway with a plank animation, a fall below "middle", a fade to black and a teleport above
 * "respawnpos", then recovery animations. Children "1" to "4" and "middle" are looked up on every
 * interaction.
 */
using UnityEngine;

public class PlankObstacle : MonoBehaviour
{
    /// <summary>
    /// Chooses between the fall sequence and a full crossing; nothing in this class changes it.
    /// </summary>
    public bool broken;
    void Start()
    {
        GetComponent<Interactable>().OnInteract += Interact;
    }

    /// <summary>
    /// Runs from the command queue in the broken sequence, after the player reaches the second
    /// plank from their starting end.
    /// </summary>
    void PlayPlankAnim()
    {
        AudioHandler.instance.Play2DSound(895);
        GetComponent<EasyAnimator>().PlayAnimation(767);
    }

    void Interact(Interactable i)
    {
        // Positions are read at each interaction, so moving these children changes the path taken
        // next time.
        Vector3 targetPlank1 = Utils.GetChildGameObjectByName(gameObject, "1").transform.position;
        Vector3 targetPlank2 = Utils.GetChildGameObjectByName(gameObject, "2").transform.position;
        Vector3 targetPlank3 = Utils.GetChildGameObjectByName(gameObject, "3").transform.position;
        Vector3 targetPlank4 = Utils.GetChildGameObjectByName(gameObject, "4").transform.position;
        Vector3 preFallPos = Utils.GetChildGameObjectByName(gameObject, "middle").transform.position;

        // Only this first command sets overrideQueue; every later command is added without it.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

        if (broken)
        {
            // The end is chosen by a distance under 3 units, and plank 1 is checked first when
            // both ends are that close. If neither end is close, no side-specific commands are
            // queued, yet the commands after this block are still added.
            if (Vector3.Distance(Player.instance.transform.position, targetPlank1) < 3)
            {
                Debug.Log("Startside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank1, animationId = Player.instance.animations.anim_walk, speed = 3 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank2, animationId = Player.instance.animations.anim_walk, speed = 3 });
                // The plank breaks once the player stands on plank 2, before they turn toward the
                // far end.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = PlayPlankAnim, delayTimer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = targetPlank4, timer = 0.25f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = preFallPos, animationId = Player.instance.animations.anim_walk, speed = 3 });
                // The fade starts before the fall animation and the drop.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, delayTimer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = 768, timer = 0.15f });
                // The player is pushed 5 units below "middle" at speed 12.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = preFallPos + new Vector3(0, -5, 0), speed = 12 });
            }
            else if (Vector3.Distance(Player.instance.transform.position, targetPlank4) < 3)
            {
                Debug.Log("otherside");
                // Mirrors the plank 1 sequence from the other end: start at plank 4, break at
                // plank 3, look toward plank 2.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank4, animationId = Player.instance.animations.anim_walk, speed = 3 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank3, animationId = Player.instance.animations.anim_walk, speed = 3 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = PlayPlankAnim, delayTimer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = targetPlank2, timer = 0.25f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = preFallPos, animationId = Player.instance.animations.anim_walk, speed = 3 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, delayTimer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = 768, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = preFallPos + new Vector3(0, -5, 0), speed = 12 });
            }

            // TeleportPlayer places the player 5 units above "respawnpos", and the force move two
            // commands later brings them down onto it after the fade out of black.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = TeleportPlayer, delayTimer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, delayTimer = 0.15f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = Utils.GetChildGameObjectByName(gameObject, "respawnpos").transform.position, speed = 12 });
            // Two fixed recovery animations play for 1.5 s and 1 s, and then the player returns to
            // idle.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = 536, timer = 1.5f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = 116, timer = 1f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
        }
        else
        {
            if (Vector3.Distance(Player.instance.transform.position, targetPlank1) < 3)
            {
                Debug.Log("Startside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank1, animationId = Player.instance.animations.anim_walk, speed = 3 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank2, animationId = Player.instance.animations.anim_walk, speed = 3 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = targetPlank4, timer = 0.25f });
                // The step from plank 2 to plank 3 uses speed 2 rather than 3.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank3, animationId = Player.instance.animations.anim_walk, speed = 2 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank4, animationId = Player.instance.animations.anim_walk, speed = 3 });
            }
            else if (Vector3.Distance(Player.instance.transform.position, targetPlank4) < 3)
            {
                Debug.Log("otherside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank4, animationId = Player.instance.animations.anim_walk, speed = 3 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank3, animationId = Player.instance.animations.anim_walk, speed = 3 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = targetPlank2, timer = 0.25f });
                // On this side the slower step runs from plank 3 to plank 2, and the walk then
                // ends at plank 1.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank2, animationId = Player.instance.animations.anim_walk, speed = 2 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = targetPlank1, animationId = Player.instance.animations.anim_walk, speed = 3 });
            }

            // Queued whichever end the player started from, including when neither end was within
            // 3 units.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
        }
    }

    void TeleportPlayer()
    {
        // The 5 unit lift above "respawnpos" is what the later force move in Interact lowers the
        // player from.
        Player.instance.Teleport(Utils.GetChildGameObjectByName(gameObject, "respawnpos").transform.position + new Vector3(0, 5, 0));
    }

    void Update()
    {

    }

}
