/*
 * Builds a quest-completion window that lists XP, item/ability and custom rewards, then grants
 * those rewards in the same call. Activate lays out the rows top to bottom and grows the window
 * height with each section shown. It then adds items, teaches abilities, runs actions, and records
 * XP per skill through book items and variables. Update fades in the texts and trophies each frame
 * and reveals the icon rows once a half-second timer expires. Close destroys the window and raises
 * OnClose with activeQuestId, which Activate does not set.
 */
using UnityEngine;
using LUI;
using System.Collections.Generic;

public class UI_Reward : MonoBehaviour
{
    public static UI_Reward instance;
    private void Awake()
    {
        instance = this;
    }

    private LUI_ScrollView scrollview;
    private LUIRect container;
    private LUI_Image image_windowbackground;

    public int activeQuestId = 0;

    public bool active = false;

    /// <summary>
    /// Raised by Close with a one-element array holding activeQuestId.
    /// </summary>
    public event OnCloseUI OnClose;

    private LUI_Image image_trohpyL;
    private LUI_Image image_trohpyR;

    private LUIRect container_xprewards;
    private LUIRect container_itemrewards;

    /// <summary>
    /// Texts that Update fades from alpha 0 toward 1. The list is cleared at the start of each
    /// Activate.
    /// </summary>
    public List<LUI_Text> alphaLerpTexts = new List<LUI_Text>();
    /// <summary>
    /// Set to 0.5 seconds by Activate. Update reveals the XP and item containers when it reaches
    /// zero.
    /// </summary>
    private float showRewardsTimer;

    /// <summary>
    /// Used as the close button callback. The args array is ignored.
    /// </summary>
    private void Close(object[] vars)
    {
        active = false;

        if (this.container != null)
            this.container.Destroy();

        if (OnClose != null)
            OnClose(new object[] { activeQuestId });
    }
    private LUI_Text text_questName;
    private LUIRect container_customRewards;

    /// <summary>
    /// Optional lists may be null. Null name, completion and custom texts display as empty strings.
    /// </summary>
    public void Activate(string rewardName, string completionText, List<QuestHandler.QuestXPReward> questXPRewards, List<QuestHandler.QuestItemReward> questItemRewards, List<QuestHandler.QuestCustomReward> customRewards = null, List<QuestHandler.QuestActionReward> actionRewards = null, List<QuestHandler.QuestAbilityReward> questAbilityRewards = null)
    {
        this.active = true;

        LUI_Core.instance.Setup();
        alphaLerpTexts.Clear();

        // Window height: 200 base, +150 for each icon section shown, plus each custom reward's
        // rows.
        int ySize = 200;

        // A second Activate replaces any window still open.
        if (container != null)
            container.Destroy();

        container = LUI_Core.instance.AddEmptyContainer("QuestComplete");
        container.BringToTop();
        // The background is sized 600x450 here and given its final height, ySize, near the end of
        // Activate.
        image_windowbackground = LUI_Core.instance.AddImage("Common/QuestCompleteBg", Position.center, Position.center, Vector2.zero, new Vector2(600, 450), container.GetParentTransform());
        image_windowbackground.RaycastImage(true);
        LUI_Image title = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(600, 75), image_windowbackground.GetParentTransform());
        title.SetImageColor(Color.cyan);
        title.RaycastImage(true);
        LUI_Core.instance.AddButton("Common/button_close", "", UITextures.buttonClose, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Close, null, title.GetParentTransform());

        image_trohpyL = LUI_Core.instance.AddImage("Common/QuestCompleteTrophy", Position.topLeft, Position.topLeft, new Vector2(300, -20), new Vector2(150, 150), image_windowbackground.GetParentTransform());
        // The right trophy is mirrored by a negative X scale. Both trophies start 300 units in
        // from their corners, transparent. Update slides them to offset (0,-20) and fades them in.
        image_trohpyR = LUI_Core.instance.AddImage("Common/QuestCompleteTrophy", Position.topLeft, Position.topRight, new Vector2(-300, -20), new Vector2(150, 150), image_windowbackground.GetParentTransform());
        image_trohpyR.SetScale(-1, 1);

        image_trohpyL.SetImageAlpha(0);
        image_trohpyR.SetImageAlpha(0);

        text_questName = LUI_Core.AddText(45, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -10), new Vector2(350, 50), image_windowbackground.GetParentTransform(), rewardName == null ? "" : rewardName);
        text_questName.SetFont("Calligraphica_Light");
        // Best fit, with min 0 and max 45, shrinks long names to fit the 350x50 box.
        text_questName.text.resizeTextForBestFit = true;
        text_questName.text.horizontalOverflow = HorizontalWrapMode.Wrap;
        text_questName.text.verticalOverflow = VerticalWrapMode.Truncate;
        text_questName.text.resizeTextMinSize = 0;
        text_questName.text.resizeTextMaxSize = 45;

        alphaLerpTexts.Add(text_questName);

        LUI_Text tap = null;

        // Rows are measured in 30-unit steps. Content starts 3 steps (90 units) below the top.
        int currentOffsetHeight = 3;
        int offsetHeight = 30;
        container_xprewards = LUI_Core.instance.AddEmptyContainer("xprewards", image_windowbackground.GetParentTransform());
        if (questXPRewards != null && questXPRewards.Count > 0)
        {
            ySize += 150;

            tap = LUI_Core.AddText(TextAnchor.MiddleCenter,Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffsetHeight * offsetHeight), new Vector2(300, 25), container_xprewards.GetParentTransform(), "Experience gained:");
            tap.SetFont("Calligraphica_Light");
            tap.AddOutline();
            // Each icon section uses one row for its heading, one for icons and two as a gap, so
            // it advances 4 rows.
            currentOffsetHeight++;


            // Width reserves 45 units per reward in the list. Only rewards whose checks pass are
            // built and passed to FillRectsHorizontally.
            LUIRect skillIconsContainer = LUI_Core.instance.AddContainer("SkillIcons", Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffsetHeight * offsetHeight), new Vector2(45 * questXPRewards.Count, 40), container_xprewards.GetParentTransform());
            List<object> rects = new List<object>();
            foreach (QuestHandler.QuestXPReward reward in questXPRewards)
            {
                // Display filtering passes this window as the check context. Granting further down
                // passes the reward itself.
                if (CBActions.instance.CheckCBChecks(reward.checks, this))
                {
                    rects.Add(AddXpReward(reward));
                }
            }
            LUI_Utilities.FillRectsHorizontally(rects, skillIconsContainer);
            currentOffsetHeight++;
            currentOffsetHeight++;
            currentOffsetHeight++;
        }

        container_itemrewards = LUI_Core.instance.AddEmptyContainer("itemrewards", image_windowbackground.GetParentTransform());
        // Items and abilities share one row. A missing list counts as zero, so a row appears if
        // either list is non-empty.
        int rewardcount = ((questItemRewards == null) ? 0 : questItemRewards.Count) + ((questAbilityRewards == null) ? 0 : questAbilityRewards.Count);
        if(rewardcount > 0)
        {
            ySize += 150;

            tap = LUI_Core.AddText(TextAnchor.MiddleCenter,Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffsetHeight * offsetHeight), new Vector2(300, 25), container_itemrewards.GetParentTransform(), "Rewards:");
            tap.SetFont("Calligraphica_Light");
            tap.AddOutline();
            currentOffsetHeight++;

            LUIRect skillIconsContainer = LUI_Core.instance.AddContainer("ItemIcons", Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffsetHeight * offsetHeight), new Vector2(45 * rewardcount, 40), container_itemrewards.GetParentTransform());
            List<object> rects = new List<object>();
            if (questItemRewards != null)
                foreach (QuestHandler.QuestItemReward reward in questItemRewards)
                {
                    if (CBActions.instance.CheckCBChecks(reward.checks, this))
                    {
                        rects.Add(AddItemReward(reward));
                    }
                }
            if (questAbilityRewards != null)
            {
                foreach(QuestHandler.QuestAbilityReward reward in questAbilityRewards)
                {
                    if (CBActions.instance.CheckCBChecks(reward.checks, this))
                    {
                        rects.Add(AddAbilityReward(reward));
                    }
                }
            }
            LUI_Utilities.FillRectsHorizontally(rects, skillIconsContainer);
            currentOffsetHeight++;
            currentOffsetHeight++;
            currentOffsetHeight++;
        }

        container_customRewards = LUI_Core.instance.AddEmptyContainer("customrewards", image_windowbackground.GetParentTransform());
        if (customRewards != null && customRewards.Count > 0)
        {
            foreach (QuestHandler.QuestCustomReward reward in customRewards)
            {
                if (CBActions.instance.CheckCBChecks(reward.checks, this))
                {
                    // Bullet images sit 162 units either side of the centred 300-wide text.
                    LUI_Core.instance.AddImage("BulletPoint", Position.topMiddle, Position.topMiddle, new Vector2(-162, -currentOffsetHeight * offsetHeight), new Vector2(25, 25), container_customRewards.GetParentTransform());
                    LUI_Core.instance.AddImage("BulletPoint", Position.topMiddle, Position.topMiddle, new Vector2(162, -currentOffsetHeight * offsetHeight), new Vector2(25, 25), container_customRewards.GetParentTransform());
                    tap = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffsetHeight * offsetHeight), new Vector2(300, 25), container_customRewards.GetParentTransform(), reward.text == null ? "" : reward.text);
                    tap.SetFont("Calligraphica_Light");
                    tap.AddOutline();
                    float height = tap.GetPreferredHeight();
                    tap.SetSize(tap.GetSize().x, height);
                    // Rows advanced = whole 30-unit steps in the text height, plus 1. A height of
                    // 25 gives 1 row (30 units). A height of 40 gives 2 rows (60 units), and ySize
                    // grows by the same amount.
                    currentOffsetHeight += (int)(height / offsetHeight) + 1;

                    ySize += ((int)(height / offsetHeight) + 1) * offsetHeight;
                }
            }
        }

        // The completion text follows the last row used. It is faded in together with the quest
        // name.
        tap = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -currentOffsetHeight * offsetHeight), new Vector2(300, 70), image_windowbackground.GetParentTransform(), completionText == null ? "" : completionText);
        tap.SetFont("Calligraphica_Light");
        alphaLerpTexts.Add(tap);

        // Every faded text starts invisible. Update raises the alpha again.
        foreach(LUI_Text v in alphaLerpTexts)
        {
            v.SetTextAlpha(0);
        }

        this.image_windowbackground.SetSize(image_windowbackground.GetSize().x, ySize);

        this.showRewardsTimer = 0.5f;
        // The icon rows stay hidden until Update's timer expires.
        this.container_xprewards.SetActive(false);
        this.container_itemrewards.SetActive(false);

        // Set when any grant finds no room. One notification is shown at the end, however many
        // grants were affected.
        bool toofull = false;
        if (questItemRewards != null)
        {
            foreach (QuestHandler.QuestItemReward reward in questItemRewards)
            {
                // Cosmetic items are shown but never added here.
                if (!reward.cosmetic && CBActions.instance.CheckCBChecks(reward.checks, reward))
                {
                    // Room is checked before adding, and AddItem is called whether or not there is
                    // room.
                    if (!UI_Inventory.instance.CanAddItem(reward.itemId, reward.amount))
                    {
                        toofull = true;
                    }
                    UI_Inventory.instance.AddItem(reward.itemId, reward.amount, true);
                }
            }
        }

        if (questAbilityRewards != null)
        {
            foreach (QuestHandler.QuestAbilityReward reward in questAbilityRewards)
            {
                if (CBActions.instance.CheckCBChecks(reward.checks, reward))
                {
                    Player.instance.LearnAbility(reward.abilityId);
                }
            }
        }

        if (actionRewards != null)
        {
            foreach (QuestHandler.QuestActionReward reward in actionRewards)
            {
                if (CBActions.instance.CheckCBChecks(reward.checks, reward))
                {
                    CBActions.instance.ExecuteCBActions(reward.actions);
                }
            }
        }

        if (questXPRewards != null)
        {
            foreach (QuestHandler.QuestXPReward reward in questXPRewards)
            {
                if (CBActions.instance.CheckCBChecks(reward.checks, reward))
                {
                    // Each id in this list is looked up, and only items whose skill matches the
                    // reward's skill are used.
                    List<int> xpBookIds = new List<int>();
                    xpBookIds.Add(830);
                    xpBookIds.Add(831);
                    xpBookIds.Add(832);
                    xpBookIds.Add(833);
                    xpBookIds.Add(834);
                    xpBookIds.Add(835);
                    xpBookIds.Add(836);
                    xpBookIds.Add(837);
                    xpBookIds.Add(838);
                    xpBookIds.Add(839);
                    xpBookIds.Add(840);
                    xpBookIds.Add(841);
                    foreach(int id in xpBookIds)
                    {
                        if(ItemHandler.instance.GetItem(id).skill == reward.skillType)
                        {
                            // Gives one book only if neither inventory nor bank already holds that
                            // id. Otherwise the player is told in chat.
                            if(!UI_Inventory.instance.HasItem(id) && !UI_Bank.instance.HasItem(id))
                            {
                                if (!UI_Inventory.instance.CanAddItem(id, 1))
                                {
                                    toofull = true;
                                }
                                UI_Inventory.instance.AddItem(id, 1, true);
                            }
                            else
                            {
                                UI_Chatbox.instance.AddChatMessage("You already have an experience reward book in your inventory or bank, and the experience you've gained has been added to it.", UI_Chatbox.MessageType.gameplay);
                            }
                            // In either case, xpAmount is added to the integer variable named
                            // "QuestRewardXp-" plus the skill name. A previous value of 100 and a
                            // reward of 50 give 150.
                            Variables.instance.SetVarInt("QuestRewardXp-" + reward.skillType.ToString(), reward.xpAmount+ Variables.instance.GetVarIntValue("QuestRewardXp-" + reward.skillType.ToString()));
                        }
                    }
                }
            }
        }

        if (toofull)
        {
            UI_Notifications.instance.ShowOkNotification("You have run out of inventory space! An item you received has been dropped on the ground.");
        }
    }

    void Update()
    {
        if (active)
        {
            // Counts down by frame time. The containers are activated on the frame it crosses
            // zero. The timer then stays at or below zero, so this runs once per Activate.
            if (this.showRewardsTimer > 0)
            {
                this.showRewardsTimer -= 1 * Time.deltaTime;
                if (showRewardsTimer <= 0)
                {
                    this.container_xprewards.SetActive(true);
                    this.container_itemrewards.SetActive(true);
                }
            }
            // Lerps run every frame while the window is active, including after the targets are
            // reached.
            foreach (LUI_Text v in alphaLerpTexts)
            {
                v.LerpTextAlpha(1);
            }

            image_trohpyL.LerpPosition(new Vector2(0, -20), 10);
            image_trohpyR.LerpPosition(new Vector2(0, -20), 10);

            image_trohpyL.LerpImageAlpha(1);
            image_trohpyR.LerpImageAlpha(1);
        }
    }

    public LUIRect AddXpReward(QuestHandler.QuestXPReward reward)
    {
        // Each cell is 45x45, parented to the window background. It needs image_windowbackground
        // from Activate, and Activate later hands it to FillRectsHorizontally.
        LUIRect container = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(45, 45), image_windowbackground);
        LUI_Image bg = LUI_Core.instance.AddImage("Skills/" + reward.skillType.ToString(), Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        // Hover shows the skill name, and leaving the icon clears the hover text.
        bg.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { SkillsHandler.instance.GetSkillName(reward.skillType) }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });
        LUI_Text skillLevel = LUI_Core.AddText(15, TextAnchor.LowerCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, -25), new Vector2(45, 25), bg, reward.xpAmount.ToString() == null ? "" : reward.xpAmount.ToString());
        skillLevel.AddOutline();
        return container;
    }

    public LUIRect AddItemReward(QuestHandler.QuestItemReward reward)
    {
        LUIRect container = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(45, 45), image_windowbackground);
        LUI_Core.instance.AddImage("Common/Black", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        // Layered from back to front: black backing, item icon, frame. The tooltip gets the item
        // id and the icon to anchor to, and the amount is printed below.
        LUI_Image bg = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(reward.itemId), Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        bg.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { reward.itemId, bg }, UI_ItemTooltips.instance.Deactivate, null);
        LUI_Text skillLevel = LUI_Core.AddText(15, TextAnchor.LowerCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, -25), new Vector2(45, 25), bg, reward.amount.ToString() == null ? "" : reward.amount.ToString());
        skillLevel.AddOutline();
        return container;
    }

    public LUIRect AddAbilityReward(QuestHandler.QuestAbilityReward reward)
    {
        // Built like an item cell, but the icon path comes from the ability id and there is no
        // amount label.
        LUIRect container = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(45, 45), image_windowbackground);
        LUI_Core.instance.AddImage("Common/Black", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        LUI_Image bg = LUI_Core.instance.AddImage("Abilities/" + reward.abilityId.ToString(), Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.center, Position.center, Vector2.zero, new Vector2(40, 40), container);
        bg.AddMouseHover(UI_AbilityTooltips.instance.AbilityToolTip, new object[] { reward.abilityId, bg }, UI_AbilityTooltips.instance.Deactivate, null);
        return container;
    }
}
