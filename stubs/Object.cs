// Stand-in for Unity, not the engine: objects, components, the hierarchy and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public class HideInInspector : Attribute { }

    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        internal bool _destroyed;
        internal bool _destroyPending;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, null) || a._destroyed ? ReferenceEquals(b, null) || b._destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float delay = 0) => Engine.Destroy(obj, delay);
        /// <summary>
        /// Marks any object, child or root; Unity applies this only to root GameObjects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target)._kept = true;

        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive) where T : Object =>
            Engine.Objects.Where(go => go.activeInHierarchy || inactive == FindObjectsInactive.Include).SelectMany(go => go._components.OfType<T>()).ToArray();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = (original as Component)?.gameObject ?? original as GameObject;
            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, null, clones);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;

            foreach (Component component in clones.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && clones.TryGetValue(value, out Object mapped))
                        {
                            field.SetValue(component, mapped);
                        }
                    }
                }
            }

            Engine.Refresh(clone);
            return (T)clones[original];
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> clones)
        {
            GameObject clone = new GameObject(source.name) { tag = source.tag, layer = source.layer, _activeSelf = source._activeSelf };
            clones[source.transform] = clone._components[0] = source.transform.CloneTo(clone, parent);
            clones[source] = clone;

            foreach (Component component in source._components.Skip(1))
            {
                // Copy is a memberwise clone: every field carries over, serialized or not, and
                // arrays and other references are shared with the source. Unity's Instantiate
                // copies only serialized fields and gives the clone its own arrays.
                Component copy = component.Copy();
                copy._awoken = copy._started = copy._onEnabled = false;
                clone._components.Add(copy);
                clones[component] = copy;
            }

            foreach (Transform child in source.transform._children)
            {
                Clone(child.gameObject, clone.transform, clones);
            }

            return clone;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _alive;
        internal bool _kept;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            _alive = !Engine.Building;
            Engine.Objects.Add(this);

            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)_components[0];
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            _activeSelf = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type));

            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Only strings, arrays and UnityEvents are filled in; a serialized List or other
                // serializable class field stays null here, where Unity creates an instance.
                // Private fields declared in base classes are not visited at all.
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(component) == null)
                {
                    Type fieldType = field.FieldType;
                    field.SetValue(component, fieldType == typeof(string) ? "" :
                        fieldType.IsArray ? Array.CreateInstance(fieldType.GetElementType(), 0) :
                        typeof(Events.UnityEventBase).IsAssignableFrom(fieldType) ? Activator.CreateInstance(fieldType) : null);
                }
            }

            Engine.Refresh(this);
            return component;
        }

        private Component Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() =>
            activeInHierarchy ? GetComponent<T>() ?? transform._children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null) : default;

        /// <summary>
        /// Any tag string is accepted, whereas Unity throws for a tag not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects.FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken, _started, _onEnabled;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                Engine.Refresh(gameObject);
            }
        }

        internal bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy && !gameObject._destroyPending;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        private float _localAngle;

        public Transform parent
        {
            get => _parent;
            // World position and angle are kept, but localScale is not adjusted, unlike Unity,
            // whose parent setter also keeps world scale.
            set
            {
                Vector3 worldPosition = position;
                float worldAngle = Angle;
                _parent?._children.Remove(this);
                _parent = value;
                _parent?._children.Add(this);
                position = worldPosition;
                Angle = worldAngle;
            }
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        private float Angle
        {
            get => _localAngle + (_parent?.Angle ?? 0);
            set => _localAngle = value - (_parent?.Angle ?? 0);
        }

        public Vector3 eulerAngles
        {
            get => new Vector3(0, 0, (Angle % 360 + 360) % 360);
            set => Angle = value.z;
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, Angle);
            set => Angle = value.angle;
        }

        public Vector3 up => Rotate(new Vector3(0, 1), Angle);
        internal Vector3 lossyScale => _parent == null ? localScale : Scale(localScale, _parent.lossyScale);

        /// <summary>
        /// Matches direct children by name only, whereas Unity's Transform.Find also takes
        /// slash-separated paths.
        /// </summary>
        public Transform Find(string name) => _children.FirstOrDefault(c => c.name == name);

        private Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + Rotate(Scale(point, localScale), _localAngle);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Rotate((_parent == null ? point : _parent.InverseTransformPoint(point)) - localPosition, -_localAngle);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        private static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        private static Vector3 Rotate(Vector3 v, float degrees)
        {
            float radians = degrees * MathF.PI / 180;
            return new Vector3(v.x * MathF.Cos(radians) - v.y * MathF.Sin(radians), v.x * MathF.Sin(radians) + v.y * MathF.Cos(radians), v.z);
        }

        internal Transform CloneTo(GameObject clone, Transform parent)
        {
            // Always makes a plain Transform, so a cloned RectTransform loses its type, unlike in
            // Unity.
            Transform copy = new Transform { _gameObject = clone, _parent = parent };
            parent?._children.Add(copy);
            copy.localPosition = localPosition;
            copy.localScale = localScale;
            copy._localAngle = _localAngle;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = value;
        }
    }
}
