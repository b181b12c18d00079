/*
 * Grants one random reward each time the altar is armed. An interaction while the shared integer
 * variable SilderstoneAltarActive is 1 clears that variable, shows a chat line, plays a sound,
 * adds a buff, reveals gfx and drops one item from the reward pool at lootspawnerpos. The stone
 * door sets the variable to 1 when its key is used, so each consumed key allows one reward here.
 * If the altar is not armed, an interaction only shows a hint bubble.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_SilderstoneStoneAltar : Interactable
{
    /// <summary>
    /// Reward pool, filled in Start. Repeated entries take more of the list: _917 fills 8 of the 20
    /// slots added there, _920 and _413 fill 4 each, _346 fills 2, and _918 and _919 fill 1 each.
    /// </summary>
    public List<Reward> rewards = new List<Reward>();
    public Transform lootspawnerpos;
    public GameObject gfx;
    /// <summary>
    /// One drop: the item id and stack size passed to LootHandler.CreateLoot.
    /// </summary>
    public class Reward
    {
        public int itemId;
        public int amount;
    }

    public override void Start()
    {
        base.Start();
        OnInteract += Interactable_SilderstoneStoneAltar_OnInteract;

        rewards.Add(new Reward() { itemId = DataLists.Items._917, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._917, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._917, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._917, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._917, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._917, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._917, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._917, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._920, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._920, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._920, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._920, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._918, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._919, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._346, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._346, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._413, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._413, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._413, amount = 1 });
        rewards.Add(new Reward() { itemId = DataLists.Items._413, amount = 1 });
    }

    void Interactable_SilderstoneStoneAltar_OnInteract(Interactable i)
    {
        if (Variables.instance.GetVarIntValue("SilderstoneAltarActive") == 1)
        {
            // Cleared before any reward is given, so one key yields one prayer; a second
            // interaction falls to the hint until the door sets the variable to 1 again.
            Variables.instance.SetVarInt("SilderstoneAltarActive", 0);
            UI_NPCChatBubbles.instance.AddChatBubble("Your prayers are heard, the Stone Father answers!", this.transform, true);
            AudioHandler.instance.Play2DSound(893);
            Player.instance.buffs.AddBuff(66, 1800);
            gfx.SetActive(true);
            Reward rewarded_item = Utils.PickRandomItemFromList<Reward>(rewards);
            LootHandler.instance.CreateLoot(rewarded_item.itemId, rewarded_item.amount, lootspawnerpos.position, 120);
            // The counter stops rising at 5: the fifth prayer raises it from 4 to 5, and later
            // prayers leave it at 5.
            if (Variables.instance.GetVarIntValue("AchPraygeAtStoneFatherAltar") < 5)
            {
                Variables.instance.IncreaseVarInt("AchPraygeAtStoneFatherAltar");
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing further happens, perhaps another key must be offered?", this.transform, true);
        }
    }
}
