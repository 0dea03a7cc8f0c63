// Stand-in for Unity's Transform and RectTransform: parent/child tree, local and world position/rotation/scale, rect layout values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 lp = Vector3.zero;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        protected Transform() { }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? r : parentT.TransformPoint(r);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            Vector3 q = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        // Both in the object's own axes (Space.Self), as Unity's defaults.
        public void Translate(Vector3 v) { position = position + rotation * v; }
        public void Rotate(Vector3 eulers) { lr = lr * Quaternion.Euler(eulers); }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.destroyed) p = null;
            for (Transform t = p; t != null; t = t.parentT) if (t == this) return;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            Attach(p, -1);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool now = go.activeInHierarchy;
            if (was != now) { if (now) Life.Activate(go); else Life.Deactivate(go); }
        }

        // Raw tree change without activation messages.
        internal void Attach(Transform p, int index)
        {
            if (parentT != null) parentT.children.Remove(this);
            else EngineLoop.roots.Remove(go);
            parentT = p;
            List<Transform> list = p != null ? p.children : null;
            if (list != null) { if (index < 0 || index > list.Count) list.Add(this); else list.Insert(index, this); }
            else if (!go.destroyed) EngineLoop.roots.Add(go);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = parentT?.children;
            // A root object keeps its place, since only a parent's child list is reordered,
            // whereas Unity reorders root objects in the scene too.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        internal virtual void CopyFrom(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }

        // AddComponent<RectTransform> on a plain object: the transform becomes a RectTransform in place.
        internal void ReplaceWithRect()
        {
            RectTransform r = (RectTransform)Create(typeof(RectTransform), go);
            r.CopyFrom(this);
            r.parentT = parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = r;
            r.children = children;
            foreach (Transform c in children) c.parentT = r;
            children = new List<Transform>();
            parentT = null;
            go.comps[0] = r;
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// anchoredPosition is the x and y of localPosition, measured from the parent's pivot,
        /// whereas Unity measures it from the anchor reference point, and the two agree only when
        /// the anchors meet at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get { return new Vector2(lp.x, lp.y); } set { lp = new Vector3(value.x, value.y, lp.z); } }
        public Vector3 anchoredPosition3D { get { return lp; } set { lp = value; } }

        /// <summary>
        /// The size is sizeDelta alone, placed around the pivot, so sizeDelta (200,100) and pivot
        /// (0.5,0.5) give x -100, y -50, width 200 and height 100, whereas in Unity the size also
        /// adds the span between the anchors.
        /// </summary>
        public Rect rect { get { Vector2 s = sizeDelta; return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y); } }

        public Vector2 offsetMin
        {
            // Offsets here are corners relative to the parent's pivot, as anchoredPosition is,
            // whereas Unity measures them from the anchors.
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            if (s is RectTransform r) { sizeDelta = r.sizeDelta; pivot = r.pivot; }
        }
    }
}
