<%@ Page Language="C#" AutoEventWireup="false" Inherits="FenvoRo.APPNews_new" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="FenvoRo" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
  <title>UMS</title>
  <telerik:RadCodeBlock ID="rcbCssHandler" runat="server" />
</head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
    <asp:ImageButton ID="CloseButton" runat="server" AlternateText="X" OnClick="CloseButton_Click" />
    <h2><asp:Label ID="APPNewsPopupHeaderLbl" runat="server" /></h2>
    <p><asp:Label ID="APPNewsPopupPopupHelpLbl" runat="server" /></p>
    <asp:Label ID="NewsSelectLbl" runat="server" />
    <asp:DropDownList ID="NewsDropDown" runat="server" AutoPostBack="true" OnSelectedIndexChanged="NewsDropDown_SelectedIndexChanged" />
    <asp:Label ID="lblPictureHeader" runat="server" /> <asp:Image ID="imgNewUpload" runat="server" />
    <telerik:RadAsyncUpload ID="RadAsyncUpload1" runat="server" MaxFileInputsCount="1" />
    <asp:Label ID="AppNewsTitelLbl" runat="server" /> <asp:TextBox ID="NewsTitel" runat="server" />
    <asp:Label ID="NewsSendLbl" runat="server" /> <asp:TextBox ID="StartDate" runat="server" /> <asp:Image ID="Image2" runat="server" />
    <asp:Label ID="PeriodLbl" runat="server" /> <asp:TextBox ID="EndDate" runat="server" /> <asp:Image ID="Image1" runat="server" />
    <asp:Label ID="NewsLbl" runat="server" />
    <asp:Label ID="AppNumberOfCharsLabel" runat="server" /><asp:Label ID="AppNumberOfCharsLeftTextBox" runat="server" ClientIDMode="Static" />
    <asp:TextBox ID="MessageText" runat="server" TextMode="MultiLine" />
    <asp:Label ID="NewsSelectRecLbl" runat="server" />
    <asp:ListBox ID="RecipientsListbox" runat="server" />
    <asp:Button ID="AddGroupBtn" runat="server" />
    <asp:Button ID="DeleteGroupBtn" runat="server" OnClick="DeleteGroupBtn_Click" />
    <asp:Label ID="lblPushSettingsHeadline" runat="server" /> <asp:CheckBox ID="chkSendPushNotification" runat="server" />
    <asp:Button ID="APPNewsDeleteButton" runat="server" OnClick="APPNewsDeleteButton_Click" />
    <asp:Button ID="APPNewsUpdateButton" runat="server" OnClick="APPNewsUpdateButton_Click" />
    <asp:Button ID="AppNewsCancelButton" runat="server" OnClick="AppNewsCancelButton_Click" />
    <asp:Button ID="Upload" runat="server" style="display:none" OnClick="Upload_Click" />
    <asp:Button ID="ValidationFailed" runat="server" style="display:none" OnClick="ValidationFailed_Click" />
    <asp:TextBox ID="txtFilename" runat="server" style="display:none" />
    <asp:Panel ID="AddGroupPopup" runat="server" style="display:none">
      <asp:ImageButton ID="CancelAddUserButton" runat="server" AlternateText="X" />
      <html:HtmlIframe ID="IframeHolder_UserPickerPage" runat="server" src="/Impact_AcademicWeb/AppSearchGroups.aspx" />
      <asp:GridView ID="GridView1" runat="server" />
      <asp:Button ID="CloseAddUserButton" runat="server" Text="OK" />
    </asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="AddGroupPopupDialog" runat="server" TargetControlID="AddGroupBtn" PopupControlID="AddGroupPopup" CancelControlID="CloseAddUserButton" />
    <asp:Button ID="ShowErrorOK" runat="server" style="display:none" />
    <asp:Panel ID="ShowErrorPopup" runat="server" style="display:none">
      <asp:Label ID="lblErrorHeader" runat="server" /> <asp:Label ID="lblErrorMessage" runat="server" />
      <asp:Button ID="ShowError_Close" runat="server" Text="OK" />
    </asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="ShowErrorDialog" runat="server" TargetControlID="ShowErrorOK" PopupControlID="ShowErrorPopup" CancelControlID="ShowError_Close" />
    <asp:Button ID="CloseWindow" runat="server" style="display:none" />
  </form>
</body>
</html>
