/*
 * Chooses the list-item template for each post. A post gets FeaturedDataTemplate only when its
 * Category is resolved and its CategoryIds contain the featured category id; every other post gets
 * DefaultDataTemplate.
 */
using System;
using UAEOffersApp.Common;
using UAEOffersApp.ViewModels;
using Xamarin.Forms;

namespace UAEOffersApp.Helpers
{
    public class PostTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FeaturedDataTemplate { get; set; }
        public DataTemplate DefaultDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws if the bound item is not a Post.
            var post = (Post)item;
            // A post with the featured id but no resolved Category still gets the default
            // template.
            if(post.Category != null && post.CategoryIds.Contains(Constants.Featured_Post_Category_Id))
            {
                return FeaturedDataTemplate;
            }
            else
            {
                return DefaultDataTemplate;
            }
        }

    }
}
