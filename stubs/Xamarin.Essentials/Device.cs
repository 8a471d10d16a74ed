// Stands in for Xamarin.Essentials (not served here): the phone's screen, app version and data folder.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Device answers are fixed: a 1080 x 1920 screen at density 2.625, version 1.0.0, a Track that
    /// does nothing, and a data folder taken from an environment variable.
    /// </summary>
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 1920, 2.625);
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => "1.0.0";

        public static void Track()
        {
        }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("ZALRALIN_APP_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalraLin");
                }

                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
