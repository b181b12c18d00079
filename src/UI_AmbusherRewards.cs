/*
 * Builds and runs the barbarian raids window: a fixed reward catalogue filled in Awake, a status
 * line with Begin and End controls, and a scrolling list of rewards. A reward can be claimed once
 * the kill tally stored in Variables reaches its cost. Activate tears down and rebuilds the whole
 * window from the rewards and unlockedRewards lists, and UpdateUI then refreshes only the status
 * text and which of the two buttons shows. Claiming goes through UnlockReward, which records the
 * id, rebuilds the window at the saved scroll position and grants the reward's items, recipes,
 * abilities or houses. Starting and ending the raids writes the shared raid variables, each after
 * a confirmation dialog.
 */
using System  ;
using System.Collections.Generic;
using Assets.Scripts.Handlers;
using LUI     ;
using UnityEngine  ;
using UnityEngine.UI  ;

public class UI_AmbusherRewards : MonoBehaviour
{
    /// <summary>
    /// Root of the window. It is null until the first Activate, and each later Activate destroys
    /// and replaces it.
    /// </summary>
    LUIRect container;
    public static UI_AmbusherRewards instance;
    LUI_Image bg;
    LUI_ScrollView scrollview;
    LUI_Text text_banditsKc;
    LUI_Text text_currentlyHunting;
    LUI_Button button_start;
    LUI_Button button_stop;
    /// <summary>
    /// Set by Activate and cleared by Deactivate; Tick returns early while it is false.
    /// </summary>
    public bool active;
    /// <summary>
    /// Scroll offset carried across a rebuild, so claiming a reward keeps the list at the same
    /// place instead of jumping back to the top.
    /// </summary>
    Vector2 scrollPos;

    private void Awake()
    {
        instance = this;

        // Rows are shown in list order, which runs by ascending cost, not by id. The id is what
        // unlockedRewards stores, what the icon path is built from and what UnlockReward switches
        // on, so it must stay unique and match a case there.
        rewards.Add(new Reward { id = 1, name = "Runes of Displacement", cost = 3, desc = "Mountain sages share with you their wisdom: gain mystical runes and an altar of displacement furniture, also craftable at mystic's workbenches. Use a rune to mark a location anywhere in the world, and the altar at home will transport you there promptly." });
        rewards.Add(new Reward { id = 2,name = "Recall Beacons", cost = 5, desc = "In their infinite wisdom, the mountain sages teach you the secrets to a recall beacon: gain beacons as furniture, also craftable at mystic's workbenches, and learn a spell that teleports you back home to your nearest beacon." });
        rewards.Add(new Reward { id = 6, name = "Mountaineer's Supplies", cost = 10, desc = "In their gratitude towards your on-going efforts against the barbarian raiders, the village people grant you a mountaineer's backpack - a hardy storage bag capable of carrying 20 extra items." });
        rewards.Add(new Reward { id = 4, name = "The Lord of the Keep", cost = 15, desc = "Repairs on the Squallstone Keep have been completed! Sir Rimeholt invites you to hear what he has to say... You can now claim the castle as your own, decorate it, and turn it into the stronghold it's meant to be!" });
        rewards.Add(new Reward { id = 7, name = "Artillery Support", cost = 20, desc = "Mountain militia offer their support from the castle, or your other owned strongholds: unlock an ability to call in an artillery barrage while near enough your owned houses. Beware, the siege weapons aren't very precise and friendly fire may be possible..." });
        rewards.Add(new Reward { id = 5, name = "Shamanic Hexes", cost = 25, desc = "A mysterious mountain shaman has offered you the knowledge to crippling hexes to unleash upon your foes, but their magic must first be sealed into a scroll at a mystic's workbench." });
        rewards.Add(new Reward { id = 3, name = "Weapons of the Enemy", cost = 28, desc = "Obtain The Grim Talon, a finely crafted scimitar taken as a trophy of victory over a legendary barbarian warrior! With the right expertise of a master smith, this formidable weapon could further be turned downright mythical." });
        rewards.Add(new Reward { id = 8, name = "The Fall of the Ogre Baron", cost = 30, desc = "You're awarded a ceremonial banner signifying the defeat of Grimgull - the Big Baron of Amarien Mountains - and the end of the raider threat! May the banner fly high above the gates of Squallstone Keep as a symbol of your victory!" });



    }


    /// <summary>
    /// Reward catalogue, filled once in Awake and read on every rebuild.
    /// </summary>
    public List<Reward> rewards = new List<Reward>();
    /// <summary>
    /// Ids of claimed rewards. A reward in here shows a checkmark and a faded cost and gets no
    /// Claim button.
    /// </summary>
    public List<int> unlockedRewards = new List<int>();


    public class Reward
    {
        public int id;
        public int cost;
        public string name;
        public string desc = "";
    }



    /// <summary>
    /// Returns false when the window has never been built; otherwise returns whether its container
    /// is currently shown.
    /// </summary>
    public bool IsActive()
    {
        if (container == null)
            return false;

        if (container.IsActive())
            return true;

        return false;
    }

    public void Activate()
    {
        // Cancelling first keeps repeated Activate calls, such as the rebuild after each claim,
        // from stacking several Tick schedules. The new schedule fires every half second after a
        // half-second delay.
        CancelInvoke("Tick");
        InvokeRepeating("Tick", 0.5f, 0.5f);
        active = true;

        LUI_Core.instance.Setup();

        // Rebuilding from scratch is how the window picks up newly claimed rewards. The old
        // container is destroyed first so windows do not pile up.
        if (container != null)
            container.Destroy();

        container = LUI_Core.instance.AddEmptyContainer("UI/AmbusherRewards");

        int width = 650;

        bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(width, 600), container.GetParentTransform());

        LUI_Image topBar = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(width, 40), bg.GetParentTransform());
        topBar.SetImageColor(Color.cyan);

        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), topBar.GetParentTransform(), "The Barbarian Raids");


        LUI_Core.instance.AddButton("Common/button_close", "", 0, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Deactivate, null, bg.GetParentTransform());

        LUI_Core.AddText(17, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(10, -90), new Vector2(width - 20, 50), bg, "Defend against barbarian raiders, who've set out to ambush you in the wilds!\n\nWith each victory the foes you face become ever stronger, but if you're defeated or forced to retreat, your progress will be reset. Claim rewards at key milestones with the number of raiders you’ve managed to overcome.");
        
        text_banditsKc = LUI_Core.AddText(TextAnchor.UpperLeft, Position.topMiddle, Position.topMiddle, new Vector2(5, -140), new Vector2(450, 50), bg, "");
        text_currentlyHunting = LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(10, -195), new Vector2(415, 50), bg, "");
        // Begin and End sit at the same spot. UpdateUI shows only one of them, depending on
        // whether the raids are active.
        button_start = LUI_Core.instance.AddButton("AmarienFoothills/Button", "Begin",  Position.topRight, Position.topRight, new Vector2(-10, -195), new Vector2(200,50), StartButton, null, bg);
        button_start.image.SetImageColor(new Color(0.5f,1,0.5f));
        button_stop = LUI_Core.instance.AddButton("AmarienFoothills/Button", "End", Position.topRight, Position.topRight, new Vector2(-10, -195), new Vector2(200, 50), StopButton, null, bg);
        button_stop.image.SetImageColor(new Color(1, 0.5f, 0.5f));

        topBar = LUI_Core.instance.AddImage("whiteHighlight", Position.topLeft, Position.topLeft, new Vector2(5, -260), new Vector2(width - 10, 40), bg.GetParentTransform());
        LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, 0), new Vector2(150, 40), topBar.GetParentTransform(), "Reward");
        LUI_Core.AddText(18, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(450, 0), new Vector2(150, 40), topBar.GetParentTransform(), "Tally required");

        scrollview = LUI_Core.instance.AddScrollView(null, Position.bottomLeft, Position.bottomLeft, new Vector2(5, 5), new Vector2(width - 5, 290), new Vector2(width, 900), bg.GetParentTransform());
        // Restores the offset saved by UnlockReward; on the first open it is the default zero
        // vector.
        scrollview.SetContentPosition(scrollPos);

        int x = 0;
        int height = 90;

        foreach(Reward r in rewards)
        {
            bool collected = unlockedRewards.Contains(r.id);

            // Each row is 90 high with a 5 gap, so row x starts at -95x. For example, the fourth
            // row (x = 3) sits at y = -285.
            LUIRect b = LUI_Core.instance.AddContainer("Reward", Position.topLeft, Position.topLeft, new Vector2(5, -x * (height + 5)), new Vector2(0, height), scrollview.GetContentTransform());
            b.SetHorizontalStretch(0, 1, 5, 5);

            LUI_Image icon = LUI_Core.instance.AddImage("AmarienFoothills/Rewards/" + r.id.ToString(), Position.middleLeft, Position.middleLeft, new Vector2(0, 10), new Vector2(60, 60), b);
            if (collected)
                LUI_Core.instance.AddImage("Checkmark", Position.bottomRight, Position.bottomRight, new Vector2(5, -5), new Vector2(20, 20), icon);

            LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.middleLeft, Position.middleLeft, new Vector2(70, 0), new Vector2(250, height), b, r.name ?? "");
            LUI_Core.AddText(14, TextAnchor.UpperLeft, Position.middleLeft, Position.middleLeft, new Vector2(70, -20), new Vector2(430, height), b, r.desc ?? "").SetTextColor(Color.gray);
            LUI_Text text_cost = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.middleRight, Position.middleRight, new Vector2(-55, 0), new Vector2(80, height), b, r.cost.ToString() ??"");
            if (collected)
                text_cost.SetTextAlpha(0.25f);

            // A reward is claimable only while it is unclaimed and the current tally is at least
            // its cost. For example, a tally of 12 offers Claim on the cost 3, 5 and 10 rewards
            // that are not yet collected.
            if(!collected && Variables.instance.GetVarIntValue(OgreMountainBanditsHandler.SquadsKilledVarName) >= r.cost)
            {
                LUI_Core.instance.AddButton("Claim", Position.middleRight, Position.middleRight, new Vector2(0, 0), new Vector2(50, 35), UnlockReward, new object[] { r.id }, b);
            }

            x++;
        }

        // After the loop x equals the number of rewards, and this step adds room for one more row.
        // Eight rewards therefore give a content height of 9 × 90 = 810.
        x++;

        scrollview.SetContentHeight(x * height);
        // UpdateUI uses the status text and both buttons created above, so it can only run after
        // this rebuild.
        UpdateUI();
    }

    /// <summary>
    /// Receives the reward id packed into the Claim button's argument array.
    /// </summary>
    void UnlockReward(object[] obj)
    {
        var id = (int)obj[0];
        // The Contains check keeps each id in the list at most once.
        if (!unlockedRewards.Contains(id))
            unlockedRewards.Add(id);

        // After recording the id it plays two sounds. It then saves the scroll position and
        // rebuilds the window so the claimed row shows its checkmark and loses its button, before
        // the switch below hands out the reward.
        AudioHandler.instance.Play2DSound(638);
        AudioHandler.instance.Play2DSound(83);

        //Save scroll position
        scrollPos = scrollview.GetContentPosition();

        //Recreate UI
        Activate();

        // Each case grants what the matching catalogue entry describes, keyed by reward id rather
        // than by list position.
        switch (id)
        {
            case 1:     //Runes of Displacement
                UI_Inventory.instance.AddItem(9178, 1, true, true);
                UI_Inventory.instance.AddItem(9179, 1, true, true);
                CraftingHandler.instance.LearnCraftingRecipe(9179);
                break;

            case 2:     //Recall Beacons
                UI_Inventory.instance.AddItem(9180, 1, true, true);
                CraftingHandler.instance.LearnCraftingRecipe(9180);
                Player.instance.attacks.LearnAbility(344);
                break;

            case 3:    //Weapons of the Enemy
                UI_Inventory.instance.AddItem(9181, 1, true, true);
                CraftingHandler.instance.LearnCraftingRecipe(9182);
                Variables.instance.SetVarInt("TalonRewardUnlocked", 1);
                break;

            // This is the only case that closes the window, after buying three houses and starting
            // a cinematic.
            case 4:     //The Lord of the Keep
                PlayerHouseHandler.instance.BuyHouse(16);
                PlayerHouseHandler.instance.BuyHouse(17);
                PlayerHouseHandler.instance.BuyHouse(18);
                CinematicMaster3000.instance.StartCinematic(296);
                Deactivate(null);
                break;

            case 5:         //Shamanic Hexes
                UI_Inventory.instance.AddItem(9183, 3, true, true);
                CraftingHandler.instance.LearnCraftingRecipe(9183);
                UI_Inventory.instance.AddItem(9184, 3, true, true);
                CraftingHandler.instance.LearnCraftingRecipe(9184);
                UI_Inventory.instance.AddItem(9185, 3, true, true);
                CraftingHandler.instance.LearnCraftingRecipe(9185);
                break;

            case 6:         //Mountaineer's Supplies
                UI_Inventory.instance.AddItem(9204, 1, true, true);
                break;

            case 7:     //Artillery Support
                Player.instance.attacks.LearnAbility(350);
                break;
            case 8:     //The Fall of the Ogre Baron
                UI_Inventory.instance.AddItem(9298, 1, true, true);
                break;
        }
    }

    /// <summary>
    /// Runs on the half-second schedule set up by Activate.
    /// </summary>
    void Tick()
    {
        if (!active)
            return;
    }


    /// <summary>
    /// Asks for confirmation first. Only on Yes are the raids switched off and the tally reset to
    /// zero, so rewards the tally had reached get no Claim button on the next rebuild unless
    /// already claimed.
    /// </summary>
    void StopButton(object[] obj)
    {
        UI_Notifications.instance.ShowTwoButtonsConfirmation("Are you sure you want to finish the raids? Your tally will be set to zero. Do not forget to claim your rewards!", "Yes", "No", delegate (object[] y)
        {
            Variables.instance.SetVarInt(OgreMountainBanditsHandler.BanditsActiveVarName, 0);
            Variables.instance.SetVarInt(OgreMountainBanditsHandler.SquadsKilledVarName, 0 );
            OgreMountainBanditsHandler.instance.fightStarted = false;

            // Refreshes the status line and swaps End back to Begin; the reward rows are not
            // rebuilt here.
            UpdateUI();
            

        });
    }

    /// <summary>
    /// A raids-active value of 1 shows End and the raider level range, adding the current tally
    /// once it is above zero. Any other value shows Begin and the inactive message.
    /// </summary>
    void UpdateUI()
    {
        if(Variables.instance.GetVarIntValue(OgreMountainBanditsHandler.BanditsActiveVarName) == 1)
        {
            button_start.SetActive(false);
            button_stop.SetActive(true);

            if(Variables.instance.GetVarIntValue(OgreMountainBanditsHandler.SquadsKilledVarName) == 0)
                text_currentlyHunting.SetText("The barbarian raids are active.\nRaider level range " + OgreMountainBanditsHandler.instance.GetBanditLevelMin() + "-" + OgreMountainBanditsHandler.instance.GetBanditLevelMax());
            else
                text_currentlyHunting.SetText("The barbarian raids are active.\nCurrent tally: " + Variables.instance.GetVarIntValue(OgreMountainBanditsHandler.SquadsKilledVarName) + "\nRaider level range: " + OgreMountainBanditsHandler.instance.GetBanditLevelMin() + "-" + OgreMountainBanditsHandler.instance.GetBanditLevelMax());
        }
        else
        {
            button_start.SetActive(true);
            button_stop.SetActive(false);

            text_currentlyHunting.SetText("The barbarian raids are currently not active.");
        }
    }

    /// <summary>
    /// On Yes it sets the raids-active variable to 1 and announces the start in chat; the tally
    /// itself is left unchanged.
    /// </summary>
    void StartButton(object[] obj)
    {
        UI_Notifications.instance.ShowTwoButtonsConfirmation("Begin the barbarian raids?", "Yes", "No", delegate (object[] y)
        {
            AudioHandler.instance.Play2DSound(1108);
            Variables.instance.SetVarInt(OgreMountainBanditsHandler.BanditsActiveVarName, 1);
            UI_Chatbox.instance.AddChatMessage("The raids have begun.", UI_Chatbox.MessageType.gameplay);

            UpdateUI();
        });
    }

    /// <summary>
    /// Hides the window without destroying it; the next Activate destroys and rebuilds it. It
    /// expects container to exist from an earlier Activate.
    /// </summary>
    public void Deactivate(object[] vars)
    {
        active = false;
        container.SetActive(false);
    }
}
