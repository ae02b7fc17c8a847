/*
 * Plays saved levels from the preview through the run to the score summary and checks the HUD
 * text, the saved progress flags and GameLogic's static state. LoadLevel writes one small test
 * level with the game's own save code and loads it by number, so each scene name is a level
 * number. WaitUntil, WaitFor, RollUntil and FinishRun advance frames until GameLogic.currentState
 * reaches a given state, failing after 1500 frames. Purchases come from the store SDK's test grant
 * and hi-scores from the local score server.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using State = GameLogic.LevelState;

public class PlayTests : EngineTest
{
    /// <summary>
    /// The PlayerPrefs key and store product that open the levels past 10.
    /// </summary>
    private const string Premium = "MW1_UnlockPremiumLevelsAndEditor";

    /// <summary>
    /// Saves a level as the editor does (a row of cubes from x -1 to 6, the ball at x 0, a Gold
    /// Diamond at x 2, the finish at x 6) and loads its numbered scene; returns the ball.
    /// </summary>
    private static GameLogic LoadLevel(string number, int parTime, int awesomeScore)
    {
        // Eight cubes from x -1 to 6 make a strip; rolling left off x -1 drops the ball under
        // ballOutHeight -2, and rolling right passes the diamond before reaching the finish box at
        // x 6.
        Level level = new Level
        {
            levelName = number, startPosition = new Vector3(0, 1, 0), endPosition = new Vector3(6, 1, 0),
            endSize = new Vector3(1, 2, 1), parTime = parTime, awesomeScore = awesomeScore, ballOutHeight = -2
        };
        for (int x = -1; x <= 6; x++)
        {
            level.blocks.Add(new Block { blockName = "Cube", position = new Vector3(x, 0, 0) });
        }
        level.pickups.Add(new PickupPlacement { pickupName = "GoldDiamond", position = new Vector3(2, 1, 0) });
        GameManager.CheckForLevelFolder("PlayTests");
        GameManager.SaveLevel(level, new Texture2D(4, 4));
        // The level is saved under its number, and that number is the scene name LoadScene takes.
        Engine.LoadScene(number);
        Frames(30);
        return Find<GameLogic>("Player");
    }

    private static void WaitUntil(Func<bool> condition)
    {
        // At most 1500 frames; the final assert fails the test if the condition never came.
        for (int i = 0; i < 1500 && !condition(); i++)
        {
            Frames(1);
        }
        Assert.True(condition());
    }

    private static void WaitFor(State state)
    {
        WaitUntil(() => GameLogic.currentState == state);
    }

    /// <summary>Holds the arrow key until the state comes (the ball rolls from the start at once).</summary>
    private static void RollUntil(KeyCode key, State state)
    {
        Engine.KeyDown(key);
        WaitFor(state);
        // The key is released only once the state is reached, so the ball keeps rolling until
        // then.
        Engine.KeyUp(key);
    }

    /// <summary>Rolls right over the diamond to the finish (about 1.5 s) and waits for the assessment.</summary>
    private static void FinishRun()
    {
        RollUntil(KeyCode.RightArrow, State.LevelState_Finished);
        WaitFor(State.LevelState_ScoreSummaryAssessment);
        // One more frame so the assessment text is drawn before it is read.
        Frames(1);
    }

    private static void AssertAtStart(GameLogic ball)
    {
        // Three decimals of tolerance on the start position (0, 1).
        Assert.Equal(0f, ball.transform.position.x, 3);
        Assert.Equal(1f, ball.transform.position.y, 3);
    }

    [Fact]
    public void PlayingALevelScoresTheRunAndSavesProgress()
    {
        GameLogic ball = LoadLevel("1", 10, 1000);
        Assert.Equal(State.LevelState_Preview, GameLogic.currentState);
        Assert.True(Shows("Level 1"));
        Key(KeyCode.Return);
        Assert.Equal(State.LevelState_Playing, GameLogic.currentState);
        // Return ends the preview, and the time and score counters start at 0.
        Assert.True(Shows("text: Time / 0"));
        Assert.True(Shows("text: Score / 0"));

        Key(KeyCode.H);
        Assert.True(Shows("text: Arrow keys roll"));
        Key(KeyCode.H);
        Assert.False(Shows("text: Arrow keys roll"));

        Engine.KeyDown(KeyCode.RightArrow);
        Frames(60);
        Engine.KeyUp(KeyCode.RightArrow);
        // Sixty frames of Right pick up the diamond for 50 points.
        Assert.True(Shows("text: Score / 50"));
        Assert.True(Shows("text: Time / 1"));
        Key(KeyCode.Backspace);
        // Backspace puts the ball back at the start and resets the score to 0.
        AssertAtStart(ball);
        Assert.Equal(0, GameLogic.score);

        RollUntil(KeyCode.LeftArrow, State.LevelState_BallOut);
        // Ball Out is reached once the ball falls below the strip, between y -3.5 and -3, and play
        // then resumes at the start without input.
        Assert.InRange(ball.transform.position.y, -3.5f, -3f);
        Assert.True(Shows("text: Ball Out!"));
        WaitFor(State.LevelState_Playing);
        AssertAtStart(ball);

        RollUntil(KeyCode.RightArrow, State.LevelState_Finished);
        Assert.True(Shows("text: Level Complete!"));
        WaitFor(State.LevelState_ScoreSummaryCountPickups);
        // While pickups are counted, the bonus for par 10 and a 1 s run is (10 + 1 - 1) × 100 =
        // 1000, the total is still 0, and Next Level is disabled.
        Assert.True(Shows("| SCORE / Pickups - 50 / Time Bonus - 1000 ( 10 seconds x 100 ) /  / Total Score - 0"));
        Assert.True(Shows("[Next Level] (disabled)"));
        WaitFor(State.LevelState_ScoreSummaryAssessment);
        Frames(1);
        // The columns drain into the total, 50 + 1000 = 1050, which reaches awesomeScore 1000;
        // level 1 is saved as completed, under par and awesome.
        Assert.True(Shows("Total Score - 1050 /  AWESOME!"));
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerHasCompletedLevelNumber"));
        Assert.Equal(1, PlayerPrefs.GetInt("GotLevelUnderPar1"));
        Assert.Equal(1, PlayerPrefs.GetInt("GotLevelAwesome1"));

        Click("Next Level");
        Assert.Equal("2", Application.loadedLevelName);
        Frames(30);
        Key(KeyCode.Escape);
        Frames(2);
        Assert.Equal("Frontend", Application.loadedLevelName);
        // Escape from level 2 returns to the level select with level 2, item 1, marked by a
        // leading star.
        Assert.StartsWith("*", Engine.Screen.Single(l => l.StartsWith("grid: ")).Substring(6).Split(" | ")[1]);
    }

    [Fact]
    public void EscapePausesWithResumeTryAgainAndMainMenu()
    {
        LoadLevel("1", 10, 1000);
        Key(KeyCode.Return);
        Key(KeyCode.Escape);
        Assert.Equal(State.LevelState_Pausing, GameLogic.currentState);
        // Pausing sets Time.timeScale to 0 and Resume sets it back to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shows("| Paused |"));
        Assert.True(Shows("[Main Menu]") && Shows("[Try Again]") && Shows("[Resume]"));
        Click("Resume");
        Assert.Equal(State.LevelState_Playing, GameLogic.currentState);
        Assert.Equal(1f, Time.timeScale);

        Engine.KeyDown(KeyCode.RightArrow);
        Frames(30);
        Engine.KeyUp(KeyCode.RightArrow);
        Key(KeyCode.Escape);
        Click("Try Again");
        Assert.Equal("1", Application.loadedLevelName);
        // Try Again reloads the level and goes straight into play with no preview, the ball at the
        // start.
        Assert.Equal(State.LevelState_Playing, GameLogic.currentState);
        AssertAtStart(Find<GameLogic>("Player"));

        Key(KeyCode.Escape);
        Click("Main Menu");
        Assert.Equal("Frontend", Application.loadedLevelName);
        // Leaving from the pause menu restores timeScale to 1, so the menu does not stay frozen.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LevelTenOffersTheUnlockThatOnlyAPaidPurchaseSaves()
    {
        PlayerPrefs.SetInt("PlayerHasCompletedLevelNumber", 9);
        LoadLevel("10", 10, 1000);
        Key(KeyCode.Return);
        FinishRun();
        Assert.True(Shows("[Buy All Levels]"));
        // After level 10 the summary offers the purchase in place of Next Level.
        Assert.False(Shows("[Next Level]"));

        Click("Buy All Levels");
        Assert.False(PlayerPrefs.HasKey(Premium)); // unpaid: levels past 10 stay locked
        Assert.True(Shows("[Buy All Levels]"));

        OuyaSDK.GrantForTest(Premium);
        Click("Buy All Levels");
        // The same button after the grant saves the unlock as 1.
        Assert.Equal(1, PlayerPrefs.GetInt(Premium));

        Click("Try Again");
        FinishRun();
        // A new finish of level 10 then shows Next Level and no longer offers the purchase.
        Assert.True(Shows("[Next Level]"));
        Assert.False(Shows("[Buy All Levels]"));
    }

    [Fact]
    public void HiScoresComeFromTheServerAndAFinishedRunPostsItsScore()
    {
        StartServer();
        Engine.LoadScene("Frontend");
        Frames(30);
        Click("Online");
        Engine.Type("User Name:", "ace");
        Engine.Type("Password:", "secret");
        Click("Create Account");
        Frames(2);
        Assert.True(GameManager.mwOnline);

        LoadLevel("1", 10, 1000);
        Frames(60);
        // With no scores posted yet, the preview shows no hi-score list.
        Assert.False(Shows("Top 100 Marble Masters"));
        Key(KeyCode.Return);
        Frames(1);
        // The HUD's Hi-Score is 0 before any score exists on the server.
        Assert.True(Shows("text: Hi-Score / 0"));
        FinishRun();
        Click("Main Menu");
        Frames(30);

        Engine.LoadScene("1");
        Frames(30);
        Assert.True(Shows(" Top 100 Marble Masters..."));
        // The list is fetched in the background, so the test waits for the posted 1050 to show.
        WaitUntil(() => Shows("1. ace / 1050"));
        Key(KeyCode.Return);
        Frames(1);
        // The HUD's Hi-Score now shows the posted 1050.
        Assert.True(Shows("text: Hi-Score / 1050"));
    }

    [Fact]
    public void HitPlayerSpillsTheScoreDownToZeroOnceInTwoSeconds()
    {
        GameLogic ball = LoadLevel("1", 10, 1000);
        Key(KeyCode.Return);
        Frames(120);
        GameLogic.score = 30;
        ball.HitPlayer(100);
        // A hit takes no more than the score has: 30 hit for 100 leaves 0, and only the 30 lost is
        // spilled.
        Assert.Equal(0, GameLogic.score);
        Pickup[] spilled = Spilled();
        Assert.InRange(spilled.Length, 5, 9);
        Assert.All(spilled, p => Assert.Contains(p.name, new[] { "GoldDiamond(Clone)", "GreenDiamond(Clone)", "Ruby(Clone)" }));
        // The lost score is shared evenly with integer division, so 7 spilled pickups from 30 are
        // worth 4 each.
        Assert.All(spilled, p => Assert.Equal(30 / spilled.Length, p.scoreForPickup));

        GameLogic.score = 200;
        ball.HitPlayer(50);
        // A second hit inside two seconds changes nothing: no score lost and no new pickups.
        Assert.Equal(200, GameLogic.score);
        Assert.Equal(spilled.Length, Spilled().Length);

        Frames(121);
        GameLogic.score = 200;
        Pickup[] before = Spilled();
        ball.HitPlayer(50);
        // After the 121 frames a hit counts again, and 50 from 200 leaves 150, spilled as 50 / n
        // each.
        Assert.Equal(150, GameLogic.score);
        Pickup[] more = Spilled().Except(before).ToArray();
        Assert.InRange(more.Length, 5, 9);
        Assert.All(more, p => Assert.Equal(50 / more.Length, p.scoreForPickup));
    }

    private static Pickup[] Spilled()
    {
        // setForPickup marks the spilled pickups and tells them apart from the diamond placed in
        // the level.
        return ((Pickup[])UnityEngine.Object.FindObjectsOfType(typeof(Pickup))).Where(p => p.setForPickup).ToArray();
    }

    [Fact]
    public void TimeBonusCountsUpToParAndAwesomeStartsAtTheMark()
    {
        // The run takes 1 s: at par 1 it earns (1 + 1 - 1) x 100; past par 0 it earns nothing.
        LoadLevel("1", 1, 150);
        Key(KeyCode.Return);
        FinishRun();
        // Par 1 and a 1 s run give (1 + 1 - 1) × 100 = 100; once drained the total is 50 + 100 =
        // 150, equal to awesomeScore 150, which is enough for AWESOME.
        Assert.True(Shows("Pickups - 0 / Time Bonus - 0 ( 1 seconds x 100 ) /  / Total Score - 150 /  AWESOME!"));
        Assert.Equal(1, PlayerPrefs.GetInt("GotLevelUnderPar1"));

        LoadLevel("2", 0, 51);
        Key(KeyCode.Return);
        FinishRun();
        // At par 0 the bonus is 0, so the total of 50 falls one short of 51; the grade is WELL
        // DONE and neither the under-par nor the awesome flag is saved.
        Assert.True(Shows("Pickups - 0 / Time Bonus - 0 ( 0 seconds x 100 ) /  / Total Score - 50 /  WELL DONE!"));
        Assert.False(PlayerPrefs.HasKey("GotLevelUnderPar2"));
        Assert.False(PlayerPrefs.HasKey("GotLevelAwesome2"));
    }
}
