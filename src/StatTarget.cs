/// <summary>
/// Which analytics services an event is sent to.
/// </summary>
public enum StatTarget
{
    All,
}
