// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service that is not rebuilt.
// It logs in the user named by the settings FB_USER_ID and FB_USER_NAME (no user set: the login is
// cancelled), and answers the Graph calls the game makes from its own data file, named by the setting
// FB_DATA (default: fb.json beside the build, copied from this folder): {"users":{"id":{"name":..,"friends":[ids]}},"requests":[{"id","from","to","message","data"}],"posts":[...]}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAppRequestResult : IResult { }

	class Result : ILoginResult, IGraphResult, IAppRequestResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		static FB() { Engine.Resetting += () => { AccessToken.CurrentAccessToken = null; IsInitialized = false; }; }
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>The stand-in's data file (users, friends, app requests, posts).</summary>
		public static string DataPath
		{
			get { string p = Environment.GetEnvironmentVariable("FB_DATA"); return string.IsNullOrEmpty(p) ? System.IO.Path.Combine(AppContext.BaseDirectory, "fb.json") : p; }
		}
		static JsonObject Load()
		{
			JsonObject o = File.Exists(DataPath) ? JsonNode.Parse(File.ReadAllText(DataPath)).AsObject() : new JsonObject();
			foreach (string k in new[] { "users" }) if (o[k] == null) o[k] = new JsonObject();
			foreach (string k in new[] { "requests", "posts" }) if (o[k] == null) o[k] = new JsonArray();
			return o;
		}
		static void Save(JsonObject o) { File.WriteAllText(DataPath, o.ToJsonString()); }
		static void Answer<T>(FacebookDelegate<T> callback, Result r) where T : IResult
		{
			if (callback != null) Engine.Later(() => callback((T)(IResult)r));
		}

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			if (onInitComplete != null) Engine.Later(() => onInitComplete());
		}
		public static void ActivateApp() { Debug.Log("FB.ActivateApp"); }
		/// <summary>
		/// Permissions are ignored and no login dialog opens: the user is taken from FB_USER_ID,
		/// added to the data file if missing and named from FB_USER_NAME.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string id = Environment.GetEnvironmentVariable("FB_USER_ID");
			Result r = new Result();
			if (string.IsNullOrEmpty(id)) r.RawResult = "{\"cancelled\":true}";
			else
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = id };
				r.RawResult = "{\"user_id\":\"" + id + "\"}";
				JsonObject data = Load();
				JsonObject users = data["users"].AsObject();
				if (users[id] == null) users[id] = new JsonObject { ["friends"] = new JsonArray() };
				users[id]["name"] = Environment.GetEnvironmentVariable("FB_USER_NAME") ?? users[id]["name"]?.GetValue<string>() ?? id;
				Save(data);
			}
			Answer(callback, r);
		}
		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Result r = new Result();
			if (!IsLoggedIn) r.Error = "An active access token must be used to query information about the current user.";
			else r.RawResult = Graph(query, method);
			if (r.Error == null && r.RawResult == null) r.Error = "Unsupported request: " + query;
			Answer(callback, r);
		}
		/// <summary>
		/// Only a few Graph paths are answered, from the data file: a user or me (with friends if
		/// the query names them), a user's apprequests, and DELETE of a request by its id; any
		/// other gives null, so API reports an error where the Graph API would answer.
		/// </summary>
		static string Graph(string query, HttpMethod method)
		{
			JsonObject data = Load();
			JsonObject users = data["users"].AsObject();
			string me = AccessToken.CurrentAccessToken.UserId;
			string path = query.Split('?')[0].Trim('/');
			string[] parts = path.Split('/');
			if (method == HttpMethod.DELETE)
			{
				JsonArray reqs = data["requests"].AsArray();
				JsonNode found = reqs.FirstOrDefault(q => q["id"].GetValue<string>() == path);
				if (found == null) return null;
				reqs.Remove(found);
				Save(data);
				return "{\"success\":true}";
			}
			string id = parts[0] == "me" ? me : parts[0];
			JsonNode user = users[id];
			if (user == null) return null;
			if (parts.Length == 1)
			{
				JsonObject o = new JsonObject { ["id"] = id, ["name"] = user["name"]?.GetValue<string>() ?? id };
				if (query.Contains("friends"))
				{
					JsonArray list = new JsonArray();
					foreach (JsonNode f in user["friends"]?.AsArray() ?? new JsonArray())
					{
						string fid = f.GetValue<string>();
						list.Add(new JsonObject { ["id"] = fid, ["name"] = users[fid]?["name"]?.GetValue<string>() ?? fid });
					}
					o["friends"] = new JsonObject { ["data"] = list };
				}
				return o.ToJsonString();
			}
			if (parts[1] == "apprequests")
			{
				JsonArray list = new JsonArray();
				foreach (JsonNode q in data["requests"].AsArray().Where(q => q["to"].GetValue<string>() == id))
				{
					string from = q["from"].GetValue<string>();
					JsonObject item = new JsonObject
					{
						["id"] = q["id"].GetValue<string>(),
						["from"] = new JsonObject { ["id"] = from, ["name"] = users[from]?["name"]?.GetValue<string>() ?? from },
						["message"] = q["message"].GetValue<string>(),
					};
					if (q["data"] != null) item["data"] = q["data"].GetValue<string>();
					list.Add(item);
				}
				return new JsonObject { ["data"] = list }.ToJsonString();
			}
			return null;
		}

		/// <summary>Stores one request for each addressee (for none named: each of the user's friends).</summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			// No dialog opens: the requests are stored at once, and filters, excludeIds and
			// maxRecipients are ignored.
			Result r = new Result();
			if (!IsLoggedIn) { r.Error = "Not logged in"; Answer(callback, r); return; }
			JsonObject all = Load();
			string me = AccessToken.CurrentAccessToken.UserId;
			List<string> targets = to != null ? to.ToList() : (all["users"][me]?["friends"]?.AsArray().Select(f => f.GetValue<string>()).ToList() ?? new List<string>());
			JsonArray reqs = all["requests"].AsArray();
			string requestId = "req" + (reqs.Count + 1) + "_" + DateTime.UtcNow.Ticks;
			for (int i = 0; i < targets.Count; i++)
				reqs.Add(new JsonObject { ["id"] = requestId + "_" + i, ["from"] = me, ["to"] = targets[i], ["message"] = message, ["data"] = data, ["title"] = title });
			Save(all);
			Debug.Log("FB.AppRequest \"" + message + "\" to " + string.Join(",", targets));
			r.RawResult = "{\"request\":\"" + requestId + "\"}";
			Answer(callback, r);
		}

		/// <summary>Records the post in the stand-in's data.</summary>
		public static void ShareLink(string contentTitle = "", string contentDescription = "")
		{
			// No share dialog opens and no callback is taken; a call while logged out does
			// nothing.
			if (!IsLoggedIn) return;
			JsonObject all = Load();
			JsonArray posts = all["posts"].AsArray();
			string postId = AccessToken.CurrentAccessToken.UserId + "_" + (posts.Count + 1);
			posts.Add(new JsonObject { ["id"] = postId, ["from"] = AccessToken.CurrentAccessToken.UserId, ["title"] = contentTitle, ["description"] = contentDescription });
			Save(all);
			Debug.Log("FB.ShareLink \"" + contentTitle + "\": " + contentDescription);
		}
	}
}
