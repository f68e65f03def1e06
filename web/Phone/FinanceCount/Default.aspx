<%@ Page Language="C#" Inherits="Phone_FinanceCount_Default" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: strSTUFF_NAME %></title></head>
<body>
<h1><%: strSTUFF_NAME %></h1>
<p>工号: <%: strMobile %></p>
<p>统计区间: <%: strBegTime %> 至 <%: strEndTime %></p>
</body>
</html>
