/*
 * Lets the player repair and then use a broken boat. Before the boat is fixed, an interaction
 * checks for item _492 and a hammer and asks for confirmation before repairing. Once it is fixed,
 * the first interaction starts cinematic 125, and each later one fades the screen, teleports the
 * player to pos and fades back.
 */
using UnityEngine;

public class Interactable_Q72BrokenBoatToGabriusCave : Interactable
{
    public Transform pos;

    public override void Start()
    {
        base.Start();
        // Each interaction with this object goes through OverrideInteract.
        OnInteract += OverrideInteract;
    }
    private void OverrideInteract(Interactable i)
    {
        if (Variables.instance.GetVarIntValue("Q72BoatFixed") == 1)
        {
            if (Variables.instance.GetVarIntValue("Q72BrokenBoatRideCinematic") == 1)
            {
                // These three commands run in queue order: fade to black, teleport, fade out. Only
                // the first one sets overrideQueue.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport { canBeCancelled = false, pos = pos.position, timer = 1 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1 });
            }
            else
            {
                // The flag is set before the cinematic starts, so every later interaction takes
                // the teleport branch instead.
                Variables.instance.SetVarInt("Q72BrokenBoatRideCinematic", 1);
                //Cinematic
                CinematicMaster3000.instance.StartCinematic(125);
            }
        }
        else
        {
            if (UI_Inventory.instance.HasItem(DataLists.Items._492) && ItemHandler.instance.HasItemCategoryInventoryOrEquipped(ItemHandler.ItemCategory.hammer))
            {
                UI_Notifications.instance.ShowTwoButtonsConfirmation("Use 2 planks to fix the boat?", "Yes", "No", FixBoat);
            }
            else
            {
                UI_Chatbox.instance.AddChatMessage("You need 2 planks and a hammer to fix the boat.", UI_Chatbox.MessageType.gameplay);
            }            
        }
    }
    /// <summary>
    /// Runs as the confirmation callback. Setting Q72BoatFixed moves all later interactions into
    /// the ride branch.
    /// </summary>
    private void FixBoat(object[] obj)
    {        
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { overrideQueue = true, canBeCancelled = false, animationId = 582 });
        Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx { canBeCancelled = false, sfxId = 836, timer = 2.25f });
        Variables.instance.SetVarInt("Q72BoatFixed", 1);
        UI_Inventory.instance.RemoveItem(DataLists.Items._492, 2);
    }
}
