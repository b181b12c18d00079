/*
 * Plays house buying, furniture building, achievements and the reference screens of a running
 * game, checking both the handlers' state and the text on screen. Shows matches a whole screen
 * line. ChatSays matches only the end of a line, so whatever stands before a chat message does not
 * matter. The tests borrow QuestDialogueTests' helpers for killing a rat and clicking tab buttons,
 * and each ends by checking that no exception was logged.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HousesScreensTests
{
    static bool Shows(string line) => UiHost.ScreenLines().Contains(line);

    static bool ChatSays(string text) => UiHost.ScreenLines().Any(l => l.EndsWith(text));

    [Fact]
    public void HouseIsBoughtAtItsSignListedAndReachedByHomecoming()
    {
        GameRun.IntoTheWorld("House Test");
        // Removes every unit of item 131, so the first purchase fails for want of the currency.
        UI_Inventory.instance.RemoveItem(131, UI_Inventory.instance.CountItem(131));
        var sign = new GameObject("Sign").AddComponent<Interactable_HouseSaleSign>();
        // House 5 is the Mill cottage, which is listed and travelled to later in the test.
        sign.houseId = 5;
        sign.transform.position = Player.instance.transform.position + new Vector3(1, 0, 0);
        GameRun.Frames(2);

        sign.Interact();
        GameRun.Frames(2);
        Assert.True(Shows("Are you sure you want to purchase this house for 500 gold?"));
        Assert.True(UiHost.ClickLabel("Yes"));
        GameRun.Frames(2);
        Assert.True(ChatSays("You don't have enough gold to purchase this house."));
        // A refused purchase leaves no house unlocked.
        Assert.Empty(PlayerHouseHandler.instance.unlockedHouses);

        UI_Inventory.instance.AddItem(131, 600);
        sign.Interact();
        GameRun.Frames(2);
        Assert.True(UiHost.ClickLabel("Yes"));
        GameRun.Frames(2);
        Assert.Equal(new[] { 5 }, PlayerHouseHandler.instance.unlockedHouses);
        // The 600 added, less the 500 price, leaves 100.
        Assert.Equal(100, UI_Inventory.instance.CountItem(131));
        // The sign of a sold house is hidden.
        Assert.False(sign.gameObject.activeSelf);
        var tab = UiHost.ScreenLines(); // the houses tab opens on the purchase
        int owned = tab.IndexOf("Owned houses"), nearby = tab.IndexOf("Nearby houses");
        // IndexOf gives -1 for a missing line. Mill cottage must come after Owned houses and
        // before Nearby houses, which also proves that Nearby houses is present, and Hillside hut
        // must come after it.
        Assert.True(owned >= 0 && tab.IndexOf("[Mill cottage]") > owned && tab.IndexOf("[Mill cottage]") < nearby && tab.IndexOf("[Hillside hut]") > nearby);
        Assert.True(UiHost.ClickLabel("Mill cottage"));
        GameRun.Frames(2);
        Assert.True(Shows("A small cottage next to the old mill."));

        Assets.Scripts.Handlers.HomecomingAbilityHandler.instance.Activate();
        GameRun.Frames(2);
        Assert.True(UiHost.ClickLabel("Mill cottage"));
        GameRun.Frames(2);
        Assert.True(UiHost.ClickLabel("Yes"));
        // Homecoming ends with the player within 3 units of the cottage's spot, the same position
        // the furniture test gives the house.
        GameRun.Until(() => Vector3.Distance(Player.instance.transform.position, new Vector3(1056, 33.3f, 380)) < 3, 10);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void FurnitureComesBackWithItsHouseAndIsBuiltOnlyInAFreeCellOfAnOwnedHouse()
    {
        GameRun.IntoTheWorld("Furniture Test");
        // Copied before building so that the new chair can be singled out later with Except.
        var saved = PlayerHouseHandler.instance.furniture.ToList(); // a new save's cottage is furnished
        Assert.Equal(5, saved.Count);
        // The cottage's floor, as its map tile holds it: a 6 x 6 grid under a PlayerHouse.
        var house = new GameObject("Mill cottage", typeof(PlayerHouse));
        house.GetComponent<PlayerHouse>().uniqueId = 5;
        house.transform.position = new Vector3(1056, 33.3f, 380);
        var floor = new GameObject("Floor");
        floor.transform.SetParent(house.transform, false);
        // A default BoxCollider is one unit wide, so this scale gives a 6 x 6 floor from x 1053 to
        // 1059 and z 377 to 383, in cells one unit across.
        floor.transform.localScale = new Vector3(6, 1, 6);
        floor.AddComponent<BoxCollider>();
        floor.AddComponent<Assets.Scripts.Construction.ConstructionTerrain>();
        GameRun.Frames(2);
        // Two frames after the house appears, every saved piece exists as an object named by its
        // uniqueId.
        Assert.All(saved, f => Assert.NotNull(GameObject.Find(f.uniqueId)));

        var builder = Assets.Scripts.Handlers.ConstructablesHandler.instance;
        UI_Inventory.instance.AddItem(1756, 2); // plain chairs
        // Left-clicking the chair's slot selects it and enters building mode.
        UI_Inventory.instance.LeftClickSlot(new object[] { UI_Inventory.instance.FindSlotByItemId(1756).slotId });
        Assert.True(builder.buildingModeEnabled());
        builder.BuildSelectedPrefab(new Vector3(1054.2f, 33.3f, 378.3f));
        // House 5 is not owned yet, so building is refused and the furniture count stays at 5.
        Assert.True(ChatSays("You cannot build here. This is not your house."));
        Assert.Equal(5, PlayerHouseHandler.instance.furniture.Count);

        PlayerHouseHandler.instance.unlockedHouses.Add(5);
        UI_Inventory.instance.LeftClickSlot(new object[] { UI_Inventory.instance.FindSlotByItemId(1756).slotId });
        builder.BuildSelectedPrefab(new Vector3(1057.2f, 33.3f, 378.6f)); // the side table's cell
        // That cell is taken, so nothing is added and building mode stays on.
        Assert.Equal(5, PlayerHouseHandler.instance.furniture.Count);
        Assert.True(builder.buildingModeEnabled());
        builder.BuildSelectedPrefab(new Vector3(1054.2f, 33.3f, 378.3f));
        var chair = PlayerHouseHandler.instance.furniture.Except(saved).Single();
        // The click at x 1054.2, z 378.3 falls in the cell from 1054 to 1055 by 378 to 379, so the
        // chair is placed at that cell's centre, 1054.5 by 378.5.
        Assert.Equal((5, 1756, 1054.5f, 378.5f), (chair.houseId, chair.itemId, chair.pos.x, chair.pos.z)); // the cell's centre
        Assert.Equal(1, UI_Inventory.instance.CountItem(1756));
        // Placing the chair takes one of the two from the bag and ends building mode.
        Assert.False(builder.buildingModeEnabled());
        Assert.NotNull(GameObject.Find(chair.uniqueId));

        // Picking the chair up takes it back into the bag and leaves the house standing.
        builder.InteractConstructable(GameObject.Find(chair.uniqueId).GetComponent<Assets.Scripts.Construction.ConstructableBase>(), Assets.Scripts.Handlers.ConstructablesHandler.InteractionAction.PICK_UP);
        GameRun.Frames(1);
        Assert.Null(GameObject.Find(chair.uniqueId));
        // The overloaded != treats a destroyed object as null, so this checks that the house
        // survived the pick-up.
        Assert.True(house != null);
        Assert.Equal(2, UI_Inventory.instance.CountItem(1756));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void AchievementUnlocksShowsInItsTabAndItsRewardsAreClaimed()
    {
        GameRun.IntoTheWorld("Achievement Test");
        QuestDialogueTests.KillRat();
        // The kill completes only one requirement; the achievement itself unlocks when
        // achievements are checked.
        Assert.True(ChatSays("You have completed a requirement for achievement 'First blood' (Defeat a creature)."));
        Assert.False(AchievementHandler.instance.HasAchievement("first_blood"));
        AchievementHandler.instance.CheckAchievements(); // as a quest's end or a level up does
        GameRun.Until(() => AchievementHandler.instance.HasAchievement("first_blood"), 5);
        Assert.Equal(new[] { "first_blood" }, AchievementHandler.instance.unlockedAchievements); // the others' checks fail
        // The unlock is written into the current save as well.
        Assert.Contains("first_blood", SaveHandler.instance.currentSave.achievements);

        Assert.True(UiHost.ClickLabel("Click to claim rewards"));
        GameRun.Frames(2);
        Assert.True(Shows("First blood (1)") && Shows("Completed"));
        Assert.True(UiHost.ClickLabel("Claim"));
        GameRun.Frames(2);
        Assert.True(AchievementHandler.instance.RewardsClaimed(AchievementHandler.instance.GetAchievement("first_blood")));
        Assert.Equal(2, UI_Inventory.instance.CountItem(1008)); // the merit tokens every achievement gives
        // Once the rewards are claimed, the Claim button is gone.
        Assert.False(Shows("[Claim]"));

        // The window is toggled shut before the achievements tab is opened.
        UI_Achievements.instance.ToggleWindow();
        QuestDialogueTests.ClickAction("Button_Tab", UI_BottomRightTabs.Achievements);
        GameRun.Frames(2);
        // One of nine achievements is unlocked.
        Assert.True(Shows("1/9 unlocked"));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void ReferenceScreensShowTheirContent()
    {
        GameRun.IntoTheWorld("Screens Test");
        QuestDialogueTests.KillRat(); // a new bestiary entry

        // The value 2 is the rat's NPC type, the one KillRat spawns.
        QuestDialogueTests.ClickAction("ClickBestiary", 2); // the new entry's notification
        GameRun.Frames(2);
        Assert.True(Shows("Bestiary - Field rat") && Shows("Kill count: 1") && Shows("A fat rat that eats the grain."));

        UI_Book.instance.OpenBook(4);
        GameRun.Seconds(1);
        string title = "The Brief History of Lord Rothar Aercrest, Champion of Imberthale";
        Assert.True(Shows(title));
        Assert.True(UiHost.ClickLabel("Next page"));
        GameRun.Seconds(1);
        // Turning the page takes the title off the screen.
        Assert.False(Shows(title));
        UI_Book.instance.Close();

        string tip = "Hold mouse wheel or arrow keys to rotate the camera.";
        UI_TutorialTips.instance.ShowTip(4);
        GameRun.Frames(2);
        Assert.True(Shows(tip));
        Assert.True(UiHost.ClickLabel("Ok"));
        GameRun.Seconds(1);
        UI_TutorialTips.instance.ShowTip(4); // a tip is shown once
        GameRun.Frames(2);
        Assert.False(Shows(tip));

        Scripts.UI.UI_ItemFinder.instance.ToggleWindow();
        GameRun.Frames(2);
        Assert.True(UiHost.ClickLabel("resource"));
        GameRun.Frames(2);
        // The resource filter lists the silver coin but not the short knife.
        Assert.True(Shows("1 - Silver coin") && !Shows("1 - Short knife"));
        Scripts.UI.UI_ItemFinder.instance.ToggleWindow();

        QuestDialogueTests.ClickAction("Button_Tab", UI_BottomRightTabs.Notepad);
        GameRun.Frames(2);
        // Picks the active input field that has an ancestor named Notepad, walking up the parents
        // from the field itself. Fields elsewhere are passed over.
        UiHost.Click(Object.FindObjectsOfType<InputField>().First(f =>
        {
            for (var t = f.transform; t != null; t = t.parent) if (t.name == "Notepad") return f.gameObject.activeInHierarchy;
            return false;
        }).gameObject);
        Assert.True(UiHost.Type("Sell the rat tails"));
        Assert.True(UiHost.ClickLabel("Save"));
        GameRun.Frames(2);
        // The note is stored as typed, apart from surrounding whitespace, which Trim removes.
        Assert.Equal("Sell the rat tails", UI_Notepad.instance.notes[0].Trim());
        Assert.True(Shows("Sell the rat tails"));

        Assets._GameAssets.Scripts.UI.UI_WorldMap.instance.Toggle();
        GameRun.Frames(2);
        Assert.True(Shows("You are here"));
        // The minimap carries a player house icon whose target is the cottage object.
        Assert.Contains(UI_Minimap.instance.minimapIcons, m => m.mapIconType == UI_Minimap.MapIconType.playerHouse && m.target.name == "PlayerHouse Mill cottage");
        Assert.Empty(GameRun.Exceptions);
    }
}
