/*
 * Drives the front-end scenes through the engine's key, click and typing helpers, then checks the
 * text lines the GUI draws, PlayerPrefs and GameManager's static fields. StartMenu and Press hold
 * the frame counts the menu needs between inputs, and Grid splits the level select's single text
 * line into its items. Purchases are faked with the store SDK's test grant. The online tests talk
 * to the local score server started by StartServer, whose accounts last until the test ends.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class FrontendTests : EngineTest
{
    /// <summary>
    /// The PlayerPrefs key and store product that open the levels past 10 and the editor; the tests
    /// check it is written only after a granted purchase.
    /// </summary>
    private const string Premium = "MW1_UnlockPremiumLevelsAndEditor";

    private static void StartMenu()
    {
        // Thirty frames let the menu come up before any input, and let a stored login finish.
        Engine.LoadScene("Frontend");
        Frames(30);
    }

    /// <summary>A key, then the quarter second the menu waits before it takes the next one.</summary>
    private static void Press(KeyCode key)
    {
        Key(key);
        // The 16 frames cover the menu's wait after a key; with fewer, the next Press could land
        // inside the wait and be dropped.
        Frames(16);
    }

    /// <summary>The level select grid's items, without the selection mark.</summary>
    private static string[] Grid()
    {
        // Single throws unless exactly one grid line is drawn, so calling Grid also asserts that
        // the level select is open.
        string line = Engine.Screen.Single(l => l.StartsWith("grid: "));
        // Substring(6) drops "grid: "; Trim strips the star from either end of the focused item,
        // so "*[1_3Stars]*" becomes "[1_3Stars]".
        return line.Substring(6).Split(" | ").Select(item => item.Trim('*')).ToArray();
    }

    private static void OnlineAccount(string user, string password, string button)
    {
        Click("Online");
        // Engine.Type is called directly rather than through the Type helper, so both fields are
        // filled without a frame between them.
        Engine.Type("User Name:", user);
        Engine.Type("Password:", password);
        Click(button);
        // Two more frames after the button's own two, before the test reads the status line or the
        // login flags.
        Frames(2);
    }

    [Fact]
    public void LoadingScreenGoesOnToTheMainMenu()
    {
        Engine.LoadScene("Loading");
        // After 60 frames the loading scene is still up and holds a SuicidePill; by 150 frames in
        // all it has moved on to the menu.
        Frames(60);
        Assert.Equal("Loading", Application.loadedLevelName);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType(typeof(SuicidePill)));

        Frames(90);
        Assert.Equal("Frontend", Application.loadedLevelName);
        Frames(30);
        Assert.True(Shows("[Play Game]"));
        Assert.True(Shows("[Level Editor]"));
        Assert.True(Shows("[Online]"));
    }

    [Fact]
    public void ArrowKeysMoveTheFocusAndReturnActivatesIt()
    {
        StartMenu();
        // The focus starts on Play Game, so two Rights reach Online.
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);
        Press(KeyCode.Return);
        Assert.True(Shows("Online Log In"));

        Key(KeyCode.Escape);
        // One extra frame after Escape so the closed dialog is gone from the drawn lines.
        Frames(1);
        Assert.False(Shows("Online Log In"));
        Assert.True(Shows("[Play Game]"));

        // Three items: Right three times wraps round to Play Game.
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);
        Press(KeyCode.Return);
        // Play Game opens the level select; with no progress level 2 shows as "?", one past the
        // open level 1.
        Assert.Equal("?", Grid()[1]);

        // Level Editor is part of the purchase: unpaid, Return asks the store and the menu stays.
        Key(KeyCode.Escape);
        Frames(1);
        Press(KeyCode.RightArrow);
        Press(KeyCode.Return);
        Frames(1);
        // Without a receipt, Return on Level Editor saves no unlock and the scene stays on the
        // menu.
        Assert.False(PlayerPrefs.HasKey(Premium));
        Assert.Equal("Frontend", Application.loadedLevelName);

        OuyaSDK.GrantForTest(Premium);
        // The menu is reloaded after the grant, and the same two keys now load the editor scene.
        StartMenu();
        Press(KeyCode.RightArrow);
        Press(KeyCode.Return);
        Frames(1);
        Assert.Equal("LevelEditor", Application.loadedLevelName);
    }

    [Fact]
    public void UpAndDownPickTheFlagSaveItAndWrap()
    {
        StartMenu();
        WorldFlagMain flags = Find<WorldFlagMain>("WorldFlagMain");
        Material flag = GameObject.Find("Flag").renderer.material;

        // Down from index 0 wraps to the last index, 252, and the flag takes that index's sheet
        // and tile offset at once.
        Press(KeyCode.DownArrow);
        Assert.Equal(252, PlayerPrefs.GetInt("CountryIndex"));
        Assert.Same(flags.GetTexture(252), flag.mainTexture);
        Assert.Equal(flags.GetTextureOffset(252), flag.mainTextureOffset);

        Press(KeyCode.UpArrow);
        Assert.Equal(0, PlayerPrefs.GetInt("CountryIndex"));
        // Up from 252 wraps back to 0, and one more Up gives 1; each press is saved under
        // CountryIndex.
        Press(KeyCode.UpArrow);
        Assert.Equal(1, PlayerPrefs.GetInt("CountryIndex"));

        // The next start shows the saved flag.
        StartMenu();
        flags = Find<WorldFlagMain>("WorldFlagMain");
        flag = GameObject.Find("Flag").renderer.material;
        // The reloaded menu reads CountryIndex, so the flag shows index 1 without any key.
        Assert.Same(flags.GetTexture(1), flag.mainTexture);
        Assert.Equal(flags.GetTextureOffset(1), flag.mainTextureOffset);
    }

    [Fact]
    public void LevelSelectShowsProgressAndLoadsUnlockedLevels()
    {
        PlayerPrefs.SetInt("PlayerHasCompletedLevelNumber", 3);
        PlayerPrefs.SetInt("GotLevelAwesome1", 1);
        PlayerPrefs.SetInt("GotLevelUnderPar1", 1);
        PlayerPrefs.SetInt("GotLevelAwesome2", 1);
        PlayerPrefs.SetInt("GotLevelUnderPar3", 0);
        StartMenu();
        Press(KeyCode.Return);

        string[] grid = Grid();
        // Stars are 1 plus one each for Awesome and UnderPar: level 1 has both (3), level 2 only
        // Awesome (2), level 3 has UnderPar 0 (1); 4 is the next open level and 5 is "?".
        Assert.Equal(new[] { "[1_3Stars]", "[2_2Stars]", "[3_1Star]", "[4]", "?" }, grid.Take(5));
        Assert.Equal("?", grid[9]);
        // Every item from index 10 on, that is levels 11 and up, is padlocked while the purchase
        // is missing.
        Assert.All(grid.Skip(10), item => Assert.Equal("[PadLock]", item));

        Key(KeyCode.Escape);
        Frames(1);
        Assert.True(Shows("[Play Game]"));

        Press(KeyCode.Return);
        for (int i = 0; i < 4; i++)
        {
            // Four Rights from level 1 reach level 5, the "?" item, where Return loads nothing.
            Press(KeyCode.RightArrow);
        }
        Press(KeyCode.Return);
        Assert.Equal("Frontend", Application.loadedLevelName);

        Press(KeyCode.LeftArrow);
        Press(KeyCode.Return);
        // One Left back to level 4 loads scene "4" and sets GameManager.currentLevel to 4.
        Assert.Equal("4", Application.loadedLevelName);
        Assert.Equal(4, GameManager.currentLevel);
    }

    [Fact]
    public void PremiumLevelsOpenOnlyOnAPurchaseAndStayOpen()
    {
        PlayerPrefs.SetInt("PlayerHasCompletedLevelNumber", 10);
        StartMenu();
        Press(KeyCode.Return);
        Assert.Equal("[10_1Star]", Grid()[9]);
        Assert.Equal("[PadLock]", Grid()[10]);

        // Level 11: Down twice to 13, Left twice.
        foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow })
        {
            Press(key);
        }
        // Return on the padlock asks the store; with no receipt nothing is saved and level 11
        // stays locked.
        Press(KeyCode.Return);
        Assert.False(PlayerPrefs.HasKey(Premium));
        Assert.Equal("[PadLock]", Grid()[10]);
        Assert.Equal("Frontend", Application.loadedLevelName);

        OuyaSDK.GrantForTest(Premium);
        Press(KeyCode.Return);
        // The same Return after the grant saves the unlock as 1, opens 11 and shows 12 as "?".
        Assert.Equal(1, PlayerPrefs.GetInt(Premium));
        Assert.Equal("[11]", Grid()[10]);
        Assert.Equal("?", Grid()[11]);

        // A restart: the store has no receipt now, the saved flag alone unlocks.
        OuyaSDK.ResetForTest();
        StartMenu();
        Press(KeyCode.Return);
        Assert.Equal("[11]", Grid()[10]);
    }

    [Fact]
    public void TwelveLevelsDoneOpenThePremiumLevelsWithoutPurchase()
    {
        PlayerPrefs.SetInt("PlayerHasCompletedLevelNumber", 12);
        StartMenu();
        Press(KeyCode.Return);
        // Finishing 12 levels opens 13 even with no purchase, and 14 shows as "?".
        Assert.Equal(new[] { "[11_1Star]", "[12_1Star]", "[13]", "?" }, Grid().Skip(10).Take(4));

        foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow })
        {
            Press(key);
        }
        Press(KeyCode.Return);
        Assert.Equal("11", Application.loadedLevelName);
        // The level loads, yet no purchase flag is written.
        Assert.False(PlayerPrefs.HasKey(Premium));
    }

    [Fact]
    public void CreatingAnAccountChecksTheFieldsAndTheName()
    {
        StartServer();
        StartMenu();
        // An empty password is refused before any request with this status.
        OnlineAccount("kim", string.Empty, "Create Account");
        Assert.True(Shows("Status: Missing username or password."));

        OnlineAccount("k'im", "pw", "Create Account");
        // A quote in either field gets its own status, and no account is made.
        Assert.True(Shows("Status: username or password cannot contain quotes."));

        OnlineAccount("kim", "pw", "Create Account");
        Assert.True(GameManager.mwOnline);
        // A successful creation sets mwOnline, stores the name under mwUser and closes the dialog.
        Assert.Equal("kim", PlayerPrefs.GetString("mwUser"));
        Assert.False(Shows("Online Log In"));
        Assert.True(Shows("Logged in.  Welcome kim"));

        OnlineAccount("kim", "other", "Create Account");
        // The server keeps the first account, so the same name is refused even with another
        // password.
        Assert.True(Shows("Status: Username is taken.  Try again."));
    }

    [Fact]
    public void TheStoredLoginLogsInAtStartAndLoginChecksPasswordAndServer()
    {
        StartServer();
        StartMenu();
        OnlineAccount("kim", "pw", "Create Account");

        // The next run: the stored login logs in by itself.
        GameManager.mwOnline = false;
        GameManager.mwUser = GameManager.mwPassword = string.Empty;
        StartMenu();
        Assert.True(GameManager.mwOnline);
        Assert.Equal("kim", GameManager.mwUser);
        Assert.True(Shows("Logged in.  Welcome back kim"));

        Click("Online");
        // Disconnect clears mwOnline and deletes the stored mwUser, so the next start does not log
        // in on its own.
        Click("Disconnect");
        Assert.False(GameManager.mwOnline);
        Assert.False(PlayerPrefs.HasKey("mwUser"));
        Assert.False(Shows("Online Log In"));

        OnlineAccount("kim", "wrong", "Log In");
        Assert.True(Shows("Status: Login failed.  Try again."));
        Assert.False(GameManager.mwOnline);

        // With the proxy variable pointing away from the test server, the request cannot reach it
        // and gives the connection status.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
        // Only the password is retyped; the user name field keeps what was entered for the failed
        // login.
        Engine.Type("Password:", "pw");
        Click("Log In");
        Frames(2);
        Assert.True(Shows("Status: Connection to server could not be established."));
        Assert.False(GameManager.mwOnline);
    }

    [Fact]
    public void FlagSheetAndTileFollowTheIndex()
    {
        StartMenu();
        WorldFlagMain flags = Find<WorldFlagMain>("WorldFlagMain");
        Material flag = GameObject.Find("Flag").renderer.material;
        // tile is the texture scale of one flag, a quarter of the width in U and the shown
        // fraction in V.
        Vector2 tile = new Vector2(0.25f, 1 / 6.0235295f);

        // 24 tiles a sheet (4 x 6, V from the bottom): 23 is the last of sheet 0, 30 is tile 6 of sheet 1.
        Find<WorldFlagTexturizer>("Flag").SetTextureDelayed(23);
        Assert.Same(flags.textures[0], flag.mainTexture);
        Assert.Equal(0.75f, flag.mainTextureOffset.x, 4);
        // Tile 23 is column 23 % 4 = 3, so U 0.75, and row 23 / 4 = 5 counted from the top, so V
        // is 1 - (5 + 1) × tile.y.
        Assert.Equal(1 - 6 * tile.y, flag.mainTextureOffset.y, 4);

        Find<WorldFlagTexturizer>("Flag").SetTextureDelayed(30);
        Assert.Same(flags.textures[1], flag.mainTexture);
        Assert.Equal(0.5f, flag.mainTextureOffset.x, 4);
        // 30 is 30 - 24 = 6 on sheet 1: column 2 (U 0.5), row 1, so V is 1 - 2 × tile.y.
        Assert.Equal(1 - 2 * tile.y, flag.mainTextureOffset.y, 4);
        Assert.Equal(tile, flag.mainTextureScale);
    }

    [Fact]
    public void TheMenuPlaysTitleMusicAndKeySounds()
    {
        StartMenu();
        AudioSource[] sources = GameObject.Find("AudioManager").GetComponents<AudioSource>();
        // The AudioManager object carries two sources: the first plays music, the second plays the
        // sound samples.
        AudioSource music = sources[0];
        AudioSource samples = sources[1];
        Assert.Equal("Title", music.clip.name);
        Assert.True(music.isPlaying && music.loop);
        // The title music starts below full volume and fades in; 40 frames later it is at 1.
        Assert.InRange(music.volume, 0.1f, 0.9f);
        Frames(40);
        Assert.Equal(1f, music.volume);

        Press(KeyCode.RightArrow);
        // Moving the focus plays Pop, activating an item plays BigPop.
        Assert.Equal("Pop", samples.clip.name);
        Press(KeyCode.RightArrow);
        Press(KeyCode.Return);
        Assert.Equal("BigPop", samples.clip.name);
        Assert.True(samples.isPlaying);

        // The same clip again is left playing; another one fades in.
        Assert.True(AudioManager.SwapMusic(music.clip));
        Assert.Equal(1f, music.volume);
        Assert.True(AudioManager.SwapMusic(AudioClipManager.music["Marbles"]));
        Assert.Equal("Marbles", music.clip.name);
        Assert.Equal(0f, music.volume);

        // Kept across scenes: the next Frontend swaps the same source back to its title music.
        StartMenu();
        // The same AudioSource instance is still there after the reload, now back on the title
        // clip.
        Assert.Same(music, GameObject.Find("AudioManager").GetComponents<AudioSource>()[0]);
        Assert.Equal("Title", music.clip.name);
    }

    [Fact]
    public void ThePortalLoginMessageWelcomesThePlayer()
    {
        StartMenu();
        // The message text is split on '|' into user id, user name and token; the id and name land
        // in GameManager.
        GameObject.Find("MainMenu").SendMessage("OnKongregateAPILoaded", "42|kim|token");
        Frames(1);
        Assert.True(Shows(", kim"));
        Assert.Equal(42, GameManager.userId);
        Assert.Equal("kim", GameManager.kusername);

        Frames(300);
        // The greeting is drawn for a limited time and is gone within 300 frames.
        Assert.False(Shows(", kim"));
    }
}
