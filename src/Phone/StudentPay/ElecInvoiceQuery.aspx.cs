/*
 * Copies the surl and scode query-string values into fields the page markup can read.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

public partial class Phone_StudentPay_ElecInvoiceQuery : System.Web.UI.Page
{
    protected string Scode = string.Empty;
    protected string Surl = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Absent keys leave null, not empty.
        Surl = Request.QueryString["surl"];
        Scode = Request.QueryString["scode"];

    }
}
