using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Builds scene objects as a Unity scene would hold them: a GameObject per component, with its serialized
    /// references filled by reflection where a field's type says what it holds (a child object with that component,
    /// the scene's one instance of a manager type, a blank asset), before the objects wake up.
    /// </summary>
    public static class SceneBuilder
    {
        private const int MaxDepth = 4;

        private static readonly BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Makes a GameObject holding T, filled, under parent; it wakes up (Awake, OnEnable) when active.</summary>
        public static T Add<T>(string name, Transform parent = null, bool active = true, Action<T> setup = null) where T : Component
        {
            return (T)Add(typeof(T), name, parent, active, setup == null ? null : c => setup((T)c));
        }

        /// <summary>setup runs after the references are filled and before the object wakes up, as the inspector's values.</summary>
        public static Component Add(Type type, string name, Transform parent = null, bool active = true, Action<Component> setup = null)
        {
            var holder = new GameObject(name);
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

        /// <summary>Fills the component's empty serialized references the way the scene would.</summary>
        public static void Fill(Component component, int depth = 0)
        {
            for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Fields))
                {
                    if (!IsSerialized(field) || !IsEmpty(field.GetValue(component)))
                    {
                        continue;
                    }
                    object value = Make(field.FieldType, field.Name, component.transform, depth);
                    if (value != null)
                    {
                        field.SetValue(component, value);
                    }
                }
            }
        }

        private static bool IsEmpty(object value)
        {
            return value == null || (value is UnityEngine.Object o && o == null) || (value is Array a && a.Length == 0);
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0);
        }

        private static object Make(Type type, string fieldName, Transform parent, int depth)
        {
            string name = fieldName.TrimStart('_');
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                return go;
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
                    return UnityEngine.Object.FindObjectOfType(type);
                }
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
                if (type.IsAbstract)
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
                return Array.CreateInstance(type.GetElementType(), 0);
            }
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
                FieldInfo f = t.GetField(name, Fields);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }

        /// <summary>Sets a (serialized, often private) field, as the inspector does.</summary>
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = FindField(target.GetType(), field);
            if (value != null && f.FieldType.IsArray && value.GetType() != f.FieldType && value is IEnumerable items)
            {
                value = ToArray(f.FieldType.GetElementType(), items.Cast<object>());
            }
            f.SetValue(target, value);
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
            for (int i = 0; i + 1 < fieldValues.Length; i += 2)
            {
                Set(entry, (string)fieldValues[i], fieldValues[i + 1]);
            }
            return entry;
        }

        #endregion
    }
}
