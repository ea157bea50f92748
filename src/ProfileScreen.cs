/*
 * Keeps local player profiles in one static XML document, held in memory and stored as the
 * "PlayerProfiles" preference string. It also drives the profile-selection screen: three profile
 * slots, matching delete buttons, a confirm prompt and a new-name input box. Per-profile
 * statistics and awards sit under a sub-element chosen by the static game type and difficulty, and
 * are created on demand. Reads go through static caches keyed only by field or award, so
 * ClearCachedValues is the only thing that drops them. Leaderboard sign-in details live in a
 * separate preference XML that is parsed fresh on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class ProfileScreen : UnityEngine.MonoBehaviour
{

    public enum GameType
    {
        Classic,
        Elimination
    }

    public enum MatchType
    {
        Online,
        Offline
    }

    public enum Difficulty
    {
        Newbie,
        Easy,
        Normal,
        Hard,

        /// <summary>
        /// A sentinel after the real levels, so its value, 4, equals the count of difficulties.
        /// </summary>
        LastEnum
    }

    public enum ProfileFields
    {
        Matches_Played,
        Rounds_Played,
        Matches_Won,
        Rounds_Won,
        Cards_Dealt,
        Cards_Played,
        Last_Cards_Played,
        Last_Cards_Won,
        Jokers_Played,
        Aces_Played,
        Jacks_Played,
        Sevens_Played,
        Fours_Played,
        Twos_Played,

        Fastest_LastCard,
        Fours_In_A_Row,
        Largest_Two_Chain,

        /// <summary>
        /// A sentinel whose value, 17, equals the number of record fields before it.
        /// </summary>
        LastEnum
    }

    public enum Awards
    {
        Drawless_Round,
        Drawless_Match,
        Domination,
        Easy_Out,
        Parting_Gift,
        Salt_In_The_Wound,
        Speed_Dial,
        What_Goes_Around_Comes_Around,
        TwoTimer,
        Smooth_Move,
        Ruthless,
        Avid_Gamer,
        Dedication,
        TwoImpossible,
        Classic_Style,
        From_The_Grave,
        Eliminator,
        Master_Eliminator,
        Triple_Kill,
        Twos_For_Everyone,
        Jokers_For_Everyone,
        Social,
        Spread_The_Word,
        Full_House,
        Nukeking,
        Undead,
        Nuketacular,
        Lucky_Joker,
        Comeback,
        Vengeance,
        Out_With_A_Bang,
        Wild_Child,
    }

    /// <summary>
    /// Highest award index counted for the current game type; CountAwardsCompleted loops from 0 up
    /// to it inclusive. Classic stops at TwoImpossible (index 13, so 14 awards). Elimination stops
    /// at Jokers_For_Everyone (index 20, so 21 awards). Awards after index 20 are never counted.
    /// </summary>
    public static Awards MaxAward
    {
        get
        {
            switch (mGameType)
            {
                case GameType.Classic:
                    return Awards.TwoImpossible;

                case GameType.Elimination:
                default:
                    return Awards.Jokers_For_Everyone;
            }
            
        }
    }

    public TextInputBox m_TextInputBox;
    /// <summary>
    /// Root element &lt;Profiles&gt; holding &lt;PlayerProfile ScreenName="..."&gt; children. It
    /// stays null until LoadProfiles runs, and it is shared by every instance and static method.
    /// </summary>
    private static XmlDocument mProfilesXML;
    public GameMenu3D m_ProfileMenuButtons;
    public GameMenu3D m_DeleteProfileButtons;
    public GameMenu3D m_DeleteConfirmationPrompt;
    /// <summary>
    /// Set by any LoadProfileButtons call. Once set, Update's InitializeProfileButtons does
    /// nothing.
    /// </summary>
    private bool m_ButtonsInitialized;

    /// <summary>
    /// Screen name picked with a delete button, held until the confirmation prompt is answered;
    /// empty means nothing is pending.
    /// </summary>
    private string m_ProfileToDelete = string.Empty;

    private static string mCurrentProfile = string.Empty;

    public static string CurrentProfile
    {
        get
        {
            return PhotonNetwork.inRoom || PhotonNetwork.insideLobby ? PhotonNetwork.playerName : mCurrentProfile;
        }
    }

    /// <summary>
    /// These two statics choose the records and awards sub-path (ProfileSubPath) and the award
    /// range (MaxAward).
    /// </summary>
    public static Difficulty mDifficulty = Difficulty.Normal;
    public static GameType mGameType = GameType.Classic;

    public Clickable3DObject m_LBSignInStatus;
    private UnityEngine.TextMesh m_LBStatusText;

    public LeaderBoardSignIn m_LeaderBoardSignInPrefab;
    public UnityEngine.GameObject m_MenusRoot;

    private int m_userID;
    private string m_userName = string.Empty;

    public static string LeaderboardSignInKey = "lbsignin";

    /// <summary>
    /// Keyed only by field or award, not by profile or mode, so values read for one profile are
    /// returned for any other until ClearCachedValues runs.
    /// </summary>
    private static Dictionary<ProfileFields, string> mCachedRecords = new Dictionary<ProfileFields, string>();
    private static Dictionary<Awards, bool> mCachedAwards = new Dictionary<Awards, bool>();

    /// <summary>
    /// Handlers are wired in Awake, so they exist before any Start runs. The status label is the
    /// first TextMesh under the sign-in object.
    /// </summary>
    void Awake()
    {
        m_ProfileMenuButtons.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_ProfileMenuButtons_ButtonClicked);
        m_DeleteProfileButtons.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_DeleteProfileButtons_ButtonClicked);
        m_DeleteConfirmationPrompt.ButtonClicked += new GameMenu3D.ButtonClicked_EventHandler(m_DeleteConfirmationPrompt_ButtonClicked);
        m_TextInputBox.InputComplete += new TextInputBox.InputComplete_EventHandler(m_TextInputBox_InputComplete);
        m_LBSignInStatus.OnMouseUp += new Clickable3DObject.OnMouseUp_EventHandler(m_LBSignInStatus_OnMouseUp);
        m_LBStatusText = m_LBSignInStatus.GetComponentInChildren<UnityEngine.TextMesh>();
    }

    void mSelf_OnSignInComplete(LeaderBoardSignIn sender, bool complete)
    {
        LoadProfileButtons();
        UpdateSignedInUser();
    }

    void m_LBSignInStatus_OnMouseUp(object sender, int fingerID)
    {
        LeaderBoardSignIn.mSelf.Show(m_MenusRoot);
    }

    void Start()
    {
        LeaderBoardSignIn.mSelf.OnSignInComplete += new LeaderBoardSignIn.OnSignInComplete_EventHandler(mSelf_OnSignInComplete);
        m_DeleteProfileButtons.TextVisible = false;
        m_DeleteConfirmationPrompt.Visible = false;

        LoadProfileButtons();

        UpdateSignedInUser();
    }

    /// <summary>
    /// Treats the user as signed in only when the stored UserID is above 0. The label then reads
    /// yellow with the name, otherwise red.
    /// </summary>
    private void UpdateSignedInUser()
    {
        GetUserIDs(out m_userID, out m_userName);

        SharedCode.LeaderBoardStats.Initialize();

        if (m_userID > 0)
        {
            m_LBStatusText.text = @"Signed in as " + m_userName;
            // Renderer.material gives this renderer its own material instance, so the colour
            // change does not reach other objects.
            m_LBStatusText.GetComponent<UnityEngine.Renderer>().material.color = UnityEngine.Color.yellow;
        }
        else
        {
            m_LBStatusText.text = @"Not signed in to Leaderboard";
            m_LBStatusText.GetComponent<UnityEngine.Renderer>().material.color = UnityEngine.Color.red;
        }
    }

    public static void ClearCachedValues()
    {
        mCachedRecords.Clear();
        mCachedAwards.Clear();
    }

    /// <summary>
    /// Only "Yes" deletes. The node is removed from the document before SaveProfiles, so the stored
    /// string no longer contains it. Every caption then clears the pending name, hides the prompt
    /// and restores the menus.
    /// </summary>
    void m_DeleteConfirmationPrompt_ButtonClicked(object sender, string caption)
    {
        switch (caption)
        {
            case "Yes":
                if (m_ProfileToDelete != string.Empty)
                {
                    XmlNode xmlCurrentProfile = FindProfileNode(m_ProfileToDelete);
                    if (xmlCurrentProfile != null)
                    {
                        mProfilesXML.DocumentElement.RemoveChild(xmlCurrentProfile);
                    }

                    LoadProfileButtons();

                    SaveProfiles();
                }
                break;
        }
        m_ProfileToDelete = string.Empty;

        m_DeleteConfirmationPrompt.Visible = false;
        ToggleProfileButtons(true);
        LoadProfileButtons();
    }

    /// <summary>
    /// An empty caption is ignored, so clicking a delete button with no profile does not open the
    /// prompt.
    /// </summary>
    void m_DeleteProfileButtons_ButtonClicked(object sender, string caption)
    {
        if (caption != string.Empty)
        {
            ToggleProfileButtons(false);
            m_ProfileToDelete = caption;
            m_DeleteConfirmationPrompt.Visible = true;
        }
    }

    /// <summary>
    /// Empty slots carry the caption "New Profile", so they open the name input. Any caption other
    /// than the two fixed ones is taken as a profile name, becomes mCurrentProfile, and the
    /// GameType scene is loaded.
    /// </summary>
    void m_ProfileMenuButtons_ButtonClicked(object sender, string caption)
    {
        switch (caption)
        {
            case "New Profile":
                m_TextInputBox.Show();
                ToggleProfileButtons(false);
                break;
            case "Back":
                UnityEngine.Application.LoadLevel("Splash");
                break;
            default:
                mCurrentProfile = caption;
                UnityEngine.Application.LoadLevel("GameType");

                break;
        }
    }

    /// <summary>
    /// Runs every frame from Update until a load has happened. It loads only when both menus exist
    /// and report buttons.
    /// </summary>
    private void InitializeProfileButtons()
    {
        if (!m_ButtonsInitialized)
        {
            if (this.m_ProfileMenuButtons != null && this.m_ProfileMenuButtons.ButtonsLength > 0 && this.m_DeleteProfileButtons != null && m_DeleteProfileButtons.ButtonsLength > 0)
            {
                LoadProfileButtons();
            }
        }
    }

    /// <summary>
    /// Refills the three profile slots. Each slot first gets the "New Profile" placeholder, then
    /// the first three non-blank profiles in document order fill them. Example: profiles A, "" and
    /// B give slots A, B and New Profile, with delete buttons 0 and 1 shown and 2 hidden. Profiles
    /// beyond the third get no button.
    /// </summary>
    private void LoadProfileButtons()
    {
        LoadProfiles();

        // Blank profiles are collected here and removed only after the loop, so the child list is
        // not changed while it is being enumerated.
        List<XmlNode> removeProfiles = new List<XmlNode>();

        int i = 0;

        for (i = 0; i < 3; i++)
        {
            m_ProfileMenuButtons.SetButtonCaption(i, "New Profile");
        }

        i = 0;
        foreach (XmlNode node in mProfilesXML.DocumentElement.ChildNodes)
        {
            if (string.IsNullOrEmpty(node.Attributes["ScreenName"].InnerText)) //this profile is blank (save time and remove it)
            {
                removeProfiles.Add(node);
            }
            else
            {
                // i counts only non-blank profiles, so a blank one does not leave a gap in the
                // slots.
                if (i < 3)
                {
                    m_ProfileMenuButtons.SetButtonCaption(i, node.Attributes["ScreenName"].InnerText);
                }
                i++;
            }
        }

        for (int j = 0; j < 3; j++)
        {
            // The input box rejects "new profile" in any letter case. A profile created through it
            // therefore never matches this placeholder check.
            if (m_ProfileMenuButtons.GetButtonCaption(j) == "New Profile")
            {
                m_DeleteProfileButtons.ToggleButton(j, false);
            }
            else
            {
                m_DeleteProfileButtons.ToggleButton(j, true);
                m_DeleteProfileButtons.SetButtonCaption(j, m_ProfileMenuButtons.GetButtonCaption(j));
            }
        }

        // The removal is in memory only; it reaches storage on the next SaveProfiles call.
        while (removeProfiles.Count > 0)
        {
            mProfilesXML.DocumentElement.RemoveChild(removeProfiles[0]);
            removeProfiles.RemoveAt(0);
        }
        m_DeleteProfileButtons.TextVisible = false;

        this.m_ButtonsInitialized = true;
    }

    void Update()
    {
        InitializeProfileButtons();
    }

    /// <summary>
    /// "Cancel" restores the menus and closes the box. Any other caption reads the box's Text.
    /// Empty text does nothing and leaves the box open. A rejected name keeps the box open with an
    /// error caption. Only a successful CreateNewProfile closes it and reloads the slots.
    /// </summary>
    void m_TextInputBox_InputComplete(object sender, string caption)
    {
        if (caption == "Cancel") //User decided not to create a profile
        {
            ToggleProfileButtons(true);
            LoadProfileButtons();
            m_TextInputBox.Hide();
        }
        else
        {
            if (!string.IsNullOrEmpty(m_TextInputBox.Text))
            {
                // Compares in lower case, so "New Profile" and "NEW PROFILE" are both rejected.
                // Names containing angle brackets are rejected as well.
                if (m_TextInputBox.Text.ToLower() == "new profile" || m_TextInputBox.Text.Contains("<") || m_TextInputBox.Text.Contains(">")) //NAme is invalid
                {
                    m_TextInputBox.Caption = "Invalid Name.  Enter a Different Name.";
                }
                else if (!CreateNewProfile(m_TextInputBox.Text)) //profile already exists
                {
                    m_TextInputBox.Caption = "Profile Exists.  Enter a Different Name.";
                }
                else//profile successfully created
                {
                    ToggleProfileButtons(true);
                    LoadProfileButtons();
                    m_TextInputBox.Hide();
                }
            }
        }
    }

    /// <summary>
    /// Delete-button text is hidden whether the menus are being shown or hidden.
    /// </summary>
    private void ToggleProfileButtons(bool enabled)
    {
        m_ProfileMenuButtons.Visible = enabled;
        m_DeleteProfileButtons.Visible = enabled;
        m_DeleteProfileButtons.TextVisible = false;
    }

    public static void LoadProfiles()
    {
        LoadProfiles(false);
    }

    /// <summary>
    /// Parses the stored string only on first use or when forced. A forced read replaces the
    /// in-memory document, dropping unsaved changes, and does not clear the caches. With no stored
    /// string it starts from an empty &lt;Profiles&gt; root.
    /// </summary>
    public static void LoadProfiles(bool ForceDiskRead)
    {
        if (ForceDiskRead || mProfilesXML == null)
        {
            mProfilesXML = new XmlDocument();
            // With no resolver, parsing fetches no external resources such as DTDs.
            mProfilesXML.XmlResolver = null;
            string PlayerProfiles = SharedCode.Prefs_ReadString("PlayerProfiles");
            if (!string.IsNullOrEmpty(PlayerProfiles))
            {
                mProfilesXML.LoadXml(PlayerProfiles);
            }
            else
            {
                mProfilesXML.LoadXml("<Profiles></Profiles>");
            }
        }
    }

    /// <summary>
    /// Linear, case-sensitive match on ScreenName over PlayerProfile elements; returns null when
    /// none match. It skips other element names and nodes without attributes. It expects
    /// mProfilesXML to be loaded already, which every caller ensures.
    /// </summary>
    private static XmlNode FindProfileNode(string screenName)
    {
        foreach (XmlNode node in mProfilesXML.DocumentElement.ChildNodes)
        {
            if (node.Name != "PlayerProfile" || node.Attributes == null)
            {
                continue;
            }

            XmlAttribute screenNameAttribute = node.Attributes["ScreenName"];
            if (screenNameAttribute != null && screenNameAttribute.InnerText == screenName)
            {
                return node;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns false for an empty name or one already present. Otherwise it appends the profile and
    /// saves the whole document at once. The record and award getters call this first, so looking
    /// up an unknown name creates and stores a profile for it.
    /// </summary>
    public static bool CreateNewProfile(string screenName)
    {
        if (string.IsNullOrEmpty(screenName))
        {
            return false;
        }

        if (mProfilesXML == null)
        {
            LoadProfiles();
        }

        if (GetProfile(screenName) != null)
        {
            return false;
        }

        XmlNode newProfile = mProfilesXML.CreateElement("PlayerProfile");
        XmlAttribute screenNameAttribute = mProfilesXML.CreateAttribute("ScreenName");
        newProfile.Attributes.Append(screenNameAttribute);
        newProfile.Attributes["ScreenName"].InnerText = screenName;

        mProfilesXML.DocumentElement.AppendChild(newProfile);

        SaveProfiles();

        return true;
    }

    /// <summary>
    /// Parses the sign-in preference into a new document on every call. With nothing stored it
    /// returns an empty &lt;LBInfo/&gt; element. Edits to the returned node persist only when
    /// written back, as the sign-in and sign-out methods do.
    /// </summary>
    public static XmlNode GetLeaderboardPlayerPrefs()
    {
        string xmlSource = SharedCode.Prefs_ReadString(ProfileScreen.LeaderboardSignInKey);
        if (string.IsNullOrEmpty(xmlSource))
        {
            xmlSource = @"<LBInfo/>";
        }

        XmlDocument xmlResult = new XmlDocument();
        xmlResult.XmlResolver = null;
        xmlResult.LoadXml(xmlSource);

        return xmlResult.DocumentElement;
    }

    /// <summary>
    /// Writes the whole owning document back, not just the element, so the stored string stays a
    /// complete XML document.
    /// </summary>
    public static void SignInUserID(int userID, string userName)
    {
        XmlNode lbInfoNode = GetLeaderboardPlayerPrefs();
        if (lbInfoNode != null)
        {
            SharedCode.SetAttributeValue(lbInfoNode, "UserID", userID.ToString(), SharedCode.SetAttributeCondition.None);
            SharedCode.SetAttributeValue(lbInfoNode, "UserName", userName, SharedCode.SetAttributeCondition.None);

            SharedCode.Prefs_WriteString(ProfileScreen.LeaderboardSignInKey, lbInfoNode.OwnerDocument.OuterXml);
        }
    }

    //For providing a way to disassociate user when signing off.
    public static void SignOutUser()
    {
        XmlNode lbInfoNode = GetLeaderboardPlayerPrefs();
        if (lbInfoNode != null)
        {
            SharedCode.SetAttributeValue(lbInfoNode, "UserID", "0", SharedCode.SetAttributeCondition.None_AllowBlank);
            SharedCode.SetAttributeValue(lbInfoNode, "UserName", string.Empty, SharedCode.SetAttributeCondition.None_AllowBlank);

            SharedCode.Prefs_WriteString(ProfileScreen.LeaderboardSignInKey, lbInfoNode.OwnerDocument.OuterXml);
        }
    }

    /// <summary>
    /// The outputs default to 0 and empty and keep those values if the node were missing. The
    /// return value is true only for a positive ID.
    /// </summary>
    public static bool GetUserIDs(out int userID, out string userName)
    {
        userID = 0;
        userName = string.Empty;

        XmlNode lbInfoNode = GetLeaderboardPlayerPrefs();
        if (lbInfoNode != null)
        {
            userID = SharedCode.GetAttributeValue_Int(lbInfoNode, "UserID");
            userName = SharedCode.GetAttributeValue(lbInfoNode, "UserName");

            return userID > 0;
        }

        return false;
    }

    public static int GetSignedIn_UserID()
    {
        XmlNode lbInfoNode = GetLeaderboardPlayerPrefs();
        if (lbInfoNode != null)
        {
            return SharedCode.GetAttributeValue_Int(lbInfoNode, "UserID");
        }

        return 0;
    }

    public static string GetSignedIn_UserName()
    {
        XmlNode lbInfoNode = GetLeaderboardPlayerPrefs();
        if (lbInfoNode != null)
        {
            return SharedCode.GetAttributeValue(lbInfoNode, "UserName");
        }

        return string.Empty;
    }
    /// <summary>
    /// Serializes the entire profile document into one preference string. It does nothing before
    /// the first load.
    /// </summary>
    public static void SaveProfiles()
    {
        if (mProfilesXML != null)
        {
            SharedCode.Prefs_WriteString("PlayerProfiles", mProfilesXML.OuterXml);
        }
    }

    public static XmlNode GetProfile(string screenName)
    {
        if (string.IsNullOrEmpty(screenName))
        {
            return null;
        }

        if (mProfilesXML == null)
        {
            ProfileScreen.LoadProfiles();
        }

        return FindProfileNode(screenName);
    }

    /// <summary>
    /// Returns true for any non-empty name. The records node is
    /// &lt;PlayerProfile&gt;/&lt;ProfileSubPath&gt;/Records. Example: Elimination on Hard gives
    /// Elimination_Hard/Records, and Classic on Normal gives Normal/Records. Missing elements are
    /// created in memory by GetSubNode.
    /// </summary>
    public static bool GetRecords(string screenName, out XmlNode xmlRecords)
    {
        xmlRecords = null;

        if (string.IsNullOrEmpty(screenName))
        {
            return false;
        }

        if (mProfilesXML == null)
        {
            ProfileScreen.LoadProfiles();
        }

        xmlRecords = GetSubNode(FindProfileNode(screenName), ProfileSubPath + "/Records");

        return true;
    }

    public static XmlNode GetAwards(string screenName)
    {
        if (string.IsNullOrEmpty(screenName))
        {
            return null;
        }

        if (mProfilesXML == null)
        {
            ProfileScreen.LoadProfiles();
        }

        return GetSubNode(FindProfileNode(screenName), ProfileSubPath + "/Awards");
    }

    /// <summary>
    /// Settings sit in one GameSettings element per profile, shared by all modes. An absent
    /// attribute yields strDefault, but an empty screen name yields null.
    /// </summary>
    public static string GetProfileSetting(string screenName, string settingName, string strDefault)
    {
        if (string.IsNullOrEmpty(screenName))
        {
            return null;
        }

        if (mProfilesXML == null)
        {
            ProfileScreen.LoadProfiles();
        }

        XmlNode xmlSetting = GetSubNode(FindProfileNode(screenName), "GameSettings");
        return GetAttributeValue(ref xmlSetting, settingName, strDefault);
    }

    /// <summary>
    /// Changes the document in memory only; a SaveProfiles call is needed to store it.
    /// </summary>
    public static void SetProfileSetting(string screenName, string settingName, string settingValue)
    {
        if (mProfilesXML == null)
        {
            ProfileScreen.LoadProfiles();
        }

        XmlNode xmlSetting = GetSubNode(FindProfileNode(screenName), "GameSettings");
        SetAttributeValue(ref xmlSetting, settingName, settingValue);
    }

    /// <summary>
    /// Walks a slash-separated path and skips empty segments, so "a//b/" acts like "a/b". Each
    /// missing segment is created as a child element before descending into it. Example:
    /// "Normal/Records" on a bare profile adds &lt;Normal&gt;&lt;Records/&gt;&lt;/Normal&gt; and
    /// returns Records. An empty path returns parent itself.
    /// </summary>
    public static XmlNode GetSubNode(XmlNode parent, string childPath)
    {
        XmlNode child = null;
        string[] paths = childPath.Split(new Char[] { '/' });
        foreach (string path in paths)
        {
            if (path != string.Empty)
            {
                child = parent.SelectSingleNode(path);
                if (child == null)
                {
                    parent.AppendChild(parent.OwnerDocument.CreateElement(path));
                }

                parent = parent.SelectSingleNode(path);
            }
        }

        return parent;
    }

    /// <summary>
    /// Classic keys records by difficulty alone, while other types prefix the game type, so the two
    /// modes keep separate statistics.
    /// </summary>
    private static string ProfileSubPath
    {
        get
        {
            switch (ProfileScreen.mGameType)
            {
                case GameType.Classic:
                    return ProfileScreen.mDifficulty.ToString();

                case GameType.Elimination:
                default:
                    return ProfileScreen.mGameType.ToString() + @"_" + ProfileScreen.mDifficulty.ToString();
            }
        }
    }

    /// <summary>
    /// Resolves the seat's screen name and always bypasses the cache, so seat lookups neither read
    /// nor fill the per-field cache.
    /// </summary>
    public static string GetRecordsValue(Globals.CardPosition position, ProfileFields field)
    {
        string screenName = IconFrame.GetScreenName(position);
        return GetRecordsValue(screenName, field, true);
    }

    public static string GetRecordsValue(string screenName, ProfileFields field)
    {
        return GetRecordsValue(screenName, field, false);
    }

    /// <summary>
    /// A cache hit returns without touching the XML. On a miss, the profile is created and saved if
    /// absent, then the attribute is read with "0" as its default. IncrementRecordsValue does not
    /// update mCachedRecords, so a cached value stays as first read until ClearCachedValues.
    /// </summary>
    public static string GetRecordsValue(string screenName, ProfileFields field, bool bypassCaching)
    {
        string retValue = string.Empty;
        if (!bypassCaching)
        {
            if (ProfileScreen.mCachedRecords.TryGetValue(field, out retValue))
            {
                return retValue;
            }
        }

        CreateNewProfile(screenName);
        XmlNode xmlRecords = null;

        if (!GetRecords(screenName, out xmlRecords))
        {
            return @"0";
        }

        String returnValue = GetAttributeValue(ref xmlRecords, field.ToString(), @"0");

        if (!bypassCaching)
        {
            // Add cannot collide here, because the TryGetValue above missed for this key.
            mCachedRecords.Add(field, returnValue);
        }

        return returnValue;
    }

    /// <summary>
    /// Linear search by exact attribute name, returning strDefault when it is absent. node must not
    /// be null.
    /// </summary>
    public static string GetAttributeValue(ref XmlNode node, string attributeName, string strDefault)
    {
        for (int j = 0; j < node.Attributes.Count; j++)
        {
            if (node.Attributes[j].Name == attributeName)
            {
                return node.Attributes[j].InnerText;
            }
        }
        return strDefault;
    }

    /// <summary>
    /// Overwrites an existing attribute or appends a new one. The change is in memory only.
    /// </summary>
    public static void SetAttributeValue(ref XmlNode node, string attributeName, string value)
    {
        for (int j = 0; j < node.Attributes.Count; j++)
        {
            if (node.Attributes[j].Name == attributeName)
            {
                node.Attributes[j].InnerText = value;
                return;
            }
        }
        node.Attributes.Append(node.OwnerDocument.CreateAttribute(attributeName));
        node.Attributes[attributeName].InnerText = value;
    }

    /// <summary>
    /// Only the bottom seat's profile is updated. The stored text is parsed as a float, and the new
    /// value is written according to the field's rule.
    /// </summary>
    public static void IncrementRecordsValue(Globals.CardPosition position, ProfileFields field, float amountToAdd)
    {
        if (position != Globals.CardPosition.Player_Bottom)
        {
            return;
        }

        string screenName = IconFrame.GetScreenName(Globals.CardPosition.Player_Bottom);
        CreateNewProfile(screenName);

        XmlNode xmlRecords = null;

        if (GetRecords(screenName, out xmlRecords))
        {
            if (xmlRecords != null)
            {
                var val = GetAttributeValue(ref xmlRecords, field.ToString(), @"0");

                float oldValue = float.Parse(val);

                switch (field)
                {
                    case ProfileFields.Largest_Two_Chain:
                        if (amountToAdd > oldValue)
                        {
                            // The int cast truncates, so a chain of 3.7 is stored as "3".
                            SetAttributeValue(ref xmlRecords, field.ToString(), ((int)amountToAdd).ToString());
                        }
                        break;

                    case ProfileFields.Fours_In_A_Row:
                        if (amountToAdd > oldValue)
                        {
                            SetAttributeValue(ref xmlRecords, field.ToString(), ((int)amountToAdd).ToString());
                        }
                        break;

                    // A stored 0 means no record yet. Example: with 2.5 stored, 1.8 replaces it
                    // and 3 is ignored. The in-memory best speed in LastCardDialog follows the
                    // same rule.
                    case ProfileFields.Fastest_LastCard:
                        if (oldValue == 0 || amountToAdd < oldValue)
                        {
                            SetAttributeValue(ref xmlRecords, field.ToString(), amountToAdd.ToString());
                        }
                        if (LastCardDialog.mPlayersBestSpeed == 0 || amountToAdd < LastCardDialog.mPlayersBestSpeed)
                        {
                            LastCardDialog.mPlayersBestSpeed = amountToAdd;
                        }
                        break;

                    default:
                        // Counters add and truncate the sum. Example: Matches_Won "99" plus 1
                        // stores "100", which meets the Avid_Gamer threshold. Nothing here saves,
                        // so the change waits for the next SaveProfiles, such as the one inside
                        // SetAwardsCompleted.
                        SetAttributeValue(ref xmlRecords, field.ToString(), ((int)(amountToAdd + oldValue)).ToString());
                        // Both thresholds are checked on every increment past them.
                        // SetAwardsCompleted's local branch then skips awards already stored as
                        // completed.
                        if (field == ProfileFields.Matches_Won && (amountToAdd + oldValue) >= 100)
                        {
                            ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Avid_Gamer);
                        }
                        if (field == ProfileFields.Matches_Won && (amountToAdd + oldValue) >= 1000)
                        {
                            ProfileScreen.SetAwardsCompleted(Globals.CardPosition.Player_Bottom, ProfileScreen.Awards.Dedication);
                        }
                        break;
                }
            }
        }
    }


    /// <summary>
    /// Only the bottom seat earns awards. With Play Games signed in, the achievement id is looked
    /// up from "achievement_" plus the lowercased award name, for example achievement_avid_gamer,
    /// and unlocked on every call. Locally the award is stored under CurrentProfile only if it is
    /// not already completed, checked against the XML rather than the cache. The stale cache entry
    /// is then removed, the whole document saved, and the award queued for display when an
    /// AwardsBox exists.
    /// </summary>
    public static void SetAwardsCompleted(Globals.CardPosition position, ProfileScreen.Awards award)
    {
        if (position != Globals.CardPosition.Player_Bottom)
        {
            return;
        }

        if (PlayGameServices.isSignedIn())
        {
            var id = GPGSSignInManager.GetGPGSAchievmentDefinitionCode("achievement_" + award.ToString().ToLower());
            PlayGameServices.unlockAchievement(id, true);
            UnityEngine.Debug.Log("achievement_" + award.ToString().ToLower() + " id = " + id);
        }

        if (!string.IsNullOrEmpty(CurrentProfile) && !GetAwardCompleted(CurrentProfile, award, true))
        {
            XmlNode xmlAwards = GetAwards(CurrentProfile);
            SetAttributeValue(ref xmlAwards, award.ToString(), @"true");
            mCachedAwards.Remove(award);
            SaveProfiles();

            if (AwardsBox.mAwardsBox != null)
            {
                AwardsBox.mAwardsBox.QueueAward(award);
            }
        }
    }

    public static bool GetAwardCompleted(string screenName, Awards award)
    {
        return GetAwardCompleted(screenName, award, false);
    }

    /// <summary>
    /// Only the exact text "true" counts as completed. A cached value stays until
    /// SetAwardsCompleted removes that award's entry or ClearCachedValues runs.
    /// </summary>
    public static bool GetAwardCompleted(string screenName, Awards award, bool bypassCaching)
    {
        if (!bypassCaching)
        {
            Boolean returnValue = false;
            if (mCachedAwards.TryGetValue(award, out returnValue))
            {
                return returnValue;
            }
        }

        CreateNewProfile(screenName);

        XmlNode xmlAwards = ProfileScreen.GetAwards(screenName);

        if (xmlAwards == null)
        {
            return false;
        }

        string strAwardCompleted = GetAttributeValue(ref xmlAwards, award.ToString(), @"false");

        if (!bypassCaching)
        {
            mCachedAwards.Add(award, (strAwardCompleted == @"true"));
        }

        return (strAwardCompleted == @"true");
    }

    /// <summary>
    /// Reads the XML directly, with no cache, for awards 0 through MaxAward. bool.Parse accepts
    /// "true" in any letter case.
    /// </summary>
    public static int CountAwardsCompleted(string screenName)
    {
        int returnValue = 0;

        CreateNewProfile(screenName);

        XmlNode xmlAwards = ProfileScreen.GetAwards(screenName);

        if (xmlAwards == null)
        {
            return returnValue;
        }

        for (int i = 0; i <= (int)MaxAward; i++)
        {
            if (bool.Parse(GetAttributeValue(ref xmlAwards, ((Awards)i).ToString(), @"false")))
            {
                returnValue++;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// The fourteen counters reuse their enum names with spaces, for example "Matches Played".
    /// LastEnum falls to "Undefined".
    /// </summary>
    public static string GetProfileFieldDescription(ProfileFields field)
    {
        switch (field)
        {
            case ProfileFields.Matches_Played:
            case ProfileFields.Rounds_Played:
            case ProfileFields.Matches_Won:
            case ProfileFields.Rounds_Won:
            case ProfileFields.Cards_Dealt:
            case ProfileFields.Cards_Played:
            case ProfileFields.Last_Cards_Played:
            case ProfileFields.Last_Cards_Won:
            case ProfileFields.Jokers_Played:
            case ProfileFields.Aces_Played:
            case ProfileFields.Jacks_Played:
            case ProfileFields.Sevens_Played:
            case ProfileFields.Fours_Played:
            case ProfileFields.Twos_Played:
                return field.ToString().Replace(@"_", @" ");

            case ProfileFields.Fastest_LastCard:
                return "Fastest Last Card Call (Seconds)";

            case ProfileFields.Fours_In_A_Row:
                return "Highest chain of Four's played";

            case ProfileFields.Largest_Two_Chain:
                return "Highest chain of Two's started";

            default:
                return @"Undefined";
        }
    }

    /// <summary>
    /// Example: Salt_In_The_Wound becomes "Salt In The Wound".
    /// </summary>
    public static string GetAwardsCaption(Awards award)
    {
        return award.ToString().Replace(@"_", @" ");
    }

    /// <summary>
    /// Awards without a case, such as Social or Nukeking, return "Undefined".
    /// </summary>
    public static string GetAwardsDescription(Awards award)
    {
        switch (award)
        {
            case Awards.Avid_Gamer:
                return @"Win 100 matches";

            case Awards.Dedication:
                return @"Win 1,000 matches";

            case Awards.Domination:
                return @"Complete a match without losing a round";

            case Awards.What_Goes_Around_Comes_Around:
                return @"Play the last two in a chain of two's that Nuke's the player who started the chain";

            case Awards.TwoTimer:
                return @"Play twice in a single chain of two's";

            case Awards.Drawless_Match:
                return @"Win a match without drawing a single card";

            case Awards.Drawless_Round:
                return @"Win a round without drawing a single card";

            case Awards.Easy_Out:
                return @"Win a round in a single turn by playing a combination including one or more Fours";

            case Awards.Parting_Gift:
                return @"Win a round by playing a Two as your very last card";

            case Awards.Salt_In_The_Wound:
                return @"Win a round by playing a Joker as your very last card";

            case Awards.Smooth_Move:
                return @"Win a round in a single turn by playing a combination including one or more Fours and ending with a Joker";

            case Awards.Ruthless:
                return @"Nuke every player at the table at least once in a single round using Two's and Joker's";

            case Awards.Speed_Dial:
                return @"Win a match without losing a single last card call";

            case Awards.TwoImpossible:
                return @"Partake in a chain where all 8 Two's in the deck are played in a single chain";

            case Awards.Classic_Style:
                return @"Win an Elimination round by emptying your hand";

            case Awards.From_The_Grave:
                return @"Call last card on a player while already eliminated";

            case Awards.Eliminator:
                return @"Eliminate all players in a round";

            case Awards.Master_Eliminator:
                return @"Eliminate all players in every round in a match";

            case Awards.Triple_Kill:
                return @"Eliminate all players in a round in 3 or less turns";

            case Awards.Twos_For_Everyone:
                return @"Eliminate all players in a round using only Twos";

            case Awards.Jokers_For_Everyone:
                return @"Eliminate all players in a round using only Jokers";

            default:
                return @"Undefined";
        }
    }
}
