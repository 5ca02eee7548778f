using Xunit;
public class SmokeTests
{
    [Fact]
    public void LobbyShows()
    {
        Play.Lobby();
        string s = Play.Screen();
        Assert.Contains("Level 1", s);
        Assert.Contains("<Egypt>", s);
    }
}
