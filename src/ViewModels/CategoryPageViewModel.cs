/*
 * Loads a flat list of categories, first from JSON text saved locally under a fixed key and
 * otherwise from the server, and shows them as groups that expand and collapse.
 * FetchCategoriesFromServer runs on a background task. On the main thread it then merges the items
 * into Categories, rebuilds GroupedCollection with one empty group per approved top-level
 * category, clears IsBusy and notifies the main view model. Tapping a group header through
 * HeaderSelectedCommand toggles that group, filling it with its parent and approved children or
 * emptying it. Data that came from the server is then saved back locally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using UAEOffersApp.Common;
using UAEOffersApp.Helpers;
using Xamarin.Forms;

namespace UAEOffersApp.ViewModels
{
    public class Category : BaseViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long ParentId { get; set; }
        /// <summary>
        /// Two categories are equal when their Id matches, which lets Categories.Contains skip
        /// duplicates during a merge; any other object falls back to base equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Category)
            {
                return (obj as Category).Id == this.Id;
            }
            return base.Equals(obj);
        }
    }

    /// <summary>
    /// A group gets items only while expanded, so a collapsed group is an empty collection that
    /// still carries its Parent.
    /// </summary>
    public class GroupedCategory : System.Collections.ObjectModel.ObservableCollection<Category>
    {
        public long ParentCategoryId { get; set; }
        public Category Parent { get; set; }
        bool isSelected = false;
        /// <summary>
        /// Expanded state, flipped by HeaderSelectedCommand; the setter raises no property change.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
            }
        }
    }

    public class CategoryPageViewModel : BaseViewModel
    {

        /// <summary>
        /// Flat store of every category loaded so far, kept unique by Id.
        /// </summary>
        ObservableCollection<Category> categories = new ObservableCollection<Category>();
        ObservableCollection<GroupedCategory> groupedCollection = new ObservableCollection<GroupedCategory>();

        public ObservableCollection<Category> Categories => categories;
        public ObservableCollection<GroupedCategory> GroupedCollection
        {
            get { return groupedCollection; }
            set
            {
                groupedCollection = value;
                RaisePropertyChanged("GroupedCollection");
            }
        }

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// A new command object is built on each get. For example, a group for category 5 with
        /// children 12 and 13, of which only 12 is in MenuCategoryList, becomes [5, 12] on the
        /// first tap and empty on the second.
        /// </summary>
        public RelayCommand<GroupedCategory> HeaderSelectedCommand
        {
            get
            {
                return new RelayCommand<GroupedCategory>((g) =>
               {
                       if (g == null)
                           return;

                       g.IsSelected = !g.IsSelected;

                       if (g.IsSelected)
                       {
                            // Insert the tapped category itself on top
                            g.Add(g.Parent);
                           List<int> approveSubCategoryList = Common.Constants.MenuCategoryList.ToList();

                           foreach (var item in Categories.Where(item => item.ParentId == g.ParentCategoryId).ToList())
                           {
                               // Ids are narrowed to int to match the approved list;
                               // Convert.ToInt32 throws OverflowException for an Id outside int
                               // range.
                               if (approveSubCategoryList.Contains(Convert.ToInt32(item.Id)))
                                   g.Add(item);
                           }
                       }
                       else
                           g.Clear();
                   });
            }
        }

        /// <summary>
        /// Returns at once; the fetch is started on a thread-pool task and not awaited, and it
        /// tries local storage before the server.
        /// </summary>
        public async void Initialize()
        {
            IsBusy = true;
            _ = Task.Run(async () =>
            {
                FetchCategoriesFromServer();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Ignored while a load is already running; otherwise it always asks the server.
        /// </summary>
        public void RefreshCategoryListFromServer()
        {
            if(IsBusy)
                return;

            // The backing field is set right away so a second call sees busy before the queued
            // main-thread update raises the change notification.
            isBusy = true;
            Device.BeginInvokeOnMainThread(() => {
                IsBusy = true;
            });
           
            _ = Task.Run(async () =>
            {
                FetchCategoriesFromServer(true);
            }).ConfigureAwait(false);
        }

        private async void FetchCategoriesFromServer(bool refreshFromServer = false)
        {
            List<Category> data = null;
            bool loadedFromLocalDb = false;
            // Attempt to read from local storage
            if (!refreshFromServer)
            {
                var jsonValue = DependencyService.Get<ISaveAndLoad>().LoadText(Constants.Key_CategoryDb);
                if (!string.IsNullOrEmpty(jsonValue))
                {
                    data = JsonConvert.DeserializeObject<List<Category>>(jsonValue);
                    // An empty list counts as not loaded, so the server is asked next.
                    loadedFromLocalDb = data != null && data.Any();
                }
            }

            // Attempt to read from server
            if (!loadedFromLocalDb)
                data = await RequestHelper.GetCategories();

            // UI-bound collections are changed only on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.GroupedCollection.Clear();
                // Ordering by ParentId puts top-level items (ParentId 0) first.
                foreach (var item in data?.OrderBy((item) => item.ParentId))
                {
                    if (!Categories.Contains(item))
                        Categories.Add(item);
                }

                // Once done with categories, prepare the grouped collection
                this.PrepareGroupedList();

                IsBusy = false;

                App.Locator.Main.UpdateCategoryReference();
            });

            // save data locally if it was fetched from server
            if (!loadedFromLocalDb)
            {
                // Runs after the UI update has been queued, not after it has finished.
                var jsonValue = JsonConvert.SerializeObject(data);
                DependencyService.Get<ISaveAndLoad>().SaveText(Constants.Key_CategoryDb, jsonValue);
            }
        }

        /// <summary>
        /// Children are not added here; each group waits for HeaderSelectedCommand to fill it.
        /// </summary>
        void PrepareGroupedList()
        {
            this.GroupedCollection.Clear();
            List<int> approveCategoryList = Common.Constants.MenuCategoryList.ToList();

            foreach (var item in Categories.Where(item => item.ParentId == 0).ToList())
            {
                if (approveCategoryList.Contains(Convert.ToInt32(item.Id)))
                    this.GroupedCollection.Add(new GroupedCategory { ParentCategoryId = item.Id, Parent = item });
            }
        }

        /// <summary>
        /// Puts the category in the group whose ParentCategoryId equals its ParentId. For example,
        /// a category 12 with ParentId 5 joins group 5, and if there is no such group it starts a
        /// new group keyed by 12.
        /// </summary>
        void AddToGroupedList(Category category)
        {
            bool alreadyExists = false;

            foreach (GroupedCategory cat in this.GroupedCollection)
            {
                if (cat.ParentCategoryId == category.ParentId)
                {
                    cat.Add(category);
                    alreadyExists = true;
                    break;
                }
            }

            // Category didn't exist yet, so create a new group
            if (!alreadyExists)
            {
                this.GroupedCollection.Add(new GroupedCategory { ParentCategoryId = category.Id, Parent = category });
            }
        }
    }
}
