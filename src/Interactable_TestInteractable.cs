/*
 * Implements a test barrel that speaks when clicked and reacts to items used on it. Item _131
 * makes it rise one unit above its start position; any other item lowers it back, and the reply
 * names that item.
 */
using UnityEngine;

public class Interactable_TestInteractable : Interactable
{
    public bool gotCoins;

    public Vector3 startPosition;

    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideUseItemInteract;
        // Both Update targets are measured from this position, captured once here.
        startPosition = transform.position;
    }

    void OverrideInteract(Interactable i)
    {
        UI_NPCChatBubbles.instance.AddChatBubble("hello I am barrel", transform, true);
    }

    void OverrideUseItemInteract(Interactable i, int itemId)
    {
        if (itemId == DataLists.Items._131)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("That's coins!!!", transform, true);
            gotCoins = true;
        }
        else
        {
            gotCoins = false;
            if (UI_Inventory.instance.HasItem(DataLists.Items._131))
                UI_NPCChatBubbles.instance.AddChatBubble("wtf that's not coins!! that's " + ItemHandler.instance.GetItem(itemId).itemName + "!! but you have coins in inventory gimme plz", transform, true);
            else UI_NPCChatBubbles.instance.AddChatBubble("wtf that's not coins!! that's " + ItemHandler.instance.GetItem(itemId).itemName + "!! You don't even have coins u broke fukkk", transform, true);
        }
    }

    /// <summary>
    /// MoveTowards with Time.deltaTime as the step caps motion at 1 unit per second, so a full rise
    /// or fall takes about one second.
    /// </summary>
    public override void Update()
    {
        if (gotCoins)
            transform.position = Vector3.MoveTowards(transform.position, startPosition + new Vector3(0f, 1f, 0f), Time.deltaTime);
        else transform.position = Vector3.MoveTowards(transform.position, startPosition, Time.deltaTime);
    }
}
