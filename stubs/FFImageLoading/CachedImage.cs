// Stands in for FFImageLoading.Forms (not served here): CachedImage as a view that reports each new source as loaded, with a PNG's own size; no drawing.
using System;
using System.Globalization;
using System.Net.Http;
using Xamarin.Forms;

namespace FFImageLoading
{
    /// <summary>
    /// Unlike FFImageLoading, CachedImage here draws, decodes and caches nothing. A new non-empty
    /// source raises Success and then FinishedAnimation, after a download for URI sources. Only a
    /// PNG fetched from a URI gets a real size, and a failed download raises no event at all.
    /// </summary>
    public class ImageInformation
    {
        public int OriginalWidth { get; set; }

        public int OriginalHeight { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation)
            {
                ImageInformation = imageInformation;
            }

            public ImageInformation ImageInformation { get; }
        }

        public class FinishedEventArgs : EventArgs
        {
        }
    }

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null,
            propertyChanged: (b, o, n) => ((CachedImage)b).OnSourceChanged((ImageSource)n));
        /// <summary>
        /// Aspect, LoadingPlaceholder, DownsampleToViewSize and CacheDuration, like
        /// InvalidateLayoutAfterLoaded, are only stored here, while the library uses them to fit,
        /// placehold, downsample and cache the image.
        /// </summary>
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage), null);
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
        public static readonly BindableProperty CacheDurationProperty = BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage), null);

        private static readonly HttpClient _client = new HttpClient();

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public event EventHandler<CachedImageEvents.FinishedEventArgs> FinishedAnimation;

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        public TimeSpan? CacheDuration
        {
            get => (TimeSpan?)GetValue(CacheDurationProperty);
            set => SetValue(CacheDurationProperty, value);
        }

        public bool InvalidateLayoutAfterLoaded { get; set; }

        // The size comes from the PNG header (IHDR width and height) of an image downloaded from a URI; other images report 0 x 0.
        // A download that fails loads nothing.
        private async void OnSourceChanged(ImageSource source)
        {
            if (source == null || source is FileImageSource file && string.IsNullOrEmpty(file.File) || source is UriImageSource uri && uri.Uri == null)
            {
                return;
            }

            var information = new ImageInformation();
            if (source is UriImageSource uriSource)
            {
                byte[] image;
                try
                {
                    image = await _client.GetByteArrayAsync(uriSource.Uri);
                }
                catch (HttpRequestException)
                {
                    return;
                }
                if (Source != source)
                {
                    return;
                }
                if (image.Length >= 24 && image[1] == 'P' && image[2] == 'N' && image[3] == 'G')
                {
                    information.OriginalWidth = image[16] << 24 | image[17] << 16 | image[18] << 8 | image[19];
                    information.OriginalHeight = image[20] << 24 | image[21] << 16 | image[22] << 8 | image[23];
                }
            }

            Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(information));
            FinishedAnimation?.Invoke(this, new CachedImageEvents.FinishedEventArgs());
        }
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-empty string becomes a plain ImageSource through its implicit conversion
            // rather than an SVG source, so SVG files are not rendered as the library's converter
            // would.
            return value is string text && text.Length > 0 ? (ImageSource)text : value as ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
