using System;
using Windows.Foundation;
using Windows.Storage;
using Google.Apis.Auth.OAuth2.Responses;
using PerfectTube.Common;
using PerfectTube.Helpers;
using Windows.Storage.Streams;
using System.Net.Http;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.ApplicationModel;

namespace PerfectTube.Pages
{
    /// <summary>
    /// A basic page that provides characteristics common to most applications.
    /// </summary>
    public sealed partial class LoginPage : BasicPage
    {
        private NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();
        private DispatcherTimer timer;

        private bool GETCODEOK = false;

        public LoginPage()
        {
            InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(2);
            timer.Tick += Timer_Tick;
        }

        private async void Timer_Tick(object sender, object e)
        {
            try
            {
                string og = "";
                string script = "";
                try
                {
                    og = await MyWebView.InvokeScriptAsync("eval", new[] { "document.title" });
                    script = await MyWebView.InvokeScriptAsync("eval", new[]
                            {"document.body.innerHTML"});
                }
                catch { }


                try
                {
                    if (og.Contains("code") && og.Contains("="))
                    {
                        string code = og.Substring(og.IndexOf('=') + 1);

                        MyWebView.Opacity = 0;

                        timer.Stop();

                        var cred = await YoutubeService.RequestAccessToken(code);

                        GETCODEOK = true;

                        Frame.GoBack();

                        await YoutubeService.LogInUser(cred);

                        return;
                    }
                }
                catch (Exception)
                {
                    if (!GETCODEOK)
                    {
                        MyWebView.Opacity = 1;
                        MyWebView.Navigate(YoutubeService.CreateGoogleLoginUri());
                        timer.Start();
                        return;
                    }
                }

                if (!GETCODEOK)
                {
                    try
                    {
                        if (script.Contains("Please copy this code"))
                        {
                            var a = script.Substring(script.IndexOf("<input"));

                            a = a.Substring(a.IndexOf("value=") + 7);
                            a = a.Substring(0, a.IndexOf("\""));

                            MyWebView.Opacity = 0;

                            timer.Stop();

                            var cred = await YoutubeService.RequestAccessToken(a);

                            GETCODEOK = true;

                            Frame.GoBack();

                            await YoutubeService.LogInUser(cred);

                            return;
                        }
                        else if (script.Contains(",\"code"))
                        {
                            var a = script.Substring(0, script.IndexOf(",\"code"));

                            a = a.Substring(a.LastIndexOf("[") + 2);
                            a = a.Substring(0, a.IndexOf("\""));

                            timer.Stop();

                            var cred = await YoutubeService.RequestAccessToken(a);

                            GETCODEOK = true;

                            Frame.GoBack();

                            await YoutubeService.LogInUser(cred);
                        }

                    }
                    catch(Exception)
                    {
                        if (!GETCODEOK)
                        {
                            MyWebView.Opacity = 1;
                            MyWebView.Navigate(YoutubeService.CreateGoogleLoginUri());
                            timer.Start();
                        }
                    }
                }

                script = null;
                og = null;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Gets the <see cref="NavigationHelper"/> associated with this <see cref="Page"/>.
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// Gets the view model for this <see cref="Page"/>.
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            MyWebView.Navigate(YoutubeService.CreateGoogleLoginUri());

            timer.Start();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);

            timer.Stop();
        }

        private void MyWebView_OnNavigationStarting(WebView sender, WebViewNavigationStartingEventArgs args)
        {
            if (args.Uri.Host.Contains("localhost"))
            {
                args.Cancel = true;
            }
        }

        private void MyWebView_OnNavigationCompleted(WebView sender, WebViewNavigationCompletedEventArgs args)
        {

        }

        private void MyWebView_OnFrameNavigationStarting(WebView sender, WebViewNavigationStartingEventArgs args)
        {
            
        }

        private void UIElement_OnHolding(object sender, HoldingRoutedEventArgs e)
        {
            try
            {
                MyWebView_OnNavigationCompleted(null, null);
            }
            catch (Exception)
            {

            }
        }
    }
}
