<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.QR" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
  <iframe id="qrView" src="QrView.aspx<%= Request.Url.Query %>" style="border:0;width:100%;height:100%"></iframe>
  <script type="text/javascript">
    setInterval(function () { document.getElementById('qrView').src = 'QrView.aspx<%= Request.Url.Query %>'; }, <%= RefreshInterval %>);
  </script>
</body>
</html>
