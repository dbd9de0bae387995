// Stand-in for the push notification plugin (PushNotification.Plugin): the device hands out a fresh
// token on Register and prints it as [push]; no messaging service is reached.
using System;
using Newtonsoft.Json.Linq;
using PushNotification.Plugin.Abstractions;

namespace PushNotification.Plugin.Abstractions
{
    public enum DeviceType { Android, iOS, WindowsPhone, Windows }

    public interface IPushNotificationListener
    {
        void OnMessage(JObject values, DeviceType deviceType);
        void OnRegistered(string token, DeviceType deviceType);
        void OnUnregistered(DeviceType deviceType);
        void OnError(string message, DeviceType deviceType);
        bool ShouldShowNotification();
    }

    public interface IPushNotification
    {
        string Token { get; }
        void Register();
    }
}

namespace PushNotification.Plugin
{
    public static class CrossPushNotification
    {
        static PushNotificationImplementation current;

        public static string SenderId { get; private set; }
        public static IPushNotificationListener PushNotificationListener { get; private set; }

        public static IPushNotification Current =>
            current ?? (current = new PushNotificationImplementation());

        public static void Initialize<T>(string senderId) where T : IPushNotificationListener, new()
        {
            SenderId = senderId;
            PushNotificationListener = new T();
        }

        class PushNotificationImplementation : IPushNotification
        {
            public string Token { get; private set; }

            public void Register()
            {
                var listener = PushNotificationListener ??
                    throw new InvalidOperationException("CrossPushNotification.Initialize must be called before Register.");
                // Each call makes a new random token and calls OnRegistered before Register
                // returns; the plugin instead gets its token from the messaging service.
                Token = Guid.NewGuid().ToString("N");
                Console.WriteLine($"[push] {Token}");
                listener.OnRegistered(Token, DeviceType.Android);
            }
        }
    }
}
