using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// An axis-aligned box in local space: center and size.
    /// </summary>
    public class BoundingBox
    {
        public Vector3 Center;
        public Vector3 Size;

        public BoundingBox(Vector3 center, Vector3 size)
        {
            Center = center;
            Size = size;
        }
    }

    /// <summary>
    /// A bounding box placed by a transform.
    /// </summary>
    public class OrientedVolume
    {
        private Transform mTransform;
        private BoundingBox mBox;

        public OrientedVolume(Transform transform, BoundingBox box)
        {
            mTransform = transform;
            mBox = box;
        }
    }
}
