/*
 * Converts level data between object lists and delimited text. Block and tile records are each
 * encoded by their own Serialize into tokens joined with '_', and nested block lists join groups
 * with '&'. The reading methods split on the same characters. Drop-rate and collect-goal entries
 * use the readable form blockType^colorType^obstacleType:number, joined with '_' within a group
 * and '&' between drop points. The separator arrays hold these same characters for the parsers, so
 * writers and readers must stay in agreement.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;

public class DataParsingManager  : Singleton<DataParsingManager>{
	readonly char[]  SEPARATOR_OF_DROPPOINT = {'&'};
	readonly char[]  SEPARATOR_WITH_DROPBLOCKS = {'_'};
	readonly char[]  SEPARATOR_BETWEEN_DROPBLOCKTYPE_AND_DROPRATE = {':'};
	readonly char[]  SEPARATOR_OF_DROPBLOCKTYPE = {'^'};

	protected DataParsingManager() {}
	public void Start()
	{
	}

	/// <summary>
	/// Serializes every entry in order, with '_' only between entries. An empty list yields an
	/// empty string.
	/// </summary>
	public string ConvertBlockDataObjectListToText(List<BlockDataObject> dataObjectList)
	{
		StringBuilder resultStringBuilder  = new StringBuilder();
		
		for(int i = 0; i < dataObjectList.Count; i++)
		{
			resultStringBuilder.Append(BlockDataObject.Serialize( dataObjectList[i] ));

			if(i < dataObjectList.Count - 1)
			{
				resultStringBuilder.Append("_");
			}
		}

		return resultStringBuilder.ToString();
	}

	/// <summary>
	/// A null element emits an empty token but still gets its '_' separator, so positions survive.
	/// A group [A, null, B] becomes "A__B" and reads back as [A, null, B] through
	/// ConvertTextToExtraBlockDataObjectList.
	/// </summary>
	public string ConvertBlockDataObjectListToText(List<List<BlockDataObject>> dataObjectList)
	{
		StringBuilder resultStringBuilder  = new StringBuilder();

		for(int i = 0; i < dataObjectList.Count; i++)
		{
			for(int j = 0; j < dataObjectList[i].Count; j++)
			{
				if(dataObjectList[i][j] != null)
				{
					resultStringBuilder.Append(BlockDataObject.Serialize( dataObjectList[i][j] ));
				}

				if(j < dataObjectList[i].Count - 1)
				{
					resultStringBuilder.Append("_");
				}
			}
			
			if(i < dataObjectList.Count - 1)
			{
				resultStringBuilder.Append("&");
			}
		}
		
		return resultStringBuilder.ToString();
	}

	public List<BlockDataObject> ConvertTextToBlockDataObjectList(string dataText)
	{
		List<BlockDataObject> dataObjectList = new List<BlockDataObject>();

		// Empty tokens are dropped, so this reader keeps no null placeholders, and an empty input
		// string yields an empty list.
		string[] data = dataText.Split('_');

		for(int i = 0; i < data.Length; i++) 
		{
			if(data[i] == string.Empty) continue;

			dataObjectList.Add(BlockDataObject.DeSerialize(data[i]));
		}

		return dataObjectList;
	}

	public List<List<BlockDataObject>> ConvertTextToExtraBlockDataObjectList(string dataText)
	{
		List<List<BlockDataObject>> dataObjectList = new List<List<BlockDataObject>>();
		List<BlockDataObject> innerList = new List<BlockDataObject>();
		
		// Every '&' piece becomes a group, including empty ones. "A&" gives two groups, and the
		// second holds a single null from splitting the empty string.
		string[] inner = dataText.Split('&');
		
		for(int i =0 ; i < inner.Length; i ++)
		{
			innerList = new List<BlockDataObject>();
			string[] data = inner[i].Split('_');

			for(int j = 0; j < data.Length; j++) 
			{
				BlockDataObject dataObject = null;

				if(data[j] != string.Empty)
				{
					dataObject = BlockDataObject.DeSerialize(data[j]);
				}

				innerList.Add(dataObject);
			}

			dataObjectList.Add(innerList);
		}
		
		return dataObjectList;
	}
	
	
	public string ConvertTileDataObjectListToText(List<TileDataObject> dataObjectList)
	{
		StringBuilder resultStringBuilder  = new StringBuilder();
		
		for(int i = 0; i < dataObjectList.Count; i++)
		{
			resultStringBuilder.Append(TileDataObject.Serialize( dataObjectList[i] ));
			
			if(i < dataObjectList.Count - 1)
			{
				resultStringBuilder.Append("_");
			}
		}
		
		return resultStringBuilder.ToString();
	}

	public List<TileDataObject> ConvertTextToTileDataObjectList(string dataText)
	{
		List<TileDataObject> dataObjectList = new List<TileDataObject>();
		
		// Every piece, including an empty one, is passed to TileDataObject.DeSerialize, so an
		// empty input still makes one call with an empty string.
		string[] data = dataText.Split('_');
		
		for(int i = 0; i < data.Length; i++) 
		{
			dataObjectList.Add(TileDataObject.DeSerialize(data[i]));
		}
		
		return dataObjectList;
	}

	/// <summary>
	/// 드랍포인트별 랜덤드랍 경우의 수 convert 
	/// </summary>
	/// <returns>The drop rate to text.</returns>
	/// <param name="dropPointList">Drop point list.</param>
	public string ConvertDropRateToText(List<List<DropObjectItem>> dropPointList){
		// Returns an empty string for null input. Enum fields are written as their int values.
		string rateText = string.Empty;
		if(dropPointList==null){
			return string.Empty;
		}
		for(int i=0;i<dropPointList.Count;i++){
			for(int j=0;j<dropPointList[i].Count;j++){
				// One drop point with entries (1,2,0, rate 50) and (3,1,0, rate 50) gives
				// "1^2^0:50_3^1^0:50". Each further point is appended after an '&'.
				rateText+=
					((int)dropPointList[i][j].dropObjectType.blockType)+
						"^"+((int)dropPointList[i][j].dropObjectType.colorType) +
						"^"+((int)dropPointList[i][j].dropObjectType.obstacleType)+
						":"+dropPointList[i][j].dropRate;
				if(j != dropPointList[i].Count-1){
					rateText+="_";
				}
			}
			if(i != dropPointList.Count-1){
				rateText+="&";
			}
		}
		return rateText;
	}

    /// <summary>
    /// 이번 레벨 콜렉트 목표 convert 
    /// </summary>
    /// <param name="collectList">Collect list.</param>
    /// <returns>The collect list to text.</returns>
    public string ConvertCollectListToText(List<CollectObject> collectList)
    {
        string collectText = string.Empty;
        for (int i = 0; i < collectList.Count; i++)
        {
            // Uses the same layout as drop rates, with collectCount after the ':'. A goal with
            // types 2, 1, 0 and count 30 gives "2^1^0:30".
            collectText +=
                    ((int) collectList[i].collectObjectType.blockType) +
                    "^" + ((int) collectList[i].collectObjectType.colorType) +
                    "^" + ((int) collectList[i].collectObjectType.obstacleType) +
                    ":" + collectList[i].collectCount;
            if (i != collectList.Count - 1)
            {
                collectText += "_";
            }
        }

        return collectText;
    }

	/// <summary>
	/// Returns null for null input. Empty '_' tokens are skipped. Each remaining token must hold a
	/// ':' and three '^'-separated integers, or indexing or parsing throws.
	/// </summary>
	public List<CollectObject> ConvertCollectObjectString(string data) {
		List<CollectObject> dropBlockList = new List<CollectObject>();
		if( data == null ) {
			dropBlockList = null;
			return dropBlockList;
		}
        
		dropBlockList = new List<CollectObject>();
        
		string[] dropBlockTexts = data.Split ( SEPARATOR_WITH_DROPBLOCKS, System.StringSplitOptions.RemoveEmptyEntries );
        
		for ( int i=0; i<dropBlockTexts.Length; ++i ) { 
			CollectObject dropBlock = new CollectObject();
			dropBlock.collectObjectType = new ObjectType();
            
			string[] blockTypeAndRateTexts = dropBlockTexts[i].Split ( SEPARATOR_BETWEEN_DROPBLOCKTYPE_AND_DROPRATE, System.StringSplitOptions.RemoveEmptyEntries );
            
			string[] blockTypes = blockTypeAndRateTexts[0].Split ( SEPARATOR_OF_DROPBLOCKTYPE, System.StringSplitOptions.RemoveEmptyEntries );
			dropBlock.collectObjectType.blockType = (HexaObjectDefine.BlockType)int.Parse ( blockTypes[0] );
			dropBlock.collectObjectType.colorType = (HexaObjectDefine.ColorType)int.Parse ( blockTypes[1] );
			dropBlock.collectObjectType.obstacleType = (HexaObjectDefine.ObstacleType)int.Parse ( blockTypes[2] );
			// The count must fit in a short, and short.Parse throws on text that is out of range
			// or non-numeric.
			dropBlock.collectCount = short.Parse ( blockTypeAndRateTexts[1] );
            
			dropBlockList.Add( dropBlock );
		}
        
		return dropBlockList;
	}

	public List<List<DropRateObject>> ParseDropBlockString( string data ) {

		// drop data는 드랍포인트별 drop data가 "&"로 구분이 되고 있다.
		// 따라서, 배열원소에는 각 드랍 포인트에 ganenrate될 drop object블럭 데이터가 들어가게 된다.
		// 그리고 나서 gernerate 될 블럭 데이터는 "_"로 구분이 되는데, _로 다시 한번 배열로 split해준다.
		// 각 블럭 데이터는 :로 확률부분과 블럭종류를  구분한다.
		// 앞 부분이 드랍객체에 대한 타입이이다.
		// 그리고 뒷 부분은 드랍객체에 대한 출현확률이다.

		// Data format
		// reference1 : blockType1^colorType2^obstacleType3:rage1 _ eauql
		//            : blockType1^colorType2^obstacleType3:rage1 _ unequal
		// refinve2   : unequal & equal & equal


		// 위에 숫자는 드랍 포인트별 어떤 블럭이 나올 것인지에 대한 블럭 type 들과
		// 각 블럭 type들에 대한 출현 확률이 와이 구분되어 적혀있다.
		// 다시 말하면, 하나의 블럭을 표현하는 방식은 Ball1^Small^Normal:50 이다.

		List<List<DropRateObject>> dropBlockList = new List<List<DropRateObject>>();

		// Splitting on '&' keeps empty pieces, so an empty drop point stays in place as an empty
		// list and later drop-point indices do not shift.
		string[] dropPointDataSet = data.Split ( SEPARATOR_OF_DROPPOINT, System.StringSplitOptions.None );
		
		for( int i=0; i<dropPointDataSet.Length; ++i ) {

			string 					 blockDataSet = dropPointDataSet[i];
			string[] 				 dropBlockTexts = blockDataSet.Split ( SEPARATOR_WITH_DROPBLOCKS, System.StringSplitOptions.RemoveEmptyEntries );
			List< DropRateObject > 	 dropInBlockList  = new List< DropRateObject >();
			
			for ( int j=0; j<dropBlockTexts.Length; ++j ) {
            
				DropRateObject dropBlock = new DropRateObject();
				dropBlock.dropObjectType = new DropObjectType();

				// blockType1^colorType2^obstacleType3:rage1 이 각 빈블럭 객체를 의미한다.
				// 여기서 객체타입과 확률이 구분되고 있음을 알 수 있다.

				string[] blockTypeAndRateTexts = dropBlockTexts[j].Split ( SEPARATOR_BETWEEN_DROPBLOCKTYPE_AND_DROPRATE, System.StringSplitOptions.RemoveEmptyEntries );
				
				string[] dropBlockTypes = blockTypeAndRateTexts[0].Split ( SEPARATOR_OF_DROPBLOCKTYPE, System.StringSplitOptions.RemoveEmptyEntries );

				// A block-type token of "74" is read as -1 before the enum cast.
				if(dropBlockTypes[0]=="74")
				{
					dropBlockTypes[0]="-1";
				}

				dropBlock.dropObjectType.blockType = (HexaObjectDefine.BlockType)int.Parse ( dropBlockTypes[0] );

				dropBlock.dropObjectType.colorType = (HexaObjectDefine.ColorType)int.Parse ( dropBlockTypes[1] );
				dropBlock.dropObjectType.obstacleType = (HexaObjectDefine.ObstacleType)int.Parse ( dropBlockTypes[2] );
				// The rate after the ':' must fit in a short.
				dropBlock.dropRate = short.Parse ( blockTypeAndRateTexts[1] );


				dropInBlockList.Add( dropBlock );
            
		
			}

			dropBlockList.Add( dropInBlockList );
		}

		// Pads the result to 9 drop-point lists with empty ones. Input "1^2^0:50&" gives 2 parsed
		// lists plus 7 empty ones. With more than 9 points the loop body never runs and every
		// point is kept.
		for(int i = 0; i < 9 - dropPointDataSet.Length; i++)
		{
			List< DropRateObject >  dropInBlockList  = new List< DropRateObject >();
			dropBlockList.Add(dropInBlockList);
		}
	
		return dropBlockList;
	}


	/// <summary>
	/// Round-trips a sample block and prints the encoded string followed by 1, 2 and 3.
	/// </summary>
	private void TestBinaryCheck()
	{
		// for test
		BlockDataObject b = new BlockDataObject();
		b.blockType = 1;
		b.positionX = 2;
		b.positionY = 3;
		
		print(BlockDataObject.Serialize(b));
		print(BlockDataObject.DeSerialize(BlockDataObject.Serialize(b)).blockType);
		print(BlockDataObject.DeSerialize(BlockDataObject.Serialize(b)).positionX);
		print(BlockDataObject.DeSerialize(BlockDataObject.Serialize(b)).positionY);
		// until here
	}
}//class DataParsingManager end
