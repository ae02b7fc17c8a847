using UnityEngine;

/// <summary>
/// Plays the music and the sound samples through two audio sources on an object that is kept
/// across scenes.
/// </summary>
public static class AudioManager
{
    /// <summary>
    /// Seconds the music takes to fade in after a swap.
    /// </summary>
    private const float MUSIC_FADE_TIME = 1.0f;

    private static GameObject m_audioObject = null;
    private static AudioSource m_musicSource = null;
    private static AudioSource m_sampleSource = null;

    private static bool m_isFadingIn = false;
    private static float m_fadeStartTime = 0f;

    /// <summary>
    /// Sets up the audio object and its sources once, and loads the clips.
    /// </summary>
    public static void Init()
    {
        AudioClipManager.Startup();

        // A destroyed object compares equal to null, so after one the sources are set up again.
        if (m_audioObject != null)
        {
            return;
        }

        m_audioObject = new GameObject("AudioManager");
        Object.DontDestroyOnLoad(m_audioObject);

        m_musicSource = m_audioObject.AddComponent<AudioSource>();
        m_musicSource.loop = true;
        m_musicSource.volume = 0f;

        m_sampleSource = m_audioObject.AddComponent<AudioSource>();
        m_sampleSource.loop = false;

        m_isFadingIn = false;
    }

    /// <summary>
    /// Plays a sample from AudioClipManager.samples by name. Sets up the sources first if no
    /// scene has yet, so editor sounds play before any music does.
    /// </summary>
    public static void PlaySample(string sampleName, float volume = 1f)
    {
        if (m_audioObject == null)
        {
            Init();
        }

        AudioClip clip;
        if (!AudioClipManager.samples.TryGetValue(sampleName, out clip) || clip == null)
        {
            Debug.Log("AudioManager: No sample named " + sampleName + ".");
            return;
        }

        m_sampleSource.clip = clip;
        m_sampleSource.volume = volume;
        m_sampleSource.Play();
    }

    /// <summary>
    /// Switches the music to clip, looping, and fades it in. False until Init has run, so callers
    /// try again later; a clip that is already playing is left playing.
    /// </summary>
    public static bool SwapMusic(AudioClip clip)
    {
        if (m_audioObject == null)
        {
            return false;
        }

        if (m_musicSource.clip == clip && m_musicSource.isPlaying)
        {
            return true;
        }

        m_musicSource.Stop();
        m_musicSource.clip = clip;
        m_musicSource.loop = true;
        m_musicSource.volume = 0f;
        m_musicSource.Play();

        // Real time, so the fade goes on while the game is paused with timeScale 0.
        m_fadeStartTime = Time.realtimeSinceStartup;
        m_isFadingIn = true;
        return true;
    }

    /// <summary>
    /// Moves the music fade on; called by hand from the scripts' Update each frame.
    /// </summary>
    public static void Update()
    {
        if (!m_isFadingIn || m_musicSource == null)
        {
            return;
        }

        float t = (Time.realtimeSinceStartup - m_fadeStartTime) / MUSIC_FADE_TIME;
        if (t >= 1f)
        {
            m_musicSource.volume = 1f;
            m_isFadingIn = false;
        }
        else
        {
            m_musicSource.volume = Mathf.Clamp01(t);
        }
    }
}
