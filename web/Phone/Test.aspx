<%@ Page Language="C#" Inherits="Phone_Test" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>推送测试</title></head>
<body>
<h1>推送测试</h1>
<form runat="server"><asp:Button ID="Button1" runat="server" Text="发送欠费提醒" OnClick="Button1_Click" /></form>
</body>
</html>
