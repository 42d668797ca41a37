using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds scene objects as a Unity scene would hold them: a GameObject per component, with its serialized
    /// references filled by reflection where a field's type says what it holds (a child object with that component,
    /// the scene's one instance of a manager type, a blank asset), before the objects wake up.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// Caps how deep Fill creates new child components, so types that reference each other stop
        /// instead of recursing forever. Past the cap such fields stay null.
        /// </summary>
        private const int MaxDepth = 4;

        /// <summary>
        /// DeclaredOnly makes each type in the hierarchy list only its own fields. Walking BaseType
        /// then reaches inherited private fields without listing any twice.
        /// </summary>
        private static readonly BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// What a scene sets where a field's type doesn't say what it holds, by "Type._Field" (the type declaring the
        /// field or a subclass): the maker gets the component and returns the value. A field named here is always set.
        /// </summary>
        public static readonly Dictionary<string, Func<Component, object>> Table = new Dictionary<string, Func<Component, object>>();

        /// <summary>The scene's parts: a field of one of their types, named as the part, gets the part instead of a new child.</summary>
        public static readonly List<Component> Parts = new List<Component>();

        /// <summary>Makes a GameObject holding T, filled, under parent; it wakes up (Awake, OnEnable) when active.</summary>
        public static T Add<T>(string name, Transform parent = null, bool active = true, Action<T> setup = null) where T : Component
        {
            return (T)Add(typeof(T), name, parent, active, setup == null ? null : c => setup((T)c));
        }

        /// <summary>setup runs after the references are filled and before the object wakes up, as the inspector's values.</summary>
        public static Component Add(Type type, string name, Transform parent = null, bool active = true, Action<Component> setup = null)
        {
            var holder = new GameObject(name, typeof(RectTransform));
            // The object stays inactive while the component is added, filled and set up, so Awake
            // and OnEnable see complete references. They run at SetActive(active).
            holder.SetActive(false);
            if (parent != null)
            {
                holder.transform.SetParent(parent, false);
            }
            Component component = holder.AddComponent(type);
            Fill(component, 0);
            setup?.Invoke(component);
            holder.SetActive(active);
            return component;
        }

        /// <summary>
        /// A scene's main object (e.g. its GameManagerBase): it and a child for each component it references become the
        /// scene's parts, made before any is filled, so parts that reference each other meet as in the scene.
        /// </summary>
        public static T AddMain<T>(string name, Action<T> setup = null) where T : Component
        {
            // Parts are reset for each main object, so fields never match parts of an earlier
            // scene.
            Parts.Clear();
            var holder = new GameObject(name, typeof(RectTransform));
            holder.SetActive(false);
            T main = holder.AddComponent<T>();
            Parts.Add(main);
            FieldInfo[] fields = SerializedFields(typeof(T)).ToArray();
            foreach (FieldInfo field in fields)
            {
                // the game's own classes the main object references once (not widgets, nor managers)
                Type type = field.FieldType;
                // Only a concrete component type declared outside any namespace qualifies. It must
                // not be a manager, must be the only field of its type, must not be named in
                // Table, and must still be empty.
                if (typeof(Component).IsAssignableFrom(type) && type.Namespace == null && !type.IsAbstract && !IsManager(type)
                    && fields.Count(f => f.FieldType == type) == 1 && !IsNamed(typeof(T), field) && IsEmpty(field.GetValue(main)))
                {
                    // The child takes the field's name without leading underscores ("_Timer"
                    // becomes "Timer"). Make later matches that name, ignoring case, when it
                    // resolves another part's field.
                    Component part = Child(main.transform, field.Name.TrimStart('_'), type).GetComponent(type);
                    field.SetValue(main, part);
                    Parts.Add(part);
                }
            }
            // Every part exists before any is filled, so a field naming another part gets that
            // part rather than a new child. The main object fills at depth 0, the others at 1.
            foreach (Component part in Parts.ToArray())
            {
                Fill(part, part == main ? 0 : 1);
            }
            setup?.Invoke(main);
            holder.SetActive(true);
            return main;
        }

        /// <summary>A child object holding the components (RectTransform first), not filled.</summary>
        public static GameObject Child(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (Type type in components)
            {
                // Types already on the object, such as the RectTransform from the constructor, are
                // not added again.
                if (go.GetComponent(type) == null)
                {
                    go.AddComponent(type);
                }
            }
            return go;
        }

        /// <summary>The component on the owner's own object (added and filled when missing).</summary>
        public static Component Own(Component owner, Type type)
        {
            Component component = owner.GetComponent(type);
            if (component == null)
            {
                component = owner.gameObject.AddComponent(type);
                // Only a newly added component is filled; an existing one is returned as it is.
                Fill(component, 1);
            }
            return component;
        }

        /// <summary>A child object holding the components, each filled as the scene would fill it.</summary>
        public static GameObject FilledChild(Component owner, string name, params Type[] components)
        {
            GameObject go = Child(owner.transform, name, components);
            foreach (Type type in components)
            {
                Fill(go.GetComponent(type), 1);
            }
            return go;
        }

        /// <summary>Fills the component's empty serialized references the way the scene would.</summary>
        public static void Fill(Component component, int depth = 0)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                // A Table entry always wins: the field is overwritten even when already set, and
                // is set even when the maker returns null.
                Func<Component, object> maker = Named(component.GetType(), field);
                if (maker != null)
                {
                    field.SetValue(component, Convert(maker(component), field.FieldType));
                    continue;
                }
                // Values already set are kept: an object, a live Unity object, or a non-empty
                // array.
                if (!IsEmpty(field.GetValue(component)))
                {
                    continue;
                }
                object value = Make(field.FieldType, field.Name, component, depth);
                // When Make has nothing to offer, the field is left as it was.
                if (value != null)
                {
                    field.SetValue(component, value);
                }
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Stops at MonoBehaviour and Component, so Unity's own fields are never touched.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Fields))
                {
                    if (IsSerialized(field))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static Func<Component, object> Named(Type type, FieldInfo field)
        {
            // Walks up from the concrete type, so an entry under a subclass name overrides its
            // base's entry for the same field.
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                if (Table.TryGetValue(t.Name + "." + field.Name, out Func<Component, object> maker))
                {
                    return maker;
                }
            }
            return null;
        }

        private static bool IsNamed(Type type, FieldInfo field)
        {
            return Named(type, field) != null;
        }

        /// <summary>A table's list of items becomes the field's array.</summary>
        private static object Convert(object value, Type fieldType)
        {
            // Converts only when an array field receives another enumerable, such as a List of
            // Buttons for a Button[]. Each element must fit the element type, or SetValue throws.
            if (value != null && fieldType.IsArray && value.GetType() != fieldType && value is IEnumerable items)
            {
                return ToArray(fieldType.GetElementType(), items.Cast<object>());
            }
            return value;
        }

        private static bool IsEmpty(object value)
        {
            // Unity's overloaded == makes destroyed objects equal null, so they count as empty, as
            // do empty arrays.
            return value == null || (value is UnityEngine.Object o && o == null) || (value is Array a && a.Length == 0);
        }

        private static bool IsSerialized(FieldInfo f)
        {
            // Mirrors Unity's rule: instance, not readonly, not [NonSerialized], and public or
            // marked [SerializeField].
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0);
        }

        private static object Make(Type type, string fieldName, Component owner, int depth)
        {
            // Leading underscores are dropped, so "_CloseButton" becomes a child "CloseButton"
            // holding a Button.
            string name = fieldName.TrimStart('_');
            Transform parent = owner.transform;
            if (type == typeof(GameObject))
            {
                // a GameObject named as a button is one
                return name.EndsWith("Button") ? Child(parent, name, typeof(Button)) : Child(parent, name);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var go = new GameObject(name, typeof(RectTransform));
                go.transform.SetParent(parent, false);
                return go.transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (IsManager(type))
                {
                    // Managers are found, never created. The result is null when none exists in
                    // the scene yet.
                    return UnityEngine.Object.FindObjectOfType(type);
                }
                // each other field (another avatar, another timer) gets its own object, as in a scene
                Component part = Parts.FirstOrDefault(p => p != null && type.IsInstanceOfType(p) && string.Equals(p.name, name, StringComparison.OrdinalIgnoreCase));
                if (part != null)
                {
                    return part;
                }
                // what the owner requires on its own object
                if (owner.GetType().GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()
                    .Any(r => new[] { r.m_Type0, r.m_Type1, r.m_Type2 }.Any(t => t != null && type.IsAssignableFrom(t))))
                {
                    // Unity adds a required component along with its owner, so the field takes
                    // that one.
                    return owner.GetComponent(type);
                }
                // Abstract types cannot be added, and past MaxDepth the field stays null.
                if (type.IsAbstract || depth >= MaxDepth)
                {
                    return null;
                }
                var go = new GameObject(name, typeof(RectTransform));
                go.transform.SetParent(parent, false);
                Component c = go.AddComponent(type);
                Fill(c, depth + 1);
                return c;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                // Types with no parameterless constructor are left null.
                if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    return null;
                }
                var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            // serialized arrays, lists and classes are never null in a scene
            if (type.IsArray)
            {
                // An empty array of the field's element type.
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            // A string stays null. Only a concrete class that is [Serializable] or an IList, with
            // a parameterless constructor, gets a new instance.
            if (type != typeof(string) && type.IsClass && !type.IsAbstract && (type.IsSerializable || typeof(IList).IsAssignableFrom(type))
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return null;
        }

        private static bool IsManager(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                // Matched by the generic definition's name prefix at any inheritance depth, so any
                // subclass of MonoSingletonBase<> or AppFrameworkBase<> counts.
                if (t.IsGenericType && (t.GetGenericTypeDefinition().Name.StartsWith("MonoSingletonBase") || t.GetGenericTypeDefinition().Name.StartsWith("AppFrameworkBase")))
                {
                    return true;
                }
            }
            return false;
        }

        #region Reflection helpers for the scene tables

        public static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                // Each base is searched in turn, because DeclaredOnly hides inherited private
                // fields from a single lookup.
                FieldInfo f = t.GetField(name, Fields);
                if (f != null)
                {
                    return f;
                }
            }
            // Thrown only after the whole hierarchy is searched, naming the type originally asked
            // for.
            throw new MissingFieldException(type.Name, name);
        }

        /// <summary>Sets a (serialized, often private) field, as the inspector does.</summary>
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = FindField(target.GetType(), field);
            // Goes through Convert, so a list can be set into an array field.
            f.SetValue(target, Convert(value, f.FieldType));
        }

        public static T Get<T>(object target, string field)
        {
            return (T)FindField(target.GetType(), field).GetValue(target);
        }

        public static Array ToArray(Type elementType, IEnumerable<object> items)
        {
            object[] list = items.ToArray();
            Array array = Array.CreateInstance(elementType, list.Length);
            for (int i = 0; i < list.Length; i++)
            {
                array.SetValue(list[i], i);
            }
            return array;
        }

        /// <summary>Makes an entry of a serialized (possibly private, nested) class and sets its fields.</summary>
        public static object Entry(Type type, params object[] fieldValues)
        {
            object entry = Activator.CreateInstance(type, true);
            // Arguments are name and value pairs, as in Entry(type, "_Name", "x", "_Count", 3). A
            // trailing unpaired item is ignored.
            for (int i = 0; i + 1 < fieldValues.Length; i += 2)
            {
                Set(entry, (string)fieldValues[i], fieldValues[i + 1]);
            }
            return entry;
        }

        #endregion
    }
}
