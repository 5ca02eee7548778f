/*
 * Stores the game user as JSON in a "json" field of the Parse user linked to the Facebook login.
 * LoadUser must succeed first, since it logs in through ParseFacebookUtils and sets ParseUser,
 * which SaveUser needs; until then saves are skipped with an error. Both hand their callbacks to
 * UserManager.AddPostInitAction instead of calling them in the task continuation.
 */
using System;
using UnityEngine;
using Parse;
using Serialization;
using Engine;

public class ParsePersistence : IPersistence
{
    public ParseUser ParseUser { get; protected set; }

    private static string JsonKey = "json";

    public virtual void SaveUser(User user, Action onComplete)
    {
        if(ParseUser == null)
        {
            Debug.LogError("Unable to save user to parse because the user is not logged into FB");
            if(onComplete != null)
            {
                onComplete();
            }
            return;
        }

        string json = UnitySerializer.JSONSerialize(user.ToSerializableCopy(), true);
        
        if(string.IsNullOrEmpty(json))
        {
            throw new Exception("Failed to serialize user into JSON");
        }

        this.ParseUser["json"] = json;
        
        // The continuation ignores the task's outcome, so onComplete is queued whether or not the
        // save succeeded.
        this.ParseUser.SaveAsync().ContinueWith(t =>
        {
            UserManager.Instance.AddPostInitAction(()=>
            {
                if(onComplete != null)
                {
                    onComplete();
                }
            });
        });
    }

    public virtual void LoadUser(Action<User> onComplete)
    {
        if(!FB.IsLoggedIn)
        {
            Debug.LogError("Not logged into Facebook");
            onComplete(null);
            return;
        }

        ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt).ContinueWith(u =>
        {
            // In the faulted and cancelled branches only logging happens; onComplete is not
            // called.
            if(u.IsFaulted)
            { 
                Debug.Log("Parse Login task IsFaulted");
                using(var e = u.Exception.InnerExceptions.GetEnumerator())
                {
                    while(e.MoveNext())
                    {
                        var ex = e.Current;
                        Debug.LogError("Parse Login Async Exception: " + ex.Message);
                        Debug.LogError(ex.StackTrace);
                    }
                }
            }
            else if(u.IsCanceled)
            {
                Debug.Log("Parse Login Aysnc task was cancelled");
            }
            else
            {
                // ParseUser is assigned inside the queued action, so SaveUser sees it only after
                // that action has run.
                UserManager.Instance.AddPostInitAction(()=>
                {
                    // Grab the user back
                    ParseUser = u.Result;

                    // Is the json data there?
                    if(!ParseUser.ContainsKey(JsonKey))
                    {
                        // A Parse user with no stored JSON yields null, as does not being logged
                        // in to Facebook.
                        onComplete(null);
                        return;
                    }
                    
                    Debug.Log("Got a user back from parse");
                    
                    // Grab the data and make sure we all good and have a serialized version
                    string json = ParseUser.Get<string>(JsonKey);
                    User user = UnitySerializer.JSONDeserialize<User>(json);
                    
                    onComplete(user);
                });
            }
        });
    }
}
