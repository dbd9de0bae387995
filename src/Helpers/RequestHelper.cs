/*
 * Builds GET requests for WordPress REST posts and categories and for push-token registration, and
 * sends them all through ExecuteRequest, which downloads the body as a string and parses it into
 * dynamic JSON. GetPosts and GetCategories map each JSON object onto Post and Category models.
 * GetPosts reads the category list from App.Locator.CategoryPageVm, so that list should be loaded
 * before posts are filtered by category. Failures reach callers as null from ExecuteRequest and as
 * empty or partial lists from the public methods.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UAEOffersApp.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms.PlatformConfiguration;
using PushNotification.Plugin.Abstractions;

namespace UAEOffersApp.Helpers
{
    /// <summary>
    ///     All WP Rest Api requests
    /// </summary>
    public static class RequestHelper
    {
        public static int VersionCode;
        public static string VersionName;
        /// <summary>
        /// Sent as device_info by SaveNotificationToken; the empty default keeps
        /// Uri.EscapeDataString from receiving null.
        /// </summary>
        public static string DeviceName = "";

        /// <summary>
        ///     Get blog posts
        /// </summary>
        public  static async Task<List<Post>> GetPosts(int pageNumber = 1,
            Category category = null,
            string includePostIds = null)
        {
            // all with pagination
            var url = string.Format("{0}/posts?page={1}&per_page=10&",
                "http://offers.example/wp-json/wp/v2",
                pageNumber);

            // The base url already ends with "&", so this parameter joins cleanly, while the
            // optional parameters below add their own leading "&".
            url += "fields=id,title,content,date,link,featured_image,categories,author_meta";

            // An id of zero or less sends no category filter.
            if (category != null && category.Id > 0)
            {
                // Only direct children are added, not grandchildren, and the parent goes first;
                // category 5 with children 7 and 9 gives categories=5,7,9.
                var categoryIds = App.Locator.CategoryPageVm.Categories.Where(item => item.ParentId == category.Id).Select(x => x.Id).ToList();
                categoryIds.Insert(0, category.Id);

                url = string.Format("{0}&categories={1}", url, string.Join(",", categoryIds));
            }

            if (!string.IsNullOrEmpty(includePostIds))
            {
                url = string.Format("{0}&include={1}", url, includePostIds);
            }

            var json =await ExecuteRequest(url, true);
            var recentPosts = new List<Post>();

            // A null result from a failed request or an empty body gives callers an empty list
            // rather than null.
            if (json == null)
            {
                return recentPosts;
            }

            // add posts
            foreach (var p in json)
            {
                // A post with a missing or malformed field throws here and is skipped silently, so
                // a page of 10 may yield fewer posts.
                try
                {
                    var post = new Post
                    {
                        Id = p["id"].Value,
                        PublishedDate = p["date"].Value,
                        Title = WebUtility.HtmlDecode(p["title"]["rendered"].Value.ToString()),
                        AuthorName = p["author_meta"]["display_name"],
                        Content = p["content"]["rendered"].Value,
                        Link = p["link"].Value,
                        CategoryIds = new List<int>(),
                        StoreIds = new List<int>()
                    };

                    // The API sends false instead of a url when a post has no image, and the local
                    // asset name is used then.
                    if (p["featured_image"] != false)
                    {
                        post.FeaturedImage = p["featured_image"].Value;
                    }
                    else
                    {
                        post.FeaturedImage = "featured_image.png";
                    }

                    foreach (var categoryId in p["categories"])
                    {
                        post.CategoryIds.Add(Convert.ToInt32(categoryId.Value));
                    }
                    post.SetCategoryReference();
                    // add post
                    recentPosts.Add(post);
                }
                catch (Exception)
                {
                }
            }
            return recentPosts;
        }

        /// <summary>
        ///     Get categories
        /// </summary>
        public static async Task<List<Category>> GetCategories()
        {
            // Categories are fetched 50 per page, starting at page 1, until a page comes back
            // empty.
            var page = 1;
            var categories = new List<Category>();

            var fetchNextSet = true;

            while (fetchNextSet)
            {
                var json = await ExecuteRequest(
                    string.Format("{0}/categories?page={1}&per_page=50&fields=id,name,parent", "http://offers.example/wp-json/wp/v2", page),
                    true);

                // A failed page ends the loop early and returns the categories from the earlier
                // pages.
                if (json == null)
                {
                    return categories;
                }

                var i = 0;

                foreach (var c in json)
                {
                    i++;
                    var category = new Category();
                    category.Id = c["id"].Value;
                    category.ParentId = c["parent"].Value;
                    var name = c["name"].Value.ToString();
                    category.Name = WebUtility.HtmlDecode(name);
                    categories.Add(category);
                }

                // With 120 categories, pages 1 to 3 return 50, 50 and 20 items, page 4 returns
                // none, and the loop stops after four requests.
                if (i == 0)
                {
                    fetchNextSet = false;
                }

                page = page + 1;
            }
            return categories;
        }

        /// <summary>
        ///     Save device token
        /// </summary>
        public async static Task SaveNotificationToken(string token, DeviceType deviceType)
        {
            // Any device type not listed below is sent as an empty string, and both Windows types
            // map to "wp".
            var tokenDeviceType = "";
            switch (deviceType)
            {
                case DeviceType.Android:
                    tokenDeviceType = "android";
                    break;

                case DeviceType.iOS:
                    tokenDeviceType = "ios";
                    break;

                case DeviceType.WindowsPhone:
                    tokenDeviceType = "wp";
                    break;
                case DeviceType.Windows:
                    tokenDeviceType = "wp";
                    break;
            }

            var channels = "";

            var deviceName = RequestHelper.DeviceName;

            // Errors are not broadcast here because showErrorMessage is false, and the parsed
            // reply is discarded.
            await RequestHelper.ExecuteRequest(
                string.Format("{0}/savetoken?device_token={1}&device_type={2}&channels_id={3}&device_info={4}",
                    "http://offers.example/push/",
                    Uri.EscapeDataString(token),
                    tokenDeviceType,
                    channels,
                    Uri.EscapeDataString(deviceName)), false);
        }

        /// <summary>
        ///     Execute request
        /// </summary>
        private async static Task<dynamic> ExecuteRequest(string url, bool showErrorMessage = true)
        {
            try
            {
                // A new HttpClient is made per call and disposed when the method leaves this
                // block; GetStringAsync throws on a non-success status.
                using var http = new HttpClient();
                var response = await http.GetStringAsync(url);

                if (string.IsNullOrEmpty(response))
                {
                    return null;
                }

                dynamic json = JsonConvert.DeserializeObject(response);
                return json;
            }
            catch (Exception e)
            {
                // A failure whose message contains "400" returns null with no broadcast and no
                // logging; the match is a plain substring test.
                if (e.Message != null && e.Message.Contains("400"))
                {
                    return null;
                }

                if (showErrorMessage)
                {
                    // Subscribers registered with MvvmLight's Messenger for a string message
                    // receive "network".
                    Messenger.Default.Send("network");
                }

                Console.WriteLine(e);
            }

            // Reached only after a caught exception whose message does not contain "400".
            return null;
        }
    }
}
