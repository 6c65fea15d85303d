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
    }

    public class AdPlayableEventArgs : EventArgs
    {
        public bool AdPlayable { get; set; }
    }

    public class DiagnosticLogEvent : EventArgs
    {
    }

    public class VungleAd
    {
        public Task PlayAdAsync(AdConfig config)
        {
            return Task.CompletedTask;
        }
    }
}
