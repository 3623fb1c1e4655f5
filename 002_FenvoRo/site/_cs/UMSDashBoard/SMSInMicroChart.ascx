<%@ Control Language="C#" AutoEventWireup="false" Inherits="FenvoRo.SMSInMicroChart" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<div id="SMSIn_column" runat="server"></div>
<telerik:RadHtmlChart ID="SMSInChart" runat="server" />
<asp:TextBox ID="txtDaysBackIn" runat="server" style="display:none" />
