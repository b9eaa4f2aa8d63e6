<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Pictures.aspx.cs" Inherits="Pictures" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Billeder af tanken</title>
    <style type="text/css">
        .record1 { background-color:#ffffff; }
        .record2 { background-color:#eef2f6; }
        .recordCell { float:left; padding:2px; }
    </style>
    <script type="text/javascript">
        function OnMouseOver(row) { row.className = "record1"; row.style.backgroundColor = "#ffe8a0"; }
        function OnMouseOut(row, cssClass) { row.className = cssClass; row.style.backgroundColor = ""; }

        // Post the chosen picture back through the hidden download button
        function DownloadFile(pic_seq_no, file_name) {
            document.getElementById("HiddenField_pic_seq_no").value = pic_seq_no;
            document.getElementById("HiddenField_file_name").value = file_name;
            document.getElementById("Button_DownloadFile").click();
        }
    </script>
</head>
<body style="font-family:Verdana; font-size:10pt;">
    <form id="form1" runat="server" enctype="multipart/form-data">
        <div id="div_error" runat="server" style="display:none;"></div>
        <div id="div_default" runat="server">
            <h3>Billeder af tanken</h3>
            <div id="div_files" runat="server"></div>
            <p>
                Billede: <asp:FileUpload ID="Fileupload_Picture" runat="server" /><br />
                Kommentar: <asp:TextBox ID="TextBox_Comment" runat="server" Width="400px" /><br />
                <asp:Button ID="Button_Upload" runat="server" Text="Upload" OnClick="Button_Upload_Click" />
            </p>
            <asp:HiddenField ID="HiddenField_pic_seq_no" runat="server" />
            <asp:HiddenField ID="HiddenField_file_name" runat="server" />
            <asp:Button ID="Button_DownloadFile" runat="server" Text="Hent" OnClick="Button_DownloadFile_Click" style="display:none;" />
        </div>
        <p><a href="Message.aspx">Send besked</a></p>
    </form>
</body>
</html>
