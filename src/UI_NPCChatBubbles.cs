/*
 * Shows short floating text labels above scene objects and can also copy them into the chat box.
 * Every AddChatBubble overload ends in the nine-argument version, which builds name-prefixed
 * strings, sizes the label by camera distance, places it and records it in chatBubbles. Each
 * frame, Update counts down any start delay, eases each label's vertical offset, redraws it over
 * its target, and destroys it when its lifetime runs out. SetupUI must run before any bubble is
 * added, because new labels are parented to the container it creates.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;
using UnityEngine.UI;

public class UI_NPCChatBubbles : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static UI_NPCChatBubbles instance;
    private LUIRect container;
    /// <summary>
    /// When true, a bubble on the local Player is prefixed with the network local player name, and
    /// text gets that prefix even without showName. When false, the Player prefix is added only
    /// when showName is set.
    /// </summary>
    public bool dumbVarToFixSpaghettiCodeDontJudgeMeImBusyOk;

    public List<ChatBubble> chatBubbles = new List<ChatBubble>();
    /// <summary>
    /// offset is the target vertical screen offset, raised by 60 for each newer bubble on the same
    /// target, and currentOffset eases toward it. worldOffset is the height above the target in
    /// world units. timer is the remaining lifetime in seconds, and delayTimer is the wait before
    /// the label appears.
    /// </summary>
    public class ChatBubble
    {
        public Transform target;
        public LUI_Text text;
        public float timer;
        public float offset;
        public float currentOffset;
        public float worldOffset;
        public float delayTimer;
    }
    void Awake()
    {
        instance = this;
    }
    public void SetupUI()
    {
        LUI_Core.instance.Setup();

        container = LUI_Core.instance.AddEmptyContainer("ChatBubbles");
    }

    /// <summary>
    /// The overloads forward down to the nine-argument version. Values they leave out default to no
    /// world offset (later 2 units), no delay, a length-based lifetime, a starting offset of -30, a
    /// text size multiplier of 1 and showName true.
    /// </summary>
    public void AddChatBubble(string text, Transform target)
    {
        AddChatBubble(text, target, null);
    }

    public void AddChatBubble(string text, Transform target, bool showChatBox)
    {
        AddChatBubble(text, target, null, 0f, 0f, showChatBox);

    }

    public void AddChatBubble(string text, Transform target, float worldOffset, bool showChatBox)
    {
        AddChatBubble(text, target, worldOffset, 0f, 0f, showChatBox);

    }

    public void AddChatBubble(string text, Transform target, float? worldOffset)
    {
        AddChatBubble(text, target, worldOffset, 0f, 0f, false);
    }

    public void AddChatBubble(string text, Transform target, float? worldOffset, float delay)
    {
        AddChatBubble(text, target, worldOffset, delay, 0f, false);
    }

    public void AddChatBubble(string text, Transform target, float? worldOffset, float delay, float time, bool showChatBox)
    {
        AddChatBubble(text, target, worldOffset, delay, time, showChatBox, -30f, 1f);
    }

    /// <summary>
    /// These variants pass showName false, so NPC and Player bubbles get no name prefix.
    /// </summary>
    public void AddChatBubbleNoName(string text, Transform target, bool showChatBox)
    {
        AddChatBubble(text, target, null, 0f, 0f, showChatBox, -30f, 1f, false);
    }
    public void AddChatBubbleNoName(string text, Transform target)
    {
        AddChatBubble(text, target, null, 0f, 0f, false, -30f, 1f, false);
    }

    public void AddChatBubble(string text, Transform target, float? worldOffset, float delay, float time, bool showChatBox, float currentOffset, float textSizeMultiplier)
    {
        AddChatBubble(text, target, worldOffset, delay, time, showChatBox, currentOffset, textSizeMultiplier, true);
    }

    public void AddChatBubble(string text, Transform target, float? worldOffset, float delay, float time, bool showChatBox, float currentOffset, float textSizeMultiplier, bool showName)
    {
        // A null target adds nothing: no label is created and nothing goes to the chat box.
        if (target == null)
        {
            return;
        }

        //Push existing chat bubbles of the same target upwards

        foreach (ChatBubble existingBubble in chatBubbles)
        {
            // Stacks bubbles on one target, so after three bubbles on one NPC the oldest targets
            // 120, the middle one 60 and the newest 0.
            if (existingBubble.target.Equals(target))
            {
                existingBubble.offset += 60f;
            }
        }


        NPC npc = target.GetComponent<NPC>();


        // chatBoxText is what the floating label shows, with the name on its own line. text
        // carries the name inline; it is what the chat box receives and what sets the lifetime.
        string chatBoxText = text;
        if (npc)
        {
            if (showName)
            {
                chatBoxText = "<color=orange>" + npc.npcName + ":</color>" + "\n" + text;
                text = "<color=orange>" + npc.npcName + ":</color> " + text;
            }

        }
        else if (target.GetComponent<NetworkPlayer>() != null)
        {
            NetworkPlayer msgAuthor = target.GetComponent<NetworkPlayer>();
            if (showName)
            {
                chatBoxText = "<color=#327fa8>" + msgAuthor.playerName + ":</color>" + "\n" + text;
            }
            // For a NetworkPlayer the inline prefix goes on text even when showName is false.
            text = "<color=#327fa8>" + msgAuthor.playerName + ":</color> " + text;
        }
        else//Player
        if (target.GetComponent<Player>() != null)
        {
            if (dumbVarToFixSpaghettiCodeDontJudgeMeImBusyOk)
            {
                if (showName)
                {
                    chatBoxText = "<color=#32a2a8>" + NetworkPlayersHandler.instance.localPlayerName + ":</color>" + "\n" + text;
                }
                text = "<color=#32a2a8>" + NetworkPlayersHandler.instance.localPlayerName + ":</color>" + " " + text;
            }
            else
            {
                if (showName)
                {
                    chatBoxText = "<color=orange>" + "Rothar Aercrest" + ":</color>" + "\n" + text;
                    text = "<color=orange>" + "Rothar Aercrest" + ":</color>" + " " + text;
                }
            }
            
        }


        ChatBubble chatBubble = new ChatBubble();


        Vector3 camPos = CBCameraController.instance.transform.position;
        // Text size shrinks with camera distance: at 0 units it is 24, at 15 units (12 + 0.5 * 12)
        // = 18, and at 30 units 12. It keeps falling beyond 30 and is then scaled by
        // textSizeMultiplier.
        float textSize = (12 + (1f - Vector3.Distance(camPos, target.transform.position) / 30f) * 12) * textSizeMultiplier;

        chatBubble.text = LUI.LUI_Core.AddText((int)textSize, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(500, 25), container.GetParentTransform(), chatBoxText ?? "");
        chatBubble.text.AddOutline();
        // A zero time means a length-based lifetime of 2 seconds plus one more per 30 characters
        // over 30. For example, 90 characters gives 2 + 60/30 = 4 seconds. The length counts any
        // colour prefix added above.
        if (time == 0)
        {
            float scaleWithMsgLength = 0f;
            if (text.Length > 30)
            {
                scaleWithMsgLength = ((text.Length - 30) / 30f) * 1f;
            }
            chatBubble.timer = 2f + scaleWithMsgLength;
        }
        else
        {
            chatBubble.timer = time;
        }
        chatBubble.target = target;
        chatBubble.currentOffset = currentOffset;
        chatBubble.delayTimer = delay;

        // A delayed label stays hidden until Update runs its delayTimer down.
        if (chatBubble.delayTimer > 0f)
        {
            chatBubble.text.SetActive(false);
        }
        if (worldOffset != null)
        {
            chatBubble.worldOffset = worldOffset.Value;
        }
        else
        {
            chatBubble.worldOffset = 2f;
        }
        // The negative half width centres the label horizontally over the target point, and
        // currentOffset sets its starting vertical screen offset.
        chatBubble.text.DrawAtWorldPosition(chatBubble.target.position + new Vector3(0, chatBubble.worldOffset, 0), new Vector2(-chatBubble.text.GetSize().x * 0.5f, chatBubble.currentOffset));
        chatBubbles.Add(chatBubble);


        if (showChatBox)
        {
            if (npc)
            {
                // NPC lines reach the chat box only when the NPC is within 20 units of the camera.
                if (Vector3.Distance(npc.transform.position, CBCameraController.instance.transform.position) < 20f)
                {
                    UI_Chatbox.instance.AddChatMessage(text, UI_Chatbox.MessageType.dialogue);
                }
            }
            else if (target.GetComponent<NetworkPlayer>() != null)
            {
                NetworkPlayer msgAuthor = target.GetComponent<NetworkPlayer>();
                UI_Chatbox.instance.AddChatMessage(text, UI_Chatbox.MessageType.dialogue);
            }
            else if (target.GetComponent<Player>() != null)
            {
                NetworkPlayer msgAuthor = target.GetComponent<NetworkPlayer>();
                UI_Chatbox.instance.AddChatMessage(text, UI_Chatbox.MessageType.dialogue);
            }
            else
            {
                // Targets that are not an NPC, NetworkPlayer or Player are logged as gameplay
                // rather than dialogue.
                UI_Chatbox.instance.AddChatMessage(text, UI_Chatbox.MessageType.gameplay);
            }
        }
    }
    public void DestroyAllChatBubbles()
    {
        // Entries stay in the list. Their timers are zeroed so Update removes them once it reaches
        // them.
        foreach (ChatBubble chatBubble in chatBubbles)
        {
            chatBubble.timer = 0;
            if (chatBubble.text != null)
            {
                chatBubble.text.Destroy();
            }
        }
    }
    void Update()
    {
        for (int i = 0; i < chatBubbles.Count; i++)
        {
            ChatBubble chatBubble = chatBubbles[i];
            if (chatBubble != null)
            {
                // While the delay runs, the lifetime does not count down and the label is not
                // moved.
                if (chatBubble.delayTimer > 0f)
                {
                    chatBubble.delayTimer -= 1f * Time.deltaTime;
                    if (chatBubble.delayTimer <= 0f)
                    {
                        if (chatBubble.text != null)
                        {
                            chatBubble.text.SetActive(true);
                        }
                    }
                }
                else
                {
                    // Each frame closes 5 * deltaTime of the gap. At 60 fps that is about 8% per
                    // frame, so a new bubble slides from -30 up to its offset in well under a
                    // second.
                    chatBubble.currentOffset = Mathf.Lerp(chatBubble.currentOffset, chatBubble.offset, 5 * Time.deltaTime);
                    // A destroyed or missing target zeroes the timer, so the bubble is removed in
                    // this same pass.
                    if (chatBubble.target != null)
                    {
                        if (chatBubble.timer > 0f)
                        {
                            chatBubble.text.DrawAtWorldPosition(chatBubble.target.position + new Vector3(0, chatBubble.worldOffset, 0), new Vector2(-chatBubble.text.GetSize().x * 0.5f, chatBubble.currentOffset));
                            // Keeps the label inside the visible screen even when the target is
                            // near an edge or off screen.
                            chatBubble.text.ClampRectToScreen();
                        }
                    }
                    else
                    {
                        chatBubble.timer = 0;
                    }

                    chatBubble.timer -= 1f * Time.deltaTime;
                    if (chatBubble.timer <= 0f)
                    {
                        if (chatBubble.text != null)
                        {
                            chatBubble.text.Destroy();
                            chatBubble.text = null;
                        }

                        // Removal shrinks the list while the loop is still running over it.
                        chatBubbles.Remove(chatBubble);
                    }
                }
            }
        }
    }
}
