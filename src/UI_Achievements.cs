/*
 * Builds the category list once per window setup and redraws the achievement list whenever the
 * window opens, a subcategory is picked or a reward is claimed. The chosen subcategory lives only
 * in PlayerPrefs. SelectSubcategory writes it, GetSelectedSubcategory reads it back with a
 * fallback, and Draw discards the previous container and rebuilds every row from scratch.
 * DrawAchievement decides for each row whether it is unlocked, visible and claimable. Claim hands
 * rewards to AchievementHandler and sends experience in a skill of the player's choice to the
 * picker window.
 */
using System.Collections.Generic;
using LUI;
using UnityEngine;

/// <summary>
/// Window with every achievement: categories and subcategories on the left, the chosen
/// subcategory's achievements on the right with their progress and rewards. The selection is kept
/// in PlayerPrefs (AchievementCategory, AchievementSubCategory), where a clicked achievement popup
/// also writes it.
/// </summary>
public class UI_Achievements : LUI_DragWindow
{
    /// <summary>
    /// Assigned in Awake, so it is null until this component has awakened.
    /// </summary>
    public static UI_Achievements instance;

    LUI_ScrollView scrollView_categories;
    LUI_ScrollView scrollView_achievements;
    /// <summary>
    /// Parent of every row of the shown subcategory; destroying it removes all of those rows at
    /// once.
    /// </summary>
    LUIRect container_achievements;

    /// <summary>
    /// Row pitch in pixels. Each row image is rowHeight - 5 = 90 high, leaving a 5 pixel gap. Three
    /// achievements give a content height of 3 * 95 + 10 = 295.
    /// </summary>
    const int rowHeight = 95;

    void Awake()
    {
        instance = this;
    }

    public override void SetupWindow()
    {
        // Built only when the background was never spawned or has been destroyed, so reopening the
        // window does not add a second set of category labels and buttons.
        if (image_windowbackground == null || image_windowbackground.spawnedObject == null)
        {
            LUI_Core.instance.Setup();
            SetupDragWindow("Achievements", new Vector2(800f, 560f));

            scrollView_categories = LUI_Core.instance.AddScrollView(Position.topLeft, Position.topLeft, new Vector2(10f, -55f), new Vector2(230f, 490f), image_windowbackground.GetParentTransform());
            scrollView_achievements = LUI_Core.instance.AddScrollView(Position.topLeft, Position.topLeft, new Vector2(250f, -55f), new Vector2(540f, 490f), image_windowbackground.GetParentTransform());

            // One counter runs through category headers and subcategory buttons alike, 32 pixels
            // apart. A category with two subcategories takes rows 0 to 2, so the next header sits
            // at y = -96.
            int row = 0;
            foreach (AchievementHandler.AchievementCategory category in AchievementHandler.instance.categories)
            {
                LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(5, -row * 32), new Vector2(210, 30), scrollView_categories.GetContentTransform(), category.name);
                row++;
                foreach (AchievementHandler.AchievementSubCategory subcategory in category.subcategories)
                {
                    // The subcategory itself is the callback argument that SelectSubcategory casts
                    // back from vars[0].
                    subcategory.brainletbutton = LUI_Core.instance.AddButton(subcategory.name, Position.topLeft, Position.topLeft, new Vector2(15, -row * 32), new Vector2(195, 30), SelectSubcategory, new object[] { subcategory }, scrollView_categories.GetContentTransform());
                    row++;
                }
            }
            scrollView_categories.SetContentHeight(row * 32 + 10);
        }
    }

    /// <summary>
    /// Opens the window (or redraws it when open) on the subcategory stored in PlayerPrefs.
    /// </summary>
    public void Activate()
    {
        // When the window is already open it is only redrawn, so a selection just written to
        // PlayerPrefs shows at once.
        if (!active)
        {
            Open();
        }
        else
        {
            Draw();
        }
    }

    public override void OnActivate()
    {
        base.OnActivate();
        Draw();
    }

    void SelectSubcategory(object[] vars)
    {
        AchievementHandler.AchievementSubCategory subcategory = (AchievementHandler.AchievementSubCategory)vars[0];
        // Both names are stored because GetSelectedSubcategory matches on the pair. Subcategories
        // with the same name in different categories therefore stay distinct.
        PlayerPrefs.SetString("AchievementCategory", subcategory.categoryName);
        PlayerPrefs.SetString("AchievementSubCategory", subcategory.name);
        Draw();
    }

    /// <summary>
    /// The stored subcategory, or the first one when nothing (or nothing known) is stored.
    /// </summary>
    AchievementHandler.AchievementSubCategory GetSelectedSubcategory()
    {
        string categoryName = PlayerPrefs.GetString("AchievementCategory");
        string subcategoryName = PlayerPrefs.GetString("AchievementSubCategory");
        AchievementHandler.AchievementSubCategory first = null;
        foreach (AchievementHandler.AchievementCategory category in AchievementHandler.instance.categories)
        {
            foreach (AchievementHandler.AchievementSubCategory subcategory in category.subcategories)
            {
                // The first subcategory seen is the fallback. When no stored pair matches, the
                // first subcategory of the first category that has any is returned; null comes
                // back only when there are none at all.
                if (first == null) first = subcategory;
                if (subcategory.categoryName == categoryName && subcategory.name == subcategoryName) return subcategory;
            }
        }
        return first;
    }

    void Draw()
    {
        // Replacing the container on every draw keeps rows from the previously shown subcategory
        // from staying behind.
        if (container_achievements != null)
        {
            container_achievements.Destroy();
        }
        container_achievements = LUI_Core.instance.AddEmptyContainer("Achievements", scrollView_achievements.GetContentTransform());

        AchievementHandler.AchievementSubCategory subcategory = GetSelectedSubcategory();
        // With no subcategories at all, the fresh container stays empty and the title keeps its
        // old text.
        if (subcategory == null) return;

        text_windowTitle.SetText("Achievements - " + subcategory.categoryName + " - " + subcategory.name);

        int i = 0;
        foreach (AchievementHandler.Achievement achievement in subcategory.achievements)
        {
            DrawAchievement(achievement, -i * rowHeight);
            i++;
        }
        scrollView_achievements.SetContentHeight(i * rowHeight + 10);
    }

    void DrawAchievement(AchievementHandler.Achievement achievement, float y)
    {
        bool unlocked = AchievementHandler.instance.HasAchievement(achievement.id);
        // Hidden achievements show only their hidden text until their visibility checks pass.
        bool visible = unlocked || achievement.visiblityChecks == "" || CBActions.instance.CheckCBChecks(achievement.visiblityChecks, this);

        LUI_Image row = LUI_Core.instance.AddImage("Achievements/PointsBg", Position.topLeft, Position.topLeft, new Vector2(0, y), new Vector2(520, rowHeight - 5), container_achievements);
        // The row whose id is stored under the Achievement key is drawn brighter, at alpha 0.6
        // against 0.3.
        row.SetImageAlpha(PlayerPrefs.GetString("Achievement") == achievement.id ? 0.6f : 0.3f);

        // A hidden achievement gets the generic hidden icon. A locked but visible one shows its
        // own icon, dimmed to alpha 0.3.
        LUI_Image icon = LUI_Core.instance.AddImage(visible ? "Achievements/Icons/" + achievement.id : "Achievements/Hidden", Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(60, 60), row);
        if (!unlocked) icon.SetImageAlpha(0.3f);
        LUI_Core.instance.AddImage("Achievements/Frame", Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(60, 60), row);

        LUI_Core.AddText(16, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(75, -3), new Vector2(300, 22), row, (visible ? achievement.name : "???") + " (" + achievement.level + ")");
        LUI_Core.AddText(12, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(75, -25), new Vector2(300, 40), row, visible ? achievement.description : achievement.achievementHiddenText);
        // Unlocked achievements show Completed. Locked ones without requirements show 0% without
        // calling GetCompletionRate.
        LUI_Core.AddText(14, TextAnchor.MiddleRight, Position.topRight, Position.topRight, new Vector2(-10, -3), new Vector2(130, 22), row, unlocked ? "Completed" : (achievement.achievementRequirements.Count > 0 ? achievement.GetCompletionRate() : 0) + "%");

        // Rewards along the bottom of the row.
        int r = 0;
        foreach (AchievementHandler.AchievementReward reward in achievement.rewards)
        {
            // Rewards run left to right in 34 pixel steps from x = 75, so the third starts at 75 +
            // 2 * 34 = 143. Its text sits over the same 30 by 30 square.
            LUI_Image rewardImage = LUI_Core.instance.AddImage(reward.GetImage(), Position.bottomLeft, Position.bottomLeft, new Vector2(75 + r * 34, 3), new Vector2(30, 30), row);
            Utils.AddUIMouseHover(reward.GetHoverText(), rewardImage);
            LUI_Core.AddText(11, TextAnchor.LowerRight, Position.bottomLeft, Position.bottomLeft, new Vector2(75 + r * 34, 3), new Vector2(30, 30), row, reward.GetText()).AddOutline();
            r++;
        }

        // Claim appears on unlocked achievements for which RewardsClaimed is false, and Track on
        // locked ones that are visible. Hidden ones, and unlocked ones with everything claimed,
        // get no button.
        if (unlocked && !AchievementHandler.instance.RewardsClaimed(achievement))
        {
            LUI_Core.instance.AddButton("Claim", Position.bottomRight, Position.bottomRight, new Vector2(-10, 5), new Vector2(80, 28), Claim, new object[] { achievement }, row);
        }
        else if (!unlocked && visible)
        {
            // Tracking only writes the id to PlayerPrefs; the window is not redrawn.
            LUI_Core.instance.AddButton("Track", Position.bottomRight, Position.bottomRight, new Vector2(-10, 5), new Vector2(80, 28), (x) => { PlayerPrefs.SetString("TrackedAchievement", achievement.id); }, null, row);
        }
    }

    /// <summary>
    /// Only these four reward types carry checks. Any other type gives null, which Claim treats as
    /// nothing to check.
    /// </summary>
    static List<CBActions.CBCheck> GetRewardChecks(AchievementHandler.AchievementReward reward)
    {
        if (reward is AchievementHandler.ItemReward item) return item.checks;
        if (reward is AchievementHandler.XPReward xp) return xp.checks;
        if (reward is AchievementHandler.QuestActionReward action) return action.checks;
        if (reward is AchievementHandler.QuestCustomReward custom) return custom.checks;
        return null;
    }

    /// <summary>
    /// Claims every reward not claimed yet whose checks pass. Experience in a skill of the player's
    /// choice goes through the skill picker, which records the claim once a skill is picked.
    /// </summary>
    void Claim(object[] vars)
    {
        AchievementHandler.Achievement achievement = (AchievementHandler.Achievement)vars[0];
        AchievementHandler.ClaimedReward claimed = AchievementHandler.instance.GetClaimedReward(achievement.id);

        foreach (AchievementHandler.AchievementReward reward in achievement.rewards)
        {
            // Rewards already in the claimed record are skipped, so pressing Claim again only
            // hands out what is left.
            if (claimed != null && claimed.claimedRewardIds.Contains(reward.id)) continue;

            List<CBActions.CBCheck> checks = GetRewardChecks(reward);
            // A reward whose checks fail stays unclaimed and can be claimed on a later press.
            if (checks != null && !CBActions.instance.CheckCBChecks(checks, this)) continue;

            AchievementHandler.XPReward xp = reward as AchievementHandler.XPReward;
            // A skill type of none means the player chooses the skill.
            if (xp != null && xp.skillType == SkillsHandler.SkillType.none)
            {
                // The record is created up front, so the picker has an entry to add this reward to
                // once a skill is chosen.
                if (claimed == null)
                {
                    claimed = new AchievementHandler.ClaimedReward { achievementId = achievement.id };
                    AchievementHandler.instance.claimedRewards.Add(claimed);
                }
                UI_SelectableAchievementXpReward picker = UI_SelectableAchievementXpReward.instance;
                picker.selectedAchievement = achievement;
                picker.selectedReward = reward;
                picker.xpAmount = xp.xpAmount;
                picker.itemIdToRemove = 0;
                picker.Open();
                // The loop stops at this reward, so any rewards after it wait for another press of
                // Claim.
                break;
            }

            AchievementHandler.instance.ClaimReward(achievement, reward);
            // Re-read after every claim, since ClaimReward may have just created the record that
            // the skip test above relies on.
            claimed = AchievementHandler.instance.GetClaimedReward(achievement.id);
        }

        // Rebuilding the rows shows the new claim state, including whether the Claim button
        // remains.
        Draw();
    }

    void Update()
    {
        // Dragging is polled every frame.
        UpdateDrag();
    }
}
