/*
 * Builds a Stats tab that lists every stat type except none with the player's value. Values are
 * coloured green above zero, red below zero and gray at zero. SetupUI creates the tab container
 * and title, and each Toggle that opens the tab calls Activate to destroy and rebuild the scroll
 * view and rows. While the tab is open, UpdateStat rewrites one row's value text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_Stats : MonoBehaviour
{
    public static UI_Stats instance;
    public LUI.LUIRect container;

    public LUI.LUIRect container_stats;
    public LUI.LUIRect container_questJournal;

    /// <summary>
    /// Holds the rows from the latest Activate, one per stat type. UpdateStat looks rows up by
    /// type.
    /// </summary>
    public List<Stat> stats = new List<Stat>();

    [Serializable]
    public class Stat
    {
        public StatsHandler.StatType statType;
        public LUI.LUI_Text text_stat;
        public LUI.LUI_Text text_statValue;
        public LUI.LUI_Button button;

    }
    public bool active = false;

    LUI.LUI_ScrollView scrollview;
    LUI.LUI_ScrollView scrollview_journal;

    LUI.LUI_Text text_questJournal;

    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        
    }

    /// <summary>
    /// Must run before Toggle, because Activate and Toggle both use container.
    /// </summary>
    public void SetupUI()
    {
        container = LUI.LUI_Core.instance.AddEmptyContainer("UI/Stats", UI_BottomRightTabs.instance.image_tabBackground.GetParentTransform());

        UI_BottomRightTabs.instance.AddTitle("Stats", container);
    }

    /// <summary>
    /// Rows are 35 px apart by index, and the background button sits 6 px above its texts. For
    /// index 2, the button is at y = -69 and both texts are at -75. The button has no click
    /// callback.
    /// </summary>
    void AddStat(int index, StatsHandler.StatType statType)
    {
        Stat stat = new Stat();
        stat.statType = statType;
        stat.button = LUI.LUI_Core.instance.AddButton(112, "", 12, LUI.Position.topLeft, LUI.Position.topLeft, new UnityEngine.Vector2(5, -5 - index * 35 + 6), new UnityEngine.Vector2(250, 30), null, new object[1], scrollview.GetContentTransform());

        stat.text_stat = LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new UnityEngine.Vector2(5, -5 - index * 35), new UnityEngine.Vector2(200, 50), scrollview.GetContentTransform(), StatsHandler.instance.GetStatName(statType));
        stat.text_statValue = LUI.LUI_Core.AddText(20, TextAnchor.UpperRight, LUI.Position.topLeft, LUI.Position.topLeft, new UnityEngine.Vector2(0, -5 - index * 35), new UnityEngine.Vector2(220, 50), scrollview.GetContentTransform(), Player.instance.stats.GetStatValue(statType) + "");

        // The value is read again for each comparison, so the colour reflects the value at drawing
        // time.
        if (Player.instance.stats.GetStatValue(statType) > 0)
        {
            stat.text_statValue.SetTextColor(Color.green);
        }
        else if (Player.instance.stats.GetStatValue(statType) < 0)
        {
            stat.text_statValue.SetTextColor(Color.red);
        }
        else
        {
            stat.text_statValue.SetTextColor(Color.gray);
        }


        stats.Add(stat);

    }

    /// <summary>
    /// Works only while the tab is open, and prints the value with default float formatting. The
    /// colour is not changed here, so it keeps whatever Activate set.
    /// </summary>
    public void UpdateStat(StatsHandler.StatType statType, float value)
    {
        if (active)
        {
            stats.SingleOrDefault(x => x.statType == statType).text_statValue.SetText(value + "");
        }
    }

    void Activate()
    {
        // The rows are dropped before the old container is destroyed, so UpdateStat never sees
        // widgets from an earlier opening.
        stats.Clear();
        active = true;
        if (container_stats != null)
        {
            container_stats.Destroy();
        }

        container_stats = LUI.LUI_Core.instance.AddEmptyContainer("Stats", container.GetParentTransform());

        // The content is fixed at 230 by 2000, whatever the number of rows.
        scrollview = LUI.LUI_Core.instance.AddScrollView(null, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, -42), new Vector2(230, 375), new Vector2(230, 2000), container_stats.GetParentTransform());
        int index = 0;
        // Rows follow enum order. Because index counts only the rows added, skipping none leaves
        // no gap.
        foreach (StatsHandler.StatType statType in Enum.GetValues(typeof(StatsHandler.StatType)))
        {
            if (statType != StatsHandler.StatType.none)
            {
                AddStat(index, statType);
                index++;
            }
        }
    }

    public void Deactivate()
    {
        active = false;

        if (container != null)
        {
            container.SetActive(active);
        }
    }
    /// <summary>
    /// Relies on container already existing from SetupUI.
    /// </summary>
    public void Toggle()
    {
        active = !active;
        if (active)
        {
            Activate();

        }

        container.SetActive(active);
    }
}
