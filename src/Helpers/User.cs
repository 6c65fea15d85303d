/*
 * Keeps the signed-in YouTube user's session: the token, profile fields and special playlist ids
 * are restored from app local settings and the SettingsUtils store, and Thumb, Username and
 * IsLogined raise change notifications for bound UI. InitialiseUser runs first; it loads the
 * stored details and, when a user id exists and the app is not offline, marks the user logged in
 * and raises Logined. GetYouTubeService builds an authenticated client through GetTokenResponse,
 * which refreshes the access token near expiry and writes the new values back to storage. Logout
 * removes the stored login keys and resets the in-memory session.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Services;
using Google.Apis.YouTube.v3;
using PerfectTube.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using System.Net.Http;
using Windows.UI.Xaml.Controls;
using System.ComponentModel;
using Windows.UI.Popups;

namespace PerfectTube.Helpers
{
    public class User : INotifyPropertyChanged
    {
        /// <summary>
        /// _initialised makes InitialiseUser load only once; ClearLoginDetails resets it so a later
        /// InitialiseUser reads storage again.
        /// </summary>
        bool _isLogined, _initialised;
        string _userId;
        /// <summary>
        /// Null means no stored session, and GetTokenResponse then returns null without trying a
        /// refresh.
        /// </summary>
        private TokenResponse _tokenResponse;
        /// <summary>
        /// Read from storage and passed as-is to GetLoggedInUserCredentials when a service is
        /// built.
        /// </summary>
        private string _timestamp;
        /// <summary>
        /// DateTime.MinValue, the default, means the expiry is unknown, and GetTokenResponse then
        /// never refreshes.
        /// </summary>
        private DateTime _expiryTime;
        private string _refreshToken, _username, _thumb;


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only Thumb, Username and IsLogined call this; the playlist ids, UserAge and AccessToken
        /// change without notification.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string UserId
        {
            get { return _userId; }
        }

        public int UserAge
        {
            get;
            private set;
        }

        public string WatchLaterPlaylistId
        {
            get;
            private set;

        }

        public string UploadsPlaylistId
        {
            get;
            private set;

        }

        public string FavouritesPlaylistId
        {
            get;
            private set;

        }

        public string HistoryPlaylistId
        {
            get;
            private set;

        }

        public string LikesPlaylistId
        {
            get;
            private set;

        }

        public DateTime ExpiryTime
        {
            get
            {
                return _expiryTime;
            }
            set
            {
                _expiryTime = value;
            }
        }

        public event EventHandler Logined;

        /// <summary>
        /// Fields are overwritten only when the stored token response reads back successfully and
        /// non-null; otherwise every field keeps its current value.
        /// </summary>
        private async Task LoadLoginDetails()
        {
            var settingResults = await SettingsUtils.ReadSetting<TokenResponse>("LogInTokenResponseKey");
            if (settingResults.Success && settingResults.Result != null)
            {
                this._tokenResponse = (TokenResponse)settingResults.Result;
                if (this._tokenResponse != null)
                {
                    this.AccessToken = _tokenResponse.AccessToken;
                }
                this._timestamp = (string)ApplicationData.Current.LocalSettings.Values["LogInTimestamp"];
                this.Username = (string)ApplicationData.Current.LocalSettings.Values["LogInUsername"];
                this.Thumb = (string)ApplicationData.Current.LocalSettings.Values["LogInThumb"];
                this._userId = (string)ApplicationData.Current.LocalSettings.Values["LogInUserID"];
                try
                {
                    // Unboxing a missing or differently typed value to int throws, so the catch
                    // lets loading go on and UserAge keeps its previous value.
                    this.UserAge = (int)ApplicationData.Current.LocalSettings.Values["LogInUserAge"];
                }
                catch (Exception)
                {
                }
                this.WatchLaterPlaylistId = (string)ApplicationData.Current.LocalSettings.Values["LogInWatchLater"];
                this.UploadsPlaylistId = (string)ApplicationData.Current.LocalSettings.Values["LogInUploadsKey"];
                this.FavouritesPlaylistId = (string)ApplicationData.Current.LocalSettings.Values["LogInFavouritesKey"];
                this.HistoryPlaylistId = (string)ApplicationData.Current.LocalSettings.Values["LogInWatchHistoryKey"];
                this.LikesPlaylistId = (string)ApplicationData.Current.LocalSettings.Values["LogInLikesKey"];
                try
                {
                    // The expiry is stored as a UTC file-time long (see GetTokenResponse); if it
                    // is absent or unreadable, _expiryTime keeps its previous value.
                    this._expiryTime = DateTime.FromFileTimeUtc((long)ApplicationData.Current.LocalSettings.Values["LogInExpiryKey"]);
                }
                catch (Exception)
                {
                }
                this._refreshToken = (string)ApplicationData.Current.LocalSettings.Values["LogInRefreshTokenKey"];
            }

        }

        public string Thumb
        {
            get
            {
                return _thumb;
            }
            set
            {
                this._thumb = value;

                NotifyPropertyChanged("Thumb");
            }
        }

        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                this._username = value;

                NotifyPropertyChanged("Username");
            }
        }

        /// <summary>
        /// Only the token key goes through SettingsUtils and is awaited; the other keys are removed
        /// synchronously from LocalSettings.
        /// </summary>
        private async Task ClearLoginDetails()
        {
            ApplicationData.Current.LocalSettings.Values.Remove("LogInTimestamp");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInUsername");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInThumb");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInUserID");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInUserAge");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInWatchLater");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInUploadsKey");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInFavouritesKey");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInExpiryKey");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInWatchHistoryKey");
            ApplicationData.Current.LocalSettings.Values.Remove("LogInLikesKey");

            await SettingsUtils.RemoveKey("LogInTokenResponseKey");

            ApplicationData.Current.LocalSettings.Values.Remove("LogInRefreshTokenKey");

            this._userId = null;
            this._tokenResponse = null;
            this._refreshToken = null;

            // Sets the field directly, so no PropertyChanged fires here; Logout sets IsLogined
            // afterwards to notify listeners.
            this._isLogined = false;

            this._initialised = false;
        }

        public bool IsLogined
        {
            get { return _isLogined; }
            set
            {
                this._isLogined = value;

                NotifyPropertyChanged("IsLogined");
            }
        }

        public bool Initialised
        {
            get { return _initialised; }
        }

        public string AccessToken
        {
            get;
            private set;
        }

        /// <summary>
        /// When no user id is stored or the app is offline, _initialised stays false and a later
        /// call retries, but the loaded token and profile fields remain set.
        /// </summary>
        public async Task InitialiseUser()
        {
            if (!_initialised)
            {
                await LoadLoginDetails();

                if (!string.IsNullOrEmpty(_userId) && !App.OfflineMode)
                {
                    ApplicationData.Current.LocalSettings.Values["Logined"] = true;

                    IsLogined = true;

                    _initialised = true;

                    OnLogined();
                }
            }
        }

        public async Task<YouTubeService> GetYouTubeService()
        {
            return await GetUserYouTubeService(_timestamp);
        }

        /// <summary>
        /// Returns null when no client secret is available; the token passed on may itself be null
        /// when no session is stored.
        /// </summary>
        private async Task<YouTubeService> GetUserYouTubeService(String timestamp)
        {
            ClientSecrets secrets = await YoutubeService.GetClientSecret();

            if (secrets == null)
                return null;

            TokenResponse token = await GetTokenResponse();

            UserCredential uc = await YoutubeService.GetLoggedInUserCredentials(timestamp, token, _refreshToken);

            YouTubeService service = new YouTubeService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = uc,
            });

            return service;
        }

        /// <summary>
        /// Refreshes when the known expiry is less than five minutes away. Example: expiry 12:00
        /// UTC, now 11:56 gives 12:01 &gt; 12:00, so it refreshes; at 11:54 it gives 11:59, and the
        /// cached token is returned.
        /// </summary>
        public async Task<TokenResponse> GetTokenResponse()
        {
            if (_tokenResponse == null)
                return null;

            try
            {
                if ((_expiryTime != DateTime.MinValue) && (DateTime.UtcNow.AddMinutes(5) > _expiryTime))
                {
                    if (_refreshToken != null && !App.OfflineMode)
                    {
                        TokenResponse refreshResponse = await YoutubeService.RefreshAccessToken(_refreshToken);
                        if (refreshResponse != null)
                        {
                            this._tokenResponse = refreshResponse;

                            // The response is saved before its refresh token is checked. If the
                            // server sent none, the old one is copied in and saved again so the
                            // stored token can still refresh; otherwise the new refresh token
                            // replaces the cached and stored one.
                            await SettingsUtils.SaveSetting("LogInTokenResponseKey", this._tokenResponse);
                            if (this._tokenResponse.RefreshToken == null)
                            {
                                this._tokenResponse.RefreshToken = _refreshToken;
                                await SettingsUtils.SaveSetting("LogInTokenResponseKey", this._tokenResponse);
                            }
                            else
                            {
                                this._refreshToken = this._tokenResponse.RefreshToken;
                                ApplicationData.Current.LocalSettings.Values["LogInRefreshTokenKey"] = this._refreshToken;
                            }

                            // Expiry counts from the moment the response arrived, e.g. 3600
                            // seconds gives one hour from now; with no ExpiresInSeconds the old
                            // expiry is kept and saved again.
                            DateTime now = DateTime.UtcNow;
                            long? expiresIn = refreshResponse.ExpiresInSeconds;
                            if (expiresIn != null)
                            {
                                this._expiryTime = now.AddSeconds(expiresIn.Value);
                            }
                            ApplicationData.Current.LocalSettings.Values["LogInExpiryKey"] = this._expiryTime.ToFileTimeUtc();
                            this.AccessToken = refreshResponse.AccessToken;
                            // Re-reads every field from storage, picking up the token and expiry
                            // just saved.
                            await this.LoadLoginDetails();
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
            // Any exception during the refresh is swallowed, so the caller gets whatever token is
            // cached, refreshed or not.
            return _tokenResponse;



        }

        /// <summary>
        /// Clearing comes before the reload, so LoadLoginDetails finds no token and leaves fields
        /// alone; fields ClearLoginDetails does not reset, such as Thumb and the playlist ids, keep
        /// their values.
        /// </summary>
        public async Task Logout()
        {
            AccessToken = null;
            Username = null;

            await ClearLoginDetails();

            await LoadLoginDetails();

            // Unlike the login keys, the Logined flag is written as false rather than removed.
            ApplicationData.Current.LocalSettings.Values["Logined"] = false;

            IsLogined = false;
        }

        /// <summary>
        /// Copying the delegate to a local first means a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnLogined()
        {
            var handler = Logined;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
