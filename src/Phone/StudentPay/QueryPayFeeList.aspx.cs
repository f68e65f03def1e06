/*
 * Prepares the payment-history query page. It settles on a registration id and a term: either
 * those passed as zcid and term, or the openid's own id with term 全部. It then loads that student's
 * card number, name, sex and class from ORYERP_CUST_STU.
 */
using System;
using System.Data;

public partial class Phone_StudentPay_QueryPayFeeList : System.Web.UI.Page
{
    protected string strFtablename = string.Empty;
    protected string strTerm = string.Empty;
    protected string strStudentName = string.Empty;
    protected string strSex = string.Empty;
    protected string strStID = string.Empty;
    protected string strClass = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        string strOpenID = Request.QueryString["oi"];
        CCLog.Error("strStudentName:" + strOpenID);


        // A registration id is taken only when it is the one bound to the visitor's openid.
        if (!string.IsNullOrWhiteSpace(Request.QueryString["zcid"]) && !string.IsNullOrWhiteSpace(Request.QueryString["term"])
            && Request.QueryString["zcid"] == new DAL().GetFieldByWhere("user_id", "w_user", "open_id", strOpenID))
        {
            strFtablename = Request.QueryString["zcid"];
            strTerm = Request.QueryString["term"];
        }
        else if (!string.IsNullOrWhiteSpace(strOpenID))
        {
            // The same w_user lookup runs again here, because the condition above does not keep
            // its result.
            strFtablename = new DAL().GetFieldByWhere("user_id", "w_user", "open_id", strOpenID);
            strTerm = "全部";
        }

        // With neither a matching zcid nor an openid, strFtablename is still empty and the query
        // runs with an empty key.
        DataSet ds = new DAL().GetFieldByWhereDs("FCARDNO,MC,fsex,fcity", "ORYERP_CUST_STU", "Ftablename", strFtablename);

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
