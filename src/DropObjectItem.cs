using System;

/// <summary>
/// Unlike CollectObject, this has no Serializable attribute, so Unity's serializer skips fields of
/// this type.
/// </summary>
public class DropObjectItem{
	/// <summary>
	/// 드랍 객체 변수
	/// </summary>
	public ObjectType dropObjectType;
	/// <summary>
	/// 드랍 객체 확률
	/// </summary>
	public Int16 dropRate;
}

/// <summary>
/// colorType defaults to None; the other fields default to their enum's zero value.
/// </summary>
[Serializable]
public class ObjectType{
	/// <summary>
	/// 구성 블럭
	/// </summary>
	public HexaObjectDefine.BlockType blockType;
	/// <summary>
	/// 구성 색
	/// </summary>
	public HexaObjectDefine.ColorType colorType = HexaObjectDefine.ColorType.None;
	/// <summary>
	/// 구성 오브젝트 
	/// </summary>
	public HexaObjectDefine.ObstacleType obstacleType;
}
