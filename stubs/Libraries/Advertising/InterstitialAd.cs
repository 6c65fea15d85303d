// Stand-in for Microsoft.Advertising.WinRT.UI (Microsoft Advertising SDK): an interstitial ad that never becomes ready.
using System;
using Windows.UI.Xaml.Markup;

namespace Microsoft.Advertising.WinRT.UI
{
    public enum AdType
    {
        Video = 0
    }

    public enum InterstitialAdState
    {
        NotReady = 0,
        Ready = 1
    }

    public sealed class InterstitialAd
    {
        public InterstitialAdState State { get; private set; } = InterstitialAdState.NotReady;

        public void RequestAd(AdType adType, string applicationId, string adUnitId)
        {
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
