<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SearchResultControl" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<%@ Register TagPrefix="ajaxToolkit" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="FenvoRo" %>
<asp:Button ID="noEnter" runat="server" Style="display:none" OnClientClick="return false;" />
<div id="Wrapper" runat="server"></div>
<div id="LeftSideDiv" runat="server"></div>
<div id="SearchResults" runat="server"></div>
<div id="LeftContentDiv" runat="server"></div>
<div id="HeaderLeftSideDiv" runat="server"></div>
<div id="ListTopBar" runat="server"></div>
<a id="A1" runat="server" onserverclick="SortByLogin"></a>
<img id="A1_image" runat="server" alt="" />
<a id="A2" runat="server" onserverclick="SortByDisplayName"></a>
<img id="A2_image" runat="server" alt="" />
<div id="Admin_overview" runat="server"></div>
<div id="overviewTodayWidget" runat="server"></div>
<div id="exceptionholder" runat="server"></div>
<div id="exceptionDiv" runat="server"></div>
<div id="RightSideDiv" runat="server"></div>
<div id="FunctionPanelHeaderDiv" runat="server"></div>
<div id="RightSideContentDiv" runat="server"></div>
<div id="FunctionPanel" runat="server"></div>
<div id="SendSMSButtonDiv" runat="server"></div>
<div id="ChangeOthersPasswordButtonDiv" runat="server"></div>
<div id="ActivateDeactivateButtonDiv" runat="server"></div>
<div id="Absense_StatDiv" runat="server"></div>
<a id="Absense_StatLink" runat="server"></a>
<div id="Absense_RegDiv" runat="server"></div>
<a id="Absense_RegLink" runat="server"></a>
<div id="SMSGuardianDiv" runat="server"></div>
<div id="MissingNumbersDiv" runat="server"></div>
<div id="CreateMassUsersDiv" runat="server"></div>
<div id="EditMassUsersDiv" runat="server"></div>
<div id="DeleteMassUsersDiv" runat="server"></div>
<div id="CreateGuestUserDiv" runat="server"></div>
<div id="EditGuestUserDiv" runat="server"></div>
<div id="DeleteGuestUserDiv" runat="server"></div>
<div id="CreateBlockDiv" runat="server"></div>
<div id="RemoveBlockDiv" runat="server"></div>
<div id="ShowBlocksDiv" runat="server"></div>
<div id="FindUserByIDdiv" runat="server"></div>
<div id="PaperCutSaveInfoDiv" runat="server"></div>
<div id="PrintButtonDiv" runat="server"></div>
<div id="CsvButtonDiv" runat="server"></div>
<div id="SchemaLookupDiv" runat="server"></div>
<div id="ExcludeAdminCreateExceptionDiv" runat="server"></div>
<div id="ExcludeAdminCreateExceptionCourseDiv" runat="server"></div>
<div id="ExcludeAdminShowExclusionDiv" runat="server"></div>
<div id="ExcludeAdminDeleteExceptionDiv" runat="server"></div>
<div id="CardAdminCreateDiv" runat="server"></div>
<div id="AbsenceAdminManageExceptionsDiv" runat="server"></div>
<div id="AbsenceAdminManageCardsDiv" runat="server"></div>
<div id="TakePhotoButtonDiv" runat="server"></div>
<div id="TakePhotoUploadButtonDiv" runat="server"></div>
<div id="ShoppingCartDiv" runat="server"></div>
<div id="AddToListButtonDiv" runat="server"></div>
<div id="ShowShoppingCartDiv" runat="server"></div>
<div id="PhoneNumberCheck" runat="server"></div>
<div id="SaveShoppingCartDiv" runat="server"></div>
<div id="RemoveFromShoppingCartDiv" runat="server"></div>
<div id="InternetBlockDiv" runat="server"></div>
<div id="RightSchemaPanel" runat="server"></div>
<div id="classListDiv" runat="server"></div>
<div id="GroupByActivityCell" runat="server"></div>
<div id="lblNoteVisibleInfo" runat="server"></div>
<div id="PreviousCheckinsDiv" runat="server"></div>
<div id="PreviousCheckoutsDiv" runat="server"></div>
<div id="lblCheckoutStudentTeacherNote" runat="server"></div>
<div id="AbsenceProtocolDiv" runat="server"></div>
<div id="MainTimelineAndFunctions" runat="server"></div>
<div id="camNotFound" runat="server"></div>
<div id="startbuttonText" runat="server"></div>
<div id="clearPhotoText" runat="server"></div>
<div id="showOverlayText" runat="server"></div>
<div id="closeCameraWindowText" runat="server"></div>
<html:HtmlIframe ID="iframe_holder_CreateBlock" runat="server" />
<html:HtmlIframe ID="iframe_holder_ShowStudentsBlocks" runat="server" />
<html:HtmlIframe ID="iframe_holder_CreateAbsenceExcludeAdmin" runat="server" />
<html:HtmlIframe ID="iframe_holder_SMS" runat="server" />
<html:HtmlIframe ID="iframe_holder_ChangeOther" runat="server" />
<html:HtmlIframe ID="iframe_holder_activate" runat="server" />
<html:HtmlIframe ID="iframe_holder_print" runat="server" />
<html:HtmlIframe ID="iframe_holder_guestusers" runat="server" />
<html:HtmlIframe ID="iframe_holder_multiusers" runat="server" />
<html:HtmlIframe ID="iframe_holder_COP" runat="server" />
<html:HtmlIframe ID="iframe_holder_SearchByPaperCutID" runat="server" />
<asp:Label ID="searchResultPrefixLbl" runat="server" />
<asp:Label ID="hitCountLbl" runat="server" />
<asp:Label ID="searchResultPostfixLbl" runat="server" />
<asp:Label ID="AbsenceAdminHeaderLbl" runat="server" />
<asp:Label ID="idHeaderLbl" runat="server" />
<asp:Label ID="PeriodHeaderLbl" runat="server" />
<asp:Label ID="NameHeaderLbl" runat="server" />
<asp:Label ID="lblBlockFromHeader" runat="server" />
<asp:Label ID="InternetBlockTypeHeaderLbl" runat="server" />
<asp:Label ID="lblBlockToHeader" runat="server" />
<asp:Label ID="lblPaperCutID" runat="server" />
<asp:Label ID="TypeHeaderLbl" runat="server" />
<asp:Label ID="CardAdmindayHeaderLbl" runat="server" />
<asp:Label ID="CardAdmintimeHeaderLbl" runat="server" />
<asp:Label ID="CardAdminterminalHeaderLbl" runat="server" />
<asp:CheckBox ID="Select_All" runat="server" />
<asp:DataList ID="SearchDataList" runat="server" Visible="false">
      <HeaderTemplate></HeaderTemplate>
      <ItemTemplate>
        <asp:CheckBox ID="Selected" runat="server" style='<%# Eval("SelectBoxStyle") %>' />
        <asp:Label ID="lblObjectTypeShort" runat="server" Text='<%# Eval("TYPE") %>' Visible="false" />
        <asp:Label ID="lblLoginName" runat="server" Text='<%# Eval("LOGIN") %>' />
        <span <%# Eval("ActivityClick") %>><asp:Label ID="lblObjectName" runat="server" Text='<%# Eval("DISPLAYNAME") %>' /></span>
        <asp:Label ID="lblObjectType" runat="server" Text='<%# Eval("TypeName") %>' />
        <asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' Visible="false" />
        <asp:Label ID="lblBlockFrom" runat="server" Text='<%# Eval("blockFrom") %>' />
        <asp:Label ID="lblBlockTo" runat="server" Text='<%# Eval("blockTo") %>' />
      </ItemTemplate>
    </asp:DataList>
<asp:DataList ID="DataListInternetBlock" runat="server">
      <ItemTemplate>
        <asp:CheckBox ID="Selected" runat="server" style='<%# Eval("SelectBoxStyle") %>' />
        <asp:Label ID="lblObjectTypeShort" runat="server" Text='<%# Eval("TYPE") %>' Visible="false" />
        <asp:Label ID="lblLoginName" runat="server" Text='<%# Eval("LOGIN") %>' />
        <span <%# Eval("ActivityClick") %>><asp:Label ID="lblObjectName" runat="server" Text='<%# Eval("DISPLAYNAME") %>' /></span>
        <asp:Label ID="lblObjectType" runat="server" Text='<%# Eval("TypeName") %>' />
        <asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' Visible="false" />
        <asp:Label ID="lblBlockFrom" runat="server" Text='<%# Eval("blockFrom") %>' />
        <asp:Label ID="lblBlockTo" runat="server" Text='<%# Eval("blockTo") %>' />
      </ItemTemplate>
    </asp:DataList>
<asp:DataList ID="PaperCutDataList" runat="server">
      <ItemTemplate>
        <asp:CheckBox ID="Selected" runat="server" style='<%# Eval("SelectBoxStyle") %>' />
        <asp:Label ID="lblObjectTypeShort" runat="server" Text='<%# Eval("TYPE") %>' Visible="false" />
        <asp:Label ID="lblLoginName" runat="server" Text='<%# Eval("LOGIN") %>' />
        <span <%# Eval("ActivityClick") %>><asp:Label ID="lblObjectName" runat="server" Text='<%# Eval("DISPLAYNAME") %>' /></span>
        <asp:Label ID="lblObjectType" runat="server" Text='<%# Eval("TypeName") %>' />
        <asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' Visible="false" />
        <asp:Label ID="lblBlockFrom" runat="server" Text='<%# Eval("blockFrom") %>' />
        <asp:Label ID="lblBlockTo" runat="server" Text='<%# Eval("blockTo") %>' />
      </ItemTemplate>
    </asp:DataList>
<asp:DataList ID="ExcludeAdminDataList" runat="server">
      <ItemTemplate>
        <asp:CheckBox ID="Selected" runat="server" style='<%# Eval("SelectBoxStyle") %>' />
        <asp:Label ID="lblObjectTypeShort" runat="server" Text='<%# Eval("TYPE") %>' Visible="false" />
        <asp:Label ID="lblLoginName" runat="server" Text='<%# Eval("LOGIN") %>' />
        <span <%# Eval("ActivityClick") %>><asp:Label ID="lblObjectName" runat="server" Text='<%# Eval("DISPLAYNAME") %>' /></span>
        <asp:Label ID="lblObjectType" runat="server" Text='<%# Eval("TypeName") %>' />
        <asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' Visible="false" />
        <asp:Label ID="lblBlockFrom" runat="server" Text='<%# Eval("blockFrom") %>' />
        <asp:Label ID="lblBlockTo" runat="server" Text='<%# Eval("blockTo") %>' />
      </ItemTemplate>
    </asp:DataList>
<asp:DataList ID="CardAdminDataList" runat="server">
      <HeaderTemplate></HeaderTemplate>
      <ItemTemplate>
        <asp:CheckBox ID="Selected" runat="server" style='<%# Eval("SelectBoxStyle") %>' />
        <asp:Label ID="lblObjectTypeShort" runat="server" Text='<%# Eval("TYPE") %>' Visible="false" />
        <asp:Label ID="lblLoginName" runat="server" Text='<%# Eval("LOGIN") %>' />
        <span <%# Eval("ActivityClick") %>><asp:Label ID="lblObjectName" runat="server" Text='<%# Eval("DISPLAYNAME") %>' /></span>
        <asp:Label ID="lblObjectType" runat="server" Text='<%# Eval("TypeName") %>' />
        <asp:Label ID="lblTimeStamp" runat="server" Text='<%# Eval("TimeStamp") %>' />
        <asp:Label ID="lblTerminalName" runat="server" Text='<%# Eval("TerminalName") %>' />
        <asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' Visible="false" />
        <asp:Label ID="lblBlockFrom" runat="server" Text='<%# Eval("blockFrom") %>' />
        <asp:Label ID="lblBlockTo" runat="server" Text='<%# Eval("blockTo") %>' />
      </ItemTemplate>
    </asp:DataList>
<telerik:RadRadialGauge ID="SickGauge" runat="server" />
<asp:Label ID="lblGaugeText" runat="server" />
<asp:Label ID="lblExcepHeader" runat="server" />
<asp:Label ID="FunctionPanelHeaderLbl" runat="server" />
<asp:Label ID="SendSMSFunctionButtonLbl" runat="server" />
<telerik:RadToolTip ID="SendSMSFunctionButtonLblToolTip" runat="server" />
<asp:Label ID="ChangeOthersPasswordFunctionButtonLbl" runat="server" />
<telerik:RadToolTip ID="ChangeOthersPasswordFunctionButtonLblToolTip" runat="server" />
<asp:Label ID="ActivateDeactivateFunctionButtonLbl" runat="server" />
<telerik:RadToolTip ID="ActivateDeactivateFunctionButtonLblToolTip" runat="server" />
<asp:Label ID="Absense_StatLbl" runat="server" />
<telerik:RadToolTip ID="Absense_StatLblToolTip" runat="server" />
<asp:Label ID="Absense_RegLbl" runat="server" />
<telerik:RadToolTip ID="Absense_RegLblToolTip" runat="server" />
<asp:Label ID="SendMessageToGuardiansLbl" runat="server" />
<telerik:RadToolTip ID="SendMessageToGuardiansLblToolTip" runat="server" />
<asp:Label ID="SMSShowNoNumbersLbl" runat="server" />
<telerik:RadToolTip ID="SMSShowNoNumbersLblToolTip" runat="server" />
<asp:Label ID="CreateMassFunctionButtonLbl" runat="server" />
<telerik:RadToolTip ID="CreateMassFunctionButtonLblToolTip" runat="server" />
<asp:Label ID="EditMassFunctionButtonLbl" runat="server" />
<telerik:RadToolTip ID="EditMassFunctionButtonLblToolTip" runat="server" />
<asp:Label ID="DeleteMassFunctionButtonLbl" runat="server" />
<telerik:RadToolTip ID="DeleteMassUsersDivToolTip" runat="server" />
<asp:Label ID="CreateGuestuserButtonLbl" runat="server" />
<telerik:RadToolTip ID="CreateGuestuserButtonLblToolTip" runat="server" />
<asp:Label ID="EditGuestuserButtonLbl" runat="server" />
<telerik:RadToolTip ID="EditGuestuserButtonLblToolTip" runat="server" />
<asp:Label ID="DeleteGuestuserButtonLbl" runat="server" />
<telerik:RadToolTip ID="DeleteGuestuserButtonLblToolTip" runat="server" />
<asp:Label ID="CreateBlockButtonLbl" runat="server" />
<telerik:RadToolTip ID="CreateBlockButtonLblToolTip" runat="server" />
<div id="RemoveBlockLi" runat="server"></div>
<asp:Label ID="RemoveBlockButtonLbl" runat="server" />
<telerik:RadToolTip ID="RemoveBlockButtonLblToolTip" runat="server" />
<asp:Label ID="ShowBlocksButtonLbl" runat="server" />
<telerik:RadToolTip ID="ShowBlocksButtonLblToolTip" runat="server" />
<asp:Label ID="lblFindUserByID" runat="server" />
<telerik:RadToolTip ID="lblFindUserByIDToolTip" runat="server" />
<asp:Label ID="lblPaperCutSaveInfo" runat="server" />
<telerik:RadToolTip ID="lblPaperCutSaveInfoToolTip" runat="server" />
<asp:Label ID="PrintFunctionButtonLbl" runat="server" />
<telerik:RadToolTip ID="PrintFunctionButtonLblToolTip" runat="server" />
<asp:Label ID="CSVButtonLbl" runat="server" />
<telerik:RadToolTip ID="CSVButtonLblToolTip" runat="server" />
<asp:Label ID="GetSchemaFunctionButtonLbl" runat="server" />
<telerik:RadToolTip ID="GetSchemaFunctionButtonLblToolTip" runat="server" />
<asp:Label ID="ExcludeAdminCreateExceptionLbl" runat="server" />
<telerik:RadToolTip ID="ExcludeAdminCreateExceptionToolTip" runat="server" />
<asp:Label ID="ExcludeAdminCreateExceptionCourseLbl" runat="server" />
<telerik:RadToolTip ID="ExcludeAdminCreateExceptionCourseToolTip" runat="server" />
<asp:Label ID="ExcludeAdminShowExclusionLbl" runat="server" />
<telerik:RadToolTip ID="ExcludeAdminShowExclusionToolTip" runat="server" />
<asp:Label ID="ExcludeAdminDeleteExceptionLbl" runat="server" />
<telerik:RadToolTip ID="ExcludeAdminDeleteExceptionToolTip" runat="server" />
<asp:Label ID="CardAdminCreateLbl" runat="server" />
<telerik:RadToolTip ID="CardAdminCreateToolTip" runat="server" />
<asp:Label ID="AbsenceAdminManageExceptionsLbl" runat="server" />
<telerik:RadToolTip ID="AbsenceAdminManageExceptionsToolTip" runat="server" />
<asp:Label ID="AbsenceAdminManageCardsLbl" runat="server" />
<telerik:RadToolTip ID="CardCheckInOutFunctionButtonLblToolTip" runat="server" />
<asp:Label ID="TakePhotoButtonLbl" runat="server" />
<telerik:RadToolTip ID="TakePhotoButtonLblToolTip" runat="server" />
<asp:Label ID="TakePhotoUploadButtonLbl" runat="server" />
<telerik:RadToolTip ID="TakePhotoUploadButtonLblToolTip" runat="server" />
<asp:Label ID="lblListFunctionText" runat="server" />
<asp:Label ID="lblAddToShoppingCart" runat="server" />
<telerik:RadToolTip ID="lblAddToShoppingCartToolTip" runat="server" />
<asp:Label ID="lblShowShoppingCart" runat="server" />
<telerik:RadToolTip ID="lblShowShoppingCartToolTip" runat="server" />
<asp:Label ID="lblCheckShoppingCart" runat="server" />
<telerik:RadToolTip ID="lblCheckShoppingCartToolTip" runat="server" />
<asp:Label ID="lblSaveShoppingCart" runat="server" />
<telerik:RadToolTip ID="lblSaveShoppingCartToolTip" runat="server" />
<asp:Label ID="lblRemoveFromShoppingCart" runat="server" />
<telerik:RadToolTip ID="lblRemoveFromShoppingCartToolTip" runat="server" />
<telerik:RadToolTip ID="ScrollPrevASPButtonToolTip" runat="server" />
<telerik:RadToolTip ID="ScrollNextASPButtonToolTip" runat="server" />
<asp:Label ID="SchemaPanelLbl" runat="server" />
<asp:Label ID="SchemaHoursList" runat="server" />
<asp:Label ID="FutureBlockHeaderLbl" runat="server" />
<asp:Label ID="FutureBlockTextLbl" runat="server" />
<asp:Label ID="IncludeFutureInCSVHeader" runat="server" />
<asp:Label ID="IncludeFutureInCSVCheckLabel" runat="server" />
<asp:Label ID="DayHeader" runat="server" />
<asp:Label ID="MarkToDayLbl" runat="server" />
<asp:Label ID="SelectDateLbl" runat="server" />
<asp:Label ID="lblShowPictures" runat="server" />
<asp:Label ID="lblPresent" runat="server" />
<asp:Label ID="lblLate" runat="server" />
<asp:Label ID="lblApproved" runat="server" />
<asp:Label ID="lblNotApproved" runat="server" />
<asp:Label ID="ClassListHeader" runat="server" />
<asp:Label ID="lblGroupByActivity" runat="server" />
<asp:Label ID="lblMinutesToAddHeader" runat="server" />
<asp:Label ID="lblMinutesTOAddDescription" runat="server" />
<asp:Label ID="lblCheckinStudentHeader" runat="server" />
<asp:Label ID="lblCheckinStudentDescription" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:Label ID="lblForCheckins" runat="server" />
<asp:Label ID="lblCheckoutStudentHeader" runat="server" />
<asp:Label ID="lblCheckoutStudentDescription" runat="server" />
<asp:Label ID="Label2" runat="server" />
<asp:Label ID="lblForCheckouts" runat="server" />
<asp:Label ID="lblAbsenceExcludeAdminShowExclusionHeadline" runat="server" />
<asp:Label ID="LblCardAdminConfirmHeaderText" runat="server" />
<asp:Label ID="LblCardAdminConfirmText" runat="server" />
<asp:Label ID="lblWarningText" runat="server" />
<asp:Label ID="NoneSelectedHeaderLbl" runat="server" />
<asp:Label ID="NoneSelectedTextLbl" runat="server" />
<asp:Label ID="WaitTextLbl" runat="server" />
<asp:Label ID="WarningHeaderLbl" runat="server" />
<asp:Label ID="WarningTextLbl" runat="server" />
<asp:Label ID="lblUpdatePhotoHeader" runat="server" />
<asp:Label ID="lblUpdatePhotoHelp" runat="server" />
<asp:Label ID="lblGuidelines" runat="server" />
<asp:Label ID="lblErrorHeadline" runat="server" />
<asp:Label ID="lblErrorDescription" runat="server" />
<asp:Label ID="lblFullErrorDescription" runat="server" />
<asp:TextBox ID="txtNote" runat="server" />
<asp:TextBox ID="ClickedHour" runat="server" />
<asp:TextBox ID="DrillDownDescription" runat="server" />
<asp:TextBox ID="hiddenCatIDs" runat="server" />
<asp:TextBox ID="PrevSearch" runat="server" />
<asp:DropDownList ID="ddlPreviousCheckins" runat="server" />
<asp:DropDownList ID="ddlPreviousCheckouts" runat="server" />
<asp:DropDownList ID="cboSortType" runat="server" ><asp:ListItem Value="asc" Selected="True">asc</asp:ListItem><asp:ListItem Value="desc">desc</asp:ListItem></asp:DropDownList>
<asp:Repeater ID="Timeline" runat="server" OnItemDataBound="Timeline_ItemDataBound"><ItemTemplate><span><%# Eval("TimeText") %> <%# Eval("DisplayText") %></span></ItemTemplate><FooterTemplate><asp:Label ID="lblNoRecordsFound" runat="server" Visible="false" /></FooterTemplate></asp:Repeater>
<div id="ClassThingy" runat="server"><asp:Repeater ID="ClassListRepeater" runat="server" OnItemDataBound="ClassListRepeater_ItemDataBound"><ItemTemplate>
  <div class="<%# (bool)Eval("ShowPictures") && Eval("Picture") != null ? Eval("CssClassPerson") : Eval("CssClassPersonNoPicture") %>"><asp:Image runat="server" ImageUrl='<%# Eval("Picture") %>' Visible='<%# (bool)Eval("ShowPictures") && Eval("Picture") != null %>' /><span id="INFO" runat="server"><%# Eval("Studienr") %> <%# Eval("Fornavne") %> <%# Eval("Efternavn") %></span><span id="INFOONE" runat="server"></span>
  <asp:Repeater ID="AppointmentsOnStudentRepeater" runat="server"><ItemTemplate><span><%# Eval("Status") %></span></ItemTemplate></asp:Repeater></div>
</ItemTemplate></asp:Repeater></div>
<div id="ActivityGroupWrapper" runat="server"><asp:Repeater ID="ActivityGroupRepeater" runat="server" OnItemDataBound="ActivityGroupRepeater_ItemDataBound"><ItemTemplate>
  <div><%# Eval("DisplayText") %><asp:Repeater ID="ActivityStudentsRepeater" runat="server"><ItemTemplate>
    <div class="<%# (bool)Eval("ShowPictures") && Eval("Picture") != null ? Eval("CssClassPerson") : Eval("CssClassPersonNoPicture") %>"><asp:Image runat="server" ImageUrl='<%# Eval("Picture") %>' Visible='<%# (bool)Eval("ShowPictures") && Eval("Picture") != null %>' /><span id="INFO_Activity" runat="server"><%# Eval("Studienr") %> <%# Eval("Fornavne") %> <%# Eval("Efternavn") %></span>
    <asp:Repeater ID="AppointmentsOnActivityStudentRepeater" runat="server"><ItemTemplate><span><%# Eval("Status") %></span></ItemTemplate></asp:Repeater></div>
  </ItemTemplate></asp:Repeater></div>
</ItemTemplate></asp:Repeater></div>
<asp:CheckBox ID="MarkToDay" runat="server" AutoPostBack="true" OnCheckedChanged="MarkAllAppointmentsToday" />
<asp:CheckBox ID="chkShowPictures" runat="server" AutoPostBack="true" OnCheckedChanged="ShowHidePictures" />
<asp:CheckBox ID="chkGroupByActivity" runat="server" AutoPostBack="true" OnCheckedChanged="GroupByActivity_CheckedChanged" />
<asp:CheckBox ID="chkNoteVisibleForStudent" runat="server" />
<asp:CheckBox ID="chkPreviousCheckins" runat="server" />
<asp:CheckBox ID="chkCheckinStudentCreateTeacherNote" runat="server" />
<asp:CheckBox ID="chkPreviousCheckouts" runat="server" />
<asp:CheckBox ID="chkCheckoutStudentCreateTeacherNote" runat="server" />
<asp:CheckBox ID="DrillDown" runat="server" />
<asp:CheckBox ID="Precise" runat="server" />
<asp:CheckBox ID="AllSelected" runat="server" />
<asp:CheckBox ID="IncludeFutureInCSVCheck" runat="server" />
<asp:CheckBox ID="CropImageCheckbox" runat="server" />
<asp:Image ID="imgPresentPaint" runat="server" />
<asp:Image ID="imgLatePaint" runat="server" />
<asp:Image ID="imgLegalAbsencePaint" runat="server" />
<asp:Image ID="imgIllegalAbsencePaint" runat="server" />
<asp:Image ID="OldImage" runat="server" />
<asp:LinkButton ID="ApproveLink" runat="server" OnClick="ApproveSelected" />
<asp:LinkButton ID="ScrollPrevASPButton" runat="server" OnClick="ScrollPrevDate" />
<asp:LinkButton ID="ScrollNextASPButton" runat="server" OnClick="ScrollNextDate" />
<asp:LinkButton ID="JumpToDay" runat="server" OnClick="GoToToday" />
<asp:LinkButton ID="PresentPaint" runat="server" OnClick="ChangePaint" />
<asp:LinkButton ID="LatePaint" runat="server" OnClick="ChangePaint" />
<asp:LinkButton ID="LegalAbsencePaint" runat="server" OnClick="ChangePaint" />
<asp:LinkButton ID="IllegalAbsencePaint" runat="server" OnClick="ChangePaint" />
<asp:ImageButton ID="CardAdminCloseButton" runat="server" />
<asp:ImageButton ID="ImageButton1" runat="server" />
<asp:ImageButton ID="ibtnShowFullErrorDescription" runat="server" />
<asp:Button ID="AbsenceProtocolCheckinOnStudentButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="btnCheckinCancel" runat="server" />
<asp:Button ID="AbsenceProtocolCheckoutOnStudentButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="btnCheckoutCancel" runat="server" />
<asp:Button ID="btnWarningOK" runat="server" />
<asp:Button ID="AbsenceProtocolMinutesLateSaveButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="btnCancelMinutesOnLate" runat="server" />
<asp:Button ID="DrillDownNew" runat="server" OnClick="DrillDownNew_Click" />
<asp:Button ID="NoneConfirm_Close" runat="server" />
<asp:Button ID="AddToShoppingCart" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="CheckShoppingCart" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="RemoveFromShoppingCart" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="ShowShoppingCart" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="SaveShoppingCart" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="RemoveFutureBlockButton" runat="server" />
<asp:Button ID="btnRemoveOtherUsers" runat="server" />
<asp:Button ID="FutureBlockCancelButton" runat="server" />
<asp:Button ID="ShowBlockPopupButton" runat="server" />
<asp:Button ID="ShowStudentsBlocks" runat="server" />
<asp:Button ID="CreateExceptionPopupButton" runat="server" />
<asp:Button ID="btnAbsenceExcludeAdminShowExclusion" runat="server" />
<asp:Button ID="btnAbsenceExcludeAdminShowExclusionsOK" runat="server" />
<asp:Button ID="btnCardAdminCardDetails" runat="server" />
<asp:Button ID="CardAdminConfirmOK" runat="server" />
<asp:Button ID="btnCardAdminCheckIn" runat="server" OnClick="OKWarning_Click" />
<asp:Button ID="btnCardAdminCheckOut" runat="server" OnClick="OKWarning_Click" />
<asp:Button ID="btnSaveNote" runat="server" OnClick="btnSaveNote_Click" />
<asp:Button ID="btnCancelNote" runat="server" />
<asp:Button ID="btnCloseCardEntries" runat="server" />
<asp:Button ID="SMSButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="SMSGuardianButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="SMSShowNoNumbers" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="SMSAllStudentsButton" runat="server" />
<asp:Button ID="SMSAllEmployeeButton" runat="server" />
<asp:Button ID="SMSAllButton" runat="server" />
<asp:Button ID="DeactivateButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="CreateMassButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="EditMassButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="DeleteMassButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="CreateGuestUserButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="EditGuestUserButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="DeleteGuestUserButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="PrintButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="CSVButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="CreateBlockButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="RemoveBlockButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="ShowBlocksButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="BlockHour" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="ChangeOthersPasswordButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="GetSchemaButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="GetSchemaButton2" runat="server" OnClick="OpenNewTab_Click" />
<asp:Button ID="btnPaperCutSaveInfo" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="btnFindByPaperCutID" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="ExcludeAdminCreateExceptionButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="ExcludeAdminCreateExceptionCourseButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="ExcludeAdminShowExclusionButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="ExcludeAdminDeleteExceptionButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="CardAdminCreateButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="AbsenceAdminManageExceptionsButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="AbsenceAdminManageCardsButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="TakePhotoButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="TakePhotoUploadButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="AbsenceProtocolChangeStatusButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="AbsenceProtocolSelectAppointmentButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="AbsenceProtocolCardCheckIn" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="AbsenceProtocolCardCheckOut" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="AbsenceProtocolDeleteCardEntryButton" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="NoneSelectedButton" runat="server" />
<asp:Button ID="ShowWaitPopup" runat="server" />
<asp:Button ID="ShowSendSMSPopupButton" runat="server" />
<asp:Button ID="IncludeFutureCSVPopupCloseWindow" runat="server" OnClick="PageFunction_Click" />
<asp:Button ID="IncludeFutureCSVButton" runat="server" />
<asp:Button ID="CSVExportOK" runat="server" OnClick="OKWarning_Click" />
<asp:Button ID="CSVExportCancel" runat="server" />
<asp:Button ID="WarningButton" runat="server" />
<asp:Button ID="OKWarning" runat="server" OnClick="OKWarning_Click" />
<asp:Button ID="CancelWarning" runat="server" />
<asp:Button ID="ShowChangeOtherButton" runat="server" />
<asp:Button ID="ShowActivateButton" runat="server" />
<asp:Button ID="ShowPrintButton" runat="server" />
<asp:Button ID="ShowGuestUsersButton" runat="server" />
<asp:Button ID="ShowMultiUsersButton" runat="server" />
<asp:Button ID="ShowCOPButton" runat="server" />
<asp:Button ID="ShowSearchByPaperCutID" runat="server" />
<asp:Button ID="btnUsePhoto" runat="server" OnClick="btnUsePhoto_Click" />
<asp:Button ID="btnUploadPhoto" runat="server" />
<asp:Button ID="TakePhotoErrorButton" runat="server" OnClick="PageFunction_Click" />
<asp:Panel ID="RemoveFutureBlockPopup" runat="server"></asp:Panel>
<asp:Panel ID="CreateBlockPopup" runat="server"></asp:Panel>
<asp:Panel ID="ShowStudentsBlocksPopup" runat="server"></asp:Panel>
<asp:Panel ID="CreateExceptionPopup" runat="server"></asp:Panel>
<asp:Panel ID="pnlExclutions" runat="server"></asp:Panel>
<asp:Panel ID="CardAdminConfirmPopup" runat="server"></asp:Panel>
<asp:Panel ID="NoneSelectedPopup" runat="server"></asp:Panel>
<asp:Panel ID="WaitPopup" runat="server"></asp:Panel>
<asp:Panel ID="SendSMSPopup" runat="server"></asp:Panel>
<asp:Panel ID="IncludeFutureCSVPopup" runat="server"></asp:Panel>
<asp:Panel ID="WarningPopup" runat="server"></asp:Panel>
<asp:Panel ID="ChangeOtherPopup" runat="server"></asp:Panel>
<asp:Panel ID="ActivatePopup" runat="server"></asp:Panel>
<asp:Panel ID="PrintPopup" runat="server"></asp:Panel>
<asp:Panel ID="GuestUsersPopup" runat="server"></asp:Panel>
<asp:Panel ID="MultiUsersPopup" runat="server"></asp:Panel>
<asp:Panel ID="COPPopup" runat="server"></asp:Panel>
<asp:Panel ID="SearchByPaperCutIDPanel" runat="server"></asp:Panel>
<asp:Panel ID="photoPanel" runat="server"></asp:Panel>
<asp:Panel ID="ErrorPanel" runat="server"></asp:Panel>
<asp:UpdatePanel ID="photoUpdatePanel" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:UpdatePanel ID="ErrorUpdatePanel" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<ajaxToolkit:ModalPopupExtender ID="RemoveFutureBlockDialog" runat="server" TargetControlID="noEnter" PopupControlID="RemoveFutureBlockPopup" />
<ajaxToolkit:ModalPopupExtender ID="CreateBlockPopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="CreateBlockPopup" />
<ajaxToolkit:ModalPopupExtender ID="ShowStudentsBlocksDialog" runat="server" TargetControlID="noEnter" PopupControlID="ShowStudentsBlocksPopup" />
<ajaxToolkit:ModalPopupExtender ID="CreateExceptionPopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="CreateExceptionPopup" />
<ajaxToolkit:ModalPopupExtender ID="AbsenceExcludeAdminShowExclusions" runat="server" TargetControlID="noEnter" />
<ajaxToolkit:ModalPopupExtender ID="ShowCardAdminCheckinPopup" runat="server" TargetControlID="noEnter" />
<ajaxToolkit:ModalPopupExtender ID="NoneSelectedDialog" runat="server" TargetControlID="noEnter" PopupControlID="NoneSelectedPopup" />
<ajaxToolkit:ModalPopupExtender ID="WaitPopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="WaitPopup" />
<ajaxToolkit:ModalPopupExtender ID="SendSMSPopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="SendSMSPopup" />
<ajaxToolkit:ModalPopupExtender ID="IncludeFutureCSVDialog" runat="server" TargetControlID="noEnter" PopupControlID="IncludeFutureCSVPopup" />
<ajaxToolkit:ModalPopupExtender ID="WarningDialog" runat="server" TargetControlID="noEnter" PopupControlID="WarningPopup" />
<ajaxToolkit:ModalPopupExtender ID="ChangeOtherDialog" runat="server" TargetControlID="noEnter" PopupControlID="ChangeOtherPopup" />
<ajaxToolkit:ModalPopupExtender ID="ActivatePopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="ActivatePopup" />
<ajaxToolkit:ModalPopupExtender ID="PrintPopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="PrintPopup" />
<ajaxToolkit:ModalPopupExtender ID="GuestUsersPopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="GuestUsersPopup" />
<ajaxToolkit:ModalPopupExtender ID="MultiUsersPopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="MultiUsersPopup" />
<ajaxToolkit:ModalPopupExtender ID="COPPopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="COPPopup" />
<ajaxToolkit:ModalPopupExtender ID="SearchByPaperCutPopupDialog" runat="server" TargetControlID="noEnter" PopupControlID="SearchByPaperCutIDPanel" />
<telerik:RadListView ID="radListOfExclusions" runat="server" />
<telerik:RadToolTipManager ID="RadToolTipManager_AbsenceDetails" runat="server" OnAjaxUpdate="OnAjaxUpdate" />
<telerik:RadToolTipManager ID="radTooltipNotesTest" runat="server" />
<telerik:RadWindowManager ID="RadWindowManager1" runat="server" />
<telerik:RadDatePicker ID="radGotoDate" runat="server" AutoPostBack="true" OnSelectedDateChanged="radGotoDate_SelectedDateChanged" />
<telerik:RadAjaxLoadingPanel ID="Notes" runat="server" />
<telerik:RadWindow ID="createNote" runat="server" />
<telerik:RadAjaxLoadingPanel ID="MinutesOnLate" runat="server" />
<telerik:RadWindow ID="RadMinutesOnLateWindow" runat="server" />
<telerik:RadNumericTextBox ID="RadMinutesToAdd" runat="server" />
<telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server" />
<telerik:RadWindow ID="CheckinStudentWindow" runat="server" />
<telerik:RadTimePicker ID="radCheckinTime" runat="server" />
<telerik:RadAjaxLoadingPanel ID="CheckoutStudent" runat="server" />
<telerik:RadWindow ID="CheckoutStudentWindow" runat="server" />
<telerik:RadTimePicker ID="radCheckoutTime" runat="server" />
<telerik:RadWindow ID="RadWarningWindow" runat="server" />
<telerik:RadWindow ID="ManageCardEntriesWindow" runat="server" />
<telerik:RadScriptBlock ID="radScriptBlock" runat="server" />
<telerik:RadWindow ID="RadTakePhoto" runat="server" />
<telerik:RadWindow ID="RadUploadPhoto" runat="server" />
<telerik:RadAsyncUpload ID="radUploadForm" runat="server" OnFileUploaded="radUploadForm_FileUploaded" />
<telerik:RadWindow ID="ErrorWindow" runat="server" />
<telerik:RadCodeBlock ID="rcbScripts" runat="server"><script type="text/javascript">
function drillDownNew(login, type, name) {
  document.getElementById('FunctionMenu_searchcontrol_Login').value = login;
  document.getElementById('FunctionMenu_searchcontrol_Type').value = { S: 'student', E: 'employee', M: 'mass' }[type] || type;
  document.getElementById('<%= DrillDown.ClientID %>').checked = true;
  document.getElementById('<%= DrillDownNew.ClientID %>').click();
}
</script></telerik:RadCodeBlock>
<asp:HiddenField ID="hfvSLI_ID" runat="server" />
<asp:HiddenField ID="hfvMinutesSLI_ID" runat="server" />
<asp:HiddenField ID="hfvCheckinStudentSLI_ID" runat="server" />
<asp:HiddenField ID="hfvCheckoutStudentSLI_ID" runat="server" />
<asp:HiddenField ID="aspPhoto" runat="server" />
<asp:HiddenField ID="video_height" runat="server" />
<asp:HiddenField ID="video_width" runat="server" />
<asp:HiddenField ID="selected_video_width" runat="server" />
<asp:HiddenField ID="selectedAppoinmentID" runat="server" />
<asp:HiddenField ID="selectedAppoinmentAdminServer" runat="server" />
<asp:HiddenField ID="changeStatusStatus" runat="server" />
<asp:HiddenField ID="changeStatusID" runat="server" />
<asp:HiddenField ID="changeStatusAdminServer" runat="server" />
<asp:HiddenField ID="changeStatusSLI_ID" runat="server" />
<asp:HiddenField ID="hfvDeleteCardLogId" runat="server" />
<table><tr><td id="ScrollPrevButton" runat="server"></td><td id="ScrollNextButton" runat="server"></td></tr></table>
<asp:Table ID="PaintTable" runat="server"><asp:TableRow><asp:TableCell ID="PresentPaintCell" runat="server" /><asp:TableCell ID="LatePaintCell" runat="server" /><asp:TableCell ID="LegalAbsencePaintCell" runat="server" /><asp:TableCell ID="IllegalAbsencePaintCell" runat="server" /></asp:TableRow></asp:Table>
