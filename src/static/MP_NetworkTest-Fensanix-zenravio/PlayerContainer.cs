/*
 * Drives one player slot in the lobby list. Initialize either fills the slot from a player's
 * BoltEntity and links that LobbyPlayer back to it, or shows an empty slot as open or closed with
 * the matching lock button. The colour dropdown is fetched once. For the local player's own slot
 * it is moved under a dummy-room child chosen by the slot index, which is why OnDestroy removes it
 * explicitly. ChangeReadyState repaints the ready icon, and KickPlayer forwards a kick request
 * only on the server.
 */
using System.Linq;
using UnityEngine.UI;
using I2.Loc;
using UdpKit;
using UnityEngine;

public class PlayerContainer : MonoBehaviour
{
    public LocalizedString strOpened = "UI/Opened";
    public LocalizedString strClosed = "UI/Closed";
    public LocalizedString strReady = "UI/Ready";
    public LocalizedString strNotReady = "UI/NotReady";

    public LobbyPlayer lobbyPlayer;
    public Text Title;
    public Text lvl_Base;
    public Text lvl;
    public Button btn_kick;
    public Button btn_lock;
    public Button btn_unlock;
    public Image charIcon;
    public Image readyIcon;
    public bool initialized;
    public CustomDropdown choseColorDD;

    public void Initialize(BoltEntity playerInfo,  int index, bool isMine = false, bool isServer = false)
    {
        // A non-null player with a negative index takes the empty branch. The initialized flag set
        // below depends only on playerInfo, not on which branch ran.
        if (playerInfo != null && index >= 0)
        {
            lobbyPlayer = playerInfo.GetComponent<LobbyPlayer>();
            lobbyPlayer.PC = this;
            btn_lock.gameObject.SetActive(false);
            btn_unlock.gameObject.SetActive(false);
            charIcon.gameObject.SetActive(true);
            // A class index out of range leaves the previous sprite in place.
            if (lobbyPlayer.state.ClassIndex >= 0 && lobbyPlayer.state.ClassIndex < NetworkConnectManager.Instance.charIcons.Count())
                charIcon.sprite = NetworkConnectManager.Instance.charIcons[lobbyPlayer.state.ClassIndex];
            GetComponent<Image>().color = isMine ? new Color(0.6f, 0.6f, 0.6f, 0.5f) : new Color(0.35f, 0.35f, 0.35f, 0.5f);
            Title.color = isMine ? new Color(0.85f, 0.47f, 0.05f, 1f) : Color.white;
            // Kick appears only on the server and only for attached entities the server does not
            // own, so the host cannot kick itself.
            btn_kick.gameObject.SetActive(lobbyPlayer.entity.IsAttached && !lobbyPlayer.entity.IsOwner && BoltNetwork.IsServer);
        }
        else
        {
            Debug.Log("PlayerContainer initialized: player is null");
            lvl_Base.text = "";
            lvl.text = "";
            btn_kick.gameObject.SetActive(false);
            charIcon.gameObject.SetActive(false);
            // Index -1 marks a closed slot that offers unlock; any other index on an empty slot
            // means open and offers lock.
            if (index == -1)
            {
                Title.text = "- " + strClosed + " - ";
                GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.75f);
                btn_lock.gameObject.SetActive(false);
                btn_unlock.gameObject.SetActive(true);
            }
            else
            {
                Title.text = "- " + strOpened + " - ";
                GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.52f);
                btn_lock.gameObject.SetActive(true);
                btn_unlock.gameObject.SetActive(false);
            }
            Title.text = Title.text.ToUpper();
        }
        if (!choseColorDD)
        {
            choseColorDD = GetComponentInChildren<CustomDropdown>();
            choseColorDD.PC = this;
        }
        // The false argument keeps local rather than world values, and the next line then zeroes
        // only the local y.
        choseColorDD.transform.SetParent((isMine && index >= 0) ? NetworkConnectManager.Instance.rootOfDummiesInRoom.GetChild(index) : transform, false);
        choseColorDD.transform.localPosition = new Vector3(choseColorDD.transform.localPosition.x, 0);
        if (lobbyPlayer)
            choseColorDD.GetComponent<Button>().interactable = lobbyPlayer.entity.IsAttached && lobbyPlayer.entity.IsControllerOrOwner;

        initialized = playerInfo != null;
    }

    public void ChangeReadyState(bool ready)
    {
        readyIcon.sprite = ((ready) ? NetworkConnectManager.Instance.iconReady : NetworkConnectManager.Instance.iconNotReady);
        readyIcon.color = ((ready) ? Color.green : Color.red);

        // Only a client's own player also updates the start button's text and icon; the server
        // changes only the slot icon.
        if (BoltNetwork.IsClient)
        {
            if (lobbyPlayer.entity.IsOwner)
            {
                NetworkConnectManager.Instance.startButton_clientText.text = ((ready) ? strReady : strNotReady).ToString().ToUpper();
                NetworkConnectManager.Instance.startButton_icon.sprite = ((ready) ? NetworkConnectManager.Instance.iconReady : NetworkConnectManager.Instance.iconNotReady);
                NetworkConnectManager.Instance.startButton_icon.color = ((ready) ? Color.green : Color.red);
            }

        }
    }

    private void OnDestroy()
    {
        // The dropdown may live under another parent, so without this it would survive the
        // destruction of this container.
        if (choseColorDD)
            Destroy(choseColorDD.gameObject);
    }

    public void SelectColor(int colorIndex, bool useNormalize = true)
    {
        // Negative indexes are ignored.
        if (colorIndex < 0)
            return;
        (choseColorDD ?? GetComponentInChildren<CustomDropdown>()).SelectItem(colorIndex, useNormalize);
    }

    public void KickPlayer()
    {
        if (BoltNetwork.IsServer)
            NetworkConnectManager.Instance.AskKickPlayer(lobbyPlayer);
    }
}
