/*
 * Manages shops through one shared instance: it loads shop definitions from XML files, keeps a
 * separate per-shop stock list, and runs buying, selling and restocking against both. ManualStart
 * loads the shops first and then schedules RestockShops once a second. OpenShop stores
 * selectedShopId, which BuyItem, SellItem and GetItemSellPrice read to find the current shop, and
 * CloseShop resets it to 0. GetShop builds shops -1, 53 and 54 fresh on each call and otherwise
 * searches the loaded list. An item with no stock entry counts as unlimited, because GetShopStock
 * returns -1 for it.
 */
using Assets.Scripts.Handlers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;

public class ShopHandler : MonoBehaviour
{
	/// <summary>
	/// Publishes this component as the static instance that the rest of the code uses; if another
	/// ShopHandler runs Awake later, it replaces this one.
	/// </summary>
	private void Awake()
	{
		ShopHandler.instance = this;
	}

    /// <summary>
    /// Shops are loaded before the first restock tick because loadShops creates stock entries
    /// through SetShopStock. The repeat starts after 3 seconds and then calls RestockShops once a
    /// second, so one restock tick equals one second.
    /// </summary>
    public void ManualStart()
    {
        this.loadShops();
        base.InvokeRepeating("RestockShops", 3f, 1f);
    }

	private void Update()
	{
	}

	/// <summary>
	/// The id is stored before the UI opens, so the buy, sell and sell-price methods here can
	/// resolve the shop through selectedShopId.
	/// </summary>
	public void OpenShop(int id)
	{
		selectedShopId = id;
		UI_Shop.instance.OpenShop(id);
		AudioHandler.instance.Play2DSound(499, null);
	}

	/// <summary>
	/// Ids -1, 53 and 54 are built as new objects on every call, so anything stored on them, such
	/// as buyBackItems, lasts only as long as that object. Any other id is a linear search of shops
	/// that returns the first match, or null.
	/// </summary>
	public Shop GetShop(int id)
	{
		if (id == -1)
		{
			// Items get only a type id, so their price and the shop's priceModifier stay 0 and
			// GetItemPrice returns 0. There is no ShopStock for id -1, so its stock is unlimited.
			Shop shop = new Shop();
			shop.currencyTypeId = DataLists.Items.Coins;
			shop.id = -1;
			shop.name = "all items";
			foreach (ItemHandler.Item item in ItemHandler.instance.items)
			{
				shop.items.Add(new ShopItem
				{
					itemTypeId = item.typeId
				});
			}
			return shop;
		}
		if (id == 53)
		{
			Shop shop2 = new Shop();
			shop2.currencyTypeId = DataLists.Items.Coins;
			shop2.id = 53;
			shop2.name = "Scavenger";
			shop2.priceModifier = 1f;
			// Shop 53 is rebuilt on every call. Its old stock entry is replaced; fixed items keep their
			// earlier amounts and timers, scavenged goods take theirs from ScavengerShopHandler.
			List<ShopStock> oldStocks = shopStocks.FindAll((ShopStock x) => x.shopId == 53);
			// Removing the old entries before adding the new one leaves a single ShopStock for
			// shop 53; GetShopStock returns the first match, so a leftover entry would hide the
			// rebuilt one.
			shopStocks.RemoveAll((ShopStock x) => x.shopId == 53);
			ShopStock shopStock = new ShopStock();
			shopStock.shopId = 53;
			shopStock.shopStockItems = new List<ShopStockItem>();
			// Scavenged goods cost half the item's base price, truncated: an item priced 25 costs
			// (int)12.5 = 12. Their stock equals the amount ScavengerShopHandler holds, and
			// restockTime 0 means RestockShops never refills them.
			foreach (ScavengerShopHandler.Item item2 in ScavengerShopHandler.instance.items)
			{
				shop2.items.Add(new ShopItem
				{
					itemTypeId = item2.itemId,
					price = (int)((float)ItemHandler.instance.GetItem(item2.itemId).price * 0.5f)
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = item2.itemId,
					currentAmount = item2.itemAmount,
					maxAmount = item2.itemAmount,
					restockTime = 0
				});
			}
			// The stock is registered before the fixed items are appended; those appends still
			// reach the registered entry because it is the same object.
			shopStocks.Add(shopStock);
			// Each fixed item pairs a priced ShopItem with a ShopStockItem. A restockTime of 180
			// or 60 means RestockShops adds one unit after that many ticks, as long as the amount
			// is below maxAmount.
			int num4 = 141;
			shop2.items.Add(new ShopItem
			{
				itemTypeId = num4,
				price = 30
			});
			shopStock.shopStockItems.Add(new ShopStockItem
			{
				itemId = num4,
				currentAmount = 1,
				maxAmount = 1,
				restockTime = 180
			});
			num4 = 961;
			shop2.items.Add(new ShopItem
			{
				itemTypeId = num4,
				price = 20
			});
			shopStock.shopStockItems.Add(new ShopStockItem
			{
				itemId = num4,
				currentAmount = 1,
				maxAmount = 1,
				restockTime = 180
			});
			num4 = 490;
			shop2.items.Add(new ShopItem
			{
				itemTypeId = num4,
				price = 20
			});
			shopStock.shopStockItems.Add(new ShopStockItem
			{
				itemId = num4,
				currentAmount = 1,
				maxAmount = 1,
				restockTime = 180
			});
			num4 = 322;
			shop2.items.Add(new ShopItem
			{
				itemTypeId = num4,
				price = 5
			});
			shopStock.shopStockItems.Add(new ShopStockItem
			{
				itemId = num4,
				currentAmount = 3,
				maxAmount = 3,
				restockTime = 60
			});
			num4 = 485;
			shop2.items.Add(new ShopItem
			{
				itemTypeId = num4,
				price = 10
			});
			shopStock.shopStockItems.Add(new ShopStockItem
			{
				itemId = num4,
				currentAmount = 1,
				maxAmount = 1,
				restockTime = 180
			});
			// Each conditional item below is offered only when its CBActions check string passes.
			// The checks run again on every GetShop call, so an item can appear or vanish between
			// calls. All of them use restockTime 0, so they are never refilled.
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=481,Quest=1-999-999", this))
			{
				num4 = 481;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 100
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=475,Quest=13-999-999", this))
			{
				num4 = 475;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 100
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=563,Quest=59-2-2", this))
			{
				num4 = 563;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 100
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=851,Quest=79-999-999,Var=FogsDruidArgument-1-1", this))
			{
				num4 = 851;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 100
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=829,Quest=76-999-999", this))
			{
				num4 = 829;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 100
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=895,Var=SGLightningWand-1-1", this))
			{
				num4 = 895;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 260
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=400,Quest=61-999-999", this))
			{
				num4 = 400;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 270
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=893,Quest=71-999-999", this))
			{
				num4 = 893;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 420
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=894,Quest=72-999-999", this))
			{
				num4 = 894;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 450
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=875,Quest=70-2-999,Var=Q16PoisonedTea-2-2|Q16HadTea-1-1", this))
			{
				num4 = 875;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 340
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			// Several ids appear in the check, but only 824 is added to the shop.
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=824|825|826|827,Quest=74-999-999", this))
			{
				num4 = 824;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 100
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=926|927,Quest=84-999-999", this))
			{
				num4 = 926;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 100
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=903,Quest=85-999-999", this))
			{
				num4 = 903;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 240
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=1000,Quest=91-999-999", this))
			{
				num4 = 1000;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 300
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=1001,Quest=92-999-999", this))
			{
				num4 = 1001;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 310
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=1002,Quest=96-999-999", this))
			{
				num4 = 1002;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 190
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=1032,Quest=97-999-999", this))
			{
				num4 = 1032;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 350
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=1003,Quest=97-7-999", this))
			{
				num4 = 1003;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 300
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=1033,Quest=101-999-999", this))
			{
				num4 = 1033;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 250
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=1147,Quest=54-4-4,Var=Q54DungeonEntranceOpen-0-0", this))
			{
				num4 = 1147;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 100
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=1180,Quest=54-999-999", this))
			{
				num4 = 1180;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 500
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=2107,Quest=117-999-999", this))
			{
				num4 = 2107;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 1200
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=179", this))
			{
				num4 = 179;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 5
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=905,Quest=111-999-999", this))
			{
				num4 = 905;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 300
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=9149,Quest=119-999-999", this))
			{
				num4 = 9149;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 500
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			// These three items need both the check and an entry in unlockedRewards. Because &&
			// short-circuits, unlockedRewards is read only when the check passes.
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=9178", this) && UI_AmbusherRewards.instance.unlockedRewards.Contains(1))
			{
				num4 = 9178;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 500
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=9204", this) && UI_AmbusherRewards.instance.unlockedRewards.Contains(6))
			{
				num4 = 9204;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 500
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=9298", this) && UI_AmbusherRewards.instance.unlockedRewards.Contains(8))
			{
				num4 = 9298;
				shop2.items.Add(new ShopItem
				{
					itemTypeId = num4,
					price = 500
				});
				shopStock.shopStockItems.Add(new ShopStockItem
				{
					itemId = num4,
					currentAmount = 1,
					maxAmount = 1,
					restockTime = 0
				});
			}
			// From quest 125 phase 5 onward, each of the five listed ids that ItemExistsGlobal
			// reports absent is added at price 500 with one unit that is never refilled.
			if (QuestHandler.instance.getQuestPhase(125) >= 5)
			{
				List<int> list = new List<int>();
				list.Add(9300);
				list.Add(9301);
				list.Add(9302);
				list.Add(9303);
				list.Add(9304);

				foreach(int itemId in list)
				{
					if (!ItemHandler.instance.ItemExistsGlobal(itemId))
					{
                        shop2.items.Add(new ShopItem
                        {
                            itemTypeId = itemId,
                            price = 500
                        });
                        shopStock.shopStockItems.Add(new ShopStockItem
                        {
                            itemId = itemId,
                            currentAmount = 1,
                            maxAmount = 1,
                            restockTime = 0
                        });
                    }
				}
			}
			// Every entry starts with a full timer. Entries whose id appears in the scavenger list
			// keep that timer and the amount set above; the others copy currentAmount and
			// restockTimer from any old entry with the same id, and the last match wins. Example:
			// item 141 was bought earlier, so its old entry holds 0 with 42 ticks left; the
			// rebuilt entry becomes 0 and 42 instead of 1 and 180.
			foreach (ShopStockItem newItem in shopStock.shopStockItems)
			{
				newItem.restockTimer = newItem.restockTime;
				if (ScavengerShopHandler.instance.items.Exists((ScavengerShopHandler.Item s) => s.itemId == newItem.itemId))
				{
					continue;
				}
				foreach (ShopStock oldStock in oldStocks)
				{
					foreach (ShopStockItem oldItem in oldStock.shopStockItems)
					{
						if (oldItem.itemId == newItem.itemId)
						{
							newItem.currentAmount = oldItem.currentAmount;
							newItem.restockTimer = oldItem.restockTimer;
						}
					}
				}
			}
			return shop2;
		}
		// Every constructable item is priced 1 with modifier 1, and there is no stock entry, so
		// the supply is unlimited.
		if (id == 54)
		{
			Shop shop3 = new Shop();
			shop3.currencyTypeId = DataLists.Items.Coins;
			shop3.id = 54;
			shop3.name = "Test furniture";
			shop3.priceModifier = 1f;
			foreach (ItemHandler.Item item3 in ItemHandler.instance.items)
			{
				if (item3.itemCategory.Contains(ItemHandler.ItemCategory.constructable))
				{
					shop3.items.Add(new ShopItem
					{
						itemTypeId = item3.typeId,
						price = 1
					});
				}
			}
			return shop3;
		}
		// Loaded shops are returned as the stored objects themselves, so changes made to them,
		// such as buyback entries, persist between calls.
		foreach (Shop shop5 in this.shops)
		{
			if (shop5.id == id)
			{
				return shop5;
			}
		}
		return null;
	}

	private void AddScavShopItem(int itemId)
	{
	}

	/// <summary>
	/// Setting selectedShopId to 0 stops RestockShops from refreshing the shop UI. Close is called
	/// only when the UI reports it is active.
	/// </summary>
	public void CloseShop()
	{
		selectedShopId = 0;
		AudioHandler.instance.Play2DSound(500, null);
		if (UI_Shop.instance.active)
		{
			UI_Shop.instance.Close(null);
		}
	}

	/// <summary>
	/// Raised after a completed purchase with the shop id, the item id and the amount actually
	/// bought, which may have been clamped to the stock.
	/// </summary>
	public event ShopHandler.Deleg OnShopBuyItem;

    /// <summary>
    /// A stock of 0 rejects the purchase, -1 means untracked with no clamp, and any other value
    /// caps the amount; for example, asking for 5 with 3 in stock shows a warning and buys 3.
    /// Currency is removed only after both the inventory-space check and the funds check pass.
    /// </summary>
    public void BuyItem(int itemId, int amount)
    {
        int ShopStockAmount = GetShopStock(selectedShopId, itemId);

        if (ShopStockAmount != 0)
        {
            if (ShopStockAmount != -1 && amount > ShopStockAmount)
            {
                amount = ShopStockAmount;
                UI_Notifications.instance.ShowNotification("The store has run out of stock.");
            }

            int ShopID = selectedShopId;

            // For shop 53 this call rebuilds the stock list, so the amount removed below comes off
            // rebuilt entries that keep their earlier amounts.
            Shop shop = GetShop(ShopID);

            if (shop != null)
            {
                var shopItem = shop.GetItem(itemId);

                if (shopItem != null)
                {
                    // The modifier is applied per unit before multiplying, so truncation also
                    // happens per unit: 3 units at price 15 with modifier 1.25 cost 3 * 18 = 54.
                    int cost = amount * shopItem.GetItemPrice(shop);

                    if (UI_Inventory.instance.CanAddItem(itemId, amount))
                    {
                        if (UI_Inventory.instance.HasItem(shop.currencyTypeId, cost))
                        {
                            UI_Inventory.instance.RemoveItem(shop.currencyTypeId, cost);
                            UI_Inventory.instance.AddItem(itemId, amount);
                            AudioHandler.instance.Play2DSound(83, null);
                            Events.instance.TriggerBuyItem(itemId);
                            // For an item with no stock entry, RemoveShopStock finds nothing and
                            // changes nothing, which matches the unlimited case above.
                            RemoveShopStock(selectedShopId, itemId, amount);

                            if (OnShopBuyItem != null)
                            {
                                OnShopBuyItem.Invoke(ShopID, itemId, amount);
                            }

                            UI_Shop.instance.UpdateShopItemStocks();
                        }
                        else
                        {
                            UI_Notifications.instance.ShowNotification("You don't have enough " + ItemHandler.instance.GetItem(shop.currencyTypeId).GetItemName() + " to buy that.");
                        }
                    }
                    else
                    {
                        UI_Notifications.instance.ShowNotification("You don't have enough inventory space to buy that many.");
                    }
                }
                else
                {
                    UI_Notifications.instance.ShowNotification("The store has run out of stock.");
                }
            }
            else if (UI_Shop.instance.active)
            {
                UI_Shop.instance.Close(null);
            }
        }
        else
        {
            UI_Notifications.instance.ShowNotification("The store has run out of stock.");
        }
	}

	/// <summary>
	/// The unit price comes from GetItemSellPrice, and a result of 0 ends the sale without a
	/// message. The space check uses the total, so 4 units at 12 need room for 48. If the player
	/// lacks the items, nothing happens.
	/// </summary>
	public void SellItem(int itemId, int amount)
	{
		Shop shop = GetShop(selectedShopId);
		if (shop != null)
		{
			int num = GetItemSellPrice(itemId);
			if (num > 0)
			{
				if (UI_Inventory.instance.CanAddItem(shop.currencyTypeId, num * amount))
				{
					if (UI_Inventory.instance.HasItem(itemId, amount))
					{
						UI_Chatbox.instance.AddChatMessage(string.Concat(new string[]
						{
							"Sold ",
							amount.ToString(),
							" x ",
							ItemHandler.instance.GetItem(itemId).itemName,
							" for ",
							(num * amount).ToString(),
							" gold."
						}), global::UI_Chatbox.MessageType.gameplay);
						UI_Inventory.instance.RemoveItem(itemId, amount);
						UI_Inventory.instance.AddItem(shop.currencyTypeId, num * amount);
						AudioHandler.instance.Play2DSound(83, null);
						// Sold units go back into the shop's stock, and the item is recorded for
						// buyback at the price just paid.
						AddShopStock(selectedShopId, itemId, amount);
						AddBuyBackItem(shop, itemId, amount, num);
						UI_Shop.instance.UpdateShopItemStocks();
						return;
					}
				}
				else
				{
					UI_Notifications.instance.ShowNotification("You don't have enough inventory space to do that!");
				}
			}
		}
	}

	/// <summary>
	/// Removes every buyback entry with this uniqueId; each id comes from Guid.NewGuid, so there is
	/// normally one.
	/// </summary>
	internal void RemoveBuyBackItem(Shop s, string uniqueId)
	{
		s.buyBackItems.RemoveAll((BuyBackItem x) => x.uniqueId == uniqueId);
	}

	/// <summary>
	/// A fresh GUID per sale lets RemoveBuyBackItem remove this exact entry even when other sales
	/// share the item id and amount. The price is stored as the total for the batch, not per unit.
	/// </summary>
	private void AddBuyBackItem(Shop s, int itemId, int amount, int sellPrice)
	{
		string str = Guid.NewGuid().ToString();
		s.buyBackItems.Add(new BuyBackItem
		{
			id = itemId,
			amount = amount,
			price = sellPrice * amount,
			uniqueId = str
		});
		UI_Shop.instance.AddBuyBackItem(itemId, sellPrice * amount, amount, str);
	}

	/// <summary>
	/// Takes the last ShopStock for the shop and the last entry for the item, creating either one
	/// if absent, then fills both the amount and the timer. A second call for the same item
	/// overwrites the entry instead of adding to it, so a duplicate item in the XML leaves the
	/// later values.
	/// </summary>
	public void SetShopStock(int shopId, int itemId, int maxAmount, int restockTime)
	{
		ShopStock shopStock = null;
		foreach (ShopStock shopStock2 in shopStocks)
		{
			if (shopStock2.shopId == shopId)
			{
				shopStock = shopStock2;
			}
		}
		if (shopStock == null)
		{
			shopStock = new ShopStock();
			shopStock.shopId = shopId;
			shopStocks.Add(shopStock);
		}
		ShopStockItem shopStockItem = null;
		using (List<ShopStockItem>.Enumerator enumerator2 = shopStock.shopStockItems.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				ShopStockItem shopStockItem2 = enumerator2.Current;
				if (shopStockItem2.itemId == itemId)
				{
					shopStockItem = shopStockItem2;
				}
			}
		}
		if (shopStockItem == null)
		{
			shopStockItem = new ShopStockItem();
			shopStockItem.itemId = itemId;
			shopStock.shopStockItems.Add(shopStockItem);
		}
		shopStockItem.maxAmount = maxAmount;
		shopStockItem.currentAmount = maxAmount;
		shopStockItem.restockTime = restockTime;
		shopStockItem.restockTimer = restockTime;
	}

	/// <summary>
	/// Copies saved currentAmount and restockTimer onto entries that already exist, matched by shop
	/// id and then item id. Saved entries with no match are dropped, and maxAmount and restockTime
	/// keep their XML values, so this has to run after loadShops. Entries for shop 53 exist only
	/// after GetShop(53) has run. Null input does nothing.
	/// </summary>
	public void LoadShopStocks(List<ShopStock> stocks)
	{
		if (stocks != null)
		{
			foreach (ShopStock shopStock in stocks)
			{
				foreach (ShopStock shopStock2 in shopStocks)
				{
					if (shopStock.shopId == shopStock2.shopId)
					{
						foreach (ShopStockItem shopStockItem in shopStock.shopStockItems)
						{
							foreach (ShopStockItem shopStockItem2 in shopStock2.shopStockItems)
							{
								if (shopStockItem.itemId == shopStockItem2.itemId)
								{
									shopStockItem2.currentAmount = shopStockItem.currentAmount;
									shopStockItem2.restockTimer = shopStockItem.restockTimer;
								}
							}
						}
					}
				}
			}
		}
	}

/// <summary>
/// On each tick, every entry with a positive restockTime and an amount below maxAmount counts its
/// timer down by one; at 0 the timer resets and one unit is added. Example: restockTime 60, max 3,
/// current 1 reaches 2 after 60 ticks and 3 after 60 more, then stops.
/// </summary>
public void RestockShops()
{
    foreach (ShopStock shopStock in this.shopStocks)
    {
        foreach (ShopStockItem shopStockItem in shopStock.shopStockItems)
        {
            if (shopStockItem.restockTime > 0 && shopStockItem.currentAmount < shopStockItem.maxAmount)
            {
                shopStockItem.restockTimer--;
                if (shopStockItem.restockTimer <= 0)
                {
                    shopStockItem.restockTimer = shopStockItem.restockTime;
                    shopStockItem.currentAmount++;
                }
            }
        }
    }
    // The UI refresh runs only while a shop is selected.
    if (this.selectedShopId != 0)
    {
        UI_Shop.instance.UpdateShopItemStocks();
    }
}

/// <summary>
/// Subtracts from every matching entry with no lower limit; BuyItem clamps the amount to the stock
/// first.
/// </summary>
public void RemoveShopStock(int shopId, int itemId, int amount)
{
    foreach (ShopStock shopStock in this.shopStocks)
    {
        if (shopStock.shopId == shopId)
        {
            foreach (ShopStockItem shopStockItem in shopStock.shopStockItems)
            {
                if (shopStockItem.itemId == itemId)
                {
                    shopStockItem.currentAmount -= amount;
                }
            }
        }
    }
}

/// <summary>
/// Adds to every matching entry with no maxAmount cap, so a sale can push currentAmount above max,
/// and RestockShops skips the item until purchases bring it back below. Items without an entry are
/// ignored.
/// </summary>
public void AddShopStock(int shopId, int itemId, int amount)
{
    Shop shop = this.GetShop(shopId);
    foreach (ShopStock shopStock in this.shopStocks)
    {
        if (shopStock.shopId == shopId)
        {
            foreach (ShopStockItem shopStockItem in shopStock.shopStockItems)
            {
                if (shopStockItem.itemId == itemId)
                {
                    shopStockItem.currentAmount += amount;
                }
            }
        }
    }
}

/// <summary>
/// Returns the first matching entry's currentAmount, or -1 when the shop or the item has no entry.
/// A tracked amount of -1 would look the same to BuyItem as untracked.
/// </summary>
public int GetShopStock(int shopId, int itemId)
{
    foreach (ShopStock shopStock in this.shopStocks)
    {
        if (shopStock.shopId == shopId)
        {
            foreach (ShopStockItem shopStockItem in shopStock.shopStockItems)
            {
                if (shopStockItem.itemId == itemId)
                {
                    return shopStockItem.currentAmount;
                }
            }
        }
    }
    return -1;
}

	/// <summary>
	/// Reads every Shops*.xml file in Data/XMLs/Shops and moves Shops.xml to the end. The first
	/// shop read with a given shopid wins and later ones are skipped, so another file can replace a
	/// shop that Shops.xml defines. shops is cleared here but shopStocks is not, so a reload keeps
	/// existing stock entries and refills only the items that have a maxstock attribute.
	/// </summary>
	public void loadShops()
	{
		shops.Clear();
		string[] files = Directory.GetFiles(Path.Combine(Application.dataPath, "Data/XMLs/Shops"), "Shops*.xml");
		List<string> list = new List<string>();
		List<string> list2 = new List<string>();
		string[] array = files;
		for (int i = 0; i < array.Length; i++)
		{
			string text = array[i];
			if(Path.GetFileName(text).Equals("Shops.xml", StringComparison.OrdinalIgnoreCase))
			{
				list2.Add(text);
			}
			else
			{
				list.Add(text);
			}
		}
		list.AddRange(list2);
		string[] array2 = list.ToArray();
		List<int> list3 = new List<int>();

		string[] array4 = array2;
		for (int j = 0; j < array4.Length; j++)
		{
			TextAsset textAsset = new TextAsset(File.ReadAllText(array4[j]));
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, the parser does not fetch external resources that the file refers
			// to, such as DTDs.
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(textAsset.text);
			foreach (object obj in xmlDocument["shops"].ChildNodes)
			{
				XmlNode xmlNode = (XmlNode)obj;
				Shop shop = new Shop();
				shop.id = Utils.StringToInt(xmlNode.Attributes["shopid"].Value);
				if(!list3.Contains(shop.id))
				{
					list3.Add(shop.id);
					shop.name = xmlNode.Attributes["name"].Value;
					shop.isGeneralStore = (xmlNode.Attributes["isgeneralstore"] != null);
					if (xmlNode.Attributes["nosell"] != null)
					{
						shop.noSell = true;
					}
					else
					{
						shop.noSell = false;
					}
					if (xmlNode.Attributes["currencyTypeId"] != null)
					{
						shop.currencyTypeId = Convert.ToInt32(xmlNode.Attributes["currencyTypeId"].Value);
					}
					else
					{
						shop.currencyTypeId = DataLists.Items.Coins;
					}
					if (xmlNode.Attributes["pricemodifier"] != null)
					{
						shop.priceModifier = Utils.ConvertStringToFloat(xmlNode.Attributes["pricemodifier"].Value);
					}
					else
					{
						shop.priceModifier = 1f;
					}
					foreach (object obj2 in xmlNode.ChildNodes)
					{
						XmlNode xmlNode2 = (XmlNode)obj2;
						ShopItem shopItem = new ShopItem();
						shopItem.noSell = (xmlNode2.Attributes["nosell"] != null);
						// An id may be a number or an item name. An unknown name is logged,
						// itemTypeId stays 0, and the item is still added.
						if (Utils.IsInt(xmlNode2.Attributes["id"].Value))
						{
							shopItem.itemTypeId = Utils.StringToInt(xmlNode2.Attributes["id"].Value);
						}
						else
						{
							ItemHandler.Item itemByName = ItemHandler.instance.GetItemByName(xmlNode2.Attributes["id"].Value);
							if (itemByName != null)
							{
								shopItem.itemTypeId = itemByName.typeId;
							}
							else
							{
								Debug.LogError("Item " + xmlNode2.Attributes["id"].Value + " in shop " + shop.id.ToString() + " not found !!!!!!!!!");
							}
						}
						// Only items with a maxstock attribute get a stock entry; all others are
						// unlimited.
						if (xmlNode2.Attributes["maxstock"] != null)
						{
							this.SetShopStock(shop.id, shopItem.itemTypeId, Utils.getXmlInt(xmlNode2, "maxstock"), Utils.getXmlInt(xmlNode2, "restocktime"));
						}
						ItemHandler.Item item = ItemHandler.instance.GetItem(shopItem.itemTypeId);
						if (item == null)
						{
							Debug.Log("Null shop item " + shopItem.itemTypeId.ToString());
						}
						// The XML price replaces the item's base price. priceModifier is applied
						// later, in GetItemPrice, not here.
						if (xmlNode2.Attributes["price"] != null)
						{
							shopItem.SetPrice(Convert.ToInt32(xmlNode2.Attributes["price"].Value));
						}
						else
						{
							shopItem.SetPrice(item.price);
						}
						// A buyprice of -1 means no fixed sell-back price, so GetItemSellPrice
						// derives one from the modified price.
						if (xmlNode2.Attributes["buyprice"] != null)
						{
							shopItem.buyprice = Convert.ToInt32(xmlNode2.Attributes["buyprice"].Value);
						}
						else
						{
							shopItem.buyprice = -1;
						}
						// Checks are parsed once at load; a missing attribute gives an empty list,
						// not null.
						if (xmlNode2.Attributes["checks"] != null)
						{
							shopItem.xmlChecks = CBActions.instance.CreateCBChecks(xmlNode2.Attributes["checks"].Value);
						}
						else
						{
							shopItem.xmlChecks = new List<CBActions.CBCheck>();
						}
						shop.items.Add(shopItem);
					}
					shops.Add(shop);
				}
			}
		}
	}

	/// <summary>
	/// Returns the per-unit sell price for the selected shop, where 0 means the shop won't buy.
	/// noSell shops return 0. General stores pay 30% of the base price, truncated, with a floor of
	/// 1: price 25 gives 7, and price 1 or 0 gives 1. Other shops pay only for items they list, and
	/// the first listed match wins; its buyprice is used if set, otherwise 60% of the modified
	/// price, with a floor of 1.
	/// </summary>
	public int GetItemSellPrice(int inventoryItemTypeId)
	{
		Shop shop = GetShop(selectedShopId);
		if (shop != null)
		{
			if (shop.noSell)
			{
				return 0;
			}
			if (shop.isGeneralStore)
			{
				ItemHandler.Item item = ItemHandler.instance.GetItem(inventoryItemTypeId);
				if (item.price > 1)
				{
					return (int)((float)item.price * 0.3f);
				}
				return 1;
			}
			else
			{
				using (List<ShopItem>.Enumerator enumerator = shop.items.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ShopItem shopItem = enumerator.Current;
						// Example with listed item 50 at price 100 and modifier 1: inventory id 50
						// sells for 60, id 100050 for 80 because it falls in the higher range, and
						// id 1000050 for 60 because it falls in neither range.
						if ((shopItem.itemTypeId == inventoryItemTypeId || shopItem.itemTypeId+100000 == inventoryItemTypeId || shopItem.itemTypeId + 1100000 == inventoryItemTypeId || shopItem.itemTypeId + 1000000 == inventoryItemTypeId))
						{
							if (shopItem.noSell)
							{
								return 0;
							}
							if (shopItem.buyprice != -1)
							{
								return shopItem.buyprice;
							}
							if (shopItem.GetItemPrice(shop) > 1)
							{
								if (((inventoryItemTypeId > 100000 && inventoryItemTypeId < 200000) || (inventoryItemTypeId > 1100000 && inventoryItemTypeId < 1200000)))
								{
									return (int)((float)shopItem.GetItemPrice(shop) * 0.8f);
								}

								return (int)((float)shopItem.GetItemPrice(shop) * 0.6f);
							}
							return 1;
						}
					}
				}
			}
		}
		return 0;

	}

	public static ShopHandler instance;

	/// <summary>
	/// Holds stock separately from shops, keyed by shop id and then item id; an item absent here is
	/// unlimited.
	/// </summary>
	public List<ShopStock> shopStocks = new List<ShopStock>();

	public List<Shop> shops = new List<Shop>();

	/// <summary>
	/// 0 means no shop is selected.
	/// </summary>
	public int selectedShopId;

	public class BuyBackItem
	{
		public int id;

		public int amount;

		public int price;

		internal string uniqueId;
	}

	[Serializable]
	public class ShopStock
	{
		public int shopId;

		public List<ShopStockItem> shopStockItems = new List<ShopStockItem>();
	}

	[Serializable]
	public class ShopStockItem
	{
		public int itemId;

		public int currentAmount;

		public int maxAmount;

		public int restockTime;

		public int restockTimer;
	}

	[Serializable]
	public class Shop
	{
		/// <summary>
		/// Returns the first item with exactly this type id. Unlike GetItemSellPrice it does not
		/// match the offset ids, so BuyItem finds only the listed id.
		/// </summary>
		public ShopItem GetItem(int id)
		{
			foreach (ShopItem shopItem in items)
			{
				if (shopItem.itemTypeId == id)
				{
					return shopItem;
				}
			}
			return null;
		}

		public int id;

		public string name;

		public List<ShopItem> items = new List<ShopItem>();

		public int currencyTypeId;

		public bool isGeneralStore;

		/// <summary>
		/// Scales each listed price in GetItemPrice. Loaded shops default to 1, while shop -1
		/// leaves it at 0.
		/// </summary>
		public float priceModifier;

		public bool noSell;

		internal List<ShopHandler.BuyBackItem> buyBackItems = new List<ShopHandler.BuyBackItem>();
	}

	[Serializable]
	public class ShopItem
	{
		public void SetPrice(int p)
		{
			price = p;
		}

		/// <summary>
		/// Scales the price and truncates toward zero: price 15 with modifier 1.25 gives (int)18.75
		/// = 18.
		/// </summary>
		public int GetItemPrice(ShopHandler.Shop s)
		{
			return (int)((float)price * s.priceModifier);
		}

		public int itemTypeId;

		public int price;

		/// <summary>
		/// A fixed sell-back price per unit; -1 means none is set.
		/// </summary>
		public int buyprice;

		public bool noSell;

		public List<CBActions.CBCheck> xmlChecks = new List<CBActions.CBCheck>();
	}

	public delegate void Deleg(int shopId, int itemId, int itemAmount);
}
