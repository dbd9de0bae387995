/*
 * A Label subclass with no members; HtmlLabelRenderer targets this type to show its Text as HTML
 * on Android.
 */
using Xamarin.Forms;

namespace UAEOffersApp.Controls
{
    public class HtmlLabel : Label
    {

    }

}
