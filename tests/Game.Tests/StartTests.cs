/*
 * Checks the first screens: the main menu's buttons, and that a new game loads the Base scene with
 * its handlers, its save name and a running play-time counter.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainMenuShowsItsButtons()
    {
        GameRun.MainMenu();
        GameRun.Until(() => new[] { "[New game]", "[Options]", "[Quit game]" }.All(UiHost.ScreenLines().Contains), 30);
        Assert.DoesNotContain("[Load game]", UiHost.ScreenLines()); // no saves yet
    }

    [Fact]
    public void NewGameReachesBaseAndCountsPlayTime()
    {
        GameRun.NewGame("Start Test");
        Assert.Equal("Base", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain(GameRun.Exceptions, e => e.Contains("GameHandler.Start"));
        Assert.NotNull(ItemHandler.instance);
        Assert.NotNull(QuestHandler.instance);
        Assert.NotNull(UI_Inventory.instance);
        Assert.Equal("Start Test", SaveHandler.instance.currentSave.saveName);
        int before = GameHandler.instance.playTime;
        GameRun.Seconds(3);
        // The range 2 to 3 allows for where the three seconds fall against the counter's ticks.
        Assert.InRange(GameHandler.instance.playTime - before, 2, 3);
    }
}
