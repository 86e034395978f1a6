// Stand-in for the NativeShare plug-in (static share-sheet API with a completion event), written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
	public enum SharingResult
	{
		Unknown,
		Success,
		Failure,
		Failed,
		Cancelled,
		Shared,
		Saved,
		ResultDone,
		ResultAdded,
		ResultCancelled,
		ResultUnknown,
		NetworkNotReachable,
		ErrorAndroid,
		UnityStandalone,
		KakaoTalk_Default,
		Default_SMS
	}

	/// <summary>A share the game asked for.</summary>
	public sealed class StandInShare
	{
		public string Title;
		public string Text;
		public string Url;
		public bool WithTexture;
		public SharingResult Result;
	}

	private static bool loaded;
	private static SharingResult result;

	/// <summary>Every share asked for, in order.</summary>
	public static readonly List<StandInShare> StandInShares = new List<StandInShare>();

	public static event Action<SharingResult> OnShareCompleted;

	/// <summary>
	/// The result every share ends with: the environment variable HEXA_SHARE_RESULT (a SharingResult name,
	/// read once at first use), default Success. The start or a test may set it.
	/// </summary>
	public static SharingResult StandInResult
	{
		get
		{
			if (!loaded)
			{
				loaded = true;
				result = SharingResult.Success;
				SharingResult parsed;
				string value = Environment.GetEnvironmentVariable("HEXA_SHARE_RESULT");
				if (!string.IsNullOrEmpty(value) && Enum.TryParse(value.Trim(), true, out parsed))
				{
					result = parsed;
				}
			}
			return result;
		}
		set
		{
			loaded = true;
			result = value;
		}
	}

	public static void ShareText(string title, string text, string url)
	{
		Share(title, text, url, false);
	}

	public static void ShareTexture(Texture2D texture, string title, string text, string url)
	{
		Share(title, text, url, texture != null);
	}

	public static void StandInReset()
	{
		loaded = false;
		StandInShares.Clear();
	}

	private static void Share(string title, string text, string url, bool withTexture)
	{
		SharingResult outcome = StandInResult;
		StandInShares.Add(new StandInShare { Title = title, Text = text, Url = url, WithTexture = withTexture, Result = outcome });
		EngineLoop.Post(() => OnShareCompleted?.Invoke(outcome));
	}
}
