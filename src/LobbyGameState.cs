/// <summary>
/// A game state for the lobby with no members of its own.
/// </summary>
public class LobbyGameState : GameState
{
}
