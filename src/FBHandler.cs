/*
 * Wraps the Facebook SDK in one scene instance that initializes the SDK, logs the player in, and
 * fetches their profile with up to 100 friends. It then loads scores, 128-pixel avatars and
 * incoming app requests into the shared user, friends, messages and avatars collections. Control
 * runs from login or a restored session into ProfileCallback, which starts the score, picture and
 * message fetches in that order. Each stage is announced through a NotificationCenter name. Heart
 * requests are app requests whose JSON data carries a heart key, and only requests with such a key
 * are kept when messages are read back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Facebook.Unity;

public class FBHandler : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake only; later copies skip FB.Init and leave this pointing at the first.
	/// </summary>
	public static FBHandler instance = null;
	public	 FBUser	mUser					= new FBUser();
	public	 FBUser	user					{ get { return this.mUser; } }

	private  Dictionary<string, FBUser>		mFriends		= new Dictionary<string, FBUser>();  
	public 	 Dictionary<string, FBUser>		friends			{ get { return this.mFriends; } }

	private  Dictionary<string, FBMessage>	mMessages		= new Dictionary<string, FBMessage>();  
	public 	 Dictionary<string, FBMessage>	messages		{ get { return this.mMessages; } }

	private  Dictionary<string, Texture>	mAvatars		= new Dictionary<string, Texture>();  
	public 	 Dictionary<string, Texture>	avatars			{ get { return this.mAvatars; } }

	private  int	mProfileRetries	= 0;

	/// <summary>
	/// Both Login and Logout call this, so a new login starts without the previous account's
	/// friends, messages, avatars or synced data.
	/// </summary>
	public void Clear() {
		this.mMessages.Clear();
		this.mFriends.Clear();
		this.mAvatars.Clear();
		this.mUser.userId = null;
		SynDataHandler.instance.Clear();
	}

	void Awake () {
		if (instance == null) {
			instance = this;
		
			FB.Init(OnInitComplete);
		}
	}

	/// <summary>
	/// On resume (pauseStatus false) it logs an app activation, or retries initialization if
	/// FB.IsInitialized is still false.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			if (FB.IsInitialized) {
				FB.ActivateApp();
			} else {
				FB.Init(OnInitComplete);
			}
		}
	}

	public void Login()	{
		Clear();
		List<string> permissions = new List<string>();
		permissions.Add("public_profile");
		permissions.Add("email");
		permissions.Add("user_friends");
		FB.LogInWithReadPermissions(permissions, LoginCallback);
	}

	public	void Logout() {
		FB.LogOut();
		Clear();
		NotificationCenter.defaultCenter.PostNotification(this, "OnFBLogoutNotifictation");
	}
  
	public void InviteFriends()	{
		string title =  string.Format("Play {0} with me!", Config.APP_NAME);
		string message = string.Format("{0} is smashing! Check it out", Config.APP_NAME);
		string data = "{}";
		FB.AppRequest(message : message,
		              filters: null,
		              to: null,
		              excludeIds: null,
		              maxRecipients: null,
		              data: data,
		              title: title,
		              callback: null);
	}

	public void AskForHeart()	{
		string title =  string.Format("Play {0} with me!", Config.APP_NAME);
		string message = string.Format("Give me one heart in {0}", Config.APP_NAME);
		// The data is a one-field JSON object keyed by the ask-heart key, which is what lets
		// CheckIncomingMessageCallback keep the request.
		string data = "{\"" + Config.FB_ASKHEART_KEY + "\": 1}";
		FB.AppRequest(message : message,
		              filters: null,
		              to: null,
		              excludeIds: null,
		              maxRecipients: null,
		              data: data,
		              title: title,
		              callback: null);
	}

	public void SendHeart(string[] to)	{
		string title =  string.Format("Play {0} with me!", Config.APP_NAME);
		string message = string.Format("Give you one heart in {0}", Config.APP_NAME);
		string data = "{\"" + Config.FB_SENDHEART_KEY + "\": 1}";
		FB.AppRequest(message : message,
		              filters: null,
		              to: to,
		              excludeIds: null,
		              maxRecipients: null,
		              data: data,
		              title: title,
		              callback: null);
	}

	/// <summary>
	/// Posts a share with the given title and message.
	/// </summary>
	public void Share(string title, string message)	{
		FB.ShareLink(contentTitle: title, contentDescription: message);
	}

	public void CheckIncomingMessage() {
		// Requires a current access token; the reply goes to CheckIncomingMessageCallback, which
		// rebuilds the whole messages collection.
		FB.API("/" + AccessToken.CurrentAccessToken.UserId + "/apprequests", HttpMethod.GET, CheckIncomingMessageCallback);
	}

	/// <summary>
	/// The local copy is removed and listeners notified before the Graph delete is sent; a failed
	/// delete is only logged and the message is not put back.
	/// </summary>
	public void DeleteMessage(string messageId) {
		mMessages.Remove(messageId);
		NotificationCenter.defaultCenter.PostNotification(this, "OnMessageNotifictation");
		FB.API("/" + messageId, HttpMethod.DELETE, DeleteMessageCallback);
	}

	/// <summary>
	/// Handles a session restored from a previous run with the same notification and profile query
	/// as a fresh login.
	/// </summary>
	void OnInitComplete() { 
		FB.ActivateApp();
		if (FB.IsLoggedIn) {
			Debug.Log("Already logged in");
			NotificationCenter.defaultCenter.PostNotification(this, "OnFBLoginNotifictation");
			mProfileRetries = 0;
			FB.API("/me?fields=id,name,friends.limit(100).fields(name,id)", HttpMethod.GET, ProfileCallback);
		}
	}

	private	void LoginCallback(ILoginResult result)	{
		// Posted before the IsLoggedIn check, so it fires even when the player cancels or login
		// fails.
		NotificationCenter.defaultCenter.PostNotification(this, "OnFBLoginNotifictation");
		if (FB.IsLoggedIn) {
			mProfileRetries = 0;
			FB.API("/me?fields=id,name,friends.limit(100).fields(name,id)", HttpMethod.GET, ProfileCallback);
			
			Util.AppsflyerTrackFBLogin();
		}
	}

	/// <summary>
	/// On error the same query is re-issued right away, at most three times after each login or
	/// restored session.
	/// </summary>
	private	void ProfileCallback(IGraphResult result)	{
		if (result.Error != null) {
			Debug.Log(result.Error);
			if (mProfileRetries++ < 3) {
				FB.API("/me?fields=id,name,friends.limit(100).fields(name,id)", HttpMethod.GET, ProfileCallback);
			}
		}
		else {
			Debug.Log (result.RawResult);
			// The player's own id goes first, followed by each friend, so scores and pictures are
			// fetched for everyone from one list.
			List<string> fbidList = new List<string>();

			Dictionary<string, object> json = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			mUser.userId = (string)json["id"];
			mUser.name = (string)json["name"];
			fbidList.Add (mUser.userId);
			
			object fjo;
			// When the reply has no friends field, only the player's own id is passed on.
			if (json.TryGetValue("friends", out fjo)) {	
				List<object> friendList = (List<object>)((Dictionary<string, object>)fjo)["data"];
				for (int i = 0; i < friendList.Count; i++) {
					FBUser fbuser = new FBUser();
					Dictionary<string, object> jo = friendList[i] as Dictionary<string, object>;
					fbuser.userId = (string)jo["id"];
					fbuser.name = (string)jo["name"];
					this.mFriends[fbuser.userId] = fbuser;
					fbidList.Add (fbuser.userId);
				}
			}
            SynDataHandler.instance.FetchScores(fbidList);
			FetchPicture(fbidList);

			CheckIncomingMessage();
		}
	}

	private	void FetchPicture(List<string> fbidList) {
		foreach (string fbid in fbidList) {
			StartCoroutine(LoadPictureEnumerator(fbid));
		}
	}

	private IEnumerator LoadPictureEnumerator(string id) {
		string url = string.Format("http://graph.facebook.com/{0}/picture?width=128&height=128", id);
		WWW www = new WWW(url);
		// Stores the texture the request produced and posts the id in a Hashtable, so listeners
		// can refresh just that avatar.
		yield return www;
		
		Hashtable data = new Hashtable();
		data["id"] = id;
		this.mAvatars[id] = www.texture;
		NotificationCenter.defaultCenter.PostNotification(this, "OnAvatarNotifictation", data);
	}

	private void CheckIncomingMessageCallback(IGraphResult result) {
		if (result.Error != null) {
			Debug.Log(result.Error);
			return;
		}

		// Rebuilt from scratch on each successful reply; on error the previous messages stay.
		mMessages.Clear();
		Dictionary<string, object> json = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		List<object> msgList = (List<object>)json["data"];
		for (int i = 0; i < msgList.Count; i++) {
			Dictionary<string, object> jo = msgList[i] as Dictionary<string, object>;
			Dictionary<string, object> joFrom = jo["from"] as Dictionary<string, object>;
			string fromid = (string)joFrom["id"];
			FBMessage message = new FBMessage();
			message.messageId	= (string)jo["id"];
			message.from		= fromid;
			message.fromName	= (string)joFrom["name"];
			message.message		= (string)jo["message"];
			string data			= (string)jo["data"];
			// Plain invites carry "{}" as data and contain neither heart key, so they are skipped;
			// a kept message also starts an avatar download if its sender has none cached.
			if (data.IndexOf(Config.FB_SENDHEART_KEY) >= 0 || data.IndexOf(Config.FB_ASKHEART_KEY) >= 0) {
				message.data = data;
				mMessages[message.messageId] = message;
				if (!mAvatars.ContainsKey(fromid)) {
					StartCoroutine(LoadPictureEnumerator(fromid));
				}
			}
		}
		// Posted only when at least one heart message exists, so an empty reply sends no
		// notification even though the old messages were cleared.
		if (mMessages.Count > 0) {
			NotificationCenter.defaultCenter.PostNotification(this, "OnMessageNotifictation");
		}
	}

	private	void DeleteMessageCallback(IGraphResult result)	{
		if (result.Error != null) {
			Debug.Log(result.Error);
			return;
		}
		Debug.Log("DeleteMessageCallback success");
	}
}
