// Stands in for the Facebook SDK's call result (FBResult, FacebookDelegate): the response text or an error.
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}
