using UnityEngine;
using System;


// ※ GameGlobalData.cs ########################################

#region class-Items => 코인, 하트

[Serializable]
public class Items
{
	/// <summary>
	/// Public fields serialize by name, so renaming them breaks stored data.
	/// </summary>
	public bool success;
	public ResultObj result;			// 자식 class 를 가진 데이터 구조
}

#endregion class-Items
