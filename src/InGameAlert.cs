using UnityEngine;

/// <summary>
/// Shows a short message on top of the screen for a few seconds.
/// </summary>
public class InGameAlert : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can draw the alert from their first OnGUI.
    /// </summary>
    public static InGameAlert instance = null;

    private string m_message = string.Empty;
    private float m_hideTime = 0f;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Clears any message.
    /// </summary>
    public void Init()
    {
        m_message = string.Empty;
        m_hideTime = 0f;
    }

    /// <summary>
    /// Shows the message for duration seconds. Real time is used, so the message also goes away
    /// while the game is paused with timeScale 0.
    /// </summary>
    public void ShowMessage(string message, float duration)
    {
        m_message = message;
        m_hideTime = Time.realtimeSinceStartup + duration;
    }

    /// <summary>
    /// Draws the message while it lasts; called from the OnGUI of the scene's menu or game logic.
    /// </summary>
    public void InternalOnGUI()
    {
        if (m_message.Length == 0)
        {
            return;
        }

        if (Time.realtimeSinceStartup >= m_hideTime)
        {
            m_message = string.Empty;
            return;
        }

        GUILayout.BeginArea(new Rect(Screen.width / 2 - 250, 10, 500, 80));
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Box(m_message);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }
}
