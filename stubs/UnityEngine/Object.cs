// Stand-in for the Unity engine (UnityEngine): objects, components and Unity's null rules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        internal bool Destroyed;
        string _name;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Destroyed, bNull = b is null || b.Destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.Destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && Destroyed;
        public override int GetHashCode() => _id;
        public override string ToString() => name;

        public static Object Instantiate(Object original) => Host.Instantiate(original);
        public static T Instantiate<T>(T original) where T : Object => (T)Host.Instantiate(original);

        public static void Destroy(Object obj) => Host.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            go?.transform.root.gameObject.MoveToScene(Host.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Host.Objects.ToList())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T g)
                    return g;
                foreach (var c in go.Components)
                    if (c is T t)
                        return t;
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// The header, tooltip, height and range arguments are dropped here, whereas Unity keeps each
    /// of them in a public field on the attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] Types;
        public RequireComponent(Type type, Type type2 = null, Type type3 = null)
        {
            Types = new[] { type, type2, type3 }.Where(t => t != null).ToArray();
        }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        /// <summary>
        /// The load type is ignored here, whereas Unity stores it in the attribute's loadType
        /// property.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Nothing is drawn in this stub.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
