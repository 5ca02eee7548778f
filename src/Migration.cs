/*
 * Holds a static Migrate hook taking the old and new version strings and the user.
 */
using Engine;

public class Migration
{
    public static void Migrate(string oldVersion, string newVersion, User user)
    {
    }
}
