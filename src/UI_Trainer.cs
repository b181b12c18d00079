/*
 * Builds and runs the trainer window, where the player picks trainer traits for one skill.
 * Activate gathers every trait template flagged as a trainer trait for the given skill, up to the
 * trainer's level. It groups them into one TrainerItem per required level, sorts those tiers by
 * level and calls Draw. Draw lays out the tiers and hands each trait to DrawTrait, which stacks an
 * icon, a frame, connector lines and an invisible button. Clicking an available trait passes
 * through SelectTrait's confirmation to ConfirmSelectTrait, which pays, swaps the trait within its
 * tier and redraws. Draw needs the scroll view that Activate creates, so Activate must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;
using System.Linq;

public class UI_Trainer : MonoBehaviour
{
    public List<TrainerItem> trainerItems = new List<TrainerItem>();
    /// <summary>
    /// One tier of the trainer: the traits that share a skill and a required level. Picking one of
    /// them through ConfirmSelectTrait removes any other owned trait of the same tier.
    /// </summary>
    public class TrainerItem
    {
        public SkillsHandler.SkillType skillType;
        public int level;
        /// <summary>
        /// Trait template keys, in the order the template dictionary yielded them; this order sets
        /// their left-to-right placement in Draw.
        /// </summary>
        public List<int> traits = new List<int>();
    }

    LUIRect container;
    public static UI_Trainer instance;
    LUI_Image bg;
    LUI_ScrollView scrollView;
    public SkillsHandler.SkillType skill;
    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Find-or-create lookup keyed on skill and level, so repeated calls for the same pair return
    /// the same tier and this method never adds a second entry for it. A new tier is appended
    /// unsorted; Activate sorts the list afterwards.
    /// </summary>
    public TrainerItem GetTrainerItem(SkillsHandler.SkillType skillType, int level)
    {
        foreach(TrainerItem ti in trainerItems)
        {
            if(ti.skillType == skillType && ti.level == level)
            {
                return ti;
            }
        }
        TrainerItem t = new TrainerItem();
        t.skillType = skillType;
        t.level = level;
        trainerItems.Add(t);
        return t;
    }
    internal bool active = false;
    public void Activate(SkillsHandler.SkillType trainerSkill, int trainerLevel)
    {
        active = true;

        skill = trainerSkill;
        LUI_Core.instance.Setup();
        // A previous window is destroyed outright before rebuilding, because Deactivate only hides
        // it; without this, reactivating would stack two windows.
        if (container != null)
        {
            container.Destroy();
        }
        container = LUI_Core.instance.AddEmptyContainer("UI/Trainer");
        int width = 350;
        bg = LUI_Core.instance.AddImage("Trainer/Bg", Position.center, Position.center, Vector2.zero, new Vector2(width, 550), container.GetParentTransform(), true);
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -8), new Vector2(300, 45), bg, SkillsHandler.instance.GetSkillName(skill) + " Training");
        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, bg);

        // The content height given here is replaced by Draw through SetContentHeight.
        scrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(10, -50), new Vector2(width - 20, 495), new Vector2(width - 40, 1000), bg);

        // Tiers are rebuilt from scratch on every activation, so tiers from a trainer of another
        // skill opened earlier do not carry over.
        trainerItems.Clear();
        foreach (KeyValuePair<int, Traits.Trait> t in Traits.instance.traitTemplates)
        {
            if (t.Value.isTrainerTrait)
            {
                // Only traits at or below the trainer's level are listed; e.g. a level 50 trainer
                // shows tiers for levels 10 and 50 but not 70.
                if (t.Value.trainerSkill == trainerSkill && t.Value.trainerLevel <= trainerLevel)
                {
                    GetTrainerItem(trainerSkill, t.Value.trainerLevel).traits.Add(t.Key);
                }
            }
        }

        // Tiers go from lowest to highest level, which the unlock chain in Draw relies on.
        trainerItems = trainerItems.OrderBy(x => x.level).ToList();

        Draw();
    }
    void Draw()
    {
        // Redraws the whole list from scratch; ConfirmSelectTrait calls this after a change so the
        // display matches the owned traits.
        scrollView.ClearContents();
        int row = 0;
        int rowHeight = 40;

        LUI_Core.AddText(TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(5, -row * rowHeight), new Vector2(350, rowHeight), scrollView.GetContentTransform(), "Level");
        row++;
        // True until a tier is reached in which the player owns none of the traits; from then on
        // every later tier is drawn unavailable. The tier that breaks the chain is still available
        // itself, because the flag is updated only after its traits are drawn.
        bool unlocked = true;
        foreach (TrainerItem ti in trainerItems)
        {
            if(ti.skillType == skill)
            {
                LUI_Core.AddText(TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(5, -row * rowHeight), new Vector2(350, rowHeight), scrollView.GetContentTransform(), ti.level.ToString());
                // Starting column that centers the tier on zero: 2 traits start at -0.5, 3 at -1
                // and 4 at -1.5, so the columns run symmetrically, such as -1, 0, 1. One trait, or
                // more than four, starts at 0.
                float column = 0;

                if(ti.traits.Count == 2)
                {
                    column -= 0.5f;
                }
                if (ti.traits.Count == 3)
                {
                    column -= 1;
                }
                if (ti.traits.Count == 4)
                {
                    column -= 1.5f;
                }
                int line = 0;
                foreach(int traitId in ti.traits)
                {
                    bool available = true;
                    if (!unlocked)
                    {
                        available = false;
                    }
                    // Besides the chain, the player's current level in this skill must reach the
                    // tier's level.
                    if(Player.instance.levels.GetSkill(skill).GetLevel() < ti.level)                    
                    {
                        available = false;
                    }
                    // Chooses the connector line sprite by tier size and position: 1 and 2 for two
                    // traits, 3 to 5 for three, 6 to 9 for four, and 0 for any other count.
                    int lineId = 0;
                    if (ti.traits.Count == 2)
                    {
                        if (line == 0)
                        {
                            lineId = 1;
                        }
                        else
                        {
                            lineId = 2;
                        }
                    }
                    if (ti.traits.Count == 3)
                    {
                        if (line == 0)
                        {
                            lineId = 3;
                        }
                        else if (line == 1)
                        {
                            lineId = 4;
                        }
                        else
                        {
                            lineId = 5;
                        }
                    }
                    if (ti.traits.Count == 4)
                    {
                        if (line == 0)
                        {
                            lineId = 6;
                        }
                        else if (line == 1)
                        {
                            lineId = 7;
                        }
                        else if (line == 2)
                        {
                            lineId = 8;
                        }
                        else
                        {
                            lineId = 9;
                        }
                    }
                    DrawTrait(column, row, traitId, rowHeight, available, lineId, ti);
                    column++; line++;
                }
                bool traitFoundInTier = false;
                foreach (int traitId in ti.traits)
                {
                    if (Traits.instance.HasTrait(traitId))
                    {
                        traitFoundInTier = true;
                    }
                }
                if (!traitFoundInTier)
                {
                    unlocked = false;
                }
                // Each tier takes two rows, leaving an empty row between tiers for the connector
                // lines.
                row++;
                row++;
            }
        }
        // Content height has a minimum of 800; e.g. three tiers give row 7 (the header plus 2 per
        // tier), and 7 × 40 = 280 is raised to 800.
        float height = row * rowHeight;
        if(height < 800)
        {
            height = 800;
        }
        scrollView.SetContentHeight(height);
        // Added last to the content transform and stretched over all of it.
        LUI_Core.instance.AddImage("Trainer/BgGradient", Position.center, Position.center, Vector2.zero, new Vector2(0, 0), scrollView.GetContentTransform()).SetStretch(0, 1, 0, 1);
    }
    void DrawTrait(float column, int row, int traitId, int rowHeight, bool available, int lineId, TrainerItem ti)
    {
        // Cells are 4 px smaller than a row, so 36 for the 40 that Draw uses.
        float cellSize = rowHeight-4;
        // Doubling puts neighbouring cells two cell widths apart; e.g. a three-trait tier gives
        // columns -2, 0, 2 and x positions -57, 15 and 87 from the top middle.
        column = column * 2;
        Traits.Trait t = Traits.instance.GetTemplate(traitId);
        LUI_Image img_icon = null;
        LUI_Image img_icon2 = null;
        // Templates with a tier icon number are drawn as the skill icon with a tier overlay on
        // top; other templates use their own trait icon. In the second case img_icon2 stays null,
        // which the dimming below checks.
        if (t.generateTrainerTierIcon != 0)
        {
            img_icon = LUI_Core.instance.AddImage("Skills/" + t.trainerSkill.ToString(), Position.topMiddle, Position.topMiddle, new Vector2(column * cellSize + 15, 0 - row * rowHeight - 2), new Vector2(cellSize, cellSize), scrollView.GetContentTransform());

            img_icon2 = LUI_Core.instance.AddImage("Trainer/Tiers/" + t.generateTrainerTierIcon.ToString(), Position.topMiddle, Position.topMiddle, new Vector2(column * cellSize + 15, 0 - row * rowHeight - 2), new Vector2(cellSize, cellSize), scrollView.GetContentTransform());
        }
        else
        {
            img_icon = LUI_Core.instance.AddImage("Traits/" + traitId.ToString(), Position.topMiddle, Position.topMiddle, new Vector2(column * cellSize + 15, 0 - row * rowHeight - 2), new Vector2(cellSize, cellSize), scrollView.GetContentTransform());
        }        
        LUI_Image img_frame = LUI_Core.instance.AddImage("Traits/Frame", Position.topMiddle, Position.topMiddle, new Vector2(column * cellSize + 15, 0 - row * rowHeight - 2), new Vector2(cellSize, cellSize), scrollView.GetContentTransform());

        // Two copies of the same connector sprite are parented to the icon, and the second is
        // mirrored vertically by SetScale(1, -1). Both start faint at 0.25 alpha.
        LUI_Image img_line = LUI_Core.instance.AddImage("Trainer/Lines/Line" + lineId.ToString(), Position.bottomMiddle, Position.topMiddle, new Vector2(0, 0), new Vector2(rowHeight * 6, rowHeight + 4), img_icon);
        LUI_Image img_line2 = LUI_Core.instance.AddImage("Trainer/Lines/Line" + lineId.ToString(), Position.topMiddle, Position.bottomMiddle, new Vector2(0, 0 - rowHeight - 2), new Vector2(rowHeight * 6, rowHeight + 4), img_icon);

        img_line.SetImageAlpha(0.25f);        
        img_line.SetMaterial("TrainerLine1");
        img_line2.SetMaterial("TrainerLine2");
        img_line2.SetImageAlpha(0.25f);
        img_line2.SetScale(1, -1);
        // Owned traits get the active line sprites at a higher alpha and a blinking selection
        // overlay.
        if (Traits.instance.HasTrait(traitId))
        {
            img_line.SetImage("Trainer/ActiveLines/Line" + lineId.ToString());
            img_line2.SetImage("Trainer/ActiveLines/Line" + lineId.ToString());
            img_line.SetImageAlpha(0.5f);
            img_line2.SetImageAlpha(0.5f);
            LUI_Image img_available = LUI_Core.instance.AddImage("Trainer/Selected", Position.topMiddle, Position.topMiddle, new Vector2(column * cellSize + 15, 0 - row * rowHeight - 2), new Vector2(cellSize, cellSize), scrollView.GetContentTransform());
            img_available.SetMaterial("Blinking");
        }
        // Unavailable traits are dimmed to 0.3, and available traits not yet owned get a blinking
        // availability marker.
        if (!available)
        {
            img_icon.SetImageAlpha(0.3f);
            img_frame.SetImageAlpha(0.3f);
            if(img_icon2 != null)
            {
                img_icon2.SetImageAlpha(0.3f);
            }
        }
        else
        {
            if (!Traits.instance.HasTrait(traitId))
            {
                LUI_Image img_available = LUI_Core.instance.AddImage("Trainer/Available", Position.topMiddle, Position.topMiddle, new Vector2(column * cellSize + 15, 0 - row * rowHeight - 2), new Vector2(cellSize, cellSize), scrollView.GetContentTransform());
                img_available.SetMaterial("Blinking");
            }
        }
        // Only available, unowned traits get a click callback, which carries the trait id and its
        // tier to SelectTrait. Every other cell still gets an invisible button with no callback,
        // so the hover tooltip still works. Both buttons pass their image so the tooltip closes
        // when that image goes away.
        if (available && !Traits.instance.HasTrait(traitId))
        {            

            LUI_Button but = LUI_Core.instance.AddButton("invisible", "", Position.topMiddle, Position.topMiddle, new Vector2(column * cellSize + 15,0 - row * rowHeight - 2), new Vector2(cellSize, cellSize), SelectTrait, new object[] { traitId, ti }, scrollView.GetContentTransform());
            but.AddMouseHover(Tooltip, new object[] { traitId, but.image }, UI_TraitTooltips.instance.Deactivate);
            but.SetHighlightSprite("Common/white-highlight");
        }
        else
        {
            LUI_Button but = LUI_Core.instance.AddButton("invisible", "", Position.topMiddle, Position.topMiddle, new Vector2(column * cellSize + 15, 0 - row * rowHeight - 2), new Vector2(cellSize, cellSize), null, new object[] { traitId }, scrollView.GetContentTransform());
            but.AddMouseHover(Tooltip, new object[] { traitId, but.image }, UI_TraitTooltips.instance.Deactivate);
            but.SetHighlightSprite("Common/white-highlight");
        }
    }
    /// <summary>
    /// Asks for confirmation, naming the gold cost when it is positive. vars is passed through
    /// unchanged, so ConfirmSelectTrait receives the same trait id and tier.
    /// </summary>
    void SelectTrait(object[] vars)
    {
        int traitId = (int)vars[0];
        TrainerItem ti = (TrainerItem)vars[1];
        Traits.Trait t = Traits.instance.GetTemplate(traitId);
        if (t.cost > 0)
        {
            UI_Notifications.instance.ShowTwoButtonsConfirmation("Are you sure you want to unlock this trait for " + t.cost + " gold?", "Yes",
                "No", ConfirmSelectTrait, vars, null,null);
        }
        else
        {
            UI_Notifications.instance.ShowTwoButtonsConfirmation("Are you sure you want to unlock this trait?", "Yes",
                "No", ConfirmSelectTrait, vars, null, null);
        }
    }
    void ConfirmSelectTrait(object[] vars)
    {
        int traitId = (int)vars[0];
        TrainerItem ti = (TrainerItem)vars[1];
        Traits.Trait t = Traits.instance.GetTemplate(traitId);
        // Free traits skip the coin check entirely; otherwise the player must hold at least the
        // cost in coins, which are removed before the trait is granted.
        if (t.cost == 0 || UI_Inventory.instance.HasItem(DataLists.Items._131_Coins_, t.cost))
        {
            if(t.cost > 0)
            {
                UI_Inventory.instance.RemoveItem(DataLists.Items._131_Coins_, t.cost);
            }
            // Clears every other owned trait in the same tier first, which makes each tier a
            // single choice; picking another trait swaps it in.
            foreach(int i in ti.traits)
            {
                if (Traits.instance.HasTrait(i))
                {
                    Traits.instance.RemoveTrait(i);
                }
            }
            AudioHandler.instance.Play2DSound(707);
            Traits.instance.AddTrait((int)vars[0]);
            Draw();
            // Toggling the open traits tab off and on again rebuilds it with the new trait.
            if (UI_BottomRightTab_Traits.instance.active)
            {
                UI_BottomRightTab_Traits.instance.Toggle();
                UI_BottomRightTab_Traits.instance.Toggle();
            }

        }
        else
        {
            UI_Chatbox.instance.AddChatMessage("You don't have enough gold to do that.", UI_Chatbox.MessageType.gameplay);
        }
    }
    void Tooltip(object[] vars)
    {
        UI_TraitTooltips.instance.Tooltip(vars);
    }
    void Start()
    {

    }
    public void Deactivate(object[] vars)
    {
        active = false;
        // Only hides the container; the next Activate destroys it.
        container.SetActive(false);
    }
    void Update()
    {

    }
}
