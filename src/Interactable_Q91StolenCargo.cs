/*
 * Lets the player take stolen cargo, using the named variable as a cooldown. Interacting while the
 * value is zero or below gives one item _979 and sets the value to 300. A once-per-second tick
 * shows the cargo model only while the value is zero or below.
 */
using UnityEngine;

public class Interactable_Q91StolenCargo : Interactable
{
    public GameObject cargo;
    public string variableName;

    public override void Start()
    {
        base.Start();
        // Tick1000 is started by name, one second after Start and then every second after that.
        InvokeRepeating("Tick1000", 1f, 1f);
        OnInteract += Interactable_Q91StolenCargo_OnInteract;
    }

    private void Interactable_Q91StolenCargo_OnInteract(Interactable i)
    {
        Debug.Log(Variables.instance.GetVarIntValue(variableName));
        if (Variables.instance.GetVarIntValue(variableName) <= 0)
        {
            // Nothing in this class lowers the value, so after a take the cargo stays hidden until
            // the value is brought back to zero or below.
            Variables.instance.SetVarInt(variableName, 300, true);
            UI_Inventory.instance.AddItem(DataLists.Items._979, 1, true, true);
        }
    }

    private void Tick1000()
    {
        if (Variables.instance.GetVarIntValue(variableName) <= 0)
        {
            if (!cargo.activeInHierarchy)
            {
                cargo.SetActive(true);
            }
        }
        else if (cargo.activeInHierarchy)
        {
            cargo.SetActive(false);
        }
    }
}
