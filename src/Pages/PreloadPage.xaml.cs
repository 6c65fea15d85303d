/*
 * Lists the videos that DownloadManager reports for preloading, pairs each with a running
 * BackgroundDownloader operation where one exists, and lets the user open, cancel or remove them.
 * The constructor starts LoadData, which binds an observable row collection to the list view and
 * then matches videos to current operations by checking whether an operation's result file path
 * contains the video id. Matched operations are reattached through HandleDownloadAsync, whose
 * progress callback finds the row by the same id test and updates its bound Percent. Unmatched
 * videos get a row at 0 percent. The cancel and remove handlers delete cached files, drop the
 * video from DownloadManager and remove its row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.UI.Input;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using PerfectTube.Common;
using PerfectTube.Helpers;

namespace PerfectTube.Pages
{
    public sealed partial class PreloadPage : BasicPage
    {
        private readonly NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();

        /// <summary>
        /// Rows bound to MainListView. Assigned in LoadData only after the video list arrives, and
        /// searched by video id in the progress, cancel and remove paths.
        /// </summary>
        private ObservableCollection<DownloadData> _activeDownloads;
        /// <summary>
        /// Used both for the empty-state text and as the source of ids matched against download
        /// result paths.
        /// </summary>
        private ObservableCollection<YoutubeExplode.Models.Video> videos;

        /// <summary>
        /// Row model pairing a video with a progress percent; raising PropertyChanged for Percent
        /// is what lets bound UI refresh when the progress callback writes it.
        /// </summary>
        public class DownloadData : INotifyPropertyChanged
        {
            private int _percent;

            public event PropertyChangedEventHandler PropertyChanged;

            public void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public YoutubeExplode.Models.Video Video { get; set; }

            public int Percent
            {
                get { return _percent; }
                // Notifies on every set, even when the value is unchanged.
                set { _percent = value; NotifyPropertyChanged("Percent"); }
            }
        }

        public PreloadPage()
        {
            InitializeComponent();
            navigationHelper = new NavigationHelper(this);
            navigationHelper.LoadState += NavigationHelper_LoadState;
            navigationHelper.SaveState += NavigationHelper_SaveState;

            // LoadData is async void, so the constructor returns before any rows exist.
            LoadData();
        }

        private async void LoadData()
        {
            videos = await DownloadManager.Videos();
            _activeDownloads = new ObservableCollection<DownloadData>();
            // The source is bound while still empty, so rows appear one by one as they are added.
            MainListView.ItemsSource = _activeDownloads;

            // The empty state follows the video count, not the row count.
            NoDataTextBlock.Visibility = videos.Count > 0 ? Visibility.Collapsed : Visibility.Visible;

            await DiscoverActiveDownloadsAsync();
        }

        private async Task DiscoverActiveDownloadsAsync()
        {
            IReadOnlyList<DownloadOperation> downloads;
            try
            {
                // If listing the operations throws, the method returns without adding any rows.
                downloads = await BackgroundDownloader.GetCurrentDownloadsAsync();
            }
            catch (Exception)
            {
                return;
            }

            var tasks = new List<Task>();
            foreach (var video in videos)
            {
                DownloadOperation item = null;

                try
                {
                    if (downloads.Any())
                    {
                        // A substring test: the first operation whose path contains the id
                        // anywhere wins. If this throws, the exception is swallowed and the video
                        // falls through to a plain 0-percent row.
                        item = downloads.FirstOrDefault(x => x.ResultFile.Path.Contains(video.Id));
                    }
                }
                catch (Exception)
                {
                }
                
                if (item != null)
                {
                    // false attaches to the existing operation instead of starting it; the row
                    // itself is added inside HandleDownloadAsync.
                    tasks.Add(HandleDownloadAsync(item, false));
                }
                else
                {
                    _activeDownloads.Add(new DownloadData()
                    {
                        Video = video,
                        Percent = 0
                    });
                }
            }
            // Each task ends only when its download ends, so this waits for every reattached
            // transfer to finish.
            await Task.WhenAll(tasks);
        }

        private async Task HandleDownloadAsync(DownloadOperation download, bool start)
        {
            DownloadData data = null;

            try
            {
                // If no video id matches the path, data stays null and no row is added. The
                // progress callback then finds no row, and First throws inside its own catch.
                foreach (var d in videos)
                {
                    if (download.ResultFile.Path.Contains(d.Id))
                    {
                        data = new DownloadData()
                        {
                            Video = d,
                            Percent = 0
                        };

                        _activeDownloads.Add(data);
                        break;
                    }
                }

                // Progress<T> captures the synchronization context current at construction and
                // posts each report to it.
                Progress<DownloadOperation> progress = new Progress<DownloadOperation>(DownloadProgress);
                if (start)
                {
                    await download.StartAsync().AsTask(progress);
                }
                else
                {
                    await download.AttachAsync().AsTask(progress);
                }

                download.GetResponseInformation();
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception)
            {
            }

            // Runs after completion, cancellation or failure alike, returning the row to 0.
            if (data != null)
            {
                data.Percent = 0;
            }
        }

        private void DownloadProgress(DownloadOperation obj)
        {
            try
            {
                DownloadData download =
                    _activeDownloads.First(x => obj.ResultFile.Path.Contains(x.Video.Id));

                // Multiplying before dividing keeps integer precision, e.g. 2,500,000 of
                // 10,000,000 bytes gives 250,000,000 / 10,000,000 = 25. A TotalBytesToReceive of 0
                // makes the unsigned division throw, and the catch leaves Percent unchanged.
                download.Percent = (int) (obj.Progress.BytesReceived * 100/obj.Progress.TotalBytesToReceive);

                // A finished transfer is shown as 0, the same as an idle row.
                if (download.Percent == 100)
                {
                    download.Percent = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        public NavigationHelper NavigationHelper
        {
            get { return navigationHelper; }
        }

        public ObservableDictionary DefaultViewModel
        {
            get { return defaultViewModel; }
        }

        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedTo(e);

            // Clearing the back stack leaves this page as the root, so back navigation cannot
            // return to earlier pages.
            Frame.BackStack.Clear();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedFrom(e);
        }

        private void UIElement_OnHolding(object sender, HoldingRoutedEventArgs e)
        {
            // Holding fires for several states; acting only on Started opens the flyout once per
            // press.
            if (e.HoldingState != HoldingState.Started)
                return;

            FrameworkElement frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null)
                return;

            e.Handled = true;
            // Shows whichever flyout the XAML attached to the held element.
            FlyoutBase.ShowAttachedFlyout(frameworkElement);
        }

        private async void RemoveFlyoutItem_OnClick(object sender, RoutedEventArgs e)
        {
            MenuFlyoutItem item = sender as MenuFlyoutItem;
            if (item == null)
                return;

            var data = (DownloadData)item.DataContext;
            var d = data.Video;

            try
            {
                // The ".mp3" sibling is deleted first, and its absence is ignored. Then the cache
                // file, the DownloadManager entry and the row go in that order. Any later failure
                // skips the remaining steps.
                StorageFile cache = await PlayerPage.GetCache(d.Id);
                if (cache != null)
                {
                    try
                    {
                        await (await StorageFile.GetFileFromPathAsync(cache.Path + ".mp3")).DeleteAsync();
                    }
                    catch (Exception)
                    {
                    }
                    await cache.DeleteAsync();
                }

                await DownloadManager.RemoveFromDownload(d);
                _activeDownloads.Remove(data);
            }
            catch (Exception)
            {
            }

            data = null;
            d = null;
        }

        private void Video_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            PlayerPage.Open(((DownloadData)((FrameworkElement)sender).DataContext).Video);
        }

        private async void Cancel_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            var grid = sender as Grid;

            var video = ((DownloadData)grid.DataContext).Video;

            try
            {
                IReadOnlyList<DownloadOperation> downloads = await BackgroundDownloader.GetCurrentDownloadsAsync();
                // The dialog appears only when a current operation matches; otherwise the tap does
                // nothing.
                DownloadOperation item = downloads.FirstOrDefault(x => x.ResultFile.Path.Contains(video.Id));
                
                if (item != null)
                {
                    var dialog = new MessageDialog("Are you sure you want to cancel this preloading?", "PRELOAD");

                    dialog.Commands.Add(new UICommand("Yes", async command =>
                    {
                        // Every matching operation is cancelled. Cancelling the attach operation
                        // cancels the transfer, and the task awaiting it in HandleDownloadAsync
                        // then ends and resets that row.
                        foreach (DownloadOperation download in downloads.Where(x => x.ResultFile.Path.Contains(video.Id)))
                            download.AttachAsync().Cancel();
                        await DownloadManager.RemoveFromDownload(video);

                        // The row is removed before the cache files are deleted. This lambda runs
                        // as its own callback, so its exceptions do not reach the surrounding
                        // catch.
                        _activeDownloads.Remove((DownloadData) grid.DataContext);

                        StorageFile cache = await PlayerPage.GetCache(video.Id);
                        if(cache!=null){
                            try
                            {
                                await (await StorageFile.GetFileFromPathAsync(cache.Path + ".mp3")).DeleteAsync();
                            }
                            catch (Exception)
                            {
                            }
                            await cache.DeleteAsync();
                        }
                    }));


                    dialog.Commands.Add(new UICommand("No"));
                    // "No" has no handler and only closes the dialog.
                    await dialog.ShowAsync();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
