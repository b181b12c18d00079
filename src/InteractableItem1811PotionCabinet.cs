/*
 * Gives the player five of item 169 from a cabinet, then locks it with a countdown kept in the
 * global variable named by cooldownVariableName.
 */
using UnityEngine;

public class InteractableItem1811PotionCabinet : Interactable
{
    public const string cooldownVariableName = "Item1811Cooldown";
    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
    }

    private void OverrideInteract(Interactable i)
    {
        int cooldown = Variables.instance.GetVarIntValue(cooldownVariableName);
        // The stored value is divided by 60 and clamped to at least 1. So 90 shows "1 minute.", 30
        // also shows "1 minute." and 300 shows "5 minutes.".
        if (cooldown > 0) {
            int cooldownMinutes = Mathf.Clamp(cooldown / 60, 1, int.MaxValue);
            UI_Chatbox.instance.AddChatMessage("The cabinet is empty. It will be restocked in " + cooldownMinutes + " " + (cooldownMinutes == 1 ? "minute." : "minutes."), UI_Chatbox.MessageType.gameplay);
        }
        else {
            UI_Chatbox.instance.AddChatMessage("You take some potions from the cabinet.", UI_Chatbox.MessageType.gameplay);
            UI_Inventory.instance.AddItem(169, 5, true, true);
            // Writes 300 into the variable, so the next try reports 5 minutes until something
            // lowers that value.
            Variables.instance.SetVarInt(cooldownVariableName, 300, true);
        }
    }
}
