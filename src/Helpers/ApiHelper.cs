/*
 * Asks the YouTube Data API whether the signed-in user subscribes to a given channel, returning
 * that subscription's id, or null when not logged in.
 */
using System;
using System.Threading.Tasks;
using Google.Apis.YouTube.v3;

namespace PerfectTube.Helpers
{
    public class ApiHelper
    {
        public static async Task<string> CheckChannelSubcribe(string channelId)
        {
            if (!App.User.IsLogined)
                return null;

            try
            {
                var youTubeService = await App.User.GetYouTubeService();
                var subscriptions = youTubeService.Subscriptions;
                var subscriptionsListRequest = subscriptions.List("snippet");
                subscriptionsListRequest.Mine = true;
                subscriptionsListRequest.ForChannelId = channelId;
                var subscriptionsListResponse = await subscriptionsListRequest.ExecuteAsync();
                // Mine together with ForChannelId narrows the list to the user's own subscription
                // to that channel; any other item count, or any exception swallowed below, yields
                // null.
                if (subscriptionsListResponse.Items.Count == 1)
                {
                    return subscriptionsListResponse.Items[0].Id;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
