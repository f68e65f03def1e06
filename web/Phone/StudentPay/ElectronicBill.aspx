<%@ Page Language="C#" Inherits="Phone_StudentPay_ElectronicBill" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>电子收据</title></head>
<body>
<h1>电子收据</h1>
<p>学号: <%: strStID %></p>
<p>姓名: <%: strStudentName %></p>
<p>性别: <%: strSex %></p>
<p>班级: <%: strClass %></p>
</body>
</html>
