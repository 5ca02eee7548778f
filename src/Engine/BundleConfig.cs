using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Engine
{
    /// <summary>
    /// The machine list (JSON): machines, their lists per variant of the "Bundles" experiment,
    /// high roller machines and lobby backgrounds.
    /// </summary>
    public class BundleConfig
    {
        public List<BundleDescription> Bundles { get; set; }
        public Dictionary<int, List<BundleDescription>> Variants { get; set; }
        public List<HighRollerConfig> HighRollerConfigs { get; set; }
        public List<LobbyConfig> Lobbies { get; set; }
        public bool FullLobby { get; set; }

        public BundleConfig(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                JsonConvert.PopulateObject(reader.ReadToEnd(), this);
            }
        }

        /// <summary>
        /// A variant without its own list gets the default machines.
        /// </summary>
        public List<BundleDescription> GetBundles(int experimentVariant)
        {
            List<BundleDescription> bundles;
            if (Variants != null && Variants.TryGetValue(experimentVariant, out bundles))
            {
                return bundles;
            }
            return Bundles;
        }

        public BundleDescription GetBundle(string name, int experimentVariant)
        {
            return GetBundles(experimentVariant).Find(b => b.Name == name);
        }

        public LobbyConfig GetLobbyConfig(int lobby)
        {
            return Lobbies == null ? null : Lobbies.Find(l => l.Lobby == lobby);
        }

        public bool IsFullLobby()
        {
            return FullLobby;
        }
    }
}
