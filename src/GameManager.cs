using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using LitJson;

/// <summary>
/// Game wide state kept between scenes: progress, the online account and scores, the local level
/// and stamp files, and the level sharing state.
/// </summary>
public static class GameManager
{
    /// <summary>
    /// Levels past 10 are premium; the menu unlocks them once level 12 is completed.
    /// </summary>
    public const int NUMBER_OF_LEVELS = 24;

    private const string SERVER_URL = "http://www.scores.example/mw/";

    public enum DisplayMode
    {
        DisplayMode_2D,
        DisplayMode_3DAnaglyph,
        DisplayMode_3DAnaglyphOptimized,
        DisplayMode_3DSideBySide,
        DisplayMode_3DOverUnder
    }

    public enum gameDisplayMode
    {
        DISPLAY_NORMAL
    }

    /// <summary>
    /// One line of a level's online score table.
    /// </summary>
    public class ScoreEntry
    {
        public string userName;
        public int score;
    }

    /// <summary>
    /// A level's online score table, best first.
    /// </summary>
    public class ScoreList : List<ScoreEntry> { }

    // Progress
    public static bool cameFromGame = false;
    public static int currentLevel = 0;
    public static int playerHasCompletedLevelNumber = 0;

    /// <summary>
    /// Normal display is plain 2D.
    /// </summary>
    public static gameDisplayMode currentMode = gameDisplayMode.DISPLAY_NORMAL;

    // Web portal account
    public static bool isKongregate = false;
    public static int userId = 0;
    public static string kusername = string.Empty;
    public static string gameAuthToken = string.Empty;

    // Online account
    public static bool mwOnline = false;
    public static string mwUser = string.Empty;
    public static string mwPassword = string.Empty;

    /// <summary>
    /// Online best score and score table per level, index level number - 1; the main menu makes
    /// them.
    /// </summary>
    public static int[] highscores = null;
    public static ScoreList[] scoreEntries = null;

    // Local files
    public static List<Level> levelList = new List<Level>();
    public static List<Stamp> localStamps = new List<Stamp>();

    // Level sharing, keyed by the md5 of the level's XML (levelExistsByName by level name)
    public static Dictionary<string, bool> levelExists = new Dictionary<string, bool>();
    public static Dictionary<string, bool> levelExistsByName = new Dictionary<string, bool>();
    public static Dictionary<string, bool> levelUploaded = new Dictionary<string, bool>();
    public static bool isCheckingLevelExists = false;
    public static bool isSendingLevel = false;

    private static string m_levelFolder = string.Empty;
    private static string m_stampFolder = string.Empty;

    /// <summary>
    /// The display mode after the current one; normal display, the only one, is 2D.
    /// </summary>
    public static DisplayMode GetNextDisplaMode()
    {
        return DisplayMode.DisplayMode_2D + 1;
    }

    /// <summary>
    /// Sets active on a transform and all its descendants, depth first.
    /// </summary>
    public static void RecursiveActive(Transform root, bool active)
    {
        root.gameObject.active = active;
        foreach (Transform child in root)
        {
            RecursiveActive(child, active);
        }
    }

    // The console controller's left stick, past half travel
    public static bool OuyaLeftStickLeft()
    {
        return OuyaInputManager.GetAxis("LX", OuyaSDK.OuyaPlayer.player1) < -0.5f;
    }

    public static bool OuyaLeftStickRight()
    {
        return OuyaInputManager.GetAxis("LX", OuyaSDK.OuyaPlayer.player1) > 0.5f;
    }

    public static bool OuyaLeftStickUp()
    {
        return OuyaInputManager.GetAxis("LY", OuyaSDK.OuyaPlayer.player1) < -0.5f;
    }

    public static bool OuyaLeftStickDown()
    {
        return OuyaInputManager.GetAxis("LY", OuyaSDK.OuyaPlayer.player1) > 0.5f;
    }

    /// <summary>
    /// The file of a level or stamp: its name, with the characters a file name cannot hold as '_'.
    /// </summary>
    private static string FilePath(string folder, string name, string extension)
    {
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }
        return Path.Combine(folder, name + extension);
    }

    /// <summary>
    /// The level as XML: what SaveLevel writes, SendLevel uploads and the editor's MD5 is taken of.
    /// </summary>
    public static byte[] LevelXml(Level level)
    {
        MemoryStream stream = new MemoryStream();
        new XmlSerializer(typeof(Level)).Serialize(stream, level);
        return stream.ToArray();
    }

    private static List<T> LoadAll<T>(string folder)
    {
        List<T> loaded = new List<T>();
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        string[] files = Directory.GetFiles(folder, "*.xml");
        System.Array.Sort(files);
        foreach (string file in files)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                loaded.Add((T)serializer.Deserialize(stream));
            }
        }
        return loaded;
    }

    /// <summary>
    /// Makes persistentDataPath/folderName/Levels if missing, and keeps levels there.
    /// </summary>
    public static void CheckForLevelFolder(string folderName)
    {
        m_levelFolder = Path.Combine(Application.persistentDataPath, folderName, "Levels");
        Directory.CreateDirectory(m_levelFolder);
    }

    public static void LoadLevels()
    {
        levelList = LoadAll<Level>(m_levelFolder);
    }

    /// <summary>
    /// Writes the level's XML and its PNG thumbnail, and lists what was written in place of the
    /// level of the same name.
    /// </summary>
    public static void SaveLevel(Level level, Texture2D texture)
    {
        byte[] xml = LevelXml(level);
        File.WriteAllBytes(FilePath(m_levelFolder, level.levelName, ".xml"), xml);
        File.WriteAllBytes(FilePath(m_levelFolder, level.levelName, ".png"), texture.EncodeToPNG());
        levelList.RemoveAll(l => l.levelName == level.levelName);
        levelList.Add((Level)new XmlSerializer(typeof(Level)).Deserialize(new MemoryStream(xml)));
        Debug.Log("Saved level " + level.levelName);
    }

    /// <summary>
    /// Makes persistentDataPath/folderName/Stamps if missing, and keeps stamps there.
    /// </summary>
    public static void CheckForStampFolder(string folderName)
    {
        m_stampFolder = Path.Combine(Application.persistentDataPath, folderName, "Stamps");
        Directory.CreateDirectory(m_stampFolder);
    }

    public static void LoadStamps()
    {
        localStamps = LoadAll<Stamp>(m_stampFolder);
    }

    /// <summary>
    /// Writes the stamp's XML to the Stamps folder and lists it once in localStamps.
    /// </summary>
    public static void SaveStamp(Stamp stamp)
    {
        using (FileStream stream = File.Create(FilePath(m_stampFolder, stamp.stampName, ".xml")))
        {
            new XmlSerializer(typeof(Stamp)).Serialize(stream, stamp);
        }
        if (!localStamps.Contains(stamp))
        {
            localStamps.Add(stamp);
        }
    }

    public static void DeleteStamp(Stamp stamp)
    {
        localStamps.Remove(stamp);
        File.Delete(FilePath(m_stampFolder, stamp.stampName, ".xml"));
    }

    /// <summary>
    /// Asks the server for the level's best score and keeps it in highscores.
    /// </summary>
    public static IEnumerator GetHiScoreForLevel(string levelName)
    {
        WWW request = new WWW(SERVER_URL + "gethiscore.php?level=" + WWW.EscapeURL(levelName));
        yield return request;
        if (request.error != null)
        {
            Debug.Log("Get hi-score failed: " + request.error);
            yield break;
        }
        highscores[int.Parse(levelName) - 1] = int.Parse(request.text);
    }

    /// <summary>
    /// Asks the server for the level's score table and keeps it in scoreEntries.
    /// </summary>
    public static IEnumerator GetScoresForLevel(string levelName)
    {
        WWW request = new WWW(SERVER_URL + "getscores.php?level=" + WWW.EscapeURL(levelName));
        yield return request;
        if (request.error != null)
        {
            Debug.Log("Get scores failed: " + request.error);
            yield break;
        }
        scoreEntries[int.Parse(levelName) - 1] = JsonMapper.ToObject<ScoreList>(request.text);
    }

    /// <summary>
    /// Posts the score of the level being played under the online account. The request runs on
    /// the CoroutineHandler, which is kept across scenes, as the callers load a scene next.
    /// </summary>
    public static void PostScore(int score)
    {
        CoroutineHandler.instance.HandleCoroutine(PostScoreFor(Application.loadedLevelName, score));
    }

    private static IEnumerator PostScoreFor(string levelName, int score)
    {
        WWW request = new WWW(SERVER_URL + "postscore.php?username=" + WWW.EscapeURL(mwUser) + "&password=" + WWW.EscapeURL(mwPassword)
                              + "&level=" + WWW.EscapeURL(levelName) + "&score=" + score);
        yield return request;
        Debug.Log("Post score for level " + levelName + ": " + (request.error ?? request.text));
    }

    /// <summary>
    /// Lowercase hex MD5 of the level's XML.
    /// </summary>
    private static string LevelMD5(byte[] levelXml)
    {
        StringBuilder hex = new StringBuilder();
        foreach (byte b in MD5.Create().ComputeHash(levelXml))
        {
            hex.Append(b.ToString("x2"));
        }
        return hex.ToString();
    }

    /// <summary>
    /// Asks the server whether a level of this content (md5) or of this name is there already.
    /// </summary>
    public static IEnumerator CheckLevelExists(string md5, string levelName)
    {
        isCheckingLevelExists = true;
        WWW request = new WWW(SERVER_URL + "levelexists.php?md5=" + WWW.EscapeURL(md5) + "&name=" + WWW.EscapeURL(levelName));
        yield return request;
        isCheckingLevelExists = false;
        if (request.error != null)
        {
            Debug.Log("Level exists check failed: " + request.error);
            yield break;
        }
        JsonData answer = JsonMapper.ToObject(request.text);
        levelExists[md5] = (bool)answer["md5"];
        levelExistsByName[levelName] = (bool)answer["name"];
    }

    /// <summary>
    /// Uploads the level's XML and thumbnail under the online account.
    /// </summary>
    public static IEnumerator SendLevel(Level level, Texture2D texture)
    {
        isSendingLevel = true;
        byte[] levelXml = LevelXml(level);
        string md5 = LevelMD5(levelXml);
        WWWForm form = new WWWForm();
        form.AddField("username", mwUser);
        form.AddField("password", mwPassword);
        form.AddField("md5", md5);
        form.AddField("name", level.levelName);
        form.AddField("level", Encoding.UTF8.GetString(levelXml));
        form.AddBinaryData("thumbnail", texture.EncodeToPNG(), "thumbnail.png", "image/png");
        WWW request = new WWW(SERVER_URL + "uploadlevel.php", form);
        yield return request;
        isSendingLevel = false;
        Debug.Log("Send level " + level.levelName + ": " + (request.error ?? request.text));
        levelUploaded[md5] = request.error == null && request.text == "success";
    }
}
