/*
 * Loads pages of posts into Posts, either for the home feed when no category is selected or for
 * one chosen category. Initialize resets paging, clears the list, bumps listNumber, sets the title
 * and starts a fetch of page 1 in the background without awaiting it. FetchNextPage continues from
 * nextPageNumber. FetchOffersFromServer awaits RequestHelper.GetPosts and drops the result if
 * listNumber changed in the meantime. Otherwise it appends unseen posts on the main thread and, if
 * any post has category ids but no Category, asks the category page view model to reload
 * categories.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UAEOffersApp.Common;
using UAEOffersApp.Helpers;
using Xamarin.Forms;

namespace UAEOffersApp.ViewModels
{

    public class MainViewModel : BaseViewModel
    {
        #region Private Fields

        Category selectedCategory = null;
        private ObservableCollection<Post> posts = new ObservableCollection<Post>();
        private string title;
        private bool isBusy;
        private bool isRefreshing;

        /// <summary>
        /// One past the last page fetched: after Initialize loads page 1 it becomes 2, so
        /// FetchNextPage asks for page 2 and then sets 3.
        /// </summary>
        private int nextPageNumber = 0;

        /// <summary>
        /// Counts the lists Initialize has started, so a fetch begun for an earlier one is dropped.
        /// </summary>
        private int listNumber = 0;
        #endregion

        #region Public Properties

        public string Title { get => title; set { title = value; RaisePropertyChanged(); } }
        public ObservableCollection<Post> Posts { get => posts; }
        public bool IsBusy { get => isBusy; set { isBusy = value; RaisePropertyChanged(); } }
        public bool IsRefreshing { get => isRefreshing; set { isRefreshing = value; RaisePropertyChanged(); } }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of this property builds a new command.
        /// </summary>
        public RelayCommand<object> RefreshPostsCommand =>
        new RelayCommand<object>(async (index) => await Initialize());

        #endregion

        public void RefreshHomePage()
        {
            selectedCategory = null;
            Initialize();
        }
        public async Task Initialize()
        {
            IsBusy = true;
            nextPageNumber = 0;
            Posts.Clear();
            // Bumping the counter makes any fetch still in flight for the old list discard its
            // result.
            listNumber++;
            SetTitle();
            // Uses the default page number of 1.
            Task.Run(async () => { FetchOffersFromServer(); });
        }

        public void FetchNextPage()
        {
            IsBusy = true;
            Task.Run(async () => { FetchOffersFromServer(nextPageNumber); });
        }

        private async void FetchOffersFromServer(int pageNumber = 1)
        {
            // Captures which list this fetch belongs to before awaiting the request.
            var list = listNumber;
            List<Post> result = await RequestHelper.GetPosts(pageNumber, selectedCategory);
            // Checked after the await so a stale result neither advances nextPageNumber nor
            // touches Posts.
            if (list != listNumber)
                return;
            nextPageNumber = pageNumber + 1;
            Device.BeginInvokeOnMainThread(() =>
            {
                // Checked again because Initialize can run between queuing this action and its
                // execution on the main thread.
                if (list != listNumber)
                    return;
                foreach (var item in result)
                {
                    // Contains uses Post.Equals, which compares Id, so posts repeated across pages
                    // are added once.
                    if (!Posts.Contains(item))
                        Posts.Add(item);
                }
                // A discarded fetch leaves IsBusy as it is, and the current fetch clears it.
                IsBusy = false;
            });
            // A post with category ids but no Category set means its category could not be
            // matched.
            if (result.Any(item => item.CategoryIds.Any() && item.Category == null))
            {
                App.Locator.CategoryPageVm.RefreshCategoryListFromServer();
            }
        }

        public void InitializeCategoryFilter(Category category)
        {
            selectedCategory = category;
            Initialize();
        }

        private void SetTitle()
        {
            if (selectedCategory != null)
                Title = $"{selectedCategory.Name}";
            else
                Title = "Latest News";
        }

        public void UpdateCategoryReference()
        {
            // Iterates a copy so changes to Posts during the loop do not break the enumeration.
            foreach (var item in Posts.ToList())
            {
                item.SetCategoryReference();
                
            }
        }

        public bool IsInHomePageContent()=> selectedCategory == null;
        /// <summary>
        /// Publishes the event under the "Analytics" message for any MessagingCenter subscriber to
        /// record.
        /// </summary>
        public void SendEvent(string eventName, string description)
        {
            var analyticsEvent = new AnalyticsEvent();
            analyticsEvent.Event = eventName;
            analyticsEvent.Description = description;
            MessagingCenter.Send(this, "Analytics", analyticsEvent);
        }
    }
}
