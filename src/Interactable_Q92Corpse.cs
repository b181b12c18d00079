/*
 * Registers an interaction handler with an empty body, so interacting adds no behaviour of this
 * class's own.
 */
using UnityEngine;

public class Interactable_Q92Corpse : Interactable
{
    public override void Start()
    {
        base.Start();

        OnInteract += Interactable_Q92Corpse_OnInteract;
    }

    private void Interactable_Q92Corpse_OnInteract(Interactable i)
    {
        
    }
}
