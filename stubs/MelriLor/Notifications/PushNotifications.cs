// Stand-in for the maker's push notification service (MelriLor.Notifications): registering gives the device a token.
using System;

namespace MelriLor.Notifications
{
	public class PushNotifications
	{
		static PushNotifications s_instance;

		public static PushNotifications Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new PushNotifications();
				}
				return s_instance;
			}
		}

		public event Action<string> DeviceRegistered;
		public event Action<string> DeviceRegistrationError;

		// The device's push token, made at its first registration and kept after.
		public string DeviceToken { get; private set; }

		public void RegisterDevice()
		{
			if (DeviceToken == null)
			{
				DeviceToken = Guid.NewGuid().ToString("N");
			}
			if (DeviceRegistered != null)
			{
				DeviceRegistered(DeviceToken);
			}
		}
	}
}
