// Stand-in for Windows.UI.Xaml.Controls.WebView (WinRT): loads pages over HTTP and answers title/body scripts from the HTML.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Xaml.Controls
{
    public sealed class WebViewNavigationStartingEventArgs
    {
        internal WebViewNavigationStartingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }

        public bool Cancel { get; set; }
    }

    public sealed class WebViewNavigationCompletedEventArgs
    {
        internal WebViewNavigationCompletedEventArgs(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; private set; }
    }

    public class WebView : FrameworkElement
    {
        private readonly CookieContainer _cookies = new CookieContainer();
        private HttpClient _client;
        private string _html = "";
        private int _navigation;

        public event TypedEventHandler<WebView, WebViewNavigationStartingEventArgs> NavigationStarting;

        public event TypedEventHandler<WebView, WebViewNavigationCompletedEventArgs> NavigationCompleted;

        public event TypedEventHandler<WebView, WebViewNavigationStartingEventArgs> FrameNavigationStarting;

        public void Navigate(Uri source)
        {
            var _ = NavigateAsync(source, ++_navigation);
        }

        public IAsyncOperation<string> InvokeScriptAsync(string scriptName, IEnumerable<string> arguments)
        {
            return InvokeScript(scriptName, arguments).AsAsyncOperation();
        }

        private async Task NavigateAsync(Uri uri, int navigation)
        {
            await Task.Yield();
            if (_client == null)
            {
                _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = _cookies });
            }
            for (var hop = 0; hop < 20; hop++)
            {
                var starting = new WebViewNavigationStartingEventArgs(uri);
                NavigationStarting?.Invoke(this, starting);
                if (starting.Cancel || navigation != _navigation)
                {
                    return;
                }
                HttpResponseMessage response;
                string html;
                try
                {
                    response = await _client.GetAsync(uri);
                    html = await response.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                    if (navigation == _navigation)
                    {
                        NavigationCompleted?.Invoke(this, new WebViewNavigationCompletedEventArgs(false));
                    }
                    return;
                }
                if (navigation != _navigation)
                {
                    return;
                }
                var location = response.Headers.Location;
                if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && location != null)
                {
                    uri = location.IsAbsoluteUri ? location : new Uri(uri, location);
                    continue;
                }
                _html = html;
                NavigationCompleted?.Invoke(this, new WebViewNavigationCompletedEventArgs(response.IsSuccessStatusCode));
                return;
            }
        }

        private Task<string> InvokeScript(string scriptName, IEnumerable<string> arguments)
        {
            var script = "";
            foreach (var argument in arguments ?? new string[0])
            {
                script += argument;
            }
            if (scriptName == "eval" && script.Trim() == "document.title")
            {
                var title = Regex.Match(_html, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return Task.FromResult(title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : "");
            }
            if (scriptName == "eval" && script.Trim() == "document.body.innerHTML")
            {
                var body = Regex.Match(_html, @"<body[^>]*>(.*)</body>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return Task.FromResult(body.Success ? body.Groups[1].Value : _html);
            }
            return Task.FromException<string>(new Exception("Exception from HRESULT: 0x80020101 (" + scriptName + ")"));
        }
    }
}
