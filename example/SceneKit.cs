// The start program's scene-building helpers: the engine's part of making objects, as a scene file would.
using System;
using System.Reflection;
using Stubs;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class SceneKit
    {
        /// <summary>A new object, optionally under a parent, active or kept inactive (prefabs are kept inactive).</summary>
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static GameObject Obj(string name, Transform parent, Vector3 position)
        {
            var go = Obj(name, parent);
            go.transform.position = position;
            return go;
        }

        /// <summary>Adds a component; in a scene build its Awake waits until the scene is built.</summary>
        public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

        /// <summary>Sets a serialized field by name, as a scene file does.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            Engine.SetField(target, field, value);
            return target;
        }

        public static T Get<T>(object target, string field) => Engine.GetField<T>(target, field);

        /// <summary>A UI text label under a parent.</summary>
        public static Text Label(string name, Transform parent, string text = "")
        {
            var t = Obj(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Picture(string name, Transform parent) => Obj(name, parent).AddComponent<Image>();

        public static Button Button(string name, Transform parent)
        {
            var go = Obj(name, parent);
            go.AddComponent<Image>();
            return go.AddComponent<Button>();
        }

        public static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Gives every serialized UI reference of a component that is still empty (GameObject, Transform,
        /// Text, Image, Graphic, Button, and arrays of them) an object of its own under the component, named
        /// after the field, as a scene file links them. Arrays get the length given, else one element.
        /// </summary>
        public static T Fill<T>(T component, params (string field, int length)[] lengths) where T : Component
        {
            for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                    if (field.GetValue(component) is Array existing && existing.Length > 0) continue;
                    if (!field.FieldType.IsArray && field.GetValue(component) is UnityEngine.Object present && present != null) continue;
                    var element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                    if (!IsFillable(element)) continue;
                    if (!field.FieldType.IsArray)
                    {
                        field.SetValue(component, Make(element, field.Name, component.transform));
                        continue;
                    }
                    int length = 1;
                    foreach (var (name, n) in lengths) if (name == field.Name) length = n;
                    var array = Array.CreateInstance(element, length);
                    for (int i = 0; i < length; i++) array.SetValue(Make(element, field.Name + i, component.transform), i);
                    field.SetValue(component, array);
                }
            }
            return component;
        }

        static bool IsFillable(Type type) =>
            type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform) || typeof(Graphic).IsAssignableFrom(type) || type == typeof(Button);

        static object Make(Type type, string name, Transform parent)
        {
            name = name.TrimStart('_');
            if (type == typeof(GameObject)) return Obj(name, parent);
            if (type == typeof(Transform)) return Obj(name, parent).transform;
            if (type == typeof(Button)) return Button(name, parent);
            if (type == typeof(RectTransform)) return Obj(name, parent).AddComponent<Image>().rectTransform;
            if (type == typeof(Graphic)) type = typeof(Image);
            return Obj(name, parent).AddComponent(type);
        }

        public static T[] Many<T>(int count, Func<int, T> make)
        {
            var items = new T[count];
            for (int i = 0; i < count; i++) items[i] = make(i);
            return items;
        }
    }
}
