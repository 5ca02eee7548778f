/// <summary>
/// A Facebook app request (a gift) waiting in the player's inbox.
/// </summary>
public class FBRequest
{
    public string Id { get; set; }
    public FBFriend From { get; set; }
    public string Message { get; set; }
    public string Data { get; set; }
}
