// Stands in for the Parse SDK's ParseObject; the Parse server is replaced by an in-memory store in this process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        // The "server": the last saved copy of every object.
        static readonly List<ParseObject> server = new List<ParseObject>();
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
                if (obj.ObjectId == null) obj.ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
                copy.ObjectId = obj.ObjectId;
                server.RemoveAll(o => o.ObjectId == obj.ObjectId);
                server.Add(copy);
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
            lock (server) return server.Where(o => o.ClassName == className && match(o)).Select(o => o.Copy()).ToList();
        }

        // Objects are equal on the server when they are the same saved object.
        internal static bool Same(object a, object b)
        {
            if (a is ParseObject && b is ParseObject)
                return ((ParseObject)a).ObjectId != null && ((ParseObject)a).ObjectId == ((ParseObject)b).ObjectId;
            return Equals(a, b);
        }

        // Empties the server and logs out (tests).
        public static void ResetServer()
        {
            lock (server) server.Clear();
            ParseUser.CurrentUser = null;
        }
    }
}
