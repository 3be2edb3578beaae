/*
 * Static helpers used across the game: a seconds clock, an order-ID builder, level and resource
 * name lookups, tutorial and booster gating, match reward selection and analytics event assembly.
 * Several helpers check RamData.m_bClimbFlag first and return early in climb mode. Others call
 * DBHandler.instance.GetMaxPassedLevel, so that instance must exist before they run. setFlurryInfo
 * builds its parameters from a FLURRYPARAM value and compares against the event constants declared
 * at the end of the class.
 */
using UnityEngine;
using System.Collections.Generic;
using SODA;
using System;
using Analytics;

public class Util {
    /// <summary>
    /// Counts whole seconds from a fixed local reference date to now. The cast drops the fraction,
    /// and an int holds about 68 years of seconds.
    /// </summary>
    public static int GetSecondNow()
    {
        DateTime tmpNow = DateTime.Now;
        DateTime tmpTbStart = new DateTime(2015, 6, 1);

        return (int)(tmpNow - tmpTbStart).TotalSeconds;
    }

    /// <summary>
    /// Keeps the last generated ID; before the first charge request it returns the placeholder
    /// "noInit".
    /// </summary>
    static string m_strTalkingDataOrderID = "noInit";
    public static string getTalkingDataOrderID(bool bChargeRequest)
    {
        if (bChargeRequest)
        {
            int nPackID = GetSecondNow();
            // Reseeds Unity's shared random generator with the current second, which also changes
            // the sequence seen by every later UnityEngine.Random call elsewhere.
            UnityEngine.Random.seed = nPackID;
            int nUser = UnityEngine.Random.Range(0, 10000000);
            // Concatenates the two numbers as text: seconds 123456789 and random value 42 give
            // "12345678942". The random part has no fixed width.
            m_strTalkingDataOrderID = nPackID.ToString() + nUser.ToString();
        }
        CookieLog.Log("-------m_strTalkingDataOrderID-------  " + m_strTalkingDataOrderID);
        return m_strTalkingDataOrderID;
    }

    public static string getLevelNamesByLevelID(int nLevelID)
    {
        // Pads to at least three digits: level 7 gives "level_007", level 123 gives "level_123"
        // and level 1000 gives "level_1000".
        string strLevelName = string.Format("level_{0:000}", nLevelID);
        return strLevelName;
    }

    public static string getInGameBackImage(int nLevelID)
    {
        // nLevelID is not used; the image depends only on climb mode.
        string strBackImgName = "ui/maps/ingamebg_01";
        if (RamData.m_bClimbFlag)
        {
            strBackImgName = "ui/maps/ingamebg_02";
        }

        return strBackImgName;
    }

    public static int getLevelTipIndex()
    {
        int nIndex = 0;
        // The int overload of Random.Range excludes the upper bound, so nVal runs from 0 to 99 and
        // each of the four indices has a 25 percent chance.
        int nVal = UnityEngine.Random.Range(0, 100);
        if (nVal < 25)
        {
            nIndex = 0;
        }
        else if (nVal < 50)
        {
            nIndex = 1;
        }
        else if (nVal < 75)
        {
            nIndex = 2;
        }
        else
        {
            nIndex = 3;
        }

        return nIndex;
    }

    public static string getLevelTipImage()
    {
        string strImage = "ui/loading_1";
        // Uses the same quarter split as getLevelTipIndex but draws its own random value, so the
        // image and the index are chosen independently.
        int nVal = UnityEngine.Random.Range(0, 100);
        if (nVal < 25)
        {
            strImage = "ui/loading_1";
        }
        else if (nVal < 50)
        {
            strImage = "ui/loading_2";
        }
        else if (nVal < 75)
        {
            strImage = "ui/loading_3";
        }
        else
        {
            strImage = "ui/loading_4";
        }
        return strImage;
    }

    public static bool isNeedScaleElem(string strTag)
    {
        if (strTag == "elem1" || strTag == "elem2" || strTag == "elem3" || strTag == "elem4" || strTag == "elem5" || strTag == "elem6" || strTag == "elem7")
        {
            return true;
        }
        return false;
    }

    public static int getRefreshGingerManValue(int nlevel)
    {
        int ret = 1;
        switch (nlevel)
        {
            case 9:
            case 41:
            case 148:
                ret = 1;
                break;
        }
        return ret;
    }

    public static int getRefreshNutValue(int nlevel, string strTag)
    {
        return  -1;
    }

    public static bool isNeedDirTip(int nlevel)
    {
        return false;
    }

    /// <summary>
    /// Climb mode, or a max passed level above 14, unlocks every index. Example: with max passed
    /// level 12, index 3 is locked (12 &lt; 14) while indices 2, 1 and 0 are unlocked. Index 0 is
    /// unlocked at any level.
    /// </summary>
    public static bool isBoosterUnlocked(int nIndex) {
        if (RamData.m_bClimbFlag)
        {
            return true;
        }
        int nMaxPassedLevel = DBHandler.instance.GetMaxPassedLevel();
        if(nMaxPassedLevel > 14){
            return true;
        }
        if (nMaxPassedLevel < 14 && nIndex == 3){
            return false;
        }
        if (nMaxPassedLevel < 11 && nIndex >= 2)
        {
            return false;
        }
        if (nMaxPassedLevel < 5 && nIndex >= 1)
        {
            return false;
        }
        return true;
    }



    /// <summary>
    /// Returns 1 only for levels 1, 4, 7, 10, 6 and 12, and only when isNeedGuideInfo also agrees;
    /// otherwise 0.
    /// </summary>
    public static int getGuidCount(int nlevel)
    {
        if (RamData.m_bClimbFlag)
        {
            return 0;
        }
        bool bNeedGuide = Util.isNeedGuideInfo(nlevel);
        if (!bNeedGuide)
        {
            return 0;
        }
        if (nlevel == 1 || nlevel == 4 || nlevel == 7 || nlevel == 10)
        {
            return 1;
        }
        if (nlevel == 6 || nlevel == 12)
        {
            return 1;
        }
        return 0;
    }

    public static bool isNeedGuideInfo(int nlevel)
    {
        if (RamData.m_bClimbFlag)
        {
            return false;
        }
        // Outside climb mode, levels 1, 4, 7 and 10 show guides whatever the progress. Level 6
        // needs max passed level 5 or lower, and level 12 needs 11 or lower.
        if (nlevel == 1 || nlevel == 4 || nlevel == 7 || nlevel == 10)
        {
            return true;
        }
        int nMaxPassedLevel = DBHandler.instance.GetMaxPassedLevel(); 
        if (nMaxPassedLevel >= 15)
        {
            return false;
        }
        if (nMaxPassedLevel < 6 && nlevel == 6)
        {
            return true;
        }
        if (nMaxPassedLevel < 12 && nlevel == 12)
        {
            return true;
        }
        return false;
    }

    public static Grid getGuideHandGrid(int nLevelID, int nGuideIndex)
    {
        // Only levels 1 and 2 have hand cells. Any other level, or level 2 with an index other
        // than 1 or 2, yields Grid(0, 0).
        Grid tmpGrid = new Grid(0, 0);
        switch (nLevelID)
        {
            case 1:
                tmpGrid = new Grid(3, 4);
                break;
            case 2:
                if (nGuideIndex == 1)
                {
                    tmpGrid = new Grid(4, 3);
                }
                else if (nGuideIndex == 2)
                {
                    tmpGrid = new Grid(4, 3);
                }
                else { }
                break;

        }
        return tmpGrid;
    }

    public static Vector2 getGuideHandPos(int nLevelID, int nGuideIndex)
    {
        Grid tmpGrid = getGuideHandGrid(nLevelID, nGuideIndex);

        // Column becomes x and row becomes y before conversion to world space.
        Vector2 tmpV2 = new Vector2(tmpGrid.nCol, tmpGrid.nRow);
        Vector2 tmpPos = SodaUtil.GetGridIndexPosInWorldSpace(tmpV2);
        tmpPos += new Vector2(0.25f, -0.6f);    //偏移修正

        return tmpPos;
    }

    public static Vector2 getGuideInfoPos(int nLevelID, int nGuideIndex) 
    {
        Vector2 tmpPos = getGuideHandPos(nLevelID,nGuideIndex);
        Vector2 tmpInfoPos = tmpPos;
        // Places the guide text 2.5 world units below the hand position.
        tmpInfoPos += new Vector2(0, -2.5f);

        return tmpInfoPos;
    }

    public static string getGuide2PanelPath(int nLevelID, int nGuide2Index)
    {
        string strPath = "prefabs/Panel/GuidInfo2Panel";
        return strPath;
    }

    //根据关卡中消除的棋子数返回奖励道具
    public static enumPROPTYPE getRewardPropType(int nElems)
    {
        // Example: 9 or more cleared elements give PropType_5, 7 or 8 give PropType_T, 5 or 6 give
        // PropType_4V or PropType_4H, and exactly 4 gives PropType_FISH. 3 or fewer give
        // PropType_NULL.
        enumPROPTYPE tmpPropType = enumPROPTYPE.PropType_NULL;
        if (nElems > 8) 
        {
            tmpPropType = enumPROPTYPE.PropType_5;
        }
        else if (nElems > 6)
        {
            tmpPropType = enumPROPTYPE.PropType_T;
        }
        else if (nElems > 4)
        {
            tmpPropType = enumPROPTYPE.PropType_4V;

            int nVal = UnityEngine.Random.Range(0, 100);
            // Values 51 to 99 pick the horizontal variant, so PropType_4H has a 49 percent chance
            // and PropType_4V 51 percent.
            if (nVal > 50)
            {
                tmpPropType = enumPROPTYPE.PropType_4H;
            }
        }
        else if(nElems>3)
        {
            tmpPropType = enumPROPTYPE.PropType_FISH;
        }

        return tmpPropType;
    }

    //计算平滑后的数值(starting_normalizer:起始标准化技术器。threshold_normalizer:标准化计数器的阈值)
    public static int flurryNormalize(int nValue, int starting_normalizer, int threshold_normalizer)
    {
        // Rounds nValue down to a bucket boundary. The step doubles each loop until it is capped
        // at threshold_normalizer, then stays fixed. Example with starting 10, threshold 20 and
        // value 55: the boundaries are 10, 20, 40 and 60, so the result is 40. Values below
        // starting_normalizer return 0, and starting_normalizer must be positive or the loop never
        // advances.
        int value_after_normalization = starting_normalizer;
        int normalizer = starting_normalizer;
        int prev_normalized_value = 0;
        while (nValue >= value_after_normalization)
        {
            prev_normalized_value = value_after_normalization;
            normalizer = value_after_normalization;
            normalizer = normalizer > threshold_normalizer ? threshold_normalizer : normalizer;
            value_after_normalization = value_after_normalization + normalizer;
        }
        return prev_normalized_value;
    }

    //设置flurry事件对应的参数
    public static void setFlurryInfo(string strEventID, FLURRYPARAM structParam)
    {
        Dictionary<string, string> dictFlurryParams = new Dictionary<string, string>();
        int nMaxLevel = DBHandler.instance.GetMaxPassedLevel();
        dictFlurryParams.Add("max_passed_levelID", nMaxLevel.ToString());

        // Event IDs containing "Climb_" omit gameLevelID. Climb fail and add-5-moves events
        // instead send nGameLevelID as climbLeftLevels.
        if (!strEventID.Contains("Climb_"))
        {
            dictFlurryParams.Add("gameLevelID", structParam.nGameLevelID.ToString());
        }
        if (strEventID.Contains("Climb_fail") || strEventID.Contains("Climb_add5moves"))
        {
            dictFlurryParams.Add("climbLeftLevels", structParam.nGameLevelID.ToString());
        }

        // These are substring tests, so any ID containing "fail", "win" or "startLevel_any" gets
        // level_fail_num, which is always sent as 0.
        bool bLevelFail = strEventID.Contains("fail");
        bool bLevelWin = strEventID.Contains("win");
        bool bStartLevel = strEventID.Contains("startLevel_any");
        if (bLevelFail || bLevelWin || bStartLevel)
        {
            int nFailCount = 0;
            dictFlurryParams.Add("level_fail_num", nFailCount.ToString());
        }
        if (bLevelWin)
        {
            dictFlurryParams.Add("level_stars", structParam.nStars.ToString());
            dictFlurryParams.Add("level_restMoves", structParam.nWinGameRestMoves.ToString());
        }

        // Exact comparisons against the constants declared below, unlike the substring tests
        // above.
        if (strEventID == BUYKEY_PROPEVENT)
        {
            dictFlurryParams.Add("buy_PropKey", structParam.strBuyPropKey);
        }

        if (strEventID == BUYKEY_GEMEVENT)
        {
            dictFlurryParams.Add("buy_gem_num", structParam.nBuyGems.ToString());
        }
        if (strEventID == EVENTKEY_DAILYBONUS)
        {
            // Reports how many daily bonus dates DBHandler has recorded and its current gem count.
            int nRewardedDaies = DBHandler.instance.dailyBonusDateStringList.Count;
            int nCurGems = DBHandler.instance.GetGemCount();

            dictFlurryParams.Add("rewardDays", nRewardedDaies.ToString());
            dictFlurryParams.Add("nCurGems", nCurGems.ToString());
        }

        // Sent through the Flurry singleton accessor; max_passed_levelID is included in every
        // event.
        MonoSingleton<Flurry>.Instance.LogEvent(strEventID, dictFlurryParams);
    }

    public static void AppsflyerTrackFBLogin()
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();        
        // Sends the login event with an empty parameter dictionary.
        AppsFlyer.trackRichEvent("FBLogin", eventValue);
    }

    public static void AppsflyerTrackAdClicked(string adType)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("adType", adType);
        AppsFlyer.trackRichEvent("ADClick", eventValue);
    }
    public const string BUYKEY_GEMEVENT = "buyGem";
    public const string BUYKEY_PROPEVENT = "buyProp";

    public const string EVENTKEY_DAILYBONUS = "rewardBonus_event";

    public struct FLURRYPARAM
    {
        public int nGameLevelID;
        public int nStars;
        public int nWinGameRestMoves;

        public string strBuyPropKey;    //买道具的关卡key

        public int nBuyGems;

        /// <summary>
        /// Sets every field to -1 or empty so unset values are recognizable in sent events; a
        /// default struct would hold zeros and a null string instead.
        /// </summary>
        public void reset()
        {
            nGameLevelID = -1;
            nStars = -1;
            nWinGameRestMoves = -1;
            strBuyPropKey = string.Empty;
            nBuyGems = -1;
        }
    }
}
