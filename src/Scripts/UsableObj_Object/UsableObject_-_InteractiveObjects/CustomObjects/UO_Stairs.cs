/*
 * Stair exit that ends the current floor and loads the next scene. When online and the floor still
 * has enemies while a player is dead, it only shows a warning and stops. Otherwise it saves
 * progress counters, picks the next scene from the current location and dungeon level, and finally
 * zeroes the saved per-floor flags named in tso__LIST. Condition lets a creature use the stairs
 * only if the base network check passes and, when online, its player is not marked Ready.
 */
using System.Collections;
using UnityEngine;
using Bolt;

/// <summary>
/// Используемый объект - Лестница.
/// </summary>
public class UO_Stairs : IUO
{
    /// <summary>
    /// Отключиться от сервера при входе в холл из скриптовых подземелий.
    /// </summary>
    public bool DisconnectPhotonOnUse = false;

    /// <summary>
    /// Optional; when assigned, its OnDestroyFunction runs before prefs are saved.
    /// </summary>
    public TempSavingManager TSM;
    public override void Initialize()
    {
        base.Initialize();
        // Caches this object's network controller into the inherited BoltController after base
        // initialization.
        BoltController = GetComponent<UsableObjectPhotonController>();
    }
    public override void OnUse()
    {
        // Leaving is blocked only when all of these hold: online, at least one player dead, floor
        // not cleared, not a static location, and more than one mob still listed. The warning
        // appears locally and is also sent as a network event; lang 0 picks the English text.
        if (BoltNetwork.IsConnected && GameManager.Instance.Players_Died().Count > 0 && !GameManager.Instance.floorWasCleared && !LobbyManager.CheckStaticLocation() && GameManager.Instance.mobsGo.Count > 1)
        {
            PopupTextManager.Instance.CreatePopupText_WorldPosition(transform.position,
                FileBasedPrefs.GetInt("lang", 0) == 0 ? "It is necessary to destroy all enemies" : "Необходимо зачистить этаж", Color.red, 1f);
            GlobalEventListener_Dungeon.SendEvent_ShowPopup(transform.position,
                FileBasedPrefs.GetInt("lang", 0) == 0 ? "It is necessary to destroy all enemies" : "Необходимо зачистить этаж", "", Color.red);
            return;
        }

        // Runs before any save or scene load, and only if the network manager exists.
        if (DungeonNetworkManager.Instance)
            DungeonNetworkManager.Instance.ChangeDungState(false);

        GameManager GM = GameManager.Instance;
        GM.DestroyAllItems();
        bool showLoad = true;
        if (TSM != null)
            TSM.OnDestroyFunction();

        FileBasedPrefs.DeleteKey("SeedJSON");
        GM.SavePrefs();
        // Example: with Endless 0 on catacombs level 3, realDeep goes up by 1; with Endless 0 on
        // level exactly 5, or when leaving a shop or ambush, it stays as it is.
        if ((PlayerPrefs.GetInt("Endless") != 0 || GM.curDungLvl != 5) && GM.location != Locations._shop && GM.location != Locations._ambush) //Если не переход к боссу и не магазин или засада, увеличиваем реальную глубину в прогрессе
            FileBasedPrefs.SetInt("realDeep", FileBasedPrefs.GetInt("realDeep", 0) + 1);
        FileBasedPrefs.SetInt("FirstAwake", 1);
        // Skipped in shop, ambush and treasury; elsewhere the achievement unlocks only when Steam
        // is initialized and no Container remains in the scene.
        if (GM.location != Locations._shop && GM.location != Locations._ambush && GM.location != Locations._treasury)
        {
            if (SteamManager.Initialized && FindObjectsOfType<Container>().Length == 0)
                SteamStatsAndAchievements.UnlockAchievement("CgkIzsr18IICEAIQEw");
        }
        // Consecutive-clear streak: two cleared floors followed by an uncleared one give 1, 2,
        // then 0.
        if (FileBasedPrefs.GetInt("thisIsClear", 0) == 1 || GM.mobsCount == 0)
            FileBasedPrefs.SetInt("clearsList", FileBasedPrefs.GetInt("clearsList", 0) + 1);
        else
            FileBasedPrefs.SetInt("clearsList", 0);
        // The tutorial goes to catacombs through a coroutine instead of a direct load; showLoad
        // stays true, so the tso reset below still runs.
        if (GM.location == Locations.tutorial)
        {
            FileBasedPrefs.SetInt("tutorialComplete", 1);
            PassiveSkillsUI.Instance.ShowUI();
            StartCoroutine(LoadAfterPause("floor_catacombs"));
        }
        else
        {
            switch (GM.location)
            {
                case Locations.catacombs:
                    // Outside endless play, leaving level 5 or deeper goes to the boss: curDeep
                    // restarts at 1 and the boss flag is raised only if still 0. Example: level 3
                    // sets curDeep 4 and reloads catacombs, while level 5 loads the boss scene.
                    if (GM.curDungLvl >= 5 && PlayerPrefs.GetInt("Endless") != 1)
                    {
                        FileBasedPrefs.SetInt("clearFloors", 0);
                        PlayerPrefs.SetInt("curDeep", 1);
                        if (FileBasedPrefs.GetInt("catacombsBoss") == 0)
                            FileBasedPrefs.SetInt("catacombsBoss", 1);
                        MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
                        Fading.LoadScene("floor_catacombsBoss", false, true, false);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                        Fading.LoadScene("floor_catacombs", false, true, true);
                    }
                    break;
                case Locations.crypt:
                    PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_crypt", false, true, true);
                    break;
                // After the boss, curDeep is not changed, the prison and catacombsEndless flags
                // are raised if unset, and the prison scene loads.
                case Locations.catacombsBoss:
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
                    if (FileBasedPrefs.GetInt("prison") == 0)
                        FileBasedPrefs.SetInt("prison", 1);
                    if (FileBasedPrefs.GetInt("catacombsEndless") == 0)
                        FileBasedPrefs.SetInt("catacombsEndless", 1);
                    Fading.LoadScene("floor_prison", true, true, true);
                    break;
                case Locations.prison:
                    if (GM.curDungLvl >= 5 && PlayerPrefs.GetInt("Endless") != 1)
                    {
                        FileBasedPrefs.SetInt("clearFloors", 0);
                        MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
                        PlayerPrefs.SetInt("curDeep", 1);
                        if (FileBasedPrefs.GetInt("prisonBoss") == 0)
                            FileBasedPrefs.SetInt("prisonBoss", 1);
                        Fading.LoadScene("floor_prisonBoss", false, true, false);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                        Fading.LoadScene("floor_prison", false, true, true);
                    }
                    break;
                case Locations.prisonBoss:
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
                    // Tomb is unlocked only when neither tomb nor tombEndless has been set yet.
                    if (FileBasedPrefs.GetInt("tomb") == 0 && FileBasedPrefs.GetInt("tombEndless") == 0)
                        FileBasedPrefs.SetInt("tomb", 1);
                    if (FileBasedPrefs.GetInt("prisonEndless") == 0)
                        FileBasedPrefs.SetInt("prisonEndless", 1);
                    Fading.LoadScene("floor_waterDung", true, true, true);
                    break;
                case Locations.tomb:
                    PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_tomb", false, true, true);
                    break;
                case Locations.waterDung:
                    // Same level 5 boss rule as catacombs, without a music change here.
                    if (GM.curDungLvl >= 5 && PlayerPrefs.GetInt("Endless") != 1)
                    {
                        FileBasedPrefs.SetInt("clearFloors", 0);
                        PlayerPrefs.SetInt("curDeep", 1);
                        if (FileBasedPrefs.GetInt("waterDungBoss") == 0)
                            FileBasedPrefs.SetInt("waterDungBoss", 1);
                        Fading.LoadScene("floor_waterDungBoss", false, true, false);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                        Fading.LoadScene("floor_waterDung", false, true, true);
                    }
                    break;
                // Raises ruins only if neither ruins nor ruinsEndless is set, raises
                // waterDungEndless if unset, then loads the ruins scene.
                case Locations.waterDungBoss:
                    FileBasedPrefs.SetInt("clearFloors", 0);
                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
                    if (FileBasedPrefs.GetInt("ruins") == 0 && FileBasedPrefs.GetInt("ruinsEndless") == 0)
                        FileBasedPrefs.SetInt("ruins", 1);
                    if (FileBasedPrefs.GetInt("waterDungEndless") == 0)
                        FileBasedPrefs.SetInt("waterDungEndless", 1);
                    Fading.LoadScene("floor_ruins", false, true, true);
                    break;
                case Locations.ruins:
                    // Here level 5 leads to no boss. curDeep still advances, the unlock flags are
                    // raised and Endless is set to 1, so later floors take the else branch and
                    // realDeep keeps growing even at level 5. Example: level 5 becomes curDeep 6
                    // and ruins reloads.
                    if (GM.curDungLvl >= 5 && PlayerPrefs.GetInt("Endless") != 1)
                    {
                        PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                        FileBasedPrefs.SetInt("clearFloors", 0);
                        if (FileBasedPrefs.GetInt("altarOfLight") == 0)
                            FileBasedPrefs.SetInt("altarOfLight", 1);
                        if (FileBasedPrefs.GetInt("ruinsEndless") == 0)
                            FileBasedPrefs.SetInt("ruinsEndless", 1);
                        PlayerPrefs.SetInt("Endless", 1);
                        Fading.LoadScene("floor_ruins", false, true, true);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                        Fading.LoadScene("floor_ruins", false, true, true);
                    }
                    break;
                case Locations.dirtDung:
                    PlayerPrefs.SetInt("curDeep", GM.curDungLvl + 1);
                    Fading.LoadScene("floor_dirtDung", false, true, true);
                    break;
                case Locations._shop:
                case Locations._ambush:
                case Locations._treasury:
                    // Returns to the remembered scene and consumes the key; showLoad is cleared
                    // only on this path, so the tso reset is skipped. Without the key, the scene
                    // named in the saved loc string loads and the reset still runs.
                    if (PlayerPrefs.HasKey("prevLocation"))
                    {
                        Fading.LoadScene(PlayerPrefs.GetString("prevLocation"), false, true, true);
                        PlayerPrefs.DeleteKey("prevLocation");
                        showLoad = false;
                    }
                    else
                        Fading.LoadScene(FileBasedPrefs.GetString("loc"), false, true, true);
                    break;
            }
        }
        // Reset on every use that gets past the enemy check.
        PlayerPrefs.SetInt("helloFromGates", 0);
        if (showLoad)
        {
            // tso__LIST holds colon-separated names; for "a:b" it zeroes tso_a and tso_b, then
            // removes the list so the next use starts empty.
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("tso__LIST")))
            {
                foreach (string s in PlayerPrefs.GetString("tso__LIST").Split(':'))
                    PlayerPrefs.SetInt("tso_" + s, 0);

                PlayerPrefs.DeleteKey("tso__LIST");
            }
        }
    }
    public override bool Condition(Creature t)
    {
        // When online, the creature needs a CharacterPhotonController whose player state is not
        // Ready; offline only the base network check counts.
        return NetworkCondition(t) && (!BoltNetwork.IsConnected || !(t.GetComponent<CharacterPhotonController>().PlayerInfo.state.Ready));
    }
    IEnumerator LoadAfterPause(string location)
    {
        // Time scale is set to 0 only when there is no GameManager or it reports no connection;
        // the use sound comes from the UsableObject on this object and plays before the scene
        // load.
        if (GameManager.Instance == null || !GameManager.Instance.isConnected)
            Time.timeScale = 0;

        yield return new WaitForSeconds(0.2f);
        SFXController.Instance.PlaySFX(GetComponent<UsableObject>().SFX_OnUse);
        Fading.LoadScene(location, false, true, true);
    }
}
