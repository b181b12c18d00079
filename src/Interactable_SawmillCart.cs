/*
 * Lets the player load carried logs (item 1007) into a sawmill cart, one per interaction, with the
 * running total kept in the SawmillMinigameLogs variable up to 50. Each load removes a log, raises
 * the count, plays a sound and throws a log projectile at logProjectileEndPosition. Past 40 logs,
 * a warning follows after half a second.
 */
using UnityEngine;

public class Interactable_SawmillCart : Interactable
{
    public Transform logProjectileEndPosition;

    public override void Start()
    {
        base.Start();

        OnInteract += Interactable_SawmillCart_OnInteract;


     
    }

    private void Interactable_SawmillCart_OnInteract(Interactable i)
    {
        if (UI_Inventory.instance.HasItem(1007))
        {
            // Checked before the increase, so the count tops out at exactly 50: at 49, one more
            // log is accepted.
            if(Variables.instance.GetVarIntValue("SawmillMinigameLogs") < 50)
            {
                UI_Inventory.instance.RemoveItem(1007);

                Variables.instance.IncreaseVarInt("SawmillMinigameLogs");
                UI_NPCChatBubbles.instance.AddChatBubble("You load up the cart with a log of Wildsfir.", transform, true);
                AudioHandler.instance.Play2DSound(942);

                ProjectileHandler.Projectile pr = ProjectileHandler.instance.CreateSimpleProjectile(42, Player.instance.GetMainHandPosition(), logProjectileEndPosition, 0, 0, 5);
                pr.heightCurveMultiplier = 2;
                // Read after the increase, so the warning first appears on the 41st log.
                if (Variables.instance.GetVarIntValue("SawmillMinigameLogs") > 40)
                {
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
                    {
                        actionType = DelayedActions.ActionType.ChatBubble,
                        transform = transform,
                        timer = 0.5f,
                        chat = "<color=red>Sawmill log storage is nearing max capacity...!</color>"

                    });
                }
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("<color=red>There is no more room at the sawmill log storage, you should return to check the situation!!</color>", transform, true);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You don't hold any logs of Wildsfir.", transform, true);
            // Only the no-log case cancels the interaction. The full-storage branch doesn't.
            Player.instance.interact.CancelInteract();
        }
    }


}
