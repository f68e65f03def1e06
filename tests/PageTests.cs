/*
 * Drives the mobile pages over HTTP through the Site helper, writing first the data each page
 * needs. Site.Bind binds an openid to a user type, id and name; Site.Text fetches a page's HTML;
 * Site.RedirectOf returns the redirect target; and Site.SessionOf returns a signed-in cookie for
 * an openid, which Site.Text can send. The asserts match fixed fragments of the rendered HTML, so
 * page markup changes must keep these labels. Most pages take the visitor's openid as oi, while
 * UserBind and UserDel take it as opID.
 */
using System;
using Xunit;

/// <summary>The binding, student, finance and headmaster pages on data put in the database.</summary>
public class PageTests
{
    [Theory]
    [InlineData(1, "Phone/StudentPay/Default.aspx")]
    [InlineData(2, "Phone/HeadMasterQuery/Default.aspx")]
    [InlineData(3, "Phone/FinanceCount/Default.aspx")]
    public void UserBindSendsABoundUserToTheHomeOfItsType(int userType, string home)
    {
        Site.Bind("oBind" + userType, userType, "U-B" + userType, "卫四");
        // Types map to homes as 1 student pay, 2 headmaster and 3 finance. The redirect is
        // root-relative and passes the openid on as oi, so type 2 gives
        // /Phone/HeadMasterQuery/Default.aspx?oi=oBind2.
        Assert.Equal("/" + home + "?oi=oBind" + userType, Site.RedirectOf("Phone/Bind/UserBind.aspx?opID=oBind" + userType));
    }

    [Fact]
    public void UserBindShowsAnUnboundOpenidAsUnbound()
    {
        // Deleted first, so the openid is unbound whatever earlier runs left.
        Site.Sql("delete from w_user where open_id='oBindNone'");
        Assert.Contains("绑定状态: 0", Site.Text("Phone/Bind/UserBind.aspx?opID=oBindNone"));
    }

    [Fact]
    public void UserDelUnbindsTheSignedInOpenidAndSaysWhetherItDid()
    {
        Site.Bind("oDel", 1, "S-DEL2", "蒋五");
        Site.Bind("oDelOther", 1, "S-DEL3", "蒋六");
        Site.Sql("insert into w_user_query (user_tel, open_id) values ('131', 'oDel')");
        // The cookie signs in as oDel only, and the first request below sends no cookie at all.
        string cookie = Site.SessionOf("oDel");
        // Another visitor, or the signed-in one, cannot unbind an openid that is not theirs.
        Assert.Contains("alert('解除绑定失败！');", Site.Text("Phone/UserDel.aspx?opID=oDel"));
        Assert.Contains("alert('解除绑定失败！');", Site.Text("Phone/UserDel.aspx?opID=oDelOther", cookie));
        // Both refused requests must leave both bindings in place.
        Assert.Equal(2, Site.Query("select * from w_user where open_id in ('oDel', 'oDelOther')").Rows.Count);
        // With its own cookie the request succeeds and removes the query binding as well as the
        // binding. Repeating it then fails, as nothing is left to unbind.
        Assert.Contains("alert('解除绑定成功！');window.location='../Phone/Default.aspx';", Site.Text("Phone/UserDel.aspx?opID=oDel", cookie));
        Assert.Equal(0, Site.Query("select * from w_user where open_id='oDel'").Rows.Count);
        Assert.Equal(0, Site.Query("select * from w_user_query where open_id='oDel'").Rows.Count);
        Assert.Contains("alert('解除绑定失败！');", Site.Text("Phone/UserDel.aspx?opID=oDel", cookie));
    }

    [Fact]
    public void StudentHomeShowsTheNameTheQueryBindingAndThePages()
    {
        Site.Bind("oHome", 1, "S-HOME", "沈六");
        // The query binding is removed first so the page starts at 0. One w_user_query row for the
        // openid then turns it to 1.
        Site.Sql("delete from w_user_query where open_id='oHome'");
        string html = Site.Text("Phone/StudentPay/Default.aspx?oi=oHome");
        Assert.Contains("<title>沈六</title>", html);
        Assert.Contains("查询绑定: 0", html);
        foreach (var page in new[] { "PayFeeList", "QueryPayFeeList", "ElectronicBill", "ElecInvoice" })
        {
            // Every link must pass the openid on as oi.
            Assert.Contains(page + ".aspx?oi=oHome", html);
        }
        Site.Sql("insert into w_user_query (user_tel, open_id) values ('132', 'oHome')");
        Assert.Contains("查询绑定: 1", Site.Text("Phone/StudentPay/Default.aspx?oi=oHome"));
    }

    [Theory]
    [InlineData("PayFeeList")]
    [InlineData("QueryPayFeeList")]
    [InlineData("ElectronicBill")]
    [InlineData("ElecInvoice")]
    public void StudentPagesShowTheStudentOfTheOpenid(string page)
    {
        Site.Bind("oStudent", 1, "S-STU", "韩七");
        string html = Site.Text("Phone/StudentPay/" + page + ".aspx?oi=oStudent");
        // The 学号, gender and class are not set by this test; the expected values are the ones that
        // go with a student bound as S-STU.
        Assert.Contains("学号: NOS-STU", html);
        Assert.Contains("姓名: 韩七", html);
        Assert.Contains("性别: 女", html);
        Assert.Contains("班级: 高二(1)班", html);
    }

    [Fact]
    public void QueryPayFeeListTakesTheVisitorsOwnZcidAndTermBeforeTheOpenid()
    {
        Site.Bind("oQuery", 1, "S-Q1", "杨八");
        Site.Bind("oQueryOther", 1, "S-Q2", "朱九");
        // The term is non-ASCII text, so it is percent-encoded for the query string.
        string term = "&term=" + Uri.EscapeDataString("2026秋");
        string html = Site.Text("Phone/StudentPay/QueryPayFeeList.aspx?oi=oQuery&zcid=S-Q1" + term);
        Assert.Contains("注册号: S-Q1 学期: 2026秋", html);
        Assert.Contains("姓名: 杨八", html);
        html = Site.Text("Phone/StudentPay/QueryPayFeeList.aspx?oi=oQuery&zcid=S-Q1");
        // Without a term, the page shows 全部.
        Assert.Contains("注册号: S-Q1 学期: 全部", html);
        // Another student's registration id shows the visitor's own record, or nothing without an openid.
        html = Site.Text("Phone/StudentPay/QueryPayFeeList.aspx?oi=oQuery&zcid=S-Q2" + term);
        // The other student's zcid is not used and the term is dropped with it, so the page falls
        // back to the visitor's own id and 全部.
        Assert.Contains("注册号: S-Q1 学期: 全部", html);
        Assert.DoesNotContain("朱九", html);
        // Without oi there is no visitor to fall back to, and the other student's record still
        // must not appear.
        Assert.DoesNotContain("朱九", Site.Text("Phone/StudentPay/QueryPayFeeList.aspx?zcid=S-Q2" + term));
    }

    [Fact]
    public void ElecInvoiceQueryShowsTheAddressAndTheCode()
    {
        // surl is escaped so that its own ?id=7 is not read as a page parameter. The page must
        // show it unescaped as the link target.
        string html = Site.Text("Phone/StudentPay/ElecInvoiceQuery.aspx?surl=" + Uri.EscapeDataString("http://127.0.0.1/inv?id=7") + "&scode=A1B2");
        Assert.Contains("<a href=\"http://127.0.0.1/inv?id=7\">", html);
        Assert.Contains("提取码: A1B2", html);
    }

    [Fact]
    public void VaildCodeOpens()
    {
        Assert.Contains("<title>验证码</title>", Site.Text("Phone/StudentPay/VaildCode.aspx"));
    }

    [Fact]
    public void FinanceHomeShowsTheStaffNameAndTheYearToDate()
    {
        Site.Bind("oFinance", 3, "F-FIN", "秦会计");
        string html = Site.Text("Phone/FinanceCount/Default.aspx?oi=oFinance");
        Assert.Contains("<title>秦会计</title>", html);
        // The expected range runs from 1 January of the current year to today, computed at assert
        // time from the test machine's clock.
        Assert.Contains(string.Format("统计区间: {0}-01-01 至 {1:yyyy-MM-dd}", DateTime.Now.Year, DateTime.Now), html);
    }

    [Fact]
    public void HeadMasterHomeShowsTheStaffName()
    {
        Site.Bind("oHeadMaster", 2, "T-HM", "尤校长");
        Assert.Contains("<title>尤校长</title>", Site.Text("Phone/HeadMasterQuery/Default.aspx?oi=oHeadMaster"));
    }
}
