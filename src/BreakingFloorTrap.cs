/*
 * Makes a patch of floor a trap. After a 2-second delay it checks every half second whether the
 * player stands inside this object's collider bounds while moving or idle. When that is true, it
 * plays an animation and a sound on the trap and queues a chain of uncancellable player commands.
 * The chain drops the player, fades to black, teleports them above a child object named
 * respawnpos, fades back in and moves them down onto that point. The commands are added in the
 * order they should run, and the teleport and the final move both look up respawnpos.
 */
using System;
using UnityEngine;

public class BreakingFloorTrap : MonoBehaviour
{
    /// <summary>
    /// Start overwrites this with this object's own Collider, replacing any value set in the
    /// inspector.
    /// </summary>
    public Collider col;
    public int sfx = 835;
    // Use this for initialization
    void Start()
    {
        // Check first runs 2 seconds after Start and then every 0.5 seconds, so col is assigned
        // well before the first call.
        InvokeRepeating("Check", 2, 0.5f);
        col = GetComponent<Collider>();
    }
    void Check()
    {
        // Bounds is the collider's axis-aligned box, so on a rotated or non-box collider the area
        // checked can be larger than the collider's shape.
        if (col.bounds.Contains(Player.instance.transform.position))
        {
            if (Player.instance.commands.IsMoving()|| Player.instance.commands.IsIdle())
            {
                GetComponent<EasyAnimator>().PlayAnimation(770);
                AudioHandler.instance.Play2DSound(this.sfx);
                // Only this first command sets overrideQueue. The rest are added one after another
                // behind it.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
                {
                    overrideQueue = true,
                    canBeCancelled = false,
                    animationId = Player.instance.animations.GetIdleAnimation(),
                    timer=0.15f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
                {
                    canBeCancelled = false,
                    method = new Action(UI_FadeToBlack.instance.FadeToBlack),
                    delayTimer=0.15f,
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
                {
                    canBeCancelled = false,
                    animationId = 768,
                    timer = 0.15f
                });
                // The target is taken from the player's position when the trap fires, not when the
                // command runs, giving a drop of 5 units straight down.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
                {
                    canBeCancelled = false,
                    pos = Player.instance.transform.position + new Vector3(0, -5, 0),
                    speed=12
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
                {
                    canBeCancelled = false,
                    method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy=new Action<object[]>((x)=> {
                        UI_Notifications.instance.ShowNotification("You fall into a cave!");
                    })
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
                {
                    canBeCancelled = false,
                    method = new Action(UI_FadeToBlack.instance.FadeToBlack),
                    delayTimer = 1.5f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
                {
                    canBeCancelled = false,
                    method = new Action(TeleportPlayer),
                    delayTimer = 0.15f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
                {
                    canBeCancelled = false,
                    method = new Action(UI_FadeToBlack.instance.FadeOutOfBlack),
                    timer = 0.15f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
                {
                    canBeCancelled = false,
                    pos = Utils.GetChildGameObjectByName(this.gameObject,"respawnpos").transform.position,
                    speed = 12
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx
                {
                    canBeCancelled = false,
                    sfxId = 676,
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
                {
                    canBeCancelled=false,
                    animationId = 536,
                    timer = 1.5f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
                {
                    canBeCancelled = false,
                    animationId = 116,
                    timer = 1.0f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
                {
                    canBeCancelled = false,
                    animationId = Player.instance.animations.GetIdleAnimation(),
                    timer = 0.15f
                });
            }
        }
    }

    /// <summary>
    /// Places the player 5 units above respawnpos, so the Command_ForceMove queued after the
    /// teleport brings them down onto it.
    /// </summary>
    private void TeleportPlayer()
    {
        Player.instance.Teleport(Utils.GetChildGameObjectByName(this.gameObject, "respawnpos").transform.position+new Vector3(0,5,0));
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
