/*
 * Checks the receipt images of PayBillDownload.aspx. Bills writes the bill rows for a serial
 * number, the page is fetched with no=serial, and Listed takes the image names from the HTML: one
 * per V119SCBZ group, named bill number, hyphen, group, as in R100-1.jpg. The images land under
 * web/images/bill of Site.Root. The tests delete them beforehand so that their presence proves
 * this request drew them, and then read pixels at fixed places to tell what was drawn. Fetching
 * with t=name sends that file back as a download.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>PayBillDownload.aspx draws one receipt per V119SCBZ group and sends one as a download.</summary>
public class ReceiptTests
{
    /// <summary>Puts the rows of serial in the bill table: (receipt number, bill no, item, amount) each.</summary>
    static void Bills(string serial, params object[][] rows)
    {
        // An earlier run's rows for the serial are removed first, so each test sees only its own
        // rows.
        Site.Sql("delete from FM_SCHOOL_eBILL where SERIALNO=?", serial);
        foreach (var r in rows)
        {
            Site.Sql("insert into FM_SCHOOL_eBILL (SERIALNO, V119SCBZ, `P_V119发票号码`, `P_V119缴费日期`, `P_V119姓名`, `P_V119学期年级`, `P_V119专业标准`,"
                + " `P_V119缴费学期`, `P_V119收费方式`, `P_V119收款人`, `P_V120制单人`, `P_V120身份证号`, `P_V120应收费项目`, `P_V120金额`)"
                + " values (?, ?, ?, '2026-09-01', '许十', '高一', '普通班', '2026秋', '微信', '何出纳', '吕制单', '11010519491231002X', ?, ?)",
                serial, r[0], r[1], r[2], r[3]);
        }
    }

    static string[] Listed(string html)
    {
        // Names come back in page order, and every listed image must also have a download link.
        var files = Regex.Matches(html, "<img src=\"../../images/bill/([^\"]+)\"");
        var names = new string[files.Count];
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = files[i].Groups[1].Value;
            Assert.Contains("PayBillDownload.aspx?t=" + names[i], html);
        }
        return names;
    }

    static string Receipt(string file)
    {
        return Path.Combine(Site.Root, "web", "images", "bill", file);
    }

    [Fact]
    public void ReceiptsAreDrawnListedAndDownloaded()
    {
        Bills("SN-T1", new object[] { 1, "R100", "学费", 1200.5m }, new object[] { 1, "R100", "住宿费", 800m },
            new object[] { 2, "R101", "书本费", 300m });
        // R100-1.jpg is removed first, so the download is compared with a file that this request
        // drew.
        File.Delete(Receipt("R100-1.jpg"));
        // Two rows share group 1 and bill R100, so they make one receipt; group 2 makes the
        // second.
        Assert.Equal(new[] { "R100-1.jpg", "R101-2.jpg" }, Listed(Site.Text("Phone/StudentPay/PayBillDownload.aspx?no=SN-T1")));
        var download = Site.Get("Phone/StudentPay/PayBillDownload.aspx?t=R100-1.jpg");
        Assert.Equal("application/octet-stream", download.Content.Headers.ContentType.MediaType);
        Assert.Equal(File.ReadAllBytes(Receipt("R100-1.jpg")), download.Content.ReadAsByteArrayAsync().Result);
    }

    [Theory]
    [InlineData("1")]
    [InlineData("2")]
    [InlineData("3")]
    public void EachBgTypeDrawsOneReceiptPerGroup(string bgType)
    {
        // Every BgType must group alike: four rows in three groups, with group 2 holding two
        // items, give three receipts.
        Bills("SN-BG" + bgType, new object[] { 1, "G" + bgType, "学费", 100m }, new object[] { 2, "G" + bgType, "学费", 100m },
            new object[] { 2, "G" + bgType, "杂费", 10m }, new object[] { 3, "G" + bgType, "学费", 100m });
        using (Site.Change("BgType", bgType))
        {
            foreach (var n in new[] { 1, 2, 3 })
            {
                File.Delete(Receipt("G" + bgType + "-" + n + ".jpg"));
            }
            string[] listed = Listed(Site.Text("Phone/StudentPay/PayBillDownload.aspx?no=SN-BG" + bgType));
            Assert.Equal(new[] { "G" + bgType + "-1.jpg", "G" + bgType + "-2.jpg", "G" + bgType + "-3.jpg" }, listed);
            foreach (var file in listed)
            {
                Assert.True(File.Exists(Receipt(file)), file);
            }
            // Text placement is checked only for the BgType 3 layout. The grade line must have
            // some ink but at most four fifths of the pay-way line's, using integer division, so
            // 500 dark pixels on the pay-way line allow 1 to 400 on the grade line.
            if (bgType == "3")
            {
                // The grade (高一) is drawn at y 180 and the pay way (微信), of far more strokes, at y 220.
                Assert.InRange(Ink(listed[0], 180), 1, Ink(listed[0], 220) * 4 / 5);
            }
        }
    }

    /// <summary>Whether anything is drawn where the third item's amount goes on a BgType 1 receipt.</summary>
    static bool ThirdAmountDrawn(string file)
    {
        // A pixel counts as drawn when its brightness is under 0.8, and the scan stops at the
        // first such pixel in the 40 by 16 box. The Bitmap is disposed at once because GDI+ keeps
        // the file locked while it is open, and later runs delete it.
        using (var image = new Bitmap(Receipt(file)))
        {
            for (int x = 560; x < 600; x++)
            {
                for (int y = 192; y < 208; y++)
                {
                    if (image.GetPixel(x, y).GetBrightness() < 0.8f)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>How many dark pixels a line of text drawn at x 520 and the given y has.</summary>
    static int Ink(string file, int top)
    {
        // Counts over a 60 by 20 box starting at (520, top), with the same 0.8 brightness
        // threshold.
        int ink = 0;
        using (var image = new Bitmap(Receipt(file)))
        {
            for (int y = top; y < top + 20; y++)
            {
                for (int x = 520; x < 580; x++)
                {
                    ink += image.GetPixel(x, y).GetBrightness() < 0.8f ? 1 : 0;
                }
            }
        }
        return ink;
    }

    [Fact]
    public void EmptyItemRowsAreLeftOut()
    {
        // E1's two empty items, blank name and zero amount, are to be dropped, leaving two items
        // and no third amount, while E2 has three real items.
        Bills("SN-EMPTY", new object[] { 1, "E1", "学费", 100m }, new object[] { 1, "E1", "", 0m }, new object[] { 1, "E1", "", 0m },
            new object[] { 1, "E1", "杂费", 10m }, new object[] { 2, "E2", "学费", 100m }, new object[] { 2, "E2", "杂费", 10m },
            new object[] { 2, "E2", "书本费", 20m });
        Assert.Equal(new[] { "E1-1.jpg", "E2-2.jpg" }, Listed(Site.Text("Phone/StudentPay/PayBillDownload.aspx?no=SN-EMPTY")));
        // ThirdAmountDrawn reads the BgType 1 layout, and this test runs under the configured
        // BgType without changing it.
        Assert.False(ThirdAmountDrawn("E1-1.jpg"));
        Assert.True(ThirdAmountDrawn("E2-2.jpg"));
    }
}
