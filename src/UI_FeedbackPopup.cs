/*
 * Shows a feedback window with a free-text box and a Send button, and sends the typed text through
 * NetworkRequester's bug-report call. Activate records the subject and rebuilds the window from
 * scratch on each call. SendFeedback reads and trims the text, sends it and hides the window.
 * InputActive lets other code check whether the text box has keyboard focus.
 */
using Assets.Scripts;
using LUI;
using System.Collections.Generic;
using UnityEngine;

public class UI_FeedbackPopup : MonoBehaviour
{
    public static UI_FeedbackPopup instance;
    LUIRect container;
    public bool active;
    LUI_InputField inputField_feedback;
    /// <summary>
    /// Cleared on each Activate so ClickStar indexes only the current window's buttons.
    /// </summary>
    List<object> starButtons = new List<object>();
    public string feedbackSubject;

    public int selectedStar;

    void Awake()
    {
        instance = this;
    }

    public void Activate(string subject)
    {
        starButtons.Clear();
        feedbackSubject = subject;
        LUI_Core.instance.Setup();
        active = true;
        if (container != null)
            container.Destroy();
        container = LUI_Core.instance.AddEmptyContainer("UI/FeedbackPopup");
        int width = 400;
        int height = 366;
        LUI_Image bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(width, height), container.GetParentTransform());

        LUI_Image title = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(width, 40), bg);
        title.SetImageColor(Color.cyan);
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), title.GetParentTransform(), "Feedback");

        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, bg);

        LUI_Core.AddText(TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(10, -50), new Vector2(width - 20, 50), bg, "Thanks for playing! If you feel like doing so, you can give us an anonymous opinion here on how you feel about the game so far.");
        inputField_feedback = LUI_Core.instance.AddInputField(Position.topLeft, Position.topLeft, new Vector2(10, -150), new Vector2(width - 20, 170), bg, TextAnchor.UpperLeft);
        // This is real field text rather than a placeholder, so it stays in the box until the user
        // replaces it.
        inputField_feedback.SetText("<Write your feedback here.>");
        inputField_feedback.inputField.lineType = UnityEngine.UI.InputField.LineType.MultiLineNewline;
        // The same 600-character limit is applied again in SendFeedback.
        inputField_feedback.inputField.characterLimit = 600;

        LUI_Core.instance.AddButton("Send", Position.topRight, Position.topRight, new Vector2(-10, -330), new Vector2(width - 20, 25), SendFeedback, null, bg);
    }

    /// <summary>
    /// Star indexes are 1-based; for example index 3 dims all buttons to 0.2 alpha and shows
    /// starButtons[2] at full alpha.
    /// </summary>
    void ClickStar(object[] obj)
    {
        int index = (int)obj[0];
        selectedStar = index;
        foreach (LUI_Button b in starButtons)
            b.image.SetImageAlpha(0.2f);
        ((LUI_Button)starButtons[selectedStar - 1]).image.SetImageAlpha(1);
    }

    void SendFeedback(object[] obj)
    {
        string feedback = inputField_feedback.GetText();
        // Trims to at most 600 characters, matching the field's character limit.
        feedback = feedback.Length > 600 ? feedback.Substring(0, 600) : feedback;

        string msg;
        if (GameHandler.instance.playTime >= 3600)
        {
            int hours = (int)(GameHandler.instance.playTime / 3600) + 1;
            msg = hours.ToString() + " hour" + (hours > 1 ? "s" : "");
        }
        else
        {
            int minutes = (int)(GameHandler.instance.playTime / 60) + 1;
            msg = minutes.ToString() + " minute" + (minutes > 1 ? "s" : "");
        }

        // The message sent is this fixed header followed by the typed feedback.
        msg = ":mega: Feedback :exclamation: :exclamation: :exclamation: " + "\nMessage: " + feedback;

        NetworkRequester.instance.SendBugReport(msg, "");
        // The window is hidden right after the send call.
        Deactivate(null);
    }

    void ClickDiscordLink(object[] vars)
    {
        Application.OpenURL("https://discord.gg/EXAMPLE");
    }

    /// <summary>
    /// Declared with params so it can be called with no arguments or used as a button callback; it
    /// requires Activate to have created the container.
    /// </summary>
    public void Deactivate(params object[] vars)
    {
        Debug.Log("deac");
        container.SetActive(false);
        active = false;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// False before the first Activate, because the input field does not exist yet.
    /// </summary>
    public bool InputActive()
    {
        if (inputField_feedback == null)
            return false;

        return inputField_feedback.IsFocused();
    }
}
