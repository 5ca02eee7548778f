// Stands in for the UnitySerializer plugin: objects to JSON (Newtonsoft.Json, subclasses kept by type name) and files in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Serialization
{
    public static class UnitySerializer
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new StateResolver()
        };

        public static bool Verbose { get; set; }

        public static string JSONSerialize(object obj, bool indented)
        {
            return JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None, settings);
        }

        public static T JSONDeserialize<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }

        public static void SerializeToFile(object obj, string fileName) { File.WriteAllText(FullPath(fileName), JSONSerialize(obj, false)); }

        public static T DeserializeFromFile<T>(string fileName) { return JSONDeserialize<T>(File.ReadAllText(FullPath(fileName))); }

        // The newest of the files that loads; throws when none does.
        public static T DeserializeFromFiles<T>(List<string> fileNames)
        {
            foreach (string f in fileNames.OrderByDescending(f => File.GetLastWriteTimeUtc(FullPath(f))))
            {
                try
                {
                    T value = DeserializeFromFile<T>(f);
                    if (value != null) return value;
                }
                catch (Exception e)
                {
                    if (Verbose) Debug.LogWarning("UnitySerializer: can't load " + f + ": " + e.Message);
                }
            }
            throw new IOException("UnitySerializer: none of " + string.Join(", ", fileNames) + " could be loaded");
        }

        // Copies a save only when it loads.
        public static void CopySerializedFile(string from, string to)
        {
            if (DeserializeFromFile<object>(from) == null) throw new IOException("UnitySerializer: " + from + " holds no data");
            File.Copy(FullPath(from), FullPath(to), true);
        }

        static string FullPath(string fileName) { return Path.Combine(Application.persistentDataPath, fileName); }

        // Saves state: properties with a setter (private ones too) and fields; computed get-only properties are skipped.
        class StateResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                PropertyInfo pi = member as PropertyInfo;
                if (pi != null)
                {
                    if (pi.GetSetMethod(true) == null) p.Ignored = true;
                    else p.Writable = true;
                }
                return p;
            }
        }
    }
}
