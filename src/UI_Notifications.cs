/*
 * Drives the game's on-screen feedback through the LUI layer. It covers timed toasts, rising XP
 * gains, fading pop-up images, item icons that fly from a world point to a target, a large quest
 * banner and a spinning loading indicator. It also shows modal dialogs for two-button
 * confirmations, numeric amounts and text entry. The Show and Add methods build LUI elements and
 * record them in per-kind lists or fields with a timer. Update then advances those timers by
 * Time.deltaTime each frame, lerps alpha, position and scale, and destroys or hides elements once
 * their timer runs out. Dialog buttons carry an object[] whose slot 0 is the caller's
 * Action<object[]> and slot 1 its extra arguments; a handler unpacks the pair, calls the action
 * and tears the dialog down.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;

public class UI_Notifications : MonoBehaviour
{
    /// <summary>
    /// A fading image. time keeps the full duration and timer counts down from it; Update compares
    /// the two to fade in during the first two seconds and fade out in the last second.
    /// </summary>
    [System.Serializable]
    public class PopupTexture
    {
        public float time;
        public float timer;
        public LUIRect container;
        public LUI_Image img;
    }

    // single instance of UI
    public static UI_Notifications instance;

    /// <summary>
    /// An entry stays in this list after its container is destroyed, with container set to null.
    /// Cleanup rebuilds the list without such entries.
    /// </summary>
    public List<PopupTexture> popupTextures = new List<PopupTexture>();

    /// <summary>
    /// Text that floats above a world Transform. Both mover and deathTimer count up by one per
    /// second; the text rises by mover and is destroyed once deathTimer passes 2.
    /// </summary>
    [System.Serializable]
    public class UnitNotification
    {
        public float mover;
        public LUI_Text text;
        public Transform owner;
        public bool active;
        public float deathTimer;
    }
    /// <summary>
    /// Has the same fields and the same per-frame handling in Update as UnitNotification, but is
    /// kept in its own list.
    /// </summary>
    [System.Serializable]
    public class NPCNotification
    {
        public float mover;
        public LUI_Text text;
        public Transform owner;
        public bool active;
        public float deathTimer;
    }
    /// <summary>
    /// An item icon that waits startMovingTimer seconds and then flies toward target. worldPosition
    /// is the point the container is drawn at each frame. A deathTimer at or below zero both ends
    /// the flight and marks the entry for removal.
    /// </summary>
    [System.Serializable]
    public class ItemReceivedNotification
    {
        public bool active;
        public float startMovingTimer;
        public float scale;
        internal LUI_Image icon;
        public Transform target;
        public LUIRect container;
        public Vector3 worldPosition;
        public float deathTimer;
    }
    /// <summary>
    /// A bottom toast. mover is its stacking slot: each newer toast raises it by one slot (60 px)
    /// and trims half a second from its timer.
    /// </summary>
    [System.Serializable]
    public class DefaultNotification
    {
        public float timer;
        public LUI_Text text;
        internal LUI_Image img;
        public int mover;
    }
    /// <summary>
    /// A rising XP gain. timer starts at 5, and mover counts the drops shown after this one,
    /// offsetting it 10 px per newer drop.
    /// </summary>
    [System.Serializable]
    public class XPDrop
    {
        public float timer;
        public LUI_Text text;
        internal LUI_Image img;
        public int mover;
    }
    /// <summary>
    /// An information window. img is its background, and the header, message and Ok button are
    /// created under its transform.
    /// </summary>
    [System.Serializable]
    public class OkNotification
    {
        public float timer;
        public LUI_Text text;
        public LUI_Image img;
    }
    /// <summary>
    /// A panel that slides in to x 0, slides out toward x 2000 during its final second, and is
    /// destroyed when timer reaches 0.
    /// </summary>
    [System.Serializable]
    public class TalentPointNotification
    {
        public LUIRect container;
        public float timer;
    }

    public List<ItemReceivedNotification> itemReceivedNotifications = new List<ItemReceivedNotification>();

    public List<DefaultNotification> defaultNotifications = new List<DefaultNotification>();
    public List<XPDrop> xpDrops = new List<XPDrop>();
    /// <summary>
    /// Created in Start; the quest banner elements are parented to it.
    /// </summary>
    private LUIRect container;
    public LUI_Text text_questNotificationSmall;
    public LUI_Text text_questNotification;
    public LUI_Image text_bigNotificationUnderline;
    public LUI_Image text_bigNotificationUnderline2;
    /// <summary>
    /// Seconds left on the quest banner. ShowQuestNotification sets it to 4; Update fades in while
    /// it is above 1 and fades out below.
    /// </summary>
    public float timer_QuestNotification;
    /// <summary>
    /// Changes by 10 per second in Update and is passed unchanged to all four banner elements as
    /// their alpha.
    /// </summary>
    public float bigNotificationAlpha;

    public LUI_Image image_loading;
    /// <summary>
    /// Loading sets this to 0.2, so the spinner stays visible only while Loading is called again
    /// within every 0.2 seconds.
    /// </summary>
    public float loadingTimer;
    /// <summary>
    /// Grows by 720 per second while the spinner runs.
    /// </summary>
    public float loadingImageRotation;

    public List<OkNotification> okNotifications = new List<OkNotification>();
    public List<TalentPointNotification> talentPointNotifications = new List<TalentPointNotification>();
    public List<NPCNotification> npcNotifications = new List<NPCNotification>();
    public List<UnitNotification> unitNotifications = new List<UnitNotification>();

    private LUIRect container_twoButtonsConfirmation;



    private LUIRect container_amountConfirmation;
    private LUI_Slider slider_amountConfirmation;

    /// <summary>
    /// True while the amount dialog is open; it gates the label refresh and the Space shortcut in
    /// UpdateSlider.
    /// </summary>
    public bool amountSliderActive;

    /// <summary>
    /// Holds the same {action, vars} pair as the confirm button, so the Space key goes through the
    /// same confirm path.
    /// </summary>
    public object[] confirmSliderVars;

    public LUIRect container_textInput;
    private LUI_InputField inputField_textInput;
    /// <summary>
    /// Each Awake overwrites the static reference, so the last component to wake is the one others
    /// reach.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Creates a centred image at alpha 0, with timer and time both set to the duration. For time
    /// 5, it fades in while timer is above 3, gets no alpha call between 3 and 1, fades out below
    /// 1, and is destroyed at 0. When time is under 3, the fade-in branch covers everything down to
    /// time-2, and the fade-out branch starts below the lower of 1 and time-2.
    /// </summary>
    public void AddPopupTexture(string tex, Vector2 size, float time)
    {
        var container = LUI_Core.instance.AddEmptyContainer("Popuptexture " + tex);
        var img = LUI_Core.instance.AddImage(tex, Position.center, Position.center, Vector2.zero, size, container);
        img.SetImageAlpha(0f);
        var popup = new PopupTexture();
        popup.container = container;
        popup.timer = time;
        popup.time = time;
        popup.img = img;
        popupTextures.Add(popup);
    }


    /// <summary>
    /// Cleanup first runs 2 seconds after Start and then every 10 seconds.
    /// </summary>
    private void Start()
    {
        container = LUI_Core.instance.AddEmptyContainer("Notifications");

        InvokeRepeating("Cleanup", 2, 10f);

    }
    /// <summary>
    /// Keeps only entries that still have a container. It replaces the list object rather than
    /// removing items in place.
    /// </summary>
    void Cleanup()
    {
        var list = new List<PopupTexture>();
        foreach (var check in popupTextures)
        {
            if(check != null)
            if (check.container != null)
                list.Add(check);
        }
        popupTextures = list;
    }
    /// <summary>
    /// Reuses the spinner if its object still exists, otherwise creates it 100 px above centre.
    /// Either way the 0.2-second timer restarts.
    /// </summary>
    public void Loading()
    {

        if (image_loading.spawnedObject == null)
            image_loading = LUI_Core.instance.AddImage(120, Position.center, Position.center, new Vector2(0, 100), new Vector2(50, 50));
        else
            image_loading.SetActive(true);
        loadingTimer = 0.2f;
    }

    /// <summary>
    /// Builds the amount dialog, destroying any earlier one first so only one stays open. The step
    /// buttons add -1, +1, -5 and +5, and the outer pair jump to minAmount or maxAmount. On confirm
    /// the action receives the slider value as an int first, followed by vars. For example, with
    /// min 1, max 20 and vars {itemId}: the dialog opens at 20, "&lt;&lt;" gives 15, and confirming
    /// calls action({15, itemId}).
    /// </summary>
    public void ShowAmountSlider(string title, string buttonText, int minAmount, int maxAmount, System.Action<object[]> action, object[] vars = null)
    {
        if (container_amountConfirmation != null)
            container_amountConfirmation.Destroy();
        container_amountConfirmation = LUI_Core.instance.AddImage("Slider/Background", Position.center, Position.center, Vector2.zero, new Vector2(300, 155), null, true);
        LUI_Core.AddText(18, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -10), new Vector2(300, 100), container_amountConfirmation.GetParentTransform(), title);
        var glow = LUI_Core.instance.AddImage("Slider/Glow", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(0, 40), container_amountConfirmation);
        glow.SetImageColor(Color.cyan);
        glow.SetHorizontalStretch(0, 1);

        LUI_Core.instance.AddButton("<", Position.center, Position.center, new Vector2(-40, 0), new Vector2(20, 20), AddSliderValue, new object[] { -1 }, container_amountConfirmation);
        LUI_Core.instance.AddButton(">", Position.center, Position.center, new Vector2(40, 0), new Vector2(20, 20), AddSliderValue, new object[] { 1 }, container_amountConfirmation);
        LUI_Core.instance.AddButton("<<", Position.center, Position.center, new Vector2(-65, 0), new Vector2(20, 20), AddSliderValue, new object[] { - 5 }, container_amountConfirmation);
        LUI_Core.instance.AddButton(">>", Position.center, Position.center, new Vector2(65, 0), new Vector2(20, 20), AddSliderValue, new object[] { 5 }, container_amountConfirmation);

        LUI_Core.instance.AddButton("<<<", Position.center, Position.center, new Vector2(-90, 0), new Vector2(20, 20), SetSliderValue, new object[] { minAmount }, container_amountConfirmation);
        LUI_Core.instance.AddButton(">>>", Position.center, Position.center, new Vector2(90, 0), new Vector2(20, 20), SetSliderValue, new object[] { maxAmount }, container_amountConfirmation);

        slider_amountConfirmation = LUI_Core.instance.AddSlider("", minAmount,maxAmount, Position.topLeft, Position.topLeft, new Vector2(20, -90), new Vector2(260, 20), container_amountConfirmation.GetParentTransform());


        // The confirm button and the Space key both reach ConfirmSliderAction with this {action,
        // vars} pair.
        LUI_Core.instance.AddButton(buttonText + " [Space]", Position.bottomMiddle, Position.bottomMiddle, new Vector2(-75, 10), new Vector2(75, 25), ConfirmSliderAction, new object[2] { action, vars }, container_amountConfirmation.GetParentTransform());
        confirmSliderVars = new object[2] { action, vars };
        LUI_Core.instance.AddButton("Cancel [Esc]", Position.bottomMiddle, Position.bottomMiddle, new Vector2(75, 10), new Vector2(75, 25), HideAmountSlider, null, container_amountConfirmation.GetParentTransform());

        amountSliderActive = true;

        // Set last, after the slider exists, so the dialog opens at the maximum.
        slider_amountConfirmation.SetValue(maxAmount);
    }

    /// <summary>
    /// Builds a text dialog laid out like the amount dialog, with an input field prefilled with
    /// defaultValue. On confirm the action receives the entered text first, followed by vars. Any
    /// earlier text dialog is destroyed first.
    /// </summary>
    public void ShowTextInput(string title, string buttonText, string defaultValue, System.Action<object[]> action, object[] vars = null)
    {
        if (container_textInput != null)
            container_textInput.Destroy();
        container_textInput  = LUI_Core.instance.AddImage("Slider/Background", Position.center, Position.center, Vector2.zero, new Vector2(300, 155), null, true);
        LUI_Core.AddText(18, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -10), new Vector2(300, 100), container_textInput.GetParentTransform(), title);
        var glow = LUI_Core.instance.AddImage("Slider/Glow", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(0, 40), container_textInput);
        glow.SetImageColor(Color.cyan);
        glow.SetHorizontalStretch(0, 1);


       inputField_textInput = LUI_Core.instance.AddInputField(Position.topLeft, Position.topLeft, new Vector2(20, -90), new Vector2(260, 20), container_textInput.GetParentTransform(), TextAnchor.MiddleLeft);

        inputField_textInput.SetText(defaultValue);

        LUI_Core.instance.AddButton(buttonText, Position.bottomMiddle, Position.bottomMiddle, new Vector2(-75, 10), new Vector2(75, 25), ConfirmTextInputAction, new object[2] { action, vars }, container_textInput.GetParentTransform());
        LUI_Core.instance.AddButton("Cancel", Position.bottomMiddle, Position.bottomMiddle, new Vector2(75, 10), new Vector2(75, 25), HideTextInput, null, container_textInput.GetParentTransform());

        // Focuses the field so typing goes there at once; InputActive reports this focus.
        inputField_textInput.Focus();


    }
    
    /// <summary>
    /// Truncates the current value to int before adding the step. For example, 7 with a step of -5
    /// becomes 2.
    /// </summary>
    void AddSliderValue(object[] vars)
    {
        slider_amountConfirmation.SetValue((int)slider_amountConfirmation.GetValue() + (int)vars[0]);
    }
    void SetSliderValue(object[] vars)
    {
        slider_amountConfirmation.SetValue((int)vars[0]);
    }
    /// <summary>
    /// Called at the start of every Update. While the dialog is open it shows the truncated value
    /// as the slider label and confirms on Space.
    /// </summary>
    void UpdateSlider()
    {
        if (amountSliderActive)
        {
            slider_amountConfirmation.text.SetText("" + (int)slider_amountConfirmation.GetValue());
            if (Input.GetKeyDown(KeyCode.Space))
            {
                ConfirmSliderAction(confirmSliderVars);
            }
        }
    }
    /// <summary>
    /// Builds a fresh argument array with the slider value at index 0 and the caller's extra
    /// arguments after it. It calls the action only if one was given, and hides the dialog in
    /// either case.
    /// </summary>
    void ConfirmSliderAction(object[] vars)
    {
        var confirmationAction = (System.Action<object[]>)vars[0];
        var newVars = new List<object>();
        newVars.Add((int)slider_amountConfirmation.GetValue());
        // vars always has two elements here. When no extra vars were given, vars[1] is null, and
        // nothing more is added.
        if (vars.Length > 1 && vars[1] != null)
            newVars.AddRange((object[])vars[1]);
        foreach (var check in vars)
            Debug.Log("Var " + check);
        if (confirmationAction != null)
            confirmationAction(newVars.ToArray());

        HideAmountSlider();
    }
    /// <summary>
    /// Returns false if no text field has been created yet; otherwise it reports whether the field
    /// has focus.
    /// </summary>
    public bool InputActive()
    {
        if (inputField_textInput == null)
            return false;
        return inputField_textInput.IsFocused();
    }
    /// <summary>
    /// Works like ConfirmSliderAction, but puts the field's text at index 0.
    /// </summary>
    void ConfirmTextInputAction(object[] vars)
    {
        var confirmationAction = (System.Action<object[]>)vars[0];
        var newVars = new List<object>();
        newVars.Add(inputField_textInput.GetText());
        if (vars.Length > 1 && vars[1] != null)
            newVars.AddRange((object[])vars[1]);
        foreach (var check in vars)
            Debug.Log("Var " + check);
        if (confirmationAction != null)
            confirmationAction(newVars.ToArray());

        HideTextInput();
    }

    /// <summary>
    /// Clears the flag so UpdateSlider stops refreshing the label and listening for Space. Its
    /// signature matches the button callback type, so it can be wired directly to Cancel.
    /// </summary>
    public void HideAmountSlider(object[] vars = null)
    {
        amountSliderActive = false;
        if (container_amountConfirmation != null)
            container_amountConfirmation.Destroy();
    }
    /// <summary>
    /// Its signature matches the button callback type, so it can serve as the Cancel handler.
    /// </summary>
    void HideTextInput(object[] vars = null)
    {
        if (container_textInput != null)
            container_textInput.Destroy();
    }

    /// <summary>
    /// This overload and the next two forward to the full overload, passing null for each action or
    /// argument array not given. A button with a null action only closes the dialog.
    /// </summary>
    public void ShowTwoButtonsConfirmation(string text, string text_one, string text_two, System.Action<object[]> action_one)
    {
        ShowTwoButtonsConfirmation(text, text_one, text_two, action_one, null, null, null);
    }
    public void ShowTwoButtonsConfirmation(string text, string text_one, string text_two, System.Action<object[]> action_one, System.Action<object[]> action_two)
    {
        ShowTwoButtonsConfirmation(text, text_one, text_two, action_one, null, action_two, null);
    }
    public void ShowTwoButtonsConfirmation(string text, string text_one, string text_two, System.Action<object[]> action_one, object[] vars_one)
    {
        ShowTwoButtonsConfirmation(text, text_one, text_two, action_one, vars_one, null, null);
    }
    /// <summary>
    /// Destroys any open confirmation, plays a sound, and builds a window with a "Confirmation"
    /// header, the message and two buttons. Each button carries its own {action, vars} pair to
    /// ConfirmationAction.
    /// </summary>
    public void ShowTwoButtonsConfirmation(string text, string text_one, string text_two, System.Action<object[]> action_one, object[] vars_one, System.Action<object[]> action_two, object[] vars_two)
    {
        if (container_twoButtonsConfirmation != null)
            container_twoButtonsConfirmation.Destroy();
        container_twoButtonsConfirmation = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(300, 175), null,true);
        AudioHandler.instance.Play2DSound(511);


        var glow = LUI_Core.instance.AddImage("DefaultUI/WindowBarGlow", Position.topLeft, Position.topLeft, new Vector2(0, -2), new Vector2(0, 30), container_twoButtonsConfirmation.GetParentTransform());
        glow.SetHorizontalStretch(0, 1, 4, 4);
        glow.SetImageColor(Color.cyan);

        LUI_Core.AddText(Color.white,16, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, -4), new Vector2(300, 30), container_twoButtonsConfirmation.GetParentTransform(), true, "Confirmation");


        LUI_Core.AddText(18,TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -32), new Vector2(290, 88), container_twoButtonsConfirmation.GetParentTransform(), "" + text);

        LUI_Core.instance.AddButton("DefaultUI/Button","" + text_one, 12, Position.bottomMiddle, Position.bottomMiddle, new Vector2(-75, 10), new Vector2(75, 25), ConfirmationAction, new object[2] { action_one, vars_one }, container_twoButtonsConfirmation.GetParentTransform());
        LUI_Core.instance.AddButton("DefaultUI/Button", "" + text_two, 12, Position.bottomMiddle, Position.bottomMiddle, new Vector2(75, 10), new Vector2(75, 25), ConfirmationAction, new object[2] { action_two, vars_two }, container_twoButtonsConfirmation.GetParentTransform());
    }
    /// <summary>
    /// Unlike the slider and text handlers, it passes the caller's vars through unchanged, possibly
    /// null, without adding a value in front. The window is destroyed after the action returns,
    /// using whichever container the field refers to at that time.
    /// </summary>
    void ConfirmationAction(object[] vars)
    {
        var confirmationAction = (System.Action<object[]>)vars[0];
        object[] actionVars = null;
        if (vars.Length > 1)
            actionVars = (object[])vars[1];
        if (confirmationAction != null)
            confirmationAction(actionVars);

        container_twoButtonsConfirmation.Destroy();
    }
    /// <summary>
    /// Does nothing when target is null. The container starts at scale 0 at startPos, and Update
    /// scales it up and flies it to the target.
    /// </summary>
    public void ShowItemReceivedNotification(int itemId, Transform target, Vector3 startPos)
    {
        if(target != null)
        {
            ItemReceivedNotification itemReceivedNotification = new ItemReceivedNotification();
            itemReceivedNotification.container = LUI_Core.instance.AddContainer("ItemReceived " + itemId, Position.center, Position.center, Vector2.zero, new Vector2(100, 100), null);
            itemReceivedNotification.container.BringToTop();
            itemReceivedNotification.container.SetScale(0, 0);
            itemReceivedNotification.container.DrawAtWorldPosition(startPos);
            itemReceivedNotification.worldPosition = startPos;

            itemReceivedNotification.icon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(itemId), Position.center, Position.center, Vector2.zero, new Vector2(100, 100), itemReceivedNotification.container.GetParentTransform());
            // Staggers the flights by the number of entries already listed. With two entries
            // already listed, the new one waits 0.25 + 0.15 × 2 = 0.55 seconds before moving.
            itemReceivedNotification.startMovingTimer = 0.25f + 0.15f * itemReceivedNotifications.Count;
            itemReceivedNotification.deathTimer = 0.5f;

            itemReceivedNotification.target = target;
            itemReceivedNotification.active = true;
            itemReceivedNotifications.Add(itemReceivedNotification);
        }
    }
    public void ShowNotification(string s)
    {
        ShowDefaultNotification(s,3f);
    }
    /// <summary>
    /// Also echoes the text to the chat box when one exists, and replaces a duration of zero or
    /// less with 3 seconds. The new toast is placed at y -1000 at alpha 0; on the next Update it
    /// moves to slot 5, y = 60 × 5 + 55 = 355. A toast shown just before it moves from slot 5 to
    /// slot 6 (y 415) and loses half a second.
    /// </summary>
    public void ShowDefaultNotification(string s,float time = 3f)
    {
        if (time <= 0)
            time = 3f;
        if(UI_Chatbox.instance != null)
            UI_Chatbox.instance.AddChatMessage(s, UI_Chatbox.MessageType.gameplay);
        foreach (var check in defaultNotifications)
            if (check != null)
            {
                check.mover++;
                check.timer -= 0.5f;
            }
        var notification = new DefaultNotification();
        var col = Color.white;
        notification.img = LUI_Core.instance.AddImage("Common/MouseHoverBackground", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, -1000), new Vector2(1200, 50));
        notification.text = LUI_Core.AddText(col, 30, TextAnchor.MiddleCenter, Position.center, Position.center, new Vector2(0, 0), new Vector2(750, 100), notification.img.GetParentTransform(), true, "" + s);
        notification.text.SetTextAlpha(0);
        notification.img.SetImageAlpha(0);
        notification.timer = time;
        // The background height follows the text's preferred height, so it covers text that wraps
        // onto several lines.
        notification.img.SetSize(notification.img.GetSize().x, notification.text.GetPreferredHeight());
        notification.mover = 5;
        defaultNotifications.Add(notification);
    }
    /// <summary>
    /// Raises the slot count of every existing drop, then places an icon at y -120 with "+amount"
    /// to its right. Horizontal overflow keeps large numbers on one line. Each drop lives 5
    /// seconds.
    /// </summary>
    public void ShowXpDrop(int amount, SkillsHandler.SkillType skillType)
    {
        foreach (var check in xpDrops)
            if (check != null)
            {
                check.mover++;
            }
        var notification = new XPDrop();
        var col = Color.white;
        notification.img = LUI_Core.instance.AddImage(55, Position.topMiddle, Position.topMiddle, new Vector2(0, -120), new Vector2(40, 40));
        notification.text = LUI_Core.AddText(col, 30, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(45, 0), new Vector2(100, 40), notification.img.GetParentTransform(), true, "+" + amount);
        notification.text.text.horizontalOverflow = HorizontalWrapMode.Overflow;
        notification.timer = 5;
        xpDrops.Add(notification);
    }
    /// <summary>
    /// Creates a 400×300 window 1000 px above centre; Update lerps it to centre, so it slides in.
    /// The Ok button passes this notification object, so several windows can be open and each
    /// closes only itself.
    /// </summary>
    public void ShowOkNotification(string s)
    {
        Debug.Log("Showign ok " + s);
        var notification = new OkNotification();

        notification.img = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, new Vector2(0, 1000), new Vector2(400, 300), null);


        var glow = LUI_Core.instance.AddImage("DefaultUI/WindowBarGlow", Position.topLeft, Position.topLeft, new Vector2(0, -2), new Vector2(0, 40), notification.img.GetParentTransform());
        glow.SetHorizontalStretch(0, 1, 4, 4);
        glow.SetImageColor(Color.cyan);

        LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 40), glow.GetParentTransform(), "Information");

        LUI_Core.AddText(22, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), notification.img.GetParentTransform(), "" + s).SetStretch(0, 1, 0, 1, 10, 10, 50, 50);

        LUI_Core.instance.AddButton("DefaultUI/Button", "Ok", 12, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 10), new Vector2(75, 25), OkNotificationButton, new object[1] { notification }, notification.img.GetParentTransform());
        okNotifications.Add(notification);

    }
    /// <summary>
    /// Destroys the clicked window's background and removes that entry from the list.
    /// </summary>
    public void OkNotificationButton(object[] vars)
    {
        var notification = (OkNotification)vars[0];
        notification.img.Destroy();
        okNotifications.Remove(notification);
    }
    /// <summary>
    /// Runs the slider input first, then advances each notification kind in turn: spinner, pop-up
    /// images, Ok windows, talent panels, toasts, XP drops, flying items, unit and NPC texts, and
    /// the quest banner.
    /// </summary>
    void Update()
    {
        UpdateSlider();
        // The spinner hides itself on the frame its timer crosses zero.
        if(loadingTimer > 0)
        {
            loadingTimer -= 1f * Time.deltaTime;
            loadingImageRotation += 720 * Time.deltaTime;
            image_loading.SetRotation(loadingImageRotation);
            if (loadingTimer <= 0)
                image_loading.SetActive(false);
        }

        // An expired pop-up has its container destroyed and set to null, which makes later frames
        // and Cleanup skip it.
        foreach(var check in popupTextures)
        {
            if(check != null)
                if(check.container != null)
                {
                    check.timer -= 1f * Time.deltaTime;
                    if (check.timer <= 0)
                    {
                        check.container.Destroy();
                        check.container = null;
                    }
                    else
                    if (check.timer > (check.time - 2))
                    {
                        check.img.LerpImageAlpha(1,2.5f);
                    }
                    else
                    if (check.timer < 1f)
                    {
                        check.img.LerpImageAlpha(0);
                    }
                }
        }

        foreach (var check in okNotifications)
            if (check != null)
                if (check.img != null)
                    if (check.img.spawnedObject != null)
                        check.img.LerpPosition(new Vector2(0, 0), 15);

        // A panel is destroyed at timer 0 and its container set to null, so the null checks skip
        // it from then on.
        foreach (var check in talentPointNotifications)
            if (check != null)
                if (check.container != null)
                    if (check.container.spawnedObject != null)
                    {
                        if (check.timer < 1)
                            check.container.LerpPosition(new Vector2(2000, 0), 15);
                        else
                            check.container.LerpPosition(new Vector2(0, 0), 15);
                        check.timer -= 1f * Time.deltaTime;
                        if (check.timer <= 0)
                        {
                            check.container.Destroy();
                            check.container = null;
                        }
                    }
        // Survivors are copied into a new list, and expired toasts are destroyed and left out. A
        // default 3-second toast fades in to text alpha 1 and background alpha 0.5 for two
        // seconds, then fades out during its last second.
        var list = new List<DefaultNotification>();
        foreach (var check in defaultNotifications)
            if (check != null)
                if(check.img != null)
                {
                    // Only y changes. Slot 5 is y 355, and each older slot is 60 px higher.
                    check.img.SetPosition(new Vector2(check.img.GetPosition().x, (60 * check.mover + 55)));
                    if (check.timer > 1)
                    {
                        check.text.LerpTextAlpha(1, 10);
                        check.img.LerpImageAlpha(0.5f, 10);
                    }
                    else
                    {
                        check.text.LerpTextAlpha(0, 5);
                        check.img.LerpImageAlpha(0, 5);
                    }
                    check.timer -= 1f * Time.deltaTime;
                    if (check.timer > 0)
                        list.Add(check);
                    else
                        check.img.Destroy();
                }
        defaultNotifications = list;
        // While timer is above 1, the target y is -120 + 10 × mover + (5 − timer) × 40. With mover
        // 0 that gives -120 at the start and 0 when timer is 2. In the final second the drop heads
        // to y 40. On expiry img is destroyed and set to null, so the entry is skipped afterwards.
        foreach (var check in xpDrops)
            if (check != null)
                if (check.img != null)
                {
                    if (check.timer > 1f)
                    {
                        check.img.LerpPosition(new Vector2(check.img.GetPosition().x, (-120 + 10 * check.mover) + (5 - check.timer) * 40), 15);
                    }
                    else
                        check.img.LerpPosition(new Vector2(check.img.GetPosition().x, 40), 15);
                    check.timer -= 1f * Time.deltaTime;
                    if (!(check.timer > 0))
                    {
                        check.img.Destroy();
                        check.img = null;
                    }
                }

        // During the wait, the scale only grows toward 1 (at 10 per second) in the last 0.25
        // seconds. After the wait, the icon fades, shrinks toward 0.5 and slerps toward a point
        // 1.5 units above the target. The flight ends when it comes within 0.2 of the point 2
        // units above the target, or when its half-second deathTimer runs out.
        foreach(var check in itemReceivedNotifications)
        {
            if(check.active)
            {
                if(check.startMovingTimer > 0)
                {
                    check.startMovingTimer -= 1f * Time.deltaTime;
                    if (check.startMovingTimer < 0.25f)
                    {
                        check.scale = Mathf.MoveTowards(check.scale, 1, 10f * Time.deltaTime);
                    }
                }
                else
                {
                    check.deathTimer -= 1f * Time.deltaTime;
                    check.icon.LerpImageAlpha(0);
                    check.scale = Mathf.MoveTowards(check.scale, 0.5f, 5f * Time.deltaTime);
                    check.worldPosition = Vector3.Slerp(check.worldPosition, check.target.transform.position + new Vector3(0, 1.5f, 0), 10 * Time.deltaTime);
                    check.container.DrawAtWorldPosition(check.worldPosition);
                    if(Vector3.Distance(check.worldPosition, check.target.transform.position + new Vector3(0,2, 0)) < 0.2f || check.deathTimer <= 0)
                    {
                        check.active = false;
                        check.deathTimer = 0;
                        check.container.Destroy();
                    }
                }
                // Scale is applied after the phase logic, so a container that has not started
                // moving still shows its growing scale.
                if(check != null)
                if(check.container != null)
                check.container.SetScale(check.scale, check.scale);

            }
        }
        // Entries still waiting keep deathTimer at 0.5, so only those whose flight has ended are
        // removed here.
        for (int i = 0; i < itemReceivedNotifications.Count; i++)
        {
            var check = itemReceivedNotifications[i];
            if(check != null)
            if (check.deathTimer <= 0)
            {
                itemReceivedNotifications.Remove(check);
                    }
        }

        // The text is drawn 2 + mover units above its owner, so it rises about two units before it
        // is destroyed after two seconds. If the owner is gone, the text object is hidden instead.
        foreach(var check in unitNotifications)
        {
            if(check.active)
            {
                check.mover += 1 * Time.deltaTime;
                check.deathTimer += 1 * Time.deltaTime;

                if (check.deathTimer > 2)
                {
                    check.active = false;
                    Destroy(check.text.spawnedObject);
                }

                    if (check != null)
                        if(check.owner != null)
                    check.text.DrawAtWorldPosition(check.owner.transform.position + new Vector3(0, 2 + check.mover,0));
                    else
                            check.text.spawnedObject.SetActive(false);
            }
        }
        // Same rise, expiry and hiding rules as the unit texts above.
        foreach (var check in npcNotifications)
        {
            if (check.active)
            {
                check.mover += 1 * Time.deltaTime;
                check.deathTimer += 1 * Time.deltaTime;

                if (check.deathTimer > 2)
                {
                    check.active = false;
                    Destroy(check.text.spawnedObject);
                }

                if (check != null)
                    if (check.owner != null)
                        check.text.DrawAtWorldPosition(check.owner.transform.position + new Vector3(0, 2 + check.mover, 0));
                    else
                        check.text.spawnedObject.SetActive(false);
            }
        }

        // For the 4-second banner, alpha rises by 10 per second for three seconds and falls by 10
        // per second in the last second. All four elements are deactivated when the timer reaches
        // zero.
        if(timer_QuestNotification > 0)
        {
            if (text_questNotification != null)
            {
                timer_QuestNotification -= 1 * Time.deltaTime;
                if (timer_QuestNotification > 1)
                {
                    bigNotificationAlpha += 10 * Time.deltaTime;
                }
                else
                {
                    bigNotificationAlpha -= 10 * Time.deltaTime;
                }
                text_questNotification.SetTextAlpha(bigNotificationAlpha);
                text_questNotificationSmall.SetTextAlpha(bigNotificationAlpha);
                text_bigNotificationUnderline.SetImageAlpha(bigNotificationAlpha);
                text_bigNotificationUnderline2.SetImageAlpha(bigNotificationAlpha);
                if (timer_QuestNotification <= 0)
                {
                    text_questNotificationSmall.SetActive(false);
                    text_questNotification.SetActive(false);
                    text_bigNotificationUnderline.SetActive(false);
                    text_bigNotificationUnderline2.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Calls LUI_Core Setup first, then recreates any of the four banner elements whose object is
    /// missing. It resets the timer to 4 and alpha to 0, reactivates the elements and sets both
    /// texts. Calling it while a banner is showing restarts the fade from zero with the new text.
    /// </summary>
    public void ShowQuestNotification(string s, string s2)
    {
        LUI_Core.instance.Setup();
        if (text_questNotification == null || text_questNotification.spawnedObject == null)
            text_questNotification = LUI_Core.AddText(50, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -150), new Vector2(2000,2000), container, "Some Notification");

        if (text_questNotificationSmall == null || text_questNotificationSmall.spawnedObject == null)
            text_questNotificationSmall = LUI_Core.AddText(30,TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -270), new Vector2(400, 2000), container, "Some Notification");

        if (text_bigNotificationUnderline == null || text_bigNotificationUnderline.spawnedObject == null)
            text_bigNotificationUnderline = LUI_Core.instance.AddImage("QuestNotification/Glow", Position.topMiddle, Position.topMiddle, new Vector2(0, -100), new Vector2(1000, 5), container, false);

        if (text_bigNotificationUnderline2 == null || text_bigNotificationUnderline2.spawnedObject == null)
            text_bigNotificationUnderline2 = LUI_Core.instance.AddImage(7, Position.topMiddle, Position.topMiddle, new Vector2(0, -250), new Vector2(1000, 5), container, false);

        timer_QuestNotification = 4f;
        bigNotificationAlpha = 0;

        text_questNotification.SetTextAlpha(bigNotificationAlpha);
        text_questNotificationSmall.SetTextAlpha(bigNotificationAlpha);
        text_bigNotificationUnderline.SetImageAlpha(bigNotificationAlpha);
        text_bigNotificationUnderline2.SetImageAlpha(bigNotificationAlpha);

        text_questNotification.spawnedObject.SetActive(true);
        text_questNotificationSmall.spawnedObject.SetActive(true);
        text_bigNotificationUnderline.spawnedObject.SetActive(true);
        text_bigNotificationUnderline2.spawnedObject.SetActive(true);

        text_questNotification.SetText(s);
        text_questNotificationSmall.SetText(s2);
    
    }
    

}
