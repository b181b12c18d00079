/*
 * Tracks scavenger shop entries, each linked to a loot object by unique id and given an expiry
 * timer. AddItem merges by itemId or inserts new entries at the front, sets the timer to 36000 and
 * keeps at most 50 entries. Check runs every 10 seconds after a 2 second delay: it subtracts 10
 * from each timer and drops expired entries and those whose loot is gone. Once ManualStart
 * subscribes, purchases from shop _53 update matching entries.
 */
namespace Assets.Scripts.Handlers
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class ScavengerShopHandler : MonoBehaviour
    {
        public static ScavengerShopHandler instance;

        public List<Item> items = new List<Item>();

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            InvokeRepeating("Check", 2f, 10f);
        }

        private void Check()
        {
            foreach (Item item in items)
            {
                // At 10 per check, a fresh timer of 36000 lasts 3600 checks, about 10 hours.
                item.removeTimer -= 10; //10 sec
                if (LootHandler.instance.GetLoot(item.lootUniqueId) == null)
                {
                    item.removeTimer = 0;
                }
            }
            // Removal happens after the loop because the list cannot change during foreach.
            items.RemoveAll(x => x.removeTimer <= 0);
        }

        public void ManualStart()
        {
            // Start does not subscribe, so purchase syncing begins only after this is called.
            ShopHandler.instance.OnShopBuyItem += OnShopBuyItem;
        }

        private void OnShopBuyItem(int shopId, int itemId, int itemAmount)
        {
            if (shopId == DataLists.Shops._53)
            {
                foreach (Item item in items)
                {
                    if (item.itemId == itemId)
                    {
                        // The amount is replaced by the shop's remaining stock rather than reduced
                        // by itemAmount, and the linked loot's deathTimer is set to 1.
                        item.itemAmount = ShopHandler.instance.GetShopStock(DataLists.Shops._53, itemId);
                        var loot = LootHandler.instance.GetLoot(item.lootUniqueId);
                        if (loot != null)
                        {
                            loot.deathTimer = 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save returns the live list and Load adopts the given one, so the handler and the caller
        /// share the same list.
        /// </summary>
        public List<Item> Save()
        {
            return items;
        }

        public void Load(List<Item> _items)
        {
            items = _items;
        }

        public void AddItem(int itemId, int itemAmount, int lootUniqueId)
        {
            // An itemId of 0 adds nothing, but the 50-entry cap is still applied.
            if (itemId != 0)
            {
                bool exists = false;
                foreach (Item item in items)
                {
                    if (item.itemId == itemId)
                    {
                        item.itemAmount += itemAmount;
                        item.removeTimer = 36000;
                        // A merged entry takes the newest loot id.
                        item.lootUniqueId = lootUniqueId;
                        exists = true;
                    }
                }
                if (!exists)
                {
                    Item n = new Item();
                    n.itemId = itemId;
                    n.removeTimer = 36000;
                    n.itemAmount = itemAmount;
                    n.lootUniqueId = lootUniqueId;
                    // New entries go to the front, so GetRange keeps the 50 newest. For example, a
                    // 51st entry pushes the one at index 50 out; merged entries keep their
                    // position.
                    items.Insert(0, n);
                }
            }

            if (items.Count > 50)
            {
                items = items.GetRange(0, 50);
            }
        }

        private void Update()
        {
        }

        [Serializable]
        public class Item
        {
            public int itemId;
            public int itemAmount;
            public int lootUniqueId;
            public int removeTimer;
        }
    }
}
