// Stand-in for the UnityEngine engine API (part of the project's stubs): Transform, the parent/child
// hierarchy of GameObjects with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new();
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        internal override void ResetForCopy(GameObject go)
        {
            base.ResetForCopy(go);
            parentTransform = null;
            children = new List<Transform>();
        }

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        public Vector3 localEulerAngles
        {
            get => localRotationValue.eulerAngles;
            set => localRotationValue = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.localToWorldMatrix.MultiplyPoint3x4(localPositionValue);
            set => localPositionValue = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>World scale, ignoring rotation (exact when no parent is rotated).</summary>
        public Vector3 lossyScale =>
            parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
                return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        /// <summary>Rotates so that the forward axis points at the world position.</summary>
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 forward = worldPosition - position;
            if (forward.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(forward, Vector3.up);
        }

        // ---------------------------------------------------------------- hierarchy

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // A destroyed Transform returns quietly here; Unity throws MissingReferenceException
            // when a script uses a destroyed object.
            if (newParent == parentTransform || destroyed) return;
            for (Transform t = newParent; t != null; t = t.parentTransform)
                if (t == this)
                {
                    Debug.LogError($"SetParent: '{newParent.name}' is a descendant of '{name}'");
                    return;
                }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;

            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y),
                                              Divide(worldScale.z, parentScale.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Engine.RefreshTree(gameObject);
        }

        static float Divide(float a, float b) => b == 0f ? a : a / b;

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;
        public int GetChildCount() => children.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list; Unity throws
        /// UnityException ("Transform child out of bounds").
        /// </summary>
        public Transform GetChild(int index) => children[index];

        /// <summary>The child with that name (active or not); "A/B" walks down a path.</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.children)
                    if (child.name == part) { next = child; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        /// <summary>Enumerates the children as they are when enumeration starts.</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
