// What the Unity editor held, read from data/ next to the exe. Asset lists (buffs, skills, perks,
// equipment, spellbooks, races: JSON arrays of objects with "name" and fields of the class) are
// loaded once, as ScriptableObjects of their runtime type named after "name". Apply fills a
// component from data/<TypeName>.json (field -> value) and its TextAsset fields from
// data/<fieldName>.tsv. In the JSON a Skill, Perk, Buff, Equipment, Spellbook or CharacterTemplate is
// written as the asset's name; a Sprite, AudioClip, Material or TMP_FontAsset as the name of a blank.
// As Unity's serializer does, a serialized string left null becomes "".
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn;
using TMPro;
using UnityEngine;

public static class GameData
{
    static readonly string Dir = Path.Combine(AppContext.BaseDirectory, "data");
    static readonly (string file, Type type)[] AssetFiles =
    {
        ("buffs", typeof(Buff)), ("skills", typeof(Skill)), ("perks", typeof(Perk)),
        ("equipment", typeof(Equipment)), ("spellbooks", typeof(Spellbook)), ("races", typeof(CharacterTemplate))
    };
    static readonly Type[] BlankTypes = { typeof(Sprite), typeof(AudioClip), typeof(Material), typeof(TMP_FontAsset) };
    static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new ByName() } });
    static Dictionary<string, UnityEngine.Object> assets;

    /// <summary>Inspector values and TextAssets for one of the game's components the host built.</summary>
    public static void Apply(Component c)
    {
        if (c.GetType().Assembly == typeof(GameObject).Assembly) return;
        Load();
        string json = Path.Combine(Dir, c.GetType().Name + ".json");
        if (File.Exists(json))
        {
            Populate(c, JObject.Parse(File.ReadAllText(json)));
        }
        foreach (FieldInfo f in Engine.SerializedFields(c.GetType()))
        {
            string tsv = Path.Combine(Dir, f.Name + ".tsv");
            if (f.FieldType == typeof(TextAsset) && File.Exists(tsv))
            {
                f.SetValue(c, new TextAsset(File.ReadAllText(tsv)) { name = f.Name });
            }
        }
        NoNullStrings(c);
    }

    // Two passes: every asset is made by name first, so references between assets resolve.
    static void Load()
    {
        if (assets != null) return;
        assets = ES3.Assets; // ES3 saves these as references
        List<(UnityEngine.Object, JObject)> made = new List<(UnityEngine.Object, JObject)>();
        foreach ((string file, Type type) in AssetFiles)
        {
            string path = Path.Combine(Dir, file + ".json");
            if (!File.Exists(path)) continue;
            foreach (JObject o in JArray.Parse(File.ReadAllText(path)))
            {
                UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
                asset.name = (string)o["name"];
                assets.Add(asset.name, asset);
                made.Add((asset, o));
            }
        }
        foreach ((UnityEngine.Object asset, JObject o) in made)
        {
            Populate(asset, o);
            NoNullStrings(asset);
        }
    }

    static void Populate(object target, JObject values)
    {
        foreach (JProperty p in values.Properties())
        {
            if (p.Name == "name") continue;
            FieldInfo f = Array.Find(Engine.SerializedFields(target.GetType()), x => x.Name == p.Name)
                ?? throw new MissingFieldException(target.GetType().Name, p.Name);
            f.SetValue(target, p.Value.ToObject(f.FieldType, Serializer));
        }
    }

    static void NoNullStrings(object target)
    {
        foreach (FieldInfo f in Engine.SerializedFields(target.GetType()))
        {
            if (f.FieldType == typeof(string) && f.GetValue(target) == null) f.SetValue(target, "");
        }
    }

    // An asset reference in the JSON: a loaded asset by name, or a blank art placeholder so named.
    class ByName : JsonConverter
    {
        public override bool CanConvert(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t);

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            string name = (string)reader.Value;
            if (Array.IndexOf(BlankTypes, t) < 0) return assets[name];
            UnityEngine.Object blank = (UnityEngine.Object)Activator.CreateInstance(t);
            blank.name = name;
            return blank;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
