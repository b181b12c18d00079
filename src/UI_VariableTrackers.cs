/*
 * Shows progress panels for counters stored in Variables; each panel is visible only while its
 * tracker's checks pass. Start defines the trackers: a heading, a check string, the variable to
 * read and a target value. It compiles each check string once through CBActions, then schedules
 * Tick1000 every second. Tick1000 creates a panel for each tracker whose checks pass and that has
 * none yet, and destroys the panel of each tracker whose checks fail. UpdateVariable redraws
 * matching panels, flashing them and adding a drop label. Update animates the flashes and drops
 * and stacks the panels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_VariableTrackers : MonoBehaviour
{
    public class Tracker
    {
        /// <summary>
        /// Check string in CBActions' format. Start compiles it into generatedChecks, and only the
        /// compiled list is evaluated afterwards.
        /// </summary>
        public string checks;
        /// <summary>
        /// Name of the Variables entry shown. It is also the key that links a Tracker to at most
        /// one ActiveTracker.
        /// </summary>
        public string variableName;
        /// <summary>
        /// Target the counter is measured against. The panel shows it as the right-hand number and
        /// divides by it for the bar.
        /// </summary>
        public int value;
        internal string trackerName;
        public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
    }

    public LUI.LUIRect container;
    public static UI_VariableTrackers instance;
    public List<Tracker> trackers = new List<Tracker>();
    
    /// <summary>
    /// Panels currently shown. A panel's index i decides the slot Update moves it to.
    /// </summary>
    List<ActiveTracker> activeTrackers = new List<ActiveTracker>();

    class ActiveTracker
    {
        public float deathTimer;
        public float flashTimer;


        public LUI.LUI_Image image_background;
        public LUI.LUI_Image image_xpBar;
        public LUI.LUI_Image image_flash;
        public LUI.LUI_Image image_maxed;
        public LUI.LUI_Text text_skillName;
        public LUI.LUI_Text text_percentage;
        public LUI.LUI_Text text_levelMin;
        public LUI.LUI_Text text_levelMax;
        public List<LUI.LUI_Text> xpDrops = new List<LUI.LUI_Text>();
        public string varName = "";
        public int targetValue;

        /// <summary>
        /// Builds the panel under UI_XPTrackers' container, so UI_XPTrackers.instance and its
        /// container must already exist. The panel starts at x -200 and slides into place through
        /// Update's LerpPosition.
        /// </summary>
        public ActiveTracker(Tracker t)
        {
            varName = t.variableName;
            targetValue = t.value;
            image_background = LUI.LUI_Core.instance.AddImage("VariableTrackers/Bg", LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(-200f, 0), new Vector2(200, 40), UI_XPTrackers.instance.container.GetParentTransform());
            image_flash = LUI.LUI_Core.instance.AddImage("White", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(3, -3), new Vector2(194, 34), image_background.GetParentTransform());
            image_flash.SetImageAlpha(0);
            image_xpBar = LUI.LUI_Core.instance.AddImage("Common/xpbar", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(25, -30), new Vector2(150, 3), image_background.GetParentTransform());
            text_skillName = LUI.LUI_Core.AddText(16, TextAnchor.UpperCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(200, 40), image_background.GetParentTransform(), t.trackerName);
            text_percentage = LUI.LUI_Core.AddText(16, TextAnchor.UpperCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, -20), new Vector2(200, 40), image_background.GetParentTransform(), "");
            text_levelMin = LUI.LUI_Core.AddText(14, TextAnchor.LowerCenter, LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(0, 0), new Vector2(25, 25), image_background.GetParentTransform(), "");
            text_levelMax = LUI.LUI_Core.AddText(14, TextAnchor.LowerCenter, LUI.Position.bottomRight, LUI.Position.bottomRight, new Vector2(0, 0), new Vector2(25, 25), image_background.GetParentTransform(), "");

            // Calling Update here fills in the numbers and starts a flash, so a new panel appears
            // with one flash and one empty drop label.
            Update();
        }

        public void Update()
        {
            flashTimer = 0.5f;
            deathTimer = 60;
            image_flash.SetImageColor(Color.cyan);
            image_flash.SetImageAlpha(flashTimer);

            // Reads the live value on each call. The panel is not redrawn between calls, so its
            // numbers change only on creation or through UpdateVariable.
            int currentValue = Variables.instance.GetVarIntValue(varName);
            // Example: value 3 with target 10 gives 0.3, a 45-unit bar, 30%, and the numbers 3 and
            // 10. Only the percent text is clamped to 0..100.
            float percentage = (float)currentValue / (float)targetValue;

            text_levelMin.SetText(currentValue.ToString() + "");
            image_xpBar.SetSize(new Vector2(150 * percentage, image_xpBar.GetSize().y));
            text_percentage.SetText(((int)Mathf.Clamp(percentage * 100, 0, 100)).ToString() + "%");
            text_levelMax.SetText(targetValue.ToString() + "");

            // A drop label with empty text is added on every refresh. It is inserted at the front,
            // so it takes the first slot.
            LUI.LUI_Text xpDrop = LUI.LUI_Core.AddText(16, TextAnchor.MiddleCenter, LUI.Position.middleRight, LUI.Position.middleRight, new Vector2(40, 0), new Vector2(40, 40), image_background.GetParentTransform(), "");
            xpDrop.SetTextAlpha(15f);
            xpDrop.text.resizeTextForBestFit = true;
            xpDrop.text.resizeTextMaxSize = 18;
            xpDrops.Insert(0, xpDrop);
        }

        /// <summary>
        /// The newest drop, at index 0, heads for x 40, the next for 80, and so on. A drop is
        /// destroyed once its alpha falls below 0, which the -0.2 lerp target allows.
        /// </summary>
        public void UpdateXPDrops()
        {
            for (int i = 0; i < xpDrops.Count; i++)
            {
                LUI.LUI_Text xpDrop = xpDrops[i];
                xpDrop.LerpTextAlpha(-0.2f, 1f);
                xpDrop.LerpPosition(new Vector2(40 * (i + 1), 0), 5f);

                if (xpDrop.GetTextAlpha() < 0)
                {
                    xpDrops.Remove(xpDrop);
                    xpDrop.Destroy();
                }
            }
        }
        /// <summary>
        /// flashTimer doubles as the flash alpha. It starts at 0.5 and drops by one per second, so
        /// a flash fades in about half a second.
        /// </summary>
        public void UpdateFlash()
        {
            if (flashTimer > 0)
            {
                flashTimer = flashTimer - (1f * Time.deltaTime);
                image_flash.SetImageAlpha(flashTimer);
            }
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        LUI.LUI_Core.instance.Setup();
        container = LUI.LUI_Core.instance.AddEmptyContainer("VariableTrackers");

        trackers.Add(new Tracker { trackerName = "Ogres Slain", checks = "Quest=112-7-7,PlayerMapPosition=21-6-23-7", variableName = "Q112KC", value = 10 });
        trackers.Add(new Tracker { trackerName = "Goblin Raiders Slain", checks = "Quest=119-1-1,!Var=Q119GoblinRaidersExterminated-1-1,PlayerDistanceToNpcSpawner=9103-<20", variableName = "Q119GoblinRaidersKC", value = 6 });
        trackers.Add(new Tracker { trackerName = "Goblin Tricksters Slain", checks = "Quest=119-1-1,!Var=Q119GoblinTrickstersExterminated-1-1,PlayerDistanceToNpcSpawner=9104-<20", variableName = "Q119GoblinTrickstersKC", value = 6 });
        trackers.Add(new Tracker { trackerName = "Goblin Mystics Slain", checks = "Quest=119-1-1,!Var=Q119GoblinMysticsExterminated-1-1,PlayerDistanceToNpcSpawner=9105-<20", variableName = "Q119GoblinMysticsKC", value = 6 });
        
        trackers.Add(new Tracker { trackerName = "Goblin Camps Cleared", checks = "Quest=119-1-1,Var=Q119GoblinCampsCleared-0-2,PlayerMapPosition=21-14-24-16", variableName = "Q119GoblinCampsCleared", value = 3 });
        trackers.Add(new Tracker { trackerName = "Air Elementals Slain", checks = "Quest=119-3-3,PlayerMapPosition=21-14-22-15", variableName = "Q119LesserElementalKC", value = 8 });

        trackers.Add(new Tracker { trackerName = "Witch Clones Slain", checks = "Quest=119-7-7,PlayerMapPosition=21-14-24-16", variableName = "Q119GoblinWitchesKCTracker", value = 5 });
        trackers.Add(new Tracker { trackerName = "Firewood burning", checks = "PlayerDistanceToNpc=9083-<7", variableName = "WinterVillageFirewood", value = 5 });

        foreach (Tracker tracker in trackers)
        {
            // Compiling once here means Tick1000 only evaluates prepared checks.
            tracker.generatedChecks = CBActions.instance.CreateCBChecks(tracker.checks);
        }

        // Tick1000 runs immediately and then once per second, so panels appear or vanish up to a
        // second after their conditions change.
        InvokeRepeating("Tick1000", 0, 1f);
    }

    void Tick1000()
    {
        foreach (Tracker tracker in trackers)
        {
            if (CBActions.instance.CheckCBChecks(tracker.generatedChecks, this))
            {
                // The varName scan keeps a single panel per variable while the checks keep passing
                // on later ticks.
                bool alreadyExists = false;

                foreach (ActiveTracker t in activeTrackers)
                {
                    if (t.varName == tracker.variableName)
                    {
                        alreadyExists = true;
                    }
                }

                if(alreadyExists == false)
                {
                    activeTrackers.Add(new ActiveTracker(tracker));
                }
            }
            else
            {
                // A failing check removes the matching panel on that same tick; with no panel,
                // nothing happens.
                var activeTracker = activeTrackers.FirstOrDefault(a => a.varName == tracker.variableName);

                if (activeTracker != null)
                {
                    activeTracker.image_background.Destroy();
                    activeTrackers.Remove(activeTracker);
                }
            }
        }
    }
    /// <summary>
    /// Redraws every active panel whose varName equals id; ids with no shown panel are ignored. The
    /// new value is read inside ActiveTracker.Update.
    /// </summary>
    internal void UpdateVariable(string id)
    {
        foreach(ActiveTracker tracker in activeTrackers)
        {
            if(tracker.varName == id)
            {
                tracker.Update();
            }
        }
    }

    public void RemoveAll()
    {
        for (int i = 0; i < activeTrackers.Count; i++)
        {
            ActiveTracker tracker = activeTrackers[i];

            if (tracker != null)
            {
                tracker.deathTimer = 0.1f;
            }
        }
    }

    void Update()
    {

        for (int i = 0; i < activeTrackers.Count; i++)
        {
            ActiveTracker tracker = activeTrackers[i];

            if (tracker != null)
            {
                tracker.UpdateFlash();
                tracker.UpdateXPDrops();

                // Slot i targets y = -40 - i*42. For example, the third panel (i = 2) heads for y
                // -124. Panels move up when an earlier one is removed.
                tracker.image_background.LerpPosition(new Vector2(0f, -40f - (i * 42)), 10f);
            }
        }
    }
}
