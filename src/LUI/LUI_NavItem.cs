/*
 * Makes a UI element a node in controller or keyboard navigation, with explicit up, down, left and
 * right neighbours. Setup stores the Unity Selectable, the graphic to highlight and an optional
 * click trigger, and it builds a hidden frame image over the graphic. Select and Deselect sync the
 * EventSystem selection with that frame's visibility, and Submit activates the item either through
 * the click trigger or through a Unity submit event. IsAvailable gates selection and submission.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LUI {
    public class LUI_NavItem : MonoBehaviour {
        /// <summary>
        /// Explicit neighbours returned by GetExplicitTarget; any of them may be null.
        /// </summary>
        public LUI_NavItem up, down, left, right;
        public Selectable unitySelectable;
        public Graphic selectionGraphic;
        public LUI_EventTrigger_MouseClick clickTrigger;

        public LUI_NavGroup group;
        public bool selectable = true;
        const string SelectionFrameTexture = "Dialogue/DialogueButtonHighlighted";
        const float SelectionFramePadding = 1f;

        /// <summary>
        /// Stays null until CreateSelectionFrame runs with a non-null graphic; Select and Deselect
        /// skip the frame when it is null.
        /// </summary>
        Image selectionFrameImage;
        RectTransform selectionFrameRect;

        public void Setup(Selectable selectableComponent, Graphic graphic, LUI_EventTrigger_MouseClick trigger) {
            unitySelectable = selectableComponent;
            selectionGraphic = graphic;
            clickTrigger = trigger;

            if (selectionGraphic != null) {
                CreateSelectionFrame();
            }
        }

        void CreateSelectionFrame() {
            // The guard makes repeated Setup calls build only one frame.
            if (selectionFrameImage != null || selectionGraphic == null) {
                return;
            }

            GameObject frameObject = new GameObject("Controller Selection Frame");
            frameObject.transform.SetParent(selectionGraphic.transform, false);
            frameObject.transform.SetAsLastSibling();

            selectionFrameRect = frameObject.AddComponent<RectTransform>();
            selectionFrameRect.localScale = Vector3.one;
            selectionFrameRect.localRotation = Quaternion.identity;
            selectionFrameRect.anchorMin = Vector2.zero;
            selectionFrameRect.anchorMax = Vector2.one;
            selectionFrameRect.pivot = new Vector2(0.5f, 0.5f);
            // Anchors 0..1 with offsets of one padding unit stretch the frame over the graphic and
            // extend it one unit past each side.
            selectionFrameRect.offsetMin = new Vector2(-SelectionFramePadding, -SelectionFramePadding);
            selectionFrameRect.offsetMax = new Vector2(SelectionFramePadding, SelectionFramePadding);

            selectionFrameImage = frameObject.AddComponent<Image>();
            selectionFrameImage.type = Image.Type.Sliced;
            // The frame does not take raycasts, so it never blocks clicks on the item beneath it.
            selectionFrameImage.raycastTarget = false;
            selectionFrameImage.color = Color.white;

            if (LUI_TextureLoader.instance != null) {
                LUI_TextureLoader.instance.LoadTexture(selectionFrameImage, SelectionFrameTexture, true);
            }

            // The frame starts hidden and only shows during Select.
            selectionFrameImage.enabled = false;
        }

        public bool IsAvailable() {
            // A missing Selectable does not block availability; only an existing one that is
            // non-interactable does.
            return selectable && gameObject.activeInHierarchy && (unitySelectable == null || unitySelectable.IsInteractable());
        }

        public void Select() {
            if (!IsAvailable()) return;

            if (EventSystem.current != null) {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }

            if (unitySelectable != null) {
                unitySelectable.Select();
            }

            if (selectionFrameImage != null) {
                selectionFrameImage.enabled = true;
                // The frame is moved to the end of its siblings so it draws over any children
                // added to the graphic after it was created.
                selectionFrameRect.SetAsLastSibling();
            }
        }

        public void Deselect() {
            // Selection is cleared only when this object holds it, so deselecting a stale item
            // does not wipe another item's selection.
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) {
                EventSystem.current.SetSelectedGameObject(null);
            }

            if (selectionFrameImage != null) {
                selectionFrameImage.enabled = false;
            }
        }

        public void Submit() {
            if (!IsAvailable()) return;

            // The click trigger takes priority, and the Selectable's submit handler runs only when
            // there is no trigger.
            if (clickTrigger != null) {
                clickTrigger.TriggerLeftClick();
                return;
            }

            if (unitySelectable != null) {
                ExecuteEvents.Execute(unitySelectable.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
            }
        }

        public LUI_NavItem GetExplicitTarget(Vector2 direction) {
            // Vertical is tested first, so a diagonal input such as (0.7, 0.7) returns up. Inputs
            // within 0.5 on both axes return null.
            if (direction.y > 0.5f) return up;
            if (direction.y < -0.5f) return down;
            if (direction.x < -0.5f) return left;
            if (direction.x > 0.5f) return right;
            return null;
        }

        public Vector2 GetCenter() {
            RectTransform rectTransform = transform as RectTransform;
            if (rectTransform == null) return transform.position;

            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // Corners 0 and 2 are bottom-left and top-right, so their midpoint is the centre in
            // world space; z is dropped.
            return (corners[0] + corners[2]) * 0.5f;
        }
    }
}
