/*
 * Draws the achievements tab: a points panel with a trophy tier, a tracker panel for one chosen
 * achievement, an unlocked-count label with a progress bar, and a button that toggles the full
 * achievements window. Draw reads everything from AchievementHandler.instance at call time, so the
 * figures shown are only as fresh as the last Draw. After SetupUI, a repeating timer calls
 * Activate again every half second while the tab is active.
 */
using LUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_BottomRightTab_Achievements : UI_BottomRightTab {
    /// <summary>
    /// Set in Awake to the last instance that woke.
    /// </summary>
    public static UI_BottomRightTab_Achievements instance;
    public class BestiaryEntry {
        public string npcName;
        public List<int> npcIds = new List<int>();
    }
    public List<BestiaryEntry> bestiaryEntries = new List<BestiaryEntry>();

    private void Awake() {
        instance = this;
    }
    public override void SetupUI() {
        tabName = "Achievements";
        base.SetupUI();
        // The first call comes one second after setup, and later calls follow every 0.5 seconds
        // for the lifetime of this component.
        InvokeRepeating("Tick500", 1, 0.5f);
    }

    private void Tick500() {
        if (active) {
            Activate();
        }
    }

    public const int rowHeight = 50;
    public override void Draw() {
        int unlockedAchievementCount = AchievementHandler.instance.unlockedAchievements.Count;
        int totalAchievements = AchievementHandler.instance.totalAchievementsCount;
        // Integer division splits the total into nine tiers. With 90 achievements and 25 unlocked,
        // the tier size is 90/9 = 10 and the tier is 25/10 + 1 = 3. With all 90 unlocked it is 10,
        // which Mathf.Min caps at 9, so trophy ids stay in the range 1 to 9.
        int trophyId = Mathf.Min(9, (unlockedAchievementCount / (totalAchievements / 9)) + 1);
        LUI_Image pointsBG = LUI_Core.instance.AddImage("Achievements/PointsBg", Position.topMiddle, Position.topMiddle, new Vector2(10, -35), new Vector2(230, 70), scrollView.GetContentTransform());
        pointsBG.SetImageAlpha(0.3f);
        LUI_Core.instance.AddImage(string.Format("Achievements/Trophies/{0}", trophyId), Position.middleLeft, Position.middleLeft, new Vector2(0, 0), new Vector2(50, 50), pointsBG);
        LUI_Core.AddText(35, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(50, -10), new Vector2(180, 50), pointsBG, AchievementHandler.instance.GetAchievementPoints().ToString());
        LUI_Core.AddText(14, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, 30), new Vector2(230, 25), pointsBG, "Achievement points");
        LUI_Image pointsBG2 = LUI_Core.instance.AddImage("Achievements/PointsBg", Position.topMiddle, Position.topMiddle, new Vector2(10, -215), new Vector2(230, 100), scrollView.GetContentTransform());
        pointsBG2.SetImageAlpha(0.3f);
        LUI_Core.AddText(14, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, 25), new Vector2(230, 30), pointsBG2, "Achievement tracker");
        // Start of tracked achievement
        string currentAchievement = PlayerPrefs.GetString("TrackedAchievement");
        // Unity's PlayerPrefs.GetString returns an empty string for a missing key. A first run
        // therefore falls back to the fishing achievement and stores it, so later draws read it
        // back.
        if (currentAchievement == "") {
            currentAchievement = "level_fishing_10";
            PlayerPrefs.SetString("TrackedAchievement", "level_fishing_10");
        }
        if (currentAchievement != "") {
            AchievementHandler.Achievement currentAchievementObject = AchievementHandler.instance.GetAchievement(currentAchievement);
            // The icon and texts are drawn only for ids that GetAchievement resolves. An unknown
            // stored id leaves the tracker panel showing just its heading and frame.
            if (currentAchievementObject != null) {
                LUI_Core.instance.AddImage($"Achievements/Icons/{currentAchievement}", Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(40, 40), pointsBG2);
                LUI_Core.AddText(12, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -45), new Vector2(230, 25), pointsBG2, currentAchievementObject.subcategoryName);
                LUI_Core.AddText(14, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -72), new Vector2(230, 25), pointsBG2, currentAchievementObject.name);
                LUI_Core.AddText(18, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -10), new Vector2(230, 25), pointsBG2, currentAchievementObject.GetCompletionRate().ToString() + "%");
            }
        }
        // Added after the icon with the same position and size, so the frame is the later sibling
        // in the same spot and is drawn whether or not an icon was found.
        LUI_Core.instance.AddImage("Achievements/Frame", Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(40, 40), pointsBG2);
        LUI_Core.AddText(17, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(10, -125), new Vector2(185, 25), scrollView.GetContentTransform(), unlockedAchievementCount + "/" + totalAchievements + " unlocked");

        LUI_Image pointsBG3 = LUI_Core.instance.AddImage("Achievements/PointsBg", Position.topMiddle, Position.topMiddle, new Vector2(10, -155), new Vector2(230, 10), scrollView.GetContentTransform());
        LUI_Image pointsActualBar = LUI_Core.instance.AddImage("Achievements/PointsBg", Position.topLeft, Position.topLeft, new Vector2(10, 0), new Vector2(0, 0), pointsBG3);
        pointsActualBar.SetImageColor(Color.green);
        // The float casts keep the ratio fractional; integer division would give 0 until
        // everything is unlocked. For example, 25 of 90 passes about 0.28 as the bar's horizontal
        // stretch.
        pointsActualBar.SetStretch(0, (float) unlockedAchievementCount/ (float) totalAchievements, 0, 1);
        LUI_Core.instance.AddButton("View all achievements", Position.bottomMiddle, Position.bottomMiddle, new Vector2(10, 5), new Vector2(230, 30), (x) => { UI_Achievements.instance.ToggleWindow(); }, null, scrollView.GetContentTransform());
    }
}
