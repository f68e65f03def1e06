/*
 * Prepares the student home page. It reads the bill, electronic-invoice and payment-visibility
 * flags from configuration. It maps the oi openid to its user_id in w_user and uses that id as the
 * Ftablename key to fetch the student name from ORYERP_CUST_STU. strQueryBindState becomes "1"
 * when the openid also has a w_user_query row.
 */
using System;
using System.Data;

public partial class Phone_StudentPay_Default : System.Web.UI.Page
{
    protected string strStudentName = string.Empty;
    protected string strOpenID = string.Empty;
    protected string strIsUseBill = string.Empty;
    protected string IsUseElecInvoice = string.Empty;

    protected string strQueryBindState = string.Empty;
    protected string strIsPayFee = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        strIsUseBill = ConfigHelper.GetValue("IsUseBill");
        IsUseElecInvoice = ConfigHelper.GetValue("yy_IsUseElecInvoice");
        strIsPayFee = ConfigHelper.GetValue("IsPayFee");//不显示缴费,1,表示不显示

        strOpenID = Request.QueryString["oi"];
        CCLog.Error("strOpenID:" + strOpenID);

        string strTableName = new DAL().GetFieldByWhere("user_id", "w_user", "open_id", strOpenID);
        strStudentName = new DAL().GetFieldByWhere("MC", "ORYERP_CUST_STU", "Ftablename", strTableName);

        var isBind = new DAL().GetFieldByWhere("w_user_query", "open_id", strOpenID);
        if (isBind)
        {
            strQueryBindState = "1";
        }
        else
        {
            strQueryBindState = "0";
        }
    }
}
