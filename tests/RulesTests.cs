using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PushNotification.Plugin.Abstractions;
using UAEOffersApp.Converters;
using UAEOffersApp.Helpers;
using UAEOffersApp.ViewModels;
using UAEOffersApp.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace UAEOffersApp.Tests
{
    /// <summary>
    /// The app's parts in this process: Forms on the Android stand-in, the site stand-in behind the
    /// HTTP proxy, and a home folder of its own.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public AppFixture()
        {
            var home = Directory.CreateTempSubdirectory("app-test").FullName;
            Documents = Directory.CreateDirectory(Path.Combine(home, "Documents")).FullName;
            // HOME is set before the app runs, so the categories file the tests write and read
            // under Documents is in this new folder.
            Environment.SetEnvironmentVariable("HOME", home);
            // 55 more categories, so that the site has two full pages of 50 and then an empty one.
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "site.json")));
            // With the 8 categories of the data file (the count test below expects 8 + 55), the
            // site holds 63: at 50 a page it answers 50, then 13, then an empty page.
            foreach (var id in Enumerable.Range(1000, 55))
                ((JArray)data["categories"]).Add(new JObject { ["id"] = id, ["name"] = "Extra " + id, ["parent"] = 0 });
            File.WriteAllText(Path.Combine(home, "site.json"), data.ToString());
            Site = new Phone.Site(Path.Combine(home, "site.json"));
            // From here on, every HttpClient that uses the default proxy sends its requests to the
            // site, whatever host the app's URLs name.
            HttpClient.DefaultProxy = new WebProxy("127.0.0.1", Site.Port);
            // The main thread is one of its own; the tests run what it has been handed.
            var main = new Thread(() => Forms.Init(new Android.App.Activity(), null));
            main.Start();
            // Join waits for Forms.Init to finish before any test starts.
            main.Join();
        }

        public Phone.Site Site { get; }

        public string Documents { get; }

        public void Dispose() => Site.Dispose();

        /// <summary>
        /// Each round calls MainThread.RunOne with 50; after 30 seconds it returns without failing,
        /// even if done never held, and leaves the failure to the assertions that follow.
        /// </summary>
        public static void RunMainThreadUntil(Func<bool> done)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!done() && DateTime.UtcNow < deadline)
                MainThread.RunOne(50);
        }
    }

    /// <summary>
    /// Tests in this collection share one AppFixture, built before the first of them, and xUnit
    /// runs them one after another, not in parallel.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    public class DateToStringConverterTests
    {
        /// <summary>
        /// The time is the present wall clock in Asia/Kolkata, so the converter gets a time in that
        /// zone, and the span alone sets the age.
        /// </summary>
        static DateTime Ago(TimeSpan span) =>
            TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Kolkata")) - span;

        /// <summary>
        /// 400 days gives 2 years and 31 days gives 2 months, so years and months round up, while 3
        /// days and 5 hours stays 3 days and 30.4 seconds reads as 30 seconds; 3 seconds is "just
        /// now".
        /// </summary>
        [Theory]
        [InlineData(400, 0, 0, 0, "2 years ago")]
        [InlineData(730, 0, 0, 0, "2 years ago")]
        [InlineData(31, 0, 0, 0, "2 months ago")]
        [InlineData(1, 0, 0, 0, "1 day ago")]
        [InlineData(3, 5, 0, 0, "3 days ago")]
        [InlineData(0, 1, 0, 0, "1 hour ago")]
        [InlineData(0, 0, 5, 0, "5 minutes ago")]
        [InlineData(0, 0, 0, 30.4, "30 seconds ago")]
        [InlineData(0, 0, 0, 3, "just now")]
        public void RelativeAgeRoundsYearsAndMonthsUp(int days, int hours, int minutes, double seconds, string expected)
        {
            // FromSeconds adds the fraction, which the constructor's whole seconds could not hold.
            var span = new TimeSpan(days, hours, minutes, 0) + TimeSpan.FromSeconds(seconds);

            Assert.Equal(expected, new DateToStringConverter().Convert(Ago(span), typeof(string), null, null));
        }

        [Fact]
        public void ValueThatIsNotADateGivesEmptyText()
        {
            // Only a DateTime is converted; a string gives empty text, even one that reads as a
            // date.
            Assert.Equal("", new DateToStringConverter().Convert("2026-12-01", typeof(string), null, null));
        }
    }

    public class PostTests
    {
        [Theory]
        [InlineData(true, 3549, true)]
        [InlineData(false, 3549, false)]
        [InlineData(true, 2, false)]
        public void FeaturedTemplateNeedsAKnownCategoryAndTheFeaturedId(bool categoryKnown, int id, bool featured)
        {
            var selector = new PostTemplateSelector { FeaturedDataTemplate = new DataTemplate(), DefaultDataTemplate = new DataTemplate() };
            // The ids hold 4 and the id under test; featured needs both a set Category and 3549
            // among the ids, so the three rows give featured, default without a Category, and
            // default for id 2.
            var post = new Post { CategoryIds = new List<int> { 4, id }, Category = categoryKnown ? new Category() : null };

            Assert.Equal(featured, selector.SelectTemplate(post, null) == selector.FeaturedDataTemplate);
        }

        [Fact]
        public void CategoryTextLeavesOutIgnoredAndUnknownIds()
        {
            var categories = App.Locator.CategoryPageVm.Categories;
            // The shared list of App.Locator is only added to, under its lock, and ids already
            // present are skipped, so no entry is doubled.
            lock (categories)
                foreach (var (id, name) in new[] { (3549L, "Featured"), (2L, "Cricket"), (4L, "IPL") })
                    if (!categories.Any(c => c.Id == id))
                        categories.Add(new Category { Id = id, Name = name });
            // From 3549, 2, 777 and 4 the text keeps Cricket and IPL, leaving out 3549 as ignored
            // and 777 as not in the list; the Category reference is still 3549.
            var post = new Post { CategoryIds = new List<int> { 3549, 2, 777, 4 } };

            post.SetCategoryReference();

            Assert.Equal("Cricket, IPL", post.CategoryDisplayText);
            Assert.Equal(3549, post.Category.Id);
        }
    }

    [Collection("app")]
    public class ViewModelTests
    {
        readonly AppFixture app;

        public ViewModelTests(AppFixture app) { this.app = app; }

        [Fact]
        public void SavedCategoriesAreReadAndGroupedUnderApprovedParentsThatOpenAndClose()
        {
            // Four saved categories: Cricket, with IPL and Local under it, and Misc with no
            // parent.
            File.WriteAllText(Path.Combine(app.Documents, "categories.txt"), JsonConvert.SerializeObject(new[]
            {
                new Category { Id = 2, Name = "Cricket" }, new Category { Id = 4, Name = "IPL", ParentId = 2 },
                new Category { Id = 900, Name = "Local", ParentId = 2 }, new Category { Id = 901, Name = "Misc" }
            }));
            var categories = new CategoryPageViewModel();

            categories.Initialize();
            // Initialize finishes through main-thread work, which runs here until IsBusy clears.
            AppFixture.RunMainThreadUntil(() => !categories.IsBusy);

            // Only Cricket becomes a group; it starts closed and empty, opening it fills it with
            // Cricket and IPL but not Local, and a second execute closes it again.
            var group = Assert.Single(categories.GroupedCollection);
            Assert.Equal("Cricket", group.Parent.Name);
            Assert.Empty(group);
            categories.HeaderSelectedCommand.Execute(group);
            Assert.Equal(new[] { "Cricket", "IPL" }, group.Select(c => c.Name));
            categories.HeaderSelectedCommand.Execute(group);
            Assert.Empty(group);
        }

        [Fact]
        public void EmptySavedCategoriesAreReadFromEveryPageOfTheSiteAndSaved()
        {
            var file = Path.Combine(app.Documents, "categories.txt");
            // An empty array counts as no saved categories, so the view model reads the site page
            // by page.
            File.WriteAllText(file, "[]");
            var categories = new CategoryPageViewModel();

            categories.Initialize();
            // Extra 1054 is the last added id (1000 + 54), so its presence in the file shows that
            // every page was read and saved.
            AppFixture.RunMainThreadUntil(() => !categories.IsBusy && File.ReadAllText(file).Contains("Extra 1054"));

            Assert.Equal(8 + 55, categories.Categories.Count);
            Assert.Equal(8 + 55, JsonConvert.DeserializeObject<List<Category>>(File.ReadAllText(file)).Count);
        }

        [Fact]
        public void FullScreenAdIsArmedOnTheFourthOpeningThenEveryFifthAndShownOnce()
        {
            var details = new OfferDetailsPageViewModel();
            var sent = new List<string>();
            var subscriber = new object();
            // Only messages from this instance are counted, so other view models cannot add to the
            // list.
            MessagingCenter.Subscribe<OfferDetailsPageViewModel, string>(subscriber, "InitializeFullScreenAd", (sender, _) => { if (sender == details) sent.Add("load"); });
            MessagingCenter.Subscribe<OfferDetailsPageViewModel, string>(subscriber, "FullScreenAd", (sender, _) => { if (sender == details) sent.Add("show"); });

            // Each opening calls InitializeAd and then shows twice; the marks show openings 4 and
            // 9 loading and showing, and each second show sending nothing, so the count goes
            // fourth, then every fifth.
            for (var opening = 1; opening <= 9; opening++)
            {
                details.InitializeAd();
                details.ShowFullScreenAd();
                details.ShowFullScreenAd();
                sent.Add("|");
            }

            Assert.Equal("| | | load show | | | | | load show |", string.Join(" ", sent));
            // MessagingCenter holds its subscribers only weakly, so the subscriber is kept alive
            // until all the messages have been counted.
            GC.KeepAlive(subscriber);
        }

        [Theory]
        [InlineData(3, 0, true)]
        [InlineData(10, 8, true)]
        [InlineData(10, 9, false)]
        public void NextPageLoadsWithFewRowsOrAtTheSecondToLastRow(int rows, int appearing, bool loads)
        {
            var main = App.Locator.Main;
            var listing = new OfferListingView { BindingContext = main };
            // Main is App.Locator's shared view model, so its posts are cleared and IsBusy reset
            // first; IsBusy turning true is the sign that a next-page load started.
            main.Posts.Clear();
            for (var id = 1; id <= rows; id++)
                main.Posts.Add(new Post { Id = id, CategoryIds = new List<int>() });
            main.IsBusy = false;

            ((ListView)listing.Children[0]).SendCellAppearing(new ViewCell { BindingContext = main.Posts[appearing] });

            // With 3 rows, the first row appearing loads; with 10 rows, row 8, the second to last,
            // loads, and row 9 does not.
            Assert.Equal(loads, main.IsBusy);
        }

        /// <summary>The proxy the requests go through, noting each address as it is sent.</summary>
        sealed class SentRequests : IWebProxy
        {
            /// <summary>
            /// The proxy in place when this is made, the site's, is kept, and each request is
            /// handed on to it after its address is noted.
            /// </summary>
            readonly IWebProxy proxy = HttpClient.DefaultProxy;
            public readonly System.Collections.Concurrent.ConcurrentQueue<Uri> Sent = new System.Collections.Concurrent.ConcurrentQueue<Uri>();
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) { Sent.Enqueue(destination); return proxy.GetProxy(destination); }
            /// <summary>
            /// Nothing is bypassed, so every request passes through GetProxy and is noted.
            /// </summary>
            public bool IsBypassed(Uri host) => false;
        }

        [Fact]
        public void PostsOfAFetchStartedBeforeTheFilterChangedAreDropped()
        {
            var main = App.Locator.Main;
            var proxy = HttpClient.DefaultProxy;
            var requests = new SentRequests();
            HttpClient.DefaultProxy = requests;
            try
            {
                main.InitializeCategoryFilter(new Category { Id = 2, Name = "Cricket" });
                // The user goes home while Cricket's posts are on their way.
                SpinWait.SpinUntil(() => requests.Sent.Any(uri => uri.Query.Contains("categories=2")), 30000);
                main.RefreshHomePage();
                // The wait runs until post 209 of the home page is in the list.
                AppFixture.RunMainThreadUntil(() => !main.IsBusy && main.Posts.Any(p => p.Id == 209));
                // A further second of main-thread work lets a late Cricket reply land before the
                // assertions.
                var settled = DateTime.UtcNow.AddSeconds(1);
                AppFixture.RunMainThreadUntil(() => DateTime.UtcNow > settled && !App.Locator.CategoryPageVm.IsBusy);
            }
            finally
            {
                // The proxy is restored in finally, so the tests that follow still go through the
                // plain site proxy.
                HttpClient.DefaultProxy = proxy;
            }

            Assert.Equal("Latest News", main.Title);
            // Only the home page's posts, ids 201 to 210 in that order, remain under Latest News.
            Assert.Equal(Enumerable.Range(201, 10).Select(id => (long)id), main.Posts.Select(p => p.Id));
        }

        [Fact]
        public async Task PostsHaveDecodedTitlesAndADefaultImageWhenTheSiteHasNone()
        {
            // The include list asks page 1 for exactly posts 201 and 203.
            var posts = await RequestHelper.GetPosts(1, null, "201,203");

            Assert.Equal("Kohli’s century", posts.Single(p => p.Id == 201).Title);
            // The feed image ends in ?fit=1, while the details screen shows 201.jpg with ?w=600.
            Assert.Equal("http://offers.example/i/201.jpg?fit=1", posts.Single(p => p.Id == 201).FeaturedImage);
            Assert.Equal("featured_image.png", posts.Single(p => p.Id == 203).FeaturedImage);
        }

        [Fact]
        public async Task OnlyAFailureOtherThanBadRequestAsksForTheNetwork()
        {
            var messages = new List<string>();
            var recipient = new object();
            Messenger.Default.Register<string>(recipient, messages.Add);

            // Page 9 is past the last page, so the site answers 400: the result is empty and no
            // message is sent.
            Assert.Empty(await RequestHelper.GetPosts(9));
            Assert.Empty(messages);

            var proxy = HttpClient.DefaultProxy;
            // With the proxy on Phone.Program.ClosedPort the request fails without the site's 400,
            // and the app sends "network".
            HttpClient.DefaultProxy = new WebProxy("127.0.0.1", Phone.Program.ClosedPort());
            try
            {
                Assert.Empty(await RequestHelper.GetPosts(1));
            }
            finally
            {
                HttpClient.DefaultProxy = proxy;
                // The recipient is unregistered in finally, so later messages are not added to
                // this list.
                Messenger.Default.Unregister(recipient);
            }
            Assert.Contains("network", messages);
        }

        [Theory]
        [InlineData(DeviceType.Android, "android")]
        [InlineData(DeviceType.iOS, "ios")]
        [InlineData(DeviceType.WindowsPhone, "wp")]
        [InlineData(DeviceType.Windows, "wp")]
        public async Task TokenIsSavedWithTheDeviceTypeName(DeviceType deviceType, string name)
        {
            // Each device type saves its own token, so the rows do not overwrite one another in
            // the shared Tokens.
            var token = "token-" + deviceType;

            await RequestHelper.SaveNotificationToken(token, deviceType);

            // WindowsPhone and Windows both save as "wp".
            Assert.Equal(name, app.Site.Tokens[token]);
        }
    }
}
