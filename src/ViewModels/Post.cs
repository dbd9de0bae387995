/*
 * A post as received from the server, which doubles as a bindable item. Two posts are equal when
 * their Ids match. Category and CategoryDisplayText raise change notifications because
 * SetCategoryReference fills them in later. It does this by looking up CategoryIds in the category
 * page view model's Categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UAEOffersApp.Common;
using UAEOffersApp.Helpers;
using Xamarin.Forms;

namespace UAEOffersApp.ViewModels
{
    public class Post : BaseViewModel
    {
        private Category _category;

        public List<int> CategoryIds { get; set; }
        public List<int> StoreIds { get; set; }

        public DateTime PublishedDate { get; set; }
        private string _categoryDisplayText;
        public string CategoryDisplayText { 
            get => _categoryDisplayText; 
            set { 
                _categoryDisplayText = value;
                RaisePropertyChanged();
            } 
        }
        public long Id { get; set; }
        public string AuthorName { get; set; }
        public string Title { get; set; }
        public string Link { get; set; }
        public string Content { get; set; }
        public string OfferLink { get; set; }
        /// <summary>
        /// True for any OfferLink that is neither null nor empty.
        /// </summary>
        public bool IsOfferLinkAvailable => !string.IsNullOrEmpty(OfferLink);
        public string FeaturedImage { get; set; }
        public Category Category { get => _category; set { _category = value; RaisePropertyChanged(); } }

        /// <summary>
        /// Matching by Id lets a re-fetched copy of a post count as the same post in collection
        /// lookups.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Post)
                return (obj as Post).Id == Id;
            return base.Equals(obj);
        }

        /// <summary>
        /// Requires CategoryIds to be non-null; an empty list leaves Category and
        /// CategoryDisplayText unchanged.
        /// </summary>
        public void SetCategoryReference()
        {
            if (CategoryIds.Any())
            {
                // The primary Category comes from the first id only and is null when Categories
                // has no match for it.
                Category = App.Locator.CategoryPageVm.Categories.FirstOrDefault(item=>item.Id==CategoryIds.FirstOrDefault());
                List<string> categoryNames = new List<string>();
                // Ids in the ignore list are left out of the display text but can still be the
                // primary Category. For ids [5, 9] where only 5 is known and not ignored, the text
                // is that category's name alone.
                foreach (var categoryId in CategoryIds.Where(item=> !Constants.CategoryIgnoreList.Contains(item)))
                {
                    var cat = App.Locator.CategoryPageVm.Categories.FirstOrDefault(item => item.Id == categoryId);
                    if(cat!=null)
                    categoryNames.Add(cat.Name);
                }
                CategoryDisplayText = string.Join(", ", categoryNames);
            }
        }
    }
}
