// Stands in for the Parse SDK's ParseUser: a user object of the server and the logged-in user.
namespace Parse
{
    public class ParseUser : ParseObject
    {
        internal ParseUser() : base("_User") { }

        public static ParseUser CurrentUser { get; internal set; }
    }
}
