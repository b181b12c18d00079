/*
 * Lists the player's unlocked traits in the tab's scroll view, one 50-unit row per trait with an
 * icon, a frame, the name and an invisible hover button that raises a trait tooltip. Draw sorts
 * Traits.instance.unlockedTraits by template name, writing the sorted list back, then calls
 * AddTrait for each id and sizes the content to the row count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LUI;
using UnityEngine.UI;

public class UI_BottomRightTab_Traits : UI_BottomRightTab
{
    public static UI_BottomRightTab_Traits instance;

    public class BestiaryEntry
    {
        public string npcName;
        public List<int> npcIds = new List<int>();
    }

    public const int rowHeight = 50;
    public List<BestiaryEntry> bestiaryEntries = new List<BestiaryEntry>();

    void Awake()
    {
        instance = this;
    }

    public override void SetupUI()
    {
        tabName = "Traits";
        base.SetupUI();
    }

    /// <summary>
    /// Ids with no template add nothing, though Draw still advances its row index for them.
    /// </summary>
    void AddTrait(int index, int traitId)
	{
        Traits.Trait t = Traits.instance.GetTemplate(traitId);
        if (t == null)
        {
            return;
        }

        // A nonzero tier icon layers the tier image over the trainer skill image; otherwise a
        // single image keyed by the trait id is used.
        if(t.generateTrainerTierIcon != 0)
        {
            LUI_Core.instance.AddImage("Skills/" + t.trainerSkill.ToString(), Position.topLeft, Position.topLeft, new Vector2(5, 0 - index * rowHeight - 2), new Vector2(46, 46), scrollView.GetContentTransform());            
            LUI_Core.instance.AddImage("Trainer/Tiers/" + t.generateTrainerTierIcon.ToString(), Position.topLeft, Position.topLeft, new Vector2(5, 0 - index * rowHeight - 2), new Vector2(46, 46), scrollView.GetContentTransform());
        }
        else
        {
            LUI_Core.instance.AddImage("Traits/" + traitId.ToString(), Position.topLeft, Position.topLeft, new Vector2(5, 0 - index * rowHeight - 2), new Vector2(46, 46), scrollView.GetContentTransform());
        }

        // Added after the icon so the frame draws on top of it.
        LUI_Core.instance.AddImage("Traits/Frame", Position.topLeft, Position.topLeft, new Vector2(5, 0 - index * rowHeight - 2), new Vector2(46, 46), scrollView.GetContentTransform());
        LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(55, -5 - index * rowHeight), new Vector2(185, 40), scrollView.GetContentTransform(), t.name??"");
        
        // Covers the whole 500 by 50 row and has no click action, only hover.
        LUI_Button hoverButton =
            LUI_Core.instance.AddButton("Common/invisible", "", Position.topLeft, Position.topLeft, new Vector2(0, 0 - index * rowHeight - 2), new Vector2(500, 50), null, null, scrollView.GetContentTransform());

        // The tooltip gets the trait id and the button's image; exit hides UI_TraitTooltips.
        hoverButton.AddMouseHover(Tooltip, new object[2] { traitId, hoverButton.image }, UI_TraitTooltips.instance.Deactivate, null);
        hoverButton.SetHighlightSprite("Common/white-highlight");

    }

    /// <summary>
    /// Switches the tooltip to inventory mode before forwarding, so the mode is set every time a
    /// row is hovered.
    /// </summary>
    void Tooltip(object[] vars)
    {
        UI_TraitTooltips.instance.customMode = UI_TraitTooltips.TooltipMode.inventory;
        UI_TraitTooltips.instance.Tooltip(vars);
    }

    public override void Draw()
    {
        int rowIndex = 0;

        // Ids with no template sort with a null name, and AddTrait skips them.
        Traits.instance.unlockedTraits = Traits.instance.unlockedTraits.OrderBy(x => Traits.instance.GetTemplate(x)?.name).ToList();
        foreach (int traitId in Traits.instance.unlockedTraits)
        {
            AddTrait(rowIndex, traitId);
            rowIndex++;
        }

        // Example: 4 traits give 4 * 50 + 5 = 205.
        scrollView.SetContentHeight(rowIndex * rowHeight + 5);
    }
}
