/*
 * A broken plank that is repaired using items 322 and 492 plus any hammer, held or equipped.
 * CanInteract gates the repair. Interact calls Fix and then removes one of each item. Fix writes
 * "1" to the position state, and Start rebuilds the fixed or broken look from that value.
 */
using UnityEngine;

public class Interactable_BrokenPlankObstacle : Interactable
{
    public GameObject brokenPlank;
    public GameObject fixedPlank;
    
    private void Interact(Interactable i)
    {
        Fix();
        UI_Inventory.instance.RemoveItem(322);
        UI_Inventory.instance.RemoveItem(492);
    }

    public override bool CanInteract()
    {
        if(UI_Inventory.instance.HasItem(322) && UI_Inventory.instance.HasItem(492) && ItemHandler.instance.HasItemCategoryInventoryOrEquipped(ItemHandler.ItemCategory.hammer))
        {
            return true;
        }
        UI_NPCChatBubbles.instance.AddChatBubble("You need a hammer, nails and a plank to fix that.", transform);
        return false;
    }

    /// <summary>
    /// Besides swapping the visuals, Fix turns off this component and the collider. That needs a
    /// Collider on the same object, or GetComponent returns null and the call throws.
    /// </summary>
    private void Fix()
    {
        fixedPlank.SetActive(true);
        brokenPlank.SetActive(false);
        enabled = false;
        GetComponent<Collider>().enabled = false;
        PositionStatesHandler.instance.SetState(transform.position, "1");
    }
    /// <summary>
    /// Break only swaps the visuals. The saved state, the component and the collider stay as they
    /// are.
    /// </summary>
    private void Break()
    {
        fixedPlank.SetActive(false);
        brokenPlank.SetActive(true);
    }
    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        OnInteract += Interact;
        if(PositionStatesHandler.instance.GetState(transform.position) == "1")
        {
            Fix();
        }
        else
        {
            Break();
        }
    }
}
