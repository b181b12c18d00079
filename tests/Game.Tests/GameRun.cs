using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Runs the game as the start program does: the scenes' roots, "MainMenu", frames, clicks. Each
/// test gets a fresh world and its own persistent folder (saves, PlayerPrefs, options).
/// </summary>
public static class GameRun
{
    public static readonly string Root = FindRoot();
    public static readonly List<string> Exceptions = new List<string>();
    public const string NoServices = "http://127.0.0.1:9";

    static GameRun()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Root, "Assets"));
        // The game's web requests stay on this machine; a test that needs the services starts them.
        Environment.SetEnvironmentVariable("GAME_SERVICES_URL", NoServices);
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == LogType.Exception) Exceptions.Add(message + "\n" + stack);
        };
    }

    // The repository root, from where this file stands (tests/Game.Tests/).
    static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string file = "") =>
        Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

    /// <summary>A fresh world with the main menu loaded.</summary>
    public static void MainMenu()
    {
        EngineHost.Reset();
        Application.quitRequested = false;
        Exceptions.Clear();
        string persistent = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", persistent);
        Start.Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Frames(2);
    }

    /// <summary>From the main menu, a new game with the given save name, into "Base" until the player exists.</summary>
    public static void NewGame(string saveName = "Test Game")
    {
        MainMenu();
        Until(() => UiHost.ScreenLines().Contains("[New game]"), 30);
        Assert.True(UiHost.ClickLabel("New game"));
        Frames(1);
        Assert.True(UiHost.ClickLabel("New Game 1")); // the name field has the keyboard once clicked
        Assert.True(UiHost.Type(saveName));
        Assert.True(UiHost.ClickLabel("Create game"));
        Until(() => Player.instance != null && GameHandler.instance != null, 30);
        Frames(2);
    }

    /// <summary>Done and Yes on the character creation panel; runs until the cinematic after it ends.</summary>
    public static void FinishCreation()
    {
        Until(() => UiHost.ScreenLines().Contains("[Done]"), 30);
        Assert.True(UiHost.ClickLabel("Done"));
        Frames(1);
        Assert.True(UiHost.ClickLabel("Yes"));
        Until(() => !UI_CharacterCreation.instance.active && !CinematicMaster3000.instance.CinematicActive(), 60);
    }

    /// <summary>A new game through character creation, the player standing in the village.</summary>
    public static Player IntoTheWorld(string saveName)
    {
        NewGame(saveName);
        FinishCreation();
        return Player.instance;
    }

    /// <summary>Starts the services stand-in on the given folder (its shipped www when none), recording
    /// under the folder's "received", and sends the game's web requests to it.</summary>
    public static GameServicesServer StartServices(string www = null)
    {
        var server = new GameServicesServer();
        server.Start(0, www, www == null ? null : Path.Combine(www, "received"));
        Environment.SetEnvironmentVariable("GAME_SERVICES_URL", server.Url);
        return server;
    }

    /// <summary>Stops the services stand-in; the game's web requests stay on this machine again.</summary>
    public static void StopServices(GameServicesServer server)
    {
        Environment.SetEnvironmentVariable("GAME_SERVICES_URL", NoServices);
        server.Stop();
    }

    public static void Frames(int n) => Start.Scenes.Frames(n);

    public static void Seconds(float s) => Frames((int)Math.Round(s / Start.Scenes.FrameLength));

    /// <summary>Runs frames until the condition holds; fails after the given seconds of game time.</summary>
    public static void Until(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds / Start.Scenes.FrameLength; i++)
        {
            if (condition()) return;
            Frames(1);
        }
        Assert.True(condition(), "condition not reached in " + seconds + " s");
    }
}
