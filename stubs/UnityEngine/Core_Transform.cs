// Stand-in for the UnityEngine engine: Transform and RectTransform (hierarchy, local and world placement), written from src/'s calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp = Vector3.zero, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        // A RectTransform keeps its place from its anchors instead (below).
        internal virtual Vector3 LocalPos { get => lp; set => lp = value; }
        public Vector3 localPosition { get => LocalPos; set => LocalPos = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position { get => parentT == null ? LocalPos : parentT.TransformPoint(LocalPos); set => LocalPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        public Quaternion rotation { get => parentT == null ? lr : parentT.rotation * lr; set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = LocalPos + lr * Vector3.Scale(ls, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - LocalPos), ls);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
        public void Translate(Vector3 translation) => position += rotation * translation;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Every root transform reports sibling index 0 in this stub, and setting its index does
        /// nothing. Unity instead orders root objects among the scene's roots, and SetSiblingIndex
        /// moves a root within that order.
        /// </summary>
        public int GetSiblingIndex() => parentT == null ? 0 : parentT.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            var list = parentT.children;
            list.Remove(this);
            list.Insert(System.Math.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == (object)p) return true; return false; }
        /// <summary>
        /// This stub enumerates a copy of the child list taken when the loop starts, so reparenting
        /// or removing children inside a foreach still visits each original child once. Unity's
        /// enumerator reads the live child list by index, so the same changes can skip children
        /// there.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (!p) p = null;
            if (p == (object)parentT || (p != null && p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            GameObject g = gameObject;
            bool before = g.activeInHierarchy;
            string scene = root.gameObject.sceneName;
            Detach();
            parentT = p;
            p?.children.Add(this);
            if (p == null) g.sceneName = scene;
            if (worldPositionStays) { position = wp; rotation = wr; ls = p == null ? ws : Div(ws, p.lossyScale); }
            if (before != g.activeInHierarchy) g.Propagate(!before);
        }

        internal void Detach()
        {
            parentT?.children.Remove(this);
            parentT = null;
        }

        internal virtual void CopyFrom(Transform t) { LocalPos = t.LocalPos; lr = t.lr; ls = t.ls; }
    }

    // Every GameObject here gets a RectTransform, so UI code that casts or asks for one always finds it.
    public sealed class RectTransform : Transform
    {
        Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// This is a public field in the stub, where Unity has a property. Code that assigns to
        /// sizeDelta.x directly compiles here but not against Unity.
        /// </summary>
        public Vector2 sizeDelta = new Vector2(100, 100);

        // The pivot's offset from its anchor reference point in the parent's rect: the place moves
        // with the parent's rect, as the engine's layout does. Changing the anchors or the pivot
        // keeps the anchored position, so the rect moves.
        Vector2 anchored;
        float z;
        public Vector2 anchorMin { get => min; set => min = value; }
        public Vector2 anchorMax { get => max; set => max = value; }
        public Vector2 pivot { get => piv; set => piv = value; }
        public Vector2 anchoredPosition { get => anchored; set => anchored = value; }

        internal override Vector3 LocalPos
        {
            get { Vector2 p = AnchorReference() + anchored; return new Vector3(p.x, p.y, z); }
            set { anchored = (Vector2)value - AnchorReference(); z = value.z; }
        }

        Vector2 AnchorReference()
        {
            if (!(parentT is RectTransform p) || (min == max && p.piv == min)) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.xMin + r.width * Mathf.Lerp(min.x, max.x, piv.x), r.yMin + r.height * Mathf.Lerp(min.y, max.y, piv.y));
        }
        public Vector3 anchoredPosition3D { get => new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); } }

        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y));
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parentT is RectTransform p)
                {
                    Vector2 ps = p.rect.size;
                    size += new Vector2((anchorMax.x - anchorMin.x) * ps.x, (anchorMax.y - anchorMin.y) * ps.y);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>
        /// A null array or one with fewer than four elements throws here. Unity instead logs an
        /// error and returns without touching the array.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) { min = r.min; max = r.max; piv = r.piv; sizeDelta = r.sizeDelta; anchored = r.anchored; z = r.z; }
        }
    }
}
