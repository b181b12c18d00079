using System;
using UnityEngine;

/// <summary>
/// Shows the developer's response to a bug report as a popup window.
/// </summary>
public static class UI_BugReportResponsePopup
{
    private static LUI.LUIRect container;

    /// <summary>
    /// Shows the developer response popup with the given response text.
    /// </summary>
    /// <param name="responseText">The developer's response text</param>
    public static void Show(string responseText)
    {
        // Null or empty responses show nothing and add nothing to chat.
        if (string.IsNullOrEmpty(responseText))
        {
            return;
        }

        // Also add to chat log
        if (UI_Chatbox.instance != null)
        {
            UI_Chatbox.instance.AddChatMessage("<color=cyan>The developers responded to one of your bug reports: " + responseText + "</color>", UI_Chatbox.MessageType.forceShow);
        }

        // The UI core is set up before building, and any earlier popup is destroyed so only one
        // exists.
        LUI.LUI_Core.instance.Setup();
        if (container != null)
        {
            container.Destroy();
        }

        container = LUI.LUI_Core.instance.AddEmptyContainer("UI/BugReportResponsePopup");

        // Window dimensions
        int windowWidth = 520;
        int windowHeight = 315;

        // Main background
        LUI.LUI_Image background = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(windowWidth, windowHeight), container.GetParentTransform(), true);

        // Title bar
        LUI.LUI_Image titleBar = LUI.LUI_Core.instance.AddImage(111, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(windowWidth, 40), background);
        titleBar.SetImageColor(Color.cyan);

        // Title text
        LUI.LUI_Core.AddText(20, TextAnchor.MiddleCenter, LUI.Position.topMiddle, LUI.Position.topMiddle, Vector2.zero, new Vector2(300, 45), titleBar.GetParentTransform(), "Developer Response");

        // Close button
        LUI.LUI_Core.instance.AddButton("Common/button_close", "", LUI.Position.topRight, LUI.Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Hide, null, background);

        // Response text
        LUI.LUI_Text responseLabel = LUI.LUI_Core.AddText(16, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(20, -55), new Vector2(windowWidth - 40, 30), background, "The developers responded to one of your bug reports:");

        // Calculate content height for the response text scroll view
        int lineCount = responseText.Split('\n').Length + (responseText.Length / 58); // Rough estimate for wrapped lines
        // Height is at least the 155-unit viewport; 4 lines give 25 + 96 = 121, so 155 is used.
        int contentHeight = Mathf.Max(155, 25 + lineCount * 24);

        // Scroll view for response text
        LUI.LUI_ScrollView scrollView = LUI.LUI_Core.instance.AddScrollView(null, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(20, -90), new Vector2(windowWidth - 40, 155), new Vector2(windowWidth - 60, contentHeight), background);
        scrollView.SetContentHeight(contentHeight);

        // Response text inside scroll view
        LUI.LUI_Text responseLabel2 = LUI.LUI_Core.AddText(16, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(5, 0), new Vector2(windowWidth - 65, contentHeight), scrollView.GetContentTransform(), responseText);
        responseLabel2.SetHorizontalOverflow(HorizontalWrapMode.Wrap);
        responseLabel2.SetVerticalOverflow(VerticalWrapMode.Overflow);

        // OK button
        LUI.LUI_Core.instance.AddButton("OK", LUI.Position.bottomMiddle, LUI.Position.bottomMiddle, new Vector2(0, 15), new Vector2(160, 30), Hide, null, background);

        // Brought to front last so the popup covers other windows.
        container.BringToFront();
    }

    /// <summary>
    /// Safe to call repeatedly; clearing the field lets Show build a fresh popup next time.
    /// </summary>
    public static void Hide(object[] vars)
    {
        if (container != null)
        {
            container.Destroy();
            container = null;
        }
    }
}
