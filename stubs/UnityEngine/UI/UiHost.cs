// Stand-in for the UnityEngine engine: the host's mouse and keyboard on the UI (what a player's
// clicks and typing would do), and the list of what the UI shows. The start program calls it.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UiHost
    {
        // Clicks the object as the left mouse button would: the pointer moves onto its topmost
        // raycast target, then down, up and click go to the handlers there or above it.
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            GameObject target = RaycastTarget(go) ?? go;
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = Input.mousePosition };
            if (target.transform is RectTransform rt) data.position = RectTransformUtility.WorldToScreenPoint(null, rt.TransformPoint(rt.rect.center));
            MovePointer(target, data);

            EventSystem es = EventSystem.current;
            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != es.currentSelectedGameObject) es.SetSelectedGameObject(null);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (pressed == null) pressed = clickHandler;
            if (pressed != null) ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            if (clickHandler != null && target.activeInHierarchy) ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
        }

        // Clicks the first clickable whose label (its own text or a child's) is the given text, or
        // else contains it; buttons come before other clickables, draggables last. Returns false
        // when there is none.
        public static bool ClickLabel(string label)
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
            if (found == null) return false;
            Click(found);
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
        // one line in brackets.
        public static List<string> ScreenLines()
        {
            var lines = new List<string>();
            foreach (Text t in VisibleTexts())
            {
                GameObject c = ClickableOf(t);
                if (c != null && Rank(c) < 2) { if (OneLine(t.shownText).Length > 0) lines.Add("[" + OneLine(t.shownText) + "]"); }
                else foreach (string line in t.shownText.Split('\n')) if (line.Trim().Length > 0) lines.Add(line.Trim());
            }
            return lines;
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
                if (sel != null && sel.isActiveAndEnabled && !(sel is Slider || sel is Scrollbar)) return sel.IsInteractable() ? go : null;
                if (ExecuteEvents.CanHandleEvent<IPointerClickHandler>(go) || ExecuteEvents.CanHandleEvent<IPointerDownHandler>(go) || ExecuteEvents.CanHandleEvent<IPointerUpHandler>(go)) return go;
            }
            return null;
        }

        static List<Text> VisibleTexts()
        {
            var texts = new List<Text>();
            foreach (GameObject root in Roots()) Collect(root.transform, texts);
            return texts;
        }

        static void Collect(Transform t, List<Text> texts)
        {
            if (!t.gameObject.activeSelf) return;
            Text text = t.GetComponent<Text>();
            if (text != null && text.enabled && text.color.a > 0.01f && (t.GetComponent<CanvasRenderer>() == null || t.GetComponent<CanvasRenderer>().GetAlpha() > 0.01f)) texts.Add(text);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), texts);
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
