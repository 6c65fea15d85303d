/*
 * Handles taps on the now-playing area and holds predicates that compare values and video streams
 * against _screenwidth.
 */
using System.Collections.Generic;
using Windows.UI.Xaml.Controls;
using Windows.Storage.Search;
using Windows.UI.Core;
using YoutubeExplode.Models;
using PerfectTube.Helpers;
using Microsoft.AdMediator.Core;
using Windows.Storage;
using Windows.UI.Xaml;
using Microsoft.PlayerFramework;
using Newtonsoft.Json;
using Windows.UI.Xaml.Input;
using Newtonsoft.Json.Linq;
using HtmlAgilityPack;
using System.Net.Http;
using Windows.UI.Xaml.Media;
namespace PerfectTube.Pages
{
    public sealed partial class PlayerPage
    {
        /// <summary>
        /// Static, so one list is shared by every PlayerPage instance.
        /// </summary>
        public static List<Video> Queues = new List<Video>();

        private void NowplayingTapped(object sender, TappedRoutedEventArgs e)
        {
            // A tap in full screen only leaves full screen; _GoMini runs only on a tap made
            // outside it.
            if (MediaElement.IsFullScreen)
            {
                MediaElement.IsFullScreen = false;
                return;
            }
            _GoMini();
        }
        private bool _screenwidthfilter(int x)
        {
            // Strict comparison: with _screenwidth 720, a value of 720 is rejected.
            return x < _screenwidth;
        }
        private bool _screenwidthVideoFilter(YouTubeUri x)
        {
            // Entries without video are dropped; the quality enum's numeric value is compared
            // inclusively, unlike _screenwidthfilter.
            return x.HasVideo && (short)x.VideoQuality <= _screenwidth;
        }
    }
}
