/*
 * Shows the headmaster's staff name. The oi openid is mapped to user_id in w_user, and that id is
 * matched against AUTOID in PRP_STUFF_INFO; the field argument also carries an FTYPE='新建'
 * condition. The result feeds strSTUFF_NAME.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


    public partial class Phone_HeadMasterQuery_Default : System.Web.UI.Page
    {
        protected string strSTUFF_NAME = string.Empty;
        protected void Page_Load(object sender, EventArgs e)
        {
            string strOpenId = Request.QueryString["oi"];
            CCLog.Error("strStudentName:" + strOpenId);
            string strUserid = new DAL().GetFieldByWhere("user_id", "w_user", "open_id", strOpenId);
            strSTUFF_NAME = new DAL().GetFieldByWhere("STUFF_NAME", "PRP_STUFF_INFO", "FTYPE='新建' and AUTOID", strUserid);
        }
    }
