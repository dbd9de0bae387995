using System;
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
            // Assumes every item is a Post; other types throw on the cast.
            var FeaturedPost = (Post)item;
            // Featured needs a resolved Category as well as id 3549, so it falls back to the
            // default template until categories load.
            if(FeaturedPost.Category != null && FeaturedPost.CategoryIds.Contains(3549))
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
