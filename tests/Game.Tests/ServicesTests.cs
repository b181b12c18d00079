/*
 * Drives the game's version check, feedback form and start-up status loading against a local web
 * server whose files live in a fresh temporary folder for each test. The constructor seeds that
 * folder before starting the server, and each test writes any further files it needs before it
 * starts a game. Dispose stops the server, so every test sees only its own files.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using Xunit;

/// <summary>The game's web services, answered by the local stand-in (stubs/GameServices).</summary>
public class ServicesTests : IDisposable
{
    readonly GameServicesServer server;
    /// <summary>
    /// A new GUID per instance keeps test runs from sharing served files or received reports.
    /// </summary>
    readonly string www = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public ServicesTests()
    {
        Directory.CreateDirectory(Path.Combine(www, "CB"));
        // An old version string here is what makes the update check announce an update.
        File.WriteAllText(Path.Combine(www, "CB", "ver.txt"), "0.0-old");
        server = GameRun.StartServices(www);
    }

    public void Dispose() => GameRun.StopServices(server);

    static bool ChatSays(string text) => UI_Chatbox.instance.chatMessages.Any(m => m.text.Contains(text));

    [Fact]
    public void VersionCheckReadsTheServerAndFeedbackReachesIt()
    {
        GameRun.NewGame("Services Test");
        NetworkHandler.instance.UpdateCheck();
        GameRun.Until(() => ChatSays("A game update is available"), 10);

        UI_FeedbackPopup.instance.Activate("test");
        Assert.True(UiHost.ClickLabel("Write your feedback here"));
        Assert.True(UiHost.Type("The wolves are too strong"));
        Assert.True(UiHost.ClickLabel("Send"));
        GameRun.Until(() => ChatSays("Report sent"), 10);
        // Each received request gets its own folder under received, and Single fails if the report
        // arrived zero times or more than once.
        string sent = Directory.GetDirectories(Path.Combine(www, "received"), "*SendBugReport*").Single();
        Assert.Contains("The wolves are too strong", File.ReadAllText(Path.Combine(sent, "form", "report")));
    }

    [Fact]
    public void StatusBanListAndOnlineFlagAreLoadedAtStart()
    {
        File.WriteAllText(Path.Combine(www, "CB", "status.txt"), "Maintenance at noon");
        File.WriteAllText(Path.Combine(www, "CB", "bl.txt"), "111,222");
        File.WriteAllText(Path.Combine(www, "CB", "online.txt"), "0");
        GameRun.NewGame("Status Test");
        NetworkHandler n = NetworkHandler.instance;
        GameRun.Until(() => n.serverStatus == "Maintenance at noon" && n.bannedSteamIds.Count == 2 && !n.onlineEnabled, 10);
        Assert.Equal(new[] { "111", "222" }, n.bannedSteamIds);
    }
}
