/*
 * Toggles the Door component on the same object, then returns the base Interact result.
 */
using UnityEngine;

public class Interactable_DoorOpener : Interactable
{
    public int workbenchId;
    public override bool Interact()
    {
        GetComponent<Door>().Toggle();
        return base.Interact();
    }
}
