// Stand-in for Steamworks.NET (Steamworks): the platform is not running on this machine; auth tickets are made here, achievements recorded in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Steamworks
{
    public struct HAuthTicket
    {
        public uint m_HAuthTicket;

        public HAuthTicket(uint value) { m_HAuthTicket = value; }

        public override string ToString() { return m_HAuthTicket.ToString(); }
    }

    public static class SteamAPI
    {
        public static bool IsRunning { get; internal set; }

        public static void Shutdown()
        {
            IsRunning = false;
        }
    }

    public static class SteamUser
    {
        static uint s_NextTicket = 1;

        /// <summary>A ticket for the local user of this machine: the same bytes every time for the same user, so a sign-in service recognises them.</summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            byte[] ticket;
            using (SHA256 sha = SHA256.Create()) ticket = sha.ComputeHash(Encoding.UTF8.GetBytes("local-steam-user:" + Environment.UserName + "@" + Environment.MachineName));
            int length = Math.Min(Math.Min(ticket.Length, cbMaxTicket), pTicket == null ? 0 : pTicket.Length);
            if (length > 0) Array.Copy(ticket, pTicket, length);
            pcbTicket = (uint)length;
            return new HAuthTicket(s_NextTicket++);
        }
    }

    public static class SteamUserStats
    {
        const string FileName = "steam_achievements.txt";

        public static bool SetAchievement(string pchName)
        {
            List<string> unlocked = Load();
            if (!unlocked.Contains(pchName))
            {
                unlocked.Add(pchName);
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllLines(Path.Combine(Application.persistentDataPath, FileName), unlocked.ToArray());
            }
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = Load().Contains(pchName);
            return true;
        }

        public static bool StoreStats() { return true; }

        static List<string> Load()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }
    }
}
