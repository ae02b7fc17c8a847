using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the game's music tracks and sound samples, keyed by clip name.
/// </summary>
public static class AudioClipManager
{
    /// <summary>
    /// Music tracks from Resources "Music". Levels store a track by its clip name, so the key is
    /// always the clip's name.
    /// </summary>
    public static Dictionary<string, AudioClip> music = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Sound samples from Resources "Sounds", played by name through AudioManager.PlaySample.
    /// </summary>
    public static Dictionary<string, AudioClip> samples = new Dictionary<string, AudioClip>();

    private static bool m_hasStarted = false;

    /// <summary>
    /// Loads the clips of a Resources folder into the dictionary by name.
    /// </summary>
    private static void LoadClips(Dictionary<string, AudioClip> targetDictionary, string path)
    {
        Object[] os = Resources.LoadAll(path, typeof(AudioClip));
        if (os == null || os.Length == 0)
        {
            Debug.Log("AudioClipManager: No clips found in " + path + ".");
            return;
        }

        foreach (Object o in os)
        {
            AudioClip clip = (AudioClip)o;
            // A second clip of the same name replaces the first rather than stopping the load.
            targetDictionary[clip.name] = clip;
        }
        Debug.Log("AudioClipManager: Found " + os.Length + " in " + path + ".");
    }

    /// <summary>
    /// Runs once and loads all music and samples
    /// </summary>
    public static void Startup()
    {
        if (m_hasStarted)
        {
            return;
        }

        music.Clear();
        samples.Clear();

        LoadClips(music, "Music");
        LoadClips(samples, "Sounds");

        m_hasStarted = true;
    }
}
