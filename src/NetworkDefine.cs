/*
 * Holds nested plain data classes for network responses. The welcome-back response is marked
 * serializable so Unity serialization can fill its public fields by name.
 */
using System;
using UnityEngine;

/// <summary>
/// Network define.
/// </summary>
public class Network
{	
    /// <summary>
    /// Contents.
    /// </summary>
    public class contents
	{
		#region response
        [System.SerializableAttribute]
		public class Respnse_Welcomeback
		{
			public int sid;
			public string name;
			public int remain_time;
			public int reward_1;
			public int reward_1_num;
			public int reward_2;
			public int reward_2_num;
		}
        #endregion
    }
}
