using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Phone_StudentPay_PayFeeList : System.Web.UI.Page
{
    protected string strZcID = string.Empty;
    protected string strStudentName = string.Empty;
    protected string strSex = string.Empty;
    protected string strStID = string.Empty;
    protected string strClass = string.Empty;
    protected string strBankPayType = "0";//银行功能激活状态
    protected string strSysType = "0";//UBC系统类型
    protected string strIsAllFee = "0";

    protected void Page_Load(object sender, EventArgs e)
    {
        string openId = Request.QueryString["oi"];
        if (!string.IsNullOrWhiteSpace(openId)){
            try
            {
                //取得OpenId后，根据Openid查询要账号
                strZcID = new DAL().GetFieldByWhere("user_id", "w_user", "open_id", openId);
                CCLog.Error("进入微信支付页面：学生微信strOpenID:" + openId + ",注册号:strZcID:" + strZcID);
                //学生账号基本信息
                DataSet dsStInfo = new DAL().GetFieldByWhereDs("FCARDNO,MC,fsex,fcity", "ORYERP_CUST_STU", "Ftablename", strZcID);
                if (dsStInfo != null && dsStInfo.Tables[0].Rows.Count > 0)
                {
                    strStID = dsStInfo.Tables[0].Rows[0]["FCARDNO"].ToString();
                    strStudentName = dsStInfo.Tables[0].Rows[0]["MC"].ToString();
                    strSex = dsStInfo.Tables[0].Rows[0]["fsex"].ToString();
                    strClass = dsStInfo.Tables[0].Rows[0]["fcity"].ToString();
                }
                else
                    CCLog.Error("未找到此信息");
            }
            catch (Exception oEx)
            {
                CCLog.Error(oEx);
            }
        }
        else
        {
            CCLog.Error("strOpenID:" + openId);            
        }
        strBankPayType = ConfigHelper.GetValue("IsBankUse");//银行功能激活状态 SCentre_U->web.config !!
        strSysType = ConfigHelper.GetValue("SysType");//UBC系统类型
        strIsAllFee = ConfigHelper.GetValue("IsAllFee");
    }
}
