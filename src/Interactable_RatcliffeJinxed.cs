/*
 * Lets the player break a statue with an equipped pickaxe once RatcliffeAchJinxedHill is at least
 * 1. A queued sequence plays a mining animation and sound, then hides the statue with an effect
 * and sound, counts the break and flags this statue by name, then returns the player to idle.
 * While the variable is below 1, interacting does nothing.
 */
using UnityEngine;

public class Interactable_RatcliffeJinxed : Interactable
{
    [SerializeField] public GameObject statue;
    /// <summary>
    /// Appended to RatcliffeAchJinxedHill to form this statue's flag name, so each statue needs its
    /// own value.
    /// </summary>
    public string statueName;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideUseItemInteract;
    }

    private void OverrideInteract(Interactable i)
    {
        // The statues can be broken once RatcliffeAchJinxedHill is 1 or more; each broken statue
        // adds one to it.
        if (Variables.instance.GetVarIntValue("RatcliffeAchJinxedHill") >= 1)
        {
            // Any equipped item in the pickaxe category is accepted.
            if (Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.pickaxe))
            {
                // playAnim gets a 1.2-second timer, so the statue is hidden only after the mining
                // animation has had time to play.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = playAnim, timer = 1.20f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod() { canBeCancelled = false, method = DisableStatue, timer = 0.1f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation() { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("You need a pickaxe to do that.", transform);
            }
        }
    }

    private void OverrideUseItemInteract(Interactable i, int itemId)
    {
        
    }

    void playAnim()
    {
        Player.instance.animations.PlayAnimation(33);
        AudioHandler.instance.Play2DSound(4);
    }

    private void DisableStatue()
    {
        GFXHandler.instance.PlayEffect(34, transform.position + new Vector3(0, 1, 0));
        AudioHandler.instance.Play2DSound(689);
        statue.SetActive(false);
        // Raising the counter keeps it at 1 or more, so later statues stay breakable. For example,
        // starting at 1, breaking three statues leaves it at 4.
        Variables.instance.IncreaseVarInt("RatcliffeAchJinxedHill");
        // Nothing in this class reads the per-statue flag.
        Variables.instance.SetVarInt("RatcliffeAchJinxedHill" + statueName, 1); 
    }
}
