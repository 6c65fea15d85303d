// Stand-in for Microsoft.Advertising.WinRT.UI (Microsoft Advertising SDK): an interstitial ad that never becomes ready.
using System;
using System.Threading;
using Windows.UI.Xaml.Markup;

namespace Microsoft.Advertising.WinRT.UI
{
    public enum AdType
    {
        Video = 0,
        Display = 1
    }

    public enum InterstitialAdState
    {
        NotReady = 0,
        Ready = 1,
        Showing = 2,
        Closed = 3
    }

    public enum ErrorCode
    {
        Unknown = 0,
        NoAdAvailable = 1
    }

    public sealed class AdErrorEventArgs : EventArgs
    {
        public ErrorCode ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }

    public sealed class InterstitialAd
    {
        public event EventHandler<object> AdReady;
        public event EventHandler<AdErrorEventArgs> ErrorOccurred;
        public event EventHandler<object> Completed;
        public event EventHandler<object> Cancelled;

        public InterstitialAdState State { get; private set; } = InterstitialAdState.NotReady;

        public void RequestAd(AdType adType, string applicationId, string adUnitId)
        {
            var args = new AdErrorEventArgs { ErrorCode = ErrorCode.NoAdAvailable, ErrorMessage = "No ad available." };
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => ErrorOccurred?.Invoke(this, args), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => ErrorOccurred?.Invoke(this, args));
            }
        }

        public void Show()
        {
        }
    }
}

namespace Microsoft.Advertising.UniversalXamlAdControl_WindowsPhone_XamlTypeInfo
{
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type)
        {
            return null;
        }

        public IXamlType GetXamlType(string fullName)
        {
            return null;
        }
    }
}
