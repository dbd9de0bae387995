// Android resource ids for the files under Resources/, as the Android build writes this file.
namespace UAEOffersApp.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            // aapt resource id 0x7f030000
            public const int Tabbar = 2130903040;

            // aapt resource id 0x7f030001
            public const int Toolbar = 2130903041;
        }

        public partial class Style
        {
            // aapt resource id 0x7f040000
            public const int MainTheme = 2130968576;

            // aapt resource id 0x7f040001
            public const int splashscreen = 2130968577;
        }
    }
}
