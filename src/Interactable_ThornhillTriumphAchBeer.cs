/*
 * Subscribes empty handlers to both interaction events, so interacting or using an item adds no
 * behaviour of its own.
 */
using UnityEngine;

public class Interactable_ThornhillTriumphAchBeer : Interactable
{
    [SerializeField]
    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideUseItemInteract;
    }

    private void OverrideInteract(Interactable i)
    {

    }

    private void OverrideUseItemInteract(Interactable i, int itemId)
    {

    }
}
