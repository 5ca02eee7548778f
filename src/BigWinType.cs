/// <summary>
/// Size of a big win, by the win as a multiple of the bet.
/// </summary>
public enum BigWinType
{
    Big,
    Huge,
    Mega
}
