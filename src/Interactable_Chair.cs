/*
 * Sits the player on a chair with a queued command chain. The player walks to half a unit in front
 * and idles briefly. The player then turns to face the way the chair faces and moves onto the seat
 * with animation 901.
 */
using UnityEngine;

public class Interactable_Chair : Interactable
{
    // Start is called before the first frame update
    public override void Start()
    {
        interactTime = 0;
        interactDelay = 0;
        // The defaults apply only when objectName is empty or null. actionName is set only in that
        // case, so a chair that already has a name keeps its own action name. Both are set before
        // base.Start runs.
        if(objectName == "" || objectName == null)
        {
            objectName = "Chair";
            actionName = "Sit";
        }
        base.Start();
        
        OnInteract += InteractChair;
        
    }
    private void InteractChair(Interactable i)
    {
        // Only this first command sets overrideQueue.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
        {
            overrideQueue = true,
            canBeCancelled = true,
            speed = 2f,
            pos = transform.position+transform.forward*0.5f,
            animationId = Player.instance.animations.anim_walk,
            lookAtTarget = true
        });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
        {
            canBeCancelled = true,
            animationId = Player.instance.animations.anim_idle,
            timer = 0.1f
        });

        // The look target is one unit in front of the chair, beyond the spot where the player
        // stands. So the player ends up facing the same way as the chair before sitting.
        Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition
        {
            canBeCancelled = true,
            timer = 0.3f,
            pos = transform.position + transform.forward
        });
        // A SittingPosition child is optional. When it exists, the target is that point lowered by
        // 0.5, so a child at y 1.2 gives y 0.7. Without it, the chair's own origin is used.
        if (transform.Find("SittingPosition") != null)
        {
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
            {
                canBeCancelled = true,
                speed = 2f,
                pos = transform.Find("SittingPosition").transform.position + new Vector3(0, -0.5f, 0),
                animationId = 901
            });
        }
        else
        {

            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
            {
                canBeCancelled = true,
                speed = 2f,
                pos = transform.position,
                animationId = 901
            });
        }

    }

    private void Update()
    {



    }
}
