// Stand-in for PlayFab.PlayFabError / PlayFabErrorCode / PlayFabSettings (PlayFab SDK): what a failed call hands its error callback, and the title settings.
using System.Collections.Generic;

namespace PlayFab
{
    /// <summary>
    /// These codes are numbered from zero here, unlike the SDK enum's own fixed numbers.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success,
        ServiceUnavailable,
        InvalidParams,
        NotAuthenticated,
        AccountNotFound,
        InvalidPassword,
        InvalidEmailOrPassword,
        AccountAlreadyLinked,
        AccountNotLinked,
        DuplicateUsername,
        UserAlreadyAdded,
        UsernameNotAvailable,
        EmailAddressNotAvailable,
        NameNotAvailable
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

        public string GenerateErrorReport()
        {
            string report = ErrorMessage;
            if (ErrorDetails != null)
            {
                foreach (KeyValuePair<string, List<string>> detail in ErrorDetails)
                    report += "\n" + detail.Key + ": " + string.Join(", ", detail.Value);
            }
            return report;
        }
    }

    public static class PlayFabSettings
    {
        /// <summary>The title id; stays whatever placeholder the game sets, nothing is sent anywhere.</summary>
        public static string TitleId;
    }
}
