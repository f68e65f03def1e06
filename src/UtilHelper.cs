/*
 * Static helpers with no shared state. They convert a DataTable to a list of hashtables, build
 * absolute URLs from the current request, and turn a start offset into a page number. They also
 * convert between DateTime and second-based timestamps, make random ids and nonces, and send POST
 * requests that return the response body as a string. The URL helper needs a current HttpContext,
 * and each POST helper blocks until the whole response is read.
 */
using ALRITOR.DORRIVIO.Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

public class UtilHelper
{
    /// <summary>
    /// DataTable转换成List
    /// </summary>
    public static List<Hashtable> DataTable2List(System.Data.DataTable dtA)
    {
        // Each row becomes a Hashtable keyed by column name, with values assigned as stored, so
        // database nulls stay DBNull.Value; a table with no rows yields an empty list.
        List<Hashtable> list = new List<Hashtable>();

        foreach (System.Data.DataRow dr in dtA.Rows)
        {
            Hashtable row = new Hashtable();
            foreach (System.Data.DataColumn dc in dtA.Columns)
            {
                row[dc.ColumnName] = dr[dc.ColumnName];
            }
            list.Add(row);
        }
        return list;
    }

    public static string AbsoluteUrl(string vpath)
    {
        return HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + System.Web.VirtualPathUtility.ToAbsolute(vpath);
    }

    /// <summary>
    /// 获取当前分页页码
    /// </summary>
    /// <param name="Start">起始数</param>
    /// <param name="PageSize">每页数目</param>
    /// <returns>当前页码</returns>
    public static int GetPageIndex(int Start, int PageSize)
    {
        int intPageIndex = 0;
        // Rounds Start/PageSize up: Start 20 with PageSize 10 gives 2.0 and returns 2, while Start
        // 25 gives 2.5 and returns 3.
        double pageIndex = (double)Start / PageSize;
        if ((int)pageIndex == pageIndex)
        {
            intPageIndex = (int)pageIndex;
        }
        else if (pageIndex.ToString().IndexOf('.') != -1)
        {
            // The fraction test looks for '.' in the culture-formatted number; where the decimal
            // separator is a comma, a fractional value reaches the last branch and is truncated
            // instead.
            intPageIndex = (int)pageIndex + 1;
        }
        else
        {
            intPageIndex = (int)pageIndex;
        }
        return intPageIndex;
    }

    /// <summary>
    /// 用于微信前端的获取当前分页页码
    /// </summary>
    /// <param name="Start">起始数</param>
    /// <param name="PageSize">每页数目</param>
    /// <returns>当前页码</returns>
    public static int GetPageIndexFroWeChat(int Start, int PageSize)
    {
        int intPageIndex = 0;
        double pageIndex = (double)Start / PageSize;
        // Same tests as GetPageIndex but one page higher: Start 20 with PageSize 10 returns 3, and
        // Start 25 returns 4.
        if ((int)pageIndex == pageIndex)
        {
            intPageIndex = (int)pageIndex + 1;
        }
        else if (pageIndex.ToString().IndexOf('.') != -1)
        {
            intPageIndex = (int)pageIndex + 2;
        }
        else
        {
            intPageIndex = (int)pageIndex;
        }
        return intPageIndex;
    }


    #region 时间戳转换
    /// <summary>
    /// 时间戳转DateTime  时间戳+28800
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static DateTime FromUnixTime(long timeStamp)
    {
        DateTime start = new DateTime(1970, 1, 1);
        // Adds 28800 seconds before converting, so a stamp of 0 yields 1970-01-01 08:00:00 with
        // Kind Unspecified.
        return new DateTime((timeStamp + 28800) * TimeSpan.TicksPerSecond + start.Ticks);
    }
    /// <summary>
    /// DateTime转时间戳     时间戳-28800
    /// </summary>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    public static long FromDateTime(DateTime dateTime)
    {
        DateTime start = new DateTime(1970, 1, 1);
        // Inverse of FromUnixTime: 1970-01-01 08:00:00 gives 0, and the division drops sub-second
        // ticks by truncating toward zero.
        return (dateTime.Ticks - start.Ticks) / TimeSpan.TicksPerSecond - 28800;
    }

    /// <summary>
    /// 获取当前时间到1970年的时间戳
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public static uint GetUnixTimeStamp(DateTime dt)
    {
        // The epoch is converted to local time, so subtracting it from a local dt gives seconds
        // since the epoch; Convert.ToUInt32 rounds the seconds and throws OverflowException for a
        // dt before the epoch.
        TimeSpan ts = dt - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        return Convert.ToUInt32(ts.TotalSeconds);
    }
    /// <summary>
    /// 按照当前时间 获取当前时间的时间戳
    /// </summary>
    /// <returns></returns>
    public static uint GetUnixTimeStamp()
    {
        return GetUnixTimeStamp(DateTime.Now);
    }
    #endregion

    /// <summary>
    /// 生成唯一的GuidID
    /// </summary>
    /// <returns></returns>
    public static string GetNewGuidID()
    {
        byte[] buffer = Guid.NewGuid().ToByteArray();
        // Reads the first 8 of the GUID's 16 bytes as an unsigned 64-bit number and returns it in
        // decimal, up to 20 digits.
        return BitConverter.ToUInt64(buffer, 0).ToString();
    }
    /// <summary>
    /// 获取1970年1月1号到现在的秒数，用于微信发送红包
    /// </summary>
    /// <returns></returns>
    public static string GetTimeStamp()
    {
        DateTime dt = System.Convert.ToDateTime("1970-01-01 00:00:00");
        // Seconds from the epoch to now in UTC, rounded up.
        return Math.Ceiling((DateTime.UtcNow - dt).TotalSeconds).ToString();
    }
    public static string GetRandNonce()
    {
        string sNonce = "";
        Random rand = new Random((int)System.DateTime.Now.Ticks);
        for (int i = 0; i < 8; i++)
        {
            // Picks 8 characters from a 61-character alphabet that leaves out '0'; rand.Next() is
            // never negative, so the modulo index stays in range.
            sNonce += ("123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz").Substring(rand.Next() % ("123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz").Length, 1);
        }
        return sNonce;
    }
    /// <summary>
    /// 发送Post请求，无证书的
    /// </summary>
    /// <param name="strUrlAction"></param>
    /// <param name="jsonPostData"></param>
    /// <returns></returns>
    public static string GetPostStr(string strUrlAction, string jsonPostData)
    {
        //创建Web请求
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrlAction);
        request.Method = "POST";
        request.ContentType = "application/json;charset=UTF-8";

        // ContentLength comes from the UTF-8 byte count, not the string length, so non-ASCII text
        // is sent in full.
        byte[] buffers = Encoding.UTF8.GetBytes(jsonPostData);

        var contentLength = buffers.Length;

        request.ContentLength = contentLength;

        var requestStream = request.GetRequestStream();
        requestStream.Write(buffers, 0, contentLength);
        requestStream.Flush();
        requestStream.Close();

        //请求响应
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8")))
        {
            // GetResponse throws WebException for error status codes, so callers get an exception
            // rather than the error body.
            return reader.ReadToEnd();
        }
    }

    /// <summary>
    /// 发送Post请求，无证书的
    /// </summary>
    /// <param name="strUrlAction"></param>
    /// <param name="jsonPostData"></param>
    /// <returns></returns>
    public static string GetPostString(string strUrlAction, string jsonPostData)
    {
        byte[] postBytes = Encoding.UTF8.GetBytes(jsonPostData);

        //创建Web请求
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrlAction);

        request.Method = "POST";

        // Unlike GetPostStr, the body is labelled as form data, though it is the same UTF-8 bytes
        // of the given string.
        request.ContentType = "application/x-www-form-urlencoded;charset=" + Encoding.UTF8.WebName;
        request.ContentLength = postBytes.Length;
        using (Stream reqStream = request.GetRequestStream())
        {
            reqStream.Write(postBytes, 0, postBytes.Length);
            reqStream.Close();
        }

        string strResult = string.Empty;
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
        {
            strResult = sr.ReadToEnd();
        }


        return strResult;
    }



    public static string GetPost(string strAction, string strPostData)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strAction);
        request.Method = "POST";
        request.ContentType = "application/json";

        // No ContentLength is set here; the writer encodes as UTF-8, and disposing it closes the
        // request stream before the response is requested.
        using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
        {
            writer.Write(strPostData);
        }

        HttpWebResponse response = (HttpWebResponse)request.GetResponse();

        string result;

        string encoding = response.ContentEncoding;
        // The ContentEncoding header is used as the charset name; when it is null or empty, UTF-8
        // is used.
        if (encoding == null || encoding.Length < 1)
        {
            encoding = "UTF-8"; //默认编码  
        }
        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)))
        {
            result = reader.ReadToEnd();
        }
        return result;
    }

    public static string ToJson(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    public static JObject GetPostData(string m_appKey, int m_id)
    {
        // Builds an object with m_appKey as a string and m_id as a JSON number.
        JObject obj = new JObject(
        new JProperty("m_appKey", m_appKey),
        new JProperty("m_id", m_id));

        return obj;
    }

    public static JObject GetPostFeeData(string m_appKey, string fpqqlsh)
    {
        // Same shape as GetPostData, but the second property is the string fpqqlsh.
        JObject obj = new JObject(
        new JProperty("m_appKey", m_appKey),
        new JProperty("fpqqlsh", fpqqlsh));

        return obj;
    }
}
