// Stand-in of Unity's data classes (ScriptableObject, JsonUtility, PlayerPrefs, Resources) for running the game's scripts outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.Enable();
            return instance;
        }

        // Awake and OnEnable, as Unity calls them when an instance is made or loaded
        internal void Enable()
        {
            StandIn.Messages.Send(this, "Awake");
            StandIn.Messages.Send(this, "OnEnable");
        }
    }

    // Unity's rules: public and [SerializeField] fields of [Serializable] types (and of MonoBehaviour/ScriptableObject),
    // no properties, no dictionaries, no nested lists; ISerializationCallbackReceiver is called.
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                WriteObject(writer, obj, obj.GetType(), 0);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            object result = Activator.CreateInstance(type, true);
            result = ReadObject(Parse(json), type, result, 0);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
            {
                return;
            }
            if (objectToOverwrite.GetType().IsValueType)
            {
                throw new ArgumentException("Cannot deserialize JSON to a value type; use FromJson instead.");
            }
            ReadObject(Parse(json), objectToOverwrite.GetType(), objectToOverwrite, 0);
        }

        private static JObject Parse(string json)
        {
            if (JToken.Parse(json) is JObject parsed)
            {
                return parsed;
            }
            throw new ArgumentException("JSON must represent an object type.");
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && !IsEngineBase(t) && !IsSystem(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool marked = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (marked && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(field.FieldType, true))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        private static bool IsSystem(Type t) => t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal);

        private static bool IsSerializable(Type type, bool collectionAllowed)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return collectionAllowed && IsSerializable(element, false);
            }
            return !IsSystem(type) && !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type)
                && !type.IsGenericTypeDefinition && type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : typeof(void);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private static void WriteObject(JsonWriter writer, object obj, Type type, int depth)
        {
            obj ??= Activator.CreateInstance(type, true);
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            writer.WriteStartObject();
            foreach (FieldInfo field in SerializedFields(obj.GetType()))
            {
                if (depth >= MaxDepth && !IsLeaf(field.FieldType))
                {
                    continue;
                }
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.GetValue(obj), field.FieldType, depth + 1);
            }
            writer.WriteEndObject();
        }

        private static bool IsLeaf(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type);

        private static void WriteValue(JsonWriter writer, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteValue((string)value ?? string.Empty);
            }
            else if (type.IsEnum)
            {
                writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (type == typeof(float))
            {
                writer.WriteValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteValue((double)value);
            }
            else if (type == typeof(bool))
            {
                writer.WriteValue((bool)value);
            }
            else if (type == typeof(char))
            {
                writer.WriteValue((int)(char)value);
            }
            else if (type.IsPrimitive)
            {
                writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                Object reference = value as Object;
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(reference != null ? reference.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
            else if (ElementType(type) is Type element)
            {
                writer.WriteStartArray();
                if (value is IEnumerable items)
                {
                    foreach (object item in items)
                    {
                        WriteValue(writer, item, element, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value, type, depth);
            }
        }

        private static object ReadObject(JObject json, Type type, object target, int depth)
        {
            foreach (FieldInfo field in SerializedFields(type))
            {
                if (json.TryGetValue(field.Name, out JToken token) && (depth < MaxDepth || IsLeaf(field.FieldType)))
                {
                    if (TryRead(token, field.FieldType, field.GetValue(target), depth + 1, out object value))
                    {
                        field.SetValue(target, value);
                    }
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return target;
        }

        private static bool TryRead(JToken token, Type type, object current, int depth, out object value)
        {
            value = null;
            try
            {
                if (typeof(Object).IsAssignableFrom(type))
                {
                    // references to engine objects stay as they are
                    return false;
                }
                if (type == typeof(string))
                {
                    value = token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
                    return true;
                }
                if (type.IsEnum)
                {
                    value = token.Type == JTokenType.String
                        ? Enum.Parse(type, (string)token)
                        : Enum.ToObject(type, Convert.ToInt64(((JValue)token).Value, CultureInfo.InvariantCulture));
                    return true;
                }
                if (type.IsPrimitive)
                {
                    value = Convert.ChangeType(((JValue)token).Value, type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (ElementType(type) is Type element)
                {
                    if (!(token is JArray array))
                    {
                        return false;
                    }
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JToken item in array)
                    {
                        object fresh = IsLeaf(element) ? null : Activator.CreateInstance(element, true);
                        if (TryRead(item, element, fresh, depth, out object read))
                        {
                            list.Add(read);
                        }
                        else
                        {
                            list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                        }
                    }
                    if (type.IsArray)
                    {
                        Array result = Array.CreateInstance(element, list.Count);
                        list.CopyTo(result, 0);
                        value = result;
                    }
                    else
                    {
                        value = list;
                    }
                    return true;
                }
                if (token is JObject obj)
                {
                    value = ReadObject(obj, type, current ?? Activator.CreateInstance(type, true), depth);
                    return true;
                }
                return false;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }
    }

    // Kept in PlayerPrefs.json under Application.persistentDataPath; written by Save and on quit.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (JProperty property in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        {
                            JValue value = (JValue)property.Value;
                            _values[property.Name] = value.Type == JTokenType.String ? (string)value : (object)Convert.ToSingle(value.Value, CultureInfo.InvariantCulture);
                        }
                    }
                }
                return _values;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetString(string key, string value) => Values[key] = value ?? string.Empty;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void Save()
        {
            if (_values == null)
            {
                return;
            }
            JObject json = new JObject();
            foreach (KeyValuePair<string, object> pair in _values)
            {
                json[pair.Key] = pair.Value is float f ? new JValue(f) : new JValue((string)pair.Value);
            }
            File.WriteAllText(FilePath, json.ToString(Formatting.Indented));
        }
    }

    // A ScriptableObject filled from <StandIn.Assets.Root>/<path>.json.
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only ScriptableObject types can be loaded in this stub, and any other type gives
            // null, while Unity's Resources.Load loads any asset type, such as textures and
            // prefabs.
            if (!typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract)
            {
                return null;
            }
            if (_loaded.TryGetValue((path, systemTypeInstance), out Object cached) && cached != null)
            {
                return cached;
            }
            string file = Path.Combine(StandIn.Assets.Root, path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(systemTypeInstance, true);
            asset.name = Path.GetFileName(path);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            asset.Enable();
            _loaded[(path, systemTypeInstance)] = asset;
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded in this stub, and the operation is done before it is returned,
            // while Unity unloads unused assets over the frames that follow.
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
