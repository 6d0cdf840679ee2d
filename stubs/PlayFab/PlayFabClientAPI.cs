// Stands in for PlayFab.PlayFabClientAPI (PlayFab client SDK): the client calls, callback style, answered by
// the in-process server (PlayFab.StandIn.PlayFabServer). A call's result or error callback runs on the next
// frame; with PlayFabSettings.ServerOnline off every call fails as with an unreachable server.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.StandIn;

namespace PlayFab
{
    /// <summary>
    /// Every client call goes through Call, which answers from PlayFabServer.Instance in the same
    /// process instead of sending an HTTP request. A PlayFabApiException thrown by the server
    /// becomes a 400 error carrying that exception's code. The answer to a login call sets the
    /// static player id that later calls hand to the server. The extraHeaders argument of every
    /// call is ignored here, while the SDK sends those headers with the request.
    /// </summary>
    public static class PlayFabClientAPI
    {
        static string playFabId;

        public static void ForgetAllCredentials()
        {
            playFabId = null;
        }

        static void Call<TResult>(string endpoint, bool needsLogin, object request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData, Func<PlayFabServer, TResult> answer) where TResult : PlayFabResultCommon
        {
            PlayFabError error = null;
            TResult result = null;
            if (!PlayFabSettings.ServerOnline)
            {
                error = new PlayFabError { HttpCode = 0, HttpStatus = "ServiceUnavailable", Error = PlayFabErrorCode.ServiceUnavailable, ErrorMessage = "Cannot resolve destination host" };
            }
            else if (needsLogin && playFabId == null)
            {
                // Without a login, the error callback gets NotAuthenticated on a later frame; the
                // SDK instead throws a PlayFabException (NotLoggedIn) at once from the call
                // itself.
                error = new PlayFabError { HttpCode = 400, HttpStatus = "BadRequest", Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Must be logged in to call this method" };
            }
            else
            {
                try
                {
                    result = answer(PlayFabServer.Instance);
                    result.Request = request;
                    result.CustomData = customData;
                }
                catch (PlayFabApiException e)
                {
                    error = new PlayFabError { HttpCode = 400, HttpStatus = "BadRequest", Error = e.Code, ErrorMessage = e.Message };
                }
            }

            if (error != null)
            {
                error.ApiEndpoint = "/Client/" + endpoint;
                error.CustomData = customData;
                if (errorCallback != null)
                {
                    Invoke(() => errorCallback(error));
                }
                else
                {
                    UnityEngine.Debug.LogError(error.GenerateErrorReport());
                }
                return;
            }

            if (resultCallback != null)
            {
                Invoke(() => resultCallback(result));
            }
        }

        // As in the SDK, the answer comes back on a later frame, and an exception thrown by a callback is
        // logged, not passed back to the caller.
        static void Invoke(Action callback)
        {
            UnityEngine.Engine.RunNextFrame(() =>
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            });
        }

        // ---- login and account ------------------------------------------------------------------------------

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("LoginWithAndroidDeviceID", false, request, resultCallback, errorCallback, customData, s =>
            {
                LoginResult result = s.LoginWithAndroidDeviceID(request);
                playFabId = result.PlayFabId;
                return result;
            });
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("LoginWithFacebook", false, request, resultCallback, errorCallback, customData, s =>
            {
                LoginResult result = s.LoginWithFacebook(request);
                playFabId = result.PlayFabId;
                return result;
            });
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("LinkAndroidDeviceID", true, request, resultCallback, errorCallback, customData, s =>
            {
                s.LinkAndroidDeviceID(playFabId, request);
                return new LinkAndroidDeviceIDResult();
            });
        }

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("UnlinkAndroidDeviceID", true, request, resultCallback, errorCallback, customData, s =>
            {
                s.UnlinkAndroidDeviceID(playFabId, request);
                return new UnlinkAndroidDeviceIDResult();
            });
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("LinkFacebookAccount", true, request, resultCallback, errorCallback, customData, s =>
            {
                s.LinkFacebookAccount(playFabId, request);
                return new LinkFacebookAccountResult();
            });
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("UnlinkFacebookAccount", true, request, resultCallback, errorCallback, customData, s =>
            {
                s.UnlinkFacebookAccount(playFabId);
                return new UnlinkFacebookAccountResult();
            });
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetAccountInfo", true, request, resultCallback, errorCallback, customData, s => s.GetAccountInfo(playFabId, request));
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("UpdateUserTitleDisplayName", true, request, resultCallback, errorCallback, customData, s => s.UpdateUserTitleDisplayName(playFabId, request));
        }

        // ---- data ----------------------------------------------------------------------------------------------

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetUserData", true, request, resultCallback, errorCallback, customData, s => s.GetUserData(playFabId, request));
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetUserReadOnlyData", true, request, resultCallback, errorCallback, customData, s => s.GetUserReadOnlyData(playFabId, request));
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("UpdateUserData", true, request, resultCallback, errorCallback, customData, s => s.UpdateUserData(playFabId, request));
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetTitleData", true, request, resultCallback, errorCallback, customData, s => s.GetTitleData(request.Keys));
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("ExecuteCloudScript", true, request, resultCallback, errorCallback, customData, s =>
            {
                ExecuteCloudScriptResult result = s.ExecuteCloudScript(playFabId, request);
                if (request.FunctionName == "DeleteUser" && result.Error == null)
                {
                    // The SDK keeps its login after any cloud function. Here a DeleteUser that ran
                    // without a script error also forgets the player id, so later calls fail as
                    // not logged in.
                    playFabId = null;
                }
                return result;
            });
        }

        // ---- economy -----------------------------------------------------------------------------------------

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetUserInventory", true, request, resultCallback, errorCallback, customData, s => s.GetUserInventory(playFabId));
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetCatalogItems", true, request, resultCallback, errorCallback, customData, s => s.GetCatalogItems(request));
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetStoreItems", true, request, resultCallback, errorCallback, customData, s => s.GetStoreItems(request));
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("PurchaseItem", true, request, resultCallback, errorCallback, customData, s => s.PurchaseItem(playFabId, request));
        }

        // ---- leaderboards ------------------------------------------------------------------------------------

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetLeaderboard", true, request, resultCallback, errorCallback, customData, s => s.GetLeaderboard(request));
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("GetLeaderboardAroundPlayer", true, request, resultCallback, errorCallback, customData, s => s.GetLeaderboardAroundPlayer(playFabId, request));
        }
    }
}
