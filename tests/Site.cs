using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using DynamicUpdate;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The running site (start.sh), its database and the WeChat platform stand-in, as the tests reach them.</summary>
public static class Site
{
    public const string Url = "http://127.0.0.1/";
    public static readonly string Root = FindRoot();
    static readonly string ConfigFile = Path.Combine(Root, "web", "Configs", "system.config");
    static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

    static Site()
    {
        DynamicUpdate.DynamicUpdate.ConnStr = Setting("ConnString");
    }

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Enterprise.csproj")))
        {
            dir = dir.Parent;
        }
        return dir.FullName;
    }

    public static HttpResponseMessage Get(string path, string cookie = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, path.StartsWith("http") ? path : Url + path);
        if (cookie != null)
        {
            request.Headers.Add("Cookie", cookie);
        }
        return client.SendAsync(request).Result;
    }

    public static HttpResponseMessage Post(string path, params string[] form)
    {
        var fields = Enumerable.Range(0, form.Length / 2).ToDictionary(i => form[2 * i], i => form[2 * i + 1]);
        return client.PostAsync(Url + path, new FormUrlEncodedContent(fields)).Result;
    }

    public static string Text(string path, string cookie = null)
    {
        var response = Get(path, cookie);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return response.Content.ReadAsStringAsync().Result;
    }

    public static string RedirectOf(string path)
    {
        var response = Get(path);
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        return response.Headers.Location.ToString();
    }

    public static int Sql(string sql, params object[] args)
    {
        return new DynamicUpdateSQLServer().ExecSQL(sql, args);
    }

    public static DataTable Query(string sql, params object[] args)
    {
        return new DynamicUpdateSQLServer().GetData("t", sql, args).Tables["t"];
    }

    /// <summary>A user of the given type bound to openid, with a student or staff record named name.</summary>
    public static void Bind(string openid, int userType, string userId, string name)
    {
        Sql("delete from w_user where open_id=?", openid);
        Sql("insert into w_user (user_type, user_id, open_id) values (?, ?, ?)", userType, userId, openid);
        if (userType == 1)
        {
            Sql("replace into ORYERP_CUST_STU (Ftablename, FCARDNO, MC, fsex, fcity) values (?, ?, ?, '女', '高二(1)班')", userId, "NO" + userId, name);
        }
        else
        {
            Sql("replace into PRP_STUFF_INFO (AUTOID, STUFF_NAME, FTYPE) values (?, ?, '新建')", userId, name);
        }
    }

    /// <summary>The WeChat platform stand-in's record of what it was asked.</summary>
    public static JObject StandIn()
    {
        return JObject.Parse(client.GetStringAsync("http://127.0.0.1:9002/stand-in/state").Result);
    }

    /// <summary>Signs openid in on the stand-in's OAuth page that Phone/Default.aspx sends the visitor to; returns the page it comes back to.</summary>
    public static string SignIn(string openid)
    {
        string url;
        return SignIn(openid, out url);
    }

    public static string SignIn(string openid, out string back)
    {
        string authorize = RedirectOf("Phone/Default.aspx").Split('#')[0];
        Assert.StartsWith(Setting("WxApiUrl") + "connect/oauth2/authorize?", authorize);
        back = RedirectOf(authorize + "&openid=" + openid);
        Assert.StartsWith(Url + "Phone/Default.aspx?code=", back);
        return Text(back);
    }

    /// <summary>Signs openid in as SignIn does; returns the session cookie that Phone/Default.aspx set for it.</summary>
    public static string SessionOf(string openid)
    {
        string back;
        SignIn(openid, out back);
        return Get(back).Headers.GetValues("Set-Cookie").First(c => c.StartsWith("ASP.NET_SessionId=")).Split(';')[0];
    }

    public static string Setting(string key)
    {
        var doc = new XmlDocument();
        doc.Load(ConfigFile);
        return ((XmlElement)doc.SelectSingleNode("//appSettings/add[@key='" + key + "']")).GetAttribute("value");
    }

    /// <summary>
    /// Sets a setting in system.config as ConfigHelper.SetValue writes it, and restarts the application so that it is read;
    /// disposing puts the file back as it was.
    /// </summary>
    public static IDisposable Change(string key, string value)
    {
        byte[] old = File.ReadAllBytes(ConfigFile);
        var doc = new XmlDocument();
        doc.Load(ConfigFile);
        ((XmlElement)doc.SelectSingleNode("//appSettings/add[@key='" + key + "']")).SetAttribute("value", value);
        doc.Save(ConfigFile);
        Restart();
        return new Restore(() => { File.WriteAllBytes(ConfigFile, old); Restart(); });
    }

    static void Restart()
    {
        File.SetLastWriteTimeUtc(Path.Combine(Root, "web", "web.config"), DateTime.UtcNow);
        Thread.Sleep(1500);
        for (int i = 0; i < 60 && Get("Phone/StudentPay/VaildCode.aspx").StatusCode != HttpStatusCode.OK; i++)
        {
            Thread.Sleep(500);
        }
    }

    class Restore : IDisposable
    {
        readonly Action action;
        public Restore(Action action) { this.action = action; }
        public void Dispose() { action(); }
    }

    /// <summary>The first capture group of the pattern in html.</summary>
    public static string Find(string html, string pattern)
    {
        var m = Regex.Match(html, pattern);
        Assert.True(m.Success, "no match for " + pattern);
        return m.Groups[1].Value;
    }
}
