<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Message.aspx.cs" Inherits="Message" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Besked om tømning af tanken</title>
    <script type="text/javascript">
        function Text(id) { return document.getElementById(id).textContent; }
        function Value(id) { return document.getElementById(id).value; }

        // Send "GetReport:" and the eight fields, tab separated, in the order GetReport reads them
        function SendReport() {
            var Command = "GetReport:" + [Value("HiddenField_SiteName"), Text("div_contactAddress"), Text("div_contactZip"),
                Text("div_contactTown"), Value("phone"), Value("email"), Value("emailReceipt"), Value("message")].join("\t");
            var context = "";
            document.getElementById("div_answer").innerHTML = "Sender ...";
            <%= _callbackstr %>;
        }

        function CallBackHandler(result, context) { document.getElementById("div_answer").innerHTML = result; }
        function OnError(message, context) { document.getElementById("div_answer").textContent = "Fejl: " + message; }
    </script>
</head>
<body style="font-family:Verdana; font-size:10pt;">
    <form id="form1" runat="server">
        <div id="div_image" runat="server"><div id="div_progVers" runat="server"></div></div>
        <div id="div_error" runat="server" style="display:none;">Der er ikke valgt et anlæg. Gå til <a href="Default.aspx">forsiden</a> og angiv anlæg og tank.</div>
        <div id="div_main" runat="server">
            <h3>Besked om tømning af tanken</h3>
            <asp:HiddenField ID="HiddenField_SiteName" runat="server" />
            <div id="div_contactAddress" runat="server"></div>
            <div id="div_contactZip" runat="server" style="display:inline;"></div>
            <div id="div_contactTown" runat="server" style="display:inline;"></div>
            <p>
                Telefon: <input id="phone" type="text" /><br />
                E-mail: <input id="email" type="text" /><br />
                Kvitteringsmail efter tømning:
                <select id="emailReceipt">
                    <option value="null">Ikke ændret</option>
                    <option value="1">Ja</option>
                    <option value="0">Nej</option>
                </select><br />
                Besked:<br /><textarea id="message" rows="6" cols="60"></textarea><br />
                <input type="button" value="Send" onclick="SendReport()" />
            </p>
            <div id="div_answer"></div>
            <p><a href="Pictures.aspx">Billeder af tanken</a></p>
            <div id="div_connectedTo" runat="server" style="font-size:7pt; color:gray;"></div>
        </div>
    </form>
</body>
</html>
