/*
 * Caches the current video for offline playback in a "PerfectTube" folder of the Videos library,
 * and can remove that cache again. PreloadVideo downloads the thumbnail into local app data, then
 * the playing video stream and, when a separate audio source is set, a companion audio file, all
 * through HandleDownloadAsync. GetCache finds a cached file by video id. RemoveFromCache deletes
 * the files and the DownloadManager entry, then ReloadForVideo refetches the video and rebuilds
 * comments, related videos and buttons.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.PlayerFramework;
using Windows.Networking.BackgroundTransfer;
using PerfectTube.Helpers;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.UI.StartScreen;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;

using YoutubeExplode;
using YoutubeExplode.Models;

namespace PerfectTube.Pages
{
	public sealed partial class PlayerPage
	{
		#region Methods
		private async void RemoveFromCache(object sender, RoutedEventArgs e)
		{
			try
			{
				MediaElement.Source = null;
				AudioElement.Source = null;
				StorageFile file = await GetCache(_video.Id);
				if (file != null)
				{
					try
					{
						// The audio companion's path is the video path plus ".mp3", matching the
						// name PreloadVideo gives it, e.g. "Title - id.mp4.mp3"; a missing
						// companion is ignored.
						StorageFile filemp3 = await StorageFile.GetFileFromPathAsync($"{file.Path}.mp3");
						await filemp3.DeleteAsync();
					}
					catch (Exception) { }
					await file.DeleteAsync();
				}
			}
			catch (Exception)
			{
			}
			// Runs even when the lookup or deletion above failed.
			await DownloadManager.RemoveFromDownload(_video);
			try
			{
				await ReloadForVideo(_video);
			}
			catch (Exception)
			{
				// If reloading throws, the comments spinner is hidden and the suggested list is
				// refreshed with whatever it already holds.
				CommentsProgressRing.IsActive = false;
				CommentsProgressRing.Visibility = Visibility.Collapsed;
				await SuggestedVideoItemChanged();
			}
		}

		public static async Task<StorageFile> GetCache(string videoid)
		{
			try
			{
				StorageFolder videos = Windows.Storage.KnownFolders.VideosLibrary;
				var folder = await videos.CreateFolderAsync("PerfectTube", CreationCollisionOption.OpenIfExists);

				foreach (var file in await folder.GetFilesAsync())
				{
					// Matching is by substring, so the first .mp4 in listing order whose name
					// contains the id wins. Any error, or no match, yields null.
					if (file.Name.Contains(videoid) && file.Name.EndsWith(".mp4"))
					{
						return file;
					}
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private async void PreloadVideo()
		{
			// Kept in a local so every later await works on the video that was playing when the
			// preload began.
			var video = _video;
			PreloadBarGrid.Visibility = Visibility.Visible;

			try
			{
				StorageFile thumbnailFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(video.Id + ".jpg", CreationCollisionOption.ReplaceExisting);
				BackgroundDownloader imgDownloader = new BackgroundDownloader();
				// The thumbnail is saved as "<id>.jpg", replacing any earlier copy; a failure here
				// skips only the thumbnail.
				DownloadOperation imgDownload = imgDownloader.CreateDownload(new Uri(video.Thumbnails.HighResUrl), thumbnailFile);
				imgDownload.Priority = BackgroundTransferPriority.Default;
				await HandleDownloadAsync(imgDownload, true);
			}
			catch (Exception) { }

			try
			{
				StorageFolder folder = Windows.Storage.KnownFolders.VideosLibrary;
				try
				{
					// If the subfolder cannot be opened or created, the files go into the Videos
					// library root.
					folder = await folder.CreateFolderAsync("PerfectTube", CreationCollisionOption.OpenIfExists);
				}
				catch (Exception) { }

				// GenerateUniqueName makes a repeat preload produce a renamed file such as "Title
				// - id (2).mp4", which still contains the id that GetCache looks for.
				StorageFile vidFile = await folder.CreateFileAsync(PerfectTube.Helpers.Utils.MakeValidFileName(video.Title) + " - " + video.Id + ".mp4", CreationCollisionOption.GenerateUniqueName);
				BackgroundDownloader downloader = new BackgroundDownloader();
				DownloadOperation download = downloader.CreateDownload(MediaElement.Source, vidFile);
				download.Priority = BackgroundTransferPriority.Default;

				await DownloadManager.AddToDownload(video);

				if (AudioElement.Source != null)
				{
					StorageFile audioFile = await folder.CreateFileAsync(PerfectTube.Helpers.Utils.MakeValidFileName(video.Title) + " - " + video.Id + ".mp4.mp3", CreationCollisionOption.GenerateUniqueName);
					DownloadOperation download2 = downloader.CreateDownload(AudioElement.Source, audioFile);
					download2.Priority = BackgroundTransferPriority.Default;
					// The audio transfer runs to completion before the video transfer is started.
					await HandleDownloadAsync(download2, true);
				}

				await HandleDownloadAsync(download, true);

				// Only the video transfer's status decides the outcome.
				if (download.Progress.Status == BackgroundTransferStatus.Completed)
				{
					MessageDialog message = new MessageDialog(video.Title+" was preloaded");
					message.Commands.Add(new UICommand("OK"));
					message.ShowAsync();
				}
				else if (download.Progress.Status == BackgroundTransferStatus.Error)
				{
					// On error, the registration and both files are removed before the error
					// message is shown.
					await DownloadManager.RemoveFromDownload(video);
					try
					{
						await (await StorageFile.GetFileFromPathAsync(vidFile.Path + ".mp3")).DeleteAsync();
					}
					catch (Exception) { }
					await vidFile.DeleteAsync();
					new MessageDialog(loader.GetString("preloaderror")).ShowAsync();
				}

				folder = null;
				downloader = null;
				download = null;
			}
			catch (Exception) { }
			PreloadBarGrid.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// With start true a new transfer begins; with false the handler attaches to one already
		/// running. All exceptions are swallowed, so callers must read download.Progress.Status to
		/// learn the outcome.
		/// </summary>
		private async Task HandleDownloadAsync(DownloadOperation download, bool start)
		{
			try
			{
				var progressCallback = new Progress<DownloadOperation>(DownloadProgress);
				if (start)
				{
					// Start the download and attach a progress handler.
					await download.StartAsync().AsTask(progressCallback);
				}
				else
				{
					// The download was already running when the application started, re-attach the progress handler.
					await download.AttachAsync().AsTask(progressCallback);
				}

				download.GetResponseInformation();
			}
			catch (TaskCanceledException)
			{
			}
			catch (Exception)
			{
			}
		}

		private async Task ReloadForVideo(Video aVideo)
		{
			_video = aVideo;
			DataContext = aVideo;
			_loadcomment = true;
			comments.Clear();
			_loadingrelated = false;
			_loadsuggest = true;
			videos.Clear();

			CommentsProgressRing.IsActive = true;
			CommentsProgressRing.Visibility = Visibility.Visible;

			SuggestedProgressRing.IsActive = true;
			SuggestedProgressRing.Visibility = Visibility.Visible;

			yComment = null;
			_nextRelatedPageToken = null;
			channelId = null;
			_liked = _disLiked = _subscribe = false;

			YoutubeClient youtubeClient = new YoutubeClient();
			// The video is refetched by id, and the fresh object replaces both _video and
			// DataContext.
			_video = aVideo = await youtubeClient.GetVideoAsync(aVideo.Id);
			DataContext = aVideo;

			ReloadPinButton();

			await LoadData();

			try
			{
				await LoadComments();
			}
			catch (Exception)
			{
				// A failed comment load stops further comment loading instead of aborting the
				// reload.
				_loadcomment = false;
				yComment = null;
			}

			// The refetched video's related videos fill the suggested list.
			foreach (var relatedvideo in aVideo.RelatedVideos)
			{
				videos.Add(relatedvideo);
			}
			await SuggestedVideoItemChanged();

			ReloadLikeButtons();
		}
		#endregion
	}
}
