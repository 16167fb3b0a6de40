/*
 * During Awake, on a single-player game or the host, shows the trader objects if the saved
 * "bld_trader" flag is nonzero; otherwise shows the fallback object.
 */
using UnityEngine;

public class LocationManager_Camp : MonoBehaviour
{
    public GameObject[] TraderObjs;

    public GameObject Trader_ifDisabled;

    public void Awake()
    {
        // Connected clients skip this check, so their objects keep their scene state.
        if(!BoltNetwork.IsConnected || BoltNetwork.IsServer)
        {
            CheckTrader(FileBasedPrefs.GetInt("bld_trader", 0) != 0);
        }
    }

    public void CheckTrader(bool enable)
    {
        foreach (GameObject trader in TraderObjs)
        {
            // Null slots in TraderObjs are skipped rather than throwing.
            if(trader != null)
            {
                trader.SetActive(enable);
            }
        }
        if(Trader_ifDisabled != null)
        {
            Trader_ifDisabled.SetActive(!enable);
        }
    }
}
