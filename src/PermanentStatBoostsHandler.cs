/*
 * Keeps a running total of permanent boosts for each stat and adds each boost to the player's
 * stats. Boosts come either from consuming an item whose definition lists them or from save data
 * through Load. SaveGame writes the totals back as pairs of stat name and value. Start subscribes
 * to the player's ability event, so Player.instance must exist by then.
 */
using System.Collections.Generic;
using UnityEngine;

public class PermanentStatBoostsHandler : MonoBehaviour
{
    public Dictionary<StatsHandler.StatType, float> boostedStats = new Dictionary<StatsHandler.StatType, float>();

    public static PermanentStatBoostsHandler instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Player.instance.attacks.OnUseAbility += OnUseAbility;
    }

    private void OnDestroy()
    {
        Player.instance.attacks.OnUseAbility -= OnUseAbility;
    }

    public void OnUseAbility(int abilityId)
    {
        if (abilityId == 140) // item consume ability
        {
            // The item is read from the inventory's current consumable. Items without permanent
            // boosts are neither changed nor removed here.
            int itemId = UI_Inventory.instance.currentConsumableItem.itemId;
            ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
            if (item.permanentStatBoosts.Count > 0)
            {
                foreach (ItemHandler.Item.PermanentStatBoost p in item.permanentStatBoosts)
                {
                    IncreaseStat(p.stat, p.amount);
                }

                // One unit is removed only after all of the item's boosts have been applied.
                UI_Inventory.instance.RemoveItem(itemId, 1);
            }
        }
    }

    void Update()
    {

    }

    internal List<DBObjects.PermanentStatBoost> SaveGame()
    {
        List<DBObjects.PermanentStatBoost> list = new List<DBObjects.PermanentStatBoost>();

        foreach (KeyValuePair<StatsHandler.StatType, float> entry in boostedStats)
        {
            // The stat is saved by its enum name, and Load turns it back into the enum with
            // GetStatTypeFromString.
            DBObjects.PermanentStatBoost data = new DBObjects.PermanentStatBoost
            {
                stat = entry.Key.ToString(),
                value = entry.Value
            };
            list.Add(data);
        }

        return list;
    }

    internal void Load(List<DBObjects.PermanentStatBoost> permanentStatBoosts)
    {
        // A null or empty list changes nothing. Loaded values are added to the existing totals and
        // stats rather than replacing them, so a saved value of 5 loaded twice gives a total of
        // 10.
        if (permanentStatBoosts != null && permanentStatBoosts.Count > 0)
        {
            foreach (DBObjects.PermanentStatBoost data in permanentStatBoosts)
            {
                StatsHandler.StatType stat = StatsHandler.GetStatTypeFromString(data.stat);
                Debug.Log("Adding stat " + data.stat + " " + data.value);
                Player.instance.stats.AddStat(stat, data.value);

                if (boostedStats.ContainsKey(stat))
                {
                    boostedStats[stat] += data.value;
                }
                else
                {
                    boostedStats.Add(stat, data.value);
                }
            }
        }
    }

    /// <summary>
    /// Updates the saved total and the player's live stat by the same amount, so the two stay equal
    /// for boosts applied through this method.
    /// </summary>
    public void IncreaseStat(StatsHandler.StatType s, float amount)
    {
        if (boostedStats.ContainsKey(s))
        {
            boostedStats[s] += amount;
        }
        else
        {
            boostedStats.Add(s, amount);
        }
        Player.instance.stats.AddStat(s, amount);
    }
}
