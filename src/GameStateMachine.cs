/// <summary>
/// Holds the game's top-level state; it starts in initial loading.
/// </summary>
public class GameStateMachine
{
    private static GameStateMachine instance;

    public static GameStateMachine Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameStateMachine();
            }
            return instance;
        }
    }

    public GameState CurrentState { get; private set; }

    private GameStateMachine()
    {
        CurrentState = new InitLoadingGameState();
    }

    public void TransitionTo(GameState state)
    {
        CurrentState = state;
    }
}
