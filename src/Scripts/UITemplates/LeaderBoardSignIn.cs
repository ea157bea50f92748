/*
 * A sign-in panel shown over a parent screen. Start hides it; Show activates it and sets
 * m_BypassClick on the parent's active buttons, and OnDisable clears the flag on those still
 * active. The gamertag and password buttons open InputFields bound to their own text. OK posts a
 * form through a coroutine, and SignInResult either records the user ID or shows the error dialog.
 * OnSignInComplete reports true on success and false on Back.
 */
using ExitGames.Client.Photon;
using System.Collections;
using UnityEngine;
using System.Linq;

public class LeaderBoardSignIn : MonoBehaviour
{
    public static LeaderBoardSignIn mSelf;
    public Clickable3DObject m_BackButton;
    public Clickable3DObject m_OkButton;
    public Clickable3DObject m_JoinButton;
    public Clickable3DObject m_GamertagButton;
    public Clickable3DObject m_PasswordButton;
    public TextMesh m_Heading;
    public TextMesh m_Description;
    public InputField m_GamertagField;
    public InputField m_PasswordField;
    public ErrorMessageDialog m_ErrorMessage;
    private GameObject m_ParentScreen;
    public string m_CameraTag;

    /// <summary>
    /// The parent's buttons that Show disabled, kept so OnDisable can re-enable them.
    /// </summary>
    private Clickable3DObject[] m_SourceButtons;
    public delegate void OnSignInComplete_EventHandler(LeaderBoardSignIn sender, bool complete);
    public event OnSignInComplete_EventHandler OnSignInComplete;
    void OnDestroy()
    {
        mSelf = null;
    }

    void OnDisable()
    {
        if (m_SourceButtons != null)
        {
            foreach (Clickable3DObject button in m_SourceButtons)
            {
                if (button.gameObject.active)
                    button.m_BypassClick = false;
            }
        }
        m_SourceButtons = null;
    }

    void Awake()
    {
        mSelf = this;
        m_BackButton.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_BackButton_OnMouseUp);
        m_OkButton.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_OkButton_OnMouseUp);
        m_GamertagButton.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_GamertagButton_OnMouseUp);
        m_PasswordButton.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_PasswordButton_OnMouseUp);
        m_GamertagField.InputComplete += new InputField.InputComplete_EventHandler(m_GamertagField_InputComplete);
        m_PasswordField.InputComplete += new InputField.InputComplete_EventHandler(m_PasswordField_InputComplete);
        m_JoinButton.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_JoinButton_OnMouseUp);
        m_Description.text = "In order to participate in the leaderboard you must be signed in.\n" +
                             "Enter your DaldaTec member name and password \n" +
                             "below or click \"Join\" to create an account." +
                             string.Empty;
    }

    void m_JoinButton_OnMouseUp(object sender, int fingerID)
    {
        // Opens the account registration page in the system browser.
        Application.OpenURL("https://www.daldatec.example/Registration.aspx");
    }

    void m_PasswordButton_OnMouseUp(object sender, int fingerID)
    {
        EditPassword();
    }

    void m_GamertagButton_OnMouseUp(object sender, int fingerID)
    {
        m_PasswordField.Hide();
        // Only one field edits at a time: the other is hidden before this one is shown.
        m_GamertagField.Show(ref m_GamertagButton.m_Text);
    }

    void m_OkButton_OnMouseUp(object sender, int fingerID)
    {
        // Reads m_Value for the real text, since the button captions may hold masked text. Nothing
        // is sent unless both fields are filled.
        if (!string.IsNullOrEmpty(m_GamertagField.m_Value) &&
            !string.IsNullOrEmpty(m_PasswordField.m_Value))
        {
            StartCoroutine(SignInUser(m_GamertagField.m_Value,
                                      m_PasswordField.m_Value));
        }
    }

    void m_BackButton_OnMouseUp(object sender, int fingerID)
    {
        // Deactivating fires OnDisable, which restores the parent's buttons before the parent is
        // reactivated.
        mSelf.gameObject.SetActive(false);
        if (m_ParentScreen != null)
        {
            m_ParentScreen.SetActiveRecursively(true);
        }
        if (OnSignInComplete != null)
        {
            OnSignInComplete(this, false);
        }
    }

    void SignInResult(string username, string result)
    {
        // Expects text such as "x=123". A positive number after '=' signs the user in; otherwise
        // the text before '=' is shown as the error, or a generic message if that is empty.
        // int.Parse throws on a non-numeric ID.
        string[] results = result.Split('=');
        int userID = 0;
        if (results.Length > 1)
            userID = int.Parse(results[1]);
        if (userID > 0)
        {
            mSelf.gameObject.SetActive(false);
            ProfileScreen.SignInUserID(userID, username);
            if (OnSignInComplete != null)
            {
                OnSignInComplete(this, true);
            }
        }
        else if (results[0].Length > 0)
        {
            m_ErrorMessage.Show(results[0]);
        }
        else
            m_ErrorMessage.Show("An unknown error occurred when attempting to sign in.\nPlease contact support.");
    }

    void m_PasswordField_InputComplete(InputField sender, string text)
    {
        m_PasswordButton.m_Text.text = text;
    }

    void m_GamertagField_InputComplete(InputField sender, string text)
    {
        m_GamertagButton.m_Text.text = text;
        // On desktop, finishing the gamertag moves straight to the password; on other platforms,
        // the user taps the password button.
        if (Application.isEditor | Application.platform == RuntimePlatform.WindowsPlayer)
        {
            EditPassword();
        }
    }

    private void EditPassword()
    {
        m_GamertagField.Hide();
        m_PasswordField.Show(ref m_PasswordButton.m_Text);
    }

    void Start()
    {
        // The camera tag is broadcast before the panel deactivates itself, so children can pick up
        // their camera first.
        if (m_CameraTag != string.Empty)
        {
            gameObject.BroadcastMessage("SetCameraForTag", m_CameraTag, SendMessageOptions.DontRequireReceiver);
        }
        this.gameObject.SetActive(false);
    }

    public void Show(GameObject parentScreen)
    {
        this.gameObject.SetActive(true);
        m_ErrorMessage.gameObject.SetActive(false);
        m_ParentScreen = parentScreen;
        m_SourceButtons = null;
        if (m_ParentScreen != null)
        {
            m_SourceButtons = m_ParentScreen.GetComponentsInChildren<Clickable3DObject>();
            foreach (Clickable3DObject button in m_SourceButtons)
            {
                // Only buttons active now are suppressed and later restored.
                if (button.gameObject.active)
                {
                    button.m_BypassClick = true;
                }
            }
        }
    }
    IEnumerator SignInUser(string username, string password)
    {
        string timeString = Time.time.ToString();
        WWWForm frm = new WWWForm();
        frm.AddField("act", "SIUE");
        frm.AddField("UID", username);
        frm.AddField("TS", timeString);
        frm.AddField("Source", "Leaderboard");

        // The password is not sent as its own field; only CreateSerial applied to the time string,
        // password and username is sent.
        frm.AddField("PE", ScreenLeaderboard.CreateSerial(timeString + password + username));

        WWW w = new WWW(SharedCode.TELLEREN_Data, frm);

        yield return w;
        // A request error passes an empty string, which makes SignInResult show the generic
        // message.
        SignInResult(username, string.IsNullOrEmpty(w.error) ? w.text : string.Empty);
    }

    public void ValidateProfileName()
    {
        string gamertag = ParseGamerTag(m_GamertagButton.m_Text.text);
    }
    /// <summary>
    /// Parses a string to remove any characters in the IgnoredCharacters List 
    /// </summary>
    private string ParseGamerTag(string gamerTag)
    {
        // For example, "a b.c" becomes "abc".
        char[] gamerCharArray = gamerTag.ToCharArray();
        gamerTag = string.Empty;
        foreach (char ch in gamerCharArray)
        {
            if (!IsCharIgnored(ch))
                gamerTag += ch;
        }
        return gamerTag;
    }

    void Update()
    {

    }

    private bool IsCharIgnored(char c)
    {
        // The same characters as InputField's default ignore list, but fixed in code here.
        return "|,./;'[]\\<>?:\"{}!@#$%^&*()-=_+ ".Contains(c.ToString());
    }
}
