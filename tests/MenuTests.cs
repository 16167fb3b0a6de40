// The first start, new game, the local save and scene travel, from mainMenu through MainMenuManager, Fading and LoadingManager.
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Fails with the object's name when Commands.Click returns false, so a missing or disabled
    /// button shows which one it was.
    /// </summary>
    static void Click(string name)
    {
        Assert.True(Commands.Click(name), name);
    }

    static void Until(string scene)
    {
        // Waits up to 300 single frames. The assert afterwards reports the scene actually reached
        // rather than passing on a timeout.
        for (int i = 0; i < 300 && World.Scene != scene; i++)
            World.Frames(1);
        Assert.Equal(scene, World.Scene);
    }

    [Fact]
    public void FreshStartShowsLanguagePanel()
    {
        World.Start();
        World.Frames(5);
        Assert.Equal("mainMenu", World.Scene);
        Assert.True(World.Find("LangPanel").GetComponent<Animator>().GetBool("Show"));
        Assert.NotNull(World.Find("LangButton_en"));
        // A fresh start shows only the language panel; the input panel is absent until a language
        // is picked.
        Assert.Null(World.Find("CheckInput"));
    }

    [Fact]
    public void BaseBuiltGoesThroughLoadingScreenAndResumePanelStaysHidden()
    {
        // Both prefs are written before mainMenu loads: bld_base marks an existing base and
        // NeedLoading asks for a resume.
        World.Start("mainMenu", d => { FileBasedPrefs.SetInt("bld_base", 1); FileBasedPrefs.SetInt("NeedLoading", 1); });
        Until("_loadingScreen");
        // Checked while the loading screen is up, before Base has loaded.
        Assert.Null(World.Find("LoadDungWarn"));
        Assert.Equal("Base", FileBasedPrefs.GetString("loc", ""));
        Until("Base");
    }

    [Fact]
    public void NewGameSetsStartPrefsAndLoadsTutorial()
    {
        World.Start();
        World.Frames(2);
        Click("LangButton_en");
        Assert.Equal(0, FileBasedPrefs.GetInt("lang", -1));
        Click("InputButton_pc");
        // The input choice writes the start prefs: 50 gems and both buildings at level 1.
        Assert.Equal(50, FileBasedPrefs.GetInt("gems", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_war", 0));
        Assert.Equal(1, FileBasedPrefs.GetInt("bld_base", 0));
        // The input type is kept in PlayerPrefs, not FileBasedPrefs.
        Assert.Equal(3, PlayerPrefs.GetInt("input"));
        Assert.Equal("_tutorial_light", FileBasedPrefs.GetString("sceneName", ""));
        Until("_tutorial_light");
    }

    [Fact]
    public void SkipTutorialLoadsBase()
    {
        World.Start();
        World.Frames(2);
        Click("LangButton_en");
        Click("SkipTutorialButton");
        Assert.Equal(1, FileBasedPrefs.GetInt("tutorialCheck", 0));
        Assert.Equal("Base", FileBasedPrefs.GetString("loc", ""));
        Until("Base");
    }

    [Fact]
    public void LoadLocalSaveReadsFileThenRoutes()
    {
        World.Start();
        World.Frames(2);
        FileBasedPrefs.SetInt("money", 123);
        FileBasedPrefs.SetInt("bld_base", 1);
        ((SavingData)Resources.Load("Save")).CreateSave();
        // Clearing prefs after writing the file proves the 123 read below comes back from the save
        // file.
        FileBasedPrefs.DeleteAll();
        Click("LoadSaveButton");
        Click("LoadYesButton");
        Assert.Equal(123, FileBasedPrefs.GetInt("money", 0));
        Until("_loadingScreen");
        Assert.Equal("Base", FileBasedPrefs.GetString("sceneName", ""));
    }

    [Fact]
    public void TravelShowsTipAndProgress()
    {
        World.Start("mainMenu", d => FileBasedPrefs.SetInt("bld_base", 1));
        Until("_loadingScreen");
        World.Frames(5);
        // Array.Find returns null when the tip matches none of the five localized texts, and
        // StartsWith then fails.
        Assert.StartsWith("tip_", System.Array.Find(new[] { "tip_0", "tip_1", "tip_2", "tip_3", "tip_4" },
            k => SmartLocalization.LanguageManager.Instance.GetTextValue(k) == World.Find("Tip").GetComponent<UnityEngine.UI.Text>().text));
        Assert.EndsWith("%", World.Find("LoadingProgress").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("Base", FileBasedPrefs.GetString("sceneName", ""));
        // Travelling from the menu records no previous location.
        Assert.False(PlayerPrefs.HasKey("prevLocation"));
    }
}
