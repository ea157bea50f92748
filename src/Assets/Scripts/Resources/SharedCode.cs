/*
 * Static helpers used across the game: saved leaderboard stats and in-app purchase counts, game
 * options, XML node and attribute helpers, forgiving value parsing, and 2D/3D angle, rotation and
 * bounds math. Stats and add-in data live in static arrays indexed by their enum values. They are
 * serialized as one XML element per enum name and stored in PlayerPrefs through Prefs_WriteString,
 * then read back through Prefs_ReadString or Prefs_ReadXml, all of which pass the text through the
 * Encryption class. AddIns.Load fills the add-in arrays lazily, the count methods call it before
 * touching them, and saved copies are also handed to WebInterface for upload. Most angle helpers
 * work in radians from the positive X axis via Atan2 and convert to degrees only where Transform
 * euler angles are read or written.
 */
using System;
using System.Xml;
using System.Text;
using UnityEngine;


/// <summary>
/// Derives from MonoBehaviour, but every member shown is static or a nested type, so callers use it
/// through the class name.
/// </summary>
public class SharedCode : MonoBehaviour
{
    /// <summary>
    /// Picks which euler component RotateAxisTowardsPosition reads and writes.
    /// </summary>
    public enum Axis
    {
        X,
        Y,
        Z,
    }

    /// <summary>
    /// Rule SetAttributeValue uses to decide whether an attribute's text is replaced: by numeric
    /// comparison, only when the new value is non-empty, or unconditionally.
    /// </summary>
    public enum SetAttributeCondition
    {
        IfNewValueGreater,
        IfNewValueLesser,
        None,
        None_AllowBlank,
    }

    #region Stats

    /// <summary>
    /// Keeps one float per StatsType in memory and saves them as encrypted XML under a single
    /// PlayerPrefs key. It also reports whether any stat is still above zero.
    /// </summary>
    public class LeaderBoardStats
    {
        public enum StatsType
        {
            Matches_Won_Classic,
            Matches_Won_Elimination,
            Rounds_Won_Classic,
            Rounds_Won_Elimination,
            Last_Cards_Won,
            Players_Eliminated,
            Times_On_Fire,
            Jokers_Played,
            Twos_Played,
            Fastest_Last_Card_Easy,
            Fastest_Last_Card_Normal,
            Fastest_Last_Card_Hard,
            /// <summary>
            /// Sentinel count, not a stat: it sizes the arrays, so new stats must go above it.
            /// Saved XML is keyed by enum name, so a renamed member loads as 0.
            /// </summary>
            Length,
        }

        private const string lbStatsPrefsKey = "LeaderBoardStats";
        /// <summary>
        /// Local values indexed by (int)StatsType; they start at zero and Initialize reloads them
        /// from PlayerPrefs.
        /// </summary>
        private static float[] mValues = new float[(int)StatsType.Length];
        /// <summary>
        /// Filled only through SetTransmittedValue and read only by GetValue when a combined value
        /// is asked for; ResetArray leaves it untouched.
        /// </summary>
        private static float[] mTransmittedValues = new float[(int)StatsType.Length];

        /// <summary>
        /// Hands out the live array, so a caller's writes change the stats directly.
        /// </summary>
        public static float[] Values { get { return mValues; } }

        public static long GetValue(StatsType type)
        {
            return GetValue(type, false);
        }

        /// <summary>
        /// Out-of-range types return 0. The three fastest-time stats are multiplied by 1000 and
        /// rounded, so 12.3456 becomes 12346. The others are truncated to long, or, with
        /// getCombinedValue, the local and transmitted floats are summed and passed through
        /// ParseLong.
        /// </summary>
        public static long GetValue(StatsType type, bool getCombinedValue)
        {
            if (mValues != null && mValues.Length > (int)type)
            {
                //we must treat the fastest card time as a special case
                switch (type)
                {
                    case StatsType.Fastest_Last_Card_Easy:
                    case StatsType.Fastest_Last_Card_Normal:
                    case StatsType.Fastest_Last_Card_Hard:
                        return Mathf.RoundToInt(mValues[(int)type] * 1000f);
                    default:
                        if (getCombinedValue)
                        {
                            return ParseLong(mValues[(int)type] + mTransmittedValues[(int)type]);
                        }
                        else
                            return (long)mValues[(int)type];
                }

            }
            return 0;
        }

        /// <summary>
        /// Writes any nonzero values to PlayerPrefs before zeroing and reloading, so stats gathered
        /// before the call come back from the saved copy instead of being lost.
        /// </summary>
        public static void Initialize()
        {
            if (WaitingToUpload)
                SaveToDisk();

            ResetArray();
            LoadFromDisk();
        }

        public static void SetTransmittedValue(StatsType type, float value)
        {
            // type must be a real stat, not Length, or the index is out of range.
            mTransmittedValues[(int)type] = value;
        }

        /// <summary>
        /// The fastest-time stats keep the smallest value, with 0 meaning not yet set. Starting
        /// from 0, 15 is stored, then 12 replaces it, then 20 is ignored. Every other stat is
        /// simply overwritten.
        /// </summary>
        public static void SetValue(StatsType type, float value)
        {
            //we must treat the fastest card time as a special case
            switch (type)
            {
                case StatsType.Fastest_Last_Card_Easy:
                case StatsType.Fastest_Last_Card_Normal:
                case StatsType.Fastest_Last_Card_Hard:
                    if (mValues[(int)type] == 0 || value < mValues[(int)type])
                        mValues[(int)type] = value;
                    break;
                default:
                    mValues[(int)type] = value;
                    break;
            }
        }

        /// <summary>
        /// Adds straight to the stored value; for fastest-time stats this bypasses the
        /// keep-the-smallest rule in SetValue.
        /// </summary>
        public static void IncrementValue(StatsType type, float value)
        {
            mValues[(int)type] += value;
        }

        /// <summary>
        /// Clears memory and removes the saved key; transmitted values stay as they were.
        /// </summary>
        public static void ResetAndDeleteFile()
        {
            ResetArray();
            //delete the leaderboard save file
            PlayerPrefs.DeleteKey(lbStatsPrefsKey);
        }

        /// <summary>
        /// Zeroes only the array in memory; PlayerPrefs is not touched.
        /// </summary>
        public static void ResetArray()
        {
            //wipe the stat tracker
            for (int i = 0; i < mValues.Length; i++)
                mValues[i] = 0;
        }

        /// <summary>
        /// True as soon as any local stat is above zero; zero or negative values alone give false.
        /// </summary>
        public static bool WaitingToUpload
        {
            get
            {
                if (mValues != null)
                {
                    for (int i = 0; i < mValues.Length; i++)
                        if (mValues[i] > 0)
                            return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Each value is followed by a pipe, the last one included, in StatsType order: three stats
        /// 3, 0 and 1.5 give "3|0|1.5|". Float text follows the current culture.
        /// </summary>
        public static string Data
        {
            get
            {
                string value = string.Empty;

                for (int i = 0; i < mValues.Length; i++)
                    value += mValues[i] + "|";

                return value;
            }
        }

        /// <summary>
        /// Builds a &lt;Stats/&gt; document with one child per stat, named by its enum name and
        /// holding the value's ToString text, then writes it encrypted. A zero stat still gets its
        /// element because "0" is not empty.
        /// </summary>
        public static void SaveToDisk()
        {
            if (mValues != null)
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml("<Stats/>");

                for (int i = 0; i < mValues.Length; i++)
                    SetNodeValue(xml.DocumentElement, ((StatsType)i).ToString(), mValues[i].ToString());

                Prefs_WriteString(lbStatsPrefsKey, xml.OuterXml);

                xml = null;
            }
        }

        /// <summary>
        /// Decrypts and parses the saved XML and refills every slot; a stat with no matching
        /// element reads as 0 through GetNodeValue_Float. With no saved key the array is left as it
        /// was.
        /// </summary>
        private static void LoadFromDisk()
        {
            if (PlayerPrefs.HasKey(lbStatsPrefsKey))
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(Prefs_ReadString(lbStatsPrefsKey));

                if (xml != null && xml.DocumentElement != null)
                {
                    for (int i = 0; i < mValues.Length; i++)
                        mValues[i] = GetNodeValue_Float(xml.DocumentElement.SelectSingleNode(((StatsType)i).ToString()));
                }

                xml = null;
            }
        }
    }

    #endregion

    /// <summary>
    /// Game identifier, 100 for beta builds and 10 otherwise; it feeds the add-in payload serial.
    /// </summary>
    public static int mGameID = AppGlobal.mIsBeta ? /*BETA CHANGES MADE HERE*/ 100 : 10;

    /// <summary>
    /// Wraps on single spaces, counting word lengths without the spaces. A word that brings the
    /// count to maxCharsPerLine or more starts a new line: "aaa bbb ccc" with 6 gives "aaa \nbbb
    /// \nccc ". A word that contains its own newline gets no extra break, and the count resets to
    /// the characters after its last newline. Every word, the last included, is followed by a
    /// space.
    /// </summary>
    public static string FormatCaption(string caption, int maxCharsPerLine)
    {
        string result = string.Empty;
        string[] words = caption.Split(new string[] { " " }, StringSplitOptions.None);
        int charsOnThisLine = 0;

        for (int i = 0; i < words.Length; i++)
        {
            charsOnThisLine += words[i].Length;
            if (charsOnThisLine >= maxCharsPerLine || words[i].Contains("\n"))
            {
                charsOnThisLine = words[i].Length - words[i].LastIndexOf('\n') - 1;
                if (!words[i].Contains("\n"))
                    result += "\n";
            }
            result += words[i] + " ";
        }

        return result;
    }

    #region PlayerPrefs Encryption Helper Methods

    /// <summary>
    /// Overloads default to an empty string and to refusing plain XML.
    /// </summary>
    public static string Prefs_ReadXml(string prefKey)
    {
        return Prefs_ReadXml(prefKey, string.Empty);
    }

    public static string Prefs_ReadXml(string prefKey, string defaultValue)
    {
        return Prefs_ReadXml(prefKey, defaultValue, false);
    }

    /// <summary>
    /// A stored value that already parses as plain XML is returned when allowUnencrypted is set;
    /// otherwise the key is deleted and defaultValue returned. Any other value is decrypted and
    /// parsed. If that parse fails, the decrypted string itself is returned, and an empty stored
    /// value comes back unchanged.
    /// </summary>
    public static string Prefs_ReadXml(string prefKey, string defaultValue, bool allowUnencrypted)
    {
        string result = PlayerPrefs.GetString(prefKey, defaultValue);

        if (!string.IsNullOrEmpty(result))
        {
            XmlDocument xml = new XmlDocument();

            try
            {
                //some saves are unencrypted XML and some are encrypted, this is to upgrade any clients that have the old crappy version
                xml.LoadXml(result);

                //if we are able to load as XML we must make the unencrypted updage
                if (!allowUnencrypted)
                {
                    // A missing key also lands here, because the default itself is read back; an
                    // XML default such as "<AddIns/>" is therefore returned unchanged after
                    // deleting a key that did not exist.
                    PlayerPrefs.DeleteKey(prefKey);
                    return defaultValue;
                }
                else
                    return xml.OuterXml;
            }
            catch { }

            //this code handles reading encrypted data
            result = Encryption.DecryptStringToString(result);

            // Reached only for values that are not plain XML; result now holds the decrypted text,
            // which is what gets returned if it still does not parse.
            try
            {
                xml.LoadXml(result);
                return xml.OuterXml;
            }
            catch (Exception ex)
            {
                // Parse failures are logged only in the editor.
                if (Application.isEditor)
                    Debug.LogException(ex);
            }
        }

        return result;
    }

    public static string Prefs_ReadString(string prefKey)
    {
        return Prefs_ReadString(prefKey, string.Empty);
    }

    /// <summary>
    /// The default, when used, also goes through DecryptStringToString.
    /// </summary>
    public static string Prefs_ReadString(string prefKey, string strDefault)
    {
        return Encryption.DecryptStringToString(PlayerPrefs.GetString(prefKey, strDefault));
    }

    /// <summary>
    /// Values written here are stored only in encrypted form, matching what Prefs_ReadString and
    /// Prefs_ReadXml expect.
    /// </summary>
    public static void Prefs_WriteString(string prefKey, string value)
    {
        PlayerPrefs.SetString(prefKey, Encryption.EncryptStringToString(value));
    }

    #endregion

    /// <summary>
    /// A non-empty TELLEREN_DATA_URL environment variable takes priority. Otherwise the editor on
    /// platforms other than the macOS editor gets the development endpoint, and everything else
    /// gets the production one.
    /// </summary>
    public static string TELLEREN_Data
    {
        get
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TELLEREN_DATA_URL")))
                return Environment.GetEnvironmentVariable("TELLEREN_DATA_URL");
            if (Application.isEditor && Application.platform != RuntimePlatform.OSXEditor)
                return "http://dev-server.example/DataRequest.aspx";
            else
                return "https://www.game-studio.example/DataRequest.aspx";
        }
    }

    /// <summary>
    /// Same editor rule as TELLEREN_Data, but with no environment override.
    /// </summary>
    public static string TELLEREN_Support
    {
        get
        {
            if (Application.isEditor && Application.platform != RuntimePlatform.OSXEditor)
                return "http://dev-server.example/AddInSupport.aspx";
            else
                return "https://www.game-studio.example/AddInSupport.aspx";
        }
    }

    /// <summary>
    /// Compares dot-separated numeric parts left to right and returns -1, 0 or 1. Missing or
    /// non-numeric parts count as 0, so "1.2" against "1.10" gives -1 and "1.0" equals "1". A
    /// single null argument makes Split throw, which the catch turns into 0.
    /// </summary>
    public static int CompareVersion(string v1, string v2)
    {
        string[] separator = { "." };

        try
        {
            if (v1 == v2)
                return 0;

            string[] splitV1 = v1.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
            string[] splitV2 = v2.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);

            // compare each of the parts of version numbers between the two arrays. 
            int loopIterations = (splitV1.Length > splitV2.Length) ? splitV1.Length : splitV2.Length;

            for (int i = 0; i < loopIterations; i++)
            {
                int v1Sub = 0;
                int v2Sub = 0;

                if (i < splitV1.Length)
                    int.TryParse(splitV1[i], out v1Sub);

                if (i < splitV2.Length)
                    int.TryParse(splitV2[i], out v2Sub);

                if (v1Sub < v2Sub)
                    return -1;
                else if (v1Sub > v2Sub)
                    return 1;
            }
        }
        catch { }

        return 0;
    }

    /// <summary>
    /// Uses a single space as the delimiter.
    /// </summary>
    public static string ToProperCase(string value)
    {
        return ToProperCase(value, " ");
    }

    /// <summary>
    /// Converts the value to proper case by upper-casing the first character and every character that follows the word delimiter.
    /// </summary>
    /// <returns>The proper case.</returns>
    /// <param name="value">Value.</param>
    /// <param name="wordDelimiter">The delimiter that separates words.</param>
    public static string ToProperCase(string value, string wordDelimiter)
    {
        // Trims first, then compares each preceding character with the whole delimiter string, so
        // only one-character delimiters can match. "hello world" becomes "Hello World", and the
        // rest of each word keeps its case.
        char[] characters = value.Trim().ToCharArray();
        value = string.Empty;

        for (int i = 0; i < characters.Length; i++)
        {
            if (i == 0 || characters[i - 1].ToString() == wordDelimiter)
                value += characters[i].ToString().ToUpper();
            else
                value += characters[i];
        }

        return value;
    }

    /// <summary>
    /// Editor only; FindObjectsOfTypeAll also counts loaded assets and objects that are not in a
    /// scene.
    /// </summary>
    public static void LogLoadedResources()
    {
        if (Application.isEditor)
        {
            UnityEngine.Debug.Log("All " + Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object)).Length
                                  + "\nTextures " + Resources.FindObjectsOfTypeAll(typeof(Texture)).Length
                                  + "\nAudioClips " + Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length
                                  + "\nMeshes " + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length
                                  + "\nMaterials " + Resources.FindObjectsOfTypeAll(typeof(Material)).Length
                                  + "\nGameObjects " + Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length
                                  + "\nComponents " + Resources.FindObjectsOfTypeAll(typeof(Component)).Length);
        }
    }



    /// <summary>
    /// Creates a hashed string that can be used to ensure authenticity between applications using data
    /// </summary>
    /// <param name="data">Data.</param>
    public static string CreateSerial(string data)
    {
        // Sums the character codes, then walks the decimal digits of the sum from last to first,
        // appending each digit's character code followed by the digit itself. "AB" sums to 131 and
        // gives "49","1","51","3","49","1", that is "491513491".
        string hashed = string.Empty;
        char[] c = data.ToCharArray();
        int parsedValue = 0;
        foreach (char v in c)
            parsedValue += (int)v;

        char[] sum = ((int)parsedValue).ToString().ToCharArray();

        for (int i = sum.Length - 1; i >= 0; i--)
        {
            hashed += (int)sum[i];
            hashed += sum[i];
        }

        return hashed;
    }

    /// <summary>
    /// Splits on the signs of x and z and scales x by 90 within each quadrant: x 0.5 with z at or
    /// below 0 gives 90 - 45 = 45. An x of exactly 0 with z at or below 0 matches no branch and
    /// returns 0.
    /// </summary>
    public static float GetRollDegreesForInputAcceleration(Vector3 acceleration)
    {
        float rollAngle = 0f;

        if (acceleration.x > 0 && acceleration.z <= 0)
            rollAngle = 90 - (acceleration.x * 90);
        else if (acceleration.x < 0 && acceleration.z <= 0)
            rollAngle = 90 + (-acceleration.x * 90);
        else if (acceleration.x <= 0 && acceleration.z > 0)
            rollAngle = 180 + (90 - (-(acceleration.x) * 90));
        else if (acceleration.x >= 0 && acceleration.z > 0)
            rollAngle = 270 + (acceleration.x * 90);

        return rollAngle;
    }

    /// <summary>
    /// Goes through string.Format, so null becomes an empty string instead of throwing.
    /// </summary>
    public static string ParseString(object value)
    {
        return string.Format("{0}{1}{2}", string.Empty, value, string.Empty);
    }

    /// <summary>
    /// Any value whose text is not a whole integer in the current culture, null and "1.5" included,
    /// returns 0.
    /// </summary>
    public static int ParseInt(object value)
    {
        int outValue = 0;
        int.TryParse(string.Format("{0}{1}", value, string.Empty), out outValue);
        return outValue;
    }

    /// <summary>
    /// Same rule as ParseInt for long: text such as "2.5" returns 0.
    /// </summary>
    public static long ParseLong(object value)
    {
        long outValue = 0;
        long.TryParse(string.Format("{0}{1}", value, string.Empty), out outValue);
        return outValue;
    }

    /// <summary>
    /// Parses with the current culture; unparseable text and null give 0.
    /// </summary>
    public static float ParseFloat(object value)
    {
        float outValue = 0;
        float.TryParse(string.Format("{0}{1}", value, string.Empty), out outValue);
        return outValue;
    }

    /// <summary>
    /// Positive integers are true. Otherwise "true" or "false" in any letter case are accepted, so
    /// "1" and "True" give true while "0", "-1" and "yes" give false.
    /// </summary>
    public static bool ParseBool(object value)
    {
        bool outValue = false;

        if (ParseInt(value) > 0)
            return true;
        else
        {
            bool.TryParse(string.Format("{0}{1}", value, string.Empty), out outValue);
            return outValue;
        }
    }

    /// <summary>
    /// A missing attribute yields an empty string, which the typed wrappers parse to 0.
    /// </summary>
    public static float GetAttributeValue_Float(XmlNode node, string name)
    {
        return ParseFloat(GetAttributeValue(node, name));
    }

    public static int GetAttributeValue_Int(XmlNode node, string name)
    {
        return ParseInt(GetAttributeValue(node, name));
    }

    public static long GetAttributeValue_Long(XmlNode node, string name)
    {
        return ParseLong(GetAttributeValue(node, name));
    }

    public static string GetAttributeValue(XmlNode node, string name)
    {
        return GetAttributeValue(node, name, string.Empty);
    }

    /// <summary>
    /// Linear search for the first attribute whose name matches exactly; a null node or no match
    /// returns defaultValue.
    /// </summary>
    public static string GetAttributeValue(XmlNode node, string name, string defaultValue)
    {
        if (node != null)
            for (int i = 0; i < node.Attributes.Count; i++)
                if (node.Attributes[i].Name == name)
                    return node.Attributes[i].Value;

        return defaultValue;
    }

    public static int GetNodeValue_Int(XmlNode node)
    {
        return GetNodeValue_Int(node, 0);
    }

    /// <summary>
    /// defaultValue applies only to a null node. An existing node's whole InnerText is parsed, and
    /// unparseable text gives 0.
    /// </summary>
    public static int GetNodeValue_Int(XmlNode node, int defaultValue)
    {
        if (node != null)
            return ParseInt(node.InnerText);
        else
            return defaultValue;
    }

    public static float GetNodeValue_Float(XmlNode node)
    {
        return GetNodeValue_Float(node, 0);
    }

    /// <summary>
    /// Same rule as GetNodeValue_Int: defaultValue only for a null node.
    /// </summary>
    public static float GetNodeValue_Float(XmlNode node, float defaultValue)
    {
        if (node != null)
            return ParseFloat(node.InnerText);
        else
            return defaultValue;
    }

    /// <summary>
    /// Draws the x/y outline at z 0 in red for a single frame, ignoring the bounds' depth.
    /// </summary>
    public static void DrawDebugBounds(Bounds bounds)
    {
        // bottom
        Debug.DrawLine(new Vector3(bounds.min.x, bounds.min.y, 0), new Vector3(bounds.max.x, bounds.min.y, 0), Color.red);
        // top
        Debug.DrawLine(new Vector3(bounds.min.x, bounds.max.y, 0), new Vector3(bounds.max.x, bounds.max.y, 0), Color.red);
        // left
        Debug.DrawLine(new Vector3(bounds.min.x, bounds.min.y, 0), new Vector3(bounds.min.x, bounds.max.y, 0), Color.red);
        // right
        Debug.DrawLine(new Vector3(bounds.max.x, bounds.min.y, 0), new Vector3(bounds.max.x, bounds.max.y, 0), Color.red);
    }

    public static void DrawDebugBounds2D(Bounds bounds)
    {
        // Treats min and max as screen points and converts them to world space with the main
        // camera before drawing; each point's z sets its distance from the camera.
        Bounds screenSpace = new Bounds();
        screenSpace.SetMinMax(Camera.main.ScreenToWorldPoint(bounds.min), Camera.main.ScreenToWorldPoint(bounds.max));
        DrawDebugBounds(screenSpace);
    }

    /// <summary>
    /// The node is created even when value is empty, but it then keeps whatever text it had.
    /// </summary>
    public static void SetNodeValue(XmlNode parentNode, string name, string value)
    {
        XmlNode node = CreateNodeRecursively(parentNode, name);

        if (!string.IsNullOrEmpty(value))
            node.InnerText = value;
    }

    /// <summary>
    /// name is an XPath-style path such as "a/b". If it does not resolve, each segment is looked up
    /// under the previous one and created when absent, so an existing a gets only b appended. The
    /// node returned is the one at the end of the path. Exceptions, a null parent included, are
    /// logged in debug builds, and null or the last created node is returned.
    /// </summary>
    public static XmlNode CreateNodeRecursively(XmlNode parentNode, string name)
    {
        XmlNode node = null;

        try
        {
            node = parentNode.SelectSingleNode(name);

            if (node == null)
            {
                string[] separator = { "/" };
                string[] split = name.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);

                foreach (string s in split)
                {
                    if (parentNode.SelectSingleNode(s) == null)
                    {
                        node = parentNode.OwnerDocument.CreateElement(s);
                        parentNode.AppendChild(node);
                    }

                    parentNode = parentNode.SelectSingleNode(s);
                }
            }
        }
        catch (Exception ex)
        {
            if (Debug.isDebugBuild)
                Debug.LogException(ex);
        }

        return node;
    }

    /// <summary>
    /// "&amp;" is replaced first so the ampersands of entities added later are not escaped again:
    /// "a&lt;b" becomes "a&amp;lt;b", not "a&amp;amp;lt;b".
    /// </summary>
    public static string EscapeXML(string value)
    {
        value = value.Replace("&", "&amp;");
        value = value.Replace("<", "&lt;");
        value = value.Replace(">", "&gt;");
        value = value.Replace("\"", "&quot;");
        value = value.Replace("'", "&apos;");

        return value;
    }

    /// <summary>
    /// The attribute is created before the condition is checked, so a new attribute stays empty
    /// when the value is not taken. Greater and Lesser compare through ParseFloat, so non-numeric
    /// text counts as 0. With current "5", "7" replaces it under IfNewValueGreater and is ignored
    /// under IfNewValueLesser.
    /// </summary>
    public static void SetAttributeValue(XmlNode parentNode, string name, string value, SetAttributeCondition condition)
    {
        XmlAttribute att = CreateAttribute(parentNode, name);

        switch (condition)
        {
            case SetAttributeCondition.IfNewValueGreater:
                if (att.InnerText == string.Empty || ParseFloat(att.InnerText) < ParseFloat(value))
                    att.InnerText = value;
                break;
            case SetAttributeCondition.IfNewValueLesser:
                if (att.InnerText == string.Empty || ParseFloat(att.InnerText) > ParseFloat(value))
                    att.InnerText = value;
                break;
            case SetAttributeCondition.None:
                if (!string.IsNullOrEmpty(value))
                    att.InnerText = value;
                break;
            case SetAttributeCondition.None_AllowBlank:
                att.InnerText = value;
                break;
        }
    }

    /// <summary>
    /// Returns the first attribute with the exact name, or appends a new empty one created through
    /// the owner document, so parentNode must belong to a document.
    /// </summary>
    public static XmlAttribute CreateAttribute(XmlNode parentNode, string name)
    {
        XmlAttribute att = null;

        for (int i = 0; i < parentNode.Attributes.Count; i++)
        {
            if (parentNode.Attributes[i].Name == name)
            {
                att = parentNode.Attributes[i];
                break;
            }
        }

        if (att == null)
        {
            att = parentNode.OwnerDocument.CreateAttribute(name);
            parentNode.Attributes.Append(att);
        }

        return att;
    }

    /// <summary>
    /// Calculates the distance using Vector2 instead of Vector3 making it viable for determining whether a pixel space distance has been traveled
    /// </summary>
    /// <returns>The distance.</returns>
    /// <param name="v1">V1.</param>
    /// <param name="v2">V2.</param>
    public static float CalculateDistance2D(Vector3 v1, Vector3 v2)
    {
        return Vector2.Distance(new Vector2(v1.x, v1.y), new Vector2(v2.x, v2.y));
    }

    /// <summary>
    /// Normalizes before zeroing z, so any z difference shortens the result: a difference of (3, 0,
    /// 4) becomes (0.6, 0, 0) times speed. Equal points give a zero vector.
    /// </summary>
    public static Vector3 CalculateVelocity2D(Vector3 target, Vector3 origin, float speed)
    {
        Vector3 result = target - origin;
        result.Normalize();
        result.z = 0;
        result *= speed;
        return result;
    }

    /// <summary>
    /// Full 3D direction scaled to speed; equal points give a zero vector.
    /// </summary>
    public static Vector3 CalculateVelocity(Vector3 target, Vector3 origin, float speed)
    {
        Vector3 result = target - origin;
        result.Normalize();
        result *= speed;
        return result;
    }

    /// <summary>
    /// 	Calculates the destination of the given target by bending it towards the current rotation degrees of the shooter
    /// </summary>
    /// <param name="origin">Origin.</param>
    /// <param name="destination">Destination.</param>
    /// <param name="rotationInDegrees">Rotation in degrees.</param>
    public static Vector2 CalculateOffsetDestinationFromOriginByRotation(Vector2 origin, Vector2 destination, float rotationInDegrees)
    {
        // Turns the destination around origin by rotationInDegrees counterclockwise while keeping
        // its distance: origin (0,0), destination (2,0) and 90 give about (0,2).
        var heading = destination - origin;
        var distance = heading.magnitude;
        float angleInRadians = Mathf.Atan2(heading.y, heading.x);
        angleInRadians += Mathf.Deg2Rad * rotationInDegrees;
        return origin + CalculateVelocity2DFromAngle(angleInRadians) * distance;
    }

    /// <summary>
    /// Only x and y take part in the rotation; the direction has z 0, so the result keeps origin's
    /// z.
    /// </summary>
    public static Vector3 CalculateOffsetDestinationFromOriginByRotation3(Vector3 origin, Vector3 destination, float rotationInDegrees)
    {
        var heading = destination - origin;
        var distance = heading.magnitude;
        float angleInRadians = Mathf.Atan2(heading.y, heading.x);
        angleInRadians += Mathf.Deg2Rad * rotationInDegrees;
        return origin + CalculateVelocity3DFromAngle(angleInRadians) * distance;
    }

    /// <summary>
    /// Angle 0 gives the point Radius below origin, and larger angles go counterclockwise: π/2
    /// gives the point to the right and π the point above.
    /// </summary>
    public static Vector2 GetCircumferencePoints(float Radius, Vector2 origin, float angleInRadians)
    {
        Vector2 velocity = CalculateVelocity2DFromAngle(angleInRadians);
        var x = origin.x + Radius * velocity.y;
        var y = origin.y + Radius * -velocity.x;
        return new Vector2(x, y);
    }

    /// <summary>
    /// Same placement as GetCircumferencePoints, with the angle given in degrees and origin's z
    /// kept.
    /// </summary>
    public static Vector3 GetCircumferencePoints3(float Radius, Vector3 origin, float rotationInDegrees)
    {
        var angleInRadians = Mathf.Deg2Rad * rotationInDegrees;
        Vector2 velocity = CalculateVelocity2DFromAngle(angleInRadians);
        var x = origin.x + Radius * velocity.y;
        var y = origin.y + Radius * -velocity.x;
        return new Vector3(x, y, origin.z);
    }

    /// <summary>
    /// Radians version that keeps origin's z.
    /// </summary>
    public static Vector3 GetCircumferencePointsV3(float Radius, Vector3 origin, float angleInRadians)
    {
        Vector2 velocity = CalculateVelocity2DFromAngle(angleInRadians);
        var x = origin.x + Radius * velocity.y;
        var y = origin.y + Radius * -velocity.x;
        return new Vector3(x, y, origin.z);
    }

    /// <summary>
    /// Brings the angle into 0 to 360 with both ends included: -30 gives 330, 725 gives 5, and 360
    /// stays 360. It loops once per full turn.
    /// </summary>
    public static float WrapDegrees(float degrees)
    {
        while (degrees > 360)
            degrees -= 360;

        while (degrees < 0)
            degrees += 360;

        return degrees;
    }

    public static float RadiansToDegrees(float radians)
    {
        return radians * Mathf.Rad2Deg;
    }

    public static float DegreesToRadians(float degrees)
    {
        return degrees * Mathf.Deg2Rad;
    }

    /// <summary>
    /// Radians between -π and π, measured from the positive X axis.
    /// </summary>
    public static float CalculateAngleFromVelocity2D(Vector2 velocity)
    {
        return Mathf.Atan2(velocity.y, velocity.x);
    }

    /// <summary>
    /// z is ignored.
    /// </summary>
    public static float CalculateAngleFromVelocity3D(Vector3 velocity)
    {
        return Mathf.Atan2(velocity.y, velocity.x);
    }

    /// <summary>
    /// Angle of (right, up) measured from the right axis; SetYToDirection and SetXToDirection pass
    /// other component pairs here.
    /// </summary>
    public static float CalculateAngleFromVelocity(float right, float up)
    {
        return Mathf.Atan2(up, right);
    }

    public static Vector2 CalculateVelocity2DFromAngle(float radians)
    {
        // Returns the same value cos and sin give at 0.
        if (radians == 0)
            return new Vector2(1, 0);

        return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
    }

    public static Vector3 CalculateVelocity3DFromAngle(float radians)
    {
        if (radians == 0)
            return new Vector3(1, 0, 0);

        return new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0);
    }

    /// <summary>
    /// Discards the target angle.
    /// </summary>
    public static float CalculateAngleToTarget(Vector3 sourcePosition, float currentAngle, Vector3 targetPosition, float rotationSpeed, float deltaTime)
    {
        float x = 0;
        return CalculateAngleToTarget(sourcePosition, currentAngle, targetPosition, rotationSpeed, deltaTime, out x);
    }

    /// <summary>
    /// Moves currentAngle toward the source-to-target angle, in degrees, by at most rotationSpeed *
    /// deltaTime, the shorter way round as Mathf.MoveTowardsAngle does. targetAngle receives that
    /// angle in degrees, between -180 and 180.
    /// </summary>
    public static float CalculateAngleToTarget(Vector3 sourcePosition, float currentAngle, Vector3 targetPosition, float rotationSpeed, float deltaTime, out float targetAngle)
    {
        Vector3 direction = CalculateVelocity2D(targetPosition, sourcePosition, 1);

        targetAngle = CalculateAngleFromVelocity3D(direction);
        targetAngle = RadiansToDegrees(targetAngle);

        float speed = rotationSpeed * deltaTime;

        return Mathf.MoveTowardsAngle(currentAngle, targetAngle, speed);
    }

    /// <summary>
    /// Shortest unsigned gap in degrees after wrapping, at most 180. From 350 to 10, option1 is 10
    /// + 10 = 20 and option2 is 340, so 20 is returned.
    /// </summary>
    public static float CalculateDistanceToAngle(float angleFrom, float angleTo)
    {
        float option1 = 0;
        float option2 = 0;

        angleFrom = WrapDegrees(angleFrom);
        angleTo = WrapDegrees(angleTo);

        if (angleFrom > angleTo)
        {
            //option1's distance calculation takes angleFrom to 0 and then adds on the distance from angleTo
            option1 = (360 - angleFrom) + angleTo;
            option2 = angleFrom - angleTo;
        }
        else if (angleFrom < angleTo)
        {
            //option1's distance calculation takes angleFrom to 360 and then subtracts the distance from angleTo
            option1 = (360 - angleTo) + angleFrom;
            option2 = angleTo - angleFrom;
        }
        else
            return 0;

        //return the minimum amount
        return (option1 > option2) ? option2 : option1;
    }

    /// <summary>
    /// distributes shared velocities by a specified angle. IE: here shows how to create three evenly spread values with 150 degrees between the results
    /// Vector3[] spreadVelocities = SharedCode.GetSpreadVelocities(rb.velocity,3,150);	
    /// </summary>
    /// <param name='direction'>Direction.</param>
    /// <param name='totalVelocities'>Total velocities.</param>
    /// <param name='spreadAngleInDegrees'>Spread angle in degrees.</param>
    public static Vector3[] GetSpreadVelocities(Vector3 direction, int totalVelocities, float spreadAngleInDegrees)
    {
        // Allocates exactly totalVelocities slots for the ref overload to fill.
        Vector3[] velocities = new Vector3[totalVelocities];
        GetSpreadVelocities(direction, totalVelocities, spreadAngleInDegrees, ref velocities);
        return velocities;
    }

    /// <summary>
    /// distributes shared velocities by a specified angle. IE: here shows how to create three evenly spread values with 150 degrees between the results
    /// Vector3[] spreadVelocities = SharedCode.GetSpreadVelocities(rb.velocity,3,150);	
    /// </summary>
    /// <param name='direction'>Direction.</param>
    /// <param name='totalVelocities'>Total velocities.</param>
    /// <param name='spreadAngleInDegrees'>Spread angle in degrees.</param>
    public static bool GetSpreadVelocities(Vector3 direction, int totalVelocities, float spreadAngleInDegrees, ref Vector3[] velocities)
    {
        // Direction (1,0,0), 3 velocities and 150 degrees give a step of 50 degrees: the middle
        // slot keeps 0, slot 0 gets -50 and slot 2 gets +50. With 2 velocities the step is 75 and
        // the half-step offset puts them at -37.5 and +37.5. Every result has direction's full
        // magnitude, z included, but lies in the x/y plane.
        float angleInRadians = Mathf.Abs(SharedCode.DegreesToRadians(spreadAngleInDegrees));

        float angleInZ2D = SharedCode.CalculateAngleFromVelocity2D(new Vector2(direction.x, direction.y));

        float distribution = angleInRadians / totalVelocities;
        float middle = (totalVelocities * 0.5f);

        if (totalVelocities <= 1)
            velocities[0] = CalculateVelocity3DFromAngle(angleInZ2D) * direction.magnitude;
        else
        {
            int leftVector = 0;
            int rightVector = 0;
            float rightVectorDegrees = 0;

            if (totalVelocities % 2 == 0) //if we are doing an even spread, each projectile will be calculated from an imaginary line down the middle so here, we do this offset math to calculate each of the angles
            {
                leftVector = (int)middle - 1;
                rightVector = (int)middle;
                // Half a step, in radians like distribution, so the two central velocities sit
                // symmetrically either side of the direction.
                rightVectorDegrees = distribution * 0.5f;
            }
            else //odd number spread above only works if we center the given angle with a 0 degree angle to prevent one direction from getting the short end of the stick. Its also more accurate in-game.
            {
                // Odd counts put one velocity exactly on the direction, and the rest step outward
                // from it.
                velocities[(int)middle] = CalculateVelocity3DFromAngle(angleInZ2D) * direction.magnitude;
                leftVector = (int)middle - 1;
                rightVector = (int)middle + 1;
            }

            float degrees = angleInZ2D + rightVectorDegrees;

            // Fills from just left of the middle down to index 0, one step toward lower angles
            // each time; these indexes are not checked against the array length.
            for (int i = leftVector; i >= 0; i--)
            {
                degrees -= distribution;
                velocities[i] = CalculateVelocity3DFromAngle(degrees) * direction.magnitude;
            }

            degrees = angleInZ2D - rightVectorDegrees;

            // Fills to the right, stopping at the array length or at totalVelocities.
            for (int i = rightVector; i < velocities.Length && i < totalVelocities; i++)
            {
                degrees += distribution;
                velocities[i] = CalculateVelocity3DFromAngle(degrees) * direction.magnitude;

            }

        }
        // Returns true in every case.
        return true;
    }

    /// <summary>
    /// Rotates the Z axis to angle based on a Vector2 position using Time.deltaTime for speed calculations
    /// </summary>
    /// <param name="sourcePosition">Source position.</param>
    /// <param name="targetPosition">Target position.</param>
    /// <param name="currentZEulerAngles">Current Z euler angles.</param>
    /// <param name="rotationSpeed">Rotation speed.</param>
    public static float RotateZTowardsObject(Transform source, Transform target, float rotationSpeed)
    {
        // Uses this frame's Time.deltaTime.
        return RotateZTowardsObject(source, target, rotationSpeed, UnityEngine.Time.deltaTime);
    }

    /// <summary>
    /// Rotates the Z axis to angle based on a Vector2 position using given deltaTime for speed calculations
    /// </summary>
    /// <param name="sourcePosition">Source position.</param>
    /// <param name="targetPosition">Target position.</param>
    /// <param name="currentZEulerAngles">Current Z euler angles.</param>
    /// <param name="rotationSpeed">Rotation speed.</param>
    /// <param name="deltaTime">Delta time.</param>
    public static float RotateZTowardsObject(Transform source, Transform target, float rotationSpeed, float deltaTime)
    {
        return RotateZTowardsPosition(source, target.position, rotationSpeed, deltaTime);
    }

    /// <summary>
    /// Rotates the Z axis to angle based on a target position using given deltaTime for speed calculations. Also returns the remaining angle difference (pass into DeltaAngle to wrap within 360 degrees)
    /// </summary>
    /// <param name="sourcePosition">Source position.</param>
    /// <param name="targetPosition">Target position.</param>
    /// <param name="currentZEulerAngles">Current Z euler angles.</param>
    /// <param name="rotationSpeed">Rotation speed.</param>
    /// <param name="deltaTime">Delta time.</param>
    public static float RotateZTowardsPosition(Transform source, Vector3 targetPosition, float rotationSpeed, float deltaTime)
    {
        // Only x and y of the positions count. Writes the new z into source.eulerAngles and reads
        // x and y back unchanged. Returns Mathf.DeltaAngle(target, new z), signed within -180 to
        // 180 and 0 once aligned.
        Vector3 direction = CalculateVelocity2D(targetPosition, source.position, 1);
        float targetAngle = CalculateAngleFromVelocity3D(direction);

        Vector3 euler = source.eulerAngles;

        // The step size is equal to speed times frame time.
        targetAngle = RadiansToDegrees(targetAngle);

        float speed = rotationSpeed * deltaTime;

        float newZ = Mathf.MoveTowardsAngle(euler.z, targetAngle, speed);
        euler.z = newZ;

        source.eulerAngles = euler;

        return Mathf.DeltaAngle(targetAngle, newZ);
    }

    public static float CalculateZAngleTowardsPosition(Transform source, Vector3 targetPosition)
    {
        // Reads the transform without changing it; the result is the signed gap from the target
        // angle to the current z, 0 when facing the target.
        Vector3 direction = CalculateVelocity2D(targetPosition, source.position, 1);
        float targetAngle = CalculateAngleFromVelocity3D(direction);

        Vector3 euler = source.eulerAngles;

        targetAngle = RadiansToDegrees(targetAngle);

        return Mathf.DeltaAngle(targetAngle, euler.z);
    }

    /// <summary>
    /// Rotates the Z axis of this game object to the angle of the passed velocity using deltaTime for speed
    /// </summary>
    /// <param name="velocity">Velocity.</param>
    public static float RotateZToDirection(Transform source, Vector3 velocity, float rotationSpeed)
    {
        return RotateZToDirection(source, velocity, rotationSpeed, UnityEngine.Time.deltaTime);
    }

    /// <summary>
    /// Rotates the Z axis of this game object to the angle of the passed velocity using given deltaTime for speed
    /// </summary>
    /// <param name="velocity">Velocity.</param>
    public static float RotateZToDirection(Transform source, Vector3 velocity, float rotationSpeed, float deltaTime)
    {
        // velocity's x and y set the angle; a zero velocity gives Atan2(0,0) = 0, so the transform
        // turns toward 0 degrees.
        float targetAngle = CalculateAngleFromVelocity3D(velocity);
        Vector3 euler = source.eulerAngles;

        // The step size is equal to speed times frame time.
        targetAngle = RadiansToDegrees(targetAngle);

        float speed = rotationSpeed * deltaTime;

        float newZ = Mathf.MoveTowardsAngle(euler.z, targetAngle, speed);
        euler.z = newZ;
        source.eulerAngles = euler;

        return Mathf.DeltaAngle(targetAngle, newZ);
    }

    public static void SetZToDirection(Transform source, Vector3 direction)
    {
        // Sets z at once, with no rate limit.
        Vector3 euler = source.eulerAngles;
        euler.z = RadiansToDegrees(CalculateAngleFromVelocity3D(direction));
        source.eulerAngles = euler;
    }

    public static Vector3 GetDirectionFromZ(Transform source)
    {
        // Unit x/y direction that the transform's z angle points along, returned as a Vector3 with
        // z 0.
        return CalculateVelocity2DFromAngle(DegreesToRadians(source.eulerAngles.z));
    }

    public static void SetYToDirection(Transform source, Vector3 direction)
    {
        // Atan2(z, x): the angle from the X axis toward the Z axis.
        Vector3 euler = source.eulerAngles;
        euler.y = RadiansToDegrees(CalculateAngleFromVelocity(direction.x, direction.z));
        source.eulerAngles = euler;
    }

    public static void SetXToDirection(Transform source, Vector3 direction)
    {
        // Atan2(y, z).
        Vector3 euler = source.eulerAngles;
        euler.x = RadiansToDegrees(CalculateAngleFromVelocity(direction.z, direction.y));
        source.eulerAngles = euler;
    }

    /// <summary>
    /// Rotates the given axis of source towards a target position using given deltaTime for speed calculations and returns the remaining angle difference (pass into DeltaAngle to wrap within 360 degrees)
    /// </summary>
    /// <param name="sourcePosition">Source position.</param>
    /// <param name="targetPosition">Target position.</param>
    /// <param name="currentZEulerAngles">Current Z euler angles.</param>
    /// <param name="rotationSpeed">Rotation speed.</param>
    /// <param name="deltaTime">Delta time.</param>
    public static float RotateAxisTowardsPosition(Axis axis, Transform source, Vector3 targetPosition, float rotationSpeed, float deltaTime)
    {
        // Full 3D direction. X uses Atan2(y, z), Y uses Atan2(x, z), and Z uses Atan2(y, x).
        Vector3 direction = CalculateVelocity(targetPosition, source.position, 1);
        float targetAngle = 0;

        switch (axis)
        {
            case Axis.X:
                targetAngle = SharedCode.CalculateAngleFromVelocity(direction.z, direction.y);
                break;
            case Axis.Y:
                targetAngle = SharedCode.CalculateAngleFromVelocity(direction.z, direction.x);
                break;
            case Axis.Z:
                targetAngle = SharedCode.CalculateAngleFromVelocity(direction.x, direction.y);
                break;
        }

        Vector3 euler = source.eulerAngles;

        // The step size is equal to speed times frame time.
        targetAngle = RadiansToDegrees(targetAngle);

        float speed = rotationSpeed * deltaTime;

        float newAngle = 0;

        // Logs the target angle on every call.
        Debug.Log(targetAngle);

        switch (axis)
        {
            case Axis.X:
                newAngle = Mathf.MoveTowardsAngle(euler.x, targetAngle, speed);
                euler.x = newAngle;
                break;
            case Axis.Y:
                newAngle = Mathf.MoveTowardsAngle(euler.y, targetAngle, speed);
                euler.y = newAngle;
                break;
            case Axis.Z:
                newAngle = Mathf.MoveTowardsAngle(euler.z, targetAngle, speed);
                euler.z = newAngle;
                break;
        }

        source.eulerAngles = euler;

        // Same signed remaining difference as RotateZTowardsPosition.
        return Mathf.DeltaAngle(targetAngle, newAngle);
    }

    /// <summary>
    /// Calculates approximate 2D distance ignoring the Z axis - used to check for pixel value offsets
    /// </summary>
    /// <returns>The distance from target.</returns>
    /// <param name="source">Source.</param>
    /// <param name="target">Target.</param>
    public static float GetDistanceFromTarget(ref Transform source, ref Transform target)
    {
        return Vector2.Distance(new Vector2(source.position.x, source.position.y), new Vector2(target.position.x, target.position.y));
    }

    /// <summary>
    /// Calculates approximate 2D distance given source transform and 3D Vector position ignoring the Z axis - used to check for pixel value offsets
    /// </summary>
    /// <returns>The distance from position.</returns>
    /// <param name="source">Source.</param>
    /// <param name="target">Target.</param>
    public static float GetDistanceFromPosition(ref Transform source, Vector3 targetPosition)
    {
        return Vector2.Distance(new Vector2(source.position.x, source.position.y), new Vector2(targetPosition.x, targetPosition.y));
    }

    /// <summary>
    /// Calculates the distance using Vector3 with the Z axis of both positions set to 0
    /// </summary>
    /// <returns>The distance from target3 d.</returns>
    /// <param name="source">Source.</param>
    /// <param name="target">Target.</param>
    public static float GetDistanceFromTarget3D(ref Transform source, ref Transform target)
    {
        // Same result as GetDistanceFromTarget, measured with Vector3 after zeroing z.
        return Vector3.Distance(new Vector3(source.position.x, source.position.y, 0), new Vector3(target.position.x, target.position.y, 0));
    }

    /// <summary>
    /// Seeks a target given a turn speed and the movement speed of the object - useful for enemies that rotate and move forward
    /// </summary>
    /// <returns>The direction for velocity and turn speed.</returns>
    /// <param name="currentVelocity">Current velocity.</param>
    /// <param name="targetPosition">Target position.</param>
    /// <param name="originPosition">Origin position.</param>
    /// <param name="turnSpeed">Turn speed.</param>
    public static Vector3 SeekDirectionForVelocityAndTurnSpeed(Vector3 currentVelocity, Vector3 targetPosition, Vector3 originPosition, float turnSpeed)
    {
        // Turns the current heading toward the target by at most turnSpeed * Time.deltaTime
        // degrees and returns it as a unit x/y vector for the caller to scale. A zero current
        // velocity counts as heading 0.
        float currentAngle = RadiansToDegrees(CalculateAngleFromVelocity3D(currentVelocity));

        Vector3 seekVelocity = Vector3.Normalize(targetPosition - originPosition);
        float seekAngle = RadiansToDegrees(CalculateAngleFromVelocity3D(seekVelocity));

        float maxTurnForThisFrame = turnSpeed * Time.deltaTime;
        float nextAngle = Mathf.MoveTowardsAngle(currentAngle, seekAngle, maxTurnForThisFrame);

        return CalculateVelocity3DFromAngle(DegreesToRadians(nextAngle));
    }

    /// <summary>
    /// Converts world Bounds to screen space using the main camera
    /// </summary>
    /// <returns>The bounds2 d.</returns>
    /// <param name="bounds3D">Bounds3 d.</param>
    public static Bounds GetBounds2D(Bounds bounds3D)
    {
        // Uses Camera.main.
        return GetBounds2D(bounds3D, Camera.main);
    }

    /// <summary>
    /// Converts world Bounds to screen space using given camera
    /// </summary>
    /// <returns>The bounds2 d.</returns>
    /// <param name="bounds3D">Bounds3 d.</param>
    public static Bounds GetBounds2D(Bounds bounds3D, Camera camera)
    {
        return GetBounds2D(bounds3D, camera, 0);
    }

    /// <summary>
    /// Converts world Bounds to screen space using given camera and custom padding
    /// </summary>
    /// <returns>The bounds2 d.</returns>
    /// <param name="bounds3D">Bounds3 d.</param>
    public static Bounds GetBounds2D(Bounds bounds3D, Camera camera, float boundsPadding)
    {
        Bounds screenSpace = new Bounds();
        Vector3 min = bounds3D.min;
        Vector3 max = bounds3D.max;

        // z is set to -1 and 1 both before projecting and again afterwards, because
        // WorldToScreenPoint puts camera distance in z. The result always has depth 2.
        min.z = -1;
        max.z = 1;

        // Screen coordinates in pixels.
        min = camera.WorldToScreenPoint(min);
        max = camera.WorldToScreenPoint(max);

        min.z = -1;
        max.z = 1;

        // Padding widens each side in pixels, so 5 adds 10 to both width and height.
        min.x -= boundsPadding;
        max.x += boundsPadding;
        min.y -= boundsPadding;
        max.y += boundsPadding;

        screenSpace.SetMinMax(min, max);

        return screenSpace;
    }

    /// <summary>
    /// Axis-aligned rectangle with y up (top above bottom) and inclusive edges.
    /// </summary>
    public struct Rectangle3D
    {
        public readonly float m_Left;
        public readonly float m_Right;
        public readonly float m_Top;
        public readonly float m_Bottom;
        public readonly Bounds m_Bounds;
        private bool m_Instantiated;

        public Rectangle3D(float left, float top, float right, float bottom)
        {
            m_Left = left;
            m_Top = top;
            m_Right = right;
            m_Bottom = bottom;

            // Sized from the rectangle with depth 10, but centred at the world origin rather than
            // at the rectangle's middle.
            m_Bounds = new UnityEngine.Bounds(Vector3.zero, new Vector3(m_Right - m_Left, m_Top - m_Bottom, 10));

            // Lets Empty tell a constructed value apart from default(Rectangle3D), whose flag is
            // false.
            m_Instantiated = true;
        }

        public bool Empty
        {
            get { return !m_Instantiated; }
        }

        public bool Contains(Vector3 position)
        {
            // Points on an edge count as inside.
            return position.x >= m_Left && position.x <= m_Right && position.y <= m_Top && position.y >= m_Bottom;
        }

        public bool NotContains(Vector3 position)
        {
            // Exact negation of Contains.
            return position.x < m_Left || position.x > m_Right || position.y > m_Top || position.y < m_Bottom;
        }

        public bool ContainsBounds(Bounds bounds)
        {
            // The whole bounds must lie inside, edges allowed; z is ignored.
            return (bounds.min.x >= m_Left && bounds.max.x <= m_Right && bounds.max.y <= m_Top && bounds.min.y >= m_Bottom);
        }

        public bool NotContainsBounds(Bounds bounds)
        {
            return (bounds.min.x < m_Left || bounds.max.x > m_Right || bounds.max.y > m_Top || bounds.min.y < m_Bottom);
        }

        public Vector3 TopLeft
        {
            // Corners have z 0.
            get { return new Vector3(m_Left, m_Top); }
        }

        public Vector3 TopRight
        {
            get { return new Vector3(m_Right, m_Top); }
        }

        public Vector3 BottomLeft
        {
            get { return new Vector3(m_Left, m_Bottom); }
        }

        public Vector3 BottomRight
        {
            get { return new Vector3(m_Right, m_Bottom); }
        }
    }


    /// <summary>
    /// Vectors the 3_ multiply.
    /// </summary>
    /// <returns>The _ multiply.</returns>
    /// <param name="v1">V1.</param>
    /// <param name="v2">V2.</param>
    public static Vector3 Vector3_Multiply(Vector3 v1, Vector3 v2)
    {
        return new Vector3(v1.x * v2.x, v1.y * v2.y, v1.z * v2.z);
    }

    /// <summary>
    /// Vector3_s the divide.
    /// </summary>
    /// <returns>The divide.</returns>
    /// <param name="v1">V1.</param>
    /// <param name="v2">V2.</param>
    public static Vector3 Vector3_Divide(Vector3 v1, Vector3 v2)
    {
        // A zero divisor component yields 1 for that component: (4, 6, 8) divided by (2, 0, 4)
        // gives (2, 1, 2).
        return new Vector3(v2.x == 0 ? 1 : v1.x / v2.x, v2.y == 0 ? 1 : v1.y / v2.y, v2.z == 0 ? 1 : v1.z / v2.z);
    }

    #region Stripped values

    #region Addin

    /// <summary>
    /// Tracks add-ins in four per-type arrays: owned (Permanent), use already saved
    /// (AppliedToProfiles), use since the last save (Used_Unsaved), and a checkpoint copy of that
    /// use. Owned and used counts are saved as encrypted XML under separate keys and uploaded
    /// through WebInterface, and another XML log records purchase events.
    /// </summary>
    public class AddIns
    {
        public enum AddInType
        {
            adfree_nyn2,

            /// <summary>
            /// Sentinel that sizes the arrays and is returned by GetTypeForName for unknown names.
            /// </summary>
            Length,
        }

        public enum Category
        {
            Managed,
            Consumable,
        }

        public enum BillingMethod
        {
            Android,
            Amazon,
            StoreKit,
            WindowsMetro,
        }

        private const string prefsAddIns_All = "AddIns_All";
        private const string prefsAddIns_Used = "AddIns_Used";
        private const string prefsAddIns_Events = "AddIns_Events";
        /// <summary>
        /// Null until Load or ResetAllValues creates the arrays; Load treats null here as not yet
        /// loaded.
        /// </summary>
        private static int[] mAddIns_Permanent = null;
        private static int[] mAddIns_AppliedToProfiles = null;
        private static int[] mAddIns_Used_Unsaved = null;
        private static int[] mAddIns_Used_Checkpoint = null;
        private static bool mErrorsOccurred = false;
        public static bool mIsBillingInitialized = true;
        public static bool mIsBillingSupported = false;

        /// <summary>
        /// Beta builds hide every type; paid versions hide managed types, which GetPurchasedAddins
        /// reports as owned there.
        /// </summary>
        public static bool IsTypeHidden(AddInType type)
        {
            if (AppGlobal.mIsBeta)
                return true;

            if (AppGlobal.mIsPaidVersion && GetCategoryForType(type) == Category.Managed)
                return true;

            return false;
        }

        public static string GetTypeDescription(AddInType type)
        {
            switch (type)
            {
                case AddInType.adfree_nyn2:
                    return "Ad Free";
            }

            return "Undefined";
        }

        /// <summary>
        /// Paid versions append "_full", which GetTypeForName strips again.
        /// </summary>
        public static string GetTypeName(AddInType type)
        {
            string result = type.ToString();

            if (AppGlobal.mIsPaidVersion)
                result += "_full";

            return result;
        }

        /// <summary>
        /// Removes a trailing "_HD", then a trailing "_full": "adfree_nyn2_full_HD" becomes
        /// "adfree_nyn2". Unknown names are logged as an event and return Length.
        /// </summary>
        public static AddInType GetTypeForName(string typeName)
        {
            try
            {
                if (typeName.EndsWith("_HD"))
                    typeName = typeName.Substring(0, typeName.LastIndexOf("_HD"));

                if (typeName.EndsWith("_full"))
                    typeName = typeName.Substring(0, typeName.LastIndexOf("_full"));

                return (AddInType)System.Enum.Parse(typeof(AddInType), typeName);
            }
            catch (Exception ex)
            {
                LogEvent("An Exception occurred in AddInsTile.GetTypeForName: " + typeName, ex.Message);
            }

            return AddInType.Length;
        }

        /// <summary>
        /// Computed once when the class is first used, from mGameID, the current date's long text
        /// and the device model passed through CreateSerial; it stays fixed for the rest of the
        /// run.
        /// </summary>
        private static string mPayload = CreateSerial(string.Concat(mGameID, ":", DateTime.Now.ToLongDateString(), ":", UnityEngine.SystemInfo.deviceModel));

        public static string Payload
        {
            get { return mPayload; }
        }

        public static void HandlePurchase(string productId, int quantity)
        {
            // Ids containing "android.test" are only logged to the console and change no state.
            if (productId.Contains("android.test")) //this must be the emulation of a purchase
            {
                UnityEngine.Debug.Log(productId + " purchase succeeded!");
            }
            else
            {
                LogEvent("HandlePurchase", productId);

                //our product ID is delimited with underscores so this should hopefully parse correctly
                AddInType type = GetTypeForName(productId);

                // An unknown product throws after the event is logged, so nothing is granted.
                if (type != AddInType.Length)
                    PurchaseComplete(type, quantity);
                else
                    throw new Exception("Invalid product id");
            }
        }

        /// <summary>
        /// Order: show the message, grant the add-in, save and upload owned counts, then balance
        /// the attempt counter. For the ad-free type, the banner and button objects are then
        /// removed if present.
        /// </summary>
        public static void PurchaseComplete(AddInType type, int quantity)
        {
            AddInsManager.mSelf.ShowMessage(GetTypeDescription(type) + " purchase completed!");

            //add this purchase to our inventory
            IncreaseAddIn(type, quantity);

            //additional data that we must record
            Save_Permanent();
            LogPurchaseSuccess(type);

            switch (GetCategoryForType(type))
            {
                case Category.Managed:
                    switch (type)
                    {
                        case AddInType.adfree_nyn2:

                            if (AdBannerManager.mSelf != null)
                            {
                                AdBannerManager.HideBanner();
                                // DestroyImmediate removes the object within this call rather than
                                // at the end of the frame.
                                DestroyImmediate(AdBannerManager.mSelf.gameObject);
                            }

                            if (AdFreeButton.mSelf != null)
                                DestroyImmediate(AdFreeButton.mSelf.gameObject);

                            break;
                    }

                    break;
                case Category.Consumable:
                    break;
            }
        }

        public static string PrefsKey
        {
            get { return prefsAddIns_All; }
        }

        public static string PrefsKeyUsed
        {
            get { return prefsAddIns_Used; }
        }

        private static void CreateArrays()
        {
            mAddIns_Permanent = new int[(int)AddInType.Length];
            mAddIns_AppliedToProfiles = new int[(int)AddInType.Length];
            mAddIns_Used_Unsaved = new int[(int)AddInType.Length];
            mAddIns_Used_Checkpoint = new int[(int)AddInType.Length];
        }

        /// <summary>
        /// One counter per type: +1 per attempt, -1 per success or cancellation.
        /// </summary>
        private static int[] mPurchaseAttempts = new int[(int)AddInType.Length];

        public static void ClearAttempts()
        {
            mPurchaseAttempts = new int[(int)AddInType.Length];
            mErrorsOccurred = false;
        }

        public static void LogPurchaseAttempt(AddInType type)
        {
            mPurchaseAttempts[(int)type]++;
        }

        public static void LogPurchaseSuccess(AddInType type)
        {
            mPurchaseAttempts[(int)type]--;
        }

        public static void LogPurchaseCancellation(AddInType type)
        {
            mPurchaseAttempts[(int)type]--;
        }

        /// <summary>
        /// True while any type has an attempt not matched by a success or cancellation; two
        /// attempts and one success leave 1.
        /// </summary>
        public static bool PurchaseAttemptsOutOfSync
        {
            get
            {
                for (int i = 0; i < mPurchaseAttempts.Length; i++)
                {
                    if (mPurchaseAttempts[i] != 0)
                        return true;
                }

                return false;
            }
        }

        public static bool ErrorsOccurred
        {
            get
            {
                return mErrorsOccurred;
            }
            set
            {
                mErrorsOccurred = value;
            }
        }

        /// <summary>
        /// Reloads from PlayerPrefs, dropping unsaved use and resetting the checkpoint copy to
        /// zero.
        /// </summary>
        public static void ResetToMission()
        {
            Load(true);
        }

        /// <summary>
        /// The arrays must already exist; unsaved use goes back to the last checkpoint copy.
        /// </summary>
        public static void ResetToCheckpoint()
        {
            for (int i = 0; i < mAddIns_Used_Unsaved.Length; i++)
                mAddIns_Used_Unsaved[i] = mAddIns_Used_Checkpoint[i];
        }

        /// <summary>
        /// Copies the current unsaved use so ResetToCheckpoint can return to it.
        /// </summary>
        public static void CheckpointReached()
        {
            for (int i = 0; i < mAddIns_Used_Unsaved.Length; i++)
                mAddIns_Used_Checkpoint[i] = mAddIns_Used_Unsaved[i];
        }

        /// <summary>
        /// Zeroed arrays replace the loaded ones, so later Load calls see them non-null and skip
        /// reading; the stored keys are removed too.
        /// </summary>
        public static void ResetAllValues()
        {
            CreateArrays();

            PlayerPrefs.DeleteKey(prefsAddIns_All);
            PlayerPrefs.DeleteKey(prefsAddIns_Used);
            PlayerPrefs.DeleteKey(prefsAddIns_Events);
        }

        /// <summary>
        /// Every current type, and any unlisted one, is Managed.
        /// </summary>
        public static Category GetCategoryForType(AddInType type)
        {
            switch (type)
            {
                case AddInType.adfree_nyn2:
                    return Category.Managed;
            }

            return Category.Managed;
        }

        /// <summary>
        /// Loads first. On paid versions managed types always count as 1; otherwise they count 1
        /// when any were bought, else 0. Other types return owned minus saved use minus unsaved
        /// use, e.g. 10 - 3 - 2 = 5.
        /// </summary>
        public static int GetPurchasedAddins(AddInType type)
        {
            Load();

            if (GetCategoryForType(type) == Category.Managed)
            {
                if (AppGlobal.mIsPaidVersion)
                    return 1;
                else
                    return mAddIns_Permanent[(int)type] > 0 ? 1 : 0;
            }
            else
                return mAddIns_Permanent[(int)type] - mAddIns_AppliedToProfiles[(int)type] - mAddIns_Used_Unsaved[(int)type];
        }

        /// <summary>
        /// Managed types are set to 1 whatever amountToAdd is, and other types add to their count.
        /// Only memory changes; Save_Permanent persists it.
        /// </summary>
        public static void IncreaseAddIn(AddInType type, int amountToAdd)
        {
            Load();

            if (GetCategoryForType(type) == Category.Managed)
            {
                mAddIns_Permanent[(int)type] = 1;
                LogEvent("SetAddInValue", type.ToString() + " = " + 1);

                switch (type)
                {
                    case AddInType.adfree_nyn2:
                        AdBannerManager.KillIfPurchased();
                        break;
                }
            }
            else
            {
                mAddIns_Permanent[(int)type] += amountToAdd;
                LogEvent("IncreaseAddIn", type.ToString() + " += " + amountToAdd);
            }
        }

        /// <summary>
        /// Counts only as unsaved use until Save_ProfileUsed runs. ResetToMission discards it and
        /// ResetToCheckpoint rolls it back.
        /// </summary>
        public static void UseAddIn(AddInType type, int amountToUse)
        {
            Load();

            mAddIns_Used_Unsaved[(int)type] += amountToUse;
            LogEvent("UseAddIn", type.ToString() + " += " + amountToUse);
        }

        public static bool DataExists
        {
            get
            {
                return PlayerPrefs.HasKey(prefsAddIns_All);
            }
        }

        /// <summary>
        /// Writes used counts into the stored &lt;AddIns/&gt; XML, moves unsaved use into
        /// AppliedToProfiles and zeroes the unsaved counts, then saves encrypted and starts an
        /// upload. When the unsaved array is null nothing is folded in, but the data is still
        /// rewritten and uploaded.
        /// </summary>
        public static void Save_ProfileUsed()
        {
            XmlDocument xml = new XmlDocument();
            string xmlData = Prefs_ReadXml(prefsAddIns_Used, "<AddIns/>");

            if (!string.IsNullOrEmpty(xmlData))
            {
                xml.LoadXml(xmlData);
                XmlNode node = xml.DocumentElement;

                if (mAddIns_Used_Unsaved != null)
                {
                    for (int i = 0; i < mAddIns_Used_Unsaved.Length; i++)
                    {
                        int newValue = mAddIns_Used_Unsaved[i] + mAddIns_AppliedToProfiles[i];

                        SetNodeValue(node, ((AddInType)i).ToString(), newValue.ToString());

                        int currentValue = 0;

                        if (node.SelectSingleNode(((AddInType)i).ToString()) != null)
                            currentValue = GetNodeValue_Int(node.SelectSingleNode(((AddInType)i).ToString()));

                        SetNodeValue(node, ((AddInType)i).ToString(), (currentValue + mAddIns_Used_Unsaved[i]).ToString());

                        mAddIns_Used_Unsaved[i] = 0;
                        mAddIns_AppliedToProfiles[i] = newValue;
                    }
                }

                Prefs_WriteString(prefsAddIns_Used, xml.OuterXml);

                // The second argument is true for used-count data here and false in the
                // owned-count saves.
                WebInterface.mSelf.StartUploadAddIns(xml.OuterXml, true);
            }
        }

        /// <summary>
        /// Acts only when the key exists: deletes it and uploads an empty &lt;AddIns/&gt; document.
        /// </summary>
        public static void ReleaseAllUsed()
        {
            //clear add in usage on the player prefs
            if (PlayerPrefs.HasKey(prefsAddIns_Used))
            {
                PlayerPrefs.DeleteKey(prefsAddIns_Used);
                WebInterface.mSelf.StartUploadAddIns("<AddIns/>", true);
            }
        }

        /// <summary>
        /// Merges owned counts into the stored XML, one element per type name, then saves encrypted
        /// and uploads. The arrays are read without a null check, so Load must have run first.
        /// </summary>
        public static void Save_Permanent()
        {
            XmlDocument xml = new XmlDocument();
            string xmlData = Prefs_ReadXml(prefsAddIns_All, "<AddIns/>");

            if (!string.IsNullOrEmpty(xmlData))
            {
                xml.LoadXml(xmlData);
                XmlNode node = xml.DocumentElement;

                for (int i = 0; i < mAddIns_Permanent.Length; i++)
                    SetNodeValue(node, ((AddInType)i).ToString(), mAddIns_Permanent[i].ToString());

                Prefs_WriteString(prefsAddIns_All, xml.OuterXml);

                WebInterface.mSelf.StartUploadAddIns(xml.OuterXml, false);
            }
        }

        /// <summary>
        /// Replaces the stored owned data once the given XML parses. XmlResolver is null, so no
        /// external resources are fetched while loading, and invalid XML is ignored. The in-memory
        /// arrays keep their values until Load(true).
        /// </summary>
        public static void Overwrite_Permanent(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                XmlDocument newData = new XmlDocument();
                newData.XmlResolver = null;

                try
                {
                    newData.LoadXml(xml);

                    Prefs_WriteString(prefsAddIns_All, newData.OuterXml);
                    WebInterface.mSelf.StartUploadAddIns(newData.OuterXml, false);
                }
                catch { }
            }
        }

        /// <summary>
        /// Same as Overwrite_Permanent for used counts, with the upload flag true.
        /// </summary>
        public static void Overwrite_Used(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                XmlDocument newData = new XmlDocument();
                newData.XmlResolver = null;

                try
                {
                    newData.LoadXml(xml);

                    Prefs_WriteString(prefsAddIns_Used, newData.OuterXml);
                    WebInterface.mSelf.StartUploadAddIns(newData.OuterXml, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Appends an event element with DateTime, Process and Result attributes and rewrites the
        /// encrypted log, so entries pile up until ClearEventLog. An empty process or result leaves
        /// that attribute empty.
        /// </summary>
        public static void LogEvent(string process, string result)
        {
            XmlDocument xml = new XmlDocument();
            string xmlData = Prefs_ReadXml(prefsAddIns_Events, "<AddInEvents/>", false);

            if (!string.IsNullOrEmpty(xmlData))
            {
                xml.LoadXml(xmlData);
                XmlNode eventNode = xml.CreateElement("event");
                SetAttributeValue(eventNode, "DateTime", DateTime.Now.ToString(), SetAttributeCondition.None);
                SetAttributeValue(eventNode, "Process", process, SetAttributeCondition.None);
                SetAttributeValue(eventNode, "Result", result, SetAttributeCondition.None);

                xml.DocumentElement.AppendChild(eventNode);

                Prefs_WriteString(prefsAddIns_Events, xml.OuterXml);
            }
        }

        /// <summary>
        /// Decrypted XML text, or an empty string when no log is stored.
        /// </summary>
        public static string GetEventLog()
        {
            return Prefs_ReadXml(prefsAddIns_Events, string.Empty);
        }

        public static void ClearEventLog()
        {
            PlayerPrefs.DeleteKey(prefsAddIns_Events);
        }

        public static bool Load()
        {
            return Load(false);
        }

        /// <summary>
        /// Returns true at once when already loaded and not forced. Otherwise it creates zeroed
        /// arrays, reads used counts into AppliedToProfiles and owned counts into Permanent; types
        /// without an element read as 0.
        /// </summary>
        public static bool Load(bool forceReload)
        {
            if ((forceReload) || (mAddIns_Permanent == null))
                CreateArrays();
            else
                return true;

            // With no saved key, the "<AddIns/>" default parses to an empty root, leaving zeros.
            string xmlData = Prefs_ReadXml(prefsAddIns_Used, "<AddIns/>");

            if (!string.IsNullOrEmpty(xmlData))
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(xmlData);

                for (int i = 0; i < mAddIns_AppliedToProfiles.Length; i++)
                    mAddIns_AppliedToProfiles[i] = GetNodeValue_Int(xml.DocumentElement.SelectSingleNode(((AddInType)i).ToString()));
            }

            xmlData = Prefs_ReadXml(prefsAddIns_All, "<AddIns/>");

            if (!string.IsNullOrEmpty(xmlData))
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(xmlData);

                for (int i = 0; i < mAddIns_Permanent.Length; i++)
                    mAddIns_Permanent[i] = GetNodeValue_Int(xml.DocumentElement.SelectSingleNode(((AddInType)i).ToString()));

                return true;
            }
            else
                return false;
        }

    }
    #endregion

    #region Options

    /// <summary>
    /// Player settings held in static fields and saved to PlayerPrefs under one key per setting;
    /// saved values take effect only after Load runs.
    /// </summary>
    public class GameOptions
    {
        public enum WeaponButtonLayout
        {
            HRight,
            HLeft,
            VRight,
            VLeft,
        }

        public enum ControlType
        {
            DynamicOffset,
            FixedOffset,
            Swipe,
        }

        private static bool mLoaded = false;
        /// <summary>
        /// Values until Load runs; Load's own fallbacks apply when a key is missing.
        /// </summary>
        private static float mMusicVolume = 0.75f;
        private static float mSoundVolume = 0.50f;
        public static bool mTutorialTipsOn = true;
        public static bool mSoundOn = true;

        /// <summary>
        /// The weapon button layout (left or right)
        /// </summary>
        public static WeaponButtonLayout mWeaponButtonLayout;

        /// <summary>
        /// The tilt angle.
        /// </summary>
        public static float mTiltAngle;

        /// <summary>
        /// The invert forward.
        /// </summary>
        public static bool mInvertForward;

        public static bool mShowDamageCaptions = true;

        public static float mSwipeSensitivity = 1;

        /// <summary>
        /// The control type which can be fixed offset dynamic or swipe
        /// </summary>
        public static ControlType mControlType;

        public static bool IsLoaded
        {
            get
            {
                return mLoaded;
            }
        }

        public static float SwipeSensitivity
        {
            get
            {
                return mSwipeSensitivity;
            }
            set
            {
                mSwipeSensitivity = value;
            }
        }

        public static float MusicVolume
        {
            get
            {
                return mMusicVolume;
            }
            set
            {
                mMusicVolume = value;

                // Also pushes the volume to MusicController straight away.
                MusicController.SetInitialVolume(value);
            }
        }

        public static float SoundVolume
        {
            get
            {
                return mSoundVolume;
            }
            set
            {
                mSoundVolume = value;
            }
        }

        public static bool SoundOn
        {
            get
            {
                return mSoundOn;
            }
            set
            {
                mSoundOn = value;

                // Turning sound off stops music immediately; turning it on restarts playback only
                // when a MusicController instance exists.
                if (!value)
                    MusicController.StopImmediately();
                else if (MusicController.mSelf != null)
                    MusicController.mSelf.GetComponent<AudioSource>().Play();
            }
        }

        public static ControlType ControlTypeValue
        {
            get
            {
                return mControlType;
            }
            set
            {
                mControlType = value;
            }
        }

        public static WeaponButtonLayout WeaponButtonLayoutValue
        {
            get
            {
                return mWeaponButtonLayout;
            }
            set
            {
                mWeaponButtonLayout = value;
            }
        }

        public static bool ShowDamageCaptions
        {
            get
            {
                return mShowDamageCaptions;
            }
            set
            {
                mShowDamageCaptions = value;
            }
        }

        /// <summary>
        /// Goes through the property setters, so music volume and playback change as values load;
        /// missing keys take the fallbacks shown.
        /// </summary>
        public static void Load()
        {
            mLoaded = true;

            MusicVolume = PlayerPrefs.GetFloat("mMusicVolume", 0.75f);
            SoundVolume = PlayerPrefs.GetFloat("mSoundVolume", 0.65f);
            mTutorialTipsOn = PlayerPrefs.GetInt("mTutorialTipsOn", 1) == 1;
            SoundOn = PlayerPrefs.GetInt("mSoundOn", 1) == 1;
            // Debug builds and the editor always start muted, whatever was saved.
            if (Debug.isDebugBuild | Application.isEditor)
                SoundOn = false;
            // Stored ints are cast to the enum without a range check.
            WeaponButtonLayoutValue = (WeaponButtonLayout)PlayerPrefs.GetInt("mWeaponButtonLayout", (int)WeaponButtonLayout.HRight);
            mInvertForward = PlayerPrefs.GetInt("mInvertForward", 1) == 1;
            mShowDamageCaptions = PlayerPrefs.GetInt("mShowDamageCaptions", 1) == 1;
            mTiltAngle = PlayerPrefs.GetFloat("mTiltAngle_f", 90f);
            mSwipeSensitivity = PlayerPrefs.GetFloat("mSwipeSensitivity", 1);
            ControlTypeValue = (ControlType)PlayerPrefs.GetInt("mControlType", (int)ControlType.DynamicOffset);
        }

        /// <summary>
        /// Changes memory only, so Save must follow to keep the values; tilt angle, invert forward
        /// and control settings are left alone.
        /// </summary>
        public static void ResetOptions()
        {
            MusicVolume = 0.75f;
            SoundVolume = 0.65f;
            SoundOn = true;
            WeaponButtonLayoutValue = WeaponButtonLayout.HRight;
            mShowDamageCaptions = true;
        }

        /// <summary>
        /// Resets only the layout, swipe sensitivity and control type, in memory.
        /// </summary>
        public static void ResetControls()
        {
            WeaponButtonLayoutValue = WeaponButtonLayout.HRight;
            mSwipeSensitivity = 1;
            ControlTypeValue = ControlType.DynamicOffset;
        }

        /// <summary>
        /// Writes every setting under the same key names Load reads.
        /// </summary>
        public static void Save()
        {
            PlayerPrefs.SetFloat("mMusicVolume", mMusicVolume);
            PlayerPrefs.SetFloat("mSoundVolume", mSoundVolume);
            PlayerPrefs.SetInt("mTutorialTipsOn", mTutorialTipsOn ? 1 : 0);
            PlayerPrefs.SetInt("mSoundOn", mSoundOn ? 1 : 0);
            PlayerPrefs.SetInt("mWeaponButtonLayout", (int)mWeaponButtonLayout);
            PlayerPrefs.SetInt("mInvertForward", mInvertForward ? 1 : 0);
            PlayerPrefs.SetInt("mShowDamageCaptions", mShowDamageCaptions ? 1 : 0);
            PlayerPrefs.SetFloat("mTiltAngle_f", mTiltAngle);
            PlayerPrefs.SetFloat("mSwipeSensitivity", mSwipeSensitivity);
            PlayerPrefs.SetInt("mControlType", (int)mControlType);
        }
    }

    #endregion

    #endregion
}
