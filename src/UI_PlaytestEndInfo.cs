/*
 * Builds a fixed information window telling the player that story content has ended, with three
 * link buttons and a close button. Activate is public and called from elsewhere. Each call
 * rebuilds the window from scratch, while Deactivate, wired to the close button, only hides it.
 * Each link handler passes one fixed address to Application.OpenURL.
 */
using LUI;
using UnityEngine;

public class UI_PlaytestEndInfo : MonoBehaviour
{
    public static UI_PlaytestEndInfo instance;

    private LUIRect container;
    public bool active;

    private void Awake()
    {
        instance = this;
    }
    public void Activate()
    {
        LUI_Core.instance.Setup();
        active = true;
        // Destroying the previous container first means repeated Activate calls leave only one
        // window.
        if (container != null) container.Destroy();
        container = LUI_Core.instance.AddEmptyContainer("UI/PlaytestEndInfo");
        int width = 600;
        LUI_Image window = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(width, 450), container.GetParentTransform(), true);
        LUI_Image topPanel = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(width, 40), window);
        topPanel.SetImageColor(Color.cyan);
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), topPanel.GetParentTransform(), "Information");
        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, window);
        // Texts are placed by fixed downward offsets from the window's top-left: -65, -160 and
        // -310, all inside its 450-pixel height.
        LUI_Core.AddText(24, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(20, -65), new Vector2(width - 40, 50), window, "You’ve reached the end of story content for the Cursebreaker demo.");
        LUI_Core.AddText(TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(20, -160), new Vector2(550, 50), window, "You can still explore a limited area and can continue where you left off when you purchase the full game. " +
            "Your progress is automatically saved." +
            "\n\nThanks for playing!");
        LUI_Core.AddText(TextAnchor.UpperCenter, Position.topLeft, Position.topLeft, new Vector2(20, -310), new Vector2(550, 50), window, "Links:");

        // The buttons are anchored bottom-middle and stacked upward at offsets 20, 50 and 80. With
        // 25-pixel heights, this leaves a 5-pixel gap between each.
        LUI_Core.instance.AddButton("Steam", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0,20), new Vector2(230, 25), ClickSteamLink, null, window);
        LUI_Core.instance.AddButton("Discord", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 50), new Vector2(230, 25), ClickDiscordLink, null, window);
        LUI_Core.instance.AddButton("Twitter", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 80), new Vector2(230, 25), ClickTwitterLink, null, window);
    }

    /// <summary>
    /// The vars argument only matches the button callback shape and is not read.
    /// </summary>
    private void ClickDiscordLink(object[] vars)
    {
        Application.OpenURL("https://chat.example/invite/studio");
    }
    private void ClickTwitterLink(object[] vars)
    {
        Application.OpenURL("https://social.example/studio");
    }
    private void ClickSteamLink(object[] vars)
    {
        Application.OpenURL("https://store.example/app/studio-game/");
    }
    /// <summary>
    /// Hides the window without destroying it. The next Activate destroys and rebuilds it.
    /// </summary>
    public void Deactivate(object[] vars)
    {
        container.SetActive(false);
        active = false;
    }

}
