/*
 * Two draggable windows let the player pick a skill that receives a fixed amount of experience.
 * SetupWindow builds a grid of skill buttons once. Callers set xpAmount and, if needed,
 * itemIdToRemove before activation. For the achievement variant they also set selectedAchievement
 * and selectedReward. OnActivate refreshes the prompt and title from those fields. A button click
 * runs SelectSkill, which grants the experience, removes any item, resets the item id and closes
 * the window. The achievement variant also records the reward as claimed. The plain variant hides
 * its close button.
 */
using System;
using LUI;
using UnityEngine;

public class UI_SelectableAchievementXpReward : LUI.LUI_DragWindow
{
    /// <summary>
    /// Assigned in Awake, so the last window of this type to wake is the one other code reaches
    /// through this field.
    /// </summary>
    public static UI_SelectableAchievementXpReward instance;
    /// <summary>
    /// Experience granted per pick. It is read when the prompt text is built and when the skill is
    /// credited, so it must be set before activation for the text and the reward to match.
    /// </summary>
    public int xpAmount = 123;
    public LUI.LUI_Text text_xpAmount;
    /// <summary>
    /// Id of an item consumed by the pick. 0 means no item is involved: the inventory check and
    /// removal are skipped and the title stays Confirmation.
    /// </summary>
    public int itemIdToRemove = 0;
    /// <summary>
    /// Must be set before a skill is picked. SelectSkill looks up the claimed-reward entry by this
    /// achievement's id and adds selectedReward's id to it.
    /// </summary>
    internal AchievementHandler.Achievement selectedAchievement;
    internal AchievementHandler.AchievementReward selectedReward;

    void Awake()
    {
        instance = this;
    }

    public override void SetupWindow()
    {
        // Builds the content only while no background object exists, so repeated SetupWindow calls
        // do not add a second set of buttons.
        if (this.image_windowbackground == null || this.image_windowbackground.spawnedObject == null)
        {
            LUI_Core.instance.Setup();

            this.SetupDragWindow("Confirmation", new Vector2(340f, 300f));

            int offset = 0;

            // One button per SkillType except none. offset counts only placed buttons, so skipping
            // none leaves no gap in the grid.
            foreach (SkillsHandler.SkillType skillType in (SkillsHandler.SkillType[])Enum.GetValues(typeof(SkillsHandler.SkillType)))
            {
                if (skillType != SkillsHandler.SkillType.none)
                {
                    float x = X(offset);
                    float y = Y(offset);

                    // Each button passes its skill type as the single argument, which SelectSkill
                    // casts back from obj[0].
                    LUI_Button button = LUI.LUI_Core.instance.AddButton("Skills/" + skillType.ToString(), "", Position.topLeft, Position.topLeft, new Vector2(x, y), new Vector2(50, 50), SelectSkill, new object[1] { skillType }, this.image_windowbackground);
                    button.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[1] { SkillsHandler.instance.GetSkillName(skillType) }, UI_Cursor.instance.SetUIMouseHoverText, new object[1] { "" });

                    LUI.LUI_Core.instance.AddImage("SelectableXpRewardWindow/Frame", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(50, 50), button.image);
                    offset++;
                }
            }

            // The prompt sits below the grid at y -230. It holds the xpAmount current at build
            // time and is rewritten on each activation.
            this.text_xpAmount = LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -230), new Vector2(340, 60), this.image_windowbackground.GetParentTransform(), "Select a skill to gain\n" + this.xpAmount + " experience in.");

            // Lays buttons out four per row on a 60-unit pitch from (55, -55). For offset 5, X
            // gives 55 + 1*60 = 115 and Y gives -55 - (5/4)*60 = -115, which is the second button
            // of the second row.
            float X(int i)
            {
                return 55f + (i % 4 * 60);
            }

            float Y(int i)
            {
                return -55f - (i / 4 * 60);
            }
        }
    }

    public void SelectSkill(object[] obj)
    {
        // Experience is granted only when no item is required or the inventory still holds the
        // item.
        if (this.itemIdToRemove == 0 || UI_Inventory.instance.HasItem(this.itemIdToRemove))
        {
            // The reward id is recorded as claimed before the experience is added.
            AchievementHandler.instance.GetClaimedReward(selectedAchievement.id).claimedRewardIds.Add(selectedReward.id);
            SkillsHandler.SkillType selectSkillType = (SkillsHandler.SkillType)obj[0];
            Player.instance.levels.AddXp(selectSkillType, this.xpAmount);
            this.Close(null);

            UI_Chatbox.instance.AddChatMessage("You have gained " + this.xpAmount + " experience in " + SkillsHandler.instance.GetSkillName(selectSkillType) + ".", UI_Chatbox.MessageType.gameplay);
        }
        else
        {
            this.Close(null);
        }

        // The item is removed whenever an id is set, whichever branch ran. The id is then reset,
        // so a later opening without a new id asks for no item.
        if (this.itemIdToRemove != 0)
        {
            UI_Inventory.instance.RemoveItem(this.itemIdToRemove);
        }

        this.itemIdToRemove = 0;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // text_xpAmount is created only in SetupWindow, so SetupWindow must have run by now. The
        // text is rebuilt because xpAmount may have changed since the build.
        this.text_xpAmount.SetText("Select a skill to gain\n" + this.xpAmount + " experience in.");

        // With no item id the title is Confirmation; otherwise it is the item's name from
        // ItemHandler.
        if (this.itemIdToRemove == 0)
        {
            this.text_windowTitle.SetText("Confirmation");
        }
        else
        {
            this.text_windowTitle.SetText(ItemHandler.instance.GetItem(this.itemIdToRemove).itemName);
        }
    }


    // Update is called once per frame
    void Update()
    {
        // UpdateDrag runs from here, so dragging works only while this component is enabled.
        UpdateDrag();
    }
}


public class UI_SelectableXpReward : LUI.LUI_DragWindow
{
    public static UI_SelectableXpReward instance;
    public int xpAmount = 123;
    public LUI.LUI_Text text_xpAmount;
    public int itemIdToRemove = 0;

    void Awake()
    {
        instance = this;
    }

    public override void SetupWindow()
    {
        if (this.image_windowbackground == null || this.image_windowbackground.spawnedObject == null)
        {
            LUI_Core.instance.Setup();

            this.SetupDragWindow("Confirmation", new Vector2(340f, 300f));

            // With the close button hidden, picking a skill is the window's own way to close.
            this.closeButton.SetActive(false);

            int offset = 0;

            foreach (SkillsHandler.SkillType skillType in (SkillsHandler.SkillType[])Enum.GetValues(typeof(SkillsHandler.SkillType)))
            {
                if (skillType != SkillsHandler.SkillType.none)
                {
                    float x = X(offset);
                    float y = Y(offset);

                    LUI_Button button = LUI.LUI_Core.instance.AddButton("Skills/" + skillType.ToString(), "", Position.topLeft, Position.topLeft, new Vector2(x, y), new Vector2(50, 50), SelectSkill, new object[1] { skillType }, this.image_windowbackground);
                    button.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[1] { SkillsHandler.instance.GetSkillName(skillType) }, UI_Cursor.instance.SetUIMouseHoverText, new object[1] { "" });

                    LUI.LUI_Core.instance.AddImage("SelectableXpRewardWindow/Frame", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(50, 50), button.image);
                    offset++;
                }
            }

            this.text_xpAmount = LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -230), new Vector2(340, 60), this.image_windowbackground.GetParentTransform(), "Select a skill to gain\n" + this.xpAmount + " experience in.");

            float X(int i)
            {
                return 55f + (i % 4 * 60);
            }

            float Y(int i)
            {
                return -55f - (i / 4 * 60);
            }
        }
    }

    public void SelectSkill(object[] obj)
    {
        // Same gate as the achievement variant, but nothing is recorded as claimed, and the close
        // happens once at the end rather than inside each branch.
        if (this.itemIdToRemove == 0 || UI_Inventory.instance.HasItem(this.itemIdToRemove))
        {
            SkillsHandler.SkillType selectSkillType = (SkillsHandler.SkillType)obj[0];
            Player.instance.levels.AddXp(selectSkillType, this.xpAmount);

            UI_Chatbox.instance.AddChatMessage("You have gained " + this.xpAmount + " experience in " + SkillsHandler.instance.GetSkillName(selectSkillType) + ".", UI_Chatbox.MessageType.gameplay);
        }

        if (this.itemIdToRemove != 0)
        {
            UI_Inventory.instance.RemoveItem(this.itemIdToRemove);
        }

        this.itemIdToRemove = 0;
        // The window closes after every pick, even when no experience was given; the achievement
        // version closes after every pick as well.
        this.Close(null);
    }

    public override void OnActivate()
    {
        base.OnActivate();

        this.text_xpAmount.SetText("Select a skill to gain\n" + this.xpAmount + " experience in.");

        if (this.itemIdToRemove == 0)
        {
            this.text_windowTitle.SetText("Confirmation");
        }
        else
        {
            this.text_windowTitle.SetText(ItemHandler.instance.GetItem(this.itemIdToRemove).itemName);
        }
    }


    // Update is called once per frame
    void Update()
    {
        UpdateDrag();
    }
}
