using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Phone_Bind_UserBind : System.Web.UI.Page
{
    protected string strOpenID = string.Empty;
    protected string MobileBindState = "0";
    protected string strIsVaildCode = "0";
    protected void Page_Load(object sender, EventArgs e)
    {
        strIsVaildCode = ConfigHelper.GetValue("IsVaildCode");
        strOpenID = Request.QueryString["opID"];
        if (!string.IsNullOrWhiteSpace(strOpenID))
        {
            DAL dal = new DAL();
            if (dal.GetFieldByWhere("w_user", "open_id", strOpenID))
            {
                this.MobileBindState = "1";

                int usertype = Convert.ToInt32(0 + dal.GetFieldByWhere("user_type", "w_user", "open_id", strOpenID));
                switch (usertype)
                {
                    case (int)UserType.Stu:
                        Response.Redirect("../../Phone/StudentPay/Default.aspx?oi=" + strOpenID);
                        break;
                    case (int)UserType.Tch:
                        Response.Redirect("../../Phone/HeadMasterQuery/Default.aspx?oi=" + strOpenID);
                        break;
                    case (int)UserType.MGR:
                        Response.Redirect("../../Phone/FinanceCount/Default.aspx?oi=" + strOpenID);
                        break;
                    default:
                        break;
                }

               
            }
            else
            {
                this.MobileBindState = "0";
            }
        }
        else
        {
            string sysType = ConfigHelper.GetValue("SysType");
            if (sysType == "1")
            {
                string host = Request.Url.Scheme + "://" + Request.Url.Host + this.ResolveUrl("~/Phone/Default.aspx");
                Response.Redirect(host);
            }
            else if (sysType == "2")
            {
                Response.Redirect(ConfigHelper.GetValue("a_callBackUrl"));
            }
            else if (sysType == "3")
            {
                Response.Redirect(ConfigHelper.GetValue("d_callBackUrl"));
            }
            else
            {
                CCLog.Error("没有设置系统类型!");
            }
        }
    }
}
