/*
 * Writes debug text to a new timestamped file under a folder named by the ding_log_id setting, and
 * defines the string result codes returned to callers.
 */
using System;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class DingCore
{
    public DingCore()
	{
	}

    // 写调试日志信息
    public static void WriteLog(String sWord)
    {
        String path = HttpRuntime.AppDomainAppPath + ConfigHelper.GetValue("ding_log_id") + "\\";

        // The name has one-second resolution and the writer opens with append set to false, so two
        // writes within the same second leave only the later text.
        String filename = path + "\\ding_log_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
        // The folder is not created here; if it is missing, the StreamWriter constructor throws
        // DirectoryNotFoundException.
        StreamWriter objWriter = new StreamWriter(filename, false, System.Text.Encoding.Default);
        objWriter.Write(sWord);
        objWriter.Close();
    }
}

/// <summary>
/// Codes are compared as strings, so "0000" and "0" are different values.
/// </summary>
public class ReturnCode
{
    /// <summary>成功</summary>
    public const String SUCCESS = "0000";
    /// <summary>失败</summary>
    public const String FAILD = "-1";
    /// <summary>失败</summary>
    public const String NOLOGIN = "0001";
    /// <summary>失败</summary>
    public const String OUTAUTHORIZE = "0002";
    /// <summary>失败</summary>
    public const String SYSERROR = "9999";
    /// <summary>没有数据</summary>
    public const String NODATA = "-2";
    /// <summary>服务器发生错误</summary>
    public const String XEIXINERROR = "8000";
    /// <summary>发卡失败</summary>
    public const string CARDERROR = "8001";
}
