using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConsoleOnlineTests
{
    // Return opens the console; the line typed is run when Return submits it, which also closes it.
    static void Console(string line)
    {
        EngineHost.PressKey(KeyCode.Return);
        GameRun.Frames(1);
        Assert.True(UI_DevConsole.instance.active);
        Assert.True(UiHost.Type(line));
        GameRun.Frames(2);
        Assert.False(UI_DevConsole.instance.active);
    }

    static bool Chat(string text) => UI_Chatbox.instance.chatMessages.Any(m => m.text.EndsWith(text) && m.container.IsActive());

    [Fact]
    public void ConsoleRunsChatCommandsAndKeepsDevCommandsShut()
    {
        GameRun.NewGame("Console");
        Console("/setexitsave 0");
        Assert.True(Chat("The game will NOT be saved on exit"));
        Assert.Equal(1, PlayerPrefs.GetInt("DisableQuitSave"));
        // Not a dev build: debug stays off and the dev commands after it on the line do not run.
        Console("debug,additem 1");
        Assert.True(Chat("Debug: False"));
        Assert.False(UI_Inventory.instance.HasItem(1));
        // The chat box's System tab shows the system messages only.
        Assert.True(UiHost.ClickLabel("System"));
        GameRun.Frames(1);
        Assert.True(Chat("The game will NOT be saved on exit"));
        Assert.False(Chat("Debug: False"));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void ADevBuildOpensTheDevCommands()
    {
        // A dev build is one whose data folder holds Data/devbuild.txt (FileReader.DevBuild).
        string assets = Path.Combine(GameRun.Root, "Assets"), dev = Path.Combine(Path.GetTempPath(), "game-tests", "devbuild-" + Guid.NewGuid().ToString("N"));
        foreach (string f in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dev, Path.GetRelativePath(assets, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        File.WriteAllText(Path.Combine(dev, "Data", "devbuild.txt"), "");
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dev);
        try
        {
            GameRun.NewGame("Dev Build");
            Assert.True(GameHandler.devBuild);
            Console("debug,additem 1");
            Assert.True(Chat("Debug: True"));
            Assert.True(UI_Inventory.instance.HasItem(1));
            GameRun.Seconds(0.5f);
            Assert.Contains(UiHost.ScreenLines(), l => l.StartsWith("PlayerPos: ")); // the debug overlay (UI_Debug)
            // In debug the open console lists the last commands as buttons; a click runs one again.
            EngineHost.PressKey(KeyCode.Return);
            GameRun.Frames(1);
            Assert.True(UiHost.ClickLabel("additem 1"));
            GameRun.Frames(1);
            Assert.Equal(2, UI_Inventory.instance.CountItem(1));
            Assert.Empty(GameRun.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", assets);
            Directory.Delete(dev, true);
            GameHandler.devBuild = false; // the game sets it once per run, never back
            PhotonNetwork.Disconnect(); // a dev build skips the Steam check and goes online
        }
    }

    static string HudStatus() => (string)GameObject.Find("ConnectionStatus").GetComponentInChildren<LUI_EventTrigger_MouseEnter>().enterVars[0];

    static void FromAlice(byte code, params object[] data)
    {
        PhotonNetwork.DeliverEvent(code, data, 2);
        GameRun.Frames(1);
    }

    static SentEvent LastSent(int code) => PhotonNetwork.SentEvents.Last(e => e.Code == code);

    [Fact]
    public void OnlinePastTheSteamCheckOthersAppearChatAndAreInspected()
    {
        var services = GameRun.StartServices(); // its shipped online.txt says "1": online is enabled
        GameRun.IntoTheWorld("Online");
        PhotonNetwork.SentEvents.Clear();
        try
        {
            // Steam is not running: the game stays offline, and its connection icon says so.
            GameRun.Seconds(4);
            Assert.False(PhotonNetwork.IsConnected);
            Assert.Equal("Connection status: Disconnected", HudStatus());

            SteamManager.SetInitializedForTest(true);
            GameRun.Until(() => PhotonNetwork.InRoom, 5);
            GameRun.Seconds(1);
            Assert.Equal("Connection status: Connected to server 1", HudStatus());
            Assert.Contains(PhotonNetwork.SentEvents, e => e.Code == EventIds.JoinRoomInitialSetup3);

            // Alice joins (we register ourselves to her), names herself, stands beside us and speaks.
            FromAlice(EventIds.JoinRoomInitialSetup3);
            Assert.Equal(new[] { 2 }, LastSent(EventIds.RegisterPlayerToPlayer4).Options.TargetActors);
            FromAlice(EventIds.UpdateName, "Alice");
            Vector3 beside = Player.instance.transform.position + new Vector3(-2, 0, 0);
            FromAlice(EventIds.UpdateMyPositionToOthers2, beside);
            FromAlice(EventIds.SendChatMessage, "hello there");
            NetworkPlayer alice = NetworkPlayersHandler.instance.GetPlayer(2);
            Assert.Equal(beside, alice.transform.position);
            Assert.Contains("Alice:", UiHost.ScreenLines());
            Assert.Contains("hello there", UiHost.ScreenLines());

            // What we type reaches the players nearby.
            Console("hi Alice");
            SentEvent chat = LastSent(EventIds.SendChatMessage);
            Assert.Equal("hi Alice", ((object[])chat.Content)[0]);
            Assert.Contains(2, chat.Options.TargetActors);

            // Right-click Alice, Inspect: we ask her for her details and show what she sends.
            EngineHost.SetMousePosition(LUI.CBUI.instance.mainCamera.WorldToScreenPoint(alice.transform.position + Vector3.up));
            EngineHost.PressMouseButton(1);
            GameRun.Frames(1);
            Assert.True(UiHost.ClickLabel("Inspect - Alice"));
            Assert.True(Chat("Inspecting Alice..."));
            Assert.Equal(new[] { 2 }, LastSent(EventIds.RequestInspectPlayer).Options.TargetActors);
            var packet = NetworkPlayersHandler.instance.CreateInspectPacket();
            packet.name = "Alice";
            packet.combatLevel = 12;
            FromAlice(EventIds.InspectPlayer, JsonUtility.ToJson(packet));
            Assert.True(UI_InspectPlayer.instance.active);
            Assert.Contains("Combat level: 12", UiHost.ScreenLines());

            // Alice inspects us: we send her our details.
            FromAlice(EventIds.RequestInspectPlayer);
            SentEvent ours = LastSent(EventIds.InspectPlayer);
            Assert.Equal(new[] { 2 }, ours.Options.TargetActors);
            Assert.Equal(Player.instance.GetCombatLevel(), JsonUtility.FromJson<NetworkPlayersHandler.InspectPlayerPacket>((string)((object[])ours.Content)[0]).combatLevel);
            Assert.Empty(GameRun.Exceptions);
        }
        finally
        {
            SteamManager.SetInitializedForTest(false);
            PhotonNetwork.Disconnect();
            GameRun.StopServices(services);
        }
    }
}
