/*
 * Gates and performs the breaking of a boarded wall for quest 87. CanInteract allows it only in
 * phase 6 with a warhammer-category item equipped, and otherwise shows a bubble saying why.
 * Interact hides the blocker, plays an effect and sound, refreshes the ray caster grid map and
 * saves state "1" for this position. Start reads that state to restore the broken wall without
 * replaying the effects.
 */
using UnityEngine;

public class Interactable_Q87BreakablePlankWall : Interactable
{
    public GameObject blocker;
    public GameObject planks;

    void Interact(Interactable i)
    {
        blocker.SetActive(false);
        GFXHandler.instance.PlayEffect(130, transform.position + new Vector3(0f, 1f, 0f));
        AudioHandler.instance.PlaySound(773, transform.position);
        FenreTo.RayCasterGrid.instance.ForceUpdateMap();

        PositionStatesHandler.instance.SetState(transform.position, "1");
        DisableInteractable();
    }

    /// <summary>
    /// Returns true only in phase 6 with a warhammer equipped. Every other case shows one bubble
    /// and returns false.
    /// </summary>
    public override bool CanInteract()
    {
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 6)
        {
            if (Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.warhammer))
            {
                return true;
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("I'll need something large and heavy to break through, like a warhammer.", transform, true);
                return false;
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("The house is clearly boarded for a reason.", transform, true);
        }
        return false;
    }

    public override void Start()
    {
        base.Start();

        OnInteract += Interact;

        if (PositionStatesHandler.instance.GetState(transform.position) == "1")
        {
            blocker.SetActive(false);
            PlayObjectInteractAnim();
            DisableInteractable();
        }
    }
}
