// Stand-in for FFImageLoading (FFImageLoading.Forms and its Android renderer): a cached image is
// shown as a plain Forms Image, with the caching settings kept and nothing downloaded.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        public TimeSpan? CacheDuration { get; set; }
        public bool FixedOnMeasureBehavior { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public double DownsampleWidth { get; set; }
        public double DownsampleHeight { get; set; }
    }
}

namespace FFImageLoading.Forms.Droid
{
    public static class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}
