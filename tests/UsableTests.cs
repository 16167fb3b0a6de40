// Usable objects (UsableObject, IUO, UO_*) and NPC dialogue in the side room _treasury1, as play reaches it.
using System.Linq;
using UnityEngine;
using Xunit;

public class UsableTests
{
    /// <summary>
    /// Input 3 is set before beforeLoad, so a caller's prefs can still override it.
    /// </summary>
    static void Room(System.Action<string> beforeLoad = null)
    {
        World.Start("_treasury1", d =>
        {
            PlayerPrefs.SetInt("input", 3);
            if (beforeLoad != null)
                beforeLoad(d);
        });
        World.Frames(5);
    }

    static Character Player
    {
        get { return GameManager.Instance.Player_Mine(true); }
    }

    // walks the player onto the object (or away) and lets the physics see it
    static void Go(string name)
    {
        // Null sends the player to (-5, 0), away from every object, so the use zone is left.
        Player.transform.position = name == null ? new Vector3(-5, 0) : World.Find(name).transform.position;
        World.Frames(3);
    }

    static bool Prompt
    {
        get { return World.Find("UseButton") != null; }
    }

    // the child of an active object is active
    static bool On(string path)
    {
        // The path is exactly "parent/child", one level deep.
        Transform child = World.Find(path.Split('/')[0]).transform.Find(path.Split('/')[1]);
        return child.gameObject.activeInHierarchy;
    }

    static void Confirm()
    {
        Press(KeyCode.E);
    }

    [Fact]
    public void Prompt_EnterConfirmLeave_DeadIgnored()
    {
        Room();
        Assert.False(Prompt);
        Go("Door");
        Assert.True(Prompt);
        Confirm();
        Assert.True(On("Door/Opened"));
        Go(null);
        Assert.False(Prompt);
        Go("Door");
        // A dead player's use is ignored, so the door stays open.
        Player.HP_cur = 0f;
        World.Find("UseButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(On("Door/Opened"));
    }

    [Fact]
    public void Door_OpensAndCloses_KeyDoorOffersNothingAndBarsTheWay()
    {
        Room();
        Go("Door");
        Confirm();
        // The second use closes the door again.
        Confirm();
        Assert.True(On("Door/Closed"));
        Assert.False(On("Door/Opened"));
        Player.transform.position = new Vector3(-7, 3); // below the treasury's locked DoorLeft at (-7, 5), walking up at it
        Input.PressKey(KeyCode.W);
        World.Frames(60);
        Input.ReleaseKey(KeyCode.W);
        // The locked door stops the walk short of its y of 5, and it offers no use.
        Assert.InRange(Player.transform.position.y, 4f, 4.35f);
        Assert.False(Prompt);
    }

    [Fact]
    public void BuffAltar_GivesBuff_ThenWaitsOutCooldown()
    {
        Room();
        Go("Altar_Buff");
        Confirm();
        Assert.Contains(Player.buffsList, e => e is Buff && ((Buff)e).buffType == BuffTypes.damageMod);
        Assert.True(On("Altar_Buff/Ash"));
        // The player leaves and comes back so the prompt is checked on a fresh entry, during the
        // cooldown and again after 600 frames.
        Go(null);
        Go("Altar_Buff");
        Assert.False(Prompt);
        Go(null);
        World.Frames(60 * 10);
        Go("Altar_Buff");
        Assert.True(Prompt);
        Assert.True(On("Altar_Buff/Fire"));
    }

    [Theory]
    [InlineData(3, "rat")]
    [InlineData(6, "skeleton")]
    public void SummonAltar_SummonsPetOfFloor(int floor, string id)
    {
        Room(d => PlayerPrefs.SetInt("curDeep", floor));
        Go("Altar_Summon");
        Confirm();
        // Single throws unless exactly one mob is on the human side, which is the summoned pet.
        Mob pet = Object.FindObjectsOfType<Mob>().Single(m => m.faction == c.Factions.Human);
        Assert.Equal(id, pet.creatureID);
        Assert.Equal(LayerMask.NameToLayer("Pets"), pet.gameObject.layer);
        Assert.Equal(0, pet.XP_price);
        World.Frames(300); // on the heroes' side: it leaves the player be
        Assert.Equal(Player.HP_max, Player.HP_cur);
        Go(null);
        Go("Altar_Summon");
        Assert.False(Prompt);
    }

    [Fact]
    public void SummonAltar_PetKnockedDownIsStunnedThenStandsAgain()
    {
        Room(d => PlayerPrefs.SetInt("curDeep", 3));
        Go("Altar_Summon");
        Confirm();
        Mob pet = Object.FindObjectsOfType<Mob>().Single(m => m.faction == c.Factions.Human);
        // Ten times max HP knocks it down in one hit. It stands again within 16 * 60 + 10 frames.
        pet.SetDamage(pet.HP_max * 10f, 0f);
        World.Frames(2);
        Assert.False(pet.alive);
        Assert.True(pet.stuningParticles.activeInHierarchy);
        World.Frames(16 * 60 + 10);
        Assert.True(pet.alive);
        Assert.False(pet.stuningParticles.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void Switch_Cycles012Then0()
    {
        Room();
        Go("Switch");
        string lit = "";
        // Each round uses the switch, then leaves and returns before reading the lights. Four uses
        // give 0, 1, 2, then wrap to 0.
        for (int i = 0; i < 4; i++)
        {
            Confirm();
            Go(null);
            Go("Switch");
            for (int l = 0; l < 3; l++)
                if (On("Switch/Light" + l))
                    lit += l;
        }
        Assert.Equal("0120", lit);
    }

    [Fact]
    public void Portal_PutsPlayerAtPartner()
    {
        Room();
        Go("PortalA");
        Confirm();
        Assert.Equal(new Vector3(7, -3), Player.transform.position);
    }

    [Fact]
    public void Torch_LitDropsItem_UnlitWithoutTorchOffersNothing()
    {
        Room();
        Go("TorchUnlit");
        Assert.False(Prompt);
        Go("TorchLit");
        Confirm();
        Assert.False(On("TorchLit/Fire"));
        ItemDrop drop = World.Find("torch_drop").GetComponent<ItemDrop>();
        Assert.Equal("torch", drop.item.Name);
    }

    [Fact]
    public void Tables_MapClearsFog_HelpShowsText()
    {
        Room();
        Go("HelpTable");
        Confirm();
        Assert.Equal("Pets fight beside you.", World.Find("HelpText").GetComponent<UnityEngine.UI.Text>().text);
        Go("MapTable");
        Confirm();
        Assert.Null(World.Find("FogOfWar"));
        Assert.Equal(GameManager.ScreenStates.MAP, GameManager.Instance.screenState);
    }

    [Fact]
    public void Spawner_Activator_LegacyAnimation()
    {
        Room();
        Go("Spawner");
        Confirm();
        Assert.Equal(new Vector3(0, 2), World.Find("Barrel(Clone)").transform.position);
        Go("Activator");
        Confirm();
        Assert.True(World.Find("Glow").GetComponent<SpriteOutline>().enabled);
        World.Frames(150);
        Assert.False(World.Find("Glow").GetComponent<SpriteOutline>().enabled);
        Go("Sarcophagus");
        Confirm();
        Assert.True(World.Find("Sarcophagus").GetComponent<Animation>().isPlaying);
        Assert.True(On("Sarcophagus/Opened"));
    }

    [Fact]
    public void Npc_Answer1_SetsVariable_GoesOn_ThenCloses()
    {
        Room();
        Go("Talk");
        Confirm();
        DialogueSystem ds = DialogueSystem.Instance;
        Assert.True(ds.show);
        Assert.Equal("Hermit", ds.NPC_Name.text);
        Assert.Equal("Greetings, traveller. These halls are older than the kingdom.", ds.NPC_Text.text);
        Assert.Equal(new[] { "1. Who are you?", "2. Farewell." }, Answers(ds));
        Press(KeyCode.Alpha1);
        Assert.Equal(1, FileBasedPrefs.GetInt("hermit_met"));
        Assert.Equal("Only a hermit who keeps the torches lit. Mind the altars.", ds.NPC_Text.text);
        // The second answer 1 sets hermit_warned and ends the dialogue.
        Press(KeyCode.Alpha1);
        Assert.Equal(1, FileBasedPrefs.GetInt("hermit_warned"));
        Assert.False(ds.show);
    }

    [Fact]
    public void Npc_MetConditionShowsAnswer_WalkingAwayCloses()
    {
        // With hermit_quest set before load, the second answer changes.
        Room(d => FileBasedPrefs.SetInt("hermit_quest", 1));
        Go("Talk");
        Confirm();
        Assert.Equal("2. I brought your gold.", Answers(DialogueSystem.Instance)[1]);
        // Walking away closes the dialogue and removes its answer buttons.
        Go(null);
        Assert.False(DialogueSystem.Instance.show);
        Assert.Null(World.Find("AnswerButton(Clone)"));
    }

    static string[] Answers(DialogueSystem ds)
    {
        return ds.AnswersContainer.GetComponentsInChildren<DialogueButton>().Select(b => b.answerText.text).ToArray();
    }

    static void Press(KeyCode key)
    {
        Input.PressKey(key);
        World.Frames(1);
        Input.ReleaseKey(key);
        // Two frames after release, one more than StatsTests.Key, so the answer's result is
        // visible.
        World.Frames(2);
    }
}
