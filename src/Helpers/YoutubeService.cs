using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Services;
using Google.Apis.YouTube.v3;
using Newtonsoft.Json;
using Windows.Storage;

namespace PerfectTube.Helpers
{
    public static class YoutubeService
    {
        public class CustomApiKey
        {
            public string clientId { get; set; }
            public string clientSecret { get; set; }
            public string apiKey { get; set; }
        }

        private const string RedirectUri = "urn:ietf:wg:oauth:2.0:oob";
        private static readonly string[] Scopes =
        {
            "https://www.googleapis.com/auth/youtube",
            "https://www.googleapis.com/auth/youtube.upload",
            "https://www.googleapis.com/auth/youtube.force-ssl"
        };

        private static string _clientId, _clientSecret, _apiKey;

        public static string ClientId
        {
            get { return _clientId ?? (_clientId = ReadSetting("SaveClientId") ?? "perfecttube.apps.googleusercontent.com"); }
            set { _clientId = value; }
        }

        public static string ClientSecret
        {
            get { return _clientSecret ?? (_clientSecret = ReadSetting("SaveClientSecret") ?? "perfecttube-secret"); }
            set { _clientSecret = value; }
        }

        public static string ApiKey
        {
            get
            {
                if (_apiKey == null)
                {
                    try
                    {
                        var list = JsonConvert.DeserializeObject<List<CustomApiKey>>(ReadSetting("apikey") ?? "[]");
                        var key = list.FirstOrDefault(k => k.clientId == ClientId) ?? list.FirstOrDefault();
                        _apiKey = key != null ? key.apiKey : null;
                    }
                    catch (Exception)
                    {
                    }
                    _apiKey = _apiKey ?? "perfecttube-api-key";
                }
                return _apiKey;
            }
            set { _apiKey = value; }
        }

        private static string ReadSetting(string key)
        {
            var values = ApplicationData.Current.LocalSettings.Values;
            return values.ContainsKey(key) ? values[key] as string : null;
        }

        public static YouTubeService GetVisitorYouTubeService()
        {
            return new YouTubeService(new BaseClientService.Initializer()
            {
                ApiKey = ApiKey,
                ApplicationName = "PerfectTube"
            });
        }

        private static GoogleAuthorizationCodeFlow CreateFlow()
        {
            return new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets { ClientId = ClientId, ClientSecret = ClientSecret },
                Scopes = Scopes
            });
        }

        public static Task<ClientSecrets> GetClientSecret()
        {
            return Task.FromResult(new ClientSecrets { ClientId = ClientId, ClientSecret = ClientSecret });
        }

        public static Uri CreateGoogleLoginUri()
        {
            return new Uri("https://accounts.google.com/o/oauth2/auth?client_id=" + Uri.EscapeDataString(ClientId) +
                           "&redirect_uri=" + Uri.EscapeDataString(RedirectUri) +
                           "&response_type=code&scope=" + Uri.EscapeDataString(string.Join(" ", Scopes)));
        }

        public static async Task<TokenResponse> RequestAccessToken(string code)
        {
            return await CreateFlow().ExchangeCodeForTokenAsync("user", code.Trim(), RedirectUri, CancellationToken.None);
        }

        public static async Task<TokenResponse> RefreshAccessToken(string refreshToken)
        {
            return await CreateFlow().RefreshTokenAsync("user", refreshToken, CancellationToken.None);
        }

        public static Task<UserCredential> GetLoggedInUserCredentials(string userKey, TokenResponse token, string refreshToken)
        {
            if (token == null)
            {
                return Task.FromResult<UserCredential>(null);
            }
            if (token.RefreshToken == null)
            {
                token.RefreshToken = refreshToken;
            }
            return Task.FromResult(new UserCredential(CreateFlow(), userKey ?? "user", token));
        }

        public static async Task LogInUser(TokenResponse token)
        {
            var timestamp = DateTime.UtcNow.Ticks.ToString();
            var credential = await GetLoggedInUserCredentials(timestamp, token, token.RefreshToken);
            var service = new YouTubeService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = "PerfectTube"
            });
            var request = service.Channels.List("snippet,contentDetails");
            request.Mine = true;
            var response = await request.ExecuteAsync();
            var channel = response.Items.First();

            var playlists = channel.ContentDetails.RelatedPlaylists;
            var details = new Dictionary<string, object>
            {
                { "LogInTimestamp", timestamp },
                { "LogInUsername", channel.Snippet.Title },
                { "LogInThumb", channel.Snippet.Thumbnails.Default__.Url },
                { "LogInUserID", channel.Id },
                { "LogInWatchLater", playlists.WatchLater },
                { "LogInUploadsKey", playlists.Uploads },
                { "LogInFavouritesKey", playlists.Favorites },
                { "LogInWatchHistoryKey", playlists.WatchHistory },
                { "LogInLikesKey", playlists.Likes },
                { "LogInExpiryKey", DateTime.UtcNow.AddSeconds(token.ExpiresInSeconds ?? 3600).ToFileTimeUtc() },
                { "LogInRefreshTokenKey", token.RefreshToken }
            };
            var values = ApplicationData.Current.LocalSettings.Values;
            foreach (var detail in details)
            {
                if (detail.Value != null)
                {
                    values[detail.Key] = detail.Value;
                }
                else
                {
                    values.Remove(detail.Key);
                }
            }
            await SettingsUtils.SaveSetting("LogInTokenResponseKey", token);
            await App.User.InitialiseUser();
        }
    }
}
