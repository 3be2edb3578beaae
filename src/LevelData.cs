using System;
using System.Collections.Generic;

/// <summary>
/// The level files are BinaryFormatter streams of one of three layouts: LevelData (one board),
/// LevelDataMultiLevel (several sub-levels) and LevelDataMultiLevelCustomProb (sub-levels with a
/// custom drop table). None derives from another, so a read as the wrong one gives null.
/// </summary>
[Serializable]
public class LevelData
{
	public int nVersion;
	public int nLevelID;
	public int nMapSizex;
	public int nMapSizey;
	public List<LayerData> listLayerData = new List<LayerData>();
}

[Serializable]
public class LevelDataMultiLevel
{
	public int nVersion;
	public int nLevelID;
	public List<SubLevelData> listSubLevelData = new List<SubLevelData>();
}

[Serializable]
public class LevelDataMultiLevelCustomProb
{
	public int nVersion;
	public int nLevelID;
	public List<SubLevelData> listSubLevelData = new List<SubLevelData>();
	public Dictionary<string, int> mapCustomProb = new Dictionary<string, int>();
}

[Serializable]
public class SubLevelData
{
	public int nMapSizex;
	public int nMapSizey;
	public List<LayerData> listLayerData = new List<LayerData>();
}

/// <summary>
/// One layer of a board: its name ("elem", "dir", ...) and the cells that hold a tile.
/// </summary>
[Serializable]
public class LayerData
{
	public string strLayerName;
	public List<TileParam> listTileParam = new List<TileParam>();
}

[Serializable]
public class TileParam
{
	public int nRow;
	public int nCol;
	public string strTag;
	public int nFallIndex;
}
