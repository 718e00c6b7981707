using UnityEngine;

/// <summary>
/// The game's music and sound effects: the background music playing and the one saved to come
/// back to, the ambient loop, mute, and the player's music and sound switches, kept in
/// PlayerPrefs. Nothing is audible here: what would play is only recorded.
/// </summary>
public static class SoundHelper
{
    private const string MUSIC_ON = "SoundHelper.isMusicOn";
    private const string SFX_ON = "SoundHelper.isSFXOn";

    public static string currentBG = string.Empty;
    public static string savedBG = string.Empty;
    public static string currentAMB = string.Empty;
    public static string lastSFX = string.Empty;
    public static bool muted;

    /// <summary>The first music played is the default one.</summary>
    public static string defaultBG = string.Empty;

    /// <summary>Audio would be played from the behaviour's game object.</summary>
    public static void Init(MonoBehaviour behaviour)
    {
    }

    public static bool isMusicOn
    {
        get { return PlayerPrefs.GetInt(MUSIC_ON, 1) == 1; }
        set { PlayerPrefs.SetInt(MUSIC_ON, value ? 1 : 0); }
    }

    public static bool isSFXOn
    {
        get { return PlayerPrefs.GetInt(SFX_ON, 1) == 1; }
        set { PlayerPrefs.SetInt(SFX_ON, value ? 1 : 0); }
    }

    public static void PlayBG(string name, bool loop = true, float fadeTime = 0f)
    {
        if (string.IsNullOrEmpty(defaultBG))
        {
            defaultBG = name;
        }
        currentBG = name;
    }

    public static void StopBG()
    {
        currentBG = string.Empty;
    }

    /// <summary>Keeps the music playing now, so PlaySavedBG can go back to it.</summary>
    public static void SaveCurrentBG()
    {
        savedBG = currentBG;
    }

    public static void PlaySavedBG(float fadeTime = 0f)
    {
        PlayBG(string.IsNullOrEmpty(savedBG) ? defaultBG : savedBG, true, fadeTime);
    }

    public static void PlayDefaultBG()
    {
        PlayBG(defaultBG, true);
    }

    public static void PlayAMB(string name)
    {
        currentAMB = name;
    }

    public static void StopAMB()
    {
        currentAMB = string.Empty;
    }

    public static void PlaySFX(string name, float volume = 1f)
    {
        if (isSFXOn && !muted)
        {
            lastSFX = name;
        }
    }

    public static void Mute(bool mute)
    {
        muted = mute;
    }
}
