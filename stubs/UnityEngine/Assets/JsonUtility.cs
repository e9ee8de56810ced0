// Stand-in for the Unity engine: JsonUtility, reading JSON into objects by Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (type.IsAbstract || type.IsSubclassOf(typeof(Object)))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            var target = CreateInstance(type);
            Overwrite(json, target);
            return target;
        }

        // Sets the serialized fields of target that the JSON names and leaves the others, as FromJsonOverwrite does.
        internal static void Overwrite(string json, object target)
        {
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (document)
            {
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                Fill(document.RootElement, target);
            }
        }

        private static void Fill(JsonElement json, object target)
        {
            foreach (var field in SerializedFields(target.GetType()))
            {
                JsonElement value;
                if (!json.TryGetProperty(field.Name, out value))
                {
                    continue;
                }
                object result;
                if (TryRead(value, field.FieldType, field.GetValue(target), out result))
                {
                    field.SetValue(target, result);
                }
            }
        }

        // Unity serializes public fields and fields marked [SerializeField], not static, const, readonly or [NonSerialized] ones, of types it can serialize.
        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (_fields)
            {
                FieldInfo[] fields;
                if (_fields.TryGetValue(type, out fields))
                {
                    return fields;
                }
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && !IsEngineObjectClass(t); t = t.BaseType)
                {
                    list.InsertRange(0, t.GetFields(DeclaredFields).Where(f =>
                        !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && IsSerializable(f.FieldType)));
                }
                fields = list.ToArray();
                _fields[type] = fields;
                return fields;
            }
        }

        private static bool IsEngineObjectClass(Type type)
        {
            return type.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(type);
        }

        private static bool IsSerializable(Type type)
        {
            var element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializable(element);
            }
            return IsSimple(type) || typeof(Object).IsAssignableFrom(type) || IsComposite(type);
        }

        private static bool IsSimple(Type type)
        {
            return (type.IsPrimitive && type != typeof(IntPtr) && type != typeof(UIntPtr)) || type == typeof(string) || type.IsEnum;
        }

        // A nested [Serializable] class or struct of the game, or one of the engine's structs such as Vector3.
        private static bool IsComposite(Type type)
        {
            if (IsSimple(type) || type.IsAbstract || type.IsGenericType || typeof(Object).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System.", StringComparison.Ordinal)))
            {
                return false;
            }
            // Here every struct in the engine's assembly counts as serializable and no engine
            // class does, while Unity serializes only its listed built-in types, among them
            // classes such as AnimationCurve.
            if (type.Assembly == typeof(Object).Assembly)
            {
                return type.IsValueType;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool TryRead(JsonElement json, Type type, object current, out object result)
        {
            result = null;
            var element = ElementType(type);
            if (element != null)
            {
                return TryReadList(json, type, element, out result);
            }
            if (type == typeof(string))
            {
                // The engine's serializer keeps no null strings.
                if (json.ValueKind == JsonValueKind.String || json.ValueKind == JsonValueKind.Null)
                {
                    result = json.ValueKind == JsonValueKind.Null ? string.Empty : json.GetString();
                    return true;
                }
                return false;
            }
            if (type == typeof(bool))
            {
                if (json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False)
                {
                    result = json.GetBoolean();
                    return true;
                }
                return false;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.Number && TryReadNumber(json, type, out result);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return TryReadReference(json, type, out result);
            }
            if (json.ValueKind == JsonValueKind.Object)
            {
                result = current ?? CreateInstance(type);
                Fill(json, result);
                return true;
            }
            if (json.ValueKind == JsonValueKind.Null && !type.IsValueType)
            {
                // The engine's serializer keeps no null for a nested serializable class.
                result = CreateInstance(type);
                return true;
            }
            return false;
        }

        private static bool TryReadList(JsonElement json, Type type, Type element, out object result)
        {
            result = null;
            if (json.ValueKind != JsonValueKind.Array && json.ValueKind != JsonValueKind.Null)
            {
                return false;
            }
            var items = new List<object>();
            if (json.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in json.EnumerateArray())
                {
                    object value;
                    items.Add(TryRead(item, element, null, out value) ? value : DefaultValue(element));
                }
            }
            if (type.IsArray)
            {
                var array = Array.CreateInstance(element, items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                result = array;
            }
            else
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items)
                {
                    list.Add(item);
                }
                result = list;
            }
            return true;
        }

        private static bool TryReadNumber(JsonElement json, Type type, out object result)
        {
            result = null;
            var target = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            try
            {
                object number;
                if (target == typeof(float) || target == typeof(double))
                {
                    number = json.GetDouble();
                }
                else if (target == typeof(ulong))
                {
                    ulong unsigned;
                    number = json.TryGetUInt64(out unsigned) ? unsigned : (ulong)json.GetDouble();
                }
                else
                {
                    long integer;
                    number = json.TryGetInt64(out integer) ? integer : (long)json.GetDouble();
                }
                var converted = Convert.ChangeType(number, target, System.Globalization.CultureInfo.InvariantCulture);
                result = type.IsEnum ? Enum.ToObject(type, converted) : converted;
                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        // Unity writes a reference to an engine object as {"instanceID":N}.
        private static bool TryReadReference(JsonElement json, Type type, out object result)
        {
            result = null;
            if (json.ValueKind == JsonValueKind.Null)
            {
                return true;
            }
            JsonElement id;
            int instanceId;
            if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty("instanceID", out id) || !id.TryGetInt32(out instanceId))
            {
                return false;
            }
            result = instanceId == 0 ? null : Resources.FindObjectsOfTypeAll(type).FirstOrDefault(o => o.GetInstanceID() == instanceId);
            return true;
        }

        private static object DefaultValue(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsValueType || IsComposite(type))
            {
                return CreateInstance(type);
            }
            return null;
        }

        private static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
