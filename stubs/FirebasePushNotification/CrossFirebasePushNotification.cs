// Stand-in for the push service (Plugin.FirebasePushNotification): no push server here. The phone
// stand-in delivers an opened notification, as a phone does when its user taps one.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; set; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager
    {
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        public void NotificationOpened(IDictionary<string, object> data)
        {
            Console.WriteLine("[notificación abierta] " + string.Join(", ", data));
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
        }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) => Data = data;
        public IDictionary<string, object> Data { get; }
    }
}
