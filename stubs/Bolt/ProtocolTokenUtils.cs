// Stand-in for Bolt.Utils.ProtocolTokenUtils (Photon Bolt): tokens to bytes and back, through the registered token classes.
using System;
using System.Collections.Generic;
using Bolt;
using UdpKit;
using UnityEngine;

namespace Bolt.Utils
{
    public static class ProtocolTokenUtils
    {
        static readonly Dictionary<string, Type> s_Registered = new Dictionary<string, Type>();

        internal static void Register(Type type) { s_Registered[type.FullName] = type; }

        public static byte[] ToByteArray(this IProtocolToken token)
        {
            UdpPacket packet = new UdpPacket();
            packet.WriteString(token.GetType().FullName);
            token.Write(packet);
            return packet.ToArray();
        }

        public static IProtocolToken ToToken(this byte[] data)
        {
            UdpPacket packet = new UdpPacket(data);
            string name = packet.ReadString();
            Type type;
            if (!s_Registered.TryGetValue(name, out type))
            {
                Debug.LogError("Bolt: token class " + name + " is not registered (BoltNetwork.RegisterTokenClass)");
                return null;
            }
            IProtocolToken token = (IProtocolToken)Activator.CreateInstance(type);
            token.Read(packet);
            return token;
        }
    }
}
