/*
 * Builds and drives an in-game bestiary panel with two parts: a searchable, name-sorted list of
 * unlocked NPC types, and a journal window. The journal shows level range, kill count, tags,
 * stats, abilities, skills, loot and description for one entry. Unlocked template ids live in
 * unlockedNpcs, and ManualStart and UpdateScrollView group the unlocked, non-excluded templates
 * into BestiaryEntry records by display name, so several template ids can share one row. SetupUI
 * must run before Toggle or Activate, and Activate before OpenJournal, because each creates the
 * containers the next one draws into. A repeating SearchTick rebuilds the list when the search
 * text changes, and each list row opens the journal for its entry.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;
using System.Linq;


public class UI_Bestiary : MonoBehaviour {

    /// <summary>
    /// Single scene instance, set in Awake and used by other code and by ClickBestiary to reach
    /// this panel.
    /// </summary>
    public static UI_Bestiary instance;

    /// <summary>
    /// Root container inside the bottom-right tab area, created by SetupUI; Toggle and Deactivate
    /// show or hide it, and Activate parents container_tab under it.
    /// </summary>
    public LUIRect container;
    /// <summary>
    /// Holds the search box and the list scroll view; destroyed and recreated on every Activate.
    /// </summary>
    public LUIRect container_tab;

    // Components
    private LUI_InputField input_search;

    /// <summary>
    /// Separate journal window, rebuilt hidden by Activate and shown by OpenJournal.
    /// </summary>
    public LUIRect container_journal;

    // Active variables
    public bool active;
    /// <summary>
    /// List scroll view inside container_tab; UpdateScrollView destroys and replaces it on each
    /// rebuild.
    /// </summary>
    private LUI.LUI_ScrollView scrollview;

    /// <summary>
    /// Journal page scroll view; OpenJournal clears and refills it for each entry shown.
    /// </summary>
    private LUI_ScrollView scrollview_journal;
    private LUI_Text text_journalTitle;

    /// <summary>
    /// Set true by OpenJournal and false by CloseJournal.
    /// </summary>
    public bool journalActive;

    /// <summary>
    /// Template type ids the player has unlocked, in unlock order; UnlockNpc checks Contains before
    /// adding, so ids are not repeated through that path.
    /// </summary>
    public List<int> unlockedNpcs = new List<int>();

    /// <summary>
    /// Unlocked templates grouped by display name; rebuilt from scratch by ManualStart and
    /// UpdateScrollView and searched by ClickBestiary.
    /// </summary>
    public List<BestiaryEntry> bestiaryEntries = new List<BestiaryEntry>();


    private void Awake() {
        instance = this;
    }

    [System.Serializable]
    public class NPC {
        public NPCHandler.NPCTemplate quest;
        public LUI_Text text_xp;
    }

    public void ManualStart() {
        // SearchTick runs first after one second and then every half second for the life of this
        // component.
        InvokeRepeating("SearchTick", 1, .5f);
        bestiaryEntries = new List<BestiaryEntry>();

        // Walks templates in list order; a template joins the existing entry with the same
        // npcName, otherwise it starts a new one. For example, unlocked ids 4 and 9 that share a
        // name give one entry with npcIds [4, 9].
        foreach(var npc in NPCHandler.instance.npcTemplates) {
            if (unlockedNpcs.Contains(npc.typeId) && !npc.noBestiary) {
                bool npcAdded = false;
                foreach(var q in bestiaryEntries) {
                    if(q.npcName == npc.npcName) {
                        q.npcIds.Add(npc.typeId);
                        npcAdded = true;
                    }
                }
                if (!npcAdded) {
                    var bestiaryEntry = new BestiaryEntry();
                    bestiaryEntry.npcName = npc.npcName;
                    bestiaryEntry.npcIds.Add(npc.typeId);
                    bestiaryEntries.Add(bestiaryEntry);
                }
            }
        }
    }

    /// <summary>
    /// Reports whether the search field has focus, and false before Activate has created the field.
    /// </summary>
    public bool InputActive() {
        if (input_search == null) {
            return false;
        }
        return input_search.IsFocused();
    }

    public void SetupUI() {
        // The bestiary container hangs off the tab background's parent, so it is shown and hidden
        // with the other bottom-right tabs.
        container = LUI_Core.instance.AddEmptyContainer("UI/Bestiary", UI_BottomRightTabs.instance.image_tabBackground.GetParentTransform());
        UI_BottomRightTabs.instance.AddTitle("Bestiary", container);
    }

    private void AddNpc(int index, BestiaryEntry q) {
        // Each row is an invisible button plus a text label; index 0 holds the Beasts header, so
        // entries start at index 1. With index 2 the button sits at y -69 and the label at y -75:
        // rows are 35 pixels apart and the button sits 6 pixels higher than its text.
        var button = LUI_Core.instance.AddButton("Common/Invisible", "", Position.topLeft, Position.topLeft, new Vector2(-25, -5 - (index * 35)+6), new Vector2(250, 30), OpenJournal, new object[] { q }, scrollview.GetContentTransform());
        button.SetHighlightSprite("Common/white-highlight");
        var talent = LUI_Core.AddText(16, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(25, -5 - (index * 35)), new Vector2(2500, 30), scrollview.GetContentTransform(), q.npcName);
    }

    public void UnlockNpc(int id) {
        // An id already in unlockedNpcs, or a template flagged noBestiary, changes nothing, though
        // an active panel is still rebuilt below.
        var npcType = NPCHandler.instance.getNpcTemplate(id);

        if (!unlockedNpcs.Contains(id) && npcType.noBestiary == false) {
            bool npcAdded = false;
            // The announcement fires only for the first unlocked id with a given display name, and
            // the null check skips listed ids that have no template. Later ids sharing the name
            // join the same entry silently.
            foreach (int q in unlockedNpcs) {
                var entry = NPCHandler.instance.getNpcTemplate(q);
                if (entry != null && entry.npcName == npcType.npcName) {
                    npcAdded = true;
                }
            }

            // New unique NPC has been unlocked
            if(!npcAdded) {
                UI_Chatbox.instance.AddChatMessage("New entry '" + npcType.npcName + "' added to Bestiary.", UI_Chatbox.MessageType.gameplay);
                UI_QueuedPopups.instance.AddBestiaryEntryNotification(id);
            }
            // The id is recorded whether or not an announcement was made, so it takes part in
            // grouping on the next rebuild.
            unlockedNpcs.Add(id);
        }

        // Rebuilds the whole panel so the new entry appears while the tab is open.
        if (active) {
            Activate();
        }
    }

    public void Activate() {
        // Destroying the old containers first keeps repeated calls from stacking duplicate
        // windows.
        if (container_tab != null) { container_tab.Destroy(); }
        if (container_journal != null) { container_journal.Destroy(); }
        container_journal = LUI_Core.instance.AddEmptyContainer("Journal");
        var bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(600, 700), container_journal.GetParentTransform());
        var titlebg = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(600, 40), bg.GetParentTransform());
        titlebg.SetImageColor(Color.cyan);
        text_journalTitle = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, 0), new Vector2(600, 45), titlebg.GetParentTransform(), "Bestiary");
        // Journal scroll view fills the area under the 40-pixel title bar; OpenJournal sets its
        // content height for each entry.
        scrollview_journal = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5, -47), new Vector2(590, 645), new Vector2(590, 2000), bg.GetParentTransform());
        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), CloseJournal, null, titlebg.GetParentTransform());
        // The journal starts hidden; OpenJournal shows it.
        container_journal.SetActive(false);


        container_tab = LUI_Core.instance.AddEmptyContainer("Bestiary", container.GetParentTransform());
        var searchbg = LUI_Core.instance.AddImage(111, Position.bottomLeft, Position.bottomLeft, new Vector2(5, 5), new Vector2(250, 30), container_tab);
        LUI_Core.AddText(TextAnchor.MiddleCenter, Position.bottomLeft, Position.bottomLeft, new Vector2(5, 8), new Vector2(65, 25), container_tab, "Search");
        input_search = LUI_Core.instance.AddInputField(Position.bottomLeft, Position.bottomLeft, new Vector2(70, 9), new Vector2(170, 22), container_tab, TextAnchor.MiddleLeft);

        // Must follow the creation of input_search, since UpdateScrollView reads its text.
        UpdateScrollView();
    }

    public void UpdateScrollView() {
        if(scrollview != null) { scrollview.Destroy(); }
        // Destroying and recreating the scroll view drops every previous row.
        scrollview = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(0, -42), new Vector2(250, 342), new Vector2(230, 2000), container_tab.GetParentTransform());

        int i = 0;
        // Header row at index 0; i is the running row index, and each row sits 35 pixels below the
        // previous one.
        var catbg = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(-30, -5 - (i * 35)), new Vector2(250, 30), scrollview.GetContentTransform());
        catbg.SetImageColor(Color.cyan);
        LUI_Core.AddText(20, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, -5 - (i * 35)), new Vector2(230, 30), scrollview.GetContentTransform(), "Beasts");
        i += 1;
        // Grouping is redone here as in ManualStart, so the entries include ids unlocked since
        // then.
        bestiaryEntries = new List<BestiaryEntry>();


        foreach (var npc in NPCHandler.instance.npcTemplates) {
            if (unlockedNpcs.Contains(npc.typeId) && !npc.noBestiary) {
                bool npcAdded = false;
                foreach (var q in bestiaryEntries) {
                    if (q.npcName == npc.npcName) {
                        q.npcIds.Add(npc.typeId);
                        npcAdded = true;
                    }
                }
                if (!npcAdded) {
                    var bestiaryEntry = new BestiaryEntry();
                    bestiaryEntry.npcName = npc.npcName;
                    bestiaryEntry.npcIds.Add(npc.typeId);
                    bestiaryEntries.Add(bestiaryEntry);
                }
            }
        }

        // Entries are sorted by display name with the default string comparer before drawing.
        bestiaryEntries = bestiaryEntries.OrderBy(x => x.npcName).ToList();

        foreach (var q in bestiaryEntries) {
            // Empty search text shows every entry; otherwise a case-insensitive substring match is
            // used, so 'wol' matches a name containing 'Wolf'.
            if(input_search.GetText() == "" || q.npcName.ToLower().Contains(input_search.GetText().ToLower())) {
                Debug.Log("drawing " + q.npcName);
                AddNpc(i, q);
                i += 1;
            }
        }

        // Content height covers the header and the drawn rows: three matches leave i at 4, giving
        // 140 pixels.
        scrollview.SetContentHeight(i * 35);
    }

    /// <summary>
    /// Search text the list was last built for, compared on each tick.
    /// </summary>
    public string previousSearchKeyword = "";
    private void SearchTick() {
        // Rebuilds only while the panel is active and the text differs from the last built
        // keyword, so an unchanged field costs one string compare per tick.
        if(active && previousSearchKeyword != input_search.GetText()) {
            UpdateScrollView();
            previousSearchKeyword = input_search.GetText();
        }
    }



    [System.Serializable]
    public class BestiaryEntry {
        public string npcName;
        /// <summary>
        /// Template ids sharing npcName, in the order the templates were met.
        /// </summary>
        public List<int> npcIds = new List<int>();
    }

    /// <summary>
    /// Draws one category of stats into the journal starting at row counter, which is advanced by
    /// ref for each line drawn so the caller can continue below. Every type in statOrder is
    /// recorded in handledStatTypes, even when it is not drawn. The label is drawn once, just
    /// before the first stat that passes ShouldDrawBestiaryStat, and a null label gives no heading.
    /// If no stat qualifies, nothing is drawn and counter is unchanged.
    /// </summary>
    private void DrawBestiaryStatGroup(Dictionary<StatsHandler.StatType, StatsHandler.Stat> statsByType, List<StatsHandler.StatType> statOrder, List<StatsHandler.StatType> handledStatTypes, ref int counter, int rowHeight, string label)
    {
        bool drewLabel = false;
        foreach (StatsHandler.StatType statType in statOrder)
        {
            if (!handledStatTypes.Contains(statType)) {
                handledStatTypes.Add(statType);
            }

            if (!statsByType.TryGetValue(statType, out StatsHandler.Stat stat) || !ShouldDrawBestiaryStat(stat)) {
                continue;
            }

            if (label != null && !drewLabel) {
                DrawBestiaryStatLabel(label, counter, rowHeight);
                counter++;
                drewLabel = true;
            }

            DrawBestiaryStatRow(stat, counter, rowHeight);
            counter++;
        }
    }

    private bool ShouldDrawBestiaryStat(StatsHandler.Stat stat)
    {
        // Zero-valued stats are hidden, except the three resistances, which show even at 0.
        return stat.value != 0 || IsBestiaryResistanceStat(stat.type);
    }

    private bool IsBestiaryResistanceStat(StatsHandler.StatType statType)
    {
        return statType == StatsHandler.StatType.resistanceMagical ||
            statType == StatsHandler.StatType.resistancePhysical ||
            statType == StatsHandler.StatType.resistanceRanged;
    }

    private void DrawBestiaryStatLabel(string label, int counter, int rowHeight)
    {
        // Labels sit 15 pixels below the row's top, the same offset DrawBestiaryStatRow uses.
        LUI_Core.AddText(14, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(6, (-counter * rowHeight) - 15), new Vector2(500, rowHeight), scrollview_journal.GetContentTransform(), label);
    }

    /// <summary>
    /// Draws an icon backdrop, the stat icon and the value text on row counter. The value is cast
    /// to int, so 12.7 shows as 12. The icon is inset 5 pixels right and down from the backdrop and
    /// is rowHeight minus 10 wide, which is 25 for the 35-pixel rows. The text starts at x 55.
    /// </summary>
    private void DrawBestiaryStatRow(StatsHandler.Stat stat, int counter, int rowHeight)
    {
        // Icon background
        LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, (-counter * rowHeight) - 15), new Vector2(rowHeight, rowHeight), scrollview_journal.GetContentTransform());

        // Icon image
        LUI_Core.instance.AddImage("StatIcons/" + stat.type.ToString(), Position.topLeft, Position.topLeft, new Vector2(10, -15 - (counter * rowHeight) - 2 - 3), new Vector2(rowHeight - 4 - 6, rowHeight - 4 - 6), scrollview_journal.GetContentTransform());

        // Text 
        LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10 + 10 + rowHeight, (-counter * rowHeight) - 15), new Vector2(500, rowHeight), scrollview_journal.GetContentTransform(), ((int)stat.value).ToString() + " " + StatsHandler.instance.GetStatName(stat.type));
    }

    /// <summary>
    /// vars[0] must be a boxed int template id. Opens bestiary tab 7, then the journal for the
    /// first entry whose npcIds contain that id; if no entry matches, only the tab opens. Relies on
    /// bestiaryEntries holding the current grouping.
    /// </summary>
    public void ClickBestiary(object[] vars) {
        var npcType = (int)vars[0];
        UI_BottomRightTabs.instance.CloseAllTabs();
        UI_BottomRightTabs.instance.OpenTab(7);
        foreach(var q in instance.bestiaryEntries) {
            if(q.npcIds.Contains(npcType)) {
                instance.OpenJournal(new object[] { q });
                return;
            }
        }
    }

    public void OpenBestiaryByNpcTypeId(object[] vars) {
        // Activate rebuilds the journal window first, so this works even when the tab has never
        // been opened. Passing the int id makes OpenJournal show that single template, not its
        // whole name group.
        Activate();
        var npcTemplateId = (int)vars[0];
        OpenJournal(new object[] { npcTemplateId });
    }

    /// <summary>
    /// vars[0] is either a BestiaryEntry, shown with all of its grouped ids, or a boxed int
    /// template id, wrapped in a one-id entry. The page is laid out top to bottom with i as the row
    /// index and y = -i * rowHeight plus small fixed offsets. Each section advances i by the rows
    /// it draws, and the final i sets the content height. Requires scrollview_journal and the title
    /// text from Activate.
    /// </summary>
    public void OpenJournal(object[] vars) {
        journalActive = true;
        // Resetting the scroll position and clearing the content keep rows from a previously
        // opened entry from staying under the new ones.
        scrollview_journal.SetContentPosition(Vector2.zero);
        scrollview_journal.ClearContents();

        BestiaryEntry entry = null;
        if (vars[0] is BestiaryEntry) {
            entry = (BestiaryEntry)vars[0];
        } 
        else if(vars[0] is int) {
            entry = new BestiaryEntry();
            entry.npcIds = new List<int> { (int)vars[0] };
            entry.npcName = NPCHandler.instance.getNpcTemplate((int)vars[0]).npcName;
        }
        text_journalTitle.SetText("Bestiary - " + entry.npcName);
        container_journal.SetActive(true);
        int i = 0;

        int rowHeight = 35; // Height of stat rows
        

        // Information gathering
        int minLevel = 0;
        // Zero marks min and max as unset, so the first template's level seeds both; for levels 5,
        // 8 and 6 the result is min 5 and max 8.
        int maxLevel = 0;
        int killCount = 0;
        foreach(var id in entry.npcIds) {
            // Kill counts are summed over every grouped id, each read from its own variable named
            // NpcKillCount followed by the id.
            killCount += Variables.instance.GetVarIntValue("NpcKillCount" + id.ToString());
            var npc = NPCHandler.instance.getNpcTemplate(id);
            if(npc.level < minLevel || minLevel == 0) {
                minLevel = npc.level;
            }
            if (npc.level > maxLevel || maxLevel == 0) {
                maxLevel = npc.level;
            }
        }


        // Title and level
        var title = LUI_Core.AddText(30, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -i * rowHeight), new Vector2(300, rowHeight), scrollview_journal.GetContentTransform(), entry.npcName);
        title.AddOutline();
        // Long names are truncated and shrunk to fit instead of wrapping into the next row.
        title.text.verticalOverflow = VerticalWrapMode.Truncate;
        title.text.resizeTextForBestFit = true;
        i++;
        // A single level prints 'Level 5'; a spread prints 'Level 5 - 8'.
        if(minLevel == maxLevel) {
            var level = LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -i * rowHeight), new Vector2(300, rowHeight), scrollview_journal.GetContentTransform(), "Level " + maxLevel.ToString());
            level.AddOutline();
        }
        else {
            var levels = LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -i * rowHeight), new Vector2(300, rowHeight), scrollview_journal.GetContentTransform(), "Level " + minLevel.ToString() + " - " + maxLevel.ToString());
            levels.AddOutline();
        }
        i++;

        // Kill count
        if (killCount > 0) {
            // The row is skipped when nothing has been killed, so i advances only when it is
            // drawn.
            var levels = LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -i * rowHeight), new Vector2(300, rowHeight), scrollview_journal.GetContentTransform(), "Kill count: " + killCount.ToString());
            levels.AddOutline();
            i++;
        }

        // The tags section appears only if at least one grouped template has tags.
        bool hasNpcTags = false;
        foreach(var id in entry.npcIds) {
            if(NPCHandler.instance.getNpcTemplate(id).unitTags.Count > 0) {
                hasNpcTags = true;
                break;
            }
        }
        if (hasNpcTags) {
            // Blank
            i++;

            // Tags
            LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -5 - (i * rowHeight)), new Vector2(570, rowHeight), scrollview_journal.GetContentTransform(), "Tags");

            var hline = LUI_Core.instance.AddImage("Common/HorizontalLine", Position.topLeft, Position.topLeft, new Vector2(5, -5 - (i * rowHeight) - (rowHeight * 0.5f) + 1f), new Vector2(555, 3), scrollview_journal.GetContentTransform());
            i++;
            // Tags shared by several grouped templates are listed once, in order of first
            // appearance.
            List<int> handledTags = new List<int>();
            foreach(var id in entry.npcIds) {
                foreach(var t in NPCHandler.instance.getNpcTemplate(id).unitTags) {
                    if(!handledTags.Contains(t)) {
                        handledTags.Add(t);

                        LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5, -5 - (i * rowHeight)), new Vector2(560, rowHeight), scrollview_journal.GetContentTransform(), UnitTags.GetName(t));
                        i++;
                    }
                }
            }
            // handledTags holds at least one tag whenever this block runs, so one blank row
            // follows the tag list.
            if(handledTags.Count > 0) {
                i++;
            }
        }


        // Stats

        LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -5 - (i * rowHeight)), new Vector2(570, rowHeight), scrollview_journal.GetContentTransform(), "Stats");
        var hline2 = LUI_Core.instance.AddImage("Common/HorizontalLine", Position.topLeft, Position.topLeft, new Vector2(5, -5 - (i * rowHeight) - (rowHeight * 0.5f) + 1f), new Vector2(555, 3), scrollview_journal.GetContentTransform());
        i++;

        // Stat rows come from the first grouped template only; other ids in the entry add levels,
        // tags, abilities, skills, loot and descriptions, but no stats.
        var stats = NPCHandler.instance.getNpcTemplate(entry.npcIds[0]).stats.stats;
        List<StatsHandler.StatType> handledStatTypes = new List<StatsHandler.StatType>();
        bool statsCategoryHasStat = false;

        var generalStats = new List<StatsHandler.StatType>();
        generalStats.Add(StatsHandler.StatType.health);
        generalStats.Add(StatsHandler.StatType.mana);
        generalStats.Add(StatsHandler.StatType.manaregen);
        generalStats.Add(StatsHandler.StatType.movementSpeed);

        var damageStats = new List<StatsHandler.StatType>();
        damageStats.Add(StatsHandler.StatType.damagePhysical);
        damageStats.Add(StatsHandler.StatType.accuracyPhysical);
        damageStats.Add(StatsHandler.StatType.damageRanged);
        damageStats.Add(StatsHandler.StatType.accuracyRanged);
        damageStats.Add(StatsHandler.StatType.damageMagical);
        damageStats.Add(StatsHandler.StatType.accuracyMagical);

        var resistStats = new List<StatsHandler.StatType>();
        resistStats.Add(StatsHandler.StatType.resistancePhysical);
        resistStats.Add(StatsHandler.StatType.resistanceRanged);
        resistStats.Add(StatsHandler.StatType.resistanceMagical);

        // Same steps as DrawBestiaryStatGroup with the label 'General', written inline;
        // statsCategoryHasStat stays true afterwards if any general stat was drawn.
        statsCategoryHasStat = false;
        foreach (var statType in generalStats)
        {
            if (!handledStatTypes.Contains(statType)) {
                handledStatTypes.Add(statType);
            }

            if (!stats.TryGetValue(statType, out StatsHandler.Stat stat) || !ShouldDrawBestiaryStat(stat)) {
                continue;
            }

            if (!statsCategoryHasStat) {
                DrawBestiaryStatLabel("General", i, rowHeight);
                i++;
                statsCategoryHasStat = true;
            }

            DrawBestiaryStatRow(stat, i, rowHeight);
            i++;
        }

        // Damage and resistance types are registered as handled before the extras pass, which
        // excludes them there; they are drawn later in their own groups.
        foreach (var statType in damageStats)
        {
            if (!handledStatTypes.Contains(statType)) {
                handledStatTypes.Add(statType);
            }
        }

        foreach (var statType in resistStats)
        {
            if (!handledStatTypes.Contains(statType)) {
                handledStatTypes.Add(statType);
            }
        }

        // Extra stats drawing
        foreach (var stat in stats.Values.Where(x => !handledStatTypes.Contains(x.type)).OrderBy(x => (int)x.type).ToList())
        {
            // Extras are the stats in none of the three lists, ordered by enum value. They share
            // the statsCategoryHasStat flag with the general group, so the 'Base stats' heading
            // appears only when no general stat was drawn; otherwise they continue under
            // 'General'.
            if (!ShouldDrawBestiaryStat(stat)) {
                continue;
            }

            if (!statsCategoryHasStat) {
                DrawBestiaryStatLabel("Base stats", i, rowHeight);
                i++;
                statsCategoryHasStat = true;
            }

            DrawBestiaryStatRow(stat, i, rowHeight);
            i++;
        }

        // Base stats: Respawn time
        if (NPCHandler.instance.getNpcTemplate(entry.npcIds[0]).respawnTime > 0) {
            // Respawn time uses the same heading flag and is read from the first grouped template;
            // the icon is inset 2 pixels and 31 wide.
            if (!statsCategoryHasStat) {
                DrawBestiaryStatLabel("Base stats", i, rowHeight);
                i++;
                statsCategoryHasStat = true;
            }

            // Icon background
            LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, (-i * rowHeight) - 15), new Vector2(rowHeight, rowHeight), scrollview_journal.GetContentTransform());

            // Icon image
            LUI_Core.instance.AddImage("Bestiary/Respawntime", Position.topLeft, Position.topLeft, new Vector2(7, -15 - (i * rowHeight) - 2), new Vector2(rowHeight - 4, rowHeight - 4), scrollview_journal.GetContentTransform());

            // Text 
            LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10 + 10 + rowHeight, (-i * rowHeight) - 15), new Vector2(500, rowHeight), scrollview_journal.GetContentTransform(), NPCHandler.instance.getNpcTemplate(entry.npcIds[0]).respawnTime.ToString() + " Respawn time");
            i++;
        }

        // Damage rows, then resistance rows, follow the extras; each group gets its own heading
        // only if it has a stat to show.
        DrawBestiaryStatGroup(stats, damageStats, handledStatTypes, ref i, rowHeight, "Damage");
        DrawBestiaryStatGroup(stats, resistStats, handledStatTypes, ref i, rowHeight, "Resistances");

        // Blank
        i++;        
        // Abilities start at row 6 or later, at y -210 or below, even when the sections above are
        // short.
        if(i < 6) { i = 6; }

        // Abilities
        var hasAbilities = false;
        // The section shows if any grouped template has bestiary abilities or notes.
        foreach (var id in entry.npcIds) {
            var npcTemplate = NPCHandler.instance.getNpcTemplate(id);
            if (npcTemplate.bestiaryAbilities.Count > 0) {
                hasAbilities = true;
                break;
            }
            else if (npcTemplate.bestiaryNotes.Count > 0) {
                hasAbilities = true;
                break;
            }
        }
        if (hasAbilities) {
            LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -5 - (i * rowHeight)), new Vector2(570, rowHeight), scrollview_journal.GetContentTransform(), "Abilities");

            var hline5 = LUI_Core.instance.AddImage("Common/HorizontalLine", Position.topLeft, Position.topLeft, new Vector2(5, -5 - (i * rowHeight) - (rowHeight * 0.5f) + 1f), new Vector2(555, 3), scrollview_journal.GetContentTransform());
            i++;

            // Blank
            i++;

            foreach (var id in entry.npcIds) {
                var npc = NPCHandler.instance.getNpcTemplate(id);
                foreach (var a in npc.bestiaryAbilities) {
                    // Icon background
                    LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, (-i * rowHeight)), new Vector2(rowHeight, rowHeight), scrollview_journal.GetContentTransform());

                    // Icon image
                    LUI_Core.instance.AddImage("Abilities/" + a.ToString(), Position.topLeft, Position.topLeft, new Vector2(7, -i * rowHeight - 2), new Vector2(rowHeight - 4, rowHeight - 4), scrollview_journal.GetContentTransform());

                    // Text 
                    LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10 + 10 + rowHeight, (-i * rowHeight)), new Vector2(500, rowHeight), scrollview_journal.GetContentTransform(), AbilityHandler.instance.GetAbility(a).name + " - " + AbilityHandler.instance.GetAbility(a).bestiaryDescription);
                    // Each ability takes two rows, leaving a blank row before the next one.
                    i++;
                    i++;
                }
                foreach (var a in npc.bestiaryNotes) {
                    // A note with abilityId 0 is plain text beside a bullet image; any other id
                    // draws that ability's icon, name and bestiary description. Notes also take
                    // two rows each.
                    if (a.abilityId != 0) {
                        // Icon background
                        LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, (-i * rowHeight)), new Vector2(rowHeight, rowHeight), scrollview_journal.GetContentTransform());

                        // Icon image
                        LUI_Core.instance.AddImage("Abilities/" + a.abilityId.ToString(), Position.topLeft, Position.topLeft, new Vector2(7, -i * rowHeight - 2), new Vector2(rowHeight - 4, rowHeight - 4), scrollview_journal.GetContentTransform());

                        // Text 
                        LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10 + 10 + rowHeight, (-i * rowHeight)), new Vector2(500, rowHeight), scrollview_journal.GetContentTransform(), AbilityHandler.instance.GetAbility(a.abilityId).name + " - " + AbilityHandler.instance.GetAbility(a.abilityId).bestiaryDescription);
                    }
                    else {
                        // Symbol background
                        LUI_Core.instance.AddImage("Bestiary/Bullet", Position.topLeft, Position.topLeft, new Vector2(5, (-i * rowHeight)), new Vector2(rowHeight, rowHeight), scrollview_journal.GetContentTransform());

                        // Text 
                        LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10 + 10 + rowHeight, (-i * rowHeight)), new Vector2(500, rowHeight), scrollview_journal.GetContentTransform(), a.note);
                    }
                    i++;
                    i++;
                }
            }
        }

        // Skills
        var hasSkills = false;
        foreach (var id in entry.npcIds) {
            var npc = NPCHandler.instance.getNpcTemplate(id);
            // The skills section shows if any grouped template has at least one skill.
            if (npc.skills.Count > 0) {
                hasSkills = true;
                break;
            }
        }
        if (hasSkills) {
            LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -5 - (i * rowHeight)), new Vector2(570, rowHeight), scrollview_journal.GetContentTransform(), "Skills");

            var hline6 = LUI_Core.instance.AddImage("Common/HorizontalLine", Position.topLeft, Position.topLeft, new Vector2(5, -5 - (i * rowHeight) - (rowHeight * 0.5f) + 1f), new Vector2(555, 3), scrollview_journal.GetContentTransform());
            i++;

            foreach (var id in entry.npcIds) {
                var npcTemplate = NPCHandler.instance.getNpcTemplate(id);

                foreach (var skill in npcTemplate.skills) {
                    // Icon background
                    LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, (-i * rowHeight)), new Vector2(rowHeight, rowHeight), scrollview_journal.GetContentTransform());

                    // Icon image
                    LUI_Core.instance.AddImage("Skills/" + skill.skillType.ToString(), Position.topLeft, Position.topLeft, new Vector2(7, -i * rowHeight - 2), new Vector2(rowHeight - 4, rowHeight - 4), scrollview_journal.GetContentTransform());

                    // Text 
                    LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10 + 10 + rowHeight, (-i * rowHeight)), new Vector2(500, rowHeight), scrollview_journal.GetContentTransform(), skill.GetLevel().ToString() + " " + SkillsHandler.instance.GetSkillName(skill.skillType));
                    // Skills take one row each and are listed for every grouped template in turn.
                    i++;
                }
            }
        }


        LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -5 - (i * rowHeight)), new Vector2(570, rowHeight), scrollview_journal.GetContentTransform(), "Loot");
        var hline4 = LUI_Core.instance.AddImage("Common/HorizontalLine", Position.topLeft, Position.topLeft, new Vector2(5, -5 - (i * rowHeight) - (rowHeight * 0.5f) + 1f), new Vector2(555, 3), scrollview_journal.GetContentTransform());
        i++;

        // A drop table is listed if it names any grouped id, any tag of a grouped template, or the
        // current map position.
        foreach (var td in LootHandler.instance.dropTables) {
            bool addTable = false;
            foreach (var q in entry.npcIds) {
                var npc = NPCHandler.instance.getNpcTemplate(q);
                if (td.npcIds.Contains(q)) {
                    addTable = true;
                }
                foreach (var tag in npc.unitTags) {
                    if (td.tags.Contains(tag)) {
                        addTable = true;
                    }
                }
            }
            // The map test does not depend on the entry, so a table tied to the current map is
            // listed for every creature opened there.
            var map = JalvetraRuntimeUtils.GetMapPos();
            if (td.maps.Contains(map)) {
                addTable = true;
            }
            if (addTable) {
                foreach (var q in td.drops) {
                    // The drop checks read selectedNpcTemplate as shared state, so it is set to
                    // the first grouped template before each check and cleared afterwards.
                    CBActions.instance.selectedNpcTemplate = NPCHandler.instance.getNpcTemplate(entry.npcIds[0]);
                    if(CBActions.instance.CheckCBChecks(q.checks, q)) {
                        // Drop rate is shown as 1/dropRate in percent: dropRate 4 gives '25%' and
                        // 3 gives '33.3%'.
                        string itemDropRate = ((1f / q.dropRate) * 100f).ToString("#.#") + "%";

                        string itemAmount = "";
                        // Amount text: 1 to 1 is blank, 3 to 3 is '3', and 2 to 5 is '2 - 5'.
                        if (q.maxAmount == q.minAmount) {
                            if (q.minAmount == 1) {
                                itemAmount = "";
                            }
                            else {
                                itemAmount = q.minAmount.ToString();
                            }
                        }
                        else {
                            itemAmount = (q.minAmount.ToString() + " - " + q.maxAmount.ToString());
                        }

                        // Icon background
                        LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, (-i * rowHeight)), new Vector2(rowHeight, rowHeight), scrollview_journal.GetContentTransform());

                        // Icon image
                        var itemImage = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(q.itemTypeId), Position.topLeft, Position.topLeft, new Vector2(7, -i * rowHeight - 2), new Vector2(rowHeight - 4, rowHeight - 4), scrollview_journal.GetContentTransform());
                        // Hovering the icon shows the item tooltip for this item type; leaving it
                        // calls the tooltip's Deactivate.
                        itemImage.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { q.itemTypeId, itemImage }, UI_ItemTooltips.instance.Deactivate, null);
                        // Text 
                        LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10 + 10 + rowHeight, (-i * rowHeight)), new Vector2(500, rowHeight), scrollview_journal.GetContentTransform(), itemAmount + " " + ItemHandler.instance.GetItem(q.itemTypeId).GetItemName() + " (" + itemDropRate + ")");
                        i++;
                    }
                    CBActions.instance.selectedNpcTemplate = null;
                }
            }
        }

        // Blank
        i++;

        // Description
        List<string> handled = new List<string>();
        // Descriptions are skipped when empty and printed once per distinct text, so grouped
        // templates with the same description show it once.
        foreach (var id in entry.npcIds) {
            var npc = NPCHandler.instance.getNpcTemplate(id);
            if (npc.description != "" && !handled.Contains(npc.description)) {
                handled.Add(npc.description);
                LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5, -5 - (i * rowHeight)), new Vector2(560, rowHeight), scrollview_journal.GetContentTransform(), npc.description).SetFontStyle(FontStyle.Italic);
                i++;
            }
        }

        // Content height is one rowHeight per row index used; ten rows give 350 pixels.
        scrollview_journal.SetContentHeight(rowHeight * i);
    }

    /// <summary>
    /// params lets this serve as the close button's callback, which is registered with null
    /// arguments. It only hides the journal, and OpenJournal clears the contents before the next
    /// use.
    /// </summary>
    public void CloseJournal(params object[] vars) {
        journalActive = false;
        container_journal.SetActive(false);
    }

    /// <summary>
    /// Hides the panel without destroying anything; the null check allows calling it before
    /// SetupUI.
    /// </summary>
    public void Deactivate() {
        active = false;
        if (container != null) {
            container.SetActive(active);
        }
    }

    /// <summary>
    /// Opening rebuilds the tab and journal through Activate, while closing only hides container;
    /// container must already exist from SetupUI.
    /// </summary>
    public void Toggle() {
        active = !active;
        if (active) {
            Activate();
        }
        container.SetActive(active);
    }




}
