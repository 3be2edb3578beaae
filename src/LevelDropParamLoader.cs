/*
 * Loads per-level drop and scoring parameters from a comma-separated text resource into a
 * dictionary keyed by level ID. The loader is a singleton built on first access. Each row's seven
 * element weights are normalized to sum to one, and initBaseDropElemProp turns them into
 * cumulative ranges out of 10000, alongside a uniform six-element table for auto play. The other
 * methods look up a level's row to count active elements, pick a random element tag, map a score
 * to stars and express scores as fractions of the level's total.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One parsed row of the drop table; Init stores fElemProb as seven weights already normalized to
/// sum to one.
/// </summary>
public class LEVELDROPPARAM
{
	public int nLevelID;
	public int nMoves;
	public int nGuides;
    public float[] fElemProb = new float[7];
    public float fBottleProb;
    public float fNutProb;
    public float fStar1Score;
    public float fStar2Score;
    public float fStar3Score;
    public float fTotalScore;

    public float fNut1Prob;
    public float fNut2Prob;
}

public class LevelDropParamLoader
{	
	public Dictionary<int, LEVELDROPPARAM> m_mapLevelDropParams = new Dictionary<int, LEVELDROPPARAM>();

    /// <summary>
    /// Cumulative thresholds out of 10000 set by initBaseDropElemProp from six equal shares and a
    /// zero seventh, giving about 1667, 3333, 5000, 6667, 8333, 10000, 10000.
    /// </summary>
    public float[] m_autoRunBaseDropElemProbRange;
    /// <summary>
    /// Cumulative thresholds out of 10000 built from the level's normalized weights; a zero weight
    /// repeats the previous entry.
    /// </summary>
    public float[] m_runTimeBaseDropElemProbRange = new float[7];

    private static LevelDropParamLoader s_Instance = null;
    private LevelDropParamLoader() { }
    /// <summary>
    /// Init runs only on the first call; later calls return the same already-filled table without
    /// reloading.
    /// </summary>
    public static LevelDropParamLoader getInstance()
    {
        if (s_Instance != null)
        {
            return s_Instance;
        }
        s_Instance = new LevelDropParamLoader();
        s_Instance.Init();
        return s_Instance;
    }
    public void Init()
    {
        TextAsset binAsset = Resources.Load("levels/levelDropParam") as TextAsset;
        string str = binAsset.text;

        // Splits on '\n' and falls back to '\r' when fewer than three pieces come out, which
        // covers text using bare carriage returns.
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
            // A row without exactly 14 columns stops loading at that point; rows already added
            // stay and later rows are not read.
            if (nArrLen != 14)
            {
                CookieLog.Log("Init()--error?? (LevelDropParamLoader)");
                return;
            }
            LEVELDROPPARAM info = new LEVELDROPPARAM();
            string tmp = arr[0];
            info.nLevelID = int.Parse(tmp);
            tmp = arr[1];
            info.nMoves = int.Parse(tmp);

            float fSum = 0.0f;
            tmp = arr[2];
            info.fElemProb[0] = float.Parse(tmp, CultureInfo.InvariantCulture);
            fSum += info.fElemProb[0];
            tmp = arr[3];
            info.fElemProb[1] = float.Parse(tmp, CultureInfo.InvariantCulture);
            fSum += info.fElemProb[1];
            tmp = arr[4];
            info.fElemProb[2] = float.Parse(tmp, CultureInfo.InvariantCulture);
            fSum += info.fElemProb[2];
            tmp = arr[5];
            info.fElemProb[3] = float.Parse(tmp, CultureInfo.InvariantCulture);
            fSum += info.fElemProb[3];
            tmp = arr[6];
            info.fElemProb[4] = float.Parse(tmp, CultureInfo.InvariantCulture);
            fSum += info.fElemProb[4];
            tmp = arr[7];
            info.fElemProb[5] = float.Parse(tmp, CultureInfo.InvariantCulture);
            fSum += info.fElemProb[5];
            tmp = arr[8];
            info.fElemProb[6] = float.Parse(tmp, CultureInfo.InvariantCulture);
            fSum += info.fElemProb[6];


            //reprocess
            float fElemAllProb = 1.0f;
            int nElemNum = 7;
            // Each weight is divided by the row sum: weights 2,2,2,2,2,0,0 sum to 10 and become
            // 0.2 five times and 0 twice. Multiplying by 1.0 leaves them unchanged.
            for (int j = 0; j < nElemNum; j++)
            {
                info.fElemProb[j] /= fSum;
                info.fElemProb[j] *= fElemAllProb;
            }
            tmp = arr[9];
            info.fBottleProb = float.Parse(tmp, CultureInfo.InvariantCulture);
            tmp = arr[10];
            info.fStar1Score = float.Parse(tmp, CultureInfo.InvariantCulture);
            tmp = arr[11];
            info.fStar2Score = float.Parse(tmp, CultureInfo.InvariantCulture);
            tmp = arr[12];
            info.fStar3Score = float.Parse(tmp, CultureInfo.InvariantCulture);
            
            tmp = arr[13];
            info.fTotalScore = float.Parse(tmp, CultureInfo.InvariantCulture);

            // Dictionary.Add throws if the same level ID appears twice.
            m_mapLevelDropParams.Add(info.nLevelID, info);
        }
    }

    public void initBaseDropElemProp(int nLevelID)
    {
        //used for AutoRun
        m_autoRunBaseDropElemProbRange = new float[] {0.16666667f, 0.16666667f, 0.16666667f, 0.16666667f, 0.16666667f, 0.16666667f, 0.0f};
        //get current probrange from levelDropParam
        LEVELDROPPARAM info = LevelDropParamLoader.getInstance().getDropParamByLevelID(nLevelID);
        for (int i = 0; i < 7; i++)
        {
            m_runTimeBaseDropElemProbRange[i] = info.fElemProb[i];            
        }

        for (int j = 0; j < 7; j++)
        {
            // Example: normalized 0.2,0.2,0.2,0.2,0.2,0,0 become 2000, 4000, 6000, 8000, 10000,
            // 10000, 10000.
            m_runTimeBaseDropElemProbRange[j] *= 10000;
            if (j > 0)
            {
                m_runTimeBaseDropElemProbRange[j] += m_runTimeBaseDropElemProbRange[j - 1];
            }

            m_autoRunBaseDropElemProbRange[j] *= 10000;
            if (j > 0)
            {
                m_autoRunBaseDropElemProbRange[j] += m_autoRunBaseDropElemProbRange[j - 1];
            }
        }
    }    

    /// <summary>
    /// Counts weights above 0.01, so a weight of exactly 0.01 or less counts as absent. The level
    /// must exist in the table.
    /// </summary>
    public int getDropElemNum(int nLevelID)
    {
        LEVELDROPPARAM info = LevelDropParamLoader.getInstance().getDropParamByLevelID(nLevelID);
        int nNum = 0;
        for (int i = 0; i < 7; i++)
        {
            if (info.fElemProb[i] > 0.01f)
            {
                nNum += 1;
            }            
        }

        return nNum;
    }

    public string getCustomBaseDropTag(int nLevelID)
    {
        int nElemNum = getDropElemNum(nLevelID);
        LEVELDROPPARAM info = LevelDropParamLoader.getInstance().getDropParamByLevelID(nLevelID);
        // The seventh element is left out of the pick. With five active weights including the
        // seventh, nElemNum drops to 4. The tag is chosen by count, not by which indices are
        // active.
        if (info.fElemProb[6] > 0.01f)
        {
            nElemNum--;
        }

        // Unity's integer Random.Range excludes the upper bound, so the result runs from 1 to
        // nElemNum (1 to 4 in the example above).
        int nRandom = UnityEngine.Random.Range(1, nElemNum + 1);
        string tag = "elem" + nRandom.ToString();
        return tag;
    }
	
	/// <summary>
	/// Returns null for a level ID not in the table; getBottleProbByLevelID turns that into 0.
	/// </summary>
	public LEVELDROPPARAM getDropParamByLevelID(int nLevelID){
		bool bExist = m_mapLevelDropParams.ContainsKey(nLevelID);
		if(bExist){
			LEVELDROPPARAM info = m_mapLevelDropParams[nLevelID];
			return info;
		}
		return null;
	}

    public float getBottleProbByLevelID(int nLevelID)
    {
        LEVELDROPPARAM info = getDropParamByLevelID(nLevelID);
        if (info == null)
            return 0.0f;
        else
            return info.fBottleProb;
    }

    public int getLevelTotalScore(int nLevelID)
    {
        bool bExist = m_mapLevelDropParams.ContainsKey(nLevelID);
        if (bExist)
        {
            LEVELDROPPARAM info = m_mapLevelDropParams[nLevelID];
            // The cast truncates toward zero, so a total of 2999.9 gives 2999.
            return (int)info.fTotalScore;
        }        
        return 0;
    }

    public int getStarByScore(int nLevelID, int nScore)
    {
        bool bExist = m_mapLevelDropParams.ContainsKey(nLevelID);
        if (bExist)
        {
            LEVELDROPPARAM info = m_mapLevelDropParams[nLevelID];
            
            // Comparisons are strict and fStar1Score is never read. With thresholds
            // 1000/2000/3000, a score of 3000 gives 2 stars, 2500 gives 2, and any score above 0
            // gives at least 1.
            if (nScore > info.fStar3Score)
            {
                return 3;
            }
            else if(nScore > info.fStar2Score)
            {
                return 2;
            }
            else if (nScore > 0)
            {
                return 1;
            }

            else
            {
                //fail
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    public float getCurLevelScorePercent(int nLevelID, int nScore)
    {
        bool bExist = m_mapLevelDropParams.ContainsKey(nLevelID);
        if (bExist)
        {
            LEVELDROPPARAM info = m_mapLevelDropParams[nLevelID];
            // Float division because fTotalScore is a float: 1500 against 3000 gives 0.5. Results
            // above 1 are not clamped.
            float fScorePercent = nScore / info.fTotalScore;
            return fScorePercent;
        }
        
        return 0;
    }

    public float getCurLevelStarsPercent(int nLevelID, int nStar)
    {
        float fStarsPercent = 0;
        bool bExist = m_mapLevelDropParams.ContainsKey(nLevelID);
        if (bExist)
        {
            LEVELDROPPARAM info = m_mapLevelDropParams[nLevelID];
            // Star counts outside 1 to 3, and unknown levels, give 0.
            switch (nStar)
            {
                case 1:
                    fStarsPercent = info.fStar1Score / info.fTotalScore;
                    break;
                case 2:
                    fStarsPercent = info.fStar2Score / info.fTotalScore;
                    break;
                case 3:
                    fStarsPercent = info.fStar3Score / info.fTotalScore;
                    break;
                default:
                    break;
            }            
        }

        return fStarsPercent;
    }
}
