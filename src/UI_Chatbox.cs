/*
 * Builds and runs an on-screen chat log: a scroll view of text entries, a strip of tab buttons
 * that filter entries by message type, and two buttons that resize the box and save its height to
 * PlayerPrefs. New entries go to the front of chatMessages, and UpdateChat lays out every visible
 * entry from the bottom up, so the newest sits lowest. A hovering flag is set by mouse-hover
 * callbacks and by a per-frame rectangle test in Update. While it is set, the controls fade in and
 * new messages leave the scroll position alone. Three seconds after the mouse leaves, the controls
 * fade out and the view scrolls back. A repeating CleanUp trims the log to 100 entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LUI;

public class UI_Chatbox : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts can reach the chatbox from their own Start onward.
    /// </summary>
    public static UI_Chatbox instance;
    LUI_ScrollView scrollview;
    LUIRect container;
    /// <summary>
    /// Holds only the six filter tabs; every loop over it casts each element to LUI_Button, so any
    /// other kind of object added here would throw at those casts.
    /// </summary>
    List<object> buttons = new List<object>{ };
    /// <summary>
    /// True while the mouse is over the box or during the 3-second grace period after it leaves;
    /// while true, new messages do not reset the scroll position.
    /// </summary>
    public bool hovering;
    LUI_Button button_plus;
    LUI_Button button_minus;
    LUI_Image buttonsBg;
    /// <summary>
    /// Height of the scroll view, kept within 150..500 by Start and ResizeChat; the tab strip is
    /// positioned at this same y.
    /// </summary>
    public int chatSize = 150;
    /// <summary>
    /// Newest first: AddChatMessage inserts at index 0 and CleanUp keeps the first 100.
    /// </summary>
    public List<ChatMessage> chatMessages = new List<ChatMessage>();
    /// <summary>
    /// Seconds left before hovering clears; refilled to 3 whenever the mouse is over the box or a
    /// hover callback fires.
    /// </summary>
    float hoverEndTimer;

    [Serializable]
    public class ChatMessage
    {
        public MessageType messageType;
        public string text;
        /// <summary>
        /// The text element for this entry; the marker, the highlight and any damage icon are
        /// parented to it, so destroying it takes them too.
        /// </summary>
        public LUI_Text container;
        /// <summary>
        /// Cached text height, recomputed on every UpdateChat so it follows width changes.
        /// </summary>
        public float preferredHeight;
        
        /// <summary>
        /// Stretched over the whole entry and faded toward zero alpha every frame in Update; when
        /// hover text is given it also carries the tooltip.
        /// </summary>
        internal LUI_Image image_hightlight;
    }

    /// <summary>
    /// all is used only as a filter that shows every entry; forceShow entries appear under every
    /// filter.
    /// </summary>
    public enum MessageType
    {
        dialogue,
        gameplay,
        combat,
        system,
        all,
        loot,
        forceShow
    }

    public MessageType currentChatType;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // First CleanUp runs after 10 seconds, then every 10 seconds.
        InvokeRepeating("CleanUp", 10, 10);
        currentChatType = MessageType.all;

        // Defaults to 200 unless a saved size exists, which is clamped; for example, a saved 600
        // becomes 500.
        chatSize = 200;
        if (PlayerPrefs.HasKey("CBChatBoxSize"))
        {
            chatSize = PlayerPrefs.GetInt("CBChatBoxSize");
            chatSize = Mathf.Clamp(chatSize, 150, 500);
        }

        // Setup must run before any of the Add calls below.
        LUI_Core.instance.Setup();
        container = LUI_Core.instance.AddEmptyContainer("Chatbox");

        scrollview = LUI_Core.instance.AddScrollView("Common/DefaultWindowBackgroundNoBorder", Position.bottomLeft, Position.bottomLeft, new Vector2(5, 5), new Vector2(355, chatSize), new Vector2(480, 1000), container);
        scrollview.image_background.SetImageAlpha(0.25f);
        scrollview.image_viewport.AddMouseHover(Hover, null, HoverExit);
        // Uses the same content offset that ResetChat restores.
        scrollview.SetContentPosition(new Vector2(0, scrollview.GetContentSize().y));
        scrollview.image_scrollbar.SetVerticalStretchOffset(10, 50);

        // Despite the field names, button_plus shows the minus icon and passes -1, which shrinks
        // the box by one 50-unit step; button_minus passes +1, which grows it.
        button_plus = LUI_Core.instance.AddButton("Common/Zoom_Minus", "", Position.bottomRight, Position.bottomRight, new Vector2(2, 0), new Vector2(22, 22), ResizeChat, new object[] { -1 }, scrollview.GetParentTransform());
        button_minus = LUI_Core.instance.AddButton("Common/Zoom_Plus", "", Position.bottomRight, Position.bottomRight, new Vector2(2, 25), new Vector2(22, 22), ResizeChat, new object[] { 1 }, scrollview.GetParentTransform());

        buttons = new List<object>();
        // Each tab passes its MessageType as the single callback argument. The tabs are created
        // with zero size because FillRectsHorizontally sizes them below.
        buttons.Add(LUI_Core.instance.AddButton("Common/Button_Tab", "General", Position.bottomLeft, Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), ChangeChatType, new object[] { MessageType.gameplay }, container));
        buttons.Add(LUI_Core.instance.AddButton("Common/Button_Tab", "Combat", Position.bottomLeft, Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), ChangeChatType, new object[] { MessageType.combat }, container));
        buttons.Add(LUI_Core.instance.AddButton("Common/Button_Tab", "Dialogue", Position.bottomLeft, Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), ChangeChatType, new object[] { MessageType.dialogue }, container));
        buttons.Add(LUI_Core.instance.AddButton("Common/Button_Tab", "System", Position.bottomLeft, Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), ChangeChatType, new object[] { MessageType.system }, container));
        buttons.Add(LUI_Core.instance.AddButton("Common/Button_Tab", "Loot", Position.bottomLeft, Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), ChangeChatType, new object[] { MessageType.loot }, container));
        buttons.Add(LUI_Core.instance.AddButton("Common/Button_Tab", "All", Position.bottomLeft, Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), ChangeChatType, new object[] { MessageType.all }, container));
        // Hover callbacks on the tabs as well keep the box in its hovered state when the mouse
        // moves from the log onto the tabs.
        foreach (LUI_Button button in buttons)
        {
            button.AddMouseHover(Hover, null, HoverExit);
        }

        // The strip sits at y = chatSize, directly on top of the scroll view; ResizeChat moves it
        // when the height changes.
        buttonsBg = LUI_Core.instance.AddImage("Common/DefaultWindowBackgroundNoBorder", Position.bottomLeft, Position.bottomLeft, new Vector2(0, chatSize), new Vector2(355, 25), scrollview.GetParentTransform());
        LUI_Utilities.FillRectsHorizontally(buttons, buttonsBg);
        // Starts on the All filter, which also marks the All tab as pressed.
        ChangeChatType(new object[] { MessageType.all });
    }

    /// <summary>
    /// vars[0] must be a boxed MessageType. The entries are laid out again before ResetChat, so the
    /// scroll reset uses the new content height.
    /// </summary>
    void ChangeChatType(object[] vars)
    {
        currentChatType = (MessageType)vars[0];
        UpdateChat();
        foreach (LUI_Button button in buttons)
        {
            // A tab counts as pressed when its label matches the enum name with case ignored; for
            // example, "Combat" matches combat.
            if (button.text.text.text.ToLower() == currentChatType.ToString().ToLower())
            {
                button.image.SetImage("Common/Button_Tab_Pressed");
            }
            else
            {
                button.image.SetImage("Common/Button_Tab");
            }
        }
        ResetChat();
    }

    /// <summary>
    /// vars[0] must be a boxed int. Each step is 50 units; for example, 200 with -1 gives 150, and
    /// a further -1 gives 100, which is clamped back to 150. The result is saved so that Start
    /// restores it.
    /// </summary>
    void ResizeChat(object[] vars)
    {
        int steps = (int)vars[0];
        chatSize += 50 * steps;
        chatSize = Mathf.Clamp(chatSize, 150, 500);
        scrollview.SetSize(scrollview.GetSize().x, chatSize);
        // Moves the tab strip so it stays on the top edge of the resized scroll view.
        buttonsBg.SetPosition(buttonsBg.GetPosition().x, chatSize);
        ResetChat();
        PlayerPrefs.SetInt("CBChatBoxSize", chatSize);
    }

    /// <summary>
    /// Defaults to a gameplay message with sound and no hover text.
    /// </summary>
    public ChatMessage AddChatMessage(string s, MessageType messageType = MessageType.gameplay)
    {
        return AddChatMessage(s, messageType, true);
    }

    public ChatMessage AddChatMessage(string s, MessageType messageType, bool playSound)
    {
        return AddChatMessage(s, messageType, playSound, "");
    }

    /// <summary>
    /// Builds the text entry, its new-message marker and highlight, and an optional tooltip; then
    /// inserts it at the front and lays the log out again.
    /// </summary>
    public ChatMessage AddChatMessage(string s, MessageType messageType, bool playNotificationSound, string hoverText)
    {
        ChatMessage chatMessage = new ChatMessage();

        string timeString = DateTime.Now.ToShortTimeString().ToString();
        // With timestamps on, the stored text becomes "[" + short time + "] " + s, so the prefix
        // is saved with the message; with them off, a null s becomes "".
        chatMessage.text = !GameplayOptions.instance.options.showTimeStampsInChat ? (s ?? "") : ("[" + timeString + "] " + s);

        chatMessage.messageType = messageType;
        chatMessage.container = LUI_Core.AddText(TextAnchor.UpperLeft, Position.bottomLeft, Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), scrollview.GetContentTransform(), chatMessage.text);
        // A 10x10 new-message marker placed just outside the top-left corner of the text.
        LUI_Core.instance.AddImage("Common/ChatboxNewMessage", Position.topLeft, Position.topLeft, new Vector2(-12, -8), new Vector3(10f, 10f), chatMessage.container);

        chatMessage.image_hightlight = LUI_Core.instance.AddImage("Chatbox/highlight", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, chatMessage.container);
        // Stretches the highlight over the whole text rectangle so it covers the full entry for
        // fading and hovering.
        chatMessage.image_hightlight.SetStretch(0, 1, 0, 1);

        if(hoverText != "")
        {
            // The exit callback sets the hover text to "", which clears the tooltip when the mouse
            // leaves.
            chatMessage.image_hightlight.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { hoverText ?? "" }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });
        }

        chatMessage.container.SetHorizontalStretch(0, 1, 15, 0);

        // The height is measured after the width is stretched, because the height of wrapped text
        // depends on its width.
        chatMessage.preferredHeight = chatMessage.container.GetPreferredHeight();
        chatMessage.container.SetSize(0, chatMessage.preferredHeight);

        chatMessages.Insert(0, chatMessage);

        UpdateChat();
        // While hovering, the scroll position is left where it is so the reader's place in the log
        // is kept.
        if (!hovering)
        {
            ResetChat();
        }
        return chatMessage;
    }

    /// <summary>
    /// Lays out visible entries bottom-up and hides the rest. The width follows UI scale; for
    /// example, a UIScale of 1.05 gives 500 - 1.0 × 49.152542 ≈ 450.85.
    /// </summary>
    void UpdateChat()
    {
        float width = 500 - ((VideoOptions.instance.options.UIScale - 0.05f) * 49.152542f);
        scrollview.SetSize(width, scrollview.GetSize().y);

        // Starts 10 units above the bottom; each visible entry is placed at the running y, which
        // then grows by its height. For example, heights of 20 and 40 place entries at 10 and 30
        // and leave ypos at 70.
        float ypos = 10;
        foreach (ChatMessage chatMessage in chatMessages)
        {
            if(chatMessage.messageType == currentChatType || currentChatType == MessageType.all || chatMessage.messageType == MessageType.forceShow)
            {
                chatMessage.container.SetActive(true);
                chatMessage.container.SetPosition(0, ypos);
                chatMessage.preferredHeight = chatMessage.container.GetPreferredHeight();
                chatMessage.container.SetSize(0, chatMessage.preferredHeight);
                ypos += chatMessage.preferredHeight;
            }
            else
            {
                chatMessage.container.SetActive(false);
            }
        }

        // The content is never shorter than the view; for example, with ypos 70 and chatSize 200,
        // the content height is 200.
        scrollview.SetContentHeight(Mathf.Max(chatSize, ypos));
    }

    public void Deactivate()
    {
        container.SetActive(false);
    }

    public void Activate()
    {
        container.SetActive(true);
    }

    void Hover(object[] vars)
    {
        hovering = true;
        ShowHoverControls();
        hoverEndTimer = 3.0f;
    }

    void ShowHoverControls()
    {
        foreach (LUI_Button button in buttons)
        {
            button.SetActive(true);
        }
    }

    /// <summary>
    /// Does not clear hovering itself; it only restarts the grace timer, and Update clears hovering
    /// when that timer runs out.
    /// </summary>
    void HoverExit(object[] vars)
    {
        hoverEndTimer = 3.0f;
    }

    /// <summary>
    /// A geometric check that does not depend on hover callbacks. It covers the scroll view, the
    /// tab strip and both resize buttons, and returns false while the chatbox is hidden.
    /// </summary>
    bool IsMouseOverChatbox()
    {
        if (container == null || !container.IsActive())
            return false;

        return IsMouseOverRect(scrollview) || IsMouseOverRect(buttonsBg) || IsMouseOverRect(button_plus) || IsMouseOverRect(button_minus);
    }

    bool IsMouseOverRect(LUIRect rect)
    {
        if (rect == null || rect.rectTransform == null || !rect.IsActive())
            return false;

        return RectTransformUtility.RectangleContainsScreenPoint(rect.rectTransform, Input.mousePosition, GetUICamera());
    }

    /// <summary>
    /// RectangleContainsScreenPoint expects a null camera for a Screen Space Overlay canvas and the
    /// canvas camera otherwise.
    /// </summary>
    Camera GetUICamera()
    {
        if (CBUI.instance == null || CBUI.instance.canvas == null)
        {
            return null;
        }

        if (CBUI.instance.canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            return null;
        }

        return CBUI.instance.canvas.worldCamera;
    }

    /// <summary>
    /// Keeps the 100 newest entries and destroys the UI of the rest; for example, with 130 entries,
    /// the 30 oldest are removed.
    /// </summary>
    void CleanUp()
    {
        if (chatMessages.Count > 100)
        {
            List<ChatMessage> chatMessages_lg = new List<ChatMessage>();
            List<ChatMessage> chatMessages_sm = new List<ChatMessage>();

            int index = 0;
            foreach(ChatMessage cm in chatMessages)
            {
                if (index < 100)
                {
                    chatMessages_lg.Add(cm);
                }
                else
                {
                    chatMessages_sm.Add(cm);
                }
                index++;
            }
            foreach (ChatMessage cm in chatMessages_sm)
            {
                cm.container.Destroy();
                cm.image_hightlight.Destroy();
            }
            chatMessages = chatMessages_lg;
        }
    }

    /// <summary>
    /// Leaves the scroll position alone while the mouse is over any part of the chatbox.
    /// </summary>
    void ResetChat()
    {
        if (IsMouseOverChatbox())
        {
            return;
        }
        scrollview.SetContentPosition(new Vector2(0, scrollview.GetContentSize().y));
    }

    private void Update()
    {
        if (IsMouseOverChatbox())
        {
            if (!hovering)
            {
                ShowHoverControls();
            }
            hovering = true;
            hoverEndTimer = 3.0f;
        }
        else
        {
            if(hoverEndTimer > 0)
            {
                // Counts down in real seconds; at 60 fps the 3 seconds last about 180 frames, and
                // on the frame the timer reaches zero, hovering ends and the view snaps back.
                hoverEndTimer -= (1) * Time.deltaTime;
                if (hoverEndTimer <= 0)
                {
                    hovering = false;
                    ResetChat();
                }
            }
        }

        foreach (ChatMessage cm in chatMessages)
        {
            cm.image_hightlight.LerpImageAlpha(0f, 3f);
        }

        if (hovering)
        {
            scrollview.image_background.LerpImageAlpha(0.75f);
            foreach (LUI_Button button in buttons)
            {
                button.image.LerpImageAlpha(1f);
                button.text.LerpTextAlpha(1f);
                buttonsBg.LerpImageAlpha(1f);
                button_plus.image.LerpImageAlpha(1f);
                button_minus.image.LerpImageAlpha(1f);
                scrollview.image_scrollbar.LerpImageAlpha(1f);
            }
        }
        else
        {
            // The fade-out calls stop once the background alpha is within 0.01 of its resting
            // value of 0.25.
            if(scrollview.image_background.image.color.a > 0.26f)
            {
                scrollview.image_background.LerpImageAlpha(0.25f);
                foreach (LUI_Button button in buttons)
                {
                    button.image.LerpImageAlpha(0f, 10);
                    button.text.LerpTextAlpha(0f, 10);
                    buttonsBg.LerpImageAlpha(0f, 10);
                    scrollview.image_scrollbar.LerpImageAlpha(0f, 10);
                    button_plus.image.LerpImageAlpha(0f, 10);
                    button_minus.image.LerpImageAlpha(0f, 10);
                }
            }
        }
    }

    /// <summary>
    /// Logs damage only when a player unit is involved: the taker, the attacker, or the attacker's
    /// current target.
    /// </summary>
    public void ShowDamage(int dmg, DamageHandler.Damage damage, Unit damageTaker)
    {
        bool sendMessage = false;
        if (damageTaker.unitPlayer != null)
            sendMessage = true;
        if (damage.attackerUnit != null)
        {
            if (damage.attackerUnit.unitPlayer != null)
                sendMessage = true;
            if (damage.attackerUnit.attacks.attackTarget != null && damage.attackerUnit.attacks.attackTarget.unitPlayer != null)
                sendMessage = true;
        }

        if (!sendMessage)
            return;

        string tooltipdescription = "";
        string text = "";
        // Heals put green "+N HP" in the text; the tooltip adds the healer's name and, when known,
        // the ability.
        if (damage.damageFlags != null && damage.damageFlags.heal)
        {
            text += damageTaker.name + ": <color=green>+" + dmg.ToString() + " HP </color>";
            if (damage.attackerUnit != null)
            {
                if (damage.ability != null)
                {
                    tooltipdescription += damageTaker.name + ": <color=green>+" + dmg.ToString() + " HP </color>" + "<color=grey>(" + damage.attackerUnit.name + ": " + damage.ability.name + ")</color>";
                }
                else
                {
                    tooltipdescription += damageTaker.name + ": <color=green>+" + dmg.ToString() + " HP </color>" + "<color=grey>(" + damage.attackerUnit.name + ")</color>";
                }
            }
        }
        else if (damage.modifiedDamage > 0)
        {
            // Yellow marks damage to a player-owned unit; red marks damage to any other unit.
            if (damageTaker.unitPlayer != null)
            {
                text += damageTaker.name + ": <color=yellow>-" + dmg.ToString() + " HP </color>";
                tooltipdescription += damageTaker.name + ": <color=yellow>-" + dmg.ToString() + " HP </color>";
            }
            else
            {
                text += damageTaker.name + ": <color=red>-" + dmg.ToString() + " HP </color>";
                tooltipdescription += damageTaker.name + ": <color=red>-" + dmg.ToString() + " HP </color>";
            }

            if (damage.damageType == DamageHandler.DamageType.magic)
            {
                tooltipdescription += " <color=cyan>" + DamageHandler.GetDamageTypeName(damage.damageType) + "</color>";
            }
            else if (damage.damageType == DamageHandler.DamageType.melee)
            {
                tooltipdescription += " <color=orange>" + DamageHandler.GetDamageTypeName(damage.damageType) + "</color>";
            }
            else if (damage.damageType == DamageHandler.DamageType.ranged)
            {
                tooltipdescription += " <color=yellow>" + DamageHandler.GetDamageTypeName(damage.damageType) + "</color>";
            }
            else if (damage.damageType == DamageHandler.DamageType.trueDamage)
            {
                tooltipdescription += " <color=white>" + DamageHandler.GetDamageTypeName(damage.damageType) + "</color>";
            }
            if (damage.critical)
            {
                tooltipdescription += "<color=red> (Critical Hit!)</color>";
            }
            if(damageTaker.dead)
            {
                text += "<color=red> (Dead)</color>";
                tooltipdescription += "<color=red> (Dead)</color>";
            }

            // The source shown in the tooltip is the ability if there is one, then a custom
            // source, and otherwise the attacker's name.
            if (damage.attackerUnit != null)
            {
                if (damage.ability != null)
                {
                    tooltipdescription += " <color=grey>(" + damage.attackerUnit.name + ": " + damage.ability.name + ")</color>";
                }
                else if(damage.customDamageSource != "")
                {
                    tooltipdescription += " <color=grey>(" + damage.customDamageSource + ")</color>";
                }
                else
                {
                    tooltipdescription += " <color=grey>(" + damage.attackerUnit.name + ")</color>";
                }
            }
        }
        
        
        if (text != "")
        {
            ChatMessage cm = AddChatMessage(text, UI_Chatbox.MessageType.combat, true, tooltipdescription);
            if (damage.damageFlags != null && damage.damageFlags.heal)
            {
                // The icon is placed 5 units to the right of the text's preferred width; other
                // damage uses an icon path built from the damage-type enum name.
                LUI_Core.instance.AddImage("DamageTypes/heal", Position.topLeft, Position.topLeft, new Vector2(5 + cm.container.GetPreferredWidth(), 0), new Vector2(20, 20), cm.container);
            }
            else
            {
                LUI_Core.instance.AddImage("DamageTypes/" + damage.damageType.ToString(), Position.middleLeft, Position.middleLeft, new Vector2(5 + cm.container.GetPreferredWidth(), 0), new Vector2(20, 20), cm.container);
            }
        }
    }

    /// <summary>
    /// Re-adds stored messages without sound. Timestamps are switched off for the duration because
    /// the stored text already carries any prefix. Each entry is inserted at the front, so the last
    /// element of cm ends up as index 0.
    /// </summary>
    internal void LoadChatMessages(List<UI_Chatbox.ChatMessage> cm)
    {
        if (cm != null && cm.Count > 0)
        {
            var cachedTimestampValue = GameplayOptions.instance.options.showTimeStampsInChat;
            GameplayOptions.instance.options.showTimeStampsInChat = false;
            foreach (var cm2 in cm)
            {
                AddChatMessage(cm2.text, cm2.messageType, false);
            }
            // Restores the player's own timestamp setting.
            GameplayOptions.instance.options.showTimeStampsInChat = cachedTimestampValue;
        }
    }
}
