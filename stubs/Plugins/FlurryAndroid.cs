// Stand-in for the Flurry analytics plug-in: events are logged through Debug; nothing is sent.
using UnityEngine;

public class FlurryAndroid
{
    public static void onStartSession(string apiKey, bool arg1, bool arg2, bool arg3)
    {
        Debug.Log("Analytics: session started");
    }

    public static void logEvent(string eventName)
    {
        Debug.Log("Analytics: " + eventName);
    }
}
