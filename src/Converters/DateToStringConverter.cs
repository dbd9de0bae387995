/*
 * Turns a DateTime into relative text such as "3 days ago" for Xamarin.Forms bindings. The static
 * ConvertDate does the work, and the binding path only delegates to it. Conversion runs one way
 * only.
 */
using System;
using Xamarin.Forms;

namespace UAEOffersApp.Converters
{
    public class DateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or any value that is not a DateTime becomes an empty string instead of an
            // error.
            if (!(value is DateTime))
            {
                return "";
            }
            return ConvertDate((DateTime)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string ConvertDate(DateTime date)
        {
            //For converting based on UTC 
            var istZone = TimeZoneInfo.FindSystemTimeZoneById("Asia/Kolkata");
            // The current time is expressed in the "Asia/Kolkata" zone, and the incoming date is
            // subtracted from it as given, without converting it.
            var currentTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, istZone);

            var diff = currentTime - date;
            // Years and months round up whenever there is a remainder. For example, 400 days gives
            // 1 plus a partial year, so the result is "2 years ago". Exactly 365 days fails this
            // test and falls to months: 365/30 is 12 remainder 5, so the result is "13 months
            // ago".
            if (diff.Days > 365)
            {
                int year = diff.Days / 365;
                if (diff.Days % 365 != 0)
                {
                    year++;
                }

                return string.Format("{0} {1} ago", year, (year == 1) ? "year" : "years");
            }
            if (diff.Days > 30)
            {
                int month = diff.Days / 30;
                if (diff.Days % 30 != 0)
                {
                    month++;
                }

                return string.Format("{0} {1} ago", month, (month == 1) ? "month" : "months");
            }
            // Below 31 days, the whole days are shown as they are. Below one day, the first
            // non-zero unit among hours and minutes is shown.
            if (diff.Days > 0)
            {
                return string.Format("{0} {1} ago", diff.Days, (diff.Days == 1) ? "day" : "days");
            }
            if (diff.Hours > 0)
            {
                return string.Format("{0} {1} ago", diff.Hours, (diff.Hours == 1) ? "hour" : "hours");
            }
            if (diff.Minutes > 0)
            {
                return string.Format("{0} {1} ago", diff.Minutes, (diff.Minutes == 1) ? "minute" : "minutes");
            }
            if (diff.Seconds > 5)
            {
                return string.Format("{0} seconds ago", diff.Seconds);
            }
            // A date in the future gives a negative difference, so every earlier test fails and
            // the result is "just now".
            if (diff.Seconds <= 5)
            {
                return "just now";
            }

            return "";
        }
    }
}
