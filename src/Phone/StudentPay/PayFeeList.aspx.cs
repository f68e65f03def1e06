/*
 * Prepares the WeChat payment page. The oi openid is mapped to its registration id, the user_id in
 * w_user. That id keys the ORYERP_CUST_STU row that supplies card number, name, sex and class. The
 * bank-payment, system-type and all-fee settings are then read for the page script.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data;

public partial class Phone_StudentPay_PayFeeList : System.Web.UI.Page
{
    protected string strZcID = string.Empty;
    protected string strStudentName = string.Empty;
    protected string strSex = string.Empty;
    protected string strStID = string.Empty;
    protected string strClass = string.Empty;
    protected string strBankPayType = "0";
    protected string strSysType = "0";
    protected string strIsAllFee = "0";

    protected void Page_Load(object sender, EventArgs e)
    {
        string strStuOpenID = Request.QueryString["oi"];

        // Without an openid nothing is looked up and the student fields stay empty, but the
        // settings at the end are still read.
        if (!string.IsNullOrWhiteSpace(strStuOpenID))
        {
        // Lookup failures are logged and swallowed, so the page still renders with whatever fields
        // were filled.
        try
        {
            strZcID = new DAL().GetFieldByWhere("user_id", "w_user", "open_id", strStuOpenID);
            CCLog.Error("进入微信支付页面：学生微信strOpenID:" + strStuOpenID + ",注册号:strZcID:" + strZcID);
            DataSet ds = new DAL().GetFieldByWhereDs("FCARDNO,MC,fsex,fcity", "ORYERP_CUST_STU", "Ftablename", strZcID);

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
        catch (Exception exc)
        {
            CCLog.Error(exc);
        }
        }
        else
        {
            CCLog.Error("strOpenID:" + strStuOpenID);
        }

      strBankPayType = ConfigHelper.GetValue("IsBankUse");
      strSysType = ConfigHelper.GetValue("SysType");
      strIsAllFee = ConfigHelper.GetValue("IsAllFee");
    }
}
