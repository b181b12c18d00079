/*
 * Builds the quest tab's list and a separate quest journal window from the quests held by
 * QuestHandler. Draw destroys and rebuilds both containers, then fills a scroll view with four
 * headed sections (main, side, completed, failed), each row made by AddQuest with a button wired
 * to OpenJournal. OpenJournal writes the description of every phase the quest has reached into the
 * journal, records the quest as selectedQuest and points the track button at it. UpdateQuest
 * cycles an active tab and reopens the journal when journalActive is set, so an open journal
 * survives the cycle.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using LUI;
using UnityEngine.UI;

public class UI_BottomRightTab_Quests : UI_BottomRightTab
{
    public static UI_BottomRightTab_Quests instance;

    /// <summary>
    /// Pairs a handler quest with a text slot; AddQuest fills only the quest field and leaves
    /// text_xp unset.
    /// </summary>
    [Serializable]
    public class Quest
    {
        public QuestHandler.Quest quest;
        public LUI_Text text_xp;
    }

    public LUIRect container_quests;

    /// <summary>
    /// Journal window root, created without a parent, unlike container_quests which sits under
    /// container_tab; destroyed and recreated on every Draw.
    /// </summary>
    public LUIRect container_questJournal;
    LUI_ScrollView scrollview;

    /// <summary>
    /// Cleared at the start of each Draw, then AddQuest appends one entry per quest row.
    /// </summary>
    public List<Quest> quests = new List<Quest>();

	private LUI_ScrollView scrollview_journal;
	private LUI_Text       text_questJournal;
	private LUI_Text       text_questName;

	private LUI_Text text_journalWindowTitle;
	private LUI_Button button_track;

	/// <summary>
	/// Set by OpenJournal and cleared by CloseJournal; UpdateQuest reads it together with
	/// selectedQuest to reopen the journal for the same quest.
	/// </summary>
	public bool journalActive;
    public QuestHandler.Quest selectedQuest;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {

    }

    public override void SetupUI()
    {
        tabName = "Quests";
        base.SetupUI();
    }

    /// <summary>
    /// Rows are 35 units apart, so index 3 puts the name text at y = -5 - 105 = -110 and the button
    /// 6 units higher, at -104.
    /// </summary>
    void AddQuest(int index, QuestHandler.Quest q)
    {
        Quest qu = new Quest();
        qu.quest = q;

		// The quest is passed as the click variable, which OpenJournal reads back as vars[0].
		LUI_Button button = LUI_Core.instance.AddButton(112, "", 12, Position.topLeft, Position.topLeft, new Vector2(-25, -5 - index * 35 + 6), new Vector2(250, 30), OpenJournal, new object[1] { q }, scrollview.GetContentTransform());
		// Hover shows the current phase's tracker description, or an empty string if it is null,
		// and the exit handler clears the text.
		button.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[1] { q.GetCurrentPhase().trackerDescription ?? "" }, UI_Cursor.instance.SetUIMouseHoverText, new object[1] { "" });
		button.SetHighlightSprite("whiteHighlight");

		// In debug mode only a wide label reading "(questId,currentPhase)" plus the name is drawn,
		// and none of the coloring below applies.
		if (CBDebug.instance.debug)
        {
            LUI_Core.AddText(20, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - index * 35), new Vector2(2500, 30), scrollview.GetContentTransform(), "(" + q.questId.ToString() + "," + q.currentPhase.ToString() + ")" + q.questName);
        }
        else
        {
            LUI_Text text = LUI_Core.AddText(16, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(25, -5 - index * 35), new Vector2(200, 30), scrollview.GetContentTransform(), q.questName);
            text.SetHorizontalOverflow(HorizontalWrapMode.Wrap);
            text.SetVerticalOverflow(VerticalWrapMode.Truncate);

            // Best fit lets long names shrink from size 16 down to 1 so they stay inside the 200
            // by 30 box.
            text.text.resizeTextForBestFit = true;
            text.text.resizeTextMaxSize = 16;
            text.text.resizeTextMinSize = 1;


            // Red for phase 0 or failed, a brighter green for main quests at phase 999 and a
            // darker green for side quests there, yellow for everything else.
            if (q.currentPhase == 0
                || q.failed)
            {
                text.SetTextColor(Color.red);
            }
            else if (q.currentPhase == 999)
            {
                if (q.isMainquest)
                {
                    text.SetTextColor(new Color(73 / 255f, 147 / 255f, 15 / 255f));
                }
                else
                {
                    text.SetTextColor(new Color(73 / 255f, 112 / 255f, 15 / 255f));
                }
            }
            else
            {
                text.SetTextColor(Color.yellow);
            }
        }
        quests.Add(qu);
    }

	/// <summary>
	/// Old containers are destroyed first, so repeated calls do not stack copies of the list or the
	/// journal.
	/// </summary>
	public override void Draw()
	{
        if (container_quests != null)
        {
            container_quests.Destroy();
        }
        if(container_questJournal != null)
        {
            container_questJournal.Destroy();
        }

        // Instantiate quest journal
        container_questJournal = LUI_Core.instance.AddEmptyContainer("QuestJournal");
        LUI_Image image_window = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(600, 500), container_questJournal.GetParentTransform());

        LUI_Image image_windowtitlebar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(600, 40), image_window.GetParentTransform());
        image_windowtitlebar.SetImageColor(Color.cyan);

        text_journalWindowTitle = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(500, 45), image_windowtitlebar.GetParentTransform(), "Quest journal");

        // Content starts 2000 tall; OpenJournal resizes it to fit the text it writes.
        scrollview_journal = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5, -47), new Vector2(590, 445), new Vector2(590, 2000), image_window.GetParentTransform());

        // The track button has no click variables until OpenJournal gives it the selected quest.
        button_track = LUI_Core.instance.AddButton("Track quest", Position.topRight, Position.topRight, new Vector2(0, -11), new Vector2(90, 30), TrackQuest, null, scrollview_journal.GetContentTransform());

        text_questJournal = LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(40, -60), new Vector2(500, 2000), scrollview_journal.GetContentTransform(), "");

        text_questName = LUI_Core.AddText(45, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(25, -10), new Vector2(450, 50), scrollview_journal.GetContentTransform(), "QuestName");
        text_questName.SetFont("Calligraphica_Light");
        text_questName.SetTextColor(new Color(183 / 255f, 145 / 255f, 108 / 255f));
        text_questJournal.SetTextColor(new Color(226 / 255f, 180 / 255f, 136 / 255f));

        text_questName.text.resizeTextForBestFit = true;
        text_questName.text.verticalOverflow = VerticalWrapMode.Truncate;
        text_questName.text.resizeTextMaxSize = 45;
        text_questName.text.resizeTextMinSize = 10;

        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), CloseJournal, null, image_windowtitlebar.GetParentTransform());

        // Built hidden; only OpenJournal shows it.
        container_questJournal.SetActive(false);

        container_quests = LUI_Core.instance.AddEmptyContainer("Quests", container_tab.GetParentTransform());

        scrollview = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(0, -42), new Vector2(250, 375), new Vector2(230, 2000), container_quests.GetParentTransform());


        // Counts every row, the four headings included, so the final value sets the content
        // height.
        int rowIndex = 0;


        // The old row objects went away with container_quests, so their records are dropped too.
        quests.Clear();
		LUI_Image titlebar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(-30, -5 - rowIndex * 35), new Vector2(250, 30), scrollview.GetContentTransform());
		titlebar.SetImageColor(Color.cyan);
		LUI_Core.AddText(20, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, -5 - rowIndex * 35), new Vector2(230, 30), scrollview.GetContentTransform(), "Main quests");
		rowIndex++;

		// Main quests section: visible, not failed, phase above 0 and not 999.
		foreach (QuestHandler.Quest q in QuestHandler.instance.quests)
        {
            if (!q.hidden
                && !q.failed
                && q.isMainquest
                && q.currentPhase > 0
                && q.currentPhase != 999)
            {
                AddQuest(rowIndex, q);
                rowIndex++;
            }
        }

		titlebar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(-30, -5 - rowIndex * 35), new Vector2(250, 30), scrollview.GetContentTransform());
		titlebar.SetImageColor(Color.cyan);
		LUI_Core.AddText(20, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, -5 - rowIndex * 35), new Vector2(230, 30), scrollview.GetContentTransform(), "Side quests");
		rowIndex++;

		// Side quests use the same filter for non-main quests; a quest at phase 0 that is not
		// failed lands in no section.
		foreach (QuestHandler.Quest q in QuestHandler.instance.quests)
        {
            if (!q.hidden
                && !q.failed
                && q.currentPhase > 0
                && q.currentPhase != 999
                && !q.isMainquest)
            {
                AddQuest(rowIndex, q);
                rowIndex++;
            }
        }

		titlebar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(-30, -5 - rowIndex * 35), new Vector2(250, 30), scrollview.GetContentTransform());
		titlebar.SetImageColor(Color.cyan);
		LUI_Core.AddText(20, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, -5 - rowIndex * 35), new Vector2(230, 30), scrollview.GetContentTransform(), "Completed");
		rowIndex++;

		// Phase 999 quests of both kinds, unless failed.
		foreach (QuestHandler.Quest q in QuestHandler.instance.quests)
        {
            if (!q.hidden
                && !q.failed
                && q.currentPhase == 999)
            {
                AddQuest(rowIndex, q);
                rowIndex++;
            }
        }

		titlebar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(-30, -5 - rowIndex * 35), new Vector2(250, 30), scrollview.GetContentTransform());
		titlebar.SetImageColor(Color.red);
		LUI_Core.AddText(20, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, -5 - rowIndex * 35), new Vector2(230, 30), scrollview.GetContentTransform(), "Failed quests");
		rowIndex++;

		// Failed quests go here whatever their phase.
		foreach (QuestHandler.Quest q in QuestHandler.instance.quests)
        {
            if (!q.hidden && q.failed)
            {
                AddQuest(rowIndex, q);
                rowIndex++;
            }
        }

        // Example: 2 main quests, 1 side quest, none completed or failed gives 4 headings + 3 rows
        // = 7, so height 245.
        scrollview.SetContentHeight(rowIndex * 35);
	}

	/// <summary>
	/// Click handler of the journal's track button; vars[0] is the quest OpenJournal stored on it.
	/// </summary>
	private void TrackQuest(object[] vars)
	{
		QuestHandler.Quest q = (QuestHandler.Quest)vars[0];
		UI_QuestTracker.instance.TrackQuest(q);
	}

	/// <summary>
	/// Does nothing while the tab is inactive; otherwise Deactivate then Activate cycles the tab,
	/// then the journal is reopened for selectedQuest if it was open.
	/// </summary>
	public void UpdateQuest()
    {
        if(active)
        {
            Deactivate();
            Activate();
            if(journalActive)
            {
                OpenJournal(new object[1] { selectedQuest });
            }

            container_tab.SetActive(true);
        }
    }

    /// <summary>
    /// The tab is opened first; if the player has trait 10 the method returns there and the journal
    /// keeps whatever it showed before.
    /// </summary>
    public void OpenJournal(object[] vars)
    {

        UI_BottomRightTabs.instance.OpenTab(5);

        if(Traits.instance.HasTrait(10))
        {
            return;
        }

        // Scroll is reset to the origin before new text is written.
        scrollview_journal.SetContentPosition(Vector2.zero);

        QuestHandler.Quest q = (QuestHandler.Quest)vars[0];

        selectedQuest = q;

        button_track.SetClickVariables(new object[1] { q });

        string questJournal = "\n";


        // Sorts the quest's own phase list by id and stores it back on the quest, so descriptions
        // are appended in id order; phases with id -1 are skipped below.
        q.questPhases = q.questPhases.OrderBy( x => x.id).ToList();


        // A failed quest is cut off at failedAtPhase instead of currentPhase; with failedAtPhase
        // 3, phases with ids up to 3 inclusive are shown.
        if (q.failed)
        {
            foreach (QuestHandler.QuestPhase qp in q.questPhases)
            {
                if (qp.id != -1
                    && q.failedAtPhase >= qp.id)
                {

                    string phaseDescription = QuestHandler.instance.GetQuestPhaseDescription(q, qp);
                    questJournal += phaseDescription;
                }
            }
        }
        else
        {
            foreach (QuestHandler.QuestPhase qp in q.questPhases)
            {
                if (qp.id != -1
                    && q.currentPhase >= qp.id)
                {
                    // Debug mode prefixes each description with "id:".
                    questJournal += (CBDebug.instance.debug ? qp.id.ToString() + ":" : "") + QuestHandler.instance.GetQuestPhaseDescription(q, qp);
                }
            }
        }

        journalActive = true;
        text_questJournal.SetText(questJournal ?? "");
        text_questName.SetText(q.questName ?? "");
        container_questJournal.SetActive(true);
        text_journalWindowTitle.SetText(q.questName ?? "");

        // Content height is the text's preferred height plus 100 for the name heading above it.
        scrollview_journal.SetContentHeight(100 + text_questJournal.GetPreferredHeight());
        scrollview_journal.SetContentPosition(new Vector2(0, 10000));
	}

	/// <summary>
	/// Declared with params so the close button can invoke it with null variables; vars is not
	/// read.
	/// </summary>
	public void CloseJournal(params object[] vars)
	{
        journalActive = false;
		container_questJournal.SetActive(false);
	}
}
