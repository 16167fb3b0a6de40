// Stand-in for Bolt.GlobalEventListenerBase (Photon Bolt): the Bolt callbacks every active listener on this machine gets, in Bolt's order.
using System;
using UdpKit;
using UnityEngine;

namespace Bolt
{
    public delegate void AddCallback(Action callback);

    public abstract class GlobalEventListenerBase : MonoBehaviour
    {
        public virtual void BoltStartBegin() { }
        public virtual void BoltStartDone() { }
        public virtual void BoltStartFailed() { }
        public virtual void BoltShutdownBegin(AddCallback registerDoneCallback, UdpConnectionDisconnectReason disconnectReason) { }
        public virtual void SessionCreated(UdpSession session) { }
        public virtual void SessionCreationFailed(UdpSession session) { }
        public virtual void SessionListUpdated(Map<Guid, UdpSession> sessionList) { }
        public virtual void SessionConnected(UdpSession session, IProtocolToken token) { }
        public virtual void SessionConnectFailed(UdpSession session, IProtocolToken token) { }
        public virtual void Connected(BoltConnection connection) { }
        public virtual void ConnectFailed(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void Disconnected(BoltConnection connection) { }
        public virtual void SceneLoadLocalBegin(string scene) { }
        public virtual void SceneLoadLocalDone(string scene) { }
        public virtual void SceneLoadRemoteDone(BoltConnection connection) { }
        public virtual void EntityAttached(BoltEntity entity) { }
        public virtual void EntityDetached(BoltEntity entity) { }
        public virtual void StreamDataReceived(BoltConnection connection, UdpStreamData data) { }
    }
}
