/*
 * Wraps the back end's database reads and writes in one class. The data covers staff and shops,
 * WeChat menus, tokens and followers, stores, lotteries, a company directory, expense records,
 * cards and coupons, SMS codes, attendance and school fee procedures. Almost every method builds
 * SQL text with ? marks and passes it, with the values in the same order as the marks, to the
 * shared du field set up in the constructor. Results come back as a DataSet, a DataTable, a
 * DataRow or a count. A write of several statements passes two parallel arrays to du.ExecSQL,
 * where statement i goes with value array i. Read methods give a result table name as the first
 * argument to du.GetData and read the table back under that same name. A few methods call the
 * WeChat HTTP API directly and wrap the JSON reply in CommonJsonModel. The generic GetFieldByWhere
 * helpers put table and column names into the SQL text and are reused by CreateCode,
 * AddSendGroupUser and GetCardTableByCard.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization.Json;
using DynamicUpdate;
using Newtonsoft.Json;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using Loogn.WeiXinSDK;
/// <summary>
/// DAL 的摘要说明
/// </summary>
public class DAL
{
    /// <summary>
    /// Set once in the constructor and used by nearly every method. GetShopStore and
    /// GetMemCompanyDetail declare a local du instead and do not touch this field.
    /// </summary>
    private DynamicUpdate.DynamicUpdate du = null;
    /// <summary>
    /// Each DAL instance gets its own DynamicUpdateSQLServer. CreateCode and AddSendGroupUser call
    /// new DAL() for their existence checks, so those checks run through a second instance.
    /// </summary>
    public DAL()
	{
        du = new DynamicUpdateSQLServer();
    }
    
    /// <summary>
    /// Looks up staff rows by staff_id and reads the result back from the table name "w_staff"
    /// passed here.
    /// </summary>
    public DataSet GetWStaffByStaffID(string staff_id)
    {
        DataSet dsWStaff = null;
        string sql = @"select a.staff_id, a.login_id, a.passwd, a.staff_name, a.staff_type
from w_staff a
where a.staff_id=?";
        dsWStaff = du.GetData("w_staff", sql, staff_id);
        return dsWStaff;
    }

    /// <summary>
    /// Same column list as GetWStaffByStaffID but keyed on login_id. The passwd column comes back
    /// for the caller to compare, because this query does no password check itself.
    /// </summary>
    public DataSet GetWStaffByLoginID(string login_id)
    {
        DataSet dsWStaff = null;
        string sql = @"select a.staff_id, a.login_id, a.passwd, a.staff_name, a.staff_type
from w_staff a
where a.login_id=?";
        dsWStaff = du.GetData("w_staff", sql, login_id);
        return dsWStaff;
    }

    /// <summary>
    /// A row comes back only when login_id and passwd_report both match. The report password is not
    /// among the selected columns.
    /// </summary>
    public DataSet GetWStaffReport(string login_id, string passwd_report)
    {
        DataSet dsWStaff = null;
        string sql = @"select a.staff_id, a.login_id, a.passwd, a.staff_name, a.staff_type  from w_staff a
where a.login_id=? and a.passwd_report=?";
        dsWStaff = du.GetData("w_staff", sql, login_id, passwd_report);
        return dsWStaff;
    }

    /// <summary>
    /// The insert...select with not exists adds the fixed admin account only when no row has
    /// login_id 'admin'. Repeated calls therefore leave at most that one row from this method. A
    /// null passwd is sent as an empty string, and the count from du.ExecSQL is returned as is.
    /// </summary>
    public int InsertWStaff4DefaultAdmin(string passwd)
    {
        int iRecNum = 0;
        string sql = @"insert into w_staff(staff_id, login_id, passwd, staff_name, staff_type)
select '0', 'admin', ?, 'admin', '0'
where not exists(select 1 from w_staff where login_id='admin')
";
        iRecNum = du.ExecSQL(sql, passwd ?? "");
        return iRecNum;
    }

    /// <summary>
    /// Sends the single insert through the array form of du.ExecSQL. result is never assigned, so a
    /// completed call returns 0.
    /// </summary>
    public int InsertWStaff(string staff_id, string login_id, string passwd, string staff_name, string staff_type)
    {
        int result = 0;
        string sql = "insert into w_staff(staff_id, login_id, passwd, staff_name, staff_type) values(?, ?, ?, ?, ?)";
        du.ExecSQL(new string[] { sql }, 
            new object[][] { 
            new object[]{staff_id, login_id, passwd, staff_name, staff_type}
            });
        return result;
    }

    /// <summary>
    /// Writes the w_staff row and its w_staff_shop row in one du.ExecSQL call. Both rows share
    /// staff_id, which GetWStaffShopBystaffid and the DelWStaff cascade rely on. Each value array
    /// follows the column order of its own insert exactly. Returns 0.
    /// </summary>
    public int InsertWStaffAndShop(
        string staff_id, string login_id, string passwd, string passwd_report, string staff_name, 
        string staff_type, string manage_url, string shop_name, string shop_logo, string shop_phone, 
        string shop_addr, string shop_email, string shop_guid, string appid, string appsecret,
        string shop_wechat_openid, string enable_mc_msg)
    {
        int result = 0;
        string sql = "insert into w_staff(staff_id, login_id, passwd, staff_name, staff_type,passwd_report) values(?, ?, ?, ?, ?,?)";
        string sql2 = @"insert into w_staff_shop(staff_id, manage_url, shop_name, shop_logo, shop_phone, shop_addr, shop_email, shop_guid, appid, appsecret, shop_wechat_openid, enable_mc_msg) 
values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
                new object[]{staff_id, login_id, passwd, staff_name, staff_type,passwd_report},
                new object[]{staff_id, manage_url, shop_name, shop_logo, shop_phone, shop_addr, shop_email, shop_guid,
                    appid, appsecret, shop_wechat_openid, enable_mc_msg}
            });
        return result;
    }    

    /// <summary>
    /// Updates login name, staff name and report password on w_staff, and every shop field on
    /// w_staff_shop, for one staff_id. staff_id is the last value in each array because it fills
    /// the trailing where ?.
    /// </summary>
    public int UpdateWStaffAndShop(
        string staff_id, string login_id, string staff_name,string passwd_report, string manage_url, string shop_name, string shop_logo, string shop_phone,
        string shop_addr, string shop_email, string shop_guid, string appid, string appsecret,
        string shop_wechat_openid, string enable_mc_msg)
    {
        int result = 0;
        string sql = "update w_staff set login_id=?, staff_name=?,passwd_report=? where staff_id=?";
        string sql2 = @"update w_staff_shop set manage_url=?, shop_name=?, shop_logo=?, shop_phone=?, shop_addr=?, 
  shop_email=?, shop_guid=?, appid=?, appsecret=?, shop_wechat_openid=?, enable_mc_msg=? where staff_id=?";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
            new object[]{login_id, staff_name,passwd_report, staff_id},
            new object[]{manage_url, shop_name, shop_logo, shop_phone, shop_addr, shop_email, shop_guid, appid, 
            appsecret, shop_wechat_openid, enable_mc_msg, staff_id}
            });
        return result;
    }
    /// <summary>
    /// Overload without passwd_report: it leaves the report password as it is. It also writes
    /// secretkey, mchid and the content argument, which goes into shop_content. The compiler picks
    /// between the two overloads by argument count, 15 strings against 17.
    /// </summary>
    public int UpdateWStaffAndShop(
       string staff_id, string login_id, string staff_name, string manage_url, string shop_name, string shop_logo, string shop_phone,
       string shop_addr, string shop_email, string shop_guid, string appid, string appsecret,
       string shop_wechat_openid, string enable_mc_msg, string secretkey, string mchid, string content)
    {
        int result = 0;
        string sql = "update w_staff set login_id=?, staff_name=? where staff_id=?";
        string sql2 = @"update w_staff_shop set manage_url=?, shop_name=?, shop_logo=?,
                        shop_phone=?, shop_addr=?, shop_email=?, shop_guid=?, appid=?,
                        appsecret=?, shop_wechat_openid=?, enable_mc_msg=?,secretkey=?,mchid=? ,shop_content=? where staff_id=?";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
            new object[]{login_id, staff_name, staff_id},
            new object[]{manage_url, shop_name, shop_logo, shop_phone, shop_addr, shop_email, shop_guid, appid, 
            appsecret, shop_wechat_openid, enable_mc_msg,secretkey,mchid,content, staff_id}
            });
        return result;
    }
    /// <summary>
    /// Changes only login_id and staff_name; passwords and the shop row are untouched. Returns 0.
    /// </summary>
    public int UpdateWStaff(
        string staff_id, string login_id, string staff_name)
    {
        int result = 0;
        string sql = "update w_staff set login_id=?, staff_name=? where staff_id=?";
        du.ExecSQL(new string[] { sql },
            new object[][] { 
            new object[]{login_id, staff_name, staff_id}
            });
        return result;
    }

    /// <summary>
    /// Builds one delete per id and sends them together. Only w_staff rows are removed, so shop,
    /// menu, SMS and account rows with those ids remain. An empty array sends two empty arrays.
    /// </summary>
    public int DelWStaffUser(string[] staff_ids)
    {
        int result = 0;
        string sql = "delete from w_staff where staff_id=?";
        List<string> lstSql = new List<string>();
        List<object[]> lstParam = new List<object[]>();
        foreach (string staff_id in staff_ids)
        {
            lstSql.Add(sql);
            lstParam.Add(new object[]{staff_id});
        }
        du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
        return result;
    }

    /// <summary>
    /// For each id, queues six deletes in a fixed order: w_staff first, then the shop row, menu
    /// selection, SMS settings, account and account detail. Two ids give twelve statements and
    /// twelve one-element value arrays, with lstParam[i] belonging to lstSql[i].
    /// </summary>
    public int DelWStaff(string[] staff_ids)
    {
        int result = 0;
        string sql = "delete from w_staff where staff_id=?";
        string sql2 = "delete from w_staff_shop where staff_id=?";
        string sql3 = "delete from w_wechat_menu_shop where staff_id=?";
        string sql4 = "delete from w_sms_set where staff_id=?";
        string sql5 = "delete from w_staff_account where staff_id=?";
        string sql6 = "delete from w_staff_account_detail where staff_id=?";

        List<string> lstSql = new List<string>();
        List<object[]> lstParam = new List<object[]>();
        foreach (string staff_id in staff_ids)
        {
            lstSql.Add(sql);
            lstParam.Add(new object[] { staff_id });
            lstSql.Add(sql2);
            lstParam.Add(new object[] { staff_id });
            lstSql.Add(sql3);
            lstParam.Add(new object[] { staff_id });
            lstSql.Add(sql4);
            lstParam.Add(new object[] { staff_id });
            lstSql.Add(sql5);
            lstParam.Add(new object[] { staff_id });
            lstSql.Add(sql6);
            lstParam.Add(new object[] { staff_id });
        }
        du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
        return result;
    }

    /// <summary>
    /// Overwrites passwd with the value exactly as given and returns du.ExecSQL's count for the
    /// single update. 0 means the staff_id matched nothing.
    /// </summary>
    public int UpdateWStaffPasswd(
        string staff_id, string passwd)
    {
        int result = 0;
        string sql = "update w_staff set passwd=? where staff_id=?";
        result = du.ExecSQL(sql, new object[]{passwd, staff_id});
        return result;
    }

    /// <summary>
    /// Finds the shop by its WeChat account openid. Unlike GetWStaffShopBystaffid, it also returns
    /// enable_mc_msg and shop_content. GetWStaffAccountByOpenid relies on the staff_id column of
    /// this result.
    /// </summary>
    public DataSet GetWStaffShopByOpenid(string shop_wechat_openid)
    {
        DataSet dsWStaff = null;
        string sql = @"select staff_id, manage_url, shop_name, shop_logo, shop_phone, 
  shop_addr, shop_email, shop_guid, appid, appsecret, shop_wechat_openid, enable_mc_msg ,shop_content
from w_staff_shop 
where shop_wechat_openid=?";
        dsWStaff = du.GetData("w_staff_shop", sql, shop_wechat_openid);
        return dsWStaff;
    }

    /// <summary>
    /// Shop settings by staff_id. enable_mc_msg and shop_content are not in this column list;
    /// GetWebshopManagestaffid selects every column of the same table.
    /// </summary>
    public DataSet GetWStaffShopBystaffid(string staff_id)
    {
        DataSet dsWStaff = null;
        string sql = @"select staff_id, manage_url, shop_name, shop_logo, shop_phone, 
  shop_addr, shop_email, shop_guid, appid, appsecret, shop_wechat_openid 
from w_staff_shop 
where staff_id=?";
        dsWStaff = du.GetData("w_staff_shop", sql, staff_id);
        return dsWStaff;
    }

    /// <summary>
    /// Returns every menu entry defined for the staff. Each row carries p_menu_id and orderno
    /// alongside the menu data, and start_using is included as stored.
    /// </summary>
    public DataSet GetWechatMenuDefault(string staff_id)
    {
        string sql = "select menu_id, menu_name, menu_type, menu_data, p_menu_id, orderno," +
      " start_using from w_wechat_menu_default where staff_id=?";
        DataSet ds = du.GetData("w_wechat_menu_default", sql, staff_id);
        return ds;
    }

    /// <summary>
    /// w_wechat_menu_shop holds at most one row per staff_id, because SaveWechatMenuUser deletes
    /// before it inserts. menu_ids is a comma-separated list matched by GetWechatMenuUserDetail.
    /// </summary>
    public DataSet GetWechatMenuUser(string staff_id)
    {
        string sql = "select staff_id, menu_ids from w_wechat_menu_shop where staff_id=?";
        DataSet ds = du.GetData("w_wechat_menu_shop", sql, staff_id);
        return ds;
    }


    public DataSet GetWechatMenuUserDetail(string staff_id)
    {
        // Appending ',' to menu_ids lets the last id match the same '%id,%' pattern as the others.
        // For example, menu_ids '3,15' becomes '3,15,', and menu_id 15 then matches through
        // '%15,%'.
        string sql = @"select menu_id, menu_name, menu_type, menu_data, p_menu_id, orderno ,start_using
from w_wechat_menu_default a, w_wechat_menu_shop b
where b.staff_id=? and b.menu_ids+',' like '%'+a.menu_id+',%'
";
        // The joined rows are read back under the name w_wechat_menu_shop, although the columns
        // come from w_wechat_menu_default.
        DataSet ds = du.GetData("w_wechat_menu_shop", sql, staff_id);
        return ds;
    }




    /// <summary>
    /// Replaces the staff's menu selection. The delete runs first, so the insert leaves exactly one
    /// row for that staff_id. Returns 0.
    /// </summary>
    public int SaveWechatMenuUser(string staff_id, string menu_ids)
    {
        int result = 0;
        string sql = "delete w_wechat_menu_shop where staff_id=?";
        string sql2 = "insert into w_wechat_menu_shop (staff_id, menu_ids) values(?, ?)";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
                new object[]{staff_id},
                new object[]{staff_id, menu_ids}
            });
        return result;
    }
    /// <summary>
    /// Removes every w_wechat_menu_default entry of the staff and returns the count. The selection
    /// row in w_wechat_menu_shop is not touched.
    /// </summary>
    public int DelWechatMenuUser(string staff_id)
    {
        int result = 0;
        string sql = "delete  w_wechat_menu_default where staff_id=?";
        result = du.ExecSQL(sql,
            new object[] { staff_id });
        return result;
    }

    /// <summary>
    /// Adds one menu entry and returns its id. When menu_name is null, empty or whitespace, nothing
    /// is written and the incoming menu_id comes back unchanged. Otherwise the incoming menu_id is
    /// discarded.
    /// </summary>
    public string SaveWechatMenuUser(string staff_id, string menu_id,string menu_name,string menu_data,string menupid,int menu_order,int start_using,string menu_type)
    {
        string result = string.Empty;
        string sql = string.Empty;
        object[] param = null;
        if (!String.IsNullOrWhiteSpace(menu_name))
        {
            Guid gid = Guid.NewGuid();
            // The new id is the absolute value of the hash of a fresh Guid's text, written as
            // digits only. Callers must keep the returned id, not the one they passed in.
            int iCreateTime = Math.Abs(gid.ToString().GetHashCode());
            menu_id = iCreateTime.ToString();
            sql = @"INSERT INTO w_wechat_menu_default(menu_id,menu_name,menu_type,menu_data,p_menu_id,orderno, start_using, staff_id) 
                       VALUES(?,?,?,?,?,?,?,?)";
            param = new object[] { menu_id, menu_name, menu_type, menu_data, menupid, menu_order, start_using, staff_id };
            du.ExecSQL(sql,param);
        }
        return menu_id;
    }

    /// <summary>
    /// Keeps one token row per appid by deleting before inserting. expires_in is stored exactly as
    /// passed and is the column GetWechatToken filters on. Returns 0.
    /// </summary>
    public int SaveWechatToken(string appid, string access_token, long expires_in)
    {
        int result = 0;
        string sql = "delete w_wechat_token where appid=?";
        string sql2 = "insert into w_wechat_token (appid, access_token, expires_in) values(?, ?, ?)";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
                new object[]{appid},
                new object[]{appid, access_token, expires_in}
            });
        return result;
    }    

    public DataSet GetWechatToken(string appid)
    {
        DataSet dsToken = null;
        string sql = @"select appid, access_token, expires_in from w_wechat_token 
 where appid=? and expires_in>?";
        // Returns a row only when its expires_in is greater than UtilHelper.FromDateTime of the
        // current time minus five minutes. A missing appid, or a row that fails the comparison,
        // yields no row.
        dsToken = du.GetData("w_wechat_token", sql, appid, UtilHelper.FromDateTime(DateTime.Now.AddMinutes(-5)));
        return dsToken;
    }

    /// <summary>
    /// Follower profile by openid, including user_manage_guid and user_ownguid. shop_wechat_openid
    /// ties the row to a shop.
    /// </summary>
    public DataSet GetWechatUserByUserOpenid(string openid)
    {
        DataSet dsToken = null;
        string sql = @"select user_wechat_openid, atten_date, user_nick, user_head_image, 
  user_sex, user_country, user_province, user_city, shop_wechat_openid, user_manage_guid ,user_ownguid
from w_wechat_user 
where user_wechat_openid=?";
        dsToken = du.GetData("w_wechat_user", sql, openid);
        return dsToken;
    }

    /// <summary>
    /// Sets state_id on every w_sms_vaild row with this phone and code pair and returns the count.
    /// A code that was never sent updates nothing and returns 0.
    /// </summary>
    public int UpdateSMSVaildState(string mobile_phone, string vaild_code, string state_id)
    {
        int result = 0;
        string sql = "update w_sms_vaild set state_id=? where mobile_phone=? and vaild_code=?";
        result = du.ExecSQL(sql, new object[] { state_id, mobile_phone, vaild_code });
        return result;
    }
    /// <summary>
    /// Replaces the follower row for the openid by deleting and then inserting. This path therefore
    /// leaves at most one row per user_wechat_openid. time_stamp is taken from
    /// UtilHelper.GetUnixTimeStamp at the moment of the call. Returns 0.
    /// </summary>
    public int SaveWechatUser(string user_wechat_openid, DateTime atten_date, string user_nick, string user_head_image,
      string user_sex, string user_country, string user_province, string user_city, string shop_wechat_openid, string user_manage_guid, string user_ownguid)
    {
        int result = 0;
        string sql = "delete w_wechat_user where user_wechat_openid=?";
        string sql2 = @"insert into w_wechat_user (user_wechat_openid, atten_date, user_nick, user_head_image, user_sex, 
  user_country, user_province, user_city, shop_wechat_openid, user_manage_guid,user_ownguid,time_stamp) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?,? ,?)";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
                new object[]{user_wechat_openid},
                new object[]{user_wechat_openid, atten_date, user_nick, user_head_image, user_sex, user_country, 
                user_province, user_city, shop_wechat_openid, user_manage_guid, user_ownguid,UtilHelper.GetUnixTimeStamp()}
            });
        return result;
    }
    /// <summary>
    /// Appends a log row whose id is a fresh Guid. oper_date comes from getdate(), the database
    /// server's clock, not the caller's. Returns 0.
    /// </summary>
    public int InsertWechatUserOperLog(string user_wechat_openid, string shop_wechat_openid, string open_content)
    {
        int result = 0;
        string sql = @"insert into w_wechat_user_operlog (id, user_wechat_openid, shop_wechat_openid, oper_date, open_content) values(?, ?, ?, getdate(), ?)";
        du.ExecSQL(sql, new object[] { Guid.NewGuid().ToString(), user_wechat_openid, shop_wechat_openid, open_content });
        return result;
    }

    public DataSet GetWStaffAccount(string staff_id)
    {
        DataSet dsWeChat = null;
        //不能直接用a.balance,否则做查询的时候，可能balance等于null
        string sql = "select isnull(max(a.balance), 0) balance from w_staff_account a where a.staff_id=?";
        dsWeChat = du.GetData("w_staff_account", sql, staff_id);
        return dsWeChat;
    }


    /// <summary>
    /// Resolves staff_id through the shop's openid, then hands it to GetWStaffAccount, so the
    /// caller always gets the one-row balance result.
    /// </summary>
    public DataSet GetWStaffAccountByOpenid(string openid)
    {
        DataSet dsWeChat = GetWStaffShopByOpenid(openid);
        string staff_id = "xxxx";
        // When no shop matches, staff_id keeps the fixed literal assigned above, and the balance
        // query still runs and returns its single row.
        if (dsWeChat.Tables["w_staff_shop"].Rows.Count > 0)
        {
            staff_id = Convert.ToString(dsWeChat.Tables["w_staff_shop"].Rows[0]["staff_id"]);
        }
        return GetWStaffAccount(staff_id);
    }


    /// <summary>
    /// Runs p_charge with a fresh Guid followed by the five arguments in order. It returns the
    /// recode column of the first row as a 16-bit value. An empty result throws on Rows[0], and a
    /// recode outside the Int16 range throws OverflowException.
    /// </summary>
    public int SaveAccountDetail(string staff_id, string cost_type, decimal cost_fee, string cost_note, string oper_id)
    {
        int iRResult = 0;
        string sql = "exec p_charge ?, ?, ?, ?, ?, ?";

        DataSet dsWStaff = du.GetData("charge", sql, Guid.NewGuid().ToString(), staff_id, cost_type, cost_fee, cost_note, oper_id);
        iRResult = Convert.ToInt16(dsWStaff.Tables["charge"].Rows[0]["recode"]);
        return iRResult;
    }

    /// <summary>
    /// Joins SMS settings to the shop by staff_id so they can be found from the shop's WeChat
    /// openid. No shop or no settings gives no row.
    /// </summary>
    public DataSet GetSMSSetByShopOpenid(string openid)
    {
        DataSet ds = null;
        string sql = @"select a.staff_id, a.sms_name, a.sms_passwd, a.sms_url 
from w_sms_set a, w_staff_shop b
where a.staff_id=b.staff_id
  and b.shop_wechat_openid=?";

        ds = du.GetData("w_sms_set", sql, openid);
        return ds;
    }

    /// <summary>
    /// Adds the SMS gateway settings row for a staff; nothing stops a second row for the same
    /// staff_id here. Returns 0.
    /// </summary>
    public int InsertSmsSet(string staff_id, string sms_name, string sms_passwd, string sms_url)
    {
        int result = 0;
        string sql = "insert into w_sms_set(staff_id, sms_name,sms_passwd,sms_url) values(?, ?,?,?)";
        du.ExecSQL(new string[] { sql }, 
            new object[][] { 
            new object[]{staff_id, sms_name,sms_passwd,sms_url}
            });
        return result;
    }

    /// <summary>
    /// Updates in place and returns 0. A staff without a w_sms_set row gets none from this call;
    /// InsertSmsSet creates it.
    /// </summary>
    public int UpdateSmsSet(string staff_id, string sms_name, string sms_passwd, string sms_url)
    {
        int result = 0;
        string sql = "update w_sms_set set sms_name=?,sms_passwd=?,sms_url=? where staff_id=?";
        du.ExecSQL(new string[] { sql }, 
            new object[][] { 
            new object[]{sms_name,sms_passwd,sms_url, staff_id}
            });
        return result;
    }    

   /// <summary>
    /// 商家回复用户评论内容
    /// </summary>
    public int UpdateCustomerComment(string id,string shopanswer)
    {
        // Overwrites shop_answer of the comment with this id; an earlier answer is lost. Returns
        // 0.
        int result = 0;
        string sql = "update  w_customer_comment set shop_answer =? where id=?" ;
        du.ExecSQL(new string[] { sql }, 
            new object[][] { 
            new object[]{shopanswer, id }            
            });
        return result;
    }

    /// <summary>
    /// Returns false when a comment already exists for this item and work id, and true otherwise,
    /// including when no row matches.
    /// </summary>
    public bool GetWcustomerComment(string workid ,string itemguid)
    {
        bool result = true;

        string chksql = @"select id,shop_guid,item_guid,item_name,customer_guid,customer_name,comment_date,comment_content,workguid from  w_customer_comment
where item_guid=? and workguid=? ";

        // Values go in SQL order, item_guid before workguid, which is the reverse of the parameter
        // order.
        DataSet ds = du.GetData("w_customer_comment", chksql, itemguid, workid);
        if (ds.Tables["w_customer_comment"].Rows.Count > 0)
        {
            string item_guid = Convert.ToString(ds.Tables["w_customer_comment"].Rows[0]["item_guid"]);
            // A matching row whose item_guid is empty does not count. DBNull also counts as empty,
            // since Convert.ToString turns DBNull into an empty string.
            if (item_guid.Length > 0)
            {
                result = false;
                    
            }
        }
        return result;
    }

    /// <summary>
    /// Inserts a comment with all ten columns in order. shop_answer can be filled now or later by
    /// UpdateCustomerComment. Returns 0.
    /// </summary>
    public int InsertCustomerCcomment(string id, string shop_guid, string item_guid, string item_name,
        string customer_guid, string customer_name, DateTime comment_date, string comment_content, string shop_answer,string workguid)
    {
        int result = 0;

      
            string sql = @"insert into w_customer_comment(id,shop_guid,item_guid,item_name,customer_guid,customer_name,comment_date,comment_content,shop_answer,workguid) values(?,?,?,?,?,?,?,?,?,?)";
            du.ExecSQL(new string[] { sql }, 
            new object[][] { 
            new object[]{id,shop_guid,item_guid,item_name,customer_guid,customer_name,comment_date,comment_content,shop_answer,workguid}
            });
      
        return result;
    }


    /// <summary>
    /// Reads ten keys from the Hashtable by name. A missing key yields null, because Hashtable
    /// returns null for absent keys, and that null is passed on as the value. Returns 0.
    /// </summary>
    public int InsertStore(Hashtable storeInfo)
    {
        int result = 0;
        string sql = @"insert into w_store(store_id,staff_id,store_name ,store_addr ,latitude,longitude,store_phone ,detail,orderno,manage_url)
                                     values(?,?, ?, ?, ?,?,?,?,?,?)";
        du.ExecSQL(sql, new object[] { storeInfo["store_id"], storeInfo["staff_id"], storeInfo["store_name"], storeInfo["store_addr"], storeInfo["latitude"], storeInfo["longitude"], storeInfo["store_phone"], storeInfo["detail"], storeInfo["orderno"], storeInfo["manage_url"] });
        return result;
    }

    /// <summary>
    /// The parameter is named staff_ids, but each element is matched against store_id. All deletes
    /// go in one call.
    /// </summary>
    public void DelStore(string[] staff_ids)
    {
        string sql = "delete from w_store where store_id=?";
        List<string> lstSql = new List<string>();
        List<object[]> lstParam = new List<object[]>();
        foreach (string staff_id in staff_ids)
        {
            lstSql.Add(sql);
            lstParam.Add(new object[] { staff_id });
        }
        du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
    }


    /// <summary>
    /// staff_id and manage_url are left as they were. store_id selects the row and is the last
    /// value.
    /// </summary>
    public void UpdateStore(Hashtable storeInfo)
    {
        string sql = "update w_store set store_name=?, store_addr=?, latitude=?, longitude=?, store_phone=? , detail=? , orderno=? where store_id=?";
        du.ExecSQL(sql, new object[] { storeInfo["store_name"], storeInfo["store_addr"], storeInfo["latitude"], storeInfo["longitude"], storeInfo["store_phone"], storeInfo["detail"], storeInfo["orderno"] ,storeInfo["store_id"] });
    }




  /// <summary>
  /// Returns null for a null or empty id without querying. It also returns null when the table is
  /// missing or has no rows; otherwise it returns the first row.
  /// </summary>
  public DataRow GetStoreByStoreId(String storeId)
  {
      if (String.IsNullOrEmpty(storeId))
      {
          return null;
      }
      String sql = @"select store_id,staff_id,store_name ,store_addr ,latitude,
                               longitude,store_phone ,detail   ,orderno,manage_url
                       from w_store 
                       where store_id=?";
      DataSet ds = du.GetData("w_store", sql, storeId);
      if (ds.Tables["w_store"] == null || ds.Tables["w_store"].Rows == null || ds.Tables["w_store"].Rows.Count == 0)
      {
          return null;
      }
      return ds.Tables["w_store"].Rows[0];
  }

  /// <summary>
  /// Values go staff id first to match the where clause, the reverse of the parameter order.
  /// </summary>
  public DataSet GetStoreByStoreNameAndStaffId(String storeName, String staffid)
  {
      DataSet ds = null;
      String sql = @"select store_id,staff_id,store_name ,store_addr ,latitude,
                               longitude,store_phone ,detail   ,orderno,manage_url
                       from w_store 
                       where staff_id=? and store_name =?";
      ds = du.GetData("w_store", sql, staffid, storeName);
      return ds;
  }


  /// <summary>
  /// Finds other stores of the same staff with this name while excluding storeid itself. A store
  /// saved under its own unchanged name therefore does not find itself.
  /// </summary>
  public DataSet GetRepeatStoreName(String storeName, String staffid, string storeid)
  {
      String sql = @"select store_id,staff_id,store_name ,store_addr ,latitude,
                               longitude,store_phone ,detail   ,orderno,manage_url
                       from w_store 
                       where staff_id=? and store_name =? and store_id !=?";
      DataSet ds = du.GetData("w_store", sql, staffid, storeName, storeid);
      return ds;
  }


  /// <summary>
  /// Pages a shop's stores by orderno. row_number is computed over the stores joined to the shop
  /// with this openid, and the outer where keeps rownumber (page-1)*pageSize+1 through
  /// page*pageSize. Page 3 with size 10 gives rows 21 to 30. Page 0 gives a range ending at 0,
  /// which selects nothing.
  /// </summary>
  public DataTable GetShopStore(string open_id, int page, int pageSize)
    {
        string sql = @"select * from(select row_number() over(order by orderno asc) as rownumber,store_id,w.staff_id,store_name ,store_addr  ,latitude,
                               longitude,store_phone ,detail   ,orderno,w.manage_url
                               FROM w_store w
                               join w_staff_shop ss on ss.staff_id = w.staff_id
                               where ss.shop_wechat_openid =?) as tb 
                           where rownumber between ? and ?";
        //分页
        DynamicUpdateSQLServer du = new DynamicUpdateSQLServer();
        // The local du declared just above shadows the field, so this query runs through a fresh
        // DynamicUpdateSQLServer.
        DataSet dsShop =  du.GetData("w_store", sql, open_id, (page - 1) * pageSize + 1, page * pageSize);
        return dsShop.Tables["w_store"];
    }

  /// <summary>
  /// Inserts one lottery row from six Hashtable keys and returns du.ExecSQL's result. The values
  /// are passed as separate arguments instead of an object array.
  /// </summary>
  public int InsertLottery(Hashtable lotteryInfo)
  {
      StringBuilder sbInsertLottery=new StringBuilder();
      sbInsertLottery.Append("INSERT INTO w_lottery (lottery_id,staff_id,lottery_type,starttime,endtime,period) VALUES(?,?,?,?,?,?)");
      return du.ExecSQL(sbInsertLottery.ToString(),
                                          lotteryInfo["lottery_id"],
                                          lotteryInfo["staff_id"],
                                          lotteryInfo["lottery_type"],
                                          lotteryInfo["starttime"],
                                          lotteryInfo["endtime"],
                                          lotteryInfo["period"]
                                          );
  }


  /// <summary>
  /// Changes type, time window and period of one lottery. lottery_id goes last to fill the where
  /// clause.
  /// </summary>
  public void UpdateLottery(Hashtable lotteryInfo)
  {
      string sql = "update w_lottery set lottery_type = ?,starttime= ? ,endtime = ?,period = ? where lottery_id=?";
      du.ExecSQL(sql, new object[] { 
          lotteryInfo["lottery_type"], 
          lotteryInfo["starttime"],
          lotteryInfo["endtime"], 
          lotteryInfo["period"], 
          lotteryInfo["lottery_id"] });
  }

  /// <summary>
  /// Deletes every prize of the lottery; the lottery row itself and its winners stay.
  /// </summary>
  public void DeletePrizeByLotteryId(string lotteryId)
  {
      string sql = "delete from w_lottery_prize where lottery_id=? ";
      du.ExecSQL(sql, new object[] { lotteryId});
  
  }

  /// <summary>
  /// Builds one insert per Hashtable, with sqls[i] paired to objs[i], and sends both arrays in one
  /// call. Returns du.ExecSQL's int array. An empty list sends zero statements.
  /// </summary>
  public int[] InsertPrizes(IList<Hashtable> storeInfos)
  {
      string[] sqls=new string[storeInfos.Count];
      object[][]objs=new object[storeInfos.Count][];
      for (int i = 0; i < storeInfos.Count; i++)
      {
          Hashtable info = storeInfos[i];
          sqls[i] = "INSERT INTO w_lottery_prize(prize_id,lottery_id,prize_name,prize_chance) VALUES(?,?,?,?)";
          objs[i] = new object[] {
                                          info["prize_id"],
                                          info["lottery_id"],
                                          info["prize_name"],
                                          info["prize_chance"],
                                          };
      }

      return du.ExecSQL(sqls, objs);
  }

    /// <summary>
    /// Deletes one prize by id and returns the count; winner rows pointing at it are not touched
    /// here.
    /// </summary>
    public int DeletePrizeItem(String prizeId)
    {
        String sql = @"DELETE FROM [w_lottery_prize] WHERE prize_id = ?";
        return du.ExecSQL(sql,prizeId);
    }

    /// <summary>
    /// Each id gets one SQL text holding three deletes separated by semicolons: prizes, then the
    /// lottery, then its winners. The value array therefore repeats the id three times, one per ?
    /// mark.
    /// </summary>
    public void DelLottery(string[] lottery_ids)
    {
        string sql = @"delete from w_lottery_prize where lottery_id=?;
                        delete from w_lottery where lottery_id=?;
                        delete from w_lottery_winner where lottery_id=?";
        List<string> lstSql = new List<string>();
        List<object[]> lstParam = new List<object[]>();
        foreach (string lottery_id in lottery_ids)
        {
            lstSql.Add(sql);
            lstParam.Add(new object[] { lottery_id, lottery_id, lottery_id });
        }
        du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
    }


    /// <summary>
    /// Lists a staff's winners that have a prize. The inner joins to lottery, prize and user leave
    /// out any winner missing one of those rows. CONVERT style 20 turns parttime and drawdate into
    /// text of the form yyyy-mm-dd hh:mi:ss.
    /// </summary>
    public DataSet GetWinnerList(string staffId)
    {

        string sql = @" select lw.winner_id,lw.lottery_id,lw.prize_id,CONVERT(varchar(100), lw.parttime, 20) as parttime , 
                      lw.user_openid, lw.carno,lw.isdraw,CONVERT(varchar(100),lw.drawdate, 20) as drawdate, wu.user_nick,lp.prize_name
                        from w_lottery_winner lw
                        join w_lottery l on l.lottery_id = lw.lottery_id
                        join w_lottery_prize lp on lp.prize_id = lw.prize_id
                        join w_wechat_user wu on wu.user_wechat_openid = lw.user_openid
                        where lw.prize_id is not null and l.staff_id=?";
        du.ExecSQL(sql, staffId);
        return du.GetData("w_winner", sql, staffId);
    }

    /// <summary>
    /// The left join to w_wechat_user keeps winners without a user row; their user_nick is null.
    /// Rows with a null prize_id are excluded.
    /// </summary>
    public DataSet GetWinnerListByLotteryId(string lotteryId)
    {

        string sql = @"select w.parttime,w.carno,u.user_nick
                        from w_lottery_winner w
                        left join w_wechat_user u on u.user_wechat_openid = w.user_openid
                        where w.lottery_id=? and w.prize_id is not null";
        du.ExecSQL(sql, lotteryId);
        return du.GetData("w_winner", sql, lotteryId);
    }
    /// <summary>
    /// Returns the lottery's prizes from lowest prize_chance upward, the same order
    /// GetMatchPrizeList searches. The result table is named w_winner.
    /// </summary>
    public DataSet GetPrizeListByLotteryId(string lotteryId)
    {

        string sql = @"select * from w_lottery_prize where lottery_id=? order by prize_chance asc";
        du.ExecSQL(sql, lotteryId);
        return du.GetData("w_winner", sql, lotteryId);
    }


    /// <summary>
    /// Marks a winner as collected: isdraw becomes 1 and drawdate is the web server's DateTime.Now,
    /// passed as a parameter.
    /// </summary>
    public void UpdateWinnerDraw(string winnerId)
    {
        string sql = @"update w_lottery_winner set isdraw=1 ,drawdate=? where winner_id=?";
        du.ExecSQL(sql, DateTime.Now, winnerId);
    }


    /// <summary>
    /// Finds the lottery running now for the shop with this openid, meaning starttime is at or
    /// before getdate() and endtime at or after it. With several running, top(1) with order by
    /// starttime asc picks the earliest start. select * returns lottery and shop columns together.
    /// </summary>
    public DataTable GetLastLottery(string toUserId)
    {

        string sql = @"select top(1) * from w_lottery lottery
                        join w_staff_shop staffShop
                        on lottery.staff_id = staffShop.staff_id
                        where staffShop.shop_wechat_openid =?
                        and lottery.starttime <= getdate() and lottery.endtime >= getdate() order by starttime asc";
        DataSet ds = du.GetData("w_lottery", sql, toUserId);
        DataTable dtLastLottery=ds.Tables["w_lottery"];
        return dtLastLottery;
    }


    /// <summary>
    /// Picks the prize with the smallest prize_chance that is still at least prizeChange. With
    /// prizes at 10, 30 and 100, a value of 25 picks 30 and a value of 100 picks 100. A value of
    /// 150 returns an empty table.
    /// </summary>
    public DataTable GetMatchPrizeList(string lotteryId, double prizeChange)
    {

        string sql = @"select top(1) prize_id, lottery_id, prize_name, prize_chance from w_lottery_prize where lottery_id = ? and prize_chance >=? order by prize_chance asc";
        DataSet ds = du.GetData("w_lottery_prize", sql, lotteryId,prizeChange);
        DataTable dt = ds.Tables["w_lottery_prize"];
        return dt;
    }

    /// <summary>
    /// Returns this user's rows for the lottery from w_lottery_winner, including rows with a null
    /// prize_id that the winner lists skip. The result table is named w_lottery_prize.
    /// </summary>
    public DataTable GetParticipationRecord(string openId, string lotteryId)
    {

        string sql = @"select winner_id, lottery_id, prize_id, parttime, user_openid, carno, isdraw, drawdate from w_lottery_winner where lottery_id=? and user_openid=?";
        DataSet ds = du.GetData("w_lottery_prize", sql, lotteryId, openId);
        DataTable dt = ds.Tables["w_lottery_prize"];
        return dt;
    }

    /// <summary>
    /// First matching prize row, or null when the id is unknown.
    /// </summary>
    public DataRow GetPrizeById(string prizeId)
    {
        string sql = @"select prize_id, lottery_id, prize_name, prize_chance from w_lottery_prize where prize_id = ?";
        DataSet ds = du.GetData("w_lottery_prize", sql, prizeId);
        DataTable dt=ds.Tables["w_lottery_prize"];
        if (dt.Rows.Count == 0)
        {
            return null;
        }
        return dt.Rows[0];
    }


    /// <summary>
    /// Inserts one participation row from eight Hashtable keys in the insert's column order.
    /// prize_id may be null; the winner lists filter those rows out with prize_id is not null.
    /// </summary>
    public int SaveParticipatedStratchInfo(Hashtable saveData)
    {

        string sql = @"insert into w_lottery_winner (winner_id, lottery_id, prize_id, parttime, user_openid, carno, isdraw, drawdate) values (?,?,?,?,?,?,?,?)";
        return du.ExecSQL(sql,
            saveData["winner_id"],
            saveData["lottery_id"],
            saveData["prize_id"],
            saveData["parttime"],
            saveData["user_openid"],
            saveData["carno"],
            saveData["isdraw"],
            saveData["drawdate"]);
    }

    /// <summary>
    /// 根据openId查找webUser信息
    /// </summary>
    public DataRow GetWebUserByOpenId(string openId)
    {
        // select * means the returned row carries every column of w_wechat_user. The method
        // returns the first row or null.
        string sql = @"select * from w_wechat_user where user_wechat_openid=?";
        DataSet ds = du.GetData("w_wechat_user", sql, openId);
        DataTable dtNewUser = ds.Tables["w_wechat_user"];
        if (dtNewUser.Rows.Count > 0)
        {
            return dtNewUser.Rows[0];
        }
        return null;
    }

    /// <summary>
    /// Looks the follower up by user_manage_guid instead of openid. Returns the first row or null.
    /// </summary>
    public DataRow GetWebUserUserManageGuid(string user_manage_guid)
    {
        string sql = @"select * from w_wechat_user where user_manage_guid=?";
        DataSet ds = du.GetData("w_wechat_user", sql, user_manage_guid);
        DataTable dtNewUser = ds.Tables["w_wechat_user"];
        if (dtNewUser.Rows.Count > 0)
        {
            return dtNewUser.Rows[0];
        }
        return null;
    }

    

    /// <summary>
    /// The parameter is matched against shop_guid. Returns the first shop row with all its columns,
    /// or null.
    /// </summary>
    public DataRow GetWebshopManageGuid(string w_staff_shopid)
    {
        string sql = @"select * from w_staff_shop where shop_guid=?";
        DataSet ds = du.GetData("w_staff_shop", sql, w_staff_shopid);
        DataTable dtNewUser = ds.Tables["w_staff_shop"];
        if (dtNewUser.Rows.Count > 0)
        {
            return dtNewUser.Rows[0];
        }
        return null;
    }
  
     /// <summary>
     /// Returns the shop row for the staff with every column, including those
     /// GetWStaffShopBystaffid leaves out, or null.
     /// </summary>
     public DataRow GetWebshopManagestaffid(string staff_id)
    {
        string sql = @"select * from w_staff_shop where staff_id=?";
        DataSet ds = du.GetData("w_staff_shop", sql, staff_id);
        DataTable dtNewUser = ds.Tables["w_staff_shop"];
        if (dtNewUser.Rows.Count > 0)
        {
            return dtNewUser.Rows[0];
        }
        return null;
    }








     /// <summary>
     /// Returns the shop that owns this WeChat appid, with all its columns, or null.
     /// </summary>
     public DataRow GetWebshopManageappid(string appid)
     {
         string sql = @"select * from w_staff_shop where appid=?";
         DataSet ds = du.GetData("w_staff_shop", sql, appid);
         DataTable dtNewUser = ds.Tables["w_staff_shop"];
         if (dtNewUser.Rows.Count > 0)
         {
             return dtNewUser.Rows[0];
         }
         return null;
     }


   
  //企业黄页
    public void InsertCompany(Hashtable companyInfo)
    {
        // readcount and supportcount start at 0 here. AddReadCount and AddLikeCount later add 1 to
        // them.
        string sql = @"insert into w_memcompany(memcompany_id   ,staff_id   ,memcompany_name  ,memcompany_addr  ,
                                                 latitude ,longitude  ,memcompany_phone  ,readcount  ,supportcount   ,manage_url  ,detail)
                         values(?,?, ?, ?, ?,?,?,?,?,?,?)";
        du.ExecSQL(sql, new object[] {
            companyInfo["memcompany_id"],
            companyInfo["staff_id"],
            companyInfo["memcompany_name"],
            companyInfo["memcompany_addr"],
            companyInfo["latitude"],
            companyInfo["longitude"],
            companyInfo["memcompany_phone"],
            0,
            0,
            companyInfo["manage_url"],
            companyInfo["detail"]});
    }
    /// <summary>
    /// One delete per company id, all sent in a single call. An empty array sends empty arrays.
    /// </summary>
    public void DelCompany(string[] company_ids)
    {
        string sql = "delete from w_memcompany where memcompany_id=?";
        List<string> lstSql = new List<string>();
        List<object[]> lstParam = new List<object[]>();
        foreach (string company_id in company_ids)
        {
            lstSql.Add(sql);
            lstParam.Add(new object[] { company_id });
        }
        du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
    }

    /// <summary>
    /// An edit leaves staff_id, readcount and supportcount unchanged. memcompany_id selects the row
    /// and is the last value.
    /// </summary>
    public void UpdateCompany(Hashtable companyInfo )
    {
        string sql = "update w_memcompany set memcompany_name=?, memcompany_addr=?, latitude=?, longitude=?, memcompany_phone=?, manage_url=? , detail=?  where memcompany_id=?";
        du.ExecSQL(sql, new object[] { 
            companyInfo["memcompany_name"],
            companyInfo["memcompany_addr"],
            companyInfo["latitude"],
            companyInfo["longitude"],
            companyInfo["memcompany_phone"],
            companyInfo["manage_url"],
            companyInfo["detail"],
            companyInfo["memcompany_id"] 
        });
    }

    /// <summary>
    /// Returns the company only when it belongs to the given staff. The result table is named
    /// company.
    /// </summary>
    public DataSet GetCompanyByStaffIdAndCompanyId(string staffId,string companyId)
    {
        string sql = @"select * from w_memcompany w 
                                where w.staff_id =? and w.memcompany_id= ? ";

        du.ExecSQL(sql, staffId,companyId);
        return du.GetData("company", sql, staffId,companyId);
    }

    /// <summary>
    /// Uses a local DynamicUpdateSQLServer named du instead of the field, and names the result
    /// w_company. Returns the first row or null.
    /// </summary>
    public DataRow GetMemCompanyDetail(string memCompId)
    {
        string sql = @"SELECT m.*
                           FROM w_memcompany m
                           where memcompany_id=? ";
        DynamicUpdateSQLServer du = new DynamicUpdateSQLServer();
        DataSet dsMemCompany = du.GetData("w_company", sql, memCompId);
        DataTable dt= dsMemCompany.Tables["w_company"];

        if(dt.Rows.Count > 0)
        {
            return dt.Rows[0];
        }

        return null;   
    }

    /// <summary>
    /// The increment happens inside the update, so no read is needed first. A readcount holding
    /// null stays null, since null + 1 is null in SQL.
    /// </summary>
    public int AddReadCount(string memComId)
    {
        string sql = @"UPDATE w_memcompany SET readcount =(readcount + 1) where memcompany_id=?";
        return du.ExecSQL(sql, memComId);
    }

    /// <summary>
    /// Same in-place increment for supportcount; returns the count, which is 0 for an unknown id.
    /// </summary>
    public int AddLikeCount(string memComId)
    {
        string sql = @"UPDATE w_memcompany SET supportcount =(supportcount + 1) where memcompany_id=?";
        return du.ExecSQL(sql, memComId);
    }


    /// <summary>
    /// Searches name or detail for queryStr anywhere in the text and pages the results by
    /// readcount, most-read first. 'car' becomes '%car%', and a null queryStr appends nothing,
    /// giving '%%'. % or _ inside queryStr keep their LIKE meaning. Page 2 of size 10 returns rows
    /// 11 to 20.
    /// </summary>
    public DataTable QueryMemCompany(string queryStr,int page, int pageSize)
    {
        string sql = @" select * from(select row_number() over(order by readcount desc) as rownumber, * from w_memcompany where memcompany_name like ? or detail like ?) as tb 
                           where rownumber between ? and ?";
        //分页
        StringBuilder sbParam = new StringBuilder();
        sbParam.Append("%");
        sbParam.Append(queryStr);
        sbParam.Append("%");

        DataSet ds = du.GetData("w_memcompany", sql, sbParam.ToString(), sbParam.ToString(),(page - 1) * pageSize + 1, page * pageSize);

        return ds.Tables["w_memcompany"];
    }


    /************e卡通2.0版本***********************************/
    /// <summary>
    /// 记录车辆使用流水明细
    /// </summary>
    public void InsertWechatAccount(Hashtable accountInfo)
    {
        // Adds one expense row for a WeChat user. expandtype holds the two-digit code that
        // getAccountByType turns into a name.
        string sql = @"insert into w_wechat_account ([account_id] ,[open_id],[expanddate] ,[expandtype] ,[total])
                                          values   (?, ?,?,?,?)";
        du.ExecSQL(sql, new object[] { 
            accountInfo["account_id"],
            accountInfo["open_id"],
            accountInfo["expanddate"],
            accountInfo["expandtype"],
            accountInfo["total"]
        });


    }


    /// <summary>
    /// ac_05统计接口
    /// </summary>
    /// <param name="date">年月</param>
    /// <param name="open_id">微信唯一标识</param>
    public DataTable getAccountByType(string date, string open_id)
    {
        // Sums total per expandtype for one user and one month. convert(char(7), expanddate, 20)
        // yields text shaped 'yyyy-mm', so date must be passed in exactly that form. Codes outside
        // the case list get a null expandtypename but still get their sum.
        string sql = @"select expandtype, case expandtype
                               when '01' then '洗车费'
                               when '02' then '维修费'
                               when '03' then '保养费'
                               when '04' then '加油'
                               when '05' then '通行费'
                               when '06' then '停车费'
                               when '07' then '违章'
                               when '08' then '保险费'
                               when '09' then '年检费'
                               when '10' then '车船费'
                               when '99' then '其它'
                               end as expandtypename,SUM(total) as total
                    from w_wechat_account 
                    where convert(char(7),expanddate,20) = ? and open_id = ? group by expandtype  ";

        // The result is read back from the table name w_account.
        DataSet ds = du.GetData("w_account", sql, date, open_id);
        return ds.Tables["w_account"];


    }

    /// <summary>
    /// ac_08统计接口
    /// </summary>
    /// <param name="year">年份</param>
    /// <param name="open_id">微信唯一标识</param>
    public DataTable GetAccountByYear(string year, string open_id)
    {
        // Datename(year, ...) gives the year as text, so year is compared as a four-digit string.
        // Totals are grouped by Datename(month, ...), the month's name, which follows the server's
        // language setting. The rows come back in no set order.
        string sql = @" select mon,sum(total) as total
                        from( select   Datename(month,expanddate) as mon,total 
                              from w_wechat_account
                              where Datename(year,expanddate)= ? and open_id =?)list
                        group by list.mon";

        DataSet ds = du.GetData("w_account", sql, year, open_id);
        return ds.Tables["w_account"];


    }

  

    /// <summary>
    /// 获取用户的简单资料
    /// </summary>
    public CommonJsonModel GetUserInfo(string appid, string appsecret, string openid)
    {
        // Gets a token from WeiXin.GetAccessToken for this appid and secret, then calls the WeChat
        // user/info endpoint with the token and the openid. The lang value is fixed to zh_CN.
        string token = WeiXin.GetAccessToken(appid, appsecret);
        //    access_token 调用接口凭证

        //openid 普通用户的标识，对当前公众号唯一



        string url = "https://api.weixin.qq.com/cgi-bin/user/info?access_token={0}&openid={1}&lang=zh_CN";
        url = string.Format(url, token, openid);
        HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
        request.Method = "get";

        String Html = "";
        // GetResponse throws WebException on a failed request or error status, so such a reply
        // never reaches CommonJsonModel. A normal body is read whole as UTF-8.
        using (HttpWebResponse WebResponse = request.GetResponse() as HttpWebResponse)
        using (StreamReader sr = new StreamReader(WebResponse.GetResponseStream(), Encoding.UTF8))
        {
            Html = sr.ReadToEnd();
        }

        // Whatever JSON came back, an error object included, is wrapped unchanged; callers read
        // fields through the model.
        CommonJsonModel model = new CommonJsonModel(Html);

        return model;

    }

    /// <summary>
    /// Stores one payment record. The eleven values follow the column order, and du.ExecSQL's count
    /// is returned.
    /// </summary>
    public int SaveUserOrder(string shop_order_id,string appid,string openid, string transaction_id,string out_trade_no, int cash_fee,
        string trade_type, string is_subscribe, DateTime time_end, string result_code,string shop_guid)
    {
        string sql = @"insert into  w_wechat_user_order(shop_order_id,appid,openid,transaction_id,out_trade_no,cash_fee,trade_type,is_subscribe,time_end,result_code,shop_guid) values(?, ?, ?,?, ?, ?,?, ?, ?,?, ?)";

        return du.ExecSQL(sql, new object[] { 
            shop_order_id,
            appid,
            openid,
            transaction_id,
            out_trade_no,
            cash_fee,
            trade_type,
            is_subscribe,
            time_end,
            result_code,
            shop_guid
        });
    }

    /// <summary>
    /// An order is found only by shop_order_id and shop_guid together. Returns the first row or
    /// null.
    /// </summary>
    public DataRow GetUserOrder(string order_id, string shop_guid)
    {
        string sql = @"select * from w_wechat_user_order where shop_order_id=? and shop_guid=?";
        DataSet ds = du.GetData("w_wechat_user_order", sql, order_id, shop_guid);
        DataTable dt = ds.Tables["w_wechat_user_order"];
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0];
        }
        return null;
    }

    /// <summary>
    /// Same request as GetUserInfo, but the caller supplies the access token instead of appid and
    /// appsecret.
    /// </summary>
    public CommonJsonModel UpdateuserInfo(string token, string openid)
    {
        //    access_token 调用接口凭证

        //openid 普通用户的标识，对当前公众号唯一



        string url = "https://api.weixin.qq.com/cgi-bin/user/info?access_token={0}&openid={1}&lang=zh_CN";
        url = string.Format(url, token, openid);
        HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
        request.Method = "get";

        String Html = "";
        using (HttpWebResponse WebResponse = request.GetResponse() as HttpWebResponse)
        using (StreamReader sr = new StreamReader(WebResponse.GetResponseStream(), Encoding.UTF8))
        {
            Html = sr.ReadToEnd();
        }

        CommonJsonModel model = new CommonJsonModel(Html);

        return model;


    }

    /// <summary>
    /// Requests a token with grant_type client_credential and returns the access_token value from
    /// the JSON reply. This reply is decoded with Encoding.Default, while the two user/info calls
    /// use UTF-8.
    /// </summary>
    public string GetAccess_token(string appid, string appsecret)
    {
        string url = "https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid={0}&secret={1}";
        url = string.Format(url, appid, appsecret);
        HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
        request.Method = "get";

        String Html = "";
        using (HttpWebResponse WebResponse = request.GetResponse() as HttpWebResponse)
        using (StreamReader sr = new StreamReader(WebResponse.GetResponseStream(), Encoding.Default))
        {
            Html = sr.ReadToEnd();
        }

        CommonJsonModel model = new CommonJsonModel(Html);

        return model.GetValue("access_token");
    }

    /// <summary>
    /// Deletes the follower row by openid and returns the count.
    /// </summary>
    public int deletewWechatUser(string user_wechat_openid)
    {
        string sql = @"delete w_wechat_user where user_wechat_openid=?";

        return du.ExecSQL(sql, new object[] { user_wechat_openid});
    }

    /// <summary>
    /// Refreshes the profile fields, user_ownguid and time_stamp of an existing follower.
    /// atten_date, shop_wechat_openid and user_manage_guid are kept. An unknown openid changes
    /// nothing.
    /// </summary>
    public void UpdateWechatUser(string user_nick, string user_head_image, string user_sex,
        string user_country, string user_province, string user_city,string user_wechat_openid,string user_ownguid)
    {
        string sql = "update w_wechat_user set user_nick=?,user_head_image=?,user_sex=?,user_country=?,user_province=?,user_city=?,user_ownguid=?,time_stamp=? where user_wechat_openid=?";
        du.ExecSQL(sql, new object[] { user_nick, user_head_image, user_sex, user_country, user_province, user_city,user_ownguid, UtilHelper.GetUnixTimeStamp(),user_wechat_openid });
    }
    /// <summary>
    /// Pages comments through prcPageResult. It receives Page, the column list *, the filter text,
    /// 'comment_date', the numbers 1 and 20, and the select joining w_wechat_user a with
    /// w_customer_comment b, in that order. The result table is named w_wechat_user.
    /// </summary>
    public DataSet GetCustomerComment(string toopenid,int Page)
    {
        String sql = @"exec prcPageResult  ?,?,?,?,?,?,?";

        // The openid is written into the filter as a quoted literal, so each single quote is
        // doubled: ab'c becomes ab''c. A null openid becomes an empty literal.
        String filter = "a.user_manage_guid=b.customer_guid and a.shop_wechat_openid='" + (toopenid ?? "").Replace("'", "''") + "'";
        //分页
        DataSet ds = du.GetData("w_wechat_user", sql, Page, "*", filter, "comment_date", 1, 20, "select * from w_wechat_user as a,w_customer_comment as b" );
        return ds;
    }

    /// <summary>
    /// Same call as the other overload, with an extra b.item_guid condition whose quotes are
    /// doubled the same way.
    /// </summary>
    public DataSet GetCustomerComment(string toopenid, string ItemID, int Page)
    {
        String sql = @"exec prcPageResult  ?,?,?,?,?,?,?";

        String filter = "a.user_manage_guid=b.customer_guid and a.shop_wechat_openid='" + (toopenid ?? "").Replace("'", "''") + "' and b.item_guid='" + (ItemID ?? "").Replace("'", "''") + "'";
        //分页
         DataSet ds = du.GetData("w_wechat_user", sql, Page, "*", filter, "comment_date", 1, 20, "select * from w_wechat_user as a,w_customer_comment as b");
        return ds;
    }

    /// <summary>
    /// 点赞数加1
    /// </summary>
    public int UpdateCustomerCommentpraise(string itemID)
    {
        int result = 0;
        // Adds 1 inside the update itself. A praise column holding null stays null, since null + 1
        // is null in SQL.
        string sql = "update w_customer_comment set praise=praise+1 where id=?";
        result = du.ExecSQL(sql, new object[] { itemID });
        return result;
    }

    public void GetUserByManageurl(string manage_url)
    {
    }

    /// <summary>
    /// Inserts one distribution row from five Hashtable keys in column order.
    /// </summary>
    public void InsertDistribution(Hashtable distribution)
    {
        string sql = @"INSERT INTO [dbo].[w_wechat_distribution] 
                            ([distribution_id] 
                            ,[user_wechat_openid]
                            ,[user_superior_openid]
                            ,[appid]
                            ,[ticket]) 
                            VALUES  
                            (?,?,?,?,?)";
        this.du.ExecSQL(sql, new object[] {
                        distribution["distribution_id"] ,
                        distribution["user_wechat_openid"] ,
                        distribution["user_superior_openid"],
                        distribution["appid"],
                        distribution["ticket"]});
    }

    /// <summary>
    /// Only user_wechat_openid changes; distribution_id selects the row.
    /// </summary>
    public void UpdateDistribution(Hashtable distribution)
    {
        string sql = @"update  w_wechat_distribution set user_wechat_openid=? where distribution_id=? ";
        this.du.ExecSQL(sql, new object[] { distribution["user_wechat_openid"], distribution["distribution_id"] });
    }

    /// <summary>
    /// 通过传递进来的openid，查找对应的数据库
    /// </summary>
    public DataRow GetSuperiorOpenIDDistribution(string user_superior_openid,string appid)
    {
        // Returns the first distribution row matching both the superior openid and the appid, or
        // null.
        string sql = "select [distribution_id] ,[user_wechat_openid]   ,[user_superior_openid]  ,[appid] ,[ticket] from w_wechat_distribution where user_superior_openid=? and appid=? ";
        DataSet ds = this.du.GetData("w_wechat_distribution",sql,user_superior_openid,appid);
        DataTable dtNewUser = ds.Tables["w_wechat_distribution"];
        if (dtNewUser.Rows.Count > 0)
        {
            return dtNewUser.Rows[0];
        }
        return null;
    }

    /// <summary>
    /// 通过用户自己的openid，查找对应的数据库
    /// </summary>
    public DataRow GetUserOpenIDDistribution(string user_wechat_openid, string appid)
    {
        // Same lookup keyed on the user's own openid plus appid. Returns the first row or null.
        string sql = "select [distribution_id] ,[user_wechat_openid]   ,[user_superior_openid]  ,[appid] ,[ticket] from w_wechat_distribution where [user_wechat_openid]=? and appid=? ";
        DataSet ds = this.du.GetData("w_wechat_distribution", sql, user_wechat_openid, appid);
        DataTable dtNewUser = ds.Tables["w_wechat_distribution"];
        if (dtNewUser.Rows.Count > 0)
        {
            return dtNewUser.Rows[0];
        }
        return null;
    }


    /// <summary>
    /// Despite the method name, the row goes into w_wechat_user_visitlog. The sixteen values are in
    /// column order, with msg_replytype passed as a byte and time_stamp as an unsigned int.
    /// </summary>
    public int insertw_wechat_user_message(string msgid, string user_wechat_openid, string shop_wechat_openid, string msg_workID, DateTime msg_date, string msg_type, string msg_title, string msg_content,
        string msg_customerName, string msg_carNumbers, string msg_userID,string push_data, string msg_shopid,string msg_own_shopid, byte msg_replytype, uint time_stamp)
    {
        string sql = @"insert into w_wechat_user_visitlog(msgid, user_wechat_openid, shop_wechat_openid,  msg_workID, msg_date,  msg_type,  msg_title , msg_content,  msg_customerName,  msg_carNumbers,
        msg_userID, push_data,msg_shopid,msg_own_shopid, msg_replytype,time_stamp)
                                     values(?,?, ?, ?, ?,?,?,?,?,?,?,?,?,? ,?,?)";

        return du.ExecSQL(sql, msgid, user_wechat_openid, shop_wechat_openid, msg_workID, msg_date, msg_type, msg_title, msg_content, msg_customerName, msg_carNumbers
        , msg_userID, push_data,msg_shopid,msg_own_shopid, msg_replytype, time_stamp);

    }

    /// <summary>
    /// Keeps one binding row per user_id: the delete by user_id runs before the insert in the same
    /// call. Returns 0.
    /// </summary>
    public int inserOnBanduser(String bind_id, String user_id, String shop_id, String app_id, String userName, String channel_id, String request_Id,String ownshopid)
    {
        string sql = @"delete  wx_baid_user  where user_id=? ";
        string sql1 = @"insert into wx_baid_user(bind_id, user_id, shop_id,  app_id, userName,  channel_id,  request_Id,own_shop_id)
                                     values(?,?, ?, ?, ?,?,? ,?)";
        du.ExecSQL(new string[] { sql, sql1 },
        new object[][] { 
            new object[] { user_id },
           new object[]{bind_id,user_id,shop_id,app_id,userName,channel_id,request_Id,ownshopid}
        });

        return 0;
    }

    /// <summary>
    /// Creates a card across four tables in one du.ExecSQL call: base info, date rules, a sku row
    /// with quantity 0, and a row in the table for its card_type. A card_type outside the five
    /// cases writes nothing and still returns 0. A null card_type throws from ToString.
    /// </summary>
    public int InsertCard(Hashtable cardInfo)
    {
        int result = 0;
        string sqlcard = @"insert into w_card_base_info(card_id,pro_id,card_type,logo_url,local_card_img,code_type ,title,sub_title,staff_id,color ,notice,description,get_limit,use_limit,use_custom_code,bind_openid,can_share,can_give_friend,custom_url_name,
             custom_url,custom_url_sub_title,promotion_url_name,promotion_url,source)
                                     values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
        string sqldateinfo = @"insert into w_card_date_info(card_id,type,
            begin_timestamp,end_timestamp,fixed_term,fixed_begin_term)
                                     values(?,?,?,?,?,?)";

        string sqlsku = @"insert into w_card_sku(card_id,quantity)
                                     values(?,?)";
        string sqlcardtype=string.Empty;
        switch (cardInfo["card_type"].ToString())
        {
            case "GENERAL_COUPON":
                sqlcardtype = @"insert into w_card_general_coupon(card_id,card_type,default_detail,money)
                                     values(?,?,?,?)";
                // The four value arrays line up with sqlcard, sqldateinfo, sqlsku and sqlcardtype.
                // The base and date arrays are identical in every case; only the last one differs.
                du.ExecSQL(new string[] { sqlcard, sqldateinfo, sqlsku, sqlcardtype }, new object[][] { 
                                new object[]{cardInfo["card_id"], cardInfo["pro_id"],cardInfo["card_type"],cardInfo["logo_url"],cardInfo["local_card_img"],cardInfo["code_type"],cardInfo["title"],cardInfo["sub_title"],cardInfo["staff_id"],
                                    cardInfo["color"],cardInfo["notice"],cardInfo["description"],cardInfo["get_limit"],cardInfo["use_limit"],cardInfo["use_custom_code"],
                                    cardInfo["bind_openid"],cardInfo["can_share"],cardInfo["can_give_friend"],cardInfo["custom_url_name"],cardInfo["custom_url"],
                                    cardInfo["custom_url_sub_title"],cardInfo["promotion_url_name"],cardInfo["promotion_url"],cardInfo["source"]},
                                new object[]{cardInfo["card_id"],cardInfo["type"],cardInfo["begin_timestamp"],cardInfo["end_timestamp"],cardInfo["fixed_term"],
                                    cardInfo["fixed_begin_term"]},
                                new object[]{cardInfo["card_id"],0},
                                new object[]{cardInfo["card_id"], cardInfo["card_type"],cardInfo["default_detail"],cardInfo["money"]}
                });
                break;
            case "DISCOUNT"://折扣券
                // The stored value is the percentage taken off. A discount of 0.85 gives (1 -
                // 0.85) * 100 = 15. Convert.ToInt32 rounds halves to even, so 0.875 gives 12.5 and
                // stores 12.
                int discount = Convert.ToInt32((1 - Convert.ToDecimal(cardInfo["discount"])) * 100);
                sqlcardtype = @"insert into w_card_discount(card_id,discount)
                                     values(?,?)";
                du.ExecSQL(new string[] { sqlcard, sqldateinfo, sqlsku, sqlcardtype }, new object[][] { 
                                new object[]{cardInfo["card_id"], cardInfo["pro_id"],cardInfo["card_type"],cardInfo["logo_url"],cardInfo["local_card_img"],cardInfo["code_type"],cardInfo["title"],cardInfo["sub_title"],cardInfo["staff_id"],
                                    cardInfo["color"],cardInfo["notice"],cardInfo["description"],cardInfo["get_limit"],cardInfo["use_limit"],cardInfo["use_custom_code"],
                                    cardInfo["bind_openid"],cardInfo["can_share"],cardInfo["can_give_friend"],cardInfo["custom_url_name"],cardInfo["custom_url"],
                                    cardInfo["custom_url_sub_title"],cardInfo["promotion_url_name"],cardInfo["promotion_url"],cardInfo["source"]},
                                new object[]{cardInfo["card_id"],cardInfo["type"],cardInfo["begin_timestamp"],cardInfo["end_timestamp"],cardInfo["fixed_term"],
                                    cardInfo["fixed_begin_term"]},
                                new object[]{cardInfo["card_id"],0},
                                new object[]{cardInfo["card_id"] ,discount}
                });
                break;
            case "GIFT":
                sqlcardtype = @"insert into w_card_gift(card_id,gift)
                                     values(?,?)";
                du.ExecSQL(new string[] { sqlcard, sqldateinfo, sqlsku,sqlcardtype }, new object[][] { 
                                new object[]{cardInfo["card_id"], cardInfo["pro_id"],cardInfo["card_type"],cardInfo["logo_url"],cardInfo["local_card_img"],cardInfo["code_type"],cardInfo["title"],cardInfo["sub_title"],cardInfo["staff_id"],
                                    cardInfo["color"],cardInfo["notice"],cardInfo["description"],cardInfo["get_limit"],cardInfo["use_limit"],cardInfo["use_custom_code"],
                                    cardInfo["bind_openid"],cardInfo["can_share"],cardInfo["can_give_friend"],cardInfo["custom_url_name"],cardInfo["custom_url"],
                                    cardInfo["custom_url_sub_title"],cardInfo["promotion_url_name"],cardInfo["promotion_url"],cardInfo["source"]},
                                new object[]{cardInfo["card_id"],cardInfo["type"],cardInfo["begin_timestamp"],cardInfo["end_timestamp"],cardInfo["fixed_term"],
                                    cardInfo["fixed_begin_term"]},
                                new object[]{cardInfo["card_id"],0},
                                new object[]{cardInfo["card_id"] ,cardInfo["gift"]}
                });
                break;
            case "GROUPON"://优惠券
                sqlcardtype = @"insert into w_card_groupon(card_id,deal_detail)
                                     values(?,?)";
                du.ExecSQL(new string[] { sqlcard, sqldateinfo, sqlsku, sqlcardtype }, new object[][] { 
                                new object[]{cardInfo["card_id"], cardInfo["pro_id"],cardInfo["card_type"],cardInfo["logo_url"],cardInfo["local_card_img"],cardInfo["code_type"],cardInfo["title"],cardInfo["sub_title"],cardInfo["staff_id"],
                                    cardInfo["color"],cardInfo["notice"],cardInfo["description"],cardInfo["get_limit"],cardInfo["use_limit"],cardInfo["use_custom_code"],
                                    cardInfo["bind_openid"],cardInfo["can_share"],cardInfo["can_give_friend"],cardInfo["custom_url_name"],cardInfo["custom_url"],
                                    cardInfo["custom_url_sub_title"],cardInfo["promotion_url_name"],cardInfo["promotion_url"],cardInfo["source"]},
                                new object[]{cardInfo["card_id"],cardInfo["type"],cardInfo["begin_timestamp"],cardInfo["end_timestamp"],cardInfo["fixed_term"],
                                    cardInfo["fixed_begin_term"]},
                                new object[]{cardInfo["card_id"],0},
                                new object[]{cardInfo["card_id"] ,cardInfo["deal_detail"]}
                });
                break;
            case "CASH":
                // Cash cards store least_cost and reduce_cost from the Hashtable exactly as given,
                // without conversion.
                sqlcardtype = @"insert into w_card_cash(card_id,least_cost,reduce_cost)
                                     values(?,?,?)";
                du.ExecSQL(new string[] { sqlcard, sqldateinfo, sqlsku, sqlcardtype }, new object[][] { 
                                new object[]{cardInfo["card_id"], cardInfo["pro_id"],cardInfo["card_type"],cardInfo["logo_url"],cardInfo["local_card_img"],cardInfo["code_type"],cardInfo["title"],cardInfo["sub_title"],cardInfo["staff_id"],
                                    cardInfo["color"],cardInfo["notice"],cardInfo["description"],cardInfo["get_limit"],cardInfo["use_limit"],cardInfo["use_custom_code"],
                                    cardInfo["bind_openid"],cardInfo["can_share"],cardInfo["can_give_friend"],cardInfo["custom_url_name"],cardInfo["custom_url"],
                                    cardInfo["custom_url_sub_title"],cardInfo["promotion_url_name"],cardInfo["promotion_url"],cardInfo["source"]},
                                new object[]{cardInfo["card_id"],cardInfo["type"],cardInfo["begin_timestamp"],cardInfo["end_timestamp"],cardInfo["fixed_term"],
                                    cardInfo["fixed_begin_term"]},
                                new object[]{cardInfo["card_id"],0},
                                new object[]{cardInfo["card_id"] ,cardInfo["least_cost"],cardInfo["reduce_cost"]}
                });
                break;            
        }
        return result;
    }

    /// <summary>
    /// Updates the base fields, get_limit and status, plus the date rule's type and fixed terms.
    /// Code type, use limits, begin and end timestamps and the sku are left as they are.
    /// </summary>
    public void UpdateCard(Hashtable cardinfo)
    {
        string sqlcard = "update w_card_base_info set card_type=?, logo_url=?,local_card_img=?, title=?, sub_title=?, color=? , get_limit=?,status=? where card_id=?";
        string sqlcarddateInfo = "update w_card_date_info set type=? , fixed_term=?, fixed_begin_term=? where card_id=?";
        du.ExecSQL(new string []{sqlcard ,sqlcarddateInfo }, new object[][] { 
                                new object[]{cardinfo["card_type"],cardinfo["logo_url"],cardinfo["local_card_img"],cardinfo["title"],cardinfo["sub_title"],cardinfo["color"],cardinfo["get_limit"], cardinfo["status"],cardinfo["card_id"] },
                                new object[]{cardinfo["type"],cardinfo["fixed_term"],cardinfo["fixed_begin_term"],cardinfo["card_id"]}
                });
    }


    public string GetCardTableByCard(string strCardID)
    {
        string strCardTable = string.Empty;
        // Derives the card's detail table from its type. card_type GENERAL_COUPON gives
        // w_card_general_coupon, the same table InsertCard writes for that type. An unknown
        // card_id gives just w_card_.
        strCardTable = "w_card_" + GetFieldByWhere("card_type", "w_card_base_info", "card_id", strCardID);

        return strCardTable.ToLower();
    }

    /// <summary>
    /// Records a generated code and takes one unit of stock in the same call: the insert is
    /// followed by quantity - 1 on w_card_sku. ticket, url and show_qrcode_url go through ToString,
    /// so a missing key throws NullReferenceException. expire_seconds and outer_id go through
    /// Convert, which turns null into 0.
    /// </summary>
    public int CreateCodeTicket(Hashtable htCodeTicket)
    {
        int result = 0;
        string sql = @"insert into w_card_code(code,card_id,action_name,ticket,expire_seconds,url,show_qrcode_url,is_unique_code,outer_id)
                                     values(?,?,?,?,?,?,?,?,?)";
        string sqlsks = "update w_card_sku set quantity=quantity-1 where card_id=?";
        du.ExecSQL(new string[] { sql,sqlsks }, new object[][] { 
                                new object[] { 
                                htCodeTicket["code"],
                                htCodeTicket["card_id"],
                                htCodeTicket["action_name"], 
                                htCodeTicket["ticket"].ToString(),
                                Convert.ToInt64(htCodeTicket["expire_seconds"]),
                                htCodeTicket["url"].ToString(),
                                htCodeTicket["show_qrcode_url"].ToString(),
                                htCodeTicket["is_unique_code"],
                                Convert.ToInt32(htCodeTicket["outer_id"])},
                                    new object[] { htCodeTicket["card_id"]}
                });
        return result;
    }

    /// <summary>
    /// Inserts one code with only code and card_id supplied, through the array form of du.ExecSQL.
    /// The sku quantity is not changed.
    /// </summary>
    public void CreateCode(string codeID, string strCardID)
    {
        string sql = @"insert into w_card_code(code,card_id)
                                     values(?,?)";
        List<string> lstSql = new List<string>();
        List<object[]> lstParam = new List<object[]>();
        lstSql.Add(sql);
        lstParam.Add(new object[]{ codeID,strCardID});

        du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());


    }
    /// <summary>
    /// 切始化卡片代码
    /// </summary>
    public void CreateCode(string[] code_ids, string strCardID)
    {
        string sql = @"insert into w_card_code(code,card_id)
                                     values(?,?)";
        List<string> lstSql = new List<string>();
        List<object[]> lstParam = new List<object[]>();

        foreach (string code_id in code_ids)
        {

            // Skips any code already in w_card_code, checked through a new DAL with the COUNT
            // overload of GetFieldByWhere. The check reads the table before anything is inserted,
            // so a code repeated within code_ids is queued twice. With codes A and B where A is
            // already stored, only B is inserted.
            if (!new DAL().GetFieldByWhere("w_card_code", "code", code_id))
            {
                lstSql.Add(sql);
                lstParam.Add(new object[] { code_id, strCardID });
            }
        }
        
        // All queued inserts go in one call; when every code already exists, empty arrays are
        // passed.
        du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
    }

    /// <summary>
    /// Inserts a code row with the user fields filled and no stock change. user_card_status and
    /// outer_id pass through Convert.ToInt32, so null becomes 0.
    /// </summary>
    public int EditCode(Hashtable htCodeTicket)
    {
        int result = 0;
        string sql = @"insert into w_card_code(code,card_id,action_name,ticket,expire_seconds,url,show_qrcode_url,is_unique_code,outer_id,openid,begin_time,end_time,user_card_status)
                                     values(?,?,?,?,?,?,?,?,?,?,?,?,?)";
        du.ExecSQL(new string[] { sql }, new object[][] { 
                                new object[] { 
                                htCodeTicket["code"],
                                htCodeTicket["card_id"],
                                htCodeTicket["action_name"], 
                                htCodeTicket["ticket"].ToString(),
                                Convert.ToInt64(htCodeTicket["expire_seconds"]),
                                htCodeTicket["url"].ToString(),
                                htCodeTicket["show_qrcode_url"].ToString(),
                                htCodeTicket["is_unique_code"],
                                Convert.ToInt32(htCodeTicket["outer_id"]),
                                htCodeTicket["openid"],
                                htCodeTicket["begin_time"],
                                htCodeTicket["end_time"],
                                Convert.ToInt32( htCodeTicket["user_card_status"])}
                });
        return result;
    }

  /// <summary>
  /// Finds other cards of the same staff with this title while excluding strCardID, so a card kept
  /// under its own title does not find itself.
  /// </summary>
  public DataSet GetRepeatCardName(String strCardName, String staffid,String strCardID)
  {
      String sql = @"select card_id
                       from w_card_base_info 
                       where staff_id=? and title =? and card_id !=?";
      DataSet ds = du.GetData("w_card_base_info", sql, staffid, strCardName, strCardID);
      return ds;
  }

  /// <summary>
  /// Returns the sku row holding the current quantity, or null when the card has no sku row.
  /// </summary>
  public DataRow GetNumQuantity(String strCardID)
  {
      String sql = @"select quantity
                       from w_card_sku 
                       where card_id =?";
      DataSet ds = du.GetData("w_card_sku", sql, strCardID);
      DataTable dt = ds.Tables["w_card_sku"];
      if (dt.Rows.Count > 0)
      {
          return dt.Rows[0];
      }

      return null;
  }


  /// <summary>
  /// Adds the same amount to quantity and quantity_total. increase_stock_value 5 turns 20 and 100
  /// into 25 and 105.
  /// </summary>
  public int UpdateAddCardNum(Hashtable cardinfo)
  {
      int result = 0;
      string sqlcard = "update w_card_sku set quantity=quantity+?,quantity_total=quantity_total+? where card_id=?";
      result = du.ExecSQL(sqlcard, new object[] { Convert.ToInt32(cardinfo["increase_stock_value"]), Convert.ToInt32(cardinfo["increase_stock_value"]), cardinfo["card_id"] });
      return result;
  }
  /// <summary>
  /// Subtracts the same amount from both columns. reduce_stock_value 5 turns 20 and 100 into 15 and
  /// 95.
  /// </summary>
  public int UpdateReduceCardNum(Hashtable cardinfo)
  {
      int result = 0;
      string sqlcard = "update w_card_sku set quantity=quantity-?,quantity_total=quantity_total-? where card_id=?";
      result = du.ExecSQL(sqlcard, new object[] { Convert.ToInt32(cardinfo["reduce_stock_value"]), Convert.ToInt32(cardinfo["reduce_stock_value"]), cardinfo["card_id"] });
      return result;
  }

  /// <summary>
  /// Sets state 0 on each listed product, all in one call.
  /// </summary>
  public void ProOff(string[] proids)
  {
      string sql = "update w_card_pro set state=0 where pro_id=?";
      List<string> lstSql = new List<string>();
      List<object[]> lstParam = new List<object[]>();
      foreach (string proid in proids)
      {
          lstSql.Add(sql);
          lstParam.Add(new object[] { proid });
      }
      du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
  }

  /// <summary>
  /// Sets state 2 on each listed product, all in one call.
  /// </summary>
  public void ProIsUse(string[] proids)
  {
      string sql = "update w_card_pro set state=2 where pro_id=?";
      List<string> lstSql = new List<string>();
      List<object[]> lstParam = new List<object[]>();
      foreach (string proid in proids)
      {
          lstSql.Add(sql);
          lstParam.Add(new object[] { proid });
      }
      du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
  }

  /// <summary>
  /// Renames a product type and sets its ispublic flag; pro_typeid selects the row.
  /// </summary>
  public void UpdateProType(Hashtable htProType)
  {
      string sql = "update  w_card_protype set pro_typename=?,ispublic=? where pro_typeid= ? ";
       du.ExecSQL(sql,new object[] { htProType["pro_typename"],htProType["ispublic"],htProType["pro_typeid"] });
  }

  /// <summary>
  /// For each type id, deletes the type and then every product in it. Two ids give four statements.
  /// </summary>
  public void DelProTypes(string[] protype_ids)
  {
      string sql = "delete from w_card_protype where pro_typeid=?";

      string sql2 = "delete from w_card_pro where pro_typeid=?";
      List<string> lstSql = new List<string>();
      List<object[]> lstParam = new List<object[]>();
      foreach (string protype_id in protype_ids)
      {
          lstSql.Add(sql);
          lstParam.Add(new object[] { protype_id });
          lstSql.Add(sql2);
          lstParam.Add(new object[] { protype_id });
      }
      du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
  }

    /// <summary>
    /// Writes one log row per openid, each with its own new Guid id, sharing the card, staff and
    /// msg_id values.
    /// </summary>
    public void AddCardGroupLog(string[] openids,string strCardID,string strStaffID,long lMsg_id)
    {
        string sql = @"INSERT INTO [dbo].[w_card_group_log] ([id] ,[staff_id],[user_wechat_openid],[card_id],[msg_id]) 
                            VALUES  (?,?,?,?,?)";
        List<string> lstSql = new List<string>();
        List<object[]> lstParam = new List<object[]>();
        foreach (string strOpenID in openids)
        {
            lstSql.Add(sql);
            lstParam.Add(new object[] { System.Guid.NewGuid().ToString(), strStaffID, strOpenID, strCardID, lMsg_id });
        }
        du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());
        
    }

    //----------------添加用户表的搜索条件
    public DataSet GetSendUserAllByStaffID(string staff_id)
    {
        DataSet dsWStaff = null;
        // Lists every follower of the staff's shop by joining on shop_wechat_openid. The result is
        // read under the name w_staff.
        string sql = @"SELECT     dbo.w_staff_shop.staff_id, dbo.w_wechat_user.user_wechat_openid FROM dbo.w_staff_shop INNER JOIN dbo.w_wechat_user ON dbo.w_staff_shop.shop_wechat_openid = dbo.w_wechat_user.shop_wechat_openid
WHERE (dbo.w_staff_shop.staff_id = ?)";
        dsWStaff = du.GetData("w_staff", sql, staff_id);
        return dsWStaff;
    }

    /// <summary>
    /// Returns the openid and card pairs queued for this staff by AddSendGroupUser.
    /// </summary>
    public DataSet GetSendUserSearchByStaffID(string staff_id)
    {
        DataSet dsWStaff = null;
        string sql = @"SELECT  user_wechat_openid, card_id FROM w_card_send_temp
WHERE staff_id = ?";
        dsWStaff = du.GetData("w_card_send_temp", sql, staff_id);
        return dsWStaff;
    }

    /// <summary>
    /// Queues one recipient unless that openid is already in w_card_send_temp for any card or
    /// staff. The existence check runs through a new DAL instance; when it finds the openid,
    /// du.ExecSQL receives empty arrays.
    /// </summary>
    public void AddSendGroupUser(string strOpendID, string strCardID, string strUserNick, string strStaffID)
    {
        string sql = @"insert into w_card_send_temp(user_wechat_openid,card_id,user_nick,staff_id)
                                     values(?,?,?,?)";

        List<string> lstSql = new List<string>();
        List<object[]> lstParam = new List<object[]>();
        if (!new DAL().GetFieldByWhere("w_card_send_temp", "user_wechat_openid", strOpendID))
        {
            lstSql.Add(sql);
            lstParam.Add(new object[] { strOpendID, strCardID,strUserNick,strStaffID });
        }
        du.ExecSQL(lstSql.ToArray(), lstParam.ToArray());

    }

    /// <summary>
    /// Assigns a code to a user: openid, validity times and user_card_status are overwritten for
    /// the row matching code.
    /// </summary>
    public int UpdateCodeList(Hashtable htCodeinfo)
    {
        int result = 0;
        string sql = "update w_card_code set openid=?,begin_time=?,end_time=?,user_card_status=? where code=?";
        result = du.ExecSQL(sql, new object[] { htCodeinfo["openid"], htCodeinfo["begin_time"], htCodeinfo["end_time"], htCodeinfo["user_card_status"], htCodeinfo["code"] });
        return result;
    }
    /// <summary>
    /// Overwrites create_time, update_time, status and both stock counts with the values given,
    /// instead of adding to them the way UpdateAddCardNum does. Returns 0.
    /// </summary>
    public int UpdateCardList(Hashtable htCardinfo)
    {
        int result = 0;
         string sql="update w_card_base_info set create_time=?,update_time=?,status=? where card_id=?";
        string sql1 = "update w_card_sku set quantity=?,quantity_total=? where card_id=?";
        du.ExecSQL(new string[] { sql ,sql1},
            new object[][] { 
                new object[]{htCardinfo["create_time"],htCardinfo["update_time"],htCardinfo["status"], htCardinfo["card_id"]},
                new object[]{htCardinfo["quantity"], htCardinfo["quantity_total"],htCardinfo["card_id"]}
            });
        return result;
    }


    //j插入用户关注数据
    public int ConcernSaveWechatUser(string user_wechat_openid, DateTime atten_date, string user_nick, string user_head_image,
        string user_sex, string user_country, string user_province, string user_city, string shop_wechat_openid, string user_manage_guid,string referee_openid)
    {
        // Same delete-then-insert as SaveWechatUser, but it stores referee_openid and sets neither
        // user_ownguid nor time_stamp.
        int result = 0;
        string sql = "delete w_wechat_user where user_wechat_openid=?";
        string sql2 = @"insert into w_wechat_user (user_wechat_openid, atten_date, user_nick, user_head_image, user_sex, 
  user_country, user_province, user_city, shop_wechat_openid, user_manage_guid, referee_openid) 
values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
                new object[]{user_wechat_openid},
                new object[]{user_wechat_openid, atten_date, user_nick, user_head_image, user_sex, user_country, 
                user_province, user_city, shop_wechat_openid, user_manage_guid, referee_openid}
            });
        return result;
    }


    /// <summary>
    /// Keeps one referee row per user: the user's earlier row is deleted before the new card and
    /// referee are written. Returns 0.
    /// </summary>
    public int AddRefereeWechatUser(string strUser_wechat_openid, string srCardID, string strReferee_openid)
    {
        int result = 0;
        string sql = "delete w_card_referee where user_wechat_openid=?";
        string sql2 = @"insert into w_card_referee (user_wechat_openid, card_id, referee_openid) 
values(?, ?, ?)";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
                new object[]{strUser_wechat_openid},
                new object[]{strUser_wechat_openid, srCardID, strReferee_openid}
            });
        return result;
    }

    public DataSet GetUserVaild(string mobile_phone)
    {
        DataSet ds = null;
        // The argument is matched against AUTOID. At most one row comes back, with AUTOID and
        // STUFF_NAME.
        string sql = @"select top 1 AUTOID, STUFF_NAME from PRP_STUFF_INFO where AUTOID=? ";
               
        ds = du.GetData("PRP_STUFF_INFO", sql, mobile_phone);
        return ds;
    }

    /// <summary>
    /// 考勤记录
    /// </summary>
    public int SaveKaoQin(string Gvs_userName, string ComputerName, string IPADDRESS)
    {
        // Runs sp_crm_dkhand_app with the user name, computer name and IP address, and returns
        // FRESULT of the first row as a 16-bit value. An empty result throws on Rows[0].
        int iRResult = 0;
        string sql = "exec sp_crm_dkhand_app ?, ?, ?";

        DataSet dsWStaff = du.GetData("PRP_SYS_KQ", sql, Gvs_userName, ComputerName, IPADDRESS);
        iRResult = Convert.ToInt16(dsWStaff.Tables["PRP_SYS_KQ"].Rows[0]["FRESULT"]);
        return iRResult;
    }

    /// <summary>
    /// year() and month() against GETDATE() keep only rows from the database server's current month
    /// for this operator, newest first. Page 1 with size 20 gives rows 1 to 20. ComputerName is
    /// returned under another alias.
    /// </summary>
    public DataTable QueryDaKa(string queryStr, int page, int pageSize)
    {
        string sql = @" select 操作员姓名,考勤时间,考勤结果,IPADDRESS,ComputerName as 事由备注 from(select row_number() over(order by 考勤时间 desc) as rownumber, * from PRP_SYS_KQ where year(考勤时间)=year(GETDATE()) and month(考勤时间)=month(GETDATE()) and 操作员姓名 = ?) as tb where rownumber between ? and ? ";
        //分页
        return du.GetData("PRP_SYS_KQ", sql, queryStr, (page - 1) * pageSize + 1, page * pageSize).Tables["PRP_SYS_KQ"];
    }

    /// <summary>
    /// Same shape as the string overload below, with the where value passed as a long parameter.
    /// </summary>
    public DataSet GetFieldByWhereDs(string GetFieldName, string strTableName, string strWhereField, long lWhereValue)
    {
        DataSet dsGetSql = null;
        string sql = string.Format(" SELECT {0} FROM {1} where {2} =?", GetFieldName, strTableName, strWhereField, lWhereValue);
        dsGetSql = du.GetData(strTableName, sql, lWhereValue);
        return dsGetSql;
    }

    /// <summary>
    /// 获取单个字段
    /// </summary>
    public DataSet GetFieldByWhereDs(string GetFieldName, string strTableName, string strWhereField, string strWhereValue)
    {
        DataSet dsGetSql = null;
        // Table, column and where-field names are placed into the SQL text by string.Format, so
        // they must be existing identifiers. Only the value goes through ?.
        string sql = string.Format(" SELECT {0} FROM {1} where {2} =?", GetFieldName, strTableName, strWhereField);
        dsGetSql = du.GetData(strTableName, sql, strWhereValue);
        return dsGetSql;
    }

    /// <summary>
    /// 获取某表中某字段
    /// </summary>
    public string GetFieldByWhere(string strTableField, string strTableName, string strWhereField, string strWhereValue)
    {
        // Returns the first row's value of strTableField as text, or an empty string when there is
        // no row; DBNull also becomes empty. strTableField must be a plain column name, because
        // the same string reads the column from the row.
        string sTableField = "";
        string sql = string.Format(" SELECT {0} FROM {1} where {2} =?", strTableField, strTableName, strWhereField, strWhereValue);
        DataSet dsGetSql = du.GetData(strTableName, sql, strWhereValue);
        if (dsGetSql != null && dsGetSql.Tables[0].Rows.Count > 0)
        {
            sTableField = dsGetSql.Tables[0].Rows[0][strTableField].ToString();
        }
        else
        {
            sTableField = "";
        }
        return sTableField;
    }
    /// <summary>
    /// 获取code对应的cardid
    /// </summary>
    public string GetCardIDByCode(string strCode)
    {
        // Returns the card_id owning this code, or an empty string when the code is unknown.
        string sTableField = "";
        string sql = "select card_id from w_card_code where code =?";
        DataSet dsGetSql = du.GetData("w_card_code", sql, strCode);
        if (dsGetSql != null && dsGetSql.Tables[0].Rows.Count > 0)
        {
            sTableField = dsGetSql.Tables[0].Rows[0]["card_id"].ToString();
        }
        else
        {
            sTableField = "";
        }
        return sTableField;
    }
    /// <summary>
    /// 是否存在
    /// </summary>
    public bool GetFieldByWhere(string strTableName, string strWhereField, string strWhereValue)
    {
        bool bNum = false;
        // COUNT(0) AS Num without group by always yields one row, so a missing match gives Num 0
        // and the method returns false. It returns true only when Num is above 0.
        string sql = string.Format(" SELECT COUNT(0) AS Num FROM {0} where {1} =?", strTableName, strWhereField, strWhereValue);
        DataSet dsGetSql = du.GetData(strTableName, sql, strWhereValue);
        if (dsGetSql != null && dsGetSql.Tables[0].Rows.Count > 0)
        {
            if (Convert.ToInt32(dsGetSql.Tables[0].Rows[0]["Num"]) > 0)
            {
                bNum = true;
            }
        }
        else
        {
            bNum = false;
        }
        return bNum;
    }

    public int EditFieldByWhere(string strTableName, string strTableField, long lTableValue, string strWhere)
    {

        int iResult = 0;
        // lTableValue is written into the statement text as a number. strWhere is appended after
        // where as raw SQL, so it must be a whole condition.
        string sql = string.Format("update {0} set {1}={2} where {3}", strTableName, strTableField, lTableValue, strWhere);
        iResult = du.ExecSQL(sql);
        return iResult;
    }

    public int EditFieldByWhere(string strTableName, string strTableField, string strTableValue, string strWhere)
    {
        int iResult = 0;
        // Same update, but the value goes through ? and null is sent as an empty string. strWhere
        // is still raw SQL.
        string sql = string.Format("update {0} set {1}=? where {2}", strTableName, strTableField, strWhere);
        iResult = du.ExecSQL(sql, strTableValue ?? "");
        return iResult;
    }

    public bool DelAllFieldByWhere(string strTableName, string strTableField, string strTableValue)
    {
        int iResult = 0;
        // strTableValue becomes the inside of the in list as written. For example, 'a','b'
        // produces delete t where f in ('a','b'). Returns true when du.ExecSQL reports more than
        // 0.
        string sql = string.Format("delete {0} where {1} in ({2})", strTableName, strTableField, strTableValue);

        iResult = du.ExecSQL(sql);
        if (iResult > 0)
        {
            return true;
        }
        return false;
    }

    public bool DelFieldByWhere(string strTableName, string strWhere)
    {
        int iResult = 0;
        // Deletes rows by a raw where condition and returns true only when du.ExecSQL reports more
        // than 0.
        string sql = string.Format("delete {0} where {1} ", strTableName, strWhere);
        iResult = du.ExecSQL(sql);
        if (iResult > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps one row per source_ip and create_time pair. The delete clears any earlier row for the
    /// pair, and the insert writes hit_num 1, so the stored count is 1 after every call.
    /// </summary>
    public int SaveUserHitData(string strIp, string strCreateTime)
    {
        int result = 0;
        string sql = "delete w_count_hits where source_ip=? and create_time=?";
        string sql2 = "insert into w_count_hits (source_ip, hit_num, create_time) values(?, 1, ?)";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
                new object[]{strIp, strCreateTime},
                new object[]{strIp, strCreateTime}
            });
        return result;
    }


    public DataSet GetLastNsSMSVaild(string mobile_phone, long seconds)
    {
        DataSet ds = null;
        string sql = @"select top 1 mobile_phone, send_date, vaild_code, state_id 
from w_sms_vaild
where mobile_phone=?
  and send_date>dateadd(second, ?, getdate())
order by send_date desc";

        // The value is negated to 0 - seconds so dateadd moves back from getdate(). With seconds
        // 60, only a code sent during the last minute comes back, newest first, at most one row.
        ds = du.GetData("w_sms_vaild", sql, mobile_phone, 0 - seconds);
        return ds;
    }


    /// <summary>
    /// Writes the code with state_id '0' and send_date from getdate(), the same clock
    /// GetLastNsSMSVaild measures against. UpdateSMSVaildState changes the state later. Returns 0.
    /// </summary>
    public int SaveSMSVaild(string mobile_phone, string vaild_code)
    {

        int result = 0;

        string sql = "delete w_sms_vaild where mobile_phone=? and send_date=getdate()";
        string sql2 = @"insert into w_sms_vaild (mobile_phone, send_date, vaild_code, state_id) 
 values(?, getdate(), ?, '0')";
        du.ExecSQL(new string[] { sql, sql2 },
            new object[][] { 
                new object[]{mobile_phone}, 
                new object[]{mobile_phone, vaild_code}
            });
        return result;

    }

    //用户验证
    public int CheckUser(string strUserType, string strSfz, string strMobile)
    {
        int iRResult = 0;
        string sql = "exec sp_wxcheck_usr ?, ?, ?";
        DataSet dsWStaff = du.GetData("sp_wxcheck_usr", sql, strUserType, strSfz, strMobile);
        // Returns the message column of sp_wxcheck_usr's first row as Int16. GetBegUserID runs the
        // same call and reads message2 instead.
        iRResult = Convert.ToInt16(dsWStaff.Tables["sp_wxcheck_usr"].Rows[0]["message"]);
        return iRResult;
    }

    //通过用户手机号、微信ID、客户类型，提取唯一的客户ID
    public string GetBegUserID(string strUserType, string strSfz, string strMobile)
    {
        string strUserID = string.Empty;
        string sql = "exec sp_wxcheck_usr ?, ?, ?";
        DataSet dsWStaff = du.GetData("sp_wxcheck_usr", sql, strUserType, strSfz, strMobile);
        // Reads message2 of the first row as text; an empty procedure result throws on Rows[0].
        strUserID = dsWStaff.Tables["sp_wxcheck_usr"].Rows[0]["message2"].ToString();

        return strUserID;
    }

    //记录查询留下的手机号
    public int SaveQueryBind(string strTel, string strOpenID)
    {
        int result = 0;
        string sql = @"insert into w_user_query (user_tel, open_id) values(?, ?)";
        // Adds a row on every call, so saving the same phone and openid twice gives two rows.
        result = du.ExecSQL(sql, new object[] { strTel, strOpenID });
        return result;
    }

    //保存学生和OpenID
    public int SaveWeiXinUser(int iUserType, string strUserID, string strOpenID)
    {
        int result = 0;
        string sql = @"insert into w_user (user_type, user_id, open_id) values(?, ?, ?)";
        // Inserts without checking for an existing row, so the same openid can be saved more than
        // once.
        result = du.ExecSQL(sql, new object[] { iUserType, strUserID, strOpenID });
        return result;
    }

    //学费缴纳情况查询
    public DataTable GetQueryPayFeeList(string strFtablename, string strTerm)
    {
        string sql = "exec BYSCHOOL_ITEMBILLSUM ?,?";
        // Passes strFtablename and strTerm to BYSCHOOL_ITEMBILLSUM and returns its table, named
        // after the procedure.
        DataSet ds = du.GetData("BYSCHOOL_ITEMBILLSUM", sql, strFtablename, strTerm);
        DataTable dt = ds.Tables["BYSCHOOL_ITEMBILLSUM"];
        return dt;
    }

    //电子发票信息列表
    public DataTable GetElectronicBillList(string strFtablename)
    {
        string id = "";
        int itype = 4;
        string sql = "exec sp_byschool_dzfapiaoface_list ?,?,?";
        // Calls sp_byschool_dzfapiaoface_list with an empty first argument, strFtablename and the
        // fixed type 4. GetElecInvoiceList calls the same procedure with type 3.
        DataSet ds = du.GetData("sp_byschool_dzfapiaoface_list", sql, id, strFtablename, itype);
        DataTable dt = ds.Tables["sp_byschool_dzfapiaoface_list"];
        return dt;
    }

    //电子发票列表
    public DataTable GetElecInvoiceList(string strSchoolname, string strItemid)
    {
        int itype = 3;
        string sql = "exec sp_byschool_dzfapiaoface_list ?,?,?";
        // Same procedure as GetElectronicBillList, here given the school name, the item id and
        // type 3.
        DataSet ds = du.GetData("sp_byschool_dzfapiaoface_list", sql, strSchoolname, strItemid, itype);
        DataTable dt = ds.Tables["sp_byschool_dzfapiaoface_list"];
        return dt;
    }

    //查询班主任班级下拉菜单
    public DataSet GetTermList(string strClassName)
    {
        string sql = "exec sp_wx_claslist ?";
        // Passes strClassName to sp_wx_claslist and returns the whole DataSet.
        DataSet ds = du.GetData("sp_wx_claslist", sql, strClassName);
        return ds;
    }

    //查询班主任班级下拉菜单
    public DataSet GetClassList(string strFtablename)
    {
        // Returns each FCITY once, through group by, among rows with FTYPE '新建' whose FCITY
        // appears as MC in ORYERP_STOCK_STU for the given FMASTERNAME.
        string sql = "SELECT FCITY  FROM ORYERP_CUST_STU WHERE FTYPE='新建' and FCITY in (select MC FROM ORYERP_STOCK_STU where FMASTERNAME =?) group by FCITY";
        DataSet ds = du.GetData("ORYERP_CUST_STU", sql, strFtablename);
        return ds;
    }

    //班主任查询
    public DataTable GetHeadMasterQuery(string strClassName, string strTermName, int iState, string strFtablename, int page, int pageSize)
    {
        string sql = "exec sp_wx_clasquery ?,?,?,?,?,?";
        // All six arguments, paging included, go to sp_wx_clasquery in the order of the parameter
        // list; paging is left to the procedure.
        DataSet ds = du.GetData("sp_wx_clasquery", sql, strClassName, strTermName, iState, strFtablename, page, pageSize);
        DataTable dt = ds.Tables["sp_wx_clasquery"];
        return dt;
    }

    //班主任收款明细统计
    public DataTable GetFinanceCount(string strFtablename, string strBegTime, string strEndTime)
    {
        string sql = "exec sp_wx_sksum ?,?,?";
        // Passes the begin and end times as strings to sp_wx_sksum, so their format is whatever
        // the procedure accepts.
        DataSet ds = du.GetData("sp_wx_sksum", sql, strFtablename, strBegTime, strEndTime);
        DataTable dt = ds.Tables["sp_wx_sksum"];
        return dt;
    }

    //学期查询条件
    public DataSet GetTermSelect(string GetFieldName)
    {
        string sql = "exec sp_wx_stu_pay_term ?";
        // Passes the single argument to sp_wx_stu_pay_term and returns the whole DataSet.
        DataSet ds = du.GetData("sp_wx_stu_pay_term", sql, GetFieldName);
        return ds;
    }

    //学生查询缴费列表
    public DataTable GetPayFeeList(string strZcID, string strTerm, string strFeeType)
    {
        string sql = "exec SP_PostData_wxSCHOOL_SKFREEselect ?,?,?";
        // Arguments go to the procedure in the same order as the parameter list.
        DataSet ds = du.GetData("SP_PostData_wxSCHOOL_SKFREEselect", sql, strZcID, strTerm, strFeeType);
        DataTable dt = ds.Tables["SP_PostData_wxSCHOOL_SKFREEselect"];
        return dt;
    }

    //添加缴费记录
    public DataTable AddPayFee(string strZcID, string strTerm, string strFeeType, string strPayType, string strFeeID, string strFeeMoney, string strFITEMTYPE)
    {
        string sql = "exec SP_PostData_wxSCHOOL_SKFREEgetID ?,?,?,?,?,?,?";
        // The procedure receives fee type and pay type first, then ZcID, term, fee id, money and
        // item type. That order differs from the parameter list, so the two must be kept in step.
        DataSet ds = du.GetData("SP_PostData_wxSCHOOL_SKFREEgetID", sql, strFeeType, strPayType, strZcID, strTerm, strFeeID, strFeeMoney, strFITEMTYPE);
        DataTable dt = ds.Tables["SP_PostData_wxSCHOOL_SKFREEgetID"];
        return dt;
    }

    //支付成功回写
    public Tuple<int, int> SuccReturn(string strFeeID, string strRezf_lsh)
    {

        // Returns (message, billid) from the first row of SP_PostData_wxSCHOOL_SKFREEsucciD. Any
        // exception, a failed conversion included, is passed to CCLog.Error. The tuple then holds
        // whatever was set before the failure, which is (0, 0) if nothing was, the same as an
        // empty result.
        int iResult = 0;
        int iBillid = 0;
        try
        {
            string sql = "exec SP_PostData_wxSCHOOL_SKFREEsucciD ?,?";
            DataSet ds = du.GetData("SP_PostData_wxSCHOOL_SKFREEsucciD", sql, strFeeID, strRezf_lsh);
            DataTable dt = ds.Tables["SP_PostData_wxSCHOOL_SKFREEsucciD"];
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                iResult = Convert.ToInt32(ds.Tables[0].Rows[0]["message"]);
                iBillid = Convert.ToInt32(ds.Tables[0].Rows[0]["billid"]);
            }
        }
        catch (Exception ex)
        {
            CCLog.Error(ex);
        }
        return new Tuple<int, int>(iResult, iBillid);
    }

    //开票成功
    public Tuple<int, string> UpdateBillSuccReturn(string strBillid, string strPBillNo)
    {
        // Returns the status and message columns of the procedure's first row. An empty result, or
        // an exception that is logged through CCLog.Error, leaves (0, empty string).
        int iResult = 0;
        string strMessage = string.Empty;
        try
        {
            string sql = "exec sp_byschool_dzfapiaoretu_Single ?,?";
            DataSet ds = du.GetData("sp_byschool_dzfapiaoretu_Single", sql, strBillid, strPBillNo);
            DataTable dt = ds.Tables["sp_byschool_dzfapiaoretu_Single"];
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                iResult = Convert.ToInt32(ds.Tables[0].Rows[0]["响应状态"]);
                strMessage = ds.Tables[0].Rows[0]["相应消息"].ToString();
            }
        }
        catch (Exception ex)
        {
            CCLog.Error(ex);
        }
        return new Tuple<int, string>(iResult, strMessage);
    }

    //获得有效的第三方支付类型
    public int GetPayType()
    {
        // Converts rmessage from every row in turn, so the result is the last row's value, or 0
        // when there are no rows. A conversion failure is logged and the last value converted
        // before it is returned. Errors from GetData itself are outside the try.
        int iResult = 0;
        string sql = "exec SP_WXZFB_CHECK";
        DataSet ds = du.GetData("SP_WXZFB_CHECK", sql);
        DataTable dt = ds.Tables["SP_WXZFB_CHECK"];
        int i = dt.Rows.Count;
        DataRow dr = null;
        try
        {
            for (int j = 0; j < i; j++)
            {
                dr = dt.Rows[j];
                iResult = Convert.ToInt32(dr["rmessage"]);
            }
        }
        catch (Exception ex)
        {
            CCLog.Error(ex);
        }
        return iResult;
    }

    //取消关注
    public int[] DelWxUser(string strOpenID)
    {
        // Deletes the openid from w_user and w_user_query in one call and returns du.ExecSQL's
        // array; the one-element array created here is replaced by it.
        int[] result = new int[1];

        string sql = "delete w_user where open_id=?";
        string sql2 = "delete w_user_query where open_id=?";
        result = du.ExecSQL(new string[] { sql, sql2 },
        new object[][] { 
                new object[]{strOpenID}, 
                new object[]{strOpenID}
            });

        return result;
    }
}
