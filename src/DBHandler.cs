/*
 * Keeps all player save data in one nested string-keyed dictionary. Awake loads it once from a
 * single PlayerPrefs entry, and the whole tree is written back after every change. On a first run
 * Awake builds defaults: settings, gems, items, full lives and an hour of unlimited life. On later
 * runs it decodes the stored JSON. In both cases it then adds any climb-day entries still missing.
 * Lives come from one reference timestamp rather than a stored count, and level scores form a
 * "levelN" map whose entry count doubles as the number of passed levels.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using Analytics;

/*
 *  存储数据到playerprefs中
 */
public class DBHandler : MonoBehaviour
{
	/// <summary>
	/// Set by the first DBHandler to wake; a later DBHandler's Awake does nothing, so its mData
	/// stays null and its accessors cannot be used.
	/// </summary>
	public static DBHandler instance;
	/// <summary>
	/// Root of the save tree, serialized as a whole by PersistentData; the "setting", "scores" and
	/// "climbLevels" sections are themselves Dictionary&lt;string, object&gt;.
	/// </summary>
	private Dictionary<string, object> mData;		// 所有数据都存到这个里面

	/*
	 * 完成各项内容的初始化 第一次载入时有默认值
	 */
	public void Awake()
	{
		if (instance == null)
		{
			instance = this;

			// The "db" entry is RC4-encoded when Config.DB_CRYPT is set, so the flag has to be the
			// same as when the entry was saved.
			if (PlayerPrefs.HasKey("db"))
			{
				string jsonStr = PlayerPrefs.GetString("db");

				if(Config.DB_CRYPT){
					jsonStr = Rc4Helper.DecodeRC4(jsonStr);
				}

				mData = Json.Deserialize(jsonStr) as Dictionary<string, object>;
			}
			else
			{
				mData = new Dictionary<string, object>();

				//Setting
				Dictionary<string, object> setting = new Dictionary<string, object>();
				setting["music"] = true;
				setting["sound"] = true;
				setting["notification"] = true;
				mData["setting"] = setting;

				//Other
				mData["rated"] = false;
				mData["iap"] = false;

				// New players start with 20 gems, or 1000 in non-release builds.
				mData["gem"] = 20;
				if (!Config.RELEASE_VERSION)
				{
					mData["gem"] = 1000;
				}
				mData["version"] = 20170313;
				// Each of the first three configured item keys starts with 3 uses, stored at the
				// root of mData rather than in a section.
				mData[Config.GAMEITEM_KEY[0]] = 3;
				mData[Config.GAMEITEM_KEY[1]] = 3;
				mData[Config.GAMEITEM_KEY[2]] = 3;

				//scores
				Dictionary<string, object> scores = new Dictionary<string, object>();
				mData["scores"] = scores;

				// Placing the reference time maxLife intervals in the past makes GetLifeInfo
				// report all 5 lives at once.
				int maxLife = 5;
				mData["maxLife"] = maxLife;
				mData["updatelifeSec"] = Util.GetSecondNow() - Config.LIFE_INCREASE_SEC * maxLife;
				
				mData["unlimitedLife"] = false;
				mData["unlimitedLifeEndTime"] = Util.GetSecondNow();
				// unlimitedLife was just set false, so this call always grants a new save its
				// first hour of unlimited life.
				SetUnlimitedLife(1);
				
				PersistentData();
			}

			//climb
			bool bFlag1 = mData.ContainsKey("climbLevels");
			// Runs for new and loaded saves alike, so days later added to Config.CLIMBTIME get
			// entries without touching existing ones.
			if(!bFlag1)
			{
				Dictionary<string, object> climbLevelsFlag = new Dictionary<string, object>();
				for(int i = 0; i < Config.CLIMBTIME.Length; ++i)
				{
					Dictionary<string, object> dictTmp = new Dictionary<string, object>();
					dictTmp["leftLevels"] = 5;
					dictTmp["ingameFlag"] = false;
					dictTmp["rewardFlag"] = false;
					dictTmp["ClosedFlag"] = false;

					string key = Config.CLIMBTIME[i];
					climbLevelsFlag[key] = dictTmp;
				}
				mData["climbLevels"] = climbLevelsFlag;
				
				PersistentData();
			}
			else
			{
				Dictionary<string, object> climbLevelsFlag = (Dictionary<string, object>)mData["climbLevels"];
				bool bChanged = false;
				// Only days without an entry are added, each with 5 levels left and all flags
				// cleared; the save is rewritten only if something was added.
				for(int i = 0; i < Config.CLIMBTIME.Length; ++i)
				{
					bool bHasKey = climbLevelsFlag.ContainsKey(Config.CLIMBTIME[i]);
					if(bHasKey)
					{
						continue;
					}
					Dictionary<string, object> dictTmp = new Dictionary<string, object>();
					dictTmp["leftLevels"] = 5;
					dictTmp["ingameFlag"] = false;
					dictTmp["rewardFlag"] = false;
					dictTmp["ClosedFlag"] = false;
					
					string key = Config.CLIMBTIME[i];
					climbLevelsFlag[key] = dictTmp;
					
					bChanged = true;
				}
				if(bChanged)
				{
					PersistentData();
				}
			}
		}
	}

	/// <summary>
	/// Overwrites the stored scores of the first min(GetMaxPassedLevel(), 9) levels with
	/// LevelDropParamLoader totals, then sets "version" to 2 so later calls return at once. New
	/// saves store a different version value, so the first call runs on them too. Example: 12
	/// passed levels rewrites level1..level9; 4 passed rewrites level1..level4. Keys stay the same,
	/// so the passed count is unchanged.
	/// </summary>
	public void refreshOldVersionLevelScore()
	{
		int version = (int)mData["version"];
		if(version == 2)
		{
			return;
		}
		mData["version"] = 2;
		
		int nMaxLevel = GetMaxPassedLevel();
		int nRefLevel = 9;	//实际改造最高9关
		int refCnt = (nMaxLevel > nRefLevel) ? nRefLevel : nMaxLevel;	
		
		for(int i = 0; i < refCnt; ++i)
		{
			int realLevel = i + 1;
			int levelRealScore = LevelDropParamLoader.getInstance().getLevelTotalScore(realLevel);
			((Dictionary<string, object>)mData["scores"])["level" + realLevel] = levelRealScore;
		}
		
		PersistentData();
	}

	/// <summary>
	/// Returns the stored id, or on first call builds one from the current second count followed by
	/// a random number below 10,000,000 and persists it. Seeding Random here also reseeds Unity's
	/// shared random state.
	/// </summary>
	public string getAccountId()
	{
		string accountId = "test001";
		bool bHasKey = mData.ContainsKey("accountId");
		if (bHasKey)
		{
			accountId = (string)mData["accountId"];
		}
		else
		{
			int cur_sec = Util.GetSecondNow();
			Random.seed = cur_sec;
			int rand_num = Random.Range(0, 10000000);
			accountId = cur_sec.ToString() + rand_num.ToString();
			mData["accountId"] = accountId;
			PersistentData();
		}

		return accountId;
	}

	//生命相关
	public LifeInfo GetLifeInfo()
	{
		// Lives are derived from the time since "updatelifeSec": one per Config.LIFE_INCREASE_SEC,
		// capped at maxLife. recoverSec is the remainder within the current interval, or 0 when
		// full. Example with an 1800-second interval and maxLife 5: 4000 seconds gives 2 lives and
		// recoverSec 400; 10000 seconds gives 5 and 0.
		LifeInfo info = new LifeInfo();
		
		//总的体力计算
		int maxLife = (int)mData["maxLife"];
		int lastCalLifeSec = (int)mData["updatelifeSec"];
		int curSec = Util.GetSecondNow();
		int deltaSec = curSec - lastCalLifeSec;
		
		info.maxLifeCount = maxLife;
		int nCanDefLife = deltaSec / Config.LIFE_INCREASE_SEC;
		if(nCanDefLife >= maxLife)
		{
			info.lifeCount = maxLife;
			info.recoverSec = 0;
		}
		else if(nCanDefLife < 0)
		{
			info.lifeCount = 0;
			info.recoverSec = Mathf.Abs(deltaSec % Config.LIFE_INCREASE_SEC);
		}
		else
		{
			info.lifeCount = nCanDefLife;
			info.recoverSec = Mathf.Abs(deltaSec % Config.LIFE_INCREASE_SEC);
		}
		
		// A reference time in the future is pulled back so regeneration restarts from now; with
		// lifeCount 0 it becomes curSec.
		if(deltaSec < 0)
		{
			mData["updatelifeSec"] = curSec - Config.LIFE_INCREASE_SEC * info.lifeCount;
			PersistentData();
		}
		
		return info;
	}
	
	// 消耗一条体力
	public bool ReduceOneLife()
	{
		// Unlimited life makes this succeed without spending; otherwise a life is spent by moving
		// the reference forward one interval, and false is returned unchanged when less than one
		// full life exists.
		if(CheckUnlimitedLife())
		{
			return true;
		}
		
		int maxLife = (int)mData["maxLife"];
		int lastCalLifeSec = (int)mData["updatelifeSec"];
		int curSec = Util.GetSecondNow();
		int deltaSec = curSec - lastCalLifeSec;
		
		if(deltaSec < Config.LIFE_INCREASE_SEC)
		{
			return false;
		}
		
		//判断体力是否超过上限体力，体力只要在上限之下，游戏中时体力可以超出上线
		if(deltaSec > Config.LIFE_INCREASE_SEC * maxLife)
		{
			// Surplus beyond the cap is dropped first, leaving exactly maxLife-1 lives. Example:
			// maxLife 5 and 7 intervals elapsed leaves 4, not 6.
			mData["updatelifeSec"] = curSec - Config.LIFE_INCREASE_SEC * (maxLife - 1);
		}
		else
		{
			mData["updatelifeSec"] = lastCalLifeSec + Config.LIFE_INCREASE_SEC;
		}
		
		PersistentData();
		return true;
	}
	
	// 加一条体力
	public void addOneLife()
	{
		// Moving the reference back one interval adds a life; GetLifeInfo still caps the reported
		// count at maxLife.
		int lastCalLifeSec = (int)mData["updatelifeSec"];
		mData["updatelifeSec"] = lastCalLifeSec - Config.LIFE_INCREASE_SEC;
		PersistentData();
	}
	
	//完全补满体力
	public void refillAllHeart()
	{
		// Same placement as a new save: maxLife intervals before now means full lives.
		int maxLife = (int)mData["maxLife"];
		int curSec = Util.GetSecondNow();
		
		mData["updatelifeSec"] = curSec - Config.LIFE_INCREASE_SEC * maxLife;
		
		PersistentData();
	}
	
	//设置无限生命 超时 pass
	public void SetUnlimitedLife(int hour)
	{
		// Replaces the end time with now plus hour hours rather than extending it; returns
		// unchanged when already active with at least that long left, and does nothing for hour <=
		// 0. Example: 30 minutes left and hour 1 gives a full hour; 2 hours left keeps 2.
		bool bUnlimitedLife = (bool)mData["unlimitedLife"];
		if(bUnlimitedLife && GetUnlimitedLifeSec() >= hour * 3600)
		{
			return;
		}
		
		if(hour > 0)
		{
			mData["unlimitedLife"] = true;
			mData["unlimitedLifeEndTime"] = Util.GetSecondNow() + hour * 60 * 60;
			
			PersistentData();
		}
	}
	
	//检测是不是无限体力状态
	public bool CheckUnlimitedLife()
	{
		
		// Expiry is applied lazily: once the end time passes, the flag is cleared and saved on the
		// next check.
		bool unlimitedLife = (bool)mData["unlimitedLife"];
		if(unlimitedLife)
		{
			int unlimitedLifeEndTime = (int)mData["unlimitedLifeEndTime"];
			if(Util.GetSecondNow() > unlimitedLifeEndTime)
			{
				mData["unlimitedLife"] = false;
				mData["unlimitedLifeEndTime"] = Util.GetSecondNow();
				
				PersistentData();
				return false;
			}
		}
		
		return unlimitedLife;
	}
	
	//获取无限生命剩余时间
	public int GetUnlimitedLifeSec()
	{
		// Not clamped, so it goes negative after the end time.
		int unlimitedLifeEndTime = (int)mData["unlimitedLifeEndTime"];
		return unlimitedLifeEndTime - Util.GetSecondNow();
	}

	// 游戏币
	public int GetGemCount()
	{
		return (int)mData["gem"];
	}

	/// <summary>
	/// Plays the purchase sound on every call, reward bonuses included, and returns the new total.
	/// </summary>
	public int AddGem(int add)
	{
		AudioManager.instance.PlayIapSound();

		mData["gem"] = (int)mData["gem"] + add;
		PersistentData();
		return (int)mData["gem"];
	}

	//道具相关
	//获取道具数量
	public int GetGameItemCount(string itemKey)
	{
		// itemKey must already exist at the root of mData; only the three configured item keys are
		// created by default.
		return (int)mData[itemKey];
	}

	//补充道具
	public int RefillGameItem(string itemKey)
	{
		// Sets the count to 3 whatever it was, so a larger count is lowered.
		mData[itemKey] = 3;
		PersistentData();
		return 3;
	}

	//增加道具个数
	public void addGameItem(string itemKey, int num)
	{
		mData[itemKey] = (int)mData[itemKey] + num;
		PersistentData();
	}

	//道具数量减1
	public int useGameItem(string itemKey)
	{
		mData[itemKey] = (int)mData[itemKey] - 1;
		PersistentData();
		return (int)mData[itemKey];
	}

	// 首次充值奖励
	public void RewardFirstIap()
	{
		AddGem(10);
		string item1Key = Config.GAMEITEM_KEY[0];
		mData[item1Key] = (int)mData[item1Key] + 3;
		PersistentData();
	}

	// 获取已通过的关卡数
	public int GetMaxPassedLevel()
	{
		// Equals the highest passed level only while keys run level1..levelN without gaps;
		// GetScores and SynScores index by that.
		return ((Dictionary<string, object>)mData["scores"]).Count;
	}

	// 获取通关积分
	public List<int> GetScores()
	{
		// List index i holds the score of level i+1.
		List<int> scores = new List<int>();
		int maxLevel = GetMaxPassedLevel();

		for(int i = 1; i <= maxLevel; i++){
			int score = GetScore(i);
			scores.Add(score);
		}

		return scores;
	}
	
	// 获取一个关卡的积分
	public int GetScore(int level)
	{
		int maxLevel = GetMaxPassedLevel();
		if (level > maxLevel)
		{
			return 0;
		}

		bool bFlag = ((Dictionary<string, object>)mData["scores"]).ContainsKey("level" + level);
		if(!bFlag)
		{
			return 0;
		}

		int score = (int)(((Dictionary<string, object>)mData["scores"])["level" + level]);
		return score;
	}

	// 保存一个关卡积分
	public void SaveLevelScore(int level, int score)
	{
		// Skipped while RamData.m_bClimbFlag is set, and only a higher score is kept. A first pass
		// (old score 0) adds an entry, raises GetMaxPassedLevel by one and sends a
		// "levelN_achieved" event. Each improvement is pushed to SynDataHandler.
		if(RamData.m_bClimbFlag)
		{
			return;
		}
		
		int old_score = GetScore(level);
		
		if(score <= old_score){
			return;
		}
				
		((Dictionary<string, object>)mData["scores"])["level" + level] = score;	// 如果至少通过了一关 加1就是已解锁的关卡数
		PersistentData();

		SynDataHandler.instance.SynScoreToCloud();	

		if(old_score == 0){
			Dictionary<string, string> eventParm = new Dictionary<string, string>();
			AppsFlyer.trackRichEvent("level"+level+"_achieved", eventParm);
		}
	}

	// 同步网络上的积分
	public void SynScores(List<object> netScoresObj)
	{
		// Merges a remote list where index i is level i+1, keeping the higher score per level, but
		// only when it has at least as many levels as local; a shorter list is ignored. maxLevel
		// is re-read each pass because adding a level grows the count. Example: 3 local levels and
		// remote [5,0,9,7] take the max for levels 1-3 and add level4 as 7.
		Dictionary<string, object> scoresDic = (Dictionary<string, object>)mData["scores"];

		if(netScoresObj.Count >= scoresDic.Count){
			for(int i=0; i<netScoresObj.Count; i++){
				int netScore = (int)netScoresObj[i];
				int netLevel = i + 1;

				int maxLevel = GetMaxPassedLevel();
				if(netLevel <= maxLevel){
					int curScore = (int)(scoresDic["level"+netLevel]);
					if(curScore < netScore){
						scoresDic["level"+netLevel] = netScore;
					}
				}
				else{
					scoresDic["level"+netLevel] = netScore;
				}
			}
			PersistentData();
		}
	}
	
	//爬塔关卡部分
	public int nClimbLevelLeft
	{
		// 100 is returned when no climb day in the last three has an entry.
		get
		{
			string climbCurTimeStr = getClimbCurTimeStr();
			if(climbCurTimeStr == string.Empty)
			{
				return 100;
			}
			
			Dictionary<string, object> climbLevelsDict = (Dictionary<string, object>)mData["climbLevels"];
			if(climbLevelsDict.ContainsKey(climbCurTimeStr))
			{
				Dictionary<string, object> curLevelDict = (Dictionary<string, object>)climbLevelsDict[climbCurTimeStr];
				int nLeft = (int)curLevelDict["leftLevels"];
				return nLeft;
			}
			return 100;
		}
		set
		{
			string climbCurTimeStr = getClimbCurTimeStr();
			
			Dictionary<string, object> climbLevelsDict = (Dictionary<string, object>)mData["climbLevels"];
			Dictionary<string, object> curLevelDict = (Dictionary<string, object>)climbLevelsDict[climbCurTimeStr];
			
			curLevelDict["leftLevels"] = value;
			PersistentData();
		}
	}
	
	/// <summary>
	/// Both flag properties and the nClimbLevelLeft setter index the current climb day directly, so
	/// they require getClimbCurTimeStr to return a day present in "climbLevels".
	/// </summary>
	public bool bClimbIngameFlag
	{
		get
		{
			string climbCurTimeStr = getClimbCurTimeStr();
			
			Dictionary<string, object> climbLevelsDict = (Dictionary<string, object>)mData["climbLevels"];
			Dictionary<string, object> curLevelDict = (Dictionary<string, object>)climbLevelsDict[climbCurTimeStr];
			return (bool)curLevelDict["ingameFlag"];
		}
		set
		{
			string climbCurTimeStr = getClimbCurTimeStr();
			
			Dictionary<string, object> climbLevelsDict = (Dictionary<string, object>)mData["climbLevels"];
			Dictionary<string, object> curLevelDict = (Dictionary<string, object>)climbLevelsDict[climbCurTimeStr];
			
			curLevelDict["ingameFlag"] = value;
			PersistentData();
		}
	}
	
	public bool bClimbRewardFlag
	{
		get
		{
			string climbCurTimeStr = getClimbCurTimeStr();
			
			Dictionary<string, object> climbLevelsDict = (Dictionary<string, object>)mData["climbLevels"];
			Dictionary<string, object> curLevelDict = (Dictionary<string, object>)climbLevelsDict[climbCurTimeStr];
			return (bool)curLevelDict["rewardFlag"];
		}
		set
		{
			string climbCurTimeStr = getClimbCurTimeStr();
			
			Dictionary<string, object> climbLevelsDict = (Dictionary<string, object>)mData["climbLevels"];
			Dictionary<string, object> curLevelDict = (Dictionary<string, object>)climbLevelsDict[climbCurTimeStr];
			
			curLevelDict["rewardFlag"] = value;
			PersistentData();
		}
	}
	
	public bool isClimbEnable()
	{
		return false;
	}
	
	/// <summary>
	/// Checks today, yesterday, then two days ago by local date in yyyy-MM-dd form, which must
	/// match the Config.CLIMBTIME strings; string.Empty when none has an entry.
	/// </summary>
	public string getClimbCurTimeStr()
	{
		Dictionary<string, object> climbLevelsDict = (Dictionary<string, object>)mData["climbLevels"];
		
		string today = System.DateTime.Now.ToString("yyyy-MM-dd");
		string yestoday = System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
		string lastday = System.DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd");
		
		bool bFlagToday = climbLevelsDict.ContainsKey(today);
		if(bFlagToday)
		{
			return today;
		}
		bool bFlagYestoday = climbLevelsDict.ContainsKey(yestoday);
		if(bFlagYestoday)
		{
			return yestoday;
		}
		bool bFlagLastday = climbLevelsDict.ContainsKey(lastday);
		if(bFlagLastday)
		{
			return lastday;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Sets ClosedFlag on the current climb day only if that day has an entry.
	/// </summary>
	public void closeCurClimb()
	{
		string curDay = getClimbCurTimeStr();
		
		Dictionary<string, object> climbLevelsDict = (Dictionary<string, object>)mData["climbLevels"];
		bool bFlagToday = climbLevelsDict.ContainsKey(curDay);
		if(bFlagToday)
		{
			Dictionary<string, object> curLevelDict = (Dictionary<string, object>)climbLevelsDict[curDay];
			curLevelDict["ClosedFlag"] = true;
			
			PersistentData();
		}
	}

	//全局设置
	public bool musicOn
	{
		// These settings live in the "setting" section created for new saves; each setter saves at
		// once.
		get
		{
			return (bool)((Dictionary<string, object>)mData["setting"])["music"];
		}
		set
		{
			((Dictionary<string, object>)mData["setting"])["music"] = value;
			PersistentData();
		}
	}

	public bool soundOn
	{
		get
		{
			return (bool)((Dictionary<string, object>)mData["setting"])["sound"];
		}
		set
		{
			((Dictionary<string, object>)mData["setting"])["sound"] = value;
			PersistentData();
		}
	}

	public bool notification
	{
		get
		{
			return (bool)((Dictionary<string, object>)mData["setting"])["notification"];
		}
		set
		{
			((Dictionary<string, object>)mData["setting"])["notification"] = value;
			PersistentData();
		}
	}

	public bool rated
	{
		get
		{
			return (bool)mData["rated"];
		}
		set
		{
			mData["rated"] = value;
			PersistentData();
		}
	}

	public bool iap
	{
		get
		{
			return (bool)mData["iap"];
		}
		set
		{
			mData["iap"] = value;
			PersistentData();
		}
	}

	//int
	public int fullADInterval
	{
		// Optional values are absent from new saves; getters return a default without storing it,
		// and the key appears only after the first set.
		get
		{
			if (mData.ContainsKey("fullAD"))
			{
				return (int)mData["fullAD"];
			}
			return Config.DEFAULT_AD_INTERVAL;
		}
		set
		{
			mData["fullAD"] = value;
			PersistentData();
		}
	}

	public int rateBonus // gem
	{
		get
		{
			if (mData.ContainsKey("rateBonus"))
			{
				return (int)mData["rateBonus"];
			}
			return 0;
		}
		set
		{
			mData["rateBonus"] = value;
			PersistentData();
		}
	}

	public int ratePopSecond
	{
		get
		{
			if (mData.ContainsKey("ratePopSecond"))
			{
				return (int)mData["ratePopSecond"];
			}
			return -1;
		}
		set
		{
			mData["ratePopSecond"] = value;
			PersistentData();
		}
	}

	public int ratePopStartLevel
	{
		get
		{
			if (mData.ContainsKey("ratePopStartLevel"))
			{
				return (int)mData["ratePopStartLevel"];
			}
			return Config.DEFAULT_RATE_STARTLEVEL;
		}
		set
		{
			mData["ratePopStartLevel"] = value;
			PersistentData();
		}
	}
	
	public int adStartLevel
	{
		get
		{
			if (mData.ContainsKey("adStartLevel"))
			{
				return (int)mData["adStartLevel"];
			}
			return Config.DEFAULT_AD_STARTLEVEL;
		}
		set
		{
			mData["adStartLevel"] = value;
			PersistentData();
		}
	}

	// list dic
	public List<object> dailyBonusList
	{
		// The stored list itself is returned, so in-place edits change mData without saving until
		// a setter runs.
		get
		{
			if (mData.ContainsKey("dailyBonusList"))
			{
				return (List<object>)mData["dailyBonusList"];
			}
			return Config.DEFAULT_DAILYBOUNS_LIST;
		}
		set
		{
			mData["dailyBonusList"] = value;
			PersistentData();
		}
	}

	public string fbPlacementID
	{
		get
		{
			string defaultTestIndentify = "YOUR_FB_PLACEMENT_ID";
			if (mData.ContainsKey("fbPlacementID"))
			{
				return (string)mData["fbPlacementID"];
			}
			return defaultTestIndentify;
		}
		set
		{
			mData["fbPlacementID"] = value;
			PersistentData();
		}
	}

	public bool runNormalFlag
	{
		get
		{
			if (mData.ContainsKey("runNormalFlag"))
			{
				return (bool)mData["runNormalFlag"];
			}
			return true;
		}
		set
		{
			mData["runNormalFlag"] = value;
			PersistentData();
		}
	}
	
	public List<object> adOrder
	{
		get
		{
			if (mData.ContainsKey("adOrder"))
			{
				return (List<object>)mData["adOrder"];
			}
			return Config.DEFAULT_AD_ORDER;
		}
		set
		{
			mData["adOrder"] = value;
			PersistentData();
		}
	}
	
	// 每日奖励 日期字符串list
	public List<object> dailyBonusDateStringList
	{
		get
		{
			if (mData.ContainsKey("dailyBonusDateStringList"))
			{
				return (List<object>)mData["dailyBonusDateStringList"];
			}
			return new List<object>();
		}
		// Storing a new date list also clears dailyReward in the same save.
		set
		{
			mData["dailyBonusDateStringList"] = value;
			mData["dailyReward"] = false;
			PersistentData();
		}
	}
	
	//每日奖励 是否有可以领取的奖励 
	public bool dailyReward
	{
		// True when never set, so a save without the key offers a reward.
		get
		{
			if (mData.ContainsKey("dailyReward"))
			{
				return (bool)mData["dailyReward"];
			}
			return true;
		}
		set
		{
			mData["dailyReward"] = value;
			PersistentData();
		}
	}

	// 反馈
	public bool feedback
	{
		// Read-only here; only RewardFeedback sets it.
		get
		{
			if (mData.ContainsKey("feedback"))
			{
				return (bool)mData["feedback"];
			}
			return false;
		}
	}

	//反馈奖励
	public void RewardFeedback()
	{
		// Grants 5 gems, 3 of the first item and an hour of unlimited life under
		// SetUnlimitedLife's rules, then marks feedback given.
		AddGem(5);
		string item1Key = Config.GAMEITEM_KEY[0];
		mData[item1Key] = (int)mData[item1Key] + 3;
		SetUnlimitedLife(1);
		mData["feedback"] = true;
		PersistentData();
	}

	//记录视频播放详情
	public void WatchVideoDone()
	{
		// Views are counted per local day: the same date increments "watchVideoCount", any other
		// date resets it to 1.
		AddGem(Config.DEFAULT_VIDEO_GEM_BONUS);

		string todayString = System.DateTime.Now.ToString("yyyy-MM-dd");
		if(mData.ContainsKey("watchVideoDate"))
		{
			string oldDateStr = System.Convert.ToString(mData["watchVideoDate"]);
			if(todayString == oldDateStr)
			{
				int count = (int)mData["watchVideoCount"];
				mData["watchVideoCount"] = count + 1;
			}
			else
			{
				mData["watchVideoDate"] = todayString;
				mData["watchVideoCount"] = 1;
			}
		}
		else
		{
			mData["watchVideoDate"] = todayString;
			mData["watchVideoCount"] = 1;
		}

		PersistentData();
	}

	//是否可以观看视频
	public bool CanWatchVideo()
	{
		// Paying users are blocked when Config.IAP_NO_VIDEO is set; otherwise only today's count
		// can block, so an older stored date always allows watching.
		if(iap && Config.IAP_NO_VIDEO)
		{		//付费用户是否限制看视频
			return false;
		}

		string todayString = System.DateTime.Now.ToString("yyyy-MM-dd");
		if(mData.ContainsKey("watchVideoDate")){
			string oldDateStr = System.Convert.ToString(mData["watchVideoDate"]);
			if(todayString == oldDateStr){
				int count = (int)mData["watchVideoCount"];
				if(count >= Config.MAX_WATCHVIDEOCOUNT_ONEDAY){
					return false;
				}
			}
		}

		return true;
	}

	//是否显示反馈按钮
	public bool ShowFeedbackBtn()
	{
		return (!rated) && (GetMaxPassedLevel() >= 10) ;
	}

	/// <summary>
	/// The single write path: every mutator calls it, so each change rewrites the whole tree and
	/// calls PlayerPrefs.Save.
	/// </summary>
	private void PersistentData()
	{
		string jsonStr = Json.Serialize(mData);

		if (Config.DB_CRYPT)
		{
			jsonStr = Rc4Helper.EncodeRC4(jsonStr);
		}

		PlayerPrefs.SetString("db", jsonStr);
		PlayerPrefs.Save();
	}
}
