// Stand-in for Unity's serialization of a new component's fields: null strings, lists, arrays and
// [Serializable] classes get their empty values, as Unity's deserializer leaves them. On a
// placeholder, null fields of object type get blank placeholders (DESIGN.md), and null arrays of
// them a short array.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    static class SerializedFields
    {
        const int PlaceholderArrayLength = 8;
        const int PlaceholderDepth = 6;

        internal static void Fill(Component c)
        {
            if (c is Transform) return;
            bool placeholder = c.gameObject.isPlaceholder && Depth(c.transform) < PlaceholderDepth;
            FillObject(c, c.GetType(), placeholder ? c : null, 0);
        }

        static int Depth(Transform t)
        {
            int d = 0;
            for (; t.parent != null; t = t.parent) ++d;
            return d;
        }

        static void FillObject(object target, Type type, Component owner, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
                    object current = f.GetValue(target);
                    if (current != null && depth < 5 && IsGameStruct(f.FieldType))
                    {
                        // A [Serializable] struct of the game's: its fields are filled as the owner's are.
                        FillObject(current, f.FieldType, owner, depth + 1);
                        f.SetValue(target, current);
                        continue;
                    }
                    if (current != null) continue;
                    object v = Make(f.FieldType, f.Name, owner, depth);
                    if (v != null) f.SetValue(target, v);
                }
            }
        }

        static object Make(Type type, string name, Component owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Type e = type.GetElementType();
                bool blanks = owner != null && typeof(Object).IsAssignableFrom(e);
                Array a = Array.CreateInstance(e, blanks ? PlaceholderArrayLength : 0);
                if (blanks) for (int i = 0; i < a.Length; ++i) a.SetValue(Blank(e, name + i, owner), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type)) return owner == null ? null : Blank(type, name, owner);
            // Nesting stops at depth 5 here, where Unity's serializer goes ten levels deep.
            if (depth < 5 && type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsSerializable
                && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(type);
                FillObject(o, type, null, depth + 1);
                return o;
            }
            return null;
        }

        internal static bool IsGameStruct(Type type)
        {
            return type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.IsSerializable && type.Namespace != "UnityEngine" && type.Namespace != "System";
        }

        /// A blank object standing for what the scene or prefab would have set.
        static Object Blank(Type type, string name, Component owner)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type != typeof(GameObject) && !GameObject.CanMake(type) && type != typeof(Transform)) return null;
                // A child of that name, where the prefab has one; else a blank child.
                GameObject go = null;
                foreach (Transform child in owner.transform) if (child.name == name) { go = child.gameObject; break; }
                if (go == null)
                {
                    go = new GameObject(name, true);
                    go.isPlaceholder = true;
                    go.isAsset = owner.gameObject.isAsset;
                    go.transform.SetParentRaw(owner.transform);
                    EngineLoop.AddToScene(go);
                }
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform)) return go.transform;
                return go.GetComponent(type, false) ?? go.AddComponent(type);
            }
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
