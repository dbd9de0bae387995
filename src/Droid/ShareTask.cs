/*
 * Builds a plain-text send intent whose text is the message followed directly by the link, and
 * starts Android's chooser with the title as its heading.
 */
using Android.Content;

namespace UAEOffersApp.Pages
{
    /// <summary>
    /// Hands a text to Android's share chooser.
    /// </summary>
    public class ShareTask
    {
        public void Show(string title, string message, string link)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, message + link);
            Xamarin.Forms.Forms.Context.StartActivity(Intent.CreateChooser(intent, title));
        }
    }
}
