// Stand-in for Firebase Analytics (Firebase.Analytics): an event is printed as [analytics] instead of
// being sent to Firebase.
using System;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        public static class Event
        {
            public const string SelectContent = "select_content";
        }

        public static class Param
        {
            public const string Content = "content";
            public const string ItemId = "item_id";
            public const string ItemName = "item_name";
        }

        FirebaseAnalytics() { }

        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();

        public void LogEvent(string name, Bundle parameters) =>
            Console.WriteLine($"[analytics] {name} " + string.Join(" ", parameters.Values.Select(p => $"{p.Key}={p.Value}")));
    }
}
