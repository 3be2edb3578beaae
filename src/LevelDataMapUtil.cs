/*
 * Builds the playable board for the level chosen in RamData and then tracks progress toward its
 * goals. Start loads the level's binary resource, falling back to other level IDs if it is
 * missing, and writes its tiles into the "Tile Map" children. It then fills every map's element
 * grid, totals the targets, and either slides through the sub-level maps or pans across one big
 * board before play begins. The component and its static instance hold the shared state: the
 * current map, the move count, the target totals and list, and the guide mask tiles. Layer lookups
 * by name follow a SodaUtil.InitTileMapInstance call for the map meant, so the order of calls
 * matters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SODA;

/// <summary>
/// Scene component reached through the static instance; the level's TileMap objects are its
/// children, named "Tile Map", "Tile Map1", "Tile Map2" and so on by sub-level index.
/// </summary>
public class LevelDataMapUtil : MonoBehaviour
{
	/// <summary>
	/// Empty child created in Start as a parent for effect objects.
	/// </summary>
	public GameObject m_objEffectDir;
	
	/// <summary>
	/// The five material fields below are replaced in Start from Resources (or, for the default
	/// sprite material, created new), so inspector values do not survive.
	/// </summary>
	public Material m_customGuideMaskMaterial;
	public Material m_customSpriteMaterial;
	public Material m_customSpriteMaskMaterial;
	public Material m_customCellMapMaskMaterial;
	public Material m_spriteDefaultMaterial;
	public Material m_ProbTileMaterial;
	
	/// <summary>
	/// Taken from the object named "Canvas" in Start; it receives move counts, target info and
	/// collected-count updates.
	/// </summary>
	public GameSceneUIScript m_GameSceneUI;
	public Canvas m_CanvasRender;
	
	/// <summary>
	/// Set by the first Awake only; a later instance leaves it pointing at the first.
	/// </summary>
	public static LevelDataMapUtil instance = null;
	
	/// <summary>
	/// Loaded from the Resources asset "TileSets" in Start through LoadTileSetManager.
	/// </summary>
	public TileSetManager m_tileSetManager;
	
	// big board flag
	public bool m_bBigBoardFlag = false;
	//当前运行的board索引，一个大board只有一个fiitle map, 所以只能在这里保存运行的board的索引
	public int m_nCurSubBoardIndex = 0;
	/// <summary>
	/// m_goSoda1 and m_goWaterBubblePS stay inactive until waterRise first runs.
	/// </summary>
	public GameObject m_goBigBoardMoveMask;
	public GameObject m_goSoda1;
	public GameObject m_goWaterBubblePS;
	
	/// <summary>
	/// All 16 entries must be assigned, with distinct names, because Start adds each one to
	/// m_dictCellMapSprites by name and Dictionary.Add throws on a null element or a duplicate key.
	/// </summary>
	public UnityEngine.Sprite[] m_cellMapSprites = new UnityEngine.Sprite[16];
	public Dictionary<string, UnityEngine.Sprite> m_dictCellMapSprites = new Dictionary<string, UnityEngine.Sprite>();
	
	/// <summary>
	/// Same rule as the cell map sprites: 15 assigned entries with distinct names, indexed into
	/// m_dictJamCellSprites in Start.
	/// </summary>
	public UnityEngine.Sprite[] m_jamCellSprites = new UnityEngine.Sprite[15];
	public Dictionary<string, UnityEngine.Sprite> m_dictJamCellSprites = new Dictionary<string, UnityEngine.Sprite>();
	
	public int m_nTotalScore = 0;
	public float m_fPlayingTime=0f;
	
	/// <summary>
	/// Set to the number of boardNum marker tiles found in ParseBigBoardLevelData; otherwise it
	/// stays 1.
	/// </summary>
	public int m_nTotalSubBoardNum = 1;
	/// <summary>
	/// 1 for version-1 data, otherwise the sub-level count of the loaded data; it decides how many
	/// "Tile Map" children the loops below visit.
	/// </summary>
	public int m_nTotalSubLevelNum = 1;
	
	public int m_nLevelID = 0;
	/// <summary>
	/// Reassigned while loading each map, by transitions and by initRunTileMap; after
	/// initLevelAllMapParams it points at the last map processed.
	/// </summary>
	public TileMap m_curTileMap = null;
	public int m_nCurMapIndex = 0; //当前地图
	/// <summary>
	/// Set from the level's drop parameters only when map 0 or the big board starts running, so
	/// moves carry over between sub-levels.
	/// </summary>
	public int m_nCurMoves = 0;  // 当前剩余步数
	
	/// <summary>
	/// One entry per target key, shared across sub-levels: later maps add their counts to the entry
	/// an earlier map created.
	/// </summary>
	public List<TargetInfo> m_targetInfoList = new List<TargetInfo>();
	/// <summary>
	/// Per-type maximums are summed over all maps by initTargetParams; isTargetFinished compares
	/// them with the collected counts.
	/// </summary>
	public TARGETPARAMS m_targetParams = new TARGETPARAMS();

	public bool m_bWaitingPlayNextSubLevel = false;
	/// <summary>
	/// True while a sub-level slide or the preview is running; initRunTileMap clears it.
	/// </summary>
	public bool m_bSwitchSubLevelFlag = false;
	/// <summary>
	/// True from Start until the multi-map preview hands over to play.
	/// </summary>
	public bool m_bPreviewMultiMapFlag = false;
	public bool m_bFlyTargetTimeFlag = false;
	
	/// <summary>
	/// Filled only when the level data is LevelDataMultiLevelCustomProb; stays empty for the other
	/// formats.
	/// </summary>
	public Dictionary<string, int> m_mapCustomProb = new Dictionary<string, int>();
	
	/// <summary>
	/// Guide mask tiles grouped by their tag, collected only from sub-level 0 while parsing.
	/// </summary>
	public Dictionary<string, List<Tile>> m_mapGuideMaskTiles = new Dictionary<string, List<Tile>>();
	
	public int m_nOperateGuidNum = 0;

	//--------------------------
	public int getTotalCollectNuts()
	{
		return m_targetParams.nMaxNut1 + m_targetParams.nMaxNut2;
	}
	//--------------------------
	public void Awake() 
	{
		if (instance == null) {
			instance = this;
		} 
		
		Config.EDITOR_FLAG = false;
		
		// Sets LeanTween's capacity to 2600 tweens before any tween is started.
		LeanTween.init(2600);
	}
	
	/// <summary>
	/// Order matters: materials and sprite tables first, then level loading and parsing, map set-up
	/// and targets, then the delayed preview that starts play.
	/// </summary>
	void Start() // Use this for initialization
	{
		// Created here, so the inspector value of m_objEffectDir is replaced.
		m_objEffectDir = new GameObject();
		m_objEffectDir.transform.SetParent(this.transform);
		m_objEffectDir.name = "effectDir";
		
		// Each material asset gets its shader replaced by name through Shader.Find.
		m_customGuideMaskMaterial = Resources.Load<Material>("Materials/desssMask");
		m_customGuideMaskMaterial.shader = Shader.Find("Custom/DestinationOutMask");
		
		m_customSpriteMaterial = Resources.Load<Material>("Materials/customSprite");
		m_customSpriteMaterial.shader = Shader.Find("Custom/Sprite");
		
		m_customSpriteMaskMaterial = Resources.Load<Material>("Materials/customSpriteMask");
		m_customSpriteMaskMaterial.shader = Shader.Find("Custom/SpriteMask");
		
		m_customCellMapMaskMaterial = Resources.Load<Material>("Materials/CellMapMask");
		m_customCellMapMaskMaterial.shader = Shader.Find("Custom/CellMapMask");
		
		// Built from the built-in sprite shader rather than loaded from an asset.
		m_spriteDefaultMaterial = new Material(Shader.Find("Sprites/Default"));
		
		m_ProbTileMaterial = Resources.Load<Material>("Materials/ProbTile");
		// ---
		LoadTileSetManager ();
		
		GameObject goCanv = GameObject.Find("Canvas");
		m_GameSceneUI = goCanv.GetComponent<GameSceneUIScript>();
		
		m_CanvasRender = goCanv.GetComponent<Canvas>();
		
		// Indexes the inspector sprite arrays by sprite name for lookup through the dictionaries.
		for( int i=0; i<16; i++ )
		{
			m_dictCellMapSprites.Add(m_cellMapSprites[i].name, m_cellMapSprites[i]);
		}
		
		for( int i=0; i<15; i++ )
		{
			m_dictJamCellSprites.Add(m_jamCellSprites[i].name, m_jamCellSprites[i]);
		}
		
		//读数据
		int nLevelID = RamData.level;
		// With this Config flag on in a non-release build the ID is offset by 900, e.g. level 5
		// becomes 905, which InitCreate loads from the OneLife5Levels folder.
		if( Config.EMILYFLAG&&!Config.RELEASE_VERSION )
			nLevelID += 900;
		// Fallback chain when the resource is missing: first drop the 900 offset (or, without the
		// flag, jump to level 1), then try level 1 if the second attempt also fails. Example
		// without the flag: level 42 missing leads to level 1.
		bool bCreateFlag = InitCreate(nLevelID);
		if( !bCreateFlag )
		{
			if( Config.EMILYFLAG&&!Config.RELEASE_VERSION )
				nLevelID -= 900;
			else
				nLevelID = 1;
			bCreateFlag = InitCreate(nLevelID);
			if( !bCreateFlag && nLevelID!=1 )
			{
				nLevelID = 1;
				InitCreate(nLevelID);
			}
		}

		// Stored after the fallback, so later lookups use the ID that was actually loaded.
		m_nLevelID = nLevelID;

		// Drop properties are set up before initLevelAllMapParams, which fills the grids with
		// random elements.
		LevelDropParamLoader.getInstance().initBaseDropElemProp(nLevelID);

		// Builds the element grids and target counts for every map.
		initLevelAllMapParams();
		
		if( m_bBigBoardFlag )
		{
			m_nCurSubBoardIndex = 0;
			
			// A big board always lives in the single "Tile Map" child.
			string strMapTran = "Tile Map";
			Transform tranMap = this.transform.Find(strMapTran);
			tranMap.gameObject.SetActive(true);
			TileMap tmap = tranMap.gameObject.GetComponent<TileMap>();
			m_curTileMap = tmap;
			// Stays true until the preview pan's completion callback clears it.
			m_curTileMap.m_bBigBoardMovingFlag = true;
			
			int nTotalMapWidth = m_curTileMap.m_nTotalMapWidth;
			int nTotalMapHeight = m_curTileMap.m_nTotalMapHeight;
			// Number of boardNum markers found in ParseBigBoardLevelData.
			int nSonBoardCnt = m_curTileMap.m_listSubBoardInfos.Count;
			//staticRun, 
			if( nSonBoardCnt > 1 )
			{
				// Parks the map so the last sub-board's centre sits at the origin. Example on a 9
				// by 27 board with the last centre at (4, 22): x = 4.5 - 4 - 0.5 = 0 and y = 13.5
				// - 22 - 0.5 = -9.
				subBoardInfo subInfo = m_curTileMap.m_listSubBoardInfos[nSonBoardCnt-1];
				float centx = subInfo.m_nCentx;
				float centy = subInfo.m_nCenty;
				tranMap.gameObject.transform.position = new Vector3( (nTotalMapWidth/2f)-centx-0.5f, (nTotalMapHeight/2f)-centy-0.5f, 0f );
			}
			else	// dongtaiRun,最大不应该超过3个大board
			{
				// With one or no markers the view is placed from the row of the first nut found by
				// getFollowNutTile, scanning from the highest row.
				float centy = 4f;  // 步骤结束后移动到第一个绳子所在的大board
				
				Vector3 vecBegin;
				
				Tile tile = instance.getFollowNutTile();
				int nRow = tile.m_nRow;
				// A nut inside the last 9 rows places the map with a 9-row window starting at row
				// H - 9; otherwise the window starts at row 0. Example for H = 18: y = 5 with
				// start row 9, or y = 9 - 13.5 = -4.5 with start row 0. previewBigBoardMap_nut
				// picks the opposite end, so the preview pans across the board.
				if( nRow > nTotalMapHeight-9 )
				{
					vecBegin = new Vector3(0f, ((nTotalMapHeight)/2f)-centy, 0f);
					m_curTileMap.m_gridSubBoardStart = new Grid(nTotalMapHeight-9, 0);
				}
				else
				{
					vecBegin = new Vector3(0f, ((nTotalMapHeight)/2f)-(nTotalMapHeight-4.5f), 0f);
					m_curTileMap.m_gridSubBoardStart = new Grid(0, 0);
				}

				m_curTileMap.gameObject.transform.position = vecBegin;
			}
			
			//初始化大board运行
			SodaUtil.hideProbTileImage();
			
			// The pan waits for the loading screen time plus 0.3 seconds.
			StartCoroutine( delayPreviewBigBoardFun(Config.LOADINGTIME+0.3f) );
			
			//设置最后5步能够掉buff的基础元素
			m_curTileMap.initLevelCanDropNewElemFlag();
		}
		else
		{
			// Multi-map levels start by showing the last map at the origin; previewMultiMap then
			// slides back down to map 0. Example with 3 sub-levels: "Tile Map2" is shown first.
			m_nCurMapIndex = 0;
			m_bPreviewMultiMapFlag = true;
			string strMapTran = "Tile Map";
			if( m_nTotalSubLevelNum>1 )
				strMapTran = "Tile Map"+(m_nTotalSubLevelNum-1);
			Transform tran = this.transform.Find(strMapTran);
			tran.gameObject.SetActive(true);
			tran.gameObject.transform.position = new Vector3(0, 0, 0);
			StartCoroutine( delayPreviewMultiMapFun(Config.LOADINGTIME+0.3f) );
		}

		//------read score of targets
		LEVELTARGETINFO targetInfo = null;
		bool bTargetFlag = LevelTargetInfoLoader.getInstance().m_mapLevelTargetInfos.ContainsKey(nLevelID);
		if( bTargetFlag )
		{
			targetInfo = LevelTargetInfoLoader.getInstance().m_mapLevelTargetInfos[nLevelID];
		}

		//------read dropParams of levelID
		LEVELDROPPARAM curDropParam = null;
		// Reads this level's drop parameters from LevelDropParamLoader to get its starting move
		// count.
		bool bDropParamFlag = LevelDropParamLoader.getInstance().m_mapLevelDropParams.ContainsKey(nLevelID);
		if( bDropParamFlag )
		{
			curDropParam = LevelDropParamLoader.getInstance().m_mapLevelDropParams[nLevelID];
		}

		// The UI move counter shows the nMoves value from the drop parameters.
		m_GameSceneUI.moveCount = curDropParam.nMoves;
	}
	
	/// <summary>
	/// Waits, then starts the recursive preview with the total sub-level count.
	/// </summary>
	public IEnumerator delayPreviewMultiMapFun( float ftime )
	{
		yield return new WaitForSeconds(ftime);
		previewMultiMap(m_nTotalSubLevelNum);
	}
	
	/// <summary>
	/// Waits, then pans the big board.
	/// </summary>
	public IEnumerator delayPreviewBigBoardFun( float ftime )
	{
		yield return new WaitForSeconds(ftime);
		previewBigBoardMap();
	}
	
	// Update is called once per frame
	void Update() 
	{
	}
	
	/// <summary>
	/// Returns false only when no resource exists for the level; otherwise it tries the three
	/// serialized level formats in turn and parses the first that matches.
	/// </summary>
	private bool InitCreate(int nLevelID)
	{
		// A level-start event is reported through Util only outside climb mode.
		if( !RamData.m_bClimbFlag )
		{
			Util.FLURRYPARAM flurryParam;
			flurryParam = new Util.FLURRYPARAM();
			flurryParam.reset();
			
			flurryParam.nGameLevelID = nLevelID;
			
			Util.setFlurryInfo("startLevel_any", flurryParam);
		}
		
		// The file name comes from the level ID; climb mode and IDs above 900 read from the
		// OneLife5Levels subfolder.
		string strLevelName = Util.getLevelNamesByLevelID(nLevelID);
		
		BinaryFormatter bf = new BinaryFormatter();
		string strPath = "levels/"+strLevelName;
		if( RamData.m_bClimbFlag || nLevelID>900 )
		{
			strPath = "levels/OneLife5Levels/" + strLevelName;
		}
		
		TextAsset textAsset = (TextAsset)Resources.Load( strPath );
		if( textAsset==null )
		{
			return false;
		}
		
		Stream mempStream = new MemoryStream(textAsset.bytes);
		
		// Deserialize reads whatever object graph the stream holds; the "as" cast yields null when
		// it is not this type, so the next format is tried.
		LevelData data = bf.Deserialize(mempStream) as LevelData;
		if( data != null )
		{
			ParseLevelDataVersion1(ref data);
			return true;
		}

		// Each failed attempt leaves the stream advanced, so it is rewound to 0 before reading it
		// again as the next type.
		mempStream.Seek(0, SeekOrigin.Begin);
		
		LevelDataMultiLevel data2 = bf.Deserialize(mempStream) as LevelDataMultiLevel;
		if( data2 != null )
		{
			ParseLevelDataMultiLevel(ref data2);
			return true;
		}

		mempStream.Seek(0, SeekOrigin.Begin);
		
		LevelDataMultiLevelCustomProb dataCustomProb = bf.Deserialize(mempStream) as LevelDataMultiLevelCustomProb;
		if( dataCustomProb != null )
		{
			ParseLevelDataMultiLevelCustomProb(ref dataCustomProb);
			return true;
		}
		
		return true;
	}
	
	/// <summary>
	/// Version-1 data is one map: every saved layer becomes a TileLayer on "Tile Map", and each
	/// tile is created from its tag and placed at its grid cell.
	/// </summary>
	void ParseLevelDataVersion1(ref LevelData data)
	{
		m_nTotalSubLevelNum = 1;
		
		//read map data
		Transform transform = this.transform.Find("Tile Map");
		if( transform==null )
		{
			CookieLog.Log("--- error! --- ParseLevelDataVersion1() -- transform.FindChild(Tile Map)==null");
			return;
		}
		
		TileMap tileMap = transform.gameObject.GetComponent<TileMap>();
		SodaUtil.InitTileMapInstance(tileMap);
		
		// Map size in cells; TileSize is fixed at one world unit.
		tileMap.MapSize = new Vector2( data.nMapSizex, data.nMapSizey);
		tileMap.TileSize = new Vector2(1, 1);
		tileMap.TileLayers = new List<TileLayer>();
		
		for (int layerIndex = 0; layerIndex < data.listLayerData.Count; layerIndex++)
		{
			string strLayerName = data.listLayerData[layerIndex].strLayerName;
			
			TileLayer newLayer = SodaUtil.CreateLayer(tileMap);
			
			newLayer.gameObject.hideFlags = HideFlags.HideInHierarchy;
			newLayer.gameObject.name = strLayerName;
			
			tileMap.TileLayers.Add( newLayer );
			tileMap.m_dictTileLayers.Add(strLayerName, newLayer);
			
			List<TileParam> parsList = data.listLayerData[layerIndex].listTileParam;
			
			for( int i=0; i<parsList.Count; i++ )
			{
				var tileParam = parsList[i];
				int nRow = tileParam.nRow;
				int nCol = tileParam.nCol;
				string strTag = tileParam.strTag;
				// Row-major cell index; with MapSize.x = 9, row 2 and column 3 give 2 * 9 + 3 =
				// 21.
				int index = (int)(nRow * tileMap.MapSize.x + nCol);
				
				Tile tile = SodaUtil.getTileByTag(strTag);
				if( tile==null )
				{
					CookieLog.Log("-------InitCreate--error!!-------");
				}
				tile.gameObject.name = "Tile_"+nCol+"_"+nRow;
				tile.m_nFallIndex = tileParam.nFallIndex;
				tile.m_nRow = nRow;
				tile.m_nCol = nCol;
				tile.m_dirTag = string.Empty;
				
				// The world position is derived from the grid cell, so the tile sits in its cell
				// before any layer logic runs.
				Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace( new Vector2(nCol, nRow));
				tile.gameObject.transform.position = pos;
				
				newLayer.Tiles[ index ] = tile;
				
				// Counts the nut1 tiles on this map.
				if( strTag=="nut1" )
				{
					tileMap.m_nCurLevelNut1++;
				}
			}
			
			//-- sorting layer.
			bool bNeedSort = Config.SORTINGLAYERS.ContainsKey(strLayerName);
			// A layer listed in Config.SORTINGLAYERS gets the mapped sorting layer; any other
			// layer uses its own name as the sorting layer.
			if( bNeedSort )
			{
				newLayer.SortingLayer = Config.SORTINGLAYERS[strLayerName];
			}
			else
			{
				newLayer.SortingLayer = strLayerName;
			}
		}
	}
	
	/// <summary>
	/// A single sub-level larger than 9 in either dimension (e.g. 9 by 27) becomes one big board;
	/// everything else is parsed map by map into the numbered "Tile Map" children.
	/// </summary>
	void ParseListSubLevelData( ref List<SubLevelData> listSubLevelData )
	{
		int nSubLevelNum = listSubLevelData.Count;
		m_nTotalSubLevelNum = nSubLevelNum;
		
		if( nSubLevelNum==1 )
		{
			var subLevelData = listSubLevelData[0];
			int nMapSizeX = subLevelData.nMapSizex;
			int nMapSizeY = subLevelData.nMapSizey;
			
			if( nMapSizeX >9 || nMapSizeY > 9 )
			{
				m_bBigBoardFlag = true;
				m_nCurSubBoardIndex = 0;
				ParseBigBoardLevelData( ref subLevelData );
				return;
			}
		}
		
		// Sub-level i goes into "Tile Map" for i = 0 and "Tile Map" + i after that; a missing
		// child stops parsing at that point.
		for( int iSubLevel=0; iSubLevel<nSubLevelNum; iSubLevel++ )
		{
			var subLevelData = listSubLevelData[iSubLevel];
			
			string strMapTran = "Tile Map";
			if( iSubLevel>0 )
				strMapTran += iSubLevel;
			
			Transform transform = this.transform.Find(strMapTran);
			if( transform==null )
			{
				CookieLog.Log("--- error! --- ParseLevelDataMultiLevel() -- transform.FindChild(Tile Map)==null");
				return;
			}
			
			TileMap tileMap = transform.gameObject.GetComponent<TileMap>();
			SodaUtil.InitTileMapInstance(tileMap);
			
			// Each map keeps its own sub-level index, which initRunTileMap sets again when the map
			// starts.
			tileMap.m_nSubLevelIndex = iSubLevel;
			tileMap.MapSize = new Vector2(subLevelData.nMapSizex, subLevelData.nMapSizey);
			tileMap.TileSize = new Vector2(1, 1);
			tileMap.TileLayers = new List<TileLayer>();
			
			//每层数据
			for (int layerIndex = 0; layerIndex < subLevelData.listLayerData.Count; layerIndex++)
			{
				string strLayerName = subLevelData.listLayerData[layerIndex].strLayerName;
				
				TileLayer newLayer = SodaUtil.CreateLayer(tileMap);
				
				newLayer.gameObject.hideFlags = HideFlags.HideInHierarchy;
				newLayer.gameObject.name = strLayerName;
				
				tileMap.TileLayers.Add(newLayer);
				tileMap.m_dictTileLayers.Add(strLayerName, newLayer);
				
				List<TileParam> parsList = subLevelData.listLayerData[layerIndex].listTileParam;
				
				for (int i = 0; i < parsList.Count; i++)
				{
					TileParam tileParam = parsList[i];
					int nRow = tileParam.nRow;
					int nCol = tileParam.nCol;
					string strTag = tileParam.strTag;
					int index = (int)(nRow * tileMap.MapSize.x + nCol);
					
					Tile tile = SodaUtil.getTileByTag(strTag);
					if( tile==null )
					{
						CookieLog.Log("-------InitCreate--error!!-------"+strTag+": "+nCol+", "+nRow );
					}
					
					tile.gameObject.name = "Tile_" + nCol + "_" + nRow;
					tile.m_nFallIndex = tileParam.nFallIndex;
					tile.m_nRow = nRow;
					tile.m_nCol = nCol;
					tile.m_dirTag = string.Empty;
					
					Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
					tile.gameObject.transform.position = pos;
					
					newLayer.Tiles[index] = tile;
					
					if( strTag=="nut1" )
					{
						tileMap.m_nCurLevelNut1++;
					}
					
					//记录最底下一个board上的引导层数据
					if( strTag.Contains("guideMask") && iSubLevel ==0 )
					{
						// Guide tiles are grouped by their full tag, e.g. "guideMask1", the key
						// initGuideMaskLayer builds from the guide index.
						bool bexist = m_mapGuideMaskTiles.ContainsKey(strTag);
						if(bexist )
						{
							m_mapGuideMaskTiles[strTag].Add(tile);
						}
						else
						{
							List<Tile> lstTile = new List<Tile>();
							lstTile.Add(tile);
							m_mapGuideMaskTiles.Add(strTag,lstTile);
						}
					}
					
				}
				
				//-- sorting layer.
				bool bNeedSort = Config.SORTINGLAYERS.ContainsKey(strLayerName);
				if( bNeedSort )
				{
					newLayer.SortingLayer = Config.SORTINGLAYERS[strLayerName];
				}
				else
				{
					newLayer.SortingLayer = strLayerName;
				}
			}
			
			// Runs after all layers of this map exist.
			tileMap.initBears();
		}
		
		// Guide tiles start hidden; initGuideMaskLayer reveals them one step at a time.
		HideAllGuideLayers();
	}

	/// <summary>
	/// The first call activates the soda object and its bubbles; every call then moves the water
	/// surface to fTop.
	/// </summary>
	public void waterRise( float fTop )
	{
		bool bActive = m_goSoda1.activeSelf;
		if( !bActive )
		{
			m_goSoda1.SetActive(true);
			m_goWaterBubblePS.SetActive(true);
		}

		Water2DScript script = m_goSoda1.GetComponent<Water2DScript>();
		script.setWaterTop( fTop );
	}
	
	/// <summary>
	/// Deactivates every collected guide mask tile.
	/// </summary>
	void HideAllGuideLayers()
	{
		List<Tile> tileGuide;
		foreach( string strKey in m_mapGuideMaskTiles.Keys )
		{
			tileGuide = m_mapGuideMaskTiles[strKey];
			int listCnt = tileGuide.Count;
			
			for( int i=0; i<listCnt; i++ )
			{
				Tile tile = tileGuide[i];
				tile.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Runs only for levels that need guide info and have an ID of 7 or lower. Example for index 3:
	/// the "guideMask2" tiles are hidden and the "guideMask3" tiles are shown with the mask sprite
	/// on the "bubble" sorting layer at order -1. Both keys must exist in m_mapGuideMaskTiles or
	/// the indexer throws KeyNotFoundException.
	/// </summary>
	public void initGuideMaskLayer( int nGuideIndex )
	{
		int nLevelID = RamData.level;
		bool bNeed = Util.isNeedGuideInfo(nLevelID);
		if( !bNeed ) return;
		if( nLevelID > 7 )	return;
		if( nGuideIndex > 1 )
		{
			int lastIndex = nGuideIndex-1;
			string strLastLayerKey = "guideMask"+lastIndex.ToString();
			List<Tile> lastTileGuide = m_mapGuideMaskTiles[strLastLayerKey];
			
			int listCnt = lastTileGuide.Count;
			
			for( int i=0; i<listCnt; i++ )
			{
				Tile tile = lastTileGuide[i];
				tile.gameObject.SetActive(false);
			}
		}
		
		string strLayerKey = "guideMask"+nGuideIndex.ToString();
		List<Tile> tileGuide = m_mapGuideMaskTiles[strLayerKey];
		
		int cnt = tileGuide.Count;
		
		for( int i=0; i<cnt; i++ )
		{
			Tile tile = tileGuide[i];
			tile.gameObject.SetActive(true);
			SpriteRenderer sprRender = tile.GetComponent<SpriteRenderer>();
			Sprite guideMask = Resources.Load<Sprite>("animation_resource/guideMask");
			sprRender.sprite = guideMask;
			sprRender.sortingLayerName = "bubble";
			sprRender.sortingOrder = -1;
			
			sprRender.material = instance.m_customGuideMaskMaterial;
		}
	}
	
	/// <summary>
	/// Stores the custom probabilities, then parses the sub-levels like the plain multi-level
	/// format.
	/// </summary>
	void ParseLevelDataMultiLevelCustomProb( ref LevelDataMultiLevelCustomProb data )
	{
		
		m_mapCustomProb = data.mapCustomProb;
		
		List<SubLevelData> listSubLevelData = data.listSubLevelData;
		ParseListSubLevelData( ref listSubLevelData );
	}
	
	void ParseLevelDataMultiLevel( ref LevelDataMultiLevel data )
	{
		
		List<SubLevelData> listSubLevelData = data.listSubLevelData;
		ParseListSubLevelData( ref listSubLevelData );
	}
	
	/// <summary>
	/// Parses a big board into "Tile Map"; cell indexes use m_nTotalMapWidth rather than MapSize,
	/// with the same values.
	/// </summary>
	void ParseBigBoardLevelData(ref SubLevelData subData )
	{
		string strMapTran = "Tile Map";
		
		Transform transform = this.transform.Find(strMapTran);
		if( transform==null )
		{
			CookieLog.Log("--- error! --- ParseLevelDataMultiLevel() -- transform.FindChild(Tile Map)==null");
			return;
		}
		
		TileMap tileMap = transform.gameObject.GetComponent<TileMap>();
		SodaUtil.InitTileMapInstance(tileMap);
		
		tileMap.m_nSubLevelIndex = 0;
		tileMap.m_bBigBoardFlag = true;
		tileMap.m_nTotalMapWidth = subData.nMapSizex;
		tileMap.m_nTotalMapHeight = subData.nMapSizey;
		tileMap.m_nCurSubBoardIndex = 0;
		
		tileMap.MapSize = new Vector2(subData.nMapSizex, subData.nMapSizey);
		tileMap.TileSize = new Vector2(1, 1);
		tileMap.TileLayers = new List<TileLayer>();
		
		//每层数据
		for (int layerIndex = 0; layerIndex < subData.listLayerData.Count; layerIndex++)
		{
			string strLayerName = subData.listLayerData[layerIndex].strLayerName;
			
			TileLayer newLayer = SodaUtil.CreateLayer(tileMap);
			
			newLayer.gameObject.hideFlags = HideFlags.HideInHierarchy;
			newLayer.gameObject.name = strLayerName;
			
			tileMap.TileLayers.Add(newLayer);
			tileMap.m_dictTileLayers.Add(strLayerName, newLayer);
			
			List<TileParam> parsList = subData.listLayerData[layerIndex].listTileParam;
			
			for (int i = 0; i < parsList.Count; i++)
			{
				TileParam tileParam = parsList[i];
				int nRow = tileParam.nRow;
				int nCol = tileParam.nCol;
				string strTag = tileParam.strTag;
				int index = nRow * tileMap.m_nTotalMapWidth + nCol;
				
				Tile tile = SodaUtil.getTileByTag(strTag);
				
				if( tile==null )
				{
					CookieLog.Log("-------InitCreate--error!!-------"+strTag);
				}
				tile.gameObject.name = "Tile_" + nCol + "_" + nRow;
				tile.m_nFallIndex = tileParam.nFallIndex;
				tile.m_nRow = nRow;
				tile.m_nCol = nCol;
				tile.m_dirTag = string.Empty;
				
				Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
				tile.gameObject.transform.position = pos;
				
				newLayer.Tiles[index] = tile;
				
				if( strTag=="nut1" )
				{
					tileMap.m_nCurLevelNut1++;
				}
			}
			
			//-- sorting layer.
			bool bNeedSort = Config.SORTINGLAYERS.ContainsKey(strLayerName);
			if( bNeedSort )
			{
				newLayer.SortingLayer = Config.SORTINGLAYERS[strLayerName];
			}
			else
			{
				newLayer.SortingLayer = strLayerName;
			}
		}
		
		tileMap.initBears();
		
		// Each tile on the "boardNum" layer marks the centre of one 9 by 9 sub-board; parsing
		// stops here when the layer is missing.
		TileLayer boardNumLayer = SodaUtil.getLayerByName("boardNum");
		if( boardNumLayer==null )
		{
			CookieLog.Log("------error!------");
			return;
		}
		
		
		int nSonBoardIndex = 0;
		for( int y=0; y<tileMap.m_nTotalMapHeight; y++ )
		{
			for( int x=0; x<tileMap.m_nTotalMapWidth; x++ )
			{
				int nTileIndex = tileMap.m_nTotalMapWidth*y+x;
				Tile numTile = boardNumLayer.Tiles[nTileIndex];
				if( numTile == null ) continue;
				
				// Takes the single character at position 5 of the tag, e.g. "board2" gives 2, so
				// only indexes 0 to 9 fit; int.Parse throws when that character is not a digit.
				string strTagCount = numTile.m_strTag.Substring(5, 1);  //   "boardx";
				nSonBoardIndex = int.Parse(strTagCount);
				
				subBoardInfo boardInfo = new subBoardInfo();
				boardInfo.m_nSubBoardIndex = nSonBoardIndex;
				boardInfo.m_nCentx = numTile.m_nCol;
				boardInfo.m_nCenty = numTile.m_nRow;
				// Start = centre - 4, so a sub-board centred on column 4 spans columns 0 to 8.
				boardInfo.m_nStartx = numTile.m_nCol-4;
				boardInfo.m_nStarty = numTile.m_nRow-4;
				boardInfo.m_nWidth = 9;
				boardInfo.m_nHeight = 9;
				
				tileMap.m_listSubBoardInfos.Add(boardInfo);
			}
		}
		
		//数字1靠近大board中点
		m_nTotalSubBoardNum = tileMap.m_listSubBoardInfos.Count;
		// Sorted by the parsed index so list position matches the board number; the preview pans
		// from the last entry back to entry 0.
		tileMap.m_listSubBoardInfos.Sort(delegate(subBoardInfo p1, subBoardInfo p2)
		                          {
			int value = p1.m_nSubBoardIndex.CompareTo(p2.m_nSubBoardIndex);
			return value;
		});
	}

	//运行
	public void playNextSubLevel()
	{
		// No effect for single-map levels or when the last map is already running.
		if( m_nTotalSubLevelNum<2 )
			return;
		
		if( m_nCurMapIndex==m_nTotalSubLevelNum-1 )
			return;
		
		m_nCurMapIndex++;
		m_bSwitchSubLevelFlag = true;
		
		string strNextMapTran = "Tile Map";
		string strCurMapTran = "Tile Map";
		// Current and next names follow the child scheme: moving to map 2 gives current "Tile
		// Map1" and next "Tile Map2"; moving to map 1 gives current "Tile Map".
		if( m_nCurMapIndex>1 ) strCurMapTran += (m_nCurMapIndex-1);
		strNextMapTran += (m_nCurMapIndex);
		
		Transform curMapTrans = this.transform.Find(strCurMapTran);
		Transform nextMapTrans = this.transform.Find(strNextMapTran);
		// The current map is switched before the slide, so code running during the animation
		// already sees the next map.
		m_curTileMap = nextMapTrans.gameObject.GetComponent<TileMap>();
		SodaUtil.InitTileMapInstance( m_curTileMap );
		
		//-- animation
		//实现方法，tile map向左移动15，另一个tile map出场
		nextMapTrans.gameObject.SetActive(true);
		
		// Current map leaves to x = -15 while the next map moves to the origin in 2 seconds; the
		// next map starts from x = 10, where previewMultiMap parked it.
		LTDescr desc = LeanTween.move(curMapTrans.gameObject, new Vector2(-15,0), 2f).setEase(LeanTweenType.easeInOutSine);
		LTDescr descNext = LeanTween.move(nextMapTrans.gameObject, new Vector2(0,0), 2f).setEase(LeanTweenType.easeInOutSine);
		// The new map is initialised only after the slide ends.
		descNext.setOnComplete(()=>
		                       {
			initRunTileMap(m_nCurMapIndex);
		});
	}

	//设置运行
	void initRunTileMap( int nCurMapIndex )
	{
		m_bSwitchSubLevelFlag = false;
		
		for( int index=0; index<m_nTotalSubLevelNum; index++ )
		{
			string strMapTran = "Tile Map";
			if( index>0 ) strMapTran += index;
			
			Transform tranMap = this.transform.Find(strMapTran);
			if( tranMap==null )
			{
				CookieLog.Log("--- error! --- setRunTileMap() -- transform.FindChild(Tile Map)==null");
				return;
			}
			
			TileMap tmap = tranMap.gameObject.GetComponent<TileMap>();
			
			if( index==nCurMapIndex )
			{
				tranMap.gameObject.transform.position = new Vector3( 0, 0, 0);
				
				m_curTileMap = tmap;
				SodaUtil.InitTileMapInstance(m_curTileMap);
				tranMap.gameObject.SetActive(true);
				
				tmap.m_nSubLevelIndex = index;
				tmap.initTileMap();
				
				// Moves are reset only for map 0, so the remaining count carries into later
				// sub-levels.
				if( nCurMapIndex==0 )
				{
					LEVELDROPPARAM curDropParam = LevelDropParamLoader.getInstance().getDropParamByLevelID(m_nLevelID);
					m_nCurMoves = curDropParam.nMoves;
				}
				
				//设置最后5步能够掉buff的基础元素
				m_curTileMap.initLevelCanDropNewElemFlag();
				return;
			}
			else if(index==nCurMapIndex-1)
			{
				SodaUtil.InitTileMapInstance(tmap);
				TileLayer elemBearLayer = SodaUtil.getLayerByName("elemBear");
				
				// Last cell index of that map; the loop below runs over every cell inclusive.
				int nLen = (int)(tmap.MapSize.x*tmap.MapSize.y-1);
				for( int i=0; i<=nLen; i++ )
				{
					Tile tile = elemBearLayer.Tiles[i];
					if( tile == null )  continue;
					GameObject.DestroyObject(tile.gameObject);
					tile = null;
				}
				
				tranMap.gameObject.SetActive(false);
				tmap.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Recursive preview: the argument counts maps still to show. Example with 3 maps: call 3
	/// slides "Tile Map2" to x = 10 and "Tile Map1" in from x = -10; call 2 does the same for "Tile
	/// Map1" and "Tile Map"; call 1 starts play on map 0.
	/// </summary>
	void previewMultiMap( int nPreviewMapIndex )
	{
		m_bSwitchSubLevelFlag = true;
		if( nPreviewMapIndex<2 )
		{
			m_bPreviewMultiMapFlag = false;
			initRunTileMap(m_nCurMapIndex);

			m_curTileMap.delayShowPreviewTarget(0.2f);
			
			bool bNeedGuideInfo = Util.isNeedGuideInfo(RamData.level);
			if( bNeedGuideInfo )
			{
				m_curTileMap.m_bGuidTime = true;
				m_curTileMap.delayShowGuideInfo(2.2f);
			}
			else
			{
				// Without a guide the settings button is enabled here; with a guide it is left to
				// the guide flow.
				m_GameSceneUI.setSettingButtonEnable(true);
			}
			
			return;
		}
		
		if( m_nTotalSubLevelNum<2 )
			return;
		
		int nCurPreviewMapIndex = nPreviewMapIndex-1;
		
		string strPreviewMapTran = "Tile Map";
		string strMapTran = "Tile Map";
		
		if( nCurPreviewMapIndex>0 ) strPreviewMapTran += nCurPreviewMapIndex;
		// Map k - 1 is named "Tile Map" when k - 1 is 0, which is why the suffix is added only
		// above 1.
		if( nCurPreviewMapIndex>1 ) strMapTran += (nCurPreviewMapIndex-1);
		
		Transform curPreviewMapTrans = this.transform.Find(strPreviewMapTran);
		Transform mapTrans = this.transform.Find(strMapTran);
		mapTrans.gameObject.SetActive(true);
		
		curPreviewMapTrans.gameObject.transform.position = new Vector3( 0, 0, 0);
		mapTrans.gameObject.transform.position = new Vector3( -10, 0, 0);
		
		// Base slide time is 2 seconds, shortened by 0.4 seconds per sub-level beyond 3; example
		// with 5 sub-levels: 2 - 2 * 0.4 = 1.2 seconds.
		float ftime = 2;
		if( m_nTotalSubLevelNum>3 )
		{
			ftime = 2-(m_nTotalSubLevelNum-3)*0.4f;
		}
		
		LTDescr desc = LeanTween.move(curPreviewMapTrans.gameObject, new Vector2(10,0), ftime ).setEase(LeanTweenType.easeInOutSine);
		LTDescr descNext = LeanTween.move(mapTrans.gameObject, new Vector2(0,0), ftime ).setEase(LeanTweenType.easeInOutSine);
		descNext.setOnComplete(()=>
		                       {
			curPreviewMapTrans.gameObject.SetActive(false);
			previewMultiMap(nCurPreviewMapIndex);
		});
	}
	
	/// <summary>
	/// Single-pass preview: all maps move at once with staggered durations instead of one step per
	/// map.
	/// </summary>
	void previewMultiMap_new()
	{
		m_bSwitchSubLevelFlag = true;
		
		if( m_nTotalSubLevelNum<2 )
		{
			m_bPreviewMultiMapFlag = false;
			initRunTileMap(m_nCurMapIndex);

			m_curTileMap.delayShowPreviewTarget(0.2f);
			
			bool bNeedGuideInfo = Util.isNeedGuideInfo(RamData.level);
			if( bNeedGuideInfo )
			{
				m_curTileMap.m_bGuidTime = true;
				m_curTileMap.delayShowGuideInfo(2.2f);
			}
			return;
		}
		
		// Middle map i starts at x = -10 * i and moves to x = 10 over 2.2 * (i + 1) seconds, then
		// hides.
		for( int i=1; i<m_nTotalSubLevelNum-1; i++ )
		{
			int index = i;
			string strSubMapTran = "Tile Map"+index;
			Transform subMapTrans = this.transform.Find(strSubMapTran);
			subMapTrans.gameObject.SetActive(true);
			subMapTrans.gameObject.transform.position = new Vector3( -10*i, 0, 0);
			
			float fSubTime = (2.2f)*(i+1);
			LTDescr descSub = LeanTween.move(subMapTrans.gameObject, new Vector2(10,0), fSubTime ).setEase(LeanTweenType.easeInOutSine);
			descSub.setOnComplete(()=>
			                       {
				subMapTrans.gameObject.SetActive(false);
			});
		}
		
		//transLeft
		int nCurMapIndex = m_nTotalSubLevelNum-1;
		string strPreviewMapTran = "Tile Map"+nCurMapIndex;
		string strMapTran = "Tile Map";
		
		Transform curPreviewMapTrans = this.transform.Find(strPreviewMapTran);
		Transform mapTrans = this.transform.Find(strMapTran);
		mapTrans.gameObject.SetActive(true);
		
		curPreviewMapTrans.gameObject.transform.position = new Vector3( 0, 0, 0);
		// Map 0 starts at x = -10 * (n - 1) and reaches the origin after 2.2 * (n - 1) seconds
		// while the last map leaves in 2 seconds.
		mapTrans.gameObject.transform.position = new Vector3( -10*nCurMapIndex, 0, 0);
		
		float ftime = (2.2f)*nCurMapIndex;
		LTDescr desc = LeanTween.move(curPreviewMapTrans.gameObject, new Vector2(10,0), 2f ).setEase(LeanTweenType.easeInOutSine);
		LTDescr descNext = LeanTween.move(mapTrans.gameObject, new Vector2(0,0), ftime ).setEase(LeanTweenType.easeInOutSine);
		descNext.setOnComplete(()=>
		                       {
			curPreviewMapTrans.gameObject.SetActive(false);
			m_bPreviewMultiMapFlag = false;
			initRunTileMap(m_nCurMapIndex);

			m_curTileMap.delayShowPreviewTarget(0.2f);
			
			bool bNeedGuideInfo = Util.isNeedGuideInfo(RamData.level);
			if( bNeedGuideInfo )
			{
				m_curTileMap.m_bGuidTime = true;
				m_curTileMap.delayShowGuideInfo(2.2f);
			}
		});
	}
	
	/// <summary>
	/// Pans the big board from the last sub-board back to sub-board 0 along a path; with no
	/// boardNum markers it pans to the nut instead.
	/// </summary>
	void previewBigBoardMap()
	{
		int nSonBoardCnt = m_curTileMap.m_listSubBoardInfos.Count;
		
		if( nSonBoardCnt==0 )
		{
			previewBigBoardMap_nut();
			return;
		}
		
		subBoardInfo subInfo = m_curTileMap.m_listSubBoardInfos[nSonBoardCnt-1];
		float centx = subInfo.m_nCentx;
		float centy = subInfo.m_nCenty;
		
		int nTotalMapWidth = m_curTileMap.m_nTotalMapWidth;
		int nTotalMapHeight = m_curTileMap.m_nTotalMapHeight;
		m_curTileMap.gameObject.transform.position = new Vector3( (nTotalMapWidth/2f)-centx-0.5f, (nTotalMapHeight/2f)-centy-0.5f, 0f );
		
		// Each hop between neighbouring sub-boards uses four control points, the start twice and
		// the end twice, giving a straight segment. Example with 3 boards: 4 * 2 = 8 points.
		int nVec3Len = 4*(nSonBoardCnt-1);
		Vector3[] arrVec = new Vector3[nVec3Len];
		int nVecIndex = 0;
		
		float bezierZ = -5;
		for( int i=nSonBoardCnt-1; i>0; i-- )
		{
			subInfo = m_curTileMap.m_listSubBoardInfos[i];
			float curx = subInfo.m_nCentx;
			float cury = subInfo.m_nCenty;
			
			// Same centre-to-origin conversion as in Start, so each point puts that sub-board's
			// centre at the origin.
			curx = nTotalMapWidth/2f-curx-0.5f;
			cury = nTotalMapHeight/2f-cury-0.5f;
			
			subInfo = m_curTileMap.m_listSubBoardInfos[i-1];
			float nextx = subInfo.m_nCentx;
			float nexty = subInfo.m_nCenty;
			
			nextx = nTotalMapWidth/2f-nextx-0.5f;
			nexty = nTotalMapHeight/2f-nexty-0.5f;
			
			arrVec[4*nVecIndex+0] = new Vector3(curx, cury, bezierZ);
			arrVec[4*nVecIndex+1] = new Vector3(curx, cury, bezierZ);
			arrVec[4*nVecIndex+2] = new Vector3(nextx, nexty, bezierZ);
			arrVec[4*nVecIndex+3] = new Vector3(nextx, nexty, bezierZ);
			
			nVecIndex++;
		}
		
		LTBezierPath path = new LTBezierPath( arrVec );
		
		// 1.5 seconds per sub-board, e.g. 4.5 seconds for 3 boards.
		float ftime = nSonBoardCnt*1.5f;
		LTDescr desc = LeanTween.move(m_curTileMap.gameObject, path.pts, ftime ).setEase(LeanTweenType.easeInOutSine).setOrientToPath2d(false);
		desc.setOnComplete(()=>
		                   {
			m_curTileMap.m_bBigBoardMovingFlag = false;
			initBigBoardRunInfo();
		});
	}
	
	/// <summary>
	/// Shared end of both big-board pans: initialises sub-board 0, restores the move count and
	/// shows the target preview.
	/// </summary>
	void initBigBoardRunInfo()
	{
		SodaUtil.InitTileMapInstance( m_curTileMap );
		
		m_curTileMap.m_nCurSubBoardIndex = 0;
		m_curTileMap.initTileMap();
		m_curTileMap.InitBigBoardCellMap();
		
		LEVELDROPPARAM curDropParam = LevelDropParamLoader.getInstance().getDropParamByLevelID(m_nLevelID);
		m_nCurMoves = curDropParam.nMoves;
		
		SodaUtil.showProbTileImage();
		m_curTileMap.delayShowPreviewTarget(0.65f);
		
		m_GameSceneUI.setSettingButtonEnable(true);
	}
	
	/// <summary>
	/// Pans the big board toward the nut end over 0.15 seconds per row, e.g. 4.05 seconds for 27
	/// rows; a level with no nut target logs and stays put.
	/// </summary>
	void previewBigBoardMap_nut()
	{
		int nCollectNut = getTotalCollectNuts();
		if( nCollectNut==0 )
		{
			Debug.Log("-------error!!--------");
			return;
		}

		float centy = 4f;  // 步骤结束后移动到第一个绳子所在的大board

		int nTotalMapWidth = m_curTileMap.m_nTotalMapWidth;
		int nTotalMapHeight = m_curTileMap.m_nTotalMapHeight;
		
		Vector3 vecStart;

		Tile tile = instance.getFollowNutTile();
		int nRow = tile.m_nRow;
		// Opposite choice to Start: the pan finishes at the window containing the nut when it lies
		// in the last 9 rows, or at the window starting at row 0 otherwise.
		if( nRow > nTotalMapHeight-9 )
		{
			vecStart = new Vector3(0f, ((nTotalMapHeight)/2f)-(nTotalMapHeight-4.5f), 0f);
			m_curTileMap.m_gridSubBoardStart = new Grid(nTotalMapHeight-9, 0);
		}
		else
		{
			vecStart = new Vector3(0f, ((nTotalMapHeight)/2f)-centy-0.5f, 0f);
			m_curTileMap.m_gridSubBoardStart = new Grid(0, 0);
		}

		float ftime = nTotalMapHeight*0.15f;
		LTDescr desc = LeanTween.move(m_curTileMap.gameObject, vecStart, ftime ).setEase(LeanTweenType.easeInOutSine);
		desc.setOnComplete(()=>
		                   {
			m_curTileMap.m_bBigBoardMovingFlag = false;
			initBigBoardRunInfo();
			
			// Stored only after initialisation, once the grid is final.
			m_curTileMap.m_followNutTile = getFollowNutTile();
		});
	}
	
	/// <summary>
	/// Scans the "elem" layer from the highest row down and left to right within a row; the first
	/// tag containing "nut" wins, and null means no nut exists.
	/// </summary>
	public Tile getFollowNutTile()
	{
		TileLayer tileLayer = SodaUtil.getLayerByName("elem");
		for( int y=(int)(m_curTileMap.MapSize.y-1); y>=0; y-- )
		{
			for( int x=0; x<m_curTileMap.MapSize.x; x++ )
			{
				int nTileIndex = (int)( m_curTileMap.MapSize.x * y +x );
				Tile tile = tileLayer.Tiles[nTileIndex];
				if( tile==null ) continue;
				if( tile.m_strTag.Contains("nut") )
				{
					return tile;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// For each map in index order: make it current, build its element grid, then add its targets.
	/// The per-map return values go to the UI as divide positions; a missing child returns before
	/// the UI is told.
	/// </summary>
	void initLevelAllMapParams()
	{
		List<int> listTargetKeyID = new List<int>();
		for( int index=0; index<m_nTotalSubLevelNum; index++ )
		{
			string strMapTran = "Tile Map";
			if( index>0 ) strMapTran += index;
			
			Transform tranMap = this.transform.Find(strMapTran);
			if( tranMap==null )
			{
				CookieLog.Log("--- error! --- initLevelAllMapElems() -- transform.FindChild(Tile Map)==null");
				return;
			}
			
			TileMap tmap = tranMap.gameObject.GetComponent<TileMap>();
			SodaUtil.InitTileMapInstance(tmap);

			m_curTileMap = tmap;

			initTileMapElem(ref tmap);
			
			// The value is the running total of that map's target type. Example: 4 ice on map 0
			// and 3 on map 1 give the list [4, 7].
			int nTargetKey = initTargetParams(ref tmap, index);
			
			listTargetKeyID.Add(nTargetKey);
		}


		// Awake sets EDITOR_FLAG to false, so the UI target set-up runs in this scene.
		if( !Config.EDITOR_FLAG )
		{
			instance.m_GameSceneUI.initTargetInfo( ref m_targetInfoList );
			m_GameSceneUI.InitTargetDividePosition(listTargetKeyID);
		}
	}
	
	/// <summary>
	/// Prepares one map: gives every cell a direction tile, groups and sorts those tiles, fills
	/// empty cells, tags prop types, detects soda, starts idle animations, and sets up jam, meta,
	/// conveyors and water.
	/// </summary>
	void initTileMapElem( ref TileMap tileMap )
	{
		TileLayer dirTileLayer = SodaUtil.getLayerByName("dir");
		if( dirTileLayer==null )	return;
		
		TileLayer elemTileLayer = SodaUtil.getLayerByName("elem");
		if( elemTileLayer==null )	return;
		
		//使用DIR层信息对元素层和DIR层做初始化
		for( int x=0; x<tileMap.MapSize.x; x++ )
		{
			for( int y=0; y<tileMap.MapSize.y; y++ )
			{
				int nTileIndex = (int)( tileMap.MapSize.x * y +x );
				
				Tile dirTile = dirTileLayer.Tiles[nTileIndex];
				
				string dirTag = string.Empty;
				// A cell with no direction tile gets a default one from its column, e.g. column 0
				// gets "dir1".
				if( dirTile == null )
				{
					dirTag = string.Format( "dir{0}", x+1 );
					dirTile = SodaUtil.getTileByTag(dirTag);
					dirTile.m_nRow = y;
					dirTile.m_nCol = x;
					dirTile.m_dirTag = dirTag;
					
					//update position to matrix
					Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(x, y));
					dirTile.gameObject.transform.position = pos;
					
					dirTileLayer.Tiles[nTileIndex] = dirTile;
				}
				
				// The GameObject tag overrides the tag given above, so the prefab tag is what
				// elements and grouping use.
				dirTile.m_dirTag = dirTile.gameObject.tag;
				
				Tile elemTile = elemTileLayer.Tiles[nTileIndex];
				if( elemTile!=null )
				{
					elemTile.m_dirTag = dirTile.m_dirTag;
				}

				// Direction tiles are gathered into per-tag lists in m_dictTilesDir.
				if( tileMap.m_dictTilesDir.ContainsKey(dirTile.m_dirTag) )
				{
					tileMap.m_dictTilesDir[dirTile.m_dirTag].Add(dirTile);
				}
				else
				{
					List<Tile> dirTileList = new List<Tile>();
					dirTileList.Add(dirTile);
					tileMap.m_dictTilesDir.Add(dirTile.m_strTag, dirTileList);
				}
			}
		}
		
		int testSize = tileMap.m_dictTilesDir.Count;
		
		foreach( string dirTag in tileMap.m_dictTilesDir.Keys )
		{
			List<Tile> listTiles = tileMap.m_dictTilesDir[dirTag];
			// Each list is sorted by ascending fall index, with ties broken by descending column.
			listTiles.Sort(delegate(Tile p1, Tile p2)
                           {
				int value = p1.m_nFallIndex.CompareTo(p2.m_nFallIndex);
				if (value == 0)
				{
					return p2.m_nCol.CompareTo(p1.m_nCol);
				}
				else
				{
					return value;
				}
			});
		}

		// The fill runs after direction tags are set, because every filled tile copies its cell's
		// direction tag.
		AutoFillElemGrid(ref tileMap);
		
		// Prop type is chosen by the first matching substring in this order, so a tag containing
		// both "_fish" and "_T" is a fish.
		for( int x=0; x<tileMap.MapSize.x; x++ )
		{
			for( int y=0; y<tileMap.MapSize.y; y++ )
			{
				int nTileIndex = (int)( tileMap.MapSize.x * y +x );
				
				Tile elemTile = elemTileLayer.Tiles[nTileIndex];
				if( elemTile!=null )
				{
					elemTile.m_nRow = y;
					elemTile.m_nCol = x;
					
					string strTag = elemTile.m_strTag;
					if( strTag.Contains("_fish") )
					{
						elemTile.m_enumPropType = enumPROPTYPE.PropType_FISH;
					}
					else if( strTag.Contains("_4V") )
					{
						elemTile.m_enumPropType = enumPROPTYPE.PropType_4V;
					}
					else if( strTag.Contains("_4H") )
					{
						elemTile.m_enumPropType = enumPROPTYPE.PropType_4H;
					}
					else if( strTag.Contains("_T") )
					{
						elemTile.m_enumPropType = enumPROPTYPE.PropType_T;
					}
					else if( strTag.Contains("_5") )
					{
						elemTile.m_enumPropType = enumPROPTYPE.PropType_5;
					}
					else
					{
						elemTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
					}
				}
				
				Tile dirTile = dirTileLayer.Tiles[nTileIndex];
				if( dirTile!=null )
				{
					dirTile.m_nRow = y;
					dirTile.m_nCol = x;
				}
			}
		}
		
		// update bottle and soda recently.
		TileLayer sodaTileLayer = SodaUtil.getLayerByName("soda");
		// The map counts as a soda level once any bottle element or any soda tile is found; the
		// scan stops at that point.
		for( int x=0; x<tileMap.MapSize.x; x++ )
		{
			for( int y=0; y<tileMap.MapSize.y; y++ )
			{
				int nTileIndex = (int)( tileMap.MapSize.x * y +x );
				
				Tile elemTile = elemTileLayer.Tiles[nTileIndex];	// for bottle
				if( elemTile != null )
				{
					string strTag = elemTile.m_strTag;
					
					if( strTag.Contains("_bottle") )
					{
						tileMap.m_bSodaLevel = true;
						break;
					}
				}
				
				Tile sodaTile = sodaTileLayer.Tiles[nTileIndex];	// for soda
				if( sodaTile!=null )
				{
					tileMap.m_bSodaLevel = true;
					break;
				}
			}
			
			if( tileMap.m_bSodaLevel )
				break;
		}
		
		//gingerman, elemBear 播放呼吸效果
		for( int x=0; x<tileMap.MapSize.x; x++ )
		{
			for( int y=0; y<tileMap.MapSize.y; y++ )
			{
				int nTileIndex = (int)( tileMap.MapSize.x * y +x );
				Tile tile = elemTileLayer.Tiles[nTileIndex];
				if( tile == null )
					continue;
				
				// Idle animation is picked by element kind: gingerman, bottle, or nut1.
				if( tile.isGingerman() )
				{
					tile.playGingermanBreath();
				}
				else if( tile.isBottleElem() )
				{
					tile.playBottleBreathAnim();
				}
				else if( tile.m_strTag=="nut1" )
				{
					tile.playBubbleBearIdle();
				}
			}
		}

		// Every tile on the "elemBear" layer plays its breathing animation.
		TileLayer elemBearLayer = SodaUtil.getLayerByName("elemBear");
		for( int x=0; x<tileMap.MapSize.x; x++ )
		{
			for( int y=0; y<tileMap.MapSize.y; y++ )
			{
				int nTileIndex = (int)( tileMap.MapSize.x * y +x );
				Tile tile = elemBearLayer.Tiles[nTileIndex];
				if( tile == null ) continue;
				tile.playElemBearbreath();
			}
		}
		
		// Jam and meta set-up runs before those layers are hidden.
		tileMap.InitJamLayerGridInfo();
		tileMap.InitMetaCellMap();
		
		tileMap.hideMetaAndDirLayer();
		
		SodaConveyorUtil.initConveyors(tileMap);
		
		int nSodaLine = SodaUtil.getSodaLine();
		
		if( nSodaLine>-1 || tileMap.m_bSodaLevel )
		{
			float fh = m_curTileMap.MapSize.y;
			float fempty = fh/2+0.5f;
			float fTop = nSodaLine+1-fempty;
			instance.waterRise(fTop);
		}
		
		// Levels that need a direction tip get a GridDirObj component on this object.
		bool bNeed = Util.isNeedDirTip(m_nLevelID);
		if( bNeed )
		{
			this.gameObject.AddComponent<GridDirObj>();
		}
	}
	
	///////////////////////////
	void AutoFillElemGrid(ref TileMap tileMap)
	{
		// For each cell not marked on "noInit" and reported by SodaUtil.isNeedFillGrid, a random
		// tile is placed; whenever it completes a match of three it is destroyed and another is
		// drawn, so the starting grid has no ready matches.
		TileLayer elemTileLayer = SodaUtil.getLayerByName("elem");
		TileLayer dirTileLayer = SodaUtil.getLayerByName("dir");
		TileLayer noInitTileLayer = SodaUtil.getLayerByName("noInit");
		
		for( int x=0; x<tileMap.MapSize.x; x++ )
		{
			for( int y=0; y<tileMap.MapSize.y; y++ )
			{
				int nTileIndex = (int)( tileMap.MapSize.x * y +x );
				
				if( noInitTileLayer!=null && noInitTileLayer.Tiles[nTileIndex]!=null )
					continue;
				
				bool bNeedFill = SodaUtil.isNeedFillGrid(y, x);
				if( !bNeedFill )
					continue;

				bool bIsMatch = false;
				do 
				{
					string dirTag = dirTileLayer.Tiles[nTileIndex].tag;
					
					string strTag ;
					Tile curTile = SodaUtil.getRandomTile( out strTag );
					
					int nTileIndex2 = (int)( tileMap.MapSize.x * y +x );
					
					curTile.m_nRow = y;
					curTile.m_nCol = x;
					
					curTile.m_dirTag = dirTag;
					
					//update position to matrix
					Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(x, y));
					curTile.gameObject.transform.position = pos;
					
					elemTileLayer.Tiles[nTileIndex2] = curTile;
					bIsMatch = SwapCookieUtil.isCanMatch3(curTile);
					
					if( bIsMatch )
					{
						GameObject.DestroyObject(curTile.gameObject);
						elemTileLayer.Tiles[nTileIndex2] = null;
					}
				} 
				while( bIsMatch );
			}
		}
	}
	
	/// <summary>
	/// Only the first enabled target type, in this fixed order, is counted for a map. Its layer
	/// count is added to the level maximum and merged into the shared list; the running maximum is
	/// returned.
	/// </summary>
	int initTargetParams( ref TileMap tileMap, int nSubLevelIndex )
	{
		bool bExist = LevelTargetInfoLoader.getInstance().m_mapLevelTargetInfos.ContainsKey(m_nLevelID);
		if( bExist )
		{
			LEVELTARGETINFO targetInfo = LevelTargetInfoLoader.getInstance().m_mapLevelTargetInfos[m_nLevelID];
			
			if( targetInfo.bNet )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("net");
				int nMaxNetOffset = tileMap.getTargetNums(tileLayer, "net");
				m_targetParams.nMaxNet += nMaxNetOffset;

				TargetInfo target = new TargetInfo();
				// TargetInfo must be a reference type, since list elements are changed in place
				// elsewhere, so adding to target here updates the entry already in the list.
				bool bExist1 = isTargetInfoInList( "net", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxNetOffset;
				}
				else
				{
					target.key = "net";
					target.targetImagePath = "ui/icon/irontrap_target";
					target.targetCount = nMaxNetOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxNet;
			}
			
			if( targetInfo.bNetTerrain )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("netTerrain");
				int nMaxOffset = tileMap.getTargetNums(tileLayer, "netTerrain");
				m_targetParams.nMaxNetTerrain += nMaxOffset;
				
				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "netTerrain", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "netTerrain";
					target.targetImagePath = "ui/icon/bubblegum_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxNetTerrain;
			}
			
			if( targetInfo.bBear )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("bear");
				int nMaxOffset = tileMap.getTargetNums(tileLayer, "bear");
				m_targetParams.nMaxBear += nMaxOffset;
				
				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "bear", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "bear";
					target.targetImagePath = "ui/icon/rabbit_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxBear;
			}

			if( targetInfo.bElemBear )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("elemBear");
				int nMaxOffset = tileMap.getTargetNums(tileLayer, "elemBear");
				m_targetParams.nMaxElemBear += nMaxOffset;

				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "elemBear", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "elemBear";
					target.targetImagePath = "ui/icon/elembear_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxElemBear;
			}

			if( targetInfo.bBottle )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("elem");
				int nMaxBottleOffset = tileMap.getTargetNums(tileLayer, "bottle");
				m_targetParams.nMaxBottle += nMaxBottleOffset;

				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "bottle", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxBottleOffset;
				}
				else
				{
					target.key = "bottle";
					target.targetImagePath = "ui/icon/bottle_target";
					target.targetCount = nMaxBottleOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxBottle;
			}

			if( targetInfo.bCocBlack )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("coc");
				int nMaxOffset = tileMap.getTargetNums(tileLayer, "blackcoc");
				m_targetParams.nMaxCocBlack += nMaxOffset;

				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "blackcoc", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "blackcoc";
					target.targetImagePath = "ui/icon/blackcoc_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxCocBlack;
			}

			if( targetInfo.bCocWhite )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("coc");
				int nMaxOffset = tileMap.getTargetNums(tileLayer, "coc");
				m_targetParams.nMaxCocWhite += nMaxOffset;

				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "coc", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "coc";
					target.targetImagePath = "ui/icon/whitecoc_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxCocWhite;
			}

			if( targetInfo.bIce )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("ice");
				int nMaxOffset = tileMap.getTargetNums(tileLayer, "ice");
				m_targetParams.nMaxIce += nMaxOffset;

				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "ice", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "ice";
					target.targetImagePath = "ui/icon/ice_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxIce;
			}

			if( targetInfo.bCookie )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("cookie");
				int nMaxOffset = tileMap.getTargetNums(tileLayer, "cookie");
				m_targetParams.nMaxCookie += nMaxOffset;

				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "cookie", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "cookie";
					target.targetImagePath = "ui/icon/box_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxCookie;
			}

			if( targetInfo.bBalloon )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("elem");
				int nMaxOffset = tileMap.getTargetNums(tileLayer, "balloon");
				m_targetParams.nMaxBalloon += nMaxOffset;
				
				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "balloon", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "balloon";
					target.targetImagePath = "ui/icon/balloon_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxBalloon;
			}
			
			if( targetInfo.bRainbowCake )
			{
				TileLayer tileLayer = SodaUtil.getLayerByName("elem");
				int nMaxOffset = tileMap.getTargetNums(tileLayer, "rainbowcake");
				m_targetParams.nMaxRainbowCake += nMaxOffset;
				
				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "rainbowcake", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "rainbowcake";
					target.targetImagePath = "ui/icon/rainbowcake_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxRainbowCake;
			}
			
			if( targetInfo.bBubble )
			{
				TileLayer targetLayer = SodaUtil.getLayerByName("bubble");
				int nMaxOffset = tileMap.getTargetNums(targetLayer, "bubble");
				m_targetParams.nMaxBubble += nMaxOffset;
				
				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "bubble", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "bubble";
					target.targetImagePath = "ui/icon/bubble_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxBubble;
			}

			if( targetInfo.bJam )
			{
				TileLayer targetTileLayer = SodaUtil.getLayerByName("jam");
				int nMaxOffset = tileMap.getTargetNums(targetTileLayer, "jam");
				m_targetParams.nMaxJam += nMaxOffset;
				
				TargetInfo target = new TargetInfo();
				bool bExist1 = isTargetInfoInList( "jam", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "jam";
					target.targetImagePath = "ui/icon/jam_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxJam;
			}
			
			if( targetInfo.bNut1 )
			{
				TileLayer targetLayer = SodaUtil.getLayerByName("elem");
				int nMaxOffset = tileMap.getTargetNums(targetLayer, "nut1");
				m_targetParams.nMaxNut1 += nMaxOffset;
				
				TargetInfo target = new TargetInfo();
				
				bool bExist1 = isTargetInfoInList( "nut1", ref target );
				if( bExist1 )
				{
					target.targetCount += nMaxOffset;
				}
				else
				{
					target.key = "nut1";
					target.targetImagePath = "ui/icon/nut1_target";
					target.targetCount = nMaxOffset;
					target.collectCount = 0;
					m_targetInfoList.Add( target );
				}
				
				return m_targetParams.nMaxNut1;
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Checks the current map only: a remaining nut1 (for nut targets), a cell with neither meta
	/// nor jam (for jam targets), or any bear tile means not done; single-map levels always return
	/// false.
	/// </summary>
	public bool isSubLevelTargetCompleted()
	{
		if( m_nTotalSubLevelNum<2 )
			return false;

		TileLayer elemLayer = SodaUtil.getLayerByName("elem");
		TileLayer metaLayer = SodaUtil.getLayerByName("meta");
		TileLayer bearLayer = SodaUtil.getLayerByName("bear");
		TileLayer jamLayer = SodaUtil.getLayerByName("jam");
		
		bool bJamType = LevelTargetInfoLoader.getInstance().isLevelTargetType(m_nLevelID, "jam");
		bool bNut1Type = LevelTargetInfoLoader.getInstance().isLevelTargetType(m_nLevelID, "nut1");
		
		int nLen = (int)(m_curTileMap.MapSize.x*m_curTileMap.MapSize.y-1);
		for( int i=0; i<=nLen; i++ )
		{
			Tile bearTile = bearLayer.Tiles[i];
			Tile elemTile = elemLayer.Tiles[i];
			
			if( bNut1Type && elemTile!=null && elemTile.m_strTag == "nut1" )
			{
				return false;
			}
			
			if( bJamType )
			{
				Tile jamTile = jamLayer.Tiles[i];
				Tile metaTile = metaLayer.Tiles[i];
				if( metaTile==null && jamTile==null )
				{
					return false;
				}
			}
			
			if( bearTile != null )
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Hands back the first entry with the key through info; returns false and leaves info
	/// unchanged when none matches.
	/// </summary>
	bool isTargetInfoInList( string strTargetKey, ref TargetInfo info )
	{
		int length = m_targetInfoList.Count;
		for( int i=0; i<length; i++ )
		{
			if( m_targetInfoList[i].key == strTargetKey )
			{
				info = m_targetInfoList[i];
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Every type with a positive maximum needs its collected count at or above that maximum; types
	/// with a maximum of 0 are skipped.
	/// </summary>
	public bool isTargetFinished()
	{
		if( m_targetParams.nMaxBear > 0 && m_targetParams.nBear < m_targetParams.nMaxBear )
		{
			return false;
		}

		if( m_targetParams.nMaxBottle > 0 && m_targetParams.nBottle < m_targetParams.nMaxBottle )
		{
			return false;
		}

		if( m_targetParams.nMaxCocBlack > 0 && m_targetParams.nCocBlack < m_targetParams.nMaxCocBlack )
		{
			return false;
		}

		if( m_targetParams.nMaxCocWhite > 0 && m_targetParams.nCocWhite < m_targetParams.nMaxCocWhite )
		{
			return false;
		}

		if( m_targetParams.nMaxElemBear > 0 && m_targetParams.nElemBear < m_targetParams.nMaxElemBear )
		{
			return false;
		}

		if( m_targetParams.nMaxIce > 0 && m_targetParams.nIce < m_targetParams.nMaxIce )
		{
			return false;
		}

		if( m_targetParams.nMaxNet > 0 && m_targetParams.nNet < m_targetParams.nMaxNet )
		{
			return false;
		}

		if( m_targetParams.nMaxNetTerrain > 0 && m_targetParams.nNetTerrain < m_targetParams.nMaxNetTerrain )
		{
			return false;
		}
		
		if( m_targetParams.nMaxNut1 > 0 && m_targetParams.nNut1 < m_targetParams.nMaxNut1 )
		{
			return false;
		}

		if( m_targetParams.nMaxCookie > 0 && m_targetParams.nCookie < m_targetParams.nMaxCookie )
		{
			return false;
		}

		if( m_targetParams.nMaxJam > 0 && m_targetParams.nJam < m_targetParams.nMaxJam )
		{
			return false;
		}

		if( m_targetParams.nMaxBalloon > 0 && m_targetParams.nBalloon < m_targetParams.nMaxBalloon )
		{
			return false;
		}

		if( m_targetParams.nMaxRainbowCake > 0 && m_targetParams.nRainbowCake < m_targetParams.nMaxRainbowCake )
		{
			return false;
		}

		if( m_targetParams.nMaxBubble > 0 && m_targetParams.nBubble < m_targetParams.nMaxBubble )
		{
			return false;
		}

		return true;
	}

	public void setCurCollectTargetNum( string strKey, int num, int max )
	{

	}

	/// <summary>
	/// Maps the tile tag to a target key, adds both offsets to the first matching entry, and
	/// refreshes the UI. Example: collect 1 with max 0 turns 3/10 into 4/10.
	/// </summary>
	public void addCollectTargetNum( string strTileTag, int collectOffset, int maxOffset )
	{
		string strTargetKey = LevelTargetInfoLoader.getInstance().getTargetKeyByTag(strTileTag);
		for( int i=0; i<m_targetInfoList.Count; i++ )
		{
			string strCurKey = m_targetInfoList[i].key;
			if( strCurKey == strTargetKey )
			{
				m_targetInfoList[i].collectCount += collectOffset;
				
				m_targetInfoList[i].targetCount += maxOffset;
				m_GameSceneUI.SetCollectedCount(strCurKey, m_targetInfoList[i].collectCount, m_targetInfoList[i].targetCount);
				break;
			}
		}
	}
	
	/// <summary>
	/// Each level target key with a list entry must be complete; keys with no entry are ignored.
	/// </summary>
	public bool isLevelTargetFinished()
	{
		List<string> listTargetKey = LevelTargetInfoLoader.getInstance().getTargetKeysByLevelID(instance.m_nLevelID);
		//是否包含了全部目标
		for( int i=0; i<listTargetKey.Count; i++ )
		{
			string targetKey = listTargetKey[i];
			for( int j=0; j<m_targetInfoList.Count; j++ )
			{
				string curKey = m_targetInfoList[j].key;
				if( curKey != targetKey )
					continue;
				
				if( m_targetInfoList[j].collectCount < m_targetInfoList[j].targetCount )
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Target count minus collected count for the key; 0 when the key is not listed, and negative
	/// if collection passes the target.
	/// </summary>
	public int getRestTargetNum(string strkey)
	{
		int nRest = 0;
		for( int i=0; i<m_targetInfoList.Count; i++ )
		{
			string curKey = m_targetInfoList[i].key;
			if( curKey == strkey )
			{
				nRest = m_targetInfoList[i].targetCount - m_targetInfoList[i].collectCount;
				break;
			}
		}
		
		return nRest;
	}
	
	/// <summary>
	/// True while the level has this target and its entry is not yet full; a target key with no
	/// list entry also returns true.
	/// </summary>
	public bool isTargetType( string strTag )
	{
		bool bInTargetKeyList = LevelTargetInfoLoader.getInstance().isLevelTargetType( instance.m_nLevelID, strTag );
		
		if( !bInTargetKeyList )
		{
			return false;
		}
		
		string strTargetKey = LevelTargetInfoLoader.getInstance().getTargetKeyByTag(strTag);
		
		for( int i=0; i<m_targetInfoList.Count; i++ )
		{
			string curKey = m_targetInfoList[i].key;
			if( curKey == strTargetKey )
			{
				int nCollectNum = m_targetInfoList[i].collectCount;
				int nTargetNum = m_targetInfoList[i].targetCount;
				if( nCollectNum >= nTargetNum )
					return false;
				break;
			}
		}
		
		return true;
	}
	
	///////////////////////////
	void LoadTileSetManager()
	{
		// The TileSetManager asset is loaded from Resources, then ClearDeletedTextures is called
		// on it before use.
		m_tileSetManager = Resources.Load( "TileSets", typeof(TileSetManager) ) as TileSetManager;
		
		m_tileSetManager.ClearDeletedTextures();
	}
}
