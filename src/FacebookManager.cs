using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads friends and app requests from Facebook and sends gift requests.
/// </summary>
public class FacebookManager
{
    private static FacebookManager instance;
    public static FacebookManager Instance
    {
        get { return instance ?? (instance = new FacebookManager()); }
    }

    /// <summary>
    /// The last requests read; refresh reads them again.
    /// </summary>
    private List<FBRequest> Requests { get; set; }

    public void GetRequests(Action<List<FBRequest>> onDone, bool refresh)
    {
        if (Requests != null && !refresh)
        {
            onDone(Requests);
            return;
        }

        FB.API("/me/apprequests", Facebook.HttpMethod.GET, r =>
        {
            Requests = Parse<FBRequest>(r);
            onDone(Requests);
        });
    }

    public void GetFriends(Action<List<FBFriend>> onDone)
    {
        FB.API("/me/friends", Facebook.HttpMethod.GET, r => onDone(Parse<FBFriend>(r)));
    }

    /// <summary>
    /// Deletes an opened gift so it is not granted again.
    /// </summary>
    public void DeleteRequest(FBRequest request)
    {
        Requests.Remove(request);
        FB.API("/" + request.Id, Facebook.HttpMethod.DELETE, null);
    }

    public void SendGifts(List<FBFriend> friends, Action<bool> onDone)
    {
        OpenGraphGift gift = PlatformConstants.GetConfig<FacebookGiftConfig>().Gifts[0];
        FB.AppRequest(gift.Message, friends.Select(f => f.Id).ToArray(), gift.Data, r => onDone(string.IsNullOrEmpty(r.Error)));
    }

    /// <summary>
    /// The "data" list of a Graph answer, or null when the call failed.
    /// </summary>
    private static List<T> Parse<T>(FBResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            return null;
        }
        return JObject.Parse(result.Text)["data"].ToObject<List<T>>();
    }
}
