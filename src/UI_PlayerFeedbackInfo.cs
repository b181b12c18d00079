/*
 * Shows a one-time request for player feedback once a loaded save's play time passes a threshold.
 * Awake subscribes to the save-loaded event and OnDestroy unsubscribes. On each load, the handler
 * stops if a PlayerPrefs flag says the window was already shown; otherwise DoWeWannaShowIt checks
 * the current save's play time. Only when that check passes is the flag stored and Activate called
 * to build the window. The window's buttons either open the external form or call Deactivate,
 * which hides the window and posts a chat line pointing to Options.
 */
using LUI;
using UnityEngine;

public class UI_PlayerFeedbackInfo : MonoBehaviour
{
    public static UI_PlayerFeedbackInfo instance;
    
    // How many seconds we require someone to have played for, before we show this item 
    const int MinimumPlayTimeSeconds = 5 * 60 * 60;
    /// <summary>
    /// A stored value of 1 means the load handler has already shown the window. The default 0 means
    /// it has not, so the load handler shows it at most once while the preference persists.
    /// </summary>
    const string PlayerPrefsKey = "PlayerFeedbackInfoShown";
    const string FeedbackFormUrl = "https://forms.example/feedback";

    private LUIRect container;
    public bool active;

    private void Awake()
    {
        instance = this;

        // Subscribing in Awake and unsubscribing in OnDestroy keeps the static event from calling
        // into a destroyed component.
        SaveHandler.onSaveLoaded += SaveHandler_onSaveLoaded;
    }

    private void OnDestroy()
    {
        SaveHandler.onSaveLoaded -= SaveHandler_onSaveLoaded;
    }

    private void SaveHandler_onSaveLoaded(SaveHandler.Save save)
    {
        if (PlayerPrefs.GetInt(PlayerPrefsKey, 0) == 1)
        {
            // Already shown, don't check
            return;
        }

        if (DoWeWannaShowIt())
        {
            // The flag is stored and saved before the window is built, so it counts as shown even
            // if the player closes it at once or quits.
            PlayerPrefs.SetInt(PlayerPrefsKey, 1);
            PlayerPrefs.Save();

            Activate();
        }
    }

    /// <summary>
    /// Play time must be strictly greater than the threshold. With 5 * 60 * 60 = 18000 seconds, a
    /// save at exactly 18000 returns false and one at 18001 returns true. If there is no current
    /// save, the method returns false.
    /// </summary>
    public bool DoWeWannaShowIt()
    {
        SaveHandler.Save save = SaveHandler.instance.GetCurrentSave();

        if (save == null || save.playTime <= MinimumPlayTimeSeconds)
        {
            return false;
        }

        return true;
    }

    public void Activate()
    {
        LUI_Core.instance.Setup();
        active = true;
        // Each Activate destroys any earlier window and builds a fresh one, so repeated calls do
        // not stack windows.
        if (container != null) container.Destroy();
        container = LUI_Core.instance.AddEmptyContainer("UI/PlayerFeedbackInfo");
        int width = 600;
        int height = 560;
        LUI_Image window = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(width, height), container.GetParentTransform(), true);
        LUI_Image topPanel = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(width, 40), window);
        topPanel.SetImageColor(Color.cyan);
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), topPanel.GetParentTransform(), "Feedback");
        // The close button and "Maybe later..." both route to Deactivate.
        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, window);
        LUI_Core.AddText(24, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(20, -65), new Vector2(width - 40, 50), window, "Greetings from the devs, adventurer!");

        // The scroll view holds the long explanation text inside a 350-pixel-high area of the
        // 560-pixel window.
        LUI_ScrollView scrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(20, -130), new Vector2(width - 25, 350), new Vector2(width - 40, 760), window);
        scrollView.SetContentHeight(0);

        LUI_Core.AddText(TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(550, 50), scrollView.GetContentTransform(), "Thanks for spending time with the game. We’re looking to collect free-form feedback from players who’ve had a chance to play the game for a while.\n\n" +
            "Specifically, we’re interested in hearing what you may find most frustrating with the skill progression, overall balance or quality of life.\n" +
            "\nAre there skills that are too easy to level, and which feel the worst to progress? Have you discovered exploits that honestly feel like cheating?" +
            "\n\nIf you have thoughts you'd like to share and wouldn't mind spending a few minutes doing so, the button below will open a Google form."
           );

        LUI_Core.instance.AddButton("Open feedback form.", Position.bottomMiddle, Position.bottomMiddle,
            new Vector2(0, 50), new Vector2(260, 25), ClickFeedbackFormLink, null, window);
        LUI_Core.instance.AddButton("Maybe later...", Position.bottomMiddle, Position.bottomMiddle, 
            new Vector2(0, 20), new Vector2(260, 25), Deactivate, null, window);
    }

    /// <summary>
    /// Passes the fixed form address to Application.OpenURL, which opens it outside the game.
    /// </summary>
    private void ClickFeedbackFormLink(object[] vars)
    {
        Application.OpenURL(FeedbackFormUrl);
    }

    /// <summary>
    /// The parameter exists so this method can be a button callback; it is not read.
    /// </summary>
    public void Deactivate(object[] vars)
    {
        // Hides the container instead of destroying it. A later Activate destroys the hidden one
        // before building again.
        container.SetActive(false);
        active = false;

        // Every close, through either button, posts this reminder to the chat box as a system
        // message.
        UI_Chatbox.instance.AddChatMessage($"<color=cyan>You can find the link to the feedback survey in Options if you feel like sharing your thoughts later!</color>", UI_Chatbox.MessageType.system);
    }

}
