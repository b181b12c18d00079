/*
 * Runs a notepad tab: a list of note strings, each shown as a text entry in a scroll view, with an
 * input field for writing notes and right-click actions to reorder, delete or edit them. SetupUI
 * creates the tab container, and Activate builds all widgets from the notes list. While active,
 * Update lays out the texts every frame, fades them in and resizes the input and scroll view by
 * the editing flag. Save inserts at the front of both notes and noteTexts to keep them in step,
 * while the reorder actions change notes and then rebuild through Activate.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;
using UnityEngine.UI;

public class UI_Notepad : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so callers can reach the notepad without a reference.
    /// </summary>
    public static UI_Notepad instance;
    public LUIRect container;
    bool active;

    /// <summary>
    /// Seconds during which Update moves texts with LerpPosition's default speed instead of speed
    /// 15. It counts down by Time.deltaTime only while active.
    /// </summary>
    public float activateSpeedUpTimer;


    /// <summary>
    /// Holds the LUI_Text widgets in the same order as notes; Update and Delete cast the entries
    /// back to LUI_Text.
    /// </summary>
    List<System.Object> noteTexts = new List<System.Object>();
    public List<string> notes = new List<string>();
    
    /// <summary>
    /// When true, Update grows the input field to 180 high and shrinks the scroll view to 160; when
    /// false the heights are 30 and 310.
    /// </summary>
    public bool editingNote;

    LUI_ScrollView scrollview;
    LUIRect container_notepad;
    LUIRect container_notes;

    LUI_Button button_expand;
    LUI_Image image_expand;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Creates the tab container under the bottom-right tab background and adds a Notepad title to
    /// it; Activate, Toggle and Deactivate rely on this container.
    /// </summary>
    public void SetupUI()
    {
        container = LUI_Core.instance.AddEmptyContainer("UI/Notepad", UI_BottomRightTabs.instance.image_tabBackground.GetParentTransform());

        UI_BottomRightTabs.instance.AddTitle("Notepad", container);
    }

    // Update is called once per frame
    void Update()
    {
        if(active)
        {
            if(activateSpeedUpTimer >0 )
            {
                activateSpeedUpTimer -= 1 * Time.deltaTime;
            }

            // Stacks texts top-down with 10 units of spacing. With heights 20 and 40, the first
            // goes to y -10, the second to -40, and the content height ends at 90.
            float YPos = 10;
            foreach(LUI_Text text in noteTexts)
            {
                text.LerpTextAlpha(1);
                if (activateSpeedUpTimer > 0)
                {
                    text.LerpPosition(new Vector2(20, -YPos));
                }
                else
                {
                    text.LerpPosition(new Vector2(20, -YPos), 15);
                }
                text.SetSize(210, text.GetPreferredHeight());
                YPos += text.GetPreferredHeight() + 10;
            }

            // Content height follows the stacked total, so scrolling covers exactly the notes.
            scrollview.SetContentHeight(YPos);

            if (editingNote)
            {
                input.LerpSize(new Vector2(input.GetSize().x, 180));
                scrollview.LerpSize(new Vector2(scrollview.GetSize().x, 160));
            }
            else
            {
                input.LerpSize(new Vector2(input.GetSize().x, 30));
                scrollview.LerpSize(new Vector2(scrollview.GetSize().x, 310));
            }
        }
    }


    /// <summary>
    /// Rebuilds the whole view from notes: it destroys the previous notepad container, then
    /// recreates the Save and Expand buttons, the scroll view, one text per note and the input
    /// field.
    /// </summary>
    public void Activate()
    {
        active = true;

        if (container_notepad != null)
        {
            container_notepad.Destroy();
        }

        container_notepad = LUI_Core.instance.AddEmptyContainer("Notepad", container.GetParentTransform());

        LUIRect container_buttons = LUI_Core.instance.AddContainer("Buttons", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, container_notepad);
        container_buttons.SetHorizontalStretch(0, 1, 5, 5);
        container_buttons.SetVerticalStretch(0, 1, 5, 5);
        
        button_expand = LUI_Core.instance.AddButton("", Position.bottomLeft, Position.bottomLeft, Vector2.zero, new Vector2(0, 0), Expand, null, container_buttons);
        button_expand.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { "Expand" }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });


        // Save then Expand are handed to FillRectsHorizontally, which lays them out in one row
        // across container_buttons.
        List<System.Object> buttons = new List<System.Object>();
        buttons.Add(LUI_Core.instance.AddButton("Save", Position.bottomLeft, Position.bottomLeft, Vector2.zero, new Vector2(0, 0), Save, null, container_buttons));
        buttons.Add(button_expand);
        

        LUI_Utilities.FillRectsHorizontally(buttons, container_buttons, 25);
        image_expand = LUI_Core.instance.AddImage("Common/arrow_up", Position.center, Position.center, Vector2.zero, new Vector2(30, 30), button_expand);

        scrollview = LUI_Core.instance.AddScrollView(null, Position.topRight, Position.topRight, new Vector2(-5, -45), new Vector2(245, 310), new Vector2(230, 1000), container_notepad.GetParentTransform());
        container_notes = LUI_Core.instance.AddContainer("Notes", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, scrollview.GetContentTransform());
        container_notes.SetHorizontalStretch(0, 1, 10, 10);
        container_notes.SetVerticalStretch(0, 1, 10, 10);

        // Cleared before the rebuild so noteTexts matches notes index for index.
        noteTexts.Clear();
        foreach(string note in notes)
        {
            LUI_Text text = LUI_Core.AddText(TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(20, 0), Vector2.zero, scrollview.GetContentTransform(), note);

            // The highlight covers the whole text and stays invisible until hovered. It carries
            // the right-click handler with both the note string and its widget.
            LUI_Image image_highlight = LUI_Core.instance.AddImage("Common/white-highlight", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, text);
            image_highlight.SetImageAlpha(0);
            image_highlight.SetHorizontalStretch(0, 1);
            image_highlight.SetVerticalStretch(0, 1);
            image_highlight.AddRightClickDown(RightClick, new object[] { note, text });

            image_highlight.AddMouseHover(Hover, new object[] { image_highlight }, HoverExit, new object[] { image_highlight });


            LUI_Core.instance.AddImage("Common/ChatboxNewMessage", Position.topLeft, Position.topLeft, new Vector2(-12, -8), new Vector3(10,10) , text);
            noteTexts.Add(text);
        }

        input = LUI_Core.instance.AddInputField(Position.bottomLeft, Position.bottomLeft, new Vector2(5, 35), new Vector2(240, 30), container_notepad.GetParentTransform(), TextAnchor.MiddleLeft);
        // Enter inserts a newline, so a note can span several lines.
        input.inputField.lineType = InputField.LineType.MultiLineNewline;
        
    }

    void Hover(object[] vars)
    {
        ((LUI_Image)vars[0]).SetImageAlpha(1);
    }

    void HoverExit(object[] vars)
    {
        ((LUI_Image)vars[0]).SetImageAlpha(0);
    }

    void RightClick(object[] vars)
    {
        // Hands the note string and its widget to the right-click menu, which passes them back to
        // MoveUp, MoveDown or Delete.
        UI_RightClickMenu.instance.Activate(new RightClickPacket{text = (string)vars[0], luitext = (LUI_Text)vars[1] });
    }

    public class RightClickPacket
    {
        public string text;
        public LUI_Text luitext;
    }

    /// <summary>
    /// Swaps the note equal to vars[0] with the one before it. After the swap the note sits behind
    /// the loop index, so it is not met again. Example: [A,B,C] with C gives [A,C,B].
    /// </summary>
    public void MoveUp(object[] vars)
    {
        string note = ((string)vars[0]);
        for (int i = 0; i < notes.Count; i++)
        {
            if(notes[i] == note && i != 0)
            {
                notes[i] = notes[i - 1];
                notes[i - 1] = note;
            }
        }
        Activate();
        UI_RightClickMenu.instance.Deactivate();
    }

    public void MoveDown(object[] vars)
    {
        string note = ((string)vars[0]);
        for (int i = 0; i < notes.Count; i++)
        {
            // The break stops the moved note being found again at i+1. Example: [A,B,C] with A
            // gives [B,A,C]; without the break, A would keep moving down to give [B,C,A].
            if (notes[i] == note && i != notes.Count-1)
            {
                notes[i] = notes[i+1];
                notes[i + 1] = note;
                break;
            }
        }
        Activate();
        UI_RightClickMenu.instance.Deactivate();
    }

    /// <summary>
    /// Expects vars[0] as the note, vars[1] as its widget and vars[2] as a bool. It removes both;
    /// when vars[2] is true it puts the text into the input field and opens edit mode, so Save
    /// re-adds the note at the top.
    /// </summary>
    public void Delete(object[] vars)
    {
        notes.Remove((string)vars[0]);

        LUI_Text luitext = (LUI_Text)vars[1];
        for (int i = 0; i < noteTexts.Count; i++)
        {
            LUI_Text luitext2= (LUI_Text)noteTexts[i];
            if (luitext2.Equals(luitext))
            {
                luitext2.Destroy();
                noteTexts.Remove(luitext2);

                if ((bool)vars[2] == true)
                {
                    input.SetText((string)vars[0]);
                    editingNote = true;
                    image_expand.SetImage("Common/arrow_down");
                }
            }
        }
        UI_RightClickMenu.instance.Deactivate();
    }

    LUI_InputField input;
    /// <summary>
    /// Leaves edit mode, then ignores text already in notes. Otherwise it puts the note first in
    /// notes and noteTexts with a widget that starts transparent, which Update fades in. The input
    /// is cleared only when a note is added.
    /// </summary>
    void Save(object[] vars)
    {
        editingNote = false;
        image_expand.SetImage("Common/arrow_up");

        string note = input.GetText();

        if (notes.Contains(note))
        {
            return;
        }

        notes.Insert(0, note);

        LUI_Text text = LUI_Core.AddText(TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(20, 0), Vector2.zero, scrollview.GetContentTransform(), note);
        text.SetTextAlpha(0);
        

        LUI_Image image_highlight = LUI_Core.instance.AddImage("Common/white-highlight", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, text);
        image_highlight.SetImageAlpha(0);
        image_highlight.SetHorizontalStretch(0, 1);
        image_highlight.SetVerticalStretch(0, 1);
        image_highlight.AddRightClickDown(RightClick, new object[] { note, text });

        image_highlight.AddMouseHover(Hover, new object[] { image_highlight }, HoverExit, new object[] { image_highlight });

        LUI_Core.instance.AddImage("Common/ChatboxNewMessage", Position.topLeft, Position.topLeft, new Vector2(-12, -8), new Vector3(10, 10), text);

        noteTexts.Insert(0, text);


        input.SetText("");
    }


    /// <summary>
    /// Returns false until Activate has created the input field.
    /// </summary>
    public bool InputActive()
    {
        if(input == null)
        {
            return false;
        }

        return input.IsFocused();
    }

    /// <summary>
    /// Toggles edit mode and swaps the arrow image to match; Update performs the actual resizing.
    /// </summary>
    void Expand(object [] vars)
    {
        editingNote = !editingNote;
        if(editingNote)
        {
            image_expand.SetImage("Common/arrow_down");
        }
        else
        {
            image_expand.SetImage("Common/arrow_up");
        }
    }

    /// <summary>
    /// Hides the tab only if SetupUI has created its container.
    /// </summary>
    public void Deactivate()
    {
        active = false;
        if (container != null)
        {
            container.SetActive(active);
        }
    }

    /// <summary>
    /// Turning the tab on rebuilds it through Activate first, so it shows the current notes list.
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
