// Stand-in for the game engine: transforms with parents, world position = parent's + local (no rotation or scale).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Transform parent => parentTransform;

        public int childCount => children.Count;

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where the
        /// engine throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            var world = position;
            var was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
            Host.ActivationChanged(gameObject, was);
        }

        internal void Collect<T>(List<T> found)
        {
            if (!gameObject.activeInHierarchy) return;
            foreach (var c in gameObject.components)
                if (c is T t) found.Add(t);
            foreach (var child in children) child.Collect(found);
        }
    }

    public class RectTransform : Transform { }
}
