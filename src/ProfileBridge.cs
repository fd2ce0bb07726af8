/*
 * Shows a public player profile in an immediate-mode GUI. ReceiveProfile parses JSON, then stores
 * it and forwards it to a TacticsGame on the same object; input that is unparseable or has no id
 * falls through to ClearProfile. Start seeds a local offline profile by the same JSON path. OnGUI
 * redraws each frame from the stored profile and status line, unless TacticsGame hides it.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

[Serializable]
public class PublicProfile
{
    public string id;
    public string username;
    public string displayName;
    public string bio;
    public string locale;
    public string theme;
    public string joinedAt;
}

[Preserve]
public class ProfileBridge : MonoBehaviour
{
    /// <summary>
    /// Null means no profile; both GUI panels branch on this.
    /// </summary>
    PublicProfile profile;
    Vector2 scroll;
    string updated = "Waiting for the authenticated website…";
    GUIStyle title, text, heading;

    void Start()
    {
        Application.targetFrameRate = 30;
        // Round-trips through JSON so the seed profile takes the same validation and forwarding
        // path as external input.
        ReceiveProfile(JsonUtility.ToJson(new PublicProfile {
            id = "desktop-local", username = "local", displayName = "Local Commander",
            bio = "Offline desktop campaign, saved on this computer. Website profiles and cloud saves are separate.",
            locale = "en", theme = "midnight", joinedAt = "Offline player"
        }));
    }

    [Preserve]
    public void ReceiveProfile(string json)
    {
        try
        {
            var next = JsonUtility.FromJson<PublicProfile>(json);
            // An empty id counts as no profile, so a JSON object missing "id" clears rather than
            // displays.
            if (next == null || string.IsNullOrEmpty(next.id))
            {
                ClearProfile();
                return;
            }
            profile = next;
            // The null-conditional makes the TacticsGame component optional; without it the
            // profile is only shown here.
            GetComponent<TacticsGame>()?.SetProfile(profile);
            updated = "Profile received by C# at " + System.DateTime.Now.ToString("HH:mm:ss");
        }
        catch (ArgumentException)
        {
            ClearProfile();
        }
    }

    [Preserve]
    public void ClearProfile()
    {
        profile = null;
        GetComponent<TacticsGame>()?.SetProfile(null);
        updated = "No authenticated profile. Sign in or reconnect on the website.";
    }

    void OnGUI()
    {
        var game = GetComponent<TacticsGame>();
        // With no TacticsGame attached the panel always draws; otherwise its ShowProfile flag
        // decides.
        if (game != null && !game.ShowProfile) return;

        // Scale the original 1000x620 design to the current screen size.
        GUI.matrix = Matrix4x4.Scale(new Vector3(Screen.width / 1000f, Screen.height / 620f, 1f));
        // Built lazily inside OnGUI because GUI.skin is only usable during GUI calls; title
        // doubles as the "already built" flag.
        if (title == null)
        {
            // Rich text is off so profile strings render literally rather than as markup.
            title = new GUIStyle(GUI.skin.label) { fontSize = 32, fontStyle = FontStyle.Bold, richText = false };
            heading = new GUIStyle(GUI.skin.label) { fontSize = 21, fontStyle = FontStyle.Bold, richText = false };
            text = new GUIStyle(GUI.skin.label) { fontSize = 18, wordWrap = true, richText = false };
            // This changes the shared skin's button size for every GUI drawn afterward, not just
            // this panel.
            GUI.skin.button.fontSize = 17;
        }

        GUI.Label(new Rect(35, 22, 930, 50), "ASTRA  /  UNITY PROFILE LAB", title);
        GUI.Label(new Rect(35, 76, 930, 28), updated, text);
        GUI.Box(new Rect(30, 125, 450, 455), "");
        GUI.Box(new Rect(500, 125, 470, 455), "");
        GUILayout.BeginArea(new Rect(52, 145, 406, 410));
        GUILayout.Label("01   PLAYER IDENTITY", heading);
        GUILayout.Space(20);
        if (profile == null)
        {
            GUILayout.Label("Your profile will appear here after sign-in. No passwords or session tokens enter this demo.", text);
        }
        else
        {
            GUILayout.Label(profile.displayName, title);
            GUILayout.Label("@" + profile.username, text);
            GUILayout.Space(20);
            GUILayout.Label("About you", heading);
            // The scroll position is stored in a field so it persists between frames.
            scroll = GUILayout.BeginScrollView(scroll, GUILayout.Height(180));
            GUILayout.Label(string.IsNullOrEmpty(profile.bio) ? "No bio yet. Edit your profile on the website." : profile.bio, text);
            GUILayout.EndScrollView();
        }
        GUILayout.EndArea();

        GUILayout.BeginArea(new Rect(522, 145, 426, 410));
        GUILayout.Label("02   PROFILE DATA", heading);
        GUILayout.Space(20);
        if (profile != null)
        {
            GUILayout.Label("Language:  " + profile.locale, text);
            GUILayout.Label("Theme:  " + profile.theme, text);
            GUILayout.Label("Joined:  " + profile.joinedAt, text);
            GUILayout.Space(12);
            GUILayout.Label("Profile ID", heading);
            GUILayout.Label(profile.id, text);
        }
        // Pushes the footer note to the bottom of the 410-high area, whether or not profile data
        // is shown.
        GUILayout.FlexibleSpace();
        GUILayout.Label("Offline profile. Campaign progress is saved locally, not synced to your website account.", text);
        GUILayout.EndArea();
    }
}
