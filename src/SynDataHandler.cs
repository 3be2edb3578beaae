/*
 * Talks to the score server through WWW coroutines and copies the results into DBHandler. On wake
 * it pulls a JSON config. On start it loads the daily-bonus date streak and rechecks it against
 * server time every five minutes. FetchScores posts friend ids as an RC4-hex form field, stores
 * friends' scores locally and the player's own through DBHandler, and uploads the player's scores
 * after a successful fetch. mFetchScoresSuccess links the two, since uploads are refused until a
 * fetch succeeds and Clear resets it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System.Security.Cryptography;
using Facebook.Unity;

public class SynDataHandler : MonoBehaviour
{
    public static SynDataHandler instance = null;
    private bool mFetchScoresSuccess = false;


    void Awake()
    {
        // Only the first instance claims the singleton and fetches config. A later copy neither
        // replaces it nor starts a request.
        if (instance == null)
        {
            instance = this;

            StartCoroutine(this.FetchNetConfig());
        }
    }

    /// <summary>
    /// Base address to which each request appends a relative path such as netTime, android.html or
    /// update.
    /// </summary>
    private string SERVER_URL
        = "http://scores.example:4000/game/";

    public Dictionary<string, List<int>> friendScores
    {
        get { return mFriendScores; }
    }

    public bool fetchScoresSuccess
    {
        get { return mFetchScoresSuccess; }
    }
    
    /// <summary>
    /// Gap between consecutive bonus dates: exactly this much continues the streak, and more breaks
    /// it.
    /// </summary>
    private System.TimeSpan mOneDay = System.TimeSpan.FromHours(24);

    /// <summary>
    /// Maps each friend id to that friend's scores, replaced per id on each successful fetch. Ids
    /// missing from a response keep their older lists until Clear.
    /// </summary>
    private Dictionary<string, List<int>> mFriendScores = new Dictionary<string, List<int>>();
    
    /// <summary>
    /// Dates of the current consecutive daily-bonus streak, appended in order. RepeatFetchNetTime
    /// reads only the last entry.
    /// </summary>
    private List<System.DateTime> mDailyBonusDateList = new List<System.DateTime>();
    
    /// <summary>
    /// Drops friend scores and blocks uploads until FetchScores succeeds again.
    /// </summary>
    public void Clear()
    {
    	mFriendScores.Clear();
    	mFetchScoresSuccess = false;
    }

    // Use this for initialization
    void Start()
    {
        List<object> dateStringList = DBHandler.instance.dailyBonusDateStringList;
        // An early fixed date guarantees that RepeatFetchNetTime has a last entry to read, and it
        // lets today count as a new day.
        if (dateStringList.Count == 0)
        {
            dateStringList.Add("2010-10-10");
        }
        for (int i = 0; i < dateStringList.Count; i++)
        {
            string dateString = (string)dateStringList[i];
            // DateTime.Parse throws on a stored string it cannot read, so the stored list must
            // hold parseable dates.
            mDailyBonusDateList.Add(System.DateTime.Parse(dateString));
        }
        
        // A delay of 0 runs the first check at once, and the coroutine then re-arms itself.
        StartCoroutine(this.RepeatFetchNetTime(0));
    }

    

    System.Collections.IEnumerator RepeatFetchNetTime(float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        System.DateTime now = System.DateTime.Now;
        // Midnight of the local day, so the comparison works by calendar day only.
        System.DateTime localToday = new System.DateTime(now.Year, now.Month, now.Day);

        // Captured before the request, so the callback compares against the streak as it stood
        // when this check began.
        System.DateTime lastBonusDate = mDailyBonusDateList[mDailyBonusDateList.Count - 1];
        // The local clock only decides whether to ask the server. The streak itself is judged on
        // server time.
        if (lastBonusDate < localToday)
        {
            StartCoroutine(FetchNetTimeString((netTimeString) =>
            {
                System.DateTime netTime = System.DateTime.Parse(netTimeString);
                System.DateTime netDate = new System.DateTime(netTime.Year, netTime.Month, netTime.Day);
                // Counting in days, with the last bonus on day N: server day N+1 extends the
                // streak, server day N+3 clears it and restarts at N+3, and server day N or
                // earlier changes nothing.
                if (netDate - lastBonusDate >= mOneDay)
                {
                    if (netDate - lastBonusDate > mOneDay)
                    {
                        mDailyBonusDateList.Clear();
                    }
                    mDailyBonusDateList.Add(netDate);
                    List<object> dateStringList = new List<object>();
                    for (int i = 0; i < mDailyBonusDateList.Count; i++)
                    {
                        // The whole list is written back to DBHandler as yyyy-MM-dd strings, the
                        // same form Start parses.
                        dateStringList.Add(mDailyBonusDateList[i].ToString("yyyy-MM-dd"));
                    }
                    DBHandler.instance.dailyBonusDateStringList = dateStringList;
                }
            })); ;
        }
        // Starts a fresh copy 300 s out, whether or not the server was asked, which keeps one
        // check every five minutes.
        StartCoroutine(RepeatFetchNetTime(5 * 60));
    }

    System.Collections.IEnumerator FetchNetTimeString(System.Action<string> callback)
    {
        string relative = "netTime";
        string url = SERVER_URL + relative;

        WWW www = new WWW(url);

        yield return www;

        // On any error the callback is skipped, so no bonus date changes until a later check
        // succeeds.
        if (www.error == null)
        {
            Debug.Log("FetchNetTimeString is :" + www.text);
            callback(www.text);
        }
    }

    public System.Collections.IEnumerator FetchNetConfig()
    {
        string relative = "android.html";
        string url = SERVER_URL + relative;

        WWW www = new WWW(url);

        yield return www;

        if (www.error == null)
        {
            string json = www.text;

            // Each known key is optional, and a missing one leaves the DBHandler value untouched.
            // A cast to the wrong type throws InvalidCastException and stops the remaining keys
            // from being read.
            var config = Json.Deserialize(json) as Dictionary<string, object>;
            // use config

            string ratePopName = "ratePopStartLevel";
            string adName = "adStartLevel";
            string dailyBonusName = "dailyBonus";
            string fullADName = "fullAD";
            string rateBonusName = "rateBonus";
            string adOrderName = "adOrder";
            string fbPlacementIDName = "fbPlacementID";
            string runNormalFlagName = "runNormalFlag";
            
            if (config.ContainsKey(fullADName))
            {
                DBHandler.instance.fullADInterval = (int)config[fullADName];
            }
            if (config.ContainsKey(rateBonusName))
            {
                DBHandler.instance.rateBonus = (int)config[rateBonusName];
            }
            if (config.ContainsKey(ratePopName))
            {
                DBHandler.instance.ratePopStartLevel = (int)config[ratePopName];
            }
            if (config.ContainsKey(adName))
            {
                DBHandler.instance.adStartLevel = (int)config[adName];
            }
            if (config.ContainsKey(dailyBonusName))
            {
                DBHandler.instance.dailyBonusList = (List<object>)config[dailyBonusName];
            }
            if (config.ContainsKey(adOrderName))
            {
                DBHandler.instance.adOrder = (List<object>)config[adOrderName];
            }
            if(config.ContainsKey(fbPlacementIDName))
            {
            	DBHandler.instance.fbPlacementID = (string)config[fbPlacementIDName];
            }
            if(config.ContainsKey(runNormalFlagName))
            {
            	DBHandler.instance.runNormalFlag = (bool)config[runNormalFlagName];
            }
        }
        else
        {
            // A failure is only logged, and DBHandler keeps whatever values it already had.
            Debug.Log("ERROR: " + www.error);
        }
    }

    public void FetchScores(List<string> fbids)
    {
        // Returns at once. Results arrive later through mFriendScores, DBHandler and the posted
        // notification.
        StartCoroutine(FetchScoresRequest(fbids));
    }

    System.Collections.IEnumerator FetchScoresRequest(List<string> fbids)
    {
        Debug.Log("before FetchScoresRequest result:" + fbids[0]);
        var requestData = new Dictionary<string, object>();
        // The request body is {"friends": [ids]}, serialized, RC4-encoded to hex and sent as the
        // form field data.
        requestData["friends"] = fbids;
        string dataText = Json.Serialize(requestData);
        WWWForm form = new WWWForm();
        form.AddField("data", Rc4Helper.EncodeRC4(dataText));
        string relative = "update?friend=1";
        string url = SERVER_URL + relative;
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null)
        {
            string result = www.text;
            // The reply is RC4 hex too. It decodes to an object keyed by user id, with each value
            // a list of scores.
            result = Rc4Helper.DecodeRC4(result);
            Debug.Log("FetchScoresRequest result:" + result);
            var dataObject = Json.Deserialize(result) as Dictionary<string, object>;
            foreach (var item in dataObject)
            {
                string fbuserId = item.Key;
                List<object> scores = (List<object>)item.Value;
                // The signed-in player's own entry goes to DBHandler instead of the friend map.
                if (fbuserId == FBHandler.instance.user.userId)
                {
                    DBHandler.instance.SynScores(scores);
                }
                else
                {
                    List<int> myScores = new List<int>();
                    // A fresh list replaces any earlier one for this friend before it is filled.
                    mFriendScores[fbuserId] = myScores;
                    for (int i = 0; i < scores.Count; i++)
                    {
                        int score = (int)scores[i];
                        myScores.Add(score);
                    }
                }
            }
            // Set before SynScoreToCloud so its guard passes, though the upload still needs a
            // Facebook login.
            mFetchScoresSuccess = true;

            SynScoreToCloud();
        }

        // Posted on failure as well, so listeners must check fetchScoresSuccess.
        NotificationCenter.defaultCenter.PostNotification(this, "OnSynScoreSuccessNotifictation");
    }

    public void SynScoreToCloud()
    {
        // Returns silently if no fetch has succeeded since the last Clear, or if there is no
        // Facebook login.
        if (!mFetchScoresSuccess || !FB.IsLoggedIn)
        {
            return;
        }
        StartCoroutine(SynScoreToCloudRequest());
    }

    System.Collections.IEnumerator SynScoreToCloudRequest()
    {
        var requestData = new Dictionary<string, object>();
        // The body is {"fbid": own id, "scores": DBHandler's list}, encoded the same way as the
        // fetch. The reply is not read.
        List<int> scoreList = DBHandler.instance.GetScores();
        requestData["fbid"] = FBHandler.instance.user.userId;
        requestData["scores"] = scoreList;
        string dataText = Json.Serialize(requestData);

        WWWForm form = new WWWForm();
        form.AddField("data", Rc4Helper.EncodeRC4(dataText));

        string relative = "update";
        string url = SERVER_URL + relative;
        WWW www = new WWW(url, form);
        yield return www;
    }
    
    /// <summary>
    /// Same flow as FetchScoresRequest but with two fixed friend ids. Errors are logged, and no
    /// upload follows success.
    /// </summary>
    System.Collections.IEnumerator FetchScoresRequestTest()
    {
        var requestData = new Dictionary<string, object>();
        requestData["friends"] = new List<string>(){"abcdef", "12345", };
        string dataText = Json.Serialize(requestData);
        Debug.Log(dataText);
        WWWForm form = new WWWForm();
        form.AddField("data", Rc4Helper.EncodeRC4(dataText));
        string relative = "update?friend=1";
        string url = SERVER_URL + relative;
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null)
        {
            string result = www.text;
            result = Rc4Helper.DecodeRC4(result);
            Debug.Log("FetchScoresRequestTest:" + result);
            var dataObject = Json.Deserialize(result) as Dictionary<string, object>;
            foreach (var item in dataObject)
            {
                string fbuserId = item.Key;
                List<object> scores = (List<object>)item.Value;
                if (fbuserId == FBHandler.instance.user.userId)
                {
                    DBHandler.instance.SynScores(scores);
                }
                else
                {
                    List<int> myScores = new List<int>();
                    mFriendScores[fbuserId] = myScores;
                    for (int i = 0; i < scores.Count; i++)
                    {
                        int score = (int)scores[i];
                        myScores.Add(score);
                    }
                }
            }
            mFetchScoresSuccess = true;
        }
        else
        {
            Debug.Log("FetchScoresRequestTest:" + www.error);
        }

        NotificationCenter.defaultCenter.PostNotification(this, "OnSynScoreSuccessNotifictation");
    }
    
    /// <summary>
    /// Posts six fixed scores, 100000 to 100005, for a fixed id, and only logs an error.
    /// </summary>
    System.Collections.IEnumerator SynScoreToCloudRequestTest()
    {
        var requestData = new Dictionary<string, object>();
        List<int> scoreList = new List<int>();
        for (int i = 0; i < 6; i++)
        {
            scoreList.Add(i + 100000);
        }
        requestData["fbid"] = "abcdef";
        requestData["scores"] = scoreList;
        string dataText = Json.Serialize(requestData);

        WWWForm form = new WWWForm();
        form.AddField("data", Rc4Helper.EncodeRC4(dataText));

        string relative = "update";
        string url = SERVER_URL + relative;
        WWW www = new WWW(url, form);
        yield return www;

        if (www.error == null)
        {
            string j = www.text;
        }
        else
        {
            Debug.Log("SynScoreToCloudRequestTest" + www.error);
        }
    }
}
