// The settings screen (SettingsManager, SoundManager, KeyBinding_UI, KeyContainer, ActiveIfGamepad) opened from mainMenu, and from a floor's pause screen.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    static void Click(string name)
    {
        Assert.True(Commands.Click(name), name);
    }

    static T Get<T>(string name) where T : Component
    {
        return World.Find(name).GetComponent<T>();
    }

    static void Open(string tab)
    {
        World.Start();
        World.Frames(2);
        Click("SettingsButton");
        Click(tab);
    }

    [Theory]
    [InlineData("Blood", "blood")]
    [InlineData("AutoLoot", "autoloot")]
    [InlineData("Vibration", "vibration")]
    public void ToggleWritesItsKey(string toggle, string key)
    {
        Open("TabMain");
        Click(toggle);
        // The default of 1 means reading 0 proves the toggle wrote the key.
        Assert.Equal(0, PlayerPrefs.GetInt(key, 1));
    }

    [Fact]
    public void ResetAsksThenWritesDefaults()
    {
        Open("TabMain");
        Click("Blood");
        Click("ResetSettingsButton");
        World.Frames(10);
        Assert.Equal("Reset all settings to default?", Get<Text>("SettingsWarning").text);
        // Nothing is reset until the warning is confirmed.
        Assert.Equal(0, PlayerPrefs.GetInt("blood", 1));
        Click("WarningYes");
        Assert.Equal(1, PlayerPrefs.GetInt("blood", 0));
        // 0.65 is the default music volume.
        Assert.Equal(0.65f, PlayerPrefs.GetFloat("music", 0));
        Assert.True(Get<Toggle>("Blood").isOn);
    }

    [Theory]
    [InlineData(true, 1280)]
    [InlineData(false, 1920)]
    public void NewResolutionRevertsUnlessConfirmed(bool confirm, int width)
    {
        Open("TabVideo");
        Get<Dropdown>("Resolution").value = 0;
        World.Frames(10);
        // The new resolution applies at once. Unconfirmed, it reverts to 1920 within the 660
        // frames, and so does set_resX.
        Assert.Equal(1280, Screen.width);
        if (confirm)
            Click("WarningYes");
        World.Frames(660);
        Assert.Null(World.Find("SettingsWarning"));
        Assert.Equal(width, Screen.width);
        Assert.Equal(width, PlayerPrefs.GetInt("set_resX"));
    }

    [Fact]
    public void VideoAndCameraValuesClamp()
    {
        Open("TabVideo");
        Get<Slider>("FPS").value = 9;
        Get<Slider>("Brightness").value = 7;
        // Out-of-range FPS slider values clamp: 9 stores 3, which selects 240. Brightness 7 is
        // stored as given.
        Assert.Equal(240, Application.targetFrameRate);
        Assert.Equal(3, PlayerPrefs.GetInt("set_fps"));
        Assert.Equal(7f, PlayerPrefs.GetFloat("set_brightness"));
        Click("TabCamera");
        Get<Slider>("CameraSpeed").value = 0.05f;
        // A camera speed of 0.05 is raised to the 0.2 minimum.
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("CamSmooth"));
    }

    [Fact]
    public void MusicSliderSetsPrefAndVolume()
    {
        Open("TabSound");
        Get<Slider>("MusicVolume").value = 0.3f;
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("music"));
        Assert.Equal(0.3f, MusicController.Instance.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void DestroyPriceClampsOnlyWhenFilterOn()
    {
        Open("TabFilters");
        Commands.Type("DestroyEquipPriceValue", "500");
        Assert.Equal("50", Get<InputField>("DestroyEquipPriceValue").text);
        Click("DestroyFilters");
        Click("DestroyEquip");
        Commands.Type("DestroyEquipPriceValue", "5");
        // With both filters on, typing 5 still reads back 50, and the pref holds 50.
        Assert.Equal("50", Get<InputField>("DestroyEquipPriceValue").text);
        Assert.Equal(50, PlayerPrefs.GetInt("set_destrFiltEquip_price"));
    }

    [Theory]
    [InlineData("ab", "Name is too short", false)]
    [InlineData("shithead", "Name contains obscene or inappropriate text", false)]
    [InlineData("Rogue", "", true)]
    public void NicknameChecks(string name, string warning, bool finish)
    {
        Open("TabAccount");
        Click("ChangeNameButton");
        Assert.True(Commands.Type("NewNickname", name));
        Assert.Equal(warning, Get<Text>("NicknameWarning").text);
        // Finish is enabled only when there is no warning.
        Assert.Equal(finish, Get<Button>("ChangeNameFinish").interactable);
    }

    [Theory]
    [InlineData("InputType_gamepad", 2, 1, true)]
    [InlineData("InputType_pc", 3, 0, false)]
    public void InputTypeSetsInputAutoTargetAndHints(string button, int input, int autoTarget, bool hint)
    {
        Open("TabInput");
        Click(button);
        Assert.Equal(input, PlayerPrefs.GetInt("input"));
        Assert.Equal(autoTarget, PlayerPrefs.GetInt("autoTarget"));
        // Gamepad gives input 2 with auto target on and shows the Y hint; PC gives 3 with both
        // off.
        Assert.Equal(hint, Get<Image>("ResetHint_Y").enabled);
    }

    static void Press(Transform row, string slot)
    {
        // Clicks a key slot and waits 5 frames so the slot is listening before a key is sent.
        UnityEngine.EventSystems.UIClick.Click(row.Find(slot).gameObject);
        World.Frames(5);
    }

    [Fact]
    public void RebindCancelSaveAndReset()
    {
        Open("TabInput");
        Click("InputType_pc");
        Click("KeyBindingButton");
        Transform row = World.Find("KeyRows").transform.GetChild(0);
        Assert.Equal("Confirm", row.Find("Title").GetComponent<Text>().text);
        Press(row, "Key2");
        Commands.Key("Q", 1);
        World.Frames(2);
        Assert.Equal("Q", row.Find("Key2").GetComponentInChildren<Text>().text);
        Press(row, "Key1");
        Commands.Key("Escape", 1);
        World.Frames(2);
        // Escape cancels rebinding, so Key1 keeps E.
        Assert.Equal("E", row.Find("Key1").GetComponentInChildren<Text>().text);
        Click("KeyCloseButton");
        // Closing the panel writes the bindings to FileBasedPrefs.
        Assert.Contains("Q", FileBasedPrefs.GetString("Bindings", ""));
        Click("KeyBindingButton");
        Click("KeyResetButton");
        World.Frames(10);
        Click("WarningYes");
        // The reset, once confirmed, returns Key2 of the first row to Action1.
        Assert.Equal("Action1", row.Find("Key2").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void InGameSettingsFromPauseAndMapClosed()
    {
        World.Start("floor_catacombs", d => FileBasedPrefs.SetInt("bld_map", 1));
        World.Frames(60);
        // Settings are closed until the pause screen opens them.
        Assert.Null(World.Find("Settings"));
        Commands.Key("Escape", 1);
        Click("SettingsButton");
        Assert.NotNull(World.Find("Settings"));
        Click("TabInput");
        Click("InputType_arrows");
        Click("SettingsClose");
        // Closing settings removes the panel before the pause screen resumes.
        Assert.Null(World.Find("Settings"));

        Click("ResumeButton");
        Click("RTB_minimap");
        Click("MinimapFull");
        World.Frames(60);
        Assert.NotNull(World.Find("MapFullscreen"));
        Click("MapClose");
        World.Frames(60);
        Assert.Null(World.Find("MapFullscreen"));
        Assert.Empty(Host.Exceptions);
    }
}
