/*
 * Opens with key item _9075: one key is consumed, and two rewards are drawn at random from a fixed
 * table and added to the inventory. Without the key the chest only shows a locked message. Start
 * registers OverrideInteract on OnInteract and fills rewards, and OverrideInteract reads that list
 * on each opening. Every entry in this table has a non-zero amount, so every draw goes through the
 * 1-to-amount branch.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_MWForestLootChest : Interactable
{
    /// <summary>
    /// Table entry. A non-zero amount is the upper limit for the count given. amountMin and
    /// amountMax are read only when amount is 0, which no entry here uses.
    /// </summary>
    public class Reward
    {
        public int itemId;
        public int amount;
        public int amountMin;
        public int amountMax;
    }

    /// <summary>
    /// Built only by appending in Start; a second Start call would add another 58 entries on top.
    /// </summary>
    public List<Reward> rewards = new List<Reward>();

    /// <summary>
    /// Runs base.Start first, then subscribes and builds eight identical seven-entry blocks plus
    /// two single entries, 58 elements in all.
    /// </summary>
    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;

        // Each item of this block ends up in the list eight times, while _1263 and _1264 at the
        // end appear once. Reward has no weight field, so repetition is the only difference in how
        // often items are listed.
        rewards.Add(new Reward() { itemId = DataLists.Items._747, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 5 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._632, amount = 4 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });

        rewards.Add(new Reward() { itemId = DataLists.Items._747, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 5 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._632, amount = 4 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });

        rewards.Add(new Reward() { itemId = DataLists.Items._747, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 5 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._632, amount = 4 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });

        rewards.Add(new Reward() { itemId = DataLists.Items._747, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 5 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._632, amount = 4 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });

        rewards.Add(new Reward() { itemId = DataLists.Items._747, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 5 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._632, amount = 4 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });

        rewards.Add(new Reward() { itemId = DataLists.Items._747, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 5 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._632, amount = 4 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });

        rewards.Add(new Reward() { itemId = DataLists.Items._747, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 5 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._632, amount = 4 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });

        rewards.Add(new Reward() { itemId = DataLists.Items._747, amount = 10 });
        rewards.Add(new Reward() { itemId = DataLists.Items._603, amount = 6 });
        rewards.Add(new Reward() { itemId = DataLists.Items._604, amount = 5 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1213, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._632, amount = 4 });
        rewards.Add(new Reward() { itemId = DataLists.Items._605, amount = 2 });
        rewards.Add(new Reward() { itemId = DataLists.Items._207, amount = 2 });

        // Listed once each with amount 1, so a draw of either calls Random(1, 2).
        rewards.Add(new Reward() { itemId = DataLists.Items._1263, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._1264, amount = 1 });
    }

    /// <summary>
    /// Called through OnInteract. Nothing is drawn unless the key check passes.
    /// </summary>
    void OverrideInteract(Interactable i)
    {
        if (UI_Inventory.instance.HasItem(DataLists.Items._9075))
        {
            // The key is removed before the draws, one key per opening.
            UI_Inventory.instance.RemoveItem(DataLists.Items._9075);
            UI_NPCChatBubbles.instance.AddChatBubble("You open the chest and find some items...", transform);

            // Two draws from the unchanged list, so both can return the same entry.
            for (int index = 0; index < 2; index++)
            {
                Reward r = Utils.PickRandomItemFromList(rewards);
                // amount 6 calls Random(1, 7). The range branch is only reached by entries with
                // amount 0.
                if (r.amount != 0)
                    UI_Inventory.instance.AddItem(r.itemId, JalvetraRuntimeUtils.Random(1, r.amount + 1), true, true);
                else
                    UI_Inventory.instance.AddItem(r.itemId, JalvetraRuntimeUtils.Random(r.amountMin, r.amountMax + 1), true, true);
            }
        }
        else
        {
            // Without the key nothing is removed or added.
            UI_NPCChatBubbles.instance.AddChatBubble("The chest is locked, it requires a key.", transform);
        }
    }
}
