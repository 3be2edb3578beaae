/*
 * Holds the state of one board piece: its grid cell, its tag-based kind, its prop and flags. It
 * also drives the piece's LeanTween animations. To make a piece fall, initDropPath walks from cell
 * to cell using SodaUtil.getNextDirKey and diagonal fallbacks, recording world-space nodes in
 * m_dropPath. initPathEnd then moves the piece to its final cell in the "elem" layer. drop tweens
 * along the whole path in one go, or splits it into numbered segments in m_mapSegMovePaths that
 * dropSegMovePath plays in turn until setDropPathComplete snaps, bounces or rescales the piece.
 * Movement and drop checks read the "net", "netTerrain", "trans" and "cookie" layers at the index
 * row * MapSize.x + col. Idle effects are created lazily and only once, guarded by the
 * m_bInitMultiClipFlag and m_bInitWheelFlag fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SODA;

namespace SODA
{
	public class Tile : MonoBehaviour
	{
		public float m_fSortValue;
		public int m_nFallIndex = -1;
		public int m_nRoundx;
		public int m_nRoundy;
		/// <summary>
		/// Grid cell of this piece. Every layer lookup uses the index m_nRow * MapSize.x + m_nCol;
		/// with a map 9 wide, row 2 and col 4 give index 22. initPathEnd rewrites both fields to
		/// the destination cell of a drop.
		/// </summary>
		public int m_nRow;
		public int m_nCol;
		/// <summary>
		/// Kind checks all over this class are plain string tests on this tag, either equality or
		/// Contains on pieces such as "elem", "nut", "wheel", "Prob" or "_bottle", so changing a
		/// tag can change several behaviours at once.
		/// </summary>
		public string m_strTag = "Untagged";
		/// <summary>
		/// Filled by initSameKindSubTag and compared in isSameKind as a second way two pieces can
		/// match; it stays empty until initSameKindSubTag runs.
		/// </summary>
		public string m_strSamekindSubTag = string.Empty;
		/// <summary>
		/// Refreshed in initPathEnd from SodaUtil.getDirTagByGrid for the cell the piece lands in.
		/// </summary>
		public string m_dirTag = string.Empty;
		/// <summary>
		/// isSameKind refuses any partner with this set, and prop5LightningBoltArriveTarget sets it
		/// on net tiles just before handing them to removeNonBaseElemTile.
		/// </summary>
		public bool m_bIsNeedRemove;
		public bool m_bHasRemoved;
		public bool m_bFishTarget;
		public enumPROPTYPE m_enumPropType = enumPROPTYPE.PropType_NULL;
		/// <summary>
		/// getRewardPropTag turns this value into a tag; PropType_NULL means no reward tag.
		/// </summary>
		public enumPROPTYPE m_enumRewardPropType = enumPROPTYPE.PropType_NULL;
		public bool m_bRemoveAll;
		public int m_nRemoveType;

		/// <summary>
		/// Guards playWheelDefaultAction so m_wheelEffect is created at most once for this piece.
		/// </summary>
		public bool m_bInitWheelFlag;
		private WheelEffectObj m_wheelEffect;

		/// <summary>
		/// Shared guard for the Prob, bubble bear and gingerman idle effects, so only the first of
		/// those creation calls builds m_multiClipEffect.
		/// </summary>
		public bool m_bInitMultiClipFlag;
		public MultiClipEffectObj m_multiClipEffect = null;

		/// <summary>
		/// Cleared by getDropTime whenever a drop tween is timed, and set again in
		/// setDropPathComplete when the tween ends.
		/// </summary>
		public bool m_bStableFlag = true;
		public bool m_bUsedProp5Flag;
		public bool m_bUpdateGingermanFlag = true;
		/// <summary>
		/// Piece that takes this one's place when prop5LightningBoltArriveTarget runs; null means
		/// no replacement and only a scale animation.
		/// </summary>
		public Tile m_useProp5ReplaceProp = null;
		/// <summary>
		/// Set after the replacement in prop5LightningBoltArriveTarget, which returns immediately
		/// on any later call.
		/// </summary>
		bool m_bProp5ReplaceFlag;
		public bool m_bHasRewardProp;
		public bool m_bNeedGrowJam;
		public bool m_bJamBeeFlag;
		public bool m_bFishPropTime;
		public ParticleEffectObj m_prop5ElemEffectObj = null;
		public bool m_bSwap2BombFlag;
		public bool m_bSwap2FishFlag;
		public bool m_bWaitingRemoveBottle;
		/// <summary>
		/// Pending rotations of the Prob effect. Update starts one 0.2 s turn whenever the count is
		/// nonzero and no tween is running, ProbTileRotateComplete decrements it, and leaving the
		/// sub-board resets it to 0.
		/// </summary>
		public int m_nRotationTimes = 0;

		/// <summary>
		/// World-space nodes of the current fall. Index 0 is the starting cell and the last node is
		/// the landing cell; setDropPathComplete clears the list.
		/// </summary>
		public List<Vector2> m_dropPath = new List<Vector2>();
		/// <summary>
		/// One-based key into m_mapSegMovePaths of the segment now playing; drop resets it to 1
		/// before a segmented fall.
		/// </summary>
		public int m_nCurDropPathIndex = 1;
		/// <summary>
		/// Segments of a split fall, keyed 1, 2, ... consecutively; dropSegMovePath plays them in
		/// key order.
		/// </summary>
		public Dictionary<int, List<Vector2>> m_mapSegMovePaths = new Dictionary<int, List<Vector2>> ();

		public bool m_bGridElemFlag = true;
		/// <summary>
		/// Start speed and constant acceleration for getDropTime, in world units per second and per
		/// second squared.
		/// </summary>
		float m_fDropSpeed = 3.2f;
		float m_fAcc = 5.25f;
		public bool m_bUseProp5Complete = true;
		public bool m_bMovePropElemComplete = true;
		public bool m_bEnableDelScale = true;
		public bool m_bPlayDelElemEffect = true;
		public bool m_bEnableBounceFlag = true;
		public bool m_bRiseWaterFlag = true;
		
		/// <summary>
		/// Called when the lightning bolt reaches this piece. It marks both pieces complete, grows
		/// jam once if asked, and then either only plays a scale animation or hands this piece and
		/// m_useProp5ReplaceProp to SodaUtil.replaceTileSrcToDes, giving the replacement a particle
		/// effect.
		/// </summary>
		public void prop5LightningBoltArriveTarget()
		{
			// A replacement has already happened, so nothing is repeated.
			if (m_bProp5ReplaceFlag)
			{
				return;
			}
			m_bUseProp5Complete = true;
			if (m_useProp5ReplaceProp != null)
			{
				m_useProp5ReplaceProp.m_bUseProp5Complete = true;
			}
			int nGridIndex = (int)((TileMap.GetInstance().MapSize.x * m_nRow) + m_nCol);		//  =(this.m_nRow * MapSize.x) + this.m_nCol;
			if (m_bNeedGrowJam)
			{
				// The flag is cleared before scheduling, so the jam grows only once for this
				// piece, 0.1 s after the bolt.
				m_bNeedGrowJam = false;
				SodaJamUtil.delayGrowJam(nGridIndex, 0.1f);
			}
			// A movable piece with no replacement ends here after the scale animation. A covered
			// piece with no replacement falls through and stops at the null check further down.
			if (m_useProp5ReplaceProp == null)
			{
				if (isCanMove())
				{
					TileMap.GetInstance().scaleTileAnimation(base.gameObject);
					return;
				}
			}
			else
			{
				TileMap.GetInstance().scaleTileAnimation(m_useProp5ReplaceProp.gameObject);
			}
			// The replacement can only proceed once the cell no longer holds a net or netTerrain
			// tile, because isCanMove treats both layers as blocking; trans and cookie tiles are
			// left in place.
			if (!isCanMove() && m_useProp5ReplaceProp != null)
			{
				TileLayer netLayer = SodaUtil.getLayerByName("net");
				TileLayer nettleLayer = SodaUtil.getLayerByName("netTerrain");
				Tile netTile = netLayer.Tiles[nGridIndex];
				Tile nettleTile = nettleLayer.Tiles[nGridIndex];
				if (netTile != null)
				{
					netTile.m_bIsNeedRemove = true;
					TileMap.GetInstance().removeNonBaseElemTile(ref netTile);
				}
				if (nettleTile != null)
				{
					nettleTile.m_bIsNeedRemove = true;
					TileMap.GetInstance().removeNonBaseElemTile(ref nettleTile);
				}
			}
			if (m_useProp5ReplaceProp == null)
			{
				return;
			}
			m_useProp5ReplaceProp.m_bUseProp5Complete = true;
			SodaUtil.replaceTileSrcToDes(this, ref m_useProp5ReplaceProp);
			m_useProp5ReplaceProp.m_prop5ElemEffectObj = ParticleEffectObj.CreateAndShow(m_useProp5ReplaceProp, enumParticleEffectType.EnumPSEffectType_BOMBT2);

			m_useProp5ReplaceProp.m_bStableFlag = true;
			// Set last so the early return above blocks a second replacement even if this method
			// is called again.
			m_bProp5ReplaceFlag = true;
			if (m_useProp5ReplaceProp.m_enumPropType == enumPROPTYPE.PropType_FISH)
			{
				m_bFishPropTime = true;
			}
		}
		
		/// <summary>
		/// Plays a squash loop of 0.2 s to (0.9, 1.1), 0.3 s to (1.1, 0.9) and 0.2 s back to (1,
		/// 1), 0.7 s in all. It does nothing while any tween runs on this object, so it never
		/// overlaps a drop or a bounce.
		/// </summary>
		public void playNormalIdleAni()
		{
			bool bScaleTweening = LeanTween.isTweening(base.gameObject);
			if (bScaleTweening)
			{
				return;
			}
			Vector3 normalScale = new Vector3(1f, 1f, 1f);
			Vector3 newTmpScale = new Vector3(0.9f, 1.1f, 1f);
			Vector3 newTmpScale1 = new Vector3(1.1f, 0.9f, 1f);
			LTDescr moveHandleScale = LeanTween.scale(base.gameObject, newTmpScale, 0.2f);
			moveHandleScale.setOnComplete(normalIdleAniScale1).setOnCompleteParam(base.gameObject);
		}
		
		/// <summary>
		/// Second step of the idle loop; it stops if the object passed through the tween no longer
		/// carries a Tile.
		/// </summary>
		void normalIdleAniScale1(object obj)
		{
			GameObject tmpGameObj = obj as GameObject;
			Tile curElem = tmpGameObj.GetComponent(typeof(Tile)) as Tile;
			if (curElem == null)
			{
				return;
			}
			Vector3 newTmpScale = new Vector3(1.1f, 0.9f, 1f);
			LTDescr moveHandleScale = LeanTween.scale(base.gameObject, newTmpScale, 0.3f);
			moveHandleScale.setOnComplete(normalIdleAniScale2).setOnCompleteParam(base.gameObject);
		}
		
		/// <summary>
		/// Last step of the idle loop; it returns the scale to 1 with no further callback.
		/// </summary>
		void normalIdleAniScale2(object obj)
		{
			GameObject tmpGameObj = obj as GameObject;
			Tile curElem = tmpGameObj.GetComponent(typeof(Tile)) as Tile;
			if (curElem == null)
			{
				return;
			}
			Vector3 newTmpScale = new Vector3(1f, 1f, 1f);
			LeanTween.scale(base.gameObject, newTmpScale, 0.2f);
		}
		
		public void playBottleBreathAnim()
		{
		}
		
		/// <summary>
		/// Only pieces whose tag contains "Prob" get the multi-clip effect, and the shared init
		/// flag keeps it to one instance.
		/// </summary>
		public void playProbTileEffectIdle()
		{
			if (!m_strTag.Contains("Prob"))
			{
				return;
			}
			if (m_bInitMultiClipFlag)
			{
				return;
			}
			m_bInitMultiClipFlag = true;
			m_multiClipEffect = MultiClipEffectObj.CreateAndShow(this);
		}
		
		/// <summary>
		/// Does nothing until playProbTileEffectIdle has created the effect.
		/// </summary>
		public void playProbTileDropElemEffect()
		{
			if (m_multiClipEffect == null)
			{
				return;
			}
			m_multiClipEffect.playMultiClipEffect(enumMultiClipEffectType.EnumProbTileType_Rotation);
		}
		
		/// <summary>
		/// Only the exact tag "nut1" qualifies. The piece's own GameObject is deactivated, which
		/// leaves the effect object to stand in for it on screen.
		/// </summary>
		public void playBubbleBearIdle()
		{
			if (m_strTag != "nut1")
			{
				return;
			}
			if (m_bInitMultiClipFlag)
			{
				return;
			}
			m_bInitMultiClipFlag = true;
			base.gameObject.SetActive(false);
			m_multiClipEffect = MultiClipEffectObj.CreateAndShow(this);
		}
		
		/// <summary>
		/// Random.Range(0, 100) yields 0 to 99: below 35 (35%) plays Lovely, 35 to 71 (37%) plays
		/// Jump, and the remaining 28% keep Breath.
		/// </summary>
		public void playBubbleBearBreath()
		{
			if (null == m_multiClipEffect)
			{
				return;
			}
			enumMultiClipEffectType tmpType = enumMultiClipEffectType.EnumElemBearBubbleEffectType_Breath;
			int nRandTmp = UnityEngine.Random.Range(0, 100);
			if (nRandTmp < 35)
			{
				tmpType = enumMultiClipEffectType.EnumElemBearBubbleEffectType_Lovely;
			}
			else if (nRandTmp < 72)
			{
				tmpType = enumMultiClipEffectType.EnumElemBearBubbleEffectType_Jump;
			}
			else
			{
			}
			m_multiClipEffect.playMultiClipEffect(tmpType);
		}
		
		/// <summary>
		/// Only the exact tag "elemBear" qualifies; the piece is deactivated and a breath particle
		/// effect is shown for it.
		/// </summary>
		public void playElemBearbreath()
		{
			if (m_strTag != "elemBear")
			{
				return;
			}
			base.gameObject.SetActive(false);
			ParticleEffectObj.CreateAndShow(this, enumParticleEffectType.EnumPSEffectType_ELEMBEARBREATH);
		}
		
		public void play5Elementbreath()
		{
		}
		
		public void playGingermanJump0()
		{
			if (m_multiClipEffect == null)
			{
				return;
			}
			m_multiClipEffect.playMultiClipEffect(enumMultiClipEffectType.EnumGingermanEffectType_Jump);
		}
		
		/// <summary>
		/// Same lazy creation as the bubble bear, but for any tag matched by isGingerman.
		/// </summary>
		public void playGingermanBreath()
		{
			if (!isGingerman())
			{
				return;
			}
			if (m_bInitMultiClipFlag)
			{
				return;
			}
			m_bInitMultiClipFlag = true;
			base.gameObject.SetActive(false);
			m_multiClipEffect = MultiClipEffectObj.CreateAndShow(this);
		}
		
		/// <summary>
		/// Random.Range(0, 100) below 50 picks Blink_1, otherwise Blink, an even split.
		/// </summary>
		public void playGingermanBlink()
		{
			if (null == m_multiClipEffect)
			{
				return;
			}
			enumMultiClipEffectType tmpType = enumMultiClipEffectType.EnumGingermanEffectType_Blink;
			int nRandTmp = UnityEngine.Random.Range(0, 100);
			if (nRandTmp < 50)
			{
				tmpType = enumMultiClipEffectType.EnumGingermanEffectType_Blink_1;
			}
			m_multiClipEffect.playMultiClipEffect(tmpType);
		}
		
		/// <summary>
		/// Moves the effect's GameObject to desPos over ftime, not the piece itself, so the piece's
		/// own transform stays where it was.
		/// </summary>
		public void playGingermanJump(Vector3 srcPos, Vector3 desPos, float ftime)
		{
			if (null == m_multiClipEffect)
			{
				return;
			}
			m_multiClipEffect.playMultiClipEffect(enumMultiClipEffectType.EnumGingermanEffectType_Jump);
			GameObject tmpGO = m_multiClipEffect.getEffectGO();
			LeanTween.move(tmpGO, desPos, ftime);
		}
		
		/// <summary>
		/// Both substrings may appear anywhere in the tag and in either order.
		/// </summary>
		public bool isGingerman()
		{
			if (m_strTag.Contains("elem") && m_strTag.Contains("man"))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// True when the "trans" layer has any tile at this piece's cell.
		/// </summary>
		public bool isCoveredByTrans()
		{
			TileLayer transLayer = SodaUtil.getLayerByName("trans");
			int nGridIndex = (int)((TileMap.GetInstance().MapSize.x * m_nRow) + m_nCol);		//  =(this.m_nRow * MapSize.x) + this.m_nCol;
			Tile transTile = transLayer.Tiles[nGridIndex];
			if (transTile != null)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Same lazy, one-time pattern as the multi-clip effects, using its own flag and field.
		/// </summary>
		public void playWheelDefaultAction()
		{
			if (!isWheel())
			{
				return;
			}
			if (m_bInitWheelFlag)
			{
				return;
			}
			m_bInitWheelFlag = true;
			base.gameObject.SetActive(false);
			m_wheelEffect = WheelEffectObj.CreateAndShow(this);
		}
		
		public void playWheelRotateEffect()
		{
			if (null == m_wheelEffect)
			{
				return;
			}
			m_wheelEffect.playWheelRotateEffect();
		}
		
		public bool isWheel()
		{
			return m_strTag.Contains("wheel");
		}
		
		public bool isRainbowCake()
		{
			return m_strTag.Contains("rainbowcake");
		}
		
		/// <summary>
		/// Rules run in order and later ones overwrite earlier ones. Any tag with an underscore
		/// ends up with the part before the first underscore, even if a special rule cleared it
		/// first: "elem_5" becomes "elem". "balloon" and tags containing "nut" or "rainbowcake"
		/// with no underscore stay empty. Any other tag without an underscore, such as "elem3",
		/// keeps the whole tag.
		/// </summary>
		public void initSameKindSubTag()
		{
			bool bSpecialTag = false;
			if (m_strTag == "elem_5")
			{
				m_strSamekindSubTag = string.Empty;
				bSpecialTag = true;
			}
			if (m_strTag == "balloon")
			{
				m_strSamekindSubTag = string.Empty;
				bSpecialTag = true;
			}
			if (m_strTag.Contains("_T") && m_enumPropType == enumPROPTYPE.PropType_2T)
			{
				m_strSamekindSubTag = string.Empty;
				bSpecialTag = true;
			}
			if (m_strTag.Contains("nut"))
			{
				m_strSamekindSubTag = string.Empty;
				bSpecialTag = true;
			}
			if (m_strTag.Contains("rainbowcake"))
			{
				m_strSamekindSubTag = string.Empty;
				bSpecialTag = true;
			}
			int nPos = m_strTag.IndexOf('_');
			if (nPos != -1)
			{
				m_strSamekindSubTag = m_strTag.Substring(0, nPos);
				bSpecialTag = true;
			}
			// Recomputes the same first-underscore prefix as above, so bottle tags end with that
			// prefix as well.
			if (m_strTag.Contains("_bottle"))
			{
				nPos = m_strTag.IndexOf('_');
				m_strSamekindSubTag = m_strTag.Substring(0, nPos);
				bSpecialTag = true;
			}
			if (!bSpecialTag)
			{
				m_strSamekindSubTag = m_strTag;
			}
		}
		
		/// <summary>
		/// Two pieces match only when neither is waiting for bottle removal, the partner is not
		/// marked for removal and has finished its prop move, and neither cell is under a trans
		/// tile. Nut, rainbowcake, balloon, pretzel, "elem_5" and PropType_2T pieces never match.
		/// After that, equal tags or equal non-empty sub-tags match; "elem3" and "elem3_4H" both
		/// have sub-tag "elem3" and so match.
		/// </summary>
		public bool isSameKind(Tile tile)
		{
			if (tile.m_bIsNeedRemove == true)
			{
				return false;
			}
			if (tile.m_bMovePropElemComplete == false)
			{
				return false;
			}
			// When either piece waits for bottle removal, every check below is skipped and the
			// result is false.
			if (false == m_bWaitingRemoveBottle && false == tile.m_bWaitingRemoveBottle)
			{
				TileLayer coverLayer = SodaUtil.getLayerByName("trans");
				int nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * m_nRow) + m_nCol);		//  =(this.m_nRow * MapSize.x) + this.m_nCol;
				Tile transTile = coverLayer.Tiles[nGridIndex];
				if (transTile != null)
				{
					return false;
				}
				int nRow2 = tile.m_nRow;
				int nCol2 = tile.m_nCol;
				int nGridIndex2 = (int)((SodaUtil.m_tileMapInstance.MapSize.x * nRow2) + nCol2);	//  =(nRow2 * MapSize.x) + nCol2;
				Tile transTile2 = coverLayer.Tiles[nGridIndex2];
				if (transTile2 != null)
				{
					return false;
				}
				if (m_strTag.Contains("nut") || tile.m_strTag.Contains("nut"))
				{
					return false;
				}
				if (m_strTag.Contains("rainbowcake") || tile.m_strTag.Contains("rainbowcake"))
				{
					return false;
				}
				if (m_strTag.Contains("balloon") || tile.m_strTag.Contains("balloon"))
				{
					return false;
				}
				if (m_strTag.Contains("pretzel") || tile.m_strTag.Contains("pretzel"))
				{
					return false;
				}
				if (m_strTag == "elem_5" || tile.m_strTag == "elem_5")
				{
					return false;
				}
				if (tile.m_enumPropType == enumPROPTYPE.PropType_2T || m_enumPropType == enumPROPTYPE.PropType_2T)
				{
					return false;
				}
				if (m_strTag == tile.m_strTag)
				{
					return true;
				}
				// Without initSameKindSubTag both sub-tags are empty, so only identical tags can
				// match.
				if (m_strSamekindSubTag != string.Empty && m_strSamekindSubTag == tile.m_strSamekindSubTag)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Any tag containing "elem" counts, plus the exact tag "bubble".
		/// </summary>
		public bool isGridElem()
		{
			return m_strTag.Contains("elem") || m_strTag == "bubble";
		}
		
		public bool isBottleElem()
		{
			return m_strTag.Contains("_bottle");
		}
		
		/// <summary>
		/// A piece can move only when none of the net, netTerrain, trans or cookie layers holds a
		/// tile at its cell. The layers are indexed without null checks, so all four must exist.
		/// </summary>
		public bool isCanMove()
		{
			TileLayer netLayer = SodaUtil.getLayerByName("net");
			TileLayer nettleLayer = SodaUtil.getLayerByName("netTerrain");
			TileLayer transLayer = SodaUtil.getLayerByName("trans");
			TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
			int nGridIndex = (int)((TileMap.GetInstance().MapSize.x * m_nRow) + m_nCol);		//  =(this.m_nRow * MapSize.x) + this.m_nCol;
			if (netLayer.Tiles[nGridIndex] != null)
			{
				return false;
			}
			if (nettleLayer.Tiles[nGridIndex] != null)
			{
				return false;
			}
			if (transLayer.Tiles[nGridIndex] != null)
			{
				return false;
			}
			if (cookieLayer.Tiles[nGridIndex] != null)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Pieces without a prop never count, whatever covers them.
		/// </summary>
		public bool isCanMoveProp()
		{
			if (enumPROPTYPE.PropType_NULL == m_enumPropType)
			{
				return false;
			}
			return isCanMove();
		}
		
		/// <summary>
		/// Builds a tag from the part of m_strTag before the first underscore plus a suffix. For
		/// example, "elem3_4V" with reward PropType_T gives "elem3_T". PropType_5 always gives
		/// "elem_5". The prefix "elem7" gives an empty tag, and other reward types return the bare
		/// prefix.
		/// </summary>
		public string getRewardPropTag()
		{
			if (enumPROPTYPE.PropType_NULL == m_enumRewardPropType)
			{
				return string.Empty;
			}
			string strTile = m_strTag;
			int nPos = strTile.IndexOf('_');
			if (nPos != -1)
			{
				strTile = strTile.Substring(0, nPos);
			}
			if (strTile == "elem7")
			{
				return string.Empty;
			}
			string strRewardPropTag = strTile;
			switch (m_enumRewardPropType)
			{
			case enumPROPTYPE.PropType_5:
				strRewardPropTag = "elem_5";
				break;
			case enumPROPTYPE.PropType_T:
			case enumPROPTYPE.PropType_2T:
				strRewardPropTag += "_T";
				break;
			case enumPROPTYPE.PropType_4V:
				strRewardPropTag += "_4V";
				break;
			case enumPROPTYPE.PropType_4H:
				strRewardPropTag += "_4H";
				break;
			case enumPROPTYPE.PropType_FISH:
				strRewardPropTag += "_fish";
				break;
			default:
				break;
			}
			return strRewardPropTag;
		}

		/// <summary>
		/// Checks the elem-layer piece at this cell first (fish target cell, rainbowcake, or a used
		/// fish prop), then each cover layer in turn, returning false on the first hit. Unlike
		/// isCanMove, a missing layer is skipped.
		/// </summary>
		public bool canDrop()
		{
			int nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * m_nRow) + m_nCol);		//  =(this.m_nRow * MapSize.x) + this.m_nCol;
			TileLayer elemLayer = SodaUtil.getLayerByName("elem");
			Tile aboveTile = elemLayer.Tiles[nGridIndex];
			if (aboveTile != null)
			{
				if (false != SodaUtil.isFishTargetGrid(nGridIndex))
				{
					return false;
				}
				if (aboveTile.m_strTag == "rainbowcake")
				{
					return false;
				}
				if (aboveTile.m_bUsedProp5Flag && enumPROPTYPE.PropType_FISH == aboveTile.m_enumPropType)
				{
					return false;
				}
			}
			TileLayer cocLayer = SodaUtil.getLayerByName("coc");
			if (cocLayer != null)
			{
				Tile cocTile = cocLayer.Tiles[nGridIndex];
				if (cocTile != null)
				{
					CookieLog.Log("public bool canDrop() --coc&elem-- error!");
					return false;
				}
			}
			TileLayer netLayer = SodaUtil.getLayerByName("net");
			if (netLayer != null)
			{
				Tile netTile = netLayer.Tiles[nGridIndex];
				if (netTile != null)
				{
					return false;
				}
			}
			TileLayer nettleLayer = SodaUtil.getLayerByName("netTerrain");
			if (nettleLayer != null)
			{
				Tile tmpTile = nettleLayer.Tiles[nGridIndex];
				if (tmpTile != null)
				{
					return false;
				}
			}
			TileLayer coverLayer = SodaUtil.getLayerByName("trans");
			if (coverLayer != null)
			{
				Tile tmpTile = coverLayer.Tiles[nGridIndex];
				if (tmpTile != null)
				{
					return false;
				}
			}
			TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
			if (cookieLayer != null)
			{
				Tile tmpTile = cookieLayer.Tiles[nGridIndex];
				if (tmpTile != null)
				{
					CookieLog.Log("public bool canDrop() --cookie&elem-- error!");
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Runs every frame. Pieces outside the sub-board, whose end bounds are exclusive, lose
		/// pending rotations. Prob pieces with an effect and a nonzero count start one 0.2 s turn
		/// to 180 degrees about z whenever their effect is not already tweening, so turns never
		/// stack.
		/// </summary>
		private void Update()
		{
			int ntmpStartX = TileMap.GetInstance().getSubBoardStartX();
			int ntmpStartY = TileMap.GetInstance().getSubBoardStartY();
			int ntmpEndX = TileMap.GetInstance().getSubBoardEndX();
			int ntmpEndY = TileMap.GetInstance().getSubBoardEndY();
			bool bXBoundOut = m_nCol < ntmpStartX || m_nCol > ntmpEndX - 1;
			bool bYBoundOut = m_nRow < ntmpStartY || m_nRow > ntmpEndY - 1;
			if (bXBoundOut || bYBoundOut)
			{
				m_nRotationTimes = 0;
				return;
			}
			if (!m_strTag.Contains("Prob"))
			{
				return;
			}
			if (m_multiClipEffect == null)
			{
				return;
			}
			if (m_nRotationTimes == 0)
			{
				return;
			}
			GameObject tmpObj = m_multiClipEffect.getEffectGO();
			bool bScaleTweening = LeanTween.isTweening(tmpObj);
			if (!bScaleTweening)
			{
				Vector3 newTmpScale = new Vector3(0f, 0f, 180f);
				LTDescr moveHandleScale = LeanTween.rotate(tmpObj, newTmpScale, 0.2f);
				moveHandleScale.setOnComplete(ProbTileRotateComplete).setOnCompleteParam(tmpObj);
			}
		}
		
		/// <summary>
		/// Puts the rotation back to zero so the next turn starts from the same angle, then counts
		/// one turn done.
		/// </summary>
		void ProbTileRotateComplete(object obj)
		{
			GameObject tmpGO = obj as GameObject;
			tmpGO.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			m_nRotationTimes--;
		}
		
		/// <summary>
		/// Each leg counts its larger axis difference, so a one-cell diagonal costs the same as a
		/// straight step. The time then solves L = v t + a t^2 / 2 for t. With L = 2, v = 3.2 and a
		/// = 5.25: sqrt(10.24 + 21) is about 5.589, and (5.589 - 3.2) / 5.25 is about 0.455 s.
		/// Calling it also marks the map and this piece unstable.
		/// </summary>
		private float getDropTime(List<Vector2> dropPath)
		{
			int count = dropPath.Count;
			float totalLength = 0f;
			for (int i = 0; i <= count - 2; i++)
			{
				float fDiffX = Mathf.Abs(dropPath.ElementAt(i + 1).x - dropPath.ElementAt(i).x);
				float fDiffY = Mathf.Abs(dropPath.ElementAt(i + 1).y - dropPath.ElementAt(i).y);
				float getmax = Mathf.Max(fDiffX, fDiffY);
				totalLength += getmax;
			}
			TileMap.GetInstance().m_bGridStableFlag = false;
			m_bStableFlag = false;
			float time = totalLength / m_fDropSpeed;
			// With acceleration close to zero the constant-speed time L / v is kept instead.
			if (Mathf.Abs(m_fAcc) > 0.01f)
			{
				float tempP = m_fDropSpeed * m_fDropSpeed + 2f * m_fAcc * totalLength;
				tempP = Mathf.Pow(tempP, 0.5f);
				time = -m_fDropSpeed + tempP;
				time /= m_fAcc;
			}
			return time;
		}
		
		/// <summary>
		/// Builds a full path with both diagonal directions allowed, then plays it. When a path is
		/// found, initPathEnd has already moved m_nRow and m_nCol to the landing cell, so the
		/// checks in drop(true) test the destination.
		/// </summary>
		public void drop()
		{
			int tempRow = m_nRow;
			int tempCol = m_nCol;
			enumCheckDropType dropType = enumCheckDropType.CheckDropType_ALL;
			initDropPath(ref tempRow, ref tempCol, true, ref dropType);
			drop(true);
		}
		
		/// <summary>
		/// Does nothing when the piece's current cell is a fish target or is covered, or when the
		/// path has fewer than two nodes. With bNewFunc it first tries the meta-grid split and then
		/// the gap split. If neither split applies, the whole path is one tween; otherwise the
		/// segments are played one by one.
		/// </summary>
		public void drop(bool bNewFunc)
		{
			int nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * m_nRow) + m_nCol);		//  =(this.m_nRow * MapSize.x) + this.m_nCol;
			if (false != SodaUtil.isFishTargetGrid(nGridIndex))
			{
				return;
			}
			TileLayer netLayer = SodaUtil.getLayerByName("net");
			TileLayer nettleLayer = SodaUtil.getLayerByName("netTerrain");
			TileLayer transLayer = SodaUtil.getLayerByName("trans");
			TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
			TileLayer elemLayer = SodaUtil.getLayerByName("elem");
			int nGridIndex2 = (int)((SodaUtil.m_tileMapInstance.MapSize.x * m_nRow) + m_nCol);		//  =(this.m_nRow * MapSize.x) + this.m_nCol;
			bool bCanNotDrop = netLayer.Tiles[nGridIndex2] != null ||
				nettleLayer.Tiles[nGridIndex2] != null ||
					transLayer.Tiles[nGridIndex2] != null ||
					cookieLayer.Tiles[nGridIndex2] != null ||
					SodaUtil.isFishTargetGrid(nGridIndex2) ||
					elemLayer.Tiles[nGridIndex2].isRainbowCake();
			if (bCanNotDrop)
			{
				return;
			}
			int totalDropCount = m_dropPath.Count;
			if (totalDropCount <= 1)
			{
				return;
			}
			// 1 means an unsplit path; the split helpers return the number of segments they
			// created.
			int nSemiCross = 1;
			if (bNewFunc)
			{
				nSemiCross = checkDropPathMeta2Grid(ref m_dropPath);
			}
			if (nSemiCross == 1)
			{
				nSemiCross = parseDropPath(bNewFunc);
			}
			
			if (nSemiCross == 1)
			{
				// Each leg becomes four control points (start, start, end, end), so every Bezier
				// piece is a straight line at z = -5. A three-node path gives 8 points.
				int nPathCount = 4 * (totalDropCount - 1);
				Vector3[] posPath = new Vector3[nPathCount];
				for (int i = 0; i < totalDropCount - 1; i++)
				{
					Vector2 node1 = m_dropPath.ElementAt(i);
					Vector2 node2 = m_dropPath.ElementAt(i + 1);
					posPath[4 * i] = new Vector3(node1.x, node1.y, -5f);
					posPath[4 * i + 1] = new Vector3(node1.x, node1.y, -5f);
					posPath[4 * i + 2] = new Vector3(node2.x, node2.y, -5f);
					posPath[4 * i + 3] = new Vector3(node2.x, node2.y, -5f);
				}
				LTBezierPath path2d = new LTBezierPath(posPath);
				float time = getDropTime(m_dropPath);
				// easeInQuad makes the fall speed up along the path; completion goes to
				// setDropPathComplete with this GameObject.
				LTDescr moveAction = LeanTween.move(base.gameObject, path2d.pts, time).setEase(LeanTweenType.easeInQuad).setOrientToPath2d(false);
				moveAction.setOnComplete(setDropPathComplete).setOnCompleteParam(base.gameObject);
			}
			else
			{
				m_nCurDropPathIndex = 1;
				dropSegMovePath();
			}
			// The elem-layer entry at the cell used for the checks above is marked unstable while
			// it moves.
			if (elemLayer.Tiles[nGridIndex] != null)
			{
				elemLayer.Tiles[nGridIndex].m_bStableFlag = false;
			}
		}
		
		/// <summary>
		/// Looks for the first leg that spans at least 3 cells where both ends drop top to bottom.
		/// It then scans the rows from the start row minus one down to the end row for a run of at
		/// least two isMeta2Grid rows. If found, it inserts the world points of the row before the
		/// run and the first row after it, then splits the path into two segments there. It returns
		/// 2 after a split, or 1 otherwise; m_mapSegMovePaths is cleared in both cases.
		/// </summary>
		private int checkDropPathMeta2Grid(ref List<Vector2> dropPath)
		{
			int startIdx = -1;
			int endIdx = -1;
			int nTotalCount = dropPath.Count;
			for (int i = 0; i < nTotalCount - 1; i++)
			{
				Vector2 nodeStart = m_dropPath.ElementAt(i);
				Vector2 nodeEnd = m_dropPath.ElementAt(i + 1);
				Vector2 gridStart = SodaUtil.TransformPositionToGridIndex(nodeStart);
				Vector2 gridEnd = SodaUtil.TransformPositionToGridIndex(nodeEnd);
				float absTotalDistance = Math.Abs(gridStart.y - gridEnd.y) + Math.Abs(gridStart.x - gridEnd.x);
				// Manhattan distance in cells; legs of one or two cells are never split.
				if (absTotalDistance < 3f)
				{
					continue;
				}
				enumDropDir dir1 = SodaUtil.getGridDropDir((int)gridStart.y, (int)gridStart.x);
				enumDropDir dir2 = SodaUtil.getGridDropDir((int)gridEnd.y, (int)gridEnd.x);
				bool c9 = dir1 == enumDropDir.DropDir_TB && dir1 == dir2;
				if (!c9)
				{
					continue;
				}
				int nCol = (int)gridStart.x;
				int forceStartRow = (int)gridStart.y;
				int forceEndRow = (int)gridEnd.y;
				int startRow = forceStartRow;
				int endRow = forceEndRow;
				bool bMark = false;
				bool bMeta2 = false;
				for (int j = forceStartRow - 1; j >= forceEndRow; j--)
				{
					bool bIsMeta = SodaUtil.isMeta2Grid(j, nCol);
					if (bIsMeta && !bMark)
					{
						bMark = true;
						startRow = (j + 1);
					}
					if (!bIsMeta && bMark)
					{
						// With start row 8 and meta rows 6 and 5 but not 4: startRow is 7, and at
						// j = 4 we get 7 - 4 = 3 > 2, so the run is accepted with endRow 4. A
						// single meta row gives 2 and is dropped.
						if (startRow - j > 2)
						{
							bMeta2 = true;
							endRow = j;
							break;
						}
						else
						{
							bMark = false;
							startRow = -1;
						}
					}
				}
				if (bMeta2)
				{
					Vector2 LocStart = new Vector2(nCol, startRow);
					Vector2 LocPosStart = SodaUtil.GetGridIndexPosInWorldSpace(LocStart);
					Vector2 LocEnd = new Vector2(nCol, endRow);
					Vector2 LocPosEnd = SodaUtil.GetGridIndexPosInWorldSpace(LocEnd);
					startIdx = i;
					endIdx = (i + 1);
					// A point already in the path is not inserted twice, and endIdx is taken as
					// the node right after startIdx either way.
					bool bContain = m_dropPath.Contains(LocPosStart);
					if (!bContain)
					{
						startIdx++;
						m_dropPath.Insert(startIdx, LocPosStart);
					}
					endIdx = startIdx + 1;
					bContain = m_dropPath.Contains(LocPosEnd);
					if (!bContain)
					{
						m_dropPath.Insert(endIdx, LocPosEnd);
					}
					break;
				}
			}
			int nSegIdx = 1;
			m_mapSegMovePaths.Clear();
			if (startIdx != -1 && endIdx != -1)
			{
				nTotalCount = dropPath.Count;
				List<Vector2> tmpNode1 = new List<Vector2>();
				m_mapSegMovePaths.Add(nSegIdx, tmpNode1);
				for (int k = 0; k <= startIdx; k++)
				{
					tmpNode1.Add(dropPath.ElementAt(k));
				}
				// The first segment ends 0.9 world units below its last node, so the piece moves
				// past that node before the next segment starts.
				Vector2 ExtraLocation = new Vector2(dropPath.ElementAt(startIdx).x, dropPath.ElementAt(startIdx).y - 0.9f);
				m_mapSegMovePaths[nSegIdx].Add(ExtraLocation);
				nSegIdx++;
				List<Vector2> tmpNode2 = new List<Vector2>();
				m_mapSegMovePaths.Add(nSegIdx, tmpNode2);
				Vector2 NextStartLoc = new Vector2(dropPath.ElementAt(endIdx).x, dropPath.ElementAt(endIdx).y + 0.9f);
				int nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * NextStartLoc.y) + NextStartLoc.x);  // =((int)MapSize.x * (int)NextStartLoc.y) + (int)NextStartLoc.x;
				int nNextOffSetExtend = 0;
				// Counts arrivals at this entry point. The stored values go 0, 1, 2, ... but the
				// offset used lags one behind: the 1st and 2nd piece get 0, the 3rd gets 1, and so
				// on. The cap of 3 limits the upward shift to 0.6 units.
				bool bBugContain = SodaUtil.m_mapBugPos.ContainsKey(nGridIndex);
				if (bBugContain)
				{
					nNextOffSetExtend = SodaUtil.m_mapBugPos[nGridIndex];
					SodaUtil.m_mapBugPos[nGridIndex] = nNextOffSetExtend + 1;
				}
				else
				{
					SodaUtil.m_mapBugPos.Add(nGridIndex, 0);
				}
				nNextOffSetExtend = ((nNextOffSetExtend <= 3) ? nNextOffSetExtend : 3);
				NextStartLoc += new Vector2(0f, nNextOffSetExtend * 0.2f);
				m_mapSegMovePaths[nSegIdx].Add(NextStartLoc);
				for (int l = endIdx; l <= nTotalCount - 1; l++)
				{
					tmpNode2.Add(dropPath.ElementAt(l));
				}
				return 2;
			}
			return 1;
		}
		
		/// <summary>
		/// Splits the path where one leg jumps between cells that are consecutive in the direction
		/// order (dir1 == dir2 - 1), share a direction tag and lie more than one cell apart. The
		/// current segment is extended one step past the start cell, mirrored from its predecessor
		/// (start * 2 - predecessor). A new segment begins one step before the end cell, mirrored
		/// from its successor. It returns the segment count, so 1 means no split.
		/// </summary>
		private int parseDropPath(bool bNewFunc)
		{
			int nIndex = 1;
			int nTotalCount = m_dropPath.Count;
			m_mapSegMovePaths.Clear();
			for (int i = 0; i < nTotalCount - 1; i++)
			{
				Vector2 node1 = m_dropPath.ElementAt(i);
				Vector2 node2 = m_dropPath.ElementAt(i + 1);
				if (i == 0)
				{
					List<Vector2> StartGridPos = new List<Vector2>();
					StartGridPos.Add(node1);
					m_mapSegMovePaths.Add(nIndex, StartGridPos);
					// Without bNewFunc the first leg only seeds segment 1 with the start node and
					// is never tested for a jump.
					if (!bNewFunc)
					{
						continue;
					}
				}
				Vector2 gridStart = SodaUtil.TransformPositionToGridIndex(node1);
				Vector2 gridEnd = SodaUtil.TransformPositionToGridIndex(node2);
				int nSubBoard_StartX = TileMap.GetInstance().getSubBoardStartX();
				int nSubBoard_StartY = TileMap.GetInstance().getSubBoardStartY();
				int nSubBoard_EndX = TileMap.GetInstance().getSubBoardEndX();
				int nSubBoard_EndY = TileMap.GetInstance().getSubBoardEndY();
				// A leg with either end outside the sub-board is skipped, and its nodes are not
				// added to any segment.
				if (gridStart.x < nSubBoard_StartX || gridStart.y < nSubBoard_StartY)
				{
					continue;
				}
				if (gridEnd.x >= nSubBoard_EndX || gridEnd.y >= nSubBoard_EndY)
				{
					continue;
				}
				int dir1 = SodaUtil.getDirIndex((int)gridStart.y, (int)gridStart.x);
				int dir2 = SodaUtil.getDirIndex((int)gridEnd.y, (int)gridEnd.x);
				string strTag1 = SodaUtil.getDirTagByGrid((int)gridStart.y, (int)gridStart.x);
				string strTag2 = SodaUtil.getDirTagByGrid((int)gridEnd.y, (int)gridEnd.x);
				bool bFind = false;
				if (dir1 == dir2 - 1 && strTag1 == strTag2 && Math.Abs(gridStart.y - gridEnd.y) + Math.Abs(gridStart.x - gridEnd.x) > 1f)
				{
					bFind = true;
					int nStartPreKey = SodaUtil.getPreDirKey((int)gridStart.y, (int)gridStart.x);
					int nEndNextKey = SodaUtil.getNextDirKey((int)gridEnd.y, (int)gridEnd.x);
					if (nStartPreKey < 0 || nEndNextKey < 0)
					{
						Debug.Log("--error!!-- (nStartPreKey<0 || nEndNextKey<0) --");
					}
					int nStartPreKeyRow = (int)(nStartPreKey / TileMap.GetInstance().MapSize.x);
					int nStartPreKeyCol = nStartPreKey % (int)TileMap.GetInstance().MapSize.x;
					int nEndNextKeyRow = (int)(nEndNextKey / TileMap.GetInstance().MapSize.x);
					int nEndNextKeyCol = nEndNextKey % (int)TileMap.GetInstance().MapSize.x;
					int nStartRow = (int)(gridStart.y * 2f - nStartPreKeyRow);
					int nStartCol = (int)(gridStart.x * 2f - nStartPreKeyCol);
					int nEndRow = (int)(gridEnd.y * 2f - nEndNextKeyRow);
					int nEndCol = (int)(gridEnd.x * 2f - nEndNextKeyCol);
					Vector2 LocStart = new Vector2(nStartCol, nStartRow);
					Vector2 LocPosStart = SodaUtil.GetGridIndexPosInWorldSpace(LocStart);
					Vector2 LocEnd = new Vector2(nEndCol, nEndRow);
					Vector2 LocPosEnd = SodaUtil.GetGridIndexPosInWorldSpace(LocEnd);
					m_mapSegMovePaths[nIndex].Add(LocPosStart);
					nIndex++;
					List<Vector2> EndGridPos = new List<Vector2>();
					int nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * LocPosEnd.y) + LocPosEnd.x);    // =((int)MapSize.x * (int)LocPosEnd.y) + (int)LocPosEnd.x;
					int nNextOffSetExtend = 0;
					// Same arrival counter as in checkDropPathMeta2Grid, but capped at 2 with a
					// step of 0.25, so the entry point shifts up by at most 0.5 units.
					bool bBugContain = SodaUtil.m_mapBugPos.ContainsKey(nGridIndex);
					if (bBugContain)
					{
						nNextOffSetExtend = SodaUtil.m_mapBugPos[nGridIndex];
						SodaUtil.m_mapBugPos[nGridIndex] = nNextOffSetExtend + 1;
					}
					else
					{
						SodaUtil.m_mapBugPos.Add(nGridIndex, 0);
					}
					nNextOffSetExtend = ((nNextOffSetExtend <= 2) ? nNextOffSetExtend : 2);
					LocPosEnd += new Vector2(0f, nNextOffSetExtend * 0.25f);
					EndGridPos.Add(LocPosEnd);
					m_mapSegMovePaths.Add(nIndex, EndGridPos);
				}
				// Ordinary legs add their start node to the current segment; node 0 was already
				// added on the first pass.
				if (!bFind && i > 0)
				{
					m_mapSegMovePaths[nIndex].Add(node1);
				}
				// The final leg also adds its end node, so the last segment ends at the landing
				// point.
				if (i == nTotalCount - 2)
				{
					m_mapSegMovePaths[nIndex].Add(node2);
				}
			}
			return nIndex;
		}
		
		/// <summary>
		/// Plays the segment keyed m_nCurDropPathIndex. Segments after the first start with a jump
		/// of the piece to their first point. When that point lies more than 1.05 units above the
		/// next one, the piece is deactivated and queued as a PortalElem with that height. Each
		/// completion either starts the next key or, after the last one, calls setDropPathComplete.
		/// </summary>
		private void dropSegMovePath()
		{
			// The segment count is taken when this call starts; keys must run 1 to that count with
			// no gaps or the lookup fails.
			int nTotalSegs = m_mapSegMovePaths.Count;
			List<Vector2> dropTmpPath = m_mapSegMovePaths[m_nCurDropPathIndex];
			if (m_nCurDropPathIndex > 1)
			{
				Vector2 vStart = dropTmpPath[0];
				transform.position = new Vector3(vStart.x, vStart.y, -5f);
				float fNextY = dropTmpPath[1].y + 1.05f;
				if (dropTmpPath[0].y > fNextY)
				{
					base.gameObject.SetActive(false);
					PortalElem pe = new PortalElem(fNextY, this);
					TileMap.GetInstance().m_listPortalElems.Add(pe);
				}
			}
			int totalDropCount = dropTmpPath.Count;
			int nPathCount = 4 * (totalDropCount - 1);
			Vector3[] posPath = new Vector3[nPathCount];
			for (int i = 0; i < totalDropCount - 1; i++)
			{
				Vector2 node1 = dropTmpPath[i];
				Vector2 node2 = dropTmpPath[i + 1];
				posPath[4 * i] = new Vector3(node1.x, node1.y, -5f);
				posPath[4 * i + 1] = new Vector3(node1.x, node1.y, -5f);
				posPath[4 * i + 2] = new Vector3(node2.x, node2.y, -5f);
				posPath[4 * i + 3] = new Vector3(node2.x, node2.y, -5f);
			}
			LTBezierPath path2d = new LTBezierPath(posPath);
			float time = getDropTime(dropTmpPath);
			LTDescr moveAction = LeanTween.move(base.gameObject, path2d.pts, time).setEase(LeanTweenType.easeInQuad).setOrientToPath2d(false);
			moveAction.setOnComplete(delegate()
			                         {
				if (m_nCurDropPathIndex == nTotalSegs)
				{
					setDropPathComplete(gameObject);
				}
				else
				{
					m_nCurDropPathIndex++;
					dropSegMovePath();
				}
			});
		}
		
		/// <summary>
		/// A short out-and-back nudge of 0.2 s against the cell's drop direction: up 0.105 for TB,
		/// down 0.05 for BT, left 0.05 for LR and right 0.05 for RL. Other directions give a zero
		/// offset.
		/// </summary>
		public void bounce()
		{
			float deltaX = 0f;
			float deltaY = 0f;
			switch (SodaUtil.getGridDropDir(m_nRow, m_nCol))
			{
			case enumDropDir.DropDir_TB:
				deltaY = 0.105f;
				break;
			case enumDropDir.DropDir_BT:
				deltaY = -0.05f;
				break;
			case enumDropDir.DropDir_LR:
				deltaX = -0.05f;
				break;
			case enumDropDir.DropDir_RL:
				deltaX = 0.05f;
				break;
			default:
				break;
			}
			// The path goes out and back: node1, node2, node3.
			Vector2 finalLoc = transform.position;
			List<Vector2> dropPath = new List<Vector2>();
			Vector2 node1 = finalLoc;
			Vector2 node2 = node1 + new Vector2(deltaX, deltaY);
			Vector2 node3 = node1;
			dropPath.Add(node1);
			dropPath.Add(node2);
			dropPath.Add(node3);
			// Three nodes give two legs and so 8 control points, built the same way as in drop.
			int nPathCount = 4 * (dropPath.Count - 1);
			Vector3[] posPath = new Vector3[nPathCount];
			for (int i = 0; i < dropPath.Count - 1; i++)
			{
				Vector2 tmpNode1 = dropPath.ElementAt(i);
				Vector2 tmpNode2 = dropPath.ElementAt(i + 1);
				posPath[4 * i] = new Vector3(tmpNode1.x, tmpNode1.y, -5f);
				posPath[4 * i + 1] = new Vector3(tmpNode1.x, tmpNode1.y, -5f);
				posPath[4 * i + 2] = new Vector3(tmpNode2.x, tmpNode2.y, -5f);
				posPath[4 * i + 3] = new Vector3(tmpNode2.x, tmpNode2.y, -5f);
			}
			LTBezierPath path2d = new LTBezierPath(posPath);
			LeanTween.move(base.gameObject, path2d.pts, 0.2f).setEase(LeanTweenType.linear).setOrientToPath2d(false);
		}
		
		/// <summary>
		/// Tween callback for the end of a fall. It marks the passed piece stable, snaps to the
		/// last path node so easing error is removed, and clears both path stores so the next
		/// initDropPath starts fresh. It then bounces while the game runs, or otherwise resets the
		/// scale in 0.02 s.
		/// </summary>
		public void setDropPathComplete(object obj)
		{
			GameObject tmpGameObj = obj as GameObject;
			if (tmpGameObj == null)
			{
				return;
			}
			Tile curElem = tmpGameObj.GetComponent(typeof(Tile)) as Tile;
			if (curElem == null)
			{
				return;
			}
			curElem.m_bStableFlag = true;
			if (m_dropPath.Count <= 0)
			{
				return;
			}
			int nSubBoard_StartX = TileMap.GetInstance().getSubBoardStartX();
			int nSubBoard_StartY = TileMap.GetInstance().getSubBoardStartY();
			int nSubBoard_EndX = TileMap.GetInstance().getSubBoardEndX();
			int nSubBoard_EndY = TileMap.GetInstance().getSubBoardEndY();
			bool bActiveGrid = false;
			// The sub-board test uses m_nRow and m_nCol, which initPathEnd already set to the
			// landing cell.
			if (curElem.m_nCol >= nSubBoard_StartX && curElem.m_nCol <= nSubBoard_EndX - 1 && curElem.m_nRow >= nSubBoard_StartY && curElem.m_nRow <= nSubBoard_EndY - 1)
			{
				bActiveGrid = true;
			}
			Vector2 vStart = m_dropPath.ElementAt(m_dropPath.Count - 1);
			m_dropPath.Clear();
			m_mapSegMovePaths.Clear();
			Vector2 lastLoc = SodaUtil.TransformPositionToGridIndex(vStart);
			transform.position = vStart;
			// Tiles bounce only while the game is running.
			bool bNeedBounce = m_bEnableBounceFlag && SodaUtil.m_tileMapInstance.m_enumGameStatus == enumGameStatus.STATUS_RUNNING;
			if (bNeedBounce == true)
			{
				// The map-wide flag limits the landed sound to the first piece landing in the
				// sub-board; later landings skip it while the flag stays set.
				if (SodaUtil.m_tileMapInstance.m_bPlayLandedSound == false && bActiveGrid == true)
				{
					SodaUtil.m_tileMapInstance.m_bPlayLandedSound = true;
					AudioManager.instance.PlayLandedSound();
				}
				bounce();
				return;
			}
			else
			{
				Vector3 newScale = new Vector3(1f, 1f, 1f);
				if (Util.isNeedScaleElem(m_strTag))
				{
					// Pieces whose tag Util.isNeedScaleElem accepts rest at Config.ELEMSCALE
					// instead of 1.
					newScale *= Config.ELEMSCALE;
				}
				LeanTween.scale(base.gameObject, newScale, 0.02f);
			}
		}
		
		/// <summary>
		/// First half of a landing squash: 0.08 s to (0.98, 1.02), then setDropScaleComplete2
		/// returns to 1 in 0.09 s.
		/// </summary>
		public void setDropScaleComplete1(object obj)
		{
			GameObject tmpGameObj = obj as GameObject;
			Tile curElem = tmpGameObj.GetComponent(typeof(Tile)) as Tile;
			if (curElem != null)
			{
				LTDescr moveHandleScale = LeanTween.scale(base.gameObject, new Vector3(0.98f, 1.02f, 1f), 0.08f);
				moveHandleScale.setOnComplete(setDropScaleComplete2).setOnCompleteParam(curElem.gameObject);
			}
		}
		
		public void setDropScaleComplete2(object obj)
		{
			GameObject tmpGameObj = obj as GameObject;
			Tile curElem = tmpGameObj.GetComponent(typeof(Tile)) as Tile;
			if (curElem != null)
			{
				LeanTween.scale(base.gameObject, new Vector3(1f, 1f, 1f), 0.09f);
			}
		}
		
		/// <summary>
		/// A smaller squash: 0.06 s to (0.99, 1.01), then setDropScaleComplete4 returns to 1 in
		/// 0.06 s.
		/// </summary>
		public void setDropScaleComplete3(object obj)
		{
			GameObject tmpGameObj = obj as GameObject;
			Tile curElem = tmpGameObj.GetComponent(typeof(Tile)) as Tile;
			if (curElem != null)
			{
				LTDescr moveHandleScale = LeanTween.scale(base.gameObject, new Vector3(0.99f, 1.01f, 1f), 0.06f);
				moveHandleScale.setOnComplete(setDropScaleComplete4).setOnCompleteParam(curElem.gameObject);
			}
		}
		
		public void setDropScaleComplete4(object obj)
		{
			GameObject tmpGameObj = obj as GameObject;
			Tile curElem = tmpGameObj.GetComponent(typeof(Tile)) as Tile;
			if (curElem != null)
			{
				LeanTween.scale(base.gameObject, new Vector3(1f, 1f, 1f), 0.06f);
			}
		}
		
		/// <summary>
		/// Expects an object[] holding the Tile first and its TILEPOINT target second. It moves
		/// there and back with a 0.1 s ping-pong repeated twice, then hands the object to
		/// SodaUtil.setStableFlag.
		/// </summary>
		public void setDropMoveComplete1(object obj)
		{
			object[] tmpObjArray = obj as object[];
			Tile curElem = tmpObjArray[0] as Tile;
			TILEPOINT endPos = tmpObjArray[1] as TILEPOINT;
			if (curElem != null)
			{
				LTDescr moveHandleMove = LeanTween.move(curElem.gameObject, new Vector2(endPos.pos.x, endPos.pos.y), 0.1f).setRepeat(2).setLoopPingPong();
				moveHandleMove.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(curElem.gameObject);
			}
		}
		
		/// <summary>
		/// Same as initDropPath with bNewDropFlag set, so a found path also updates the piece's
		/// cell.
		/// </summary>
		public bool initDropPath_new(ref int nRow, ref int nCol, ref enumCheckDropType dropType)
		{
			bool bRet = initDropPath(ref nRow, ref nCol, true, ref dropType);
			return bRet;
		}
		
		/// <summary>
		/// Repeats steps from the tempRow and tempCol cell. It takes the cell from getNextDirKey
		/// when that cell is empty and droppable; otherwise it tries diagonals, except while fish
		/// prop time runs without the swap flag. RIGHT uses only nKey2, LEFT only nKey3, and ALL
		/// tries nKey3 first. It stops at the first cell with no step, returns true if any step was
		/// made, and leaves tempRow and tempCol on the last cell reached.
		/// </summary>
		public bool initDropPath(ref int tempRow, ref int tempCol, bool bNewDropFlag, ref enumCheckDropType dropType)
		{
			TileLayer elemLayer = SodaUtil.getLayerByName("elem");
			bool bRet = false;
			bool bContinue = true;
			while (bContinue)
			{
				bContinue = false;
				int nGridIndex = SodaUtil.getNextDirKey(tempRow, tempCol);
				// A negative key means this cell has no next cell in its direction, so the walk
				// ends here.
				if (nGridIndex < 0)
				{
					break;
				}
				enumDropDir dir = SodaUtil.getGridDropDir(tempRow, tempCol);
				bool bFind = false;
				Tile tileTmp = elemLayer.Tiles[nGridIndex];
				int nRow = nGridIndex / (int)(SodaUtil.m_tileMapInstance.MapSize.x);			//  = nGridIndex / mapPoint.x;
				int nCol = nGridIndex % (int)(SodaUtil.m_tileMapInstance.MapSize.x);					//  = nGridIndex % mapPoint.x;
				if (tileTmp == null && SodaUtil.isCanDropGrid(nRow, nCol))
				{
					tempRow = nRow;
					tempCol = nCol;
					bFind = true;
				}
				else if (false == SodaUtil.m_tileMapInstance.m_bUseFishPropTime || SodaUtil.m_tileMapInstance.m_bSwapProp5AndPropFish)
				{
					// A cell with no drop direction allows no diagonal step.
					if (dir == enumDropDir.DropDir_NULL)
					{
						break;
					}
					if (dropType == enumCheckDropType.CheckDropType_RIGHT)
					{
						bFind = checkDropPath_nKey2(ref tempRow, ref tempCol);
					}
					else if (dropType == enumCheckDropType.CheckDropType_LEFT)
					{
						bFind = checkDropPath_nKey3(ref tempRow, ref tempCol);
					}
					else
					{
						bFind = checkDropPath_nKey3(ref tempRow, ref tempCol);
						if (!bFind)
						{
							bFind = checkDropPath_nKey2(ref tempRow, ref tempCol);
						}
					}
				}
				else
				{
				}
				if (!bFind)
				{
					break;
				}
				Vector2 gridNode = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(tempCol, tempRow));
				// m_dropPath is not cleared here, so when it already has nodes the new ones extend
				// it.
				if (m_dropPath.Count > 1)
				{						
					if (dir == enumDropDir.DropDir_TB)
					{
						Vector2 prevLoc = m_dropPath.ElementAt(m_dropPath.Count - 1);
						Vector2 prevprevLoc = m_dropPath.ElementAt(m_dropPath.Count - 2);
						// For top-to-bottom cells, a step with the same dx/dy ratio as the
						// previous leg replaces the last node instead of adding one. A straight
						// fall of several cells gives 0 / dy on both sides and stays a single leg,
						// and so does a run of diagonal steps with ratio 1 or -1.
						if ((gridNode.x - prevLoc.x) / (gridNode.y - prevLoc.y) == (prevLoc.x - prevprevLoc.x) / (prevLoc.y - prevprevLoc.y))
						{
							m_dropPath[m_dropPath.Count - 1] = gridNode;
						}
						else
						{
							m_dropPath.Add(gridNode);
						}
					}
					else
					{
						m_dropPath.Add(gridNode);
					}
				}
				else
				{
					// The first successful step records both the start cell and the reached cell,
					// so a path always has at least two nodes.
					Vector2 gridStart = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(m_nCol, m_nRow));
					m_dropPath.Add(gridStart);
					m_dropPath.Add(gridNode);
				}
				bContinue = true;
				bRet = true;
			}
			if (bNewDropFlag && bRet)
			{
				initPathEnd();
			}
			return bRet;
		}
		
		/// <summary>
		/// Tries one diagonal step, mirroring checkDropPath_nKey3: TB goes to (row-1, col-1), BT to
		/// (row+1, col-1), LR to (row-1, col+1) and RL to (row-1, col-1). The target must be empty
		/// in the elem layer and pass isCanDropGrid, not isMeta2Grid, isNoDrop and
		/// isDeathCorner_Dir. The crossing must not be occupied according to checkAcrossOccupied.
		/// The refs change only on success.
		/// </summary>
		private bool checkDropPath_nKey2(ref int tempRow, ref int tempCol)
		{
			TileLayer elemLayer = SodaUtil.getLayerByName("elem");
			enumDropDir dir = SodaUtil.getGridDropDir(tempRow, tempCol);
			int nGridIndex = -1;
			bool bFind = false;
			switch (dir)
			{
			case enumDropDir.DropDir_TB:
				nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * (tempRow - 1)) + (tempCol - 1f));		//MapSize.x * nRow + col;
				// Column 0 has no left neighbour, so the index is forced negative and the step is
				// refused.
				if (tempCol < 1)
				{
					nGridIndex = -1;
				}
				if (nGridIndex >= 0 && elemLayer.Tiles[nGridIndex] == null && SodaUtil.isCanDropGrid(tempRow - 1, tempCol - 1) && !SodaUtil.isMeta2Grid(tempRow - 1, tempCol - 1) && SodaUtil.isNoDrop(tempRow - 1, tempCol - 1) && SodaUtil.isDeathCorner_Dir(tempRow - 1, tempCol - 1))
				{
					Across dropAcross = new Across();
					dropAcross.startGrid.nRow = tempRow;
					dropAcross.startGrid.nCol = tempCol;
					dropAcross.endGrid.nRow = tempRow - 1;
					dropAcross.endGrid.nCol = tempCol - 1;
					if (!SodaUtil.checkAcrossOccupied(dropAcross))
					{
						tempRow--;
						tempCol--;
						bFind = true;
					}
				}
				break;
			case enumDropDir.DropDir_BT:
				nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * (tempRow + 1)) + (tempCol - 1f));		//MapSize.x * nRow + col;
				if (tempCol < 1)
				{
					nGridIndex = -1;
				}
				if (nGridIndex >= 0 && elemLayer.Tiles[nGridIndex] == null && SodaUtil.isCanDropGrid(tempRow + 1, tempCol - 1) && !SodaUtil.isMeta2Grid(tempRow + 1, tempCol - 1) && SodaUtil.isNoDrop(tempRow + 1, tempCol - 1) && SodaUtil.isDeathCorner_Dir(tempRow + 1, tempCol - 1))
				{
					Across dropAcross = new Across();
					dropAcross.startGrid.nRow = tempRow;
					dropAcross.startGrid.nCol = tempCol;
					dropAcross.endGrid.nRow = tempRow + 1;
					dropAcross.endGrid.nCol = tempCol - 1;
					if (!SodaUtil.checkAcrossOccupied(dropAcross))
					{
						tempRow++;
						tempCol--;
						bFind = true;
					}
				}
				break;
			case enumDropDir.DropDir_LR:
				nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * (tempRow - 1)) + (tempCol + 1f));		//MapSize.x * nRow + col;
				if (tempRow < 1)
				{
					nGridIndex = -1;
				}
				if (nGridIndex >= 0 && elemLayer.Tiles[nGridIndex] == null && SodaUtil.isCanDropGrid(tempRow - 1, tempCol + 1) && !SodaUtil.isMeta2Grid(tempRow - 1, tempCol + 1) && SodaUtil.isNoDrop(tempRow - 1, tempCol + 1) && SodaUtil.isDeathCorner_Dir(tempRow - 1, tempCol + 1))
				{
					Across dropAcross = new Across();
					dropAcross.startGrid.nRow = tempRow;
					dropAcross.startGrid.nCol = tempCol;
					dropAcross.endGrid.nRow = tempRow - 1;
					dropAcross.endGrid.nCol = tempCol + 1;
					if (!SodaUtil.checkAcrossOccupied(dropAcross))
					{
						tempRow--;
						tempCol++;
						bFind = true;
					}
				}
				break;
			case enumDropDir.DropDir_RL:
				nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * (tempRow - 1)) + (tempCol - 1f));		//MapSize.x * nRow + col;
				if (tempRow < 1)
				{
					nGridIndex = -1;
				}
				if (nGridIndex >= 0 && elemLayer.Tiles[nGridIndex] == null && SodaUtil.isCanDropGrid(tempRow - 1, tempCol - 1) && !SodaUtil.isMeta2Grid(tempRow - 1, tempCol - 1) && SodaUtil.isNoDrop(tempRow - 1, tempCol - 1) && SodaUtil.isDeathCorner_Dir(tempRow - 1, tempCol - 1))
				{
					Across dropAcross = new Across();
					dropAcross.startGrid.nRow = tempRow;
					dropAcross.startGrid.nCol = tempCol;
					dropAcross.endGrid.nRow = tempRow - 1;
					dropAcross.endGrid.nCol = tempCol - 1;
					if (!SodaUtil.checkAcrossOccupied(dropAcross))
					{
						tempRow--;
						tempCol--;
						bFind = true;
					}
				}
				break;
			default:
				break;
			}
			return bFind;
		}
		
		/// <summary>
		/// The other diagonal: TB goes to (row-1, col+1), BT to (row+1, col+1), LR to (row+1,
		/// col+1) and RL to (row+1, col-1). It uses the same acceptance tests as
		/// checkDropPath_nKey2 and changes the refs only on success.
		/// </summary>
		private bool checkDropPath_nKey3(ref int tempRow, ref int tempCol)
		{
			TileLayer elemLayer = SodaUtil.getLayerByName("elem");
			enumDropDir dir = SodaUtil.getGridDropDir(tempRow, tempCol);
			int nGridIndex = -1;
			bool bFind = false;
			switch (dir)
			{
			case enumDropDir.DropDir_TB:
				nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * (tempRow - 1)) + (tempCol + 1f));		//MapSize.x * nRow + col;
				// The last column, MapSize.x - 1, has no right neighbour, so the step is refused
				// there.
				if (tempCol > SodaUtil.m_tileMapInstance.MapSize.x - 2f)
				{
					nGridIndex = -1;
				}
				if (nGridIndex >= 0 && elemLayer.Tiles[nGridIndex] == null && SodaUtil.isCanDropGrid(tempRow - 1, tempCol + 1) && !SodaUtil.isMeta2Grid(tempRow - 1, tempCol + 1) && SodaUtil.isNoDrop(tempRow - 1, tempCol + 1) && SodaUtil.isDeathCorner_Dir(tempRow - 1, tempCol + 1))
				{
					Across dropAcross = new Across();
					dropAcross.startGrid.nRow = tempRow;
					dropAcross.startGrid.nCol = tempCol;
					dropAcross.endGrid.nRow = tempRow - 1;
					dropAcross.endGrid.nCol = tempCol + 1;
					if (!SodaUtil.checkAcrossOccupied(dropAcross))
					{
						tempRow--;
						tempCol++;
						bFind = true;
					}
				}
				break;
			case enumDropDir.DropDir_BT:
				nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * (tempRow + 1)) + (tempCol + 1f));		//MapSize.x * nRow + col;
				if (tempCol > SodaUtil.m_tileMapInstance.MapSize.x - 2f)
				{
					nGridIndex = -1;
				}
				if (nGridIndex >= 0 && elemLayer.Tiles[nGridIndex] == null && SodaUtil.isCanDropGrid(tempRow + 1, tempCol + 1) && !SodaUtil.isMeta2Grid(tempRow + 1, tempCol + 1) && SodaUtil.isNoDrop(tempRow + 1, tempCol + 1) && SodaUtil.isDeathCorner_Dir(tempRow + 1, tempCol + 1))
				{
					Across dropAcross = new Across();
					dropAcross.startGrid.nRow = tempRow;
					dropAcross.startGrid.nCol = tempCol;
					dropAcross.endGrid.nRow = tempRow + 1;
					dropAcross.endGrid.nCol = tempCol + 1;
					if (!SodaUtil.checkAcrossOccupied(dropAcross))
					{
						tempRow++;
						tempCol++;
						bFind = true;
					}
				}
				break;
			case enumDropDir.DropDir_LR:
				nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * (tempRow + 1)) + (tempCol + 1f));		//MapSize.x * nRow + col;
				// For sideways directions the guard is on the last row instead, MapSize.y - 1.
				if (tempRow > SodaUtil.m_tileMapInstance.MapSize.y - 2f)
				{
					nGridIndex = -1;
				}
				if (nGridIndex >= 0 && elemLayer.Tiles[nGridIndex] == null && SodaUtil.isCanDropGrid(tempRow + 1, tempCol + 1) && !SodaUtil.isMeta2Grid(tempRow + 1, tempCol + 1) && SodaUtil.isNoDrop(tempRow + 1, tempCol + 1) && SodaUtil.isDeathCorner_Dir(tempRow + 1, tempCol + 1))
				{
					Across dropAcross = new Across();
					dropAcross.startGrid.nRow = tempRow;
					dropAcross.startGrid.nCol = tempCol;
					dropAcross.endGrid.nRow = tempRow + 1;
					dropAcross.endGrid.nCol = tempCol + 1;
					if (!SodaUtil.checkAcrossOccupied(dropAcross))
					{
						tempRow++;
						tempCol++;
						bFind = true;
					}
				}
				break;
			case enumDropDir.DropDir_RL:
				nGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * (tempRow + 1)) + (tempCol - 1f));		//MapSize.x * nRow + col;
				if (tempRow > SodaUtil.m_tileMapInstance.MapSize.y - 2f)
				{
					nGridIndex = -1;
				}
				if (nGridIndex >= 0 && elemLayer.Tiles[nGridIndex] == null && SodaUtil.isCanDropGrid(tempRow + 1, tempCol - 1) && !SodaUtil.isMeta2Grid(tempRow + 1, tempCol - 1) && SodaUtil.isNoDrop(tempRow + 1, tempCol - 1) && SodaUtil.isDeathCorner_Dir(tempRow + 1, tempCol - 1))
				{
					Across dropAcross = new Across();
					dropAcross.startGrid.nRow = tempRow;
					dropAcross.startGrid.nCol = tempCol;
					dropAcross.endGrid.nRow = tempRow + 1;
					dropAcross.endGrid.nCol = tempCol - 1;
					if (!SodaUtil.checkAcrossOccupied(dropAcross))
					{
						tempRow++;
						tempCol--;
						bFind = true;
					}
				}
				break;
			default:
				break;
			}
			return bFind;
		}
		
		/// <summary>
		/// Moves this piece's entry in the elem layer from its current cell to the cell of the last
		/// path node. It then updates m_nRow, m_nCol, the GameObject name "Tile_col_row" and
		/// m_dirTag.
		/// </summary>
		private void initPathEnd()
		{
			TileLayer elemLayer = SodaUtil.getLayerByName("elem");
			int nCounts = m_dropPath.Count;
			int nCurGrid = (int)((SodaUtil.m_tileMapInstance.MapSize.x * m_nRow) + m_nCol);		//  =(this.m_nRow * MapSize.x) + this.m_nCol;
			// The old slot must be cleared before m_nRow and m_nCol change, because its index is
			// computed from them.
			elemLayer.Tiles[nCurGrid] = null;
			Vector2 vLast = m_dropPath.ElementAt(nCounts - 1);
			Vector2 vLastGrid = SodaUtil.TransformPositionToGridIndex(vLast);
			int nLastGridIndex = (int)((SodaUtil.m_tileMapInstance.MapSize.x * vLastGrid.y) + vLastGrid.x);
			m_nRow = (int)vLastGrid.y;
			m_nCol = (int)vLastGrid.x;
			base.gameObject.name = "Tile_" + m_nCol + "_" + m_nRow;
			m_dirTag = SodaUtil.getDirTagByGrid(m_nRow, m_nCol);
			elemLayer.Tiles[nLastGridIndex] = this;
		}
	}
}
