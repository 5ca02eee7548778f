// Stands in for the Parse SDK's ParseFacebookUtils: logs in the store's user linked to a Facebook id, making it on first login.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParseFacebookUtils
    {
        static readonly object gate = new object();

        public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiresAt)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(accessToken))
                    throw new ArgumentException("A Facebook id and access token are needed to log in");
                lock (gate)
                {
                    ParseUser user = (ParseUser)ParseObject.Find("_User", u => u.ContainsKey("facebookId") && (string)u["facebookId"] == userId).FirstOrDefault()
                        ?? new ParseUser();
                    // Here the id, token and expiry become plain user fields, while the Parse SDK
                    // keeps them in the user's authData.
                    user["facebookId"] = userId;
                    user["facebookAccessToken"] = accessToken;
                    user["facebookExpiresAt"] = expiresAt;
                    ParseObject.Store(user, user.Copy());
                    ParseUser.CurrentUser = user;
                    return user;
                }
            });
        }
    }
}
