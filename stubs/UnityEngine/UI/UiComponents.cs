// Stand-in for the UnityEngine engine: UnityEngine.UI components. They keep their values; the
// behaviour that code can observe (events, focus, value clamping, text sizes) runs for real.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        public bool raycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public virtual Material materialForRendering => material;
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        public bool preserveAspect;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;

        static readonly Regex tags = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>");

        // The text as drawn: rich-text tags are not shown.
        public string shownText => supportRichText ? tags.Replace(m_Text, "") : m_Text;

        // Plain estimates: a character is half the font size wide, a line 1.15 font sizes high.
        float CharWidth => fontSize * 0.5f;

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in shownText.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * CharWidth;
            }
        }

        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in shownText.Split('\n'))
                    lines += horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f ? Math.Max(1, (int)Math.Ceiling(line.Length * CharWidth / width)) : 1;
                return lines * fontSize * 1.15f;
            }
        }
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic = true;
    }

    public class LayoutElement : UIBehaviour { }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
    }

    public class Selectable : UIBehaviour, ISelectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public bool interactable = true;
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.white, colorMultiplier = 1f };
        public SpriteState spriteState;
        public Graphic targetGraphic;

        /// <summary>
        /// Only the interactable field counts; Unity also returns false when a CanvasGroup above
        /// blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() => interactable;

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public Direction direction;
        public RectTransform handleRect;
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(float input) { Set(input, false); }

        // A press or drag of the left button sets the value where the pointer is along the handle's
        // slide area (the slider's own rect when it has no handle).
        public virtual void OnPointerDown(PointerEventData eventData) { FromPointer(eventData); }
        public virtual void OnDrag(PointerEventData eventData) { FromPointer(eventData); }

        void FromPointer(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            var area = (handleRect != null && handleRect.parent is RectTransform p ? p : transform) as RectTransform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, null, out Vector2 local);
            Rect r = area.rect;
            bool vertical = direction == Direction.BottomToTop || direction == Direction.TopToBottom;
            // Pressing on the handle moves the value to the pointer at once; Unity keeps the
            // offset from the handle's centre so the value does not jump.
            float t = vertical ? (local.y - r.y) / r.height : (local.x - r.x) / r.width;
            if (direction == Direction.RightToLeft || direction == Direction.TopToBottom) t = 1f - t;
            value = Mathf.Lerp(m_MinValue, m_MaxValue, Mathf.Clamp01(t));
        }

        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = MathF.Round(v);
            if (v == m_Value) return;
            // Only the number changes; Unity also moves the handle and fill rects to show the new
            // value.
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        public Direction direction;
        public RectTransform handleRect;
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }

        public RectTransform content;
        public bool horizontal = true, vertical = true, inertia = true;
        public float scrollSensitivity = 1f;
        public MovementType movementType = MovementType.Elastic;
        public ScrollbarVisibility verticalScrollbarVisibility;
        public Scrollbar verticalScrollbar;

        /// <summary>
        /// These drag handlers do nothing, so content never moves; Unity's ScrollRect drags its
        /// content with the pointer.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class InputField : Selectable, IPointerDownHandler, IDeselectHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        public ContentType contentType;
        public LineType lineType;
        public int characterLimit;
        public int caretWidth = 1;
        public Text textComponent;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        [SerializeField] string m_Text = "";
        bool focused;
        // Focusing selects the whole text, so the first typed character replaces it.
        internal bool allSelected;

        // The field that has the keyboard: the last one activated, while it stays focused.
        internal static InputField keyboardFocus;

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                // contentType filters no characters here; Unity drops characters that an
                // IntegerNumber, DecimalNumber, Alphanumeric or similar content type rejects.
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (lineType == LineType.SingleLine) v = v.Replace("\n", "").Replace("\r", "");
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', v.Length) : v;
                onValueChanged.Invoke(v);
            }
        }

        public bool isFocused => focused && isActiveAndEnabled;

        public void ActivateInputField()
        {
            if (focused || !IsActive() || !IsInteractable()) return;
            if (keyboardFocus != null && keyboardFocus != this) keyboardFocus.DeactivateInputField();
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
            // Focus takes effect at once; Unity only flags the field and focuses it in its next
            // LateUpdate, so isFocused stays false until then.
            focused = true;
            allSelected = true;
            keyboardFocus = this;
        }

        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            if (keyboardFocus == this) keyboardFocus = null;
            onEndEdit.Invoke(m_Text);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsInteractable()) return;
            ActivateInputField();
        }

        public virtual void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
        void OnDisable() { DeactivateInputField(); }

        // Backspace removes the last character, or the whole text while it is all selected.
        void LateUpdate()
        {
            // Only Backspace edits here; Unity's field also inserts typed characters and handles
            // caret and selection keys.
            if (!isFocused || !Input.GetKeyDown(KeyCode.Backspace)) return;
            text = allSelected || m_Text.Length == 0 ? "" : m_Text.Substring(0, m_Text.Length - 1);
            allSelected = false;
        }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        // The raycast targets on this canvas under the pointer's position, topmost first.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (GameObject g in UiHost.Hits(eventData.position, transform)) resultAppendList.Add(new RaycastResult { gameObject = g });
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        [SerializeField] ScaleMode m_UiScaleMode;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] float m_MatchWidthOrHeight;
        public ScaleMode uiScaleMode { get => m_UiScaleMode; set { m_UiScaleMode = value; Handle(); } }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set { m_ReferenceResolution = value; Handle(); } }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set { m_MatchWidthOrHeight = value; Handle(); } }

        void Update() { Handle(); }

        // An overlay canvas covers the screen: its rect is the screen size divided by the scale.
        void Handle()
        {
            var rt = transform as RectTransform;
            var canvas = GetComponent<Canvas>();
            if (rt == null || canvas == null || canvas.renderMode == RenderMode.WorldSpace) return;
            float w = Screen.width, h = Screen.height, scale = 1f;
            // ConstantPhysicalSize keeps a scale of 1 here; Unity derives that scale from the
            // screen DPI.
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f)
                scale = MathF.Pow(2f, Mathf.Lerp(MathF.Log2(w / m_ReferenceResolution.x), MathF.Log2(h / m_ReferenceResolution.y), m_MatchWidthOrHeight));
            // The rect, scale and position are written directly; Unity's CanvasScaler only sets
            // the canvas scaleFactor, and the Canvas sizes its own rect.
            rt.sizeDelta = new Vector2(w / scale, h / scale);
            rt.localScale = new Vector3(scale, scale, scale);
            rt.position = new Vector3(w * 0.5f, h * 0.5f, 0f);
        }
    }
}
