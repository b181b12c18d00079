/*
 * Implements one section of the sheep pen. With a hammer equipped and the shared pen variable
 * between 1 and 3, interacting queues a hammering animation and then swaps this section's sticks
 * for fences. Each section keeps its own built flag under "TimberwellSheepsPen" plus fenceName,
 * and Start reads that flag to restore built fences.
 */
using FenreTo;
using UnityEngine;

public class Interactable_TimberwellSheepPen : Interactable
{


    [SerializeField]
    public GameObject sticks;


    public GameObject fences;


    public string fenceName;

    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideUseItemInteract;
        if (Variables.instance.GetVarIntValue("TimberwellSheepsPen" + this.fenceName) == 1)
        {
            this.fences.SetActive(true);
            this.sticks.SetActive(false);
        }
    }

    private void OverrideInteract(Interactable i)
    {
        // The shared stage variable gates building; 0 or values above 3 give the "shouldn't touch"
        // reply.
        if (Variables.instance.GetVarIntValue("TimberwellSheepsPen") >= 1 && Variables.instance.GetVarIntValue("TimberwellSheepsPen") <= 3)
        {
            if (Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.hammer))
            {
                // PlayAnim runs first with a 2 s timer, then BuildFence with 0.1 s, then an idle
                // animation.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
                {
                    canBeCancelled = false,
                    method = PlayAnim,
                    timer = 2f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
                {
                    canBeCancelled = false,
                    method = BuildFence,
                    timer = 0.1f
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
                {
                    canBeCancelled = false,
                    animationId = Player.instance.animations.GetIdleAnimation(),
                    timer = 0.15f
                });
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("You need a hammer to do that.", transform, true);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You shouldn't touch that.", transform, true);
        }
    }

    private void OverrideUseItemInteract(Interactable i, int itemId)
    {

    }

    void PlayAnim()
    {
        Player.instance.animations.PlayAnimation(582);
        AudioHandler.instance.Play2DSound(836);
    }

    void BuildFence()
    {
        AudioHandler.instance.Play2DSound(837);
        fences.SetActive(true);
        sticks.SetActive(false);
        // The ray-caster grid is updated after the fence objects change. The flag is then saved
        // and this interactable disabled, so each section is built only once.
        RayCasterGrid.instance.ForceUpdateMap();
        Variables.instance.SetVarInt("TimberwellSheepsPen" + fenceName, 1);
        DisableInteractable();
    }
}
