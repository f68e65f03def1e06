<%@ Page Language="C#" Inherits="Phone_StudentPay_PayBillDownload" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>收据下载</title></head>
<body>
<h1>收据下载</h1>
<% foreach (var bill in billList) { var file = bill.BillNo + "-" + bill.Num + ".jpg"; %>
<p><img src="../../images/bill/<%: file %>" alt="<%: file %>" /><br /><a href="PayBillDownload.aspx?t=<%: Server.UrlEncode(file) %>">下载 <%: file %></a></p>
<% } %>
</body>
</html>
