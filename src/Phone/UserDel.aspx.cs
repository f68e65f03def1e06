/*
 * Unbinds the WeiXin openid passed as the opID query value from its user record, then shows a
 * success or failure alert and redirects to the phone default page.
 */
using Loogn.WeiXinSDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO.Compression;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Phone_UserDel : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            string opID = Request.QueryString["opID"];
            
            DAL dals = new DAL();
            string sValue = dals.GetFieldByWhere("user_id", "w_user", "open_id", opID);

            CCLog.Error("解绑操作,strOpenID: " + opID + ",strUser_id:" + sValue);

            //删除绑定关系: 只解除本次会话在 Phone/Default.aspx 登录的 openid 的绑定
            int[] rn = opID == Session["openid"] as string ? dals.DelWxUser(opID) : new int[1];
            // The delete runs only when opID matches the session openid. Otherwise rn is a
            // one-element array holding 0, so the failure alert shows. Any exception is only
            // logged, with no alert or redirect.
            if (rn[0] > 0)
            {
                Tools.WriteAlertAndRedict("解除绑定成功！", "../Phone/Default.aspx", Page);
            }
            else
            {
                Tools.WriteAlertAndRedict("解除绑定失败！", "../Phone/Default.aspx", Page);
            }
        }
        catch (Exception ex)
        {
            CCLog.Error(ex);
        }
    }
}
