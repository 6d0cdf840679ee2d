using System;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

/// <summary>
/// Time tokens are amounts the back end refills over time up to a maximum, such as stamina. The
/// back end's GetTimeToken function answers a token's state.
/// </summary>
public class TimeTokenBackend
{
    /// <summary>
    /// A token's state: its value, the most it refills to, the seconds until the next unit and the
    /// time that unit comes. Error is set when the back end does not know the token.
    /// </summary>
    public class ReturnData
    {
        public int CurrentValue;
        public DateTime RechargeTime;
        public int RechargeMax;
        public int SecondsToRecharge;
        public string Error;
    }

    /// <summary>
    /// onError gets the failed call's error, or the back end function's error turned into one.
    /// </summary>
    public static void GetTimeTokenInfo(string id, Action<ReturnData> onComplete, Action<PlayFabError> onError)
    {
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
        {
            FunctionName = "GetTimeToken",
            FunctionParameter = new { id = id }
        },
        result =>
        {
            if (result.Error != null)
            {
                onError(new PlayFabError { Error = PlayFabErrorCode.Unknown, ErrorMessage = result.Error.Error + ": " + result.Error.Message });
                return;
            }
            onComplete(JsonWrapper.DeserializeObject<ReturnData>(JsonWrapper.SerializeObject(result.FunctionResult)));
        },
        onError);
    }
}
