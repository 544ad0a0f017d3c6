// Stand-in for Unity: Transform and RectTransform in 2D (rotation about z only).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        private Transform m_parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// Only world position and rotation are kept, whereas Unity also adjusts localScale so that
        /// the world scale stays the same when worldPositionStays is true.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            if (m_parent != null)
                m_parent.m_children.Remove(this);
            m_parent = newParent;
            if (newParent != null)
                newParent.m_children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (m_parent == null)
                    return localScale;
                var s = m_parent.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 position
        {
            get
            {
                if (m_parent == null)
                    return localPosition;
                var s = m_parent.lossyScale;
                var scaled = new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
                return m_parent.position + m_parent.rotation * scaled;
            }
            set
            {
                if (m_parent == null)
                {
                    localPosition = value;
                    return;
                }
                var s = m_parent.lossyScale;
                var local = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
                localPosition = new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Unity measures anchoredPosition from the anchors' reference point; here it is just
        /// localPosition.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
