<%@ Page Language="C#" Async="true" AutoEventWireup="false" Inherits="FenvoRo.showitrule" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>UMS</title></head>
<body>
<form id="form1" runat="server">
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
  <asp:ScriptManager ID="ajaxScriptManager" runat="server" />
  <asp:HiddenField ID="hfvITRule_ID" runat="server" />
  <asp:ImageButton ID="CloseButton" runat="server" OnClick="CloseButton_Click" />
  <asp:Label ID="ITRuleHeaderLbl" runat="server" />
  <asp:ImageButton ID="lang_dk" runat="server" OnClick="lang_dk_Click" />
  <asp:ImageButton ID="lang_uk" runat="server" OnClick="lang_uk_Click" />
  <div id="ITRuleHolder" runat="server"></div>
  <asp:Button ID="AgreeButton" runat="server" Text="OK" OnClick="AgreeButton_Click" />
  <asp:Button ID="DisagreeButton" runat="server" Text="Cancel" OnClick="DisagreeButton_Click" />
  <asp:TextBox ID="DisplayLanguage" runat="server" style="display:none" />
  <asp:Button ID="WarningButton" runat="server" style="display:none" />
  <asp:Panel ID="WarningPopup" runat="server">
    <asp:Label ID="lblExceptionDialogHeader" runat="server" />
    <asp:Label ID="lblExceptionDialogText" runat="server" />
    <asp:Button ID="OKWarning" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ExceptionDialog" runat="server" TargetControlID="WarningButton" PopupControlID="WarningPopup" />
</form>
</body>
</html>
