/*
 * Drives keyboard and controller menu navigation over the active LUI_NavGroup from Update. Each
 * frame it records any controller axis or button input, and stops while
 * KeyboardInputs.changingInputs is set. It reselects the group default when the selection is
 * missing or unavailable. It then moves on a fresh up or down press, or on auto-repeat while held.
 * Return, keypad Enter or controller button 0 submits. The selection is kept apart from its
 * highlight: item Select and Deselect are called only while controller input is recent.
 */
using UnityEngine;

namespace LUI
{
    public class LUI_NavigationManager : MonoBehaviour
    {
        public static LUI_NavigationManager instance;

        public LUI_NavGroup activeGroup;
        public LUI_NavItem selectedItem;
        /// <summary>
        /// Seconds a held direction waits before the first repeat. Later repeats use repeatDelay.
        /// Holding for 0.6 s moves at 0, 0.35, 0.47 and 0.59 s of unscaled time.
        /// </summary>
        public float initialRepeatDelay = 0.35f;
        public float repeatDelay = 0.12f;
        /// <summary>
        /// The same threshold decides held directions and what counts as controller activity.
        /// </summary>
        public float axisDeadZone = 0.55f;
        /// <summary>
        /// Seconds after the last controller input during which the selection highlight stays on.
        /// </summary>
        public float controllerRecentDuration = 20f;

        private float repeatTimer;
        private Vector2 heldDirection;
        /// <summary>
        /// Tracks whether Select has been called on the current item, so that Select and Deselect
        /// are each called once per change.
        /// </summary>
        private bool selectedItemVisualsActive;
        /// <summary>
        /// Negative infinity makes ControllerInputRecent false until the first controller input.
        /// </summary>
        private float lastControllerInputTime = float.NegativeInfinity;

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            // Done before the early returns, so controller activity is recorded even while
            // navigation is paused.
            UpdateControllerInputTime();

            if (KeyboardInputs.instance != null && KeyboardInputs.instance.changingInputs)
            {
                return;
            }

            if (activeGroup == null)
            {
                SetSelectedItemVisualsActive(false);
                return;
            }

            if (selectedItem == null || !selectedItem.IsAvailable())
            {
                // Covers a first frame, and an item that was disabled or removed while selected.
                Select(activeGroup.GetDefault());
            }

            UpdateSelectedItemVisualState();

            Vector2 direction;
            if (TryReadDirectionDown(out direction))
            {
                Move(direction);
                heldDirection = direction;
                // A fresh press moves at once and starts the initial delay.
                repeatTimer = initialRepeatDelay;
            }
            else if (TryReadHeldDirection(out direction))
            {
                // A held direction that differs from the last one restarts the initial delay
                // without moving.
                if (direction != heldDirection)
                {
                    heldDirection = direction;
                    repeatTimer = initialRepeatDelay;
                }
                else
                {
                    // Unscaled time keeps repeats working while the game's time scale is zero.
                    repeatTimer -= Time.unscaledDeltaTime;
                    if (repeatTimer <= 0f)
                    {
                        Move(direction);
                        repeatTimer = repeatDelay;
                    }
                }
            }
            else
            {
                // On release, the next hold counts as a fresh press again.
                heldDirection = Vector2.zero;
                repeatTimer = 0f;
            }

            if (Input.GetKeyDown(KeyCode.Joystick1Button0) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                Submit();
            }
        }

        public void SetActiveGroup(LUI_NavGroup group)
        {
            activeGroup = group;
            // A null group clears the selection.
            Select(activeGroup != null ? activeGroup.GetDefault() : null);
        }

        public void ClearActiveGroup(LUI_NavGroup group)
        {
            // A request from a group that is no longer active is ignored, so it cannot clear its
            // replacement.
            if (activeGroup != group)
            {
                return;
            }

            if (selectedItem != null)
            {
                SetSelectedItemVisualsActive(false);
            }

            selectedItem = null;
            activeGroup = null;
        }

        public void Select(LUI_NavItem item)
        {
            // Reselecting the same item does nothing, which avoids repeated Select calls on it.
            if (selectedItem == item)
            {
                return;
            }

            if (selectedItem != null)
            {
                SetSelectedItemVisualsActive(false);
            }

            selectedItem = item;
            // Reset so that the state update below calls Select on the new item when controller
            // input is recent.
            selectedItemVisualsActive = false;
            UpdateSelectedItemVisualState();
        }

        public void Move(Vector2 direction)
        {
            if (activeGroup == null)
            {
                return;
            }

            LUI_NavItem next = activeGroup.FindBest(selectedItem, direction);
            if (next != null)
            {
                Select(next);
            }
        }

        public void Submit()
        {
            if (selectedItem != null)
            {
                selectedItem.Submit();
            }
        }

        /// <summary>
        /// Arrow keys count as presses on their own frame. An axis counts as a press only on the
        /// first frame it leaves the dead zone, which shows as heldDirection still being zero.
        /// </summary>
        private bool TryReadDirectionDown(out Vector2 direction)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                direction = Vector2.up;
                return true;
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                direction = Vector2.down;
                return true;
            }

            Vector2 heldInput;
            if (TryReadHeldDirection(out heldInput) && heldDirection == Vector2.zero)
            {
                direction = heldInput;
                return true;
            }

            direction = Vector2.zero;
            return false;
        }

        private bool TryReadHeldDirection(out Vector2 direction)
        {
            //Controller Input
            float vertical = Input.GetAxisRaw("Move Vertical");

            // "Vertical" is read only when "Move Vertical" is inside the dead zone. With 0.55, a
            // reading of -0.7 means down and 0.4 means nothing.
            if (Mathf.Abs(vertical) < axisDeadZone)
            {
                vertical = Input.GetAxisRaw("Vertical");
            }

            if (Mathf.Abs(vertical) >= axisDeadZone)
            {
                direction = vertical > 0f ? Vector2.up : Vector2.down;
                return true;
            }

            direction = Vector2.zero;
            return false;
        }

        private void UpdateSelectedItemVisualState()
        {
            // The highlight shows only for an available item during recent controller use.
            SetSelectedItemVisualsActive(selectedItem != null && selectedItem.IsAvailable() && ControllerInputRecent());
        }

        private void SetSelectedItemVisualsActive(bool active)
        {
            if (selectedItemVisualsActive == active)
            {
                return;
            }

            // With no item selected, only the flag changes.
            if (selectedItem != null)
            {
                if (active)
                {
                    selectedItem.Select();
                }
                else
                {
                    selectedItem.Deselect();
                }
            }

            selectedItemVisualsActive = active;
        }

        private bool ControllerInputRecent()
        {
            // For example, with the last input at 100 s, this is true at 119 s and false at 121 s.
            return Time.unscaledTime - lastControllerInputTime <= controllerRecentDuration;
        }

        private void UpdateControllerInputTime()
        {
            // Only controller axes and joystick buttons refresh the timer; arrow keys and Enter do
            // not.
            if (ControllerAxisActive() || ControllerButtonDown())
            {
                lastControllerInputTime = Time.unscaledTime;
            }
        }

        private bool ControllerAxisActive()
        {
            float horizontal = Input.GetAxisRaw("Move Horizontal");
            float vertical = Input.GetAxisRaw("Move Vertical");
            return Mathf.Abs(horizontal) >= axisDeadZone || Mathf.Abs(vertical) >= axisDeadZone;
        }

        private bool ControllerButtonDown()
        {
            // Checks buttons 0 to 19 of the first joystick for a press on this frame.
            return Input.GetKeyDown(KeyCode.Joystick1Button0)
                   || Input.GetKeyDown(KeyCode.Joystick1Button1)
                   || Input.GetKeyDown(KeyCode.Joystick1Button2)
                   || Input.GetKeyDown(KeyCode.Joystick1Button3)
                   || Input.GetKeyDown(KeyCode.Joystick1Button4)
                   || Input.GetKeyDown(KeyCode.Joystick1Button5)
                   || Input.GetKeyDown(KeyCode.Joystick1Button6)
                   || Input.GetKeyDown(KeyCode.Joystick1Button7)
                   || Input.GetKeyDown(KeyCode.Joystick1Button8)
                   || Input.GetKeyDown(KeyCode.Joystick1Button9)
                   || Input.GetKeyDown(KeyCode.Joystick1Button10)
                   || Input.GetKeyDown(KeyCode.Joystick1Button11)
                   || Input.GetKeyDown(KeyCode.Joystick1Button12)
                   || Input.GetKeyDown(KeyCode.Joystick1Button13)
                   || Input.GetKeyDown(KeyCode.Joystick1Button14)
                   || Input.GetKeyDown(KeyCode.Joystick1Button15)
                   || Input.GetKeyDown(KeyCode.Joystick1Button16)
                   || Input.GetKeyDown(KeyCode.Joystick1Button17)
                   || Input.GetKeyDown(KeyCode.Joystick1Button18)
                   || Input.GetKeyDown(KeyCode.Joystick1Button19);
        }
    }
}
