// Test helpers: each test gets a fresh engine world and data folder and builds its scenes with the
// example's scene code; the engine is one static world, so tests run one at a time.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
    private readonly string m_dataPath = Directory.CreateTempSubdirectory("game-test").FullName;
    private WebApplication m_server;

    protected EngineTest()
    {
        Engine.Reset();
        Engine.DataPath = m_dataPath;
        OuyaSDK.ResetForTest();
        GameManager.mwOnline = false;
        GameManager.mwUser = string.Empty;
        GameManager.mwPassword = string.Empty;
        GameManager.playerHasCompletedLevelNumber = 0;
        GameManager.cameFromGame = false;
        GameManager.highscores = null;
        GameManager.scoreEntries = null;
        GameLogic.currentState = GameLogic.LevelState.LevelState_Preview;
        GameLogic.score = 0;
        GameLogic.currentSecondsGlobal = 0;
        Scenes.Register();
    }

    public void Dispose()
    {
        Engine.Reset();
        if (m_server != null)
        {
            m_server.StopAsync().Wait();
            Environment.SetEnvironmentVariable("http_proxy", null);
        }
        Directory.Delete(m_dataPath, true);
    }

    /// <summary>Starts the server stand-in on a free loopback port and points the game at it.</summary>
    protected void StartServer()
    {
        m_server = ScoreServer.ScoreServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
        m_server.StartAsync().Wait();
        Environment.SetEnvironmentVariable("http_proxy", m_server.Urls.First());
    }

    protected static void Frames(int count)
    {
        Engine.Frame(count);
    }

    protected static void Key(KeyCode key)
    {
        Engine.Tap(key);
        Engine.Frame();
    }

    /// <summary>Clicks in the next frame's GUI pass; what it changes shows in the pass after.</summary>
    protected static void Click(string text)
    {
        Engine.Click(text);
        Engine.Frame(2);
    }

    protected static void Type(string label, string text)
    {
        Engine.Type(label, text);
        Engine.Frame();
    }

    protected static bool Shows(string text)
    {
        return Engine.Screen.Any(line => line.Contains(text));
    }

    protected static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
