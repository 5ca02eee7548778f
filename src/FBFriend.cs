/// <summary>
/// A Facebook friend as the Graph API lists it.
/// </summary>
public class FBFriend
{
    public string Id { get; set; }
    public string Name { get; set; }
}
