// Stand-in for the Facebook Unity SDK's FB class (sign-in service). The signed-in account comes from the
// JSON file at FB.AccountFile; answers are delivered on a later frame through EngineLoop.Post.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static string AccountFile = Path.Combine(AppContext.BaseDirectory, "Facebook", "account.json");
        public static string GraphBase = "https://graph.facebook.com/";

        static readonly HashSet<string> declined = new HashSet<string>();
        static int nextId;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }


        static void Report(string text) { Debug.Log("[Facebook] " + text); }

        static void Deliver<T>(FacebookDelegate<T> callback, Func<T> answer) where T : IResult
        {
            EngineLoop.Post(() =>
            {
                T result = answer();
                Report("answer " + result.RawResult);
                if (callback != null) callback(result);
            });
        }

        static Dictionary<string, object> LoadAccount()
        {
            if (string.IsNullOrEmpty(AccountFile) || !File.Exists(AccountFile)) return null;
            return Json.Deserialize(File.ReadAllText(AccountFile)) as Dictionary<string, object>;
        }

        static string Str(Dictionary<string, object> d, string key)
        {
            object v;
            return d != null && d.TryGetValue(key, out v) && v != null ? v.ToString() : null;
        }

        static List<Dictionary<string, object>> Items(Dictionary<string, object> d, string key)
        {
            object v;
            if (d == null || !d.TryGetValue(key, out v) || !(v is List<object>)) return new List<Dictionary<string, object>>();
            return ((List<object>)v).OfType<Dictionary<string, object>>().ToList();
        }

        static string SessionFile
        {
            get { return string.IsNullOrEmpty(EngineLoop.DataPath) ? null : Path.Combine(EngineLoop.DataPath, "facebook_session.json"); }
        }

        static void SaveSession()
        {
            if (SessionFile == null) return;
            AccessToken t = AccessToken.CurrentAccessToken;
            var s = new Dictionary<string, object> { { "user_id", t.UserId }, { "access_token", t.TokenString }, { "permissions", t.Permissions.ToList() } };
            Directory.CreateDirectory(EngineLoop.DataPath);
            File.WriteAllText(SessionFile, Json.Serialize(s));
        }

        // The SDK keeps the token between runs: a saved session of the current account is signed in again.
        static void RestoreSession()
        {
            AccessToken.CurrentAccessToken = null;
            if (SessionFile == null || !File.Exists(SessionFile)) return;
            var s = Json.Deserialize(File.ReadAllText(SessionFile)) as Dictionary<string, object>;
            var account = LoadAccount();
            if (s == null || account == null || Str(s, "user_id") != Str(account, "id")) return;
            var perms = s["permissions"] as List<object> ?? new List<object>();
            AccessToken.CurrentAccessToken = new AccessToken(Str(s, "access_token"), Str(s, "user_id"), perms.Select(p => p.ToString()));
        }

        /// <summary>
        /// The hide callback and authResponse are ignored and no app id is read; initializing only
        /// restores the saved session, once, and then calls onInitComplete.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Report("Init");
            EngineLoop.Post(() =>
            {
                if (!IsInitialized)
                {
                    IsInitialized = true;
                    RestoreSession();
                }
                Report("Init complete, logged in: " + IsLoggedIn);
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// No login dialog is shown: the asked permissions that the account file lists are granted,
        /// the rest are declined, and a missing account file counts as a cancelled login.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            List<string> asked = permissions == null ? new List<string>() : permissions.ToList();
            Report("LogInWithReadPermissions " + string.Join(",", asked));
            Deliver(callback, () => LogIn(asked));
        }

        static ILoginResult LogIn(List<string> asked)
        {
            if (!IsInitialized)
                return FacebookResult.Failure("FB.Init() has not been called", 1);
            var account = LoadAccount();
            if (account == null)
            {
                var raw = new Dictionary<string, object> { { "cancelled", true }, { "error", "no Facebook account on this device" } };
                return new FacebookResult(raw, "Login failed: no Facebook account on this device", true);
            }
            object listed;
            account.TryGetValue("permissions", out listed);
            var allowed = ((listed as List<object>) ?? new List<object>()).Select(p => p.ToString()).ToList();
            var granted = new List<string>();
            if (IsLoggedIn && AccessToken.CurrentAccessToken.UserId == Str(account, "id"))
                granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
            foreach (string p in asked)
            {
                if (allowed.Contains(p)) { if (!granted.Contains(p)) granted.Add(p); declined.Remove(p); }
                else if (!granted.Contains(p)) declined.Add(p);
            }
            AccessToken.CurrentAccessToken = new AccessToken(Str(account, "token"), Str(account, "id"), granted);
            SaveSession();
            var answer = new Dictionary<string, object>
            {
                { "user_id", Str(account, "id") }, { "access_token", Str(account, "token") },
                { "granted_permissions", string.Join(",", granted) }, { "declined_permissions", string.Join(",", declined) }
            };
            return new FacebookResult(answer) { AccessToken = AccessToken.CurrentAccessToken };
        }

        public static void LogOut()
        {
            Report("LogOut");
            AccessToken.CurrentAccessToken = null;
            declined.Clear();
            if (SessionFile != null && File.Exists(SessionFile)) File.Delete(SessionFile);
        }

        /// <summary>
        /// The HTTP method is only logged, so POST and DELETE read like GET and change nothing;
        /// answers come from the account file, not the network, and only me, its permissions,
        /// invitable_friends and likes are known.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var args = formData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(formData);
            string path = query.Trim('/');
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                foreach (string pair in path.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=', 2);
                    args[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
                }
                path = path.Substring(0, q).Trim('/');
            }
            Report("API " + method + " " + query + " " + string.Join("&", args.Select(a => a.Key + "=" + a.Value)));
            Deliver(callback, () => Graph(path, args));
        }

        static IGraphResult Graph(string path, Dictionary<string, string> args)
        {
            var account = LoadAccount();
            if (!IsLoggedIn || account == null || Str(account, "id") != AccessToken.CurrentAccessToken.UserId)
                return FacebookResult.Failure("An active access token must be used to query information about the current user.", 2500);
            string fieldsArg;
            // Nested field options are cut off, so picture.width(100) or picture{url} ask only for
            // picture, and their options are not applied.
            var fields = args.TryGetValue("fields", out fieldsArg)
                ? fieldsArg.Split(',').Select(f => f.Split('.', '{')[0].Trim()).ToList()
                : new List<string> { "id", "name" };
            string[] parts = path.Split('/');
            if (parts[0] != "me" && parts[0] != Str(account, "id"))
                return FacebookResult.Failure("Unknown path components: /" + path, 2500);

            if (parts.Length == 1)
            {
                var me = new Dictionary<string, object> { { "id", Str(account, "id") } };
                foreach (string f in fields)
                    if (f != "id" && account.ContainsKey(f) && !(account[f] is List<object>)) me[f] = account[f];
                return new FacebookResult(me);
            }
            if (parts.Length == 2 && parts[1] == "permissions")
            {
                var data = AccessToken.CurrentAccessToken.Permissions
                    .Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } })
                    .Concat(declined.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "declined" } }))
                    .ToList();
                return new FacebookResult(new Dictionary<string, object> { { "data", data } });
            }
            if (parts.Length == 2 && parts[1] == "invitable_friends")
            {
                if (!AccessToken.CurrentAccessToken.Permissions.Contains("user_friends"))
                    return FacebookResult.Failure("(#200) Requires user_friends permission", 200);
                return FriendsPage(Items(account, "friends"), fields, args);
            }
            if (parts[1] == "likes" && parts.Length <= 3)
            {
                var likes = Items(account, "likes").Where(l => parts.Length == 2 || Str(l, "id") == parts[2]).Cast<object>().ToList();
                return new FacebookResult(new Dictionary<string, object> { { "data", likes } });
            }
            return FacebookResult.Failure("Unknown path components: /" + path, 2500);
        }

        // One page of friends: `limit` of them after the friend whose id is the `after` cursor.
        static IGraphResult FriendsPage(List<Dictionary<string, object>> friends, List<string> fields, Dictionary<string, string> args)
        {
            // Paging cursors here are plain friend ids rather than opaque Graph cursors, and an
            // after id that is not found starts again at the first friend.
            string s;
            int limit = args.TryGetValue("limit", out s) && int.TryParse(s, out limit) && limit > 0 ? limit : 25;
            int start = 0;
            if (args.TryGetValue("after", out s) && !string.IsNullOrEmpty(s))
                start = friends.FindIndex(f => Str(f, "id") == s) + 1;
            var page = friends.Skip(start).Take(limit).ToList();
            var data = new List<object>();
            foreach (var f in page)
            {
                var item = new Dictionary<string, object> { { "id", Str(f, "id") } };
                foreach (string field in fields)
                {
                    if (field == "picture")
                    {
                        var pic = new Dictionary<string, object> { { "is_silhouette", false }, { "url", GraphBase + Str(f, "id") + "/picture" } };
                        item["picture"] = new Dictionary<string, object> { { "data", pic } };
                    }
                    else if (field != "id" && f.ContainsKey(field)) item[field] = f[field];
                }
                data.Add(item);
            }
            var paging = new Dictionary<string, object>();
            if (page.Count > 0)
                paging["cursors"] = new Dictionary<string, object> { { "before", Str(page[0], "id") }, { "after", Str(page[page.Count - 1], "id") } };
            if (start + page.Count < friends.Count)
                paging["next"] = GraphBase + "me/invitable_friends?limit=" + limit + "&after=" + Str(page[page.Count - 1], "id");
            return new FacebookResult(new Dictionary<string, object> { { "data", data }, { "paging", paging } });
        }

        /// <summary>
        /// No request dialog is shown: with no recipients in to, the request counts as cancelled
        /// instead of offering a friend picker, and filters, excludeIds, maxRecipients, data and
        /// title are ignored.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            List<string> ids = to == null ? new List<string>() : to.ToList();
            Report("AppRequest \"" + message + "\" to " + string.Join(",", ids));
            Deliver(callback, () =>
            {
                if (!IsLoggedIn) return (IAppRequestResult)FacebookResult.Failure("An active access token must be used.", 2500);
                if (ids.Count == 0)
                    return new FacebookResult(new Dictionary<string, object> { { "cancelled", true } }, null, true);
                string request = (++nextId + 500000000000000L).ToString();
                var raw = new Dictionary<string, object> { { "request", request }, { "to", ids.Cast<object>().ToList() } };
                return new FacebookResult(raw) { RequestID = request, To = ids };
            });
        }

        /// <summary>
        /// No share dialog is shown; the post is made at once with a made-up id, and the link
        /// fields are only logged.
        /// </summary>
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
            string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Report("FeedShare to=\"" + toId + "\" link=" + link + " name=\"" + linkName + "\" caption=\"" + linkCaption
                + "\" description=\"" + linkDescription + "\" picture=" + picture);
            Deliver(callback, () =>
            {
                if (!IsLoggedIn) return (IShareResult)FacebookResult.Failure("An active access token must be used.", 2500);
                string postId = AccessToken.CurrentAccessToken.UserId + "_" + (++nextId + 100000000L);
                return new FacebookResult(new Dictionary<string, object> { { "postId", postId } }) { PostId = postId };
            });
        }

        /// <summary>
        /// App events and purchases are only logged here, not sent to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Report("LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + (parameters != null ? " " + Json.Serialize(parameters) : ""));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Report("LogPurchase " + logPurchase + " " + currency + (parameters != null ? " " + Json.Serialize(parameters) : ""));
        }
    }
}
