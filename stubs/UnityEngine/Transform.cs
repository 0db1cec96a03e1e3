// Stand-in for the Unity engine (UnityEngine): the transform hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => Children.Count;
        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?.Children.Remove(this);
            _parent = newParent;
            if (newParent != null)
            {
                newParent.Children.Add(this);
                gameObject.MoveToScene(null);
            }
            else
            {
                gameObject.MoveToScene(Host.ActiveScene);
            }
            // Only position and rotation are restored; Unity also adjusts localScale to keep the
            // world scale, but this stub leaves it unchanged.
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (!wasActive && gameObject.activeInHierarchy)
                Host.Activated(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy)
                Host.Deactivated(gameObject);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Applies the whole scale chain as one vector before the world rotation, so this only
        /// matches Unity while non-uniform scale does not meet nested rotations.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }
    }
}
