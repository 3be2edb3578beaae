/*
 * Shows animated arrows that trace each drop path of the tile map once the grid has stayed stable
 * for a while. On Start, GridDirObj creates one GridDirPrefab for each path in the map's direction
 * dictionary that has at least two tiles and whose start cell holds an elem-layer tile. Each arrow
 * builds its list of cells once, in Init. GridDirObj's Update counts down while the map reports
 * stable; when the count expires, it reactivates every arrow and restarts its run. Each arrow
 * moves from cell to cell with chained LeanTween moves, turning to match each cell's drop
 * direction and hiding itself when it reaches the end.
 */
using UnityEngine;
using System.Collections.Generic;
using SODA;
using System;

//DIRGRID
public struct DIRGRID
{
    public int nIndex;//方向grid的 positioin index
    public Grid grid;
    public enumDropDir enumDir;

    public DIRGRID(Grid _grid, enumDropDir _enumDir, int _nIndex)
    {
        grid = _grid;
        enumDir = _enumDir;
        nIndex = _nIndex;
    }
}


/// <summary>
/// 所有下落方向的指示 Obj
/// </summary>
public class GridDirObj : MonoBehaviour
{
    public List<GridDirPrefab> m_listDirPrefabs = new List<GridDirPrefab>();

    /// <summary>
    /// The first showing waits 20 seconds; after that the countdown is reset to 12.
    /// </summary>
    public float m_fCountDown = 20.0f;

	// Use this for initialization
	void Start () {
        InitDirPrefabs();
	}

    /// <summary>
    /// init all dir prefabs
    /// </summary>
    private void InitDirPrefabs()
    {
        GameObject arrowObj = Resources.Load("prefabs/gridDir") as GameObject;
        TileLayer elem = SodaUtil.getLayerByName("elem");

        //add an obj in every line
        foreach (string key in SodaUtil.m_tileMapInstance.m_dictTilesDir.Keys)
        {
            List<Tile> tileList = SodaUtil.m_tileMapInstance.m_dictTilesDir[key];
            if (tileList.Count < 2)//at least two tile
                continue;
            int row = tileList[0].m_nRow;
            int col = tileList[0].m_nCol;

            // Row-major index using the map width: with width 9, row 2 and col 3 give 9*2+3 = 21.
            int nIndex = (int)(TileMap.GetInstance().MapSize.x * row + col);
            Tile tile = elem.Tiles[nIndex];// get start tile
            if (tile == null)
                continue;

            // The Vector2 is (x, y), so the column goes first.
            Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(col, row));

            GridDirPrefab prefab = GridDirPrefab.Create(arrowObj, new Grid(row, col), pos);
            m_listDirPrefabs.Add(prefab);
        }
    }

    private void ShowDirObj()
    {
        foreach (GridDirPrefab prefab in m_listDirPrefabs)
        {
            prefab.gameObject.SetActive(true);
            prefab.resetDirObjMove();
        }
    }

	// Update is called once per frame
	void Update () {

        // Any unstable frame resets the countdown, so arrows appear only after 12 seconds of
        // continuous stability.
        if (SodaUtil.m_tileMapInstance.m_bGridStableFlag)
            m_fCountDown -= Time.deltaTime;
        else
            m_fCountDown = 12.0f;

        if (m_fCountDown < 0.0f && SodaUtil.m_tileMapInstance.m_bGridStableFlag)
        {
            m_fCountDown = 12.0f;
            ShowDirObj();
        }
            

	}
}



public class GridDirPrefab : MonoBehaviour
{
    /// <summary>
    /// Index into m_movePath of the cell the current tween is heading to.
    /// </summary>
    public int m_nCurMoveGridIndex;

    /// <summary>
    /// The first entry is the start cell with its own direction, then the following cells, then a
    /// final entry whose direction is DropDir_NULL.
    /// </summary>
    public List<DIRGRID> m_movePath = new List<DIRGRID>();

    /// <summary>
    /// World position of the start cell, restored on every reset.
    /// </summary>
    public Vector3 m_initPos0 = new Vector3(0.0f, 0.0f, 0.5f);

    public static GridDirPrefab Create(GameObject prefab, Grid grid0, Vector3 pos)
    {
        GameObject p = Instantiate(prefab, pos, Quaternion.identity);
        GridDirPrefab c = p.AddComponent<GridDirPrefab>();
        // Init runs before m_initPos0 is set, but Start runs later, so resetDirObjMove sees both.
        c.Init(grid0);
        c.m_initPos0 = pos;
        return c;
    }

    private void Init(Grid grid)
    {
        enumDropDir enumDir = SodaUtil.getGridDropDir(grid.nRow, grid.nCol);
        DIRGRID dirGrid = new DIRGRID(grid, enumDir, 0);
        m_movePath.Add(dirGrid);

        // A start cell with no direction leaves a one-entry path, and resetDirObjMove then does
        // nothing.
        if (enumDir == enumDropDir.DropDir_NULL)
            return;

        int nextKey =  SodaUtil.getNextDirKey(grid.nRow, grid.nCol);
        int nRow = grid.nRow,nCol = grid.nCol;
        int nIndex = 1;
        // A negative key ends the walk. Keys decode row-major: with width 9, key 21 gives row 2,
        // col 3.
        while (nextKey >= 0)
        {
            nRow = nextKey / (int)SodaUtil.m_tileMapInstance.MapSize.x;
            nCol = nextKey % (int)SodaUtil.m_tileMapInstance.MapSize.x;
            enumDropDir enumDir2 = SodaUtil.getGridDropDir(nRow, nCol);
            // On break, nRow and nCol already point at that cell, which becomes the final entry.
            // If the walk ends on a negative key, the final entry repeats the last cell added.
            if (enumDir2 == enumDropDir.DropDir_NULL)
                break;

            // DIRGRID is a struct, so each Add stores a copy and reusing dirGrid is safe.
            dirGrid.grid = new Grid(nRow, nCol);
            dirGrid.enumDir = enumDir2;
            dirGrid.nIndex = nIndex;
            
            m_movePath.Add(dirGrid);
            nIndex++;
            nextKey = SodaUtil.getNextDirKey(nRow, nCol);
        }

        dirGrid.grid = new Grid(nRow, nCol);
        dirGrid.enumDir = enumDropDir.DropDir_NULL;
        dirGrid.nIndex = nIndex;
        m_movePath.Add(dirGrid);
        
    }

	void Awake()
	{}

	void Start()
	{
        resetDirObjMove();
	}
	public void resetDirObjMove()
    {
        int nCount = m_movePath.Count;//第一个是初始值
        // With fewer than two entries there is no next cell to move toward.
        if (nCount < 2)
            return;
        enumDropDir enumDir = m_movePath[0].enumDir;
        SetMoveDir(enumDir);
        gameObject.transform.position = m_initPos0;
        Grid nextGrid = m_movePath[1].grid;

        Vector2 nextPos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nextGrid.nCol, nextGrid.nRow));
        LTDescr ltdescr = LeanTween.move(gameObject, nextPos, 0.2f);
        m_nCurMoveGridIndex = 1;
        // Each completed 0.2-second step calls setMovePathComplete, which starts the next step.
        ltdescr.setOnComplete(setMovePathComplete).setOnCompleteParam(gameObject);
        
    }

    private void setMovePathComplete(object obj)
    {
        // With 4 entries, reaching index 3 gives 3+1 > 3, so the run ends and the arrow waits for
        // ShowDirObj.
        if (m_nCurMoveGridIndex + 1 > m_movePath.Count - 1)//+1防止越界 
        {
            GameObject go = obj as GameObject;
            if (go == null)
                return;
            LeanTween.cancel(go);
            go.SetActive(false);//hide this obj until next show
            return;
        }
        // The arrow turns to the direction of the cell it has just reached.
        enumDropDir enumDir = m_movePath[m_nCurMoveGridIndex].enumDir;
        SetMoveDir(enumDir);

        Grid nextGrid = m_movePath[m_nCurMoveGridIndex + 1].grid;

        Vector2 nextPos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nextGrid.nCol, nextGrid.nRow));
        LTDescr ltdescr = LeanTween.move(gameObject, nextPos, 0.2f);
        m_nCurMoveGridIndex++;
        ltdescr.setOnComplete(setMovePathComplete).setOnCompleteParam(gameObject);
    }

	void Update () {
	}

    private void UpdatePosition()
    {

    }

    /// <summary>
    /// 根据下落方向设置箭头朝向
    /// </summary>
    /// <param name="enumDir"></param>
    private void SetMoveDir(enumDropDir enumDir)
    {
        float x = gameObject.transform.eulerAngles.x;
        float y = gameObject.transform.eulerAngles.y;
        float z = 0.0f;

        // The x and y angles are kept. DropDir_NULL and any other value leave z at 0, which is the
        // same as TB.
        switch (enumDir)
        {
            case enumDropDir.DropDir_TB:
                z = 0.0f;
                break;
            case enumDropDir.DropDir_BT:
                z = 180.0f;
                break;
            case enumDropDir.DropDir_LR:
                z = 90.0f;
                break;
            case enumDropDir.DropDir_RL:
                z = -90.0f;
                break;
            default:
                break;
        }
        gameObject.transform.eulerAngles = new Vector3(x, y, z);     

    }

}
