/// <summary>
/// Runs the slot game states of a machine and starts free spins when a spin triggers them.
/// </summary>
public class SlotsStateMachine
{
    public SlotView View { get; private set; }
    public SlotGameLogic GameLogic { get; private set; }
    public SlotMachine SlotMachine { get; private set; }
    public SlotsGameState CurrentState { get; private set; }

    public SlotsStateMachine(SlotView view, SlotGameLogic gameLogic, SlotMachine slotMachine)
    {
        View = view;
        GameLogic = gameLogic;
        SlotMachine = slotMachine;
    }

    public virtual void TransitionTo(SlotsGameState state)
    {
        if (CurrentState != null)
        {
            CurrentState.ExitState();
        }
        CurrentState = state;
        if (state != null)
        {
            state.StateMachine = this;
            state.EnterState();
        }
    }

    /// <summary>
    /// After the win is shown, free spins won hand play to an auto-spin machine, first through
    /// the pick transition when the config asks for it.
    /// </summary>
    public virtual void SpinComplete(double win, int freeSpins)
    {
        if (freeSpins <= 0)
        {
            return;
        }
        TransitionTo(null);
        View.AddTimerEntry(GameLogic.WinDisplayTime, () => {
            if (SlotMachine.Config.PickTransition)
            {
                View.DisplayAnimation(new PickRewardTransitionDialog(SlotMachine.Config.PickSpins, StartFreeSpins));
            }
            else
            {
                StartFreeSpins(freeSpins);
            }
        });
    }

    void StartFreeSpins(int spins)
    {
        new AutoSpinSlotsStateMachine(this, spins).Begin();
    }
}
