/*
 * Builds receipt images for a payment serial number and serves them for download. A request with
 * "no" runs the bill stored procedure, GenBillJpeg groups its rows into one BillItem per receipt,
 * and SaveJpg or SaveJpg2 draws each onto the template with the seal and saves it as
 * images/bill/{BillNo}-{Num}.jpg. A later request whose "t" names such a file gets it back as an
 * attachment. billList holds the grouped bills for the markup, and BgType picks both the procedure
 * argument and the drawing layout.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Data;
using System.Drawing;
using System.Data.SqlClient;
using DynamicUpdate;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;
using System.Drawing.Imaging;
using System.Web;

public partial class Phone_StudentPay_PayBillDownload : System.Web.UI.Page
{
    protected List<BillItem> billList = new List<BillItem>();
    /// <summary>
    /// Both settings are parsed when the page object is created. A missing value gives 0, and a
    /// non-numeric one throws before Page_Load runs.
    /// </summary>
    private int school_type = Convert.ToInt32(ConfigHelper.GetValue("SchoolType"));
    private int bg_type = Convert.ToInt32(ConfigHelper.GetValue("BgType"));//是否使用补格式的发票打印

    protected void Page_Load(object sender, EventArgs e)
    {
        string t = Request.QueryString["t"];

        if (!string.IsNullOrEmpty(t))
        {
            // Path.GetFileName keeps only the last segment of t, so the file read always lies
            // directly under images/bill.
            var path = Server.MapPath("~") + string.Format("/images/bill/{0}", Path.GetFileName(t));

            // The return keeps a download request from also generating bills.
            FileDownload(path, t);
            return;
        }

        var serialNo = Request.QueryString["no"];
        // BgType 2 passes 6 as the procedure's second argument; every other type passes 5.
        var table = bg_type == 2 ? 6 : 5;
        if (string.IsNullOrEmpty(serialNo))
            return;
        var dal = new DAL();
        var shortName = dal.GetFieldByWhere("SOFTUSEDW", "PRP_SYS_PARA", "1", "1");
        var update = new DynamicUpdateSQLServer();
        var ds = update.GetData("tb", "exec SP_FM_SCHOOL_SKFREEEDIT_eBILL ?,?", serialNo, table);
        var dt = ds.Tables["tb"];
        GenBillJpeg(dt, serialNo, shortName);

    }

    /// <summary>
    /// 一个帐单生成一张图片
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="serialNo"></param>
    /// <param name="school"></param>
    private void GenBillJpeg(DataTable dt, string serialNo, string school)
    {
        // Rows are grouped by consecutive runs of V119SCBZ, which becomes each bill's Num. Values
        // 1, 1, 2 give two bills, the first holding the fees of the first two rows; 1, 2, 1 gives
        // three. The first row of a run fills the header, and the item is pushed when the value
        // changes. The last item is pushed after the loop, so an empty table still yields one item
        // with no bill number.
        var blist = new List<BillItem>();
        var item = new BillItem();

        foreach (DataRow row in dt.Rows)
        {
            // Taken for the first row of the table or the first row of a new run. Other rows of
            // the same run go to the else branch.
            if (string.IsNullOrEmpty(item.BillNo) || !string.IsNullOrEmpty(item.BillNo) && item.Num != Convert.ToInt32(row["V119SCBZ"]))
            {

                if (!string.IsNullOrEmpty(item.BillNo) && item.Num != Convert.ToInt32(row["V119SCBZ"]))
                {
                    blist.Add(item);
                    item = new BillItem();
                }


                if (string.IsNullOrEmpty(item.BillNo))
                {
                    item.BillNo = Convert.ToString(row["P_V119发票号码"]);
                    item.Date = Convert.ToDateTime(row["P_V119缴费日期"]);
                    if (school_type == 1)
                    {
                        // This format leaves out placeholder {1}, so with school type 1 the tip
                        // does not show 学期年级.
                        item.Tip = string.Format("{0}   {2}   {3}   {4}", row["P_V119姓名"], row["P_V119学期年级"], row["P_V119专业标准"], row["P_V119缴费学期"], row["P_V119收费方式"]);
                    }
                    else {
                        item.Tip = string.Format("{0}  {1}  {2}  {3}  {4}", row["P_V119姓名"], row["P_V119学期年级"], row["P_V119专业标准"], row["P_V119缴费学期"], row["P_V119收费方式"]);
                    }
                    // BgType 3 replaces the tip just built and moves 学期年级 and 收费方式 into Comment1
                    // and Comment2, which SaveJpg2 draws in their own places.
                    if (bg_type == 3)
                    {
                        item.Tip = string.Format("{0}   {1}   {2}", row["P_V119姓名"], row["P_V119专业标准"], row["P_V119缴费学期"]);
                        item.Comment1 = Convert.ToString(row["P_V119学期年级"]);
                        item.Comment2 = Convert.ToString(row["P_V119收费方式"]);
                    }
                }
                if (string.IsNullOrEmpty(item.Oper1))
                {
                    item.School = school;
                    item.Oper1 = Convert.ToString(row["P_V119收款人"]);
                    item.Oper2 = Convert.ToString(row["P_V120制单人"]);
                    // Following rows are compared against this Num to decide whether they belong
                    // to the same bill.
                    item.Num = Convert.ToInt32(row["V119SCBZ"]);
                }
                if (string.IsNullOrEmpty(item.IdCard) && bg_type == 3)
                {
                    item.IdCard = Convert.ToString(row["P_V120身份证号"]);
                }

                var fee = new Tuple<string, decimal>(
                    Convert.ToString(row["P_V120应收费项目"]),
                    Convert.ToDecimal(row["P_V120金额"])
                    );


                // The first row of a bill keeps its fee if it has either a name or a non-zero
                // amount. Later rows of the run need a name.
                if (!string.IsNullOrEmpty(fee.Item1) || fee.Item2 != 0M)
                {
                    item.Items.Add(fee);
                }
            }
            else if (item.Num == Convert.ToInt32(row["V119SCBZ"]) && !string.IsNullOrEmpty(Convert.ToString(row["P_V120应收费项目"])))
            {
                var fee = new Tuple<string, decimal>(
                  Convert.ToString(row["P_V120应收费项目"]),
                  Convert.ToDecimal(row["P_V120金额"])
                  );

                item.Items.Add(fee);
            }
        }
        blist.Add(item);


        // SaveJpg draws each bill, except that BgType 2 or 3 uses the SaveJpg2 layout.
        billList = blist;
        if (bg_type == 1)
        {
            SaveJpg(blist, serialNo);
        }
        else if (bg_type == 2 || bg_type == 3)
        {
            SaveJpg2(blist, serialNo);
        }
        else
        {
            SaveJpg(blist, serialNo);
        }

    }

    /// <summary>
    /// 生成图片
    /// </summary>
    /// <param name="list"></param>
    /// <param name="serialNo"></param>
    private void SaveJpg(List<BillItem> list, string serialNo)
    {
        // Each bill reloads the template and seal from disk and disposes them after saving, so no
        // drawing carries over between bills. A later bill with the same BillNo and Num overwrites
        // the earlier file.
        foreach (var item in list)
        {
            var sj = Server.MapPath("~/images/sj.jpg");
            var jpg = Image.FromFile(sj);

            var yz = Server.MapPath("~/images/yz.png");
            var yzpng = Image.FromFile(yz);

            var gh = Graphics.FromImage(jpg);
            if (school_type != 1)
            {
                Brush brush1 = new SolidBrush(Color.FromArgb(111, 106, 110));
                Font fontTitl = new Font("微软雅黑", 16);
                gh.DrawString(string.Format("{0}专用收据", item.School), fontTitl, brush1, 300, 10);
                fontTitl.Dispose();
                brush1.Dispose();

            }
            Brush brushfont = new SolidBrush(Color.FromArgb(49, 126, 243));
            Font font = new Font("微软雅黑", 12);


            gh.DrawString(item.Date.Year.ToString(), font, brushfont, 100, 30);
            gh.DrawString(item.Date.Month.ToString(), font, brushfont, 180, 30);
            gh.DrawString(item.Date.Day.ToString(), font, brushfont, 240, 30);

            gh.DrawString(string.Format("{0}-{1},{2}", item.BillNo, item.Num, serialNo), font, brushfont, 470, 30);
            gh.DrawString(item.Tip, font, brushfont, 140, 58);
            var sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;

            var count = 0;
            decimal total = 0;
            foreach (var t in item.Items)
            {
                // Fee lines start at y 131 and step 30 pixels, so the third sits at 191. Amounts
                // are right-aligned at x 600 through the Far alignment.
                gh.DrawString(t.Item1, font, brushfont, 100, 131 + count * 30);
                gh.DrawString(t.Item2.ToString("N2"), font, brushfont, 600, 131 + count * 30, sf);
                total += t.Item2;

                count++;
            }
            // Turns the total into capital amount text in three steps. The custom format
            // interleaves digits with letters that mark unit positions. The regex drops everything
            // before the first non-zero digit and collapses zero runs to one zero or to nothing.
            // Each remaining character then indexes the lookup string by its offset from '-':
            // digits give capital numerals, '.' gives 元, and A–L give 分 through 穰. For 12.00 the
            // format ends in 1C2.0B0A, the regex leaves 1C2., and the mapping gives 壹拾贰元.
            var total_cny = total.ToString("#L#E#D#C#K#E#D#C#J#E#D#C#I#E#D#C#H#E#D#C#G#E#D#C#F#E#D#C#.0B0A");
            var collapseZeros = new Regex("((?<=-|^)[^1-9]*)|((?'z'0)[0A-E]*((?=[1-9])|(?'-z'(?=[F-L\\.]|$))))|((?'b'[F-L])(?'z'0)[0A-L]*((?=[1-9])|(?'-z'(?=[\\.]|$))))");
            var total_cny2 = collapseZeros.Replace(total_cny, @"${b}${z}");
            var total_cny3 = Regex.Replace(total_cny2, @".", m => "负元空零壹贰叁肆伍陆柒捌玖空空空空空空空分角拾佰仟萬亿兆京垓秭穰"[m.Value[0] - '-'].ToString());
            // 整 is appended only when no 角 or 分 digit follows 元.
            if (total_cny3.EndsWith("元"))
            {
                total_cny3 = total_cny3 + "整";
            }
            gh.DrawString(total_cny3, font, brushfont, 140, 290);
            gh.DrawString(total.ToString("N2"), font, brushfont, 430, 289);
            if (school_type != 1)
            {
                gh.DrawString(item.School, font, brushfont, 130, 320);
            }
            gh.DrawString(item.Oper1, font, brushfont, 346, 320);
            gh.DrawString(item.Oper2, font, brushfont, 600, 320);
            // The seal is drawn after the text, so it lies over anything in its 160-by-160 area at
            // (130, 210).
            gh.DrawImage(yzpng, new Rectangle(130, 210, 160, 160));

            var path = string.Format("{0}-{1}.jpg", item.BillNo, item.Num);
            // The file goes into the images/bill folder under the BillNo-Num name that the t
            // parameter of Page_Load downloads.
            jpg.Save(Server.MapPath("~") + string.Format("/images/bill/{0}", path), ImageFormat.Jpeg);

            font.Dispose();
            brushfont.Dispose();
            sf.Dispose();
            gh.Dispose();
            yzpng.Dispose();
            jpg.Dispose();


        }


    }



    /// <summary>
    /// Draws the same content as SaveJpg on another layout for BgType 2 and 3. There is no title
    /// and the school is always printed. BgType 3 also shifts the date, totals, school and second
    /// operator, and adds the ID card and the two comments.
    /// </summary>
    private void SaveJpg2(List<BillItem> list, string serialNo)
    {
        foreach (var item in list)
        {
            var sj = Server.MapPath("~/images/sj.jpg");
            var jpg = Image.FromFile(sj);

            var yz = Server.MapPath("~/images/yz.png");
            var yzpng = Image.FromFile(yz);

            var gh = Graphics.FromImage(jpg);

            Brush brushfont = new SolidBrush(Color.FromArgb(49, 126, 243));
            Font font = new Font("微软雅黑", 12);

            var dateOffsetX = 0;
            var dayOffsetX = 0;
            if (bg_type == 3)
            {
                dateOffsetX = -15;
                dayOffsetX = -22;
            }
            gh.DrawString(item.Date.Year.ToString(), font, brushfont, 105 + dateOffsetX, 68);
            gh.DrawString(item.Date.Month.ToString(), font, brushfont, 180 + dateOffsetX, 68);
            gh.DrawString(item.Date.Day.ToString(), font, brushfont, 220 + dayOffsetX, 68);
            gh.DrawString(string.Format("{0}-{1},{2}", item.BillNo, item.Num, serialNo), font, brushfont, 566, 65);

            if (bg_type == 3)
            {
                gh.DrawString(item.IdCard, font, brushfont, 260, 68);
                gh.DrawString(item.Comment1, font, brushfont, 520, 180);
                gh.DrawString(item.Comment2, font, brushfont, 520, 220);
            }


            gh.DrawString(item.Tip, font, brushfont, 166, 100);
            var sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            // Rows are 25 pixels apart from y 158, or 30 with BgType 3, so a BgType 3 bill's
            // second row sits at 188.
            var rowhigh = 0;
            if (bg_type == 3)
            {
                rowhigh = 5;
            }
            var count = 0;
            decimal total = 0;
            foreach (var t in item.Items)
            {
                gh.DrawString(t.Item1, font, brushfont, 66, 158 + count * (25 + rowhigh));
                gh.DrawString(t.Item2.ToString("N2"), font, brushfont, 350, 158 + count * (25 + rowhigh), sf);
                total += t.Item2;

                count++;
            }
            // The same capital-amount conversion as in SaveJpg.
            var total_cny = total.ToString("#L#E#D#C#K#E#D#C#J#E#D#C#I#E#D#C#H#E#D#C#G#E#D#C#F#E#D#C#.0B0A");
            var collapseZeros = new Regex("((?<=-|^)[^1-9]*)|((?'z'0)[0A-E]*((?=[1-9])|(?'-z'(?=[F-L\\.]|$))))|((?'b'[F-L])(?'z'0)[0A-L]*((?=[1-9])|(?'-z'(?=[\\.]|$))))");
            var total_cny2 = collapseZeros.Replace(total_cny, @"${b}${z}");
            var total_cny3 = Regex.Replace(total_cny2, @".", m => "负元空零壹贰叁肆伍陆柒捌玖空空空空空空空分角拾佰仟萬亿兆京垓秭穰"[m.Value[0] - '-'].ToString());
            if (total_cny3.EndsWith("元"))
            {
                total_cny3 = total_cny3 + "整";
            }

            var totalOffsetY = 0;
            var totalOffsetX = 0;
            if (bg_type == 3)
            {
                totalOffsetY = -6;
                totalOffsetX = 25;
            }
            gh.DrawString(total_cny3, font, brushfont, 158, 310 + totalOffsetY);
            gh.DrawString(total.ToString("N2"), font, brushfont, 380 + totalOffsetX, 310 + totalOffsetY);


            var schoolOffsetX = 0;
            var oper2OffsetX = 0;
            if (bg_type == 3)
            {
                schoolOffsetX = -60;
                oper2OffsetX = 40;

            }
            gh.DrawString(item.School, font, brushfont, 175 + schoolOffsetX, 338);
            gh.DrawString(item.Oper1, font, brushfont, 365, 338);
            gh.DrawString(item.Oper2, font, brushfont, 518 + oper2OffsetX, 338);
            gh.DrawImage(yzpng, new Rectangle(116, 219, 160, 160));

            var path = string.Format("{0}-{1}.jpg", item.BillNo, item.Num);
            jpg.Save(Server.MapPath("~") + string.Format("/images/bill/{0}", path), ImageFormat.Jpeg);

            font.Dispose();
            brushfont.Dispose();
            sf.Dispose();
            gh.Dispose();
            yzpng.Dispose();
            jpg.Dispose();


        }


    }

    /// <summary>
    /// Sends a file as a binary attachment named downName, URL-encoded in UTF-8 for the header.
    /// Content-Length comes from the file size, so a missing file throws at that header before any
    /// body is written. Response.End stops the rest of the request.
    /// </summary>
    private void FileDownload(string fileName, string downName)
    {
        FileInfo fi = new FileInfo(fileName);//附件地址文件

        Response.Clear();//清除缓冲区 
        Response.ClearHeaders();//清除头信息  
        Response.Buffer = false;//把设置为 false，就不会一条一条的慢慢显示。 
        Response.ContentType = "application/octet-stream";//设置输出流的格式 
        Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(downName, Encoding.UTF8));
        Response.AppendHeader("Content-Length", fi.Length.ToString());
        Response.WriteFile(fi.FullName);
        Response.Flush();
        Response.End();
    }
}
