// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, positions from parents' positions and scales, z-rotation as Euler angles).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();
        internal Vector3 lpos, lscale = Vector3.one, leuler;
        [NonSerialized] Vector3 wpos, wscale;
        [NonSerialized] bool dirty = true;   // world position/scale stale; a dirty transform's children are dirty too

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        /// <summary>
        /// A root gives 0 here; Unity gives a root its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentT == null ? 0 : parentT.kids.IndexOf(this);
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        /// <summary>Enumerates a snapshot of the children, so destroying or moving them while looping is safe.</summary>
        public IEnumerator GetEnumerator() => new List<Transform>(kids).GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p != null && p.IsChildOf(this)) throw new InvalidOperationException("Cannot parent a transform to its own child.");
            Vector3 wp = position, ws = lossyScale, we = WorldEuler;
            parentT?.kids.Remove(this);
            parentT = p;
            p?.kids.Add(this);
            Moved();
            if (worldPositionStays)
            {
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                position = wp;
                leuler = Quaternion.Wrap(we - (p == null ? Vector3.zero : p.WorldEuler));
            }
            if (p != null && p.go.prefab && !go.prefab) go.SetPrefab(true);
            EngineHost.Refresh(go);
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Vector3 localPosition { get => lpos; set { lpos = value; Moved(); } }
        public Vector3 localScale { get => lscale; set { lscale = value; Moved(); } }
        public Vector3 lossyScale { get { Clean(); return wscale; } }
        /// <summary>World position: parents' positions and scales applied, rotation ignored.</summary>
        public Vector3 position
        {
            get { Clean(); return wpos; }
            set
            {
                if (parentT == null) lpos = value;
                else
                {
                    Vector3 d = value - parentT.position, s = parentT.lossyScale;
                    lpos = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
                }
                Moved();
            }
        }

        void Moved()
        {
            if (dirty) return;
            dirty = true;
            foreach (Transform k in kids) k.Moved();
        }

        void Clean()
        {
            if (!dirty) return;
            // A parent's rotation never turns its children's offsets here, while Unity rotates
            // each child's local position by its parent's rotation.
            if (parentT == null) { wpos = lpos; wscale = lscale; }
            else { parentT.Clean(); wpos = parentT.wpos + Vector3.Scale(parentT.wscale, lpos); wscale = Vector3.Scale(parentT.wscale, lscale); }
            dirty = false;
        }

        internal override void AfterClone() { dirty = false; Moved(); }

        Vector3 WorldEuler => parentT == null ? leuler : parentT.WorldEuler + leuler;
        public Vector3 localEulerAngles { get => Quaternion.Wrap(leuler); set => leuler = Quaternion.Wrap(value); }
        public Vector3 eulerAngles
        {
            get => Quaternion.Wrap(WorldEuler);
            set => leuler = Quaternion.Wrap(value - (parentT == null ? Vector3.zero : parentT.WorldEuler));
        }
        public Quaternion localRotation { get => Quaternion.Euler(leuler); set => leuler = value.e; }
        public Quaternion rotation { get => Quaternion.Euler(WorldEuler); set => eulerAngles = value.e; }
        public void Rotate(Vector3 eulers) => leuler = Quaternion.Wrap(leuler + eulers);

        /// <summary>Swaps this Transform for a RectTransform with the same place in the hierarchy.</summary>
        internal void BecomeRect()
        {
            Moved();
            var r = new RectTransform { parentT = parentT, kids = kids, lpos = lpos, lscale = lscale, leuler = leuler, go = go };
            if (parentT != null) parentT.kids[parentT.kids.IndexOf(this)] = r;
            foreach (Transform k in kids) k.parentT = r;
            go.comps[go.comps.IndexOf(this)] = r;
            go.tr = r;
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The same value as localPosition here; in Unity the two differ unless the anchors meet at
        /// the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }
}
