/// <summary>
/// Shows the free-spin summary dialog with the run's total winnings.
/// </summary>
public class ShowFreeSpinSummaryDialogAnimation : SlotAnimation
{
    UILogic UI;

    public double TotalWinnings { get; set; }

    public ShowFreeSpinSummaryDialogAnimation()
    {
        // UILogic.DisplayFreeSpinDialog drops the dialog in for 0.5 s and holds it 1.75 s.
        Duration = 2.25f;
    }

    public override void Play(SlotView view)
    {
        UI = view.UI;
        UI.DisplayFreeSpinDialog(TotalWinnings);
    }

    public override void Stop()
    {
        UI.FreeSpinSummaryDialog.SetActive(false);
    }
}
