/*
 * A plank wall that can be smashed only while a warhammer is equipped. Smashing writes "1" into
 * PositionStatesHandler under the wall's position, and Start reads that value to rebuild the
 * broken state.
 */
using UnityEngine;

public class Interactable_BreakablePlankWall : Interactable
{
    public GameObject blocker;

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        OnInteract += Interact;
        // Restoring a broken wall turns off the blocker and makes the animator start on the
        // interact animation. It then refreshes the raycast grid, disables interaction and hides
        // the whole object. It also needs a QuestObjectHider on the same object.
        if (PositionStatesHandler.instance.GetState(transform.position) == "1")
        {
            blocker.SetActive(false);
            PlayObjectInteractAnim();
            eAnimator.startAnimationId = objectInteractAnimation;
            FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            DisableInteractable();
            gameObject.SetActive(false);
            GetComponent<QuestObjectHider>().enabled = false;
        }
    }

    private void Interact(Interactable i)
    {
        blocker.SetActive(false);
        GFXHandler.instance.PlayEffect(130, transform.position + new Vector3(0, 1, 0));
        AudioHandler.instance.PlaySound(773, transform.position);
        // The grid is refreshed only after the blocker is turned off, so the map is rebuilt
        // without the wall in it.
        FenreTo.RayCasterGrid.instance.ForceUpdateMap();
        PositionStatesHandler.instance.SetState(transform.position, "1");
        DisableInteractable();
    }

    /// <summary>
    /// Each call that returns false also shows the warhammer hint bubble.
    /// </summary>
    public override bool CanInteract()
    {
        if (Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.warhammer))
        {
            return true;
        }
        UI_NPCChatBubbles.instance.AddChatBubble("I'll need something large and heavy to break through, like a warhammer.", transform);
        return false;
    }
}
