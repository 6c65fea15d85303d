// Stand-in for Windows.System, Windows.Globalization, Windows.Graphics, Windows.Devices, Windows.Phone and Windows.Media.Playback (WinRT): device and platform services that keep plain state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Windows.System
{
    public enum VirtualKey
    {
        None = 0,
        Enter = 13
    }

    public static class Launcher
    {
        public static readonly List<Uri> Launched = new List<Uri>();

        public static IAsyncOperation<bool> LaunchUriAsync(Uri uri)
        {
            lock (Launched)
            {
                Launched.Add(uri);
            }
            return AsyncInfo.Run(token => Task.FromResult(true));
        }
    }
}

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        public static IReadOnlyList<string> Languages => new[] { Windows.Globalization.ApplicationLanguages.SystemLanguage };
    }
}

namespace Windows.Globalization
{
    public static class ApplicationLanguages
    {
        public static string PrimaryLanguageOverride { get; set; } = "";

        public static IReadOnlyList<string> Languages => new[] { PrimaryLanguageOverride, SystemLanguage }.Where(l => !string.IsNullOrEmpty(l)).Distinct().ToList();

        internal static string SystemLanguage => string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name) ? "en-US" : CultureInfo.CurrentUICulture.Name;
    }
}

namespace Windows.Graphics.Display
{
    [Flags]
    public enum DisplayOrientations
    {
        None = 0,
        Landscape = 1,
        Portrait = 2,
        LandscapeFlipped = 4
    }

    public sealed class DisplayInformation
    {
        private static readonly DisplayInformation current = new DisplayInformation();

        private DisplayInformation()
        {
        }

        public static DisplayOrientations AutoRotationPreferences { get; set; }

        public double RawPixelsPerViewPixel => 1.0;

        public static DisplayInformation GetForCurrentView()
        {
            return current;
        }
    }
}

namespace Windows.Devices.Sensors
{
    public enum SimpleOrientation
    {
        NotRotated = 0,
        Rotated90DegreesCounterclockwise = 1,
        Rotated270DegreesCounterclockwise = 3
    }

    public sealed class SimpleOrientationSensor
    {
        private static readonly SimpleOrientationSensor Default = new SimpleOrientationSensor();

        private SimpleOrientationSensor()
        {
        }

        public SimpleOrientation Orientation { get; set; }

        public static SimpleOrientationSensor GetDefault()
        {
            return Default;
        }

        public SimpleOrientation GetCurrentOrientation()
        {
            return Orientation;
        }
    }
}

namespace Windows.Phone.Management.Deployment
{
    public static class InstallationManager
    {
        public static IEnumerable<Windows.ApplicationModel.Package> FindPackagesForCurrentPublisher()
        {
            return Enumerable.Empty<Windows.ApplicationModel.Package>();
        }
    }
}

namespace Windows.Media.Playback
{
    public enum MediaPlayerState
    {
        Closed = 0,
        Playing = 3
    }

    public sealed class MediaPlayer
    {
        internal MediaPlayer()
        {
        }

        public MediaPlayerState CurrentState { get; }

        public TimeSpan Position { get; set; }
    }

    public sealed class MediaPlayerDataReceivedEventArgs
    {
        internal MediaPlayerDataReceivedEventArgs(ValueSet data)
        {
            Data = data;
        }

        public ValueSet Data { get; }
    }

    public static class BackgroundMediaPlayer
    {
        private static readonly MediaPlayer current = new MediaPlayer();

        public static event EventHandler<MediaPlayerDataReceivedEventArgs> MessageReceivedFromForeground;

        public static MediaPlayer Current => current;

        public static void SendMessageToBackground(ValueSet value)
        {
            MessageReceivedFromForeground?.Invoke(null, new MediaPlayerDataReceivedEventArgs(value));
        }
    }
}

