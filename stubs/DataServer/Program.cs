// Stands in for the studio's web service (DataRequest.aspx, reached through SharedCode.TELLEREN_Data and
// NewsScreen's fixed address). Listens on 127.0.0.1 only and answers every request from its own data file:
// members (name, password, leaderboard figures), install ids handed out, transactions and logs saved, news.
// Receipt validation grants only purchases this service has verified itself; it verifies none, so it
// answers "failed", as for no purchase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

/// <summary>
/// Keeps the whole service state in one ServiceData object, read from the XML data file at start or
/// created empty and written out, and Save rewrites that entire file after each change. With
/// --add-member the program adds one member whose id is one past the highest and exits instead of
/// serving. Otherwise Main's loop handles requests one at a time: Answer reads the merged query and
/// form fields, checks newhash when it is sent, and switches on act. A null reply becomes a 404,
/// and an exception becomes an empty reply with the error shown in the console line.
/// </summary>
public class Member
{
    [XmlAttribute] public int Id;
    [XmlAttribute] public string Name;
    [XmlAttribute] public string Password;
    [XmlAttribute] public int MatchesWon;
    [XmlAttribute] public int MatchesPlayed;
    [XmlAttribute] public int RoundsWon;
    [XmlAttribute] public int RoundsPlayed;
    [XmlAttribute] public int Points;
}

public class Install
{
    [XmlAttribute] public int Id;
    [XmlAttribute] public string Device;
    [XmlAttribute] public string Model;
}

public class Record
{
    [XmlAttribute] public string Act;
    [XmlAttribute] public string Device;
    [XmlAttribute] public int InstallId;
    [XmlAttribute] public string ProductId;
    [XmlAttribute] public int Quantity;
    [XmlAttribute] public string UserId;
    [XmlText] public string Text;
}

[XmlRoot("DataServer")]
public class ServiceData
{
    public List<Member> Members = new List<Member>();
    public List<Install> Installs = new List<Install>();
    public List<Record> Transactions = new List<Record>();
    public List<Record> Logs = new List<Record>();
    [XmlArrayItem("Item")] public List<string> News = new List<string>();
}

public static class DataServer
{
    static string mDataFile;
    static ServiceData mData;
    static readonly XmlSerializer mSerializer = new XmlSerializer(typeof(ServiceData));

    public static int Main(string[] args)
    {
        int port = 49787;
        mDataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dataserver.xml");
        string[] newMember = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length)
            {
                port = int.Parse(args[++i]);
            }
            else if (args[i] == "--data" && i + 1 < args.Length)
            {
                mDataFile = Path.GetFullPath(args[++i]);
            }
            else if (args[i] == "--add-member" && i + 2 < args.Length)
            {
                newMember = new string[] { args[i + 1], args[i + 2] };
                i += 2;
            }
            else
            {
                Console.Error.WriteLine("usage: DataServer [--port N] [--data FILE] [--add-member NAME PASSWORD]");
                return 2;
            }
        }

        if (File.Exists(mDataFile))
        {
            using (FileStream stream = File.OpenRead(mDataFile))
            {
                mData = (ServiceData)mSerializer.Deserialize(stream);
            }
        }
        else
        {
            mData = new ServiceData();
            Save();
        }

        if (newMember != null)
        {
            if (FindMember(newMember[0]) != null)
            {
                Console.Error.WriteLine("A member named " + newMember[0] + " already exists.");
                return 1;
            }
            Member member = new Member();
            member.Id = mData.Members.Count == 0 ? 1 : mData.Members.Max(m => m.Id) + 1;
            member.Name = newMember[0];
            member.Password = newMember[1];
            mData.Members.Add(member);
            Save();
            Console.WriteLine("Member " + member.Id + " '" + member.Name + "' added to " + mDataFile);
            return 0;
        }

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        Console.WriteLine("DataServer listening on http://127.0.0.1:" + port + "/ with data file " + mDataFile);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string reply;
            string note;
            try
            {
                reply = Answer(context.Request, out note);
            }
            catch (Exception ex)
            {
                reply = string.Empty;
                note = "error: " + ex.Message;
            }
            if (reply == null)
            {
                context.Response.StatusCode = 404;
                reply = string.Empty;
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            string shown = reply.Replace("\n", " ");
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath
                + " " + note + " -> " + (shown.Length > 100 ? shown.Substring(0, 100) + "..." : shown));
        }
    }

    // Returns the reply body, or null for a path the service does not have.
    static string Answer(HttpListenerRequest request, out string note)
    {
        Dictionary<string, string> form = ReadForm(request);
        string act = Field(form, "act");
        note = "act=" + act;
        if (!request.Url.AbsolutePath.EndsWith("/DataRequest.aspx", StringComparison.OrdinalIgnoreCase))
        {
            note = "no such page";
            return null;
        }

        // HttpQueue's standard parameters carry newhash = CreateSerial(timestamp-deviceModel-gameID);
        // HttpQueue escapes dm and newhash twice, so they are unescaped once more here.
        if (form.ContainsKey("newhash"))
        {
            string hashKey = Field(form, "timestamp") + "-" + Unescape(Field(form, "dm")) + "-" + Field(form, "gid");
            if (Unescape(Field(form, "newhash")) != CreateSerial(hashKey))
            {
                note += " refused: newhash does not match";
                return string.Empty;
            }
        }
        string device = Unescape(Field(form, "did"));
        int installId;
        int.TryParse(Field(form, "installid"), out installId);

        switch (act)
        {
            case "CreateInstallID":
            {
                Install install = new Install();
                install.Id = mData.Installs.Count == 0 ? 1 : mData.Installs.Max(x => x.Id) + 1;
                install.Device = device;
                install.Model = Unescape(Field(form, "dm"));
                mData.Installs.Add(install);
                Save();
                return install.Id.ToString();
            }
            case "GetLB":
            {
                XElement board = new XElement("LeaderBoard");
                foreach (Member m in mData.Members.OrderByDescending(m => m.Points).ThenBy(m => m.Id))
                {
                    board.Add(new XElement("Row", new XAttribute("UserAccountID", m.Id), new XAttribute("UserName", m.Name),
                        new XAttribute("MatchesWon", m.MatchesWon), new XAttribute("MatchesPlayed", m.MatchesPlayed),
                        new XAttribute("RoundsWon", m.RoundsWon), new XAttribute("RoundsPlayed", m.RoundsPlayed),
                        new XAttribute("Points", m.Points)));
                }
                return board.ToString(SaveOptions.DisableFormatting);
            }
            case "SIUE":
            {
                // LeaderBoardSignIn posts UID, TS and PE = CreateSerial(TS + password + UID).
                string name = Field(form, "UID");
                Member member = FindMember(name);
                if (member != null && Field(form, "PE") == CreateSerial(Field(form, "TS") + member.Password + name))
                {
                    note += " " + name + " signed in";
                    return "UserAccountID=" + member.Id;
                }
                note += " " + name + " refused";
                return "Invalid member name or password.";
            }
            case "SaveADTrans":
            case "SaveAZTrans":
            case "SaveSKTrans":
            case "SaveWMTrans":
            {
                Record trans = NewRecord(act, device, installId);
                trans.ProductId = Unescape(Field(form, "pid"));
                trans.Quantity = int.Parse(Field(form, "qty"));
                trans.UserId = Unescape(Field(form, "uid"));
                trans.Text = Unescape(Field(form, "rc"));
                mData.Transactions.Add(trans);
                Save();
                note += " " + trans.ProductId + " saved, unverified";
                return "1";
            }
            case "ValidateAndroidReceipts":
            case "ValidateAmazonReceipts":
            case "ValidateStoreKitReceipts":
            case "ValidateWindowsMetroReceipts":
                // The signed list "sku|qty|order|!|...|!|serial" holds only verified purchases: here none.
                return "failed";
            case "LogIABEvent":
            case "SaveAddInsLog":
            case "SaveGameError":
            {
                Record log = NewRecord(act, device, installId);
                log.Text = Unescape(Field(form, act == "SaveGameError" ? "error" : "data"));
                mData.Logs.Add(log);
                Save();
                return "1";
            }
            case "GetXML":
            {
                // NewsScreen: the newest numRows news items.
                int rows;
                int.TryParse(Field(form, "numRows"), out rows);
                XElement news = new XElement("News");
                foreach (string item in Enumerable.Reverse(mData.News).Take(rows))
                {
                    news.Add(new XElement("Item", item));
                }
                return news.ToString(SaveOptions.DisableFormatting);
            }
        }
        note += " (unknown act)";
        return string.Empty;
    }

    static Record NewRecord(string act, string device, int installId)
    {
        Record record = new Record();
        record.Act = act;
        record.Device = device;
        record.InstallId = installId;
        return record;
    }

    static Member FindMember(string name)
    {
        return mData.Members.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    // The query string and the url-encoded form body, each value unescaped once.
    static Dictionary<string, string> ReadForm(HttpListenerRequest request)
    {
        string text = request.Url.Query.TrimStart('?');
        if (request.HasEntityBody)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                text += "&" + reader.ReadToEnd();
            }
        }
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (string pair in text.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
            form[key] = eq < 0 ? string.Empty : Unescape(pair.Substring(eq + 1));
        }
        return form;
    }

    static string Field(Dictionary<string, string> form, string key)
    {
        string value;
        return form.TryGetValue(key, out value) ? value : string.Empty;
    }

    static string Unescape(string value)
    {
        return Uri.UnescapeDataString(value.Replace('+', ' '));
    }

    // The scheme shared by the game and its service; SharedCode.CreateSerial (and ScreenLeaderboard's copy)
    // is its source of truth: the sum of the characters' codes, its decimal digits from last to first,
    // each written as the digit's character code followed by the digit.
    static string CreateSerial(string data)
    {
        int total = 0;
        foreach (char c in data)
        {
            total += c;
        }
        char[] digits = total.ToString().ToCharArray();
        StringBuilder serial = new StringBuilder();
        for (int i = digits.Length - 1; i >= 0; i--)
        {
            serial.Append((int)digits[i]).Append(digits[i]);
        }
        return serial.ToString();
    }

    static void Save()
    {
        using (FileStream stream = File.Create(mDataFile))
        {
            mSerializer.Serialize(stream, mData);
        }
    }
}
