/*
 * Idle slot-machine state that enables drag mode, attempts a spin on each view spin request,
 * forwards double-or-nothing events, and shows secondary UI unless a melting sticky symbol buff
 * applies.
 */
using System;

public class IdleGameState : SlotsGameState {
	public IdleGameState() {
	}
	
	public override void EnterState()
	{
		View.DragModeEnabled = true;
		View.OnSpin+=UIBridge_Spin;
		GameLogic.OnDoubleOrNothing += TriggerDoubleOrNothing;
		// Any valid active buff of that type for this machine's name and bet resource keeps the
		// secondary UI off.
		if(UserManager.Instance.User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource).Find(b => b is Engine.MeltingStickySymbolBuff) == null)
		{
			GameLogic.SecondaryUIEnabled = true;
		}
		base.EnterState();
	}
	
	public override void ExitState()
	{
		View.OnSpin-=UIBridge_Spin;
		GameLogic.OnDoubleOrNothing -= TriggerDoubleOrNothing;
		GameLogic.SecondaryUIEnabled = false;
		base.ExitState();
	}
	
	private void UIBridge_Spin (object sender, EventArgs e)
	{
		// Spin requests are ignored under an auto-spin state machine.
		if(!(StateMachine is AutoSpinSlotsStateMachine)) AttemptSpin();
	}
}
