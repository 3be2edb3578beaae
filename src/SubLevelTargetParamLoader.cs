/*
 * Loads per-sublevel goal counts from a comma-separated text resource into a dictionary keyed by a
 * level_sublevel string. The loader is a singleton that parses on first access.
 * getSubLevelTargetParam rebuilds the same key from two integers to find a row.
 */
using UnityEngine;
using System.Collections.Generic;

public class SUBLEVELTARGET
{
    public int nLevelID;
    public int nSubLevelIndex;//!starFromOne!!!!!
    public int nNut1;
    public int nNut2;
    public int nElemBird;
    public int nElemMan;
}

public class SubLevelTargetParamLoader
{
    public Dictionary<string, SUBLEVELTARGET> m_mapSubLevelTargetParams = new Dictionary<string, SUBLEVELTARGET>();

    private static SubLevelTargetParamLoader s_Instance = null;
    private SubLevelTargetParamLoader() { }
    public static SubLevelTargetParamLoader getInstance()
    {
        if (s_Instance != null)
        {
            return s_Instance;
        }
        s_Instance = new SubLevelTargetParamLoader();
        s_Instance.Init();
        return s_Instance;
    }
    public void Init()
    {
        TextAsset binAsset = Resources.Load("levels/subLevelTargetParam") as TextAsset;
        string str = binAsset.text;

        string[] lines = str.Split(new char[] { '\n' });
        // Here the '\r' fallback triggers below ten lines, not three as in the other loaders, and
        // only for text that has carriage returns.
        if (lines.Length < 10 && str.IndexOf('\r') >= 0)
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
            // A wrong column count is logged. A row shorter than 6 columns is then skipped.
            if (nArrLen != 6)
            {
                CookieLog.Log("Init()--error??? (SubLevelTargetParamLoader)");
                if (nArrLen < 6)
                    continue;
            }
            // Rows with more than 6 columns are parsed from their first six.
            SUBLEVELTARGET info = new SUBLEVELTARGET();
            string strRowKey = string.Empty;

            string tmp = arr[0];
            info.nLevelID = int.Parse(tmp);
            // The key is built from the raw cell text, while the lookup builds it from integers.
            // Cells must be plain integers, such as 12 and 3 giving 12_3, for lookups to hit;
            // padded text such as 05 gives a different key.
            strRowKey = tmp + "_";

            tmp = arr[1];
            info.nSubLevelIndex = int.Parse(tmp);
            strRowKey += tmp;

            tmp = arr[2];
            info.nNut1 = int.Parse(tmp);
            tmp = arr[3];
            info.nNut2 = int.Parse(tmp);

            tmp = arr[4];
            info.nElemBird = int.Parse(tmp);
            tmp = arr[5];
            info.nElemMan = int.Parse(tmp);

            // Dictionary.Add throws if the same level and sublevel pair appears twice.
            m_mapSubLevelTargetParams.Add(strRowKey, info);
        }
    }

    public SUBLEVELTARGET getSubLevelTargetParam(int nLevelID,int nSubLevelIndex)
    {
        // Example: level 12, sublevel 3 looks up key 12_3. A missing key is logged and gives null.
        string strRowKey = nLevelID.ToString() + "_" + nSubLevelIndex.ToString();
        bool bExist = m_mapSubLevelTargetParams.ContainsKey(strRowKey);
        if (!bExist)
        {
            CookieLog.Log("----error!--- getSubLevelTargetParam()---- ");
            return null;
        }
        return m_mapSubLevelTargetParams[strRowKey];
    }
}
