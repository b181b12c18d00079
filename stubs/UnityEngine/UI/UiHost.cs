// Stand-in for the UnityEngine engine: the host's mouse and keyboard on the UI (what a player's
// clicks and typing would do), and the list of what the UI shows. The start program calls it.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UiHost
    {
        // Clicks the object as the mouse button would: the pointer moves onto its topmost raycast
        // target's centre, then down, up and click go to the handlers there or above it.
        public static void Click(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (go == null || !go.activeInHierarchy) return;
            GameObject target = RaycastTarget(go) ?? go;
            Press(target, ScreenRect(target).center, button);
        }

        static void Press(GameObject target, Vector2 at, PointerEventData.InputButton button)
        {
            EngineHost.SetMousePosition(at);
            var data = new PointerEventData(EventSystem.current) { button = button, position = at };
            MovePointer(target, data);

            EventSystem es = EventSystem.current;
            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != es.currentSelectedGameObject) es.SetSelectedGameObject(null);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (pressed == null) pressed = clickHandler;
            if (pressed != null) ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            if (clickHandler != null && target.activeInHierarchy) ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
        }

        // Moves the mouse to a screen point: the pointer leaves what it was over and enters the
        // topmost raycast target there. Returns that target, or null where no UI is.
        public static GameObject Point(Vector2 at)
        {
            EngineHost.SetMousePosition(at);
            var hits = Hits(at, null);
            GameObject top = hits.Count > 0 ? hits[0] : null;
            MovePointer(top, new PointerEventData(EventSystem.current) { position = at });
            return top;
        }

        // Clicks at a screen point; false where no UI is there (the world's input takes it).
        public static bool ClickAt(Vector2 at, PointerEventData.InputButton button)
        {
            GameObject top = Point(at);
            if (top == null) return false;
            Press(top, at, button);
            return true;
        }

        // Drags with the left button from one screen point to another: down and begin-drag at the
        // first, the drag and the pointer's move to the second, then up and end-drag there.
        public static bool Drag(Vector2 from, Vector2 to)
        {
            GameObject start = Point(from);
            if (start == null) return false;
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = from };
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(start, data, ExecuteEvents.pointerDownHandler);
            GameObject dragged = ExecuteEvents.GetEventHandler<IDragHandler>(start);
            if (dragged != null) ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
            data.position = to;
            Point(to);
            if (dragged != null) ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
            if (pressed != null) ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            if (dragged != null) ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
            return true;
        }

        // Clicks the first clickable whose label (its own text or a child's) is the given text, or
        // else contains it; buttons come before other clickables, draggables last, then the
        // immediate-mode GUI's buttons (pressed in the next frame's OnGUI). Returns false when there
        // is none.
        public static bool ClickLabel(string label, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            GameObject found = null;
            label = OneLine(label ?? "");
            if (label.Length == 0) return false;
            var texts = VisibleTexts();
            for (int pass = 0; pass < 2 && found == null; pass++)
            {
                int best = 3;
                foreach (Text t in texts)
                {
                    string s = OneLine(t.shownText);
                    if (!(pass == 0 ? string.Equals(s, label, StringComparison.OrdinalIgnoreCase) : s.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0)) continue;
                    GameObject c = ClickableOf(t);
                    if (c != null && Rank(c) < best) { best = Rank(c); found = c; }
                }
            }
            if (found == null) return button == PointerEventData.InputButton.Left && GUI.ClickLabel(label);
            Click(found, button);
            return true;
        }

        // Types into the input field that has the keyboard, then presses Return (the key reads as
        // down in the next frame).
        public static bool Type(string text)
        {
            InputField f = InputField.keyboardFocus;
            if (f == null || !f.isFocused) return false;
            string s = f.allSelected && text.Length > 0 ? "" : f.text;
            f.allSelected = false;
            foreach (char c in text)
                if (c != '\r' && (c != '\n' || f.lineType != InputField.LineType.SingleLine) && (f.characterLimit <= 0 || s.Length < f.characterLimit))
                    f.text = s += c;
            if (f.lineType != InputField.LineType.MultiLineNewline) f.DeactivateInputField();
            else if (f.characterLimit <= 0 || s.Length < f.characterLimit) f.text = s + "\n";
            EngineHost.PressKey(KeyCode.Return);
            return true;
        }

        // The visible UI in hierarchy order: each line of each shown text, a clickable's label on
        // one line in brackets, then the immediate-mode GUI's texts and buttons. With points, a
        // clickable's screen point follows its label, and a clickable with no text comes in its
        // place in the hierarchy under its object's name and the first image on it (a slider with
        // its value and its track's x range).
        public static List<string> ScreenLines(bool points = false)
        {
            var lines = new List<string>();
            var shown = Visible();
            var labelled = new HashSet<GameObject>();
            foreach (Graphic g in shown)
                if (g is Text t && Shown(t) && ClickableOf(t) is GameObject c && Rank(c) < 2 && OneLine(t.shownText).Length > 0) labelled.Add(c);
            var listed = new HashSet<GameObject>(labelled);
            foreach (Graphic g in shown)
            {
                if (g is Text t && Shown(t))
                {
                    GameObject c = ClickableOf(t);
                    if (c == null || Rank(c) >= 2) { foreach (string line in t.shownText.Split('\n')) if (line.Trim().Length > 0) lines.Add(line.Trim()); }
                    else if (OneLine(t.shownText).Length > 0) lines.Add("[" + OneLine(t.shownText) + "]" + (points ? At(RaycastTarget(c) ?? c) : ""));
                }
                if (!points || !Raycastable(g.gameObject) || UnderLabelled(g.gameObject, labelled)) continue;
                GameObject h = HandlerOf(g.gameObject);
                if (h == null || !listed.Add(h)) continue;
                if (h.GetComponent<Slider>() is Slider sl)
                {
                    Rect r = ScreenRect(sl.handleRect != null && sl.handleRect.parent != null ? sl.handleRect.parent.gameObject : h);
                    lines.Add("[Slider " + sl.value.ToString("0.##", CultureInfo.InvariantCulture) + " (" + sl.minValue + " to " + sl.maxValue + ")] @" + Mathf.RoundToInt(r.xMin) + "-" + Mathf.RoundToInt(r.xMax) + "," + Mathf.RoundToInt(r.center.y));
                }
                else lines.Add("[" + h.name.Trim() + Icon(h) + "]" + At(g.gameObject));
            }
            lines.AddRange(GUI.shown);
            return lines;
        }

        static string At(GameObject g)
        {
            Vector2 p = ScreenRect(g).center;
            return " @" + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y);
        }

        // The first image shown on a clickable (on the button that holds it, if it is a button's
        // background), which tells icons apart.
        static string Icon(GameObject h)
        {
            Transform on = h.transform.parent != null && h.transform.parent.GetComponent<Selectable>() != null ? h.transform.parent : h.transform;
            foreach (Image i in on.GetComponentsInChildren<Image>())
                if (i.gameObject != h && i.isActiveAndEnabled && !i.raycastTarget) return " " + i.name.Trim();
            return "";
        }

        // The clickable (or pointer target) that takes the pointer on the raycast target, if any.
        static GameObject HandlerOf(GameObject target)
        {
            GameObject h = ExecuteEvents.GetEventHandler<IPointerDownHandler>(target) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target)
                ?? ExecuteEvents.GetEventHandler<IPointerUpHandler>(target) ?? ExecuteEvents.GetEventHandler<IPointerEnterHandler>(target);
            Selectable sel = h != null ? h.GetComponent<Selectable>() : null;
            return sel != null && !sel.IsInteractable() ? null : h;
        }

        // Whether the raycast target belongs to a labelled clickable (is it or is below it).
        static bool UnderLabelled(GameObject g, HashSet<GameObject> labelled)
        {
            for (Transform t = g.transform; t != null; t = t.parent) if (labelled.Contains(t.gameObject)) return true;
            return false;
        }

        // The screen rectangle of an object's RectTransform.
        static Rect ScreenRect(GameObject go)
        {
            var c = new Vector3[4];
            ((RectTransform)go.transform).GetWorldCorners(c);
            Canvas canvas = go.GetComponentInParent<Canvas>();
            Camera cam = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            Vector2 a = RectTransformUtility.WorldToScreenPoint(cam, c[0]), b = RectTransformUtility.WorldToScreenPoint(cam, c[2]);
            return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }

        // The raycast targets under a screen point (on the canvas below the given object, or on
        // all), topmost (drawn last) first.
        internal static List<GameObject> Hits(Vector2 at, Transform under)
        {
            var hits = new List<GameObject>();
            foreach (Graphic g in Visible())
                if (Raycastable(g.gameObject) && (under == null || g.transform.IsChildOf(under)) && ScreenRect(g.gameObject).Contains(at)) hits.Insert(0, g.gameObject);
            return hits;
        }

        static string OneLine(string s) => string.Join(" ", s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));

        static void MovePointer(GameObject target, PointerEventData data)
        {
            var oldChain = Chain(EventSystem.hovered);
            var newChain = Chain(target);
            foreach (GameObject g in oldChain) if (!newChain.Contains(g)) ExecuteEvents.Execute(g, data, ExecuteEvents.pointerExitHandler);
            EventSystem.hovered = target;
            EventSystem.hoveredAt = Input.mousePosition;
            foreach (GameObject g in newChain) if (!oldChain.Contains(g)) ExecuteEvents.Execute(g, data, ExecuteEvents.pointerEnterHandler);
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            if (go != null) for (Transform t = go.transform; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }

        static bool Raycastable(GameObject go)
        {
            Graphic g = go.GetComponent<Graphic>();
            return g != null && g.raycastTarget && g.isActiveAndEnabled;
        }

        // The object's own raycast graphic, or else the first one below it.
        static GameObject RaycastTarget(GameObject go)
        {
            if (Raycastable(go)) return go;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Transform c = go.transform.GetChild(i);
                if (!c.gameObject.activeInHierarchy) continue;
                GameObject hit = RaycastTarget(c.gameObject);
                if (hit != null) return hit;
            }
            return null;
        }

        static int Rank(GameObject go) => go.GetComponent<Selectable>() != null ? 0 : ExecuteEvents.CanHandleEvent<IBeginDragHandler>(go) ? 2 : 1;

        // A text labels the clickable it sits on: its own object, its parent or its grandparent.
        // A button that is not interactable takes the click and does nothing.
        static GameObject ClickableOf(Text t)
        {
            Transform tr = t.transform;
            for (int up = 0; up < 3 && tr != null; up++, tr = tr.parent)
            {
                GameObject go = tr.gameObject;
                Selectable sel = go.GetComponent<Selectable>();
                if (sel is Slider || sel is Scrollbar) continue;
                if (sel != null && sel.isActiveAndEnabled) return sel.IsInteractable() ? go : null;
                if (ExecuteEvents.CanHandleEvent<IPointerClickHandler>(go) || ExecuteEvents.CanHandleEvent<IPointerDownHandler>(go) || ExecuteEvents.CanHandleEvent<IPointerUpHandler>(go)) return go;
            }
            return null;
        }

        static List<Text> VisibleTexts() => Visible().FindAll(g => g is Text t && Shown(t)).ConvertAll(g => (Text)g);

        static bool Shown(Text text) => text.enabled && text.color.a > 0.01f && (text.GetComponent<CanvasRenderer>() == null || text.GetComponent<CanvasRenderer>().GetAlpha() > 0.01f);

        // The texts and the raycast targets on canvases of the active objects, in hierarchy order.
        static List<Graphic> Visible()
        {
            var found = new List<Graphic>();
            foreach (GameObject root in Roots()) Collect(root.transform, found, false);
            return found;
        }

        static void Collect(Transform t, List<Graphic> found, bool onCanvas)
        {
            if (!t.gameObject.activeSelf) return;
            onCanvas |= t.GetComponent<Canvas>() != null;
            Graphic g = t.GetComponent<Graphic>();
            if (g != null && (g is Text || onCanvas && Raycastable(t.gameObject))) found.Add(g);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), found, onCanvas);
        }

        // The root objects in the order they were made.
        static IEnumerable<GameObject> Roots()
        {
            var roots = new List<GameObject>();
            foreach (Transform t in Object.FindObjectsOfType<Transform>())
                if (t.parent == null) roots.Add(t.gameObject);
            return roots;
        }
    }
}
