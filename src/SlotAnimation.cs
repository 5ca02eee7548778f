/// <summary>
/// Something the slot view shows for a while: started by SlotView.DisplayAnimation and stopped by
/// SlotView.StopAnimations.
/// </summary>
public abstract class SlotAnimation
{
    public float Duration { get; protected set; }

    public abstract void Play(SlotView view);

    public abstract void Stop();
}
