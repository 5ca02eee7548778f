using System;
using System.Collections.Generic;

/// <summary>
/// The pick transition before free spins: the dialog's options all hide one value drawn from the
/// config's choices; the pick reveals it and it becomes the number of free spins, at the confirm
/// button or a few seconds later.
/// </summary>
public class PickRewardTransitionDialog : SlotAnimation
{
    UILogic UI;
    TempleGatesFreespinTransition Transition;
    Action<int> OnPicked;
    int Picked;

    public string PickedValue { get { return Picked.ToString(); } }

    public PickRewardTransitionDialog(List<int> options, Action<int> onPicked)
    {
        Picked = options[UnityEngine.Random.Range(0, options.Count)];
        OnPicked = onPicked;
    }

    public override void Play(SlotView view)
    {
        UI = view.UI;
        UI.Modal = ModalMode.Dialog;
        UI.TransitionDialog.SetActive(true);
        Transition = UI.TransitionDialog.GetComponentInChildren<TempleGatesFreespinTransition>();
        Transition.Init(this);
        UI.OnUITransitionConfirm += Confirm;
    }

    public override void Stop()
    {
        UI.OnUITransitionConfirm -= Confirm;
        UI.TransitionDialog.SetActive(false);
        UI.Modal = ModalMode.Off;
    }

    // Before the pick no completion waits, and the confirm does nothing.
    void Confirm()
    {
        if (Transition.IsInvoking("RaiseComplete"))
        {
            Transition.CancelInvoke("RaiseComplete");
            RaiseComplete();
        }
    }

    public void RaiseComplete()
    {
        Stop();
        OnPicked(Picked);
    }
}
