// Stand-in for the Firebase Unity SDK core (Firebase.FirebaseApp dependency check), written from the game's calls.
using System;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableOther
	}

	public sealed class FirebaseApp
	{
		private static bool loaded;
		private static DependencyStatus status;

		private FirebaseApp()
		{
		}

		/// <summary>
		/// What CheckDependencies answers: Available, unless the environment variable HEXA_FIREBASE is
		/// "unavailable" (read once, at first use). The start or a test may set it.
		/// </summary>
		public static DependencyStatus StandInStatus
		{
			get { Load(); return status; }
			set { Load(); status = value; }
		}

		/// <summary>How many times the game checked the dependencies.</summary>
		public static int StandInChecks { get; private set; }

		public static DependencyStatus CheckDependencies()
		{
			StandInChecks++;
			return StandInStatus;
		}

		/// <summary>Forgets the count and reads the environment again at next use.</summary>
		public static void StandInReset()
		{
			loaded = false;
			StandInChecks = 0;
		}

		private static void Load()
		{
			if (loaded)
			{
				return;
			}
			loaded = true;
			status = string.Equals((Environment.GetEnvironmentVariable("HEXA_FIREBASE") ?? string.Empty).Trim(), "unavailable", StringComparison.OrdinalIgnoreCase)
				? DependencyStatus.UnavailableOther
				: DependencyStatus.Available;
		}
	}
}
