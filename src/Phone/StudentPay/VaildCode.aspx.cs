/*
 * Page with no load-time logic; Page_Load runs but does nothing.
 */
using System;

public partial class Phone_StudentPay_VaildCode : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
