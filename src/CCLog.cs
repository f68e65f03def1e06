using System;
using System.IO;

/// <summary>
/// The site's log: one timestamped entry a call, appended to log/yyyyMMdd.txt under the site's folder.
/// </summary>
public class CCLog
{
    private static readonly object locker = new object();

    public static void Error(string message)
    {
        string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
        lock (locker)
        {
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".txt"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
        }
    }

    public static void Error(Exception ex)
    {
        Error(ex.ToString());
    }
}
