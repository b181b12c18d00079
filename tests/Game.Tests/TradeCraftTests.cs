using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TradeCraftTests
{
    static void Buy(int itemId, string label)
    {
        UiHost.Click(UI_Shop.instance.shopItems.Single(i => i.itemId == itemId).button.image.spawnedObject);
        Assert.True(UiHost.ClickLabel(label));
        GameRun.Frames(1);
    }

    [Fact]
    public void ShopSellsAndBuys()
    {
        ItemsTests.Ready("Shop");
        var inv = UI_Inventory.instance;
        inv.AddItem(131, 100);
        inv.AddItem(33);
        ShopHandler.instance.OpenShop(1);
        GameRun.Frames(2);
        Assert.Contains("Village goods", UiHost.ScreenLines());

        // A click on the hatchet opens its menu; Buy 1 pays its price of 12 coins.
        Buy(300, "Buy 1");
        Assert.Equal((1, 88), (inv.CountItem(300), inv.CountItem(131)));

        // The ore sells from its inventory menu for 30% of its price of 6, and can be bought back.
        ItemsTests.RightClick(ItemsTests.Icon(33));
        Assert.True(UiHost.ClickLabel("Sell"));
        Assert.Equal((0, 89), (inv.CountItem(33), inv.CountItem(131)));
        Assert.True(UiHost.ClickLabel("Buy back"));
        Assert.Equal((1, 88), (inv.CountItem(33), inv.CountItem(131)));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void ArtisanScavengerAndGemTradersTrade()
    {
        ItemsTests.Ready("Traders");
        var inv = UI_Inventory.instance;

        // This map's artisan takes 5 pine logs for 30 coins.
        inv.AddItem(1, 5);
        UI_ArtisanOrders.instance.Activate();
        GameRun.Frames(2); // the window's art loads
        Assert.True(UiHost.ClickLabel("Trade"));
        Assert.Equal((0, 30), (inv.CountItem(1), inv.CountItem(131)));

        // A knife lost on death is offered by the scavenger at half its price; buying it ends its bag.
        var lost = LootHandler.instance.CreateLoot(238, 1, Player.instance.transform.position + new Vector3(30, 0, 0), 3600);
        Assets.Scripts.Handlers.ScavengerShopHandler.instance.AddItem(238, 1, lost.uniqueId);
        ShopHandler.instance.OpenShop(53);
        GameRun.Frames(1);
        Buy(238, "Buy 1");
        Assert.Equal((1, 20), (inv.CountItem(238), inv.CountItem(131)));
        GameRun.Seconds(2);
        Assert.Null(LootHandler.instance.GetLoot(lost.uniqueId));

        // The wandering merchant trades 3 gems for a charm.
        inv.AddItem(173, 4);
        GemShop.instance.Activate(Object.FindObjectOfType<NPC>());
        GameRun.Frames(2);
        Assert.True(UiHost.ClickLabel("Trade"));
        Assert.Equal((1, 1), (inv.CountItem(174), inv.CountItem(173)));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void AnvilCraftsAndTheHammerSalvages()
    {
        ItemsTests.Ready("Craft");
        var inv = UI_Inventory.instance;
        inv.AddItem(33, 5);

        // The anvil by the player opens the crafting window with the red bar (2 red ore) chosen.
        var anvil = new GameObject("Anvil").AddComponent<Interactable_Workbench>();
        anvil.workbenchId = CraftingHandler.Anvil;
        anvil.transform.position = Player.instance.transform.position;
        GameRun.Frames(1);
        Player.instance.interact.StartInteractCommand(anvil);
        GameRun.Until(() => UI_Crafting.instance.active, 3);
        GameRun.Frames(2);
        Assert.Contains("Anvil", UiHost.ScreenLines());
        Assert.Contains("Red bar", UiHost.ScreenLines());

        float xp = Player.instance.levels.GetSkill(SkillsHandler.SkillType.blacksmithy).xp;
        Assert.True(UiHost.ClickLabel("Craft 1"));
        Assert.Equal((3, 1), (inv.CountItem(33), inv.CountItem(161)));
        Assert.True(Player.instance.levels.GetSkill(SkillsHandler.SkillType.blacksmithy).xp > xp);

        // Craft all goes on once a second until the ore runs out.
        GameRun.Seconds(1.1f);
        Assert.True(UiHost.ClickLabel("Craft all"));
        GameRun.Seconds(2.5f);
        Assert.Equal((1, 2), (inv.CountItem(33), inv.CountItem(161)));
        Assert.Contains("You don't have the materials to craft this item!", UiHost.ScreenLines());

        // The salvaging hammer used on the knife breaks it into 5 to 10 scraps.
        inv.AddItem(2108);
        inv.AddItem(238);
        UiHost.Click(ItemsTests.Icon(2108));
        UiHost.Click(ItemsTests.Icon(238));
        Assert.Equal(0, inv.CountItem(238));
        Assert.InRange(inv.CountItem(1185) + inv.CountItem(1194) + inv.CountItem(1195), 5, 10);
        Assert.Empty(GameRun.Exceptions);
    }

    static Interactable_Resource Resource(int typeId)
    {
        var r = new GameObject("Resource " + typeId).AddComponent<Interactable_Resource>();
        r.typeId = typeId;
        r.transform.position = Player.instance.transform.position + new Vector3(0.5f, 0, 0);
        GameRun.Until(() => r.model_normal != null, 4); // its model loads after a short delay
        return r;
    }

    [Fact]
    public void ChoppingATreeGivesLogsUntilItIsFelled()
    {
        ItemsTests.Ready("Harvest");
        var inv = UI_Inventory.instance;
        inv.AddItem(300);
        var tree = Resource(1);
        float xp = Player.instance.levels.GetSkill(SkillsHandler.SkillType.woodcutting).xp;

        // The hatchet is taken in hand, and the chopping goes on until the tree is down.
        Player.instance.interact.StartInteractCommand(tree);
        GameRun.Until(() => Player.instance.interact.interactTimer > 0, 5);
        Assert.Equal(300, Player.instance.equipment.GetEquippedItemId(ItemHandler.ItemType.weapon));
        GameRun.Until(() => tree.health == 0, 120);
        Assert.Equal(tree.maxHealth, inv.CountItem(1));
        Assert.True(Player.instance.levels.GetSkill(SkillsHandler.SkillType.woodcutting).xp > xp);
        Assert.True(tree.model_exhausted.activeSelf);
        GameRun.Seconds(3);
        Assert.True(Player.instance.commands.IsIdle());

        // It grows back after its respawn time of 20 s.
        GameRun.Seconds(20);
        Assert.Equal(tree.maxHealth, tree.health);
        Assert.True(tree.model_normal.activeSelf);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void MiningNeedsAPickaxeAndTheSackTakesOrbs()
    {
        ItemsTests.Ready("Mining");
        var inv = UI_Inventory.instance;
        var rock = Resource(2);
        Assert.False(rock.CanInteract());
        GameRun.Frames(1);
        Assert.Contains("You don't have a tool required to gather this resource (Pickaxe)", UiHost.ScreenLines());
        inv.AddItem(301);
        Assert.True(rock.CanInteract());
        Assert.Equal(301, Player.instance.equipment.GetEquippedItemId(ItemHandler.ItemType.weapon));

        // The AFK mine's sack takes every energy orb as ore.
        var sack = new GameObject("Sack").AddComponent<Interactable>();
        sack.transform.position = rock.transform.position;
        new GameObject("AfkMine").AddComponent<MiningAfkMinigameHandler>().miningSack = sack;
        inv.AddItem(764, 7);
        GameRun.Frames(1);
        Player.instance.interact.StartInteractCommand(sack);
        GameRun.Until(() => inv.CountItem(764) == 0, 5);
        Assert.Equal(7, Variables.instance.GetVarIntValue("MiningAFKMinigameOreCount"));
        GameRun.Frames(1);
        Assert.Contains(UiHost.ScreenLines(), l => l.EndsWith("Ore in sack: 7"));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void ShopStockRunsOutAndRefills()
    {
        ItemsTests.Ready("Shop Stock");
        var inv = UI_Inventory.instance;
        inv.AddItem(131, 30);
        ShopHandler.instance.OpenShop(1);
        GameRun.Frames(2);

        // Three tunics in stock at 5 each: asking for 5 buys 3.
        Buy(506, "Buy 5");
        Assert.Equal((3, 15), (inv.CountItem(506), inv.CountItem(131)));
        Assert.Contains("The store has run out of stock.", UiHost.ScreenLines());
        Assert.Equal(0, ShopHandler.instance.GetShopStock(1, 506));

        // The knife costs 20 of the 15 coins left.
        Buy(238, "Buy 1");
        Assert.Equal(0, inv.CountItem(238));
        Assert.Contains("You don't have enough Silver coin to buy that.", UiHost.ScreenLines());

        // One tunic comes back a minute later.
        GameRun.Seconds(61);
        Assert.Equal(1, ShopHandler.instance.GetShopStock(1, 506));
        Assert.Equal("1", UI_Shop.instance.shopItems.Single(i => i.itemId == 506).text_amount.text.text);
    }
}
