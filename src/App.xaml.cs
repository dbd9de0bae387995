  /*
   * Sets up the application: it creates the shared view-model locator on first use, shows the root
   * page, and initializes the category and main view models during construction. On start, a
   * background task waits ten seconds and then registers for push notifications. The listener
   * sends the received device token to RequestHelper to be saved, and registers again whenever the
   * device is unregistered.
   */
  using System;
using System.Threading.Tasks;
using FFImageLoading.Forms.Droid;
using UAEOffersApp.Helpers;
using UAEOffersApp.ViewModels;
using UAEOffersApp.Views;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

using PushNotification.Plugin;
using PushNotification.Plugin.Abstractions;
using UAEOffersApp.Model;

namespace UAEOffersApp
{
    public partial class App : Application
    {

        #region FIELDS

        private static ViewModelLocator _locator;

        /// <summary>
        /// MainPage reads this each time it appears, treats a non-empty value as a post id to open,
        /// and then clears it.
        /// </summary>
        public string NotificationInfo;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Built on first access, so every later caller shares the same locator instance.
        /// </summary>
        public static ViewModelLocator Locator => _locator ?? (_locator = new ViewModelLocator());

        #endregion

        #region CONSTRUCTORS

        public App()
        {
            InitializeComponent();
            DLToolkit.Forms.Controls.FlowListView.Init();
            MainPage = new RootPage();
            
            // Both view models are initialized once for each App construction, after the page tree
            // has been built.
            Locator.CategoryPageVm.Initialize();
            Locator.Main.Initialize();
        }

        #endregion

        #region OVERRIDE METHODS
        protected override void OnStart()
        {
            Task.Run(async () => {
                // Registration runs ten seconds after start, on a thread-pool thread rather than
                // the UI thread.
                await Task.Delay(TimeSpan.FromSeconds(10));
                CrossPushNotification.Current.Register();
            });
        }

        protected override void OnSleep()
        {
            
        }

        protected override void OnResume()
        {
        }

        #endregion
    }

    public class CrossPushNotificationListener : IPushNotificationListener
    {
        void IPushNotificationListener.OnMessage(Newtonsoft.Json.Linq.JObject parameters, DeviceType deviceType)
        {
        }

        void IPushNotificationListener.OnRegistered(string Token, DeviceType deviceType)
        {
            // The token is saved from a background task, so the plugin callback returns at once.
            Task.Run(async () => {
                RequestHelper.SaveNotificationToken(Token, deviceType);
            });
        }

        void IPushNotificationListener.OnUnregistered(DeviceType deviceType)
        {
            // Registering again here means an unregistration is always followed by a new
            // registration attempt.
            CrossPushNotification.Current.Register();
        }

        void IPushNotificationListener.OnError(string message, DeviceType deviceType)
        {

        }

        bool IPushNotificationListener.ShouldShowNotification()
        {
            // Returning true asks the plugin to show every incoming notification.
            return true;
        }
    }
}
