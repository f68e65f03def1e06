/*
 * Helpers for an ASP.NET Web Forms site: random digits drawn from one shared Random, alert scripts
 * registered on a page or written straight to the response, a redirect to an error page, a
 * whole-string CJK check, and checks and conversions for 15- and 18-digit resident ID numbers. The
 * ID checks return an empty string on success and one fixed message for every failure.
 */
using System;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Web.UI.WebControls ;
using Newtonsoft.Json;
using System.Web;
using System.Web.UI;
using System.Data.SqlTypes;


public class Tools
{
    //产生随机UID
    static Random rnd = new Random(unchecked((int)DateTime.Now.Ticks));

    public Tools()
	{

	}

    /// <summary>
    /// Returns num values in minValue..maxValue inclusive (the +1 below covers Next's exclusive
    /// bound); a maxValue below minValue is raised to it, so (3, 5, 2) yields {5, 5, 5}.
    /// </summary>
    public static int[] GetRandomNum(int num, int minValue = 0, int maxValue = 9)
    {

        maxValue = minValue < maxValue ? maxValue : minValue;
        int[] resultnum = new int[num];
        for (int i = 0; i < num; i++)
        {
            lock (rnd)
            {
                resultnum[i] = rnd.Next(minValue, maxValue + 1);
            }
        }
        return resultnum;
    }

    /// <summary>
    /// Concatenates num draws; with the default range each is one digit, so num 4 gives four
    /// digits, but a range reaching 10 can give a longer string, and num 0 gives an empty one.
    /// </summary>
    public static string GetRandomNumString(int num, int minValue = 0, int maxValue = 9)
    {

        string resultnum = "";
        maxValue = minValue < maxValue ? maxValue : minValue;

        for (int i = 0 ; i < num; i++)
        {
            lock (rnd)
            {
                resultnum += rnd.Next(minValue, maxValue + 1).ToString();
            }
        }
        return resultnum;
    }

    /// <summary>
    /// 在弹窗显示消息
    /// </summary>
    /// <param name="message">弹窗显示的信息</param>
    /// <param name="page">当前页面</param>
    public static void WriteAlert(string message, System.Web.UI.Page page)
    {
        // Encoding keeps quotes and line breaks inside the JavaScript literal; the key "alert" is
        // shared with WriteAlertAndRedict, and a page registers only the first script under one
        // type and key.
        page.ClientScript.RegisterStartupScript(page.GetType(), "alert", "<script>alert('" + HttpUtility.JavaScriptStringEncode(message) + "');</script>");
    }
    /// <summary>
    /// 在弹窗显示消息，并把页面重定向。
    /// </summary>
    /// <param name="message">弹窗显示的信息</param>
    /// <param name="url">页面被重定向的连接</param>
    /// <param name="page">当前页面</param>
    public static void WriteAlertAndRedict(string message, string url, System.Web.UI.Page page)
    {
        page.ClientScript.RegisterStartupScript(page.GetType(), "alert", "<script>alert('" + HttpUtility.JavaScriptStringEncode(message) + "');window.location='" + HttpUtility.JavaScriptStringEncode(url) + "';</script>");
    }

    /// <summary>
    /// 弹出框显示信息，并返回到前n个页面。
    /// </summary>
    /// <param name="message">弹出框里的信息</param>
    /// <param name="backNum">返回到前backNum个页面</param>
    public static void WriteAlertEndAndBack(string message, int backNum)
    {
        // Writes straight into the response rather than registering with the page, then ends it;
        // backNum 2 produces history.go(-2).
        HttpContext.Current.Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(message) + "');history.go(-" + backNum + ");</script>");
        HttpContext.Current.Response.End();
    }

    public static void WriteAlertEnd(string message,System.Web.UI.Page page)
    {
        page.Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(message) + "');</script>");
        page.Response.End();
    }


    public static void ResponseScript(Page page, string script)
    {
        // The script is inserted unencoded and must already be valid JavaScript; its key "message"
        // differs from "alert", so it can run alongside one alert.
        page.ClientScript.RegisterStartupScript(page.GetType(), "message", "<script language='javascript' defer>" + script + "</script>");
    }

    //网站出错处理
    public static void RedError(string mess)
    {
        // URL-encoding keeps spaces and & inside the m query value.
        mess = System.Web.HttpContext.Current.Server.UrlEncode(mess);
        HttpContext.Current.Response.Redirect("~/error.aspx?m=" + mess);
    }


    //判断是否全为汉字
    public static bool   IsChinese(string   s)   
        {   
              
            // Each character must lie in U+4E00–U+9FA5, so punctuation fails, while an empty
            // string passes because the loop never runs.
            for(int i=0;i <s.Length;i++)   
            {   
                Regex re= new Regex(@"^[\u4e00-\u9fa5]$");   
              

                if(!re.IsMatch(s[i].ToString()))   
                {   
                    return false;   
                }   
            }   
            return true;   
        } 

    #region 身份验证
    //在线验证身份证是否合法
    public string CheckCidInfo18(string cid)
    {
        //地区的省或直辖市
        string[] Area = new string[92];
        Area[11] = "北京";
        Area[12] = "天津";
        Area[13] = "河北";
        Area[14] = "山西";
        Area[15] = "内蒙古";
        Area[21] = "辽宁";
        Area[22] = "吉林";
        Area[23] = "黑龙江";
        Area[31] = "上海";
        Area[32] = "江苏";
        Area[33] = "浙江";
        Area[34] = "安微";
        Area[35] = "福建";
        Area[36] = "江西";
        Area[37] = "山东";
        Area[41] = "河南";
        Area[42] = "湖北";
        Area[43] = "湖南";
        Area[44] = "广东";
        Area[45] = "广西";
        Area[46] = "海南";
        Area[50] = "重庆";
        Area[51] = "四川";
        Area[52] = "贵州";
        Area[53] = "云南";
        Area[54] = "西藏";
        Area[61] = "陕西";
        Area[62] = "甘肃";
        Area[63] = "青海";
        Area[64] = "宁夏";
        Area[65] = "新疆";
        Area[71] = "台湾";
        Area[81] = "香港";
        Area[82] = "澳门";
        Area[91] = "国外";
        double iSum = 0;
        Regex rg = new Regex(@"^\d{17}(\d|X|x)$");
        System.Text.RegularExpressions.Match mc = rg.Match(cid);
        if (!mc.Success)
        {
            return "- 您的身份证号码格式有误!";
        }

        // Turning x into a lets the check character parse as hex 10 in the checksum loop.
        cid = cid.ToLower();
        cid = cid.Replace("x", "a");


        // The first two digits index Area; 92–99 fall past its end and unassigned codes are null,
        // and both are rejected.
        if (int.Parse(cid.Substring(0, 2)) >= Area.Length)
        {
            return "- 您的身份证号码格式有误!";
        }

        if (Area[int.Parse(cid.Substring(0, 2))] == null)
        {
            return "- 您的身份证号码格式有误!";
        }
        try
        {
            // Digits 7–14 are read as year, month and day, so an impossible date such as 19990230
            // makes Parse throw and the number fail.
            DateTime.Parse(cid.Substring(6, 4) + "-" + cid.Substring(10, 2)
             + "-" + cid.Substring(12, 2));
        }
        catch
        {
            return "- 您的身份证号码格式有误!";
        }
        // Position 17-i gets weight 2^i mod 11, so the first digit weighs 7 (131072 mod 11) and
        // the check character weighs 1; a valid sum is 1 mod 11.
        for (int i = 17; i >= 0; i--)
        {
            iSum += (Math.Pow(2, i) % 11) * int.Parse(cid[17 - i].ToString(), System.Globalization.NumberStyles.HexNumber);
        }
        if (iSum % 11 != 1)
        {
            return "- 您的身份证号码格式有误!";
        }
        return "";
    }
    //在线验证身份证是否合法
    public string CheckCidInfo15(string cid)
    {
        //地区的省或直辖市
        string[] Area = new string[92];
        Area[11] = "北京";
        Area[12] = "天津";
        Area[13] = "河北";
        Area[14] = "山西";
        Area[15] = "内蒙古";
        Area[21] = "辽宁";
        Area[22] = "吉林";
        Area[23] = "黑龙江";
        Area[31] = "上海";
        Area[32] = "江苏";
        Area[33] = "浙江";
        Area[34] = "安微";
        Area[35] = "福建";
        Area[36] = "江西";
        Area[37] = "山东";
        Area[41] = "河南";
        Area[42] = "湖北";
        Area[43] = "湖南";
        Area[44] = "广东";
        Area[45] = "广西";
        Area[46] = "海南";
        Area[50] = "重庆";
        Area[51] = "四川";
        Area[52] = "贵州";
        Area[53] = "云南";
        Area[54] = "西藏";
        Area[61] = "陕西";
        Area[62] = "甘肃";
        Area[63] = "青海";
        Area[64] = "宁夏";
        Area[65] = "新疆";
        Area[71] = "台湾";
        Area[81] = "香港";
        Area[82] = "澳门";
        Area[91] = "国外";

        Regex rg = new Regex(@"^\d{15}$");
        System.Text.RegularExpressions.Match mc = rg.Match(cid);
        if (!mc.Success)
        {
            return "- 您的身份证号码格式有误!";
        }
        cid = cid.ToLower();
        cid = cid.Replace("x", "a");


        if (int.Parse(cid.Substring(0, 2)) >= Area.Length)
        {
            return "- 您的身份证号码格式有误!";
        }

        if (Area[int.Parse(cid.Substring(0, 2))] == null)
        {
            return "- 您的身份证号码格式有误!";
        }

        try
        {
            // Digits 7–12 are read as two-digit year, month and day; a date Parse rejects fails
            // the number.
            DateTime.Parse(cid.Substring(6, 2) + "-" + cid.Substring(8, 2)
             + "-" + cid.Substring(10, 2));
        }
        catch
        {
            return "- 您的身份证号码格式有误!";
        }
        return "";
    }

    /// <summary>
    /// Inserts "19" after the six-digit region code to widen the year, then appends a check
    /// character; needs at least 15 characters.
    /// </summary>
    public string per15To18(string perIDSrc)
    {
        int iSum = 0;
        //1-17系数
        int[] iArr = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        //1-17对应值
        string sVal = "10X98765432";

        string id17 = perIDSrc.Substring(0, 6);
        id17 += "19";
        id17 += perIDSrc.Substring(6, 9);

        for (int i = 0; i < 17; i++)
        {
            iSum += int.Parse(id17.Substring(i, 1)) * iArr[i];
        }

        // The remainder indexes sVal (2 gives X, 0 gives 1); remainder plus check value is always
        // 1 mod 11, so the result passes CheckCidInfo18.
        int iVal = iSum % 11;
        id17 += sVal.Substring(iVal, 1);

        return id17;
    }

    public string per18To15(string perIDSrc)
    {
        // Drops the two century digits and the final check character; needs at least 17
        // characters.
        string id15 = perIDSrc.Substring(0, 6);
        string id2 = perIDSrc.Substring(8, 9);
        id15 = id15 + id2;

        return id15;
    }
    #endregion 身份验证

    public bool NumYZ(string Num)
    {
        // Any mix of digits, commas and periods matches, including "" and "1,,2..", so a match
        // does not mean the text parses as a number.
        string Id = "^[0-9,.]*$";
        Regex reNum = new Regex(Id);
        return reNum.IsMatch(Num);
    }

}
