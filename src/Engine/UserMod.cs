using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Engine
{
    /// <summary>
    /// A change to one player (JSON): resources (e.g. "Credits") added once per Version, with a
    /// message to show.
    /// </summary>
    public class UserMod
    {
        public int Version { get; set; }
        public string Message { get; set; }
        public List<Resource> Resources { get; set; }

        public UserMod(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                JsonConvert.PopulateObject(reader.ReadToEnd(), this);
            }
        }

        /// <summary>
        /// Runs the mod unless this version already ran for the user; the versions run are kept
        /// as user resources.
        /// </summary>
        public bool TryExecuteMod(User user)
        {
            string key = "UserMod_" + Version;
            if (user.GetResource(key).Count > 0)
            {
                return false;
            }

            if (Resources != null)
            {
                user.UpdateResources(Resources);
            }
            user.UpdateResource(new Resource { Name = key, Count = 1 });
            return true;
        }
    }
}
