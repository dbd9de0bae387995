namespace UAEOffersApp.Common
{
    /// <summary>
    /// Text files kept in the app's own folder; each platform supplies it through DependencyService.
    /// </summary>
    public interface ISaveAndLoad
    {
        void SaveText(string filename, string text);

        string LoadText(string filename);
    }
}
