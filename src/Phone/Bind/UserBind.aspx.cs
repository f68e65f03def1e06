/*
 * Routes a visitor who arrives with an openid in the opID query string. A bound account is
 * redirected to the student, headmaster or finance page for its user_type, and the openid is
 * passed on as oi. An unbound one stays here with MobileBindState "0" so the page can offer
 * binding. Without an openid, the request is sent back to the entry point that the SysType setting
 * selects.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

public partial class Phone_Bind_UserBind : System.Web.UI.Page
{
    protected string strOpenID = string.Empty;
    protected string MobileBindState = "0";
    protected string strIsVaildCode = "0";
    protected void Page_Load(object sender, EventArgs e)
    {
        strIsVaildCode = ConfigHelper.GetValue("IsVaildCode");
        strOpenID = Request.QueryString["opID"];
        //判断是否有openID
        if (!string.IsNullOrWhiteSpace(strOpenID))
        {
            DAL dal = new DAL();
            //判断是否已经签约
            if (dal.GetFieldByWhere("w_user", "open_id", strOpenID))
            {
                MobileBindState = "1";
                // Adding 0 to the string concatenates rather than adds. A stored "3" parses as
                // "03" and gives 3, and a missing value parses as "0" and matches no case below.
                int userType= Convert.ToInt32(0+dal.GetFieldByWhere("user_type", "w_user", "open_id", strOpenID));
                // A user_type other than 1, 2 or 3 gets no redirect, so the page renders with
                // MobileBindState "1".
                switch (userType)
                {
                    //学生账户
                    case 1:
                        {
                            Response.Redirect("../../Phone/StudentPay/Default.aspx?oi=" + strOpenID);
                            break;
                        }
                    //校长
                    case 2:
                        {
                            Response.Redirect("../../Phone/HeadMasterQuery/Default.aspx?oi=" + strOpenID);
                            break;
                        }
                    //财务
                    case 3:
                        {
                            Response.Redirect("../../Phone/FinanceCount/Default.aspx?oi=" + strOpenID);
                            break;
                        }
                }
            }
            else
            {
                MobileBindState = "0";
                return;
            }
        }
        else
        {
            string sysType = ConfigHelper.GetValue("SysType");
            if (sysType == "1")
            {
                // SysType 1 returns to the entry page on the same scheme and host, and with no
                // code there that page starts the WeChat authorization again.
                string URL = Request.Url.Scheme + "://" + Request.Url.Host + this.ResolveUrl("~/Phone/Default.aspx");
                Response.Redirect(URL);
            }
            else if (sysType == "2")
            {
                Response.Redirect(ConfigHelper.GetValue("DomainUrl") + ConfigHelper.GetValue("a_callBackUrl"));
            }
            else if (sysType == "3")
            {
                Response.Redirect(ConfigHelper.GetValue("DomainUrl") + ConfigHelper.GetValue("d_callBackUrl"));
            }
            else
            {
                CCLog.Error("没有设置系统类型!");
            }
        }
    }
}
