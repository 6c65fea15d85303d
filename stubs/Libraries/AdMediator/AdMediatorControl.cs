// Stand-in for Microsoft.AdMediator.WindowsPhone81: the ad mediator control, which never fills and reports that once loaded.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.AdMediator.Core.Events;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace Microsoft.AdMediator.Core.Events
{
    public class AdSdkEventArgs : EventArgs
    {
    }

    public class AdFailedEventArgs : AdSdkEventArgs
    {
        public Exception Error { get; set; }
    }

    public class AdMediatorFailedEventArgs : EventArgs
    {
        public Exception Error { get; set; }
    }
}

namespace Microsoft.AdMediator.WindowsPhone81
{
    public class AdMediatorControl : Control
    {
        public AdMediatorControl()
        {
            Loaded += (sender, e) =>
            {
                var context = SynchronizationContext.Current;
                if (context != null)
                {
                    context.Post(_ => NoFill(), null);
                }
            };
        }

        public event EventHandler<AdMediatorFailedEventArgs> AdMediatorError;
        public event EventHandler<AdSdkEventArgs> AdMediatorFilled;
        public event EventHandler<AdFailedEventArgs> AdSdkError;

        public string Id { get; set; }

        public Dictionary<string, Dictionary<string, object>> AdSdkOptionalParameters { get; } = new Dictionary<string, Dictionary<string, object>>();

        public Dictionary<string, TimeSpan> AdSdkTimeouts { get; } = new Dictionary<string, TimeSpan>();

        private void NoFill()
        {
            var error = new InvalidOperationException("No ad available.");
            AdSdkError?.Invoke(this, new AdFailedEventArgs { Error = error });
            AdMediatorError?.Invoke(this, new AdMediatorFailedEventArgs { Error = error });
        }
    }
}

namespace Microsoft.AdMediator.WindowsPhone81.AdMediator_WindowsPhone81_XamlTypeInfo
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
