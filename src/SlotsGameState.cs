/// <summary>
/// A state of the slot state machine. The machine's view, game logic and reels are reached
/// through the state machine the state was entered on.
/// </summary>
public class SlotsGameState
{
    public SlotsStateMachine StateMachine { get; set; }
    protected bool Active { get; private set; }

    protected SlotView View { get { return StateMachine.View; } }
    protected SlotGameLogic GameLogic { get { return StateMachine.GameLogic; } }
    protected SlotMachine SlotMachine { get { return StateMachine.SlotMachine; } }

    public virtual void EnterState()
    {
        Active = true;
    }

    public virtual void ExitState()
    {
        Active = false;
    }

    /// <summary>
    /// Spins unless a spin runs; a paid spin without credits for the bet raises cannot-afford.
    /// Free spins (auto-spin) take no bet and grant no EXP.
    /// </summary>
    public void AttemptSpin()
    {
        if (!Active || View.Spinning)
        {
            return;
        }
        bool free = StateMachine is AutoSpinSlotsStateMachine;
        if (!free && !GameLogic.TakeBet())
        {
            View.RaiseCannotAffordSpin();
            return;
        }
        SlotMachine.Spin(View.Stickies);
        View.SpinReels(() => {
            double win = GameLogic.Payout(free);
            StateMachine.SpinComplete(win, SlotMachine.FreeSpinsWon());
        });
    }

    protected void TriggerDoubleOrNothing()
    {
        GameLogic.DoubleOrNothing();
    }
}
