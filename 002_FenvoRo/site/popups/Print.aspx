<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.Print" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title></head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="scm" runat="server" />
    <asp:ImageButton ID="CloseButton" runat="server" OnClientClick="parent.CloseIframePopup('DisplayResult_SearchResultCtl_PrintPopupDialog'); return false;" />
    <asp:Label ID="HeaderLbl" runat="server" /> <asp:Label ID="HelpLbl" runat="server" />
    <asp:DropDownList ID="MergeLetter" runat="server" AutoPostBack="true" OnSelectedIndexChanged="MergeLetter_SelectedIndexChanged" />
    <asp:Image ID="PrintPreviewbox" runat="server" />
    <asp:Label ID="lblSortView" runat="server" /> <asp:DropDownList ID="ddlSortView" runat="server" />
    <asp:CheckBox ID="IncludeFuture" runat="server" />
    <asp:CheckBox ID="cbEnableCustomSubject" runat="server" AutoPostBack="true" OnCheckedChanged="cbEnableCustomSubject_CheckedChanged" />
    <asp:Label ID="lblCustomSubject" runat="server" /> <asp:TextBox ID="txbCustomSubject" runat="server" Enabled="false" />
    <asp:GridView ID="ResultGridView" runat="server" AutoGenerateColumns="false">
      <Columns>
        <asp:BoundField DataField="UserName" />
        <asp:BoundField DataField="Name" />
        <asp:BoundField DataField="Type" />
      </Columns>
    </asp:GridView>
    <asp:Button ID="PrintButton" runat="server" OnClick="PrintButton_Click" />
    <asp:Button ID="PreviewButton" runat="server" OnClick="PreviewButton_Click" />
    <asp:Button ID="CSVButton" runat="server" OnClick="CSVButton_Click" />
    <asp:Label ID="lblSendToSelf" runat="server" /> <asp:Button ID="MailButton" runat="server" OnClick="MailButton_Click" />
    <asp:Label ID="lblSendToUsers" runat="server" />
    <asp:Button ID="MailUsersButton" runat="server" OnClick="MailUsersButton_Click" />
    <asp:Button ID="btnMailToUsersPrivateMail" runat="server" OnClick="MailToUsersPrivate" />
    <asp:Button ID="btnSendToDigitalPost" runat="server" OnClick="DigitalPostUsersButton_Click" />
    <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
    <asp:Panel ID="WaitPopup" runat="server" Visible="false"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
    <asp:Button ID="ShowNotSent" runat="server" style="display:none" />
    <asp:Panel ID="NotSentPopup" runat="server"><asp:Label ID="lblNotSentHeader" runat="server" /> <asp:Label ID="lblNotSentContent" runat="server" /></asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="ShowNotSentPopup" runat="server" TargetControlID="ShowNotSent" PopupControlID="NotSentPopup" />
  </form>
</body>
</html>
