/*
 * Stone door that opens only when item _916 is used on it. It consumes the key, arms the altar
 * variable SilderstoneAltarActive, queues a fade to black, a teleport to tpto and a fade back, and
 * starts sinking itself in Update. A plain interaction, or any other item, only shows a chat
 * bubble.
 */
using UnityEngine;

public class Interactable_SilderstoneStoneDoor : Interactable
{
    /// <summary>
    /// Set when the key is used; nothing in this class clears it.
    /// </summary>
    public bool opening;
    public Transform tpto;
    public override void Start()
    {
        base.Start();
        OnInteract += Interactable_SilderstoneStoneDoor_OnInteract;
        OnUseItemInteract += Interactable_SilderstoneStoneDoor_OnUseItemInteract; ;
    }

    void Interactable_SilderstoneStoneDoor_OnUseItemInteract(Interactable i, int itemId)
    {
        if (itemId == DataLists.Items._916)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("The door consumes the key and opens!", this.transform, true);
            opening = true;
            UI_Inventory.instance.RemoveItem(DataLists.Items._916);
            Variables.instance.SetVarInt("SilderstoneAltarActive", 1);
            // Only the first command sets overrideQueue. The teleport and the fade-out are added
            // after it, so the jump happens while the screen is black.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack, timer = 1f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport() { canBeCancelled = false, pos = tpto.position });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 1f });
            AudioHandler.instance.Play2DSound(892);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing interesting happens.", this.transform, true);
        }

    }

    void Interactable_SilderstoneStoneDoor_OnInteract(Interactable i)
    {
        UI_NPCChatBubbles.instance.AddChatBubble("The door is shut, it demands a key.", this.transform, true);
    }

    public override void Update()
    {
        if (opening)
        {
            // The target is recomputed 2 units below the current position each frame, so the door
            // drops by Time.deltaTime per frame, about one unit per second.
            transform.position = Vector3.MoveTowards(this.transform.position, this.transform.position - new Vector3(0, 2, 0), Time.deltaTime);
        }
        base.Update();
    }
}
