/*
 * Builds and tears down the death screen. Activate spawns a high-priority music area at the
 * player's position and lays out a fixed-size window of texts, images and a scroll view through
 * LUI_Core, then fills in the tip line. UpdateTip rereads the tip list and picks a random entry,
 * trying to avoid the one shown last; the refresh button reaches it through the object[] overload.
 * Deactivate hides the window, fades the screen in from black and removes the music area. The
 * static instance is set in Awake, so Activate has to run after that and after Player.instance
 * exists.
 */
using LUI;
using System.Collections.Generic;
using UnityEngine;

public class UI_DeathInfo : MonoBehaviour
{
    public static UI_DeathInfo instance;
    LUIRect container;
    public GameObject musicAreaGO;
    public bool active;
    public List<string> deathTips = new List<string>();
    LUI_Text text_tip;
    public LUI_Image image_tipBlackBg;
    public string oldTip;
    private void Awake()
    {
        instance = this;
    }

    public void Activate()
    {

        LUI_Core.instance.Setup();
        active = true;


        // Deactivate only hides the container, so the window from an earlier death still exists
        // here and is destroyed so that repeated activations do not stack windows.
        if (container != null)
        {
            container.Destroy();
        }

        // A new music object is placed on the player for each activation; it is kept in
        // musicAreaGO so that Deactivate can find and destroy it.
        musicAreaGO = new GameObject("Death Music");
        musicAreaGO.transform.position = Player.instance.transform.position;
        musicAreaGO.transform.localScale = new Vector3(20, 20, 20);
        MusicArea e = musicAreaGO.AddComponent<MusicArea>();
        e.musicId = 54;
        e.ambienceId = 14;
        e.priority = 999;
        e.speedUpTransition = true;



        container = LUI_Core.instance.AddEmptyContainer("UI/DeathInfo");
        // size sets the outer window width to 600. The inner background is size - 8 = 592 wide and
        // offset 4 px so it sits inside the frame, and size - 40 = 560 is passed to the scroll
        // view.
        int size = 600;
        LUI_Image imageBackground = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(size, 650), container.GetParentTransform(), true);
        LUI_Core.instance.AddImage("DeathInfo/Bg", Position.topLeft, Position.topLeft, new Vector2(4, -3), new Vector2(size - 8, size), imageBackground);

        // The close button calls Deactivate directly, which its params object[] signature allows.
        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, imageBackground);


        LUI_Core.AddText(28, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -60), new Vector2(size, 50), imageBackground, "YOU ARE DEAD").SetTextColor(Utils.Color255(152, 43, 43));
        LUI_ScrollView scrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(20, -125), new Vector2(575, 510), new Vector2(size - 40, 450), imageBackground);


        LUI_Core.AddText(22, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, 0), new Vector2(310, 50), scrollView.GetContentTransform(), "Don’t worry though, you’re immortal, remember?");
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -108), new Vector2(525, 50), scrollView.GetContentTransform(), "You’ve risen again at the nearest cemetery, having potentially left behind some of your valuables. For 60 minutes they can still be recovered where you met your demise, marked by a skull icon.").SetTextColor(Utils.Color255(160, 160, 160));


        LUI_Core.instance.AddImage("DeathLocation", Position.topMiddle, Position.topMiddle, new Vector2(0, -190), new Vector2(50, 50), scrollView.GetContentTransform());
        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -270), new Vector2(525, 50), scrollView.GetContentTransform(), "It may also be possible to find your lost items being sold by scavengers. Scavenger camps can be found near cemeteries.").SetTextColor(Utils.Color255(160, 160, 160));


        LUI_Core.instance.AddImage("DeathInfo/Scavenger", Position.topMiddle, Position.topMiddle, new Vector2(0, -320), new Vector2(100, 100), scrollView.GetContentTransform());

        // The tip background and the tip text share anchor, offset and size, so the text sits
        // exactly on the dark box. text_tip is kept in a field because UpdateTip rewrites it
        // later.
        image_tipBlackBg = LUI_Core.instance.AddImage("BlackBg", Position.center, Position.bottomMiddle, new Vector2(-15, -13), new Vector2(525, 70), scrollView.GetContentTransform());
        text_tip = LUI_Core.AddText(18, TextAnchor.MiddleCenter, Position.center, Position.bottomMiddle, new Vector2(-15, -13), new Vector2(525, 70), scrollView.GetContentTransform(), "");
        text_tip.SetTextColor(Utils.Color255(160, 160, 160));

        // Refresh uses the object[] overload of UpdateTip as its callback. The direct call that
        // follows fills the still-empty tip text once, at build time.
        LUI_Core.instance.AddButton("Refresh", "", Position.topLeft, Position.topLeft, new Vector2(530, -445), new Vector2(40, 40), UpdateTip, null, scrollView.GetContentTransform()).AddMouseHoverText("Update tip");
        UpdateTip();
    }

    public void UpdateTip(object[] vars)
    {
        UpdateTip();
    }

    public void UpdateTip()
    {

        // The tip list is reread from FileReader on every refresh instead of being cached.
        deathTips = FileReader.instance.ReadDeathTips();
        string tip = Utils.PickRandomStringFromList(deathTips);
        // Up to 10 draws are made to avoid repeating the previous tip. For example, with oldTip
        // "A" and the list {A, B}, drawing continues until B comes up or the count reaches 10.
        // With a one-tip list the loop gives up after 10 tries and shows the same tip.
        int tryAgainCount = 0;
        do
        {
            tip = Utils.PickRandomStringFromList(deathTips);
            tryAgainCount += 1;
        }
        while ((oldTip == tip && tryAgainCount < 10));
        oldTip = tip;
        text_tip.SetText("Tip: " + tip);
    }

    public void Deactivate(params object[] vars)
    {
        // The window is only hidden here; the next Activate destroys and rebuilds it.
        container.SetActive(false);
        UI_FadeToBlack.instance.FadeOutOfBlack();
        active = false;
        // Destroying the music object removes the death music area placed at the player's
        // position.
        if (musicAreaGO != null)
        {
            Destroy(musicAreaGO);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
