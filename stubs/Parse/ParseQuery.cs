// Stands in for the Parse SDK's ParseQuery, run against the server's storage (ParseObject.ServerFolder).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly List<KeyValuePair<string, object>> equal = new List<KeyValuePair<string, object>>();

        internal ParseQuery(string className) { this.className = className; }

        /// <summary>
        /// Only equality filters exist here, unlike Parse queries.
        /// </summary>
        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            ParseQuery<T> q = new ParseQuery<T>(className);
            q.equal.AddRange(equal);
            q.equal.Add(new KeyValuePair<string, object>(key, value));
            return q;
        }

        public Task<T> FirstOrDefaultAsync()
        {
            return Task.Run(() => (T)ParseObject.Find(className, o => equal.All(w => o.ContainsKey(w.Key) && ParseObject.Same(o[w.Key], w.Value))).FirstOrDefault());
        }
    }
}
