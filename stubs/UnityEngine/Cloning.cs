// Part of the stand-in for the Unity engine: Object.Instantiate's copy of an object tree.
namespace UnityEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;

    /// <summary>
    /// Copies a GameObject tree with its components as the engine's serializer would: public and [SerializeField] fields
    /// (not static, readonly or [NonSerialized]), references to objects inside the copied tree pointing at their copies.
    /// </summary>
    internal static class Cloner
    {
        private const int MaximumDepth = 10;

        public static Object Clone(Object original)
        {
            GameObject gameObject = original as GameObject;
            Component component = original as Component;
            if (gameObject == null && component == null)
            {
                // Any other object becomes a memberwise copy that shares every reference field,
                // whereas Unity copies only its serialized fields.
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = gameObject ?? component.gameObject;
            GameObject root = CopyStructure(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    // Only public or [SerializeField] fields are copied, so auto-properties such
                    // as a MeshFilter's mesh, a MeshRenderer's material or a Camera's clearFlags
                    // and targetTexture keep their defaults in the copy, whereas Unity copies a
                    // built-in component's settings.
                    CopyFields(pair.Key, pair.Value, typeof(Behaviour), map, 0);
                }
            }

            // The tree was built as an asset, so nothing ran yet; now it wakes as a whole.
            root.IsAsset = false;
            EngineLoop.OnActivationChanged(root, false);
            return gameObject != null ? (Object)root : map[component];
        }

        private static GameObject CopyStructure(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.IsAsset = parent == null;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.Components.Skip(1))
            {
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(componentCopy);
                if (component is Behaviour)
                {
                    ((Behaviour)componentCopy).enabled = ((Behaviour)component).enabled;
                }

                map[component] = componentCopy;
            }

            foreach (Transform child in source.transform.Children)
            {
                CopyStructure(child.gameObject, copy.transform, map);
            }

            return copy;
        }

        private static void CopyFields(object source, object target, Type stopAt, Dictionary<Object, Object> map, int depth)
        {
            for (Type type = source.GetType(); type != null && type != stopAt && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                    object value;
                    if (serialized && !field.IsInitOnly && !field.IsNotSerialized && TryCopy(field.GetValue(source), field.FieldType, map, depth, out value))
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>The copy of a serializable value; false for what the serializer leaves alone.</summary>
        private static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            // A null field stays null here, whereas Unity's serializer gives a field of a
            // [Serializable] class a new default instance.
            if (value == null || value is string || type.IsValueType)
            {
                return true;
            }

            if (value is Object)
            {
                Object mapped;
                copy = map.TryGetValue((Object)value, out mapped) ? mapped : value;
                return true;
            }

            if (depth >= MaximumDepth)
            {
                return false;
            }

            if (type.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int index = 0; index < source.Length; index++)
                {
                    object element;
                    if (TryCopy(source.GetValue(index), type.GetElementType(), map, depth + 1, out element))
                    {
                        array.SetValue(element, index);
                    }
                }

                copy = array;
                return true;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element;
                    list.Add(TryCopy(item, type.GetGenericArguments()[0], map, depth + 1, out element) ? element : null);
                }

                copy = list;
                return true;
            }

            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate) && !(value is IDictionary))
            {
                copy = value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(value.GetType(), true)
                    : FormatterServices.GetUninitializedObject(value.GetType());
                CopyFields(value, copy, null, map, depth + 1);
                return true;
            }

            return false;
        }
    }

    public partial class Object
    {
        internal Object ShallowCopy()
        {
            Object copy = (Object)this.MemberwiseClone();
            copy.IsDestroyed = false;
            return copy;
        }
    }
}
