<%@ Page Language="C#" Inherits="Phone_StudentPay_QueryPayFeeList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>缴费查询</title></head>
<body>
<h1>缴费查询</h1>
<p>注册号: <%: strFtablename %> 学期: <%: strTerm %></p>
<p>学号: <%: strStID %></p>
<p>姓名: <%: strStudentName %></p>
<p>性别: <%: strSex %></p>
<p>班级: <%: strClass %></p>
</body>
</html>
