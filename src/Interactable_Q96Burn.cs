/*
 * Burns one quest 96 target. With item 996 in the inventory, interacting disables the object and
 * queues an animation, a sound and a projectile whose arrival calls Burn. Burn stores 1 in the
 * named variable, shows the fire and advances quest 96 to phase 6 once all four Q96 variables are
 * 1. Start reads the same variable, so an already burned target loads lit and disabled.
 */
using UnityEngine;

public class Interactable_Q96Burn : Interactable
{
    public string variableName;
    public GameObject fire;
    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;

        if (Variables.instance.GetVarIntValue(variableName) == 1)
        {
            fire.SetActive(true);
            DisableInteractable();
        }
        else
            fire.SetActive(false);
    }

    private void OverrideInteract(Interactable i)
    {
        // HasItem is called here without a count, unlike the cart's check.
        if (UI_Inventory.instance.HasItem(996))
        {
            // The object is disabled before the sequence is queued, the same state Start gives an
            // already burned target.
            DisableInteractable();
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { overrideQueue = true, canBeCancelled = false, animationId = 938, timer = 0.5f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx() { canBeCancelled = false, sfxId = 522 });
            // The projectile starts 1.5 units above the player's position and ends at this object.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CreateSimpleProjectile() { canBeCancelled = false, startPos = Player.instance.transform.position + new Vector3(0, 1.5f, 0), endPos = transform.position, endGfx = 172, projectileId = 40, endSfx = 929, speed = 5, methodToCallWhenReachedTarget = Burn });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubbleNoName("You need some Firestick Mixture to do that", transform);
        }
    }

    private void Burn(ProjectileHandler.Projectile obj)
    {
        Variables.instance.SetVarInt(variableName, 1);
        if (fire != null)
            fire.SetActive(true);

        // This check runs on every Burn, so whichever target burns last triggers phase 6. That
        // holds only if each target's variableName is one of these four names.
        if (Variables.instance.GetVarIntValue("Q96Tent") == 1 && Variables.instance.GetVarIntValue("Q96Hammock") == 1 &&
            Variables.instance.GetVarIntValue("Q96Boxes") == 1 && Variables.instance.GetVarIntValue("Q96Weapons") == 1)
        {
            QuestHandler.instance.UpdateQuest(96, 6);
        }
        // Item 996 is removed only when the projectile lands, not when it is thrown.
        UI_Inventory.instance.RemoveItem(996);
    }
}
