/*
 * Serializable shapes for a server reply about consent and age policy, plus location data holding
 * a country code; GDPRStatus built by its constructor starts with status -1.
 */
using UnityEngine;
using System;
using HexaFree.Util;

namespace Dorteria.GDPR
{
	public class LocationData
	{
		public string countryCode;
	}

	[Serializable]
	public class GDPR_Json
	{
		public bool success;
		public GDPRStatus gdpr_dorteria;
		public int gdpr_status;
		public int gdpr_policy;
		public int is_newmember;
		public int id;
		public int coppa_policy;
		public string coppa_birth;
		public int info_shutdown;
	}

	[Serializable]
	public class GDPRStatus
	{
		public int id;
		public int status;
		public string text_1;
		public string text_2;

		public GDPRStatus()
		{
			status = -1;
		}
	}
}
