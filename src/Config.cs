/*
 * Holds game-wide tuning constants and lookup tables that other code reads as static fields, plus
 * a GameItem record describing purchasable items. Static initializers run in declaration order, so
 * derived fields such as MULTISCREEN_ONUPDATE and GAMEITEMS must stay below the fields they read.
 * Only ScreenWidthUnit and EDITOR_FLAG are writable at runtime.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One shop item. Its key repeats its dictionary key in GAMEITEMS, and cost is an integer amount.
/// </summary>
public class GameItem
{
    public string key;
    public string name;
    public string description;
    public int cost;    
}

public class Config{
	public static readonly float ELEMSCALE = 1.0f;
	public static readonly float LOADINGTIME = 3.0f;
	public static readonly float FISHFLYTIME = 1.4f;

    public static readonly float SWAPTIME = 0.15f;  //交换两个道具花的时间

    public static readonly bool SUPERFISHFLAG = false;
    public static readonly bool EMILYFLAG = false;

    public static readonly bool EDITORELEMTAGFLAG = false;  //是否需要编辑关卡中隐藏的符号功能
	public static readonly int MAX_LEVEL_COUNT = 510;
    /// <summary>
    /// Read by CookieLog, where true suppresses every log call, and by MULTISCREEN_ONUPDATE below.
    /// </summary>
    public static readonly bool RELEASE_VERSION = true;

    public static float ScreenWidthUnit = 9.4f;  //屏幕占用的世界坐标额度
    public static bool EDITOR_FLAG = false;  //是否加载编辑器功能

    //default ads section.
    public static readonly int DEFAULT_AD_INTERVAL = 120;
    public static readonly int DEFAULT_RATE_STARTLEVEL = 5;
    public static readonly int DEFAULT_AD_STARTLEVEL = 10;
    /// <summary>
    /// Stored as boxed ints in a List&lt;object&gt;, so readers must cast each element back to int.
    /// </summary>
    public static readonly List<object> DEFAULT_DAILYBOUNS_LIST = new List<object>() { 1, 2, 2, 3, 4};
    public static readonly List<object> DEFAULT_AD_ORDER = new List<object>() { "facebook", "admob", "applovin" };

    public static readonly int DEFAULT_VIDEO_GEM_BONUS = 2;

    public static readonly int MAX_WATCHVIDEOCOUNT_ONEDAY = 10;

    public static readonly bool IAP_NO_VIDEO = true;

    public static readonly int RATE_BONUS_GEM = 10;

    public static readonly bool SHOW_FPS = false;
    public static readonly bool DB_CRYPT = true;

    //1800 seconds increase  heart
    public static readonly int LIFE_INCREASE_SEC = 1800;

    /// <summary>
    /// Computed when the class initializes; with RELEASE_VERSION true, this is false.
    /// </summary>
    public static readonly bool MULTISCREEN_ONUPDATE = !RELEASE_VERSION;

    public static readonly float PANEL_DESTROY_DELAY = 0.6f;

    public static readonly string APP_NAME = "Juice Jelly Crush";
    public static readonly string FB_ASKHEART_KEY = "askheart";
    public static readonly string FB_SENDHEART_KEY = "sendheart";

    public static readonly string[] CLIMBTIME = { "2016-12-06", "2016-12-18" };

    public static readonly string[] PROBTILE_TAG = { "pretzelProb", "fishProb", "hvProb", "bombProb", "cubeProb", "3in1Prob", "elem7Prob"};
    //消除计数符
    public static readonly string[] TARGET_KEY = {"net", "netTerrain", "bear", "elemBear", "blackcoc", "coc", "ice", "nut1", "elemBird", "elemMan"};
    //道具字典
    public static readonly string[] GAMEITEM_KEY = { "item1", "item2", "item3" };
    /// <summary>
    /// Built from GAMEITEM_KEY, which must be initialized first. If that array were declared below
    /// this field, it would still be null here and type initialization would throw.
    /// </summary>
    public static readonly Dictionary<string, GameItem> GAMEITEMS = new Dictionary<string, GameItem> ()
    {
        {GAMEITEM_KEY[0], new GameItem { key = GAMEITEM_KEY[0], name = "Lollipop", description = "Smash any cookie or item!", cost = 15 }},
        {GAMEITEM_KEY[1], new GameItem { key = GAMEITEM_KEY[1], name = "Striped Lollipop", description = "Smash any cookie and get a bonus cross blast!", cost=30 }},
        {GAMEITEM_KEY[2], new GameItem { key = GAMEITEM_KEY[2], name = "Colorful Lollipop", description = "Smash all the same cookies!", cost=45 }}
    };

    /// <summary>
    /// Maps a key to a sorting layer name. Both sides are plain strings, so a misspelled layer name
    /// is not caught here.
    /// </summary>
    public static readonly Dictionary<string, string> SORTINGLAYERS = new Dictionary<string, string>( )
    {
        { "nutInfo", "netTerrain" },  //nut
        { "noInit", "elem" },  //空白块
        { "portal", "elem" },  //传送门
        { "probability", "bubble" },    //泡泡块
        { "conveyor", "wheel" },  //传送带
        { "boardNum", "netTerrain" },  //boardNum
        { "dir", "Default" },  //方向提示
        { "gingerPos", "Default" },  //gingerMan
        { "guideLayer1", "bubble" },  //guide遮罩1
        { "guideLayer2", "bubble" },  //guide遮罩2 
        { "guideLayer3", "bubble" },  //guide遮罩3
        { "guideLayer4", "bubble" },  //guide遮罩4
        { "guideLayer5", "bubble" }  //guide遮罩5
    };

    public static readonly int REFILL_HEART_GEM = 5;
    public static readonly int ADD5MOVES_GEM = 9;
};
