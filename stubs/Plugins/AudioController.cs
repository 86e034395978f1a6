// Stand-in for ClockStone Audio Toolkit's AudioController (static Play/Stop API), written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays nothing, but knows what is playing: an id whose name starts with "bgm" plays until stopped;
/// any other id plays for <see cref="StandInEffectSeconds"/> of unscaled time.
/// </summary>
public class AudioController
{
	public static float StandInEffectSeconds = 1f;

	/// <summary>Every id played, in order.</summary>
	public static readonly List<string> StandInPlayed = new List<string>();

	// id -> unscaled time when it stops (float.MaxValue: until stopped)
	private static readonly Dictionary<string, float> playing = new Dictionary<string, float>();
	private static readonly HashSet<string> paused = new HashSet<string>();

	/// <summary>The ids playing now.</summary>
	public static List<string> StandInPlaying
	{
		get
		{
			var ids = new List<string>();
			foreach (string id in playing.Keys)
			{
				if (IsPlaying(id))
				{
					ids.Add(id);
				}
			}
			ids.Sort(System.StringComparer.Ordinal);
			return ids;
		}
	}

	public static void Play(string audioID)
	{
		if (string.IsNullOrEmpty(audioID))
		{
			return;
		}
		StandInPlayed.Add(audioID);
		paused.Remove(audioID);
		bool music = audioID.StartsWith("bgm", System.StringComparison.OrdinalIgnoreCase);
		playing[audioID] = music ? float.MaxValue : Time.unscaledTime + StandInEffectSeconds;
	}

	public static bool IsPlaying(string audioID)
	{
		float until;
		if (audioID == null || !playing.TryGetValue(audioID, out until))
		{
			return false;
		}
		if (paused.Contains(audioID))
		{
			return false;
		}
		if (until != float.MaxValue && Time.unscaledTime >= until)
		{
			playing.Remove(audioID);
			return false;
		}
		return true;
	}

	public static void Stop(string audioID)
	{
		if (audioID == null)
		{
			return;
		}
		playing.Remove(audioID);
		paused.Remove(audioID);
	}

	public static void StopAll()
	{
		playing.Clear();
		paused.Clear();
	}

	public static void PauseAll()
	{
		foreach (string id in new List<string>(playing.Keys))
		{
			if (IsPlaying(id))
			{
				paused.Add(id);
			}
		}
	}

	public static void StandInReset()
	{
		StopAll();
		StandInPlayed.Clear();
	}
}
