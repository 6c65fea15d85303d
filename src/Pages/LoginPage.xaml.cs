/*
 * Hosts a Google sign-in page in a WebView and polls it every two seconds to extract an
 * authorization code. Navigating to the page loads the login URI and starts the timer, and leaving
 * the page stops it. Each tick reads the document title and body by script and looks for the code,
 * first in the title and then in two HTML layouts. When it finds one, it exchanges the code
 * through YoutubeService.RequestAccessToken, navigates back a frame and logs the user in. The
 * GETCODEOK flag is set once a token is returned, and from then on errors no longer reload the
 * login page.
 */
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
        /// <summary>
        /// Polling timer ticking every two seconds; it is started on navigation and on recovery,
        /// and stopped before each token request and when the page is left.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Becomes true only after RequestAccessToken returns, so exceptions from GoBack or
        /// LogInUser after that point do not restart the login flow.
        /// </summary>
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

        /// <summary>
        /// Being async void, this method must catch everything itself; the outermost catch swallows
        /// any exception that escapes the inner handlers.
        /// </summary>
        private async void Timer_Tick(object sender, object e)
        {
            try
            {
                string title = "";
                string html = "";
                // If a script call throws, its result is ignored: title and html keep any value
                // already read, or stay empty, and the tick finds no code.
                try
                {
                    title = await MyWebView.InvokeScriptAsync("eval", new[] { "document.title" });
                    html = await MyWebView.InvokeScriptAsync("eval", new[]
                            {"document.body.innerHTML"});
                }
                catch { }


                try
                {
                    if (title.Contains("code") && title.Contains("="))
                    {
                        // Takes everything after the first '='; for example, the title "Success
                        // code=4/abc" yields "4/abc".
                        string code = title.Substring(title.IndexOf('=') + 1);

                        MyWebView.Opacity = 0;

                        // Stopped before awaiting, because ticks keep firing during the await and
                        // could otherwise start a second exchange with the same code.
                        timer.Stop();

                        var cred = await YoutubeService.RequestAccessToken(code);

                        GETCODEOK = true;

                        // Leaves the page before LogInUser completes, so that login finishes after
                        // OnNavigatedFrom has stopped the timer.
                        Frame.GoBack();

                        await YoutubeService.LogInUser(cred);

                        return;
                    }
                }
                catch (Exception)
                {
                    // A failed exchange before a token arrives resets the flow: the WebView is
                    // shown again, reloaded and polled anew.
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
                        if (html.Contains("Please copy this code"))
                        {
                            // Skips to the first "<input", then seven characters past "value=" to
                            // step over the opening quote, and cuts at the next quote; `<input
                            // value="xyz">` gives "xyz".
                            var code = html.Substring(html.IndexOf("<input"));

                            code = code.Substring(code.IndexOf("value=") + 7);
                            code = code.Substring(0, code.IndexOf("\""));

                            MyWebView.Opacity = 0;

                            timer.Stop();

                            var cred = await YoutubeService.RequestAccessToken(code);

                            GETCODEOK = true;

                            Frame.GoBack();

                            await YoutubeService.LogInUser(cred);

                            return;
                        }
                        else if (html.Contains(",\"code"))
                        {
                            // Keeps the text before `,"code`, skips the last '[' and the quote
                            // after it, and cuts at the next quote; `["abc","code"` gives "abc".
                            var code = html.Substring(0, html.IndexOf(",\"code"));

                            code = code.Substring(code.LastIndexOf("[") + 2);
                            code = code.Substring(0, code.IndexOf("\""));

                            // Unlike the other two branches, this one leaves the WebView visible
                            // while the token is requested.
                            timer.Stop();

                            var cred = await YoutubeService.RequestAccessToken(code);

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

                html = null;
                title = null;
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

            // Polling starts only after the login page has been requested, so the first tick reads
            // that page.
            timer.Start();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);

            // Stops polling so ticks do not run script against a page that is no longer shown.
            timer.Stop();
        }

        private void MyWebView_OnNavigationStarting(WebView sender, WebViewNavigationStartingEventArgs args)
        {
            // Cancels any navigation whose host contains "localhost", so the WebView stays on the
            // page it already shows.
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
