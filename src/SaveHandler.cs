/*
 * Keeps the player's game state as one serializable Save record per named save, written as
 * encrypted JSON files under the persistent data path and read back at startup. On Awake the first
 * instance loads every save file, imports legacy files from the data folder, schedules a
 * one-second tick and a repeating backup, and prunes old backups; later instances disable
 * themselves. SaveGame pulls state from many singleton handlers into currentSave and rewrites its
 * file, and LoadGame pushes the stored values back into those handlers. LoadGame then sets loaded,
 * which gates autosaving in Tick1000 and OnApplicationQuit. Backups and deleted-save copies are
 * written as plain JSON with a fresh GUID in each file name.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using static DBObjects;
using Assets.Scripts.Handlers;
using Assets.Scripts;

/// <summary>
/// Singleton component that owns the list of known saves and the save currently in play. It moves
/// data between those saves and the game's other singleton handlers.
/// </summary>
public class SaveHandler : MonoBehaviour {
    [Serializable]
    public class Saves{
        public string lastSaveName;
        public List<Save> saves = new List<Save>();
    }

    [Serializable]
    public class Save{
        public string saveName;
        /// <summary>
        /// Set from SaveVersion when CreateNewSave builds a save.
        /// </summary>
        public int saveVersion;
        /// <summary>
        /// SaveGame and ImportLegacyCloudSaves both set this to false before writing.
        /// </summary>
        public bool cloudSave;
        public Vector3 playerPosition;
        public float playerHealth;
        public float playerMana;
        public float playerSpecPower;
        public bool introDone;
        public string createdDate;
        public string location;

        /// <summary>
        /// Besides restoring play time, GetSave uses this to pick between saves that share a name.
        /// </summary>
        public int playTime; // How many seconds has it been played
        public int trackedQuestId; // Which quest is being tracked
        public int uniqueIdLootCounter;
        public int followerId;
        public int actionBarRows;
        public Vector3 pohRuneTeleporterLocation;
        public SavedCharacterCustomization savedCharacterCustomization;
        /// <summary>
        /// GUID assigned at creation, and regenerated by CheckSaveForNullValuesAndShit when a
        /// loaded save has none.
        /// </summary>
        public string uniqueSaveId;
        public Vector3 lastWorldPosition;
        public int deathLocationTimer;
        public int itemsDroppedOnDeathMultiplier;
        public int itemsDroppedOnDeathMultiplierTimer;
        public Vector3 deathLocationPosition;
        public int openTab;
        /// <summary>
        /// Has no initializer, so it is null on a new Save; LoadGame checks for null before
        /// clearing it, and SaveGame in this file does not fill it.
        /// </summary>
        public List<UI_Chatbox.ChatMessage> chatMessages;
        public string dragonSlayerGridSafePath;

        public List<int> learnedSpells = new List<int>();
        public List<int> learnedAbilities = new List<int>();
        public List<int> unlockedPOHs = new List<int>();

        public List<DBRespawningNpc> respawningNpcs = new List<DBRespawningNpc>();
        public List<SavedPositionState> savedPositionStates = new List<SavedPositionState>();
        public List<RespawningLoot> respawningLoot = new List<RespawningLoot>();
        public List<HarvestablesHandler.Respawning> respawningResources = new List<HarvestablesHandler.Respawning>();
        public List<DBItemSlot> inventorySlots = new List<DBItemSlot>();
        public List<DBItemSlot> bankSlots = new List<DBItemSlot>();
        public List<DBAbilityCooldown> abilityCooldowns = new List<DBAbilityCooldown>();
        public List<UnitSkills.Skill> skills = new List<UnitSkills.Skill>();
        public List<PlayerEquipment.EquipmentSlot> equipment = new List<PlayerEquipment.EquipmentSlot>();
        public List<ActionBarSlot> actionBarSlots = new List<ActionBarSlot>();
        public List<Quest> quests = new List<Quest>();
        public List<QuestVar> questvars = new List<QuestVar>();
        public List<DBQuestTimer> questTimers = new List<DBQuestTimer>();
        public List<SavedSpawnedLoot> savedSpawnedLoot = new List<SavedSpawnedLoot>();
        public List<TreasureChest> treasureChests = new List<TreasureChest>();
        public List<ArtisanOrdersHandler.Order> completedArtisanOrders = new List<ArtisanOrdersHandler.Order>();

        public List<NPCVariables.Npc> npcVariables = new List<NPCVariables.Npc>();
        public List<Variables.Variable> randomVariables = new List<Variables.Variable>();

        public List<int> unlockedWayshrines = new List<int>();
        public List<int> unlockedFastTravelPortals = new List<int>();
        public List<int> unlockedBestiary = new List<int>();
        public List<int> unlockedTraits = new List<int>();
        public List<int> openStorageBags = new List<int>();
        public List<string> notepadNotes = new List<string>();
        public List<int> unlockedCraftingRecipes = new List<int>();
        public List<DBSavedPOHFurniture> pohFurniture = new List<DBSavedPOHFurniture>();
        public List<DBSavedStarBonus> starBonuses = new List<DBSavedStarBonus>();
        public List<DBBuff> buffs = new List<DBBuff>();
        public List<int> shownTutorialTips = new List<int>();

        public List<ShopHandler.ShopStock> shopStocks = new List<ShopHandler.ShopStock>();
        public List<ScavengerShopHandler.Item> scavengerShopItems = new List<ScavengerShopHandler.Item>();

        public List<string> eventLog = new List<string>();
        public List<string> achievements = new List<string>();

        public List<int> lockedSalvageItems = new List<int>();
        public List<AchievementHandler.ClaimedReward> claimedAchievementRewards = new List<AchievementHandler.ClaimedReward>();

        public List<PermanentStatBoost> permanentStatBoosts = new List<PermanentStatBoost>();

        public List<int> unlockedAmbusherRewards = new List<int>();
    }

    [Serializable]
    public class DBAbilityCooldown{
        public int abilityId;
        public float cooldown;
    }
    [Serializable]
    public class DBSavedStarBonus{
        public int timer;
        public Vector3 pos;
    }

    [Serializable]
    public class DBBuff{
        /// <summary>
        /// Copies the buff's values only when it is marked saved; otherwise every field keeps its
        /// zero default. SaveGame passes only saved buffs here.
        /// </summary>
        public DBBuff(UnitBuffs.Buff b){
            if(b.saved){
                typeId = b.typeId;
                uniqueId = b.uniqueId;
                endTimer = b.endTimer;
                amount = b.amount;
                frequency = b.frequency;
                frequencyTimer = b.frequencyTimer;
                totalTime = b.totalTime;
            }
        }
        public int typeId;
        public int uniqueId;
        public float endTimer;
        public float amount;
        public float frequency;
        public float frequencyTimer;
        public float totalTime;
    }

    [Serializable]
    public class DBQuestTimer{
        public int questId;
        public string timerId;
        public float time;
        public float timer;
    }

    [Serializable]
    public class SavedSpawnedLoot{
        public int itemId;
        public int uniqueId;
        public int itemAmount;
        public Vector3 pos;
        public Vector2 scene;
        public int deathtimer;
        public bool deathDroppedEquipment;
        public int originalInventorySlotId = -1;
        public int originalEquipmentSlotId = -1;
    }
    
    [Serializable]
    public class SavedRespawningLoot{
        public int itemId;
        public int time;
        public int itemAmount;
        public Vector3 pos;
    }

    [Serializable]
    public class Quest{
        public int questId;
        public int phase;
        public int failedAtPhase;
        public bool failed;
    }

    [Serializable]
    public class QuestVar{
        public int questId;
        public int varId;
        public int value;
    }

    [Serializable]
    public class TreasureChest{
        public Vector3 pos;
        public int timer;
    }

    [Serializable]
    public class ActionBarSlot{
        public int slotId;
        public int itemId;
        public UI_ActionBar.SlotType slotType;
    }

    [Serializable]
    public class SavedCharacterCustomization{
        public int hairStyle;
        public int beardStyle;
        public int defaultTorso;
        public int defaultLegs;
        public int defaultBoots;
        public Color hairColor;
        public Color skinColor;
    }

    /// <summary>
    /// Set by the first Awake; any later instance disables itself.
    /// </summary>
    public static SaveHandler instance;

    /// <summary>
    /// Save used by LateStart when no selectedSaveName is set. It is "EditorSave" unless
    /// PlayerPrefs holds DevSaveName.
    /// </summary>
    public string devSaveName;

    /// <summary>
    /// Every save read from disk or created this session. Names can repeat: GetSave then picks the
    /// one with the highest playTime, while LoadGame and DeleteSave act on a particular entry.
    /// </summary>
    public List<Save> saves = new List<Save>();
    public const int SaveVersion = 3;

    /// <summary>
    /// Save that SaveGame writes into and LoadGame fills from; it may be null until a save is
    /// created or loaded.
    /// </summary>
    public Save currentSave;

    /// <summary>
    /// True once LateStart has finished its one-time load. It is set at once in the MainMenu scene,
    /// so no automatic load happens there.
    /// </summary>
    public bool lateStart;
    public string selectedSaveName;
    /// <summary>
    /// Seconds LateStart waits before loading; Awake sets it to 1 and LateStart counts it down by
    /// frame time.
    /// </summary>
    public float lateStartTimer;
    /// <summary>
    /// Set only at the end of LoadGame. CanSave, the autosave tick and the quit save all need it
    /// true.
    /// </summary>
    public bool loaded;
    /// <summary>
    /// Counted down once per Tick1000 call. It starts at 0, so the first tick after loading already
    /// tries to save, and each attempt resets it to 5.
    /// </summary>
    private float autoSaveTimer;

    /// <summary>
    /// Path of the last save file LoadSaves could not read; each bad file overwrites the previous
    /// one.
    /// </summary>
    public string corruptSavePath = "";
    public bool corruptSaveFound;

    /// <summary>
    /// Counted up by Tick1000 and reset to zero after each completed SaveGame; it drives the
    /// autosave warning.
    /// </summary>
    public int secondsSinceLastSave;

    /// <summary>
    /// Raised near the end of LoadGame with the loaded save, before loaded becomes true.
    /// </summary>
    public static event Action<Save> onSaveLoaded;

    /// <summary>
    /// Schedules backups and, on the first instance only, loads saves and starts the tick.
    /// ManageBackupsPerSave runs on every Awake.
    /// </summary>
    void Awake(){
        // The backup period comes from PlayerPrefs in seconds, otherwise 300; the first backup
        // waits one full period. This runs before the singleton check, so a duplicate instance
        // schedules it too.
        if(PlayerPrefs.HasKey("BackupFrequency")){
            InvokeRepeating("BackupSave", PlayerPrefs.GetInt("BackupFrequency"), PlayerPrefs.GetInt("BackupFrequency"));
        }
        else{
            InvokeRepeating("BackupSave", 300, 300);
        }
        
        devSaveName = "EditorSave";
        if(PlayerPrefs.HasKey("DevSaveName")){devSaveName= PlayerPrefs.GetString("DevSaveName");}
        // Only the first instance loads data; any later one is disabled below.
        if(instance == null){
            // Clearing first means the list holds only what LoadSaves reads in this call.
            saves.Clear();
            LoadSaves();
            // Runs after LoadSaves so that SaveExists can skip legacy saves whose names are
            // already loaded.
            ImportLegacyCloudSaves();
            instance = this;
            lateStartTimer = 1;
            // Null when no save named devSaveName exists yet; LateStart then creates one.
            currentSave = GetSave(devSaveName);
            // Creates a per-install GUID once and keeps it in PlayerPrefs.
            if(!PlayerPrefs.HasKey("CBUID")){
                PlayerPrefs.SetString("CBUID", Guid.NewGuid().ToString());
            }
            // Tick1000 starts after 2 seconds and then runs every second.
            InvokeRepeating("Tick1000", 2, 1);
            // In the menu scene the object survives scene changes and lateStart is set now, so
            // LateStart never loads anything; loading is left to other callers of LoadGame.
            if(gameObject.scene.name == "MainMenu"){
                DontDestroyOnLoad(gameObject);
                lateStart = true;
            }
        }
        else{enabled = false;}

        ManageBackupsPerSave();
    }

    /// <summary>
    /// Prunes each save's backups in the Backups folder by age and creation time. Files are grouped
    /// by the name between the first and second dash, then sorted newest first, and the ten newest
    /// are always kept. Of the rest, one file is kept per quarter hour if it is up to two hours
    /// old, per hour if it is up to seven days old, and per calendar day beyond that. A bucket
    /// already taken by one of the ten newest counts as filled, and every file not kept is deleted.
    /// </summary>
    private void ManageBackupsPerSave()
    {
        string path = Application.persistentDataPath + "/Data/Saves/Backups/";
        // Nothing to prune when no backup has been written yet.
        if (!Directory.Exists(path)) return;

        // Matches the "bu-<name>-<guid>.txt" names written by BackupSave.
        string[] files = Directory.GetFiles(path, "bu-*.txt");
        Dictionary<string, List<string>> filesBySaveName = new Dictionary<string, List<string>>();

        // Group backup files by saveName
        foreach (string file in files)
        {
            string[] parts = Path.GetFileName(file).Split('-');
            // For "bu-Hero-<guid>.txt" the split yields "bu", "Hero" and the GUID parts, so the
            // key is "Hero". A name that itself contains a dash, such as "My-Hero", is grouped
            // under "My".
            string saveName = parts.Length > 2 ? parts[1] : string.Empty;

            if (!filesBySaveName.ContainsKey(saveName))
            {
                filesBySaveName[saveName] = new List<string>();
            }
            filesBySaveName[saveName].Add(file);
        }

        // Backups up to two hours old are bucketed by quarter hour, and those up to seven days old
        // by hour.
        TimeSpan timeFifteenMinAgo = TimeSpan.FromHours(2);
        TimeSpan timeAnHourAgo = TimeSpan.FromDays(7);
        // Local time, matching the local times returned by File.GetCreationTime.
        DateTime currentTime = DateTime.Now;

        // Process each group
        foreach (var saveGroup in filesBySaveName)
        {
            string saveName = saveGroup.Key;
            // The list is sorted in place, so Take and Skip below split it into the newest ten and
            // the rest.
            List<string> backups = saveGroup.Value;

            // Sort descending by creation time
            backups.Sort((a, b) => File.GetCreationTime(b).CompareTo(File.GetCreationTime(a)));

            // Always keep the 10 most recent backups for this save
            List<string> recentBackups = backups.Take(10).ToList();
            // Holds every file that survives; anything not added here is deleted in the last loop.
            HashSet<string> keepList = new HashSet<string>(recentBackups);

            // Dates for tracking 15-minute and 1-hour interval backups
            HashSet<DateTime> fifteenMinDates = new HashSet<DateTime>();
            // One set per bucket size; a bucket date present in a set means that period already
            // has a kept backup.
            HashSet<DateTime> oneHourDates = new HashSet<DateTime>();
            HashSet<DateTime> oneDayDates = new HashSet<DateTime>();

            // Evaluate the 10 most recent backups
            foreach (string file in recentBackups)
            {
                // The ten newest are kept regardless; this loop only marks their buckets as
                // occupied.
                DateTime creationTime = File.GetCreationTime(file);
                TimeSpan age = currentTime - creationTime;

                if (age <= timeFifteenMinAgo)
                {
                    // The minute is rounded down to a multiple of 15, so a backup made at 14:37
                    // falls in the 14:30 bucket.
                    DateTime fifteenMinDate = new DateTime(creationTime.Year, creationTime.Month, creationTime.Day, creationTime.Hour, (creationTime.Minute / 15) * 15, 0);
                    fifteenMinDates.Add(fifteenMinDate);
                }
                else if (age <= timeAnHourAgo)
                {
                    DateTime hourDate = new DateTime(creationTime.Year, creationTime.Month, creationTime.Day, creationTime.Hour, 0, 0);
                    oneHourDates.Add(hourDate);
                }
                else
                {
                    DateTime dayDate = new DateTime(creationTime.Year, creationTime.Month, creationTime.Day, 0, 0, 0);
                    oneDayDates.Add(dayDate);
                }
            }

            // Process remaining backups for additional retention rules
            foreach (string file in backups.Skip(10))
            {
                // Files arrive newest first, so the first file seen for an open bucket is the
                // newest one left, and it is the one kept.
                DateTime creationTime = File.GetCreationTime(file);
                TimeSpan age = currentTime - creationTime;

                if (age <= timeFifteenMinAgo)
                {
                    DateTime fifteenMinDate = new DateTime(creationTime.Year, creationTime.Month, creationTime.Day, creationTime.Hour, (creationTime.Minute / 15) * 15, 0);
                    // Later, older files in the same quarter hour find the bucket taken and are
                    // left out of keepList.
                    if (!fifteenMinDates.Contains(fifteenMinDate))
                    {
                        fifteenMinDates.Add(fifteenMinDate);
                        keepList.Add(file);
                    }
                }
                else if (age <= timeAnHourAgo)
                {
                    DateTime hourDate = new DateTime(creationTime.Year, creationTime.Month, creationTime.Day, creationTime.Hour, 0, 0);
                    if (!oneHourDates.Contains(hourDate))
                    {
                        oneHourDates.Add(hourDate);
                        keepList.Add(file);
                    }
                }
                else
                {
                    DateTime dayDate = new DateTime(creationTime.Year, creationTime.Month, creationTime.Day, 0, 0, 0);
                    if (!oneDayDates.Contains(dayDate))
                    {
                        oneDayDates.Add(dayDate);
                        keepList.Add(file);
                    }
                }
            }

            // Delete files that are not in the keep list
            foreach (string file in backups)
            {
                // A failed delete is only logged, so one locked file does not stop the rest of the
                // cleanup.
                if (!keepList.Contains(file))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning($"Could not delete backup: {file} reason: {ex.Message} uwu gomen ✨😢🍥");
                    }
                }
            }
        }
    }



    public Save GetCurrentSave(){
        return currentSave;
    }

    void OnDestroy(){
    }

    /// <summary>
    /// Runs from Update. After lateStartTimer has counted down from 1 second it loads
    /// selectedSaveName, or falls back to devSaveName, and creates that save first if it is
    /// missing. lateStart is set before loading, so the load happens once.
    /// </summary>
    private void LateStart(){
        if(lateStart == false){
            if(lateStartTimer <= 0){
                lateStart = true;
                // Both null and empty selections fall through to the dev save.
                if(selectedSaveName != null && selectedSaveName != ""){
                    LoadGame(selectedSaveName);
                    Debug.Log("SelectedSave " + selectedSaveName);
                }
                else{
                    if (SaveExists(devSaveName))
                    {
                        LoadGame(devSaveName);
                    }
                    else
                    {
                        // CreateNewSave only builds the save in memory; LoadGame then applies it
                        // to the game.
                        CreateNewSave(devSaveName);
                        LoadGame(devSaveName);
                        Debug.Log("Editorsave not found");
                    }
                }
            }
            else if(lateStartTimer > 0){
                // At 60 frames per second this takes about 60 frames to reach zero.
                lateStartTimer -= 1 * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// vars[0] must be a Save. The same array is passed on, so DeleteSave receives it only if the
    /// player confirms.
    /// </summary>
    public void AttemptDeleteSave(object[] vars){
        Save s = (Save)vars[0];
        UI_Notifications.instance.ShowTwoButtonsConfirmation("Are you sure you want to delete this save?", "Yes", "No", DeleteSave, vars);
        UI_RightClickMenu.instance.Deactivate();
    }

    /// <summary>
    /// Keeps a plain JSON copy of the save in DeletedSaves under a unique name, deletes the save's
    /// file and any legacy file, removes it from the list and refreshes the menu's save list. The
    /// PlayerPrefs entry RPGSave is rewritten afterwards.
    /// </summary>
    public void DeleteSave(object[] vars){
        Save s = (Save)vars[0];
        string json = JsonUtility.ToJson(s);
        // The GUID makes the name unique even when the same save name is deleted more than once.
        string uniqueId = "deletedSave-" + s.saveName + "-" + System.Guid.NewGuid().ToString() + ".txt";

        // Make sure any previous file does not exist
        if (!Directory.Exists(Application.persistentDataPath + "/Data/Saves/DeletedSaves")) Directory.CreateDirectory(Application.persistentDataPath + "/Data/Saves/DeletedSaves");
        if (File.Exists(Application.persistentDataPath + "/Data/Saves/DeletedSaves/" + uniqueId))
        {
            File.Delete(Application.persistentDataPath + "/Data/Saves/DeletedSaves/" + uniqueId);
        }

        // Write new file into a different folder so it won't get loaded later
        StreamWriter deletedSaveFile = File.CreateText(Application.persistentDataPath + "/Data/Saves/DeletedSaves/" + uniqueId);
        // Written unencrypted, unlike the main save files.
        deletedSaveFile.WriteLine(json);
        deletedSaveFile.Close();

        if (File.Exists(GetSaveFilePath(s.saveName)))
        {
            File.Delete(GetSaveFilePath(s.saveName));
            Debug.Log("deleting " + s.saveName);
        }
        else
        {
            Debug.Log("save doesn't exist " + GetSaveFilePath(s.saveName));
        }

        if (File.Exists(GetLegacyCloudSaveFilePath(s.saveName)))
        {
            File.Delete(GetLegacyCloudSaveFilePath(s.saveName));
        }

        // Removes this exact Save object; other saves with the same name stay in the list.
        saves.Remove(s);
        UI_MainMenu.instance.AddSaves();
        string savesJson = JsonUtility.ToJson(saves);
        PlayerPrefs.SetString("RPGSave", savesJson);
    }

    /// <summary>
    /// Returns the save with this name that has the most playTime, or null if there is none.
    /// Starting at -1 lets a save with 0 seconds qualify, and on a tie the earlier entry stays. For
    /// two "Hero" saves with 100 and 250 seconds, the 250 one is returned.
    /// </summary>
    public Save GetSave(string saveName){
        Save save = null;
        int maxPlaytime = -1;
        foreach(Save s in saves){
            if(s.saveName == saveName && s.playTime > maxPlaytime){
                maxPlaytime = s.playTime;
                save = s;
            }
        }

        return save;
    }

    public bool SaveExists(string saveName){
        foreach(Save s in saves){
            if(s.saveName == saveName){
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds a new save with fixed starting values, makes it currentSave and adds it to the list,
    /// but only if no save with this name exists. The file is first written by a later SaveGame.
    /// When the name is taken, a notification is shown and currentSave is left unchanged.
    /// </summary>
    public void CreateNewSave(string saveName){
        bool saveExists = false;
        foreach(Save s in saves){
            if(s.saveName == saveName){
                saveExists = true;
            }
        }
        if(!saveExists){
            currentSave = new Save();
            currentSave.saveVersion = SaveVersion;
            currentSave.saveName = saveName;
            currentSave.playerHealth = 20f;
            currentSave.playerMana = 20f;
            currentSave.playerSpecPower = 100f;
            currentSave.uniqueSaveId = System.Guid.NewGuid().ToString();
            // Local short date, so its format follows the machine's culture settings.
            currentSave.createdDate = System.DateTime.Now.ToShortDateString();
            currentSave.unlockedWayshrines = new List<int>{1, 2, 4};
            currentSave.playerPosition = new Vector3(1654.6f, 34.99969f, 153.7f);
            currentSave.notepadNotes = new List<string>{"Found a bug? Please report it in Options > Report a bug", "Join us on Discord!\nstudio.example/Discord"};
            currentSave.bankSlots = new List<DBItemSlot> {new DBItemSlot{itemId = 131, slotId = -1, itemAmount = 50}, new DBItemSlot{itemId = 169, slotId = -1, itemAmount = 3}};

            currentSave.savedCharacterCustomization = new SavedCharacterCustomization{
                beardStyle = 3,
                hairStyle = 4,
                hairColor = new Color(0.101960786f, 0.101960786f, 0.101960786f),
                skinColor = new Color(0.30980393f, 0.28235295f, 0.23921569f)
            };

            // Start Poh Furniture
            currentSave.pohFurniture = new List<DBSavedPOHFurniture>{
                new DBSavedPOHFurniture{uniqueHouseId = 5, itemId = 1765, pos = new Vector3(1057.5f, 33.33f, 380.5f), rot = -135, uniqueId = System.Guid.NewGuid().ToString()},
                new DBSavedPOHFurniture{uniqueHouseId = 5, itemId = 1756, pos = new Vector3(1054.5f, 33.33f, 381.5f), rot = 135, uniqueId = System.Guid.NewGuid().ToString()},
                new DBSavedPOHFurniture{uniqueHouseId = 5, itemId = 1781, pos = new Vector3(1054.5f, 33.33f, 380.5f), rot = 0, uniqueId = System.Guid.NewGuid().ToString()},
                new DBSavedPOHFurniture{uniqueHouseId = 5, itemId = 1783, pos = new Vector3(1057.5f, 33.33f, 378.5f), rot = 0, uniqueId = System.Guid.NewGuid().ToString()},
                new DBSavedPOHFurniture{uniqueHouseId = 5, itemId = 1787, pos = new Vector3(1057.5f, 33.33f, 378.5f), rot = 0, uniqueId = System.Guid.NewGuid().ToString()}
            };
            // End of Poh Furniture

            CheckSaveForNullValuesAndShit(currentSave);
            // Added to the in-memory list only; LoadGame can now find it by name.
            saves.Add(currentSave);
            Debug.Log("creating new save " + currentSave.saveName);
        }
        else{
            UI_Notifications.instance.ShowDefaultNotification("Save already exists", 0);
        }
    }

    /// <summary>
    /// Repairs a save that lacks a unique id or customization, using the same default styles and
    /// colors as CreateNewSave. It runs on every created and every loaded save.
    /// </summary>
    private void CheckSaveForNullValuesAndShit(Save s)
    {
        if (s.uniqueSaveId == null || s.uniqueSaveId == "")
        {
            s.uniqueSaveId = System.Guid.NewGuid().ToString();
        }

        if (s.savedCharacterCustomization == null)
        {
            Debug.Log("Save file error: Customization settings missing");
            s.savedCharacterCustomization = new SavedCharacterCustomization
            {
                beardStyle = 3,
                hairStyle = 4,
                hairColor = new Color(0.101960786f, 0.101960786f, 0.101960786f),
                skinColor = new Color(0.30980393f, 0.28235295f, 0.23921569f)
            };
        }
    }

    /// <summary>
    /// Saving is blocked until a game is loaded and while dialogue, character creation, a
    /// cinematic, disabled input or queued player commands are active.
    /// </summary>
    private bool CanSave(){
        // Things that block saving from immediately happening
        if(!loaded){return false;}
        if(DialogueHandler.instance.dialogueActive){return false;}
        if(UI_CharacterCreation.instance.active){return false;}
        if(CinematicMaster3000.instance.CinematicActive()){return false;}
        // More than one queued command blocks saving. A single command is allowed only when it is
        // a Command_Move, so walking does not prevent an autosave.
        if(Player.instance.commands.commandList.Count > 1){return false;}
        else if(Player.instance.commands.commandList.Count == 1 && Player.instance.commands.commandList[0] is PlayerCommands.Command_Move == false){return false;}
        if(Player.instance.inputs.disableInput){return false;}
        return true;
    }

    /// <summary>
    /// Saves on quit when a game is loaded and DisableQuitSave is absent or 0. A dead player is
    /// respawned first so the stored state is alive, and commands are cleared so CanSave's command
    /// checks pass. AutoSave still returns without saving if the autosave option is off.
    /// </summary>
    public void OnApplicationQuit(){
        if(loaded == true){
            if(!PlayerPrefs.HasKey("DisableQuitSave") || PlayerPrefs.GetInt("DisableQuitSave") == 0){
                if(Player.instance.dead){
                    Player.instance.health.PlayerRespawn();
                }
                Player.instance.commands.ClearCommands();
                if(CanSave()){
                    AutoSave(true);
                }
            }
        }
    }

    /// <summary>
    /// Runs once per second. It counts seconds since the last save, warns in chat when saving has
    /// stalled, and tries an autosave every fifth tick once a game is loaded.
    /// </summary>
    private void Tick1000()
    {
        if (Player.instance != null)
        {
            // Time spent in dialogue, where saving is blocked, is not counted.
            if (!DialogueHandler.instance.dialogueActive)
            {
                secondsSinceLastSave++;
            }
            // After 600 seconds without a save the warning repeats every 5 seconds: at 605, 610
            // and so on, but not at 601.
            if(secondsSinceLastSave > 600 && secondsSinceLastSave % 5 == 0){
                string message = "<color=red>Warning: It looks like the game hasn't been able to autosave for a while. Please restart the game, and if the problem continues, contact the developers for help.</color>";
                UI_Chatbox.instance.AddChatMessage(message, UI_Chatbox.MessageType.system);
            }
        }

        if (loaded)
        {
            autoSaveTimer--;
            // The timer is reset to 5 whether or not CanSave passes, so a blocked save is tried
            // again five ticks later.
            if(autoSaveTimer <= 0){
                autoSaveTimer = 5;
                if(CanSave())
                {
                    AutoSave(true);
                }
            }
        }
    }

    /// <summary>
    /// When the autosave option is off this does nothing, even when forced; with no options object
    /// it goes ahead. force skips the timer check, but CanSave must still pass.
    /// </summary>
    public void AutoSave(bool force = false){
        if(GameplayOptions.instance.options != null && GameplayOptions.instance.options.autoSave == false){
            return;
        }
        if(force || autoSaveTimer <= 0){
            if(CanSave()){
                autoSaveTimer = 5;
                SaveGame();
            }
        }
    }
    
    /// <summary>
    /// Copies live game state from the player and every handler into currentSave, then replaces the
    /// save file with the encrypted JSON. Some lists are rebuilt entry by entry into save types,
    /// and others are taken directly from their handlers.
    /// </summary>
    public void SaveGame()
    {
        if (currentSave == null)
        {
            // A game started without any save gets one named SavedGame.
            CreateNewSave("SavedGame");
        }

        currentSave.playerPosition = Player.instance.transform.position;
        currentSave.playerHealth = Player.instance.currentHealth;
        currentSave.playerMana = Player.instance.currentMana;
        currentSave.playerSpecPower = Player.instance.currentSpecialPower;
        // Cleared first so cooldowns from an earlier save are not kept; a cooldown of 4.9 seconds
        // is dropped and one of 12 is kept.
        currentSave.abilityCooldowns.Clear();
        foreach (AbilityHandler.AbilityCooldown cd in Player.instance.attacks.abilityCooldowns)
        {
            // Don't save cooldowns that are under 5 seconds
            if (cd.cooldown > 5)
            {
                currentSave.abilityCooldowns.Add(new DBAbilityCooldown { abilityId = cd.abilityId, cooldown = cd.cooldown });
            }
        }
        currentSave.starBonuses.Clear();
        foreach (BonusStars.StarCounter sb in BonusStars.instance.starCounters)
        {
            currentSave.starBonuses.Add(new DBSavedStarBonus { pos = sb.pos, timer = sb.timer });
        }
        currentSave.actionBarSlots.Clear();
        foreach (UI_ActionBar.Slot slot in UI_ActionBar.instance.slots)
        {
            currentSave.actionBarSlots.Add(new ActionBarSlot { itemId = slot.itemId, slotId = slot.slotId, slotType = slot.slotType });
        }
        currentSave.respawningNpcs = NPCHandler.instance.SaveRespawningNpcs();
        currentSave.respawningLoot = LootHandler.instance.SaveRespawningLoot();
        currentSave.respawningResources = HarvestablesHandler.instance.respawning;
        currentSave.shopStocks = ShopHandler.instance.shopStocks;
        currentSave.savedPositionStates = PositionStatesHandler.instance.savedPositionStates;

        currentSave.inventorySlots = UI_Inventory.instance.Save();
        currentSave.skills = Player.instance.levels.GetSkills();
        currentSave.equipment = Player.instance.equipment.equipmentSlots;

        // The quest, variable and timer lists are rebuilt from the handler on each save.
        currentSave.quests.Clear();
        foreach (QuestHandler.Quest q in QuestHandler.instance.quests)
        {
            currentSave.quests.Add(new Quest { questId = q.questId, phase = q.currentPhase, failedAtPhase = q.failedAtPhase, failed = q.failed });
        }
        currentSave.questvars.Clear();
        foreach (QuestHandler.QuestVariable qvar in QuestHandler.instance.questVariables)
        {
            currentSave.questvars.Add(new QuestVar { questId = qvar.questId, varId = qvar.varId, value = qvar.valueInt });
        }
        currentSave.questTimers.Clear();
        foreach (QuestHandler.QuestTimer t in QuestHandler.instance.questTimers)
        {
            // Timers that have run down to zero are not stored.
            if (t.currentTime > 0)
            {
                currentSave.questTimers.Add(new DBQuestTimer { questId = t.questId, timerId = t.timerId, time = t.time, timer = t.currentTime });
            }
        }

        currentSave.learnedAbilities = Player.instance.attacks.learnedAbilities;
        currentSave.unlockedWayshrines.Clear();
        foreach (int i in FastTravel.instance.unlockedLocations)
        {
            currentSave.unlockedWayshrines.Add(i);
        }
        currentSave.unlockedFastTravelPortals.Clear();
        foreach (int i in FastTravelPortals.instance.unlockedLocations)
        {
            currentSave.unlockedFastTravelPortals.Add(i);
        }
        currentSave.unlockedBestiary.Clear();
        foreach (int i in UI_Bestiary.instance.unlockedNpcs)
        {
            currentSave.unlockedBestiary.Add(i);
        }

        currentSave.lastWorldPosition = RespawnPointHandler.instance.lastWorldPosition;
        // "Unknown" is stored when no map is active.
        currentSave.location = MapsHandler.instance.GetMap() != null ? MapsHandler.instance.GetMap().name : "Unknown";
        currentSave.eventLog = JalvetraEventLogger.Instance.eventLog;
        currentSave.lockedSalvageItems = Handlers.SalvagingHandler.instance.lockedItems;
        currentSave.openStorageBags = UI_StorageBagHandler.instance.SaveOpenStorageBagIds();
        currentSave.openTab = UI_BottomRightTabs.instance.currentTab;
        currentSave.pohFurniture = PlayerHouseHandler.instance.SaveFurniture();
        currentSave.followerId = Player.instance.followers.followerId;
        currentSave.unlockedAmbusherRewards = UI_AmbusherRewards.instance.unlockedRewards;
        currentSave.pohRuneTeleporterLocation = POHRuneTeleporter.instance.savedPosition;
        currentSave.actionBarRows = UI_ActionBar.instance.rows;
        currentSave.uniqueIdLootCounter = LootHandler.instance.uniqueIdCounter;
        currentSave.itemsDroppedOnDeathMultiplier = RespawnPointHandler.instance.itemsDroppedOnDeathMultiplier;
        currentSave.itemsDroppedOnDeathMultiplierTimer = RespawnPointHandler.instance.itemsDroppedOnDeathMultiplierTimer;
        currentSave.scavengerShopItems = ScavengerShopHandler.instance.Save();
        currentSave.shownTutorialTips = UI_TutorialTips.instance.shownTips;
        currentSave.unlockedPOHs = PlayerHouseHandler.instance.unlockedHouses;
        currentSave.unlockedCraftingRecipes = CraftingHandler.instance.unlockedCraftingRecipes;
        currentSave.playTime = GameHandler.instance.playTime;
        currentSave.notepadNotes = UI_Notepad.instance.notes;
        currentSave.completedArtisanOrders = ArtisanOrdersHandler.instance.completedTasks;
        currentSave.trackedQuestId = UI_QuestTracker.instance.currentQuestId;
        currentSave.bankSlots = UI_Bank.instance.Save();
        currentSave.deathLocationPosition = RespawnPointHandler.instance.showDeathLocationPosition;
        currentSave.deathLocationTimer = RespawnPointHandler.instance.showDeathLocationTimer;

        currentSave.savedSpawnedLoot.Clear();
        foreach (LootHandler.LootSpawner lootSpawner in LootHandler.instance.lootSpawners)
        {
            // Null entries and static spawners are skipped; only the other spawners' loot is
            // stored.
            if (lootSpawner != null && !lootSpawner.isStaticLootSpawner)
            {
                currentSave.savedSpawnedLoot.Add(new SavedSpawnedLoot { uniqueId = lootSpawner.uniqueId, itemId = lootSpawner.itemId, itemAmount = lootSpawner.amount, pos = lootSpawner.pos, scene = lootSpawner.scene, deathtimer = lootSpawner.deathTimer, originalInventorySlotId = lootSpawner.originalInventorySlotId, deathDroppedEquipment = lootSpawner.deathDroppedEquipment, originalEquipmentSlotId = lootSpawner.originalEquipmentSlotId });
            }
        }
        currentSave.treasureChests.Clear();
        foreach (TreasureChestHandler.RespawningChest rc in TreasureChestHandler.instance.respawningChests)
        {
            currentSave.treasureChests.Add(new TreasureChest { timer = rc.respawnTimer, pos = rc.pos });
        }

        currentSave.npcVariables = NPCVariables.instance.npcVariables;
        currentSave.randomVariables = Variables.instance.variables;

        // A new list is made each save, holding only buffs marked saved.
        currentSave.buffs = new List<DBBuff>();
        foreach (UnitBuffs.Buff b in Player.instance.buffs.buffs)
        {
            if (b.saved)
            {
                currentSave.buffs.Add(new DBBuff(b));
            }
        }

        // Appearance is read back from the equipment loader, not from the earlier customization in
        // the save.
        CBEQLoader loader = Player.instance.equipment.equipmentLoader;
        currentSave.savedCharacterCustomization = new SavedCharacterCustomization
        {
            hairColor = loader.hairColor,
            hairStyle = loader.hairStyle,
            beardStyle = loader.beardStyle,
            skinColor = loader.skinColor,
        };
        currentSave.unlockedTraits = Traits.instance.unlockedTraits;
        currentSave.achievements = AchievementHandler.instance.unlockedAchievements;
        currentSave.claimedAchievementRewards = AchievementHandler.instance.claimedRewards;
        currentSave.permanentStatBoosts = PermanentStatBoostsHandler.instance.SaveGame();
        currentSave.cloudSave = false;

        // The JSON is built only after every field above has been assigned.
        string json = JsonUtility.ToJson(currentSave);

        if (!System.IO.Directory.Exists(GetSavesPath()))
            System.IO.Directory.CreateDirectory(GetSavesPath());

        // Deleting first means the file holds only the new contents even if the write below fails
        // part way.
        if (System.IO.File.Exists(GetSaveFilePath(currentSave.saveName)))
        {
            System.IO.File.Delete(GetSaveFilePath(currentSave.saveName));
        }

        System.IO.StreamWriter file = System.IO.File.CreateText(GetSaveFilePath(currentSave.saveName));

        // Main save files are encrypted; LoadSaves and ImportLegacyCloudSaves decrypt them with
        // Utils.Decrypt.
        file.WriteLine(Utils.Encrypt(json));
        file.Close();

        // Reset only after the file is written, so the stall warning in Tick1000 tracks real
        // saves.
        secondsSinceLastSave = 0;
    }

    /// <summary>
    /// Reads every .txt file directly in the Saves folder; GetFiles is not recursive, so the
    /// Backups and DeletedSaves subfolders are skipped. Each file is decrypted and parsed. Empty
    /// files, files that fail to parse and saves without a name are flagged as corrupt instead of
    /// being added. The list is not cleared here; Awake does that first.
    /// </summary>
    public void LoadSaves()
    {
        string path = GetSavesPath();

        if (!System.IO.Directory.Exists(path))
            System.IO.Directory.CreateDirectory(path);

        string[] files = System.IO.Directory.GetFiles(path);
        foreach (string f in files)
        {
            if (f.EndsWith(".txt"))
            {
                bool badSaveFile = false;
                string json = System.IO.File.ReadAllText(f);
                // An empty file counts as corrupt without trying to decrypt it.
                if (json != "")
                {
                    try {
                        Save save = JsonUtility.FromJson<Save>(Utils.Decrypt(json));
                        if (save != null && save.saveName != null && save.saveName != "")
                        {
                            saves.Add(save);
                        }
                        else
                        {
                            badSaveFile = true;
                        }
                    }
                    catch
                    {
                        Debug.Log("Failed to read save " + f);
                        badSaveFile = true;
                    }
                }
                else
                {
                    badSaveFile = true;
                }
                if (badSaveFile)
                {
                    // Only the last bad file's path is kept.
                    corruptSaveFound = true;
                    corruptSavePath = f;
                }
            }
        }
    }

    /// <summary>
    /// Copies saves from the legacy CloudSaves folder under the data path into the local Saves
    /// folder as encrypted files, adds them to the list and backs each one up. A save is skipped
    /// when its name is empty, already loaded or already has a local file. Any exception skips that
    /// file silently, and the legacy files are left in place.
    /// </summary>
    public void ImportLegacyCloudSaves()
    {
        string path = GetLegacyCloudSavesPath();
        if (!System.IO.Directory.Exists(path))
            return;
        string[] files = System.IO.Directory.GetFiles(path);
        foreach (string f in files)
        {
            if (f.EndsWith(".txt"))
            {
                string json = System.IO.File.ReadAllText(f);
                try
                {
                    Save save = JsonUtility.FromJson<Save>(Utils.Decrypt(json));
                    if (save == null || save.saveName == null || save.saveName == "" || SaveExists(save.saveName) || File.Exists(GetSaveFilePath(save.saveName)))
                        continue;
                    save.cloudSave = false;
                    if (!Directory.Exists(GetSavesPath()))
                        Directory.CreateDirectory(GetSavesPath());
                    StreamWriter moveFile = File.CreateText(GetSaveFilePath(save.saveName));
                    moveFile.WriteLine(Utils.Encrypt(JsonUtility.ToJson(save)));
                    moveFile.Close();
                    saves.Add(save);
                    // BackupSave writes nothing while Player.instance is null.
                    BackupSave(save);
                }
                catch {
                }
            }
        }
    }

    /// <summary>
    /// Kept as an entry point; it now only runs the legacy import.
    /// </summary>
    public void LoadCloudSaves()
    {
        // Cloud saves are no longer used, only local saves
        ImportLegacyCloudSaves();
    }

    public static string GetSavesPath()
    {
        return Path.Combine(Application.persistentDataPath, "Data", "Saves");
    }

    public static string GetLegacyCloudSavesPath()
    {
        return Path.Combine(Application.dataPath, "Data", "CloudSaves");
    }

    /// <summary>
    /// The save name is used directly as the file name, plus ".txt".
    /// </summary>
    public static string GetSaveFilePath(string saveName)
    {
        return Path.Combine(GetSavesPath(), saveName + ".txt");
    }
    public static string GetLegacyCloudSaveFilePath(string saveName)
    {
        return Path.Combine(GetLegacyCloudSavesPath(), saveName + ".txt");
    }

    /// <summary>
    /// Makes the first save with this name current, repairs missing values and pushes every stored
    /// value into the game's handlers. It then places the player, runs the intro when needed,
    /// raises onSaveLoaded, marks the game loaded and writes a backup. Many entries are appended to
    /// the handlers' existing lists instead of replacing them, so the handlers are expected to
    /// start empty. If no save matches, currentSave stays as it was.
    /// </summary>
    public void LoadGame(string saveName)
    {
        foreach(Save s in saves){
            if(s.saveName == saveName){
                currentSave = s;
                break;
            }
        }

        CheckSaveForNullValuesAndShit(currentSave);

        Variables.instance.variables = currentSave.randomVariables;
        Player.instance.Teleport(currentSave.playerPosition);
        GameHandler.instance.playTime = currentSave.playTime;
        NPCHandler.instance.LoadRespawningNpcs(currentSave.respawningNpcs);
        LootHandler.instance.LoadRespawningLoot(currentSave.respawningLoot);
        HarvestablesHandler.instance.respawning = currentSave.respawningResources;
        ShopHandler.instance.LoadShopStocks(currentSave.shopStocks);
        PlayerHouseHandler.instance.LoadFurniture(currentSave.pohFurniture);
        AchievementHandler.instance.UpdateData();
        UI_ActionBar.instance.Load(currentSave.actionBarRows);
        RespawnPointHandler.instance.lastWorldPosition = currentSave.lastWorldPosition;
        RespawnPointHandler.instance.itemsDroppedOnDeathMultiplier = currentSave.itemsDroppedOnDeathMultiplier;
        RespawnPointHandler.instance.itemsDroppedOnDeathMultiplierTimer = currentSave.itemsDroppedOnDeathMultiplierTimer;
        Player.instance.attacks.learnedAbilities = currentSave.learnedAbilities;
        ArtisanOrdersHandler.instance.completedTasks = currentSave.completedArtisanOrders;
        UI_Notepad.instance.notes = currentSave.notepadNotes;
        PlayerHouseHandler.instance.unlockedHouses = currentSave.unlockedPOHs;
        PositionStatesHandler.instance.savedPositionStates = currentSave.savedPositionStates;
        CraftingHandler.instance.unlockedCraftingRecipes = currentSave.unlockedCraftingRecipes;
        POHRuneTeleporter.instance.savedPosition = currentSave.pohRuneTeleporterLocation;
        LootHandler.instance.uniqueIdCounter = currentSave.uniqueIdLootCounter;
        UI_Bank.instance.LoadItems(currentSave.bankSlots);
        UI_Inventory.instance.LoadItems(currentSave.inventorySlots);
        ScavengerShopHandler.instance.Load(currentSave.scavengerShopItems);
        PermanentStatBoostsHandler.instance.Load(currentSave.permanentStatBoosts);
        UI_TutorialTips.instance.shownTips = currentSave.shownTutorialTips;
        RespawnPointHandler.instance.Load();
        Handlers.SalvagingHandler.instance.lockedItems = currentSave.lockedSalvageItems;
        JalvetraEventLogger.Instance.eventLog = currentSave.eventLog;
        UI_Chatbox.instance.LoadChatMessages(currentSave.chatMessages);
        // After the chat messages are passed to the chatbox, the stored list is cleared.
        if(currentSave.chatMessages != null){currentSave.chatMessages.Clear();}
        Player.instance.levels.LoadLevels(currentSave.skills);
        UI_AmbusherRewards.instance.unlockedRewards = currentSave.unlockedAmbusherRewards;


        // Runs after the respawning resources were assigned above.
        HarvestablesHandler.instance.RefreshRespawningResources();

        if(CBDebug.instance.debug){
            UI_Notifications.instance.ShowDefaultNotification("(debug)Loaded " + saveName + "(" + selectedSaveName + ")", 0);
        }


        // Star bonuses, cooldowns, quest timers, loot spawners and chests are appended to the
        // handlers' lists.
        foreach(DBSavedStarBonus sb in currentSave.starBonuses){
            BonusStars.instance.starCounters.Add(new BonusStars.StarCounter{pos = sb.pos, timer = sb.timer});
        }
        foreach(ActionBarSlot as1 in currentSave.actionBarSlots){
            if(as1.slotType == UI_ActionBar.SlotType.item){
                // Item slots and ability slots are restored through separate calls; other slot
                // types are skipped.
                UI_ActionBar.instance.DragItemToSlot(as1.slotId, as1.itemId);
            }
            else if(as1.slotType == UI_ActionBar.SlotType.ability){
                UI_ActionBar.instance.DragAbilityToSlot(as1.slotId, as1.itemId, true);
            }
        }
        foreach(DBAbilityCooldown adb in currentSave.abilityCooldowns){
            Player.instance.attacks.abilityCooldowns.Add(new AbilityHandler.AbilityCooldown{abilityId = adb.abilityId, cooldown = adb.cooldown});
        }
        foreach(int i in currentSave.unlockedBestiary){
            // Bestiary, portal and wayshrine ids are added only when missing, so ids already
            // unlocked are not duplicated.
            if(!UI_Bestiary.instance.unlockedNpcs.Contains(i)){
                UI_Bestiary.instance.unlockedNpcs.Add(i);
            }
        }
        // Called after the bestiary list is filled.
        UI_Bestiary.instance.ManualStart();
        foreach(int i in currentSave.unlockedFastTravelPortals){
            if(!FastTravelPortals.instance.unlockedLocations.Contains(i)){
                FastTravelPortals.instance.unlockedLocations.Add(i);
            }
        }
        foreach(int i in currentSave.unlockedWayshrines){
            if(!FastTravel.instance.unlockedLocations.Contains(i)){
                FastTravel.instance.unlockedLocations.Add(i);
            }
        }

        foreach(Quest q in currentSave.quests){
            // Looks up the quest by id and writes the saved phase and failure state onto it.
            QuestHandler.instance.GetQuest(q.questId).currentPhase = q.phase;
            QuestHandler.instance.GetQuest(q.questId).failedAtPhase = q.failedAtPhase;
            QuestHandler.instance.GetQuest(q.questId).failed = q.failed;
        }
        foreach(QuestVar q in currentSave.questvars){
            QuestHandler.instance.SetQuestVar(q.questId, q.varId, q.value);
        }
        foreach(DBQuestTimer qt in currentSave.questTimers){
            QuestHandler.instance.questTimers.Add(new QuestHandler.QuestTimer{questId = qt.questId, timerId = qt.timerId, time = qt.time, currentTime = qt.timer});
        }
        foreach(SavedSpawnedLoot l in currentSave.savedSpawnedLoot){
            LootHandler.instance.lootSpawners.Add(new LootHandler.LootSpawner{uniqueId = l.uniqueId, deathTimer = l.deathtimer, scene = l.scene, amount = l.itemAmount, itemId = l.itemId, pos = l.pos, originalInventorySlotId = l.originalInventorySlotId, deathDroppedEquipment = l.deathDroppedEquipment, originalEquipmentSlotId = l.originalEquipmentSlotId});
        }
        foreach(TreasureChest tc in currentSave.treasureChests){
            TreasureChestHandler.instance.respawningChests.Add(new TreasureChestHandler.RespawningChest{pos = tc.pos, respawnTimer = tc.timer});
        }

        NPCVariables.instance.npcVariables = currentSave.npcVariables;

        Player.instance.equipment.LoadCharacterCustomization(currentSave.savedCharacterCustomization);
        Player.instance.equipment.LoadEquipment(currentSave.equipment);
        UI_Spellbook.instance.UpdateAvailableSpells();
        UI_Abilities.instance.UpdateAvailableSpells();
        foreach(DBBuff dBuff in currentSave.buffs){
            UnitBuffs.Buff b = new UnitBuffs.Buff{uniqueId = dBuff.uniqueId, typeId = dBuff.typeId, amount = dBuff.amount, endTimer = dBuff.endTimer, frequency = dBuff.frequency, totalTime = dBuff.totalTime, frequencyTimer = dBuff.frequencyTimer, saved = true};
            Player.instance.buffs.buffs.Add(b);
            // Moves the counter past every loaded buff id. With saved ids 3 and 7 and a counter of
            // 0, it becomes 4 and then 8, so new buffs do not reuse a loaded id.
            if(Player.instance.buffs.uniqueIdCounter <= dBuff.uniqueId){
                Player.instance.buffs.uniqueIdCounter = dBuff.uniqueId + 1;
            }
            // The buff display's time is set to the buff's total time.
            UI_Buffs.instance.AddUnitBuff(Player.instance, b).time = dBuff.totalTime;
        }
        Traits.instance.LoadTraits(currentSave.unlockedTraits);

        // Current health, mana and special power are set after equipment and traits are loaded,
        // and the bars are then redrawn.
        Player.instance.currentHealth = currentSave.playerHealth;
        Player.instance.currentMana = currentSave.playerMana;
        Player.instance.currentSpecialPower = currentSave.playerSpecPower;
        UI_Healthbars.instance.UpdateUnitHealth(Player.instance);
        UI_Healthbars.instance.UpdateUnitMana(Player.instance);
        UI_Healthbars.instance.UpdateUnitSpecial(Player.instance);
        UI_HUD.instance.UpdateGlobesInstant();

        UI_QuestTracker.instance.Load(currentSave.trackedQuestId);

        // The save named Tutorial always starts at a fixed spot with the intro marked done. Any
        // other save plays cinematic 27 and moves the player once while introDone is false. The
        // flag is changed only in memory here and reaches disk with the next SaveGame.
        if(currentSave.saveName == "Tutorial"){
            currentSave.introDone = true;
            Player.instance.transform.position = new Vector3(2950, 30.05f, 1450);
        }
        else{
            if(!currentSave.introDone){
                CinematicMaster3000.instance.StartCinematic(27);
                Player.instance.transform.position = new Vector3(850, 55.05f, 1450);
                currentSave.introDone = true;
            }
        }

        UI_StorageBagHandler.instance.LoadOpenStorageBags(currentSave.openStorageBags);

        // Tab 0 is skipped; any other stored tab is reopened.
        if(currentSave.openTab != 0){
            UI_BottomRightTabs.instance.OpenTab(currentSave.openTab);
        }

        onSaveLoaded?.Invoke(currentSave);

        // From here on CanSave can pass, so autosaves and the quit save become possible.
        loaded = true;
        UI_FadeToBlack.instance.FadeOutOfBlack(0.3f);

        UI_Minimap.instance.AddQuestMarkersToWorldMap();
        // Every load writes a fresh backup of the loaded save.
        BackupSave(currentSave);
        Hotfixes.instance.AfterGameLoaded();
    }

    /// <summary>
    /// Parameterless overload, so InvokeRepeating("BackupSave") in Awake can call it by name.
    /// </summary>
    public void BackupSave()
    {
        BackupSave(currentSave);
    }

    /// <summary>
    /// Writes the save as plain JSON to Backups as "bu-&lt;name&gt;-&lt;guid&gt;.txt", the pattern
    /// ManageBackupsPerSave groups on. Nothing is written for a null save, a save without a name or
    /// while there is no Player instance.
    /// </summary>
    private void BackupSave(Save save){
        if(save != null && save.saveName != null && save.saveName != "" && Player.instance != null){
            string json = JsonUtility.ToJson(save);
            string uniqueId = "bu-" + save.saveName + "-" + Guid.NewGuid().ToString() + ".txt";

            if (!Directory.Exists(Application.persistentDataPath + "/Data/Saves/Backups")) Directory.CreateDirectory(Application.persistentDataPath + "/Data/Saves/Backups");
            // The GUID makes a clash unlikely; an existing file with the same name is replaced.
            if(File.Exists(Application.persistentDataPath + "/Data/Saves/Backups/" + uniqueId))
            {
                File.Delete(Application.persistentDataPath + "/Data/Saves/Backups/" + uniqueId);
            }

            StreamWriter file = File.CreateText(Application.persistentDataPath + "/Data/Saves/Backups/" + uniqueId);
            file.WriteLine(json);
            file.Close();
        }
    }

    /// <summary>
    /// Copies the save through a JSON round trip so the caller's save is not changed, then renames
    /// the copy to saveId and clears its notepad notes before returning its JSON.
    /// </summary>
    public string GetSaveJsonForBugReport(string saveId, Save save){
        Save reportSave = JsonUtility.FromJson<Save>(JsonUtility.ToJson(save));
        reportSave.saveName = saveId;
        reportSave.notepadNotes.Clear();
        return JsonUtility.ToJson(reportSave);
    }

    /// <summary>
    /// Removes the RPGSave PlayerPrefs entry and shows a notice; the save files on disk are not
    /// touched here.
    /// </summary>
    public void DeleteSaves(){
        PlayerPrefs.DeleteKey("RPGSave");
        UI_Notifications.instance.ShowDefaultNotification("Deleted all saves", 0);
    }
    

    /// <summary>
    /// Drives LateStart every frame until it has run its one load.
    /// </summary>
    void Update(){
        LateStart();
    }
}
