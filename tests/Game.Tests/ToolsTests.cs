using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The tools: AutoMinerProV4 macros, the dialogue word counter, the pause screen.</summary>
public class ToolsTests
{
    static bool ChatSays(string text) => UI_Chatbox.instance.chatMessages.Any(m => m.text.Contains(text));

    [Fact]
    public void RatHuntMacroKillsTheRatAndLootsItsTail()
    {
        GameRun.IntoTheWorld("Macro Test");
        GameHandler.devBuild = true; // the console's macro commands are for dev builds (Data/devbuild.txt)
        try
        {
            EngineHost.PressKey(KeyCode.Return);
            GameRun.Frames(1);
            Assert.True(UiHost.Type("am"));
            GameRun.Frames(1);
            Assert.True(UiHost.ClickLabel("Play")); // nothing queued: no macro runs, none is reported finished
            GameRun.Seconds(3);
            Assert.False(ChatSays("FINISHED"));
            EngineHost.PressKey(KeyCode.Return);
            GameRun.Frames(1);
            Assert.True(UiHost.Type("godmode,am RatHunt"));
            GameRun.Until(() => ChatSays("AutoMiner QUEUE FINISHED"), 120);
        }
        finally { GameHandler.devBuild = false; }
        Assert.True(UI_Inventory.instance.HasItem(400)); // finished only once the tail is taken
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void WordCounterCountsTheDialogueTexts()
    {
        GameRun.MainMenu();
        // Dialogue_TrollWoodsCarts.xml: its attributes hold 21 words.
        Assert.Equal(21, XMLWordCounter.CountWordsInXML());
    }

    [Fact]
    public void PauseFromOptionsStopsTimeUntilAKey()
    {
        GameRun.IntoTheWorld("Pause Test");
        EngineHost.PressKey(KeyCode.Escape);
        GameRun.Frames(2);
        Assert.True(UiHost.ClickLabel("Pause game"));
        GameRun.Frames(1);
        Assert.Contains("Game paused", UiHost.ScreenLines());
        Assert.DoesNotContain("[Report a bug]", UiHost.ScreenLines());
        float time = Time.time;
        EngineHost.PressKey(KeyCode.Space); // within the short grace time: still paused
        GameRun.Seconds(1);
        Assert.Equal(time, Time.time);
        Assert.True(UI_PauseGame.instance.paused);
        EngineHost.PressKey(KeyCode.Space);
        GameRun.Frames(2);
        Assert.False(UI_PauseGame.instance.paused);
        Assert.DoesNotContain("Game paused", UiHost.ScreenLines());
        Assert.True(Time.time > time);
        Assert.Empty(GameRun.Exceptions);
    }
}
