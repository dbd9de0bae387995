/*
 * Android entry activity. It sets up image loading, Forms, analytics, ads and push, and records
 * the package version in RequestHelper. It then starts the Forms App and hands it any "id" extra
 * from the launching intent. Afterwards it listens on MessagingCenter for share, analytics and
 * interstitial messages. An interstitial is shown only after "InitializeFullScreenAd" has created
 * one, so that message must come before "FullScreenAd".
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Firebase.Analytics;
using Android.Gms.Ads;
using UAEOffersApp.Common;
using UAEOffersApp.Pages;
using UAEOffersApp.ViewModels;
using Android.Runtime;
using PushNotification.Plugin;

namespace UAEOffersApp.Droid
{
    [Activity(Label = "Minonex", Icon = "@drawable/icon",Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize
         | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// These three fields are shared by the interstitial subscriptions.
        /// "InitializeFullScreenAd" replaces the ad and listener, and opening an ad clears the ad.
        /// </summary>
        FullScreenAdListener fullScreenAdListener;
        FirebaseAnalytics firebaseAnalytics;
        InterstitialAd fullScreenAd;
        protected override void OnCreate(Bundle bundle)
        {
            // The tab and toolbar layouts and the theme are set before base.OnCreate so the
            // AppCompat activity uses them when it is created.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.SetTheme(Resource.Style.MainTheme);
            FFImageLoading.Forms.Droid.CachedImageRenderer.Init();

            base.OnCreate(bundle);

            // The package info is read twice, once for the version name and once for the version
            // code, and both go into static RequestHelper properties.
            UAEOffersApp.Helpers.RequestHelper.VersionName = ApplicationContext.PackageManager
                        .GetPackageInfo(ApplicationContext.PackageName, 0).VersionName;
           
            UAEOffersApp.Helpers.RequestHelper.VersionCode = ApplicationContext.PackageManager
                        .GetPackageInfo(ApplicationContext.PackageName, 0).VersionCode;

            firebaseAnalytics = FirebaseAnalytics.GetInstance(this);
            Xamarin.Forms.Forms.Init(this, bundle);
            // The extra is null when the activity was not started with an "id", and the App then
            // receives null as NotificationInfo.
            var id = Intent.GetStringExtra("id");
            App formsApp = new App();
            formsApp.NotificationInfo = id;
            // Ads and push notifications are initialized before LoadApplication, so the Forms
            // pages can use them right away.
            MobileAds.Initialize(ApplicationContext, Constants.AdMob_AppId);
            CrossPushNotification.Initialize<CrossPushNotificationListener>(Constants.Push_SenderId);

            LoadApplication(formsApp);
            SubscribeAnalyticsEvents();
            MessagingCenter.Subscribe<OfferDetailsPageViewModel, string>(this, "InvokeShare", (sender, args) =>
            {
                // The message payload is the text to share, shown under a fixed title.
                ShareTask task = new ShareTask();
                task.Show("Share Minonex article", args, "");
            });

            // Shows the interstitial prepared by "InitializeFullScreenAd"; with none prepared,
            // nothing happens.
            MessagingCenter.Subscribe<OfferDetailsPageViewModel, string>(this, "FullScreenAd", (sender, args) =>
            {
                if (fullScreenAd == null || fullScreenAdListener == null)
                    return;

                // Clearing the ad on open makes later "FullScreenAd" messages return early until a
                // new ad is initialized. Each message adds another handler to the same listener.
                fullScreenAdListener.AdOpened += () =>
                {
                    fullScreenAd = null;
                };


                if (fullScreenAd.IsLoaded)
                {
                    fullScreenAd.Show();
                }
                else
                {
                    // If the ad is still loading, showing it is put off until the listener reports
                    // that loading has finished.
                    fullScreenAdListener.AdLoaded += () =>
                    {
                        if (fullScreenAd.IsLoaded)
                        {
                            fullScreenAd.Show();
                        }
                    };
                }

            });

            MessagingCenter.Subscribe<OfferDetailsPageViewModel, string>(this, "InitializeFullScreenAd", (sender, args) =>
            {
                // Each message builds a new ad and listener and starts loading at once, replacing
                // any earlier pair along with its handlers.
                fullScreenAd = AdWrapper.ConstructFullPageAd(this, Constants.AdMob_FullScreenAdId);
                fullScreenAdListener = new FullScreenAdListener();
                fullScreenAd.AdListener = fullScreenAdListener;
                var adRequestbuilder = new AdRequest.Builder();
                var adRequest = adRequestbuilder.Build();
                fullScreenAd.LoadAd(adRequest);
            });
        }

        private void SubscribeAnalyticsEvents()
        {
            // Only messages sent by MainViewModel are logged. Each is recorded as a select-content
            // event with a fixed item ID, the event name as the item name and the description as
            // the content.
            MessagingCenter.Subscribe<MainViewModel, AnalyticsEvent>(this, "Analytics", (sender, args) =>
          {
              Bundle bundle = new Bundle();
              bundle.PutString(FirebaseAnalytics.Param.ItemId, "Test");
              bundle.PutString(FirebaseAnalytics.Param.ItemName, args.Event);
              bundle.PutString(FirebaseAnalytics.Param.Content, args.Description);
              firebaseAnalytics.LogEvent(FirebaseAnalytics.Event.SelectContent, bundle);
          });
        }

        /// <summary>
        /// On the home page at the root of the detail stack the user is asked before the app closes.
        /// </summary>
        public override async void OnBackPressed()
        {
            // The check needs the detail stack to hold just one page. If the awaited method
            // returns true, the press is consumed; otherwise, or on any other page, the default
            // back handling runs after the await.
            if (Xamarin.Forms.Application.Current.MainPage is RootPage root && root.Detail.Navigation.NavigationStack.Count == 1
                && await root.CustomBackButtonActionMethod())
                return;
            base.OnBackPressed();
        }

    }

}
