using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ItemsTests
{
    /// <summary>A new game past character creation, with the inventory tab open.</summary>
    internal static void Ready(string save)
    {
        GameRun.IntoTheWorld(save);
        UI_BottomRightTabs.instance.OpenTab(1);
        GameRun.Frames(2);
    }

    internal static GameObject Icon(int itemId) => UI_Inventory.instance.FindSlotByItemId(itemId).image_itemIcon.spawnedObject;

    static void ClickWith(KeyCode key, GameObject go)
    {
        EngineHost.PressKey(key);
        GameRun.Frames(1);
        UiHost.Click(go);
        GameRun.Frames(1);
    }

    [Fact]
    public void EquipUseDropAndPickUpFromTheInventory()
    {
        Ready("Items");
        var inv = UI_Inventory.instance;
        var eq = Player.instance.equipment;
        inv.AddItem(238);
        inv.AddItem(169, 3);
        GameRun.Frames(1);

        // Hovering shows the tooltip, clicking equips the knife.
        ExecuteEvents.Execute(Icon(238), new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        GameRun.Frames(1);
        Assert.Contains("A plain knife for close fighting.", UiHost.ScreenLines());
        UiHost.Click(Icon(238));
        GameRun.Frames(2);
        Assert.Equal(238, eq.GetEquippedItemId(ItemHandler.ItemType.weapon));
        Assert.Equal(0, inv.CountItem(238));

        // A draught is drunk: one fewer, and the heal over time runs.
        UiHost.Click(Icon(169));
        GameRun.Seconds(2);
        Assert.Equal(2, inv.CountItem(169));
        Assert.True(Player.instance.buffs.HasBuff(25));

        // The equipment tab's weapon slot takes it off again.
        UI_BottomRightTabs.instance.OpenTab(2);
        GameRun.Frames(2);
        UiHost.Click(UI_BottomRightTabs_Equipment.instance.EQSlots.First(s => s.itemType == ItemHandler.ItemType.weapon).background.spawnedObject);
        GameRun.Frames(1);
        Assert.Equal(0, eq.GetEquippedItemId(ItemHandler.ItemType.weapon));
        Assert.Equal(1, inv.CountItem(238));

        // Shift-click drops it at the player's feet; interacting with the bag picks it up.
        UI_BottomRightTabs.instance.OpenTab(1);
        GameRun.Frames(2);
        ClickWith(KeyCode.LeftShift, Icon(238));
        Assert.Equal(0, inv.CountItem(238));
        var bag = LootHandler.instance.lootBags.Single(b => b.itemId == 238 && b.droppedByPlayer);
        Assert.False(ItemHandler.instance.ItemExistsGlobal(238, 2)); // the bag on the ground counts once
        Player.instance.interact.StartInteractCommand(bag);
        GameRun.Seconds(2);
        Assert.Equal(1, inv.CountItem(238));
        Assert.DoesNotContain(LootHandler.instance.lootBags, b => b.itemId == 238 && b.droppedByPlayer);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void StacksSplitAndAFullInventoryRefuses()
    {
        Ready("Items Rules");
        var inv = UI_Inventory.instance;
        var eq = Player.instance.equipment;

        // Draughts stack to 20: 25 fill a stack of 20 and one of 5.
        inv.AddItem(169, 25);
        Assert.Equal(new[] { 20, 5 }, inv.itemSlots.Where(s => s.itemId == 169).Select(s => s.itemAmount));

        // A quest item cannot be dropped.
        inv.AddItem(400);
        ClickWith(KeyCode.LeftShift, Icon(400));
        Assert.Contains("You cannot drop this item", UiHost.ScreenLines());
        Assert.Equal(1, inv.CountItem(400));

        // With every slot taken, gear cannot be unequipped and more items do not fit.
        inv.AddItem(238);
        UiHost.Click(Icon(238));
        inv.AddItem(1, inv.CountEmptySlots());
        Assert.False(inv.CanAddItem(300));
        inv.AddItem(300);
        Assert.Equal(0, inv.CountItem(300));
        eq.UnequipSlot(ItemHandler.ItemType.weapon);
        Assert.Equal(238, eq.GetEquippedItemId(ItemHandler.ItemType.weapon));
        GameRun.Frames(1);
        Assert.Contains("Inventory full!", UiHost.ScreenLines());
    }

    [Fact]
    public void TheBankTakesAndGivesBackItems()
    {
        Ready("Bank");
        var inv = UI_Inventory.instance;
        var bank = UI_Bank.instance;
        inv.AddItem(105, 5); // fish do not stack in the inventory, in the bank they do
        inv.AddItem(238);
        bank.Activate();
        GameRun.Frames(1);
        Assert.Contains("Personal storage", UiHost.ScreenLines());

        // A click deposits one, Ctrl-click the rest.
        UiHost.Click(Icon(105));
        Assert.Equal((4, 1), (inv.CountItem(105), bank.CountItem(105)));
        ClickWith(KeyCode.LeftControl, Icon(105));
        Assert.Equal((0, 5), (inv.CountItem(105), bank.CountItem(105)));

        // A click on the bank slot withdraws one, Shift-click the stack.
        GameObject banked = bank.FindSlotByItemId(105).itemIcon.spawnedObject;
        UiHost.Click(banked);
        Assert.Equal((1, 4), (inv.CountItem(105), bank.CountItem(105)));
        ClickWith(KeyCode.LeftShift, banked);
        Assert.Equal((5, 0), (inv.CountItem(105), bank.CountItem(105)));

        Assert.True(UiHost.ClickLabel("Deposit inventory"));
        Assert.Equal(0, inv.itemSlots.Count(s => s.itemId != 0));
        Assert.Equal((5, 1), (bank.CountItem(105), bank.CountItem(238)));

        // With every bank slot taken, a new item stays in the inventory.
        foreach (UI_Bank.ItemSlot s in bank.itemSlots.Where(s => s.itemId == 0))
            s.AddItem(1, 1);
        inv.AddItem(33);
        Assert.True(UiHost.ClickLabel("Deposit inventory"));
        Assert.Equal((1, 0), (inv.CountItem(33), bank.CountItem(33)));
        Assert.Empty(GameRun.Exceptions);
    }

    internal static void RightClick(GameObject go) =>
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right }, ExecuteEvents.pointerDownHandler);

    [Fact]
    public void StorageBagsHoldItems()
    {
        Ready("Bags");
        var inv = UI_Inventory.instance;
        inv.AddItem(1200); // a satchel for any 4 items
        inv.AddItem(1201); // a basket for 10 fish
        inv.AddItem(33);
        inv.AddItem(105, 3);

        // Ore used on the satchel goes in; a click on it in the opened satchel takes it out.
        UiHost.Click(Icon(33));
        UiHost.Click(Icon(1200));
        Assert.Equal(0, inv.CountItem(33));
        Assert.True(ItemHandler.instance.ItemExistsGlobal(33));
        UiHost.Click(Icon(1200));
        Assert.Contains("Satchel", UiHost.ScreenLines());
        var bag = UI_StorageBagHandler.instance.listOfStorageBagUIs.Single();
        UiHost.Click(bag.container_inventory.spawnedObject.GetComponentsInChildren<LUI.LUI_EventTrigger_MouseClick>().Single().gameObject);
        Assert.Equal(1, inv.CountItem(33));
        Assert.Equal("", Variables.instance.GetVarStringValue("storageItem-1200").Replace("0,0", "").Trim('|'));

        // The basket's menu fills it with every fish and takes them out one at a time.
        RightClick(Icon(1201));
        Assert.True(UiHost.ClickLabel("Fill all"));
        Assert.Equal(0, inv.CountItem(105));
        Assert.Contains(UiHost.ScreenLines(), l => l.Contains("You add 3 Pond fish to the bag. (3/10)"));
        RightClick(Icon(1201));
        Assert.True(UiHost.ClickLabel("Take 1"));
        Assert.Equal(1, inv.CountItem(105));
        Assert.Equal("105,2", Variables.instance.GetVarStringValue("storageItem-1201").Split('|')[0]);
        Assert.Empty(GameRun.Exceptions);
    }
}
