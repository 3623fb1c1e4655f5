<%@ Page Language="C#" AutoEventWireup="false" Async="true" MasterPageFile="~/UserManagement/Site.Master" Inherits="FenvoRo.Exam" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="FenvoRo" %>
<asp:Content ContentPlaceHolderID="DisplayResult" runat="server">
  <asp:ScriptManager ID="ToolkitScriptManager1" runat="server" />
  <h1><asp:Label ID="module_header" runat="server" /></h1>
  <p><asp:Label ID="welcome_text" runat="server" /></p>
  <div><asp:Label ID="ExamInfoHeader" runat="server" />
    <asp:Label ID="TotalExamCountHeader" runat="server" /> <asp:Label ID="TotalExamCountLbl" runat="server" />
    <asp:Label ID="AdminExamCountHeader" runat="server" /> <asp:Label ID="AdminExamCountLbl" runat="server" Text="0" />
    <asp:Label ID="NonAdminExamCountHeader" runat="server" /> <asp:Label ID="NonAdminExamCountLbl" runat="server" Text="0" /></div>
  <div id="Wrapper" runat="server">
    <div id="LeftSideDiv" runat="server">
      <div id="LeftContentDiv" runat="server">
        <asp:Label ID="lblFilterHeadline" runat="server" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:DropDownList ID="ddlSchoolName" runat="server" />
        <telerik:RadDatePicker ID="radDatePicker" runat="server" />
        <asp:CheckBox ID="chkShowOld" runat="server" />
        <asp:Button ID="btnApplyFilter" runat="server" OnClick="btnApplyFilter_Click" />
        <asp:UpdateProgress ID="updateProgress" runat="server"><ProgressTemplate>...</ProgressTemplate></asp:UpdateProgress>
        <asp:UpdatePanel ID="upSelectedChangedAndLoad" runat="server"><ContentTemplate>
          <asp:Button ID="btnSelectedIndexChanged" runat="server" OnClick="btnSelectedIndexChanged_Click" style="display:none" />
          <asp:Label ID="AdminListHeader" runat="server" />
          <ajaxToolkit:Accordion ID="AdminExamPaneHolder" runat="server" />
          <div id="NoAdminFoundDiv" runat="server">-</div>
          <asp:Label ID="NonAdminListHeader" runat="server" />
          <ajaxToolkit:Accordion ID="NonAdminExamPaneHolder" runat="server" />
          <div id="NoNonAdminFoundDiv" runat="server" visible="false">-</div>
        </ContentTemplate></asp:UpdatePanel>
      </div>
    </div>
    <div id="RightSideDiv" runat="server">
      <div id="FunctionPanelHeaderDiv" runat="server"><asp:Label ID="FunctionPanelHeaderLbl" runat="server" /></div>
      <div id="RightSideContentDiv" runat="server">
        <div id="FunctionPanel" runat="server">
          <div id="AddExamButtonDiv" runat="server"><asp:Label ID="AddExamFunctionButtonLbl" runat="server" /><telerik:RadToolTip ID="AddExamFunctionButtonLblToolTip" runat="server" />
            <asp:Button ID="CreateManualButton" runat="server" OnClick="CreateManualButton_Click" /></div>
          <div id="EditExamButtonDiv" runat="server"><asp:Label ID="EditExamFunctionButtonLbl" runat="server" /><telerik:RadToolTip ID="EditExamFunctionButtonLblToolTip" runat="server" />
            <asp:Button ID="EditButton" runat="server" OnClick="EditButton_Click" /></div>
          <div id="CopyExamButtonDiv" runat="server"><asp:Label ID="CopyExamFunctionButtonLbl" runat="server" /><telerik:RadToolTip ID="CopyExamFunctionButtonLblToolTip" runat="server" />
            <asp:Button ID="CopyButton" runat="server" OnClick="CopyButton_Click" /></div>
          <div id="TransferExamButtonDiv" runat="server"><asp:Label ID="TransferExamFunctionButtonLbl" runat="server" /><telerik:RadToolTip ID="TransferExamFunctionButtonLblToolTip" runat="server" />
            <asp:Button ID="TransferButton" runat="server" OnClick="TransferButton_Click" /></div>
          <div id="ExportToCSVexam" runat="server"><asp:Label ID="ExportToCsvFunctionButtonLbl" runat="server" /><telerik:RadToolTip ID="ExportToCsvFunctionButtonLblRadToolTip" runat="server" />
            <asp:Button ID="ExportToCsv" runat="server" OnClick="ExportToCsv_Click" /></div>
          <div id="DeleteExamButtonDiv" runat="server"><asp:Label ID="DeleteExamFunctionButtonLbl" runat="server" /><telerik:RadToolTip ID="DeleteExamFunctionButtonLblToolTip" runat="server" />
            <asp:Button ID="DeleteButton" runat="server" OnClick="DeleteButton_Click" /></div>
        </div>
      </div>
    </div>
  </div>
  <asp:Button ID="NoneSelectedButton" runat="server" style="display:none" />
  <asp:Panel ID="NoneSelectedPopup" runat="server"><asp:Label ID="NoneSelectedHeaderLbl" runat="server" /> <asp:Label ID="NoneSelectedTextLbl" runat="server" />
    <asp:Button ID="NoneConfirm_Close" runat="server" Text="OK" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="NoneSelectedDialog" runat="server" TargetControlID="NoneSelectedButton" PopupControlID="NoneSelectedPopup" />
  <asp:Button ID="YesNoPopupButton" runat="server" style="display:none" />
  <asp:Panel ID="YesNoPopupPanel" runat="server"><asp:Label ID="lblYesNoPopupHeader" runat="server" /> <asp:Label ID="lblYesNoPopupText" runat="server" />
    <asp:Button ID="btnPopupYes" runat="server" Text="Yes" OnClick="btnPopupYes_Click" /> <asp:Button ID="btnPopupNo" runat="server" Text="No" OnClick="btnPopupNo_Click" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="YesNoPopup" runat="server" TargetControlID="YesNoPopupButton" PopupControlID="YesNoPopupPanel" />
  <asp:Button ID="ShowWaitPopup" runat="server" style="display:none" />
  <asp:Panel ID="WaitPopup" runat="server"><asp:Label ID="WaitTextLbl" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="ShowWaitPopup" PopupControlID="WaitPopup" />
  <asp:Button ID="ShowCopySelectPopup" runat="server" style="display:none" />
  <asp:Panel ID="ShowCopyPanel" runat="server"><asp:Label ID="lblHeadLineForSelectCopy" runat="server" />
    <asp:CheckBox ID="chkFiles" runat="server" /> <asp:CheckBox ID="chkStudents" runat="server" />
    <asp:Button ID="btnCopyExamWithOptions" runat="server" Text="OK" OnClick="btnCopyExamWithOptions_Click" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="ShowCopySelectDialog" runat="server" TargetControlID="ShowCopySelectPopup" PopupControlID="ShowCopyPanel" />
  <asp:Button ID="ShowEditExamButton" runat="server" style="display:none" />
  <asp:Panel ID="EditExamPopup" runat="server"><html:HtmlIframe ID="iframe_holder_EditExam" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="EditExamPopupDialog" runat="server" TargetControlID="ShowEditExamButton" PopupControlID="EditExamPopup" />
  <asp:Button ID="ShowCreateExamButton" runat="server" style="display:none" />
  <asp:Panel ID="CreateExamPopup" runat="server"><html:HtmlIframe ID="iframe_holder_CreateExam" runat="server" /></asp:Panel>
  <ajaxToolkit:ModalPopupExtender ID="CreateExamPopupDialog" runat="server" TargetControlID="ShowCreateExamButton" PopupControlID="CreateExamPopup" />
</asp:Content>
