// Stand-in for UnityEngine.JsonUtility: Newtonsoft.Json under Unity's serialization rules.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        // Fields only: public ones and [SerializeField] ones, not [NonSerialized], static, readonly or
        // UnityEngine.Object references; custom classes need [Serializable]; [SerializeReference] keeps the type.
        class UnityFieldResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type type)
            {
                bool plain = type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || type == typeof(decimal)
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>));
                // Unity's JsonUtility does not accept a top-level array, list or primitive; here
                // such a type gets Newtonsoft's own contract and is read and written.
                if (plain) return base.CreateContract(type);
                JsonObjectContract c = CreateObjectContract(type);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(type))
                {
                    c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                var names = new HashSet<string>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Serialized(f) && names.Add(f.Name)) list.Add(f);
                return list;
            }

            static bool Serialized(FieldInfo f)
            {
                if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) return false;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) && !f.IsDefined(typeof(SerializeReference))) return false;
                return SerializableType(f.FieldType) || f.IsDefined(typeof(SerializeReference));
            }

            static bool SerializableType(Type t)
            {
                if (t.IsArray) return SerializableType(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
                if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (t.Assembly == typeof(JsonUtility).Assembly) return t.IsValueType || t.IsSerializable;
                return t.IsSerializable && t.Assembly != typeof(object).Assembly && !t.IsInterface;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                JsonProperty p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                if (member.IsDefined(typeof(SerializeReference)))
                {
                    p.TypeNameHandling = TypeNameHandling.Auto;
                    p.ItemTypeNameHandling = TypeNameHandling.Auto;
                }
                else if (p.PropertyType == typeof(string) || p.PropertyType.IsArray
                    || (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>)))
                    p.ValueProvider = new EmptyForNull(p.ValueProvider, p.PropertyType);
                return p;
            }
        }

        // Unity writes a null string, list or array field as an empty one, so it reads back empty.
        class EmptyForNull : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;
            public EmptyForNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target) => inner.GetValue(target)
                ?? (type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
        }
    }
}
