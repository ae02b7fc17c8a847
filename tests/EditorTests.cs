using UnityEngine;
using Xunit;

public class EditorTests : EngineTest
{
    private static void LogIn(string user)
    {
        Engine.LoadScene("Frontend");
        Frames(30);
        Click("Online");
        Engine.Type("User Name:", user);
        Engine.Type("Password:", "secret");
        Click("Create Account");
        Frames(2);
    }

    [Fact]
    public void SharingAsksForTheLoginOfflineAndUploadsOnline()
    {
        Engine.LoadScene("LevelEditor");
        Click("OK");
        Click("Share...");
        Assert.True(Shows("== Need On-Line Login =="));
        Click("Close");
        Assert.True(Shows("[Share...]"));

        StartServer();
        LogIn("maker");
        Assert.True(GameManager.mwOnline);
        Engine.LoadScene("LevelEditor");
        Click("OK");
        Click("Set Level Details...");
        Type("Level Name:", "Shared");
        Click("Close");
        Click("Share...");
        Frames(2);
        Assert.True(Shows("== Agreement =="));
        Click("This is AWESOME. I accept!");
        Assert.True(Shows("[Upload Now]"));
        Click("Upload Now");
        Frames(2);
        Assert.True(Shows("[Level uploaded] (disabled)"));
        Click("Close");
        Assert.True(Shows("[Share...]"));
    }
}
