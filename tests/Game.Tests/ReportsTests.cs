using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Reports to the game's web services (stubs/GameServices): the bug report from the options
/// window with its save, screenshot and error log uploads, the developers' answer, analytics, the event log.</summary>
public class ReportsTests : IDisposable
{
    readonly GameServicesServer server;
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh folder and an empty
    /// "received" record.
    /// </summary>
    readonly string www = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public ReportsTests()
    {
        // File.WriteAllText does not create folders, so the folder the bug report test writes its
        // developer answer into must exist beforehand.
        Directory.CreateDirectory(Path.Combine(www, "CB", "BugReportResponses"));
        server = GameRun.StartServices(www);
    }

    /// <summary>
    /// Runs after each test and sets the services URL back to the unreachable address, so later
    /// tests cannot reach this server.
    /// </summary>
    public void Dispose() => GameRun.StopServices(server);

    static bool ChatSays(string text) => UI_Chatbox.instance.chatMessages.Any(m => m.text.Contains(text));

    // A form field of each request the server got on the given path, oldest first.
    string[] Sent(string path, string field) => Directory.GetDirectories(Path.Combine(www, "received"), "*" + path + "*")
        .OrderBy(d => d).Select(d => Path.Combine(d, "form", field)).Where(File.Exists).Select(File.ReadAllText).ToArray();

    [Fact]
    public void BugReportFromOptionsUploadsSaveScreenshotAndErrorLog()
    {
        GameRun.IntoTheWorld("Reports Test");
        EngineHost.PressKey(KeyCode.Escape);
        GameRun.Frames(2);
        Assert.True(UiHost.ClickLabel("Report a bug"));
        GameRun.Frames(1);
        UiHost.Click(UnityEngine.Object.FindObjectsOfType<InputField>()[1].gameObject); // the name field
        Assert.True(UiHost.Type("Abcdefghijklmnopqrstuvwxyz0123456789"));
        Assert.True(UiHost.ClickLabel("Please describe"));
        Assert.True(UiHost.Type("The bridge fell"));
        GameRun.Frames(1); // the Return stays in the message field
        Assert.True(UiHost.ClickLabel("Send screenshot"));
        Debug.Log("Not an error");
        // One plain log and twelve errors: with ten kept and the newest first, errors #12 down to
        // #3 are sent and #1 and #2 are dropped.
        for (int i = 1; i <= 12; i++) Debug.LogError("Broken bridge #" + i + "#");
        Assert.True(UiHost.ClickLabel("Send"));
        GameRun.Until(() => ChatSays("Report sent") && ChatSays("Save file successfully sent!") && ChatSays("Screenshot uploaded successfully!"), 10);

        string report = Sent("SendBugReport", "report").Single();
        // The report's GUID ties the uploads together: it is the save's title and saveName, the
        // screenshot's guid and the key in the response file's name.
        string guid = Regex.Match(report, "GUID: (\\S+)").Groups[1].Value;
        Assert.Contains("Message: The bridge fell", report);
        // Of the 36 typed characters, the first 30 are kept, ending in "0123"; the newline shows
        // that nothing follows them.
        Assert.Contains("Name: Abcdefghijklmnopqrstuvwxyz0123\n", report); // cut to 30 characters
        Assert.Equal(guid, Sent("SendSave", "title").Single());
        Assert.Contains("\"saveName\":\"" + guid + "\"", Sent("SendSave", "inputString").Single());
        Assert.Equal(guid, Sent("SendScreenshot", "guid").Single());
        string logs = Sent("SendLogs", "inputString").Single();
        Assert.True(logs.IndexOf("#12#") < logs.IndexOf("#11#")); // the newest error first, ten kept
        Assert.DoesNotContain("#2#", logs);
        Assert.DoesNotContain("Not an error", logs);

        // The developers answer under the report's guid; the next poll (every 60 s) shows it.
        File.WriteAllText(Path.Combine(www, "CB", "BugReportResponses", "check_response.php@" + guid), "Fixed in the next patch");
        // Waits 65 s so that one 60 s poll and some margin fit before the window is expected.
        GameRun.Until(() => UiHost.ScreenLines().Contains("Developer Response"), 65);
        Assert.True(ChatSays("Fixed in the next patch"));

        // With the server gone the player is told; the form keeps the name of the last report.
        server.Stop();
        // Closes the response window before the options menu is opened again.
        Assert.True(UiHost.ClickLabel("OK"));
        EngineHost.PressKey(KeyCode.Escape);
        GameRun.Frames(2);
        Assert.True(UiHost.ClickLabel("Report a bug"));
        GameRun.Frames(1);
        // The name field is filled with the 30-character name cut from the first report.
        Assert.Contains("[Abcdefghijklmnopqrstuvwxyz0123]", UiHost.ScreenLines());
        Assert.True(UiHost.ClickLabel("Send"));
        GameRun.Until(() => ChatSays("Failed to send report") && ChatSays("Failed to send save file"), 10);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void AnalyticsReportGoldQuestUpdatesAndXpRates()
    {
        GameRun.IntoTheWorld("Analytics Test");
        QuestHandler.Quest quest = QuestHandler.instance.quests[0];
        QuestHandler.instance.UpdateQuest(quest.questId, 1);
        Player.instance.levels.AddXp(SkillsHandler.SkillType.woodcutting, 100);
        // Gives the game ten seconds of game time to post its analytics events.
        GameRun.Seconds(10);
        string[] data = Sent("SendAnalytics", "data");
        // The expected total counts item 131 in both the inventory and the bank.
        int gold = UI_Inventory.instance.CountItem(131) + UI_Bank.instance.CountItem(131);
        Assert.Contains(data, d => d.StartsWith("totalgold-" + gold + "-"));
        Assert.Contains(data, d => d.StartsWith("questupdate-" + quest.questId + "-" + quest.currentPhase + "-"));
        Assert.Contains(data, d => d.StartsWith("xph-woodcutting-"));
        // Every analytics request must carry the player id that PlayerPrefs holds under "CBUID".
        Assert.All(Sent("SendAnalytics", "playerId"), id => Assert.Equal(PlayerPrefs.GetString("CBUID"), id));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void EventLogKeepsTheDeathInTheSave()
    {
        GameRun.IntoTheWorld("Event Log Test");
        Player player = Player.instance;
        NPC wolf = NPCHandler.instance.SpawnNpc(4, player.transform.position + new Vector3(3, 0, 0));
        // An accuracy of 1000 and 500 damage are used to land a killing hit; the wait below
        // confirms the death window opened.
        player.TakeDamage(new DamageHandler.Damage { damage = 500, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.physical, attackerUnit = wolf });
        GameRun.Until(() => UI_DeathInfo.instance.active, 10);
        UI_DeathInfo.instance.Deactivate();
        // The expected text starts at the "]" before the Death tag, so whatever precedes it in the
        // entry is not checked.
        Assert.Contains("][Death] (850.0, 55.0, 1450.0)", JalvetraEventLogger.Instance.GetAllEvents());

        // Out to the main menu (which saves) and back into the save: its event log goes into the new logger.
        EngineHost.PressKey(KeyCode.Escape);
        GameRun.Frames(2);
        Assert.True(UiHost.ClickLabel("Exit"));
        GameRun.Frames(1);
        Assert.True(UiHost.ClickLabel("Exit to main menu"));
        GameRun.Until(() => UiHost.ScreenLines().Contains("[Load game]"), 30);
        Assert.True(UiHost.ClickLabel("Load game"));
        GameRun.Frames(1);
        Assert.True(UiHost.ClickLabel("Event Log Test"));
        // Waits until the save has loaded as well as until the player exists, so the event log has
        // been read back before the check.
        GameRun.Until(() => Player.instance != null && SaveHandler.instance.loaded, 30);
        Assert.Contains("][Death] (850.0, 55.0, 1450.0)", JalvetraEventLogger.Instance.GetAllEvents());
        Assert.Empty(GameRun.Exceptions);
    }
}
