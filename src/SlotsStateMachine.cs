using System;

/// <summary>
/// Runs the slot game states of a machine, starts free spins when a spin triggers them and plays
/// paid spins one after another while auto spinning.
/// </summary>
public class SlotsStateMachine
{
    public SlotView View { get; private set; }
    public SlotGameLogic GameLogic { get; private set; }
    public SlotMachine SlotMachine { get; private set; }
    public SlotsGameState CurrentState { get; private set; }
    public bool AutoSpinning { get; private set; }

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
        // Auto spin goes on once free spins won during it are done.
        if (state is IdleGameState && AutoSpinning)
        {
            NextAutoSpin();
        }
    }

    public void StartAutoSpin()
    {
        AutoSpinning = true;
        NextAutoSpin();
    }

    /// <summary>
    /// Ends auto spin; during free spins the button keeps their count until they are done.
    /// </summary>
    public void StopAutoSpin()
    {
        if (AutoSpinning && CurrentState != null)
        {
            GameLogic.UI.HideFreeSpinCount();
        }
        AutoSpinning = false;
    }

    void NextAutoSpin()
    {
        if (AutoSpinning && !WaitForDialogBlock(NextAutoSpin))
        {
            GameLogic.UI.HideFreeSpinCount(autospinning: true);
            CurrentState.AttemptSpin();
        }
    }

    /// <summary>
    /// While a quest-complete dialog or the rate-app flow is open, runs next once it closes and
    /// answers true.
    /// </summary>
    protected bool WaitForDialogBlock(Action next)
    {
        UILogic ui = GameLogic.UI;
        if (!ui.HasDialogBlock())
        {
            return false;
        }
        Action resume = null;
        resume = () => {
            ui.OnDialogBlockComplete -= resume;
            next();
        };
        ui.OnDialogBlockComplete += resume;
        return true;
    }

    /// <summary>
    /// After the win is shown, free spins won hand play to an auto-spin machine, first through
    /// the pick transition when the config asks for it.
    /// </summary>
    public virtual void SpinComplete(double win, int freeSpins)
    {
        if (freeSpins <= 0)
        {
            if (AutoSpinning)
            {
                View.AddTimerEntry(GameLogic.WinDisplayTime, NextAutoSpin);
            }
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
