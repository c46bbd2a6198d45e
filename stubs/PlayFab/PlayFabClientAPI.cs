// Stand-in for the PlayFab SDK (PlayFab): the client API answered by the in-memory backend (PlayFabBackend); callbacks run at once.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using PlayFab.ClientModels;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        InvalidParams,
        AccountBanned,
        NameNotAvailable,
        NotAuthenticated,
        InvalidSignature,
        ServiceUnavailable,
        TitleNotActivated,
        UsersAlreadyFriends
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() { return PlayFabBackend.PlayFabId != null; }

        // A call fails when not logged in or when the host queued an error.
        static bool Failed(Action<PlayFabError> errorCallback)
        {
            PlayFabError error = PlayFabBackend.TakeError();
            if (error == null && !IsClientLoggedIn())
                error = new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Must be logged in to call this method" };
            if (error == null) return false;
            if (errorCallback != null) errorCallback(error);
            return true;
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Failed(errorCallback)) return;
            string json = PlayFabBackend.RunCloudScript(request.FunctionName, request.FunctionParameter);
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, FunctionResult = json == null ? null : JsonNode.Parse(json) };
            if (resultCallback != null) resultCallback(result);
        }

        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Failed(errorCallback)) return;
            string friend = request.FriendPlayFabId;
            PlayFabError error = null;
            if (string.IsNullOrEmpty(friend) || friend == PlayFabBackend.PlayFabId)
                error = new PlayFabError { Error = PlayFabErrorCode.InvalidParams, ErrorMessage = "Invalid friend" };
            else if (PlayFabBackend.Friends.Contains(friend))
                error = new PlayFabError { Error = PlayFabErrorCode.UsersAlreadyFriends, ErrorMessage = "Users already friends" };
            if (error != null)
            {
                if (errorCallback != null) errorCallback(error);
                return;
            }
            PlayFabBackend.Friends.Add(friend);
            if (resultCallback != null) resultCallback(new AddFriendResult { Created = true });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Failed(errorCallback)) return;
            if (request.Statistics != null)
                foreach (StatisticUpdate s in request.Statistics)
                    PlayFabBackend.Statistics[s.StatisticName] = s.Value;
            if (resultCallback != null) resultCallback(new UpdatePlayerStatisticsResult());
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Failed(errorCallback)) return;
            int balance;
            PlayFabBackend.VirtualCurrency.TryGetValue(request.VirtualCurrency, out balance);
            balance += request.Amount;
            PlayFabBackend.VirtualCurrency[request.VirtualCurrency] = balance;
            if (resultCallback != null)
                resultCallback(new ModifyUserVirtualCurrencyResult { PlayFabId = PlayFabBackend.PlayFabId, VirtualCurrency = request.VirtualCurrency, BalanceChange = request.Amount, Balance = balance });
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Failed(errorCallback)) return;
            PlayFabBackend.Events.Add(new PlayFabBackend.PlayerEvent(request.EventName, request.Body));
            if (resultCallback != null) resultCallback(new WriteEventResponse { EventId = PlayFabBackend.Events.Count.ToString() });
        }
    }
}
