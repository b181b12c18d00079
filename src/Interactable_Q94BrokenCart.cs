/*
 * Repairs a broken cart for quest 94. At phase 2 with item 986 in the inventory, interacting
 * queues a fade to black, a repair notification, FixCart and a fade back in. FixCart moves the
 * quest to phase 3 and takes the item. Otherwise NPC 924 speaks a hint chosen by phase and turns
 * toward the player.
 */
using UnityEngine;

public class Interactable_Q94BrokenCart : Interactable
{
    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
    }

    private void OverrideInteract(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(94) == 2 && UI_Inventory.instance.HasItem(986, 1))
        {
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
            // This step fills method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy with a
            // one-argument lambda instead of filling the method field.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = x =>
             {
                 UI_Notifications.instance.ShowNotification("You successfully repair the cart.");
             }, timer = 1f });
            // The quest update and the item removal run inside the queue after the notification,
            // not at click time.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = FixCart, timer = 2f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
            // This sound is played directly when the sequence is queued, not as one of the queued
            // steps.
            AudioHandler.instance.PlaySound(836, transform.position);
        }
        else
        {
            // Phase 1 gets the wheel hint. Every other phase, including phase 2 without the item,
            // gets the generic line.
            if (QuestHandler.instance.getQuestPhase(94) == 1)
            {
                UI_NPCChatBubbles.instance.AddChatBubble("It's in dire need of a new wheel before it's going anywhere...", NPCHandler.instance.GetNpcByTypeId(924).transform, true);

            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("My trusty old cart's finally given in...", NPCHandler.instance.GetNpcByTypeId(924).transform, true);

            }
            NPCHandler.instance.GetNpcByTypeId(924).LookAtPositionSmooth(Utils.PlayerPosition());
        }
    }

    void FixCart()
    {
        QuestHandler.instance.UpdateQuest(94, 3);
        UI_Inventory.instance.RemoveItem(986, 1);
    }
}
