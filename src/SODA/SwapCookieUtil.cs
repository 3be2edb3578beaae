/*
 * Handles swaps of two tiles, match detection and special-prop effects on the "elem" layer of a
 * match-3 board, using static methods that share the TileMap and LevelDataMapUtil singletons.
 * swapOperate sorts a swap into three cases: prop with prop, prop with element, or plain elements.
 * Plain swaps are applied in memory, tested against a priority ladder of 5+, T, 4, 2x2 square and
 * 3 shapes built from the row and column chain finders, and swapped back with a ping-pong tween
 * when nothing matches. Matches hand their tiles to rewardPropElems, which merges them into one
 * tile that carries the reward prop, or to dealMatch3Chain for plain removal. Prop combinations
 * start a tween whose LeanTween completion callback fires the blast, so stable flags stay false
 * until those callbacks or delayed TileMap timers restore them. CheckAutoMatch and isMatch3Enable
 * rescan the board for matches that already exist and for swaps that would work, and a few helpers
 * pick bottle drops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace SODA
{
	/// <summary>
	/// Apart from the empty constructor every member is static, so no instance state is involved.
	/// Board state is read from TileMap and LevelDataMapUtil layers and from the private static
	/// scratch lists at the end of the class.
	/// </summary>
	public class SwapCookieUtil {

        public SwapCookieUtil()
        {
         
        }
        //每次换位，都先改内存中对应2个tile的，更换为换位后的位置格子信息和内存的gridKeyMap
        //若换位有效，则播放几次换位动画->临时交换表现一次
        //若换位无效，则调用换回来的函数直接换回一次
        //若是道具交换，则不限制格子坐标的变化，随意交换和随机堆叠
        //应该判断哪些内存中的格子数据，发生了变化
        //调用换位函数，只是真的换位，改二个tile的状态值，对应二个内存表改变，reward
        //返回真假值
        //交换处理走这个
        public static bool swapOperate(ref Tile srcTile,ref Tile desTile)
        {
            // Returns true when the swap is kept, meaning a prop combination or at least one match
            // fired, and false when it is rejected and animated back. A tag counts as a prop when
            // it contains "elem" and "_" but not "_bottle". So a tag such as "elem3_4H" is a prop,
            // while "elem3_bottle" and a bare "elem3" are not.
            string curTileTag = srcTile.m_strTag;
            string desTileTag = desTile.m_strTag;
            bool bIsCurTileAProp = (curTileTag.Contains("elem") && curTileTag.Contains("_") && !curTileTag.Contains("_bottle"));
            bool bIsDesTileAProp = (desTileTag.Contains("elem") && desTileTag.Contains("_") &&  !desTileTag.Contains("_bottle"));
            // Two props: the combination handler runs and the method returns before any
            // swapTileInMemory call, so the memory slots of the two tiles are not exchanged on
            // this path; the counter gets 2.
            if (bIsCurTileAProp && bIsDesTileAProp)
            {
                swapOperatePropAndProp(ref srcTile, ref desTile);
                LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 2;
                return true;
            }
            else if (bIsCurTileAProp || bIsDesTileAProp)
            {
                // Exactly one prop: only a 5 paired with something that is not a blocker gets past
                // swapOperatePropAndElem. A single 4V, 4H, T or fish, or a blocker tag, makes it
                // return false, and control falls through to the normal swap-and-match path below.
                bool bTrueFlag = swapOperatePropAndElem(ref srcTile, ref desTile);
                if (bTrueFlag == true)
                {
                    // The 5-with-element swap sets the TileMap flag and adds 3 to m_nAutoMatchNum.
                    // It then moves the two tiles with swapProp5AndElemTile, which also swaps them
                    // in memory. The clearing of elements was already scheduled inside
                    // swapOperatePropAndElem.
                    LevelDataMapUtil.instance.m_curTileMap.m_bSwapProp5AndBaseElem = true;
                    LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 3 ;
                    swapProp5AndElemTile(ref srcTile, ref desTile);
                    return true;
                }
            }
            else
            { 
            
            }

            // Both tiles are marked unstable before any tween starts. Every path below attaches
            // SodaUtil.setStableFlag as the completion callback of a tween for both tiles.
            srcTile.m_bStableFlag = false;
            desTile.m_bStableFlag = false;

            // Screen positions are read before swapTileInMemory runs, because the tweens for a
            // kept swap and the ping-pong for a rejected swap both work from these pre-swap
            // positions.
            Vector3 posSrc = srcTile.gameObject.transform.position;
            Vector3 posDes = desTile.gameObject.transform.position;           
            // The chains below are measured on the board as it stands after this memory swap; if
            // nothing matches, the same call near the end undoes it.
            SodaUtil.swapTileInMemory(ref srcTile, ref desTile);
            //注意匹配之间的优先级，[5]、[T]、[4]、[square]、[3]
                    
            
            List<Tile> srcHorizontalChain = new List<Tile>();
            // Four chains are collected: a row and a column through each tile. Each list starts
            // with its own tile, so chain[0], the entry that receives the reward prop, is normally
            // one of the two swapped tiles.
            int srcHorLen = getHorizontalChain(srcTile, srcHorizontalChain);
            List<Tile> srcVerticalChain = new List<Tile>();
            int srcVerLen = getVerticalChain(srcTile, srcVerticalChain);

            List<Tile> desHorizontalChain = new List<Tile>();
            int desHorLen = getHorizontalChain(desTile, desHorizontalChain);
            List<Tile> desVerticalChain = new List<Tile>();
            int desVerLen = getVerticalChain(desTile, desVerticalChain);

            // A run of 3 or more through either tile means the swap stands. srcTile's object is
            // tweened to posSrc and desTile's to posDes over Config.SWAPTIME. A match found only
            // as a 2x2 square gets its own tween further down.
            if (srcHorLen >= 3 || srcVerLen >= 3 || desHorLen >= 3 || desVerLen >= 3)
            {
                LTDescr ltd = LeanTween.move(srcTile.gameObject, posSrc, Config.SWAPTIME);
                LTDescr ltd2 = LeanTween.move(desTile.gameObject, posDes, Config.SWAPTIME);
                ltd.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(srcTile.gameObject);
                ltd2.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(desTile.gameObject);
                
            }


            int nRow = srcTile.m_nRow;
            int nCol = srcTile.m_nCol;
            int nkey1 = (int)(LevelDataMapUtil.instance.m_curTileMap.MapSize.x * nRow + nCol);     
            TileLayer pTileLayer = SodaUtil.getLayerByName("elem");

            // bRewardFlag records that some match was found, and bSwapFlag that it came from
            // srcTile's chains. bOther5Flag is used for every shape, not only 5, and marks a match
            // that came from desTile's chains. Together they decide which tile's chains get the
            // second check after the ladder.
            bool bRewardFlag = false;
            bool bSwapFlag = false;
       
            bool bOther5Flag = false;           
            List<Tile> chain = new List<Tile>();
            
            // Shapes are tried from highest priority down: 5 or more in a line, then T/L, exactly
            // 4, 2x2 square, and finally 3. At each level srcTile's chains are tried first and
            // desTile's only if src has none. Only one shape is handled here, and the other tile's
            // match is left to checkOperateMatch3.
            bool b5Plus =  get5PlusChain(ref srcHorizontalChain,ref srcVerticalChain, ref chain);
            if (!b5Plus)
            {
                b5Plus = get5PlusChain(ref desHorizontalChain,ref desVerticalChain, ref chain);
                if (b5Plus)
                {
                    bOther5Flag = true;
                }
            }
            if (b5Plus)
            {
                // chain[0] receives the reward type and its sub-tag is cleared;
                // swapOperatePropAndElem ignores tiles with an empty sub-tag when a 5 sweeps the
                // board. Worked case: moving a tile into the gap of A A _ A A gives a horizontal
                // chain of 5, so PropType_5 is set and the counter rises by 5.
                chain[0].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                chain[0].m_strSamekindSubTag = string.Empty;
                if (bOther5Flag == false)
                {
                    bSwapFlag = true;
                }
                bRewardFlag = true;
                // bAutoMatch false and index 0 put the reward on chain[0] and select the swap
                // timing in rewardPropElems: delayed elem7 handling and merging toward a grid-cell
                // position.
                rewardPropElems(ref chain, false, 0);
                LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 5;
            }
            else
            {
                // getTChain needs a run of at least 3 in both directions through the same tile. On
                // success the vertical tiles are appended into the horizontal list itself, so
                // srcHorizontalChain or desHorizontalChain is extended in place.
                bool bT = getTChain(ref srcHorizontalChain, ref srcVerticalChain, ref chain);
                if (!bT)
                {
                    bT = getTChain(ref desHorizontalChain, ref desVerticalChain, ref chain);
                    if (bT)
                    {
                        bOther5Flag = true;
                    }
                }
                if (bT)
                {
                    chain[0].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                    if (bOther5Flag == false)
                    {
                        bSwapFlag = true;
                    }
                    bRewardFlag = true;
                    rewardPropElems(ref chain, false, 0);
                    LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 3;
                }
                else
                { 
                    bool b4Chain = get4Chain(ref srcHorizontalChain, ref srcVerticalChain, ref chain);
                    if (!b4Chain)
                    {
                        b4Chain = get4Chain(ref desHorizontalChain, ref desVerticalChain, ref chain);
                        if (b4Chain)
                        {
                            bOther5Flag = true;
                        }
                    }
                    if (b4Chain)
                    {
                        // A horizontal run of exactly 4 through either tile gives PropType_4V;
                        // anything else gives 4H. For example, a vertical 4 on srcTile with
                        // srcHorLen 1 and desHorLen 2 yields 4H.
                        if (srcHorLen == 4 || desHorLen == 4)
                        {
                            chain[0].m_enumRewardPropType = enumPROPTYPE.PropType_4V;
                        }
                        else
                        {
                            chain[0].m_enumRewardPropType = enumPROPTYPE.PropType_4H;
                        }
                        if (bOther5Flag == false)
                        {
                            bSwapFlag = true;
                        }
                        bRewardFlag = true;
                        rewardPropElems(ref chain, false, 0);
                        LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 2;
                    }
                    else
                    { 
                        // The square test looks for a 2x2 block containing the tile, plus
                        // same-kind tiles touching the block's outer edges. It gets fresh lists
                        // because it does not use the line chains.
                        List<Tile> squareChain = new List<Tile>();
                        List<Tile> sortTiles = new List<Tile>();
                        bool bSquareChain = getSquareChain(ref srcTile, ref squareChain, ref sortTiles);
                        if (!bSquareChain)
                        {
                            bSquareChain = getSquareChain(ref desTile, ref squareChain, ref sortTiles);
                            if (bSquareChain)
                            {
                                bOther5Flag = true;                               
                            }
                        }
                        if (bSquareChain)
                        {
                            // When the square is found the swap is animated here as well. This
                            // covers the case where no line of 3 exists and the tween near the top
                            // was skipped.
                            LTDescr	ltd = LeanTween.move(srcTile.gameObject, posSrc, Config.SWAPTIME);
                            LTDescr	ltd2 = LeanTween.move(desTile.gameObject, posDes, Config.SWAPTIME);
                            ltd.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(srcTile.gameObject);
                            ltd2.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(desTile.gameObject);

                            squareChain[0].m_enumRewardPropType = enumPROPTYPE.PropType_FISH;
                            if (bOther5Flag == false)
                            {
                                bSwapFlag = true;
                            }
                            bRewardFlag = true;
                            rewardPropElems(ref squareChain, false, 0);                            
                            LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 2;
                        }
                        else
                        { 
                             // Unlike the higher shapes, get3Chain skips the isCanReward checks. A
                             // plain 3 goes to dealMatch3Chain, which only queues the tiles for
                             // removal, and no prop is created.
                             bool b3Chain = get3Chain(ref srcHorizontalChain, ref srcVerticalChain, ref chain); 
                             if (!b3Chain)
                             {
                                 b3Chain = get3Chain(ref desHorizontalChain, ref desVerticalChain, ref chain);
								if (b3Chain)
								{
									bOther5Flag = true;
								}
                            }
                             if (b3Chain)
                             {
                                dealMatch3Chain(ref chain);
                                if (bOther5Flag == false)
                                {
                                    bSwapFlag = true;
                                }
                                bRewardFlag = true;
                                
                                LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 1;
                             }
                             else
                             {                            
                             }
                        }
                    }                  
                }
            }

            // Second pass: when the ladder matched on srcTile, desTile's chains are checked with
            // checkOperateMatch3, and when it matched on desTile, srcTile's are checked. A swap
            // that completes shapes on both tiles therefore clears both.
            if (bSwapFlag == true)
            {
                List<Tile> gridChangeList = new List<Tile>();
                bool bflagComOp = checkOperateMatch3(ref desTile, ref desHorizontalChain, ref desVerticalChain, ref gridChangeList);
                bRewardFlag |= bflagComOp;

            }
            else if (bRewardFlag == true)
            {
                List<Tile> gridChangeList = new List<Tile>();
                bool bflagComOp = checkOperateMatch3(ref srcTile, ref srcHorizontalChain, ref srcVerticalChain, ref gridChangeList);
                bRewardFlag |= bflagComOp;

            }

            // Any match keeps the swap: the tiles stay in their swapped memory slots and true is
            // returned.
            if (bRewardFlag)
            {
                return true;
                
            }
            
            // No match: swapTileInMemory is called again to restore both memory slots, and each
            // object plays a tween toward the other tile's old position with setRepeat(2) and
            // ping-pong, so it goes out and comes back.
            SodaUtil.swapTileInMemory(ref srcTile, ref desTile);
            // 两者交换位置出现次数 × 0.25s|cookie=1.0s|elem=0.25s   
            LTDescr	ltd3 = LeanTween.move(srcTile.gameObject, posDes, Config.SWAPTIME).setRepeat(2).setLoopPingPong();
            LTDescr	ltd4 = LeanTween.move(desTile.gameObject, posSrc, Config.SWAPTIME).setRepeat(2).setLoopPingPong();
            ltd3.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(srcTile.gameObject);
            ltd4.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(desTile.gameObject);                 
            // false means the swap was rejected and both tiles are back in their original memory
            // slots.
            return false;
        }

        //操作反应
        //操作后确定匹配类型
        public static bool checkOperateMatch3(ref Tile desTile, ref List<Tile> horizontalChain, ref List<Tile> verticalChain, ref List<Tile> chain)
        {         

               // Runs the same 5+, T, 4, square, 3 ladder as swapOperate on one tile's row and
               // column lists. It returns true at the first shape it handles, after applying the
               // reward and adding the same counter amounts: 5, 3, 2, 2 and 1. The square test is
               // anchored on desTile, while the line shapes use the lists passed in.
               bool b5Plus = get5PlusChain(ref horizontalChain, ref verticalChain, ref chain);
               if (b5Plus)
               {
                   chain[0].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                   chain[0].m_strSamekindSubTag = string.Empty;
                   rewardPropElems(ref chain, false, 0);
                   LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 5;
                   return true;
               }
               else
               {
                   bool bT = getTChain(ref horizontalChain, ref verticalChain, ref chain);
                   if (bT)
                   {
                       chain[0].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                       rewardPropElems(ref chain, false, 0);
                       LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 3;
                       return true;
                   }
                   else
                   {
                       bool b4Chain = get4Chain(ref horizontalChain, ref verticalChain, ref chain);
                       if (b4Chain)
                       {
                           // Here too a horizontal chain of exactly 4 yields PropType_4V and
                           // anything else 4H. This matches the rule in dealElem7Prop that a
                           // horizontal arrangement rewards 4V.
                           if (horizontalChain.Count == 4)
                           {
                               chain[0].m_enumRewardPropType = enumPROPTYPE.PropType_4V;
                           }
                           else
                           {
                               chain[0].m_enumRewardPropType = enumPROPTYPE.PropType_4H;
                           }
                           rewardPropElems(ref chain, false, 0);
                           LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 2;
                           return true;
                       }
                       else
                       {
                           List<Tile> squareChain = new List<Tile>();
                           List<Tile> sortTiles = new List<Tile>();
                           bool bSquareChain = getSquareChain(ref desTile, ref squareChain, ref sortTiles);
                           if (bSquareChain)
                           {
                               squareChain[0].m_enumRewardPropType = enumPROPTYPE.PropType_FISH;
                               rewardPropElems(ref squareChain, false, 0);
                               LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 2;
                               return true;
                           }
                           else
                           {
                               bool b3Chain = get3Chain(ref horizontalChain, ref verticalChain, ref chain);
                               if (b3Chain)
                               {
                                   dealMatch3Chain(ref chain);
                                   LevelDataMapUtil.instance.m_curTileMap.m_nAutoMatchNum += 1;
                                   return true;
                               }
                               else
                               {

                               }

                           }
                       }
                   }
               }
               return false;
        }


        //两个道具的交换处理
        public static void swapOperatePropAndProp(ref Tile srcTile, ref Tile desTile)
        {
            //检查是否果冻上的道具
            bool bSrcTileJam = SodaJamUtil.isJamGridByTile(srcTile);
            bool bDesTileJam = SodaJamUtil.isJamGridByTile(desTile);
            // When exactly one of the two props sits on a jam grid, jam is scheduled to grow into
            // the other tile's cell after 0.1s, and that tile is flagged m_bNeedGrowJam unless it
            // is a 5. When both or neither are on jam, jamKey stays -1 and nothing is scheduled.
            // Keys are row * MapSize.x + column, so on a 9-wide map row 2, column 3 is key 21.
            if (bSrcTileJam || bDesTileJam)
            { 
                int jamKey = -1;
                if(bSrcTileJam && !bDesTileJam)
                { 
                    jamKey = (int)(LevelDataMapUtil.instance.m_curTileMap.MapSize.x * desTile.m_nRow + desTile.m_nCol);
                    if (desTile.m_enumPropType != enumPROPTYPE.PropType_5)
                    {
                        desTile.m_bNeedGrowJam = true;
                    }
                }
                else if (!bSrcTileJam && bDesTileJam)
                { 
                    jamKey = (int)(LevelDataMapUtil.instance.m_curTileMap.MapSize.x * srcTile.m_nRow + srcTile.m_nCol);
                    if (srcTile.m_enumPropType != enumPROPTYPE.PropType_5)
                    {
                        srcTile.m_bNeedGrowJam = true;
                    }
                }

                if (jamKey != -1)
                {
                    SodaJamUtil.delayGrowJam(jamKey, 0.1f);
                }
 
            }
            // Dispatch reads gameObject.tag, not m_strTag. Both prop types are cleared first, so
            // any later check of m_enumPropType on these two tiles sees PropType_NULL. "_fish" is
            // tested before "_4V", "_4H", "_T" and "_5", and a tag with none of these parts does
            // nothing here.
            string curTileTag = srcTile.gameObject.tag;
            string desTileTag = desTile.gameObject.tag;
            srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            
            // Routing by pair: fish with fish, 4V, 4H or T goes to useFishAndPropSwap, and fish
            // with 5 to fishAnd5Swap. Any two of 4V and 4H go to swap4HV, 4V or 4H with T to
            // use4HVAndTSwap, and T with T to useTwoBombTSwap. A 5 with anything goes to a handler
            // that puts the 5 first.
            if (curTileTag.Contains("_fish"))//src 鱼
            {               
                if (desTileTag.Contains("_fish"))//dst 鱼
                {
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4V"))//dst 4V
                {
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4H"))//dst 4H
                {
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_T"))//dst T
                {
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_5"))//dst 5
                {
                    fishAnd5Swap(ref srcTile, ref desTile);
                }
            }
            else if (curTileTag.Contains("_4V"))//src 4V
            {
                if (desTileTag.Contains("_fish"))//dst 鱼
                {
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4V"))//dst 4V
                {
                    two4VSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4H"))//dst 4H
                {
                    swap4HV(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_T"))//dst T
                {
                    use4HVAndTSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_5"))//dst 5
                {
                    swap4Vand5(ref srcTile, ref desTile);
                }
            }
            else if (curTileTag.Contains("_4H"))//src 4H
            {
                if (desTileTag.Contains("_fish"))//dst 鱼
                {
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4V"))//dst 4V
                {
                    swap4HV(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4H"))//dst 4H
                {
                    two4HSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_T"))//dst T
                {
                    use4HVAndTSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_5"))//dst 5
                {
                    swap4Hand5(ref srcTile, ref desTile);
                }
            }
            else if (curTileTag.Contains("_T"))//src T
            {
                if (desTileTag.Contains("_fish"))//dst 鱼
                {
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4V"))//dst 4V
                {
                    use4HVAndTSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4H"))//dst 4H
                {
                    use4HVAndTSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_T"))//dst T
                {
                    useTwoBombTSwap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_5"))//dst 5
                {
                    swapTand5(ref srcTile, ref desTile);
                }
            }
            else if (curTileTag.Contains("_5"))//src 5
            {
                if (desTileTag.Contains("_fish"))//dst 鱼
                {
                    fishAnd5Swap(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4V"))//dst 4V
                {
                    swap4Vand5(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_4H"))//dst 4H
                {
                    swap4Hand5(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_T"))//dst T
                {
                    swapTand5(ref srcTile, ref desTile);
                }
                else if (desTileTag.Contains("_5"))//dst 5
                {
                    useProp5AndOtherPropSwap(ref srcTile, ref desTile);
                }
            }
        }

        //道具和原色交换的处理-1次消除掉
        public static bool swapOperatePropAndElem(ref Tile srcTile, ref Tile desTile)
        {
            // Returns false with nothing changed if either tag contains "nut" or is exactly
            // balloon, rainbowcake or pretzel. It also returns false if neither tag contains "_5".
            // Only a 5 paired with a non-blocker gets past these checks.
            string srcTileTag = srcTile.m_strTag;
            string desTileTag = desTile.m_strTag;
            if (srcTileTag.Contains("nut") || desTileTag.Contains("nut") || srcTileTag == "balloon" || desTileTag == "balloon" || srcTileTag == "rainbowcake" || desTileTag == "rainbowcake" || srcTileTag == "pretzel" || desTileTag == "pretzel")
            {
                return false;
            }
            
            enumPROPTYPE enumPropType = enumPROPTYPE.PropType_NULL;            
            if (srcTileTag.Contains("_5") || desTileTag.Contains("_5"))
            {
                enumPropType = enumPROPTYPE.PropType_5;
            }
            else
            {
               return false;
            }
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
            TileLayer cocLayer = SodaUtil.getLayerByName("coc");
            TileLayer iceLayer = SodaUtil.getLayerByName("ice");
            TileLayer netLayer = SodaUtil.getLayerByName("net");
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
            Tile propTile = srcTile;
            Tile elemTile = desTile;
            // The roles are switched when des is the 5, so propTile always refers to the 5 prop
            // and elemTile to the plain element.
            if (desTileTag == "elem_5")
            {
                propTile = desTile;
                elemTile = srcTile;
            }
            if (enumPropType == enumPROPTYPE.PropType_5)
            {
                // The energy effect plays on the 5 itself, and two TileMap flags are set before
                // any target is scheduled.
                enumParticleEffectType enumEffectType = enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY;
                ParticleEffectObj pEffect = ParticleEffectObj.CreateAndShow(propTile, enumEffectType);
                TileMap.GetInstance().m_bGridStableFlag = false;
                TileMap.GetInstance().m_bCheckUseProp5 = true;
            
                // Every target gets the same 0.25s delay. The 5 and its partner stay unstable for
                // SodaUtil.m_fProp5Time plus that delay, and the 5's scale-up tween lasts the same
                // span before removeProp5 runs.
                float fDelayTime = 0.25f;
                int nStartX = TileMap.GetInstance().getSubBoardStartX();
                int nStartY = TileMap.GetInstance().getSubBoardStartY();
                int nEndX = TileMap.GetInstance().getSubBoardEndX();
                int nEndY = TileMap.GetInstance().getSubBoardEndY();
                // Scans the whole sub-board column by column; keys follow row * MapSize.x + column
                // with j as the row. A tile is a target when its m_strSamekindSubTag is non-empty
                // and equals the partner element's. An element under a cookie, coc or trans tile
                // is skipped and left in place.
                for (int i = nStartX; i < nEndX; ++i)
                {
                    for (int j = nStartY; j < nEndY; ++j)
                    {
                        int key = (int)(TileMap.GetInstance().MapSize.x * j + i);
                        Tile pTile = elemLayer.Tiles[key];
                        //这个块上面不能有奶油

                        if (pTile != null)
                        {
                            if (pTile.m_strSamekindSubTag != string.Empty)
                            {
                                if (pTile.m_strSamekindSubTag == elemTile.m_strSamekindSubTag)
                                {
                                    //cookie,coc,trans需要独立判断
                                    Tile pTile1 = cookieLayer.Tiles[key];
                                    if (pTile1 != null)
                                    {
                                        continue;
                                    }
                                    Tile pTile2 = cocLayer.Tiles[key];
                                    if (pTile2 != null)
                                    {
                                        continue;
                                    }                                   
                                    
                                    Tile pTile5 = transLayer.Tiles[key];
                                    if (pTile5 != null)
                                    {
                                        continue;
                                    }
                                    TileMap.GetInstance().delayUseProp5(propTile, pTile, fDelayTime);//5消这些元素块
                                    // The jam check receives the original srcTile and desTile, not
                                    // the reordered propTile and elemTile.
                                    SodaJamUtil.checkProp5TargetJamEnable(srcTile, desTile, pTile);//check冻结
                                }
                            }                                
                            
                        }            
                    }

                }     
                elemTile.m_bStableFlag = false;
                TileMap.GetInstance().delaySetElemStableFlag((SodaUtil.m_fProp5Time + fDelayTime), elemTile);
                propTile.m_bStableFlag = false;
                TileMap.GetInstance().delaySetElemStableFlag((SodaUtil.m_fProp5Time + fDelayTime), propTile);
                // The 5 gets remove type 3 and a cleared prop type before its scale tween;
                // removeProp5 receives its object when the tween ends.
                propTile.m_nRemoveType = 3;
                propTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                LTDescr pMoveTo = LeanTween.scale(propTile.gameObject, new Vector3(1.1f, 1.1f, 1.0f), (SodaUtil.m_fProp5Time + fDelayTime));
                pMoveTo.setOnComplete(TileMap.GetInstance().removeProp5).setOnCompleteParam(propTile.gameObject); 
                // Jam spreads as in swapOperatePropAndProp but after 0.2s: only when exactly one
                // of the two tiles is on jam does the other's cell receive it.
                bool bFlagJamSrc = SodaJamUtil.isJamGridByTile(srcTile);
                bool bFlagJamDes = SodaJamUtil.isJamGridByTile(desTile);
                if (bFlagJamSrc || bFlagJamDes)
                { 
                    int jamKey = -1;
                    if(bFlagJamSrc && !bFlagJamDes)
                    { 
                        jamKey = (int)(TileMap.GetInstance().MapSize.x * desTile.m_nRow + desTile.m_nCol);
                    }
                    else if (!bFlagJamSrc && bFlagJamDes)
                    { 
                        jamKey = (int)(TileMap.GetInstance().MapSize.x * srcTile.m_nRow + srcTile.m_nCol);
                    }
                    
                    if (jamKey != -1)
                    {
                        SodaJamUtil.delayGrowJam(jamKey, 0.2f);
                    }                    
                }
                
                AudioManager.instance.PlayElectricSound();
            }
            // Every 5 that passes the early checks returns true. The targets are only scheduled
            // here, so the board changes over the following m_fProp5Time + 0.25s.
            return true;
        }   
   

        //交换两个tile位置
        private static void swapTwoTile(ref Tile tile1, ref Tile tile2, bool bSwap5Elem)
        {
            // Does nothing if either tile is null. Otherwise both tiles are marked unstable,
            // swapped in memory and tweened using positions captured before the swap.
            if (tile1 == null || tile2 == null) { return; }
		    tile1.m_bStableFlag = false;
            tile2.m_bStableFlag = false;
		
            Vector3 vPos1 = tile1.gameObject.transform.position;
            Vector3 vPos2 = tile2.gameObject.transform.position;
		
            SodaUtil.swapTileInMemory(ref tile1, ref tile2);

		    // Tween time grows with the square root of the distance, 0.25 * sqrt(d). Tiles 1 unit
		    // apart take 0.25s, and tiles 4 units apart take 0.5s.
		    float fDiff = Vector3.Distance(vPos1, vPos2);
		    float fSqrtDiff = (float)Math.Pow(fDiff,0.5f);
		    float fDragTime = 0.25f * fSqrtDiff / 1.0f;

		    LTDescr ltd = LeanTween.move(tile1.gameObject, vPos1, fDragTime);
            LTDescr ltd2 = LeanTween.move(tile2.gameObject, vPos2, fDragTime);

            // Ordinary swaps give both tweens the stable callback. For a 5-with-element swap only
            // one tween gets it: tile2's when tile1 still reports PropType_5, otherwise tile1's.
            // The other tile is left to the delayed stable call scheduled in
            // swapOperatePropAndElem.
            if (!bSwap5Elem)
            {
                ltd.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(tile1.gameObject); //helpfull for gameObject.name
                ltd2.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(tile2.gameObject); //helpfull for gameObject.name
            }
            else
            {
                if (tile1.m_enumPropType == enumPROPTYPE.PropType_5)
                {                                     
                    ltd2.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(tile2.gameObject); 
                }
                else
                {                  
                    ltd.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(tile1.gameObject); //helpfull for gameObject.name
                }  
            }            
		
        }
        /// <summary>
        /// Public entry for an ordinary animated swap in which both tweens restore their tile's
        /// stable flag.
        /// </summary>
        public static void swapTwoTile(ref Tile tile1, ref Tile tile2)
        {
            swapTwoTile(ref tile1, ref tile2, false);
        }
       
        /// <summary>
        /// Used after a 5 is swapped with an element; passes bSwap5Elem so only one tween restores
        /// its tile's stable flag.
        /// </summary>
        public static void swapProp5AndElemTile(ref Tile tile1, ref Tile tile2)
        {
            swapTwoTile(ref tile1, ref tile2, true);
        }

        //当前块与横坐标上的相邻块的检查
        public static int getHorizontalChain(Tile curTile, List<Tile> chain)
        {
            // Fills chain with the same-kind run through curTile on its row and returns its
            // length; 0 means a null tile or no elem layer, and 1 means curTile alone. The order
            // is curTile, then tiles to the right, then tiles to the left. For A A [A] A B with
            // curTile at column 2 the list is columns 2, 3, 1, 0 and the result is 4.
            chain.Clear();
            if (curTile == null)
            {
                return 0;
            }
            TileLayer layer = SodaUtil.getLayerByName("elem");
            if (layer == null)
            {
                return 0;
            }
            
            chain.Add(curTile);
            int nCurRow = curTile.m_nRow;
            int nRightCol = curTile.m_nCol + 1;           
            // End bounds are exclusive and start bounds inclusive. The key is row * MapSize.x +
            // column on the full map, so the sub-board limits clip the walk while keys still index
            // the whole layer. Each direction stops at the first empty cell or tile of a different
            // kind.
            while (nRightCol < TileMap.GetInstance().getSubBoardEndX())
            {
                int nkey = (int)(nCurRow * TileMap.GetInstance().MapSize.x + nRightCol);//右侧的块
                Tile pTargetTile = layer.Tiles[nkey];
                if (null == pTargetTile)
                {
                    break;
                }
                else
                {
                    bool bSameKind = curTile.isSameKind(pTargetTile);
                    if (bSameKind)
                    {
                        chain.Add(pTargetTile);
                        nRightCol++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            nRightCol = curTile.m_nCol - 1;
            while(nRightCol >= TileMap.GetInstance().getSubBoardStartX())
                {
                    int nkey = (int)(nCurRow * TileMap.GetInstance().MapSize.x + nRightCol);//左侧的块
                    Tile pTargetTile = layer.Tiles[nkey];
                    if (null == pTargetTile)
                    {
                        break;
                    }
                    else
                    {
                        bool bSameKind = curTile.isSameKind(pTargetTile);
                        if (bSameKind)
                        {
                            chain.Add(pTargetTile);
                          
                            nRightCol--;
                        }
                        else
                        {                            
                            break;
                        }
                    }
                }
            return chain.Count;

        }

        //纵坐标上上和下的检查
        public static int getVerticalChain(Tile curTile, List<Tile> chain)
        {
            // Column counterpart of getHorizontalChain: curTile first, then rows m_nRow + 1 and
            // up, then rows m_nRow - 1 and down. Each direction stops at an empty cell, a
            // different kind or the sub-board limits, and the count is returned.
            chain.Clear();
            if (curTile == null)
            {
                return 0;
            }
            TileLayer layer = SodaUtil.getLayerByName("elem");
            if (layer == null)
            {
                return 0;
            }

            chain.Add(curTile);
            int nCurCol = curTile.m_nCol;
            int nUpRow = curTile.m_nRow + 1;           
            while(nUpRow < TileMap.GetInstance().getSubBoardEndY())
                {
                    int nkey = (int)(nUpRow * TileMap.GetInstance().MapSize.x + nCurCol);//上侧的块
                    Tile pTargetTile = layer.Tiles[nkey];
                    if (null == pTargetTile)
                    {
                        break;
                    }
                    else
                    {
                        bool bSameKind = curTile.isSameKind(pTargetTile);
                        if (bSameKind)
                        {
                            chain.Add(pTargetTile);
                         
                            nUpRow++;
                        }
                        else
                        {                          
                            break;
                        }
                    }
                }
            nUpRow = curTile.m_nRow - 1;
            while(nUpRow >=TileMap.GetInstance().getSubBoardStartY())
                {
                    int nkey = (int)(nUpRow * TileMap.GetInstance().MapSize.x + nCurCol);//下侧的块
                    Tile pTargetTile = layer.Tiles[nkey];
                    if (null == pTargetTile)
                    {
                        break;
                    }
                    else
                    {
                        bool bSameKind = curTile.isSameKind(pTargetTile);
                        if (bSameKind)
                        {
                            chain.Add(pTargetTile);                          
                            nUpRow--;
                        }
                        else
                        {                          
                            break;
                        }
                    }
                }           
            return chain.Count;
        }
        
        
        //chain数组内部的块都空闲满足
		private static bool isCanReward(List<Tile> chain)
        {
            // A chain can take a reward only if no entry is null, none already has
            // m_bHasRewardProp and none has a pending drop path. If the first tile is already a T
            // prop, the first two entries swap places, so the new reward type at index 0 does not
            // land on the existing T. This needs two entries, which the length checks in
            // get5PlusChain, getTChain and get4Chain guarantee.
            int size = chain.Count;
            for (int i = 0; i < size; ++i)
            {
                if (chain[i] == null)
                {
                    return false;
                }
                if (chain[i].m_bHasRewardProp)
                {
                    return false;
                }
                int nDropPathSz = chain[i].m_dropPath.Count;//下落路径大于0
                if (nDropPathSz > 0)
                {
                    return false;
                }
            }
            Tile pFirstChainItem = chain[0];
            if (pFirstChainItem.m_enumPropType == enumPROPTYPE.PropType_T)
            {
                Tile pSecondChainItem = chain[1];
                chain[0] = pSecondChainItem;
                chain[1] = pFirstChainItem;
            }
            return true;
        }

        public static bool get5PlusChain(ref List<Tile> horizontalChain, ref List<Tile> verticalChain, ref List<Tile> chain)
	    {
		    
		    // Horizontal is tried before vertical, and a 5+ line that fails isCanReward does not
		    // count. On success chain is set to the chosen list object itself, not a copy. On
		    // failure it is set to horizontalChain, so the caller gets a non-null list back either
		    // way.
		    int horSz = horizontalChain.Count;
		    int verSz = verticalChain.Count;
		
		    if( horSz >= 5 ) 
		    {
                if (isCanReward(horizontalChain))
                {
                    chain = horizontalChain;
                    return true;
                }	
            }
        
            if( verSz >= 5 )
            {
                
                if (isCanReward(verticalChain))
                {
                    chain = verticalChain;
                    return true;
                }			
		    }	
		    chain = horizontalChain;
		    return false;
	    }
        public static bool getTChain(ref List<Tile> horizontalChain, ref List<Tile> verticalChain, ref List<Tile> chain)
	    {
		
		    int horSz = horizontalChain.Count;
		    int verSz = verticalChain.Count;
		
		    // Both directions need 3 or more, and both must pass isCanReward. An L or T of 3 + 3
		    // sharing curTile gives 5 tiles, and 3 + 4 gives 6.
		    if( horSz >= 3 && verSz >= 3 ) 
		    {
                if (isCanReward(horizontalChain) && isCanReward(verticalChain))
                {
                    chain = horizontalChain;
                    // bUnique becomes true when a tile with the same row and column is already in
                    // the chain. Only tiles for which it stays false are added, so the shared
                    // corner appears once.
                    for (int i = 0; i < verSz; ++i)
                    {
                        Tile pTile = verticalChain[i];
                        bool bUnique = false;
                        for (int j = 0; j < chain.Count; ++j)
                        {
                            Tile pTileLeft = chain[j];
                            if (pTileLeft.m_nCol == pTile.m_nCol && pTileLeft.m_nRow == pTile.m_nRow)
                            {
                                bUnique = true;
                                break;
                            }
                        }
                        if (!bUnique)
                        {
                            chain.Add(pTile);
                        }
                    }
                    return true;
                }
		    }
		    chain = horizontalChain;
		    return false;
	    }
        public static bool get4Chain(ref List<Tile> horizontalChain, ref List<Tile> verticalChain, ref List<Tile> chain)
	    {
		    int horSz = horizontalChain.Count;
		    int verSz = verticalChain.Count;
		    
		    // Needs a line of exactly 4; a longer line is left to get5PlusChain, which callers try
		    // first. Horizontal wins when both directions are 4 and pass isCanReward.
		    if( horSz == 4 )
		    {
                if (isCanReward(horizontalChain))
                {
                    chain = horizontalChain;
                    return true;
                }
            }        
            if( verSz == 4 )
            {
                if (isCanReward(verticalChain))
                {
                    chain = verticalChain;
                    return true;
                }			
		    }
		    chain = horizontalChain;
		    return false;
	    }
        public static bool get3Chain(ref List<Tile> horizontalChain, ref List<Tile> verticalChain, ref List<Tile> chain)
	    {
		
		    int horSz = horizontalChain.Count;
		    int verSz = verticalChain.Count;
		
		    // Accepts any line of 3 or more, horizontal first, without isCanReward. Callers reach
		    // it only after the 5, T, 4 and square tests have failed.
		    if( horSz >= 3 ) 
		    {
                    chain = horizontalChain;
                    return true;
                
            }        
            if( verSz >= 3 )
            {
                    chain = verticalChain;
                    return true;
		    }
		    chain = horizontalChain;
		    return false;
	    }
        
      
        public static bool getSquareChain(ref Tile curTile, ref List<Tile> chain, ref List<Tile> sortTiles)
        {
            // Returns true when curTile forms a 2x2 block of its kind with one of its four
            // diagonal quadrants. The quadrants are tried in this order: row + 1/column - 1, row -
            // 1/column - 1, row - 1/column + 1, row + 1/column + 1, and the first block found
            // wins. chain starts with curTile, then the helper adds the other three cells and any
            // same-kind tiles on the block's outer edges.
            chain.Clear();
            sortTiles.Clear();
            if (curTile == null)
            {
                return false;
            }
            chain.Add(curTile);
            int nCurCol = curTile.m_nCol;
            int nCurRow = curTile.m_nRow;
            int nLeftCol = nCurCol-1;
            int nLeftUpRow = nCurRow+1;
            int nLeftDownCol = nCurCol-1;
            int nLeftDownRow = nCurRow-1;
            int nRightDownCol = nCurCol+1;
            int nRightDownRow = nCurRow-1;
            int nRightUpCol = nCurCol+1;
            int nRightUpRow = nCurRow+1;

            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nStartY =  TileMap.GetInstance().getSubBoardStartY();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();
            int nEndY =  TileMap.GetInstance().getSubBoardEndY();
            //正上 左上 左边
            if (nLeftCol >= nStartX && nLeftUpRow < nEndY)
            {
                int nkeyCenter = (int)(nLeftUpRow * TileMap.GetInstance().MapSize.x + nCurCol);
                int nkeyLeft = (int)(nLeftUpRow * TileMap.GetInstance().MapSize.x + nLeftCol);
                int nKeyLeftCur = (int)(nCurRow * TileMap.GetInstance().MapSize.x + nLeftCol);
                bool bRes = getSquareChain(ref curTile, ref chain, ref sortTiles, nkeyCenter, nkeyLeft, nKeyLeftCur);
                if (bRes)
                {
                    return true;
                }
            }
            //正下 左下 左边
            if (nLeftDownCol >= nStartX && nLeftDownRow >= nStartY)
            {
                int nkeyLeftDown = (int)(nLeftDownRow * TileMap.GetInstance().MapSize.x + nLeftDownCol);
                int nkeyRight = (int)(nLeftDownRow * TileMap.GetInstance().MapSize.x + nCurCol);
                int nKeyDownCur = (int)(nCurRow * TileMap.GetInstance().MapSize.x + nLeftDownCol);
                bool bRes = getSquareChain(ref curTile, ref chain, ref sortTiles, nkeyRight, nkeyLeftDown, nKeyDownCur);
                if (bRes)
                {
                    return true;
                }
            }
            //正下方 右下 右边
            if (nRightDownCol < nEndX && nRightDownRow >= nStartY)
            {
                int nkeyDownCenter = (int)(nRightDownRow * TileMap.GetInstance().MapSize.x + nCurCol);
                int nkeyRight = (int)(nRightDownRow * TileMap.GetInstance().MapSize.x + nRightDownCol);
                int nKeyRightCur = (int)(nCurRow * TileMap.GetInstance().MapSize.x + nRightDownCol);
                bool bRes = getSquareChain(ref curTile, ref chain, ref sortTiles, nkeyDownCenter, nkeyRight, nKeyRightCur);
                if (bRes)
                {
                    return true;
                }
            }
            //正上 右上 右边
            if (nRightUpCol < nEndX && nRightUpRow < nEndY)
            {
                int nkeyUpCenter = ((int)(nRightUpRow * TileMap.GetInstance().MapSize.x + nCurCol));
                int nkeyUpRight = (int)(nRightUpRow * TileMap.GetInstance().MapSize.x + nRightUpCol);
                int nkeyRight = (int)(nCurRow * TileMap.GetInstance().MapSize.x + nRightUpCol);
                bool bRes = getSquareChain(ref curTile, ref chain, ref sortTiles, nkeyUpCenter, nkeyUpRight, nkeyRight);
                if (bRes)
                {
                    return true;
                }
            }

            return false;


        }

       
        private static bool getSquareChain(ref Tile curTile, ref List<Tile> chain, ref List<Tile> sortTiles, int tileKey1, int tileKey2, int tileKey3)
        {
            // Takes the three other cells of a candidate block by key. It fails without adding to
            // chain if any cell is empty, already marked for removal or not the same kind as
            // curTile. On success it appends them after curTile and extends the block outward.
            TileLayer layer = SodaUtil.getLayerByName("elem");
            if (layer == null)
            {
                return false;
            }
            sortTiles.Clear();
            Tile pTile1 = layer.Tiles[tileKey1];
            Tile pTile2 = layer.Tiles[tileKey2];
            Tile pTile3 = layer.Tiles[tileKey3];
            if (pTile1 != null && pTile2 != null && pTile3 != null)
            {
                if (pTile1.m_bIsNeedRemove || pTile2.m_bIsNeedRemove || pTile3.m_bIsNeedRemove )
                {
                    return false;
                }
                bool bSameKind1 = curTile.isSameKind(pTile1);
            
                bool bSameKind2 = curTile.isSameKind(pTile2);
               
                bool bSameKind3 = curTile.isSameKind(pTile3);
           
                if (bSameKind1 && bSameKind2 && bSameKind3)
                {
                    chain.Add(pTile1);
                    chain.Add(pTile2);
                    chain.Add(pTile3);
                    // Sorting by row, then column puts the smaller row index first. sortTiles[0]
                    // and [1] are the left and right tiles of that row, and [2] and [3] the left
                    // and right tiles of the other row.
                    sortTiles.Add(chain[0]);
                    sortTiles.Add(chain[1]);
                    sortTiles.Add(chain[2]);
                    sortTiles.Add(chain[3]);
                    //排序，然后比较2边
                    sortTiles.Sort((Tile p1, Tile p2) => {
	                    int dif = p1.m_nRow.CompareTo(p2.m_nRow);
	                    if (dif == 0) {
		                    return p1.m_nCol.CompareTo(p2.m_nCol);
	                    }
	                    return dif;
                    });
                    int nStartX = TileMap.GetInstance().getSubBoardStartX();
                    int nStartY =  TileMap.GetInstance().getSubBoardStartY();
                    int nEndX = TileMap.GetInstance().getSubBoardEndX();
                    int nEndY =  TileMap.GetInstance().getSubBoardEndY(); 
                    //左右相邻
                    int nLeftCol = sortTiles[0].m_nCol - 1;
                    int nRightCol = sortTiles[1].m_nCol + 1;
                    // nDownRow is the row below the lower pair and nUpRow the row above the upper
                    // pair.
                    int nDownRow = sortTiles[0].m_nRow - 1;
                    int nUpRow = sortTiles[2].m_nRow + 1;
                    //左侧
                       
                    if (nLeftCol >= nStartX)
                    {
                        // Each corner is tested on its two outward sides: [0] left and row - 1,
                        // [1] right and row - 1, [2] left and row + 1, [3] right and row + 1. For
                        // a block at columns 3-4 and rows 5-6 the checked cells are (5,2), (4,3),
                        // (5,5), (4,4), (6,2), (7,3), (6,5) and (7,4) as (row, column). A chain
                        // can therefore hold 4 to 12 tiles.
                        int nKey = (int)(sortTiles[0].m_nRow * TileMap.GetInstance().MapSize.x + nLeftCol);
                        Tile pLeft = layer.Tiles[nKey];
                        if (pLeft != null)
                        {
                            if (pLeft.isSameKind(sortTiles[0]))
                            {
                                chain.Add(pLeft);
                            }
                        }
                    }
                    
                    if (nDownRow >= nStartY)
                    {
                        int nKey = (int)(nDownRow * TileMap.GetInstance().MapSize.x + sortTiles[0].m_nCol);
                        Tile pDown = layer.Tiles[nKey];
                        if (pDown != null)
                        {
                            if (pDown.isSameKind(sortTiles[0]))
                            {
                                chain.Add(pDown);
                            }
                        }
                    }
                    //右侧
                    if (nRightCol < nEndX)
                    {
                        int nKey = (int)(sortTiles[1].m_nRow * TileMap.GetInstance().MapSize.x + nRightCol);
                        Tile pRight = layer.Tiles[nKey];
                        if (pRight != null)
                        {
                            if (pRight.isSameKind(sortTiles[1]))
                            {
                                chain.Add(pRight);
                            }
                        }
                    }
                    if (nDownRow >= nStartY)
                    {
                        int nKey = (int)(nDownRow * TileMap.GetInstance().MapSize.x + sortTiles[1].m_nCol);
                        Tile pDown = layer.Tiles[nKey];
                        if (pDown != null)
                        {
                            if (pDown.isSameKind(sortTiles[1]))
                            {
                                chain.Add(pDown);
                            }
                        }
                    }
                    if (nLeftCol >= nStartX)
                    {
                        int nKey = (int)(sortTiles[2].m_nRow * TileMap.GetInstance().MapSize.x + nLeftCol);	
                        Tile pLeft = layer.Tiles[nKey];
                        if (pLeft != null)
                        {
                            if (pLeft.isSameKind(sortTiles[2]))
                            {
                                chain.Add(pLeft);
                            }
                        }
                    }
                    if (nUpRow < nEndY)
                    {
                        int nKey = (int)(nUpRow * TileMap.GetInstance().MapSize.x + sortTiles[2].m_nCol);	
                        Tile pUp = layer.Tiles[nKey];
                        if (pUp != null)
                        {
                            if (pUp.isSameKind(sortTiles[2]))
                            {
                                chain.Add(pUp);
                            }
                        }
                    }
                    if (nRightCol < nEndX)
                    {
                        int nKey = (int)(sortTiles[3].m_nRow * TileMap.GetInstance().MapSize.x + nRightCol);	
                        Tile pRight = layer.Tiles[nKey];
                        if (pRight != null)
                        {
                            if (pRight.isSameKind(sortTiles[3]))
                            {
                                chain.Add(pRight);
                            }
                        }
                    }
                    if (nUpRow < nEndY)
                    {
                        int nKey = (int)(nUpRow * TileMap.GetInstance().MapSize.x + sortTiles[3].m_nCol);	
                        Tile pUp = layer.Tiles[nKey];
                        if (pUp != null)
                        {
                            if (pUp.isSameKind(sortTiles[3]))
                            {
                                chain.Add(pUp);
                            }
                        }
                    }
                    //奖励道具为T的话，与第二个位置交换
                    Tile pTile = chain[0];
                    if (pTile.m_enumPropType == enumPROPTYPE.PropType_T)
                    {
                        Tile pTileNext = chain[1];
                        chain[0] = pTileNext;
                        chain[1] = pTile;                        
                    }
                    return true;
                }
            }
            return false;
        }

        //判断是否为水平的
        private static bool isHorizontalNeighbors(ref List<Tile> chain)
        {
            // Compares the bounding box of the chain and returns true when the column span is
            // larger than the row span. A row of four at columns 2-5 gives 3 > 0, so true; a 2x2
            // square gives 1 > 1, so false, and any tie returns false.
            Tile pTile = chain[0];
            int minCol = pTile.m_nCol;
            int minRow = pTile.m_nRow;
            int maxCol = pTile.m_nCol;
            int maxRow = pTile.m_nRow;

            int size = chain.Count;
            for(int i = 1 ; i < size; i += 1 )
		    {
                pTile = chain[i];
                if (pTile.m_nCol < minCol)
                {
                    minCol = pTile.m_nCol;
                }
                if (pTile.m_nRow < minRow)
                {
                    minRow = pTile.m_nRow;
                }
                if (pTile.m_nCol > maxCol)
                {
                    maxCol = pTile.m_nCol;
                }
                if (pTile.m_nRow > maxRow)
                {
                    maxRow = pTile.m_nRow;
                }
            }
            if (maxCol - minCol > maxRow - minRow)
            {
                return true;//横着
            }
            return false;
        }


        /// <summary>
        /// Handles a chain whose first tag is "elem7". Every tile is marked stable and complete,
        /// gets remove type ALL and is queued for removal, then the first two entries drive the
        /// effect. This needs at least two entries.
        /// </summary>
        public static bool dealElem7Prop(ref List<Tile> chain, enumPROPTYPE enumPropType)
	    {
            // checkGrowJam gets a true second argument here, unlike the one-argument call in
            // rewardPropElems.
            SodaJamUtil.checkGrowJam(ref chain, true);
            int size = chain.Count;
            for (int i = 0; i < size; ++i)
            {
                Tile pTile = chain[i];
                pTile.m_bStableFlag = true;
                pTile.m_bMovePropElemComplete = true;
                pTile.m_nRemoveType = (int)(enumRemovePropElemType.EnumRPET_ALL);
                SodaUtil.markTileNeedRemove(ref pTile);

            }
            Tile firstTile = chain[0];
            Tile secondTile = chain[1];
		    if( enumPropType == enumPROPTYPE.PropType_5 )
		    {
                // A 5 reward plays two5Swap with the second tile as source; a T reward runs
                // twoTSwap with range 7, a 7x7 blast centred on the first tile.
                two5Swap(ref secondTile, ref firstTile);
                
			    return true;
		    }
		    else if( enumPropType == enumPROPTYPE.PropType_T )
		    {
                twoTSwap(ref secondTile, ref firstTile,7);

			    return true;
		    }
		    else if( enumPropType == enumPROPTYPE.PropType_4V || enumPropType == enumPROPTYPE.PropType_4H )
		    {
			    //横向排列奖励4V，否则4H
                bool bFlag = isHorizontalNeighbors(ref chain);
                if (bFlag)
                {
                    enumPropType = enumPROPTYPE.PropType_4V;
                }
                else
                {
                    enumPropType = enumPROPTYPE.PropType_4H;
                }
		    }
		    if( enumPropType != enumPROPTYPE.PropType_NULL)
		    { 
                // Any other non-NULL reward, 4V, 4H or fish, is given to every chain tile not on a
                // net key, and each is fired with SodaUtil.useProp. Tiles on a net key were
                // already queued above and get no prop.
                for (int i = 0; i < size; ++i)
                {
                    Tile pTile = chain[i];
                    int key = (int)(TileMap.GetInstance().MapSize.x * pTile.m_nRow + pTile.m_nCol);
                    bool bNeedRemoveNet = SodaUtil.isNetTileKey(key);
                    if (bNeedRemoveNet)
                    {
                        continue;
                    }
                    pTile.m_enumPropType = enumPropType;
                    SodaUtil.useProp(pTile);
                }
            }
            return true;
        }
	
	    //nPropIndex为该元素组奖励道具的位置
        public static void rewardPropElems(ref List<Tile> chain, bool bAutoMatch, int nPropIndex)
	    {
		    // Resets TileMap.m_fStableTime, then marks every chain tile unstable and not complete,
		    // with the drop-delay-scale remove type, before any branch runs. The tag of chain[0]
		    // alone decides the path. "elem7" chains take their reward type from chain[nPropIndex]
		    // and go to dealElem7Prop; all others go through the jam-fish and rainbow-cake checks
		    // and then merge into the reward tile.
		    TileMap.GetInstance().m_fStableTime = 0;
		    bool bIsLeftUFO = false;
		
            string chainTag = chain[0].m_strTag;
		    if( chainTag == "elem7" )
		    {
			    bIsLeftUFO = true;
		    }
		
            int size = chain.Count;
            for (int i = 0; i < size; ++i)
            {
                chain[i].m_bStableFlag = false;
                chain[i].m_bMovePropElemComplete = false;
                // Clearing m_bMovePropElemComplete also makes CheckAutoMatch skip these tiles
                // until a merge step sets it true again.
                chain[i].m_nRemoveType = (int)(enumRemovePropElemType.EnumRPET_DROP_DELAY_SCALE);
            }

            SodaJamUtil.checkGrowJam(ref chain);
            if (bIsLeftUFO)
            {
                enumPROPTYPE enumPropType = chain[nPropIndex].m_enumRewardPropType;
                if (bAutoMatch)
                {
                    dealElem7Prop(ref chain, enumPropType);
                }
                else
                {
                    // For a swap the elem7 effect waits Config.SWAPTIME, the length of the swap
                    // tween; for an auto-match it runs at once.
                    TileMap.GetInstance().delayDealElem7Prop(ref chain, enumPropType, Config.SWAPTIME);
                }
            }
            else
            {
                SodaJamUtil.checkJamFish(ref chain);
                SodaRainbowCakeUtil.checkRainbowCake(ref chain);
                dealRewardPropElemComb(bAutoMatch, ref chain, nPropIndex);
            }		
	    }

        public static void dealRewardPropElemComb(bool bAutoMatch, ref List<Tile> chain, int nPropIndex)
	    {
            // Schedules the create-item sound after 0.2s and shows a flash on every non-null chain
            // tile, each removed after 1s, then hands the chain to removePropElemComb.
            TileMap.GetInstance().delayPlayCreateItemSound(0.2f);
		    for(int i=0;i<  chain.Count; ++i)
		    {
			    if( chain[i] == null )
                {
				    continue;
                }            
                ParticleEffectObj pEffect = null;
			    if( bAutoMatch == false && i==0 )
			    {
    //position of special effect         
                    int nRow = chain[0].m_nRow;
                    int nCol = chain[0].m_nCol;
                    Vector2 vPosInWorldSpace = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
				
				    pEffect = ParticleEffectObj.CreateAndShow(vPosInWorldSpace, enumParticleEffectType.EnumPSEffectType_FLASHBG);
                   
			    }
			    else
			    {
				    pEffect = ParticleEffectObj.CreateAndShow(chain[i], enumParticleEffectType.EnumPSEffectType_FLASHBG);		
			    }
              	pEffect.delayRemoveEffect(1.0f);                           
            }
		    removePropElemComb(bAutoMatch, chain, nPropIndex);
        }
	
        public static void removePropElemComb(bool bAutoMatch, List<Tile> chain, int nPropIndex)
        {
            TileLayer netLayer = SodaUtil.getLayerByName("net");
            TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
		
		    //播放完二个虚道具变道具特效才comb等移动
            Tile pTileTarget = chain[nPropIndex];
            // If the reward tile is null, every other non-null tile is queued for removal in place
            // with no merge, and the method returns.
            if (pTileTarget == null) 
            { 
                CookieLog.Log("tileTarget = chain[0] ===== null");
                for (int i = 0; i < chain.Count; ++i)
                {
                    Tile pChainItem = chain[i];
                    if (pChainItem == null)
                    { 
                        CookieLog.Log("-----if(chainItem == null)------");
                        continue;
                    }
                    pChainItem.m_bPlayDelElemEffect = false;
                    pChainItem.m_bMovePropElemComplete = true;
                    pChainItem.m_bStableFlag = true;
                    SodaUtil.markTileNeedRemove(ref pChainItem);

                
                }
                return;
            }
            pTileTarget.m_bMovePropElemComplete = true;
            Vector3 vTargetPosInWorldSpace = pTileTarget.transform.position;
            // Auto-matches merge toward the target's current transform, while swaps use the world
            // position computed from its row and column.
            if (!bAutoMatch)
            {
                int nTargetRow = pTileTarget.m_nRow;
                int nTargetCol = pTileTarget.m_nCol;
                Vector2 vPosInWorldSpace = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nTargetCol, nTargetRow));
                vTargetPosInWorldSpace = new Vector3(vPosInWorldSpace.x, vPosInWorldSpace.y, 0);
            }
            //道具特效
            float fPropTime = 0.25f;
            int size = chain.Count;
            for (int i = 0; i < size; ++i)
            { 
                if( i == nPropIndex )
                {
                    continue;
                }
                Tile pChainItem = chain[i];
                if (pChainItem == null)
                {
                    CookieLog.Log("-----if(chainItem == null)------ ??");
                    continue;
                }
                int nChainRow = pChainItem.m_nRow;
                int nChainCol = pChainItem.m_nCol;
                int nChainKey = (int)(TileMap.GetInstance().MapSize.x * nChainRow + nChainCol);
                Tile netTile = netLayer.Tiles[nChainKey];
                Tile netTerrainTile = netTerrainLayer.Tiles[nChainKey];
                bool bIsUsageBottle = pChainItem.isBottleElem();	//未使用直接爆
                // Tiles that cannot slide are removed where they stand: bottles, tiles under net
                // or netTerrain, and tiles that already carry a prop. The rest slide to the target
                // over 0.25s and are queued for removal by setMovePropElemComplete when they
                // arrive.
                if (bIsUsageBottle || netTile != null || netTerrainTile != null || pChainItem.m_enumPropType != enumPROPTYPE.PropType_NULL)
                {
                    pChainItem.m_bEnableDelScale = true;
                    pChainItem.m_bMovePropElemComplete = true;
                    pChainItem.m_bStableFlag = true;
                    SodaUtil.markTileNeedRemove(ref pChainItem);
                }
                else
                {
                    LTDescr ltd =  LeanTween.move(pChainItem.gameObject, vTargetPosInWorldSpace, fPropTime); //move
                    ltd.setOnComplete(setMovePropElemComplete).setOnCompleteParam(pChainItem.gameObject);
                }        
            }
            // The target is queued at once without the delete-scale effect; its
            // m_enumRewardPropType was set by the caller before rewardPropElems ran.
            Tile pTargetTile = chain[nPropIndex];
            pTargetTile.m_bPlayDelElemEffect = false;
            pTargetTile.m_bEnableDelScale = false;
            pTargetTile.m_bStableFlag = true;
            pTargetTile.m_bMovePropElemComplete = true;
            SodaUtil.markTileNeedRemove(ref pTargetTile);
        }

        //道具块组合移动播放完毕后交付消除
        public static void setMovePropElemComplete(object obj)
        {
            // LeanTween completion callback: obj is the moved GameObject. If it or its Tile
            // component is missing nothing happens; otherwise the tile is marked complete and
            // stable and queued for removal.
            GameObject pTopRight = obj as GameObject;
            if (pTopRight == null) { return; }
		
		    Tile tile = pTopRight.GetComponent(typeof(Tile)) as Tile;
            if (tile == null) { return; }
		
		    tile.m_bPlayDelElemEffect = false;
		    tile.m_bMovePropElemComplete = true;
            tile.m_bStableFlag = true;
            SodaUtil.markTileNeedRemove(ref tile);
        }

        //特殊道具和道具的交换
        public static void useFishAndPropSwap(ref Tile srcTile, ref Tile desTile)
        {
		    // Slides both props to the midpoint between them over 0.25s. Only srcTile's tween has
		    // the callback, and it receives both tiles, so the combination fires once.
		    Vector3 pos1 = srcTile.gameObject.transform.position;
		    Vector3 pos2 = desTile.gameObject.transform.position;
		    Vector3 vTargetPos = (pos1 + pos2) / 2;
            srcTile.m_bStableFlag = false;
            desTile.m_bStableFlag = false;
            

            LTDescr ltd =  LeanTween.move(srcTile.gameObject, vTargetPos, 0.25f); //move
            LeanTween.move(desTile.gameObject, vTargetPos, 0.25f); //move
            object[] objs = { srcTile, desTile };
            ltd.setOnComplete(setFishAndPropSwapComplete).setOnCompleteParam(objs);        
	    }
        
        public static void setFishAndPropSwapComplete(object obj)
        {
            // Callback for useFishAndPropSwap: restores both stable flags and stops there if
            // either tile is gone. If either tile is on jam, both are flagged to grow jam and to
            // carry bee jam.
            object[] objs = obj as object[];
            Tile tile1 = objs[0] as Tile;
            Tile tile2 = objs[1] as Tile;
            if (tile1 != null)
            {
                tile1.m_bStableFlag = true;
            }
            if (tile2 != null)
            {
                tile2.m_bStableFlag = true;
            }
            if (tile1 == null || tile2 == null) { return; }
            //果冻处理
            bool bTile1Jam = SodaJamUtil.isJamGridByTile(tile1);
            bool bTile2Jam = SodaJamUtil.isJamGridByTile(tile2);
            if (bTile1Jam || bTile2Jam)
            {
                tile1.m_bNeedGrowJam = true;
                tile2.m_bNeedGrowJam = true;
                tile1.m_bJamBeeFlag = true;
                tile2.m_bJamBeeFlag = true;
            }
            string tile1Tag = tile1.gameObject.tag;//当前道具
            string tile2Tag = tile2.gameObject.tag;//目标块

            // The tag tests are independent ifs. A fish + T pair matches only the T test, while
            // fish + fish launches three fish through twoFishSwap and is the only pair not queued
            // for removal here.
            if (tile1Tag.Contains("_T") || tile2Tag.Contains("_T"))
            {
                fishAndTSwap(ref tile1, ref tile2);
            }
            if (tile1Tag.Contains("_4H") || tile2Tag.Contains("_4H"))
            {
                fishAnd4HSwap(ref tile1, ref tile2);
            }
            if (tile1Tag.Contains("_4V") || tile2Tag.Contains("_4V"))
            {
                fishAnd4VSwap(ref tile1, ref tile2);
            }
            bool bMarSwaped = false;
            if (tile1Tag.Contains("_fish") && tile2Tag.Contains("_fish"))
            {
                tile1.m_bSwap2FishFlag = true;
                tile2.m_bSwap2FishFlag = true;
                twoFishSwap(ref tile1, ref tile2);
                bMarSwaped = true;
            }
            if (!bMarSwaped)
            {
                SodaUtil.markTileNeedRemove(ref tile1);
                SodaUtil.markTileNeedRemove(ref tile2);
            }
        }

        //两个小飞鸟交换
        public static void twoFishSwap(ref Tile srcTile, ref Tile desTile)
        {
            // A third fish tile is fetched with SodaUtil.getTileByTag from desTile's tag, flagged
            // m_bGridElemFlag false and placed at desTile's cell offset by +0.5 on x and y. All
            // three are then launched with SodaUtil.useFish. Jam on either original tile gives all
            // three bee jam.
            string fishTag = desTile.tag;
            Tile fishTile = SodaUtil.getTileByTag(fishTag);
            fishTile.m_bGridElemFlag = false;
            Vector2 fishTargetPosInWorldSpace = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(desTile.m_nCol,desTile.m_nRow));
    
            fishTile.gameObject.transform.position = new Vector3(fishTargetPosInWorldSpace.x + 0.5f, fishTargetPosInWorldSpace.y + 0.5f, 0);

            Vector3 vStartPosInWorldSpace = srcTile.gameObject.transform.position;
		    Vector3 vTargetPosInWorldSpace = desTile.gameObject.transform.position;
		    Vector3 vEffectPosInWorldSpace = (vStartPosInWorldSpace + vTargetPosInWorldSpace)/2;
		    Vector2 v2EffectPosInWorldSpace = new Vector2(vEffectPosInWorldSpace.x, vEffectPosInWorldSpace.y);
            SodaUtil.useEffect(v2EffectPosInWorldSpace, enumParticleEffectType.EnumPSEffectType_CreateProp);
            bool bJamFlagSrc = SodaJamUtil.isJamGridByTile(srcTile);
            bool bJamFlagDes = SodaJamUtil.isJamGridByTile(desTile);
            if (bJamFlagSrc || bJamFlagDes)
            {
                srcTile.m_bJamBeeFlag = true;
                desTile.m_bJamBeeFlag = true;
                fishTile.m_bJamBeeFlag = true;
            }

            SodaUtil.useFish(srcTile);
            SodaUtil.useFish(desTile);
            SodaUtil.useFish(fishTile);
        }

        //小飞鸟和T
        public static void fishAndTSwap(ref Tile srcTile, ref Tile desTile)
        {
            // Sets the fish-prop time flag on TileMap and picks the fish of the pair by its
            // "_fish" tag, defaulting to srcTile. fishSelectRandomTile writes the chosen world
            // position into fishTargetPos, with the negation of m_bJamBeeFlag as its last
            // argument. A NULL result logs and returns with no flight.
            TileMap.GetInstance().m_bUseFishPropTime = true;
            Tile pFishTile = srcTile;
		    string srcTag = srcTile.gameObject.tag;
		    string desTag = desTile.gameObject.tag;
		    if( desTag.Contains("_fish") )
		    {
			    pFishTile = desTile;
		    }
        
            TileMap.GetInstance().m_bGridStableFlag = false;
            Vector3 fishTargetPos = new Vector3(0, 0, 0);

            enumTILETYPE enumTargetType = SodaUtil.fishSelectRandomTile(ref pFishTile, ref fishTargetPos, !pFishTile.m_bJamBeeFlag);

            if (enumTargetType == enumTILETYPE.TileType_NULL)
            {
                CookieLog.Log("---- useFishT --fishTarget==null?--error!----");
                return;
            }
		
		    Vector3 vStartPosInWorldSpace = pFishTile.transform.position;
		
		    // Flight time comes from SodaUtil.getFishFlyTime of the straight-line distance. The
		    // target marker, the flying effect and the path tween all use that same time.
		    float fDiff = Vector3.Distance(vStartPosInWorldSpace, fishTargetPos);
            float fFishTime = SodaUtil.getFishFlyTime(fDiff);
		    ParticleEffectObj pEffect = ParticleEffectObj.CreateAndShow(fishTargetPos, enumParticleEffectType.EnumPSEffectType_FishSel);
		    pEffect.delayRemoveEffect(fFishTime); 
            ParticleEffectObj pFishEffect = ParticleEffectObj.CreateAndShow(pFishTile, enumParticleEffectType.EnumPSEffectType_FISHFLY_T);
		    GameObject pFishNode = pFishEffect.getEffectGO();
            pFishEffect.delayRemoveEffect(fFishTime); 
            if (pFishTile.m_bJamBeeFlag)
            {
                SodaJamUtil.addBeeJamToTile(pFishEffect);
            }

            LTBezierPath pPath = SodaUtil.getFishFlyPath(vStartPosInWorldSpace, fishTargetPos);
            LTDescr pMoveTo = LeanTween.move(pFishNode, pPath.pts, fFishTime).setOrientToPath2d(true); //move  
            // FISHTARGETINFO carries the target world position and whether this fish spreads jam,
            // because the landing callback receives only this object array.
            FISHTARGETINFO fishTargetInfo = new FISHTARGETINFO();
            fishTargetInfo.pos = fishTargetPos;
            fishTargetInfo.bJamFish = pFishTile.m_bNeedGrowJam;
            object[] objs = { fishTargetInfo };
            pMoveTo.setOnComplete(setUseFishTComplete).setOnCompleteParam(objs);
        }
        public static void setUseFishTComplete(object obj)
        {
            // Landing blast for fish + T. The target world position is turned back into a grid
            // index, the target cell is reset and a 3x3 area around it is cleared, with cells
            // outside the sub-board skipped. At the sub-board's first row in a middle column only
            // 2 rows x 3 columns = 6 cells are hit.
            AudioManager.instance.PlayBombSound();
            object[] objs = obj as object[];
            FISHTARGETINFO fishTargetInfo = objs[0] as FISHTARGETINFO;
            Vector2 fishTargetPosInGridIndex = SodaUtil.TransformPositionToGridIndex(fishTargetInfo.pos);//水平 垂直 序号
            int nRow = (int)fishTargetPosInGridIndex.y;
            int nCol = (int)fishTargetPosInGridIndex.x;
            int nkey = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol);
            SodaUtil.resetFishTargetGrid(nkey);
            bool bFlagJam = SodaJamUtil.isJamGrid(nkey);
            Vector2 vCenterPosInWorldSpace = new Vector2(fishTargetInfo.pos.x, fishTargetInfo.pos.y);
            SodaUtil.useEffect(vCenterPosInWorldSpace, enumParticleEffectType.EnumPSEffectType_BOMBT1);

            //3*3爆炸消除
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nStartY = TileMap.GetInstance().getSubBoardStartY();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();
            int nEndY = TileMap.GetInstance().getSubBoardEndY();
            for (int i = -1; i <= 1; ++i)
            {
                int nChainRow = nRow + i;	//Y-行
                if (nChainRow < nStartY || nChainRow > nEndY - 1)
                {
                    continue;
                }
                for (int j = -1; j <= 1; ++j)
                {
                    int nChainCol = nCol + j;	//X-列
                    if (nChainCol < nStartX || nChainCol > nEndX - 1)
                    {
                        continue;
                    }
                    int key = (int)(TileMap.GetInstance().MapSize.x * nChainRow + nChainCol);                    
                    Tile pTile = elemLayer.Tiles[key];
                    if (pTile != null)
                    {
                        // PropType_2T tiles are skipped entirely, with no jam and no removal call.
                        // Plain elements get remove type 3 and props keep theirs.
                        // useRemovePropInKey(key, true) runs even when the elem layer is empty at
                        // that cell.
                        if (pTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                        {
                            continue;
                        }
                        else if (pTile.m_enumPropType == enumPROPTYPE.PropType_NULL)
                        {
                            pTile.m_nRemoveType = 0x3;
                        }
                    }
                    
                    // Jam grows in every hit cell when the fish carried jam or when the target
                    // cell itself was jam.
                    if (fishTargetInfo.bJamFish || bFlagJam)
                    {
                        SodaJamUtil.delayGrowJam(key, 0.1f);
                    }
                    SodaUtil.useRemovePropInKey(key, true);
                }
            }
            
            TileMap.GetInstance().m_bUseFishPropTime = false;
            TileMap.GetInstance().m_fStableTime = 0;
        }

        //小飞鸟和4V
        public static void fishAnd4VSwap(ref Tile srcTile, ref Tile desTile)
        {
            // Same launch sequence as fishAndTSwap, but with the HV flight effect and
            // setUseFishVComplete as the landing callback.
            TileMap.GetInstance().m_bUseFishPropTime = true;
            Tile pFishTile = srcTile;
            string srcTag = srcTile.gameObject.tag;
            string desTag = desTile.gameObject.tag;
            if (desTag.Contains("_fish"))
            {
                pFishTile = desTile;
            }
            //小飞鸟
            TileMap.GetInstance().m_bGridStableFlag = false;           
            Vector3 fishTargetPos = new Vector3(0, 0, 0);
            enumTILETYPE enumTargetType = SodaUtil.fishSelectRandomTile(ref pFishTile, ref fishTargetPos, !pFishTile.m_bJamBeeFlag);

            if (enumTargetType == enumTILETYPE.TileType_NULL)
            {
                CookieLog.Log("---- useFish4V --fishTarget==null?--error!----");
                return;
            }

		    Vector3 vStartPosInWorldSpace = pFishTile.transform.position;
		
		    float fDiff = Vector3.Distance(vStartPosInWorldSpace, fishTargetPos);
		    float fFishTime = SodaUtil.getFishFlyTime(fDiff);       
		    ParticleEffectObj pEffect = ParticleEffectObj.CreateAndShow(fishTargetPos, enumParticleEffectType.EnumPSEffectType_FishSel);
		    pEffect.delayRemoveEffect(fFishTime);
            ParticleEffectObj pFishEffect = ParticleEffectObj.CreateAndShow(pFishTile, enumParticleEffectType.EnumPSEffectType_FISHFLY_HV);
            pFishEffect.delayRemoveEffect(fFishTime);
            if (pFishTile.m_bJamBeeFlag)
            {
                SodaJamUtil.addBeeJamToTile(pFishEffect);
            }
            GameObject pFishNode = pFishEffect.getEffectGO();

		    
            
            LTBezierPath pPath = SodaUtil.getFishFlyPath(vStartPosInWorldSpace, fishTargetPos);
            LTDescr pMoveTo = LeanTween.move(pFishNode, pPath.pts, fFishTime).setOrientToPath2d(true); //move  
            FISHTARGETINFO fishTargetInfo = new FISHTARGETINFO();
            fishTargetInfo.pos = fishTargetPos;
            fishTargetInfo.bJamFish = pFishTile.m_bNeedGrowJam;
            object[] objs = { fishTargetInfo };
            pMoveTo.setOnComplete(setUseFishVComplete).setOnCompleteParam(objs);
          
        }
        public static void setUseFishVComplete(object obj)
        {
            // Clears the target's whole column, using a clamped grid index. First it goes from the
            // target row toward nStartY, including the target, then from the next row toward
            // nEndY.
            AudioManager.instance.PlayLineBlastSound();
            object[] objs = obj as object[];
            FISHTARGETINFO fishTargetInfo = objs[0] as FISHTARGETINFO;
            Vector2 fishTargetPosInGridIndex = SodaUtil.TransformPositionToGridIndex(fishTargetInfo.pos);//水平 垂直 序号
            fishTargetPosInGridIndex = SodaUtil.ClampGridIndex(fishTargetPosInGridIndex);
            int nRow = (int)fishTargetPosInGridIndex.y;
            int nCol = (int)fishTargetPosInGridIndex.x;
            Vector2 vCenterPosInWorldSpace = new Vector2(fishTargetInfo.pos.x, fishTargetInfo.pos.y);
            SodaUtil.useEffect(vCenterPosInWorldSpace, enumParticleEffectType.EnumPSEffectType_EFFECT4V);
            int nkey = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol);
            SodaUtil.resetFishTargetGrid(nkey);
            bool bFlagJam = SodaJamUtil.isJamGrid(nkey);
            //双向消除
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartY = TileMap.GetInstance().getSubBoardStartY();
            int nEndY = TileMap.GetInstance().getSubBoardEndY();

            for (int i = nRow; i >= nStartY; --i)
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * i + nCol);
                bool bIsPretzelKey = SodaPretzelUtil.isNoNetPretzelKey(key);
                Tile pTile = elemLayer.Tiles[key];
                if (pTile != null)
                {
                    if (pTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                    {
                        continue;
                    }
                    else if (pTile.m_enumPropType == enumPROPTYPE.PropType_NULL)
                    {
                        pTile.m_nRemoveType = 0x3;
                    }
                }
                if (fishTargetInfo.bJamFish || bFlagJam)
                {
                    SodaJamUtil.delayGrowJam(key, 0.1f);
                }
                SodaUtil.useRemovePropInKey(key, false);
                // Each direction stops after processing a cell that isNoNetPretzelKey reports, so
                // the pretzel itself is hit but the cells beyond it are not. A 2T cell's continue
                // also skips this check.
                if (bIsPretzelKey)
                    break;
            }
            for (int i = nRow + 1; i < nEndY; ++i)
            {
                int key =(int)(TileMap.GetInstance().MapSize.x * i + nCol);
                bool bIsPretzelKey = SodaPretzelUtil.isNoNetPretzelKey(key);
                Tile pTile = elemLayer.Tiles[key];
                if (pTile != null)
                {
                    if (pTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                    {
                        continue;
                    }
                    else if (pTile.m_enumPropType == enumPROPTYPE.PropType_NULL)
                    {
                        pTile.m_nRemoveType = 0x3;
                    }
                }
                if (fishTargetInfo.bJamFish || bFlagJam)
                {
                    SodaJamUtil.delayGrowJam(key, 0.1f);
                }
                SodaUtil.useRemovePropInKey(key, false);
                if (bIsPretzelKey)
                    break;
               
            }

            TileMap.GetInstance().m_bUseFishPropTime = false;
            TileMap.GetInstance().m_fStableTime = 0;
        }

        //小飞鸟和4H
        public static void fishAnd4HSwap(ref Tile srcTile, ref Tile desTile)
        {
            // Same launch sequence as fishAnd4VSwap, landing in setUseFishHComplete.
            TileMap.GetInstance().m_bUseFishPropTime = true;
            Tile pFishTile = srcTile;
            string srcTag = srcTile.gameObject.tag;
            string desTag = desTile.gameObject.tag;
            if (desTag.Contains("_fish"))
            {
                pFishTile = desTile;
            }
		    //小飞鸟
            TileMap.GetInstance().m_bGridStableFlag = false;

            Vector3 fishTargetPos = new Vector3(0, 0, 0);
            enumTILETYPE enumTargetType = SodaUtil.fishSelectRandomTile(ref pFishTile, ref fishTargetPos, !pFishTile.m_bJamBeeFlag);

            if (enumTargetType == enumTILETYPE.TileType_NULL)
            {
                CookieLog.Log("---- useFish4H --fishTarget==null?--error!----");
                return;
            }
		
		    Vector3 vStartPosInWorldSpace = pFishTile.transform.position;
		    float fDiff = Vector3.Distance(vStartPosInWorldSpace, fishTargetPos);
		    float fFishTime = SodaUtil.getFishFlyTime(fDiff);
		
		    ParticleEffectObj pEffect = ParticleEffectObj.CreateAndShow(fishTargetPos, enumParticleEffectType.EnumPSEffectType_FishSel);
		    pEffect.delayRemoveEffect(fFishTime);
            ParticleEffectObj pFishEffect = ParticleEffectObj.CreateAndShow(pFishTile, enumParticleEffectType.EnumPSEffectType_FISHFLY_HV);
                  
            pFishEffect.delayRemoveEffect(fFishTime);
            if (pFishTile.m_bJamBeeFlag)
            {
                SodaJamUtil.addBeeJamToTile(pFishEffect);
            }
            GameObject pFishNode = pFishEffect.getEffectGO();


            LTBezierPath pPath = SodaUtil.getFishFlyPath(vStartPosInWorldSpace, fishTargetPos);
            LTDescr pMoveTo = LeanTween.move(pFishNode, pPath.pts, fFishTime).setOrientToPath2d(true); //move  
            FISHTARGETINFO fishTargetInfo = new FISHTARGETINFO();
            fishTargetInfo.pos = fishTargetPos;
            fishTargetInfo.bJamFish = pFishTile.m_bNeedGrowJam;
            object[] objs = { fishTargetInfo };
            pMoveTo.setOnComplete(setUseFishHComplete).setOnCompleteParam(objs);
              
        }
        public static void setUseFishHComplete(object obj)
        {
            // Row form of setUseFishVComplete: from the target column toward nStartX, then from
            // the next column toward nEndX. It applies the same 2T, jam and pretzel-stop rules.
            AudioManager.instance.PlayLineBlastSound();
            object[] objs = obj as object[];
            FISHTARGETINFO fishTargetInfo = objs[0] as FISHTARGETINFO;
            Vector2 fishTargetPosInGridIndex = SodaUtil.TransformPositionToGridIndex(fishTargetInfo.pos);//水平 垂直 序号
            int nRow = (int)fishTargetPosInGridIndex.y;
            int nCol = (int)fishTargetPosInGridIndex.x;
            Vector2 vCenterPosInWorldSpace = new Vector2(fishTargetInfo.pos.x, fishTargetInfo.pos.y);
            SodaUtil.useEffect(vCenterPosInWorldSpace, enumParticleEffectType.EnumPSEffectType_EFFECT4H);
            int nkey = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol);
            SodaUtil.resetFishTargetGrid(nkey);
            bool bFlagJam = SodaJamUtil.isJamGrid(nkey);
            //双向消除
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();

            for (int i = nCol; i >= nStartX; --i)
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * nRow + i);
                bool bIsPretzelKey = SodaPretzelUtil.isNoNetPretzelKey(key);
                Tile pTile = elemLayer.Tiles[key];
                if (pTile != null)
                {
                    if (pTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                    {
                        continue;
                    }
                    else if (pTile.m_enumPropType == enumPROPTYPE.PropType_NULL)
                    {
                        pTile.m_nRemoveType = 0x3;
                    }
                }
                if (fishTargetInfo.bJamFish || bFlagJam)
                {
                    SodaJamUtil.delayGrowJam(key, 0.1f);
                }
                SodaUtil.useRemovePropInKey(key, false);
                if (bIsPretzelKey)
                    break;
                 
            
            }
            for (int i = nCol + 1; i < nEndX; ++i)
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * nRow + i);
                bool bIsPretzelKey = SodaPretzelUtil.isNoNetPretzelKey(key);
                Tile pTile = elemLayer.Tiles[key];

                if (pTile != null)
                {
                    if (pTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                    {
                        continue;
                    }
                    else if (pTile.m_enumPropType == enumPROPTYPE.PropType_NULL)
                    {
                        pTile.m_nRemoveType = 0x3;
                    }
                }
                if (fishTargetInfo.bJamFish || bFlagJam)
                {
                    SodaJamUtil.delayGrowJam(key, 0.1f);
                }
               
                SodaUtil.useRemovePropInKey(key, false);
                if (bIsPretzelKey)
                    break;
            }
            TileMap.GetInstance().m_bUseFishPropTime = false;
            TileMap.GetInstance().m_fStableTime = 0;
        }

        //小飞鸟与5消处理逻辑
        public static void fishAnd5Swap(ref Tile srcTile, ref Tile desTile)
        {
           
            // Puts the tile whose m_strTag is exactly "elem_5" first for useProp5AndOtherPropSwap;
            // with any other source tag, desTile is taken as the 5.
            if (srcTile.m_strTag == "elem_5")
            { 
                useProp5AndOtherPropSwap(ref srcTile, ref desTile);
            }
            else
            {
                useProp5AndOtherPropSwap(ref desTile, ref srcTile);
            }
        }


        //4h和4v火箭
        public static void swap4HV(ref Tile srcTile, ref Tile desTile)
        {
            // Used for 4V+4H, 4V+4V and 4H+4H alike. The two tiles trade screen positions over
            // 0.25s with no memory swap, and srcTile's tween fires setSwap4HVComplete with both
            // tiles.
            Vector3 pos1 = srcTile.gameObject.transform.position;
            Vector3 pos2 = desTile.gameObject.transform.position;
            Vector3 vTargetPos = (pos1 + pos2) / 2;
            srcTile.m_bStableFlag = false;
            desTile.m_bStableFlag = false;
            //two tiles swap position
            LTDescr ltd = LeanTween.move(srcTile.gameObject, pos2, 0.25f); 
            LeanTween.move(desTile.gameObject, pos1, 0.25f); 
			
            object[] objs = { srcTile, desTile };
            ltd.setOnComplete(setSwap4HVComplete).setOnCompleteParam(objs);
        }
        /// <summary>
        /// Restores both stable flags and runs the cross blast only when both tiles are still
        /// present.
        /// </summary>
        public static void setSwap4HVComplete(object obj)
        {
            object[] objs = obj as object[];
            Tile tile1 = objs[0] as Tile;
            Tile tile2 = objs[1] as Tile;
            if (tile1 != null)
            {
                tile1.m_bStableFlag = true;
            }
            if (tile2 != null)
            {
                tile2.m_bStableFlag = true;
            }
            if (tile1 != null && tile2 != null)
            {
                swap4Vand4H(ref tile1, ref tile2);
            }
        }
        private static void swap4Vand4H(ref Tile srcTile, ref Tile desTile)
        {
            // Cross blast centred on desTile's cell. The column is cleared from the centre toward
            // nStartY and from the next row toward nEndY, then the row from the cells beside the
            // centre outward, so the centre is handled once. For desTile at row 4, column 4 of a
            // 9x9 sub-board, 9 + 8 = 17 cells are visited unless an arm stops early.
            AudioManager.instance.PlayCrossLineBlastSound();
            SodaUtil.useEffect(srcTile, enumParticleEffectType.EnumPSEffectType_EFFECT4HV);
			 //原地爆炸
            srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;

            int nRow = desTile.m_nRow;
            int nCol = desTile.m_nCol;
            int nkey = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol);
            SodaJamUtil.checkJamGridProp4Vand4H(nkey);
            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nStartY = TileMap.GetInstance().getSubBoardStartY();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();
            int nEndY = TileMap.GetInstance().getSubBoardEndY();

            for (int i = nRow; i >= nStartY; --i)
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * i + nCol);
                // SodaUtil.dealNeedRemoveElem decides per cell: 2 stops that arm, and 1 or any
                // other value moves on to the next cell.
                int nRet = SodaUtil.dealNeedRemoveElem(key);
                if (nRet == 1)
                {
                    continue;
                }
                else if (nRet == 2)
                {
                    break;
                }
            }
            for (int i = nRow+1; i < nEndY; ++i)
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * i + nCol);
                int nRet = SodaUtil.dealNeedRemoveElem(key);
                if (nRet == 1)
                {
                    continue;
                }
                else if (nRet == 2)
                {
                    break;
                }
            }
            for (int i = nCol - 1; i >= nStartX; --i)
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * nRow + i);
                int nRet = SodaUtil.dealNeedRemoveElem(key);
                if (nRet == 1)
                {
                    continue;
                }
                else if (nRet == 2)
                {
                    break;
                }
            }
            for (int i = nCol + 1; i < nEndX; ++i)
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * nRow + i);
                int nRet = SodaUtil.dealNeedRemoveElem(key);
                if (nRet == 1)
                {
                    continue;
                }
                else if (nRet == 2)
                {
                    break;
                }            
            }
            // Both prop objects are removed directly with TileMap.removeTile rather than queued.
            TileMap.GetInstance().removeTile(srcTile.gameObject);
            TileMap.GetInstance().removeTile(desTile.gameObject);
        }
  
        /// <summary>
        /// Two 4V props, like two 4H props below, use the same cross blast as a 4V/4H pair.
        /// </summary>
        private static void two4VSwap(ref Tile srcTile, ref Tile desTile)
        {
            swap4HV(ref srcTile, ref desTile);
        }
        private static void two4HSwap(ref Tile srcTile, ref Tile desTile)
        {
            swap4HV(ref srcTile, ref desTile);
        }

        //4HV和T交换
        public static void use4HVAndTSwap(ref Tile srcTile, ref Tile desTile)
        {
            // Both tiles slide to their midpoint over 0.25s. srcTile's tween fires
            // set4HVAndTSwapComplete, which runs swap4VandT only when both tiles are present.
            Vector3 pos1 = srcTile.gameObject.transform.position;
            Vector3 pos2 = desTile.gameObject.transform.position;
            Vector3 vTargetPos = (pos1 + pos2) / 2;
            srcTile.m_bStableFlag = false;
            desTile.m_bStableFlag = false;
            LTDescr ltd = LeanTween.move(srcTile.gameObject, vTargetPos, 0.25f); //move
            LeanTween.move(desTile.gameObject, vTargetPos, 0.25f); //move
            object[] objs = { srcTile, desTile };
            ltd.setOnComplete(set4HVAndTSwapComplete).setOnCompleteParam(objs);
        }
        public static void set4HVAndTSwapComplete(object obj)
        {
             object[] objs = obj as object[];
            Tile tile1 = objs[0] as Tile;
            Tile tile2 = objs[1] as Tile;
            if (tile1 != null)
            {
                tile1.m_bStableFlag = true;
            }
            if (tile2 != null)
            {
                tile2.m_bStableFlag = true;
            }
            if (tile1 != null && tile2 != null)
            {
                swap4VandT(ref tile1, ref tile2);
            }
        }
        /// <summary>
        /// 4H with T runs exactly the 4V code; the blast does not depend on which line prop was
        /// involved.
        /// </summary>
        public static void swap4HandT(ref Tile srcTile, ref Tile desTile)
        {
            swap4VandT(ref srcTile, ref desTile);
        }
        //交换后播放4HV_T特效，消除3行3列
        public static void swap4VandT(ref Tile srcTile, ref Tile desTile)
        {
            // Clears three full columns and three full rows centred on desTile's cell, clipped to
            // the sub-board. Each direction stops after a no-net pretzel.
            AudioManager.instance.PlayCrossLineBlastSound();
		    int nCol = desTile.m_nCol;
            int nRow = desTile.m_nRow;
		    
            Vector2 effectPos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
            SodaUtil.useEffect(effectPos, enumParticleEffectType.EnumPSEffectType_EFFECT4HV_T);
		    //果冻检查
		    int tKey = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol);
            SodaJamUtil.checkJamGridProp4HVandT(tKey);
		    //renew the removeFlag
            srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            int nCurRow = desTile.m_nRow;
            int nCurCol = desTile.m_nCol;
            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nStartY = TileMap.GetInstance().getSubBoardStartY();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();
            int nEndY = TileMap.GetInstance().getSubBoardEndY();

            // The row pass starts beside the centre column, so cells of the centre column are
            // visited only by the column pass.
            for (int i = -1; i <= 1; ++i)
            { 
                //左右一列
                int nChainCol = nCurCol + i;
                if (nChainCol < nStartX || nChainCol > nEndX - 1)
                {
                    continue;
                }
                for (int curRow = nCurRow; curRow >= nStartY; curRow--)
                {
                    int key = (int)(TileMap.GetInstance().MapSize.x * curRow + nChainCol);
                    bool bIsPretzelKey = SodaPretzelUtil.isNoNetPretzelKey(key);
                    Tile pTile = elemLayer.Tiles[key];
                    Tile transTile = transLayer.Tiles[key];
                    // A cell with a trans tile keeps its elem's remove type; other elems get type
                    // 3. useRemovePropInKey(key, true) runs for every visited cell either way.
                    if (pTile != null && transTile == null)
                    {
                        pTile.m_nRemoveType = 0x3;
                    }
                    SodaUtil.useRemovePropInKey(key, true);
                    if (bIsPretzelKey)
                        break;
                }
                for (int curRow = nCurRow + 1; curRow < nEndY; curRow ++)
                {
                    int key = (int)(TileMap.GetInstance().MapSize.x * curRow + nChainCol);
                    bool bIsPretzelKey = SodaPretzelUtil.isNoNetPretzelKey(key);
                    Tile pTile = elemLayer.Tiles[key];
                    Tile transTile = transLayer.Tiles[key];
                    if (pTile != null && transTile == null)
                    {
                        pTile.m_nRemoveType = 0x3;
                    }
                    SodaUtil.useRemovePropInKey(key, true);
                    if (bIsPretzelKey)
                        break;
                }
            }
            //上下侧3行
            for (int i = -1; i <= 1; ++i)
            {
                int nChainRow = nCurRow + i;	//Y-行
                if (nChainRow < nStartY || nChainRow > nEndY - 1)
                {
                    continue;
                }
                for (int curCol = nCurCol-1; curCol >= nStartX; curCol--)
                {
                   
                    int key = (int)(TileMap.GetInstance().MapSize.x * nChainRow + curCol);
                    bool bIsPretzelKey = SodaPretzelUtil.isNoNetPretzelKey(key);
                    Tile pTile = elemLayer.Tiles[key];
                    Tile transTile = transLayer.Tiles[key];
                    if (pTile != null && transTile == null)
                    {
                        pTile.m_nRemoveType = 0x3;
                    }
                    SodaUtil.useRemovePropInKey(key, true);
                    if (bIsPretzelKey)
                        break;
                }
                for (int curCol = nCurCol + 1; curCol < nEndX; ++curCol)
                {                   
                    int key = (int)(TileMap.GetInstance().MapSize.x * nChainRow + curCol);
                    bool bIsPretzelKey = SodaPretzelUtil.isNoNetPretzelKey(key);
                    Tile pTile = elemLayer.Tiles[key];
                    Tile transTile = transLayer.Tiles[key];
                    if (pTile != null && transTile == null)
                    {
                        pTile.m_nRemoveType = 0x3;
                    }
                    SodaUtil.useRemovePropInKey(key, true);
                    if (bIsPretzelKey)
                        break;
                }
            }	
	    }
        //两T交换
        public static void useTwoBombTSwap(ref Tile srcTile, ref Tile desTile)
        {
            // Same midpoint slide, landing in setTwoBombTSwapComplete. That callback plays the
            // colour-bomb sound even if a tile is gone and runs twoTSwap with the default range of
            // 5.
            Vector3 pos1 = srcTile.gameObject.transform.position;
            Vector3 pos2 = desTile.gameObject.transform.position;
            Vector3 vTargetPos = (pos1 + pos2) / 2;
            srcTile.m_bStableFlag = false;
            desTile.m_bStableFlag = false;
            LTDescr ltd = LeanTween.move(srcTile.gameObject, vTargetPos, 0.25f); //move
            LeanTween.move(desTile.gameObject, vTargetPos, 0.25f); //move
            object[] objs = { srcTile, desTile };
            ltd.setOnComplete(setTwoBombTSwapComplete).setOnCompleteParam(objs);
        }
        public static void setTwoBombTSwapComplete(object obj)
        {
             object[] objs = obj as object[];
            Tile tile1 = objs[0] as Tile;
            Tile tile2 = objs[1] as Tile;
            if (tile1 != null)
            {
                tile1.m_bStableFlag = true;
            }
            if (tile2 != null)
            {
                tile2.m_bStableFlag = true;
            }
           
            AudioManager.instance.PlayColorBombSound();
            if (tile1 != null && tile2 != null)
            {
                twoTSwap(ref tile1, ref tile2);
            }
        }
        public static void twoTSwap(ref Tile srcTile, ref Tile desTile)
        {
            // Default blast for two Ts: range 5, a 5x5 square around desTile.
            twoTSwap(ref srcTile, ref desTile, 5);
        }
        //可用作7消的最终逻辑
        public static void twoTSwap(ref Tile srcTile, ref Tile desTile,int nBombRange)
        {
            
            // srcTile loses its prop, and desTile is re-marked as a T with m_bSwap2BombFlag; the
            // blast is centred on desTile. The radius is (range - 1) / 2, so range 5 gives radius
            // 2 (5x5) and range 7 from dealElem7Prop gives radius 3 (7x7). Cells outside the
            // sub-board are skipped.
            srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            desTile.m_enumPropType = enumPROPTYPE.PropType_T;
            desTile.m_bSwap2BombFlag = true;
            //超级炸弹特效
            SodaUtil.useEffect(desTile, enumParticleEffectType.EnumPSEffectType_EFFECT_SUPERBOMB);
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nStartY = TileMap.GetInstance().getSubBoardStartY();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();
            int nEndY = TileMap.GetInstance().getSubBoardEndY();                    
            //果冻检查
            int nCurKey = (int)(TileMap.GetInstance().MapSize.x * desTile.m_nRow + desTile.m_nCol);
            SodaJamUtil.checkJamGridPropT(nCurKey, nBombRange);
            int nBombRadius = (nBombRange - 1) / 2;
            for (int i = -nBombRadius; i <= nBombRadius; ++i)
            {
                int nChainRow = desTile.m_nRow + i;	//Y-行
                if (nChainRow < nStartY || nChainRow > nEndY - 1)
                {
                    continue;
                }            
		        for (int j = -nBombRadius; j <= nBombRadius; ++j)
                {
                    int nChainCol = desTile.m_nCol + j;
                    if (nChainCol < nStartX || nChainCol > nEndX - 1)
                    {
                        continue;
                    }                
                    int nkey = (int)(TileMap.GetInstance().MapSize.x * nChainRow + nChainCol);
                    Tile pTile = elemLayer.Tiles[nkey];
                    // A cell is left untouched when checkNeedRemoveUFOprop reports it or when it
                    // holds a 2T. Otherwise any elem gets remove type 3 and
                    // useRemovePropInKey(key, true) runs.
                    bool bCritical = SodaUtil.checkNeedRemoveUFOprop(pTile);
                    if (bCritical)
                    {
                        continue;
                    }
                    if (pTile != null)
                    {
                        if (pTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                        {
                            continue;
                        }
                        pTile.m_nRemoveType = 0x3;
                    }
                
                    SodaUtil.useRemovePropInKey(nkey, true);
                }
            }		
        }

        public static void swap4Hand5(ref Tile srcTile, ref Tile desTile)
        {
            swap4Vand5(ref srcTile, ref desTile);
        }
        /// <summary>
        /// Orders the pair so the tile tagged exactly "elem_5" comes first for
        /// useProp5AndOtherPropSwap. 4H+5 arrives here through swap4Hand5, and swapTand5 below
        /// makes the same test.
        /// </summary>
        public static void swap4Vand5(ref Tile srcTile, ref Tile desTile)
        {

            if (srcTile.m_strTag == "elem_5")
            {
                useProp5AndOtherPropSwap(ref srcTile, ref desTile);
            }
            else
            {
                useProp5AndOtherPropSwap(ref desTile, ref srcTile);
            }            
        }
        public static void swapTand5(ref Tile srcTile, ref Tile desTile)
        {

            if (srcTile.m_strTag == "elem_5")
            {
                useProp5AndOtherPropSwap(ref srcTile, ref desTile);
            }
            else
            {
                useProp5AndOtherPropSwap(ref desTile, ref srcTile);
            }
        }
	
	    //道具5和道具5交换，从中心向外逐圈消除
        public static void two5Swap(ref Tile srcTile, ref Tile desTile)
        {
           
		    //播放音效
            TileMap.GetInstance().delayPlayTwoUFOBlastSound(0.7f);
		    //播放旋转彩屏特效
            SodaUtil.useEffect(desTile, enumParticleEffectType.EnumPSEffectType_EFFECTSWAPTWO5);
            // Both 5s lose their props and are queued for removal at once.
            srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
		    SodaUtil.markTileNeedRemove(ref srcTile);
            SodaUtil.markTileNeedRemove(ref desTile);

		    int nKeyLeft = (int)(TileMap.GetInstance().MapSize.x * srcTile.m_nRow + srcTile.m_nCol);
            int nKeyRight = (int)(TileMap.GetInstance().MapSize.x * desTile.m_nRow + desTile.m_nCol);
            // If exactly one of the two cells can infect jam, jam grows into the other after
            // 0.15s. If either can, m_bSwapJamProp5 is set, and the ring sweep then grows jam into
            // each cell where isCanGrowJam holds.
            bool bLeft = SodaJamUtil.isCanInfectJamGrid(nKeyLeft);

            bool bRight = SodaJamUtil.isCanInfectJamGrid(nKeyRight);
		    if( bLeft || bRight ) 
		    {
                if (!bLeft && bRight)
                {
                    SodaJamUtil.delayGrowJam(nKeyLeft, 0.15f);
                }
                if (bLeft && !bRight)
                {
                    SodaJamUtil.delayGrowJam(nKeyRight, 0.15f);
                }
                TileMap.GetInstance().m_bSwapJamProp5 = true;
            }
		
		    // m_bTwoProp5Time is cleared in handleCircleRemoveElem once the next radius would pass
		    // the largest one. The first ring, radius 1 around desTile, is handed to
		    // handleProp55Timer with a 0.7s delay, matching the sound delay.
		    TileMap.GetInstance().m_bTwoProp5Time = true;
		
		    int nRadius = 1;
		    TileMap.GetInstance().handleProp55Timer(0.7f, nRadius, desTile.m_nCol, desTile.m_nRow);	
        }
        public static void handleCircleRemoveElem(int nRadius,int x0, int y0)
        {
            // Clears one square ring: the cells whose column or row is exactly nRadius from (x0,
            // y0), clipped to the sub-board. Radius 1 covers the 8 neighbours, and radius 2 the 16
            // cells around them.
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer cocLayer = SodaUtil.getLayerByName("coc");
            TileLayer iceLayer = SodaUtil.getLayerByName("ice");
            TileLayer netLayer = SodaUtil.getLayerByName("net");
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
            TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nStartY = TileMap.GetInstance().getSubBoardStartY();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();
            int nEndY = TileMap.GetInstance().getSubBoardEndY();

            for (int curRow = y0 - nRadius; curRow <= y0 + nRadius; ++curRow)
            {
                for (int curCol = x0 - nRadius; curCol <= x0 + nRadius; ++curCol)
                {
                    bool bDis1 = System.Math.Abs(curCol - x0) == nRadius;
                    bool bDis2 = System.Math.Abs(curRow - y0) == nRadius;
                    if (!(bDis1 || bDis2))
                    {
                        continue;
                    }
                    if (curCol < nStartX)
                    {
                        continue;
                    }
                    if (curCol > nEndX - 1)
                    { 
                        continue;
                    }
                    if (curRow < nStartY)
                    {
                        continue;
                    }
                    if (curRow > nEndY - 1)
                    {
                        continue;
                    }

                    int nkey = (int)(TileMap.GetInstance().MapSize.x * curRow + curCol);
                    bool bChain = TileMap.GetInstance().m_bSwapJamProp5;
                    bool bJamCheck = SodaJamUtil.isCanGrowJam(nkey);
			      
                    if (bChain && bJamCheck)
			        {
				        SodaJamUtil.delayGrowJam(nkey, 0.0f);
			        }			
			        // The covering layers are checked in order: netTerrain, net, trans, cookie,
			        // then coc. The first one present is queued for removal, and that cell is
			        // finished.
			        Tile pTile = netTerrainLayer.Tiles[nkey];
			        if( pTile != null )
			        {
                        SodaUtil.markTileNeedRemove(ref pTile);
                        continue;
                    }	
			        pTile = netLayer.Tiles[nkey];
                    if (pTile != null)
                    {
                        SodaUtil.markTileNeedRemove(ref pTile);
                        continue;
                    }
                    pTile = transLayer.Tiles[nkey];
                    if (pTile != null)
                    {
                        SodaUtil.markTileNeedRemove(ref pTile);
                        continue;
                    }
			        pTile = cookieLayer.Tiles[nkey];
                    if (pTile != null)
                    {
                        SodaUtil.markTileNeedRemove(ref pTile);
                        continue;
                    }
			        pTile = cocLayer.Tiles[nkey];
                    if (pTile != null)
                    {
                        SodaUtil.markTileNeedRemove(ref pTile);
                        continue;
                    }

                    // Otherwise the elem tile loses its prop and reward type and is queued. Any
                    // ice at the cell is queued as well, unless the elem there is a pretzel.
                    pTile = elemLayer.Tiles[nkey];//元素的销毁需要特别处理道具
                    if (pTile != null)
                    {
                        pTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
					    //道具列表中该道具须去掉
                        pTile.m_enumRewardPropType = enumPROPTYPE.PropType_NULL;
                        SodaUtil.markTileNeedRemove(ref pTile);
                        if (pTile.m_strTag == "pretzel")
                        {
                            continue;
                        }
                    }

                    pTile = iceLayer.Tiles[nkey];
                    if (pTile != null)
                    {
                        SodaUtil.markTileNeedRemove(ref pTile);
                    }
                }
            }
		    // The next radius is passed back to handleProp55Timer until it exceeds the largest
		    // distance from the centre to a sub-board bound, using the exclusive end bounds. A
		    // centre at column 4, row 4 of a 0..9 sub-board gives max(5, 4, 5, 4) = 5, so rings 1
		    // to 5 run. After the last ring both TileMap flags are cleared.
		    nRadius ++;
		    int nMaxRadius = nEndX - x0;
		    if( nMaxRadius < x0-nStartX )
		    {
                nMaxRadius = x0 - nStartX;
                }
            if (nMaxRadius < nEndY - y0)
            {
                nMaxRadius = nEndY - y0;
            }
            if (nMaxRadius < y0 - nStartY)
            {
                nMaxRadius = y0 - nStartY;
            }
            if (nRadius > nMaxRadius)
		    {
		        TileMap.GetInstance().m_bTwoProp5Time = false;
			    TileMap.GetInstance().m_bSwapJamProp5 = false;
			    return;
            }

            // The delay shrinks as rings grow: 0.3 - 0.025 * radius seconds, floored at 0. Radius
            // 2 waits 0.25s and radius 5 waits 0.175s.
            float fTimerSpan = 0.3f - 0.025f * nRadius;
            fTimerSpan = fTimerSpan < 0.0f ? 0 : fTimerSpan;

            TileMap.GetInstance().handleProp55Timer(fTimerSpan, nRadius, x0, y0);
        }

		  
        //查找一对可交换形成消除的块
        public static bool isMatch3Enable(out Tile tile1, out Tile tile2, bool bShuffle)
        {
            // Looks for a pair of tiles that would do something if swapped and returns them
            // through tile1 and tile2. Three passes run in order: a prop next to a tile that
            // isCanMoveProp accepts, then a 5 next to a base element, then any droppable tile
            // whose swap with a neighbour forms a line or square.
            tile1 = null;
            tile2 = null;
            bool bTrueFlag = false;
        	
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nStartY = TileMap.GetInstance().getSubBoardStartY();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();
            int nEndY = TileMap.GetInstance().getSubBoardEndY();

            List<Tile> prop5Chain = new List<Tile>();
            List<Tile> propChain = new List<Tile>();

            // Only tiles that isCanMove accepts are collected. Every prop, 5s included, goes into
            // propChain, and 5s also go into prop5Chain.
            for (int i = nStartX; i < nEndX; ++i)
            {
                for (int j = nStartY; j < nEndY; ++j)
                {
                    int key = (int)(TileMap.GetInstance().MapSize.x * j + i);
                    Tile pTile = elemLayer.Tiles[key];
                    if (pTile == null)
                    { continue; }

                    bool bCanMove = pTile.isCanMove();
                    if (!bCanMove)
                    {
                        continue;
                    }
                    if (pTile.m_enumPropType != enumPROPTYPE.PropType_NULL)
                    {
                        propChain.Add(pTile);
                    }
                    if (pTile.m_enumPropType == enumPROPTYPE.PropType_5)
                    {
                        prop5Chain.Add(pTile);
                    }
                }
            }
            //道具和相邻道具，4个方向都需要判断
            foreach (Tile pTile in propChain)
            {
                int nRow = pTile.m_nRow;
                int nCol = pTile.m_nCol;
			    //左右上下的有效序号
                int[] temp = { -1, -1, -1, -1 };
                if (nCol > nStartX)
                {
                    temp[0] = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol - 1);
                }
                if (nCol < nEndX - 1)
                {
                    temp[1] = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol + 1);
                }
                if (nRow > nStartY)
                {
                    temp[2] = (int)(TileMap.GetInstance().MapSize.x * (nRow - 1) + nCol);
                }
                if (nRow < nEndY - 1)
			    {
                    temp[3] = (int)(TileMap.GetInstance().MapSize.x * (nRow + 1) + nCol);
                }
                
			    for( int i=0;i<4;++i )
			    {		
				    if( temp[i] == -1)
				    {
					    continue;	
				    }         
                    Tile pTile2 = elemLayer.Tiles[temp[i]];
                    if( pTile2 == null  )
				    {
					    continue;
				    }
                    bool bCanMoveProp = pTile2.isCanMoveProp();
                    if (bCanMoveProp)
                    {                    
                        tile1 = pTile;
                        tile2 = pTile2;
                        return true;
                    }
                }
            }
            //道具5和相邻普通元素
            foreach (Tile pTile in prop5Chain)
            {
                int nRow = pTile.m_nRow;
                int nCol = pTile.m_nCol;
			    //左右上下的有效序号
                int[] temp = { -1, -1, -1, -1 };
                if (nCol > nStartX)
                {
                    temp[0] = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol - 1);
                }
                if (nCol < nEndX - 1)
                {
                    temp[1] = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol + 1);
                }
                if (nRow > nStartY)
                {
                    temp[2] = (int)(TileMap.GetInstance().MapSize.x * (nRow - 1) + nCol);
                }
                if (nRow < nEndY - 1)
                {
                    temp[3] = (int)(TileMap.GetInstance().MapSize.x * (nRow + 1) + nCol);
                }
                
                for (int i = 0; i < 4; ++i)
                {
                    if (temp[i] == -1)
                    {
                        continue;
                    }
                    // Here the neighbour only has to pass isBaseElem for its key; it is not tested
                    // with isCanMove.
                    bool bIsNormal = TileMap.GetInstance().isBaseElem(temp[i]);
                    if (bIsNormal)
                    {
                        tile1 = pTile;
                        tile2 = elemLayer.Tiles[temp[i]];
                        return true;
                    }
                }
            }
            Tile tileMostTarget1 = null;
            Tile tileMostTarget2 = null;
            for (int i = nStartX; i < nEndX; ++i)
            {
                for (int j = nStartY; j < nEndY; ++j)
                {
                    int key = (int)(TileMap.GetInstance().MapSize.x * j + i);
                    Tile pTile = elemLayer.Tiles[key];
                    if (pTile == null)
                    { continue; }

                    bool bCanDrop = pTile.canDrop();
                    if (!bCanDrop)
                    {
                        continue;
                    }
                    bool bHasBottle = false;
                    // match3Enable overwrites tile1 and tile2 on every call, failures included, so
                    // the first hit is kept in tileMostTarget1/2 and copied back at the end.
                    bTrueFlag = match3Enable(ref pTile, out tile1, out tile2, out bHasBottle);
                    if (bTrueFlag == true)
                    {
                        if (tileMostTarget1 == null)
                        {
                            tileMostTarget1 = tile1;
                            tileMostTarget2 = tile2;
                        }
                        // With bShuffle false the first line or square match returns at once. With
                        // bShuffle true the scan continues, returning immediately on a match that
                        // includes a bottle and otherwise falling back to the first match.
                        if (bHasBottle == true)
                        {
                            tileMostTarget1 = tile1;
                            tileMostTarget2 = tile2;
                            return true;
                        }
                        if (bShuffle == false)
                            return true;
                    }
                }
            }
            if (tileMostTarget1 != null)
            {
                tile1 = tileMostTarget1;
                tile2 = tileMostTarget2;
                return true;
            }
            return false;
        }
	    //对tile0周围的4个方向进行遍历，交换后检查是否可以构成匹配
        public static bool match3Enable(ref Tile tile0, out Tile tile1, out Tile tile2, out bool bHasBottle)
        {
            // Tries swapping tile0 with each droppable neighbour in memory only, in the order
            // left, right, row - 1, row + 1. The first neighbour that works returns true with
            // tile1 = tile0 and tile2 = that neighbour. Null or non-droppable tile0 gives false.
            tile1 = null;
            tile2 = null;
            bHasBottle = false;
            if (tile0 == null)
            {
                return false;
            }
            bool bFalse = tile0.canDrop();
            if (!bFalse)
            {
                return false;
            }
            int nRow = tile0.m_nRow;
            int nCol = tile0.m_nCol;
            Tile[] targetVec = new Tile[4];
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nStartY = TileMap.GetInstance().getSubBoardStartY();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();
            int nEndY = TileMap.GetInstance().getSubBoardEndY();               
            if (nCol > nStartX)
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol - 1);
                targetVec[0] = elemLayer.Tiles[key];
            }

            if (nCol < nEndX-1)//hor_grid
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol + 1);
                targetVec[1] = elemLayer.Tiles[key];
            }
            if (nRow > nStartY)
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * (nRow - 1) + nCol);
                targetVec[2] = elemLayer.Tiles[key];
            }
            if (nRow < nEndY-1)//ver_grid
            {
                int key = (int)(TileMap.GetInstance().MapSize.x * (nRow + 1) + nCol);
                targetVec[3] = elemLayer.Tiles[key];
            }
            List<Tile> horizontalChain = new List<Tile>();
            List<Tile> verticalChain = new List<Tile>();
            for (int i = 0; i < 4; ++i)
            {
                Tile pTile = targetVec[i];
                if (pTile == null)
                {
                    continue;
                }
                if (!pTile.canDrop())
                {
                    continue;
                }
			    //内存中交换，检查后再换回
                SodaUtil.swapTileInMemory(ref tile0,ref pTile );
			    //横竖检查
                int nHorChainSz = getHorizontalChain(tile0, horizontalChain);
                if (nHorChainSz >= 3)
                {
                    bHasBottle = bHasBottle | isChainHasBottle(ref horizontalChain);
                }
                int nVerChainSz = getVerticalChain(tile0, verticalChain);
                if (nVerChainSz >= 3)
                {
                    bHasBottle = bHasBottle | isChainHasBottle(ref verticalChain);
                }
                bool bChainFlag = false;
                if (nHorChainSz < 3 && nVerChainSz < 3)
                {
                    List<Tile> squareChain = new List<Tile>();
                    List<Tile> sortTiles = new List<Tile>();
                    bChainFlag = getSquareChain(ref pTile, ref squareChain, ref sortTiles);
                }

                // The second swapTileInMemory restores the board before the result is decided, so
                // this probe leaves every tile where it was.
                SodaUtil.swapTileInMemory(ref tile0, ref pTile);
                if (nHorChainSz >= 3 || nVerChainSz >= 3 || bChainFlag)
                {
                    tile1 = tile0;
                    tile2 = pTile;
                    return true;
                }
                            
            }
            return false;
        }

        /// <summary>
        /// True if any tile in the chain reports isBottleElem; an empty chain gives false.
        /// </summary>
        private static bool isChainHasBottle(ref List<Tile> chain)
        {

            foreach (Tile pTile in chain)
            {
                if (pTile.isBottleElem())
                {
                    return true;
                }
            }

            return false;
        }

	    //自动匹配处理
        public static bool CheckAutoMatch()
        {
            // Scans the sub-board column by column for matches that already exist without a swap
            // and resolves each one when found. Tiles queued for removal, with
            // m_bMovePropElemComplete false or with a pending drop path are skipped. The result is
            // false on every path, so effects show only through tile flags and m_nAutoMatchNum.
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            if (elemLayer == null) { return false; }
            int nStartX = TileMap.GetInstance().getSubBoardStartX();
            int nStartY = TileMap.GetInstance().getSubBoardStartY();
            int nEndX = TileMap.GetInstance().getSubBoardEndX();
            int nEndY = TileMap.GetInstance().getSubBoardEndY();
            for (int i = nStartX; i < nEndX; ++i)
            {
                for (int j = nStartY; j < nEndY; ++j)
                {
                    int key = (int)(TileMap.GetInstance().MapSize.x * j + i);
                    Tile pTile = elemLayer.Tiles[key];
                    if (pTile == null)
                    {
                        continue;
                    }
                    int nDropPath = pTile.m_dropPath.Count;//下落路径不为0，反正不能消
                    if (pTile.m_bIsNeedRemove || !pTile.m_bMovePropElemComplete || nDropPath > 0)
                    {
                        continue;
                    }
                    // The static lists are shared scratch space. The chain getters assign through
                    // ref, so after these calls m_listAutoMatchChain, and later
                    // m_listAutoMatchResChain, can refer to the same list object as a direction
                    // list or a list local to an isCanAutoMatch method. Clearing one then clears
                    // the other.
                    m_listAutoMatchHorizontalChain.Clear();
                    m_listAutoMatchVerticalChain.Clear();
                    m_listAutoMatchChain.Clear();

                    int nHorLen = getHorizontalChain(pTile, m_listAutoMatchHorizontalChain);
                    getVerticalChain(pTile, m_listAutoMatchVerticalChain);
                    bool b5Plus = get5PlusChain(ref m_listAutoMatchHorizontalChain, ref m_listAutoMatchVerticalChain, ref m_listAutoMatchChain);
                    //now we have the chain,then deal this chain
                    if (b5Plus)
                    {
                        // Auto-matches place the reward at a random eligible index from
                        // getModifyPropTilepos rather than at index 0, and call rewardPropElems
                        // with bAutoMatch true.
                        int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchChain);
                        m_listAutoMatchChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                        m_listAutoMatchChain[nPropIndex].m_strSamekindSubTag = string.Empty;
                        rewardPropElems(ref m_listAutoMatchChain, true, nPropIndex);
                        TileMap.GetInstance().m_nAutoMatchNum += 5;
                    }
                    else
                    {
                        // A T found on this tile is first tested for a bigger shape.
                        // isCanAutoMatch5 rebuilds the lines through each T member and upgrades to
                        // a 5 if any member lies in a 5+ line.
                        bool bT = getTChain(ref m_listAutoMatchHorizontalChain, ref m_listAutoMatchVerticalChain, ref m_listAutoMatchChain);
                        if (bT)
                        {
                            m_listAutoMatchResChain.Clear();
                            bool bTFiveEnable = isCanAutoMatch5(ref m_listAutoMatchChain, ref m_listAutoMatchResChain);
                            if (bTFiveEnable)
                            {
                                int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);
                                m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                                m_listAutoMatchResChain[nPropIndex].m_strSamekindSubTag = string.Empty;
                                rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                TileMap.GetInstance().m_nAutoMatchNum += 5;
                            }
                            else
                            {
                                int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchChain);
                                m_listAutoMatchChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                                rewardPropElems(ref m_listAutoMatchChain, true, nPropIndex);
                                TileMap.GetInstance().m_nAutoMatchNum += 3;
                            }
                        }
                        else
                        {
                            // An exact 4 is upgraded to a 5 if possible, then to a T through any
                            // of its tiles. Only after that is it rewarded as 4V, when this tile's
                            // horizontal length is 4, or otherwise as 4H.
                            bool b4Chain = get4Chain(ref m_listAutoMatchHorizontalChain, ref m_listAutoMatchVerticalChain, ref m_listAutoMatchChain);

                            if (b4Chain)
                            {
                                m_listAutoMatchResChain.Clear();
                                bool b5Four = isCanAutoMatch5(ref m_listAutoMatchChain, ref m_listAutoMatchResChain);
                                if (b5Four)
                                {
                                    int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);
                                    m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                                    m_listAutoMatchResChain[nPropIndex].m_strSamekindSubTag = string.Empty;
                                    rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                    TileMap.GetInstance().m_nAutoMatchNum += 5;
                                }
                                else
                                {
                                    bool bTFour = isCanAutoMatchT(ref m_listAutoMatchChain, ref m_listAutoMatchResChain);
                                    if (bTFour)
                                    {
                                        int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);
                                        m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                                        rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                        TileMap.GetInstance().m_nAutoMatchNum += 3;
                                    }
                                    else
                                    {
                                        int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchChain);
                                        if (nHorLen == 4)
                                        {
                                            m_listAutoMatchChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_4V;
                                        }
                                        else
                                        {
                                            m_listAutoMatchChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_4H;
                                        }
                                        rewardPropElems(ref m_listAutoMatchChain, true, nPropIndex);
                                        TileMap.GetInstance().m_nAutoMatchNum += 2;
                                    }
                                }
                            }
                            else
                            {
                                // Square case: the 5, T and 4 upgrade tests run over
                                // m_listAutoMatchChain, which get4Chain left pointing at the
                                // horizontal list. If none applies, the square itself is rewarded
                                // with a fish.
                                m_listAutoMatchSquareChain.Clear();
                                bool bSquareChain = getSquareChain(ref pTile, ref m_listAutoMatchSquareChain, ref m_listAutoMatchSortTiles);
                                if (bSquareChain)
                                {
                                    m_listAutoMatchResChain.Clear();
                                    bool bTruefive = isCanAutoMatch5(ref m_listAutoMatchChain, ref m_listAutoMatchResChain);
                                    if (bTruefive)
                                    {
                                        int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);
                                        m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                                        m_listAutoMatchResChain[nPropIndex].m_strSamekindSubTag = string.Empty;
                                        rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                        TileMap.GetInstance().m_nAutoMatchNum += 5;
                                    }
                                    else
                                    {
                                        bool bTrueT = isCanAutoMatchT(ref m_listAutoMatchChain, ref m_listAutoMatchResChain);
                                        if (bTrueT)
                                        {
                                            int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);
                                            m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                                            rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                            TileMap.GetInstance().m_nAutoMatchNum += 3;
                                        }
                                        else
                                        {
                                            bool bV = false;
                                            bool bTrue4 = isCanAutoMatch4(ref m_listAutoMatchChain, ref m_listAutoMatchResChain, out bV);
                                            if (bTrue4)
                                            { 
                                                int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);				   
                                                if (bV == true)
                                                {
                                                    m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_4V;	
                                                }
                                                else
                                                {
                                                    m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_4H;	
                                                }
                                                rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                                TileMap.GetInstance().m_nAutoMatchNum += 2;
                                            }
                                            else
                                            { 
                                                int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchSquareChain);	
                                                m_listAutoMatchSquareChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_FISH;
                                                rewardPropElems(ref m_listAutoMatchSquareChain, true, nPropIndex);
                                                TileMap.GetInstance().m_nAutoMatchNum += 2;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A 3 is upgraded through its members to a 5, T, 4 or square,
                                    // in that order, before being removed as a plain 3 with
                                    // dealMatch3Chain.
                                    bool b3Chain = get3Chain(ref m_listAutoMatchHorizontalChain, ref m_listAutoMatchVerticalChain, ref m_listAutoMatchChain);
                                    if (b3Chain)
                                    {
                                        m_listAutoMatchResChain.Clear();
                                        bool b5Three = isCanAutoMatch5(ref m_listAutoMatchChain, ref m_listAutoMatchResChain);
                                        if (b5Three)
                                        {
                                            int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);
                                            m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                                            m_listAutoMatchResChain[nPropIndex].m_strSamekindSubTag = string.Empty;
                                            rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                            TileMap.GetInstance().m_nAutoMatchNum += 5;
                                        }
                                        else
                                        {
                                            bool bTThree = isCanAutoMatchT(ref m_listAutoMatchChain, ref m_listAutoMatchResChain);
                                            if (bTThree)
                                            {
                                                int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);
                                                m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                                                rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                                TileMap.GetInstance().m_nAutoMatchNum += 3;
                                            }
                                            else
                                            {
                                                bool bV = false;
                                                bool bThree4 = isCanAutoMatch4(ref m_listAutoMatchChain, ref m_listAutoMatchResChain, out bV);

                                                if (bThree4)
                                                { 
                                                    int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);				   
                                                    if (bV == true)
                                                    {
                                                        m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_4V;	
                                                    }
                                                    else
                                                    {
                                                        m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_4H;	
                                                    }
                                                    rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                                    TileMap.GetInstance().m_nAutoMatchNum += 2;
                                                }
                                                else
                                                {

                                                    bool bThreeSquare = isCanAutoMatchSquare(ref m_listAutoMatchChain, ref m_listAutoMatchResChain);
                                                    if (bThreeSquare)
                                                    {
                                                        int nPropIndex = getModifyPropTilepos(ref m_listAutoMatchResChain);
                                                        m_listAutoMatchResChain[nPropIndex].m_enumRewardPropType = enumPROPTYPE.PropType_FISH;
                                                        rewardPropElems(ref m_listAutoMatchResChain, true, nPropIndex);
                                                        TileMap.GetInstance().m_nAutoMatchNum += 2;
                                                    }
                                                    else
                                                    { 
                                                        dealMatch3Chain(ref m_listAutoMatchChain);
                                                        TileMap.GetInstance().m_nAutoMatchNum += 1;
                                                        continue;
                                                    }
                                                }                                            
                                            }
                                        }
			                        }
                                }
                            }
                        }
                    }
                }
            }
		
            return false;
        }	

        /// <summary>
        /// Gives every tile the drop-delay-scale remove type and queues it, then runs the jam,
        /// jam-fish and rainbow-cake checks on the whole chain; no reward prop is created.
        /// </summary>
        public static void dealMatch3Chain(ref List<Tile> chain)
        { 
            int size = chain.Count;
            for (int i = 0; i < size; ++i)
            {
                Tile pTile = chain[i];
                pTile.m_nRemoveType = (int)(enumRemovePropElemType.EnumRPET_DROP_DELAY_SCALE);
                SodaUtil.markTileNeedRemove(ref pTile);
            }
                
            //elem is independent to jamgrid,so we need checkJam here
            SodaJamUtil.checkGrowJam(ref chain);
            SodaJamUtil.checkJamFish(ref chain);
            SodaRainbowCakeUtil.checkRainbowCake(ref chain);
        }
        //随机选取一个可放置奖励道具的位置
        public static int getModifyPropTilepos(ref List<Tile> chain)
        {
                // Picks a random index whose tile is not a bottle, not under net or netTerrain,
                // and not already a prop. Rejected picks are retried, and after the 100th
                // rejection the last rejected index is returned anyway. For a 5-tile chain with
                // one tile under net, each try succeeds with a chance of 4 in 5.
                int nSize = chain.Count;
                int nindex = 0;
                TileLayer netLayer = SodaUtil.getLayerByName("net");
                TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
                int n2Count = 0;
                do
			    {
                    // UnityEngine.Random.Range with int arguments excludes the upper bound, so
                    // indices run from 0 to nSize - 1.
                    nindex = UnityEngine.Random.Range(0, nSize);
                    Tile pTile = chain[nindex];
                    bool bFlag = true;
                    int nRow = pTile.m_nRow;
                    int nCol = pTile.m_nCol;
                    int key = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol);
                    Tile netTile = netLayer.Tiles[key];
                    Tile netTerrainTile = netTerrainLayer.Tiles[key];
                    bool bCreteBottle = pTile.isBottleElem();
                    if (bCreteBottle || netTile != null || netTerrainTile != null || pTile.m_enumPropType != enumPROPTYPE.PropType_NULL )
                    {   
                        bFlag = false;
                    }
                    if (!bFlag)
				    {
					    n2Count ++;
					    if( n2Count >= 100)
					    {
						    break;
				        }
				        continue;
			        }
                    break; 
                }while(true);

                return nindex;
        }
        /// <summary>
        /// For each tile of curChain, rebuilds its row and column and returns true at the first
        /// tile that forms a 5+ line passing isCanReward; resChain then holds that line.
        /// </summary>
        public static bool isCanAutoMatch5(ref List<Tile> curChain, ref List<Tile> resChain)
        {
            List<Tile> horizontalChain = new List<Tile>();
            List<Tile> verticalChain = new List<Tile>();
            for (int i = 0; i < curChain.Count; ++i)
            {
                Tile pTile = curChain[i];
                horizontalChain.Clear();
                verticalChain.Clear();            
                getHorizontalChain(pTile, horizontalChain);
                getVerticalChain(pTile, verticalChain);
                bool b5Plus = get5PlusChain(ref horizontalChain, ref verticalChain,ref resChain);
                //now we have the chain,then deal this chain
                if (b5Plus && resChain.Count >= 5)
                {
                    return true;                   
                }
            }
            return false;
        }
        /// <summary>
        /// Same walk as isCanAutoMatch5, returning at the first member whose row and column form a
        /// T or L; resChain is that member's merged list.
        /// </summary>
        public static bool isCanAutoMatchT(ref List<Tile> curChain, ref List<Tile> resChain)
        {
            List<Tile> horizontalChain = new List<Tile>();
            List<Tile> verticalChain = new List<Tile>();
            for (int i = 0; i < curChain.Count; ++i)
            {
                Tile pTile = curChain[i];
                horizontalChain.Clear();
                verticalChain.Clear();            
                getHorizontalChain(pTile, horizontalChain);
                getVerticalChain(pTile, verticalChain);
                bool bT = getTChain(ref horizontalChain, ref verticalChain, ref resChain);
                if (bT)
                {
                    return true;                   
                }
            }
            return false;
        }
        /// <summary>
        /// Same walk for an exact 4. bVflag is true when that member's horizontal line has length
        /// 4, which callers reward as 4V, and false otherwise or when nothing is found.
        /// </summary>
        public static bool isCanAutoMatch4(ref List<Tile> curChain, ref List<Tile> resChain, out bool bVflag)
        {
            List<Tile> horizontalChain = new List<Tile>();
            List<Tile> verticalChain = new List<Tile>();
            for (int i = 0; i < curChain.Count; ++i)
            {
                Tile pTile = curChain[i];
                horizontalChain.Clear();
                verticalChain.Clear();            
                int nHorLen = getHorizontalChain(pTile, horizontalChain);
                getVerticalChain(pTile, verticalChain);
                bool b4Chain = get4Chain(ref horizontalChain, ref verticalChain, ref resChain);
                if (b4Chain)
                {
                    if (nHorLen == 4)
                    {
                        bVflag = true;
                    }
                    else
                    {
                        bVflag = false;
                    }
                    return true;
                }
            }
            bVflag = false;
            return false;
        }
        /// <summary>
        /// Clears resChain before each member and returns true at the first member that forms a 2x2
        /// block; resChain then holds that block and its edge extensions.
        /// </summary>
        public static bool isCanAutoMatchSquare(ref List<Tile> curChain, ref List<Tile> resChain)
        {
            List<Tile> sortTiles = new List<Tile>();
            for (int i = 0; i < curChain.Count; ++i)
            {
                Tile pTile = curChain[i];
                resChain.Clear();              
                bool bFlag = getSquareChain(ref pTile, ref resChain, ref sortTiles);
                if (bFlag )
                {
                    return true;
                }
            }
            return false;
        }

        //只是判定状态
        public static bool isCanMatch3(Tile tile)
        {
            // Read-only test of whether tile already sits in a row or column of 3 or more, or in a
            // 2x2 square. It rewards nothing and changes no tile flags, and a null tile gives
            // false.
            if (tile == null)
            {
                return false;     
            }
            List<Tile> resChain = new List<Tile>();
            int nHorLen = getHorizontalChain(tile, resChain);
            //consider 3
            if (nHorLen >= 3)
            {
                return true;
            }

            resChain.Clear();
            int nVerLen = getVerticalChain(tile, resChain);

            if (nVerLen >= 3)
            {
                return true;
            }
            resChain.Clear();          
            List<Tile> sortTiles = new List<Tile>();
            bool bSquare = getSquareChain(ref tile, ref resChain, ref sortTiles);
            if (bSquare)
            {
                return true;
            }
            
            return false;
        }

        public static bool UseBooster3Fun(Tile desTile)
        {
            // A plain tile is turned into a 5 and fired with SodaUtil.useProp. A tile that already
            // has a prop is treated as a 5 combined with itself. Both cases return true.
            enumPROPTYPE enumDesPropType = desTile.m_enumPropType;
            if (enumDesPropType == enumPROPTYPE.PropType_NULL)
            {
                desTile.m_enumPropType = enumPROPTYPE.PropType_5;
                SodaUtil.useProp(desTile);
            }
            else
            {
                UseBooster3AndPropFun(desTile);
            }         
            return true;
        }


        public static bool UseBooster3AndPropFun(Tile desTile)
        {
            
            // The same tile is passed as both the 5 and the partner, so its own tag selects the
            // effect; a tile whose tag contains "_5" ends in two5Swap with itself.
            UseProp5AndOtherPropFun(ref desTile,ref desTile);
            return true;
        }
        //处理5和道具特殊动作，首先，5和道具块移动到中点，动作播放完之后，开始处理


        

        public static void useProp5AndOtherPropSwap(ref Tile srcTile, ref Tile desTile)
        {
		    // Expects the 5 as srcTile. Plays the electric sound, slides both tiles to their
		    // midpoint over 0.25s and fires setProp5AndOtherPropSwapComplete from srcTile's tween.
		    AudioManager.instance.PlayElectricSound();
            srcTile.m_bStableFlag = false;
            //道具动作播放完之后再检查有没有其他更新
            Vector3 pos1 = srcTile.gameObject.transform.position;
            Vector3 pos2 = desTile.gameObject.transform.position;
            Vector3 vTargetPos = (pos1 + pos2) / 2;
            srcTile.m_bStableFlag = false;
            desTile.m_bStableFlag = false;
            LTDescr ltd = LeanTween.move(srcTile.gameObject, vTargetPos, 0.25f);
            LeanTween.move(desTile.gameObject, vTargetPos, 0.25f);
            object[] objs = { srcTile, desTile };
            ltd.setOnComplete(setProp5AndOtherPropSwapComplete).setOnCompleteParam(objs);
        }

        public static void setProp5AndOtherPropSwapComplete(object obj)
        {
            object[] objs = obj as object[];
            Tile tile1 = objs[0] as Tile;
            Tile tile2 = objs[1] as Tile;
            // Only tile2 is made stable here. The 5 in tile1 stays unstable until
            // UseProp5AndOtherPropFun sets it: directly when both are 5s, otherwise through the
            // delayed stable call.
            if (tile2 != null)
            {
                tile2.m_bStableFlag = true;
            }
            if (tile1 != null && tile2 != null)
            {
                UseProp5AndOtherPropFun(ref tile1, ref tile2);
            }
        }
        //道具5和其他道具：同色元素块变为该道具或被5消
        private static void UseProp5AndOtherPropFun(ref Tile Prop5Tile, ref Tile propTile)
        {
                // Two 5s go to two5Swap. Otherwise the 5 is set to vanish: it becomes stable again
                // after m_fProp5Time + 0.2s, gets remove type 3, and plays a scale-up tween of
                // that length followed by removeProp5.
                if (propTile.m_strTag.Contains("_5"))
                {
                    Prop5Tile.m_bStableFlag = true;
                    two5Swap(ref Prop5Tile, ref propTile);
                    return;
                }
		        enumParticleEffectType enumEffectType1 = enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY;
		        LevelDataMapUtil.instance.m_curTileMap.delaySetElemStableFlag((SodaUtil.m_fProp5Time+0.2f), Prop5Tile);
                ParticleEffectObj pEffect1 = ParticleEffectObj.CreateAndShow(Prop5Tile, enumEffectType1);
		        Prop5Tile.m_nRemoveType = 0x3;
		        LTDescr pMoveTo = LeanTween.scale(Prop5Tile.gameObject, new Vector3(1.1f, 1.1f, 1.0f), (SodaUtil.m_fProp5Time + 0.2f));
                pMoveTo.setOnComplete(TileMap.GetInstance().removeProp5).setOnCompleteParam(Prop5Tile.gameObject); 
        
		        TileMap.GetInstance().m_bCheckUseProp5 = true;
		        //判断该道具类型
                string curTag = propTile.m_strTag;
		        // typeStr is the partner's tag up to its first underscore, so a partner tagged
		        // "elem3_4H" gives "elem3" and prop type 4H.
		        int nIndex    = propTile.m_strTag.IndexOf('_');
		        string typeStr = propTile.m_strTag.Substring(0, nIndex);
                TileLayer elemLayer = SodaUtil.getLayerByName("elem");
                TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
                TileLayer cocLayer = SodaUtil.getLayerByName("coc");
                TileLayer transLayer = SodaUtil.getLayerByName("trans");
                TileLayer netLayer = SodaUtil.getLayerByName("net");
                TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
                int nStartX = TileMap.GetInstance().getSubBoardStartX();
                int nStartY = TileMap.GetInstance().getSubBoardStartY();
                int nEndX = TileMap.GetInstance().getSubBoardEndX();
                int nEndY = TileMap.GetInstance().getSubBoardEndY();               

                enumPROPTYPE enumPropType = enumPROPTYPE.PropType_NULL;
                string tilename = propTile.m_strTag;
                // Only a fish partner also sets m_bSwapProp5AndPropFish; a tag matching none of
                // the four tests leaves the type NULL.
                if (tilename.Contains("_fish"))
                {
                   TileMap.GetInstance().m_bSwapProp5AndPropFish = true;
                   enumPropType = enumPROPTYPE.PropType_FISH;
                }
                else if (tilename.Contains("_4H"))
                {
                    enumPropType = enumPROPTYPE.PropType_4H;
                }
                else if (tilename.Contains("_4V"))
                {
                    enumPropType = enumPROPTYPE.PropType_4V;
                }
                else if (tilename.Contains("_T"))
                {
                    enumPropType = enumPROPTYPE.PropType_T;
                }
                else
                { 
                
                }
                // The partner prop is queued for removal before the sweep.
                SodaUtil.markTileNeedRemove(ref propTile);
                for (int i = nStartY; i < nEndY; ++i)
                {
                    for (int j = nStartX; j < nEndX; ++j)
                    {
                        int key = (int)(TileMap.GetInstance().MapSize.x * i + j);
                        Tile pTile = elemLayer.Tiles[key];
                        if (pTile == null)
                        {
                            continue;
                        }
                        // Tiles already queued for removal are skipped, as are cells under a
                        // cookie, coc or trans tile.
                        if (pTile.m_bIsNeedRemove)
                        {
                            continue;
                        }
				        Tile pTile1 = cookieLayer.Tiles[key];
                        if (pTile1 != null)
                        {
                            continue;
                        }
                        Tile pTile2 = cocLayer.Tiles[key];
                        if (pTile2 != null)
                        {
                            continue;
                        }
                        Tile pTile5 = transLayer.Tiles[key];
                        if ( pTile5 != null)
                        {
                            continue;
                        }
                        Tile netTile = netLayer.Tiles[key];
                        Tile netTerrainTile = netTerrainLayer.Tiles[key];
				        if (pTile.m_strTag == typeStr)//水果同道具颜色水果
				        {
                            // An exact tag match is a plain element of the partner's colour, and
                            // it is upgraded into the partner's prop. For 4H/4V the direction is
                            // rolled per tile: Random.Range(0, 100) below 50 gives 4H, otherwise
                            // 4V. Other props copy the partner's own tag.
                            Tile upgradeTile = null;
                            if (enumPropType == enumPROPTYPE.PropType_4H || enumPropType == enumPROPTYPE.PropType_4V)
                            {
                                //随机一个
                                int nRandom = UnityEngine.Random.Range(0, 100);
                                if (nRandom < 50)
                                {
                                    string upgradeTag = typeStr + "_4H";
                                    upgradeTile = SodaUtil.getTileByTag(upgradeTag);
                                    upgradeTile.m_enumPropType = enumPROPTYPE.PropType_4H;
                                }
                                else { 
                                    string upgradeTag = typeStr + "_4V";
                                    upgradeTile = SodaUtil.getTileByTag(upgradeTag);
                                    upgradeTile.m_enumPropType = enumPROPTYPE.PropType_4V;
                                }
                            }
                            else
                            {
                                //播放道具5替换元素块的特效
                                upgradeTile = SodaUtil.getTileByTag(curTag);
                                upgradeTile.m_enumPropType = enumPropType;
                            }

                            SodaUtil.useProp5ReplaceProp(Prop5Tile, pTile, upgradeTile);
                            SodaJamUtil.checkProp5TargetJamEnable(Prop5Tile, propTile, pTile);
				        }
				        else if (pTile.m_strTag.Contains(typeStr))//如果该水果块的subtag相同  
				        {
					        // Tags that only contain typeStr, such as "elem3_bottle" when typeStr
					        // is "elem3", are cleared by the 5 instead of upgraded.
					        SodaUtil.useProp5(Prop5Tile, pTile);
                            SodaJamUtil.checkProp5TargetJamEnable(Prop5Tile, propTile, pTile);
				        }
				        else
				        {			
				        }				
                    }
                }
            }
            public static Tile checkDropBottle()
            {
                // Returns a bottle tile to drop, or null. A roll in [0.001, 1] above the level's
                // bottle probability gives null: with probability 0.2, a roll of 0.5 drops nothing
                // and a roll of 0.1 continues. Null is also returned when SodaUtil.isSodaFull
                // reports true.
                int iEnumLevelId = RamData.level;
                float fProb = LevelDropParamLoader.getInstance().getBottleProbByLevelID(iEnumLevelId);
                float fDropBottleProb = UnityEngine.Random.Range(0.001f,1f);
                if (fDropBottleProb > fProb)
		        {
			        return null;
		        }
                bool bIsSodaFool = SodaUtil.isSodaFull();
		        if( bIsSodaFool )
		        {
                    return null;
                }
                string bottleTag = getDropBottleTag();
                Tile pElemTile = SodaUtil.getTileByTag(bottleTag);
                return pElemTile;
        }

        public static string getDropBottleTag()
        {
            // Chooses one of seven bottle tags from an integer roll taken from Range(0, 10001),
            // which yields 0 to 10000. It takes the first index whose entry in
            // m_runTimeBaseDropElemProbRange is at or above the roll, so the entries act as rising
            // thresholds. If the first two were 1500 and 3000, a roll of 2000 would pick index 1,
            // "elem2_bottle".
            string[] bottleTagArray = { "elem1_bottle", "elem2_bottle", "elem3_bottle", "elem4_bottle", "elem5_bottle", "elem6_bottle", "elem7_bottle" };
		    float[] realResulteProb = LevelDropParamLoader.getInstance().m_runTimeBaseDropElemProbRange;
		    int magicNum = UnityEngine.Random.Range(0,10001);
		    int index = -1;
		    int size = 7;
		    for( int i=0;i<size;++i )
		    {
                if (magicNum <= realResulteProb[i])
                {
                    index = i;
                    break;
                }
            }
            string drop7BottleIdStr = bottleTagArray[index];
            return drop7BottleIdStr;
        }

        /// <summary>
        /// True when the soda layer exists and has a tile at nkey; a missing layer gives false.
        /// </summary>
        public static bool isWaterKey(int nkey)
        {
            bool bFalseFlag = false;
            TileLayer sodaLayer = SodaUtil.getLayerByName("soda");
            if (sodaLayer != null)
            {
                Tile pTile = sodaLayer.Tiles[nkey];
                if (pTile != null)
                {
                    bFalseFlag = true;
                }
         
            }
            return bFalseFlag;
        }

        /// <summary>
        /// Scratch lists for CheckAutoMatch, kept static and cleared per tile instead of allocated
        /// per call. m_listAutoMatchSortTiles serves only as the sort buffer for its square test.
        /// </summary>
        private static List<Tile> m_listAutoMatchHorizontalChain = new List<Tile>();
        private static List<Tile> m_listAutoMatchVerticalChain = new List<Tile>();
        private static List<Tile> m_listAutoMatchChain = new List<Tile>();
        private static List<Tile> m_listAutoMatchResChain = new List<Tile>();
        private static List<Tile> m_listAutoMatchSquareChain = new List<Tile>();
        private static List<Tile> m_listAutoMatchSortTiles = new List<Tile>();
    }
}
