// Stand-in for Bolt.Matchmaking.BoltMatchmaking (Photon Bolt): the sessions servers on this machine create, with their tokens.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Bolt.Utils;
using Photon.Bolt;
using UdpKit;
using UnityEngine;

namespace Bolt.Matchmaking
{
    public static class BoltMatchmaking
    {
        internal static readonly List<UdpSession> s_Sessions = new List<UdpSession>();
        static readonly List<UdpSession> s_Remote = new List<UdpSession>();
        static UdpSession s_Current;

        /// <summary>Host hook: a room another server in this process hosts (the loopback's other peer): listed to clients here and joinable, until cleared.</summary>
        public static UdpSession AddRemoteSession(string sessionID, IProtocolToken token, int connectionsCurrent = 1, int connectionsMax = 2)
        {
            UdpSession session = new UdpSession { HostName = sessionID, Id = MakeId(sessionID), m_Token = token == null ? null : token.ToByteArray(), ConnectionsCurrent = connectionsCurrent, ConnectionsMax = connectionsMax, IsOpen = true };
            s_Remote.Add(session);
            return session;
        }

        public static void ClearRemoteSessions()
        {
            s_Remote.Clear();
        }

        /// <summary>The session this machine hosts or joined; null when none.</summary>
        public static UdpSession CurrentSession { get { return BoltNetwork.IsRunning ? s_Current : null; } }

        public static void CreateSession(string sessionID, IProtocolToken token = null, string sceneToLoad = null, IProtocolToken sceneToken = null)
        {
            if (!BoltNetwork.IsServer)
            {
                Debug.LogError("BoltMatchmaking.CreateSession: only a running server can create a session");
                return;
            }
            byte[] tokenBytes = token == null ? null : token.ToByteArray();
            BoltNetwork.Post(() =>
            {
                UdpSession session = new UdpSession();
                session.HostName = sessionID;
                session.Id = MakeId(sessionID);
                session.m_Token = tokenBytes;
                session.ConnectionsMax = BoltRuntimeSettings.instance.config.serverConnectionLimit + 1;
                if (s_Current != null || s_Sessions.Exists(s => s.Id == session.Id))
                {
                    foreach (GlobalEventListenerBase l in BoltNetwork.Listeners()) l.SessionCreationFailed(session);
                    return;
                }
                session.ConnectionsCurrent = 1;
                session.IsOpen = true;
                s_Sessions.Add(session);
                s_Current = session;
                foreach (GlobalEventListenerBase l in BoltNetwork.Listeners()) l.SessionCreated(session);
                if (!string.IsNullOrEmpty(sceneToLoad)) BoltNetwork.LoadScene(sceneToLoad);
            });
        }

        public static void UpdateSession(IProtocolToken token)
        {
            if (!BoltNetwork.IsServer || s_Current == null)
            {
                Debug.LogError("BoltMatchmaking.UpdateSession: no session hosted here");
                return;
            }
            s_Current.m_Token = token == null ? null : token.ToByteArray();
        }

        public static void JoinSession(UdpSession session, IProtocolToken token = null)
        {
            if (!BoltNetwork.IsClient)
            {
                Debug.LogError("BoltMatchmaking.JoinSession: only a running client can join a session");
                return;
            }
            BoltNetwork.Post(() =>
            {
                bool open = session != null && session.IsOpen && (s_Sessions.Contains(session) || s_Remote.Contains(session)) && session.ConnectionsCurrent < session.ConnectionsMax;
                if (!open || BoltNetwork.Server != null)
                {
                    foreach (GlobalEventListenerBase l in BoltNetwork.Listeners()) l.SessionConnectFailed(session, token);
                    return;
                }
                session.ConnectionsCurrent++;
                s_Current = session;
                // Real Bolt connects to the host over the network, and the server may refuse the
                // request; here no server is asked: the connection is created at once, and
                // Connected and SessionConnected fire in the same step.
                BoltConnection server = BoltNetwork.ConnectToServer(token);
                foreach (GlobalEventListenerBase l in BoltNetwork.Listeners()) l.Connected(server);
                foreach (GlobalEventListenerBase l in BoltNetwork.Listeners()) l.SessionConnected(session, token);
            });
        }

        /// <summary>Open sessions, keyed by id, as the session list callback gets them.</summary>
        internal static Map<Guid, UdpSession> SessionMap()
        {
            Map<Guid, UdpSession> map = new Map<Guid, UdpSession>();
            foreach (UdpSession s in s_Sessions) if (s.IsOpen) map.Add(s.Id, s);
            foreach (UdpSession s in s_Remote) if (s.IsOpen) map.Add(s.Id, s);
            return map;
        }

        /// <summary>Leaves the current session; a hosted one closes.</summary>
        internal static void Leave(bool hosted)
        {
            if (s_Current != null)
            {
                if (hosted)
                {
                    s_Current.IsOpen = false;
                    s_Current.ConnectionsCurrent = 0;
                    s_Sessions.Remove(s_Current);
                }
                else if (s_Current.ConnectionsCurrent > 0) s_Current.ConnectionsCurrent--;
            }
            s_Current = null;
        }

        internal static void Clear()
        {
            s_Sessions.Clear();
            s_Current = null;
        }

        static Guid MakeId(string sessionID)
        {
            Guid id;
            if (Guid.TryParse(sessionID, out id)) return id;
            using (MD5 md5 = MD5.Create()) return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(sessionID ?? "")));
        }
    }
}
