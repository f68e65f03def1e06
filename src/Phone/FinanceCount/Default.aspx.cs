/*
 * Fills four strings for the page markup: a date range from the start of the current year to
 * today, a user_id found through the "oi" query value, and a STUFF_NAME found through that
 * user_id.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public partial class Phone_FinanceCount_Default : System.Web.UI.Page
{
    protected string strSTUFF_NAME = string.Empty;
    protected string strMobile = string.Empty;
    protected string strBegTime = string.Empty;
    protected string strEndTime = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        this.strBegTime = new DateTime(DateTime.Now.Year, 1, 1).ToString("yyyy-MM-dd");
        this.strEndTime = DateTime.Now.ToString("yyyy-MM-dd");
        string oid = Request.QueryString["oi"];
        CCLog.Error("strStudentName:" + oid);
        // Gets user_id from w_user where open_id equals the query value.
        this.strMobile = new DAL().GetFieldByWhere("user_id", "w_user", "open_id", oid);
        // Prepends an FTYPE condition to the column argument and matches the user_id from the line
        // above against AUTOID, so this lookup must run after it.
        this.strSTUFF_NAME = new DAL().GetFieldByWhere("STUFF_NAME", "PRP_STUFF_INFO", "FTYPE='新建' and AUTOID", this.strMobile);
    }
}
