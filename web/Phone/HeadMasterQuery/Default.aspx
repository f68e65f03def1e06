<%@ Page Language="C#" Inherits="Phone_HeadMasterQuery_Default" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: strSTUFF_NAME %></title></head>
<body>
<h1><%: strSTUFF_NAME %></h1>

</body>
</html>
