using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using HtmlAgilityPack;
using Windows.Data.Json;
using Windows.UI.Xaml;
using YoutubeExplode.Internal;
using YoutubeExplode.Models;


#if WINDOWS_PHONE_APP
using System.Net.Http;
#else
#endif

namespace PerfectTube.Helpers
{
    public class HomeItem
    {
        public string Title { get; set; }
        public string Thumb { get; set; }
        public string Subtitle { get; set; }
        public string Link { get; set; }
        public ObservableCollection<Video> AllVideos { get; set; }
        public ObservableCollection<Video> ShowVideos { get; set; }

        static ObservableCollection<HomeItem> rs = new ObservableCollection<HomeItem>();
        private static string _activityNextToken = null;
        private static bool EndLoading = false;
        public static async Task<ObservableCollection<HomeItem>> GetHome(bool refresh = true)
        {
            if (refresh)
            {
                rs = new ObservableCollection<HomeItem>();
                _activityNextToken = null;
                EndLoading = false;
            }
            if (EndLoading)
                return rs;

            var result = await YouTube.HttpGetAsync((_activityNextToken == null ? "https://www.youtube.com/" : _activityNextToken), true);
            if (_activityNextToken != null)
            {
                try
                {
                    var json = JsonObject.Parse(result.Replace("\\U", ""));
                    result = json["content_html"].GetString();
                    var loadMore = json["load_more_widget_html"].GetString();
                    loadMore = loadMore.Substring(loadMore.IndexOf("data-uix-load-more-href=") + "data-uix-load-more-href=".Length + 1);
                    loadMore = loadMore.Substring(0,loadMore.IndexOf("\""));
                    _activityNextToken = "https://www.youtube.com" + loadMore;
                }
                catch (Exception)
                {
                    EndLoading = true;
                }
            }

            var doc = new HtmlDocument();
            doc.LoadHtml(result);

            if(_activityNextToken == null)
            {
                var loadMoreButtons = doc.DocumentNode.Descendants("button").Where(x => x.GetAttributeValue("data-uix-load-more-href", "") != "");
                if (loadMoreButtons.Any())
                    _activityNextToken = "https://www.youtube.com" + loadMoreButtons.First().GetAttributeValue("data-uix-load-more-href", "");
                else
                    EndLoading = true;
            }

            

            foreach (var item in doc.DocumentNode.Descendants().Where(item => item.GetAttributeValue("class", "") == "item-section"))
            {
                try
                {
                    var title = item.Descendants().FirstOrDefault(x => x.GetAttributeValue("class", "") == "branded-page-module-title-text").InnerText.Trim();
                    var subtitle = item.Descendants().FirstOrDefault(x => x.GetAttributeValue("class", "") == "shelf-annotation shelf-title-annotation")?.InnerText?.Trim() ?? "";
                    var thumb = item.Descendants().FirstOrDefault(x => x.GetAttributeValue("class", "") == "yt-thumb-simple").Descendants("img").FirstOrDefault().GetAttributeValue("src", "");
                    if (thumb.StartsWith("//"))
                        thumb = "http:" + thumb;

                    var rv = new HomeItem
                    {
                        Title = title,
                        Subtitle = subtitle,
                        Thumb = thumb,
                    };

                    var titleNodes = item.Descendants().Where(x => x.GetAttributeValue("class", "").Contains("yt-lockup-title")).ToList();
                    rv.AllVideos = new ObservableCollection<Video>();
                    foreach (var titleNode in titleNodes)
                    {
                        try
                        {
                            var v = new Video();

                            var videoId = v.Id = titleNode.Descendants("a").First().GetAttributeValue("href", "").Replace("/watch?v=", "");
                            v.Title = titleNode.Descendants("a").First().GetAttributeValue("title", "");
                            v.Thumbnails = new ThumbnailSet(videoId);
                            rv.AllVideos.Add(v);
                            v.AuthorUsername = titleNode.ParentNode.Descendants("a").First(a => a.GetAttributeValue("href", "").Contains("/channel/")).GetAttributeValue("href", "").SubstringAfter("/channel/");
                            v.Author = titleNode.ParentNode.Descendants("a").First(a => a.GetAttributeValue("href", "").Contains("/channel/")).InnerText.Trim();
                            
                        }
                        catch (Exception)
                        {
                        }
                    }
                    rv.ShowVideos = new ObservableCollection<Video>(rv.AllVideos.ToList().Take(Math.Min(2, rv.AllVideos.Count)));

                    rs.Add(rv);

                    rv.Link = item.Descendants("a").FirstOrDefault().GetAttributeValue("href", "");
                }
                catch (Exception)
                {
                }
            }

            return rs;
        }
    }
}
