/*
 * Exposes login identity values as static properties backed by PlayerPrefs, so they persist
 * between launches and an unset string reads as empty.
 */
using UnityEngine;

public class KID {
    public static string naid {
        get {
            return PlayerPrefs.GetString("naid", string.Empty);
        }
        set {
            PlayerPrefs.SetString("naid", value);
        }
    }
    public static string uid {
        get {
            return PlayerPrefs.GetString("uid", string.Empty);
        }
        set {
            PlayerPrefs.SetString("uid", value);
        }
    }

    public static string access_token {
        get {
            return PlayerPrefs.GetString("access_token", string.Empty);
        }
        set {
            PlayerPrefs.SetString("access_token", value);
        }
    }

    public static string privetor_mail {
        get {
            return PlayerPrefs.GetString("privetor_mail", string.Empty);
        }
        set {
            PlayerPrefs.SetString("privetor_mail", value);
        }
    }

    public static bool isBindPrivetorId {
        get {
            // Stored as an int: 1 reads as true, while any other value, including an unset key,
            // reads as false.
            return PlayerPrefs.GetInt("isBindPrivetorId", 0) == 1;
        }
        set {
            PlayerPrefs.SetInt("isBindPrivetorId", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Held only in memory, unlike the other values, so it starts null on each launch.
    /// </summary>
    public static string temp_login_kmail { get; set; }
}
