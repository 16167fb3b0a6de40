// Stand-in for PlayFab.PlayFabClientAPI (PlayFab SDK): a sign-in service on this machine; accounts, links, names and user data kept in a file under Application.persistentDataPath; callbacks answer at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        const string FileName = "playfab_accounts.json";

        internal class Account
        {
            public string PlayFabId { get; set; }
            public string Username { get; set; }
            public string Email { get; set; }
            public string PasswordHash { get; set; }
            public string DisplayName { get; set; }
            public string SteamTicket { get; set; }
            public string CustomId { get; set; }
            public string AndroidDeviceId { get; set; }
            public string IosDeviceId { get; set; }
            public DateTime Created { get; set; }
            public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, DateTime> DataUpdated { get; set; } = new Dictionary<string, DateTime>();
        }

        static string s_LoggedInId;
        static string s_LoggedInPath;

        /// <summary>
        /// This also needs the same persistentDataPath as at login, and the account must still be
        /// in the file; PlayFab only checks that a session ticket is held in memory.
        /// </summary>
        public static bool IsClientLoggedIn()
        {
            return s_LoggedInId != null && s_LoggedInPath == Application.persistentDataPath && Find(Load(), a => a.PlayFabId == s_LoggedInId) != null;
        }

        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (string.IsNullOrEmpty(request.SteamTicket))
            {
                Fail(errorCallback, PlayFabErrorCode.InvalidParams, "Invalid input parameters: SteamTicket is required", customData);
                return;
            }
            List<Account> accounts = Load();
            // The ticket string itself is the account key, so a different ticket leads to a
            // different account; PlayFab checks the ticket with Steam and ties the account to the
            // Steam user.
            Account account = Find(accounts, a => a.SteamTicket == request.SteamTicket);
            bool created = false;
            if (account == null)
            {
                if (request.CreateAccount != true)
                {
                    Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "User not found", customData);
                    return;
                }
                account = NewAccount(accounts, "steam:" + request.SteamTicket);
                account.SteamTicket = request.SteamTicket;
                created = true;
                Save(accounts);
            }
            LogIn(account, created, request.InfoRequestParameters, resultCallback);
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!ValidEmail(request.Email) || string.IsNullOrEmpty(request.Password) || request.Password.Length < 6 || request.Password.Length > 100)
            {
                Fail(errorCallback, PlayFabErrorCode.InvalidParams, "Invalid input parameters", customData);
                return;
            }
            Account account = Find(Load(), a => SameEmail(a.Email, request.Email));
            if (account == null)
            {
                Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "User not found", customData);
                return;
            }
            if (account.PasswordHash != Hash(request.Password))
            {
                Fail(errorCallback, PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password", customData);
                return;
            }
            LogIn(account, false, request.InfoRequestParameters, resultCallback);
        }

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            List<Account> accounts = Load();
            Account me = Current(accounts, errorCallback, customData);
            if (me == null) return;
            if (string.IsNullOrEmpty(request.Username) || request.Username.Length < 3 || request.Username.Length > 20 || !ValidEmail(request.Email)
                || string.IsNullOrEmpty(request.Password) || request.Password.Length < 6 || request.Password.Length > 100)
            {
                Fail(errorCallback, PlayFabErrorCode.InvalidParams, "Invalid input parameters", customData);
                return;
            }
            if (!string.IsNullOrEmpty(me.Username))
            {
                Fail(errorCallback, PlayFabErrorCode.UserAlreadyAdded, "This account already has a username and password", customData);
                return;
            }
            if (Find(accounts, a => string.Equals(a.Username, request.Username, StringComparison.OrdinalIgnoreCase)) != null)
            {
                Fail(errorCallback, PlayFabErrorCode.UsernameNotAvailable, "Username not available", customData);
                return;
            }
            if (Find(accounts, a => SameEmail(a.Email, request.Email)) != null)
            {
                Fail(errorCallback, PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available", customData);
                return;
            }
            me.Username = request.Username;
            me.Email = request.Email;
            me.PasswordHash = Hash(request.Password);
            Save(accounts);
            resultCallback(new AddUsernamePasswordResult { Username = me.Username });
        }

        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Find(Load(), a => SameEmail(a.Email, request.Email)) == null)
            {
                Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "User not found", customData);
                return;
            }
            Debug.Log("PlayFab (local): account recovery for " + request.Email + " noted; no e-mail leaves this machine");
            resultCallback(new SendAccountRecoveryEmailResult());
        }

        public static void LinkSteamAccount(LinkSteamAccountRequest request, Action<LinkSteamAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // The ticket is stored as it is given, without the check with Steam that PlayFab
            // makes.
            if (Link(request.SteamTicket, request.ForceLink == true, a => a.SteamTicket, (a, v) => a.SteamTicket = v, errorCallback, customData)) resultCallback(new LinkSteamAccountResult());
        }

        public static void UnlinkSteamAccount(UnlinkSteamAccountRequest request, Action<UnlinkSteamAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Unlink(null, a => a.SteamTicket, (a, v) => a.SteamTicket = v, errorCallback, customData)) resultCallback(new UnlinkSteamAccountResult());
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Link(request.CustomId, request.ForceLink == true, a => a.CustomId, (a, v) => a.CustomId = v, errorCallback, customData)) resultCallback(new LinkCustomIDResult());
        }

        public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Unlink(request.CustomId, a => a.CustomId, (a, v) => a.CustomId = v, errorCallback, customData)) resultCallback(new UnlinkCustomIDResult());
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Link(request.AndroidDeviceId, request.ForceLink == true, a => a.AndroidDeviceId, (a, v) => a.AndroidDeviceId = v, errorCallback, customData)) resultCallback(new LinkAndroidDeviceIDResult());
        }

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Unlink(request.AndroidDeviceId, a => a.AndroidDeviceId, (a, v) => a.AndroidDeviceId = v, errorCallback, customData)) resultCallback(new UnlinkAndroidDeviceIDResult());
        }

        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Link(request.DeviceId, request.ForceLink == true, a => a.IosDeviceId, (a, v) => a.IosDeviceId = v, errorCallback, customData)) resultCallback(new LinkIOSDeviceIDResult());
        }

        public static void UnlinkIOSDeviceID(UnlinkIOSDeviceIDRequest request, Action<UnlinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Unlink(request.DeviceId, a => a.IosDeviceId, (a, v) => a.IosDeviceId = v, errorCallback, customData)) resultCallback(new UnlinkIOSDeviceIDResult());
        }

        // the account a request names (the signed-in one when it names none); null after the error callback
        static Account Target(string playFabId, Action<PlayFabError> errorCallback, object customData)
        {
            List<Account> accounts = Load();
            if (Current(accounts, errorCallback, customData) == null) return null;
            string id = string.IsNullOrEmpty(playFabId) ? s_LoggedInId : playFabId;
            Account account = Find(accounts, a => a.PlayFabId == id);
            if (account == null)
                Fail(errorCallback, PlayFabErrorCode.AccountNotFound, "User not found", customData);
            return account;
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // Only a PlayFabId picks the account here; PlayFab's request can also name the player
            // by username, e-mail or title display name.
            Account account = Target(request.PlayFabId, errorCallback, customData);
            if (account == null) return;
            resultCallback(new GetAccountInfoResult { AccountInfo = AccountInfo(account) });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            List<Account> accounts = Load();
            Account me = Current(accounts, errorCallback, customData);
            if (me == null) return;
            if (string.IsNullOrEmpty(request.DisplayName) || request.DisplayName.Length < 3 || request.DisplayName.Length > 25)
            {
                Fail(errorCallback, PlayFabErrorCode.InvalidParams, "Invalid input parameters: DisplayName must be 3 to 25 characters", customData);
                return;
            }
            if (Find(accounts, a => a != me && a.DisplayName == request.DisplayName) != null)
            {
                Fail(errorCallback, PlayFabErrorCode.NameNotAvailable, "Name not available", customData);
                return;
            }
            me.DisplayName = request.DisplayName;
            Save(accounts);
            resultCallback(new UpdateUserTitleDisplayNameResult { DisplayName = me.DisplayName });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            List<Account> accounts = Load();
            Account me = Current(accounts, errorCallback, customData);
            if (me == null) return;
            if (request.Data != null)
            {
                foreach (KeyValuePair<string, string> pair in request.Data)
                {
                    if (pair.Value == null)
                    {
                        me.Data.Remove(pair.Key);
                        me.DataUpdated.Remove(pair.Key);
                    }
                    else
                    {
                        me.Data[pair.Key] = pair.Value;
                        me.DataUpdated[pair.Key] = DateTime.UtcNow;
                    }
                }
            }
            Save(accounts);
            // DataVersion here is the number of stored keys, so it can stay the same or drop after
            // a write; PlayFab returns a version that goes up with every update.
            resultCallback(new UpdateUserDataResult { DataVersion = (uint)me.Data.Count });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Account account = Target(request.PlayFabId, errorCallback, customData);
            if (account == null) return;
            // Every stored key is returned even when another player is named; in that case PlayFab
            // returns only that player's public data.
            resultCallback(new GetUserDataResult { Data = UserData(account, request.Keys), DataVersion = (uint)account.Data.Count });
        }

        // ---- the local service ----

        static void LogIn(Account account, bool created, GetPlayerCombinedInfoRequestParams info, Action<LoginResult> resultCallback)
        {
            s_LoggedInId = account.PlayFabId;
            s_LoggedInPath = Application.persistentDataPath;
            // The session ticket is made here from the id and a hash, and later calls check only
            // the stored id, not the ticket; PlayFab's ticket comes from the server and is what
            // authenticates each later call.
            LoginResult result = new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created, SessionTicket = account.PlayFabId + "-" + Hash(account.PlayFabId + DateTime.UtcNow.Ticks).Substring(0, 16) };
            if (info != null)
            {
                result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload();
                if (info.GetUserAccountInfo) result.InfoResultPayload.AccountInfo = AccountInfo(account);
                if (info.GetPlayerProfile) result.InfoResultPayload.PlayerProfile = new PlayerProfileModel { PlayerId = account.PlayFabId, DisplayName = account.DisplayName };
                if (info.GetUserData) result.InfoResultPayload.UserData = UserData(account, null);
            }
            resultCallback(result);
        }

        static bool Link(string value, bool force, Func<Account, string> get, Action<Account, string> set, Action<PlayFabError> errorCallback, object customData)
        {
            List<Account> accounts = Load();
            Account me = Current(accounts, errorCallback, customData);
            if (me == null) return false;
            if (string.IsNullOrEmpty(value))
            {
                Fail(errorCallback, PlayFabErrorCode.InvalidParams, "Invalid input parameters", customData);
                return false;
            }
            Account other = Find(accounts, a => a != me && get(a) == value);
            if (other != null)
            {
                if (!force)
                {
                    Fail(errorCallback, PlayFabErrorCode.AccountAlreadyLinked, "This identity is already linked to another account", customData);
                    return false;
                }
                set(other, null);
            }
            set(me, value);
            Save(accounts);
            return true;
        }

        static bool Unlink(string value, Func<Account, string> get, Action<Account, string> set, Action<PlayFabError> errorCallback, object customData)
        {
            List<Account> accounts = Load();
            Account me = Current(accounts, errorCallback, customData);
            if (me == null) return false;
            if (string.IsNullOrEmpty(get(me)) || (value != null && get(me) != value))
            {
                Fail(errorCallback, PlayFabErrorCode.AccountNotLinked, "This identity is not linked to the account", customData);
                return false;
            }
            set(me, null);
            Save(accounts);
            return true;
        }

        static Account Current(List<Account> accounts, Action<PlayFabError> errorCallback, object customData)
        {
            Account me = IsClientLoggedIn() ? Find(accounts, a => a.PlayFabId == s_LoggedInId) : null;
            if (me == null) Fail(errorCallback, PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method", customData);
            return me;
        }

        static Account NewAccount(List<Account> accounts, string identity)
        {
            string id = Hash(identity).Substring(0, 16);
            for (int n = 1; Find(accounts, a => a.PlayFabId == id) != null; n++) id = Hash(identity + "#" + n).Substring(0, 16);
            Account account = new Account { PlayFabId = id, Created = DateTime.UtcNow };
            accounts.Add(account);
            return account;
        }

        static UserAccountInfo AccountInfo(Account account)
        {
            return new UserAccountInfo { PlayFabId = account.PlayFabId, Username = account.Username, Created = account.Created, TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName } };
        }

        static Dictionary<string, UserDataRecord> UserData(Account account, List<string> keys)
        {
            Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
            foreach (KeyValuePair<string, string> pair in account.Data)
            {
                if (keys != null && keys.Count > 0 && !keys.Contains(pair.Key)) continue;
                DateTime updated;
                account.DataUpdated.TryGetValue(pair.Key, out updated);
                data[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = updated };
            }
            return data;
        }

        static void Fail(Action<PlayFabError> errorCallback, PlayFabErrorCode code, string message, object customData)
        {
            PlayFabError error = new PlayFabError { HttpCode = 400, HttpStatus = "BadRequest", Error = code, ErrorMessage = message, CustomData = customData };
            if (errorCallback != null) errorCallback(error);
            else Debug.LogError("PlayFab: " + error.GenerateErrorReport());
        }

        static Account Find(List<Account> accounts, Predicate<Account> match) { return accounts.Find(match); }

        static bool ValidEmail(string email)
        {
            if (string.IsNullOrEmpty(email)) return false;
            int at = email.IndexOf('@');
            return at > 0 && at == email.LastIndexOf('@') && email.IndexOf('.', at) > at + 1 && !email.EndsWith(".") && email.IndexOf(' ') < 0;
        }

        static bool SameEmail(string a, string b) { return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase); }

        static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""))) sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        static string StorePath() { return Path.Combine(Application.persistentDataPath, FileName); }

        static List<Account> Load()
        {
            string path = StorePath();
            if (!File.Exists(path)) return new List<Account>();
            try { return JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(path)) ?? new List<Account>(); }
            catch (Exception e)
            {
                Debug.LogWarning("PlayFab (local): unreadable account file " + path + ": " + e.Message);
                return new List<Account>();
            }
        }

        static void Save(List<Account> accounts)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath()));
            File.WriteAllText(StorePath(), JsonSerializer.Serialize(accounts, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
