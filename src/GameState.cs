/// <summary>
/// Base of the game's top-level states (initial loading, lobby) kept by GameStateMachine.
/// </summary>
public class GameState
{
}
