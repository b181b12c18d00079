/*
 * Builds and refreshes the trade window of an NPC merchant who sells items for item 173 as
 * currency. Activate throws away any previous window and lays out one row per item from GetItems,
 * which picks the stock by the NPC's map tile. Each row shows the price, the currency and the
 * item, each icon with a tooltip, and a Trade button only when HasItem reports enough currency.
 * Trade checks the currency and a free slot again, swaps them for the item, and then calls
 * Activate so the window shows the new counts.
 */
using System.Collections.Generic;
using LUI;
using UnityEngine;

public class GemShop : MonoBehaviour
{
    private LUIRect container;
    public static GemShop instance;
    private LUI_Image bg;

    void Awake()
    {
        instance = this;
    }

    public void Activate(NPC n)
    {
        LUI_Core.instance.Setup();
        // The previous window is destroyed so that reopening or refreshing does not stack copies.
        if (container != null)
        {
            container.Destroy();
        }

        container = LUI_Core.instance.AddEmptyContainer("UI/GemShop");

        int w = 350;
        bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero,
            new Vector2(w, 500), container.GetParentTransform(), true);

        var header = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft,
            new Vector2(0,0), new Vector2(w, 40), bg.GetParentTransform());
        header.SetImageColor(Color.cyan);
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45),
            header.GetParentTransform(), "Wandering merchant");
        
        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5),
            new Vector2(35, 35), Deactivate, null, bg.GetParentTransform());

        int offset = 0;
        // Rows are 130 pixels apart; for the second row (offset 1) the price text sits at y -210
        // and its button at y -276.
        foreach (var i in GetItems(n))
        {
            var v = ItemHandler.instance.GetItem(i).price;
            // This one result sets both the red price text and whether a Trade button is added.
            var hasGem = UI_Inventory.instance.HasItem(173, v);
            
            LUI_Core.instance.AddImage(122, Position.topMiddle, Position.topMiddle, 
                new Vector2(0, -90 - (130 * offset)),
                new Vector2(40, 40), bg.GetParentTransform());
            if (hasGem)
            {
                LUI_Core.AddText(25, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, 
                    new Vector2(21, -80 - (130 * offset)), new Vector2(64, 64),
                    bg.GetParentTransform(), v+"");
            }
            else
            {
                LUI_Core.AddText(25, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, 
                    new Vector2(21, -80 - (130 * offset)), new Vector2(64, 64),
                    bg.GetParentTransform(), v+"").SetTextColor(Color.red);
            }
            
            var it = LUI_Core.instance.AddImage("ItemIcons/173", Position.topLeft, Position.topLeft, 
                new Vector2(53, -80 - (130 * offset)),
                new Vector2(64, 64), bg.GetParentTransform());
            it.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { 173, it }, UI_ItemTooltips.instance.Deactivate, null );


            var item = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(i), Position.topRight, Position.topRight,
                new Vector2(-37, -80 - (130 * offset)), new Vector2(64, 64), bg.GetParentTransform());
            item.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { i, item },
                UI_ItemTooltips.instance.Deactivate, null);

            if (hasGem)
            {
                // The button passes the item id, the price and the NPC so Trade can charge the
                // price and rebuild the window for the same NPC.
                LUI_Core.instance.AddButton("Common/Button", "Trade", 12, Position.topMiddle, Position.topMiddle,
                    new Vector2(0, -146 - (130 * offset)), new Vector2(90, 35), Trade, new object[] { i, v, n },
                    bg.GetParentTransform());
            }

            offset++;
        }
    }

    List<int> GetItems(NPC n)
    {
        // Merchants on map tiles (0, 14) and (0, 13) sell three items; any other tile sells only
        // item 174.
        Vector2 v = Utils.GetMapPos(n.transform.position);

        if (v == new Vector2(0, 14) || v == new Vector2(0, 13))
        {
            List<int> ld = new List<int>();
            ld.Add(338);
            ld.Add(339);
            ld.Add(340);

            return ld;
        }

        List<int> ld2 = new List<int>();
        ld2.Add(174);
        return ld2;
    }

    /// <summary>
    /// Only hides the window; the next Activate destroys it and builds a new one.
    /// </summary>
    public void Deactivate(object[] vars)
    {
        container.SetActive(false);
    }

    void Trade(object[] vars)
    {
        int id = (int)vars[0];
        int p = (int)vars[1];
        // Checked again because the inventory may have changed since the button was created.
        if (UI_Inventory.instance.HasItem(173, p))
        {
            // Currency is removed only after a free slot is confirmed, so a full inventory costs
            // nothing.
            if (UI_Inventory.instance.CountEmptySlots() > 0)
            {
                UI_Inventory.instance.RemoveItem(173, p);
                UI_Inventory.instance.AddItem(id);
            }
            else
            {
                UI_Notifications.instance.ShowNotification("Inventory full!");
            }
        }
        
        // The window is rebuilt after every attempt, successful or not, so prices and buttons
        // match the current inventory.
        Activate((NPC)vars[2]);
    }

    void Update()
    {
        
    }
}
