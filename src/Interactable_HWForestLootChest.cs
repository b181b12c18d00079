/*
 * Gives a player who holds key item _9076 two random item rewards from a fixed table when they
 * open the chest, and otherwise shows a locked message. Start registers OverrideInteract on the
 * base OnInteract event and fills rewards. OverrideInteract then consumes one key, draws twice
 * from rewards and adds each result to the inventory. Each entry either carries a fixed top amount
 * or, when amount is 0, a min–max range.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_HWForestLootChest : Interactable
{
    /// <summary>
    /// One entry of the reward table. When amount is non-zero the count is drawn from 1 up to
    /// amount; amountMin and amountMax are read only when amount is 0.
    /// </summary>
    public class Reward
    {
        public int itemId;
        public int amount;
        public int amountMin;
        public int amountMax;
    }

    /// <summary>
    /// Filled only by appending in Start, so every call to Start adds another 58 entries on top of
    /// whatever the list already holds.
    /// </summary>
    public List<Reward> rewards = new List<Reward>();

    /// <summary>
    /// Calls base.Start before subscribing, then builds the table: seven identical eight-entry
    /// blocks followed by two single entries, 58 elements in all.
    /// </summary>
    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;

        // Reward has no weight field; instead the list holds each item of this block seven times,
        // against once each for _1263 and _1264 at the end.
        rewards.Add(new Reward() { itemId = DataLists.Items._145, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 3 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._777, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        // Range entry: amount stays 0, which routes it to the min–max branch, so a draw of it
        // calls Random(100, 301).
        rewards.Add(new Reward() { itemId = DataLists.Items._131, amountMin = 100, amountMax = 300 });

        rewards.Add(new Reward() { itemId = DataLists.Items._145, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 3 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._777, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._131, amountMin = 100, amountMax = 300 });

        rewards.Add(new Reward() { itemId = DataLists.Items._145, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 3 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._777, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._131, amountMin = 100, amountMax = 300 });

        rewards.Add(new Reward() { itemId = DataLists.Items._145, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 3 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._777, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._131, amountMin = 100, amountMax = 300 });

        rewards.Add(new Reward() { itemId = DataLists.Items._145, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 3 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._777, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._131, amountMin = 100, amountMax = 300 });

        rewards.Add(new Reward() { itemId = DataLists.Items._145, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 3 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._777, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._131, amountMin = 100, amountMax = 300 });

        rewards.Add(new Reward() { itemId = DataLists.Items._145, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 3 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._777, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._131, amountMin = 100, amountMax = 300 });

        // Listed once each with amount 1, so a draw of either calls Random(1, 2).
        rewards.Add(new Reward() { itemId = DataLists.Items._1263, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1264, amount = 1 });
    }

    /// <summary>
    /// Runs from OnInteract. The key check and removal come first, so a player without key _9076
    /// gets only the locked message and no items.
    /// </summary>
    void OverrideInteract(Interactable i)
    {
        if (UI_Inventory.instance.HasItem(DataLists.Items._9076))
        {
            // One key is removed per opening, before any reward is drawn.
            UI_Inventory.instance.RemoveItem(DataLists.Items._9076);
            UI_NPCChatBubbles.instance.AddChatBubble("You open the chest and find some items...", transform);

            // Two independent draws from the full list; nothing is removed between them, so the
            // same entry can be returned both times.
            for (int index = 0; index < 2; index++)
            {
                Reward r = Utils.PickRandomItemFromList(rewards);
                // A non-zero amount is the upper limit, passed as amount + 1: amount 10 calls
                // Random(1, 11). An amount of 0 selects the range branch, so an entry left with
                // amount, amountMin and amountMax all 0 would call Random(0, 1).
                if (r.amount != 0)
                    UI_Inventory.instance.AddItem(r.itemId, JalvetraRuntimeUtils.Random(1, r.amount + 1), true, true);
                else
                    UI_Inventory.instance.AddItem(r.itemId, JalvetraRuntimeUtils.Random(r.amountMin, r.amountMax + 1), true, true);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("The chest is locked, it requires a key.", transform);
        }
    }
}
