/*
 * Runs one-off game actions after a delay. Callers fill in a DelayedAction with a type, a timer in
 * seconds and the fields that type needs, then queue it through AddAction. Update counts every
 * timer down each frame and hands expired entries to EndAction. EndAction carries out the action
 * for its type and removes the entry from the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DelayedActions : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the DelayedActions that awoke last is the one reached through it.
    /// </summary>
    public static DelayedActions instance;

    [System.Serializable]
    public class DelayedAction {
        public ActionType actionType;
        public float timer;
        public int animationId;
        public Unit unit;
        internal Transform transform;
        internal string chat;
        public Vector3 position;
        public int gfxId;
        public int npcUniqueId;
        internal int npcTypeId;
        public DamageHandler.Damage damage;
        internal Vector3 lookAtPosition;
        internal string itemName;
        internal float time;
        internal int sfxId;
        internal string actions;
        /// <summary>
        /// Called with a null argument array when a CallMethod entry fires.
        /// </summary>
        public System.Action<object[]> methodToCall;
        public EasyAnimator animator;
    }

    public enum ActionType {
        PlayAnimation, ChatBubble, ChatBoxMessage, PlayGfx, InteractWithNpc, SpawnNpc, PlayGfxLookAt, TakeDamage,
        ShowTemporaryHandItem, PlaySfx2D, RemoveNpc, Action, CallMethod
    }

    public List<DelayedAction> delayedActions = new List<DelayedAction>();

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// Returns the same object, so the caller can keep adjusting it after queuing.
    /// </summary>
    public DelayedAction AddAction(DelayedAction a) {
        delayedActions.Add(a);
        return a;
    }

    private void Update() {
        for (int i = 0; i < delayedActions.Count; i++) {
            var a = delayedActions[i];
            if (a != null) {
                a.timer -= 1 * Time.deltaTime;
                if (a.timer <= 0) {
                    EndAction(a);
                }
            }
        }
    }

    private void EndAction(DelayedAction a) {
        if (a.actionType == ActionType.PlayAnimation) {
            if (a.unit != null) {
                // A unit takes precedence over a bare animator when both are set.
                a.unit.animations.PlayAnimation(a.animationId, 1f, true);
            } else if (a.animator != null) {
                a.animator.PlayAnimation(a.animationId);
            }
        } else if (a.actionType == ActionType.ChatBubble) {
            UI_NPCChatBubbles.instance.AddChatBubble(a.chat, a.transform, true);
        } else if (a.actionType == ActionType.PlayGfx) {
            GFXHandler.instance.PlayEffect(a.gfxId, a.position);
        } else if (a.actionType == ActionType.PlayGfxLookAt) {
            GFXHandler.instance.PlayEffectLookAt(a.gfxId, a.position, a.lookAtPosition);
        } else if (a.actionType == ActionType.InteractWithNpc) {
            // If dialogue is already open, the interaction is dropped, because the entry is
            // removed below either way.
            if (!DialogueHandler.instance.dialogueActive) {
                NPC npc = NPCHandler.instance.GetNpcByTypeId(a.npcTypeId);
                if (npc != null) {
                    NPCHandler.instance.InteractWithNpc(npc);
                }
            }
        } else if (a.actionType == ActionType.ChatBoxMessage) {
            UI_Chatbox.instance.AddChatMessage(a.chat, UI_Chatbox.MessageType.gameplay);
        } else if (a.actionType == ActionType.SpawnNpc) {
            NPCHandler.instance.SpawnNpc(a.npcTypeId, a.position);
        } else if (a.actionType == ActionType.TakeDamage) {
            if (a.unit != null) {
                a.unit.TakeDamage(a.damage);
            }
        } else if (a.actionType == ActionType.ShowTemporaryHandItem) {
            // Like the other unit actions, this one is skipped when the unit is gone.
            if (a.unit != null) {
                a.unit.ShowTemporaryHandItem(a.itemName, a.time);
            }
        } else if (a.actionType == ActionType.PlaySfx2D) {
            AudioHandler.instance.Play2DSound(a.sfxId);
        } else if (a.actionType == ActionType.RemoveNpc) {
            NPCHandler.instance.RemoveNpc(a.npcUniqueId);
        } else if (a.actionType == ActionType.Action) {
            // Parses the actions string into CBActions and executes them straight away.
            CBActions.instance.ExecuteCBActions(CBActions.instance.CreateCBActions(a.actions));
        } else if (a.actionType == ActionType.CallMethod) {
            if (a.methodToCall != null) {
                a.methodToCall(null);
            }
        }
        // Removal follows every action type, so an action whose target is missing is discarded
        // rather than retried.
        delayedActions.Remove(a);
    }
}
