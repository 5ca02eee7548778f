namespace Engine
{
    /// <summary>
    /// Background of one lobby: a Resources path, or a bundle file on the content server.
    /// </summary>
    public class LobbyConfig
    {
        public int Lobby { get; set; }
        public bool IsRemote { get; set; }
        public string Filename { get; set; }
    }
}
