using System.Collections.ObjectModel;
using System.Threading.Tasks;
using YoutubeExplode.Models;

namespace PerfectTube.Helpers
{
    public class YSeach
    {
        public enum SearchKind
        {
            Playlist,
            Channel
        }

        private readonly SearchKind _kind;
        private readonly string _keyword;
        private string _nextPageToken;

        public ObservableCollection<object> Videos { get; private set; }

        public bool HasMore { get; private set; }

        public YSeach(SearchKind kind, string keyword)
        {
            _kind = kind;
            _keyword = keyword;
            Videos = new ObservableCollection<object>();
            HasMore = true;
        }

        public async Task LoadAsync()
        {
            if (!HasMore)
            {
                return;
            }
            var request = YoutubeService.GetVisitorYouTubeService().Search.List("snippet");
            request.Q = _keyword;
            request.Type = _kind == SearchKind.Playlist ? "playlist" : "channel";
            request.MaxResults = 20;
            request.PageToken = _nextPageToken;
            var response = await request.ExecuteAsync();
            foreach (var item in response.Items)
            {
                if (_kind == SearchKind.Playlist)
                {
                    Videos.Add(new Playlist { Id = item.Id.PlaylistId, Title = item.Snippet.Title, Author = item.Snippet.ChannelTitle, ChannelId = item.Snippet.ChannelId });
                }
                else
                {
                    var thumbnail = item.Snippet.Thumbnails != null && item.Snippet.Thumbnails.High != null ? item.Snippet.Thumbnails.High.Url : null;
                    Videos.Add(new Channel(item.Id.ChannelId, item.Snippet.Title, thumbnail));
                }
            }
            _nextPageToken = response.NextPageToken;
            HasMore = _nextPageToken != null;
        }
    }
}
