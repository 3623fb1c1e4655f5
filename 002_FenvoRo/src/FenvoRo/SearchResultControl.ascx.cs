/*
 * Declares the server-side fields of a search-result user control. They are references to HTML
 * elements, web controls, AjaxControlToolkit modal popups and Telerik widgets, plus a culture
 * field, a private string constant and a public data-binding reference. The class is partial and
 * declares no methods, so it adds no behaviour of its own. The ASP.NET runtime fills each
 * protected control field when the control's markup has a server control with the same ID;
 * otherwise the field stays null. ASP.NET builds a new control instance on every request, so a
 * value set on any field is gone on the next request unless it goes through view state, form
 * fields, session or cookies.
 */
using System.Globalization;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Drawing;
using System.Web;
using Newtonsoft.Json;
using UserManagement;
using Telerik.Web.UI;
using AjaxControlToolkit;
using ELDANOR.Data;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Messaging;

namespace FenvoRo 
{
    public partial class SearchResultControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Private by default and has no initializer, so it is null until code assigns it. The
        /// control is rebuilt on every request, so an assignment made on one request is not there
        /// on the next postback. A null culture passed as a format provider to ToString or Parse
        /// makes .NET use the current thread culture.
        /// </summary>
        CultureInfo selectedCulture;



        /// <summary>
        /// As a const, the string is copied into every place that uses it when the code is
        /// compiled, and as a private member it is usable only inside this class. If it serves as a
        /// cookie name, as its own name suggests, changing the value hides any cookie a browser
        /// already holds under the old name from code that reads by the new name.
        /// </summary>
        private const string GroupByActivityCookieName = "AbsenceGroupByActivity";

        //Reference to dataBindGrid in global.asax
        public Global_asax.dataBindGridCls dataBindGrid;










        #region  MISSING CONTROLS DECLARATIONS

        // HTML Elements referenced in code-behind
        protected System.Web.UI.HtmlControls.HtmlGenericControl Wrapper;
        /// <summary>
        /// HtmlGenericControl is the type ASP.NET uses for server-side tags that have no dedicated
        /// class, such as div, span or li. Setting Visible to false leaves the element out of the
        /// response entirely, so client script that looks for its id finds nothing. That is
        /// stronger than hiding it with a CSS style, which still sends the element.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl LeftSideDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SearchResults;
        protected System.Web.UI.HtmlControls.HtmlGenericControl LeftContentDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl HeaderLeftSideDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ListTopBar;
        /// <summary>
        /// Each HtmlAnchor here is followed by an HtmlImage with the same stem plus "_image"; the
        /// anchor exposes HRef and the image exposes Src, and both can be set from server code. The
        /// short names are used as they stand.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlAnchor A1;
        protected System.Web.UI.HtmlControls.HtmlImage A1_image;
        protected System.Web.UI.HtmlControls.HtmlAnchor A2;
        protected System.Web.UI.HtmlControls.HtmlImage A2_image;
        protected System.Web.UI.HtmlControls.HtmlGenericControl Admin_overview;
        protected System.Web.UI.HtmlControls.HtmlGenericControl overviewTodayWidget;
        protected System.Web.UI.HtmlControls.HtmlGenericControl exceptionholder;
        protected System.Web.UI.HtmlControls.HtmlGenericControl exceptionDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl RightSideDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl FunctionPanelHeaderDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl RightSideContentDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl FunctionPanel;
        /// <summary>
        /// From here on, most of the Div fields share a stem with a Label, a RadToolTip and often a
        /// Button declared further down, for example SendSMSButtonDiv and SendSMSFunctionButtonLbl.
        /// The stems do not line up in every case, so match members by their exact IDs rather than
        /// by guessing from a stem.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl SendSMSButtonDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ChangeOthersPasswordButtonDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ActivateDeactivateButtonDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl Absense_StatDiv;
        protected System.Web.UI.HtmlControls.HtmlAnchor Absense_StatLink;
        protected System.Web.UI.HtmlControls.HtmlGenericControl Absense_RegDiv;
        protected System.Web.UI.HtmlControls.HtmlAnchor Absense_RegLink;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SMSGuardianDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MissingNumbersDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl CreateMassUsersDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl EditMassUsersDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DeleteMassUsersDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl CreateGuestUserDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl EditGuestUserDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DeleteGuestUserDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl CreateBlockDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl RemoveBlockDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ShowBlocksDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl FindUserByIDdiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl PaperCutSaveInfoDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl PrintButtonDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl CsvButtonDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SchemaLookupDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExcludeAdminCreateExceptionDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExcludeAdminCreateExceptionCourseDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExcludeAdminShowExclusionDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExcludeAdminDeleteExceptionDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl CardAdminCreateDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AbsenceAdminManageExceptionsDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AbsenceAdminManageCardsDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl TakePhotoButtonDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl TakePhotoUploadButtonDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ShoppingCartDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AddToListButtonDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ShowShoppingCartDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl PhoneNumberCheck;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SaveShoppingCartDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl RemoveFromShoppingCartDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl InternetBlockDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl RightSchemaPanel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl classListDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl GroupByActivityCell;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ClassThingy;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ActivityGroupWrapper;
        /// <summary>
        /// Although named like labels, lblNoteVisibleInfo and lblCheckoutStudentTeacherNote are
        /// HtmlGenericControl fields, not Label fields. They have no Text property; code sets their
        /// content through InnerText, which HTML-encodes, or InnerHtml, which does not.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl lblNoteVisibleInfo;
        protected System.Web.UI.HtmlControls.HtmlGenericControl PreviousCheckinsDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl PreviousCheckoutsDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl lblCheckoutStudentTeacherNote;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AbsenceProtocolDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainTimelineAndFunctions;
        protected System.Web.UI.HtmlControls.HtmlGenericControl camNotFound;
        protected System.Web.UI.HtmlControls.HtmlGenericControl startbuttonText;
        protected System.Web.UI.HtmlControls.HtmlGenericControl clearPhotoText;
        protected System.Web.UI.HtmlControls.HtmlGenericControl showOverlayText;
        protected System.Web.UI.HtmlControls.HtmlGenericControl closeCameraWindowText;
        /// <summary>
        /// These are server-side table cells. Hiding one with Visible set to false drops the td
        /// from the row, which can shift the columns of the surrounding table rather than leaving
        /// an empty gap.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTableCell ScrollPrevButton;
        protected System.Web.UI.HtmlControls.HtmlTableCell ScrollNextButton;

        // Iframes
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_CreateBlock;
        /// <summary>
        /// Each HtmlIframe exposes Src on the server. The page loaded inside the frame is a
        /// separate request with its own page lifecycle, so it does not see this control's fields
        /// or view state; anything it needs must travel in the URL, session, cookies or the
        /// database.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_ShowStudentsBlocks;
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_CreateAbsenceExcludeAdmin;
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_SMS;
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_ChangeOther;
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_activate;
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_print;
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_guestusers;
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_multiusers;
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_COP;
        protected System.Web.UI.HtmlControls.HtmlIframe iframe_holder_SearchByPaperCutID;

        #endregion





        #region DECLARATIONS

        // Labels and Text Controls
        protected System.Web.UI.WebControls.Label searchResultPrefixLbl;
        /// <summary>
        /// A Label renders as a span and writes its Text into the output without HTML encoding. Any
        /// text taken from user data therefore reaches the browser exactly as assigned.
        /// </summary>
        protected System.Web.UI.WebControls.Label hitCountLbl;
        protected System.Web.UI.WebControls.Label searchResultPostfixLbl;
        protected System.Web.UI.WebControls.Label AbsenceAdminHeaderLbl;
        protected System.Web.UI.WebControls.Label idHeaderLbl;
        protected System.Web.UI.WebControls.Label PeriodHeaderLbl;
        protected System.Web.UI.WebControls.Label NameHeaderLbl;
        protected System.Web.UI.WebControls.Label lblBlockFromHeader;
        protected System.Web.UI.WebControls.Label InternetBlockTypeHeaderLbl;
        protected System.Web.UI.WebControls.Label lblBlockToHeader;
        protected System.Web.UI.WebControls.Label lblPaperCutID;
        protected System.Web.UI.WebControls.Label TypeHeaderLbl;
        protected System.Web.UI.WebControls.Label CardAdmindayHeaderLbl;
        protected System.Web.UI.WebControls.Label CardAdmintimeHeaderLbl;
        protected System.Web.UI.WebControls.Label CardAdminterminalHeaderLbl;
        /// <summary>
        /// Select_All and AllSelected, declared further down, are two separate CheckBox fields; a
        /// change to one does not affect the other. A browser does not post an unchecked box, and
        /// the CheckBox control reads that absence as Checked being false on postback.
        /// </summary>
        protected System.Web.UI.WebControls.CheckBox Select_All;
        /// <summary>
        /// Each DataList shows nothing until a DataSource is assigned and DataBind is called. On a
        /// postback without rebinding, it rebuilds its items from view state. If view state is off
        /// and nothing rebinds it, the list comes back empty.
        /// </summary>
        protected System.Web.UI.WebControls.DataList SearchDataList;
        protected System.Web.UI.WebControls.DataList DataListInternetBlock;
        protected System.Web.UI.WebControls.DataList PaperCutDataList;
        protected System.Web.UI.WebControls.DataList ExcludeAdminDataList;
        protected System.Web.UI.WebControls.DataList CardAdminDataList;
        /// <summary>
        /// A Telerik radial gauge control. The value it shows is whatever server code sets on it
        /// during the request; nothing in these declarations assigns one.
        /// </summary>
        protected Telerik.Web.UI.RadRadialGauge SickGauge;
        protected System.Web.UI.WebControls.Label lblGaugeText;
        protected System.Web.UI.WebControls.Label lblExcepHeader;
        protected System.Web.UI.WebControls.Label FunctionPanelHeaderLbl;
        protected System.Web.UI.WebControls.Label SendSMSFunctionButtonLbl;
            /// <summary>
            /// The indented RadToolTip fields sit under the Label they accompany. A tooltip only
            /// appears over an element it has been attached to, so renaming the label's ID without
            /// updating the tooltip's target leaves the tooltip with nothing to attach to.
            /// </summary>
            protected Telerik.Web.UI.RadToolTip SendSMSFunctionButtonLblToolTip;
        protected System.Web.UI.WebControls.Label ChangeOthersPasswordFunctionButtonLbl;
            protected Telerik.Web.UI.RadToolTip ChangeOthersPasswordFunctionButtonLblToolTip;
        protected System.Web.UI.WebControls.Label ActivateDeactivateFunctionButtonLbl;
            protected Telerik.Web.UI.RadToolTip ActivateDeactivateFunctionButtonLblToolTip;
        protected System.Web.UI.WebControls.Label Absense_StatLbl;
            protected Telerik.Web.UI.RadToolTip Absense_StatLblToolTip;
        protected System.Web.UI.WebControls.Label Absense_RegLbl;
            protected Telerik.Web.UI.RadToolTip Absense_RegLblToolTip;
        protected System.Web.UI.WebControls.Label SendMessageToGuardiansLbl;
            protected Telerik.Web.UI.RadToolTip SendMessageToGuardiansLblToolTip;
        protected System.Web.UI.WebControls.Label SMSShowNoNumbersLbl;
            protected Telerik.Web.UI.RadToolTip SMSShowNoNumbersLblToolTip;
        protected System.Web.UI.WebControls.Label CreateMassFunctionButtonLbl;
            protected Telerik.Web.UI.RadToolTip CreateMassFunctionButtonLblToolTip;
        protected System.Web.UI.WebControls.Label EditMassFunctionButtonLbl;
            protected Telerik.Web.UI.RadToolTip EditMassFunctionButtonLblToolTip;
        protected System.Web.UI.WebControls.Label DeleteMassFunctionButtonLbl;
            /// <summary>
            /// This tooltip takes its name from DeleteMassUsersDiv, not from the label above it
            /// (DeleteMassFunctionButtonLbl), unlike most neighbouring pairs; search for this exact
            /// ID when changing it.
            /// </summary>
            protected Telerik.Web.UI.RadToolTip DeleteMassUsersDivToolTip;
        protected System.Web.UI.WebControls.Label CreateGuestuserButtonLbl;
            protected Telerik.Web.UI.RadToolTip CreateGuestuserButtonLblToolTip;
        protected System.Web.UI.WebControls.Label EditGuestuserButtonLbl;
            protected Telerik.Web.UI.RadToolTip EditGuestuserButtonLblToolTip;
        protected System.Web.UI.WebControls.Label DeleteGuestuserButtonLbl;
            protected Telerik.Web.UI.RadToolTip DeleteGuestuserButtonLblToolTip;
        protected System.Web.UI.WebControls.Label CreateBlockButtonLbl;
            protected Telerik.Web.UI.RadToolTip CreateBlockButtonLblToolTip;
        /// <summary>
        /// RemoveBlockLi is an HtmlGenericControl placed among the labels. It is the only member of
        /// this group whose name ends in Li.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl RemoveBlockLi;
        protected System.Web.UI.WebControls.Label RemoveBlockButtonLbl;
            protected Telerik.Web.UI.RadToolTip RemoveBlockButtonLblToolTip;
        protected System.Web.UI.WebControls.Label ShowBlocksButtonLbl;
            protected Telerik.Web.UI.RadToolTip ShowBlocksButtonLblToolTip;
        protected System.Web.UI.WebControls.Label lblFindUserByID;
            protected Telerik.Web.UI.RadToolTip lblFindUserByIDToolTip;
        protected System.Web.UI.WebControls.Label lblPaperCutSaveInfo;
            protected Telerik.Web.UI.RadToolTip lblPaperCutSaveInfoToolTip;
        protected System.Web.UI.WebControls.Label PrintFunctionButtonLbl;
            protected Telerik.Web.UI.RadToolTip PrintFunctionButtonLblToolTip;
        protected System.Web.UI.WebControls.Label CSVButtonLbl;
            protected Telerik.Web.UI.RadToolTip CSVButtonLblToolTip;
        protected System.Web.UI.WebControls.Label GetSchemaFunctionButtonLbl;
            protected Telerik.Web.UI.RadToolTip GetSchemaFunctionButtonLblToolTip;
        protected System.Web.UI.WebControls.Label ExcludeAdminCreateExceptionLbl;
            protected Telerik.Web.UI.RadToolTip ExcludeAdminCreateExceptionToolTip;
        protected System.Web.UI.WebControls.Label ExcludeAdminCreateExceptionCourseLbl;
            protected Telerik.Web.UI.RadToolTip ExcludeAdminCreateExceptionCourseToolTip;
        protected System.Web.UI.WebControls.Label ExcludeAdminShowExclusionLbl;
            protected Telerik.Web.UI.RadToolTip ExcludeAdminShowExclusionToolTip;
        protected System.Web.UI.WebControls.Label ExcludeAdminDeleteExceptionLbl;
            protected Telerik.Web.UI.RadToolTip ExcludeAdminDeleteExceptionToolTip;
        protected System.Web.UI.WebControls.Label CardAdminCreateLbl;
            protected Telerik.Web.UI.RadToolTip CardAdminCreateToolTip;
        protected System.Web.UI.WebControls.Label AbsenceAdminManageExceptionsLbl;
            protected Telerik.Web.UI.RadToolTip AbsenceAdminManageExceptionsToolTip;
        protected System.Web.UI.WebControls.Label AbsenceAdminManageCardsLbl;
            /// <summary>
            /// The tooltip under AbsenceAdminManageCardsLbl is named
            /// CardCheckInOutFunctionButtonLblToolTip, so its name does not repeat the label's
            /// stem; match it by this ID.
            /// </summary>
            protected Telerik.Web.UI.RadToolTip CardCheckInOutFunctionButtonLblToolTip;
        protected System.Web.UI.WebControls.Label TakePhotoButtonLbl;
            protected Telerik.Web.UI.RadToolTip TakePhotoButtonLblToolTip;
        protected System.Web.UI.WebControls.Label TakePhotoUploadButtonLbl;
            protected Telerik.Web.UI.RadToolTip TakePhotoUploadButtonLblToolTip;
        protected System.Web.UI.WebControls.Label lblListFunctionText;
        protected System.Web.UI.WebControls.Label lblAddToShoppingCart;
            protected Telerik.Web.UI.RadToolTip lblAddToShoppingCartToolTip;
        protected System.Web.UI.WebControls.Label lblShowShoppingCart;
            protected Telerik.Web.UI.RadToolTip lblShowShoppingCartToolTip;
        protected System.Web.UI.WebControls.Label lblCheckShoppingCart;
            protected Telerik.Web.UI.RadToolTip lblCheckShoppingCartToolTip;
        protected System.Web.UI.WebControls.Label lblSaveShoppingCart;
            protected Telerik.Web.UI.RadToolTip lblSaveShoppingCartToolTip;
        protected System.Web.UI.WebControls.Label lblRemoveFromShoppingCart;
            protected Telerik.Web.UI.RadToolTip lblRemoveFromShoppingCartToolTip;
            /// <summary>
            /// Three members share the ScrollPrev stem and have different types. ScrollPrevButton
            /// is an HtmlTableCell, ScrollPrevASPButton is a LinkButton, and this tooltip is a
            /// RadToolTip; the same holds for the ScrollNext trio.
            /// </summary>
            protected Telerik.Web.UI.RadToolTip ScrollPrevASPButtonToolTip;
            protected Telerik.Web.UI.RadToolTip ScrollNextASPButtonToolTip;
        protected System.Web.UI.WebControls.Label SchemaPanelLbl;
        protected System.Web.UI.WebControls.Label SchemaHoursList;
        protected System.Web.UI.WebControls.Label FutureBlockHeaderLbl;
        protected System.Web.UI.WebControls.Label FutureBlockTextLbl;
        protected System.Web.UI.WebControls.Label IncludeFutureInCSVHeader;
        protected System.Web.UI.WebControls.Label IncludeFutureInCSVCheckLabel;
        protected System.Web.UI.WebControls.Label DayHeader;
        protected System.Web.UI.WebControls.Label MarkToDayLbl;
        protected System.Web.UI.WebControls.Label SelectDateLbl;
        protected System.Web.UI.WebControls.Label lblShowPictures;
        protected System.Web.UI.WebControls.Label lblPresent;
        protected System.Web.UI.WebControls.Label lblLate;
        protected System.Web.UI.WebControls.Label lblApproved;
        protected System.Web.UI.WebControls.Label lblNotApproved;
        protected System.Web.UI.WebControls.Label ClassListHeader;
        protected System.Web.UI.WebControls.Label lblGroupByActivity;
        protected System.Web.UI.WebControls.Label lblMinutesToAddHeader;
        protected System.Web.UI.WebControls.Label lblMinutesTOAddDescription;
        protected System.Web.UI.WebControls.Label lblCheckinStudentHeader;
        protected System.Web.UI.WebControls.Label lblCheckinStudentDescription;
        /// <summary>
        /// Label1 and Label2, declared further down, carry generic names; their role shows only
        /// through the markup and the code that sets them.
        /// </summary>
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.Label lblForCheckins;
        protected System.Web.UI.WebControls.Label lblCheckoutStudentHeader;
        protected System.Web.UI.WebControls.Label lblCheckoutStudentDescription;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.Label lblForCheckouts;
        protected System.Web.UI.WebControls.Label lblAbsenceExcludeAdminShowExclusionHeadline;
        protected System.Web.UI.WebControls.Label LblCardAdminConfirmHeaderText;
        protected System.Web.UI.WebControls.Label LblCardAdminConfirmText;
        protected System.Web.UI.WebControls.Label lblWarningText;
        protected System.Web.UI.WebControls.Label NoneSelectedHeaderLbl;
        protected System.Web.UI.WebControls.Label NoneSelectedTextLbl;
        protected System.Web.UI.WebControls.Label WaitTextLbl;
        protected System.Web.UI.WebControls.Label WarningHeaderLbl;
        protected System.Web.UI.WebControls.Label WarningTextLbl;
        protected System.Web.UI.WebControls.Label lblUpdatePhotoHeader;
        protected System.Web.UI.WebControls.Label lblUpdatePhotoHelp;
        protected System.Web.UI.WebControls.Label lblGuidelines;
        protected System.Web.UI.WebControls.Label lblErrorHeadline;
        protected System.Web.UI.WebControls.Label lblErrorDescription;
        protected System.Web.UI.WebControls.Label lblFullErrorDescription;

        // Text boxes and lists
        protected System.Web.UI.WebControls.TextBox txtNote;
        /// <summary>
        /// A TextBox's Text is sent with every form post. ASP.NET loads posted values before
        /// Page_Load, so from Load onward Text holds what the browser submitted, including any
        /// change made by client script, rather than what the server last rendered.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox ClickedHour;
        protected System.Web.UI.WebControls.TextBox DrillDownDescription;
        protected System.Web.UI.WebControls.TextBox hiddenCatIDs;
        protected System.Web.UI.WebControls.TextBox PrevSearch;
        /// <summary>
        /// A DropDownList can restore the posted selection only if its items already exist when
        /// postback data is processed. If items are added dynamically and view state is off, they
        /// must be added again early in the request, or SelectedValue comes back as the first item
        /// or an empty string.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddlPreviousCheckins;
        protected System.Web.UI.WebControls.DropDownList ddlPreviousCheckouts;
        protected System.Web.UI.WebControls.DropDownList cboSortType;
        /// <summary>
        /// A Repeater renders only its templates, with no wrapping element of its own, and, like
        /// the DataLists, shows nothing until it is bound with DataBind.
        /// </summary>
        protected System.Web.UI.WebControls.Repeater Timeline;
        protected System.Web.UI.WebControls.Repeater ClassListRepeater;
        protected System.Web.UI.WebControls.Repeater ActivityGroupRepeater;

        // Check boxes
        protected System.Web.UI.WebControls.CheckBox MarkToDay;
        /// <summary>
        /// Each CheckBox reports its state through Checked after postback data has loaded. An
        /// unchecked box posts nothing, and the control reads that as false, so an unchecked state
        /// can only be told apart from "never shown" through view state.
        /// </summary>
        protected System.Web.UI.WebControls.CheckBox chkShowPictures;
        protected System.Web.UI.WebControls.CheckBox chkGroupByActivity;
        protected System.Web.UI.WebControls.CheckBox chkNoteVisibleForStudent;
        protected System.Web.UI.WebControls.CheckBox chkPreviousCheckins;
        protected System.Web.UI.WebControls.CheckBox chkCheckinStudentCreateTeacherNote;
        protected System.Web.UI.WebControls.CheckBox chkPreviousCheckouts;
        protected System.Web.UI.WebControls.CheckBox chkCheckoutStudentCreateTeacherNote;
        protected System.Web.UI.WebControls.CheckBox DrillDown;
        protected System.Web.UI.WebControls.CheckBox Precise;
        protected System.Web.UI.WebControls.CheckBox AllSelected;
        protected System.Web.UI.WebControls.CheckBox IncludeFutureInCSVCheck;
        protected System.Web.UI.WebControls.CheckBox CropImageCheckbox;

        // Paint table
        protected System.Web.UI.WebControls.Table PaintTable;
        /// <summary>
        /// A Table web control does not keep rows or cells added from code across postbacks. Any
        /// row built at run time has to be built again on every request, while cells declared in
        /// markup, such as these fields, persist normally.
        /// </summary>
        protected System.Web.UI.WebControls.TableCell PresentPaintCell;
        protected System.Web.UI.WebControls.Image imgPresentPaint;
        protected System.Web.UI.WebControls.TableCell LatePaintCell;
        protected System.Web.UI.WebControls.Image imgLatePaint;
        protected System.Web.UI.WebControls.TableCell LegalAbsencePaintCell;
        protected System.Web.UI.WebControls.Image imgLegalAbsencePaint;
        protected System.Web.UI.WebControls.TableCell IllegalAbsencePaintCell;
        protected System.Web.UI.WebControls.Image imgIllegalAbsencePaint;
        protected System.Web.UI.WebControls.Image OldImage;

        // Link buttons and image buttons
        protected System.Web.UI.WebControls.LinkButton ApproveLink;
        /// <summary>
        /// A LinkButton posts back through a generated __doPostBack script call rather than a plain
        /// link, so it does nothing in a browser with scripting disabled.
        /// </summary>
        protected System.Web.UI.WebControls.LinkButton ScrollPrevASPButton;
        protected System.Web.UI.WebControls.LinkButton ScrollNextASPButton;
        protected System.Web.UI.WebControls.LinkButton JumpToDay;
        protected System.Web.UI.WebControls.LinkButton PresentPaint;
        protected System.Web.UI.WebControls.LinkButton LatePaint;
        protected System.Web.UI.WebControls.LinkButton LegalAbsencePaint;
        protected System.Web.UI.WebControls.LinkButton IllegalAbsencePaint;
        /// <summary>
        /// An ImageButton submits the form together with the x and y position of the click. Its
        /// Click handler receives them as ImageClickEventArgs, for example X = 12 and Y = 5 for a
        /// click 12 pixels from the image's left edge and 5 pixels from its top.
        /// </summary>
        protected System.Web.UI.WebControls.ImageButton CardAdminCloseButton;
        protected System.Web.UI.WebControls.ImageButton ImageButton1;
        protected System.Web.UI.WebControls.ImageButton ibtnShowFullErrorDescription;

        // Buttons
        protected System.Web.UI.WebControls.Button AbsenceProtocolCheckinOnStudentButton;
        /// <summary>
        /// A Button submits the form and raises its Click event on the server after postback data
        /// and Load have run, so a handler sees the user's posted values. If OnClientClick returns
        /// false, the form is not submitted and no server event fires.
        /// </summary>
        protected System.Web.UI.WebControls.Button btnCheckinCancel;
        protected System.Web.UI.WebControls.Button AbsenceProtocolCheckoutOnStudentButton;
        protected System.Web.UI.WebControls.Button btnCheckoutCancel;
        protected System.Web.UI.WebControls.Button btnWarningOK;
        protected System.Web.UI.WebControls.Button AbsenceProtocolMinutesLateSaveButton;
        protected System.Web.UI.WebControls.Button btnCancelMinutesOnLate;
        protected System.Web.UI.WebControls.Button DrillDownNew;
        protected System.Web.UI.WebControls.Button NoneConfirm_Close;
        protected System.Web.UI.WebControls.Button AddToShoppingCart;
        protected System.Web.UI.WebControls.Button CheckShoppingCart;
        protected System.Web.UI.WebControls.Button RemoveFromShoppingCart;
        protected System.Web.UI.WebControls.Button ShowShoppingCart;
        protected System.Web.UI.WebControls.Button SaveShoppingCart;
        protected System.Web.UI.WebControls.Button RemoveFutureBlockButton;
        protected System.Web.UI.WebControls.Button btnRemoveOtherUsers;
        protected System.Web.UI.WebControls.Button FutureBlockCancelButton;
        protected System.Web.UI.WebControls.Button ShowBlockPopupButton;
        protected System.Web.UI.WebControls.Button ShowStudentsBlocks;
        protected System.Web.UI.WebControls.Button CreateExceptionPopupButton;
        protected System.Web.UI.WebControls.Button btnAbsenceExcludeAdminShowExclusion;
        protected System.Web.UI.WebControls.Button btnAbsenceExcludeAdminShowExclusionsOK;
        protected System.Web.UI.WebControls.Button btnCardAdminCardDetails;
        protected System.Web.UI.WebControls.Button CardAdminConfirmOK;
        protected System.Web.UI.WebControls.Button btnCardAdminCheckIn;
        protected System.Web.UI.WebControls.Button btnCardAdminCheckOut;
        protected System.Web.UI.WebControls.Button btnSaveNote;
        protected System.Web.UI.WebControls.Button btnCancelNote;
        protected System.Web.UI.WebControls.Button btnCloseCardEntries;
        protected System.Web.UI.WebControls.Button SMSButton;
        protected System.Web.UI.WebControls.Button SMSGuardianButton;
        protected System.Web.UI.WebControls.Button SMSShowNoNumbers;
        protected System.Web.UI.WebControls.Button SMSAllStudentsButton;
        protected System.Web.UI.WebControls.Button SMSAllEmployeeButton;
        protected System.Web.UI.WebControls.Button SMSAllButton;
        protected System.Web.UI.WebControls.Button DeactivateButton;
        protected System.Web.UI.WebControls.Button CreateMassButton;
        protected System.Web.UI.WebControls.Button EditMassButton;
        protected System.Web.UI.WebControls.Button DeleteMassButton;
        protected System.Web.UI.WebControls.Button CreateGuestUserButton;
        protected System.Web.UI.WebControls.Button EditGuestUserButton;
        protected System.Web.UI.WebControls.Button DeleteGuestUserButton;
        protected System.Web.UI.WebControls.Button PrintButton;
        protected System.Web.UI.WebControls.Button CSVButton;
        protected System.Web.UI.WebControls.Button CreateBlockButton;
        protected System.Web.UI.WebControls.Button RemoveBlockButton;
        protected System.Web.UI.WebControls.Button ShowBlocksButton;
        protected System.Web.UI.WebControls.Button BlockHour;
        protected System.Web.UI.WebControls.Button ChangeOthersPasswordButton;
        protected System.Web.UI.WebControls.Button GetSchemaButton;
        protected System.Web.UI.WebControls.Button GetSchemaButton2;
        protected System.Web.UI.WebControls.Button btnPaperCutSaveInfo;
        protected System.Web.UI.WebControls.Button btnFindByPaperCutID;
        protected System.Web.UI.WebControls.Button ExcludeAdminCreateExceptionButton;
        protected System.Web.UI.WebControls.Button ExcludeAdminCreateExceptionCourseButton;
        protected System.Web.UI.WebControls.Button ExcludeAdminShowExclusionButton;
        protected System.Web.UI.WebControls.Button ExcludeAdminDeleteExceptionButton;
        protected System.Web.UI.WebControls.Button CardAdminCreateButton;
        protected System.Web.UI.WebControls.Button AbsenceAdminManageExceptionsButton;
        protected System.Web.UI.WebControls.Button AbsenceAdminManageCardsButton;
        protected System.Web.UI.WebControls.Button noEnter;
        protected System.Web.UI.WebControls.Button TakePhotoButton;
        protected System.Web.UI.WebControls.Button TakePhotoUploadButton;
        protected System.Web.UI.WebControls.Button AbsenceProtocolChangeStatusButton;
        protected System.Web.UI.WebControls.Button AbsenceProtocolSelectAppointmentButton;
        protected System.Web.UI.WebControls.Button AbsenceProtocolCardCheckIn;
        protected System.Web.UI.WebControls.Button AbsenceProtocolCardCheckOut;
        protected System.Web.UI.WebControls.Button AbsenceProtocolDeleteCardEntryButton;
        protected System.Web.UI.WebControls.Button NoneSelectedButton;
        protected System.Web.UI.WebControls.Button ShowWaitPopup;
        protected System.Web.UI.WebControls.Button ShowSendSMSPopupButton;
        protected System.Web.UI.WebControls.Button IncludeFutureCSVPopupCloseWindow;
        protected System.Web.UI.WebControls.Button IncludeFutureCSVButton;
        protected System.Web.UI.WebControls.Button CSVExportOK;
        protected System.Web.UI.WebControls.Button CSVExportCancel;
        protected System.Web.UI.WebControls.Button WarningButton;
        protected System.Web.UI.WebControls.Button OKWarning;
        protected System.Web.UI.WebControls.Button CancelWarning;
        protected System.Web.UI.WebControls.Button ShowChangeOtherButton;
        protected System.Web.UI.WebControls.Button ShowActivateButton;
        protected System.Web.UI.WebControls.Button ShowPrintButton;
        protected System.Web.UI.WebControls.Button ShowGuestUsersButton;
        protected System.Web.UI.WebControls.Button ShowMultiUsersButton;
        protected System.Web.UI.WebControls.Button ShowCOPButton;
        protected System.Web.UI.WebControls.Button ShowSearchByPaperCutID;
        protected System.Web.UI.WebControls.Button btnUsePhoto;
        protected System.Web.UI.WebControls.Button btnUploadPhoto;
        protected System.Web.UI.WebControls.Button TakePhotoErrorButton;

        // Panels
        protected System.Web.UI.WebControls.Panel RemoveFutureBlockPopup;
        /// <summary>
        /// Each Panel renders as a div. As with the HTML elements, Visible set to false removes the
        /// panel and all of its children from the response, rather than hiding them with CSS.
        /// </summary>
        protected System.Web.UI.WebControls.Panel CreateBlockPopup;
        protected System.Web.UI.WebControls.Panel ShowStudentsBlocksPopup;
        protected System.Web.UI.WebControls.Panel CreateExceptionPopup;
        protected System.Web.UI.WebControls.Panel pnlExclutions;
        protected System.Web.UI.WebControls.Panel CardAdminConfirmPopup;
        protected System.Web.UI.WebControls.Panel NoneSelectedPopup;
        protected System.Web.UI.WebControls.Panel WaitPopup;
        protected System.Web.UI.WebControls.Panel SendSMSPopup;
        protected System.Web.UI.WebControls.Panel IncludeFutureCSVPopup;
        protected System.Web.UI.WebControls.Panel WarningPopup;
        protected System.Web.UI.WebControls.Panel ChangeOtherPopup;
        protected System.Web.UI.WebControls.Panel ActivatePopup;
        protected System.Web.UI.WebControls.Panel PrintPopup;
        protected System.Web.UI.WebControls.Panel GuestUsersPopup;
        protected System.Web.UI.WebControls.Panel MultiUsersPopup;
        protected System.Web.UI.WebControls.Panel COPPopup;
        protected System.Web.UI.WebControls.Panel SearchByPaperCutIDPanel;
        protected System.Web.UI.WebControls.Panel photoPanel;
        protected System.Web.UI.WebControls.Panel ErrorPanel;
        /// <summary>
        /// An UpdatePanel needs a ScriptManager on the page for partial rendering. On an
        /// asynchronous postback only the content of updated panels goes back to the browser, so a
        /// change made during that request to a control outside every updated panel does not show
        /// up.
        /// </summary>
        protected System.Web.UI.UpdatePanel photoUpdatePanel;
        protected System.Web.UI.UpdatePanel ErrorUpdatePanel;

        // Modal popups
        protected AjaxControlToolkit.ModalPopupExtender RemoveFutureBlockDialog;
        /// <summary>
        /// A ModalPopupExtender shows the panel named by its PopupControlID. Calling Show or Hide
        /// from server code takes effect only if the extender is sent back to the browser in that
        /// response, which is the case on a full postback or when it sits inside an UpdatePanel
        /// being refreshed.
        /// </summary>
        protected AjaxControlToolkit.ModalPopupExtender CreateBlockPopupDialog;
        protected AjaxControlToolkit.ModalPopupExtender ShowStudentsBlocksDialog;
        protected AjaxControlToolkit.ModalPopupExtender CreateExceptionPopupDialog;
        protected AjaxControlToolkit.ModalPopupExtender AbsenceExcludeAdminShowExclusions;
        protected AjaxControlToolkit.ModalPopupExtender ShowCardAdminCheckinPopup;
        protected AjaxControlToolkit.ModalPopupExtender NoneSelectedDialog;
        protected AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
        protected AjaxControlToolkit.ModalPopupExtender SendSMSPopupDialog;
        protected AjaxControlToolkit.ModalPopupExtender IncludeFutureCSVDialog;
        protected AjaxControlToolkit.ModalPopupExtender WarningDialog;
        protected AjaxControlToolkit.ModalPopupExtender ChangeOtherDialog;
        protected AjaxControlToolkit.ModalPopupExtender ActivatePopupDialog;
        protected AjaxControlToolkit.ModalPopupExtender PrintPopupDialog;
        protected AjaxControlToolkit.ModalPopupExtender GuestUsersPopupDialog;
        protected AjaxControlToolkit.ModalPopupExtender MultiUsersPopupDialog;
        protected AjaxControlToolkit.ModalPopupExtender COPPopupDialog;
        protected AjaxControlToolkit.ModalPopupExtender SearchByPaperCutPopupDialog;

        // Telerik controls
        protected Telerik.Web.UI.RadListView radListOfExclusions;
        /// <summary>
        /// These are Telerik AJAX controls. RadWindow and RadToolTipManager open their content on
        /// the client. Server code can set their properties, but a window's content that points to
        /// another URL runs as a separate request.
        /// </summary>
        protected Telerik.Web.UI.RadToolTipManager RadToolTipManager_AbsenceDetails;
        protected Telerik.Web.UI.RadToolTipManager radTooltipNotesTest;
        protected Telerik.Web.UI.RadWindowManager RadWindowManager1;
        /// <summary>
        /// SelectedDate on RadDatePicker is a nullable DateTime and is null when the user has
        /// picked nothing, so code has to check HasValue before reading Value.
        /// </summary>
        protected Telerik.Web.UI.RadDatePicker radGotoDate;
        protected Telerik.Web.UI.RadAjaxLoadingPanel Notes;
        protected Telerik.Web.UI.RadWindow createNote;
        protected Telerik.Web.UI.RadAjaxLoadingPanel MinutesOnLate;
        protected Telerik.Web.UI.RadWindow RadMinutesOnLateWindow;
        /// <summary>
        /// Value on RadNumericTextBox is a nullable double and is null when the box is left empty.
        /// For example, typing 15 yields 15.0, which a cast to int turns into 15, while an empty
        /// box must be handled before any cast.
        /// </summary>
        protected Telerik.Web.UI.RadNumericTextBox RadMinutesToAdd;
        protected Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected Telerik.Web.UI.RadWindow CheckinStudentWindow;
        /// <summary>
        /// RadTimePicker reports the chosen time through SelectedDate, a nullable DateTime, or
        /// SelectedTime, a nullable TimeSpan. For example, picking 08:30 gives SelectedTime equal
        /// to 8 hours 30 minutes, and nothing picked gives null.
        /// </summary>
        protected Telerik.Web.UI.RadTimePicker radCheckinTime;
        protected Telerik.Web.UI.RadAjaxLoadingPanel CheckoutStudent;
        protected Telerik.Web.UI.RadWindow CheckoutStudentWindow;
        protected Telerik.Web.UI.RadTimePicker radCheckoutTime;
        protected Telerik.Web.UI.RadWindow RadWarningWindow;
        protected Telerik.Web.UI.RadWindow ManageCardEntriesWindow;
        /// <summary>
        /// RadScriptBlock and RadCodeBlock, declared further down, wrap markup scripts.
        /// RadCodeBlock allows inline code blocks inside controls whose Controls collection would
        /// otherwise throw when changed, and RadScriptBlock lets its scripts run again after a
        /// Telerik AJAX update.
        /// </summary>
        protected Telerik.Web.UI.RadScriptBlock radScriptBlock;
        protected Telerik.Web.UI.RadWindow RadTakePhoto;
        protected Telerik.Web.UI.RadWindow RadUploadPhoto;
        /// <summary>
        /// RadAsyncUpload sends the chosen files to temporary storage before the form is posted.
        /// Server code then reads them from UploadedFiles on the postback, and the list is empty
        /// when nothing was uploaded.
        /// </summary>
        protected Telerik.Web.UI.RadAsyncUpload radUploadForm;
        protected Telerik.Web.UI.RadWindow ErrorWindow;
        protected Telerik.Web.UI.RadCodeBlock rcbScripts;

        // HiddenFields
        protected System.Web.UI.WebControls.HiddenField hfvSLI_ID;
        /// <summary>
        /// A HiddenField posts its Value back as a plain string, which is empty when nothing was
        /// set, and client script or the user can change it before submit. IDs carried here have to
        /// be parsed. For example, a Value of "42" passed to int.TryParse gives 42, while "" makes
        /// TryParse return false, so an empty field must count as "no selection" rather than zero.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hfvMinutesSLI_ID;
        protected System.Web.UI.WebControls.HiddenField hfvCheckinStudentSLI_ID;
        protected System.Web.UI.WebControls.HiddenField hfvCheckoutStudentSLI_ID;
        protected System.Web.UI.WebControls.HiddenField aspPhoto;
        /// <summary>
        /// video_height, video_width and selected_video_width are also strings; a size such as
        /// "480" has to be parsed before any arithmetic, and an empty value fails the parse the
        /// same way as an empty ID.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField video_height;
        protected System.Web.UI.WebControls.HiddenField video_width;
        protected System.Web.UI.WebControls.HiddenField selected_video_width;
        /// <summary>
        /// selectedAppoinmentID and selectedAppoinmentAdminServer are kept as a pair of separate
        /// fields; both are posted in the same form, so code that reads one should read the other
        /// from the same request.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField selectedAppoinmentID;
        protected System.Web.UI.WebControls.HiddenField selectedAppoinmentAdminServer;
        /// <summary>
        /// changeStatusStatus, changeStatusID, changeStatusAdminServer and changeStatusSLI_ID form
        /// one group of four posted strings that are read together. Each one arrives independently,
        /// so any of them can be empty while the others are set.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField changeStatusStatus;
        protected System.Web.UI.WebControls.HiddenField changeStatusID;
        protected System.Web.UI.WebControls.HiddenField changeStatusAdminServer;
        protected System.Web.UI.WebControls.HiddenField changeStatusSLI_ID;
        /// <summary>
        /// Holds one more posted identifier as a string. Like the other hidden fields, it must be
        /// checked for an empty value and parsed before use, since it holds whatever the browser
        /// last submitted.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hfvDeleteCardLogId;

        #endregion
    }
}
