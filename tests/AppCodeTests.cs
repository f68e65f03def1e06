/*
 * Pins the App_Code rules that the pages depend on: configuration lookup, paging counts, the
 * eight-hour timestamp scale, ID card checks, the Alipay MD5 sign, and the DAL reads and writes
 * against a live database. The database tests first set up their own rows through Site.Bind and
 * Site.Sql, deleting by keys that only they use, so each can run again on whatever an earlier run
 * left. The asserts show that Site.Bind fills w_user and the matching student or staff table for
 * an openid, user type, id and name.
 */
using System;
using System.Data;
using Xunit;

/// <summary>The App_Code rules that the pages rest on.</summary>
public class AppCodeTests
{
    [Fact]
    public void AMissingSettingIsAnError()
    {
        Assert.Throws<NullReferenceException>(() => ConfigHelper.GetValue("NoSuchKey"));
    }

    [Fact]
    public void PagingRoundsUpAndTheWeChatFormCountsFromOne()
    {
        // GetPageIndex is the page count rounded up: 25 rows at 10 a page give 3, and 0 rows give
        // 0. The WeChat form is always one more, so 25 gives 4 and 0 gives 1.
        Assert.Equal(2, UtilHelper.GetPageIndex(20, 10));
        Assert.Equal(3, UtilHelper.GetPageIndex(25, 10));
        Assert.Equal(0, UtilHelper.GetPageIndex(0, 10));
        Assert.Equal(3, UtilHelper.GetPageIndexFroWeChat(20, 10));
        Assert.Equal(4, UtilHelper.GetPageIndexFroWeChat(25, 10));
        Assert.Equal(1, UtilHelper.GetPageIndexFroWeChat(0, 10));
    }

    [Fact]
    public void TimestampsAreEightHoursAheadOfTheEpochBothWays()
    {
        Assert.Equal(new DateTime(1970, 1, 1, 8, 0, 0), UtilHelper.FromUnixTime(0));
        // Both directions use the same offset, so a whole-second time survives FromDateTime
        // followed by FromUnixTime unchanged.
        Assert.Equal(0, UtilHelper.FromDateTime(new DateTime(1970, 1, 1, 8, 0, 0)));
        var t = new DateTime(2026, 9, 1, 12, 30, 15);
        Assert.Equal(t, UtilHelper.FromUnixTime(UtilHelper.FromDateTime(t)));
    }

    [Fact]
    public void IdCardChecksTakeTheAreaTheDateAndTheCheckDigit()
    {
        // The 15-digit check parses a two-digit year, as the school's zh-CN culture does.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
        var tools = new Tools();
        Assert.Equal("", tools.CheckCidInfo18("11010519491231002X"));
        Assert.NotEqual("", tools.CheckCidInfo18("110105194912310021"));  // wrong check digit
        Assert.NotEqual("", tools.CheckCidInfo18("99010519491231002X"));  // no such area
        Assert.NotEqual("", tools.CheckCidInfo18("1101051949123100"));    // too short
        Assert.Equal("", tools.CheckCidInfo15("110105491231002"));
        Assert.NotEqual("", tools.CheckCidInfo15("110105491331002"));      // month 13
        // The 15-digit number becomes the 18-digit one by inserting 19 after the six leading
        // digits and appending the check digit that CheckCidInfo18 accepts above. per18To15 takes
        // those three characters back out.
        Assert.Equal("11010519491231002X", tools.per15To18("110105491231002"));
        Assert.Equal("110105491231002", tools.per18To15("11010519491231002X"));
    }

    [Fact]
    public void AlipayMd5SignsPrestrWithTheKeyAndVerifiesOnlyTheExactSign()
    {
        // MD5 of "a=1&b=2key" in the given charset, lowercase hex.
        string sign = ZhiFuBao.zfb.AlipayMD5.Sign("a=1&b=2", "key", "utf-8");
        Assert.Equal("1c123a5dc12e90deeaa1cd94681f0d88", sign);
        // Both AlipayMD5 classes are held to the same output for the same input.
        Assert.Equal(sign, ALRITOR.DORRIVIO.zfb.AlipayMD5.Sign("a=1&b=2", "key", "utf-8"));
        Assert.True(ZhiFuBao.zfb.AlipayMD5.Verify("a=1&b=2", sign, "key", "utf-8"));
        // Verify compares case-sensitively, so the same hex in upper case is refused, and so is
        // the right sign given for a changed prestr.
        Assert.False(ALRITOR.DORRIVIO.zfb.AlipayMD5.Verify("a=1&b=2", sign.ToUpperInvariant(), "key", "utf-8"));
        Assert.False(ZhiFuBao.zfb.AlipayMD5.Verify("a=1&b=3", sign, "key", "utf-8"));
    }

    [Fact]
    public void GetFieldByWhereReadsOneValueAnExistenceOrATable()
    {
        Site.Bind("oAppCode", 1, "S-APP", "周末");
        var dal = new DAL();
        // The four-argument GetFieldByWhere returns the selected column of the matching row, or an
        // empty string when no row matches. The three-argument form only says whether such a row
        // exists.
        Assert.Equal("S-APP", dal.GetFieldByWhere("user_id", "w_user", "open_id", "oAppCode"));
        Assert.Equal("", dal.GetFieldByWhere("user_id", "w_user", "open_id", "oNobody"));
        Assert.True(dal.GetFieldByWhere("w_user", "open_id", "oAppCode"));
        Assert.False(dal.GetFieldByWhere("w_user", "open_id", "oNobody"));
        // The DataSet form names its table after the table argument, so the result is read back by
        // that name.
        DataSet ds = dal.GetFieldByWhereDs("FCARDNO,MC", "ORYERP_CUST_STU", "Ftablename", "S-APP");
        Assert.Equal("周末", ds.Tables["ORYERP_CUST_STU"].Rows[0]["MC"]);
        Site.Bind("oAppCodeStaff", 3, "F-APP", "吴会计");
        // The where argument is placed in the query as it stands, so it can carry an extra
        // condition such as FTYPE='新建'. Once the staff row is set to 停用, that condition excludes
        // it and the lookup gives an empty string.
        Site.Sql("update PRP_STUFF_INFO set FTYPE='停用' where AUTOID='F-APP'");
        Assert.Equal("", dal.GetFieldByWhere("STUFF_NAME", "PRP_STUFF_INFO", "FTYPE='新建' and AUTOID", "F-APP"));
    }

    [Fact]
    public void DelWxUserDeletesTheBindingAndTheQueryBindingInOneGo()
    {
        Site.Bind("oAppDel", 1, "S-DEL", "郑一");
        Site.Sql("insert into w_user_query (user_tel, open_id) values ('130', 'oAppDel')");
        var dal = new DAL();
        // DelWxUser returns one count for each table it deletes from. A second call finds nothing
        // and returns zeros instead of failing.
        Assert.Equal(new[] { 1, 1 }, dal.DelWxUser("oAppDel"));
        Assert.Equal(new[] { 0, 0 }, dal.DelWxUser("oAppDel"));
    }

    [Fact]
    public void UpdateSmsSetChangesTheNameThePasswordAndTheUrl()
    {
        // The table is created when missing, since the test database need not have it. The F-SMS
        // row is removed so that Rows[0], after one insert and one update, is the single row this
        // test made.
        Site.Sql("create table if not exists w_sms_set (staff_id varchar(50), sms_name varchar(50), sms_passwd varchar(50), sms_url varchar(200))");
        Site.Sql("delete from w_sms_set where staff_id='F-SMS'");
        var dal = new DAL();
        dal.InsertSmsSet("F-SMS", "name1", "pw1", "http://127.0.0.1/sms1");
        // UpdateSmsSet finds the row by staff id and must change all three of name, password and
        // url.
        dal.UpdateSmsSet("F-SMS", "name2", "pw2", "http://127.0.0.1/sms2");
        DataRow row = Site.Query("select * from w_sms_set where staff_id='F-SMS'").Rows[0];
        Assert.Equal(new object[] { "name2", "pw2", "http://127.0.0.1/sms2" }, new[] { row["sms_name"], row["sms_passwd"], row["sms_url"] });
    }

    [Fact]
    public void ThePaymentKeyIsTheKeySetting()
    {
        // tests/App.config sets KEY, as web/Configs/system.config does for the site.
        Assert.Equal("testkey", new ALRITOR.DORRIVIO.Lib.DataConfig().GetKey());
    }

    [Fact]
    public void AWechatTokenIsReplacedOnSaveAndReadOnlyWhileFresh()
    {
        // Clears the appid first, so the row counts below count only this test's saves.
        Site.Sql("delete from w_wechat_token where appid='appTest'");
        var dal = new DAL();
        // Expiry is stored as a FromDateTime timestamp. An hour ahead of or behind now keeps the
        // fresh and stale cases clear of the seconds the test itself takes.
        long later = UtilHelper.FromDateTime(DateTime.Now.AddHours(1));
        dal.SaveWechatToken("appTest", "first", later);
        // A second save for the same appid replaces the first rather than adding a row, so a
        // single row holding "second" is expected.
        dal.SaveWechatToken("appTest", "second", later);
        DataTable t = dal.GetWechatToken("appTest").Tables["w_wechat_token"];
        Assert.Equal(1, t.Rows.Count);
        Assert.Equal("second", t.Rows[0]["access_token"]);
        // Saving with an expiry in the past replaces the row as well, and GetWechatToken then
        // returns an empty table instead of the stale token.
        dal.SaveWechatToken("appTest", "old", UtilHelper.FromDateTime(DateTime.Now.AddHours(-1)));
        Assert.Equal(0, dal.GetWechatToken("appTest").Tables["w_wechat_token"].Rows.Count);
    }
}
