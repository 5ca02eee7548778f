using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Gamestate for finishing a set of automatic spins: records the total winnings,
/// shows the summary and returns to the idle state.
/// </summary>
public class FinishAutoSpin : SlotsGameState
{

    public FinishAutoSpin()
    {
    }

    public override void EnterState()
    {
        //update quest
        UserManager.Instance.SetQuestResource(SlotMachine.Config.Name + "_Freespin_Result", (StateMachine as AutoSpinSlotsStateMachine).TotalWinnings, saveImmediately: false);

        //display the summary
        var showSummary = new ShowFreeSpinSummaryDialogAnimation
        {
            TotalWinnings = (StateMachine as AutoSpinSlotsStateMachine).TotalWinnings
        };
        View.DisplayAnimation(showSummary);
        // ExitAutoSpin runs only from this timer, so the game stays in this state until the
        // summary's duration has passed.
        View.AddTimerEntry(showSummary.Duration, ExitAutoSpin);

        if (SlotMachine.Config.StickyClearPattern == "Transition")
        {
            // Passing an empty buff list clears every sticky symbol, with the transition shown.
            View.UpdateStickySymbols(new List<Engine.StickySymbolBuff>(), showStickyTransition: true, forceUpdate: false);
        }

        base.EnterState();
    }

    public void ExitAutoSpin()
    {
        View.StopAnimations(false);
        (StateMachine as SlotsStateMachine).View.RaiseCannotAffordSpin();

        StateMachine.TransitionTo(new IdleGameState());
    }

    public override void ExitState()
    {
        base.ExitState();
    }


}
