using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Phone_StudentPay_Default : System.Web.UI.Page
{
    protected string strStudentName = string.Empty;
    protected string strOpenID = string.Empty;
    protected string strIsUseBill = string.Empty;
    protected string IsUseElecInvoice = string.Empty;
    protected string strQueryBindState = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        strIsUseBill = ConfigHelper.GetValue("IsUseBill");
        IsUseElecInvoice = ConfigHelper.GetValue("yy_IsUseElecInvoice");
        strOpenID = Request.QueryString["oi"];
        CCLog.Error("strOpenID:" + strOpenID);
        string zcno = new DAL().GetFieldByWhere("user_id", "w_user", "open_id", strOpenID);
        //根据id获取申请人姓名（查询模块）
        strStudentName = new DAL().GetFieldByWhere("MC", "ORYERP_CUST_STU", "Ftablename", zcno);

        //查询模块绑定的openid
        if (new DAL().GetFieldByWhere("w_user_query", "open_id", strOpenID))
        {
            strQueryBindState = "1";
        }
        else
        {
            strQueryBindState = "0";
        }
    }
}
