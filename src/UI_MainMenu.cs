/*
 * Runs the game's start screen: a timed series of splash images, then the main menu, the save
 * list, the new-save form, the backup windows and a timed hand-off into the "Base" scene. Update
 * drives it: while splashScreenTimer is positive it fades through the splashScreens entries, and
 * when the last one runs out it calls ShowMainMenu, which builds every menu container. Update then
 * shows or hides the main container, fades in whatever sits in fadeInObjects, and plays the scene
 * transition once LoadGame sets changingTimer. Save data is shared through SaveHandler.instance,
 * and PlayerPrefs key "ContinueSave" holds the last save opened, which the Continue button reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LUI;
using System.IO;
using static UI_Main;

public class UI_MainMenu : MonoBehaviour
{
    /// <summary>
    /// Holds LUI_Image and LUI_Text entries that Update lerps toward alpha 1 each frame once the
    /// splash phase ends; entries of any other type are ignored by that loop.
    /// </summary>
    public List<object> fadeInObjects = new List<object>();
    public static UI_MainMenu instance;
    LUI_Image buttonsBg;
    LUIRect container;
    public Camera cam;

    public AudioSource music;
    public AudioSource ambience;
    public AudioSource rain;

    public EasyAnimator eanim;

    /// <summary>
    /// Seconds left on the current splash image; while above zero Update stays in the splash phase,
    /// and each later image gets 5 seconds.
    /// </summary>
    public float splashScreenTimer;
    public string[] splashScreens;
    bool skipIntro;
    /// <summary>
    /// Index into splashScreens of the image now shown; Update compares it with 0 and with the last
    /// index to pick the overlay fade.
    /// </summary>
    public int splashScreenCounter = 0;

    LUI_ScrollView scrollView_backups;
    LUI_Image image_backupSavesBg;

    LUI_Image image_splashScreen;
    LUIRect container_newGame;
    public LUIRect container_loadedSaves;
    LUI_InputField inputField_gameName;
    public LUI_ScrollView scrollView_saves;

    public bool changing;
    /// <summary>
    /// Counts down from 4 after LoadGame; while positive Update fades audio and moves the camera,
    /// and reaching zero loads the next scene.
    /// </summary>
    public float changingTimer;
    private LUI_Image image_blackOverlay;

    private void ShowMainMenu()
    {
        // When SaveHandler flagged a corrupt save, a modal window with recovery options is built
        // on top of the menu before the menu itself.
        if (SaveHandler.instance.corruptSaveFound)
        {
            LUI_Image image_window = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, new Vector2(0, 0), new Vector2(600, 420), null);
            LUI_Image image_windowBar = LUI_Core.instance.AddImage("DefaultUI/WindowBarGlow", Position.topLeft, Position.topLeft, new Vector2(0, -2), new Vector2(0, 40), image_window.GetParentTransform());
            image_windowBar.SetHorizontalStretch(0,1,4,4);
            image_windowBar.SetImageColor(Color.cyan);
            LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 40), image_windowBar.GetParentTransform(), "Information");

            LUI_Core.AddText(18, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -50), new Vector2(600, 30), image_window.GetParentTransform(), "A save file named " + Path.GetFileNameWithoutExtension(SaveHandler.instance.corruptSavePath) + " was corrupted, likely due to an unexpected computer crash. Please select an option below to proceed.");
            LUI_Core.instance.AddButton("DefaultUI/Button", "Restore backup", 12, Position.topMiddle, Position.topMiddle, new Vector2(0, -120), new Vector2(150, 25), (object[] x) =>
            {
                // The corrupt file's name without extension is the filter. Any backup named
                // "bu-" followed by it and a dash qualifies, and the newest by write time wins.
                string fileName = Path.GetFileNameWithoutExtension(SaveHandler.instance.corruptSavePath);

                // Define the folder paths
                string backupFolderPath = Application.persistentDataPath + "/Data/Saves/Backups";
                // Example: a corrupt "Farm.txt" matches "bu-Farm-3.txt" but not
                // "bu-Farmhouse-3.txt", because of the trailing dash in the filter; the newest
                // match is copied back as "Farm.txt".
                string savesFolderPath = SaveHandler.GetSavesPath();

                // A missing backup folder makes GetFiles throw, so it falls into the catch and
                // shows the same failure message as finding no backup.
                try
                {
                    // Find the latest backup with the filter in the backup folder
                    var latestBackup = new DirectoryInfo(backupFolderPath).GetFiles()
                                         .Where(f => f.Name.StartsWith("bu-" + fileName + "-"))
                                         .OrderByDescending(f => f.LastWriteTime)
                                         .FirstOrDefault();

                    if (latestBackup != null)
                    {
                        // Construct the destination path
                        string destinationFilePath = Path.Combine(savesFolderPath, fileName + latestBackup.Extension);

                        // Overwrite is enabled so the copy replaces the corrupt file of the same
                        // name.
                        File.Copy(latestBackup.FullName, destinationFilePath, true);

                        // The shared save list is emptied and then refilled from disk, so the
                        // restored file shows up in the list built by ShowLoadedGames.
                        SaveHandler.instance.saves.Clear();
                        SaveHandler.instance.LoadSaves();
                        SaveHandler.instance.ImportLegacyCloudSaves();

                        UI_Notifications.instance.ShowNotification("Restored a backup successfully!");
                        // The window is closed only on success; after a failure it stays open so
                        // another option can be tried.
                        image_window.Destroy();
                        ShowLoadedGames(null);
                    }
                    else
                    {
                        UI_Notifications.instance.ShowNotification("Restore failed");
                    }
                }
                catch
                {
                    UI_Notifications.instance.ShowNotification("Restore failed");
                }
            }, null, image_window.GetParentTransform());


            LUI_Core.AddText(16, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -150), new Vector2(600, 30), image_window.GetParentTransform(), "Automatically restore a backup of the save file");


            LUI_Core.instance.AddButton("DefaultUI/Button", "Open saves folder", 12, Position.topMiddle, Position.topMiddle, new Vector2(0, -180), new Vector2(150, 25), (object[] x) =>
            {
                Application.OpenURL(Application.persistentDataPath + "/Data");
            }, null, image_window.GetParentTransform());

            LUI_Core.AddText(16, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -210), new Vector2(600, 30), image_window.GetParentTransform(), "Open the folder containing the corrupt save file and backups.");

            LUI_Core.instance.AddButton("DefaultUI/Button", "Delete the corrupt save", 12, Position.topMiddle, Position.topMiddle, new Vector2(0, -240), new Vector2(150, 25), (object[] x) =>
            {
                // Deletes only the file at corruptSavePath; the window stays open.
                File.Delete(SaveHandler.instance.corruptSavePath);
                UI_Notifications.instance.ShowNotification("Deleted!");
            }, null, image_window.GetParentTransform());


            LUI_Core.AddText(16, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -320), new Vector2(600, 30), image_window.GetParentTransform(), "If you need help, please contact an admin!");
            LUI_Core.instance.AddButton("DefaultUI/Button", "Contact us", 12, Position.topMiddle, Position.topMiddle, new Vector2(0, -350), new Vector2(150, 25), (object[] x) =>
            {
                Application.OpenURL("http://studio.example/discord");
            }, null, image_window.GetParentTransform());

            LUI_Core.instance.AddButton("DefaultUI/Button", "Cancel", 12, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 10), new Vector2(75, 25), (object[] x) =>
            {
                image_window.Destroy();
            }, null, image_window.GetParentTransform());



        }
        // Stays set while the menu is up; the scene transition in Update clears it just before
        // loading "Base".
        SaveHandler.instance.lateStart = true;
        LUI_Core.instance.Setup();

        container = LUI_Core.instance.AddEmptyContainer("MainMenu");
        // Logo and button background start fully transparent and are added to fadeInObjects so
        // Update fades them in.
        LUI_Image image_logo = LUI_Core.instance.AddImage("MainMenu/MainMenuLogo", Position.topRight, Position.topRight, new Vector2(-250, 0), new Vector2(500, 500), container);
        image_logo.SetImageAlpha(0);
        fadeInObjects.Add(image_logo);

        buttonsBg = LUI_Core.instance.AddImage("MainMenu/buttonsBg", Position.topLeft, Position.topLeft, new Vector2(100, 0), new Vector2(350, 0), container);
        buttonsBg.SetVerticalStretch(0, 1);
        buttonsBg.SetImageAlpha(0);
        fadeInObjects.Add(buttonsBg);

        // The version label is not in fadeInObjects, so it keeps the fixed 0.25 alpha.
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.bottomMiddle, Position.bottomMiddle, Vector2.zero, new Vector2(200, 30), buttonsBg, GameHandler.GameVersion ?? "").SetTextAlpha(0.25f);

        // The order of these calls sets the button positions: each AddButton call takes the next
        // counter value and is placed 80 units higher, so Quit sits lowest.
        int counter = 0;
        AddButton("Quit game", counter++, QuitGame, null);
        AddButton("Options", counter++, Options, null);

        // Only version 3 saves count; the Load game button appears only if at least one exists.
        int v3SaveCounter = 0;
        foreach (var save in SaveHandler.instance.saves)
        {
            if (save.saveVersion == 3)
            {
                v3SaveCounter++;
            }
        }

        if (v3SaveCounter > 0) { AddButton("Load game", counter++, ShowLoadedGames, null); }

        AddButton("New game", counter++, NewGame, null);

        // Continue appears only when the remembered save name still resolves to a save and that
        // save is version 3.
        if(PlayerPrefs.HasKey("ContinueSave") && SaveHandler.instance.GetSave(PlayerPrefs.GetString("ContinueSave")) != null && SaveHandler.instance.GetSave(PlayerPrefs.GetString("ContinueSave")).saveVersion == 3)
        {
            AddButton("Continue", counter++, (object[] x) =>
            {
                LoadGame(new object[] { PlayerPrefs.GetString("ContinueSave") });
            }, null).AddMouseHoverText("Continue save '"+PlayerPrefs.GetString("ContinueSave")+"'");
        }


        // The new-save form is built here but hidden at the end; NewGame shows it and Back hides
        // it again.
        container_newGame = LUI_Core.instance.AddEmptyContainer("NewGame");
        LUI_Image newGameLogo = LUI_Core.instance.AddImage("MainMenu/MainMenuLogo", Position.topMiddle, Position.topMiddle, new Vector2(0, 100), new Vector2(700,700), container_newGame);
        LUI_Core.AddText(40, TextAnchor.MiddleCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 300), new Vector2(500, 75), container_newGame.GetParentTransform(), "Save name:");
        inputField_gameName = LUI_Core.instance.AddInputField(Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 225), new Vector2(500, 75), container_newGame.GetParentTransform(), TextAnchor.MiddleLeft);
        // Default text offered in the name field; CreateNewGame rejects it if a save with that
        // name already exists.
        inputField_gameName.SetText("New Game 1");
        LUI_Core.instance.AddButton("Create game", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 130), new Vector2(500, 75), CreateNewGame, null, container_newGame.GetParentTransform()).text.text.fontSize = 23;
        LUI_Core.instance.AddButton("Back", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 35), new Vector2(500, 75), Back, null, container_newGame.GetParentTransform()).text.text.fontSize = 23;

        container_newGame.SetActive(false);
    }

    private void OpenSavesFolder(object[] vars)
    {
        Application.OpenURL(SaveHandler.GetSavesPath());
    }

    private void OpenCloudSavesFolder(object[] vars)
    {
        Application.OpenURL(SaveHandler.GetLegacyCloudSavesPath());
    }

    /// <summary>
    /// Builds a modal listing every backup and deleted-save file, newest first; each entry restores
    /// its file through RestoreBackup.
    /// </summary>
    internal void RestoreSaveBackupButton()
    {
        image_backupSavesBg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, new Vector2(0, 0), new Vector2(600, 420), null);
        LUI_Image image_windowBar = LUI_Core.instance.AddImage("DefaultUI/WindowBarGlow", Position.topLeft, Position.topLeft, new Vector2(0, -2), new Vector2(0, 40), image_backupSavesBg.GetParentTransform());
        image_windowBar.SetHorizontalStretch(0, 1,4,4);
        image_windowBar.SetImageColor(Color.cyan);
        LUI_Core.instance.AddButton("Common/button_close", "", 12, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), (object[] x) =>
        {
            image_backupSavesBg.Destroy();
        }, null, image_backupSavesBg);

        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 40), image_windowBar.GetParentTransform(), "Backups");
        LUI_Core.AddText(18, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -50), new Vector2(400, 60), image_backupSavesBg.GetParentTransform(), "Select a backup to restore. Restoring a backup will overwrite any existing saves with the same name.");

        LUI_Core.instance.AddButton("Open saves folder", Position.bottomLeft, Position.bottomLeft, new Vector2(5,5), new Vector2(150, 25), OpenSavesFolder, null, image_backupSavesBg);
        LUI_Core.instance.AddButton("Open legacy cloud backups", Position.bottomLeft, Position.bottomLeft, new Vector2(160, 5), new Vector2(210, 25), OpenCloudSavesFolder, null, image_backupSavesBg);

        scrollView_backups = LUI_Core.instance.AddScrollView(Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), image_backupSavesBg);
        scrollView_backups.SetStretch(0, 1, 0, 1, 10, 10, 90, 40);

        string backupFolder = Application.persistentDataPath + "/Data/Saves/Backups/";
        string deletedSavesFolder = Application.persistentDataPath + "/Data/Saves/DeletedSaves/";

        // Get files from both folders with the required prefixes
        string[] backupFiles = Directory.Exists(backupFolder) ? Directory.GetFiles(backupFolder, "bu-*.txt") : new string[0];
        string[] deletedSaveFiles = Directory.Exists(deletedSavesFolder) ? Directory.GetFiles(deletedSavesFolder, "deletedSave-*.txt") : new string[0];

        // Combine the files and order them by last modified time in descending order
        string[] saves = backupFiles.Concat(deletedSaveFiles).OrderByDescending(f => File.GetLastWriteTime(f)).ToArray();

        int counter = 0;
        int offset = 30;
        foreach (string filePath in saves)
        {
            string fileName = Path.GetFileName(filePath);
            DateTime creationTime = File.GetCreationTime(filePath);
            // The save name is the text between the first two dashes: "bu-Farm-3.txt" gives "Farm"
            // and "deletedSave-Farm-2.txt" gives "Farm"; a name with fewer than three
            // dash-separated parts shows "Unknown Save Name".
            string saveName = fileName.Split('-').Length > 2 ? fileName.Split('-')[1] : "Unknown Save Name";

            // Deserialize the JSON content
            SaveHandler.Save saveObject = null;
            // A file that cannot be read or parsed still gets a row; saveObject stays null and
            // only the playtime text is left out.
            try
            {
                string jsonContent = File.ReadAllText(filePath);
                saveObject = JsonUtility.FromJson<SaveHandler.Save>(jsonContent);
            }
            catch
            {
                UnityEngine.Debug.Log("Failed to load save " + filePath);
            }

            // An empty segment, as in "bu--3.txt", skips the file without taking a row, so counter
            // counts only rows shown.
            if (saveName != "")
            {
                // The file prefix decides the grey tag: "bu-" files are labeled Backup and all
                // others Deleted save.
                string displayName = fileName.StartsWith("bu-") ? $"{saveName} <color=grey>(Backup)</color>" : $"{saveName} <color=grey>(Deleted save)</color>";

                // Add save button to the UI
                LUI_Core.instance.AddButton("DefaultUI/Button", displayName, 12, Position.topLeft, Position.topLeft, new Vector2(10, -5 - counter * offset), new Vector2(200, 25), RestoreBackup, new object[] { filePath }, scrollView_backups.GetContentTransform()).text.SetTextAnchor(TextAnchor.MiddleLeft);

                // Add creation date text
                LUI_Core.AddText(12, TextAnchor.UpperCenter, Position.topRight, Position.topRight, new Vector2(10, -5 - counter * offset), new Vector2(250, 30), scrollView_backups.GetContentTransform(), "Date: " + creationTime.ToString("yyyy-MM-dd HH:mm:ss"));

                if (saveObject != null)
                {
                    // playTime is in seconds: 7384 gives 7384/3600 = 2 hours and (7384 % 3600)/60
                    // = 3 minutes, shown as "2h 3m".
                    int hours = saveObject.playTime / 3600;
                    int minutes = (saveObject.playTime % 3600) / 60;
                    string formatedHoursMins = $"Playtime: {(hours)}<color=gray>h</color> {(minutes)}<color=gray>m</color>";
                    LUI_Core.AddText(12, TextAnchor.UpperCenter, Position.topRight, Position.topRight, new Vector2(-150, -5 - counter * offset), new Vector2(250, 30), scrollView_backups.GetContentTransform(), formatedHoursMins);
                }

                counter++;
            }
        }

        // Update the content height based on the number of items
        scrollView_backups.SetContentHeight(counter * offset + 60);
    }

    private void RestoreBackup(object[] obj)
    {
        string fileName = (string)obj[0];
        // The name is taken the same way as in the list: "bu-Farm-3.txt" restores to "Farm.txt" in
        // the saves folder, keeping the backup's extension.
        string saveName = Path.GetFileNameWithoutExtension(fileName).Split('-')[1]; // Extract actual save name from the file name
        string savesFolderPath = SaveHandler.GetSavesPath();

        try
        {
            // Construct the destination path
            string destinationFilePath = Path.Combine(savesFolderPath, saveName + Path.GetExtension(fileName));

            // Copy the file and overwrite if it exists
            File.Copy(fileName, destinationFilePath, true);

            // As in the corrupt-save path, the save list is refilled from disk so the restored
            // save is listed.
            SaveHandler.instance.saves.Clear();
            SaveHandler.instance.LoadSaves();
            SaveHandler.instance.ImportLegacyCloudSaves();

            UI_Notifications.instance.ShowNotification("Restored the backup successfully!");
            // The backup window may already be gone, so it is destroyed only if the reference is
            // set.
            if (image_backupSavesBg != null)
            {
                image_backupSavesBg.Destroy();
            }

            // Opens the rebuilt save list so the restored save can be picked at once.
            ShowLoadedGames(null);
        }
        catch
        {
            UI_Notifications.instance.ShowNotification("Restore failed: An error occurred");
        }
    }

    void Start()
    {
        // A full-screen black image that starts opaque; Update fades it out on the first splash
        // and back in on the last one and during the transition.
        image_blackOverlay = LUI_Core.instance.AddImage("Black", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(5000, 5000), null);
        image_blackOverlay.SetHorizontalStretch(0, 1);
        image_blackOverlay.SetVerticalStretch(0, 1);

        // The splash image starts transparent and shows the first entry of splashScreens; Update
        // swaps its sprite as the counter advances.
        image_splashScreen = LUI_Core.instance.AddImage(splashScreens[0] ?? "", Position.bottomLeft, Position.bottomLeft, new Vector2(150, 100), new Vector2(400, 400), container_newGame);
        image_splashScreen.SetImageAlpha(0);
        LUI_Core.instance.Setup();
        LUI_Image image_logo = LUI_Core.instance.AddImage("MainMenu/MainMenuLogo", Position.topRight, Position.topRight, new Vector2(250, 0), new Vector2(1, 1), null);
    }

    private void Awake()
    {
        // Sets the static reference before any Start runs, so other components can reach the menu
        // during their own Start.
        instance = this;
    }

    private void QuitGame(object[] vars)
    {
        // Quit runs only through the confirmation's Yes button.
        UI_Notifications.instance.ShowTwoButtonsConfirmation("Are you sure you want to quit the game?", "Yes", "No", new System.Action<object[]>(Quit));
    }

    private void Quit(object[] vars)
    {
        Application.Quit();
    }


    /// <summary>
    /// Rebuilds the saved-games screen from scratch each time it is called: the old container is
    /// destroyed first, so repeated calls do not stack duplicate lists.
    /// </summary>
    public void AddSaves()
    {

        if (container_loadedSaves != null)
        {
            container_loadedSaves.Destroy();
        }
        container_loadedSaves = LUI_Core.instance.AddEmptyContainer("LoadedSaves");
        LUI_Core.AddText(40, TextAnchor.MiddleCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 590), new Vector2(500,100), container_loadedSaves.GetParentTransform(), "Saved games");
        scrollView_saves = LUI_Core.instance.AddScrollView(null, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 100), new Vector2(495, 500), new Vector2(400, 1000), container_loadedSaves.GetParentTransform());
        scrollView_saves.image_background.SetImage(null);
        LUI_Core.instance.AddButton("Back", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 10), new Vector2(250, 75), Back, null, container_loadedSaves.GetParentTransform()).text.text.fontSize = 23;


        int counter = 0;
        // Replaces the shared SaveHandler list with a copy sorted by playtime, longest first;
        // other users of that list see the new order.
        SaveHandler.instance.saves = SaveHandler.instance.saves.OrderByDescending(x => x.playTime).ToList();
        foreach (SaveHandler.Save save in SaveHandler.instance.saves)
        {
            // Only version 3 saves get a row unless the debug flag is on, in which case every save
            // is listed.
            if (save.saveVersion == 3 || CBDebug.instance.debug)
            {
                // Each row is 155 units below the previous one; the button is 150 tall, which
                // leaves a 5-unit gap, and clicking it passes the save name to LoadGame.
                LUI_Button saveButton = LUI_Core.instance.AddButton("", Position.topLeft, Position.topLeft, new Vector2(0, -counter * 155), new Vector2(475, 150), LoadGame, new object[] { save.saveName }, scrollView_saves.GetContentTransform());

                LUI_Core.instance.AddImage("DefaultUI/WindowBarGlow", Position.topLeft, Position.topLeft, new Vector2(5, -5 - counter * 155), new Vector2(465, 27), scrollView_saves.GetContentTransform()).SetImageColor(Color.cyan);
                LUI_Core.AddText(26, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(475, 45), saveButton.GetParentTransform(), save.saveName);
                LUI_Core.AddText(23, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -50), new Vector2(475, 30), saveButton.GetParentTransform(), "Created: " + save.createdDate);
                LUI_Core.AddText(23, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -80), new Vector2(475, 30), saveButton.GetParentTransform(), "Location: " + save.location);

                // One hour or more shows hours and minutes: 5430 seconds gives 1 hour and 30
                // minutes, printed as "1 hour 30 minutes".
                if (save.playTime >= 3600)
                {
                    int hours = (int)(save.playTime / 3600f);
                    int minutes = (int)((save.playTime % (3600f)) / 60f);
                    LUI_Core.AddText(23, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -110), new Vector2(475, 30), saveButton.GetParentTransform(), "Playtime: " + hours.ToString() + " hour" + (hours != 1 ? "s" : "") + " " + minutes.ToString() + " minute" + (minutes != 1 ? "s" : ""));
                }
                else
                {
                    // Under an hour the minutes are rounded up by adding 1, so 0 seconds shows "1
                    // minute" and 125 seconds shows "3 minutes".
                    int minutes = (int)(save.playTime / 60f) + 1;
                    LUI_Core.AddText(23, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -110), new Vector2(475, 30), saveButton.GetParentTransform(), "Playtime: " + minutes.ToString() + " minute" + (minutes > 1 ? "s" : ""));
                }
                // A right-click passes the Save object itself, not only its name, to the context
                // menu.
                saveButton.image.AddRightClickDown(UI_RightClickMenu.instance.Activate, new object[] { save });
                counter++;
            }
        }
        // Three listed saves give 50 + 155 × 3 = 505 units of content height.
        scrollView_saves.SetContentHeight(50 + 155 * counter);


        

    }

    /// <summary>
    /// Returns to the main button list from either sub-screen; the saves container may not exist
    /// yet, hence the null check.
    /// </summary>
    private void Back(object[] vars)
    {
        if (container_loadedSaves != null)
        {
            container_loadedSaves.SetActive(false);
        }
        container.SetActive(true);
        container_newGame.SetActive(false);
    }

    private void CreateNewGame(object[] vars)
    {
        string newGameName = inputField_gameName.GetText();
        // The pattern also accepts an empty string, which is why emptiness is checked separately
        // below; a name such as "Farm-2" fails here.
        if (Regex.IsMatch(newGameName, "^[a-zA-Z0-9 ]*$"))
        {
            if (!string.IsNullOrEmpty(newGameName))
            {
                // A new save is created only for an unused name, and it is opened right away
                // through LoadGame.
                if (!SaveHandler.instance.SaveExists(newGameName))
                {
                    SaveHandler.instance.CreateNewSave(newGameName);
                    LoadGame(new object[] { newGameName });
                }
                else
                {
                    UI_Notifications.instance.ShowNotification("A save with this name already exists");
                }
            }
            else
            {
                UI_Notifications.instance.ShowNotification("Invalid save name");
            }
        }
        else
        {
            UI_Notifications.instance.ShowNotification("Save name can only contain English letters, numbers, and spaces!");
        }
    }

    private void Options(object[] vars)
    {
        UI_Options.instance.ToggleWindow();
    }

    private void NewGame(object[] vars)
    {
        container.SetActive(false);
        container_newGame.SetActive(true);
    }

    private void LoadGame(object[] vars)
    {
        // vars[0] must be the save name as a string; the save-list buttons and the Continue button
        // both pass it that way.
        string saveName = (string)vars[0];
        if (SaveHandler.instance.GetSave(saveName) != null)
        {
            // Remembering the name here is what makes the Continue button appear on the next visit
            // to the menu.
            PlayerPrefs.SetString("ContinueSave", saveName);
            SaveHandler.instance.selectedSaveName = saveName;
            SaveHandler.instance.currentSave = SaveHandler.instance.GetSave(saveName);
            // Back hides both sub-screens but shows the main container, so it is hidden again on
            // the next line.
            Back(null);
            container.SetActive(false);
            changing = true;
            // Starts the 4-second transition that Update runs; the "Base" scene loads when it
            // reaches zero.
            changingTimer = 4f;
            // GameObject.Find returns only active objects, so this expects "_Thunderstorm" to be
            // active in the scene.
            GameObject.Find("_Thunderstorm").SetActive(false);
            AudioHandler.instance.Play2DSound(AudioType.ButtonClick3);

        }
        else
        {
            UnityEngine.Debug.Log("save not found");
        }

    }

    /// <summary>
    /// Rebuilds the save list each time it is shown, so changes on disk since the last view are
    /// picked up.
    /// </summary>
    private void ShowLoadedGames(object[] vars)
    {
        AddSaves();
        container_loadedSaves.SetActive(true);
        container.SetActive(false);
    }

    /// <summary>
    /// Adds one main-menu button on buttonsBg, stacked by counter, and registers its label in
    /// fadeInObjects for the fade-in.
    /// </summary>
    LUI_Button AddButton(string text, int counter, System.Action<object[]> method, object[] vars)
    {
        // The y offset is -150 + counter × 80: counter 0 gives -150, 1 gives -70, 2 gives 10 and 3
        // gives 90.
        LUI_Button button = LUI_Core.instance.AddButton("Invisible", text ?? "", Position.center, Position.center, new Vector2(0, -150 + counter * 80), new Vector2(350, 60), method, vars, buttonsBg);
        button.SetHighlightSprite("Common/white-highlight");
        button.text.SetTextSize(26);
        // Labels start below zero alpha, by how much set by counter (0 gives -8, 3 gives -5), and
        // Update lerps them toward 1 from there.
        button.text.SetTextAlpha(-8 + counter);
        fadeInObjects.Add(button.text);
        return button;
    }

    /// <summary>
    /// Two phases: while splashScreenTimer is positive it plays the splash sequence, otherwise it
    /// manages the menu, the fade-ins and the scene transition.
    /// </summary>
    void Update()
    {
        if (splashScreenTimer > 0f)
        {
            // On the first splash the black overlay fades out once the timer drops below 7; on the
            // last it fades back in during the final second.
            if(splashScreenCounter == 0)
            {
                if (splashScreenTimer < 7f)
                {
                    image_blackOverlay.LerpImageAlpha(0f, 0.5f);
                }

            }else if(splashScreenCounter == splashScreens.Length - 1)
            {
                if (splashScreenTimer < 1f)
                {
                    image_blackOverlay.LerpImageAlpha(1f);
                }
            }

            // Within each image's 5 seconds the splash fades in during the first second (timer
            // between 5 and 4) and fades out once under 2.
            if(splashScreenTimer > 4f && splashScreenTimer < 5f)
            {
                image_splashScreen.LerpImageAlpha(1f);

            }else if(splashScreenTimer < 2f)
            {
                image_splashScreen.LerpImageAlpha(0f);
            }
            splashScreenTimer -= Time.deltaTime;

            if (splashScreenTimer <= 0f)
            {
                // When time runs out the next image is loaded with a fresh 5 seconds; after the
                // last one the menu is built, and from the next frame on the timer is no longer
                // positive, so the menu branch runs.
                if(splashScreenCounter < splashScreens.Length - 1)
                {
                    splashScreenTimer = 5f;
                    splashScreenCounter++;
                    image_splashScreen.SetImage(splashScreens[splashScreenCounter]);
                }
                else
                {
                    ShowMainMenu();
                }
            }

                // Escape skips the intro only after the first second of an image and only when at
                // least one save exists.
                if (splashScreenTimer < 5f 
                && Input.GetKeyDown(KeyCode.Escape) 
                && SaveHandler.instance.saves != null 
                && SaveHandler.instance.saves.Count > 0) //Skip intro
                {
                    skipIntro = true;
                    // Putting the timer just above zero makes it run out on the next frame, and
                    // the raised counter decides whether that leads to another splash image or to
                    // the menu; skipIntro also makes the fade-ins run ten times faster.
                    splashScreenCounter = 10;
                    splashScreenTimer = 0.001f;
                    image_splashScreen.SetActive(false);
                }
            
        }
        else
        {

            // The Options window hides the main buttons; they come back only when no transition is
            // under way and neither sub-screen is open.
            if (UI_Options.instance.active)
            {
                container.SetActive(false);
            }else if(changingTimer <= 0f)
            {
                if (container_loadedSaves == null || !container_loadedSaves.IsActive())
                {
                    if (container_newGame == null || !container_newGame.IsActive())
                    {
                        container.SetActive(true);
                    }

                }

            }

            // Runs every frame in the menu phase, so items added later to fadeInObjects, such as
            // the buttons built by ShowMainMenu, still fade in.
            foreach(object obj in fadeInObjects)
            {
                if(obj is LUI_Image)
                {
                    LUI_Image img = (LUI_Image)obj;
                    img.LerpImageAlpha(1,skipIntro?10:1);
                }else if(obj is LUI_Text)
                {
                    LUI_Text txt = (LUI_Text)obj;
                    txt.LerpTextAlpha(1, skipIntro ? 10 : 1);
                }
            }


            // During the transition the audio fades at 1 volume unit per second, the camera moves
            // forward 0.5 units per second (2 units over the 4 seconds) and the field of view
            // moves toward 23 at 5 degrees per second.
            if (changingTimer > 0f)
            {
                music.volume = Mathf.MoveTowards(music.volume, 0, 1 * Time.deltaTime);
                ambience.volume = Mathf.MoveTowards(ambience.volume, 0, 1 * Time.deltaTime);

                // The rain's Animator is turned off so it no longer drives the rain object while
                // its volume is faded out.
                rain.gameObject.GetComponent<Animator>().enabled = false;
                rain.volume = Mathf.MoveTowards(rain.volume, 0, 1 * Time.deltaTime);
                cam.transform.position += new Vector3(0, 0, 0.5f) * Time.deltaTime;
                cam.fieldOfView = Mathf.MoveTowards(cam.fieldOfView, 23, 5 * Time.deltaTime);
                changingTimer -= 1 * Time.deltaTime;
                image_blackOverlay.LerpImageAlpha(1, 2);
                // Clearing lateStart and setting lateStartTimer just before the scene load hands
                // control to SaveHandler in the "Base" scene.
                if (changingTimer <= 0f)
                {
                    SaveHandler.instance.lateStart = false;
                    SaveHandler.instance.lateStartTimer = 1f;
                    SceneManager.LoadScene("Base");
                }
            }else
            {
                // With no transition running, the overlay eases back to transparent, which also
                // reveals the menu after the last splash.
                image_blackOverlay.LerpImageAlpha(0, 0.5f);
            }

            
        }
    }
}
