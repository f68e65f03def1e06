<%@ Page Language="C#" Inherits="Phone_Default" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: strCustomerName %></title></head>
<body>
<h1><%: strCustomerName %></h1>
<p>openid: <%: strOpenID %></p>
<p>绑定状态: <%: MobileBindState %> 用户类型: <%: UserType %> 系统类型: <%: vSysType %></p>
<p>模块: 学生 <%: strStudentModule %> 校长 <%: strHeadMasterModule %> 财务 <%: strFinanceModule %></p>
<p><a href="Bind/UserBind.aspx?opID=<%: strOpenID %>">进入</a> <a href="UserDel.aspx?opID=<%: strOpenID %>">解除绑定</a></p>
<script>var wxConfig = <%= strConfig %>; if (window.wx) wx.config(wxConfig);</script>
</body>
</html>
