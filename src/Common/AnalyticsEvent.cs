/*
 * Holds an event name and description that MainActivity sends to Firebase Analytics.
 */
namespace UAEOffersApp.Common
{
    public class AnalyticsEvent
    {
        public string Event { get; set; }

        public string Description { get; set; }
    }
}
