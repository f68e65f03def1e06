using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using System.Text;
using DynamicUpdate;
using System.Data;

public partial class Phone_StudentPay_PayBillDownload : System.Web.UI.Page
{
    protected List<BillItem> billList = new List<BillItem>();

    int school_type = Convert.ToInt32(ConfigHelper.GetValue("SchoolType"));
    int bg_type = Convert.ToInt32(ConfigHelper.GetValue("BgType"));

    protected void Page_Load(object sender, EventArgs e)
    {
        string t = Request.QueryString["t"];
        string path;
        if (!string.IsNullOrEmpty(t))
        {
            path = Server.MapPath("~") + string.Format("/images/bill/{0}", System.IO.Path.GetFileName(t));
            FileDownload(path, t);
            return;
        }
        string serialNo = Request.QueryString["no"];
        int bg_type2 = bg_type == 2 ? 6 : 5;
        if (string.IsNullOrEmpty(serialNo))
        {
            return;
        }
        DAL dal = new DAL();
        string school = dal.GetFieldByWhere("SOFTUSEDW", "PRP_SYS_PARA", "1", "1");
        var dus = new DynamicUpdateSQLServer();
        var ds = dus.GetData("tb", @"exec SP_FM_SCHOOL_SKFREEEDIT_eBILL ?,?", new object[] { serialNo, bg_type2 });
        var dt = ds.Tables["tb"];
        GenBillJpeg(dt, serialNo, school);
    }

    private void GenBillJpeg(DataTable dt, string serialNo, string school)
    {
        var list = new List<BillItem>();
        var model = new BillItem();
        foreach (DataRow item in dt.Rows)
        {
            if (string.IsNullOrEmpty(model.BillNo) || (!string.IsNullOrEmpty(model.BillNo) && model.Num != Convert.ToInt32(item["V119SCBZ"])))
            {
                if (!string.IsNullOrEmpty(model.BillNo) && model.Num != Convert.ToInt32(item["V119SCBZ"]))
                {
                    list.Add(model);
                    model = new BillItem();
                }
                if (string.IsNullOrEmpty(model.BillNo))
                {
                    model.BillNo = Convert.ToString(item["P_V119发票号码"]);
                    model.Date = Convert.ToDateTime(item["P_V119缴费日期"]);
                }
                if (school_type == 1)
                {
                    model.Tip = string.Format("{0}   {2}   {3}   {4}", item["P_V119姓名"], item["P_V119学期年级"], item["P_V119专业标准"], item["P_V119缴费学期"], item["P_V119收费方式"]);
                }
                else
                {
                    model.Tip = string.Format("{0}  {1}  {2}  {3}  {4}", item["P_V119姓名"], item["P_V119学期年级"], item["P_V119专业标准"], item["P_V119缴费学期"], item["P_V119收费方式"]);
                }
                if (string.IsNullOrEmpty(model.Oper1))
                {
                    model.School = school;
                    model.Oper1 = Convert.ToString(item["P_V119收款人"]);
                    model.Oper2 = Convert.ToString(item["P_V120制单人"]);
                    model.Num = Convert.ToInt32(item["V119SCBZ"]);
                }
                var i1 = new Tuple<string, decimal>(Convert.ToString(item["P_V120应收费项目"]), Convert.ToDecimal(item["P_V120金额"]));
                if (!string.IsNullOrEmpty(i1.Item1) || i1.Item2 != 0)
                {
                    model.Items.Add(i1);
                }
            }
            else
            {
                if (model.Num == Convert.ToInt32(item["V119SCBZ"]) && !string.IsNullOrEmpty(Convert.ToString(item["P_V120应收费项目"])))
                {
                    var i1 = new Tuple<string, decimal>(Convert.ToString(item["P_V120应收费项目"]), Convert.ToDecimal(item["P_V120金额"]));
                    model.Items.Add(i1);
                }
            }
        }
        list.Add(model);
        billList = list;
        if (bg_type  == 1)
        {
            SaveJpg(list, serialNo);
        }
        else if (bg_type == 2)
        {
            SaveJpg2(list, serialNo);
        }
        else
        {
            SaveJpg(list, serialNo);
        }
    }

    private void SaveJpg(List<BillItem> list, string serialNo)
    {
        foreach (var item in list)
        {
            var path1 = Server.MapPath("~/images/sj.jpg");
            System.Drawing.Image image = System.Drawing.Image.FromFile(path1);
            var path2 = Server.MapPath("~/images/yz.png");
            System.Drawing.Image image1 = System.Drawing.Image.FromFile(path2);
            Graphics graph = Graphics.FromImage(image);
            if (school_type != 1)
            {
                SolidBrush brush = new SolidBrush(Color.FromArgb(111, 106, 110));
                Font font2 = new Font("微软雅黑", 16);
                graph.DrawString(string.Format("{0}专用收据", item.School), font2, brush, 300, 10);
            }
            SolidBrush brush2 = new SolidBrush(Color.FromArgb(49, 126, 243));
            Font font = new Font("微软雅黑", 12);
            graph.DrawString(item.Date.Year.ToString(), font, brush2, 100, 30);
            graph.DrawString(item.Date.Month.ToString(), font, brush2, 180, 30);
            graph.DrawString(item.Date.Day.ToString(), font, brush2, 240, 30);
            graph.DrawString(string.Format("{0}-{1},{2}", item.BillNo, item.Num, serialNo), font, brush2, 470, 30);
            graph.DrawString(item.Tip, font, brush2, 140, 58);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Far;
            var i = 0;
            decimal total2 = 0;
            foreach (var item2 in item.Items)
            {
                graph.DrawString(item2.Item1, font, brush2, 100, 131 + (i * 30));
                graph.DrawString(item2.Item2.ToString("N2"), font, brush2, 600, 131 + (i * 30), format);
                total2 += item2.Item2;
                i++;
            }
            var str2 = total2.ToString("#L#E#D#C#K#E#D#C#J#E#D#C#I#E#D#C#H#E#D#C#G#E#D#C#F#E#D#C#.0B0A");
            var replRes1 = Regex.Replace(str2, "((?<=-|^)[^1-9]*)|((?'z'0)[0A-E]*((?=[1-9])|(?'-z'(?=[F-L\\.]|$))))|((?'b'[F-L])(?'z'0)[0A-L]*((?=[1-9])|(?'-z'(?=[\\.]|$))))", "${b}${z}");
            var replRes2 = Regex.Replace(replRes1, ".", m => "负元空零壹贰叁肆伍陆柒捌玖空空空空空空空分角拾佰仟萬亿兆京垓秭穰"[m.Value[0] - '-'].ToString());
            if (replRes2.EndsWith("元"))
            {
                replRes2 = replRes2 + "整";
            }
            graph.DrawString(replRes2, font, brush2, 140, 290);
            graph.DrawString(total2.ToString("N2"), font, brush2, 430, 289);
            if (school_type != 1)
            {
                graph.DrawString(item.School, font, brush2, 130, 320);
            }
            graph.DrawString(item.Oper1, font, brush2, 346, 320);
            graph.DrawString(item.Oper2, font, brush2, 600, 320);
            graph.DrawImage(image1, new Rectangle(130, 210, 160, 160));
            var t = string.Format("{0}-{1}.jpg", item.BillNo, item.Num);

            //保存到本地(服务器)中
            image.Save(Server.MapPath("~") + string.Format("/images/bill/{0}", t), ImageFormat.Jpeg);

            font.Dispose();
            graph.Dispose();
            image.Dispose();
        }
    }

    private void SaveJpg2(List<BillItem> list, string serialNo)
    {
        foreach (var item in list)
        {
            var path1 = Server.MapPath("~/images/sj.jpg");
            System.Drawing.Image image = System.Drawing.Image.FromFile(path1);
            var path2 = Server.MapPath("~/images/yz.png");
            System.Drawing.Image image1 = System.Drawing.Image.FromFile(path2);
            Graphics graph = Graphics.FromImage(image);
            SolidBrush brush2 = new SolidBrush(Color.FromArgb(49, 126, 243));
            Font font = new Font("微软雅黑", 12);
            graph.DrawString(item.Date.Year.ToString(), font, brush2, 105, 70);
            graph.DrawString(item.Date.Month.ToString(), font, brush2, 180, 70);
            graph.DrawString(item.Date.Day.ToString(), font, brush2, 220, 70);
            graph.DrawString(string.Format("{0}-{1},{2}", item.BillNo, item.Num, serialNo), font, brush2, 566, 65);
            graph.DrawString(item.Tip, font, brush2, 166, 100);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Far;
            var i = 0;
            decimal total2 = 0;
            foreach (var item2 in item.Items)
            {
                graph.DrawString(item2.Item1, font, brush2, 66, 158 + (i * 25));
                graph.DrawString(item2.Item2.ToString("N2"), font, brush2, 350, 158 + (i * 25), format);
                total2 += item2.Item2;
                i++;
            }
            var str2 = total2.ToString("#L#E#D#C#K#E#D#C#J#E#D#C#I#E#D#C#H#E#D#C#G#E#D#C#F#E#D#C#.0B0A");
            var replRes1 = Regex.Replace(str2, "((?<=-|^)[^1-9]*)|((?'z'0)[0A-E]*((?=[1-9])|(?'-z'(?=[F-L\\.]|$))))|((?'b'[F-L])(?'z'0)[0A-L]*((?=[1-9])|(?'-z'(?=[\\.]|$))))", "${b}${z}");
            var replRes2 = Regex.Replace(replRes1, ".", m => "负元空零壹贰叁肆伍陆柒捌玖空空空空空空空分角拾佰仟萬亿兆京垓秭穰"[m.Value[0] - '-'].ToString());
            if (replRes2.EndsWith("元"))
            {
                replRes2 = replRes2 + "整";
            }
            graph.DrawString(replRes2, font, brush2, 158, 310);
            graph.DrawString(total2.ToString("N2"), font, brush2, 380, 310);
            graph.DrawString(item.School, font, brush2, 175, 338);
            graph.DrawString(item.Oper1, font, brush2, 365, 338);
            graph.DrawString(item.Oper2, font, brush2, 518, 338);
            graph.DrawImage(image1, new Rectangle(116, 219, 160, 160));
            var t = string.Format("{0}-{1}.jpg", item.BillNo, item.Num);
            //保存到本地(服务器)中
            image.Save(Server.MapPath("~") + string.Format("/images/bill/{0}", t), ImageFormat.Jpeg);
            font.Dispose();
            graph.Dispose();
            image.Dispose();
        }
    }

    private void FileDownload(string fileName, string downName)
    {
        System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName); //实例化文件类对象
        Response.Clear(); //Clear方法清除在当前流中的所有内容。
        Response.ClearHeaders();//清空缓存中的所有头流
        Response.Buffer = false; //获取或设置一个值，该值指示是否缓冲输出并在完成处理整个响应之后发送它。
        Response.ContentType = "application/octet-stream"; //获取或设置输出流的 HTTP MIME 类型。"application/octet-stream"浏览器就会自动下载。
        Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(downName, Encoding.UTF8));
        Response.AppendHeader("Content-Length", fileInfo.Length.ToString());
        Response.WriteFile(fileInfo.FullName); //指定要写入 HTTP 响应输出流的文件。
        Response.Flush();
        Response.End();
    }
}
