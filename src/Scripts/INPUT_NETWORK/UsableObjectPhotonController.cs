/*
 * Puts a usable object on the network and relays its use to each peer that receives the event. On
 * Start the server attaches the object or re-spawns it from its SavingObject resource path, while
 * clients destroy any copy that is not already an attached entity. One CustomBool state value
 * carries either a door's needKey or a torch's active flag: the owner writes it on attach, and
 * other peers read it and keep following it through a callback. SendEvent_UO raises Event_OnUseUO.
 * OnEvent handles stairs first, then uses whoCanUse to choose between the component's disable
 * handling and a normal OnUseRPC.
 */
using UnityEngine;
using Bolt;
using System;

public class UsableObjectPhotonController : EntityEventListener<IUsableObjectState>
{

    [HideInInspector]
    public UsableObject customUO;
    public bool instantiateOnStart;
    public WhoCanUse whoCanUse;
    /// <summary>
    /// OnlyServer blocks non-server peers, OnlyClient blocks non-client peers, and OnlyUser blocks
    /// events this peer did not raise itself.
    /// </summary>
    public enum WhoCanUse { All, OnlyServer, OnlyClient, OnlyUser};
    void Start()
    {
        if (BoltNetwork.IsConnected)
        {
            if (BoltNetwork.IsServer)
            {
                if (entity == null || !entity.IsAttached)
                {
                    if (instantiateOnStart)
                    {
                        if (GetComponent<SavingObject>())
                        {
                            if (BoltNetwork.IsServer)
                            {
                                string[] sPath = GetComponent<SavingObject>().path.Split('/');
                                BoltNetwork.Instantiate(Resources.Load<GameObject>(GetComponent<SavingObject>().path) ?? Resources.Load<GameObject>(sPath[sPath.Length - 1]), transform.position, transform.rotation);
                            }
                            Destroy(gameObject);
                            return;
                        }
                    }
                    else
                        BoltNetwork.Attach(gameObject);
                }
            }
            else
            {
                // Clients keep only entities that the server has spawned or attached.
                if (entity == null || !entity.IsAttached)
                    Destroy(gameObject);
            }
        }
    }

    public override void Attached()
    {
        base.Attached();

        state.AddCallback("CustomBool", UpdateCustomBool);

        // Door is checked before torch; any other IUO leaves CustomBool untouched.
        if (GetComponent<IUO>() && GetComponent<IUO>() is UO_Door)
            if (entity.IsOwner)
                state.CustomBool = GetComponent<UO_Door>().needKey;
            else
                GetComponent<UO_Door>().needKey = state.CustomBool;
        else
        if (GetComponent<IUO>() && GetComponent<IUO>() is UO_Torch)
            if (entity.IsOwner)
                state.CustomBool = GetComponent<UO_Torch>().active;
            else
                GetComponent<UO_Torch>().active = state.CustomBool;
    }

    public void UpdateCustomBool()
    {
        if (GetComponent<IUO>() && GetComponent<IUO>() is UO_Door)
            GetComponent<UO_Door>().needKey = state.CustomBool;
        else
        if (GetComponent<IUO>() && GetComponent<IUO>() is UO_Torch)
            GetComponent<UO_Torch>().Initialize(state.CustomBool);
    }

    public void SendEvent_UO()//вызов для клиентов
    {
        Debug.Log("UsableObjectPhotonController (" + gameObject.name + "): SendEvent_UO()");
        Event_OnUseUO.Create(entity).Send();
    }

    public override void OnEvent(Event_OnUseUO evnt)
    {
            // The owner flips the torch flag before anything else, so later torch handling on the
            // owner reads the toggled value.
            if (entity.IsOwner)
            {
                if ((customUO ?? GetComponent<UsableObject>()).GetComponent<IUO>() is UO_Torch)
                    state.CustomBool = !state.CustomBool;
            }

        if ((customUO ?? GetComponent<UsableObject>()).GetComponent<UO_Stairs>())
        {
            // Stairs are blocked only when all four conditions hold: some player has died, the
            // floor is not flagged as cleared, more than one mob remains, and the location is not
            // static. With one mob left, the floor can be changed.
            if (GameManager.Instance.Players_Died().Count > 0 && !GameManager.Instance.floorWasCleared && GameManager.Instance.mobsGo.Count > 1 && !LobbyManager.CheckStaticLocation())
                PopupTextManager.Instance.CreatePopupText_WorldPosition(transform.position, ((FileBasedPrefs.GetInt("lang", 0) == 0) ? "It is necessary to destroy all enemies" : "Необходимо зачистить этаж"), Color.red, 1f);
            else
            {
                // Only the peer that raised the event presses the button. Clients then stop, and
                // only the server advances the floor.
                if (evnt.FromSelf)
                  GameManager.Instance.UseCustomButton();
                if (BoltNetwork.IsClient)
                    return;
                else
                if (BoltNetwork.IsServer)
                    DungeonNetworkManager.Instance.NextFloor();
            }

            return;
        }
        // Each clause pairs a setting with the peer it excludes. A blocked peer runs the disable
        // variant of the first matching component, in the order listed, while an allowed peer runs
        // OnUseRPC.
        if (whoCanUse == WhoCanUse.OnlyServer && !BoltNetwork.IsServer ||
            whoCanUse == WhoCanUse.OnlyClient && !BoltNetwork.IsClient ||
            whoCanUse == WhoCanUse.OnlyUser && !evnt.FromSelf)
        {
            if ((customUO ?? GetComponent<UsableObject>()).GetComponent<UO_Altar>())
                (customUO ?? GetComponent<UsableObject>()).GetComponent<UO_Altar>().DisableIUO();
            else
            if ((customUO ?? GetComponent<UsableObject>()).GetComponent<UO_ActivateComponent>())
                (customUO ?? GetComponent<UsableObject>()).GetComponent<UO_ActivateComponent>().OnUseDisable();
            else
            if ((customUO ?? GetComponent<UsableObject>()).GetComponent<UO_AnimationLegacy>())
                (customUO ?? GetComponent<UsableObject>()).GetComponent<UO_AnimationLegacy>().OnUseDisable();
            else
            if ((customUO ?? GetComponent<UsableObject>()).GetComponent<UO_AltarSpawnCreature>())
                    (customUO ?? GetComponent<UsableObject>()).GetComponent<UO_AltarSpawnCreature>().DisableIUO();
            else
            if ((customUO ?? GetComponent<UsableObject>()).GetComponent<UO_Stairs>())
            {
                Fading.Instance.StartCoroutine(Fading.Instance.FadeToBlack_Simple());
            }
            else
            if ((customUO ?? GetComponent<UsableObject>()).GetComponent<UO_Torch>())
            {
                // A lit torch is re-initialized as lit. An unlit one is removed from the local
                // player's items if that player is its target, then disabled.
                if (state.CustomBool)
                    (customUO ?? GetComponent<UsableObject>()).GetComponent<UO_Torch>().Initialize(true);
                else
                {
                    if (GameManager.Instance)
                    {
                        if ((customUO ?? GetComponent<UsableObject>()).GetComponent<UO_Torch>().target == GameManager.Instance.Player_Mine(true))
                        {
                            GameManager.Instance.Player_Mine(true).RemoveItem((customUO ?? GetComponent<UsableObject>()).GetComponent<UO_Torch>().torchItem);
                        }
                    }

                    (customUO ?? GetComponent<UsableObject>()).GetComponent<UO_Torch>().OnUseDisable();
                }
            }
        }

        else
            (customUO ?? GetComponent<UsableObject>()).OnUseRPC();
    }
}
