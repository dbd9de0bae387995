using System;
using System.IO;
using UAEOffersApp.Converters;
using Xunit;

namespace UAEOffersApp.Tests
{
    /// <summary>One test a job of the app, run on the phone stand-in as a user runs it.</summary>
    public class JobTests
    {
        /// <summary>
        /// The age text comes from the app's own converter and a fixed time, so the expected row
        /// text agrees with what the app prints for that date on the day the tests run.
        /// </summary>
        static readonly string NewestAge = DateToStringConverter.ConvertDate(new DateTime(2026, 12, 1, 20, 0, 0));

        static PhoneSession Home(params string[] args)
        {
            var phone = new PhoneSession(args);
            // Until asks for the screen again until row 1 shows or 30 seconds pass, and it does
            // not fail on timeout; a feed that never loads shows up instead in the first assertion
            // that follows.
            phone.Until(p => p.Screen.Contains("1. Cricket, IPL"));
            return phone;
        }

        [Fact]
        public void StartShowsTheNewestTenPostsTheMenuAndTheBanner()
        {
            using var phone = Home();

            // Screen starts at the title line of the last whole screen, so the feed's title must
            // open it.
            Assert.StartsWith("=== Latest News", phone.Screen);
            Assert.Contains("10. Tennis, IPL", phone.Screen);
            // Only the first page is on screen: the app asks for 10 posts a page (per_page=10 in
            // the requests below), so row 11 exists only after a scroll.
            Assert.DoesNotContain("11. ", phone.Screen);
            Assert.Contains("[banner] YOUR_BANNER_AD_UNIT_ID BANNER", phone.Output);
            Assert.Contains("1. Home\n2. Categories\n3. About", phone.Send("menu"));
            // The categories read from the site are saved under the session's own new home folder,
            // so this file cannot be left over from another test.
            Assert.Contains("\"Name\":\"Local\"", File.ReadAllText(Path.Combine(phone.Home, "Documents", "categories.txt")));
        }

        [Fact]
        public void FeedRowsShowCategoryTextWithoutIgnoredIdsTheAgeAndTheTitle()
        {
            using var phone = Home();

            // Row 1 is the newest post, shown as its category text, its age and its title, split
            // by " | ".
            Assert.Contains($"1. Cricket, IPL | {NewestAge} | Kohli’s century", phone.Screen);
            Assert.Contains("2. Tennis | ", phone.Screen);
            Assert.Contains("3. Cricket | ", phone.Screen);
            Assert.Contains("4. IPL | ", phone.Screen);
        }

        [Fact]
        public void ScrollingLoadsTheNextPageOnceAndPullingReloadsTheFirst()
        {
            using var phone = Home();

            phone.Send("scroll");
            // The second page adds rows 11 and 12 only, so the site holds 12 posts for the
            // unfiltered feed.
            phone.Until(p => p.Screen.Contains("12. IPL | "));
            // The next scroll asks for page 3, which the site refuses with a 400 because (3 - 1) *
            // 10 = 20 is not below 12, so no row 13 appears.
            Assert.Contains("posts?page=3&", phone.Send("scroll"));
            Assert.DoesNotContain("13. ", phone.Screen);

            // Pulling asks for page 1 again, and the list is replaced rather than added to: once
            // the reload lands, rows 11 and 12 are gone.
            Assert.Contains("posts?page=1&", phone.Send("pull"));
            phone.Until(p => !p.Screen.Contains("11. ") && p.Screen.Contains("10. "));
            Assert.DoesNotContain("11. ", phone.Screen);
        }

        [Fact]
        public void TappingAPostShowsItsDetailsAndLogsTheEvent()
        {
            using var phone = Home();

            // Row 1 opens the details of post 201, printed as its image, the category link, the
            // web text that starts with title, category text and age, the analytics event and the
            // details banner.
            var details = phone.Send("tap 1");

            Assert.Contains("[image] http://offers.example/i/201.jpg?w=600 height: 234px", details);
            Assert.Contains("[link] http://categorynavigation/", details);
            Assert.Contains($"[web] Kohli’s century Cricket, IPL | {NewestAge} | Divya Story 201", details);
            Assert.Contains("[analytics] select_content item_id=Test item_name=Offer-Details content=/p/201/", details);
            Assert.Contains("[banner] YOUR_OFFER_DETAILS_AD_UNIT_ID SMART_BANNER", details);
        }

        [Fact]
        public void ShareSendsTitleLinkAndDownloadLineToTheChooser()
        {
            using var phone = Home();
            phone.Send("tap 1");

            var shared = phone.Send("toolbar share.png");

            Assert.Contains("[share] Share Minonex article: Kohli’s century\nhttp://offers.example/p/201/\n\n-----\nDownload Minonex App", shared);
        }

        [Fact]
        public void GoingBackFromTheFourthDetailsShowsTheInterstitial()
        {
            using var phone = Home();

            // Three openings, each left with back, show no interstitial; the fourth opening arms
            // it, and the back that leaves it shows it.
            for (var opening = 1; opening <= 3; opening++)
            {
                phone.Send("tap " + opening);
                Assert.DoesNotContain("[interstitial]", phone.Send("back"));
            }
            phone.Send("tap 4");

            Assert.Contains("[interstitial] ADMOB_FULL_SCREEN_AD_ID", phone.Send("back"));
        }

        [Fact]
        public void CategoriesListApprovedParentsOpenAndCloseAndFilterTheFeed()
        {
            using var phone = Home();

            var menu = phone.Send("menu Categories");
            // The Categories screen starts with only the headers Cricket and Tennis, both closed.
            Assert.Contains("[header 1] Cricket\n[header 2] Tennis\n===", menu);
            // Opening Cricket lists Cricket itself and IPL under it, and header 1 closes it again.
            Assert.Contains("[header 1] Cricket\n1. Cricket\n2. IPL\n[header 2] Tennis", phone.Send("header Cricket"));
            Assert.Contains("[header 1] Cricket\n[header 2] Tennis", phone.Send("header 1"));

            phone.Send("header Cricket");
            var feed = phone.Send("tap 1");

            // The first row under Cricket filters the feed by 2, 4 and 900, so 900 is in the
            // filter although no row under the header named it.
            Assert.Contains("posts?page=1&per_page=10&fields=id,title,content,date,link,featured_image,categories,author_meta&categories=2,4,900", feed);
            Assert.Contains("=== Cricket", feed);
        }

        [Fact]
        public void CategoryLinkFiltersByTheFirstCategoryNotIgnoredAndOtherLinksOpenTheBrowser()
        {
            using var phone = Home();
            // Row 3 is a Cricket post, so its category link gives the same filter as the
            // Categories screen.
            phone.Send("tap 3");

            Assert.Contains("[browser] https://example.org/page", phone.Send("link https://example.org/page"));
            var feed = phone.Send("link http://categorynavigation/");

            Assert.Contains("&categories=2,4,900", feed);
            Assert.Contains("=== Cricket", feed);
        }

        [Fact]
        public void MenuHomeReturnsToTheUnfilteredFeed()
        {
            using var phone = Home();
            phone.Send("menu Categories");
            phone.Send("header Cricket");
            phone.Send("tap IPL");

            var home = phone.Send("menu Home");

            // The request line ends right after the fields list, so no categories filter is left
            // over from the IPL page.
            Assert.Contains("posts?page=1&per_page=10&fields=id,title,content,date,link,featured_image,categories,author_meta\n", home);
            Assert.Contains("=== Latest News", home);
        }

        [Fact]
        public void AboutShowsTheVersionAndItsButtonsOpenTheBrowser()
        {
            using var phone = Home();

            Assert.Contains("Version\n1.0\n", phone.Send("menu About"));
            Assert.Contains("[browser] http://www.sportsportal.example/", phone.Send("button www.sportsportal.example"));
            Assert.Contains("[browser] https://www.facebook.com/SportsPortalPage/", phone.Send("button facebook.png"));
            Assert.Contains("[browser] https://www.instagram.com/sportsportalpage/", phone.Send("button instagram.png"));
            Assert.Contains("[browser] https://twitter.com/sportsportalpage", phone.Send("button twitter.png"));
        }

        [Fact]
        public void NotificationExtraOpensItsPostAndThePushTokenIsSaved()
        {
            // The extra id=205 starts the app as if from a notification, which goes straight to
            // the details of post 205.
            using var phone = new PhoneSession("--extra", "id=205");

            phone.Until(p => p.Screen.Contains("[web] Post 205"));
            // The token is saved apart from the screen, so its line in the output is waited for
            // separately.
            phone.Until(p => p.Output.Contains("[site] saved token"));

            Assert.Contains("[web] Post 205", phone.Screen);
            // The back-reference requires the token printed on the push line to be the one sent to
            // savetoken with device type android; "/+" accepts the doubled slash that the site
            // also accepts.
            Assert.Matches(@"\[push\] (\w+)\n(.|\n)*\[site\] GET offers.example/push/+savetoken\?device_token=\1&device_type=android", phone.Output);
        }

        [Fact]
        public void NoNetworkShowsTheAlert()
        {
            using var phone = new PhoneSession("--offline");

            // The alert is looked for in Output, the whole printed log, rather than in Screen.
            phone.Until(p => p.Output.Contains("[alert]"));

            Assert.Contains("[alert] Alert: Please make sure you are connected to the internet and try again.", phone.Output);
        }

        [Fact]
        public void BackOnHomeAsksBeforeLeaving()
        {
            using var phone = Home();
            phone.Send("tap 1");
            // The first back only leaves the details for home; the question comes only when back
            // is pressed on home, "no" keeps the app running, and on the next back "yes" exits.
            Assert.DoesNotContain("[alert]", phone.Send("back"));

            Assert.Contains("[alert] Fanport: Do you really want to exit? (Yes/No)", phone.Send("back"));
            Assert.DoesNotContain("[exit]", phone.Send("no"));
            phone.Send("back");

            Assert.Contains("[exit]", phone.Send("yes"));
        }
    }
}
