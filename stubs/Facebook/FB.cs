// Stands in for the Facebook SDK sign-in service (FB), not rebuilt: init and login state, user id, token, and the
// Graph calls the game makes for friends and app requests (gifts). Accounts and app requests are kept in the
// server's folder (Facebook.json), the device's login in its data folder; every other account is a friend.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Facebook
{
    public enum HttpMethod { GET, DELETE }
}

public static class FB
{
    class Server
    {
        public Dictionary<string, string> Accounts = new Dictionary<string, string>();
        public List<Request> Requests = new List<Request>();
    }

    class Request
    {
        public string Id, FromId, ToId, Message, Data;
    }

    class Session
    {
        public string UserId, AccessToken;
        public DateTime ExpiresAt;
    }

    /// <summary>The server's folder; a missing or unreadable one fails the call, as an unreachable server does.</summary>
    public static string ServerFolder { get; set; }
    /// <summary>The name of the account Login signs in as; unset, the device's own account, made on its first login.</summary>
    public static string AccountName { get; set; }
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; }
    public static string AccessToken { get; private set; }
    public static DateTime AccessTokenExpiresAt { get; private set; }
    private static long lastId = DateTime.UtcNow.Ticks;

    private static string LoginFile { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "FacebookLogin.json"); } }

    // Brings back the device's last login, as the SDK does.
    public static void Init(Action onInitComplete)
    {
        SignIn(File.Exists(LoginFile) ? JsonConvert.DeserializeObject<Session>(File.ReadAllText(LoginFile)) : new Session());
        IsInitialized = true;
        if (onInitComplete != null) { onInitComplete(); }
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        Session session = new Session { AccessToken = Guid.NewGuid().ToString("N"), ExpiresAt = DateTime.UtcNow.AddDays(60) };
        FBResult result = !IsInitialized ? new FBResult(null, "FB.Init was not called") : Call(server =>
        {
            session.UserId = AccountName == null ? UserId : server.Accounts.FirstOrDefault(a => a.Value == AccountName).Key;
            if (session.UserId == null)
            {
                session.UserId = NewId();
                server.Accounts[session.UserId] = AccountName ?? "Player " + session.UserId;
            }
            return session;
        }, null);
        if (result.Error == null)
        {
            File.WriteAllText(LoginFile, result.Text);
            SignIn(session);
        }
        Reply(callback, result);
    }

    private static void SignIn(Session session)
    {
        UserId = session.UserId;
        AccessToken = session.AccessToken;
        AccessTokenExpiresAt = session.ExpiresAt;
        IsLoggedIn = UserId != null;
    }

    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback)
    {
        Reply(callback, !IsLoggedIn ? new FBResult(null, "Not logged in") : Call(server =>
        {
            if (method == Facebook.HttpMethod.DELETE)
            {
                return new { success = server.Requests.RemoveAll(r => "/" + r.Id == query) > 0 };
            }
            if (query == "/me/friends")
            {
                return new { data = server.Accounts.Where(a => a.Key != UserId).Select(a => new { id = a.Key, name = a.Value }) };
            }
            if (query == "/me/apprequests")
            {
                return new { data = server.Requests.Where(r => r.ToId == UserId).Select(r => new { id = r.Id, from = new { id = r.FromId, name = server.Accounts[r.FromId] }, message = r.Message, data = r.Data }) };
            }
            return null;
        }, "Unsupported query " + query));
    }

    public static void AppRequest(string message, string[] to, string data, FacebookDelegate callback)
    {
        Reply(callback, !IsLoggedIn || to == null || to.Length == 0 ? new FBResult(null, "Request not sent") : Call(server =>
        {
            string id = NewId();
            server.Requests.AddRange(to.Select(friend => new Request { Id = id + "_" + friend, FromId = UserId, ToId = friend, Message = message, Data = data }));
            return new { request = id, to = to };
        }, null));
    }

    private static string NewId()
    {
        return (++lastId).ToString();
    }

    // Runs a call on the server's storage: its answer, else the error given, or the storage's own when it can't be had.
    private static FBResult Call(Func<Server, object> call, string error)
    {
        string file = Path.Combine(ServerFolder, "Facebook.json");
        try
        {
            Server server = File.Exists(file) ? JsonConvert.DeserializeObject<Server>(File.ReadAllText(file)) : new Server();
            object body = call(server);
            File.WriteAllText(file, JsonConvert.SerializeObject(server));
            return body != null ? new FBResult(JsonConvert.SerializeObject(body), null) : new FBResult(null, error);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            return new FBResult(null, e.Message);
        }
    }

    private static void Reply(FacebookDelegate callback, FBResult result)
    {
        if (callback != null)
        {
            callback(result);
        }
    }
}
