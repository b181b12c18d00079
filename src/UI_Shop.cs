/*
 * Shows a draggable shop window whose items are laid out as a grid of buttons inside a scroll
 * view. OnActivate rebuilds the content: AddShopItems clears the old entries, creates a button for
 * each item that passes its checks, appends the shop's buy-back items and sorts everything by
 * price; UpdateShopItemStocks then applies stock counts and dimming. The shopItems list is shared
 * by these methods and by Update, which repositions every button each frame while the window is
 * active. Shop data, stock and currency all come from ShopHandler and UI_Inventory for the
 * currently selected shop id.
 */
using LUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Shop : LUI_DragWindow
{
    public static UI_Shop instance;
    private void Awake() 
    {
        instance = this;
    }

    private void Start()
    {
        LUI_Core.instance.Setup();
    }

    LUIRect container_content;
    public List<ShopItem> shopItems = new List<ShopItem>();
    private LUI_ScrollView scrollView;
    public float shopItemIconSizeX = 100;
    public float shopItemIconSizeY = 100;

    #region Setup
    /// <summary>
    /// The guard makes repeat calls harmless, so the background and scroll view are built once. The
    /// scroll view sits 10 right and 50 down from the top-left corner, is 20 narrower than the
    /// background, and its content starts 40 narrower and 1000 tall until Update resizes it.
    /// </summary>
    public override void SetupWindow()
    {
        if (image_windowbackground == null || image_windowbackground.spawnedObject == null)
        {
            LUI_Core.instance.Setup();
            SetupDragWindow("Window", new Vector2(600, 416));

            scrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(10, -50), new Vector2(image_windowbackground.GetSize().x - 20, 360), new Vector2(image_windowbackground.GetSize().x - 40, 1000), image_windowbackground.GetParentTransform());
        }
    }

    #endregion

    public int columns = 1;
    public float totalGap = 0;
    public float gapPerIcon = 0;
    /// <summary>
    /// Only the title comes from the id passed here; the items are loaded in OnActivate from
    /// ShopHandler's selected shop id.
    /// </summary>
    public void OpenShop(int id)
    {
        var shop = ShopHandler.instance.GetShop(id);

        
        ToggleWindow();

        text_windowTitle.SetText("" + shop.name);

    }

    /// <summary>
    /// Resets the scroll to the top, rebuilds all entries and refreshes stock, then makes sure
    /// bottom-right tab 1 is showing.
    /// </summary>
    public override void OnActivate()
    {
        base.OnActivate();

        ShopHandler.Shop currentShop = ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId);
        scrollView.SetContentPosition(new Vector2(0, 0));

        AddShopItems(currentShop.items);
        UpdateShopItemStocks();
 
        if (UI_BottomRightTabs.instance.currentTab != 1)
        {
            UI_BottomRightTabs.instance.Button_Tab(new object[] { 1});
        }
    }
    public override void OnDeactivate()
    {
        base.OnDeactivate();
        Debug.Log("onDeactivate");
        // Closing the window also tells ShopHandler to close the shop.
        ShopHandler.instance.CloseShop();
    }

    void Update()
    {
        UpdateDrag();

        if (active)
        {


            columns = (int)(scrollView.GetSize().x / shopItemIconSizeX);
            totalGap = scrollView.GetSize().x - (columns * shopItemIconSizeX);
            gapPerIcon = totalGap / columns;
            int x = 0;
            int y = 0;
            // Items are placed in list order, so the price sort done in AddShopItems decides where
            // each one appears.
            foreach (var item in shopItems)
            {
                
                item.button.SetSize(shopItemIconSizeX -5 + gapPerIcon, shopItemIconSizeY-5);
                item.button.LerpPosition(new Vector2(5 + x * shopItemIconSizeX + gapPerIcon * x, -5 - y * shopItemIconSizeY), 15);
                x++;
                
                // y counts finished rows, so the content height below is 150 plus the height of
                // those rows.
                if (x >= columns)
                {
                    x = 0;
                    y++;
                }
            }
            

            scrollView.SetContentSize(new Vector2(scrollView.GetSize().x, 150 + (y * shopItemIconSizeY)));
        }
    }

    /// <summary>
    /// Destroys each button and then empties the list; the icons and texts are created under the
    /// button, so they go with it.
    /// </summary>
    public void ClearShopItems()
    {
        foreach (var item in shopItems)
        {
            item.button.Destroy();
        }
        shopItems.Clear();
    }

    /// <summary>
    /// vars[0] is the ShopItem packed into the callback arguments when the button was made.
    /// </summary>
    private void ClickItem(object[] vars)
    {
        ShopItem item = (ShopItem)vars[0];
        UI_RightClickMenu.instance.Activate(item);
    }

    /// <summary>
    /// Buy-back entries get no click handler and are flagged buyBack, so UpdateShopItemStocks skips
    /// them; the amount shown is fixed at creation.
    /// </summary>
    public void AddBuyBackItem(int id, int price, int amount, string uniqueId)
    {
        ShopHandler.Shop shop = ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId);

        ShopItem shopItem = new ShopItem();
        shopItem.buyBack = true;
        shopItem.itemId = id;
        shopItem.price = price;
        shopItem.button = LUI_Core.instance.AddButton("Shop/ShopItemBg", "", 0, Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(shopItemIconSizeX - 5, shopItemIconSizeY - 5), null, new object[] { shopItem }, this.scrollView.GetContentTransform());
        shopItem.button.image.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { shopItem.itemId, shopItem.button.image }, UI_ItemTooltips.instance.Deactivate);
        shopItem.itemIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(shopItem.itemId), Position.center, Position.center, new Vector2(0, 0), new Vector2(shopItemIconSizeX * 0.6f, shopItemIconSizeX * 0.6f), shopItem.button.GetParentTransform());
        shopItem.text_amount = LUI_Core.AddText(20, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(shopItemIconSizeX, 50), shopItem.button.GetParentTransform(), "" + amount);
        shopItem.text_price = LUI_Core.AddText(20, TextAnchor.LowerRight, Position.bottomLeft, Position.bottomLeft, new Vector2(23, 2), new Vector2(shopItemIconSizeX, 50), shopItem.button.GetParentTransform(), "" + price);
        shopItem.text_price.SetTextColor(Color.yellow);
        shopItem.image_currencyIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(shop.currencyTypeId), Position.bottomLeft, Position.bottomLeft, new Vector2(3, 3), new Vector2(20, 20), shopItem.button.GetParentTransform());
        shopItem.image_currencyIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { shop.currencyTypeId, shopItem.image_currencyIcon }, UI_ItemTooltips.instance.Deactivate);


        // btn is declared before the lambda so the callback can hide its own button after a
        // purchase.
        LUI_Button btn = null;
        btn = LUI_Core.instance.AddButton("Buy back", Position.center, Position.center, new Vector2(0, 0), new Vector2(100, 25), x => {
            // The purchase needs at least price units of the shop's currency. On success it adds
            // the item, takes the currency, dims the entry, hides the button and removes the entry
            // from the shop's buy-back list by uniqueId; otherwise nothing changes.
            if (UI_Inventory.instance.HasItem(shop.currencyTypeId, price))
            {
                UI_Inventory.instance.AddItem(id, amount, true);
                UI_Inventory.instance.RemoveItem(shop.currencyTypeId, price);
                shopItem.itemIcon.SetImageAlpha(0.25f);
                btn.SetActive(false);
                shopItem.text_amount.SetTextAlpha(0.25f);
                shopItem.text_price.SetTextAlpha(0.25f);
                shopItem.image_currencyIcon.SetImageAlpha(0.25f);

                ShopHandler.instance.RemoveBuyBackItem(shop, uniqueId);
            }
            else
            {
                Debug.Log("not enough");

            }
    }, null, shopItem.button);

        btn.image.SetImageAlpha(0.5f);
        btn.BringToFront();

        shopItems.Add(shopItem);
    }
    /// <summary>
    /// Only items whose checks pass and whose type resolves to an item are shown; the others are
    /// skipped.
    /// </summary>
    public void AddShopItems(List<ShopHandler.ShopItem> items)
    {
        ClearShopItems();



        ShopHandler.Shop shop = ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId);
        foreach (var item in items)
        {

            if (CBActions.instance.CheckCBChecks(item.xmlChecks, item))
            {


                ShopItem shopItem = new ShopItem();
                ItemHandler.Item ItemObject = ItemHandler.instance.GetItem(item.itemTypeId);
                if (ItemObject != null)
                {
                    shopItem.itemId = item.itemTypeId;
                    shopItem.price = item.GetItemPrice(shop);
                    shopItem.button = LUI_Core.instance.AddButton("Shop/ShopItemBg", "", 0, Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(shopItemIconSizeX-5, shopItemIconSizeY-5), ClickItem, new object[] { shopItem }, this.scrollView.GetContentTransform());
                    // The same ClickItem handler is attached as the button action and to left and
                    // right mouse down on its image.
                    shopItem.button.image.AddRightClickDown(ClickItem, new object[] { shopItem });
                    shopItem.button.image.AddClickDown(ClickItem, new object[] { shopItem });
                    shopItem.button.image.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { shopItem.itemId, shopItem.button.image }, UI_ItemTooltips.instance.Deactivate);

                    shopItem.itemIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(shopItem.itemId), Position.center, Position.center, new Vector2(0, 0), new Vector2(shopItemIconSizeX * 0.6f, shopItemIconSizeX * 0.6f), shopItem.button.GetParentTransform());


                    // The amount text is left empty here and filled by UpdateShopItemStocks.
                    shopItem.text_amount = LUI_Core.AddText(20, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(shopItemIconSizeX, 50), shopItem.button.GetParentTransform(), "");

                    int restockTime = 0;
                    int maxStock = 0;
                    // Scans the stock tables for this shop and item; if more than one entry
                    // matches, the last one wins.
                    foreach (var stock in ShopHandler.instance.shopStocks)
                    {
                        if (stock.shopId == shop.id)
                        {
                            foreach (var shopStock in stock.shopStockItems)
                            {
                                if (shopStock.itemId == ItemObject.typeId)
                                {
                                    maxStock = shopStock.maxAmount;
                                    restockTime = shopStock.restockTime;
                                }
                            }
                        }
                    }
                    // The restock icon only appears when a restock time is set. Its tooltip rounds
                    // the time down to whole minutes: 150 shows "2 minutes", 60 shows "1 minute",
                    // and anything under 60 shows "less than a minute".
                    if (restockTime > 0)
                    {
                        var a = LUI_Core.instance.AddImage("Shop/RestockTimer", Position.topRight, Position.topRight, new Vector2(0, 0), new Vector2(20, 20), shopItem.button.GetParentTransform());
                        Utils.AddUIMouseHover(
                            "Maximum stock: " + maxStock +
                            "\nRestock time: " + (restockTime < 60 ? "less than a minute" : (restockTime / 60) + (restockTime / 60 == 1 ? " minute" : " minutes")), a);
                    }




                    shopItem.text_price = LUI_Core.AddText(20, TextAnchor.LowerRight, Position.bottomLeft, Position.bottomLeft, new Vector2(23, 2), new Vector2(shopItemIconSizeX, 50), shopItem.button.GetParentTransform(), "" + item.GetItemPrice(shop));
                    shopItem.text_price.SetTextColor(Color.yellow);
                    shopItem.image_currencyIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(shop.currencyTypeId), Position.bottomLeft, Position.bottomLeft, new Vector2(3, 3), new Vector2(20, 20), shopItem.button.GetParentTransform());
                    shopItem.image_currencyIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { shop.currencyTypeId, shopItem.image_currencyIcon }, UI_ItemTooltips.instance.Deactivate);



                    shopItems.Add(shopItem);
                }
                else
                {
                    Debug.Log("Null item");
                }
            }
        }
        // Buy-back items are added after the regular items, and the sort below mixes both kinds by
        // price.
        foreach (var buyBackItem in shop.buyBackItems)
        {
            AddBuyBackItem(buyBackItem.id, buyBackItem.price, buyBackItem.amount, buyBackItem.uniqueId);
        }


        shopItems = shopItems.OrderBy(o => o.price).ToList();
    }
    /// <summary>
    /// Does nothing when the selected shop id is 0. A stock of -1 hides the count, 0 shows a red
    /// zero and dims the entry, and any other value shows the count and restores full opacity.
    /// </summary>
    public void UpdateShopItemStocks()
    {
        if (ShopHandler.instance.selectedShopId != 0)
        {
            var shop = ShopHandler.instance.GetShop(ShopHandler.instance.selectedShopId);
            foreach (var item in shopItems)
            {
                if (!item.buyBack)
                {
                    int stock = ShopHandler.instance.GetShopStock(shop.id, item.itemId);
                    if (stock == -1)
                    {
                        item.text_amount.SetText("");
                    }
                    else if (stock == 0)
                    {
                        item.text_amount.SetText("" + stock);
                        item.text_amount.SetTextColor(Color.red);
                        item.text_price.SetTextAlpha(0.3f);
                        item.itemIcon.SetImageAlpha(0.2f);
                        item.button.image.SetImageAlpha(0.3f);
                        item.image_currencyIcon.SetImageAlpha(0.3f);
                    }
                    else
                    {
                        item.text_amount.SetText("" + stock);
                        item.text_amount.SetTextColor(Color.white);
                        item.text_price.SetTextAlpha(1f);
                        item.itemIcon.SetImageAlpha(1);
                        item.button.image.SetImageAlpha(1);
                        item.image_currencyIcon.SetImageAlpha(1);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Holds one grid entry: the item id, its price, the button and the child widgets drawn on it,
    /// and whether it is a buy-back entry.
    /// </summary>
    [System.Serializable]
    public class ShopItem
    {
        public int itemId;
        public int category;
        public int price;
        public LUI_Button button;

        public LUI_Image itemIcon;

        public LUI_Text text_price;
        public LUI_Text text_amount;

        internal LUI_Image image_currencyIcon;
        internal bool buyBack;
    }
}
