using System;
using System.Collections.Generic;

/// <summary>
/// The pick transition before free spins: the dialog's options all hide one value drawn from the
/// config's choices; the pick reveals it and it becomes the number of free spins.
/// </summary>
public class PickRewardTransitionDialog : SlotAnimation
{
    UILogic UI;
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
        UI.TransitionDialog.GetComponentInChildren<TempleGatesFreespinTransition>().Init(this);
    }

    public override void Stop()
    {
        UI.TransitionDialog.SetActive(false);
        UI.Modal = ModalMode.Off;
    }

    public void RaiseComplete()
    {
        Stop();
        OnPicked(Picked);
    }
}
