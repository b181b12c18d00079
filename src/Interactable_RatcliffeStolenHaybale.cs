/*
 * Lets the player collect a stolen hay bale once RatcliffeAchStolenHay is at least 1. The bale is
 * hidden, item 9048 is added, the counter is raised, and a per-bale flag named from hayBaleName is
 * set to 1.
 */
using UnityEngine;

public class Interactable_RatcliffeStolenHaybale : Interactable
{
    [SerializeField] public GameObject hayBale;
    /// <summary>
    /// Suffix for the per-bale flag; two bales with the same name would share one flag.
    /// </summary>
    public string hayBaleName;

    public override void Start() 
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideUseItemInteract;
        
    }

    private void OverrideInteract(Interactable i)
    {
        // Checks for 1 or more, so every bale can be collected while the counter keeps rising.
        if (Variables.instance.GetVarIntValue("RatcliffeAchStolenHay") >= 1)
        {
            hayBale.SetActive(false);
            UI_Inventory.instance.AddItem(9048, 1, true, true);
            Variables.instance.IncreaseVarInt("RatcliffeAchStolenHay");
            Variables.instance.SetVarInt("RatcliffeAchStolenHay" + hayBaleName, 1);
        }
    }

    private void OverrideUseItemInteract(Interactable i, int itemId)
    {
        
    }
}
