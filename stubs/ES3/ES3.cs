// Stands in for Easy Save 3 (static class ES3): each file (default "Data.es3") is one JSON object
// (key -> value) in the save folder, $GAME_SAVE_DIR or else ./save. Values are written with
// Newtonsoft.Json the way Unity serializes: public and [SerializeField] fields (plus an Object's
// name), no Component/GameObject members, $type for derived list elements, shared references kept.
// As Easy Save's reference manager does, an object in ES3.Assets (the game's assets, which the host
// puts there by name) is written as {"$ref": its name} and loaded back as that same object; any
// other object, a copy of an asset included, is written by value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

public static class ES3
{
    const string DefaultFile = "Data.es3";

    /// <summary>The assets saved as references, by name.</summary>
    public static readonly Dictionary<string, UnityEngine.Object> Assets = new Dictionary<string, UnityEngine.Object>();

    // A new serializer (so new References) for each Save and Load.
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto,
        PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        ContractResolver = new UnityFieldsResolver(),
        ReferenceResolverProvider = () => new References()
    };

    static string PathOf(string filePath)
    {
        string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
        return Path.Combine(string.IsNullOrEmpty(dir) ? "save" : dir, filePath);
    }

    static JObject Read(string filePath)
    {
        string path = PathOf(filePath);
        return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
    }

    public static void Save<T>(string key, T value)
    {
        Save(key, value, DefaultFile);
    }

    public static void Save<T>(string key, T value, string filePath)
    {
        JObject file = Read(filePath);
        JTokenWriter writer = new JTokenWriter();
        JsonSerializer.Create(settings).Serialize(writer, value, typeof(T));
        file[key] = writer.Token;
        string path = PathOf(filePath);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllText(path, file.ToString(Formatting.Indented));
    }

    public static T Load<T>(string key)
    {
        return Load<T>(key, DefaultFile);
    }

    public static T Load<T>(string key, string filePath)
    {
        JToken token = Read(filePath)[key];
        if (token == null) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + filePath + "\".");
        return token.ToObject<T>(JsonSerializer.Create(settings));
    }

    public static T Load<T>(string key, T defaultValue)
    {
        return Load(key, DefaultFile, defaultValue);
    }

    public static T Load<T>(string key, string filePath, T defaultValue)
    {
        return KeyExists(key, filePath) ? Load<T>(key, filePath) : defaultValue;
    }

    public static bool KeyExists(string key, string filePath)
    {
        return Read(filePath).ContainsKey(key);
    }

    public static bool FileExists(string filePath)
    {
        return File.Exists(PathOf(filePath));
    }

    public static void DeleteFile(string filePath)
    {
        if (FileExists(filePath)) File.Delete(PathOf(filePath));
    }

    // The "$id"/"$ref" names of shared objects: an asset's name for the very object in Assets (not a
    // copy with its name), else a number counted from 1.
    class References : IReferenceResolver
    {
        readonly Dictionary<object, string> ids = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        static bool IsAsset(object value)
        {
            return value is UnityEngine.Object o && Assets.TryGetValue(o.name ?? "", out UnityEngine.Object asset) && ReferenceEquals(asset, o);
        }

        public bool IsReferenced(object context, object value)
        {
            return IsAsset(value) || ids.ContainsKey(value);
        }

        public string GetReference(object context, object value)
        {
            if (IsAsset(value)) return ((UnityEngine.Object)value).name;
            if (!ids.TryGetValue(value, out string id)) ids.Add(value, id = (ids.Count + 1).ToString());
            return id;
        }

        public void AddReference(object context, string reference, object value)
        {
            objects[reference] = value;
        }

        public object ResolveReference(object context, string reference)
        {
            return objects.TryGetValue(reference, out object value) ? value : Assets[reference];
        }
    }

    // Public and [SerializeField] fields, and UnityEngine.Object.name; members holding a
    // Component or GameObject (or lists of them) are left out.
    class UnityFieldsResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            if (typeof(UnityEngine.Object).IsAssignableFrom(objectType)) members.Add(typeof(UnityEngine.Object).GetProperty("name"));
            foreach (FieldInfo f in StandIn.Engine.SerializedFields(objectType))
            {
                if (!HoldsSceneObject(f.FieldType)) members.Add(f);
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }

        static bool HoldsSceneObject(Type t)
        {
            if (typeof(UnityEngine.Component).IsAssignableFrom(t) || typeof(UnityEngine.GameObject).IsAssignableFrom(t)) return true;
            if (t.IsArray) return HoldsSceneObject(t.GetElementType());
            if (t.IsGenericType && typeof(IEnumerable).IsAssignableFrom(t))
            {
                foreach (Type a in t.GetGenericArguments())
                {
                    if (HoldsSceneObject(a)) return true;
                }
            }
            return false;
        }
    }
}
