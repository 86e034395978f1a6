/*
 * Singleton holding block, tile and warp lookup tables, board layout constants and one flag per
 * item button; the three tables exist only after Awake runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalDataManager : Singleton<GlobalDataManager>
{
	/// <summary>
	/// Created empty in Awake, so this is null before Awake runs.
	/// </summary>
	public Dictionary<string, HexaObject> BlockDataList;
	public Dictionary<string, TileObject> TileDataList;
	public Dictionary<int, Vector2> StartWarp;

	/// <summary>
	/// Readonly fields are fixed at construction and cannot be changed afterward.
	/// </summary>
	public readonly float BlockWidth = 0.999f;
	public readonly float BlockHeight = 0.999f;

	public readonly float TileWidth = 0.999f;
	public readonly float TileHeight = 0.999f;

	// 블록 보드 고유 앵커 값
	public readonly float TilePosAnchor_X = 4.0f;
	public readonly float TilePosAnchor_Y = 4.013f;

	// 육각 타일 기본 좌표 오프셋 설정 값
	public int LongLineMax_X = 3;
	public int ShortLineMax_X = 2;

	public int LongLineMaxTopY = 0;
	public int ShortLineMaxTopY = 1;

	public int LongLineMaxDownY = 6;
	public int ShortLineMaxDownY = 5;

	public bool isStartDropBlock = false;
	//아이템 클릭시 사용하기
	public bool isScssorsButton = false;
	public bool isPunchGunButton = false;
	public bool isSapButton = false;
	public bool isDartButton = false;
	public bool isNetButton = false;


	/// <summary>
	/// Protected, so only this class and derived types can construct it.
	/// </summary>
	protected GlobalDataManager() { }

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Awake()
	{
		BlockDataList = new Dictionary<string, HexaObject>();
		TileDataList = new Dictionary<string, TileObject>();
		StartWarp = new Dictionary<int, Vector2>();
	}
}
