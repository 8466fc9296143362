/*
 * Exercises the menu scene end to end through the program's own start and the host's command line.
 * Each test starts with Play.Load, which clears PlayerPrefs, sets the given pairs, fixes the
 * random seed and loads the scene through Program.Register and Host.Load. Steps go through
 * Host.Execute as "call Type.Method args" lines or bare numbers. Results are read back from
 * PlayerPrefs, from UI Text found by object name, and from whether a named object exists.
 * PlayerPrefs are shared global state, so a test that needs a clean start calls Play.Load again,
 * and tests run one at a time.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The "menu" scene's jobs, through the start's own scene and the host's commands.
public class MenuTests
{
    [Fact]
    public void MenuShowsChosenRiderOwnedDefaultsAndBestScores()
    {
        Play.Load("menu", ("idSkin", 1), ("idCar", 2), ("scoreTop_0", 10), ("scoreTop_1", 11), ("scoreTop_2", 12), ("scoreTop_3", 13));
        menuGame menu = menuGame.Instance;
        Assert.Equal("skin1", menu.skin.material.name);
        Assert.Equal(new[] { false, false, true }, menu.cars.Select(c => c.activeSelf));
        // Load cleared every pref, so these default ownership flags of 1 can only have been
        // written by the scene itself.
        Assert.Equal(1, PlayerPrefs.GetInt("boughtSkin0"));
        Assert.Equal(1, PlayerPrefs.GetInt("boughtCar0"));
        Assert.Equal(new[] { "10", "11", "12", "13" }, new[] { "scoreTop_0", "scoreTop_1", "scoreTop_2", "scoreTop_3" }.Select(Play.Text));
        Assert.True(Play.Shown("wndMenu"));

        // The flag opens the shop in place of the menu and is reset to 0, so it acts once.
        Play.Load("menu", ("enterShopOnMenu", 1));
        Assert.False(Play.Shown("wndMenu"));
        Assert.True(Play.Shown("wndShop"));
        Assert.Equal(0, PlayerPrefs.GetInt("enterShopOnMenu"));
    }

    [Fact]
    public void ShopBrowsesSkinsAndCarsWithWrapAround()
    {
        Play.Load("menu");
        // With no idSkin the shop starts on the default skin, and one step back lands on skin2,
        // priced 900 and not owned.
        Play.Run("call menuGame.ChangeItem -1");
        Assert.Equal("superhero", Play.Text("itemDescription"));
        Assert.Equal("900", Play.Text("priceText"));
        Assert.Equal("BUY", Play.Text("btnSelectText"));
        Assert.Equal("skin2", menuGame.Instance.skin.material.name);
        // Stepping forward returns to the owned, selected skin, so the button reads PLAY and the
        // price object is gone.
        Play.Run("call menuGame.ChangeItem 1");
        Assert.Equal("PLAY", Play.Text("btnSelectText"));
        Assert.False(Play.Shown("priceObj"));

        Play.Run("call menuGame.ChangeMode false", "call menuGame.ChangeItem 1");
        Assert.Equal("banana boat", Play.Text("itemDescription"));
        Assert.True(Play.Shown("car1"));
        Assert.False(Play.Shown("car0"));
        // Three cars exist (see the first test), so from car1 two steps go to car2 and then wrap
        // to car0, the rubber ring.
        Play.Run("call menuGame.ChangeItem 1", "call menuGame.ChangeItem 1");
        Assert.Equal("rubber ring", Play.Text("itemDescription"));

        Play.Load("menu", ("idSkin", 2), ("boughtSkin2", 1), ("idCar", 1), ("boughtCar1", 1));
        Assert.Equal("superhero", Play.Text("itemDescription"));
        Assert.Equal("PLAY", Play.Text("btnSelectText"));
        // Browsing starts from the chosen car, so one step from car1 shows car2 and hides the
        // rest.
        Play.Run("call menuGame.ChangeMode false", "call menuGame.ChangeItem 1");
        Assert.Equal(new[] { false, false, true }, menuGame.Instance.cars.Select(c => c.activeSelf));
    }

    [Fact]
    public void BuyNeedsTheCrystalsThenSelectThenPlay()
    {
        Play.Load("menu", ("cristals", 299));
        // Skin1 costs more than 299, so the purchase leaves both ownership and the balance
        // untouched.
        Play.Run("call menuGame.ChangeItem 1", "call menuGame.BuyItem");
        Assert.Equal(0, PlayerPrefs.GetInt("boughtSkin1"));
        Assert.Equal("299", Play.Text("moneyText"));
        Assert.Equal("BUY", Play.Text("btnSelectText"));

        // 299 + 1 = 300 crystals buy skin1 and leave 0, which fixes its price at 300.
        Play.Run("call menuGame.GimmeMoney 1", "call menuGame.BuyItem");
        Assert.Equal(1, PlayerPrefs.GetInt("boughtSkin1"));
        Assert.Equal(0, PlayerPrefs.GetInt("cristals"));
        Assert.Equal("SELECT", Play.Text("btnSelectText"));

        // One BuyItem per state: buy, then select (idSkin becomes 1), then start.
        Play.Run("call menuGame.BuyItem");
        Assert.Equal(1, PlayerPrefs.GetInt("idSkin"));
        Assert.Equal("PLAY", Play.Text("btnSelectText"));

        Play.Run("call menuGame.BuyItem");
        Assert.Equal(3, PlayerPrefs.GetInt("mode"));
        Assert.True(menuGame.Instance.isStarted);
        Assert.False(Play.Shown("wndShop"));
    }

    [Fact]
    public void ChosenModeFadesIntoTheGame()
    {
        Play.Load("menu");
        // After the first 30 the fade is under way: fog has closed in below 60 and the shadow is
        // mostly opaque, yet the scene has not changed.
        Play.Run("call menuGame._selectModeAndStart 2", "30");
        Assert.Equal("menu", Host.scene);
        Assert.True(RenderSettings.fogEndDistance < 60);
        Assert.True(menuGame.Instance.shadow.color.a > 0.4f);
        Play.Run("40");
        Assert.Equal("game", Host.scene);
        Assert.Equal(2, GameController.Instance.gameMode);
        Assert.Equal(40, GameController.Instance.player.speed);
    }

    [Fact]
    public void RiderLaysGlassTubesAheadAndDropsThoseBehind()
    {
        // After 400 the rider is past z 90, and only the two newest tubes remain, all beyond z 60.
        Play.Load("menu");
        Play.Run("400");
        Assert.True(menuGame.Instance.transform.position.z > 90);
        Assert.Equal(2, Play.Count("endTube"));
        Assert.True(GameObject.FindGameObjectsWithTag("endTube").All(t => t.transform.position.z > 60));
    }

    [Fact]
    public void GimmeMoneyAddsSavesAndShows()
    {
        Play.Load("menu", ("cristals", 5));
        Play.Run("call menuGame.GimmeMoney 20");
        Assert.Equal(25, PlayerPrefs.GetInt("cristals"));
        Assert.Equal("25", Play.Text("moneyText"));
    }

    [Fact]
    public void DoneLevelsOpenTheNextAndButtonsShowStars()
    {
        // A level with stars opens the next, so level 2 goes from -1 to 0; level 3 stays locked,
        // level 6 is created as -1 and no level 7 exists. Sound 0 turns the camera's listener off.
        Play.Load("menu", ("levelStars1", 3), ("levelStars2", -1), ("levelStars3", -1), ("sound", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("levelStars2"));
        Assert.Equal(-1, PlayerPrefs.GetInt("levelStars3"));
        Assert.Equal(-1, PlayerPrefs.GetInt("levelStars6"));
        Assert.False(PlayerPrefs.HasKey("levelStars7"));
        Assert.False(Object.FindObjectOfType<Camera>().GetComponent<AudioListener>().enabled);
        Play.Run("call MenuManager.btnStart");
        Assert.True(Play.Shown("PopupLevels"));
        Assert.False(Play.Shown("wndMenu"));
        MenuManager levels = Object.FindObjectOfType<MenuManager>();
        Assert.Equal(Enumerable.Range(1, 6).Select(i => i.ToString()), levels.LevelButtons.Select(b => b.TextLevelNumber.text));
        Assert.Equal(3, levels.LevelButtons[0].Stars.Count(s => s.activeSelf));
        Assert.Equal(new[] { false, true, true }, levels.LevelButtons.Skip(1).Take(3).Select(b => b.Locked.activeSelf));
    }

    [Fact]
    public void OpenLevelLoadsTheGameAndOneLevelSkipsTheList()
    {
        Play.Load("menu", ("levelStars1", 1), ("levelStars2", -1));
        // Level 3 is still locked, so clicking it does not leave the menu.
        Play.Run("call MenuManager.btnStart", "call btnLevel3.Click");
        Assert.Equal("menu", Host.scene);
        Play.Run("call btnLevel2.Click");
        Assert.Equal("game", Host.scene);
        Assert.Equal(2, PlayerPrefs.GetInt("levelCurrent"));

        Play.Load("menu");
        // Set after loading: with a single level, btnStart skips the list and opens level 1
        // directly.
        PlayerPrefs.SetInt("levelMax", 1);
        Play.Run("call MenuManager.btnStart");
        Assert.Equal("game", Host.scene);
        Assert.Equal(1, PlayerPrefs.GetInt("levelCurrent"));
    }

    [Fact]
    public void SoundToggleIsKeptAcrossARestart()
    {
        Play.Load("menu");
        MenuManager levels = Object.FindObjectOfType<MenuManager>();
        Play.Run("call MenuManager.btnSoundOnOff");
        Assert.False(levels.CameraAudioListener.enabled);
        Assert.Same(levels.SoundDisabled, levels.ImageSoundButton.sprite);
        // Reloading without clearing prefs acts as a restart, so the saved sound state must
        // survive it.
        Program.Register();
        Host.Load("menu");
        levels = Object.FindObjectOfType<MenuManager>();
        Assert.False(levels.CameraAudioListener.enabled);
        Play.Run("call MenuManager.btnSoundOnOff");
        Assert.True(levels.CameraAudioListener.enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("sound"));
    }

    [Fact]
    public void LinkOpensAndQuitEndsTheLoop()
    {
        Play.Load("menu");
        var output = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        // The finally puts Console.Out back even if the call throws, so later tests keep the real
        // console.
        try { Play.Run("call MenuManager.OpenGameURL https://example.org/game"); }
        finally { System.Console.SetOut(console); }
        Assert.Contains("https://example.org/game", output.ToString());
        Play.Run("call MenuManager.btnQuit");
        Assert.True(Host.quit);
    }
}
