/*
 * Loads each level's goal flags from a comma-separated text resource into a dictionary keyed by
 * level ID, built once through a singleton on first access. While parsing, every set flag also
 * appends a short target key to the row's icon list. isLevelTargetType matches game tags against
 * those keys through getTargetKeyByTag. getLevelTargetParams turns the flags into TargetInfo
 * entries with an icon path and -1 counts, and two helpers report whether a level has jam or
 * bCocBlack/bCocWhite goals.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One level's goal flags. Init fills only nLevelID and the flags from bJam through bCocWhite; the
/// rest stay false or zero unless set elsewhere.
/// </summary>
public class LEVELTARGETINFO
{
    public int nLevelID;
    public bool bJam;
    public bool bBear;
    public bool bNut1;
    public bool bElemBear;//elembears
    public bool bBottle;
    public bool bCocBlack;
    public bool bCocWhite;
    public bool bNet;
    public bool bNetTerrain;
    public bool bIce;
    public int  nNut2;
    public bool bCookie;
    public bool bBalloon;
    public bool bBubble;
    public bool bRainbowCake;

    /// <summary>
    /// Target keys for the set flags, in column order: jam, bear, nut1, elemBear, bottle, blackcoc,
    /// coc.
    /// </summary>
    public List<string> m_listTargetIcons = new List<string>();
}

public class LevelTargetInfoLoader
{
    public Dictionary<int, LEVELTARGETINFO> m_mapLevelTargetInfos = new Dictionary<int, LEVELTARGETINFO>();
    private static LevelTargetInfoLoader s_Instance = null;
    private LevelTargetInfoLoader() { }
    /// <summary>
    /// Init runs only on the first call; later calls share the already-filled table.
    /// </summary>
    public static LevelTargetInfoLoader getInstance()
    {
        if (s_Instance != null)
        {
            return s_Instance;
        }
        s_Instance = new LevelTargetInfoLoader();
        s_Instance.Init();
        return s_Instance;
    }
    public void Init()
    {
        TextAsset binAsset = Resources.Load("levels/levelTargetInfo") as TextAsset;
        string str = binAsset.text;

        // Splits on '\n' and falls back to '\r' when fewer than three pieces come out.
        string[] lines = str.Split(new char[] { '\n' });
        if (lines.Length < 3)
        {
            lines = str.Split(new char[] { '\r' });
        }

        int nLen = lines.Length;
        // The first two lines are headers and are skipped.
        for (int i = 2; i < nLen; i++)
        {
            string line = lines[i];
            if (line == string.Empty)
                continue;
            string[] arr = line.Split(new char[] { ',' });

            int nArrLen = arr.Length;
            // A row without 8 columns is only logged and still parsed. Columns 0 to 7 must exist,
            // and any extra columns are ignored.
            if (nArrLen != 8)
            {
                CookieLog.Log("-----------Init()--error??? (LevelTargetInfoLoader)-----");
            }
            LEVELTARGETINFO info = new LEVELTARGETINFO();
            string tmp = arr[0];
            info.nLevelID = int.Parse(tmp);

            tmp = arr[1];
            // Any nonzero integer counts as true; a cell that isn't an integer makes int.Parse
            // throw.
            info.bJam = (int.Parse(tmp) == 0 ? false : true);
            if (info.bJam == true)
                info.m_listTargetIcons.Add("jam");
            tmp = arr[2];
            info.bBear = (int.Parse(tmp) == 0 ? false : true);
            if (info.bBear == true)
                info.m_listTargetIcons.Add("bear");
            tmp = arr[3];
            info.bNut1 = (int.Parse(tmp) == 0 ? false : true);
            if (info.bNut1 == true)
                info.m_listTargetIcons.Add("nut1");
            tmp = arr[4];
            info.bElemBear = (int.Parse(tmp) == 0 ? false : true);
            if (info.bElemBear == true)
                info.m_listTargetIcons.Add("elemBear");
            tmp = arr[5];
            info.bBottle = (int.Parse(tmp) == 0 ? false : true);
            if (info.bBottle == true)
                info.m_listTargetIcons.Add("bottle");
            tmp = arr[6];
            info.bCocBlack = (int.Parse(tmp) == 0 ? false : true);
            if (info.bCocBlack == true)
                info.m_listTargetIcons.Add("blackcoc");
            tmp = arr[7];
            info.bCocWhite = (int.Parse(tmp) == 0 ? false : true); ;
            if (info.bCocWhite == true)
                info.m_listTargetIcons.Add("coc");
            // Dictionary.Add throws if the same level ID appears twice.
            m_mapLevelTargetInfos.Add(info.nLevelID, info);
        }
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so changes made by the caller alter the cached
    /// row. Returns null for an unknown level.
    /// </summary>
    public List<string> getTargetKeysByLevelID(int nLevelID)
    {
        bool bExist = m_mapLevelTargetInfos.ContainsKey(nLevelID);
        if (bExist)
        {
            return m_mapLevelTargetInfos[nLevelID].m_listTargetIcons;
        }


        return null;
    }

    /// <summary>
    /// The level must be in the table. A tag containing bear maps to key bear, which matches any
    /// level whose list holds bear. Keys that Init never adds, such as net or ice, never match.
    /// </summary>
    public bool isLevelTargetType(int nLevelID, string strTag)
    {
        string strTargetKey = getTargetKeyByTag(strTag);

        List<string> listTargetKeys = getTargetKeysByLevelID(nLevelID);
        
        for (int i = 0; i < listTargetKeys.Count; i++)
        {
            if (strTargetKey == listTargetKeys[i])
            {
                return true;
            }
        }

        return false;
    }

    public bool hasElemLayerTarget(int nLevelID)
    {
        return false;
    }

    /// <summary>
    /// Tests run top to bottom and are exact matches except two substring checks. Any tag
    /// containing lowercase bear returns bear; elemBear, with a capital B, does not contain it. Any
    /// tag containing _bottle returns bottle. coc1, ice1 and cookie1 map to coc, ice and cookie,
    /// and unmatched tags give an empty string.
    /// </summary>
    public string getTargetKeyByTag(string strTag)
    {
        if (strTag == "jam")
        {
            return "jam";
        }
        else if (strTag == "nut1")
        {
            return "nut1";
        }
        else if (strTag.Contains("bear"))
        {
            return "bear";
        }
        else if (strTag.Contains("_bottle"))
        {
            return "bottle";
        }
        else if (strTag == "elemBear")
        {
            return "elemBear";
        }
        else if (strTag == "net")
        {
            return "net";
        }
        else if (strTag == "netTerrain")
        {
            return "netTerrain";
        }
        else if (strTag == "blackcoc")
        {
            return "blackcoc";
        }
        else if (strTag == "coc1")
        {
            return "coc";
        }
        else if (strTag == "ice1")
        {
            return "ice";
        }
        else if (strTag == "nut2")
        {
            return "nut2";
        }
        else if (strTag == "elemBear")
        {
            return "elemBear";
        }

        else if (strTag == "balloon")
        {
            return "balloon";
        }

        else if (strTag == "bubble")
        {
            return "bubble";
        }

        else if (strTag == "rainbowcake")
        {
            return "rainbowcake";
        }

        else if (strTag == "cookie1")
        {
            return "cookie";
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds a new list on each call, in a fixed order that differs from the column order: net,
    /// netTerrain, bear, elemBear, bottle, blackcoc, coc, ice, cookie, nut1, nut2, balloon, bubble,
    /// jam, rainbowcake. Every entry starts with targetCount and collectCount at -1, and an unknown
    /// level gives an empty list.
    /// </summary>
    public List<TargetInfo> getLevelTargetParams(int nLevelID)
    {
        List<TargetInfo> list = new List<TargetInfo>();
        bool bExist = getInstance().m_mapLevelTargetInfos.ContainsKey(nLevelID);
        if (bExist)
        {
            LEVELTARGETINFO info = getInstance().m_mapLevelTargetInfos[nLevelID];
            if (info.bNet)
            {
                TargetInfo net = new TargetInfo();
                net.key = "net";
                net.targetImagePath = "ui/icon/irontrap_target";
                net.targetCount = -1;
                net.collectCount = -1;
                list.Add(net);
            }
            if (info.bNetTerrain)
            {
                TargetInfo netTerrain = new TargetInfo();
                netTerrain.key = "netTerrain";
                netTerrain.targetImagePath = "ui/icon/bubblegum_target";
                netTerrain.targetCount = -1;
                netTerrain.collectCount = -1;
                list.Add(netTerrain);
            }
            if (info.bBear)
            {
                TargetInfo targetBear = new TargetInfo();
                targetBear.key = "bear";
                targetBear.targetImagePath = "ui/icon/rabbit_target";
                targetBear.targetCount = -1;
                targetBear.collectCount = -1;
                list.Add(targetBear);
            }
            if (info.bElemBear)
            {
                TargetInfo elemBear = new TargetInfo();
                elemBear.key = "elemBear";
                elemBear.targetImagePath = "ui/icon/elembear_target";
                elemBear.targetCount = -1;
                elemBear.collectCount = -1;
                list.Add(elemBear);
            }
            if (info.bBottle)
            {
                TargetInfo targetBottle = new TargetInfo();
                targetBottle.key = "bottle";
                targetBottle.targetImagePath = "ui/icon/bottle_target";
                targetBottle.targetCount = -1;
                targetBottle.collectCount = -1;
                list.Add(targetBottle);
            }
            if (info.bCocBlack)
            {
                TargetInfo targetBlackCoc = new TargetInfo();
                targetBlackCoc.key = "blackcoc";
                targetBlackCoc.targetImagePath = "ui/icon/blackcoc_target";
                targetBlackCoc.targetCount = -1;
                targetBlackCoc.collectCount = -1;
                list.Add(targetBlackCoc);
            }
            if (info.bCocWhite)
            {
                TargetInfo targetWhiteCoc = new TargetInfo();
                targetWhiteCoc.key = "coc";
                targetWhiteCoc.targetImagePath = "ui/icon/whitecoc_target";
                targetWhiteCoc.targetCount = -1;
                targetWhiteCoc.collectCount = -1;
                list.Add(targetWhiteCoc);
            }

            if (info.bIce)
            {
                TargetInfo targetIce= new TargetInfo();
                targetIce.key = "ice";
                targetIce.targetImagePath = "ui/icon/ice_target";
                targetIce.targetCount = -1;
                targetIce.collectCount = -1;
                list.Add(targetIce);
            }

            if (info.bCookie)
            {
                TargetInfo targetCookie = new TargetInfo();
                targetCookie.key = "cookie";
                targetCookie.targetImagePath = "ui/icon/box_target";
                targetCookie.targetCount = -1;
                targetCookie.collectCount = -1;
                list.Add(targetCookie);
            }

            if (info.bNut1)
            {
                TargetInfo targetNut1 = new TargetInfo();
                targetNut1.key = "nut1";
                targetNut1.targetImagePath = "ui/icon/nut1_target";
                targetNut1.targetCount = -1;
                targetNut1.collectCount = -1;
                list.Add(targetNut1);
            }
            // nut2 is a count rather than a flag, so any positive value adds the entry.
            if (info.nNut2 > 0)
            {
                TargetInfo targetNut2 = new TargetInfo();
                targetNut2.key = "nut2";
                targetNut2.targetImagePath = "ui/icon/nut2_target";
                targetNut2.targetCount = -1;
                targetNut2.collectCount = -1;
                list.Add(targetNut2);
            }

            if (info.bBalloon)
            {
                TargetInfo targetBalloon = new TargetInfo();
                targetBalloon.key = "balloon";
                targetBalloon.targetImagePath = "ui/icon/balloon_target";
                targetBalloon.targetCount = -1;
                targetBalloon.collectCount = -1;
                list.Add(targetBalloon);
            }

            if (info.bBubble)
            {
                TargetInfo targetBubble = new TargetInfo();
                targetBubble.key = "bubble";
                targetBubble.targetImagePath = "ui/icon/bubble_target";
                targetBubble.targetCount = -1;
                targetBubble.collectCount = -1;
                list.Add(targetBubble);
            }

            if (info.bJam)
            {
                TargetInfo targetJam = new TargetInfo();
                targetJam.key = "jam";
                targetJam.targetImagePath = "ui/icon/jam_target";
                targetJam.targetCount = -1;
                targetJam.collectCount = -1;
                list.Add(targetJam);
            }

            if (info.bRainbowCake)
            {
                TargetInfo targetCake = new TargetInfo();
                targetCake.key = "rainbowcake";
                targetCake.targetImagePath = "ui/icon/rainbowcake_target";
                targetCake.targetCount = -1;
                targetCake.collectCount = -1;
                list.Add(targetCake);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns false for unknown levels as well as for levels without jam.
    /// </summary>
    public bool isJamLevel(int nLevelID)
    {
        bool bExist = getInstance().m_mapLevelTargetInfos.ContainsKey(nLevelID);
        if (bExist)
        {
            LEVELTARGETINFO info = getInstance().m_mapLevelTargetInfos[nLevelID];
            if (info.bJam)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when either bCocBlack or bCocWhite is set; false for unknown levels.
    /// </summary>
    public bool isCocLevel(int nLevelID)
    {
        bool bExist = getInstance().m_mapLevelTargetInfos.ContainsKey(nLevelID);
        if (bExist)
        {
            LEVELTARGETINFO info = getInstance().m_mapLevelTargetInfos[nLevelID];
            if (info.bCocBlack || info.bCocWhite)
                return true;
        }
        return false;
    }
}
