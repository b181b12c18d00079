/*
 * Makes the player dance on a banquet table, but only while they have buff 22. An interaction
 * queues a fixed chain of player commands. The player walks to half a unit in front of the table,
 * idles briefly and turns toward its centre. The player then moves onto the StandingPosition child
 * and idles for one second. Three three-second animations follow, with "Woo!" and "Yeah!" bubbles
 * between them.
 */
using UnityEngine;

public class Interactable_BanquetHallTable : Interactable
{
    // Start is called before the first frame update
    public override void Start()
    {
        interactTime = 0;
        interactDelay = 0;
        base.Start();

        OnInteract += InteractChair;
    }
    private void InteractChair(Interactable i)
    {
        // Without buff 22 the player only gets a chat bubble, and no command is queued.
        if (!Player.instance.buffs.HasBuff(22))
        {
            UI_NPCChatBubbles.instance.AddChatBubbleNoName("You're too sober to do that.", transform);
            return;
        }
        // Only this first command sets overrideQueue. The rest are added after it in the order
        // written, and each one can be cancelled.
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

        // Looks at the table's own origin, so the player faces the table from the spot half a unit
        // in front of it.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition
        {
            canBeCancelled = true,
            timer = 0.3f,
            pos = transform.position
        });

        // The table needs a child named StandingPosition. If Find returns null, reading its
        // transform throws, and none of the later commands get queued. This move uses speed 4 and
        // animation 545, while the walk in uses 2 and the walk animation.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
        {
            canBeCancelled = true,
            speed = 4f,
            pos = transform.Find("StandingPosition").transform.position + new Vector3(0, 0, 0),
            animationId = 545
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
        {
            canBeCancelled = true,
            animationId = Player.instance.animations.anim_idle,
            timer = 1f
        });

        // Each of the last three animation commands has a timer of 3, and the two chat bubbles are
        // queued between them.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
        {
            canBeCancelled = true,
            animationId = 653,
            timer = 3
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ShowChatBubble
        {
            canBeCancelled = true,
            target = Player.instance.transform,
            text = "Woo!"
        });

        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
        {
            canBeCancelled = true,
            animationId = 658,
            timer = 3
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ShowChatBubble
        {
            canBeCancelled = true,
            target = Player.instance.transform,
            text = "Yeah!"
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
        {
            canBeCancelled = true,
            animationId = 656,
            timer = 3
        });
    }

    private void Update()
    {



    }
}
