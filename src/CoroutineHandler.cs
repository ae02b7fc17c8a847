/*
 * Keeps one object alive across scene loads that runs coroutines passed to it; other code reaches
 * it through the static instance.
 */
using UnityEngine;
using System.Collections;

public class CoroutineHandler : MonoBehaviour {

    public static CoroutineHandler instance = null;

    // Use this for initialization
    void Start()
    {
        // Set in Start, so the instance stays null until this object's first frame.
        instance = this;
    }

    void Awake()
    {
        DontDestroyOnLoad(this.transform);
    }

    public void HandleCoroutine(IEnumerator routine)
    {
        StartCoroutine(routine);
    }
}
