/*
 * Lets a player with a bow equipped shoot the seagull when the AurfieldAchvSeagull variable is at
 * least 0. Otherwise it only squawks. The variable is increased when the shot is queued, not when
 * it lands.
 */
using UnityEngine;

public class interactable_seagull : Interactable
{
    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
    }

    private void OverrideInteract(Interactable i)
    {
        if(Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.bow) && Variables.instance.GetVarIntValue("AurfieldAchvSeagull") >= 0)
        {
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = 53, timer = 0.4f });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CreateSimpleProjectile { canBeCancelled = false, projectileId = 2, startTransform = Player.instance.transform, targetTransform = transform, speed = 25, methodToCallWhenReachedTarget = Explode });
            Variables.instance.IncreaseVarInt("AurfieldAchvSeagull");
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubbleNoName("*kee-ow*", transform, true);
        }
    }

    /// <summary>
    /// Runs when the projectile reaches this transform. It plays the effect and sound, then
    /// destroys the seagull.
    /// </summary>
    void Explode(ProjectileHandler.Projectile p)
    {
        GFXHandler.instance.PlayEffect(235, transform.position);
        AudioHandler.instance.PlaySound(411, transform.position);

        Destroy(gameObject);
    }
}
