<%@ Page Language="C#" Inherits="Phone_UserDel" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>解除绑定</title></head>
<body>
<h1>解除绑定</h1>
<form runat="server"></form>
</body>
</html>
