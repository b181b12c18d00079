/*
 * A Unity on-screen panel that shows the name and description of one tracked quest and slides in
 * or out depending on the active flag. Start builds the widgets through LUI_Core and schedules
 * Update1000 every second to fit the glow, the clickable area and the journal button to the
 * current text. Quest code feeds it through TrackQuest, UpdateQuest and Close, and a
 * currentQuestId of 0 means nothing is tracked. The shown/hidden state is written to PlayerPrefs
 * in OnDestroy and read back in Load.
 */
using LUI;
using UnityEngine;

public class UI_QuestTracker : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened tracker is the one other classes reach.
    /// </summary>
    public static UI_QuestTracker instance;

    LUIRect container;

    LUI_Button button_hideTracker;

    public bool active;

    LUI_Button button_showTracker;

    LUI_Text text_questName;
    LUI_Text text_questDescription;
    LUI_Button button_openJournal;
    LUI_Button button_pointer;
    LUI_Button button_invisibleToggle;

    LUI_Image glow;

    /// <summary>
    /// 0 means no quest; UpdateQuest only accepts updates for this id, or for any quest while it is
    /// 0.
    /// </summary>
    public int currentQuestId;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        InvokeRepeating("Update1000", 0f, 1f);
        LUI_Core.instance.Setup();

        container = LUI_Core.instance.AddEmptyContainer("QuestTracker");

        // The hide button's parent transform hosts the glow, texts and other buttons, so they all
        // slide with it in Update.
        button_hideTracker = LUI_Core.instance.AddButton("QuestTracker/Hide", "", 12, Position.middleLeft, Position.middleLeft, new Vector2(0, 0), new Vector2(15, 100), Toggle, null, container);

        glow = LUI_Core.instance.AddImage("QuestTracker/Glow", Position.topLeft, Position.topLeft, new Vector2(15, -5), new Vector2(350, 30), button_hideTracker.GetParentTransform());
        glow.SetImageColor(Color.cyan);

        text_questName = LUI_Core.AddText(25, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(25, -5), new Vector2(350, 30), button_hideTracker.GetParentTransform(), "");
        text_questName.AddOutline();
        // Overflow lets a long name run past 350 px, which is why Update1000 sizes the glow from
        // the preferred width.
        text_questName.text.horizontalOverflow = HorizontalWrapMode.Overflow;

        text_questDescription = LUI_Core.AddText(22, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(25, -35), new Vector2(350, 90), button_hideTracker.GetParentTransform(), "");
        text_questDescription.AddOutline();

        button_showTracker = LUI_Core.instance.AddButton("QuestTracker/Show", "", 12, Position.middleLeft, Position.middleLeft, new Vector2(0, 0), new Vector2(15, 100), Toggle, null, container);

        // Transparent button over the text area, so clicking the text also hides the tracker.
        button_invisibleToggle = LUI_Core.instance.AddButton("Common/invisible", "", Position.topLeft, Position.topLeft, new Vector2(25, -5), new Vector2(350, 90), Toggle, null, button_hideTracker.GetParentTransform());

        button_openJournal = LUI_Core.instance.AddButton("QuestTracker/OpenJournal", "", Position.topLeft, Position.topLeft, new Vector2(25, 0), new Vector2(30, 30), OpenJournal, null, button_hideTracker.GetParentTransform());

        button_showTracker.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { "Open quest tracker" }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });
        button_openJournal.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { "Open journal" }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });
    }

    void OpenJournal(object[] vars)
    {
        // Does nothing when no quest is tracked.
        if (currentQuestId != 0)
        {
            if (!UI_BottomRightTab_Quests.instance.journalActive)
            {
                UI_BottomRightTab_Quests.instance.OpenJournal(new object[] { QuestHandler.instance.GetQuest(currentQuestId) });
            }
            else
            {
                UI_BottomRightTab_Quests.instance.CloseJournal(null);

            }
        }
    }

    void Toggle(object[] vars)
    {
        active = !active;
        // While the BATTERYLOW trait is present, every toggle leaves the tracker hidden.
        if (Traits.instance.HasTrait(TraitType.BATTERYLOW))
        {
            active = false;
        }
    }

    void Update1000()
    {
        // Example: a name 200 px wide gives a 270 px glow; a description 60 px tall gives a 350x95
        // click area and puts the journal button at y -95.
        glow.SetSize(text_questName.GetPreferredWidth() + 70, 30);
        button_invisibleToggle.SetSize(350, (text_questDescription.GetPreferredHeight()) + 35);
        button_openJournal.SetPosition(20, -35 - text_questDescription.GetPreferredHeight());
    }

    void ToggleHelperArrows(object[] vars)
    {
        GameplayOptions.instance.options.showQuestHelperArrows = !GameplayOptions.instance.options.showQuestHelperArrows;
        GameplayOptions.instance.ApplyOptions();
        Update1000();
    }

    void Update()
    {
        if (active)
        {
            // Shown: panel at x 0, show button tucked away at -50; hidden: panel pushed to -500,
            // show button back at 0.
            button_hideTracker.LerpPosition(new Vector2(0, 50), 12);
            button_showTracker.LerpPosition(new Vector2(-50, 50), 20);
        }
        else
        {
            button_hideTracker.LerpPosition(new Vector2(-500, 50), 20);
            button_showTracker.LerpPosition(new Vector2(0, 50), 20);
        }
    }

    public void UpdateQuest(QuestHandler.Quest q)
    {
        // Updates for another quest are ignored while one is tracked; reaching phase 0 clears the
        // tracker.
        if (currentQuestId == q.questId || currentQuestId == 0)
        {
            if (q.currentPhase != 0)
            {
                currentQuestId = q.questId;
                text_questName.SetText(q.questName ?? "");
                text_questDescription.SetText(QuestHandler.instance.GetQuestTrackerDescription(q) ?? "");
            }
            else
            {
                Close();
            }
        }

        // Runs even for ignored updates, re-fitting the layout to the current text.
        Update1000();
    }

    public void Activate()
    {
        container.SetActive(true);
    }

    public void Deactivate()
    {
        container.SetActive(false);
    }

    public void Close()
    {
        active = false;
        text_questName.SetText("");
        text_questDescription.SetText("");
        currentQuestId = 0;
    }

    private void OnDestroy()
    {
        PlayerPrefs.SetInt("CBQuestTrackerActive", active ? 1 : 0);
    }

    public void TrackQuest(int questId)
    {
        TrackQuest(QuestHandler.instance.GetQuest(questId));
    }

    public void TrackQuest(QuestHandler.Quest q)
    {
        // Always shows the tracker and replaces whatever quest was tracked.
        active = true;
        currentQuestId = q.questId;
        text_questName.SetText(q.questName ?? "");
        text_questDescription.SetText(QuestHandler.instance.GetQuestTrackerDescription(q));

        Update1000();
    }

    internal void Load(int trackedQuestId)
    {
        currentQuestId = trackedQuestId;
        if (currentQuestId != 0)
        {
            TrackQuest(QuestHandler.instance.GetQuest(currentQuestId));
        }

        // Read after TrackQuest, so the saved preference overrides the active = true that
        // TrackQuest sets.
        active = PlayerPrefs.GetInt("CBQuestTrackerActive", 0) == 1;


    }
}
