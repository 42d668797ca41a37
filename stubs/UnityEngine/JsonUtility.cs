// Stand-in for the Unity engine's JsonUtility: Unity's serialization rules (fields only, public or [SerializeField];
// field types Unity can serialize; enums as numbers; nulls written as empty values) handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>Unity writes nested objects down to this depth and no deeper.</summary>
        private const int MaxDepth = 10;

        /// <summary>Depth of the object being written; -1 while reading, when fields give their values as they are.</summary>
        [ThreadStatic]
        private static int _depth;

        private static readonly JsonSerializer _serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            Converters = { new IntegerConverter() },
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            CheckAdditionalContent = true
        });

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            _depth = 0;
            try
            {
                using (var text = new StringWriter(CultureInfo.InvariantCulture))
                using (var writer = new JsonTextWriter(text))
                {
                    if (prettyPrint)
                    {
                        writer.Formatting = Formatting.Indented;
                        writer.Indentation = 4;
                    }
                    _serializer.Serialize(writer, obj);
                    return text.ToString();
                }
            }
            finally
            {
                _depth = -1;
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            CheckText(json);
            if (type.IsValueType)
            {
                return Read(json, reader => _serializer.Deserialize(reader, type));
            }
            object target = CreateInstance(type);
            Read(json, reader =>
            {
                _serializer.Populate(reader, target);
                return target;
            });
            FillEmptyCollections(target, 0);
            return target;
        }

        /// <summary>Sets the fields named in the JSON; every other field keeps its value.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            CheckText(json);
            Read(json, reader =>
            {
                _serializer.Populate(reader, objectToOverwrite);
                return objectToOverwrite;
            });
        }

        /// <summary>As Unity's serializer, a list or array left out of the JSON reads as empty, never null.</summary>
        private static void FillEmptyCollections(object target, int depth)
        {
            if (target == null || depth >= MaxDepth)
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                object value = field.GetValue(target);
                if (value == null && IsCollection(field.FieldType))
                {
                    field.SetValue(target, field.FieldType.IsArray ? Array.CreateInstance(field.FieldType.GetElementType(), 0) : Activator.CreateInstance(field.FieldType));
                }
                else if (value is System.Collections.IList list && !(value is Array a && a.Rank != 1))
                {
                    foreach (object item in list)
                    {
                        if (item != null && !item.GetType().IsValueType && IsSerializableObject(item.GetType()))
                        {
                            FillEmptyCollections(item, depth + 1);
                        }
                    }
                }
                else if (value != null && !field.FieldType.IsValueType && IsSerializableObject(field.FieldType))
                {
                    FillEmptyCollections(value, depth + 1);
                }
            }
        }

        private static void CheckText(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                throw new ArgumentException("JSON parse error: The document is empty.");
            }
        }

        private static object Read(string json, Func<JsonReader, object> read)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }
                    _depth = -1;
                    object result = read(reader);
                    if (reader.Read())
                    {
                        throw new ArgumentException("JSON parse error: The document root must not be followed by other values.");
                    }
                    return result;
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        #region Unity's rules

        /// <summary>A field type Unity serializes (references to engine objects are left out: the game never sends them).</summary>
        private static bool IsSupported(Type type)
        {
            if (type.IsPrimitive)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (type == typeof(string) || type.IsEnum)
            {
                return true;
            }
            if (IsCollection(type))
            {
                Type element = ElementType(type);
                return !IsCollection(element) && IsSupported(element);
            }
            return IsSerializableObject(type);
        }

        /// <summary>A [Serializable] class or struct of the game's own (or an engine struct such as Vector3).</summary>
        private static bool IsSerializableObject(Type type)
        {
            if (type.IsInterface || type.IsAbstract || type.IsPointer || type.ContainsGenericParameters
                || typeof(Delegate).IsAssignableFrom(type) || typeof(Object).IsAssignableFrom(type))
            {
                // Fields that reference engine objects are dropped in this stub; Unity's ToJson
                // writes each as an object holding its instanceID.
                return false;
            }
            string ns = type.Namespace ?? string.Empty;
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsCollection(Type type)
        {
            return (type.IsArray && type.GetArrayRank() == 1) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));
        }

        private static Type ElementType(Type collection)
        {
            return collection.IsArray ? collection.GetElementType() : collection.GetGenericArguments()[0];
        }

        /// <summary>The serialized fields of a type, base class fields first; engine classes add none.</summary>
        private static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && !IsEngineClass(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    if (IsSupported(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        private static bool IsEngineClass(Type type)
        {
            return type.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(type);
        }

        #endregion

        #region Newtonsoft.Json plumbing

        /// <summary>Contracts of fields only, by the rules above (the base class caches each contract).</summary>
        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                if (typeof(Object).IsAssignableFrom(objectType) || (IsSerializableObject(objectType) && !IsCollection(objectType)))
                {
                    return CreateObjectContract(objectType);
                }
                return base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && contract.DefaultCreator == null)
                {
                    // Unity never calls a constructor with parameters
                    contract.DefaultCreator = () => CreateInstance(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                contract.OnSerializingCallbacks.Add((o, context) => _depth++);
                contract.OnSerializedCallbacks.Add((o, context) => _depth--);
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                var names = new HashSet<string>();
                List<FieldInfo> fields = SerializedFields(type);
                // a derived class's field hides a base class field of the same name
                for (int i = fields.Count - 1; i >= 0; i--)
                {
                    FieldInfo field = fields[i];
                    if (!names.Add(field.Name))
                    {
                        continue;
                    }
                    JsonProperty property = CreateProperty(field, memberSerialization);
                    property.PropertyName = field.Name;
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    property.NullValueHandling = NullValueHandling.Ignore;
                    property.ObjectCreationHandling = IsCollection(field.FieldType) ? ObjectCreationHandling.Replace : ObjectCreationHandling.Auto;
                    property.ValueProvider = new UnityValueProvider(property.ValueProvider, field.FieldType);
                    properties.Insert(0, property);
                }
                return properties;
            }
        }

        /// <summary>Writes a null string as "", a null list or array as [], a null object as one with default values.</summary>
        private sealed class UnityValueProvider : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly Type _type;

            public UnityValueProvider(IValueProvider inner, Type type)
            {
                _inner = inner;
                _type = type;
            }

            public void SetValue(object target, object value)
            {
                _inner.SetValue(target, value);
            }

            public object GetValue(object target)
            {
                object value = _inner.GetValue(target);
                if (_depth < 0)
                {
                    return value;
                }
                if (_type == typeof(string))
                {
                    return value ?? string.Empty;
                }
                if (_type.IsValueType)
                {
                    return value;
                }
                if (_depth >= MaxDepth)
                {
                    return null;
                }
                if (value != null)
                {
                    return value;
                }
                if (_type.IsArray)
                {
                    return Array.CreateInstance(_type.GetElementType(), 0);
                }
                return CreateInstance(_type);
            }
        }

        /// <summary>Reads integer fields leniently: a number with a fraction is cut to its whole part, a numeric string is parsed.</summary>
        private sealed class IntegerConverter : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(int) || objectType == typeof(long) || objectType == typeof(short) || objectType == typeof(byte)
                    || objectType == typeof(uint) || objectType == typeof(ulong) || objectType == typeof(ushort) || objectType == typeof(sbyte);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.Integer:
                        return Convert.ChangeType(reader.Value, objectType, CultureInfo.InvariantCulture);
                    case JsonToken.Float:
                        return Convert.ChangeType(Math.Truncate(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture)), objectType, CultureInfo.InvariantCulture);
                    case JsonToken.Boolean:
                        return Convert.ChangeType((bool)reader.Value ? 1 : 0, objectType, CultureInfo.InvariantCulture);
                    case JsonToken.String:
                        string text = ((string)reader.Value).Trim();
                        if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long whole))
                        {
                            return Convert.ChangeType(whole, objectType, CultureInfo.InvariantCulture);
                        }
                        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                        {
                            return Convert.ChangeType(Math.Truncate(number), objectType, CultureInfo.InvariantCulture);
                        }
                        throw new JsonSerializationException("'" + text + "' is not a number.");
                    case JsonToken.Null:
                        return existingValue ?? Activator.CreateInstance(objectType);
                    default:
                        throw new JsonSerializationException("Unexpected " + reader.TokenType + " for a " + objectType.Name + " value.");
                }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
