/*
 * Schedules and cancels Android local notifications: a chain of four free-crate reminders and one
 * daily-challenge reminder, timed from Player.Instance.FreeCrateTime. Start creates the
 * notification channel and then runs the resume handler. Each scheduling entry point first cancels
 * the ids it is about to reuse, so repeated calls replace notifications rather than stack them.
 * Reminder times landing between 22:00 and 07:59 are pushed forward to about 08:00.
 * FastForwardToNotification and DebugResetFreeCrateTime rewrite the stored crate time and a step
 * counter on Player to bring reminders forward for testing.
 */
using System;
using UnityEngine;

public class LocalNotifications : MonoBehaviour
{
	public static LocalNotifications Instance;

	private const string CHANNEL_ID_DEFAULT = "default_channel_id";

	/// <summary>
	/// GMessages, GDelays and GNotificationIds are parallel arrays read by the same index 0..3 in
	/// the free-crate loops, which hard-code a count of 4.
	/// </summary>
	private readonly string[] GMessages = new string[]
	{
		"Your free crate is here!",
		"Don’t forget to collect your free crate",
		"Rewards are waiting in your free crate",
		"Don’t forget you have a free crate waiting!",
	};

	private readonly string[] MMessages = new string[]
	{
		"New Daily Challenges Available. Can you beat them all?",
	};

	private readonly int[] GDelaysDebug = new int[]
	{
		1, 2, 3, 4,
	};

	private readonly int[] MDelaysDebug = new int[]
	{
		2, 1,
	};

	/// <summary>
	/// Hours after FreeCrateTime for each free-crate reminder.
	/// </summary>
	private readonly int[] GDelays = new int[]
	{
		6, 24, 120, 288,
	};

	/// <summary>
	/// MDelays[0] is the hours from FreeCrateTime to the daily reminder (48). MDelays[1] is the
	/// shortest lead in hours from now that OnChallengeRewardCollected uses.
	/// </summary>
	private readonly int[] MDelays = new int[]
	{
		2 * 24, 6,
	};

	private string GNotificationName = "GNotification";
	private string MNotificationName = "MNotification";

	private readonly int[] GNotificationIds = new int[]
	{
		1, 2, 3, 4
	};

	private readonly int[] MNotificationIds = new int[]
	{
		101,
	};

	#region Setup

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		// The channel id must exist before SendNotification posts to CHANNEL_ID_DEFAULT.
		PartaGames.Android.LocalNotificationUnity.CreateChannel(CHANNEL_ID_DEFAULT, "Default", "Default Channel");

		OnReturnedToGame();
	}

	private void OnApplicationPause(bool value)
	{
		// Unity passes false when the app resumes from pause.
		if (!value)
			OnReturnedToGame();
	}

	#endregion

	#region Private Debug Methods

	public bool OnCheckIfNotificationsEnabled()
	{
		return CheckIfNotificationsEnabled();
	}

	#endregion

	#region Callers


	public void OnReturnedToGame()
	{
		ClearBadge();
	}

	public void OnTestNotification()
	{
		ScheduleNotification(GNotificationName, 200, "This is a test", DateTime.Now.AddSeconds(10));
	}

	public void OnFreeCrateClaimed(bool saveRequired = true)
	{
		// Resets the fast-forward step so the next debug run starts from the first reminder.
		Player.Instance.DebugLocalNotificationStep = 0;

		if (saveRequired)
			Player.Instance.Save();

		// Cancels all five ids so rescheduling replaces the earlier set.
		ClearAllNotifications();

		DateTime CurrentInterval = Player.Instance.FreeCrateTime;
		DateTime[] Intervals = new DateTime[4];

		for (int i = 0; i < 4; i++)
		{
			Intervals[i] = CurrentInterval + new TimeSpan(0, GDelays[i], 0, 0);

			// The first reminder, 6 hours out, is never moved out of the night window.
			if (i > 0)
			{
				if (Intervals[i].Hour >= 22)
				{
					// Example: 22:30 gets 32-23=9 hours plus 30 minutes, giving 08:00 the next
					// day. Seconds are kept.
					Intervals[i] += new TimeSpan(0, 32 - (Intervals[i].Hour + 1), 60 - Intervals[i].Minute, 0);
				}
				else if (Intervals[i].Hour < 8)
				{
					// Example: 03:20 gets 8-4=4 hours plus 40 minutes, giving 08:00.
					Intervals[i] += new TimeSpan(0, 8 - (Intervals[i].Hour + 1), 60 - Intervals[i].Minute, 0);
				}
			}

			//don't schedule if negative, which would happen if the player fast-forwarded, claimed the crate yet it didnt get reset properly
			if ((Intervals[i] - DateTime.Now).TotalSeconds < 0)
				continue;

			ScheduleNotification(GNotificationName, GNotificationIds[i], GMessages[i], Intervals[i], i == 0 ? 1 : 0);
		}

		// Daily local notification

		DateTime daily = Player.Instance.FreeCrateTime + new TimeSpan(0, MDelays[0], 0, 0);

		if (daily.Hour >= 22)
		{
			daily += new TimeSpan(0, 32 - (daily.Hour + 1), 60 - daily.Minute, 0);
		}
		else if (daily.Hour < 8)
		{
			daily += new TimeSpan(0, 8 - (daily.Hour + 1), 60 - daily.Minute, 0);
		}

		// Only a future time is scheduled.
		if ((daily - DateTime.Now).TotalSeconds > 0)
		{
			ScheduleNotification(MNotificationName, MNotificationIds[0], MMessages[0], daily);
		}
	}

	public void OnChallengeRewardCollected()
	{
		// Cancels only the daily id, leaving the free-crate chain untouched.
		ClearChallengeNotification();

		//then have daily challenge update daily log every day
		TimeSpan timespan = DateTime.Now - Player.Instance.FreeCrateTime;

		// make sure daily notification not 2nd day free crate
		if (timespan.TotalHours >= MDelays[0])
		{
			// With 48 or more hours since the crate time, the reminder goes MDelays[1] (6) hours
			// from now.
			DateTime daily1day = DateTime.Now + new TimeSpan(0, MDelays[1], 0, 0);

			if (daily1day.Hour >= 22)
			{
				daily1day += new TimeSpan(0, 32 - (daily1day.Hour + 1), 60 - daily1day.Minute, 0);
			}
			else if (daily1day.Hour < 8)
			{
				daily1day += new TimeSpan(0, 8 - (daily1day.Hour + 1), 60 - daily1day.Minute, 0);
			}

			// make sure time not pass
			if ((daily1day - DateTime.Now).TotalSeconds > 0)
			{
				ScheduleNotification(MNotificationName, MNotificationIds[0], MMessages[0], daily1day);
			}
		}
		else // crate pass 1 day
		{
			DateTime daily1day;

			// Otherwise it waits until the 48-hour mark, but never less than 6 hours. At 30 hours
			// elapsed, 18 remain, so it fires now+18h. At 45 hours elapsed, 3 ≤ 6, so it fires
			// now+6h.
			if (MDelays[0] - timespan.TotalHours <= MDelays[1])
				daily1day = DateTime.Now + new TimeSpan(0, MDelays[1], 0, 0);
			else
				daily1day = DateTime.Now + new TimeSpan(0, (int)(MDelays[0] - timespan.TotalHours), 0, 0);

			if (daily1day.Hour >= 22)
			{
				daily1day += new TimeSpan(0, 32 - (daily1day.Hour + 1), 60 - daily1day.Minute, 0);
			}
			else if (daily1day.Hour < 8)
			{
				daily1day += new TimeSpan(0, 8 - (daily1day.Hour + 1), 60 - daily1day.Minute, 0);
			}

			// make sure time not pass
			if ((daily1day - DateTime.Now).TotalSeconds > 0)
			{
				ScheduleNotification(MNotificationName, MNotificationIds[0], MMessages[0], daily1day);
			}
		}
	}

	public void FastForwardToNotification()
	{
		// Step 0 backdates the crate time by 5h59m, so the 6-hour reminder lands about one minute
		// from now.
		if (Player.Instance.DebugLocalNotificationStep == 0)
			Player.Instance.FreeCrateTime = DateTime.Now - new TimeSpan(0, 5 * 60 + 59, 0);

		ClearAllNotifications();

		DateTime FreeCrateTime = Player.Instance.FreeCrateTime;

		DateTime[] Intervals = new DateTime[4];

		TimeSpan offset = TimeSpan.Zero;

		for (int i = Player.Instance.DebugLocalNotificationStep; i < 4; i++)
		{
			Intervals[i] = FreeCrateTime + new TimeSpan(0, GDelays[i], 0, 0);

			if (i > 0)
			{
				if (Intervals[i].Hour >= 22)
				{
					Intervals[i] += new TimeSpan(0, 32 - (Intervals[i].Hour + 1), 60 - Intervals[i].Minute, 0);
				}
				else if (Intervals[i].Hour < 8)
				{
					Intervals[i] += new TimeSpan(0, 8 - (Intervals[i].Hour + 1), 60 - Intervals[i].Minute, 0);
				}


				//start offseting once we get the new appropriate offset
				if (i == Player.Instance.DebugLocalNotificationStep)
				{
					TimeSpan TempOffset = Intervals[i] - FreeCrateTime;

					// Subtracting this offset puts the current step's reminder about one minute
					// from now. The same offset is then applied to every later reminder, which
					// keeps their spacing.
					offset = new TimeSpan(TempOffset.Days, TempOffset.Hours, TempOffset.Minutes - 1, 0) - (DateTime.Now - FreeCrateTime);
				}

				Intervals[i] -= offset;
			}

			//don't schedule if negative, which would happen if the player fast-forwarded, claimed the crate yet it didnt get reset properly
			if ((Intervals[i] - DateTime.Now).TotalSeconds < 0)
				continue;

			ScheduleNotification(GNotificationName, GNotificationIds[i], GMessages[i], Intervals[i], i == 0 ? 1 : 0);
		}

		// Daily local notification

		DateTime daily = Player.Instance.FreeCrateTime + new TimeSpan(0, MDelays[0], 0, 0);

		if (daily.Hour >= 22)
		{
			daily += new TimeSpan(0, 32 - (daily.Hour + 1), 60 - daily.Minute, 0);
		}
		else if (daily.Hour < 8)
		{
			daily += new TimeSpan(0, 8 - (daily.Hour + 1), 60 - daily.Minute, 0);
		}

		if ((daily - DateTime.Now).TotalSeconds > 0)
		{
			ScheduleNotification(MNotificationName, MNotificationIds[0], MMessages[0], daily);
		}

		// Step cycles 0,1,2,3,0 across calls and is saved with the player.
		Player.Instance.DebugLocalNotificationStep++;

		if (Player.Instance.DebugLocalNotificationStep > 3)
		{
			Player.Instance.DebugLocalNotificationStep = 0;
		}

		Player.Instance.Save();
	}

	public void DebugResetFreeCrateTime()
	{
		Player.Instance.FreeCrateTime = DateTime.Now - new TimeSpan(0, 5 * 60 + 59, 0);
		Player.Instance.Save();
	}
	#endregion

	#region Notification System

	#region Fulll Methods

	private bool CheckIfNotificationsEnabled()
	{
		// Always returns true.
		return true;
	}

	private void EnableNotifications()
	{
	}

	private void ClearAllNotifications()
	{
		PartaGames.Android.LocalNotificationUnity.CancelNotification(GNotificationIds[0]);
		PartaGames.Android.LocalNotificationUnity.CancelNotification(GNotificationIds[1]);
		PartaGames.Android.LocalNotificationUnity.CancelNotification(GNotificationIds[2]);
		PartaGames.Android.LocalNotificationUnity.CancelNotification(GNotificationIds[3]);

		PartaGames.Android.LocalNotificationUnity.CancelNotification(MNotificationIds[0]);
	}

	private void ClearBadge()
	{
	}

	private void ClearChallengeNotification()
	{
		PartaGames.Android.LocalNotificationUnity.CancelNotification(MNotificationIds[0]);
	}

	private void ScheduleNotification(string notificationType, int notifiationId, string text, DateTime dateTime, int badgeNumber = 0)
	{
		EnableNotifications();

		// The title is fixed. notificationType and badgeNumber are not passed to the plugin.
		PartaGames.Android.LocalNotificationUnity.SendNotification(CHANNEL_ID_DEFAULT, "Dead Zed", text, dateTime, notifiationId);
	}

	#endregion
	#endregion
}
