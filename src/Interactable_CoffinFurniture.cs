/*
 * Puts the player into a coffin with a queued command chain. The player walks to half a unit in
 * front and idles briefly, then turns to face the way the coffin faces. The player moves onto the
 * coffin with animation 991 and waits three seconds. A chat bubble then says the rest brought no
 * peace.
 */
using UnityEngine;

public class Interactable_CoffinFurniture : Interactable
{
    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        OnInteract += InteractChair;

    }
    private void InteractChair(Interactable i)
    {
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
        {
            overrideQueue = true,
            canBeCancelled = true,
            speed = 2f,
            pos = transform.position + transform.forward * 0.5f,
            animationId = Player.instance.animations.anim_walk,
            lookAtTarget = true
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
        {
            canBeCancelled = true,
            animationId = Player.instance.animations.anim_idle,
            timer = 0.1f
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition
        {
            canBeCancelled = true,
            timer = 0.3f,
            pos = transform.position + transform.forward
        });



        // The target is the coffin's origin raised by 0.1 on y. This move carries a timer of 2 as
        // well as its speed.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
        {
            canBeCancelled = true,
            speed = 2f,
            pos = transform.position + new Vector3(0f, 0.1f, 0f),
            animationId = 991,
            timer = 2f
        });
        // A plain Command with only a timer sits in the queue as a three-second wait before the
        // bubble.
        Player.instance.commands.AddCommand(new PlayerCommands.Command
        {
            canBeCancelled = true,
            timer = 3f
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ShowChatBubble
        {
            canBeCancelled = true,
            target = Player.instance.transform,
            text = "Unfortunately it does not bring the peace of eternal rest for you, but it was worth a try."
        });

    }

    private void Update()
    {



    }
}
