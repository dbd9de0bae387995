/*
 * Registered as the Forms dependency for ISaveAndLoad, it keeps text files in the app's personal
 * folder, where each name is combined with that folder's path.
 */
using System;
using System.IO;
using UAEOffersApp.Common;
using UAEOffersApp.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(SaveAndLoad))]
namespace UAEOffersApp.Droid
{
    public class SaveAndLoad : ISaveAndLoad
    {
        public void SaveText(string filename, string text)
        {
            var documentsPath = Environment.GetFolderPath(
                Environment.SpecialFolder.Personal);
            var filePath = Path.Combine(documentsPath, filename);

            // WriteAllText creates the file or replaces its whole content, so every save
            // overwrites the previous text.
            System.IO.File.WriteAllText(filePath, text);
        }

        public string LoadText(string filename)
        {
            var documentsPath = Environment.GetFolderPath(
                Environment.SpecialFolder.Personal);
            var filepath = Path.Combine(documentsPath, filename);


            // A missing file gives null instead of an exception, so callers can tell that nothing
            // has been saved yet.
            if (!File.Exists(filepath))
            {
                return null;
            }
            return System.IO.File.ReadAllText(filepath);
        }
    }
}
