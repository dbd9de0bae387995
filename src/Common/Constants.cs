/*
 * Shared settings for the app: the WordPress REST and push endpoint bases, settings keys, file
 * names for cached store and category data, ad and push identifiers, and category ID lists.
 */
namespace UAEOffersApp.Common
{
    public static class Constants
    {
        public const string BaseUrl = "http://offers-site.example/wp-json/wp/v2";
        public const string PushBaseUrl = "http://offers-site.example/push/";
        public const string Key_LocationVersion = "LocationVersion";
        public const string Key_AppVersion = "AppVersion";
        public const string Key_SelectedLocation = "SelectedLocation";
        public const string Key_StoresDb = "stores.txt";
        public const string Key_CategoryDb = "categories.txt";
        public const string Push_SenderId = "PUSH_SENDER_ID";
        public const string AdMob_HomeBannerId = "ADMOB_HOME_BANNER_ID";

        public const string AdMobOfferDetailsBannerId = "ADMOB_OFFER_DETAILS_BANNER_ID";

        public const string AdMob_FullScreenAdId = "ADMOB_FULL_SCREEN_AD_ID";

        public const string AdMob_AppId = "ADMOB_APP_ID";
        public const int Featured_Post_Category_Id = 3549;
        /// <summary>
        /// The featured-post category is included through its constant, so changing that constant
        /// updates this list as well.
        /// </summary>
        public static int[] CategoryIgnoreList = new int[] { Featured_Post_Category_Id, 3760, 1 };
        public static int[] MenuCategoryList = new int[]
        {
            2,3,4,5,17,22,57,58,66,69,70,71,72,73,75,76,77,78,559,621,374,3231,820,463,1065,3581,132,1230,133,4395,155,2514,2860,2308,164,79,386,
            3657,279,176,139,3514,4384,6061
        };

        /// <summary>
        /// Unlike the const members, this field and the two arrays are static and mutable, so any
        /// code can change them at runtime.
        /// </summary>
        public static string ImageResizeString = "600";
    }
}
