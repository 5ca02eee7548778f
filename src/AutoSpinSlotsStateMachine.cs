/// <summary>
/// Plays a run of free spins by itself, adding up their winnings, then hands play back to the
/// machine that started it once FinishAutoSpin returns to idle.
/// </summary>
public class AutoSpinSlotsStateMachine : SlotsStateMachine
{
    /// <summary>
    /// Gets control back when this machine goes idle after FinishAutoSpin.
    /// </summary>
    SlotsStateMachine Parent;
    int SpinsLeft;

    public double TotalWinnings { get; private set; }

    public AutoSpinSlotsStateMachine(SlotsStateMachine parent, int spins)
        : base(parent.View, parent.GameLogic, parent.SlotMachine)
    {
        Parent = parent;
        SpinsLeft = spins;
    }

    public void Begin()
    {
        GameLogic.UI.ShowFreeSpinCount(SpinsLeft);
        TransitionTo(new IdleGameState());
        // The first spin starts one second after Begin.
        View.AddTimerEntry(1f, NextSpin);
    }

    void NextSpin()
    {
        // While WaitForDialogBlock returns true, it keeps NextSpin to run later, and no spin is
        // spent.
        if (WaitForDialogBlock(NextSpin))
        {
            return;
        }
        SpinsLeft--;
        GameLogic.UI.ShowFreeSpinCount(SpinsLeft);
        CurrentState.AttemptSpin();
    }

    public override void SpinComplete(double win, int freeSpins)
    {
        TotalWinnings += win;
        // Free spins won during the run extend it.
        SpinsLeft += freeSpins;
        GameLogic.UI.ShowFreeSpinCount(SpinsLeft);
        if (SpinsLeft > 0)
        {
            View.AddTimerEntry(GameLogic.WinDisplayTime, NextSpin);
        }
        else
        {
            View.AddTimerEntry(GameLogic.WinDisplayTime, () => TransitionTo(new FinishAutoSpin()));
        }
    }

    public override void TransitionTo(SlotsGameState state)
    {
        // Only the idle that follows FinishAutoSpin ends the run. Begin's own move to idle stays
        // here. This machine is left with no state and Parent takes the idle state.
        if (state is IdleGameState && CurrentState is FinishAutoSpin)
        {
            base.TransitionTo(null);
            GameLogic.UI.HideFreeSpinCount();
            Parent.TransitionTo(state);
            return;
        }
        base.TransitionTo(state);
    }
}
