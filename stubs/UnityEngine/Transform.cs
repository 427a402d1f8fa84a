// Plain stand-in for the Unity engine API: Transform, keeping world position and rotation on each node and moving children along rigidly.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Vector3 mPosition = Vector3.zero;
        private Quaternion mRotation = Quaternion.identity;
        private Vector3 mLocalScale = Vector3.one;
        private Transform mParent;
        private readonly List<Transform> mChildren = new List<Transform>();

        internal List<Transform> childList() { return mChildren; }

        internal void copyPose(Transform other)
        {
            mPosition = other.mPosition;
            mRotation = other.mRotation;
            mLocalScale = other.mLocalScale;
        }

        public Vector3 position
        {
            get { return mPosition; }
            set
            {
                Vector3 delta = value - mPosition;
                mPosition = value;
                foreach (Transform child in mChildren)
                {
                    child.applyRigid(Vector3.zero, Quaternion.identity, delta);
                }
            }
        }

        public Quaternion rotation
        {
            get { return mRotation; }
            set
            {
                Quaternion delta = value * Quaternion.Inverse(mRotation);
                mRotation = value;
                foreach (Transform child in mChildren)
                {
                    child.applyRigid(mPosition, delta, Vector3.zero);
                }
            }
        }

        /// <summary>
        /// Rotates this node and its subtree by delta around pivot, then translates it.
        /// </summary>
        private void applyRigid(Vector3 pivot, Quaternion delta, Vector3 translation)
        {
            mPosition = pivot + delta * (mPosition - pivot) + translation;
            mRotation = delta * mRotation;
            foreach (Transform child in mChildren)
            {
                child.applyRigid(pivot, delta, translation);
            }
        }

        public Vector3 localPosition
        {
            get { return (object)mParent == null ? mPosition : Quaternion.Inverse(mParent.mRotation) * (mPosition - mParent.mPosition); }
            set { position = (object)mParent == null ? value : mParent.mPosition + mParent.mRotation * value; }
        }

        public Quaternion localRotation
        {
            get { return (object)mParent == null ? mRotation : Quaternion.Inverse(mParent.mRotation) * mRotation; }
            set { rotation = (object)mParent == null ? value : mParent.mRotation * value; }
        }

        /// <summary>
        /// Scale is only stored here. Neither localPosition nor the placement of children uses it,
        /// whereas in Unity a child's local position is scaled by its parent's scale.
        /// </summary>
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 eulerAngles { get { return mRotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return mRotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 right { get { return mRotation * Vector3.right; } }

        public Vector3 up { get { return mRotation * Vector3.up; } }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }

        public int childCount { get { return mChildren.Count; } }

        public Transform GetChild(int index) { return mChildren[index]; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 localPos = localPosition;
            Quaternion localRot = localRotation;
            setParentRaw(parent);
            if (!worldPositionStays)
            {
                localPosition = localPos;
                localRotation = localRot;
            }
        }

        internal void setParentRaw(Transform parent)
        {
            if ((object)mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            mParent = parent;
            if ((object)parent != null)
            {
                parent.mChildren.Add(this);
            }
        }

        /// <summary>
        /// A name, or a path of names separated by '/', among the children.
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.mChildren)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (mPosition - point);
            rotation = q * mRotation;
        }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - mPosition;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
    }
}
