/*
 * Android renderer for HtmlLabel. It parses the label's Text as HTML into spannable text when the
 * element is attached and again whenever Text changes.
 */
using Android.Text;
using System.ComponentModel;
using UAEOffersApp.Droid;
using UAEOffersApp.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HtmlLabel), typeof(UAEOffersApp.Droid.HtmlLabelRenderer))]
namespace UAEOffersApp.Droid
{
    class HtmlLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // A null Text is parsed as an empty string. The null check on Control skips the update
            // while no native view exists.
            Control?.SetText(Html.FromHtml(Element.Text ?? string.Empty), Android.Widget.TextView.BufferType.Spannable);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Other property changes are left to the base renderer, so only a change to Text
            // triggers a new HTML parse.
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                Control?.SetText(Html.FromHtml(Element.Text ?? string.Empty), Android.Widget.TextView.BufferType.Spannable);
            }
        }
    }

}
