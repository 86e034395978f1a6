/*
 * Detects a five-block pattern around one board position and reports it as a TNT special match.
 * Each of the four checkers reads the source block through CreateManager and gets neighbouring
 * positions from ObjectUtils.GetPositionType. It needs a first pair of neighbours, then any one of
 * four candidate second pairs, to be removable and to share the source block's colour. On success
 * a checker merges the five collected entries into the caller's match list without duplicates,
 * sets the shared allMatched flag and fills the by-ref resultType. A resultType that is already
 * non-null makes every checker return at once, so in a chain of checkers only the first hit is
 * kept.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class MatchManager : Singleton<MatchManager>
{
	/// <summary>
	/// Both first-pair slots use the RightDown neighbour of data. The second-pair candidates are
	/// measured from bottom's coordinates rather than from data, and are tried in this order: the
	/// RightTop neighbour, Top with Topx2, Down with Downx2, then the LeftDown neighbour. The first
	/// candidate that passes ends the method with a TNT result. If the first pair fails, or no
	/// candidate passes, mainMatchList, allMatched and resultType are left untouched.
	/// </summary>
	void CheckMatchVType_1_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
	{
		// A result from an earlier checker in the chain takes precedence. Without this guard, a
		// later pattern would overwrite the special type and position that were already chosen.
		if( resultType != null )	return;
		// Holds the candidate blocks in order: source, first pair, then the passing second pair.
		// It is copied into mainMatchList only after a whole pattern has passed, so a partial
		// match never reaches the caller.
		List<HexaObject> currentMatchList = new List<HexaObject>();
		
		// When no block is stored at data, the outer if is skipped and the method records nothing.
		HexaObject sourceBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
		
		HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
		
		if(sourceBlock != null)
		{
			colorType = sourceBlock.hexaObjectAttribute.colorType;
			
			// None and NeedCheck cannot anchor a pattern. The source is filtered by colour only;
			// isRemoveAble is required of the neighbours alone.
			if(colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.NeedCheck)	return;
			
			currentMatchList.Add(sourceBlock);
			
			// If GetPositionType yields null for either first-pair position, control goes to the
			// else branch below and the check ends.
			DataPos leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
			
			DataPos bottom = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
			
			if(leftTop != null && bottom != null)
			{
				HexaObject leftTopBlock = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
				
				HexaObject bottomBlock = CreateManager.Instance.SelectBlockData(bottom.x, bottom.y);
				
				// Each neighbour must exist, be removable and have exactly the source's colour.
				// Because && short-circuits, each null test guards the attribute reads that follow
				// it.
				if(leftTopBlock != null && leftTopBlock.hexaObjectAttribute.isRemoveAble  
                                                && colorType == leftTopBlock.hexaObjectAttribute.colorType 
                                                && bottomBlock != null && bottomBlock.hexaObjectAttribute.isRemoveAble 
                                                && colorType == bottomBlock.hexaObjectAttribute.colorType)
				{
					
                    // The first pair is appended only after its test holds, so currentMatchList
                    // holds three entries whenever a second pair is tried.
                    currentMatchList.Add(leftTopBlock);
					
					currentMatchList.Add(bottomBlock);	
					
					// In this checker the second-stage lookups start from bottom's coordinates,
					// not from data. The second pair is therefore offset from the first pair's
					// cell instead of from the source.
					DataPos lefttop_x2 = ObjectUtils.Instance.GetPositionType(bottom.x, bottom.y, ObjectUtils.PositionType.RightTop);
					
					DataPos bottom_x2 = ObjectUtils.Instance.GetPositionType(bottom.x, bottom.y, ObjectUtils.PositionType.RightTop);
					
					if(lefttop_x2 != null && bottom_x2 != null)
					{
						HexaObject lefttop_x2Block = CreateManager.Instance.SelectBlockData(lefttop_x2.x, lefttop_x2.y);
						
						HexaObject bottom_x2Block = CreateManager.Instance.SelectBlockData(bottom_x2.x, bottom_x2.y);
						
						if(lefttop_x2Block != null && lefttop_x2Block.hexaObjectAttribute.isRemoveAble  
                                                        && colorType == lefttop_x2Block.hexaObjectAttribute.colorType 
                                                        && bottom_x2Block != null && bottom_x2Block.hexaObjectAttribute.isRemoveAble 
                                                        && colorType == bottom_x2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(lefttop_x2Block);
							
							currentMatchList.Add(bottom_x2Block);
							
							// Merges the pattern into the caller's list. The Contains test skips a
							// block that an earlier checker already added or that occurs twice in
							// currentMatchList, so each object appears once in mainMatchList.
							// Contains is a linear scan, so this loop costs about five times the
							// length of mainMatchList.
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							// Shared flag that CheckMatchBySwap and CheckMatchByDrop read to
							// choose between destroying the matches and treating the move as a
							// miss; those callers clear it again.
							allMatched = true;

                            // A fresh record is built. sourceBlocks is a new list filled from
                            // currentMatchList, so later changes to currentMatchList cannot alter
                            // it. posX and posY name the source position whichever second pair
                            // matched: a source at (3,5) gives posX 3 and posY 5.
                            resultType = new Data_SpecialMatch();
                            
							resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);

                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            // TNT is the only special type that any of the four checkers produces.
                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							// Returning here skips the remaining candidates, so when several would
							// pass, the earliest one in the order wins.
							return;
						}
					}
					
					// Second candidate: Top and Topx2 of bottom. This is reached only when the
					// RightTop pair was missing or failed. currentMatchList still holds three
					// entries at this point, because a failed test adds nothing.
					DataPos top = ObjectUtils.Instance.GetPositionType(bottom.x, bottom.y, ObjectUtils.PositionType.Top);
					
					DataPos topx2 = ObjectUtils.Instance.GetPositionType(bottom.x, bottom.y, ObjectUtils.PositionType.Topx2);
					
					if(top != null && topx2 != null)
					{
						HexaObject topBlock = CreateManager.Instance.SelectBlockData(top.x, top.y);
						
						HexaObject topx2Block = CreateManager.Instance.SelectBlockData(topx2.x, topx2.y);
						
						if(topBlock != null && topBlock.hexaObjectAttribute.isRemoveAble  
                                            && colorType == topBlock.hexaObjectAttribute.colorType 
                                            && topx2Block != null && topx2Block.hexaObjectAttribute.isRemoveAble 
                                            && colorType == topx2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(topBlock);
							
							currentMatchList.Add(topx2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;
                            
                            resultType = new Data_SpecialMatch();
                            
                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);

                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Third candidate: Down and Downx2 of bottom, appended to the same three-entry
					// list.
					DataPos right = ObjectUtils.Instance.GetPositionType(bottom.x, bottom.y, ObjectUtils.PositionType.Down);
					
					DataPos rightx2 = ObjectUtils.Instance.GetPositionType(bottom.x, bottom.y, ObjectUtils.PositionType.Downx2);
					
					if(right != null && rightx2 != null)
					{
						HexaObject rightBlock = CreateManager.Instance.SelectBlockData(right.x, right.y);
						
						HexaObject rightx2Block = CreateManager.Instance.SelectBlockData(rightx2.x, rightx2.y);
						
						if(rightBlock != null && rightBlock.hexaObjectAttribute.isRemoveAble  
                                                && colorType == rightBlock.hexaObjectAttribute.colorType 
                                                && rightx2Block != null && rightx2Block.hexaObjectAttribute.isRemoveAble 
                                                && colorType == rightx2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(rightBlock);
							
							currentMatchList.Add(rightx2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;

                            resultType = new Data_SpecialMatch();

                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);
							
                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Last candidate: both slots use the LeftDown neighbour of bottom. If this
					// test fails too, control leaves the nested ifs and the method ends with no
					// result.
					DataPos leftTop_x2 = ObjectUtils.Instance.GetPositionType(bottom.x, bottom.y, ObjectUtils.PositionType.LeftDown);
					
					DataPos rightBottom_x2 = ObjectUtils.Instance.GetPositionType(bottom.x, bottom.y, ObjectUtils.PositionType.LeftDown);
					
					if(leftTop_x2 != null && rightBottom_x2 != null)
					{
						HexaObject lefttop_x2Block = CreateManager.Instance.SelectBlockData(leftTop_x2.x, leftTop_x2.y);
						
						HexaObject bottom_x2Block = CreateManager.Instance.SelectBlockData(rightBottom_x2.x, rightBottom_x2.y);
						
						if(lefttop_x2Block != null && lefttop_x2Block.hexaObjectAttribute.isRemoveAble  
                                                    && colorType == lefttop_x2Block.hexaObjectAttribute.colorType 
                                                    && bottom_x2Block != null && bottom_x2Block.hexaObjectAttribute.isRemoveAble 
                                                    && colorType == bottom_x2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(lefttop_x2Block);
							
							currentMatchList.Add(bottom_x2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;

                            resultType = new Data_SpecialMatch();

                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);
							
                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
				}
			}
			
			else
			{
				// Reached when either first-pair position is null. resultType stays null and
				// mainMatchList is unchanged, so the next checker in the chain still runs.
				currentMatchList = null;
				
				return;
			}
		}
	}

	/// <summary>
	/// Uses the same scheme as CheckMatchVType_1_1, except that every lookup is taken from data
	/// itself. The first pair is Top and Topx2. The second-pair candidates, in order, are the
	/// RightTop, RightDown, LeftTop and LeftDown neighbours, each requested for both slots of the
	/// pair.
	/// </summary>
	void CheckMatchVType_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
	{
		// A non-null value means an earlier checker already chose a special; this checker then
		// adds nothing, not even to mainMatchList.
		if( resultType != null )	return;
		List<HexaObject> currentMatchList = new List<HexaObject>();
		
		HexaObject sourceBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
		
		HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
		
		if(sourceBlock != null)
		{
			colorType = sourceBlock.hexaObjectAttribute.colorType;
			
			// A colourless or NeedCheck source ends the check before any neighbour is read.
			if(colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.NeedCheck)	return;
			
			currentMatchList.Add(sourceBlock);
			
			// First pair: the Top and Topx2 positions of the source. Both must resolve, or the
			// else branch ends the check.
			DataPos leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
			
			DataPos bottom = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Topx2);
			
			if(leftTop != null && bottom != null)
			{
				HexaObject leftTopBlock = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
				
				HexaObject bottomBlock = CreateManager.Instance.SelectBlockData(bottom.x, bottom.y);
				
				// Example: a red source with a red removable block at Top and another at Topx2
				// passes. If the Topx2 block is red but not removable, the whole pattern fails and
				// no second pair is tried.
				if(leftTopBlock != null && leftTopBlock.hexaObjectAttribute.isRemoveAble  
                                            && colorType == leftTopBlock.hexaObjectAttribute.colorType 
                                            && bottomBlock != null && bottomBlock.hexaObjectAttribute.isRemoveAble 
                                            && colorType == bottomBlock.hexaObjectAttribute.colorType)
				{
					
                    currentMatchList.Add(leftTopBlock);
					
					currentMatchList.Add(bottomBlock);	
					
					// Unlike CheckMatchVType_1_1, the second-pair positions here are computed from
					// data, so they are neighbours of the source block itself.
					DataPos lefttop_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
					
					DataPos bottom_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
					
					if(lefttop_x2 != null && bottom_x2 != null)
					{
						HexaObject lefttop_x2Block = CreateManager.Instance.SelectBlockData(lefttop_x2.x, lefttop_x2.y);
						
						HexaObject bottom_x2Block = CreateManager.Instance.SelectBlockData(bottom_x2.x, bottom_x2.y);
						
						if(lefttop_x2Block != null && lefttop_x2Block.hexaObjectAttribute.isRemoveAble  
                                                    && colorType == lefttop_x2Block.hexaObjectAttribute.colorType 
                                                    && bottom_x2Block != null && bottom_x2Block.hexaObjectAttribute.isRemoveAble 
                                                    && colorType == bottom_x2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(lefttop_x2Block);
							
							currentMatchList.Add(bottom_x2Block);
							
							// Uses the same deduplicating merge as the other checkers. New entries
							// keep the order of currentMatchList: source, Top, Topx2, then the
							// second pair.
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;

                            resultType = new Data_SpecialMatch();
                            
							resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);

                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Second candidate: the RightDown neighbour of data, used for both slots.
					DataPos top = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
					
					DataPos topx2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
					
					if(top != null && topx2 != null)
					{
						HexaObject topBlock = CreateManager.Instance.SelectBlockData(top.x, top.y);
						
						HexaObject topx2Block = CreateManager.Instance.SelectBlockData(topx2.x, topx2.y);
						
						if(topBlock != null && topBlock.hexaObjectAttribute.isRemoveAble  
                                            && colorType == topBlock.hexaObjectAttribute.colorType 
                                            && topx2Block != null && topx2Block.hexaObjectAttribute.isRemoveAble 
                                            && colorType == topx2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(topBlock);
							
							currentMatchList.Add(topx2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;
                            
                            resultType = new Data_SpecialMatch();
                            
                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);

                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Third candidate: the LeftTop neighbour of data, used for both slots.
					DataPos right = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
					
					DataPos rightx2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
					
					if(right != null && rightx2 != null)
					{
						HexaObject rightBlock = CreateManager.Instance.SelectBlockData(right.x, right.y);
						
						HexaObject rightx2Block = CreateManager.Instance.SelectBlockData(rightx2.x, rightx2.y);
						
						if(rightBlock != null && rightBlock.hexaObjectAttribute.isRemoveAble  
                                            && colorType == rightBlock.hexaObjectAttribute.colorType 
                                            && rightx2Block != null && rightx2Block.hexaObjectAttribute.isRemoveAble 
                                            && colorType == rightx2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(rightBlock);
							
							currentMatchList.Add(rightx2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;

                            resultType = new Data_SpecialMatch();

                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);
							
                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Fourth and last candidate. If it fails, the method ends and leaves
					// resultType null for the next checker.
					DataPos leftTop_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
					
					DataPos rightBottom_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
					
					if(leftTop_x2 != null && rightBottom_x2 != null)
					{
						HexaObject lefttop_x2Block = CreateManager.Instance.SelectBlockData(leftTop_x2.x, leftTop_x2.y);
						
						HexaObject bottom_x2Block = CreateManager.Instance.SelectBlockData(rightBottom_x2.x, rightBottom_x2.y);
						
						if(lefttop_x2Block != null && lefttop_x2Block.hexaObjectAttribute.isRemoveAble  
                                                    && colorType == lefttop_x2Block.hexaObjectAttribute.colorType 
                                                    && bottom_x2Block != null && bottom_x2Block.hexaObjectAttribute.isRemoveAble 
                                                    && colorType == bottom_x2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(lefttop_x2Block);
							
							currentMatchList.Add(bottom_x2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;

                            resultType = new Data_SpecialMatch();

                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);
							
                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
				}
			}
			
			else
			{
				// Top or Topx2 of the source is missing, so no pattern can be formed from this
				// position.
				currentMatchList = null;
				
				return;
			}
		}
	}
	
	/// <summary>
	/// The first pair is the RightTop neighbour of data in both slots. The second-pair candidates,
	/// all taken from data and tried in this order, are Down with Downx2, the RightDown neighbour,
	/// the LeftTop neighbour, then Top with Topx2. As in the other checkers, the first passing
	/// candidate wins and records a TNT at data's position.
	/// </summary>
	void CheckMatchVType_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
	{
		if( resultType != null )	return;
		List<HexaObject> currentMatchList = new List<HexaObject>();
		
		HexaObject sourceBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
		
		HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
		
		if(sourceBlock != null)
		{
			colorType = sourceBlock.hexaObjectAttribute.colorType;
			
			// The colour is read once before any lookup, and every neighbour is compared against
			// this one value.
			if(colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.NeedCheck)	return;
			
			currentMatchList.Add(sourceBlock);
			
			// First pair: both slots use the RightTop neighbour of data.
			DataPos leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
			
			DataPos bottom = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
			
			if(leftTop != null && bottom != null)
			{
				HexaObject leftTopBlock = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
				
				HexaObject bottomBlock = CreateManager.Instance.SelectBlockData(bottom.x, bottom.y);
				
				if(leftTopBlock != null && leftTopBlock.hexaObjectAttribute.isRemoveAble  
                                            && colorType == leftTopBlock.hexaObjectAttribute.colorType 
                                            && bottomBlock != null && bottomBlock.hexaObjectAttribute.isRemoveAble 
                                            && colorType == bottomBlock.hexaObjectAttribute.colorType)
				{
					
                    currentMatchList.Add(leftTopBlock);
					
					currentMatchList.Add(bottomBlock);	
					
					// First candidate: Down and Downx2 of data.
					DataPos lefttop_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
					
					DataPos bottom_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);
					
					if(lefttop_x2 != null && bottom_x2 != null)
					{
						HexaObject lefttop_x2Block = CreateManager.Instance.SelectBlockData(lefttop_x2.x, lefttop_x2.y);
						
						HexaObject bottom_x2Block = CreateManager.Instance.SelectBlockData(bottom_x2.x, bottom_x2.y);
						
						if(lefttop_x2Block != null && lefttop_x2Block.hexaObjectAttribute.isRemoveAble  
                                                    && colorType == lefttop_x2Block.hexaObjectAttribute.colorType 
                                                    && bottom_x2Block != null && bottom_x2Block.hexaObjectAttribute.isRemoveAble 
                                                    && colorType == bottom_x2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(lefttop_x2Block);
							
							currentMatchList.Add(bottom_x2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							// Nothing in these checkers clears the flag, so once any checker in a
							// pass finds a pattern, it stays set until the calling driver resets
							// it.
							allMatched = true;

                            resultType = new Data_SpecialMatch();
                            
							resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);

                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Second candidate: the RightDown neighbour of data, in both slots.
					DataPos top = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
					
					DataPos topx2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
					
					if(top != null && topx2 != null)
					{
						HexaObject topBlock = CreateManager.Instance.SelectBlockData(top.x, top.y);
						
						HexaObject topx2Block = CreateManager.Instance.SelectBlockData(topx2.x, topx2.y);
						
						if(topBlock != null && topBlock.hexaObjectAttribute.isRemoveAble  
                                            && colorType == topBlock.hexaObjectAttribute.colorType 
                                            && topx2Block != null && topx2Block.hexaObjectAttribute.isRemoveAble 
                                            && colorType == topx2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(topBlock);
							
							currentMatchList.Add(topx2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							// The record's sourceBlocks holds the same five entries that were
							// merged. The TNT is reported at data; for example, a source at (2,6)
							// yields posX 2 and posY 6.
							allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);

                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Third candidate: the LeftTop neighbour of data, in both slots.
					DataPos right = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
					
					DataPos rightx2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
					
					if(right != null && rightx2 != null)
					{
						HexaObject rightBlock = CreateManager.Instance.SelectBlockData(right.x, right.y);
						
						HexaObject rightx2Block = CreateManager.Instance.SelectBlockData(rightx2.x, rightx2.y);
						
						if(rightBlock != null && rightBlock.hexaObjectAttribute.isRemoveAble  
                                            && colorType == rightBlock.hexaObjectAttribute.colorType 
                                            && rightx2Block != null && rightx2Block.hexaObjectAttribute.isRemoveAble 
                                            && colorType == rightx2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(rightBlock);
							
							currentMatchList.Add(rightx2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);
							
                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Last candidate: Top and Topx2. Because it is tried after the other three, a
					// board where both Down/Downx2 and Top/Topx2 pass records the Down pair.
					DataPos leftTop_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
					
					DataPos rightBottom_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Topx2);
					
					if(leftTop_x2 != null && rightBottom_x2 != null)
					{
						HexaObject lefttop_x2Block = CreateManager.Instance.SelectBlockData(leftTop_x2.x, leftTop_x2.y);
						
						HexaObject bottom_x2Block = CreateManager.Instance.SelectBlockData(rightBottom_x2.x, rightBottom_x2.y);
						
						if(lefttop_x2Block != null && lefttop_x2Block.hexaObjectAttribute.isRemoveAble  
                                                    && colorType == lefttop_x2Block.hexaObjectAttribute.colorType 
                                                    && bottom_x2Block != null && bottom_x2Block.hexaObjectAttribute.isRemoveAble 
                                                    && colorType == bottom_x2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(lefttop_x2Block);
							
							currentMatchList.Add(bottom_x2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);
							
                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
				}
			}
			
			else
			{
				// A missing first-pair position ends the check without touching mainMatchList or
				// resultType.
				currentMatchList = null;
				
				return;
			}
		}
	}

	/// <summary>
	/// The first pair is the RightDown neighbour of data in both slots. The second-pair candidates,
	/// taken from data in this order, are the RightTop neighbour, Top with Topx2, Down with Downx2,
	/// then the LeftDown neighbour. It uses the same directions as CheckMatchVType_1_1, but
	/// measures the second pair from the source rather than from the first pair's cell.
	/// </summary>
	void CheckMatchVType_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
	{
		// An earlier checker's result wins; this checker then returns without reading the board.
		if( resultType != null )	return;
		List<HexaObject> currentMatchList = new List<HexaObject>();
		
		HexaObject sourceBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
		
		HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
		
		if(sourceBlock != null)
		{
			colorType = sourceBlock.hexaObjectAttribute.colorType;
			
			// A source without a usable colour cannot anchor a pattern, so no neighbours are
			// fetched.
			if(colorType == HexaObjectDefine.ColorType.None || colorType == HexaObjectDefine.ColorType.NeedCheck)	return;
			
			currentMatchList.Add(sourceBlock);
			
			// First pair: both slots use the RightDown neighbour of data. A null position skips to
			// the else branch.
			DataPos leftTop = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
			
			DataPos bottom = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
			
			if(leftTop != null && bottom != null)
			{
				HexaObject leftTopBlock = CreateManager.Instance.SelectBlockData(leftTop.x, leftTop.y);
				
				HexaObject bottomBlock = CreateManager.Instance.SelectBlockData(bottom.x, bottom.y);
				
				// Same removable-and-same-colour test as the other checkers. A neighbour of
				// another colour, or one flagged not removable, rejects the whole pattern.
				if(leftTopBlock != null && leftTopBlock.hexaObjectAttribute.isRemoveAble  
                                            && colorType == leftTopBlock.hexaObjectAttribute.colorType 
                                            && bottomBlock != null && bottomBlock.hexaObjectAttribute.isRemoveAble 
                                            && colorType == bottomBlock.hexaObjectAttribute.colorType)
				{
					
                    currentMatchList.Add(leftTopBlock);
					
					currentMatchList.Add(bottomBlock);	
					
					// First candidate: the RightTop neighbour of data, in both slots.
					DataPos lefttop_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
					
					DataPos bottom_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
					
					if(lefttop_x2 != null && bottom_x2 != null)
					{
						HexaObject lefttop_x2Block = CreateManager.Instance.SelectBlockData(lefttop_x2.x, lefttop_x2.y);
						
						HexaObject bottom_x2Block = CreateManager.Instance.SelectBlockData(bottom_x2.x, bottom_x2.y);
						
						if(lefttop_x2Block != null && lefttop_x2Block.hexaObjectAttribute.isRemoveAble  
                                                    && colorType == lefttop_x2Block.hexaObjectAttribute.colorType 
                                                    && bottom_x2Block != null && bottom_x2Block.hexaObjectAttribute.isRemoveAble 
                                                    && colorType == bottom_x2Block.hexaObjectAttribute.colorType)
						{
							
							currentMatchList.Add(lefttop_x2Block);
							
							currentMatchList.Add(bottom_x2Block);
		
							// Adds only the objects that mainMatchList does not already contain,
							// so blocks shared with earlier matches are kept once.
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;
                            resultType = new Data_SpecialMatch();

                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);
                            
							resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Second candidate: Top and Topx2 of data. It is reached only if the RightTop
					// test failed, with currentMatchList still at three entries.
					DataPos top = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
					
					DataPos topx2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Topx2);
					
					if(top != null && topx2 != null)
					{
						HexaObject topBlock = CreateManager.Instance.SelectBlockData(top.x, top.y);
						
						HexaObject topx2Block = CreateManager.Instance.SelectBlockData(topx2.x, topx2.y);
						
						if(topBlock != null && topBlock.hexaObjectAttribute.isRemoveAble  
                                            && colorType == topBlock.hexaObjectAttribute.colorType 
                                            && topx2Block != null && topx2Block.hexaObjectAttribute.isRemoveAble 
                                            && colorType == topx2Block.hexaObjectAttribute.colorType)
						{
							
							currentMatchList.Add(topBlock);
							
							currentMatchList.Add(topx2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;
                            resultType = new Data_SpecialMatch();

                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);
							
                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Third candidate: Down and Downx2 of data.
					DataPos right = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
					
					DataPos rightx2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);
					
					if(right != null && rightx2 != null)
					{
						HexaObject rightBlock = CreateManager.Instance.SelectBlockData(right.x, right.y);
						
						HexaObject rightx2Block = CreateManager.Instance.SelectBlockData(rightx2.x, rightx2.y);
						
						if(rightBlock != null && rightBlock.hexaObjectAttribute.isRemoveAble  
                                                && colorType == rightBlock.hexaObjectAttribute.colorType 
                                                && rightx2Block != null && rightx2Block.hexaObjectAttribute.isRemoveAble 
                                                && colorType == rightx2Block.hexaObjectAttribute.colorType)
						{
						
							currentMatchList.Add(rightBlock);
							
							currentMatchList.Add(rightx2Block);
			
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;
                            resultType = new Data_SpecialMatch();
                            resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);
							
							resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
					
					// Fourth candidate: the LeftDown neighbour of data. If it fails, the method
					// ends without a result.
					DataPos leftTop_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
					
					DataPos rightBottom_x2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
					
					if(leftTop_x2 != null && rightBottom_x2 != null)
					{
						HexaObject lefttop_x2Block = CreateManager.Instance.SelectBlockData(leftTop_x2.x, leftTop_x2.y);
						
						HexaObject bottom_x2Block = CreateManager.Instance.SelectBlockData(rightBottom_x2.x, rightBottom_x2.y);
						
						if(lefttop_x2Block != null && lefttop_x2Block.hexaObjectAttribute.isRemoveAble  
                                                    && colorType == lefttop_x2Block.hexaObjectAttribute.colorType 
                                                    && bottom_x2Block != null && bottom_x2Block.hexaObjectAttribute.isRemoveAble 
                                                    && colorType == bottom_x2Block.hexaObjectAttribute.colorType)
						{
							
                            currentMatchList.Add(lefttop_x2Block);
							
							currentMatchList.Add(bottom_x2Block);
							
							for(int i = 0; i < currentMatchList.Count; ++i)
							{
								if(mainMatchList.Contains(currentMatchList[i]) == false)
								{
									mainMatchList.Add(currentMatchList[i]);
								}	
							}
							
							allMatched = true;

                            resultType = new Data_SpecialMatch();
                            
							resultType.sourceBlocks = new List<HexaObject>();

                            resultType.sourceBlocks.AddRange(currentMatchList);

                            resultType.posX = data.x;

                            resultType.posY = data.y;

                            resultType.specialMatchColorType = colorType;

                            resultType.specialMatchType = HexaObjectDefine.BlockType.TNT;
							
							return;
						}
					}
				}
			}
			
			else
			{
				// Either first-pair position is missing, so the caller's list and resultType are
				// left as they were.
				currentMatchList = null;
				
				return;
			}
		}
	}
}
