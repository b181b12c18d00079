/*
 * Builds and shows an information window on demand through the LUI toolkit, and keeps one static
 * instance for callers. Activate rebuilds the whole window under a fresh container on each call.
 * The close button calls Deactivate, which only hides that container, so the next Activate
 * destroys the old one before building again.
 */
using UnityEngine;
using LUI;

public class UI_DemoInfo : MonoBehaviour
{
    public static UI_DemoInfo instance;
    private LUIRect container;
    public bool active;

    void Awake()
    {
        // Callers reach the window through this static reference, which stays unset until Awake
        // has run.
        instance = this;
    }

    public void Activate()
    {
        LUI_Core.instance.Setup();
        active = true;
        // Removes the window left by an earlier Activate so repeated calls never stack duplicate
        // windows.
        if (container != null)
        {
            container.Destroy();
        }
        container = LUI_Core.instance.AddEmptyContainer("UI/DemoInfo");

        // Shared width for the window, top bar and welcome text; the text is inset 20 on each
        // side, giving 600 - 40 = 560.
        int windowWidth = 600;

        LUI_Image window = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground",
            Position.center, Position.center, Vector2.zero, new Vector2(windowWidth, 460), container.GetParentTransform(), true);
        LUI_Image topBar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(windowWidth, 40), window);
        topBar.SetImageColor(Color.cyan);
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), topBar.GetParentTransform(), "Information");

        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, window);

        LUI_Core.AddText(24, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(20, -65),
            new Vector2(windowWidth - 40, 50), window, "Welcome to the Black Grimoire: Cursebreaker!");


        LUI_ScrollView scrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft,
            new Vector2(20, -140), new Vector2(575, 210), new Vector2(windowWidth - 40, 750), window);
        scrollView.SetContentHeight(0);


        LUI_Core.AddText(TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(0, 0),
            new Vector2(550, 50), scrollView.GetContentTransform(), "This playtest version has been updated with a focus on the story content."
            +" You can report any bugs you encounter from the options menu during gameplay. We’re also open to any other feedback, which is best shared to"
            + " us on our discord channel (link below).\n\nMost importantly we just hope you enjoy your time!");

        LUI_Core.AddText(TextAnchor.UpperLeft, Position.bottomLeft, Position.bottomLeft, new Vector2(21, 25), new Vector2(230, 74), window,
            "Meet us and other players on our Discord server!");

        LUI_Core.instance.AddImage("DemoInfo/Discord", Position.bottomLeft, Position.bottomLeft, new Vector2(253, 10), new Vector2(90, 90), window);

        LUI_Core.instance.AddButton("Join", Position.bottomLeft, Position.bottomLeft, new Vector2(20, 15), new Vector2(230, 25), ClickDiscordLink, null, window);
    }

    /// <summary>
    /// Wired to the join button; ignores its argument array and hands the invite address to
    /// Application.OpenURL.
    /// </summary>
    void ClickDiscordLink(object[] vars)
    {
        Application.OpenURL("https://community.example/invite");
    }

    public void Deactivate(object[] vars)
    {
        // Hides rather than destroys, so the container object survives until the next Activate
        // destroys it.
        container.SetActive(false);
        active = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
