using System;
using Perception.Win32;

namespace Perception.Common
{
	/// <summary>Where a notification goes.</summary>
	public enum NotificationType
	{
		NotificationType_OnScreen,
		LogError,
	}

	/// <summary>What kind of notification it is.</summary>
	public enum NotifyType
	{
		NotifyType_Warning,
		PerceptionApplication,
	}

	/// <summary>
	/// Tells the user about something that happened in a part of the program. The notification is written to the
	/// program's log, and handed to whoever shows notifications on screen.
	/// </summary>
	public static class NotificationManager
	{
		/// <summary>Raised for each notification, with its type, kind, caption, message and short message.</summary>
		public static event Action<NotificationType, NotifyType, string, string, string> UserNotified;

		public static void NotifyUser(NotificationType Type, NotifyType Kind, string strCaption, string strMessage, string strShortMessage)
		{
			percLib32.PERC_LOG(strCaption, strMessage, Kind == NotifyType.NotifyType_Warning || Type == NotificationType.LogError ? percLib32.PercLogCategory.Warning : percLib32.PercLogCategory.USER);
			UserNotified?.Invoke(Type, Kind, strCaption, strMessage, strShortMessage);
		}
	}
}
