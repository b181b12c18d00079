/*
 * Queues popup notifications (bestiary entries, traits, custom text, achievements, quest updates
 * and skill level-ups) and plays them one at a time from the front of a shared list. Each Add
 * method builds LUI elements under the container made in Start, sets the background alpha to 0 and
 * appends a LevelUpNotification holding its fading elements, timers, sound id and optional
 * milestone pages. Update only animates the first entry. It plays the entry's sound once and fades
 * the main page in while startTimer runs. It then steps through the milestone pages, fades out
 * over endTimer, destroys the background and removes the entry. While any of several other UI or
 * game states is active, the front entry is rewound and faded out instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_QueuedPopups : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake to whichever instance wakes last, so callers can reach the queue without
    /// holding a reference.
    /// </summary>
    public static UI_QueuedPopups instance;
    /// <summary>
    /// Index 0 is the only entry Update animates. Every Add method appends to the end, so popups
    /// play in the order they were queued.
    /// </summary>
    public List<LevelUpNotification> levelUpNotifications = new List<LevelUpNotification>();
    /// <summary>
    /// Created in Start. Every Add method calls BringToFront on it and parents its background under
    /// it, so an Add call made before Start runs throws on the null container.
    /// </summary>
    private LUI.LUIRect container;

    [System.Serializable]
    public class LevelUpNotification
    {
        /// <summary>
        /// Texts and images faded in and out together as the main page. The background is faded
        /// separately through bg, and objects that are neither LUI_Text nor LUI_Image are ignored
        /// by the fade helpers.
        /// </summary>
        public List<object> alphaObjects = new List<object>();
        /// <summary>
        /// Seconds of fade-out once the main page (or the last milestone) is ending. The entry is
        /// destroyed on the first frame this is at or below 0.
        /// </summary>
        public float endTimer;
        /// <summary>
        /// Sound id played when the entry first reaches the front. 0 means no sound, and Update
        /// sets it to 0 after playing so a rewind never replays it.
        /// </summary>
        public int sfx;
        /// <summary>
        /// Seconds the main page fades in and stays visible. While it is above 0, Update does
        /// nothing else for this entry.
        /// </summary>
        public float startTimer;
        /// <summary>
        /// Extra pages on the same background, shown in list order after startTimer runs out and
        /// removed as each one finishes.
        /// </summary>
        public List<Milestone> milestones = new List<Milestone>();
        public LUI.LUI_Image bg;
        /// <summary>
        /// Only AddQuestUpdateNotification sets this. Every other entry keeps 0.
        /// </summary>
        internal int questId;
    }

    [System.Serializable]
    public class Milestone
    {
        public List<object> alphaObjects = new List<object>();
        /// <summary>
        /// Counts down only while this milestone is first in its parent's list. Above 2 it fades in
        /// to 0.8, from 2 down to 1 it holds, below 1 it fades out, and at 0 or less it is removed.
        /// With 3 that gives one second for each phase.
        /// </summary>
        public float milestoneTimer;
    }

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        // LUI_Core is set up before the container is added to it.
        LUI.LUI_Core.instance.Setup();
        container = LUI.LUI_Core.instance.AddEmptyContainer("Levelups");
    }

    private void LateStart()
    {
    }


    /// <summary>
    /// No sfx is set, so this popup is silent. The click is handled by the transparent overlay,
    /// which passes the NPC type id to the bestiary.
    /// </summary>
    public void AddBestiaryEntryNotification(int npcTypeId)
    {
        container.BringToFront();
        var template = NPCHandler.instance.getNpcTemplate(npcTypeId); 
        LevelUpNotification n = new LevelUpNotification();
        // The background starts 150 above its resting spot at alpha 0. During the start phase
        // Update lerps it to 0,0 and alpha 0.8, so it slides down while fading in.
        n.bg = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 150), new Vector2(400, 150), container.GetParentTransform());
        n.alphaObjects.Add(LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -5), new Vector2(240, 50), n.bg.GetParentTransform(), "New Bestiary entry '" + template.npcName + "'!"));
        n.alphaObjects.Add(LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -50), new Vector2(240, 50), n.bg.GetParentTransform(), "Click here to view"));

        n.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("Bestiary/Book", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));
        n.startTimer = 3;
        n.endTimer = 1;
        n.bg.SetImageAlpha(0);
        // Transparent overlay the same 400 by 150 as the background, placed on top of it so clicks
        // anywhere on the popup reach it.
        LUI.LUI_Image invisBtn = LUI.LUI_Core.instance.AddImage("Common/Invisible", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 0), new Vector2(400, 150), n.bg.GetParentTransform());
        invisBtn.AddClickDown(UI_Bestiary.instance.ClickBestiary, new object[] { npcTypeId });
        n.alphaObjects.Add(invisBtn);
        levelUpNotifications.Add(n);
    }

    /// <summary>
    /// Sound 506 plays when this popup reaches the front. The overlay here has no click handler.
    /// </summary>
    public void AddTraitNotification(int traitId)
    {
        container.BringToFront();
        var traitTemplate = Traits.instance.GetTemplate(traitId); 
        LevelUpNotification n = new LevelUpNotification();
        n.bg = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 150), new Vector2(400, 150), container.GetParentTransform());
        n.sfx = 506;
        n.alphaObjects.Add(LUI.LUI_Core.AddText(18, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -5), new Vector2(240, 140), n.bg.GetParentTransform(), "New Trait '" + traitTemplate.name + "' unlocked!"));
        // A non-zero generateTrainerTierIcon stacks a tier image over the trainer skill icon in
        // the same 140 by 140 slot. Otherwise the icon path is "Traits/" plus the trait id.
        if (traitTemplate.generateTrainerTierIcon != 0)
        {
            n.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("Skills/" + traitTemplate.trainerSkill, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));
            n.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("Trainer/Tiers/" + traitTemplate.generateTrainerTierIcon, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));
        } else
        {
            n.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("Traits/" + traitId, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));
        }
        n.startTimer = 3;
        n.endTimer = 1;
        n.bg.SetImageAlpha(0);
        LUI.LUI_Image invisBtn = LUI.LUI_Core.instance.AddImage("Common/Invisible", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 0), new Vector2(400, 150), n.bg.GetParentTransform());
        n.alphaObjects.Add(invisBtn);
        levelUpNotifications.Add(n);
    }


    /// <summary>
    /// The icon argument is used directly as the image path. The text wraps inside a 240 by 140 box
    /// beside it.
    /// </summary>
    public void AddCustomNotification(string text, string icon)
    {
        container.BringToFront();
        LevelUpNotification n = new LevelUpNotification();
        n.bg = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 150), new Vector2(400, 150), container.GetParentTransform());
        n.sfx = 439;
        n.alphaObjects.Add(LUI.LUI_Core.AddText(18, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -5), new Vector2(240, 140), n.bg.GetParentTransform(), text));
        n.alphaObjects.Add(LUI.LUI_Core.instance.AddImage(icon, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));

        n.startTimer = 3;
        n.endTimer = 1;
        n.bg.SetImageAlpha(0);
        LUI.LUI_Image invisBtn = LUI.LUI_Core.instance.AddImage("Common/Invisible", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 0), new Vector2(400, 150), n.bg.GetParentTransform());
        n.alphaObjects.Add(invisBtn);
        levelUpNotifications.Add(n);
    }

    /// <summary>
    /// Records the achievement's subcategory, category and id in PlayerPrefs under these keys, then
    /// activates the achievements window. vars[0] must be an AchievementHandler.Achievement or the
    /// cast throws.
    /// </summary>
    private void ClickAchievementNotification(object[] vars)
    {
        AchievementHandler.Achievement achievement = (AchievementHandler.Achievement)vars[0];
        PlayerPrefs.SetString("AchievementSubCategory", achievement.subcategoryName);
        PlayerPrefs.SetString("AchievementCategory", achievement.subcategory.categoryName);
        PlayerPrefs.SetString("Achievement", achievement.id);
        UI_Achievements.instance.Activate();
    }

    /// <summary>
    /// The chat message is posted when the popup is queued, not when it is shown, so it can appear
    /// long before the popup if others are ahead in the queue. Clicks go to the background itself
    /// and not to an overlay.
    /// </summary>
    public void AddAchievementNotification(AchievementHandler.Achievement achievement)
    {
        container.BringToFront();
        LevelUpNotification n = new LevelUpNotification();
        n.bg = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 150), new Vector2(400, 150), container.GetParentTransform());
        n.bg.AddClickDown(ClickAchievementNotification, new object[] { achievement });
        UI_Chatbox.instance.AddChatMessage("<color=cyan>Achievement '" + achievement.name + "' unlocked!</color>", UI_Chatbox.MessageType.gameplay);
        n.sfx = 439;
        n.alphaObjects.Add(LUI.LUI_Core.AddText(18, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -5), new Vector2(240, 140), n.bg.GetParentTransform(), "Achievement '" + achievement.name + "' unlocked!"));
        n.alphaObjects.Add(LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(150, 0), new Vector2(240, 30), n.bg.GetParentTransform(), "Click to claim rewards"));

        n.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("Achievements/Icons/" + achievement.id, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));
        n.startTimer = 3;
        n.endTimer = 1;
        n.bg.SetImageAlpha(0);
        levelUpNotifications.Add(n);
    }

    public void AddQuestUpdateNotification(int questId, int questPhase)
    {
        // Entries for the same quest still in the queue get both timers set to 0. When such an
        // entry reaches the front, its endTimer is already at 0, so it is destroyed within a frame
        // and the newest update replaces it.
        foreach(var l in levelUpNotifications)
        {
            if (l.questId == questId)
            {
                l.endTimer = 0;
                l.startTimer = 0;
            }
        }
        container.BringToFront();
        QuestHandler.Quest q = QuestHandler.instance.GetQuest(questId);
        LevelUpNotification n = new LevelUpNotification();
        n.questId = q.questId;
        n.sfx = 43;
        // This background uses the "invisible" image and starts 400 above its resting spot. Its
        // large texts and glow lines extend far beyond the 400 by 150 box.
        n.bg = LUI.LUI_Core.instance.AddImage("invisible", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 400), new Vector2(400, 150), container.GetParentTransform());
        // questPhase 1 reads as "started". Any other phase reads as "updated".
        n.alphaObjects.Add(LUI.LUI_Core.AddText(50, TextAnchor.UpperCenter, LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, -150), new Vector2(2000, 2000), n.bg, (questPhase == 1 ? "Quest '" + q.questName + "' started! " : "Quest '" + q.questName + "' updated!")));
        n.alphaObjects.Add(LUI.LUI_Core.AddText(30, TextAnchor.UpperCenter, LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, -270), new Vector2(400, 2000), n.bg, QuestHandler.instance.GetQuestTrackerDescription(q)));
        n.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("QuestNotification/Glow", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, -100), new Vector2(1000, 5), n.bg, false));
        n.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("QuestNotification/Glow", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, -250), new Vector2(1000, 5), n.bg, false));
        // Five seconds on screen, compared with three for the other kinds. A rewind in Update
        // resets this to 3.
        n.startTimer = 5;
        n.endTimer = 1;
        n.bg.SetImageAlpha(0);
        LUI.LUI_Image invisBtn = LUI.LUI_Core.instance.AddImage("Common/Invisible", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 0), new Vector2(400, 150), n.bg.GetParentTransform());
        n.alphaObjects.Add(invisBtn);
        levelUpNotifications.Add(n);
    }

    /// <summary>
    /// Opens the milestone list for every player skill whose type matches the SkillType stored in
    /// vars[0].
    /// </summary>
    private void ClickLevelupNotification(object[] vars)
    {
        SkillsHandler.SkillType skillType = (SkillsHandler.SkillType)vars[0];
        foreach (UnitSkills.Skill s in Player.instance.levels.skills)
        {
            if (s.skillType == skillType)
            {
                UI_Skills.instance.ActivateMilestoneList(new object[] { s });
                continue;
            }
        }
    }

    /// <summary>
    /// Builds the main level-up page, then collects one milestone page for each item, trainer
    /// trait, default magic ability and harvestable tied to this skill at exactly this level. For
    /// example, a skill reaching a level that unlocks one craftable item and one harvestable yields
    /// a 3 second main page followed by two 3 second milestone pages.
    /// </summary>
    public void AddLevelupNotification(SkillsHandler.SkillType skill, int level)
    {
        container.BringToFront();
        LevelUpNotification n = new LevelUpNotification();
        n.bg = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, 150), new Vector2(400, 150), container.GetParentTransform());
        n.bg.AddClickDown(ClickLevelupNotification, new object[] { skill });
        // Posted at queue time, like the achievement message.
        UI_Chatbox.instance.AddChatMessage("Level up! " + SkillsHandler.instance.GetSkillName(skill) + " increased to level " + level + ".", UI_Chatbox.MessageType.gameplay);
        n.alphaObjects.Add(LUI.LUI_Core.AddText(25, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -5), new Vector2(240, 50), n.bg.GetParentTransform(), "Level up!"));
        n.alphaObjects.Add(LUI.LUI_Core.AddText(20, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -50), new Vector2(240, 50), n.bg.GetParentTransform(), SkillsHandler.instance.GetSkillName(skill) + " increased to level " + level + "."));
        n.alphaObjects.Add(LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(150, 0), new Vector2(240, 30), n.bg.GetParentTransform(), "Click to view milestones"));

        n.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("Skills/" + skill, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));
        n.startTimer = 3;
        n.endTimer = 1;
        n.bg.SetImageAlpha(0);
        // Hidden items are skipped. Every check also requires the item level to be below
        // GameHandler.ContentMaxLevel, so reaching that level adds no item milestones.
        foreach (var i in ItemHandler.instance.items)
        {
            if (!i.hideMilestone)
            {
                // A craft milestone needs at least one recipe entry, and only the first entry's
                // skill is compared.
                if (i.craftingRecipe.Count > 0 && i.craftingRecipe[0].skill == skill && (int)i.level == level && (int)i.level < GameHandler.ContentMaxLevel)
                {
                    Milestone m = new Milestone
                    {
                        milestoneTimer = 3,
                        alphaObjects = new List<object>
                        {
                            LUI.LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(i.typeId), LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()),
                            LUI.LUI_Core.AddText(25, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -0), new Vector2(240, 75), n.bg.GetParentTransform(), "New " + SkillsHandler.instance.GetSkillName(skill) + " milestone!"),
                            LUI.LUI_Core.AddText(20, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -68), new Vector2(240, 50), n.bg.GetParentTransform(), "Craft " + ItemHandler.instance.GetItem(i.typeId).GetItemName()),
                            LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(150, 0), new Vector2(240, 30), n.bg.GetParentTransform(), "Click to view milestones")
                        }
                    };
                    SetAlpha(0, m.alphaObjects);
                    n.milestones.Add(m);
                }
                // Checked separately from the craft case, so one item that is both craftable and
                // equippable at this level gives two pages.
                if (i.IsEquippable() && i.skill == skill && (int)i.level == level && (int)i.level < GameHandler.ContentMaxLevel)
                {
                    Milestone m = new Milestone
                    {
                        milestoneTimer = 3,
                        alphaObjects = new List<object>
                        {
                            LUI.LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(i.typeId), LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()),
                            LUI.LUI_Core.AddText(25, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -0), new Vector2(240, 75), n.bg.GetParentTransform(), "New " + SkillsHandler.instance.GetSkillName(skill) + " milestone!"),
                            LUI.LUI_Core.AddText(20, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -68), new Vector2(240, 50), n.bg.GetParentTransform(), "Equip " + ItemHandler.instance.GetItem(i.typeId).GetItemName()),
                            LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(150, 0), new Vector2(240, 30), n.bg.GetParentTransform(), "Click to view milestones")
                        }
                    };
                    SetAlpha(0, m.alphaObjects);
                    n.milestones.Add(m);
                }
            }
        }
        // Trainer trait pages last 5 seconds: 3 fading in, 1 held and 1 fading out.
        foreach (var t in Traits.instance.traitTemplates.Values)
        {
            if (t.isTrainerTrait && t.trainerSkill == skill && t.trainerLevel == level)
            {
                Milestone m = new Milestone
                {
                    milestoneTimer = 5,
                    alphaObjects = new List<object>
                        {
                            LUI.LUI_Core.AddText(20, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -0), new Vector2(240, 75), n.bg.GetParentTransform(), "New " + SkillsHandler.instance.GetSkillName(skill) + " training available!"),
                            LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -68), new Vector2(240, 50), n.bg.GetParentTransform(), "Learn trait '" + t.name + "' from a " + SkillsHandler.instance.GetSkillName(skill) + " trainer"),
                            LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(150, 0), new Vector2(240, 30), n.bg.GetParentTransform(), "Click to view milestones")
                        }
                };
                // The same icon choice as AddTraitNotification. The icon images are appended after
                // the three texts.
                if (t.generateTrainerTierIcon != 0)
                {
                    m.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("Skills/" + t.trainerSkill, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));
                    m.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("Trainer/Tiers/" + t.generateTrainerTierIcon, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));
                }
                else
                {
                    m.alphaObjects.Add(LUI.LUI_Core.instance.AddImage("Traits/" + t.id, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()));
                }
                SetAlpha(0, m.alphaObjects);
                n.milestones.Add(m);
            }
        }
        // Only the magic skill adds ability milestones, and only for abilities unlocked by default
        // whose required level is exactly this level.
        if (skill == SkillsHandler.SkillType.magic)
        {
            foreach (var a in AbilityHandler.instance.abilities)
            {
                if (a.levelRequired == level && a.unlockedByDefault && a.levelRequired < GameHandler.ContentMaxLevel)
                {
                    // The spell is added to the action bar now, at queue time, whether or not the
                    // popup has been shown yet.
                    UI_ActionBar.instance.AddSpellOnLevelUp(a);
                    Milestone m = new Milestone
                    {
                        milestoneTimer = 3,
                        alphaObjects = new List<object>
                        {
                            LUI.LUI_Core.instance.AddImage("Abilities/" + a.abilityId, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()),
                            LUI.LUI_Core.AddText(25, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -0), new Vector2(240, 75), n.bg.GetParentTransform(), "New " + SkillsHandler.instance.GetSkillName(skill) + " milestone!"),
                            LUI.LUI_Core.AddText(20, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -68), new Vector2(240, 50), n.bg.GetParentTransform(), "Learned '" + a.name + "'"),
                            LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(150, 0), new Vector2(240, 30), n.bg.GetParentTransform(), "Click to view milestones")
                        }
                    };
                    SetAlpha(0, m.alphaObjects);
                    n.milestones.Add(m);
                }
            }
        }
        // The icon comes from harvestingItems[0], so every matching harvestable must have at least
        // one harvesting item.
        foreach (var ht in HarvestablesHandler.instance.harvestablesList)
        {
            if (ht.skill == skill && ht.level == level && ht.level < GameHandler.ContentMaxLevel)
            {
                Milestone m = new Milestone
                {
                    milestoneTimer = 3,
                    alphaObjects = new List<object>
                        {
                            LUI.LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(ht.harvestingItems[0].itemTypeId), LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, -5), new Vector2(140, 140), n.bg.GetParentTransform()),
                            LUI.LUI_Core.AddText(25, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -0), new Vector2(240, 75), n.bg.GetParentTransform(), "New " + SkillsHandler.instance.GetSkillName(skill) + " milestone!"),
                            LUI.LUI_Core.AddText(20, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(150, -68), new Vector2(240, 50), n.bg.GetParentTransform(), ht.actionName + " " + ht.name),
                            LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(150, 0), new Vector2(240, 30), n.bg.GetParentTransform(), "Click to view milestones")
                        }
                };
                SetAlpha(0, m.alphaObjects);
                n.milestones.Add(m);
            }
        }
        levelUpNotifications.Add(n);
    }

    /// <summary>
    /// Destroys every non-null background and empties the queue, including the entry currently on
    /// screen.
    /// </summary>
    internal void ClearNotifications()
    {
        foreach (var n in levelUpNotifications)
        {
            if (n.bg != null)
            {
                n.bg.Destroy();
            }
        }
        levelUpNotifications.Clear();
    }

    /// <summary>
    /// Calls the per-element lerp toward alpha f. How far each call moves is up to LUI, so callers
    /// repeat it every frame.
    /// </summary>
    void LerpAlpha(float f, List<object> l)
    {
        foreach (var o in l)
        {
            if (o is LUI.LUI_Text)
            {
                ((LUI.LUI_Text)o).LerpTextAlpha(f);
            }
            else if (o is LUI.LUI_Image)
            {
                ((LUI.LUI_Image)o).LerpImageAlpha(f);
            }
        }
    }

    /// <summary>
    /// Sets alpha immediately rather than lerping. It is used to hide milestone elements as soon as
    /// they are built.
    /// </summary>
    void SetAlpha(float f, List<object> l)
    {
        foreach (var o in l)
        {
            if (o is LUI.LUI_Text)
            {
                ((LUI.LUI_Text)o).SetTextAlpha(f);
            }
            else if (o is LUI.LUI_Image)
            {
                ((LUI.LUI_Image)o).SetImageAlpha(f);
            }
        }
    }


    private void Update()
    {
        if (levelUpNotifications.Count > 0)
        {
            // The queue is paused while a cinematic, a dialogue, a quest notification timer, a
            // quest-complete screen, the demo info, a book, a queued tutorial tip, the feedback
            // popup or the bank is active.
            if (!CinematicMaster3000.instance.CinematicActive()
                && !DialogueHandler.instance.dialogueActive
                && UI_Notifications.instance.timer_QuestNotification <= 0
                && !UI_QuestComplete.instance.active 
                && !UI_DemoInfo.instance.active
                && !UI_Book.instance.active
                && UI_TutorialTips.instance.tipsQueue.Count == 0
                && !UI_FeedbackPopup.instance.active
                && !UI_Bank.instance.active)
            {
                var n = levelUpNotifications[0];
                // Plays once and clears the id, so paused frames and rewinds don't replay it.
                if (n.sfx != 0)
                {
                    AudioHandler.instance.Play2DSound(n.sfx);
                    n.sfx = 0;
                }
                // startTimer is decremented before the check, and the milestone and end logic only
                // starts on the frame after it reaches 0 or below. For example, 3 at 60 fps gives
                // about 180 frames of the main page.
                if (n.startTimer > 0)
                {
                    n.startTimer -= 1 * Time.deltaTime;

                    // Called every frame of the start phase, so the background keeps easing toward
                    // its resting position and 0.8 alpha.
                    n.bg.LerpPosition(new Vector2(0, 0));
                    n.bg.LerpImageAlpha(0.8f);
                    LerpAlpha(1, n.alphaObjects);
                    return;
                }
                else
                {
                    if (n.milestones.Count > 0)
                    {
                        // Main-page text is faded out while milestones play. The background stays
                        // visible because it is not in alphaObjects.
                        LerpAlpha(0, n.alphaObjects);
                        Milestone m = n.milestones[0];
                        m.milestoneTimer -= 1 * Time.deltaTime;
                        if (m.milestoneTimer > 2)
                        {
                            LerpAlpha(0.8f, m.alphaObjects);
                        }
                        else if (m.milestoneTimer < 1)
                        {
                            LerpAlpha(0, m.alphaObjects);
                            // During the fade-out of the last milestone, the whole popup also
                            // fades, and endTimer counts down alongside the milestone timer. If
                            // the milestone is removed first, the next frames fall through to the
                            // no-milestone branch and finish the countdown there.
                            if (n.milestones.Count == 1)
                            {
                                LerpAlpha(0, n.alphaObjects);
                                n.endTimer -= 1 * Time.deltaTime;
                                n.bg.LerpImageAlpha(0);
                                if (n.endTimer <= 0)
                                {
                                    n.bg.Destroy();
                                    levelUpNotifications.Remove(n);
                                }
                            }
                        }
                        // Checked after the phase logic, so a milestone that crosses 0 this frame
                        // has already had its fade-out lerp applied.
                        if (m.milestoneTimer <= 0)
                        {
                            n.milestones.Remove(m);
                        }
                    }
                    else
                    {
                        // No milestones remain, so the popup fades and is removed once endTimer
                        // reaches 0 or below. An entry whose timers were zeroed by a quest update
                        // arrives here on its first frame at the front.
                        LerpAlpha(0, n.alphaObjects);
                        n.endTimer -= 1 * Time.deltaTime;
                        n.bg.LerpImageAlpha(0);
                        if (n.endTimer <= 0)
                        {
                            n.bg.Destroy();
                            levelUpNotifications.Remove(n);
                        }
                    }
                }
                
            }
            else
            {
                // Rewinds the front entry to 3 seconds shown and 1 second of fade-out, regardless
                // of the values its Add method chose, and fades it out. When the pause ends, the
                // whole main page fades back in. The current milestone is hidden but keeps its
                // remaining timer.
                var n = levelUpNotifications[0];
                n.startTimer = 3;
                n.endTimer = 1;
                LerpAlpha(0, n.alphaObjects);
                n.bg.LerpImageAlpha(0);
                if (n.milestones.Count > 0)
                {
                    var m = n.milestones[0];
                    LerpAlpha(0, m.alphaObjects);
                }
            }
        }
    }
}
