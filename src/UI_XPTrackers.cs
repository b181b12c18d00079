/*
 * Shows one panel per skill that recently gained experience, with its level, a progress bar and
 * floating gain labels. CreateXPTracker is the entry point: it refreshes the existing panel for
 * that skill or inserts a new one at the top. Each refresh restarts a 60-second lifetime. Update
 * runs the flash and drop animations and keeps live panels in their vertical slots. It slides a
 * panel off to the left during its last second and destroys it when the lifetime reaches zero.
 * RemoveAll cuts every lifetime to 0.1 seconds, so all panels leave almost at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_XPTrackers : MonoBehaviour
{
    public LUI.LUIRect container;
    public static UI_XPTrackers instance;
    /// <summary>
    /// Newest skill first. A panel's index sets its vertical slot.
    /// </summary>
    List<XPTracker> XPtrackers = new List<XPTracker>();

    class XPTracker
    {
        /// <summary>
        /// Seconds left before removal. UpdateXp resets it to 60, and only Update counts it down.
        /// </summary>
        public float deathTimer;
        public float flashTimer;


        public LUI.LUI_Image image_background;
        public LUI.LUI_Image image_xpBar;
        public LUI.LUI_Image image_flash;
        public LUI.LUI_Image image_maxed;
        public LUI.LUI_Text text_skillName;
        public LUI.LUI_Text text_percentage;
        public LUI.LUI_Text text_levelMin;
        public LUI.LUI_Text text_levelMax;
        public List<LUI.LUI_Text> xpDrops = new List<LUI.LUI_Text>();
        public SkillsHandler.SkillType skillType;

        public XPTracker(UnitSkills.Skill skill, float xpDrop)
        {
            skillType = skill.skillType;
            // Anchored middle-left and starting at x -200, so a new panel slides in from the left.
            image_background = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.middleLeft, LUI.Position.middleLeft, new Vector2(-200f, 0), new Vector2(200, 40), UI_XPTrackers.instance.container.GetParentTransform());
            image_flash = LUI.LUI_Core.instance.AddImage("White", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(3, -3), new Vector2(194, 34), image_background.GetParentTransform());
            image_flash.SetImageAlpha(0);
            image_xpBar = LUI.LUI_Core.instance.AddImage("Common/xpbar", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(25, -30), new Vector2(150, 3), image_background.GetParentTransform());
            image_maxed = LUI.LUI_Core.instance.AddImage("SkillsTab/Maxed", LUI.Position.middleRight, LUI.Position.middleRight, new Vector2(0, 0), new Vector2(25, 25), image_background.GetParentTransform());
            image_maxed.SetActive(false);
            text_skillName = LUI.LUI_Core.AddText(18, TextAnchor.UpperCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, -5), new Vector2(200, 40), image_background.GetParentTransform(), SkillsHandler.instance.GetSkillName(skill.skillType));
            text_percentage = LUI.LUI_Core.AddText(16, TextAnchor.UpperCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, -20), new Vector2(200, 40), image_background.GetParentTransform(), "");
            text_levelMin = LUI.LUI_Core.AddText(14, TextAnchor.MiddleCenter, LUI.Position.middleLeft, LUI.Position.middleLeft, new Vector2(0, 0), new Vector2(25, 25), image_background.GetParentTransform(), "");
            text_levelMax = LUI.LUI_Core.AddText(14, TextAnchor.MiddleCenter, LUI.Position.middleRight, LUI.Position.middleRight, new Vector2(0, 0), new Vector2(25, 25), image_background.GetParentTransform(), "");

            UpdateXp(skill, xpDrop);
        }

        public void UpdateXp(UnitSkills.Skill s, float xpDrop)
        {
            flashTimer = 0.5f;
            deathTimer = 60;

            // A positive gain sets a cyan flash at once. Otherwise only the colour turns red here,
            // and UpdateFlash applies the alpha from flashTimer on the next frame.
            if (xpDrop > 0)
            {
                image_flash.SetImageColor(Color.cyan);
                image_flash.SetImageAlpha(flashTimer);
            }
            else
            {
                image_flash.SetImageColor(Color.red);
            }

            // Progress within the current level. If level L starts at 1000 xp and L+1 at 1500,
            // 1200 xp gives 200 of 500: 0.4, a 60-unit bar and 40%. A negative remainder is
            // clamped to 0.
            int currentLevelMinXp = ((int)s.xp - SkillsHandler.GetXpRequiredForLevel(s.GetLevel()));
            if (currentLevelMinXp < 0) { currentLevelMinXp = 0; }
            int currentLevelMaxXp = SkillsHandler.GetXpRequiredForLevel(s.GetLevel() + 1) - SkillsHandler.GetXpRequiredForLevel(s.GetLevel());
            int level = s.GetLevel();
            float percentage = (float)currentLevelMinXp / (float)currentLevelMaxXp;

            text_levelMin.SetText(s.GetLevel().ToString() + "");

            // At level 100 or higher the bar, percent and next-level number are hidden and the
            // maxed icon is shown instead.
            if (level < 100)
            {
                image_xpBar.SetSize(new Vector2(150 * percentage, image_xpBar.GetSize().y));
                // Clamped to 99, so the text never reads 100% before the level changes.
                text_percentage.SetText(((int)Mathf.Clamp(percentage * 100, 0, 99)).ToString() + "%");
                text_levelMax.SetText(Mathf.Clamp(s.GetLevel() + 1, 1, 100).ToString() + "");
            }
            else
            {
                image_xpBar.SetActive(false);
                text_percentage.SetActive(false);
                text_levelMax.SetActive(false);
                image_maxed.SetActive(true);
            }

            // The gain label shows at most one decimal, so 12.34 reads +12.3 and 5 reads +5.
            LUI.LUI_Text dropText = LUI.LUI_Core.AddText(16, TextAnchor.MiddleCenter, LUI.Position.middleRight, LUI.Position.middleRight, new Vector2(40, 0), new Vector2(40, 40), image_background.GetParentTransform(), "+" + xpDrop.ToString("0.#"));
            dropText.SetTextAlpha(15f);
            dropText.text.resizeTextForBestFit = true;
            dropText.text.resizeTextMaxSize = 18;
            xpDrops.Insert(0, dropText);
        }

        public void UpdateXPDrops()
        {
            
            // Same drop animation as the variable panels: drop i heads for x 40*(i+1) and is
            // destroyed once its alpha is below 0.
            for (int i = 0; i < xpDrops.Count; i++)
            {
                LUI.LUI_Text xpDrop = xpDrops[i];
                xpDrop.LerpTextAlpha(-0.2f, 1f);
                xpDrop.LerpPosition(new Vector2(40 * (i + 1), 0), 5f);

                if (xpDrop.GetTextAlpha() < 0)
                {
                    xpDrops.Remove(xpDrop);
                    xpDrop.Destroy();
                }
            }
        }
        public void UpdateFlash()
        {
            if (flashTimer > 0)
            {
                flashTimer = flashTimer - (1f * Time.deltaTime);
                image_flash.SetImageAlpha(flashTimer);
            }
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        LUI.LUI_Core.instance.Setup();
        container = LUI.LUI_Core.instance.AddEmptyContainer("XPTrackers");
    }

    public void CreateXPTracker(UnitSkills.Skill skill, float xpDrop)
    {
        // Nothing is created while the option is off or character creation is active, so skill
        // gains during those times show no panel.
        if (GameplayOptions.instance.options.showXpTrackers == false)
        {
            return;
        }

        if (UI_CharacterCreation.instance.active == true)
        {
            return;
        }

        bool foundOne = false;

        // Every panel with this skill type is refreshed. A new panel is made only when none
        // matches, so each skill has one panel.
        foreach (XPTracker tracker in XPtrackers)
        {
            if (tracker != null)
            {
                if (tracker.skillType == skill.skillType)
                {
                    tracker.UpdateXp(skill, xpDrop);
                    foundOne = true;
                }
            }
        }

        if (foundOne == false)
        {
            // Inserted at index 0, so the new skill takes the top slot and older panels move down
            // one.
            XPtrackers.Insert(0, new XPTracker(skill, xpDrop));
        }
    }

    public void RemoveAll()
    {
        for (int i = 0; i < XPtrackers.Count; i++)
        {
            XPTracker tracker = XPtrackers[i];

            if (tracker != null)
            {
                // 0.1 is below the one-second slide-out threshold, so each panel heads left at
                // once and is destroyed about 0.1 seconds later.
                tracker.deathTimer = 0.1f;
            }
        }
    }

    void Update()
    {
         
        for (int i = 0; i < XPtrackers.Count; i++)
        {
            XPTracker tracker = XPtrackers[i];

            if (tracker != null)
            {
                tracker.UpdateFlash();
                tracker.UpdateXPDrops();
                tracker.deathTimer = tracker.deathTimer - (1 * Time.deltaTime);

                // With more than one second left, slot i targets (0, -35 - i*40); for example, i =
                // 2 gives y -115. In the last second the target moves to x -500, sliding the panel
                // off to the left.
                if (tracker.deathTimer > 1f)
                {
                    tracker.image_background.LerpPosition(new Vector2(0f, -35f - (i * 40)), 10f);
                }
                else
                {
                    tracker.image_background.LerpPosition(new Vector2(-500f, -35f - (i * 40)), 10f);
                }

                if (tracker.deathTimer <= 0)
                {
                    tracker.image_background.Destroy();
                    XPtrackers.Remove(tracker);
                }
            }
        }
    }
}
