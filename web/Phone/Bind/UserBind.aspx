<%@ Page Language="C#" Inherits="Phone_Bind_UserBind" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>用户绑定</title></head>
<body>
<h1>用户绑定</h1>
<p>openid: <%: strOpenID %></p>
<p>绑定状态: <%: MobileBindState %> 验证码: <%: strIsVaildCode %></p>
</body>
</html>
