// Stand-in for VungleSDK (Vungle for Windows): an ad SDK that never has an ad to play.
using System;
using System.Threading.Tasks;

namespace VungleSDK
{
    public class AdConfig
    {
    }

    public class AdEventArgs : EventArgs
    {
    }

    public class AdEndEventArgs : EventArgs
    {
        public bool CallToActionClicked { get; set; }
    }

    public class AdPlayableEventArgs : EventArgs
    {
        public bool AdPlayable { get; set; }
    }

    public class DiagnosticLogEvent : EventArgs
    {
        public string Message { get; set; }
    }

    public static class AdFactory
    {
        public static VungleAd GetInstance(string appId)
        {
            return new VungleAd();
        }
    }

    public class VungleAd
    {
        public event EventHandler<AdPlayableEventArgs> OnAdPlayableChanged;
        public event EventHandler<AdEventArgs> OnAdStart;
        public event EventHandler<AdEndEventArgs> OnAdEnd;
        public event EventHandler<DiagnosticLogEvent> Diagnostic;

        public bool AdPlayable
        {
            get { return false; }
        }

        public Task PlayAdAsync(AdConfig config)
        {
            Diagnostic?.Invoke(this, new DiagnosticLogEvent { Message = "No ad available." });
            return Task.CompletedTask;
        }
    }
}
