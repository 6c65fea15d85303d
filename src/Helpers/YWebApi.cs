using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Google.Apis.YouTube.v3;
using YoutubeExplode.Models;

namespace PerfectTube.Helpers.Componets
{
    public class YWebApi
    {
        public static string trendingLink = "https://www.youtube.com/feed/trending";

        public async Task<List<Video>> load(string url, string categoryId = null)
        {
            var request = YoutubeService.GetVisitorYouTubeService().Videos.List("snippet,statistics,contentDetails");
            request.Chart = VideosResource.ListRequest.ChartEnum.MostPopular;
            request.RegionCode = RegionControler.GetCurrentRegionCode();
            request.Hl = RegionControler.GetCurrentLanguageCodeForGooogle();
            request.MaxResults = 25;
            request.VideoCategoryId = categoryId;
            var response = await request.ExecuteAsync();
            return response.Items.Select(ToVideo).ToList();
        }

        public static Video ToVideo(Google.Apis.YouTube.v3.Data.Video item)
        {
            var video = new Video();
            video.Id = item.Id;
            video.Title = item.Snippet.Title;
            video.Author = item.Snippet.ChannelTitle;
            video.AuthorUsername = item.Snippet.ChannelId;
            video.Thumbnails = new ThumbnailSet(item.Id);
            if (item.ContentDetails != null && item.ContentDetails.Duration != null)
            {
                video.Duration = XmlConvert.ToTimeSpan(item.ContentDetails.Duration);
            }
            if (item.Statistics != null)
            {
                video.Statistics = new Statistics((long)(item.Statistics.ViewCount ?? 0), (long)(item.Statistics.LikeCount ?? 0), (long)(item.Statistics.DislikeCount ?? 0));
            }
            return video;
        }
    }
}
