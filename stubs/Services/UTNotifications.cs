// Stand-in for UTNotifications (local notifications), written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public readonly string title;
		public readonly string text;
		public readonly int id;
		public readonly IDictionary<string, string> userData;

		public ReceivedNotification(string title, string text, int id, IDictionary<string, string> userData)
		{
			this.title = title;
			this.text = text;
			this.id = id;
			this.userData = userData;
		}
	}

	/// <summary>A notification that the game scheduled.</summary>
	public sealed class ScheduledNotification
	{
		public int Id;
		public string Title;
		public string Text;
		public int TriggerInSeconds;
		/// <summary>0 for a one-time notification.</summary>
		public int IntervalSeconds;
	}

	public class Manager
	{
		public delegate void OnNotificationClickHandler(ReceivedNotification notification);

		private static Manager instance;

		/// <summary>Notifications scheduled and not cancelled (one per id).</summary>
		public readonly List<ScheduledNotification> StandInScheduled = new List<ScheduledNotification>();

		/// <summary>Notifications that were scheduled and then cancelled, in order.</summary>
		public readonly List<ScheduledNotification> StandInCancelled = new List<ScheduledNotification>();

		/// <summary>What happened, in order: "schedule ID", "repeat ID", "cancel-all".</summary>
		public readonly List<string> StandInLog = new List<string>();

		private Manager()
		{
		}

		public static Manager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Manager();
				}
				return instance;
			}
		}

		public bool StandInInitialized { get; private set; }

		public event OnNotificationClickHandler OnNotificationClicked;

		public bool Initialize(bool willHandleReceivedNotifications)
		{
			StandInInitialized = true;
			return true;
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
		{
			Put(new ScheduledNotification { Id = id, Title = title, Text = text, TriggerInSeconds = triggerInSeconds });
			StandInLog.Add("schedule " + id);
		}

		public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id)
		{
			Put(new ScheduledNotification { Id = id, Title = title, Text = text, TriggerInSeconds = firstTriggerInSeconds, IntervalSeconds = intervalSeconds });
			StandInLog.Add("repeat " + id);
		}

		public void CancelAllNotifications()
		{
			StandInCancelled.AddRange(StandInScheduled);
			StandInScheduled.Clear();
			StandInLog.Add("cancel-all");
		}

		/// <summary>Acts as the user tapping the scheduled notification with this id (raised on the frame loop).</summary>
		public void StandInClick(int id)
		{
			ScheduledNotification n = StandInScheduled.Find(s => s.Id == id);
			var received = new ReceivedNotification(n == null ? string.Empty : n.Title, n == null ? string.Empty : n.Text, id, new Dictionary<string, string>());
			EngineLoop.Post(() => OnNotificationClicked?.Invoke(received));
		}

		/// <summary>Forgets the instance, its subscribers and its records.</summary>
		public static void StandInReset()
		{
			instance = null;
		}

		private void Put(ScheduledNotification n)
		{
			StandInScheduled.RemoveAll(s => s.Id == n.Id);
			StandInScheduled.Add(n);
		}
	}
}
