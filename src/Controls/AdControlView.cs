/*
 * A Xamarin.Forms View subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace UAEOffersApp.Controls
{
    public class AdControlView : View
    {
    }
}
