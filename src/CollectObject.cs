using System;

/// <summary>
/// Marked Serializable so Unity can store it inside other serialized objects.
/// </summary>
[Serializable]
public class CollectObject{
	/// <summary>
	/// 콜렉트 객체 변수
	/// </summary>
	public ObjectType collectObjectType;
	/// <summary>
	/// 콜렉트 목표 개수
	/// </summary>
	public Int16 collectCount;
}
