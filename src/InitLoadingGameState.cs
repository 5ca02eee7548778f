/// <summary>
/// The state while the pre-lobby loads the player and the data.
/// </summary>
public class InitLoadingGameState : GameState
{
}
