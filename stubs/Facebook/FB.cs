// Stands in for the Facebook SDK sign-in service (FB), not rebuilt: init and login state, user id, token, and the
// Graph calls the game makes for friends and app requests (gifts), held in memory. Tests set them up with
// AccountId, AddFriend, AddRequest and Reset.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Facebook
{
    public enum HttpMethod { GET, DELETE }
}

public static class FB
{
    public class Request
    {
        public string Id, FromId, FromName, ToId, Message, Data;
    }

    /// <summary>The account Login signs in as; a new one is made on the first login when unset.</summary>
    public static string AccountId { get; set; }
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; }
    public static string AccessToken { get; private set; }
    public static DateTime AccessTokenExpiresAt { get; private set; }
    public static readonly List<Request> Requests = new List<Request>();
    private static readonly Dictionary<string, string> Friends = new Dictionary<string, string>();
    private static long lastId = DateTime.UtcNow.Ticks;

    public static void Init(Action onInitComplete)
    {
        IsInitialized = true;
        if (onInitComplete != null) { onInitComplete(); }
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        if (IsInitialized)
        {
            UserId = AccountId ?? (AccountId = NewId());
            AccessToken = Guid.NewGuid().ToString("N");
            AccessTokenExpiresAt = DateTime.UtcNow.AddDays(60);
            IsLoggedIn = true;
        }
        Reply(callback, IsLoggedIn ? new { access_token = AccessToken, user_id = UserId } : null, "FB.Init was not called");
    }

    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback)
    {
        object body = null;
        if (IsLoggedIn && method == Facebook.HttpMethod.DELETE)
        {
            body = new { success = Requests.RemoveAll(r => "/" + r.Id == query) > 0 };
        }
        else if (IsLoggedIn && query == "/me/friends")
        {
            body = new { data = Friends.Select(f => new { id = f.Key, name = f.Value }) };
        }
        else if (IsLoggedIn && query == "/me/apprequests")
        {
            body = new { data = Requests.Where(r => r.ToId == UserId).Select(r => new { id = r.Id, from = new { id = r.FromId, name = r.FromName }, message = r.Message, data = r.Data }) };
        }
        Reply(callback, body, IsLoggedIn ? "Unsupported query " + query : "Not logged in");
    }

    public static void AppRequest(string message, string[] to, string data, FacebookDelegate callback)
    {
        string id = null;
        if (IsLoggedIn && to != null && to.Length > 0)
        {
            id = NewId();
            foreach (string friend in to)
            {
                Requests.Add(new Request { Id = id + "_" + friend, FromId = UserId, ToId = friend, Message = message, Data = data });
            }
        }
        Reply(callback, id != null ? new { request = id, to = to } : null, "Request not sent");
    }

    public static void AddFriend(string id, string name)
    {
        Friends[id] = name;
    }

    public static string AddRequest(string fromId, string fromName, string toId, string message, string data)
    {
        Request request = new Request { Id = NewId(), FromId = fromId, FromName = fromName, ToId = toId, Message = message, Data = data };
        Requests.Add(request);
        return request.Id;
    }

    public static void Reset()
    {
        IsInitialized = IsLoggedIn = false;
        AccountId = UserId = AccessToken = null;
        Requests.Clear();
        Friends.Clear();
    }

    private static string NewId()
    {
        return (++lastId).ToString();
    }

    private static void Reply(FacebookDelegate callback, object body, string error)
    {
        if (callback != null)
        {
            callback(body != null ? new FBResult(JsonConvert.SerializeObject(body), null) : new FBResult(null, error));
        }
    }
}
