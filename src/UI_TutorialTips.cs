/*
 * Shows one-time tutorial tips as boxes, queueing any that arrive while another is already on
 * screen. Start registers the tip texts and their placement. ShowTip filters out ids already
 * shown, then either creates the tip at once or appends it to tipsQueue, and marks it shown either
 * way. Closing a tip, directly or through Learn more, destroys it and opens the oldest queued tip,
 * so tips appear one at a time in request order. A repeating timer also raises the low-mana tip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LUI;

public class UI_TutorialTips : MonoBehaviour
{
    public static UI_TutorialTips instance;
    /// <summary>
    /// Ids already displayed or queued; ShowTip adds the id on every accepted call, so each tip is
    /// offered only once unless forced.
    /// </summary>
    public List<int> shownTips = new List<int>();
    [System.Serializable]
    public class Tip
    {
        public int id;
        public string text;
        /// <summary>
        /// Tips with showCircle darken the screen except for a circular hole at circlePos.
        /// </summary>
        public bool showCircle = false;
        /// <summary>
        /// boxPos and circlePos are fractions of the canvas size, measured from its top left.
        /// </summary>
        public Vector2 boxPos;
        public Vector2 circlePos;
        /// <summary>
        /// A nonzero value adds a Learn more button that opens this book.
        /// </summary>
        public int learnMoreBookId;
    }
    public List<Tip> tips = new List<Tip>();
    [System.Serializable]
    public class CreatedTip
    {
        public LUIRect container_box;
        public LUIRect container;
        public bool active;
    }
    public bool showingTip = false;
    public List<CreatedTip> createdTips = new List<CreatedTip>();
    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Called by InvokeRepeating. When mana is below 10 out of combat it requests tip 17, which the
    /// shown-list filter limits to the first time.
    /// </summary>
    void Tick5000()
    {
        if (Player.instance.currentMana < 10 && !Player.instance.IsInCombat())
        {
            instance.ShowTip(17);
        }
    }
    void Start()
    {
        // Tick5000 first runs after 10 seconds and then every 5 seconds.
        InvokeRepeating("Tick5000", 10, 5);
        tips.Add(new Tip { id = 1, text = "Dungeons can be long and dangerous! Bringing supplies such as food and potions is a good idea.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f), circlePos = new Vector2(0.95f, 0.95f) });
        tips.Add(new Tip { id = 2, text = "Some weapons have a special attack, which can be activated by clicking the yellow orb by the skill bar (visible only if the equipped weapon has a special attack). Special attacks consume energy, which may need to recover.", showCircle = true, boxPos = new Vector2(0.5f, 0.65f), circlePos = new Vector2(0.6f, 0.88f) });
        tips.Add(new Tip { id = 3, text = "This is a list of your skills and levels. Click on an icon to view milestones and crafting recipes.", showCircle = false, boxPos = new Vector2(0.7f, 0.7f) });
        tips.Add(new Tip { id = 4, text = "Hold mouse wheel or arrow keys to rotate the camera.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });
        tips.Add(new Tip { id = 5, text = "This is a list of all active quests. Click on a quest to view journal entries.", showCircle = false, boxPos = new Vector2(0.7f, 0.6f) });
        tips.Add(new Tip { id = 6, text = "Hold Left Alt to highlight nearby interactable objects.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });
        tips.Add(new Tip { id = 7, text = "You have died and resurrected at the nearest resurrection point. Some of your items may have dropped and can be recovered for 60 minutes. It may also be possible to find them being sold by scavengers.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });
        tips.Add(new Tip { id = 8, text = "Click a spell to activate it, then click an enemy target to cast it.", showCircle = true, boxPos = new Vector2(0.75f, 0.65f), circlePos = new Vector2(0.95f, 0.7f) });
        tips.Add(new Tip { id = 9, text = "Some spells require ingredients to cast, which are shown in the ingredients list when hovering over the spell. Spells that don't require a target can be cast at any time.", showCircle = false, boxPos = new Vector2(0.75f, 0.65f), circlePos = new Vector2(0.95f, 0.7f) });
        tips.Add(new Tip { id = 10, text = "Beware that while heavy armor is effective against physical attacks, it makes you more vulnerable against magic.", showCircle = false, boxPos = new Vector2(0.5f, 0.75f) });
        tips.Add(new Tip { id = 11, text = "You can hold Left Ctrl for Attack command (target nearest enemy).", showCircle = false, boxPos = new Vector2(0.5f, 0.75f) });
        tips.Add(new Tip { id = 12, text = "Sometimes items in your inventory can be used to interact with objects in the environment.", showCircle = false, boxPos = new Vector2(0.5f, 0.75f) });
        tips.Add(new Tip { id = 13, text = "You've run out of inventory space! You can store items for later use at a bank or storage chest in your house.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });
        tips.Add(new Tip { id = 14, text = "You've maximized one of your skills for now, but a skill trainer could help you progress further. Look for a college at Haywind market square.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });
        tips.Add(new Tip { id = 15, text = "You can quickly drop items from your inventory by clicking an item while holding Left Shift.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });
        tips.Add(new Tip { id = 16, text = "You can use the Homecoming ability to fast travel to your house or other nearby locations.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });
        tips.Add(new Tip { id = 17, text = "You are running low on mana! You can recover lost health and mana by using the Rest ability.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });
        tips.Add(new Tip { id = 18, text = "This chest opens your personal storage, which can also be accessed in banks at major cities and villages. It's also possible to acquire more storage chests for your houses.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });
        tips.Add(new Tip { id = 19, text = "Salvaging workbenches enable the dismantling of items into scrap, which can then be exchanged for crafting materials at junkyards.", showCircle = false, boxPos = new Vector2(0.5f, 0.5f) });

    }
    /// <summary>
    /// Linear search by id; returns null for an unknown id, which CreateTip handles.
    /// </summary>
    Tip GetTip(int i)
    {
        foreach(Tip t in tips)
        {
            if(t.id == i)
            {
                return t;
            }
        }
        return null;
    }
    public void ShowTip(int i)
    {
        ShowTip(i, false);
    }
    /// <summary>
    /// forceShow bypasses only the already-shown check; the tip still waits in the queue if another
    /// tip is showing.
    /// </summary>
    public void ShowTip(int i, bool forceShow)
    {
        if (shownTips.Contains(i) && !forceShow)
        {
            return;
        }
        if (!showingTip)
        {
            CreateTip(i);
        }
        else
        {
            tipsQueue.Add(i);
        }
        shownTips.Add(i);
    }
    public List<int> tipsQueue = new List<int>();
    /// <summary>
    /// Builds the on-screen tip and sets showingTip, so later ShowTip calls queue until Close.
    /// </summary>
    void CreateTip(int i)
    {
        AudioHandler.instance.Play2DSound(498);
        Tip t = GetTip(i);
        // An unknown id returns before showingTip is set, although the sound above has already
        // played.
        if (t == null)
        {
            Debug.Log("null");
            return;
        }
        CreatedTip tip = new CreatedTip();

        showingTip = true;        
        tip.container = LUI_Core.instance.AddEmptyContainer("Tip " + 1);
        if (t.showCircle)
        {
            // A full-canvas invisible image is stretched over the container, with the circle mask
            // above it and a 10000 px black cutout parented to the circle, so everything outside
            // the circle is covered.
            LUI_Image bg = LUI_Core.instance.AddImage("Common/invisible", Position.center, Position.topLeft, Vector2.zero, Vector2.zero, tip.container, true);
            bg.SetHorizontalStretch(0, 1);
            bg.SetVerticalStretch(0, 1);

            // Position is the canvas size times the fraction, with y negated because it is
            // measured downward from the top-left anchor; e.g. circlePos (0.6, 0.88) on a
            // 1920×1080 canvas gives (1152, -950.4).
            LUI_Image circle = LUI_Core.instance.AddImage("Common/TutorialTipCircleMask", Position.center, Position.topLeft, new Vector2(CBUI.instance.GetCanvasSize().x * t.circlePos.x, CBUI.instance.GetCanvasSize().y * -t.circlePos.y), new Vector2(450, 450), tip.container, true);
            circle.AddMask();
            circle.RaycastImage(true);
            LUI_Image bg2 = LUI_Core.instance.AddCutoutMask("Common/TutorialTipBlack", Position.center, Position.center, Vector2.zero, new Vector2(10000,10000),circle);
            bg2.RaycastImage(true); 
        }
        // The box is centered at boxPos; (0.5, 0.5) on the same canvas gives (960, -540), the
        // middle of the screen.
        tip.container_box = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.topLeft, new Vector2(CBUI.instance.GetCanvasSize().x * t.boxPos.x, CBUI.instance.GetCanvasSize().y * -t.boxPos.y), new Vector2(300, 155), tip.container, true);
        LUI_Core.instance.AddImage("Common/TutorialTip", Position.middleLeft, Position.middleLeft, Vector2.zero, new Vector2(100, 100), tip.container_box).SetImageAlpha(0.5f);
        LUI_Text text = LUI_Core.AddText(18, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, 0), new Vector2(280, 120), tip.container_box, t.text);
        if (t.learnMoreBookId != 0)
        {
            // Both buttons carry the CreatedTip, so the handler destroys the right container.
            LUI_Core.instance.AddButton("Common/Button", "Learn more", 12, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 35), new Vector2(75, 25), LearnMore, new object[] { tip, t.learnMoreBookId }, tip.container_box);
        }
        LUI_Core.instance.AddButton("Common/Button", "Ok", 12, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 10), new Vector2(75, 25), Close, new object[] { tip }, tip.container_box);
        // Brought to the front so the tip sits above the other UI.
        tip.container.BringToFront();
    }
    void LearnMore(object[] vars)
    {
        CreatedTip ct = (CreatedTip)vars[0];
        int bookId = (int)vars[1];

        // Opens the book and then closes the tip exactly as the Ok button would, which also
        // advances the queue.
        UI_Book.instance.OpenBook(bookId);

        Close(vars);
    }
    void Close(object[] vars)
    {
        CreatedTip tip = ((CreatedTip)vars[0]);

        tip.container.Destroy();
        showingTip = false;

        // Opens the oldest queued id first and then removes it from the queue. CreateTip sets
        // showingTip again, so further requests keep queueing.
        if(tipsQueue.Count > 0)
        {
            CreateTip(tipsQueue[0]);
            tipsQueue.RemoveAt(0);
        }
    }
    void Update()
    {

    }
}
