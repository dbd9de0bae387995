using System;
using UAEOffersApp.Converters;
using Xunit;

namespace UAEOffersApp.Tests
{
    public class DateToStringConverterTests
    {
        static DateTime Ago(TimeSpan span) =>
            TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Kolkata")) - span;

        [Theory]
        [InlineData(400, 0, 0, 0, "2 years ago")]
        [InlineData(730, 0, 0, 0, "2 years ago")]
        [InlineData(31, 0, 0, 0, "2 months ago")]
        [InlineData(60, 0, 0, 0, "2 months ago")]
        [InlineData(1, 0, 0, 0, "1 day ago")]
        [InlineData(3, 5, 0, 0, "3 days ago")]
        [InlineData(0, 1, 0, 0, "1 hour ago")]
        [InlineData(0, 0, 5, 0, "5 minutes ago")]
        [InlineData(0, 0, 0, 30.4, "30 seconds ago")]
        [InlineData(0, 0, 0, 3, "just now")]
        [InlineData(0, 0, 0, -60, "just now")]
        public void RelativeAgeRoundsYearsAndMonthsUp(int days, int hours, int minutes, double seconds, string expected)
        {
            var span = new TimeSpan(days, hours, minutes, 0) + TimeSpan.FromSeconds(seconds);

            Assert.Equal(expected, new DateToStringConverter().Convert(Ago(span), typeof(string), null, null));
        }

        [Fact]
        public void ValueThatIsNotADateGivesEmptyText()
        {
            Assert.Equal("", new DateToStringConverter().Convert("2026-12-01", typeof(string), null, null));
        }
    }
}
