<%@ Page Language="C#" Inherits="Phone_StudentPay_ElecInvoiceQuery" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>电子发票查询</title></head>
<body>
<h1>电子发票查询</h1>
<p>发票地址: <a href="<%: Surl %>"><%: Surl %></a></p>
<p>提取码: <%: Scode %></p>
</body>
</html>
