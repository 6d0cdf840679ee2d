// Stands in for PlayFab.PlayFabError and PlayFabErrorCode (PlayFab client SDK): what an error callback gets.
using System.Collections.Generic;

namespace PlayFab
{
    /// <summary>
    /// Holds only a few of the SDK's error codes; the SDK's enum has many more.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown = 1,
        ConnectionError = 2,
        Success = 0,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InsufficientFunds = 1059,
        ItemNotFound = 1047,
        NotAuthenticated = 1074,
        NameNotAvailable = 1058,
        InvalidFacebookToken = 1013,
        LinkedAccountAlreadyClaimed = 1012,
        LinkedDeviceAlreadyClaimed = 1146,
        AccountAlreadyLinked = 1011,
        AccountNotLinked = 1014,
        WrongVirtualCurrency = 1083,
        WrongPrice = 1084,
        StoreNotFound = 1095,
        CatalogNotFound = 1096,
        StatisticNotFound = 1102,
        ServiceUnavailable = 1123,
        CloudScriptNotFound = 1133,
        InvalidTitleId = 1100
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

        public override string ToString()
        {
            return GenerateErrorReport();
        }

        public string GenerateErrorReport()
        {
            string report = (ApiEndpoint ?? string.Empty) + ": " + ErrorMessage;
            if (ErrorDetails != null)
                foreach (var pair in ErrorDetails)
                    report += "\n" + pair.Key + ": " + string.Join(", ", pair.Value);
            return report;
        }
    }
}
