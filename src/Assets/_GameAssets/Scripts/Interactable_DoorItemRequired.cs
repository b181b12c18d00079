/*
 * Gates a door on the inventory holding the item keyId, and tells the player why the door stays
 * shut.
 */
using Scripts;
using UnityEngine;

namespace Assets._GameAssets.Scripts
{
    /// <summary>
    /// Requires a key item to interact.
    /// </summary>
    public class Interactable_DoorItemRequired : Interactable_Door
    {
        public int keyId;

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Holding the key returns true without consulting the base door check; otherwise a locked
        /// chat bubble appears over this door and interaction is refused.
        /// </summary>
        public override bool CanInteract()
        {
            if(UI_Inventory.instance.HasItem(keyId))
            {
                return true;
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("The door is locked. You don't have the key required to open it.", transform, true);
                return false;
            }
        }
    }
}
