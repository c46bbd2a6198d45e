// Stand-in for EasyFader (screen fade asset): a full-screen colour whose alpha runs over real time; nothing is drawn.
using System;
using UnityEngine;

public class EasyFader : MonoBehaviour
{
    static EasyFader instance;

    Color mColor = Color.clear;
    float mFrom, mTo, mDuration, mElapsed;
    bool mRunning;
    Action mOnDone;

    // The overlay colour now (alpha 0 = clear screen, 1 = covered).
    public static Color current
    {
        get { return instance != null ? instance.mColor : Color.clear; }
    }

    // Fades the screen into the colour, then calls onDone.
    public static void FadeIn(Color color, float time, Action onDone = null)
    {
        Begin(color, 0f, 1f, time, onDone);
    }

    // Fades from the colour to a clear screen, then calls onDone.
    public static void FadeOut(Color color, float time, Action onDone = null)
    {
        Begin(color, 1f, 0f, time, onDone);
    }

    static void Begin(Color color, float from, float to, float time, Action onDone)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("EasyFader");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<EasyFader>();
        }
        instance.mColor = new Color(color.r, color.g, color.b, from);
        instance.mFrom = from;
        instance.mTo = to;
        instance.mDuration = time;
        instance.mElapsed = 0f;
        instance.mOnDone = onDone;
        instance.mRunning = true;
    }

    // Unscaled time, so a paused game (timeScale 0) still fades.
    void Update()
    {
        if (!mRunning) return;
        mElapsed += Time.unscaledDeltaTime;
        float t = mDuration > 0f ? Mathf.Clamp01(mElapsed / mDuration) : 1f;
        mColor.a = Mathf.Lerp(mFrom, mTo, t);
        if (t < 1f) return;
        mRunning = false;
        Action done = mOnDone;
        mOnDone = null;
        if (done != null) done();
    }
}
