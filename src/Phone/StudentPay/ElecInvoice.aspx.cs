/*
 * Loads the card number, name, sex and class of the student bound to the oi openid for the
 * electronic invoice page. The path runs from w_user.user_id to the ORYERP_CUST_STU row whose
 * Ftablename equals it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Phone_StudentPay_ElecInvoice : System.Web.UI.Page
{
    protected string strOpenID = string.Empty;
    protected string strFtablename = string.Empty;

    protected string strStudentName = string.Empty;
    protected string strSex = string.Empty;
    protected string strStID = string.Empty;
    protected string strClass = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        strOpenID = Request.QueryString["oi"];
        CCLog.Error("strOpenID:" + strOpenID);

        strFtablename = new DAL().GetFieldByWhere("user_id", "w_user", "open_id", strOpenID);
        DataSet ds = new DAL().GetFieldByWhereDs("FCARDNO,MC,fsex,fcity", "ORYERP_CUST_STU", "Ftablename", strFtablename);
        // Only the first matching row is used. When no row comes back, a log entry is written and
        // the page renders with the fields empty.
        if (ds != null && ds.Tables[0].Rows.Count > 0)
        {
            strStID = ds.Tables[0].Rows[0]["FCARDNO"].ToString();
            strStudentName = ds.Tables[0].Rows[0]["MC"].ToString();
            strSex = ds.Tables[0].Rows[0]["fsex"].ToString();
            strClass = ds.Tables[0].Rows[0]["fcity"].ToString();

        }
        else
        {
            CCLog.Error("未找到此信息");
        }
    }
}
