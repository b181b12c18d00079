/*
 * Lets the player push through brambles once quest 96 is at phase 5 or later. It queues a walk to
 * the nearer of two endpoints, a sound, a move to the far endpoint with animation 545, another
 * sound and a return to idle. Lower phases get a bubble instead: phase 2 tells the player to talk
 * first, phase 3 has NPC 958 call out and face the player, and other phases say the path leads
 * nowhere.
 */
using UnityEngine;

public class Interactable_Q96Brambles : Interactable
{
    /// <summary>
    /// The two sides of the brambles; either one can be the starting side.
    /// </summary>
    public Transform tpToPosition1;
    public Transform tpToPosition2;
    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
    }

    private void OverrideInteract(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(96) >= 5)
        {
            // Comparing distances picks the side the player is on. For example, standing 2 units
            // from tpToPosition1 and 9 from tpToPosition2 means walking to 1 and crossing to 2.
            // Equal distances take the else branch.
            if (Vector3.Distance(Utils.PlayerPosition(), tpToPosition1.position) < Vector3.Distance(Utils.PlayerPosition(), tpToPosition2.position))
            {
                // Only this first command sets overrideQueue; the other four are appended after
                // it.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { overrideQueue = true, canBeCancelled = false, pos = tpToPosition1.position, speed = 7f, animationId = Player.instance.animations.GetWalkAnimation(), timer = 0.5f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 905 });
                // The crossing move uses a delayTimer of 0.4 instead of a timer, and the fixed
                // animation 545 instead of the walk animation.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = tpToPosition2.position, speed = 7f, animationId = 545, delayTimer = 0.4f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 923 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            }
            else
            {
                // Mirror of the branch above with the two endpoints swapped.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { overrideQueue = true, canBeCancelled = false, pos = tpToPosition2.position, speed = 7f, animationId = Player.instance.animations.GetWalkAnimation(), timer = 0.5f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 905 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove() { canBeCancelled = false, pos = tpToPosition1.position, speed = 7f, animationId = 545, delayTimer = 0.4f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 923 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            }
        }
        else if (QuestHandler.instance.getQuestPhase(96) == 2)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("I should talk to James Shearston before doing anything on my own.", transform, true);        
        }
        else if (QuestHandler.instance.getQuestPhase(96) == 3)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Hey, don't go in yet! Come here...", NPCHandler.instance.GetNpcByTypeId(958).transform, true);
            NPCHandler.instance.GetNpcByTypeId(958).LookAtPositionSmooth(Utils.PlayerPosition());
        }
        else
        {
            // Reached for phases 0, 1 and 4, and for any negative phase.
            UI_NPCChatBubbles.instance.AddChatBubble("This doesn't seem to go anywhere...", transform, true);
            
        }
    }
}
