// Stand-in of Unity's UnityEngine.Transform and RectTransform for running the game's scripts outside Unity.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// The loop runs over a copy of the children taken when the enumeration starts, so
        /// reparenting or reordering children inside a foreach still visits each original child
        /// once, unlike Unity, whose enumerator reads the live child list by index and can skip
        /// children moved during the loop.
        /// </summary>
        public IEnumerator GetEnumerator() => new List<Transform>(_children).GetEnumerator();

        // "a/b" walks down by names, inactive children included
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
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

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent)
            {
                return;
            }
            for (Transform t = parent; t != null; t = t._parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of one of its children.");
                    return;
                }
            }
            GameObject go = _gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SceneData scene = root._gameObject._scene;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            else
            {
                go._scene?.Roots.Remove(go);
                go._scene = null;
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
            }
            else if (!go._template)
            {
                go._scene = scene ?? SceneManager.SceneForNewObject();
                go._scene.Roots.Add(go);
            }
            if (worldPositionStays)
            {
                Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                rotation = worldRotation;
                position = worldPosition;
            }
            go.HierarchyChanged(wasActive);
        }

        public int GetSiblingIndex() => Siblings().IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
                _parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
            }
            else if (_gameObject._scene != null)
            {
                List<GameObject> roots = _gameObject._scene.Roots;
                roots.Remove(_gameObject);
                roots.Insert(Mathf.Clamp(index, 0, roots.Count), _gameObject);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        private List<Transform> Siblings()
        {
            if (_parent != null)
            {
                return _parent._children;
            }
            List<Transform> roots = new List<Transform>();
            if (_gameObject._scene != null)
            {
                foreach (GameObject go in _gameObject._scene.Roots)
                {
                    roots.Add(go._transform);
                }
            }
            return roots;
        }

        internal virtual Vector3 GetLocalPosition() => _localPosition;

        internal virtual void SetLocalPosition(Vector3 value) => _localPosition = value;

        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set => SetLocalPosition(value);
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            Quaternion euler = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self)
            {
                _localRotation = _localRotation * euler;
            }
            else
            {
                rotation = euler * rotation;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = (_parent == null ? position : _parent.InverseTransformPoint(position)) - localPosition;
            p = Quaternion.Inverse(_localRotation) * p;
            return new Vector3(Divide(p.x, _localScale.x), Divide(p.y, _localScale.y), Divide(p.z, _localScale.z));
        }

        private static float Divide(float a, float b) => b == 0 ? 0 : a / b;
    }

    // Unity's arithmetic: the rect is the parent's rect between the anchors grown by sizeDelta; anchoredPosition
    // places the pivot relative to the anchors. A root canvas is the 1080 x 1920 screen.
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector3 _anchoredPosition3D;

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get => _anchorMin;
            set => _anchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => _anchorMax;
            set => _anchorMax = value;
        }

        public Vector2 pivot
        {
            get => _pivot;
            set => _pivot = value;
        }

        public Vector2 sizeDelta
        {
            get => IsRootCanvas ? new Vector2(Screen.width, Screen.height) : _sizeDelta;
            set => _sizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get => new Vector2(_anchoredPosition3D.x, _anchoredPosition3D.y);
            set => _anchoredPosition3D = new Vector3(value.x, value.y, _anchoredPosition3D.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => _anchoredPosition3D;
            set => _anchoredPosition3D = value;
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, _pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - _pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 Size
        {
            get
            {
                if (IsRootCanvas)
                {
                    return new Vector2(Screen.width, Screen.height);
                }
                Vector2 parentSize = _parent is RectTransform p ? p.rect.size : Vector2.zero;
                return Vector2.Scale(parentSize, _anchorMax - _anchorMin) + _sizeDelta;
            }
        }

        // where anchoredPosition (0, 0) puts the pivot, in the parent's local space
        private Vector2 AnchorReference
        {
            get
            {
                if (!(_parent is RectTransform p))
                {
                    return Vector2.zero;
                }
                Rect parentRect = p.rect;
                Vector2 between = new Vector2(
                    _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x,
                    _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y);
                return parentRect.position + Vector2.Scale(parentRect.size, between);
            }
        }

        // a root RectTransform that carries the Canvas (known by name, the Canvas stand-in lives beside the UI)
        private bool IsRootCanvas
        {
            get
            {
                if (_parent is RectTransform || _gameObject == null)
                {
                    return false;
                }
                foreach (Component c in _gameObject._components)
                {
                    if (c.GetType().FullName == "UnityEngine.Canvas")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 reference = AnchorReference;
            return new Vector3(reference.x + _anchoredPosition3D.x, reference.y + _anchoredPosition3D.y, _anchoredPosition3D.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 reference = AnchorReference;
            _anchoredPosition3D = new Vector3(value.x - reference.x, value.y - reference.y, value.z);
        }
    }
}
