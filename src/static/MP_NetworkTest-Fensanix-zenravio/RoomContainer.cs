/*
 * Fills one row of the session browser from a UdpSession and its RoomProtocolToken. Initialize
 * stores the session references and calls UpdateValues. UpdateValues repaints the title, host
 * class and levels, floor, location, lock and capacity. JoinRoom passes the stored session to the
 * connect manager.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Crosstales.BWF;
using Crosstales.BWF.Model;
using UdpKit;

public class RoomContainer : MonoBehaviour
{
    public Text number;
    public Text title;
    public Text lvl;
    public Text places;
    public Text defFloor;
    public Text locationTxt;
    public Image charIcon;
    public Image lockIcon;
    public Button join;

    public string session_id;
    public UdpSession session;
    public void Initialize(int index, UdpKit.UdpSession session, string session_id, RoomProtocolToken token)
    {
        // An empty room title falls back to one built from the host's nickname; a custom title
        // goes through the word filter first.
        if (string.IsNullOrEmpty(token.roomTitle))
            title.text = NetworkConnectManager.Instance.GetOtherPlayerRoomTitle(token.hostNickname);
        else
            title.text = Crosstales.BWF.BWFManager.ReplaceAll(token.roomTitle);
        number.text = index.ToString();
        // The session must be stored before UpdateValues runs, because UpdateValues reads its
        // connection count.
        this.session_id = session_id;
        this.session = session;

        UpdateValues(token);
    }

    public void UpdateValues(RoomProtocolToken token)
    {
        if (string.IsNullOrEmpty(token.roomTitle))
            title.text = NetworkConnectManager.Instance.GetOtherPlayerRoomTitle(token.hostNickname);
        else
            title.text = Crosstales.BWF.BWFManager.ReplaceAll(token.roomTitle);
        if (token.hostClassIndex >= 0 && token.hostClassIndex < NetworkConnectManager.Instance.charIcons.Count())
            charIcon.sprite = NetworkConnectManager.Instance.charIcons[token.hostClassIndex];
        lvl.text = token.hostLvlBase.ToString() + "/" + token.hostLvlCharacter.ToString();
        defFloor.text = token.startFloor.ToString();

        // An index outside the locations list clears the text.
        if (token.locationIndex >= 0 && token.locationIndex < WorldManager.Instance.locationsList.Count())
            locationTxt.text = WorldManager.Instance.locationsList[token.locationIndex].Name;
        else
            locationTxt.text = "";

        // The lock icon's parent is shown whenever the token carries any password.
        lockIcon.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(token.password));

        // Capacity is fixed at two: one connection shows "1/2" with the join button visible, and
        // two connections hide it.
        places.text = session.ConnectionsCurrent.ToString() + "/2";
        join.gameObject.SetActive(session.ConnectionsCurrent < 2);

        // Join is enabled only when the token's version string equals the stored version, or the
        // shown default when none is stored. An empty token version always counts as a mismatch
        // and is displayed as that default.
        if (!string.IsNullOrEmpty(token.gameVersion) && string.Equals(token.gameVersion, FileBasedPrefs.GetString("version", "1.28")))
        {
            join.interactable = true;
            if (FileBasedPrefs.GetInt("lang", 0) == 0)
            {
                join.GetComponentInChildren<Text>().fontSize = 24;
                join.GetComponentInChildren<Text>().text = "JOIN";
            }
            else
            {
                join.GetComponentInChildren<Text>().fontSize = 20;
                join.GetComponentInChildren<Text>().text = "Присоединиться";
            }
        }
        else
        {
            join.interactable = false;
            join.GetComponentInChildren<Text>().fontSize = 20;
            join.GetComponentInChildren<Text>().text = "<color=red>" + ((FileBasedPrefs.GetInt("lang", 0) == 0) ? "Improper version" : "Неподходящая версия") + " (" + ((string.IsNullOrEmpty(token.gameVersion)) ? "1.28" : token.gameVersion) + ")</color>";

        }
    }


    public void JoinRoom()
    {
        NetworkConnectManager.Instance.Btn_JoinSession(session, session_id);
    }
}
