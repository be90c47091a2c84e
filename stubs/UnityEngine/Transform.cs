// Stand-in for UnityEngine.Transform: a parent/child hierarchy with local position and rotation (no
// scale), world values composed through the parents, and path lookups as the engine does them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component, IEnumerable<Transform>
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentT; }
            set
            {
                Vector3 p = position; Quaternion r = rotation;
                if (!ReferenceEquals(parentT, null)) parentT.children.Remove(this);
                parentT = value;
                if (!ReferenceEquals(value, null)) value.children.Add(this);
                position = p; rotation = r;
            }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(parentT, null) ? localPosition : parentT.position + parentT.rotation * localPosition; }
            set { localPosition = ReferenceEquals(parentT, null) ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position); }
        }
        public Quaternion rotation
        {
            get { return ReferenceEquals(parentT, null) ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = ReferenceEquals(parentT, null) ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public int childCount { get { return children.Count; } }
        public IEnumerator<Transform> GetEnumerator() { return children.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>"a/b" searches below this transform; "/a/b" starts at the scene's root objects.</summary>
        public Transform Find(string path)
        {
            IEnumerable<Transform> level = children;
            if (path.StartsWith("/")) { level = Engine.Roots(); path = path.Substring(1); }
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                found = null;
                foreach (Transform t in level) if (!t.destroyed && t.gameObject.name == part) { found = t; break; }
                if (ReferenceEquals(found, null)) return null;
                level = found.children;
            }
            return found;
        }

        internal IEnumerable<Transform> Subtree()
        {
            yield return this;
            foreach (Transform c in children.ToArray())
                foreach (Transform t in c.Subtree()) yield return t;
        }

        /// <summary>Components of this object and its descendants whose objects are active.</summary>
        public new T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Transform t in Subtree())
                if (t.gameObject.ownActive)
                    foreach (Component c in t.gameObject.components) if (c is T tc && !c.destroyed) found.Add(tc);
            return found.ToArray();
        }
    }
}
