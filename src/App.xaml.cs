using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Globalization;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using PerfectTube.Common;
using PerfectTube.Helpers;
using PerfectTube.Pages;
using Windows.Media.Playback;
using Windows.Foundation.Collections;
using PerfectTube.BackgroundMusic;
using YoutubeExplode.Models;
using Windows.ApplicationModel.Store;
using Microsoft.PlayerFramework;

namespace PerfectTube {
    public sealed partial class App {

        public static readonly string ProductId2 = "PerfectTubeFullVersion";

        public static readonly string ProductId = "PerfectTubeRemoveAds";

        Windows.UI.Xaml.Media.Animation.TransitionCollection transitions;
        static PerfectTube.Helpers.User _user;
        string search;
        public static Windows.UI.Color SystemColor = Windows.UI.Colors.White;

        public static string videoId;

        /// <summary>
        /// True when either of the two in-app product licenses is active.
        /// </summary>
        public static bool IsFull() {
            return CurrentApp.LicenseInformation.ProductLicenses[ProductId].IsActive || CurrentApp.LicenseInformation.ProductLicenses[ProductId2].IsActive;
        }

        bool playbackground = false;

        public App() {
            // Set before InitializeComponent so resources loaded from XAML use the chosen
            // language.
            Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride = RegionControler.GetCurrentLanguageCode();
            this.InitializeComponent();
            this.Suspending += this.OnSuspending;
            this.UnhandledException += App_UnhandledException;
            _user = new User();
        }

        private void OnNavigationFailed(object sender, NavigationFailedEventArgs e) {
            throw new Exception("Failed to load Page " + e.SourcePageType.FullName);
        }

        void App_UnhandledException(object sender, Windows.UI.Xaml.UnhandledExceptionEventArgs e) {
            // Only the token-expiry message is marked handled. Every other unhandled exception
            // stays unhandled.
            if (e.Message.Contains("The access token has expired but we can't refresh it")) {
                e.Handled = true;
            }
        }

        protected override async void OnActivated(IActivatedEventArgs args) {

            if (args.Kind == ActivationKind.Protocol) {
                var protocolEvent = args as ProtocolActivatedEventArgs;
                // White means the accent colour has not been read yet. It is read once here so
                // LoadTheme has a fallback status bar colour.
                if (SystemColor == Colors.White) {
                    SystemColor = ((SolidColorBrush)Resources["PhoneAccentBrush"]).Color;
                    LoadTheme();
                }
                // Navigate to page
                var rootFrame = CreateRootFrame();
                // RestoreStatus runs after CreateRootFrame because restoring needs the frame
                // already registered with SuspensionManager.
                await RestoreStatus(args.PreviousExecutionState);
                if (rootFrame.Content == null && !rootFrame.Navigate(typeof(MainPage))) {
                    throw new Exception("Failed to create initial page");
                }

                var mp = rootFrame.Content as MainPage;

                // ProtocolEvent must be set before NavigateToProtocolPage, which acts on it.
                mp.ProtocolEvent = protocolEvent;
                mp.NavigateToProtocolPage();

                Window.Current.Activate();
            }
        }

        private Frame CreateRootFrame() {
            var rootFrame = Window.Current.Content as Frame;
            // Create a Frame to act as the navigation context and navigate to the first page
            if (rootFrame == null) {
                rootFrame = new Frame();
                rootFrame.Language = ApplicationLanguages.Languages[0];
                rootFrame.NavigationFailed += OnNavigationFailed;
                // Registering under "AppFrame" makes this frame's navigation state part of the
                // saved and restored session.
                SuspensionManager.RegisterFrame(rootFrame, "AppFrame");
                Window.Current.Content = rootFrame;
            }
            return rootFrame;
        }

        protected override async void OnLaunched(LaunchActivatedEventArgs e) {
            // For "video:" arguments the video id is taken from TileId, not from the argument
            // text. If the main frame already exists the video opens at once. Otherwise the id
            // waits in videoId for later pickup.
            if (e.Arguments != null &&
                e.Arguments.StartsWith("video:")) {
                if (MainPage.StaticMainFrame != null) {
                    PlayerPage.Open(new Video { Id = e.TileId });
                }
                else {
                    videoId = e.TileId;
                }
            }

            if (e.Arguments != null &&
                e.Arguments.StartsWith("notify:")) {
                if (MainPage.StaticMainFrame != null) {
                    // Removes the prefix, so "notify:xyz" opens id "xyz".
                    PlayerPage.Open(new Video { Id = e.Arguments.Replace("notify:", "") });
                }
                else {
                    videoId = e.Arguments.Replace("notify:", "");
                }
            }

            if (SystemColor == Colors.White) {
                // If reading the accent brush or applying the theme fails, launch continues with
                // the defaults.
                try {
                    SystemColor = ((SolidColorBrush)Resources["PhoneAccentBrush"]).Color;
                    LoadTheme();
                }
                catch (Exception) { }

            }
            if (!InternetAvailable) OfflineMode = true;

            var rootFrame = CreateRootFrame();
            await RestoreStatus(e.PreviousExecutionState);

            // When MainPage is already showing, only activate the window. This skips a second
            // navigation and a second Activated subscription.
            if (rootFrame.Content is MainPage) {
                Window.Current.Activate();
                return;
            }
            rootFrame.Navigate(typeof(MainPage), e.Arguments);

            // Ensure the current window is active
            Window.Current.Activate();

            // Subscribed only on the path that first navigates to MainPage.
            Window.Current.Activated += Current_Activated;
        }

        private async Task RestoreStatus(ApplicationExecutionState previousExecutionState) {
            // Restore the saved session state only when appropriate
            if (previousExecutionState == ApplicationExecutionState.Terminated) {
                try {
                    await SuspensionManager.RestoreAsync();
                }
                catch (SuspensionManagerException) {
                    //Something went wrong restoring state.
                    //Assume there is no state and continue
                }
            }
        }

        #region Theme
        private void LoadTheme() {
            var accentBrush = (SolidColorBrush)Resources["PhoneAccentBrush"];

            IPropertySet settings = ApplicationData.Current.LocalSettings.Values;
            StatusBar bar = StatusBar.GetForCurrentView();
            bar.BackgroundOpacity = 1;

            // A custom colour applies only when "systemcolor" exists and is false.
            if (settings.ContainsKey("themecolor") && settings.ContainsKey("systemcolor") && !(bool)settings["systemcolor"]) {
                var a = ((string)settings["themecolor"]).Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                // "themecolor" holds four dash-separated bytes in A-R-G-B order. For example,
                // "255-0-120-215" gives alpha 255, red 0, green 120, blue 215. Fewer than four
                // parts throw IndexOutOfRangeException, and a part outside 0–255 throws
                // OverflowException.
                var color = Color.FromArgb(Convert.ToByte(a[0]), Convert.ToByte(a[1]), Convert.ToByte(a[2]), Convert.ToByte(a[3]));
                accentBrush.Color = color;
                Resources["SystemColorControlAccentColor"] = color;
                bar.BackgroundColor = color;
            }
            else {
                bar.BackgroundColor = SystemColor;
            }
            bar.ForegroundColor = Colors.White;

            if (settings.ContainsKey("hidestatusbar") && (bool)settings["hidestatusbar"]) {
                // Show and hide are started but not awaited.
                bar.HideAsync();
            }
            else {
                bar.ShowAsync();
            }
        }
        #endregion
        void Current_Activated(object sender, Windows.UI.Core.WindowActivatedEventArgs e) {
            // On deactivation with background playback, the current position is saved and the
            // background player is told to start, but only if the foreground player is playing.
            // Every other activation state runs OnDeactivated without awaiting it.
            if (e.WindowActivationState == CoreWindowActivationState.Deactivated) {
                if (playbackground) {
                    var player = PlayerPage.CurrentMediaPlayer;

                    if (player != null) {
                        if (player.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Playing) {
                            var message = new ValueSet();
                            ApplicationSettingsHelper.SaveSettingsValue("position", player.Position.ToString());
                            message.Add("startplayback", 0);
                            BackgroundMediaPlayer.SendMessageToBackground(message);
                        }
                    }
                }
            }
            else {
                OnDeactivated();
            }
        }

        private async Task OnDeactivated() {
            await Task.Delay(500);
            var p = PlayerPage.CurrentMediaPlayer;
            if (p != null) {

                if (playbackground == false) {
                    if (p.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Playing) {
                        p.Pause();
                        await Task.Delay(500);
                        p.Play();
                    }
                }

                if (playbackground) {
                    if (BackgroundMediaPlayer.Current.CurrentState == Windows.Media.Playback.MediaPlayerState.Playing) {
                        // Clearing and reassigning Source makes the player reload the media. It
                        // then starts from the background player's current position.
                        var mediaSource = p.Source;
                        p.Source = null;
                        p.Source = mediaSource;
                        p.StartupPosition = BackgroundMediaPlayer.Current.Position;
                        p.Play();
                    }
                }
            }
        }

        private bool IsMyBackgroundTaskRunning {
            get {
                //Read red flag, if not found assume task is not running
                object value = ApplicationSettingsHelper.ReadResetSettingsValue("backgroundtaskstate", false);
                if (value == null)
                    return false;
                else {
                    String taskState = (String)value;
                    return taskState.Equals("BackgroundTaskRunning");
                }
            }
        }

        public static bool OfflineMode { get; set; }

        private async void OnSuspending(object sender, SuspendingEventArgs e) {
            // The deferral keeps the app from suspending until SaveAsync has finished.
            var deferral = e.SuspendingOperation.GetDeferral();
            await SuspensionManager.SaveAsync();
            deferral.Complete();
        }

        public static bool InternetAvailable {
            get {
                // Only reports whether some network interface is up, not whether a server is
                // reachable.
                if(!NetworkInterface.GetIsNetworkAvailable()) return false;
                else return true;
            }
        }

        public static User User { get { return _user; } }
    }
}
