/*
 * Runs a scripted combat tutorial as a linear state machine over the States enum. ChangeState
 * performs one-time entry actions for each state: it toggles HUD elements and masks, opens doors,
 * sets the quest text and the mentor's dialogue index. Update and FixedUpdate then poll input, the
 * inventory, the player's weapon, the dummy's HP and the rat lists, and call ChangeState once the
 * current goal is met. Public methods such as MentorDropAxe, KillRats, ShowBoss, StartBattle and
 * EndBattle are entry points called from outside this class, and EndOfTutorial steps to the next
 * enum value. The "lang" pref selects English text when it is 0 and Russian text otherwise.
 */
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Subclass of ScriptManager; its only override is EndOfTutorial, which advances the tutorial by
/// one state.
/// </summary>
public class LocationManager_TutorialLight : ScriptManager
{
    [Header("Data")]
    public AudioClip messageSound;

    [Header("UI objects")]
    public GameObject Stick;
    public GameObject AtckSpd;
    public GameObject AtckStr;
    public GameObject AtckSpec;

    public GameObject AtckSpd2;
    public GameObject AtckStr2;
    public GameObject AtckSpec2;

    public GameObject StatsAndInv;

    public GameObject StickMask;
    public GameObject SkillsMask;
    public GameObject StatsAndInvMask;
    public GameObject RightUpMask;
    public GameObject knobMask;

    public GameObject RightPanelHand;

    public GameObject BossStats;
    /// <summary>
    /// In KillBossProcess every image here gets the same fill ratio, HP_cur / HP_max of the boss.
    /// </summary>
    public Image[] BossStatesHPs;
    public Text BossStatesName;

    public Text QuestText;
    public RectTransform StatsHeader;

    /// <summary>
    /// Each object listed here is deactivated once in Start and never reactivated by this class.
    /// </summary>
    public GameObject[] DISABLE_ME;

    [Header("Scene objects")]
    public NPC Mentor;
    public Creature Dummy;
    public UO_Door door;
    public UO_Door door2;
    public UO_Door door3;
    public UO_Door door4;
    public UO_Door door5;
    public Container chestWithShield;
    public GameObject EnableBoss;
    public GameObject DisableBoss;


    public GameObject Spawners;

    public Mob Boss;

    [Header("Other objects")]
    public GameObject AxeDrop;
    public SO_Item AxeItem;
    /// <summary>
    /// Rats and Rats2 are pruned in place by ListNormalize each physics step of their kill state;
    /// the state advances when the list becomes empty.
    /// </summary>
    public List<GameObject> Rats;
    public List<GameObject> Rats2;

    /// <summary>
    /// Members that have an AIController are frozen in KillBossStart, then released in
    /// KillBossProcess and registered in GameManager's mob lists.
    /// </summary>
    public List<GameObject> BossSquad;

    public UIArrowToTarget arrow;
    public GameObject MentorHelpTable;

    [Header("Tutorial's mask positions")]
    public Vector2 posShowInventory;
    public Vector2 posSelectAxe;
    public Vector2 posEquipAxe;

    /// <summary>
    /// ShowTutorialKnob reads only indices 0 to 2, so the array needs at least three entries.
    /// </summary>
    public GameObject[] knobObjects;

    /// <summary>
    /// Player move speed restored after each state that freezes the player by setting speed_move to
    /// 0.
    /// </summary>
    private float defSpeed = 7.5f;

    private TutorialNew tutorial;
    private GameManager GM;

    private UO_Dialogue UO;

    private SFXController SFX;

    /// <summary>
    /// Declaration order matters because EndOfTutorial computes state + 1; for example, ending
    /// EquipAxeShowInventory leads to EquipAxeSelectAxe. _default is the starting value, so that
    /// the first ChangeState(Initialize) is not rejected as a repeat.
    /// </summary>
    public enum States
    {
        Initialize,
        MoveToMe,
        FightLightStrike,
        ReturnAfterLightStrike,
        GiveAxe,
        EquipAxeShowInventory,
        EquipAxeSelectAxe,
        EquipAxeEquip,
        KillMobs,
        KillThisRats,
        KillRatsDONE,
        KillThemAll2,
        TalkWithMentor2,
        TalkWithMentorRunSuccess,
        KillBossStart,
        KillBossProcess,
        RUN,
        END,
        _default
    }

    public States state = States._default;

    /// <summary>
    /// These are static, so they are shared across instances. Awake resets all three to false, and
    /// each one is set to true in the state that teaches that attack.
    /// </summary>
    public static bool CanUse_AttackSpd = true;
    public static bool CanUse_AttackSpec = true;
    public static bool CanUse_AttackStr = true;

    Transform stairs;

    /// <summary>
    /// Caches scene references before Start runs. Mentor must already be assigned, because its
    /// UO_Dialogue is read here. The help table stays hidden until TeleportMentor_1 shows it, and
    /// the curChar pref is forced to 0.
    /// </summary>
    void Awake()
    {
        state = States._default;
        tutorial = FindObjectOfType<TutorialNew>();
        GM = FindObjectOfType<GameManager>();
        UO = Mentor.GetComponent<UO_Dialogue>();
        arrow = FindObjectOfType<UIArrowToTarget>();

        MentorHelpTable.SetActive(false);

        FileBasedPrefs.SetInt("curChar", 0);

        CanUse_AttackSpd = false;
        CanUse_AttackSpec = false;
        CanUse_AttackStr = false;
    }

    /// <summary>
    /// Runs as a coroutine, so Initialize executes first and the inventory is cleared only after
    /// the player exists.
    /// </summary>
    IEnumerator Start()
    {
        ChangeState(States.Initialize);

        foreach (GameObject g in DISABLE_ME)
        {
            g.SetActive(false);
        }

        // Polls once per physics step until both the GameManager instance and the local player are
        // available; otherwise the inventory access below would have nothing to act on.
        while (GameManager.Instance == null || GameManager.Instance.Player_Mine(true) == null)
        {
            yield return new WaitForFixedUpdate();
        }
        //Убираем базовые предметы в рюкзаке
        GameManager.Instance.Player_Mine(true).inventory.Clear();
    }

    /// <summary>
    /// wsad is raised by InvokeIfPlayerDontMove, canMeRun by YouCanRUN on PC or gamepad, and
    /// RunTutorial by ShowRightPanelHand on other input types. hideTutoriRun makes
    /// RequestMessage(true) fire only once.
    /// </summary>
    bool wsad = false;
    bool canMeRun = false;
    bool RunTutorial = false;
    bool hideTutoriRun = false;
    /// <summary>
    /// Each frame, handles the sprint hints and the inventory-driven states that depend on
    /// per-frame UI selection and key presses.
    /// </summary>
    void Update()
    {
        // The sprint hint hides only when Run is held while the player has a nonzero direction.
        // The touch branch below is checked only while canMeRun is false.
        if (canMeRun)
        {
            if (KeyBinding.Instance.playerActions.Run.IsPressed && GM.Player_Mine(true).Direction != Vector2.zero)
            {
                tutorial.HideTutorialMessage();
                canMeRun = false;
            }
        }
        else if (RunTutorial)
        {
            // On the touch path the hand hint stays up until the right panel is pressed and the
            // player is also moving.
            if (RightPanel.Instance.panelPress)
            {
                if (!hideTutoriRun)
                {
                    tutorial.RequestMessage(true);
                    hideTutoriRun = true;
                }
                if (GM.Player_Mine(true).Direction != Vector2.zero)
                {
                    RightPanelHand.SetActive(false);
                    RunTutorial = false;
                }
            }
        }

        if (state == States.EquipAxeShowInventory)
        {
            // Runs every frame while the inventory screen is open in this state. It restores
            // timeScale to 1 and pins the selection to slot 0, but it does not change state
            // itself.
            if (GM.screenState == GameManager.ScreenStates.INVENTORY)
            {
                Time.timeScale = 1f;
                tutorial.RequestMessage(true);
                GameManager.Instance.Inventory.selectedIndex = 0;
            }
        }
        else if (state == States.EquipAxeSelectAxe)
        {
            // EquipAxeSelectAxe has already swapped the axe into slot 0, so a selection of 0 means
            // the axe is selected.
            if (GameManager.Instance.Inventory.selectedIndex == 0)
            {
                ChangeState(States.EquipAxeEquip);
            }
        }
        else if (state == States.EquipAxeEquip)
        {
            // If the player selects another slot or the detail image closes, the code forces slot
            // 0 back and reopens its detail view, so only the axe can be equipped here.
            if (GameManager.Instance.Inventory.selectedIndex != 0 || !GameManager.Instance.Inventory.detImage.gameObject.activeInHierarchy)
            {
                GameManager.Instance.Inventory.selectedIndex = 0;
                GameManager.Instance.Inventory.OnSlotDown(0);
            }
            // The weapon is matched by Name rather than by reference, so any axe instance with the
            // same name counts.
            if (GM.Player_Mine(true).Weapon && GM.Player_Mine(true).Weapon.Name == AxeItem.Name)
            {
                GameManager.Instance.Inventory.butDrop.interactable = true;
                ChangeState(States.KillMobs);
            }
        }
        else if (state == States.KillBossProcess)
        {
            if (KeyBinding.Instance.playerActions.Attack_Str.WasPressed)
            {
                tutorial.HideTutorialMessage();
            }
            // An HP below 1 counts as the boss being dead. Otherwise the bars are refreshed; for
            // example, 30 of 120 HP gives a fill of 0.25.
            if (Boss.HP_cur < 1f)
            {
                ChangeState(States.RUN);
            }
            else
            {
                //Проверка состояния босса
                foreach (Image im in BossStatesHPs)
                {
                    im.fillAmount = Boss.HP_cur / Boss.HP_max;
                }
            }
        }
    }

    void FixedUpdate()
    {
        //Так надо не убирай
        if (GM.Player_Mine(true) && GM.Player_Mine(true).HP_cur <= 8f)
        {
            GM.HealMe();
        }

        // wsad becomes true only after the movement hint is shown, and the first nonzero direction
        // hides it again.
        if (wsad && state == States.MoveToMe)
        {
            if (GM.Player_Mine(true).Direction != Vector2.zero)
            {
                tutorial.HideTutorialMessage();
                wsad = false;
            }
        }
        else if (state == States.FightLightStrike)
        {
            // Advances after 9 points of damage in total; for example, with HP_max 50 the state
            // changes once HP_cur reaches 41 or less.
            if (Dummy.HP_cur <= (Dummy.HP_max - 9f))
            {
                tutorial.HideTutorialMessage();
                ChangeState(States.ReturnAfterLightStrike);
            }
        }
        else if (state == States.GiveAxe)
        {
            // Both pickup outcomes lead to EquipAxeShowInventory. If the axe was auto-wielded
            // instead of stored, EquipThisItemButton is run with a temporary selection index, and
            // the index is then reset to 0.
            if (GM.Player_Mine(true).InventoryContainsItem(AxeItem))
            {
                ChangeState(States.EquipAxeShowInventory);
            }
            else if (GM.Player_Mine(true).Weapon && GM.Player_Mine(true).Weapon.Name == AxeItem.Name) //если вдруг сам поднял
            {
                GameManager.Instance.Inventory.selectedIndex = -6;
                GM.Inventory.EquipThisItemButton();
                GameManager.Instance.Inventory.selectedIndex = 0;
                ChangeState(States.EquipAxeShowInventory);
            }
        }
        else if (state == States.KillThisRats)
        {
            // Destroyed or inactive rats are dropped first, so the arrow always points at a live
            // rat; an empty list clears the arrow and moves on.
            ListNormalize(ref Rats);
            if (Rats.Count > 0)
            {
                arrow.ChangeTarget(Rats[0].transform, false, 1.5f);
            }
            else
            {
                arrow.ChangeTarget(null, false, 1.5f);
                ChangeState(States.KillRatsDONE);
            }
        }
        else if (state == States.KillThemAll2)
        {
            if (KeyBinding.Instance.playerActions.Attack_Spec.WasPressed)
            {
                tutorial.HideTutorialMessage();
            }
            // Same pruning and arrow logic as KillThisRats; in addition, pressing the special
            // attack hides the shield hint.
            ListNormalize(ref Rats2);
            if (Rats2.Count > 0)
            {
                arrow.ChangeTarget(Rats2[0].transform, false, 1.5f);
            }
            else
            {
                arrow.ChangeTarget(null, false, 1.5f);

                ChangeState(States.TalkWithMentor2);
            }
        }
        else if (state == States.RUN)
        {
            // The mentor follows only while its squared distance to the player is above 3, which
            // is about 1.73 units; inside that range it stands still.
            Vector3 t = Mentor.transform.position - GM.Player_Mine(true).transform.position;
            float s = t.sqrMagnitude;
            if (s > 3f)
            {
                ((AIController)Mentor.ctrl).MoveMain(GM.Player_Mine(true).transform.position, s);
                Mentor.ctrl.Rotate(GM.Player_Mine(true).transform.position - Mentor.transform.position);
            }
        }
        else if (state == States.END)
        {
            // Once the mentor has no AI target it walks off; when it gets within 1 unit of the
            // stairs it is deactivated and the stairs sound plays. The stairs transform is looked
            // up once and cached in the field, which RUN also reads.
            if (Mentor.gameObject.activeInHierarchy)
            {
                if (!((AIController)Mentor.ctrl).HasTarget())
                {
                    if (!stairs) stairs = FindObjectOfType<UO_Stairs>().transform;
                    Vector3 t = Mentor.transform.position - stairs.position;
                    float s = t.sqrMagnitude;
                    if (s > 1f)
                    {
                        ((AIController)Mentor.ctrl).MoveMain(new Vector2(72.5f, 24.5f), s);
                        Mentor.ctrl.Rotate(stairs.transform.position - Mentor.transform.position);
                    }
                    else
                    {
                        Mentor.gameObject.SetActive(false);
                        SFXController.Instance.PlaySFX(GM.UseStairsSFX);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Iterates backward so that RemoveAt does not shift entries that have not been checked yet.
    /// Destroyed objects compare equal to null, and they are removed together with inactive ones;
    /// an empty list is left untouched.
    /// </summary>
    void ListNormalize(ref List<GameObject> list)
    {
        if (list.Count > 0)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] == null || !list[i].activeInHierarchy)
                {
                    list.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Returns early on the same state, so each state's entry actions run only once per transition.
    /// </summary>
    public void ChangeState(States s)
    {
        if (state == s) return;
        state = s;
        switch (state)
        {
            case States.Initialize:
                //Start
                if (FileBasedPrefs.GetInt("lang", 0) == 0)
                {
                    tutorial.ShowMessage(new string[] { "Ah, a new recruit! Perfect. Where do you hail from, lad?.. Oh, it doesn't matter. Many like you have come before, and many more will come after. I don't have time to remember every would-be adventurer that comes through those doors.",
                                                    "Listen carefully, son. I am here to teach you how to fight, so that you don't die in your first encounter with a dire rat. Understood?",
                                                    "Outstanding, let's start with the basics. You do know how to walk, don't you friend? Then get over here! If I continue to shout across the room at you, the terrors of the dungeon will come running."}, true, true);
                }
                else
                {
                    if (FileBasedPrefs.GetInt("maxRaids", 0) < 3)
                    {
                        tutorial.ShowMessage(new string[] { "Ого, да здесь новенький! Эй, парень, ты откуда вылез-то такой? А, неважно. Много вас в этих подземельях сгинуло, и много еще сгинет. Всех все равно не упомнишь.",
                                                        "Слушай внимательно, парень. Я здесь, чтобы научить тебя, как не помереть при встрече с первой же крысой-переростком. Уяснил?",
                                                        "Начнем с азов. Ходить-то ты умеешь, радость моя? Так подойди сюда, мать твою! Если я продолжу так орать, сюда все местные монстры сбегутся."}, true, true);
                    }
                    else
                    {
                        tutorial.ShowMessage(new string[] { "Ого, а ты еще кто? Я тебя здесь раньше не видел, но, похоже, ты что-то да умеешь. Можешь, конечно, развернуться и уйти... но я обижусь. Да и с чего ты взял, что знаешь здесь все?..",
                                                        "Слушай внимательно, парень. Я здесь, чтобы научить тебя, как не помереть при встрече с первой же крысой-переростком. Уяснил?",
                                                        "Начнем с азов. Ходить-то ты умеешь, радость моя? Так подойди сюда, мать твою! Если я продолжу так орать, сюда все местные монстры сбегутся."}, true, true);
                    }
                }


                // Initialize puts every HUD element and mask into its starting state. The player
                // is frozen through the Player tag rather than through GM.Player_Mine.
                Mentor.atFight = false;
                Mentor.RangeObj.SetActive(false);
                Stick.SetActive(false);
                AtckSpd.SetActive(false);
                AtckStr.SetActive(false);
                AtckSpec.SetActive(false);

                AtckSpd2.SetActive(false);
                AtckStr2.SetActive(false);
                AtckSpec2.SetActive(false);

                StatsAndInv.SetActive(false);

                RightPanelHand.SetActive(false);

                GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().speed_move = 0f;

                StickMask.SetActive(false);
                SkillsMask.SetActive(false);
                knobMask.SetActive(false);
                ShowTutorialKnob(-1);
                StatsAndInvMask.SetActive(false);
                RightUpMask.SetActive(false);

                // The dummy stays in the Human faction until FightLightStrike switches it to
                // Monster.
                Dummy.faction = c.Factions.Human;

                door.needKey = true;

                arrow.needBeVisible = false;

                // The chest gets 100 HP here; KillThemAll2 later drops it to 3.
                chestWithShield.hp = 100f;

                QuestText.text = "";

                // The mentor's position stays frozen until KillBossProcess changes the constraint
                // to FreezeRotation.
                Mentor.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition;
                Mentor.WeaponRightHandSprite.SetActive(false);

                DisableBoss.SetActive(true);
                EnableBoss.SetActive(false);

                StatsHeader.localPosition = new Vector2(0f, 0f);
                BossStats.SetActive(false);

                MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);

                break;
            // Restores movement and schedules a check 2.6 seconds later, which shows a movement
            // hint only if the player is still in place.
            case States.MoveToMe:
                //MoveToMe
                GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().speed_move = defSpeed;
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Go to the Mentor" : "Подойти к Наставнику");
                Invoke("InvokeIfPlayerDontMove", 2.6f);
                break;
            // Unlocks the quick attack: the dummy becomes a Monster and a locked target for the
            // arrow, and CanUse_AttackSpd is set to true.
            case States.FightLightStrike:
                //FightLightStrike
                AtckSpd.SetActive(true);
                AtckSpd2.SetActive(true);
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hit the dummy" : "Навалять манекену");
                Dummy.faction = c.Factions.Monster;
                Dummy.lockAsTarget = true;
                arrow.ChangeTarget(Dummy.transform, false, 1.5f);
                tutorial.HideTutorialMessage();
                if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
                {
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Press LMB for Quick Attack" : "Нажми ЛКМ для Быстрой Атаки", 1.8f);
                }
                else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
                {
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Press X for Quick Attack" : "Нажми X для Быстрой Атаки", 1.8f);
                }
                CanUse_AttackSpd = true;

                // Auto-targeting is turned off on PC and on for every other input type, then
                // applied through Main_OnChangeAutotarget.
                if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
                {
                    SettingsManager.Instance.main_autoTarget.isOn = false;
                }
                else
                {
                    SettingsManager.Instance.main_autoTarget.isOn = true;
                }
                SettingsManager.Instance.Main_OnChangeAutotarget();

                break;
            // Clears the arrow, releases the dummy's target lock and moves the mentor's dialogue
            // to index 2.
            case States.ReturnAfterLightStrike:
                arrow.ChangeTarget(null, false, 1.5f);
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Return to the Mentor" : "Вернуться к Наставнику");
                Dummy.lockAsTarget = false;
                Mentor.dialogueIndex = 2;
                tutorial.HideTutorialMessage();
                break;
            case States.GiveAxe:
                //GiveAxe
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Take the Axe" : "Взять Топор");
                break;
            // Stops the player and shows only the inventory button with knob 0; the hand points
            // downward.
            case States.EquipAxeShowInventory:
                tutorial.ShowMessage(new string[] {FileBasedPrefs.GetInt("lang", 0) == 0 ? "What do you think you're doing? I gave it to you to use, not to pocket! Wield it!" : "Эй! Ты куда его сунул?! Я тебе его дал попользоваться, а не чтоб ты его прикарманил! А ну доставай и бери в руки!" }, false, true);
                StatsAndInv.SetActive(true);
                StatsAndInvMask.SetActive(false);
                GM.Player_Mine(true).ctrl.speed_move = 0f;
                StickMask.SetActive(true);
                ShowTutorialKnob(0);
                tutorial.SetHandPosition(-Vector2.up * 65f, Vector2.zero);
                break;
            // Lets the player move again and swaps the axe into slot 0 if it is elsewhere. For
            // example, an axe at slot 2 ends up with the old slot 0 item at slot 2 and AxeItem at
            // slot 0, and the list is then redisplayed.
            case States.EquipAxeSelectAxe:
                ShowTutorialKnob(1);
                tutorial.SetHandPosition(-Vector2.up * 65f, Vector2.zero);

                GM.Player_Mine(true).ctrl.speed_move = defSpeed;
                StickMask.SetActive(false);
                RightUpMask.SetActive(true);
                StatsAndInvMask.SetActive(true);
                if (GM.Player_Mine(true).inventory[0].Name != AxeItem.Name)
                {
                    for (int i = 0; i < GM.Player_Mine(true).inventory.Count; i++)
                    {
                        if (GM.Player_Mine(true).inventory[i].Name == AxeItem.Name)
                        {
                            GM.Player_Mine(true).inventory[i] = GM.Player_Mine(true).inventory[0];
                            GM.Player_Mine(true).inventory[0] = AxeItem;
                            GameManager.Instance.Inventory.DisplayInventory(GM.Player_Mine(true).inventory, null);
                            break;
                        }
                    }
                }
                // Drop and Destroy stay disabled until KillMobs enables them again.
                GameManager.Instance.Inventory.butDrop.interactable = false;
                GameManager.Instance.Inventory.butDestroy.interactable = false;
                break;
            // Freezes the player again, shows knob 2 and flips the hand 180 degrees so that it
            // points upward.
            case States.EquipAxeEquip:
                GameManager.Instance.Inventory.butDrop.interactable = false;

                ShowTutorialKnob(2);
                tutorial.SetHandPosition(Vector2.up * 65f, new Vector3(0f, 0f, -180f));

                SkillsMask.SetActive(false);

                GM.Player_Mine(true).ctrl.speed_move = 0f;
                StickMask.SetActive(true);
                break;
            // Ends the inventory lesson: it restores speed and masks, re-enables Drop and Destroy
            // and returns to the GAME screen. It then opens the mentor's dialogue at index 3.
            case States.KillMobs:
                //EquipAxe
                GM.Player_Mine(true).ctrl.speed_move = defSpeed;

                StickMask.SetActive(false);
                RightUpMask.SetActive(false);
                knobMask.SetActive(false);
                StatsAndInvMask.SetActive(false);

                // Index 3 destroys the knob objects instead of hiding them.
                ShowTutorialKnob(3);

                GameManager.Instance.Inventory.butDestroy.interactable = true;
                GameManager.Instance.Inventory.butDrop.interactable = true;

                GM.ChangeState(GameManager.ScreenStates.GAME);
                Mentor.dialogueIndex = 3;
                UO.SetTarget();
                UO.OnUse();
                break;
            // Unlocks the first door and opens it to release the rats.
            case States.KillThisRats:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Kill the rats" : "Перебить крыс");
                door.needKey = false;
                door.OnUse();
                Mentor.dialogueIndex = 4;
                break;
            case States.KillRatsDONE:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Talk to the Mentor" : "Доложить Наставнику");
                arrow.ChangeTarget(Mentor.transform, false, 1.5f);
                Mentor.dialogueIndex = 5;
                break;
            // Unlocks the special attack and the shield hint, lowers the chest to 3 HP and opens
            // the second door.
            case States.KillThemAll2:
                //KillThemAll2
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Kill even more rats!" : "Убить еще больше крыс!");
                AtckSpec.SetActive(true);
                AtckSpec2.SetActive(true);
                chestWithShield.hp = 3f;
                door2.needKey = false;
                door2.OnUse();
                Mentor.dialogueIndex = 6;
                if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
                {
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hold the Middle Mouse Button to raise shield" : "Зажми СКМ, чтобы поднять щит", 1.8f);
                }
                else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
                {
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hold Y to raise shield" : "Зажми Y, чтобы поднять щит", 1.8f);
                }
                CanUse_AttackSpec = true;
                break;
            // Opens the third door and moves the mentor to a fixed spot. Its default dialogue
            // facing is reset to the new right vector.
            case States.TalkWithMentor2:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Report to the Mentor... again" : "Доложить наставнику... еще раз");
                door3.needKey = false;
                door3.OnUse();
                arrow.ChangeTarget(Mentor.transform, false, 1.5f);
                Mentor.dialogueIndex = 7;
                Mentor.transform.position = new Vector2(65f, 23f);
                Mentor.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -235f));
                Mentor.GetComponent<UO_Dialogue>().defaulRotation = Mentor.transform.right;
                break;
            // Swaps in the boss objects, turns on arena mode and aims the player at the boss with
            // a wider rotate range of 10. It also shifts the stats header down by 40 to make room
            // for the boss bar.
            case States.KillBossStart:
                //KillBoss
                arrow.ChangeTarget(null, false, 1.5f);

                DisableBoss.SetActive(false);
                EnableBoss.SetActive(true);

                GM.BossArena = true;

                GM.Player_Mine(true).GetComponent<PlayerController>().attackRotateRange = 10f;
                GM.Player_Mine(true).GetComponent<PlayerController>().playerTarget = Boss.GetComponent<Mob>();

                StatsHeader.localPosition = new Vector2(0f, -40f);
                BossStats.SetActive(true);

                // If the fourth door is open, it is closed first, then locked for the fight.
                if (door4.Opened.activeInHierarchy) door4.OnUse();
                door4.needKey = true;

                // The displayed name comes from the localization key "mobMiniBoss_" plus the boss
                // creatureID.
                BossStatesName.text = LanguageManager.Instance.GetTextValue("mobMiniBoss_"+Boss.creatureID);
                BossStatesName.color = PlayerInputManager.Instance.mobNameColor[2];

                GM.Player_Mine(true).ctrl.speed_move = 0f;
                StickMask.SetActive(true);
                StatsAndInvMask.SetActive(true);

                Mentor.GetComponent<UO_Dialogue>().useDefRotation = false;

                // Only squad members with an AIController are frozen; their pathing is stopped and
                // their slowdown modifier is zeroed.
                foreach (GameObject g in BossSquad)
                {
                    if (g.GetComponent<AIController>())
                    {
                        g.GetComponent<AIController>().speed_modSlowly = 0f;
                        g.GetComponent<AIController>().enabled = false;
                        g.GetComponent<AIPath>().canMove = false;
                    }
                }

                break;
            // Starts the fight: it restores movement, enables the power attack and the spawners,
            // and releases the squad. Each squad member is added to GameManager.mobsGo and mobsAI.
            case States.KillBossProcess:
                NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Survive" : "Выжить");
                GM.Player_Mine(true).ctrl.speed_move = defSpeed;
                StickMask.SetActive(false);
                StatsAndInvMask.SetActive(false);

                AtckStr.SetActive(true);
                AtckStr2.SetActive(true);

                Spawners.SetActive(true);

                foreach (GameObject g in BossSquad)
                {
                    if (g.GetComponent<AIController>())
                    {
                        g.GetComponent<AIController>().enabled = true;
                        g.GetComponent<AIController>().speed_modSlowly = 1f;
                        g.GetComponent<AIController>().OverlapTargets(false);
                        g.GetComponent<AIController>().Staing(1f);
                        g.GetComponent<AIPath>().canMove = true;
                        GameManager.Instance.mobsGo.Add(g);
                        GameManager.Instance.mobsAI.Add(g.GetComponent<AIController>());
                    }
                }

                // The mentor joins the fight with speed 4 and its circle collider off. Its
                // position is unfrozen while rotation stays frozen.
                Mentor.GetComponent<AIController>().speed_move = 4f;
                Mentor.GetComponent<CircleCollider2D>().enabled = false;

                Mentor.atFight = true;
                Mentor.RangeObj.SetActive(true);
                // Deactivating and then reactivating the object triggers OnDisable and OnEnable on
                // its components.
                Mentor.gameObject.SetActive(false);
                Mentor.gameObject.SetActive(true);
                Mentor.GetComponent<AIController>().OverlapTargets(false);
                Mentor.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
                Mentor.WeaponRightHandSprite.SetActive(true);

                MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);

                if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
                {
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Press RMB for Power Attack" : "Нажми ПКМ для Мощной Атаки", 1.8f);
                }
                else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
                {
                    tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Press B for Power Attack" : "Нажми B для Мощной Атаки", 1.8f);
                }
                CanUse_AttackStr = true;
                break;
            // After the boss dies, the player's rotate range returns to 2, the mentor leaves fight
            // mode with a range radius of 1, the boss HUD is hidden and the last door opens.
            case States.RUN:
                tutorial.HideTutorialMessage();

                GM.Player_Mine(true).GetComponent<PlayerController>().attackRotateRange = 2f;

                ((AIController)Mentor.ctrl).OverlapTargets(false);
                Mentor.atFight = false;
                Mentor.RangeObj.SetActive(true);
                Mentor.RangeObj.GetComponent<CircleCollider2D>().radius = 1f;

                StatsHeader.localPosition = new Vector2(0f, 0f);
                BossStats.SetActive(false);

                door4.needKey = false;
                door5.needKey = false;
                door5.OnUse();

                Mentor.dialogueIndex = 9;
                Spawners.SetActive(false);
                // Each spawner child has all of its mobs damaged by their current HP and is then
                // deactivated. Other children have their first active Mob in the hierarchy damaged
                // the same way.
                for (int i = 0; i < EnableBoss.transform.childCount; i++)
                {
                    if (EnableBoss.transform.GetChild(i).GetComponent<Spawner>())
                    {
                        foreach (GameObject g in EnableBoss.transform.GetChild(i).GetComponent<Spawner>().mobs)
                        {
                            g.GetComponent<Mob>().SetDamage(g.GetComponent<Mob>().HP_cur, 1f);
                        }
                        EnableBoss.transform.GetChild(i).gameObject.SetActive(false);
                    }
                    else if (EnableBoss.transform.GetChild(i).GetComponentInChildren<Mob>(false))
                    {
                        EnableBoss.transform.GetChild(i).GetComponentInChildren<Mob>(false).SetDamage(EnableBoss.transform.GetChild(i).GetComponentInChildren<Mob>(false).HP_cur, 1f);
                    }
                }

                MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);

                // Points the arrow at the cached stairs, or finds them if FixedUpdate has not
                // cached them yet.
                arrow.ChangeTarget((stairs != null) ? stairs : FindObjectOfType<UO_Stairs>().transform, false, 1.5f);

                break;
            // Both cases have no entry actions; END is normally set directly by EndBattle without
            // going through ChangeState.
            case States.TalkWithMentorRunSuccess:
                break;
            case States.END:
                break;
        }
    }

    /// <summary>
    /// Uses exact Vector3 equality with a fixed position, so any movement at all before 2.6 seconds
    /// suppresses the hint. wsad is set for every input type, even when no message was shown.
    /// </summary>
    void InvokeIfPlayerDontMove()
    {
        if (state == States.MoveToMe && GameManager.Instance.Player_Mine(true).transform.position == new Vector3(22.5f, 15f, 0f))
        {
            if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
            {
                tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Use WASD to move" : "Используй WASD для движения");
            }
            else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
            {
                tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Use Left Stick to move" : "Используй Левый Стик для движения");
            }

            wsad = true;
        }
    }

    /// <summary>
    /// Shows the goal as a popup with the quest sound and keeps it in the quest label.
    /// </summary>
    public void NewAim(string text)
    {
        GM.ShowMessage(text, GM.ShowQuestNameSound);
        QuestText.text = text;
    }


    //SomeActions
    public override void EndOfTutorial()
    {
        // Advances by one enum value; for example, GiveAxe leads to EquipAxeShowInventory, and END
        // would lead to _default, which has no case in ChangeState.
        ChangeState(state + 1);
    }

    /// <summary>
    /// Index -1 hides all three knobs, 0 to 2 shows only that one, and 3 destroys the first three
    /// objects permanently.
    /// </summary>
    public void ShowTutorialKnob(int index)
    {
        if (index == 3)
        {
            for (int i = 0; i < 3; i++)
            {
                Destroy(knobObjects[i].gameObject);
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                knobObjects[i].SetActive(i == index);
            }
        }
    }

    /// <summary>
    /// Targets and opens the mentor's dialogue with its current dialogueIndex.
    /// </summary>
    public void MentorMoveToMe()
    {
        UO.SetTarget();
        UO.OnUse();
    }

    /// <summary>
    /// The dialogue index is set before the state change, so the mentor is already on index 1 when
    /// the lesson starts.
    /// </summary>
    public void ChangeStateToAttackSpeed()
    {
        Mentor.dialogueIndex = 1;
        ChangeState(States.FightLightStrike);
    }

    /// <summary>
    /// Activates the axe drop and initializes it with 0.15, then enters GiveAxe, where FixedUpdate
    /// watches for the pickup.
    /// </summary>
    public void MentorDropAxe()
    {
        AxeDrop.SetActive(true);
        AxeDrop.GetComponent<ItemDrop>().Init(0.15f);
        ChangeState(States.GiveAxe);
    }

    public void KillRats()
    {
        ChangeState(States.KillThisRats);
    }

    /// <summary>
    /// Moves the mentor to a fixed point, updates its default facing, shows the help table and
    /// toggles the first door.
    /// </summary>
    public void TeleportMentor_1()
    {
        Mentor.transform.position = new Vector2(36.5f, 38.65f);
        Mentor.transform.rotation = Quaternion.Euler(0f, 0f, -80f);
        Mentor.GetComponent<UO_Dialogue>().defaulRotation = Mentor.transform.right;
        MentorHelpTable.SetActive(true);
        door.OnUse();
    }
    public void MentorOpenDoorRats_2()
    {
        ChangeState(States.KillThemAll2);
    }

    /// <summary>
    /// PC and gamepad players get a sprint hint that Update hides on the first sprint. Other input
    /// types get a scolding message, and the hand hint appears after 0.3 seconds; a visible use
    /// button is also dismissed through DisableIUO.
    /// </summary>
    public void YouCanRUN()
    {
        if (SettingsManager.Instance.input_type == GameManager.InputTypes.PC)
        {
            tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hold SHIFT for Sprinting" : "Зажми SHIFT для Бега");
            canMeRun = true;
        }
        else if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
        {
            tutorial.ShowTutorialMessage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Hold LEFT STICK BUTTON for Sprinting" : "Зажми ЛЕВЫЙ СТИК для Бега");
            canMeRun = true;
        }
        else
        {
            Invoke("ShowRightPanelHand", 0.3f);
            tutorial.ShowMessage(new string[] { FileBasedPrefs.GetInt("lang", 0) == 0 ? "Oh, no, man! You'll be crawling for a week. Hurry up, I'm not going to wait for you all day!" : "Ну нет, парень! Ты так неделю будешь топать. Поднажми, я не собираюсь ждать тебя весь день!" }, false, false);
            if (GM.UseButton.gameObject.activeInHierarchy)
            {
                GM.DisableIUO();
            }
        }
    }
    public void TalkWithMentorBeforeBattle()
    {
        UO.SetTarget();
        UO.OnUse();
    }

    /// <summary>
    /// Starts the boss reveal coroutine.
    /// </summary>
    public void ShowBoss()
    {
        StartCoroutine(ShowBossCoroutine());
    }
    /// <summary>
    /// First it closes the dialogue and enters KillBossStart, then it shakes the camera and pans to
    /// the boss. Realtime waits are used so the sequence is not affected by timeScale. Finally it
    /// enables the arena camera offset and opens dialogue index 8.
    /// </summary>
    IEnumerator ShowBossCoroutine()
    {

        UO.CloseDialogue();
        ChangeState(States.KillBossStart);
        CameraController.Instance.Shake(0.35f, 0.35f);
        yield return new WaitForSecondsRealtime(0.2f);
        CameraController.Instance.ShowPoint(Boss.transform.position + new Vector3(2f, -1f, -10f), 0.1f, 1f);
        yield return new WaitForSecondsRealtime(0.8f);
        CameraController.Instance.useBossArenaOffset = true;
        Mentor.dialogueIndex = 8;
        UO.SetTarget();
        UO.OnUse();
    }

    /// <summary>
    /// Begins the boss fight itself.
    /// </summary>
    public void StartBattle()
    {
        ChangeState(States.KillBossProcess);
    }
    /// <summary>
    /// Sets state to END directly, bypassing ChangeState, so no entry actions run; FixedUpdate's
    /// END branch then walks the mentor to the stairs. The dialogue component is disabled so the
    /// mentor can no longer be talked to.
    /// </summary>
    public void EndBattle()
    {
        Mentor.dialogueIndex = 10;
        Mentor.GetComponent<UO_Dialogue>().enabled = false;
        NewAim(FileBasedPrefs.GetInt("lang", 0) == 0 ? "Go to the Catacombs" : "Отправиться в Катакомбы");
        state = States.END;
    }

    /// <summary>
    /// Invoked 0.3 seconds after YouCanRUN on non-PC, non-gamepad input. It shows the hand hint and
    /// arms the touch branch in Update.
    /// </summary>
    void ShowRightPanelHand()
    {
        RightPanelHand.SetActive(true);
        RunTutorial = true;
    }
}
