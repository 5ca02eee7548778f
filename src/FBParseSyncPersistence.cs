using System;
using UnityEngine;
using Engine;
using Parse;

/// <summary>
/// Cloud persistence that keeps the highest EXP seen between the local and the Facebook-linked
/// profile.
/// </summary>
public class FBParseSyncPersistence : ParsePersistence
{
    public User FacebookUser;

    public FBParseSyncPersistence()
    {
    }

    public override void SaveUser(Engine.User user, Action onComplete)
    {
        // If this is null there is a major problem that will surface later, as this user is the whole game's profile
        if(user == null ||
            FacebookUser == null)
        {
            return;
        }

        // Never saves a lower EXP over the cloud value.
        if(user.Exp < FacebookUser.Exp)
        {
            return;
        }

        // Once we know that the persistent user has a higher EXP and can be trusted, go ahead and save it to FB
        FacebookUser.Exp = user.Exp;

        // Now save the persistent version down to parse
        string json = Serialization.UnitySerializer.JSONSerialize(FacebookUser.ToSerializableCopy(), true);
        
        if(string.IsNullOrEmpty(json))
        {
            throw new Exception("Failed to serialize user into JSON");
        }
        
        // Only the stored FacebookUser is serialized, and of the local user only its Exp is copied
        // in.
        this.ParseUser["json"] = json;
        
        // onComplete runs in the save continuation whatever the task result.
        this.ParseUser.SaveAsync().ContinueWith(t=>
        {
            if(onComplete != null)
            {
                onComplete.Invoke();
            }
            
            Debug.Log("Saved user EXP to Parse");
        });
    }

    public override void LoadUser(Action<Engine.User> onComplete)
    {
        // The cloud profile only raises local EXP, never lowers it, and a level-up check follows.
        base.LoadUser((u)=>
        {
            // Always store the fb user, for security
            FacebookUser = u;

            // Reports null when no cloud profile exists or no local user is loaded.
            if(FacebookUser == null ||
               UserManager.Instance.User == null)
            {
                if(onComplete != null)
                {
                    onComplete(null);
                }
                return;
            }

            // If the distance is great enough, there has been some form of suspicious cheating or loss of data
            if(FacebookUser.Exp > UserManager.Instance.User.Exp)
            {
                UserManager.Instance.User.Exp = FacebookUser.Exp;
                UserManager.Instance.User.CheckLevelUp(true);
            }
            
            // Continue with the assumption that the local version is okay, for now
            if(onComplete != null)
            {
                onComplete(u);
            }
        });
    }

    /// <summary>
    /// Reuses an existing Parse login session, so no new login is needed.
    /// </summary>
    public static FBParseSyncPersistence FromParsePersistence(ParsePersistence persistence, User facebookUser)
    {
        return new FBParseSyncPersistence
        {
            ParseUser = persistence.ParseUser,
            FacebookUser = facebookUser
        };
    }
}
