// Stand-in for Bugsnag (crash reporting): the LogSeverity levels the game passes.
public class Bugsnag
{
    public enum LogSeverity
    {
        Error
    }
}
