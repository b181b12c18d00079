/*
 * Builds the artisan orders window, with one row per order from ArtisanOrdersHandler. Each row
 * shows the required item and amount, an arrow, the reward item and amount, and a Trade button
 * when the player can pay. Each Activate destroys and rebuilds the window from the handler's
 * current orders and the inventory. The Trade button passes its order to the handler's Trade
 * method.
 */
using Assets.Scripts.Handlers;
using LUI;
using UnityEngine;

public class UI_ArtisanOrders : MonoBehaviour
{
    LUIRect container;
    public static UI_ArtisanOrders instance;
    LUI_Image bg;
    LUI_ScrollView scrollView;
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Rebuilds the whole window on every call, so it shows the orders and inventory only as they
    /// stand at that moment.
    /// </summary>
    public void Activate()
    {
        LUI_Core.instance.Setup();

        if (container != null)
            container.Destroy();

        container = LUI_Core.instance.AddEmptyContainer("UI/GrindyTasks");

        int width = 350;

        bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(width, 550), container.GetParentTransform());

        LUI_Image topBar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(width, 40), bg);
        topBar.SetImageColor(Color.cyan);

        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), topBar.GetParentTransform(), "Artisan orders");

        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, bg);

        scrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(10, -50), new Vector2(width - 20, 420), new Vector2(width - 40, 1000), bg);

        LUI_Core.AddText(TextAnchor.MiddleCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 5), new Vector2(200, 70), bg, "Items or Banknotes accepted.");

        int x = 0;
        foreach (ArtisanOrdersHandler.Order order in ArtisanOrdersHandler.instance.GetOrders())
        {
            bool hasRequiredItems = UI_Inventory.instance.HasItem(order.requiredItemId, order.requiredItemAmount);

            // Falls back to the id offset by 1000000, which the comment treats as the banknote
            // form of the item. Either form in the required amount counts as payment.
            if(!hasRequiredItems)
            {
                //Register enough banknotes
                hasRequiredItems = UI_Inventory.instance.HasItem(order.requiredItemId + 1000000, order.requiredItemAmount);
            }


            // Rows are 130 apart, so order x starts at y = -130x; for example, the third order (x
            // = 2) sits at -260.
            LUI_Image arrow = LUI_Core.instance.AddImage("ArtisanOrders/Arrow", Position.topMiddle, Position.topMiddle, new Vector2(0, -10 - 130 * x), new Vector2(40, 40), scrollView.GetContentTransform());
            LUI_Image itemIconRequired = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(order.requiredItemId), Position.topLeft, Position.topLeft, new Vector2(53, -130 * x), new Vector2(64, 64), scrollView.GetContentTransform());
            itemIconRequired.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { order.requiredItemId, itemIconRequired }, UI_ItemTooltips.instance.Deactivate);

            // The required amount is drawn in red when neither form is held in that quantity.
            if (hasRequiredItems)
                LUI_Core.AddText(25, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(53, -130 * x - 40), new Vector2(64, 64), scrollView.GetContentTransform(), order.requiredItemAmount.ToString());
            else
                LUI_Core.AddText(25, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(53, -130 * x - 40), new Vector2(64, 64), scrollView.GetContentTransform(), order.requiredItemAmount.ToString()).SetTextColor(Color.red);
            

            LUI_Image itemIconReward = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(order.rewardItemId), Position.topRight, Position.topRight, new Vector2(-37, -130 * x), new Vector2(64, 64), scrollView.GetContentTransform());
            itemIconReward.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { order.rewardItemId, itemIconReward }, UI_ItemTooltips.instance.Deactivate);
            LUI_Core.AddText(25, TextAnchor.MiddleCenter, Position.topRight, Position.topRight, new Vector2(-37, -130 * x - 40), new Vector2(64, 64), scrollView.GetContentTransform(), order.rewardItemAmount.ToString());

            if (hasRequiredItems)  //Has items, there button
            {
                // The button's y works out to -56 - 130x, which places it just below the arrow;
                // for x = 0 that is -56.
                LUI_Core.instance.AddButton("Common/Button", "Trade", 12, Position.topMiddle, Position.topMiddle, new Vector2(0, -146 - 130 * x + 90), new Vector2(52, 35), ArtisanOrdersHandler.instance.Trade, new object[] { order }, scrollView.GetContentTransform());
            }

            x++;
        }

        // The content height assumes GetOrders returns the same count as in the loop, at 130 per
        // order.
        scrollView.SetContentHeight(ArtisanOrdersHandler.instance.GetOrders().Count * 130);
    }

    /// <summary>
    /// Hides the window without destroying it; the next Activate destroys and rebuilds it.
    /// </summary>
    public void Deactivate(object[] vars)
    {
        container.SetActive(false);
    }

    void Update()
    {

    }
}
