/*
 * Keeps the list of videos queued for download in the "preloadvideos" setting; each add or remove
 * reads the whole list through Videos, changes it, and writes it back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using YoutubeExplode.Models;

namespace PerfectTube.Helpers
{
    internal class DownloadManager
    {
        public static async Task AddToDownload(Video video)
        {
            var videos = await Videos();
            // A video whose Id is already listed is skipped, but the list is saved either way; new
            // videos go to the front.
            if (videos.FirstOrDefault(x => x.Id == video.Id) == null)
                videos.Insert(0, video);
            await SettingsUtils.SaveSetting("preloadvideos", videos);
        }

        public static async Task RemoveFromDownload(Video video)
        {
            var videos = await Videos();
            var v = videos.FirstOrDefault(x => x.Id == video.Id);
            if (v != null)
            {
                videos.Remove(v);
                await SettingsUtils.SaveSetting("preloadvideos", videos);
            }
        }

        public static async Task<ObservableCollection<Video>> Videos()
        {
            var videos = new ObservableCollection<Video>();
            var read = await SettingsUtils.ReadSetting<ObservableCollection<Video>>("preloadvideos");
            // A failed read or a null result leaves an empty collection, so callers never get
            // null.
            if (read.Success && read.Result != null)
                videos = (ObservableCollection<Video>) read.Result;

            return videos;
        }
    }
}
