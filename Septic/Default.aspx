<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="_Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Tømning af bundfældningstanke</title>
</head>
<body style="font-family:Verdana; font-size:10pt;">
    <form id="form1" runat="server">
        <h3>Tømning af bundfældningstanke</h3>
        Anlægsnummer: <asp:TextBox ID="TextBox_SiteSeqNo" runat="server" /><br />
        Tanknummer: <asp:TextBox ID="TextBox_TankSeqNo" runat="server" /><br />
        <asp:Button ID="Button_Start" runat="server" Text="Vælg" OnClick="Button_Start_Click" />
        <div id="div_message" runat="server"></div>
        <p><a href="Message.aspx">Send besked</a> &middot; <a href="Pictures.aspx">Billeder af tanken</a></p>
    </form>
</body>
</html>
