<%@ Page Language="C#" Inherits="Phone_StudentPay_PayFeeList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>缴费</title></head>
<body>
<h1>缴费</h1>
<p>注册号: <%: strZcID %></p>
<p>学号: <%: strStID %></p>
<p>姓名: <%: strStudentName %></p>
<p>性别: <%: strSex %></p>
<p>班级: <%: strClass %></p>
<p>银行: <%: strBankPayType %> 系统类型: <%: strSysType %> 全部费用: <%: strIsAllFee %></p>
</body>
</html>
