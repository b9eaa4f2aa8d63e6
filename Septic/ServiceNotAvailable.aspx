<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Servicen er ikke tilgængelig</title>
</head>
<body style="font-family:Verdana; font-size:10pt;">
    <p>Servicen er ikke tilgængelig i øjeblikket.<br />Prøv venligst igen senere.</p>
</body>
</html>
