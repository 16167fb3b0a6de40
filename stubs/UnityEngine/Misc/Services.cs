// Stand-in for UnityEngine.Analytics and UnityEngine.Social (Unity services): events recorded in memory; the local user is not signed in.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        // Host hook: every custom event sent, in order.
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated
            {
                get { return false; }
            }

            /// <summary>
            /// This stub always reports failure, unlike Unity's built-in local platform in the
            /// editor, which authenticates and passes true.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                if (callback != null) callback(false);
            }
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();

        public static void ShowAchievementsUI() { }

        public static void ShowLeaderboardUI() { }
    }
}
