/*
 * Shows a completion window for a quest, listing experience, item and ability rewards, plus custom
 * reward lines, for entries whose checks pass. Activate reads the quest from QuestHandler and
 * builds the layout top to bottom on a 30-pixel row grid, growing the background height as
 * sections are added. It leaves the collected texts fully transparent and the experience and item
 * reward containers hidden. While active, Update runs alpha and position lerps on the texts and
 * trophies every frame and shows those reward containers after half a second. Close destroys the
 * layout and raises OnClose with the quest id.
 */
using LUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_QuestComplete : MonoBehaviour
{
    public static UI_QuestComplete instance;

    LUI_ScrollView scrollview;
    LUIRect container;

    LUI_Image image_windowbackground;
    /// <summary>
    /// Kept so that Close can report which quest the window belonged to.
    /// </summary>
    public int activeQuestId = 0;
    public bool active;

    LUI_Image image_trohpyL;
    LUI_Image image_trohpyR;

    LUIRect container_xprewards;
    LUIRect container_itemrewards;

    /// <summary>
    /// Seconds left before the reward containers are shown. It is counted down with scaled delta
    /// time, so it stops while timeScale is 0.
    /// </summary>
    float showRewardsTimer = 0;
    /// <summary>
    /// Texts that start at alpha 0 and are lerped toward 1 every frame in Update. The list is
    /// cleared at the start of each Activate, so texts from an earlier window are not kept.
    /// </summary>
    public List<LUI_Text> alphaLerpTexts = new List<LUI_Text>();

    LUI_Text text_questName;

    LUIRect container_customRewards;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Raised by Close with a one-element array holding activeQuestId.
    /// </summary>
    public event OnCloseUI OnClose;

    /// <summary>
    /// The params array lets this method be the close button's callback. Its contents are ignored.
    /// </summary>
    public void Close(params object[] vars)
    {
        active = false;
        if (container != null) container.Destroy();
        // The null check skips the call when nothing is subscribed.
        if (OnClose != null) OnClose(new object[] { activeQuestId });
    }

    public void Activate(int questId)
    {
        activeQuestId = questId;

        QuestHandler.Quest questInfo = QuestHandler.instance.GetQuest(questId);

        // Returns before active is set or anything is built. Any window already open stays as it
        // is, and no OnClose is raised for the skipped quest.
        if (questInfo.dontShowCompletionScreen)
        {
            // Don't show this completion window if this is set to true.
            // Kind of works like a "skip"
            return;
        }

        active = true;
        LUI_Core.instance.Setup();
        alphaLerpTexts.Clear();
        // Base background height. It grows by 150 for each reward section and by the rows each
        // custom reward line uses, and is applied at the end.
        int height = 200;
        if(container != null) container.Destroy();
        container = LUI_Core.instance.AddEmptyContainer("QuestComplete");
        // Keeps this window above other UI containers.
        container.BringToTop();
        image_windowbackground = LUI_Core.instance.AddImage("Common/QuestCompleteBg", Position.center, Position.center, Vector2.zero, new Vector2(600, 450), container.GetParentTransform());
        image_windowbackground.RaycastImage(true);
        LUI_Image bar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(600, 75), image_windowbackground.GetParentTransform());
        bar.SetImageColor(Color.cyan);
        bar.RaycastImage(true);
        LUI_Core.instance.AddButton("Common/button_close", "", 0, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Close, null, bar.GetParentTransform());

        // The left trophy starts 300 pixels in from the top-left corner, invisible. Update then
        // lerps it toward (0, -20) and alpha 1.
        image_trohpyL = LUI_Core.instance.AddImage("Common/QuestCompleteTrophy", Position.topLeft, Position.topLeft, new Vector2(300, -20), new Vector2(150, 150), image_windowbackground.GetParentTransform());
        // The right trophy mirrors the left: it is anchored to the top-right at -300 and flipped
        // by the negative x scale below. It starts at full alpha.
        image_trohpyR = LUI_Core.instance.AddImage("Common/QuestCompleteTrophy", Position.topLeft, Position.topRight, new Vector2(-300, -20), new Vector2(150, 150), image_windowbackground.GetParentTransform());
        image_trohpyR.SetScale(-1, 1);
        image_trohpyL.SetImageAlpha(0);
        image_trohpyR.SetImageAlpha(1);

        // Best-fit sizing between 0 and 45 points, with wrapping and vertical truncation, keeps
        // long quest names inside the 350×50 box. A null name becomes an empty string.
        text_questName = LUI_Core.AddText(45, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, 0), new Vector2(350, 50), image_windowbackground.GetParentTransform(), questInfo.questName ?? "");
        text_questName.SetFont("Calligraphica_Light");
        text_questName.text.resizeTextForBestFit = true;
        text_questName.text.horizontalOverflow = HorizontalWrapMode.Wrap;
        text_questName.text.verticalOverflow = VerticalWrapMode.Truncate;
        text_questName.text.resizeTextMinSize = 0;
        text_questName.text.resizeTextMaxSize = 45;
        alphaLerpTexts.Add(text_questName);
        LUI_Text completeText = LUI_Core.AddText(25, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -35), new Vector2(500, 50), image_windowbackground.GetParentTransform(), "Quest complete!");
        completeText.SetFont("Calligraphica_Light");
        alphaLerpTexts.Add(completeText);

        // currentOffset is a row index, and each element sits at y = -currentOffset * yOffset.
        // Starting at row 3 puts the first section header at -90, below the name and "Quest
        // complete!". Its icon row sits at row 4 (-120), and three more rows push the next header
        // to row 7 (-210).
        int currentOffset = 3;
        int yOffset = 30;

        container_xprewards = LUI_Core.instance.AddEmptyContainer("xprewards", image_windowbackground.GetParentTransform());

        // Add xp gained
        if (questInfo.questXPRewards.Count > 0)
        {
            height += 150;
            completeText = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffset * yOffset), new Vector2(300, 25), container_xprewards.GetParentTransform(), "Experience gained:");
            completeText.SetFont("Calligraphica_Light");
            completeText.AddOutline();
            currentOffset += 1;
            // The row's width is taken from the full reward list count at 45 pixels per entry.
            LUIRect xpRewardContainer = LUI_Core.instance.AddContainer("SkillIcons", Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffset * yOffset), new Vector2(45 * questInfo.questXPRewards.Count, 40), container_xprewards.GetParentTransform());

            List<object> rewards = new List<object>();
            foreach (var reward in questInfo.questXPRewards)
            {
                // Only rewards whose checks pass get an icon cell.
                if (CBActions.instance.CheckCBChecks(reward.checks, this))
                {
                    rewards.Add(AddXpReward(reward));
                }
            }
            // Passes the collected cells and the row container to
            // LUI_Utilities.FillRectsHorizontally.
            LUI_Utilities.FillRectsHorizontally(rewards, xpRewardContainer);
            currentOffset += 1;
            currentOffset += 1;
            currentOffset += 1;
        }

        container_itemrewards = LUI_Core.instance.AddEmptyContainer("itemrewards", image_windowbackground.GetParentTransform());

        // Item and ability rewards share one section, so their counts are added together for the
        // section check and the row width.
        int itemRewardsCount = questInfo.questItemRewards.Count + questInfo.questAbilityRewards.Count;

        // Add item rewards
        if (itemRewardsCount > 0)
        {
            height += 150;
            completeText = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffset * yOffset), new Vector2(300, 25), container_itemrewards.GetParentTransform(), "Rewards:");
            completeText.SetFont("Calligraphica_Light");
            completeText.AddOutline();
            currentOffset += 1;
            LUIRect itemRewardContainer = LUI_Core.instance.AddContainer("ItemIcons", Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffset * yOffset), new Vector2(45 * itemRewardsCount, 40), container_itemrewards.GetParentTransform());

            List<object> rewards = new List<object>();
            foreach (var reward in questInfo.questItemRewards)
            {
                if (CBActions.instance.CheckCBChecks(reward.checks, this))
                {
                    rewards.Add(AddItemReward(reward));
                }
            }
            foreach (var reward in questInfo.questAbilityRewards)
            {
                if (CBActions.instance.CheckCBChecks(reward.checks, this))
                {
                    rewards.Add(AddAbilityReward(reward));
                }
            }

            LUI_Utilities.FillRectsHorizontally(rewards, itemRewardContainer);
            currentOffset += 1;
            currentOffset += 1;
            currentOffset += 1;
        }

        // Custom rewards get no fixed section height. Each line instead adds as many rows as its
        // text needs.
        container_customRewards = LUI_Core.instance.AddEmptyContainer("customrewards", image_windowbackground.GetParentTransform());

        // Add custom rewards
        if(questInfo.customRewards.Count > 0) 
        {
            foreach(var reward in questInfo.customRewards)
            {
                if (CBActions.instance.CheckCBChecks(reward.checks, this))
                {
                    LUI_Core.instance.AddImage("BulletPoint", Position.topMiddle, Position.topMiddle, new Vector2(-162, -currentOffset * yOffset), new Vector2(25, 25), container_customRewards.GetParentTransform());
                    LUI_Core.instance.AddImage("BulletPoint", Position.topMiddle, Position.topMiddle, new Vector2(162, -currentOffset * yOffset), new Vector2(25, 25), container_customRewards.GetParentTransform());

                    completeText = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffset * yOffset), new Vector2(300, 25), container_customRewards.GetParentTransform(), reward.text ?? "");
                    completeText.SetFont("Calligraphica_Light");
                    completeText.AddOutline();
                    float preferredHeight = completeText.GetPreferredHeight();
                    completeText.SetSize(completeText.GetSize().x, preferredHeight);
                    // Integer division truncates the row count. A preferred height of 25 gives 0,
                    // so the line advances 1 row and adds 30 pixels of height. A height of 65
                    // gives 2, so it advances 3 rows and adds 90 pixels.
                    int yOffsetAmount = (int)(preferredHeight / yOffset);
                    currentOffset += yOffsetAmount + 1;

                    height += (yOffsetAmount + 1) * yOffset;
                }
            }
        }

        // The completion text goes on the row after everything placed above.
        completeText = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffset * yOffset), new Vector2(300, 70), image_windowbackground.GetParentTransform(), questInfo.completionText ?? "");
        completeText.SetFont("Calligraphica_Light");
        alphaLerpTexts.Add(completeText);

        // Every collected text starts transparent and is lerped toward full alpha in Update.
        foreach (LUI_Text item in alphaLerpTexts)
        {
            item.SetTextAlpha(0);
        }
        
        // Only the height changes; the width stays at 600.
        image_windowbackground.SetSize(image_windowbackground.GetSize().x, height);
        showRewardsTimer = 0.5f;

        // Hidden until showRewardsTimer runs out. The custom reward lines are in a separate
        // container and show at once.
        container_xprewards.SetActive(false);
        container_itemrewards.SetActive(false);
    }

    private void Update()
    {
        if(active == true)
        {
            if (showRewardsTimer > 0)
            {
                showRewardsTimer -= 1 * Time.deltaTime;
                // Both reward containers are shown together, once, on the frame the timer crosses
                // zero.
                if (showRewardsTimer <= 0)
                {
                    container_xprewards.SetActive(true);
                    container_itemrewards.SetActive(true);
                }
            }

            // These lerp calls run every frame while the window is active, including after the
            // targets are reached.
            foreach (LUI_Text item in alphaLerpTexts)
            {
                item.LerpTextAlpha(1);
            }

            image_trohpyL.LerpPosition(new Vector2(0, -20), 10);
            image_trohpyR.LerpPosition(new Vector2(0, -20), 10);
            image_trohpyL.LerpImageAlpha(1);
            image_trohpyR.LerpImageAlpha(1);
        }
    }

    /// <summary>
    /// Builds one 45×45 cell holding a skill icon loaded from "Skills/" plus the skill type, with a
    /// frame added after it and the experience amount below. Hovering sets the cursor text to the
    /// skill's name, and leaving clears it to an empty string.
    /// </summary>
    public LUIRect AddXpReward(QuestHandler.QuestXPReward reward)
    {
        LUIRect container = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(45, 45), image_windowbackground);
        LUI_Image itemIcon = LUI_Core.instance.AddImage("Skills/" + reward.skillType, Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        itemIcon.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { (SkillsHandler.instance.GetSkillName(reward.skillType)) }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { ("") });
        LUI_Core.AddText(15, TextAnchor.LowerCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, -25), new Vector2(45, 25), itemIcon, reward.xpAmount.ToString() ?? "").AddOutline();
        return container;
    }
    /// <summary>
    /// Builds one 45×45 cell with a black backing, the item's icon from the inventory, a frame and
    /// the amount below. Hovering opens the item tooltip for this id, anchored to the icon, and
    /// leaving deactivates it.
    /// </summary>
    public LUIRect AddItemReward(QuestHandler.QuestItemReward reward)
    {
        LUIRect container = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(45, 45), image_windowbackground);
        LUI_Core.instance.AddImage("Common/Black", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        LUI_Image itemIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(reward.itemId), Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        itemIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { reward.itemId, itemIcon }, UI_ItemTooltips.instance.Deactivate, null);
        LUI_Core.AddText(15, TextAnchor.LowerCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, -25), new Vector2(45, 25), itemIcon, reward.amount.ToString() ?? "").AddOutline();
        return container;
    }
    /// <summary>
    /// Builds one cell like an item reward, but the icon path is "Abilities/" plus the ability id,
    /// hovering uses the ability tooltip, and no amount label is added.
    /// </summary>
    public LUIRect AddAbilityReward(QuestHandler.QuestAbilityReward reward)
    {
        LUIRect container = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(45, 45), image_windowbackground);
        LUI_Core.instance.AddImage("Common/Black", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        LUI_Image itemIcon = LUI_Core.instance.AddImage("Abilities/" + reward.abilityId, Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        itemIcon.AddMouseHover(UI_AbilityTooltips.instance.AbilityToolTip, new object[] { reward.abilityId, itemIcon }, UI_AbilityTooltips.instance.Deactivate, null);
        return container;
    }
}
