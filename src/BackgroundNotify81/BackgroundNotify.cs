using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using HtmlAgilityPack;
using PerfectTube.Helpers;
using Windows.ApplicationModel.Background;
using Windows.Data.Xml.Dom;
using Windows.Storage;
using Windows.UI.Notifications;

namespace PerfectTube.BackgroundNotify81
{
    public sealed class BackgroundNotify : IBackgroundTask
    {
        private const string LastVideoKey = "NotifyLastVideoId";

        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            var deferral = taskInstance.GetDeferral();
            try
            {
                await CheckNewVideosAsync();
            }
            catch (Exception)
            {
            }
            finally
            {
                deferral.Complete();
            }
        }

        private static async Task CheckNewVideosAsync()
        {
            var settings = ApplicationData.Current.LocalSettings.Values;
            if (settings.ContainsKey("NotifyMe") && (int)settings["NotifyMe"] != 0)
            {
                return;
            }
            var user = new User();
            await user.InitialiseUser();
            if (!user.IsLogined)
            {
                return;
            }
            var token = await user.GetTokenResponse();
            var html = await YouTube.HttpGetAsync("https://www.youtube.com/feed/subscriptions", token != null ? token.AccessToken : null);

            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            var lastSeen = settings.ContainsKey(LastVideoKey) ? settings[LastVideoKey] as string : null;
            var newVideos = new List<KeyValuePair<string, string>>();
            foreach (var node in doc.DocumentNode.Descendants().Where(x => x.GetAttributeValue("class", "") == "yt-shelf-grid-item"))
            {
                var idNode = node.Descendants().FirstOrDefault(d => d.GetAttributeValue("data-video-ids", "") != "");
                if (idNode == null)
                {
                    continue;
                }
                var id = idNode.GetAttributeValue("data-video-ids", "");
                if (id == lastSeen)
                {
                    break;
                }
                var titleNode = node.Descendants("a").FirstOrDefault(a => a.GetAttributeValue("href", "").Contains("/watch?v=") && a.GetAttributeValue("title", "") != "");
                newVideos.Add(new KeyValuePair<string, string>(id, titleNode != null ? titleNode.InnerText.Trim() : id));
            }
            if (newVideos.Count == 0)
            {
                return;
            }
            settings[LastVideoKey] = newVideos[0].Key;

            var notifier = ToastNotificationManager.CreateToastNotifier();
            foreach (var video in newVideos)
            {
                var xml = new XmlDocument();
                xml.LoadXml("<toast launch=\"notify:" + SecurityElement.Escape(video.Key) + "\"><visual><binding template=\"ToastText02\"><text id=\"1\">Perfect Tube</text><text id=\"2\">" +
                            SecurityElement.Escape(video.Value) + "</text></binding></visual></toast>");
                notifier.Show(new ToastNotification(xml));
            }
        }
    }
}
