// Stand-in for LapinerTools.uMyGUI popups (uMyGUI): a popup manager that shows and hides popups by name.
using System.Collections.Generic;
using LapinerTools.Steam.UI;
using UnityEngine;

namespace LapinerTools.uMyGUI
{
    public class uMyGUI_Popup : MonoBehaviour
    {
        public bool IsShown { get { return gameObject.activeSelf; } }

        public virtual void Show() { gameObject.SetActive(true); }

        public virtual void Hide() { gameObject.SetActive(false); }
    }

    public class uMyGUI_PopupManager : MonoBehaviour
    {
        static uMyGUI_PopupManager s_Instance;

        /// <summary>Popup prefabs by name, as set in the scene (names[i] shows prefabs[i]).</summary>
        public string[] m_popupNames = new string[0];
        public uMyGUI_Popup[] m_popupPrefabs = new uMyGUI_Popup[0];

        readonly Dictionary<string, uMyGUI_Popup> m_Made = new Dictionary<string, uMyGUI_Popup>();

        public static uMyGUI_PopupManager Instance
        {
            get
            {
                if (!s_Instance) s_Instance = FindObjectOfType<uMyGUI_PopupManager>();
                if (!s_Instance) s_Instance = new GameObject("uMyGUI_PopupManager").AddComponent<uMyGUI_PopupManager>();
                return s_Instance;
            }
        }

        public uMyGUI_Popup ShowPopup(string name)
        {
            uMyGUI_Popup popup;
            if (!m_Made.TryGetValue(name, out popup) || !popup)
            {
                int i = System.Array.IndexOf(m_popupNames, name);
                if (i >= 0 && i < m_popupPrefabs.Length && m_popupPrefabs[i]) popup = Instantiate(m_popupPrefabs[i], transform);
                else
                {
                    // no prefab set for it: the popups the game names are made plain
                    GameObject go = new GameObject("popup_" + name);
                    go.transform.SetParent(transform, false);
                    popup = name == "steam_leaderboard" ? go.AddComponent<SteamLeaderboardsPopup>() : go.AddComponent<uMyGUI_Popup>();
                }
                m_Made[name] = popup;
            }
            popup.Show();
            return popup;
        }

        public bool HidePopup(string name)
        {
            uMyGUI_Popup popup;
            if (!m_Made.TryGetValue(name, out popup) || !popup || !popup.IsShown) return false;
            popup.Hide();
            return true;
        }

        public bool IsPopupShown { get { foreach (uMyGUI_Popup p in m_Made.Values) if (p && p.IsShown) return true; return false; } }
    }
}
