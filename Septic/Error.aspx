<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Error.aspx.cs" Inherits="Error" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Fejl</title>
</head>
<body style="font-family:Verdana; font-size:10pt;">
    <form id="form1" runat="server">
        <div id="div_main" runat="server" style="color:red;"></div>
        <p><a href="Pictures.aspx">Tilbage til billederne</a></p>
    </form>
</body>
</html>
