<%@ Page Language="C#" Inherits="Phone_StudentPay_VaildCode" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>验证码</title></head>
<body>
<h1>验证码</h1>

</body>
</html>
