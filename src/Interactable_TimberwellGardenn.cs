/*
 * Implements a garden bed that the player can water with item 334 once the gardener variable
 * reaches 1; it shares a bed counter with the other beds.
 */
using UnityEngine;

public class Interactable_TimberwellGardenn : Interactable
{
    [SerializeField]
    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideUseItemInteract;
        // A gardener value of exactly 5 disables the bed at load; any other value leaves it
        // active.
        if (Variables.instance.GetVarIntValue("TimberwellAchGardener") == 5)
        {
            DisableInteractable();
        }
    }

    private void OverrideInteract(Interactable i)
    {
        if (Variables.instance.GetVarIntValue("TimberwellAchGardener") < 1)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You shouldn't touch these plants without permission.", transform, true);
        }
        else
        {
            // TimberwellGardenBed is one shared counter. At 0, 1 or 2 this bed is watered and the
            // counter goes up; once a bed raises it from 2 to 3, every bed answers that the plants
            // are already watered.
            if (Variables.instance.GetVarIntValue("TimberwellGardenBed") <= 2)
            {
                if (UI_Inventory.instance.HasItem(334, 1))
                {
                    Player.instance.animations.PlayAnimation(642);
                    GFXHandler.instance.PlayEffect(236, transform.position);
                    AudioHandler.instance.Play2DSound(868);
                    UI_Inventory.instance.RemoveItem(334, 1);
                    Variables.instance.IncreaseVarInt("TimberwellGardenBed");
                    DisableInteractable();
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("You need a bucket of water to do that.", transform, true);
                }
            }
            else if (Variables.instance.GetVarIntValue("TimberwellGardenBed") > 2)
            {
                UI_NPCChatBubbles.instance.AddChatBubble("You have already watered the plants.", transform, true);
            }
        }
    }

    private void OverrideUseItemInteract(Interactable i, int itemId)
    {

    }
}
