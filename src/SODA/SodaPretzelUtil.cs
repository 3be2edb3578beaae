/*
 * Detects pretzel elements by the "pretzel" tag in the elem layer and marks pretzels next to a
 * cell for removal. Neighbours are limited to the four orthogonal cells inside the sub-board. A
 * pretzel is skipped when it is already removed or covered by a trans tile, and otherwise goes
 * through SodaUtil.handleNetTile.
 */
using UnityEngine;
using System.Collections.Generic;//(需要用这个才能使用字典Dictionary)
// ReSharper disable ArrangeThisQualifier
// ReSharper disable InconsistentNaming

namespace SODA
{
	public class SodaPretzelUtil
	{	
			/// <summary>
			/// Returns false when there is no elem layer or no element at the key.
			/// </summary>
			public static bool isPretzelKey(int nkey)
			{				
				TileLayer elem_layer=SodaUtil.getLayerByName("elem");

				if(elem_layer==null)
				{				
					return false;
				}

				Tile elemTile=elem_layer.Tiles[nkey];

				if(elemTile==null)
				{	
					return false;
				}


				if(elemTile.m_strTag=="pretzel")
				{
					return true;
				}
		
				return false;
			}
		
			/// <summary>
			/// True only for a pretzel for which SodaUtil.isNetTileKey reports false.
			/// </summary>
			public static bool isNoNetPretzelKey(int nkey)
			{
				TileLayer elem_layer=SodaUtil.getLayerByName("elem");
			
				Tile elemTile=elem_layer.Tiles[nkey];	
		
				if(elemTile==null)
				{		
					return false;
				}

				if(elemTile.m_strTag=="pretzel")
				{				
					bool bNeetTile=SodaUtil.isNetTileKey(nkey);
					
					if(!bNeetTile)
					{
						return true;
					}
				}
				return false;
			}
		
			public static void checkRemovePretzel(int nkey)
			{
				int startCol = TileMap.GetInstance().getSubBoardStartX();
				int startRow = TileMap.GetInstance().getSubBoardStartY();
				int endCol = TileMap.GetInstance().getSubBoardEndX();
				int endRow = TileMap.GetInstance().getSubBoardEndY();
		
				// -1 marks a neighbour that lies outside the sub-board. The order is left, right,
				// up, down.
				int[] keys={-1,-1,-1,-1};
			
				int nRow=(int)(nkey/TileMap.GetInstance().MapSize.x);
				int nCol=(int)(nkey%TileMap.GetInstance().MapSize.x);
			
				// For example, a cell at startCol has no left neighbour, so keys[0] stays -1.
				if(nCol>startCol)
				{
					keys[0]=(int)(TileMap.GetInstance().MapSize.x *nRow  +nCol-1.0f);
				}

				if(nCol<endCol-1)
				{
					keys[1]=(int)(TileMap.GetInstance().MapSize.x *nRow  +nCol+1.0f);
				}

				if(nRow>startRow)
				{
					keys[2]=(int)(TileMap.GetInstance().MapSize.x * (nRow-1) +nCol);
				}
			
				if(nRow<endRow-1)
				{
					keys[3]=(int)(TileMap.GetInstance().MapSize.x * (nRow+1) + nCol);
				}

				TileLayer elem_layer=SodaUtil.getLayerByName("elem");		
			
				TileLayer trans_layer=SodaUtil.getLayerByName("trans");

				for(int i=0;i<4;i++)
				{
					if(keys[i]==-1)
					{
						continue;
					}

					bool bIsPretzel=isPretzelKey(keys[i]);

					if(!bIsPretzel)
					{
						continue;
					}

					Tile elemTile=elem_layer.Tiles[keys[i]];
				
					// A pretzel already removed is left alone so it is not marked twice.
					if(elemTile.m_bHasRemoved)
					{
						continue;
					}

					Tile transTile=trans_layer.Tiles[keys[i]];

					if(transTile!=null)
					{
						continue;
					}

					// A pretzel is marked m_bIsNeedRemove only when handleNetTile returns false.
					bool bNoNetFlag = SodaUtil.handleNetTile(keys[i]);

					if (!bNoNetFlag)
					{
						elemTile.m_bIsNeedRemove = true;
					}
				}
			
		}
	}
}
