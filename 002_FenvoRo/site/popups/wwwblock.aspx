<%@ Page Language="C#" AutoEventWireup="false" Async="true" Inherits="FenvoRo.WWWBlock" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>UMS</title><telerik:RadCodeBlock ID="rcbCssHandler" runat="server"></telerik:RadCodeBlock></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <div id="popupMainContent" runat="server">
    <asp:ImageButton ID="CloseButton" runat="server" AlternateText="X" OnClick="CloseButton_Click" />
    <h3><asp:Label ID="HeaderLbl" runat="server" /></h3>
    <p><asp:Label ID="HelpLbl" runat="server" /></p>
    <asp:RadioButton ID="BlockNextMinutesSection" runat="server" GroupName="block" Checked="true" />
    <asp:TextBox ID="Slider_TargetControl" runat="server" />
    <ajaxToolkit:SliderExtender ID="NextMinutesSlider" runat="server" TargetControlID="Slider_TargetControl" BoundControlID="NextMinutesSliderValue" Minimum="5" Maximum="240" />
    <asp:Label ID="NextMinutesSliderValue" runat="server" /><br />
    <asp:RadioButton ID="BlockPlanningSection" runat="server" GroupName="block" />
    <asp:Label ID="BlockTimeLbl" runat="server" /> <telerik:RadTimePicker ID="RadBlockStartTime" runat="server" />
    <asp:Label ID="toTimeLbl" runat="server" /> <telerik:RadTimePicker ID="RadBlockEndTime" runat="server" />
    <asp:Label ID="DateLbl" runat="server" /> <telerik:RadDatePicker ID="radStartDate" runat="server" />
    <asp:GridView ID="ResultGridView" runat="server" AutoGenerateColumns="false">
      <Columns><asp:BoundField DataField="Name" /><asp:BoundField DataField="UserName" /></Columns>
    </asp:GridView>
    <asp:Button ID="OKButton" runat="server" OnClick="OKButton_Click" />
  </div>
  <asp:Button ID="NoneSelectedButton" runat="server" style="display:none" />
  <asp:Panel ID="NoneSelectedPopup" runat="server">
    <h3><asp:Label ID="NoneSelectedHeaderLbl" runat="server" /></h3>
    <p><asp:Label ID="NoneSelectedTextLbl" runat="server" /></p>
    <asp:Button ID="NoneConfirm_Close" runat="server" Text="OK" />
  </asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="NoneSelectedDialog" runat="server" TargetControlID="NoneSelectedButton" PopupControlID="NoneSelectedPopup" CancelControlID="NoneConfirm_Close" />
</form>
</body>
</html>
