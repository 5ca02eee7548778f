namespace Engine
{
    /// <summary>
    /// One machine of the machine list: its card sprite and bundle name, tier, how it loads and
    /// the player level that unlocks it.
    /// </summary>
    public class BundleDescription
    {
        public string Name { get; set; }
        public int Lobby { get; set; }
        public string LoadType { get; set; }
        public int Level { get; set; }
        public int Version { get; set; }
    }
}
