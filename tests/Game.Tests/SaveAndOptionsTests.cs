/*
 * Checks saving, loading, backups and options across restarts of the game within one test process.
 * QuitGame leaves through the options menu, which saves on the way out. Restart resets the engine
 * and opens the main menu again on the same persistent folder, so what the first run wrote is what
 * the second run reads. Tests that write into the data folder run through OnDataCopy, which points
 * GAME_DATA_PATH at a fresh copy of Assets and sets it back afterwards.
 */
using System;
using System.IO;
using System.Linq;
using LUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SaveAndOptionsTests
{
    // Options > Exit > Exit game: the game saves as it quits.
    static void QuitGame()
    {
        UI_Options.instance.ToggleWindow();
        GameRun.Frames(1);
        Click("Exit");
        Assert.True(UiHost.ClickLabel("Exit game"));
        // The quit is recorded as a request, which Restart clears.
        Assert.True(Application.quitRequested);
    }

    // The program started again on the same persistent folder, until the main menu shows.
    static void Restart()
    {
        // Read before the reset so the new run can be pointed at the same folder through
        // GAME_PERSISTENT_PATH.
        string persistent = Application.persistentDataPath;
        EngineHost.Reset();
        Application.quitRequested = false;
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", persistent);
        // After the reset, the scenes are registered again before MainMenu is loaded.
        Start.Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        GameRun.Until(() => UiHost.ScreenLines().Contains("[Quit game]"), 30); // the last button to fade in
    }

    static void Click(string label)
    {
        // The label doubles as the assertion's message, so a failure names the button that was not
        // found.
        Assert.True(UiHost.ClickLabel(label), label);
        GameRun.Frames(1);
    }

    [Fact]
    public void SavedGameIsListedAndLoads()
    {
        GameRun.NewGame("Save One");
        GameRun.Until(() => UiHost.ScreenLines().Contains("[Done]"), 30);
        CharacterTests.ClickAction("ChangeHair", 7);
        GameRun.FinishCreation();
        string file = SaveHandler.GetSaveFilePath("Save One");
        GameRun.Until(() => File.Exists(file), 30); // the autosave
        QuitGame();
        // Read after quitting, so it holds the play time written by the save made on quit.
        int playTime = JsonUtility.FromJson<SaveHandler.Save>(Utils.Decrypt(File.ReadAllText(file))).playTime;
        Assert.True(playTime > 0);

        Restart();
        Click("Load game");
        var screen = UiHost.ScreenLines();
        Assert.Contains("[Save One]", screen);
        Assert.Contains("[Location: Greenhollow]", screen);
        Assert.True(UiHost.ClickLabel("Save One"));
        GameRun.Until(() => SceneManager.GetActiveScene().name == "Base" && SaveHandler.instance != null && SaveHandler.instance.loaded, 30);
        Assert.Equal("Save One", SaveHandler.instance.currentSave.saveName);
        // Loading restores the play time, allowing up to one extra second to have passed.
        Assert.InRange(GameHandler.instance.playTime, playTime, playTime + 1);
        Assert.False(UI_CharacterCreation.instance.active); // the intro is not played again
        // The hair style chosen in creation comes back with the save.
        Assert.Equal(7, Player.instance.equipment.equipmentLoader.hairStyle);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void DeletedSaveIsRestoredFromItsBackup()
    {
        GameRun.NewGame("Save Two");
        GameRun.Until(() => SaveHandler.instance.loaded, 10); // loading a save writes its backup
        SaveHandler.instance.SaveGame(); // as the debug saves window and the console's "save" do
        QuitGame();
        Restart();
        Click("Load game");
        Assert.True(UiHost.ClickLabel("Save Two", PointerEventData.InputButton.Right)); // the save's right-click menu
        GameRun.Frames(1);
        Click("Delete");
        Click("Yes");
        Assert.DoesNotContain("[Save Two]", UiHost.ScreenLines());
        // Deleting removes the save file itself.
        Assert.False(File.Exists(SaveHandler.GetSaveFilePath("Save Two")));

        Click("Back");
        Click("Options");
        Click("Restore save backup");
        // The restore list marks the deleted save, and choosing its backup brings Save Two back
        // under its own name.
        Assert.Contains("[Save Two (Deleted save)]", UiHost.ScreenLines());
        Click("Save Two (Backup)");
        Assert.Contains("[Save Two]", UiHost.ScreenLines());
        Assert.Equal("Save Two", SaveHandler.instance.GetSave("Save Two").saveName);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void BackupIsListedWhenNoSaveWasEverDeleted()
    {
        GameRun.NewGame("Save Five");
        GameRun.Until(() => SaveHandler.instance.loaded, 10); // loading a save writes its backup
        QuitGame();
        Restart();
        // No save was ever deleted, so the deleted-saves folder was never made, yet the backup is
        // still offered.
        Assert.False(Directory.Exists(Application.persistentDataPath + "/Data/Saves/DeletedSaves"));
        Click("Options");
        Click("Restore save backup");
        Assert.Contains("[Save Five (Backup)]", UiHost.ScreenLines());
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void EmptySaveNameIsRefused()
    {
        GameRun.MainMenu();
        GameRun.Until(() => UiHost.ScreenLines().Contains("[New game]"), 30);
        Click("New game");
        Click("New Game 1");
        EngineHost.PressKey(KeyCode.Backspace); // empties the name field
        GameRun.Frames(1);
        // Typing nothing leaves the name field empty.
        Assert.True(UiHost.Type(""));
        Click("Create game");
        Assert.Contains("Invalid save name", UiHost.ScreenLines());
        GameRun.Seconds(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name); // no new game
    }

    [Fact]
    public void CorruptSaveIsRestoredFromItsBackup()
    {
        GameRun.NewGame("Save Three");
        GameRun.Until(() => SaveHandler.instance.loaded, 10);
        QuitGame();
        // Overwritten with text that does not parse as a save.
        File.WriteAllText(SaveHandler.GetSaveFilePath("Save Three"), "not a save");
        // A later backup of a save whose name only starts the same is not taken for it.
        string backups = Path.Combine(Application.persistentDataPath, "Data/Saves/Backups");
        string other = Path.Combine(backups, "bu-Save Threes-" + Guid.NewGuid() + ".txt");
        // Copied from the real backup with every Save Three renamed. The hyphen after the name in
        // the glob keeps this new file from matching bu-Save Three-*.txt.
        File.WriteAllText(other, File.ReadAllText(Directory.GetFiles(backups, "bu-Save Three-*.txt")[0]).Replace("Save Three", "Save Threes"));
        // Dated one minute later, so it would be the newest backup if a match on the start of the
        // name were accepted.
        File.SetLastWriteTime(other, DateTime.Now.AddMinutes(1));
        Restart();
        // On start, the game reports the corrupt save and offers ways to proceed.
        Assert.Contains("A save file named Save Three was corrupted, likely due to an unexpected computer crash. Please select an option below to proceed.", UiHost.ScreenLines());
        Click("Restore backup");
        Assert.Contains("[Save Three]", UiHost.ScreenLines());
        Assert.Equal("Save Three", SaveHandler.instance.GetSave("Save Three").saveName);
    }

    // Runs the test on a copy of Assets as the data path, for what the game writes there (options, the debug save).
    static void OnDataCopy(Action<string> test)
    {
        // Every file under Assets is copied into a new folder under the temp path, keeping its
        // relative layout.
        string assets = Path.Combine(GameRun.Root, "Assets"), data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        foreach (string f in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(data, Path.GetRelativePath(assets, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        // The variable is set back to Assets even when the test throws.
        try { test(data); }
        finally { Environment.SetEnvironmentVariable("GAME_DATA_PATH", assets); }
    }

    [Fact]
    public void DebugSaveIsWrittenAndLoadedBack() => OnDataCopy(data =>
    {
        GameRun.NewGame("Save Four");
        GameRun.Until(() => SaveHandler.instance.loaded, 10);
        UI_DebugSaves.instance.ToggleWindow(); // the console's "debugsaves"
        GameRun.Frames(1);
        UiHost.Click(UI_DebugSaves.instance.inputField.inputField.gameObject);
        Assert.True(UiHost.Type("Copy Four"));
        Click("Save");
        // The debug save is plain JSON, read without Decrypt, and it carries the name typed in.
        Assert.Equal("Copy Four", JsonUtility.FromJson<SaveHandler.Save>(File.ReadAllText(Path.Combine(data, "Data", "DebugSave.txt"))).saveName);
        Assert.Equal("Save Four", SaveHandler.instance.currentSave.saveName); // the live save keeps its name
        Assert.True(File.Exists(SaveHandler.GetSaveFilePath("Save Four")));
        Click("Load");
        // Loading the debug save adds it as a save named Copy Four.
        Assert.Contains("Loaded Copy Four", UiHost.ScreenLines());
        Assert.NotNull(SaveHandler.instance.GetSave("Copy Four"));
    });

    [Fact]
    public void OptionsAreSavedAndReadBack() => OnDataCopy(data =>
    {
        GameRun.NewGame("Options Test");
        UI_Options.instance.ToggleWindow(); // as the Options tab and the Escape key do
        GameRun.Frames(1);
        Click("Audio");
        // Set directly on the slider; "Music: 30%" is read back after the restart.
        UI_Options.instance.audio_slider_music.SetValue(30);
        Click("Mute all");
        Click("Apply");
        Click("Gameplay");
        // This click leaves auto retaliate off, as read back after the restart.
        Click("Auto retaliate");
        Click("Apply");
        Click("Graphics and performance");
        // Low gives a draw distance of 0.6.
        Click("Low");
        Click("Apply");
        Click("Online");
        Click("Rothar");
        Assert.True(UiHost.Type("Tester"));
        Click("Apply");
        Click("Keybinds");
        // Clicks the inventory tab's binding; after a short wait, the next key pressed, F9, is
        // bound to it.
        Click(KeyboardInputs.Tab_Inventory);
        GameRun.Seconds(0.2f);
        EngineHost.PressKey(KeyCode.F9);
        GameRun.Frames(2);
        Click("Return"); // closing the window saves the key bindings
        // Mute all sets the SFX mixer value to -80. The 0 fallback makes the check fail if the
        // parameter cannot be read.
        Assert.Equal(-80f, AudioHandler.instance.audioMixer.GetFloat("volSFX", out float v) ? v : 0f);

        // Written by hand before the restart, so reading it back proves that the accessibility
        // options come from this file on start.
        File.WriteAllText(Path.Combine(data, "Data", "Options", "accessibility.txt"), "{\"dialogueTTS\":true}");
        Restart();
        Assert.True(AccessibilityOptions.instance.options.dialogueTTS);
        Assert.True(AudioOptions.instance.options.muteAll);
        Assert.Equal(30, AudioOptions.instance.options.music);
        Assert.Equal(70, AudioOptions.instance.options.dialogue); // the tab has no control for it
        Assert.False(GameplayOptions.instance.options.autoRetaliate);
        // Compared to 3 decimal places.
        Assert.Equal(0.6f, VideoOptions.instance.options.drawDistance, 3);
        Assert.Equal("Tester", OnlineOptions.instance.options.onlineName);
        Assert.Equal(KeyCode.F9, KeyboardInputs.instance.inputKeys.First(k => k.key == KeyboardInputs.Tab_Inventory).keyCode);
        Click("Options");
        Click("Audio");
        Assert.Contains("Music: 30%", UiHost.ScreenLines());
        Assert.Empty(GameRun.Exceptions);
    });
}
