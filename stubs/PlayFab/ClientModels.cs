// Stand-in for PlayFab.ClientModels (PlayFab SDK): the requests and results of the client calls the game makes.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetPlayerProfile;
        public bool GetUserData;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public PlayerProfileModel PlayerProfile;
        public Dictionary<string, UserDataRecord> UserData;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public string Username;
        public DateTime Created;
        public UserTitleInfo TitleInfo;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
    }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
    }

    /// <summary>
    /// PlayFab's login result has more members, such as EntityToken and LastLoginTime, which this
    /// stub leaves out.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public string SessionTicket;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class LoginWithSteamRequest
    {
        public string TitleId;
        public string SteamTicket;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithEmailAddressRequest
    {
        public string TitleId;
        public string Email;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class AddUsernamePasswordRequest
    {
        public string Email;
        public string Username;
        public string Password;
    }

    public class AddUsernamePasswordResult
    {
        public string Username;
    }

    public class SendAccountRecoveryEmailRequest
    {
        public string TitleId;
        public string Email;
    }

    public class SendAccountRecoveryEmailResult
    {
    }

    public class LinkSteamAccountRequest
    {
        public string SteamTicket;
        public bool? ForceLink;
    }

    public class LinkSteamAccountResult
    {
    }

    public class UnlinkSteamAccountRequest
    {
    }

    public class UnlinkSteamAccountResult
    {
    }

    public class LinkCustomIDRequest
    {
        public string CustomId;
        public bool? ForceLink;
    }

    public class LinkCustomIDResult
    {
    }

    public class UnlinkCustomIDRequest
    {
        public string CustomId;
    }

    public class UnlinkCustomIDResult
    {
    }

    public class LinkAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public bool? ForceLink;
    }

    public class LinkAndroidDeviceIDResult
    {
    }

    public class UnlinkAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
    }

    public class UnlinkAndroidDeviceIDResult
    {
    }

    public class LinkIOSDeviceIDRequest
    {
        public string DeviceId;
        public bool? ForceLink;
    }

    public class LinkIOSDeviceIDResult
    {
    }

    public class UnlinkIOSDeviceIDRequest
    {
        public string DeviceId;
    }

    public class UnlinkIOSDeviceIDResult
    {
    }

    public class GetAccountInfoRequest
    {
        public string PlayFabId;
    }

    public class GetAccountInfoResult
    {
        public UserAccountInfo AccountInfo;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    /// <summary>
    /// Only Data is carried; PlayFab's request also has KeysToRemove and Permission.
    /// </summary>
    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
        public uint DataVersion;
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
        public uint DataVersion;
    }
}

namespace PlayFab.MultiplayerModels
{
    /// <summary>The game names this namespace but calls nothing in it; multiplayer goes through Bolt.</summary>
    public static class MultiplayerModelsInfo
    {
    }
}
