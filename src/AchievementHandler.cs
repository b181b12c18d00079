/*
 * Loads achievement definitions from an XML file into categories, subcategories and achievements,
 * each with requirements and rewards. It also keeps the list of unlocked ids and the claimed
 * reward ids, both of which UpdateData takes from the current save. ManualStart must run once: it
 * subscribes to quest updates, loads the definitions, counts them and schedules a scan every ten
 * seconds. Each scan checks the locked achievements spread over a few seconds and unlocks those
 * whose checks pass. Unlocking updates the save, queues a popup and reports to Steam after a
 * delay, while UpdateData re-sends every unlocked id to Steam one per second. The nested reward
 * types describe themselves to the UI and grant items, experience or scripted actions when
 * claimed, and each requirement estimates a completion percentage from quest, skill, variable,
 * item or house state.
 */
using LUI;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// Awake publishes the live handler through the static instance field, and other code, including
/// the nested classes here, reaches it that way.
/// </summary>
public class AchievementHandler : MonoBehaviour
{
    //achievements from achievements.xml

    public static AchievementHandler instance;
    //completed achievements
    public List<string> unlockedAchievements = new List<string>();
    //to sync
    public List<string> syncSteamList = new List<string>();
    //categories of achievements
    public List<AchievementCategory> categories;

    /// <summary>
    /// Holds one entry per achievement that has had any reward claimed, listing the reward ids
    /// taken; ClaimReward adds to it and RewardsClaimed reads it.
    /// </summary>
    public List<ClaimedReward> claimedRewards = new List<ClaimedReward>();

    /// <summary>
    /// Holds the number of achievements across all subcategories, filled by ManualStart;
    /// CheckAchievementsSlowly divides by it to pace its scan.
    /// </summary>
    public int totalAchievementsCount;

    //setup
    void Awake()
    {
        //set instance
        instance = this;
    }

    //setup achievements
    public void ManualStart()
    {
        //add the function to check for questfinishes
        QuestHandler.OnQuestUpdate += QuestHandler_OnQuestUpdate;

        //load them from file into memory
        LoadAchievements();

        //Some backward compatibility fixes if needed
        Backports();

        //start checking achievements every 10 seconds, this also doubles as a security feature and an unlockcheck when you modify your save with save tool
        InvokeRepeating("CheckAchievements", 1f, 10f);

        // The count runs in the same call that sets up InvokeRepeating, so it is ready before the
        // first scan one second later.
        foreach (var cat in categories)
        {
            foreach (var subcat in cat.subcategories)
            {
                totalAchievementsCount += subcat.achievements.Count;
            }
        }
    }

    public void UpdateData()
    {
        // The unlocked and claimed lists are taken from the current save, replacing whatever the
        // handler held before.
        unlockedAchievements = SaveHandler.instance.currentSave.achievements;
        claimedRewards = SaveHandler.instance.currentSave.claimedAchievementRewards;

        //sync steam achievements on startup since I can't seem to find a way to see what achievements are processed on steam :(
        syncSteamList.Clear();
        // Clearing first means each id from this save sits in the queue once, even if an earlier
        // queue was unfinished.
        syncSteamList.AddRange(unlockedAchievements);
        StartCoroutine(SyncSteam());
    }

    internal int GetAchievementPoints()
    {
        // Points are the summed level of each unlocked id that matches a loaded achievement; ids
        // with no match add nothing, so levels 3 and 5 plus an unknown id give 8.
        int points = 0;

        foreach (var unlockedAchievement in unlockedAchievements)
        {
            if (GetAchievement(unlockedAchievement) != null)
            {
                points += GetAchievement(unlockedAchievement).level;
            }
        }

        return points;
    }

    /// <summary>
    /// Sends one queued id per second: it waits, pushes the head of the queue to Steam, removes it
    /// and restarts itself while ids remain, so 30 ids take about 30 seconds. While Steam is not
    /// initialized nothing is removed, so it keeps retrying once a second.
    /// </summary>
    IEnumerator SyncSteam()
    {
        yield return new WaitForSeconds(1f);

        if (SteamManager.Initialized && syncSteamList.Count > 0)
        {
            SteamUserStats.SetAchievement(syncSteamList[0] ?? "");
            //steamstuff
            SteamUserStats.StoreStats();
            syncSteamList.RemoveAt(0);
        }

        if (syncSteamList.Count > 0)
        {
            StartCoroutine(SyncSteam());
        }
    }

    /// <summary>
    /// Empties the local unlocked and claimed lists, then, if Steam is up, resets all Steam stats
    /// with achievements included and stores the result.
    /// </summary>
    internal void ClearAchievements()
    {
        UI_Chatbox.instance.AddChatMessage("cleared", UI_Chatbox.MessageType.gameplay);
        unlockedAchievements.Clear();
        claimedRewards.Clear();

        if (SteamManager.Initialized)
        {
            SteamUserStats.ResetAllStats(true);
            SteamUserStats.StoreStats();
        }
    }

    /// <summary>
    /// Resets Steam stats and achievements without touching the local unlocked or claimed lists.
    /// </summary>
    internal void ClearSteamAchievements()
    {
        UI_Chatbox.instance.AddChatMessage("cleared", UI_Chatbox.MessageType.gameplay);

        SteamUserStats.ResetAllStats(true);
        SteamUserStats.StoreStats();
    }

    private void QuestHandler_OnQuestUpdate(QuestHandler.Quest q)
    {
        // Phase 999 marks a finished quest; the id Quest_ plus the quest id takes effect only if
        // such an achievement was loaded, since UnlockAchievement ignores unknown ids.
        if (q.currentPhase == 999) //quest finish achievements
        {
            UnlockAchievement("Quest_" + q.questId);
        }
    }

    //load all achevements from xml into categories and list classes
    public void LoadAchievements()
    {
        //new class
        categories = new List<AchievementCategory>();

        // The file is read from Data/XMLs/Achievements under the application data folder and
        // wrapped in a TextAsset whose text is then parsed as XML.
        TextAsset achievementsXML = new TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(Application.dataPath, "Data/XMLs/Achievements/Achievements.xml")));
        if (achievementsXML == null) { return; } //failsafe
        XmlDocument docAchievements = new XmlDocument();
        docAchievements.LoadXml(achievementsXML.text);
        // Expected layout: a categories root whose children are categories with a name attribute,
        // their children subcategories, and their children achievements with id and name
        // attributes and requirement or reward child nodes.
        foreach (XmlNode categoryNode in docAchievements["categories"].ChildNodes)
        {
            AchievementCategory categoryClass = new AchievementCategory();
            categoryClass.name = categoryNode.Attributes["name"].Value;

            foreach (XmlNode subcategoryNode in categoryNode.ChildNodes)
            {
                AchievementSubCategory subCategoryClass = new AchievementSubCategory();
                subCategoryClass.name = Utils.GetXmlString(subcategoryNode, "name");
                // Subcategories and achievements keep their parent's name, and achievements also
                // keep the subcategory object itself.
                subCategoryClass.categoryName = categoryClass.name;

                categoryClass.subcategories.Add(subCategoryClass);


                foreach (XmlNode achievementNode in subcategoryNode.ChildNodes)
                {
                    Achievement achievementClass = new Achievement();
                    achievementClass.id = achievementNode.Attributes["id"].Value;
                    achievementClass.name = achievementNode.Attributes["name"].Value;

                    achievementClass.subcategory = subCategoryClass;
                    achievementClass.subcategoryName = subCategoryClass.name;
                    // The level drives the automatic rewards below and the points counted by
                    // GetAchievementPoints.
                    achievementClass.level = Utils.GetXmlInt(achievementNode, "level");
                    achievementClass.description = Utils.GetXmlString(achievementNode, "description");
                    achievementClass.shortDescription = Utils.GetXmlString(achievementNode, "shortdescription");
                    achievementClass.visiblityChecks = Utils.GetXmlString(achievementNode, "visibilitychecks");
                    // Hidden text comes from an attribute first, falling back to Utils; literal
                    // backslash-n pairs in the XML become real line breaks.
                    achievementClass.achievementHiddenText = GetAchievementXmlString(achievementNode, "achievementHiddenText").Replace("\\n", "\n");

                    // The achievement is added before its requirements and rewards are parsed, and
                    // later additions still show through the same object. The reward added next
                    // has id 0 and amount 2 + level/2 with integer division and level 0 treated as
                    // 1: level 7 gives 5, while levels 0 and 1 give 2.
                    subCategoryClass.achievements.Add(achievementClass);

                    //add basic auto reward of xp
                    achievementClass.rewards.Add(new ItemReward() { id = 0, amount = 2 + (achievementClass.level == 0 ? 1 : achievementClass.level) / 2, itemId = 1008 });

                    // Only child nodes named requirement or reward are used; any other child is
                    // ignored.
                    foreach (XmlNode requirementOrRewardNode in achievementNode.ChildNodes)
                    {
                        if (requirementOrRewardNode.Name == "requirement")
                        {
                            AchievementRequirement requirementClass = new AchievementRequirement();
                            {
                                requirementClass.achievement = achievementClass;
                                // Only requirements with checks get a type and parsed checks.
                                // Others keep RequirementType's first member and an empty check
                                // list, which CheckRequirements never passes, so that achievement
                                // cannot unlock through the scan.
                                if (Utils.hasXml(requirementOrRewardNode, "checks"))
                                {
                                    requirementClass.requirementType = RequirementType.Checks;
                                    requirementClass.generatedChecks = CBActions.instance.CreateCBChecks(Utils.GetXmlString(requirementOrRewardNode, "checks"));
                                    requirementClass.requirementText = Utils.GetXmlString(requirementOrRewardNode, "text");
                                    requirementClass.extraInfoPopupText = Utils.GetXmlString(requirementOrRewardNode, "info").Replace("\\n", "\n");

                                    //duplicate var for partial completion
                                    if (requirementClass.generatedChecks.Count == 1)
                                    {
                                        // A lone Var check with one dash, such as Name-50, is
                                        // mirrored as a VarUpdated event with Var set to Name and
                                        // Value to 50. That event posts a chat message naming the
                                        // achievement and the requirement text.
                                        if (requirementClass.generatedChecks[0].var == "Var")
                                        {
                                            if (requirementClass.generatedChecks[0].value.Contains('-') && !requirementClass.generatedChecks[0].value.Contains('|'))
                                            {
                                                Events.instance.actions.Add(new Events.CBEvent()
                                                {
                                                    actionType = Events.ActionType.VarUpdated,
                                                    attributes = new Dictionary<string, string>()
                                                {
                                                    {"Var", requirementClass.generatedChecks[0].value.Split('-')[0] },
                                                    {"Value", requirementClass.generatedChecks[0].value.Split('-')[1] },
                                                },
                                                    actions = new List<CBActions.CBAction>()
                                                {
                                                    new CBActions.CBAction()
                                                    {
                                                        var = "ChatMessage",
                                                        value = "<color=#7688a6>You have completed a requirement for achievement '" + requirementClass.achievement.name + "' (" + requirementClass.requirementText + ").</color>",
                                                    }
                                                }
                                                });
                                            }
                                            else
                                            {
                                                // Reached when the value has no dash or joins
                                                // several variables with '|'; only the achievement
                                                // name is printed.
                                                print("weird var " + requirementClass.achievement.name);
                                            }
                                        }
                                    }
                                }
                                // The requirement is added whether or not it had checks.
                                achievementClass.achievementRequirements.Add(requirementClass);
                            }
                        }
                        else if (requirementOrRewardNode.Name == "reward")
                        {
                            // The reward kind is chosen by the first attribute found, in the order
                            // skill, item, actions, text. A node with both actions and text
                            // becomes an action reward using that text, and a node with none of
                            // these is skipped.
                            if (requirementOrRewardNode.Attributes["skill"] != null)
                            {
                                XPReward rewardClass = new XPReward();
                                {
                                    rewardClass.id = Utils.GetXmlInt(requirementOrRewardNode, "id");
                                    rewardClass.skillType = SkillsHandler.GetSkillTypeFromString(requirementOrRewardNode.Attributes["skill"].Value);
                                    rewardClass.xpAmount = Utils.GetXmlInt(requirementOrRewardNode, "xp");

                                    // An xp value of 0 is replaced by an amount derived from the
                                    // achievement level.
                                    if (rewardClass.xpAmount == 0)
                                    {
                                        //auto generate xp amount based on level/count how many xp needed to level up (relatively speaking) and how hard achievement is to get
                                        int xpAuto = (int)((SkillsHandler.GetXpRequiredForLevel(achievementClass.level + 1) - SkillsHandler.GetXpRequiredForLevel(achievementClass.level) + 1) * Mathf.Pow(achievementClass.level, -1f));
                                        // The formula is one level's XP gap plus one, divided by
                                        // the level, then times 7: a gap of 999 at level 10 gives
                                        // 1000/10 = 100, then 700. Levels 1 and 2 override it
                                        // before the multiply, giving 140 and 105.
                                        if (achievementClass.level == 1) //1st mile -> 20, its too little otherwise
                                            xpAuto = 20;
                                        if (achievementClass.level == 2) //2nd mile/leveler -> 15
                                            xpAuto = 15;
                                        xpAuto = (int)(xpAuto * 7f);

                                        rewardClass.xpAmount = xpAuto;
                                    }

                                    if (requirementOrRewardNode.Attributes["checks"] != null)
                                    {
                                        rewardClass.checks = CBActions.instance.CreateCBChecks(requirementOrRewardNode.Attributes["checks"].Value);
                                    }
                                }
                                achievementClass.rewards.Add(rewardClass);
                            }
                            else if (requirementOrRewardNode.Attributes["item"] != null)
                            {
                                ItemReward rewardClass = new ItemReward();
                                {
                                    rewardClass.id = Utils.GetXmlInt(requirementOrRewardNode, "id");
                                    // Item id and amount are parsed with Convert.ToInt32, so a
                                    // missing amount attribute or a non-numeric value throws and
                                    // stops the load.
                                    rewardClass.itemId = Convert.ToInt32(requirementOrRewardNode.Attributes["item"].Value);
                                    rewardClass.amount = Convert.ToInt32(requirementOrRewardNode.Attributes["amount"].Value);

                                    if (requirementOrRewardNode.Attributes["checks"] != null)
                                    {
                                        rewardClass.checks = CBActions.instance.CreateCBChecks(requirementOrRewardNode.Attributes["checks"].Value);
                                    }
                                }
                                achievementClass.rewards.Add(rewardClass);
                            }
                            else if (requirementOrRewardNode.Attributes["actions"] != null)
                            {
                                QuestActionReward rewardClass = new QuestActionReward();
                                {
                                    rewardClass.id = Utils.GetXmlInt(requirementOrRewardNode, "id");
                                    // The text attribute is required for action rewards and
                                    // supplies their label.
                                    rewardClass.text = requirementOrRewardNode.Attributes["text"].Value;
                                    rewardClass.actions = CBActions.instance.CreateCBActions(requirementOrRewardNode.Attributes["actions"].Value);

                                    if (requirementOrRewardNode.Attributes["checks"] != null)
                                    {
                                        rewardClass.checks = CBActions.instance.CreateCBChecks(requirementOrRewardNode.Attributes["checks"].Value);
                                    }
                                }
                                achievementClass.rewards.Add(rewardClass);
                            }
                            else if (requirementOrRewardNode.Attributes["text"] != null)
                            {
                                QuestCustomReward rewardClass = new QuestCustomReward();
                                {
                                    rewardClass.id = Utils.GetXmlInt(requirementOrRewardNode, "id");
                                    rewardClass.text = requirementOrRewardNode.Attributes["text"].Value;

                                    if (requirementOrRewardNode.Attributes["checks"] != null)
                                    {
                                        rewardClass.checks = CBActions.instance.CreateCBChecks(requirementOrRewardNode.Attributes["checks"].Value);
                                    }
                                }
                                achievementClass.rewards.Add(rewardClass);
                            }


                        }
                    }
                }
            }

            // A category is added only after all its subcategories and achievements are built.
            categories.Add(categoryClass);
        }
    }

    /// <summary>
    /// Prefers a direct attribute of that name and otherwise defers to Utils.GetXmlString with the
    /// same name.
    /// </summary>
    private string GetAchievementXmlString(XmlNode node, string attributeName)
    {
        if (node.Attributes[attributeName] != null)
        {
            return node.Attributes[attributeName].Value;
        }
        return Utils.GetXmlString(node, attributeName);
    }

    /// <summary>
    /// Sums half the level, rounded down, of every achievement below level 40 and posts the total
    /// to chat; levels 5, 12 and 40 give 2 + 6 + 0 = 8.
    /// </summary>
    internal void Test()
    {
        int expectedPointsForEndOfGame = 0;
        foreach (var achc in categories)
        {
            foreach (var achsub in achc.subcategories)
            {
                foreach (var ach in achsub.achievements)
                {
                    if (ach.level < 40)
                    {
                        expectedPointsForEndOfGame += ach.level / 2;
                    }
                }
            }
        }

        UI_Chatbox.instance.AddChatMessage(expectedPointsForEndOfGame.ToString() ?? "", UI_Chatbox.MessageType.all);
    }

    /// <summary>
    /// True only when this achievement has a claimed entry listing every one of its reward ids;
    /// with no entry it is false, and the first entry with a matching id decides.
    /// </summary>
    public bool RewardsClaimed(Achievement a)
    {
        foreach (var item in claimedRewards)
        {
            if (item.achievementId == a.id)
            {
                foreach (var reward in a.rewards)
                {
                    if (!item.claimedRewardIds.Contains(reward.id))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The Steam side is cleared even when the id is not in the local list; the chat message
    /// reports which case applied.
    /// </summary>
    internal void ClearAchievement(string id)
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.ClearAchievement(id ?? "");
            //steamstuff
            SteamUserStats.StoreStats();
        }

        if (unlockedAchievements.Contains(id))
        {
            unlockedAchievements.Remove(id);
            UI_Chatbox.instance.AddChatMessage("cleared " + id, UI_Chatbox.MessageType.gameplay);
        }
        else
        {
            UI_Chatbox.instance.AddChatMessage("achievement " + id + " not found", UI_Chatbox.MessageType.gameplay);
        }
    }

    /// <summary>
    /// Unknown ids and repeats are dropped first; then the id is added locally and to the save, the
    /// save is written, a popup is queued and Steam is told four seconds later.
    /// </summary>
    public void UnlockAchievement(string id)
    {
        if (!AchievementExists(id))
        {
            return;
        }

        //failsafe to check if ach isnt already unlocked
        if (unlockedAchievements.Contains(id))
        {
            Debug.Log("Achievement already unlocked:" + id);
            return;
        }

        //add it
        unlockedAchievements.Add(id);

        // The guard keeps the save's list from holding the id twice, for instance when UpdateData
        // made it the same list as unlockedAchievements.
        if (!SaveHandler.instance.currentSave.achievements.Contains(id))
            SaveHandler.instance.currentSave.achievements.Add(id);
        SaveHandler.instance.AutoSave();

        //notification
        UI_QueuedPopups.instance.AddAchievementNotification(GetAchievement(id));

        // The Steam report waits in its own coroutine, so unlocking returns at once.
        StartCoroutine(DelayedSteamAchievement(id, 4f));
    }

    /// <summary>
    /// Logs after the wait whether or not Steam was initialized and sent anything.
    /// </summary>
    IEnumerator DelayedSteamAchievement(string id, float delay)
    {
        yield return new WaitForSeconds(delay);

        //steam
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement(id);
            //steamstuff
            SteamUserStats.StoreStats();
        }
        Debug.Log("Set steam ach");
    }

    void Backports()
    {

    }

    /// <summary>
    /// ManualStart runs this every ten seconds; each call starts a new pass only once the save has
    /// loaded.
    /// </summary>
    public void CheckAchievements()
    {

        //spread the requirement checks of all achievements over several frames
        if (SaveHandler.instance.loaded == true)
            StartCoroutine(CheckAchievementsSlowly());

    }

    public ClaimedReward GetClaimedReward(string achievementId)
    {
        foreach (var claimedReward in claimedRewards)
        {
            if (claimedReward.achievementId == achievementId)
            {
                return claimedReward;
            }
        }

        return null;
    }

    /// <summary>
    /// The reward id is recorded before Claim runs, and an id already listed for this achievement
    /// is ignored, so each reward grants once; the first claim for an achievement creates its
    /// entry.
    /// </summary>
    internal void ClaimReward(Achievement achievement, AchievementReward reward)
    {
        if (GetClaimedReward(achievement.id) != null)
        {
            if (!GetClaimedReward(achievement.id).claimedRewardIds.Contains(reward.id))
            {
                GetClaimedReward(achievement.id).claimedRewardIds.Add(reward.id);

                reward.Claim();
            }
        }
        else
        {
            claimedRewards.Add(new ClaimedReward()
            {
                achievementId = achievement.id,
                claimedRewardIds = new List<int>() { reward.id }
            });

            reward.Claim();
        }
    }

    public IEnumerator CheckAchievementsSlowly()
    {
        // The delay is integer milliseconds per achievement, so one pass lasts about three
        // seconds: 300 achievements give 10 ms each, and more than 3000 round the delay down to 0.
        int delayPerIteration = 3000 / totalAchievementsCount;

        //this is the part that checks every achievement to see if it can be completed and therefore be unlocked. This will be queued up so it doesnt cpu spike and give hiccups all the time
        foreach (var all_achievements_iteratecategories in categories)
        {
            foreach (var all_achievements_iterateachievements in all_achievements_iteratecategories.subcategories)
            {
                foreach (var all_achievements_iteratecheck in all_achievements_iterateachievements.achievements)
                {
                    // Unlocked achievements skip the check but still wait out their share of the
                    // delay.
                    if (!unlockedAchievements.Contains(all_achievements_iteratecheck.id) && CheckRequirements(all_achievements_iteratecheck))
                    {
                        UnlockAchievement(all_achievements_iteratecheck.id);
                    }

                    yield return new WaitForSeconds(delayPerIteration / 1000f);
                }


            }
        }


    }

    /// <summary>
    /// Every requirement must have at least one check and pass CheckCBChecks with this handler as
    /// context. An achievement with no requirements passes, so the scan unlocks it.
    /// </summary>
    private bool CheckRequirements(Achievement achievement)
    {
        foreach (var requirement in achievement.achievementRequirements)
        {
            if (requirement.generatedChecks.Count == 0 || !CBActions.instance.CheckCBChecks(requirement.generatedChecks, this))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Gives the same result as Contains on the unlocked list.
    /// </summary>
    public bool HasAchievement(string id)
    {
        foreach (var achievement in unlockedAchievements)
        {
            if (achievement == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Linear search over all categories and subcategories; the first achievement with the id wins,
    /// and null means none is loaded.
    /// </summary>
    public Achievement GetAchievement(string id)
    {
        foreach (var category in categories)
        {
            foreach (var subCategory in category.subcategories)
            {
                foreach (var achievement in subCategory.achievements)
                {
                    if (achievement.id == id)
                    {
                        return achievement;
                    }
                }
            }
        }

        return null;
    }

    public bool AchievementExists(string id)
    {
        return GetAchievement(id) != null;
    }

    /// <summary>
    /// Base for claimable rewards; ClaimedReward records the id per achievement. By default the
    /// hover text is '???', there is no image or text, and claiming does nothing.
    /// </summary>
    [Serializable]
    public class AchievementReward
    {
        public int id;

        public virtual string GetHoverText()
        {
            return "???";
        }

        public virtual string GetImage()
        {
            return "";
        }

        public virtual string GetText()
        {

            return "";
        }

        public virtual void Claim()
        {

        }
    }

    /// <summary>
    /// Has no Claim override, so claiming it only records its id; its text serves as both label and
    /// hover.
    /// </summary>
    [Serializable]
    public class QuestCustomReward : AchievementReward
    {
        public string text = "";
        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();

        public override string GetHoverText()
        {
            return text;
        }

        public override string GetText()
        {
            return (text ?? "");
        }

        public override string GetImage()
        {
            return "Achievements/RewardBullet";
        }
    }

    [Serializable]
    public class ItemReward : AchievementReward
    {
        public int itemId;
        public int amount;
        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();

        public override string GetHoverText()
        {
            return amount.ToString() + " " + ItemHandler.instance.GetItem(itemId).itemName;
        }

        public override string GetImage()
        {
            return UI_Inventory.instance.GetItemIcon(itemId);
        }

        /// <summary>
        /// The count is shown only when there is more than one item.
        /// </summary>
        public override string GetText()
        {
            if (amount > 1)
            {

                return amount.ToString() ?? "";
            }
            else
            {
                return "";
            }
        }

        public override void Claim()
        {
            // Amounts above one use the four-argument AddItem, with the item id raised by 1000000
            // when the item's stack limit is under 100; a single item uses the plain call.
            if (amount > 1)
            {
                if (ItemHandler.instance.GetItem(itemId).maxStack < 100)
                {
                    UI_Inventory.instance.AddItem(itemId + 1000000, amount, true, true);
                }
                else
                {
                    UI_Inventory.instance.AddItem(itemId, amount, true, true);
                }
            }
            else
            {
                UI_Inventory.instance.AddItem(itemId, amount);
            }
        }
    }

    [Serializable]
    public class XPReward : AchievementReward
    {
        public SkillsHandler.SkillType skillType;
        public int xpAmount;
        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();

        /// <summary>
        /// A skill type of none means the player picks the skill when claiming.
        /// </summary>
        public override string GetHoverText()
        {
            if (skillType == SkillsHandler.SkillType.none)
            {
                return xpAmount.ToString() + " experience in a skill of your choice.";
            }
            else
            {
                return xpAmount.ToString() + " experience in " + SkillsHandler.instance.GetSkillName(skillType);
            }
        }

        public override string GetImage()
        {
            if (skillType == SkillsHandler.SkillType.none)
            {
                return "SelectableXpRewardWindow/SelectSkill";
            }
            else
            {
                // Fixed-skill rewards build the image path from the skill enum's name.
                return "Skills/" + skillType;
            }
        }

        public override string GetText()
        {
            // Large amounts are shortened to whole thousands, so 12500 shows as 12k, while 9999
            // shows in full.
            if (xpAmount >= 10000)
            {

                return (xpAmount / 1000) + "k";
            }
            else
            {
                return (xpAmount.ToString() ?? "");
            }
        }

        public override void Claim()
        {
            // With no fixed skill, the amount is handed to the selectable XP window, which opens
            // for the player to choose, with itemIdToRemove set to 0.
            if (skillType == SkillsHandler.SkillType.none)
            {
                //claim wahtever skill you wish
                UI_SelectableXpReward.instance.xpAmount = xpAmount;
                UI_SelectableXpReward.instance.itemIdToRemove = 0;
                UI_SelectableXpReward.instance.Open();
            }
            else
            {
                // A fixed skill receives the XP directly.
                Player.instance.levels.AddXp(skillType, xpAmount);
            }
        }
    }

    [Serializable]
    public class QuestActionReward : AchievementReward
    {
        public string text = "";
        public List<CBActions.CBAction> actions = new List<CBActions.CBAction>();
        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();

        public override string GetHoverText()
        {
            return text;
        }

        public override string GetText()
        {
            return (text ?? "");
        }

        public override string GetImage()
        {
            return "Achievements/RewardBullet";
        }

        /// <summary>
        /// Runs the parsed actions when claimed.
        /// </summary>
        public override void Claim()
        {
            CBActions.instance.ExecuteCBActions(actions);
        }
    }

    /// <summary>
    /// UpdateData takes these entries from the save; each is keyed by achievement id.
    /// </summary>
    [Serializable]
    public class ClaimedReward
    {
        public string achievementId;
        public List<int> claimedRewardIds = new List<int>();
    }

    [Serializable]
    public class Achievement
    {
        //basic info
        public string id;
        public string name = "&Please Set This Name";
        public string subcategoryName;
        public string description = "&Please Set This Description";
        public List<AchievementRequirement> achievementRequirements = new List<AchievementRequirement>();
        public List<AchievementReward> rewards = new List<AchievementReward>();
        public int level;

        public AchievementHandler.AchievementSubCategory subcategory;

        //cosmetic
        public string shortDescription = "";
        public string visiblityChecks = "";
        public string achievementHiddenText = "";

        /// <summary>
        /// Averages the requirement percentages with integer division and clamps to 0–100: rates
        /// 100, 50 and 0 give 50, and 100 and 75 give 87.
        /// </summary>
        public int GetCompletionRate()
        {
            int totalReqCount = 0;
            int totalReqCompletion = 0;

            foreach (var req in achievementRequirements)
            {
                totalReqCompletion += req.GetCompletionRate();
                totalReqCount++;
            }

            // An achievement with no requirements is full once unlocked and empty before.
            if (totalReqCount == 0)
            {
                return AchievementHandler.instance.HasAchievement(id) ? 100 : 0;
            }
            return Mathf.Clamp(totalReqCompletion / totalReqCount, 0, 100);
        }
    }

    public enum RequirementType
    {
        ReachedLevel,
        QuestCompleted,
        Checks
    }

    [Serializable]
    public class AchievementRequirement
    {
        public Achievement achievement;
        public RequirementType requirementType;
        public int level; //for reached level requirement
        public SkillsHandler.SkillType skillType; //for which skill to check with reached level requirement, 0 = player
        internal string requirementText;
        public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
        internal string extraInfoPopupText = "";

        /// <summary>
        /// An unlocked achievement reports 100. Otherwise only the first check of a Checks
        /// requirement is read, matched by how its var name ends. Unrecognised vars and other types
        /// give 0, and so does any exception, such as a bad number or a missing quest, which also
        /// logs an error.
        /// </summary>
        public int GetCompletionRate()
        {
            try
            {
                if (AchievementHandler.instance.HasAchievement(achievement.id))
                {
                    return 100;
                }

                if (requirementType == RequirementType.Checks && generatedChecks != null && generatedChecks.Count > 0)
                {
                    if (generatedChecks[0].var.EndsWith("Quest") && !generatedChecks[0].var.EndsWith("FailedQuest"))
                    {
                        // The value is read as a quest id followed by two phase numbers, separated
                        // by dashes.
                        int qid = Convert.ToInt32(generatedChecks[0].value.Split('-')[0]);
                        int currentPhase = Convert.ToInt32(generatedChecks[0].value.Split('-')[1]);
                        int desiredPhase = Convert.ToInt32(generatedChecks[0].value.Split('-')[2]);

                        //if quest is finished
                        if (QuestHandler.instance.getQuestPhase(qid) == 999)
                        {
                            return 100;
                        }
                        else if (QuestHandler.instance.getQuestPhase(qid) == 0)
                        {
                            return 0;
                        }
                        else
                        {
                            //this will return a higher value for quests that have less total phases, to fix this we need to figure out the max phase of every quest,
                            //and then calculate the completion rate based on that rather than the desiredphase value,
                            //however we dont know WHEN the ach will be completed if its a phase desiredphase so we cant deterimine the "realistic" max phase of a quest rather than its eventual max phase

                            int max = 0;
                            // Progress is the current phase over the highest phase id other than
                            // 999: with phases 10, 20, 30 and 999, phase 20 gives 66.
                            foreach (var phase in QuestHandler.instance.GetQuest(qid).questPhases)
                            {
                                if (phase.id != 999 && phase.id > max)
                                {
                                    max = phase.id;
                                }
                            }
                            return (int)(100f * ((float)QuestHandler.instance.getQuestPhase(qid) / (float)max));
                        }
                    }
                    else if (generatedChecks[0].var.EndsWith("HasSkillLevel"))
                    {
                        var skilltype = SkillsHandler.GetSkillTypeFromString(generatedChecks[0].value.Split('-')[0]);
                        var level = Convert.ToInt32(generatedChecks[0].value.Split('-')[1]);

                        // Progress is the current level over the required one, clamped: level 9 of
                        // a required 15 gives 60.
                        return Mathf.Clamp((int)(Player.instance.levels.GetSkill(skilltype).GetLevel() / (float)level * 100), 0, 100);
                    }
                    else if (generatedChecks[0].var.EndsWith("HasAchievement"))
                    {
                        // Only the id before the first dash is used, and progress is all or
                        // nothing.
                        var achievementId = generatedChecks[0].value.Split('-')[0];
                        if (AchievementHandler.instance.HasAchievement(achievementId))
                        {
                            return 100;
                        }

                        return 0;
                    }
                    else if (generatedChecks[0].var.EndsWith("Var"))
                    {
                        // Several variables may be joined by '|', each as name-amount. Each share
                        // is clamped to 100 before averaging, so a-10|b-4 with a at 5 and b at 8
                        // gives (50 + 100) / 2 = 75.
                        var variableRequirements = generatedChecks[0].value.Split('|');
                        float total = 0;
                        foreach (var variableRequirement in variableRequirements)
                        {
                            var reqVarName = variableRequirement.Split('-')[0];
                            var reqVarAmount = Utils.StringToInt(variableRequirement.Split('-')[1]);

                            var playerVarAmount = Variables.instance.GetVarIntValue(reqVarName);
                            total += Mathf.Clamp((float)playerVarAmount / (float)reqVarAmount * 100f, 0f, 100f);
                        }
                        return Mathf.Clamp((int)(total / variableRequirements.Length), 0, 100);
                    }
                    else if (generatedChecks[0].var.EndsWith("ItemExistsGlobal"))
                    {
                        var reqItemId = JalvetraRuntimeUtils.StringToInt(generatedChecks[0].value.Split('-')[0]);
                        var reqItemCount = JalvetraRuntimeUtils.StringToInt(generatedChecks[0].value.Split('-')[1]);

                        var inventoryHasCount = UI_Inventory.instance.CountItem(reqItemId);
                        var bankHasCount = UI_Bank.instance.CountItem(reqItemId);
                        // Inventory and bank counts are added: 3 held plus 2 banked against a
                        // required 10 gives 50.
                        return Mathf.Clamp((int)((inventoryHasCount + bankHasCount) / (float)reqItemCount * 100), 0, 100);
                    }
                    else if (generatedChecks[0].var.EndsWith("HouseOwned"))
                    {
                        // Gives 100 if the house id is among the unlocked houses, else 0.
                        int reqHouseId = JalvetraRuntimeUtils.StringToInt(generatedChecks[0].value);
                        if (PlayerHouseHandler.instance.unlockedHouses.Contains(reqHouseId))
                        {
                            return 100;
                        }

                        return 0;
                    }
                    else if (generatedChecks[0].var.EndsWith("HousesOwned"))
                    {
                        int reqHouseCount = JalvetraRuntimeUtils.StringToInt(generatedChecks[0].value);

                        //make a count of houses, disluding our base 'hut' house we got at start, as thats not an house we got ourselfs 
                        int ownedHouseCount = 0;
                        foreach (var item in PlayerHouseHandler.instance.unlockedHouses)
                        {
                            if (item != 5)
                            {
                                ownedHouseCount++;
                            }
                        }

                        // Counted houses over the required number: 2 of 4 gives 50.
                        return Mathf.Clamp((int)(ownedHouseCount / (float)reqHouseCount * 100), 0, 100);
                    }
                }


            }
            catch
            {
                Debug.LogError("Failed to get requirement completion rate for " + this.achievement.id);
            }
            return 0;
        }
    }

    [Serializable]
    public class AchievementCategory
    {
        public string name = "&Please set this name";
        public List<AchievementSubCategory> subcategories = new List<AchievementSubCategory>();
    }
    [Serializable]
    public class AchievementSubCategory
    {
        public LUI_Button brainletbutton; //reference to button inside achievement window that is displayed in order to complete the achievement
        public string categoryName;
        public string name = "&Please set this name";
        public List<Achievement> achievements = new List<Achievement>();
    }

}
