/*
 * Wraps Debug.Log, LogError and LogWarning so each call returns without logging when
 * Config.RELEASE_VERSION is true, as it is declared. Callers still build their message arguments
 * before the check, so string concatenation in a call still costs time.
 */
using UnityEngine;
using System;

public class CookieLog : MonoBehaviour {

    public static void Log(object message)
    {
		if (Config.RELEASE_VERSION) {
			return;
		}
        Debug.Log(message);
    }

    public static void Log(object message, UnityEngine.Object context)
    {
		if (Config.RELEASE_VERSION) {
			return;
		}
        Debug.Log(message, context);
    }

    public static void LogError(object message)
    {
		if (Config.RELEASE_VERSION) {
			return;
		}
        Debug.LogError(message);
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
		if (Config.RELEASE_VERSION) {
			return;
		}
        Debug.LogError(message, context);
    }

    public static void LogWarning(object message)
    {
		if (Config.RELEASE_VERSION) {
			return;
		}
        Debug.LogWarning(message);
    }

    public static void LogWarning(object message, UnityEngine.Object context)
    {
		if (Config.RELEASE_VERSION) {
			return;
		}
        Debug.LogWarning(message, context);
    }

    public static void Assert(bool condition)
    {
		if (Config.RELEASE_VERSION) {
			return;
		}
    }

    public static void Assert(bool condition, string message)
    {
		if (Config.RELEASE_VERSION) {
			return;
		}
    }

    void Start()
    {

    }

    void Update()
    {
    }
}
