/*
 * Fills the card number, name, sex and class for the electronic bill page. The openid comes from
 * oi, the user_id from w_user, and the student row from ORYERP_CUST_STU with Ftablename equal to
 * that id.
 */
using System;
using System.Data;

public partial class Phone_StudentPay_ElectronicBill : System.Web.UI.Page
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
        CCLog.Error("strStudentName:" + strOpenID);

        strFtablename = new DAL().GetFieldByWhere("user_id", "w_user", "open_id", strOpenID);
        DataSet ds = new DAL().GetFieldByWhereDs("FCARDNO,MC,fsex,fcity", "ORYERP_CUST_STU", "Ftablename", strFtablename);

        // Only the first row is read; with none, the fields stay empty strings.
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
