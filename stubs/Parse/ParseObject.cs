// Stands in for the Parse SDK's ParseObject; the Parse server is replaced by a folder on this machine (its storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    public class ParseObject
    {
        // The "server": the last saved copy of every object, a JSON file each (CLASS-ID.json) in this folder.
        // A missing or unreadable folder fails the call, as an unreachable server does.
        public static string ServerFolder { get; set; }
        static readonly object server = new object();
        Dictionary<string, object> fields = new Dictionary<string, object>();

        public ParseObject(string className) { ClassName = className; }

        public string ClassName { get; private set; }
        public string ObjectId { get; private set; }

        public object this[string key]
        {
            get { return fields[key]; }
            set { fields[key] = value; }
        }

        public bool ContainsKey(string key) { return fields.ContainsKey(key); }

        public T Get<T>(string key)
        {
            object v = fields[key];
            return v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T));
        }

        public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className); }

        public Task SaveAsync()
        {
            ParseObject copy = Copy();
            return Task.Run(() => Store(this, copy));
        }

        internal static void Store(ParseObject obj, ParseObject copy)
        {
            lock (server)
            {
                string id = obj.ObjectId ?? Guid.NewGuid().ToString("N").Substring(0, 10);
                // Other objects are kept as pointers: their class and id.
                JObject json = new JObject();
                foreach (KeyValuePair<string, object> f in copy.fields)
                {
                    ParseObject o = f.Value as ParseObject;
                    json[f.Key] = o != null ? new JObject { { "className", o.ClassName }, { "objectId", o.ObjectId } } : new JValue(f.Value);
                }
                File.WriteAllText(Path.Combine(ServerFolder, obj.ClassName + "-" + id + ".json"), json.ToString());
                obj.ObjectId = id;
            }
        }

        internal ParseObject Copy()
        {
            ParseObject c = (ParseObject)MemberwiseClone();
            c.fields = new Dictionary<string, object>(fields);
            return c;
        }

        internal static List<ParseObject> Find(string className, Func<ParseObject, bool> match)
        {
            lock (server) return Directory.GetFiles(ServerFolder, className + "-*.json").Select(Read).Where(match).ToList();
        }

        static ParseObject Read(string file)
        {
            string[] name = Path.GetFileNameWithoutExtension(file).Split('-');
            ParseObject obj = name[0] == "_User" ? new ParseUser() : new ParseObject(name[0]);
            obj.ObjectId = name[1];
            foreach (JProperty p in JObject.Parse(File.ReadAllText(file)).Properties())
            {
                obj.fields[p.Name] = p.Value is JObject ? new ParseObject((string)p.Value["className"]) { ObjectId = (string)p.Value["objectId"] } : ((JValue)p.Value).Value;
            }
            return obj;
        }

        // Objects are equal on the server when they are the same saved object.
        internal static bool Same(object a, object b)
        {
            if (a is ParseObject && b is ParseObject)
                return ((ParseObject)a).ObjectId != null && ((ParseObject)a).ObjectId == ((ParseObject)b).ObjectId;
            return Equals(a, b);
        }
    }
}
