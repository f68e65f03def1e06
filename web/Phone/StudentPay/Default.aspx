<%@ Page Language="C#" Inherits="Phone_StudentPay_Default" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: strStudentName %></title></head>
<body>
<h1><%: strStudentName %></h1>
<p>查询绑定: <%: strQueryBindState %></p>
<ul>
<% if (strIsPayFee != "1") { %><li><a href="PayFeeList.aspx?oi=<%: strOpenID %>">缴费</a></li><% } %>
<li><a href="QueryPayFeeList.aspx?oi=<%: strOpenID %>">缴费查询</a></li>
<% if (strIsUseBill == "1") { %><li><a href="ElectronicBill.aspx?oi=<%: strOpenID %>">电子收据</a></li><% } %>
<% if (IsUseElecInvoice == "1") { %><li><a href="ElecInvoice.aspx?oi=<%: strOpenID %>">电子发票</a></li><% } %>
</ul>
</body>
</html>
